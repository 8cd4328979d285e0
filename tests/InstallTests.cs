/*
 * Runs setup silently on a machine of its own, or drives its wizard inside this process, then
 * checks the product list, the setup log, the shared data the host logs and the registry values
 * left behind. The silent tests each build a Machine and call Run with switches. The repair helper
 * works on the machine of Pages, which this process already uses as its own, so its registry
 * changes are restored in a finally block.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Alvovio.BackupExec.SSRSeqDlgs;
using Alvovio.BackupExec.SSRSeqDlgs.HelperDlg;
using Alvovio.IFrameSDK;
using Alvovio.IFrameSDK.Iframe2;
using Microsoft.Win32;
using Xunit;

namespace SSRSeqDlgs.Tests
{
    /// <summary>The progress page installing through the stand-ins.</summary>
    public class InstallTests
    {
        /// <summary>
        /// Key holding per-feature flags; the tests set some of them to N before a run.
        /// </summary>
        private const string Key11 = @"SOFTWARE\Alvovio\Alvovio System Recovery\11.0";
        /// <summary>
        /// Installer source list of the product; the repair test rewrites its LastUsedSource value
        /// and puts the saved value back at the end.
        /// </summary>
        private const string SourceList = @"SOFTWARE\Classes\Installer\Products\BE5FE5F5FB7471742A4438FEE3363B53\SourceList";

        [Fact]
        public void AddAndRemoveFeatures()
        {
            Machine m = new Machine("installed");
            // Six features are registered as installed, leaving out Gear, and the next two lines
            // mark Gear and LiveUpdate with N.
            m.SetProducts(Machine.Product(Machine.ProductCode, Machine.UpgradeCode, "11.0.5000.0", "Agent,Console,GRO,Push,Browser,LiveUpdate"));
            m.SetValue(Key11, "FeatureGear", "string", "N");
            m.SetValue(Key11, "FeatureLiveUpdate", "string", "N");
            Assert.Equal(0, m.Run("/S:", "/CD:"));
            // Expected outcome: Gear is added and LiveUpdate removed, so the registration lists
            // the five kept features followed by Gear.
            Assert.Contains("\tAgent,Console,GRO,Push,Browser,Gear\t", m.Products);
            Assert.Contains(" ADDLOCAL=Agent,Console,GRO,Push,Browser,Gear REMOVE=LiveUpdate ", m.Log);
            Assert.Equal("True", m.Shared("BOOL_SSR_INSTALL_SUCCESSFUL"));
        }

        /// <summary>
        /// Every case removes the product entirely; only the SAVEDATA value in the logged command
        /// line differs.
        /// </summary>
        [Theory]
        [InlineData(new[] { "/S:", "/UNINSTALL:" }, "1")]
        [InlineData(new[] { "/S:", "/UNINSTALL:", "/SAVEDATA:0" }, "0")]
        [InlineData(new[] { "/S:", "/REMOVEALL:" }, "0")]
        public void RemovalHandsOnSaveData(string[] switches, string saveData)
        {
            Machine m = new Machine("installed");
            Assert.Equal(0, m.Run(switches));
            Assert.Equal("", m.Products.Trim());
            Assert.Contains("REMOVE=ALL SAVEDATA=" + saveData + " ", m.Log);
            // The host logs /UNINSTALL: with an empty value, so Shared returns an empty string
            // here rather than null, which would mean the key was never logged.
            Assert.Equal("", m.Shared("/UNINSTALL:"));
        }

        [Fact]
        public void MaintenanceRecordsTheTelemetryChoice()
        {
            Machine m = new Machine("installed");
            Assert.Equal(0, m.Run("/S:", "/DISABLETELEMETRY:"));
            // Read from the machine's registry files, where the telemetry choice is stored as the
            // uppercase string FALSE.
            Assert.Equal("FALSE", m.GetValue(@"SOFTWARE\Alvovio\Alvovio System Recovery", "TelemetryStatus"));
        }

        [Fact]
        public void MinorUpgradeInstallsMissingDotNetFirst()
        {
            Machine m = new Machine("older");
            // Deleting the .NET setup key folder from the machine's registry layout makes .NET 4
            // look absent before the run.
            Directory.Delete(Path.Combine(m.Dir, "reg/LocalMachine/software/microsoft/net framework setup"), true);
            Assert.Equal(0, m.Run("/S:"));
            Assert.Contains("\t11.0.5000.0\t", m.Products);
            Assert.NotNull(m.GetValue(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", "Install"));
            // Both positions are indexes into the same log text, so this requires the quiet .NET
            // install to be logged before the reinstall command line.
            Assert.True(m.Log.IndexOf("dotNetFx40_Full_x86_x64.exe /q") < m.Log.IndexOf(" REINSTALL=ALL "));
        }

        [Fact]
        public void FailedPackageReportsItsCode()
        {
            Machine m = new Machine("installed");
            // The registration points at a package path that does not exist, so the removal cannot
            // open its package.
            m.SetProducts(Machine.Product(Machine.ProductCode, Machine.UpgradeCode, "11.0.5000.0", package: "/missing.msi"));
            Assert.Equal(1619, m.Run("/S:", "/UNINSTALL:"));
            // On failure no success flag is logged, installer 2 is recorded as the one that
            // failed, and the product stays registered.
            Assert.Null(m.Shared("BOOL_SSR_INSTALL_SUCCESSFUL"));
            Assert.Equal("2", m.Shared("SHARED_STRING_FAILED_INSTALLER_ID"));
            Assert.Contains("11.0.5000.0", m.Products);
        }

        /// <summary>A repair through the wizard; a media prompt is answered with the root given.</summary>
        private static SharedData RepairInTheWizard(string promptAnswer = null, int retval = 0)
        {
            SSRSeqDlgsSeq seq;
            SharedData sd = Pages.Maintenance(out seq);
            Wizard w = Pages.Show(sd, seq.GetDialogs());
            Pages.Click(Pages.Control<RadioButton>(w.CurrentPage, "repairRadioButton"));
            w.Next();
            // The WinForms timer ticks on the UI thread every 200 ms while the install runs and
            // looks for an open media prompt; it stops at the first prompt it finds, so the answer
            // is given once.
            Timer answer = new Timer { Interval = 200 };
            answer.Tick += delegate
            {
                LocateMediaDlg prompt = Application.OpenForms.OfType<LocateMediaDlg>().FirstOrDefault();
                if (prompt != null)
                {
                    answer.Stop();
                    prompt.MediaPath = promptAnswer;
                    Pages.Control<Button>(prompt, "buttonOK").PerformClick();
                }
            };
            // The timer runs only when an answer is given.
            answer.Enabled = promptAnswer != null;
            // The second Next leaves the ready page and starts the repair.
            w.Next();
            // Pumps messages for at most 300 rounds of 100 ms, about 30 seconds, until the
            // complete page shows; DoEvents is what lets the timer tick and the page advance.
            for (int i = 0; i < 300 && !(w.CurrentPage is DlgInstallComplete); i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(100);
            }
            Assert.IsType<DlgInstallComplete>(w.CurrentPage);
            Assert.False(Pages.Control<CheckBox>(w.CurrentPage, "checkBoxReadme").Visible);
            w.Close();
            // The default of -1 makes a missing return value fail the check.
            Assert.Equal(retval, sd.GetInt("BE_INT_INSTALL_RETVAL", -1));
            Assert.Contains(" REINSTALL=ALL ", File.ReadAllText(Path.Combine(Pages.Machine.Temp, "SSRSetup.log")));
            return sd;
        }

        [Fact]
        public void RepairFindsMediaFromLastSourceThenMediaKey()
        {
            // With the registered source left as it is, the first repair finds its media in the
            // built kit's SSR folder.
            Assert.Equal(Machine.Root + "/out/media/SSR", RepairInTheWizard().GetString("CURR_MEDIA_PATH"));
            RegistryKey sources = Registry.LocalMachine.CreateSubKey(SourceList);
            // Saved so that the finally block can write it back as an expandable string.
            object lastUsed = sources.GetValue("LastUsedSource");

            string media = Path.Combine(Pages.Machine.Dir, "media");
            // Lays out a second media root that holds a copy of the package under
            // SSRx64/Install/Media.
            Directory.CreateDirectory(media + "/SSRx64/Install/Media");
            File.Copy(Machine.Package, media + "/SSRx64/Install/Media/Alvovio System Recovery.msi", true);
            // This package schedules a restart, so Windows Installer succeeds with 3010.
            Process.Start("msibuild", "\"" + media + "/SSRx64/Install/Media/Alvovio System Recovery.msi\" -q \"INSERT INTO InstallExecuteSequence (Action, Sequence) VALUES ('ScheduleReboot', 6700)\"").WaitForExit();
            // With LastUsedSource empty, setup has to use the MediaKey value written on the next
            // line.
            sources.SetValue("LastUsedSource", "");
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Alvovio\Alvovio System Recovery").SetValue("MediaKey", media);
            try
            {
                SharedData sd = RepairInTheWizard(retval: 3010);
                Assert.Equal(media, sd.GetString("CURR_MEDIA_PATH"));
                Assert.True(sd.GetBool("BOOL_BER_INSTALL_REBOOT"));
                // After the repair, MediaKey is deleted and the media folder, written with
                // backslashes, is registered both as net source 1 and as the last used source.
                Assert.Null(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Alvovio\Alvovio System Recovery").GetValue("MediaKey"));
                Assert.Equal(media + @"\SSRx64\Install\Media", Registry.LocalMachine.OpenSubKey(SourceList + @"\Net").GetValue("1"));
                Assert.Equal(@"n;1;" + media + @"\SSRx64\Install\Media", Registry.LocalMachine.OpenSubKey(SourceList).GetValue("LastUsedSource"));

                // Neither is there: the prompt takes the root that holds the kit.
                // Setup closed its SourceList key, which Mono's registry shares with this one: open it again.
                Registry.LocalMachine.CreateSubKey(SourceList).SetValue("LastUsedSource", "n;1;/nowhere");
                // The answer is the root; setup appends SSR after a backslash, which is why the
                // expected path mixes separators.
                Assert.Equal(Machine.Root + @"/out/media\SSR", RepairInTheWizard(Machine.Root + "/out/media").GetString("CURR_MEDIA_PATH"));
            }
            finally
            {
                // Restores the saved value so that later tests in this process see the original
                // source.
                Registry.LocalMachine.CreateSubKey(SourceList).SetValue("LastUsedSource", lastUsed, RegistryValueKind.ExpandString);
            }
        }
    }
}
