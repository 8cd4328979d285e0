#!/usr/bin/env python3
"""Stand-in for the telemetry statistics servers. Setting http_proxy=http://127.0.0.1:PORT sends the
plug-in's posts here, whatever host they name; each body is kept as one line "URL<TAB>body" in FILE and
answered with 200. Usage: statsproxy.py PORT FILE"""
import http.server, sys

class Handler(http.server.BaseHTTPRequestHandler):
    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0))).decode("utf-8")
        with open(sys.argv[2], "a", encoding="utf-8") as f:
            f.write(self.path + "\t" + body + "\n")
        self.send_response(200)
        self.send_header("Content-Length", "2")
        self.end_headers()
        self.wfile.write(b"OK")

http.server.HTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
