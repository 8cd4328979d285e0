/*
 * Creates a throwaway machine directory by running stubs/machine.sh, runs the built setup.exe
 * under mono against it, and reads back what setup left: the setup log, the product list file and
 * registry values kept as values.xml files in Mono's registry folder layout. The constructor
 * captures the variable assignments the script prints into env, which Run passes to setup's
 * process and UseInThisProcess copies into the test process. Test parallelization is switched off
 * for the assembly because the tests share the process environment and registry.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SSRSeqDlgs.Tests
{
    /// <summary>The stand-in machine of stubs/machine.sh, and setup.exe of the built kit run on it.</summary>
    public class Machine
    {
        /// <summary>
        /// Repository root, found by walking up from the test binaries to the folder that holds
        /// build.sh; the kit paths below are built from it.
        /// </summary>
        public static readonly string Root = FindRoot();
        public static readonly string Bin = Path.Combine(Root, "out/media/SSR/SSRx64/Bin");
        public readonly string Dir;
        private readonly Dictionary<string, string> env = new Dictionary<string, string>();

        public Machine(string state = "installed", string dir = null)
        {
            // Each machine gets a new unique temp directory unless a fixed one is passed in.
            Dir = dir ?? Path.Combine(Path.GetTempPath(), "ssr-" + Guid.NewGuid().ToString("N"));
            string exports = Start("bash", Path.Combine(Root, "stubs/machine.sh") + " " + Dir + " " + state, null);
            // Picks NAME=value or NAME='value' pairs out of the script's output; a value stops at
            // a quote or a space, so TMP='/x/temp' gives TMP mapped to /x/temp.
            foreach (Match m in Regex.Matches(exports, @"(\w+)='?([^' ]*)'?"))
            {
                env[m.Groups[1].Value] = m.Groups[2].Value;
            }
        }

        /// <summary>Makes this the machine that the test process itself runs on.</summary>
        public void UseInThisProcess()
        {
            foreach (KeyValuePair<string, string> v in env) Environment.SetEnvironmentVariable(v.Key, v.Value);
        }

        private static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "build.sh"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }

        public const string ProductCode = "{5F5EF5EB-47BF-4717-A244-83EF3E63B335}";
        public const string UpgradeCode = "{D0BCC62F-0440-40DC-8189-62C9A2766D0D}";
        public const string AllFeatures = "Agent,Console,GRO,Push,Browser,Gear,LiveUpdate";
        public static readonly string Package = Path.Combine(Root, "out/media/SSR/SSRx64/Install/Media/Alvovio System Recovery.msi");
        /// <summary>The product's cached-media folder (GetMaintenancePath).</summary>
        public const string Cache = "/usr/share/Alvovio/Alvovio System Recovery/" + ProductCode;
        public string SetupExe = Path.Combine(Bin, "setup.exe");

        /// <summary>A product registration line of the Windows Installer stand-in.</summary>
        public static string Product(string code, string upgrade, string version, string installed = AllFeatures, string package = null)
        {
            // Tab-separated fields: marker, product code, upgrade code, version, name, install
            // folder, package path, installed features, all features; the tests match a version or
            // feature list by the tabs around it.
            return string.Join("\t", new[] { "product", code, upgrade, version, "Alvovio System Recovery", "\\Alvovio\\", package ?? Package, installed, AllFeatures });
        }

        /// <summary>
        /// Replaces the whole product list, ending each line with a newline.
        /// </summary>
        public void SetProducts(params string[] lines) { File.WriteAllText(Path.Combine(Dir, "products.txt"), string.Join("\n", lines) + "\n"); }
        public void SetEnv(string name, string value) { env[name] = value; }

        public string Temp { get { return Path.Combine(Dir, "temp"); } }
        /// <summary>
        /// Gives an empty string when setup wrote no log, so Contains checks fail instead of
        /// throwing.
        /// </summary>
        public string Log { get { string f = Path.Combine(Temp, "SSRSetup.log"); return File.Exists(f) ? File.ReadAllText(f) : ""; } }
        public string Products { get { return File.ReadAllText(Path.Combine(Dir, "products.txt")); } }
        public string Output { get; private set; }

        private string Start(string file, string args, Dictionary<string, string> vars)
        {
            ProcessStartInfo psi = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true };
            // The extra variables are laid over the environment inherited from the test process.
            if (vars != null) foreach (KeyValuePair<string, string> v in vars) psi.EnvironmentVariables[v.Key] = v.Value;
            using (Process p = Process.Start(psi))
            {
                string output = p.StandardOutput.ReadToEnd();
                // After 120 seconds of waiting the process is killed and the run ends with a
                // TimeoutException.
                if (!p.WaitForExit(120000)) { p.Kill(); throw new TimeoutException(file + " " + args); }
                LastExitCode = p.ExitCode;
                return output;
            }
        }

        private int LastExitCode;

        /// <summary>Runs setup with the switches; its exit code as the host logs it whole.</summary>
        public int Run(params string[] switches)
        {
            string args = "\"" + SetupExe + "\"";
            foreach (string s in switches) args += " \"" + s + "\"";
            Output = Start("mono", args, env);
            // Without the Multiline option, $ anchors at the end of the log, so only a last line
            // such as "Setup exit code: -5" counts and gives -5; with no such line the process
            // exit code is used.
            Match m = Regex.Match(Log, @"Setup exit code: (-?\d+)\s*$");
            return m.Success ? int.Parse(m.Groups[1].Value) : LastExitCode;
        }

        /// <summary>The value that the host last logged for a shared data key, or null.</summary>
        public string Shared(string key)
        {
            MatchCollection all = Regex.Matches(Log, "SharedData " + Regex.Escape(key) + "=(.*)");
            // The last match wins, so a key logged more than once gives its final value; the
            // trailing carriage return that (.*) keeps from Windows line endings is trimmed.
            return all.Count == 0 ? null : all[all.Count - 1].Groups[1].Value.TrimEnd('\r');
        }

        /// <summary>Sets an HKLM value in the machine's registry, in Mono's layout.</summary>
        public void SetValue(string key, string name, string type, string value)
        {
            string dir = Path.Combine(Dir, "reg/LocalMachine", key.ToLowerInvariant().Replace('\\', '/'));
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "values.xml");
            // The closing tag is stripped so that the new value can be appended; a new file starts
            // with the opening tag.
            string xml = File.Exists(file) ? File.ReadAllText(file).Replace("</values>", "") : "<values>\n";
            // Removes any earlier value of the same name; the pattern allows a newline between
            // name and type, which is how the value is written below.
            xml = Regex.Replace(xml, "<value name=\"" + Regex.Escape(name) + "\"\\s*type=\"[^\"]*\">[^<]*</value>\\n?", "");
            // The value text is XML-escaped, so "a & b" is stored as "a &amp; b".
            File.WriteAllText(file, xml + "<value name=\"" + name + "\"\ntype=\"" + type + "\">" + System.Security.SecurityElement.Escape(value) + "</value>\n</values>\n");
        }

        public string GetValue(string key, string name)
        {
            string file = Path.Combine(Dir, "reg/LocalMachine", key.ToLowerInvariant().Replace('\\', '/'), "values.xml");
            Match m = Regex.Match(File.Exists(file) ? File.ReadAllText(file) : "", "<value name=\"" + Regex.Escape(name) + "\"\\s*type=\"[^\"]*\">([^<]*)</value>");
            // HtmlDecode reverses that escaping; a missing file or value gives null.
            return m.Success ? System.Net.WebUtility.HtmlDecode(m.Groups[1].Value) : null;
        }
    }
}
