/*
 * Runs setup.exe from start to finish on a Machine built in a named state ("none", "installed",
 * "older", "legacy"). Each test checks the exit code, the log, the registered product records and
 * the values left in shared data. Every test arranges the machine first (products, registry
 * values, environment, a rebuilt media package or cached files) and only then calls Run. Shared
 * reads keys back afterwards, and tests tell an empty string apart from null.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace SSRSeqDlgs.Tests
{
    /// <summary>setup.exe run on the stand-in machine, as a user starts it.</summary>
    public class SetupRunTests
    {
        /// <summary>
        /// Dll is the version an upgraded product record is expected to carry. Patched is one build
        /// higher and is given to rebuilt media packages.
        /// </summary>
        private const string Dll = "11.0.5000.0";
        private const string Patched = "11.0.5001.0";

        /// <summary>A copy of the kit whose media package carries another version (an inline patch).</summary>
        private static void UseMediaVersion(Machine m, string version)
        {
            // Copies every file of Machine.Bin into this machine's own kit folder and builds a new
            // MSI at the given version into its Media folder. It then points SetupExe at the copy,
            // so the shared Bin is left as it was.
            string bin = Path.Combine(m.Dir, "kit/SSRx64/Bin");
            Directory.CreateDirectory(Path.Combine(bin, "Media"));
            foreach (string f in Directory.GetFiles(Machine.Bin)) File.Copy(f, Path.Combine(bin, Path.GetFileName(f)));
            // WaitForExit makes sure the package exists before setup starts. The quotes are needed
            // because the output and source paths contain spaces.
            Process.Start("wixl", "-D Version=" + version + " -o \"" + bin + "/Media/Alvovio System Recovery.msi\" \"" + Machine.Root + "/stubs/media/product.wxs\"").WaitForExit();
            m.SetupExe = Path.Combine(bin, "setup.exe");
        }

        /// <summary>
        /// Columns are machine state, product to register, its version and the expected
        /// SSR_INSTALL_MODE. Both "inline patch" rows register the product at Patched with media at
        /// Patched. Adding a patch record changes the expected mode from 4 to 1.
        /// </summary>
        [Theory]
        [InlineData("none", null, null, "0")]
        [InlineData("installed", null, null, "1")]
        [InlineData("older", null, null, "4")]
        [InlineData("none", "inline patch", null, "4")]
        [InlineData("none", "inline patch registered", null, "1")]
        [InlineData("none", "{A8EA8A55-FDBE-4875-B598-DDC15B298290}", "9.0.0.2213", "2")]
        [InlineData("none", "{BB469E25-F875-4BAE-A64C-2B02FF7EB22B}", "10.0.0.100", "2")]
        [InlineData("legacy", null, null, "-1")]
        [InlineData("installed", "forced reboot", null, "1")]
        public void InstallModeFoundAtConstruction(string state, string product, string version, string mode)
        {
            Machine m = new Machine(state);
            // A product that starts with "{" is a product code, registered under the shared
            // upgrade code at the row's version.
            if (product != null && product.StartsWith("{"))
            {
                m.SetProducts(Machine.Product(product, Machine.UpgradeCode, version));
            }
            else if (product == "forced reboot")
            {
                // No product is registered here, yet an empty SSRSeqDlgs.dll in the cache is still
                // expected to give mode 1, the same result as the "installed" row.
                m.SetProducts();
                File.WriteAllText(Machine.Cache + "/SSRSeqDlgs.dll", "");
            }
            else if (product != null)
            {
                UseMediaVersion(m, Patched);
                m.SetProducts(Machine.Product(Machine.ProductCode, Machine.UpgradeCode, Patched),
                    product.EndsWith("registered") ? "patch\t{17D20094-AC03-4780-A5F5-6D24EEBD1762}\t/cache/rc.msp" : "");
            }
            m.Run("/S:");
            Assert.Equal(mode, m.Shared("SSR_INSTALL_MODE"));
            // Only the "legacy" row, mode -1, is expected to log the no-upgrade-path message.
            if (mode == "-1")
            {
                Assert.Contains("DOES NOT HAVE AN UPGRADE PATH", m.Log);
            }
        }

        [Fact]
        public void UpgradeCopiesThePreviousProductAndItsFeatures()
        {
            Machine m = new Machine("older");
            // An install location longer than 200 characters comes back whole.
            string dest = "\\Alvovio\\" + new string('x', 300) + "\\";
            // Swaps the default install-location field of the tab-separated record for a
            // 300-character path. The text between the tabs is what gets replaced.
            m.SetProducts(Machine.Product(Machine.ProductCode, Machine.UpgradeCode, "11.0.1000.0", "Agent,Console").Replace("\t\\Alvovio\\\t", "\t" + dest + "\t"));
            Assert.Equal(0, m.Run("/S:"));
            Assert.Equal("11.0.1000.0", m.Shared("SSR_PREVIOUS_INSTALLED_PRODUCTVERSION"));
            Assert.Equal(Machine.ProductCode, m.Shared("SSR_PREVIOUS_INSTALLED_PRODUCTGUID"));
            Assert.Equal(Machine.Package, m.Shared("SSR_PREVIOUS_INSTALLED_CACHELOCATION"));
            Assert.Equal(dest, m.Shared("/PREVDEST:"));
            // Both switches are set to empty strings, while /GRO: is never set and so reads back
            // as null.
            Assert.Equal("", m.Shared("/SERVICE:"));
            Assert.Equal("", m.Shared("/CONSOLE:"));
            Assert.Null(m.Shared("/GRO:"));
            // The previous feature list is still present in the product records after setup
            // finishes.
            Assert.Contains("\tAgent,Console\t", m.Products);
        }

        /// <summary>
        /// Each row writes one registry value that setup refuses. The run must end with 1602 and
        /// log "ERROR: " plus the row's message.
        /// </summary>
        [Theory]
        [InlineData(@"SYSTEM\CurrentControlSet\Services\MSDTC", "Start", "int", "4", "SYM_MSDTC_ERROR")]
        [InlineData(@"SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update\RebootRequired", "Id", "string", "1", "YOU MUST RESTART YOUR SYSTEM")]
        public void MachineChecksEndSetup(string key, string name, string type, string value, string message)
        {
            Machine m = new Machine("older");
            m.SetValue(key, name, type, value);
            Assert.Equal(1602, m.Run("/S:"));
            Assert.Contains("ERROR: " + message, m.Log);
            // The older product stays registered because setup stopped before changing it.
            Assert.Contains("11.0.1000.0", m.Products);
        }

        [Theory]
        [InlineData(new string[0], 1602)]
        [InlineData(new[] { "/BETAOVERRIDE:" }, 0)]
        public void BetaInstalledIsRefusedUnlessOverridden(string[] switches, int code)
        {
            Machine m = new Machine("older");
            m.SetProducts(Machine.Product(Machine.ProductCode, Machine.UpgradeCode, "11.0.0.43422"));
            // Switches from the row come before /S:. The message must be logged exactly when setup
            // refuses, with 1602 and no override.
            Assert.Equal(code, m.Run(switches.Concat(new[] { "/S:" }).ToArray()));
            Assert.Equal(code != 0, m.Log.Contains("THIS IS A BETA RELEASE"));
        }

        [Fact]
        public void FullSilentSelectsEveryFeature()
        {
            Machine m = new Machine("older");
            m.SetProducts(Machine.Product(Machine.ProductCode, Machine.UpgradeCode, "11.0.1000.0", "Agent"));
            // /FULL: replaces the Agent-only feature list with AllFeatures and installs at the Dll
            // version.
            Assert.Equal(0, m.Run("/S:", "/FULL:"));
            Assert.Contains("\t" + Dll + "\t", m.Products);
            Assert.Contains("\t" + Machine.AllFeatures + "\t", m.Products);
        }

        [Fact]
        public void MaintenanceRedirectsToCachedSetup()
        {
            Machine m = new Machine("installed");
            string redirected = Path.Combine(m.Dir, "redirected.txt");
            // The cached _setup.exe becomes a shell script that writes its arguments to
            // redirected.txt, so the test can see what setup handed on.
            File.WriteAllText(Machine.Cache + "/_setup.exe", "#!/bin/sh\necho \"$@\" > " + redirected + "\n");
            Process.Start("chmod", "+x \"" + Machine.Cache + "/_setup.exe\"").WaitForExit();
            Assert.Equal(1602, m.Run("/S:", "/SSRLANG:DE"));
            // Waits up to 50 × 100 ms, about five seconds, for the script to write its file.
            for (int i = 0; i < 50 && !File.Exists(redirected); i++) System.Threading.Thread.Sleep(100);
            Assert.Equal("/S: /SSRLANG:DE", File.ReadAllText(redirected).Trim());
            // No silent page runs in this process, because control went to the cached setup
            // instead.
            Assert.DoesNotContain("Silent page", m.Log);
        }

        [Theory]
        [InlineData(null, "DE")]
        [InlineData("Language", "JP")]
        [InlineData("params", "FR")]
        public void LanguageFromRegistryParamsOrCulture(string source, string lang)
        {
            Machine m = new Machine("older");
            // LANG is the fallback source: with no registry value and no params file, /SSRLANG:
            // comes out as DE.
            m.SetEnv("LANG", "de_DE.UTF-8");
            string[] switches = { "/S:" };
            if (source == "Language")
            {
                m.SetValue(@"SOFTWARE\Alvovio\Backup Exec For Windows\Backup Exec", "Language", "string", "JP");
            }
            else if (source == "params")
            {
                string file = Path.Combine(m.Dir, "setup.prm");
                // The params file sets both the language and /SAVEDATA:0, so this row alone
                // expects SAVEDATA "0".
                File.WriteAllText(file, "/SSRLANG:FR\n/SAVEDATA:0\n");
                switches = new[] { "/S:", "/PARAMS:" + file };
            }
            m.Run(switches);
            Assert.Equal(lang, m.Shared("/SSRLANG:"));
            Assert.Equal(source == "params" ? "0" : "1", m.Shared("/SAVEDATA:"));
        }

        [Theory]
        [InlineData("installed", "", "DlgMaintenanceType DlgChooseCustom DlgBEInstallReady DlgInstallProg DlgInstallComplete")]
        [InlineData("older", "", "DlgInstallProg DlgInstallComplete")]
        [InlineData("installed", "/UNINSTALL:", "DlgRemoveData DlgInstallProg DlgInstallComplete")]
        public void PageSequenceForModeAndSwitches(string state, string extra, string pages)
        {
            Machine m = new Machine(state);
            Assert.Equal(0, m.Run(extra == "" ? new[] { "/S:" } : new[] { "/S:", extra }));
            // Collects the names from "Silent page:" log lines in the order they ran, joined with
            // spaces. For "older" this gives "DlgInstallProg DlgInstallComplete".
            Assert.Equal(pages, string.Join(" ", Regex.Matches(m.Log, @"Silent page: (\w+)").Cast<Match>().Select(x => x.Groups[1].Value)));
        }

        [Fact]
        public void NoConsoleServiceOrBrowserIsRefused()
        {
            Machine m = new Machine("installed");
            // All three features are set to "N", so setup is expected to stop on DlgChooseCustom.
            foreach (string f in new[] { "FeatureConsole", "FeatureAgent", "FeatureBrowser" })
                m.SetValue(@"SOFTWARE\Alvovio\Alvovio System Recovery\11.0", f, "string", "N");
            Assert.Equal(1602, m.Run("/S:"));
            Assert.Contains("ERROR: DESTINATION_FEATUREMODIFIED_ERROR_TEXT", m.Log);
            Assert.Contains("Setup ended on page DlgChooseCustom", m.Log);
        }
    }
}
