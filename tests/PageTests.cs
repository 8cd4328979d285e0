/*
 * Drives setup's wizard pages inside the test process on the machine of Pages, checking radio
 * buttons, pressing keys and moving with Next and Back, then checks which page shows and what the
 * pages wrote to shared data. Maintenance runs start from the shared data that InitSharedData
 * builds. Fresh-install runs build their own shared data with typical mode and serial info and
 * list only the pages under test. Each test closes its wizard, and the test that deletes the .NET
 * 4 registry key recreates it in a finally block.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Alvovio.BackupExec.SSRSeqDlgs;
using Alvovio.IFrameSDK;
using Alvovio.IFrameSDK.Iframe2;
using Microsoft.Win32;
using Xunit;

namespace SSRSeqDlgs.Tests
{
    /// <summary>Pages driven in the host's wizard as a user would, on the machine of Pages.</summary>
    public class PageTests
    {
        /// <summary>
        /// Maintenance wizard with setup's full page sequence, opening on the maintenance type
        /// page.
        /// </summary>
        private static Wizard StartMaintenance(out SharedData sd)
        {
            SSRSeqDlgsSeq seq;
            sd = Pages.Maintenance(out seq);
            return Pages.Show(sd, seq.GetDialogs());
        }

        /// <summary>
        /// Shared data for a fresh typical install; the serial info writes its own shared values
        /// and is also stored under SERIALINFO.
        /// </summary>
        private static SharedData FreshInstall()
        {
            SharedData sd = new SharedData();
            sd.SetString("SSR_BOOL_INSTALL_FRESH", "");
            sd.SetBool("SSR_BOOL_INSTALL_TYPICAL", true);
            sd.SetBool("SSR_BOOL_INSTALL_CUSTOM", false);
            SSRInstInfo serial = new SSRInstInfo(false);
            serial.SetupShareData(sd);
            sd.SetObject("SERIALINFO", serial);
            return sd;
        }

        [Fact]
        public void MaintenanceChoiceDecidesWhatFollows()
        {
            SharedData sd;
            Wizard w = StartMaintenance(out sd);
            Assert.IsType<DlgMaintenanceType>(w.CurrentPage);
            // Next with the preselected choice leads to the custom feature page in add-options
            // mode.
            w.Next();
            Assert.IsType<DlgChooseCustom>(w.CurrentPage);
            Assert.True(sd.GetBool("BE_BOOL_INSTALL_ADDOPTIONS_MODE"));
            Assert.True(sd.GetBool("SSR_BOOL_INSTALL_CUSTOM"));

            w.Back();
            Pages.Click(Pages.Control<RadioButton>(w.CurrentPage, "removeRadioButton"));
            w.Next();
            // Choosing remove leads to the remove-data page and records the /UNINSTALL: switch.
            Assert.IsType<DlgRemoveData>(w.CurrentPage);
            Assert.True(sd.stringDictionary.ContainsKey("/UNINSTALL:"));

            w.Back();
            Pages.Click(Pages.Control<RadioButton>(w.CurrentPage, "repairRadioButton"));
            w.Next();
            Assert.IsType<DlgBEInstallReady>(w.CurrentPage);
            Assert.True(sd.GetBool("BE_BOOL_INSTALL_REPAIR_MODE"));
            // Switching to repair drops the /UNINSTALL: switch that the remove choice left behind.
            Assert.False(sd.stringDictionary.ContainsKey("/UNINSTALL:"));
            w.Close();
        }

        [Fact]
        public void ReadyPageSummarisesRepairAndRemoval()
        {
            SharedData sd;
            Wizard w = StartMaintenance(out sd);
            Pages.Click(Pages.Control<RadioButton>(w.CurrentPage, "repairRadioButton"));
            w.Next();
            string repair = Pages.Control<Label>(w.CurrentPage, "labelSummary").Text;
            Assert.StartsWith("Repair: Alvovio System Recovery", repair);
            // The summary carries the install folder from the parameter file that
            // Pages.Maintenance writes.
            Assert.Contains("\\Alvovio\\Alvovio System Recovery\\", repair);
            // Features show up by their string names, such as SSR_INST_FEATURE_LU.
            Assert.Contains("SSR_INST_FEATURE_LU", repair);

            w.Back();
            Pages.Click(Pages.Control<RadioButton>(w.CurrentPage, "removeRadioButton"));
            w.Next();
            // The second Next moves from the remove-data page to the ready page.
            w.Next();
            string removal = Pages.Control<Label>(w.CurrentPage, "labelSummary").Text;
            Assert.StartsWith("Remove: Alvovio System Recovery", removal);
            Assert.DoesNotContain("SSR_INST_FEATURE_LU", removal);
            w.Close();
        }

        [Theory]
        [InlineData("removeBEandData", "0")]
        [InlineData("removeBEOnly", "1")]
        public void RemoveDataChoiceSetsSaveData(string choice, string saveData)
        {
            SharedData sd;
            Wizard w = StartMaintenance(out sd);
            Pages.Click(Pages.Control<RadioButton>(w.CurrentPage, "removeRadioButton"));
            w.Next();
            Pages.Click(Pages.Control<RadioButton>(w.CurrentPage, choice));
            w.Next();
            Assert.IsType<DlgBEInstallReady>(w.CurrentPage);
            // removeBEandData stores /SAVEDATA: as 0 and removeBEOnly stores it as 1.
            Assert.Equal(saveData, sd.GetString("/SAVEDATA:"));

            // Back on the page, the other choice replaces it.
            w.Back();
            Pages.Click(Pages.Control<RadioButton>(w.CurrentPage, choice == "removeBEOnly" ? "removeBEandData" : "removeBEOnly"));
            w.Next();
            // Choosing the other button on a second visit flips the stored value, for example from
            // 0 to 1.
            Assert.Equal(saveData == "0" ? "1" : "0", sd.GetString("/SAVEDATA:"));
            w.Close();
        }

        [Fact]
        public void FeatureTreeTogglesAndHandsOnSwitches()
        {
            SharedData sd;
            Wizard w = StartMaintenance(out sd);
            w.Next();
            TreeView tree = Pages.Control<TreeView>(w.CurrentPage, "treeViewFeatures");
            TreeNode root = tree.Nodes[0];
            FeatureItem console = (FeatureItem)root.Nodes[1];
            // The root has five features; the second one, at index 1, is the console, whose
            // children carry /GRO: and then /AGENT:.
            Assert.Equal(5, root.Nodes.Count);
            Assert.Equal(new[] { "/GRO:", "/AGENT:" }, console.Nodes.Cast<FeatureItem>().Select(f => f.Switch));
            Assert.True(((FeatureItem)console.Nodes[0]).IsInstalling);

            tree.SelectedNode = console;
            // Space on the console node clears it together with both of its children.
            Pages.Press(tree, ' ');
            Assert.False(console.IsInstalling);
            Assert.False(((FeatureItem)console.Nodes[0]).IsInstalling);
            Assert.False(((FeatureItem)console.Nodes[1]).IsInstalling);

            tree.SelectedNode = console.Nodes[0];
            // Space on the GRO child checks it again and checks the console parent with it, while
            // the /AGENT: child stays cleared.
            Pages.Press(tree, ' ');
            Assert.True(console.IsInstalling);
            Assert.Contains("SSR_INST_GRO_DESC", ((FeatureItem)console.Nodes[0]).GetHTMLDescription());

            w.Next();
            Assert.IsType<DlgBEInstallReady>(w.CurrentPage);
            // Leaving the page passes on switches only for checked features: /GRO: and /CONSOLE:,
            // but not /AGENT:.
            Assert.True(sd.stringDictionary.ContainsKey("/GRO:"));
            Assert.True(sd.stringDictionary.ContainsKey("/CONSOLE:"));
            Assert.False(sd.stringDictionary.ContainsKey("/AGENT:"));
            w.Close();
        }

        [Fact]
        public void DisableTelemetryClearsTheMaintenanceBox()
        {
            SSRSeqDlgsSeq seq;
            SharedData sd = Pages.Maintenance(out seq);
            // /DISABLETELEMETRY: is set before the wizard shows, so the welcome box starts
            // unchecked and Next records false.
            sd.SetString("/DISABLETELEMETRY:", "");
            Wizard w = Pages.Show(sd, seq.GetDialogs());
            Assert.False(Pages.Control<CheckBox>(w.CurrentPage, "telemetryCheckBoxWelcome").Checked);
            w.Next();
            Assert.False(sd.GetBool("/TELEMETRY_SELECTED:"));
            w.Close();
        }

        [Fact]
        public void LicenceGatesNextInMinorUpgrade()
        {
            SharedData sd = FreshInstall();
            // In this mode the licence page shows its extra content but hides the telemetry box.
            sd.SetInt("SSR_INSTALL_MODE", 4);
            sd.SetBool("/TELEMETRY_SELECTED:", true);
            DlgWelcomeAgreement licence = new DlgWelcomeAgreement();
            Wizard w = Pages.Show(sd, new BaseDialog[] { licence, new DlgInstallComplete() });
            Assert.False(licence.EnableNext);
            Assert.True(licence.ShowMisc);
            Assert.False(Pages.Control<CheckBox>(licence, "telemetryCheckBoxWelcome").Visible);
            // The licence text is written to tempURL.htm in the machine's temp folder.
            Assert.Contains("THIS PRODUCT SHIPPED WITHOUT A PAPER LICENSE", File.ReadAllText(Path.Combine(Pages.Machine.Temp, "tempURL.htm")));

            Pages.Click(Pages.Control<RadioButton>(licence, "radioButtonWelLicAccept"));
            Assert.True(licence.EnableNext);
            Pages.Click(Pages.Control<RadioButton>(licence, "radioButtonWelLicDecline"));
            Assert.False(licence.EnableNext);
            w.Next();
            // Next has no effect while the licence is declined.
            Assert.Same(licence, w.CurrentPage);

            Pages.Click(Pages.Control<RadioButton>(licence, "radioButtonWelLicAccept"));
            w.Next();
            Assert.IsType<DlgInstallComplete>(w.CurrentPage);
            // The preset true is replaced by false once the page is left; the default of true
            // makes sure this reads a stored value.
            Assert.False(sd.GetBool("/TELEMETRY_SELECTED:", true));
            w.Close();
        }

        [Fact]
        public void TypicalSelectsEveryFeatureAndAddsUpSizes()
        {
            SharedData sd = FreshInstall();
            Wizard w = Pages.Show(sd, new BaseDialog[] { new DlgTypicalCustomType(), new DlgChooseCustom(), new DlgInstallComplete() });
            w.Next();
            Assert.IsType<DlgInstallComplete>(w.CurrentPage);
            // Typical mode passes on every feature switch, seven in all.
            foreach (string s in new[] { "/SERVICE:", "/CONSOLE:", "/GRO:", "/AGENT:", "/BROWSER:", "/CD:", "/LIVEUPDATE:" })
                Assert.True(sd.stringDictionary.ContainsKey(s), s);
            // The expected size is 665600 plus 7 × 10, which is 665670.
            Assert.Equal(665600 + 7 * 10, sd.GetInt("INST_REQUIRED_DISK_SIZE"));
            w.Close();

            // Without .NET 4 its size is added; silent runs are custom.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full");
            try
            {
                sd = FreshInstall();
                sd.SetString("/S:", "");
                DlgTypicalCustomType type = new DlgTypicalCustomType();
                w = Pages.Show(sd, new BaseDialog[] { type, new DlgChooseCustom() });
                // With /S: set, the type page preselects custom, so Next goes to the feature page.
                Assert.True(Pages.Control<RadioButton>(type, "installCustomRadioButton").Checked);
                w.Next();
                Assert.IsType<DlgChooseCustom>(w.CurrentPage);
                w.Close();

                sd = FreshInstall();
                w = Pages.Show(sd, new BaseDialog[] { new DlgTypicalCustomType(), new DlgInstallComplete() });
                w.Next();
                // Without .NET 4 the total grows by 2097152, from 665670 to 2762822.
                Assert.Equal(665600 + 7 * 10 + 2097152, sd.GetInt("INST_REQUIRED_DISK_SIZE"));
                w.Close();
            }
            finally
            {
                // Recreates the key with Install=1 so that later tests find .NET 4 present.
                Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full").SetValue("Install", 1);
            }
        }
    }
}
