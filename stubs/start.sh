#!/bin/bash
# Starts setup on the stand-in machine (machine.sh), under Xvfb unless a display is set.
# Usage: stubs/start.sh [installed|older|legacy|none] [setup switches...]
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
state=${1:-installed}; shift || true
eval "$("$here/machine.sh" "$here/../out/machine" "$state")"
run=(mono "$here/../out/media/SSR/SSRx64/Bin/setup.exe" "$@")
if [ -z "${DISPLAY:-}" ]; then run=(xvfb-run -a -s "-screen 0 1024x768x24" "${run[@]}"); fi
set +e; "${run[@]}"; code=$?
echo "setup ended with $code; its log: $TEMP/SSRSetup.log"
exit $code
