using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Alvovio.BackupExec.SSRSeqDlgs;
using Alvovio.IFrameSDK;
using Alvovio.IFrameSDK.Iframe2;

namespace SSRSeqDlgs.Tests
{
    /// <summary>
    /// The test process as a stand-in machine with the product installed, where setup's own classes
    /// and the host's wizard are joined as setup.exe joins them, and pages are driven as a user would.
    /// </summary>
    public static class Pages
    {
        public static readonly Machine Machine = new Machine("installed", Path.Combine(Path.GetTempPath(), "ssr-inprocess-" + Guid.NewGuid().ToString("N")));
        public static readonly int ProxyPort = FreePort();

        static Pages()
        {
            Machine.UseInThisProcess();
            // Set before the first request: the telemetry posts go to the statistics servers' stand-in.
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ProxyPort);
        }

        private static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>Setup's shared data on this machine (maintenance), as InitSharedData leaves it.</summary>
        public static SharedData Maintenance(out SSRSeqDlgsSeq seq)
        {
            // Process tests lay out the cached-media folder anew; maintenance reads its parameter file.
            string cache = "/usr/share/Alvovio/Alvovio System Recovery/{5F5EF5EB-47BF-4717-A244-83EF3E63B335}";
            Directory.CreateDirectory(cache);
            File.WriteAllText(cache + "/SSRInstParams.prm", "/DEST:\\Alvovio\\Alvovio System Recovery\\\n");
            seq = new SSRSeqDlgsSeq();
            SharedData sd = new SharedData();
            if (!seq.InitSharedData(sd)) throw new InvalidOperationException("InitSharedData refused");
            // Each test is a setup run of its own: let the next one take the setup mutex, as the end
            // of this setup's process would.
            ((System.Threading.Mutex)sd.GetObject(@"Global\Alvovio.BackupExec.InstallRunning")).ReleaseMutex();
            return sd;
        }

        /// <summary>The host's wizard window with these pages, shown.</summary>
        public static Wizard Show(SharedData sd, IEnumerable<BaseDialog> pages)
        {
            Wizard w = new Wizard(sd, new List<BaseDialog>(pages));
            w.Show();
            Application.DoEvents();
            return w;
        }

        public static T Control<T>(Control page, string name) where T : Control
        {
            return (T)page.Controls.Find(name, true)[0];
        }

        public static void Click(RadioButton button)
        {
            button.Checked = true;
            Application.DoEvents();
        }

        /// <summary>A key pressed on a control, through its own KeyPress handling.</summary>
        public static void Press(Control control, char key)
        {
            typeof(Control).GetMethod("OnKeyPress", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { new KeyPressEventArgs(key) });
        }

        /// <summary>Runs the statistics servers' stand-in until disposed; the bodies it keeps.</summary>
        public sealed class StatsServer : IDisposable
        {
            public readonly string File = Path.Combine(Machine.Dir, "posts.txt");
            private readonly System.Diagnostics.Process process;

            public StatsServer()
            {
                System.IO.File.Delete(File);
                process = System.Diagnostics.Process.Start("python3", "\"" + Path.Combine(Machine.Root, "stubs/statsproxy.py") + "\" " + ProxyPort + " \"" + File + "\"");
                for (int i = 0; i < 50; i++)
                {
                    try { using (new TcpClient("127.0.0.1", ProxyPort)) return; }
                    catch (SocketException) { System.Threading.Thread.Sleep(100); }
                }
            }

            public string[] Posts { get { return System.IO.File.Exists(File) ? System.IO.File.ReadAllLines(File) : new string[0]; } }

            public void Dispose()
            {
                process.Kill();
                process.WaitForExit();
            }
        }
    }
}
