/*
 * Drives the complete page and the survey page with hand-filled SharedData, either through a
 * Wizard or by calling page methods directly. The tests check which controls show, where Next
 * leads and what each page writes back to shared data and to the registry. The telemetry tests run
 * the survey's Next against Pages.StatsServer and compare each posted name=value pair. They also
 * check the InstallTelemetryData registry value that is kept when nothing is posted.
 */
using System.Linq;
using System.Windows.Forms;
using Alvovio.BackupExec.SSRSeqDlgs;
using Alvovio.IFrameSDK;
using Alvovio.IFrameSDK.Iframe2;
using Microsoft.Win32;
using Xunit;

namespace SSRSeqDlgs.Tests
{
    /// <summary>The complete and survey pages, and the telemetry that the survey's Next sends.</summary>
    public class SurveyTests
    {
        private const string ProductKey = @"SOFTWARE\Alvovio\Alvovio System Recovery";

        /// <summary>
        /// Shared data for a successful install in mode 0. SURVEYFINISH_CHECKED is set to an empty
        /// string so that tests can see it being removed.
        /// </summary>
        private static SharedData Installed()
        {
            SharedData sd = new SharedData();
            sd.SetInt("SSR_INSTALL_MODE", 0);
            sd.SetBool("BOOL_SSR_INSTALL_SUCCESSFUL", true);
            sd.SetString("SURVEYFINISH_CHECKED", "");
            return sd;
        }

        private static DlgSSRSurvery FillSurvey(DlgSSRSurvery survey, string comment)
        {
            // Each scale entry starts with its score. Saving keeps only that number, so these
            // three choices become "10", "5" and "0".
            Pages.Control<ComboBox>(survey, "cbAlvovioRecommend").Text = "10 - Extremely Likely";
            Pages.Control<ComboBox>(survey, "cbBERecommend").Text = "5 - Neither Likely nor Unlikely";
            Pages.Control<ComboBox>(survey, "cbBEInstallExperience").Text = "0 - Not at all Satisfied";
            Pages.Control<TextBox>(survey, "rtbBEExperience").Text = comment;
            return survey;
        }

        [Theory]
        [InlineData("SETUP CANCELLED", null, "-1")]
        [InlineData("SEE ERROR DETAILS AT ", "1603", null)]
        public void CompletePageShowsFailureAndCancel(string text, string retval, string failedId)
        {
            SharedData sd = new SharedData();
            sd.SetString("/UNINSTALL:", "");
            if (retval != null) sd.SetString("BE_INT_INSTALL_RETVAL", retval);
            if (failedId != null) sd.SetString("SHARED_STRING_FAILED_INSTALLER_ID", failedId);
            DlgInstallComplete done = new DlgInstallComplete();
            Wizard w = Pages.Show(sd, new BaseDialog[] { done });
            // StartsWith is used because the failure text has details after the shown prefix. The
            // survey checkbox stays hidden for both failure and cancel.
            Assert.StartsWith(text, Pages.Control<Label>(done, "labelResult").Text);
            Assert.False(Pages.Control<CheckBox>(done, "checkBoxSurvey").Visible);
            w.Close();
        }

        [Fact]
        public void CompleteChoicesDecideTheSurvey()
        {
            SharedData sd = Installed();
            sd.SetBool("BOOL_BER_INSTALL_REBOOT", true);
            DlgInstallComplete done = new DlgInstallComplete();
            Wizard w = Pages.Show(sd, new BaseDialog[] { done, new DlgSSRSurvery() });
            Assert.Equal("SUCCESS_MSG", Pages.Control<Label>(done, "labelResult").Text);
            Assert.Equal("FINISH", done.NextButtonText);
            Assert.False(done.ShowBack || done.ShowCancel);
            Assert.True(Pages.Control<CheckBox>(done, "checkBoxReboot").Visible);
            Pages.Control<CheckBox>(done, "checkBoxReadme").Checked = true;
            Pages.Control<CheckBox>(done, "checkBoxSurvey").Checked = true;
            // With the survey checked, Next moves to the survey page. SSR_SHOW_README is set from
            // the readme box, and SSR_REBOOT_CHECKED stays false because the reboot box was shown
            // but not checked.
            w.Next();
            Assert.IsType<DlgSSRSurvery>(w.CurrentPage);
            Assert.True(sd.GetBool("SSR_SHOW_README"));
            Assert.False(sd.GetBool("SSR_REBOOT_CHECKED"));

            // Without the survey, this page's Finish schedules the readme for after the restart and restarts.
            w.Back();
            Pages.Control<CheckBox>(done, "checkBoxSurvey").Checked = false;
            Pages.Control<CheckBox>(done, "checkBoxReboot").Checked = true;
            sd.SetString("/DEST:", @"C:\SSR\");
            RegistryKey runOnce = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce");
            // Clears any earlier BEViewReadme, so the later assertion only sees the value written
            // by this Finish.
            runOnce.DeleteValue("BEViewReadme", false);
            w.Next();
            // Unchecking the survey removes the SURVEYFINISH_CHECKED key entirely rather than
            // clearing its value.
            Assert.False(sd.stringDictionary.ContainsKey("SURVEYFINISH_CHECKED"));
            Assert.True(w.Finished);
            // The readme path is /DEST: followed by Shared\Readme.htm, wrapped in quotes. For
            // C:\SSR\ this gives "C:\SSR\Shared\Readme.htm".
            Assert.Equal("\"C:\\SSR\\Shared\\Readme.htm\"", Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce").GetValue("BEViewReadme"));
            Assert.Contains("Restart requested", System.IO.File.ReadAllText(Logger.LogFilePath));
        }

        [Fact]
        public void SurveyScalesRefuseTypedTextAndSaveScores()
        {
            SharedData sd = Installed();
            DlgSSRSurvery survey = new DlgSSRSurvery();
            Wizard w = Pages.Show(sd, new BaseDialog[] { survey });
            ComboBox recommend = Pages.Control<ComboBox>(survey, "cbAlvovioRecommend");
            // The recommend scale has one more entry than the experience scale, which has 11
            // entries.
            Assert.Equal(12, recommend.Items.Count);
            Assert.Equal(11, Pages.Control<ComboBox>(survey, "cbBEInstallExperience").Items.Count);
            Assert.Equal("Complete Survey", recommend.Text);
            // "11" is not an entry, so typing it leaves the text unchanged.
            recommend.Text = "11";
            Assert.Equal("Complete Survey", recommend.Text);

            FillSurvey(survey, "fine");
            w.Next();
            Assert.True(w.Finished);
            Assert.Equal("10", sd.GetString("SSR_STRING_SURVEY_SELECTIONLINE1"));
            Assert.Equal("5", sd.GetString("SSR_STRING_SURVEY_SELECTIONLINE2"));
            Assert.Equal("0", sd.GetString("SSR_STRING_SURVEY_SELECTIONLINE3"));
            Assert.Equal("fine", sd.GetString("SSR_STRING_SURVEY_SUGGESTIONTEXT"));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ParticipationFollowsSkipAndCommentsKeep250(bool skip)
        {
            SharedData sd = Installed();
            DlgSSRSurvery survey = new DlgSSRSurvery();
            Wizard w = Pages.Show(sd, new BaseDialog[] { survey });
            // A 300-character comment checks the cut to 250 characters.
            FillSurvey(survey, new string('x', 300));
            Pages.Control<CheckBox>(survey, "skipSurveyCheckBox").Checked = skip;
            survey.SaveParamsToSharedData();
            Assert.Equal(!skip, sd.GetBool("SSR_BOOL_PARTICIPATE_SURVEY"));
            // When skipped, participation is false and the suggestion text is saved as an empty
            // string. Otherwise only the first 250 characters are kept.
            Assert.Equal(skip ? "" : new string('x', 250), sd.GetString("SSR_STRING_SURVEY_SUGGESTIONTEXT"));
            w.Close();
        }

        /// <summary>
        /// Runs the survey without a Wizard, setting m_sharedData before OnShow, then filling,
        /// saving and calling OnNext. The comment "a b&amp;c" checks escaping, where it becomes
        /// o=a%20b%26c.
        /// </summary>
        private static void SurveyNext(SharedData sd)
        {
            DlgSSRSurvery survey = new DlgSSRSurvery();
            survey.m_sharedData = sd;
            survey.OnShow();
            FillSurvey(survey, "a b&c");
            survey.SaveParamsToSharedData();
            survey.OnNext();
        }

        [Fact]
        public void SurveyNextPostsEveryTelemetryItem()
        {
            SSRSeqDlgsSeq seq;
            SharedData sd = Pages.Maintenance(out seq);
            sd.SetBool("BOOL_SSR_INSTALL_SUCCESSFUL", true);
            sd.SetInt("BE_INT_INSTALL_RETVAL", 0);
            string[] posts;
            using (Pages.StatsServer server = new Pages.StatsServer())
            {
                SurveyNext(sd);
                // Posts is read inside the using block, before the server is disposed.
                posts = server.Posts;
            }
            Assert.Single(posts);
            // A recorded post is the address, a tab, then the body. Only one post is expected.
            Assert.StartsWith("http://stats.internal.example/telemetry/stats.php?\t", posts[0]);
            string[] pairs = posts[0].Split('\t')[1].Split('&');
            // The names must appear exactly in this order, not just all be present.
            Assert.Equal("product version e module error build MID OS a b c d f g h i j k l m n o p q r".Split(' '), pairs.Select(p => p.Split('=')[0]));
            string mid = (string)Registry.LocalMachine.OpenSubKey(ProductKey).GetValue("TelemetryID");
            // Values are percent-escaped: a space becomes %20, parentheses become %28 and %29, and
            // commas become %2C. l, m and n are the scores 10, 5 and 0 from FillSurvey.
            foreach (string pair in new[] { "product=Alvovio%20System%20Recovery%20%2864-bit%29", "version=11.0.5000.0", "module=install", "build=5000",
                "MID=" + System.Uri.EscapeDataString(mid), "a=1", "b=0", "d=0", "g=1", "h=SERVICE%2CCONSOLE%2CGRO%2CAGENT%2CBROWSER%2CCD%2CLIVEUPDATE",
                "i=0", "l=10", "m=5", "n=0", "o=a%20b%26c", "r=1111111" })
                Assert.Contains(pair, pairs);
        }

        [Fact]
        public void UnsentTelemetryIsKeptUnlessRemoving()
        {
            SSRSeqDlgsSeq seq;
            SharedData sd = Pages.Maintenance(out seq);
            RegistryKey key = Registry.LocalMachine.CreateSubKey(ProductKey);
            // Removes any earlier value, so the null check below reflects only this run.
            key.DeleteValue("InstallTelemetryData", false);
            sd.SetString("/UNINSTALL:", "");
            // With /UNINSTALL: set, no StatsServer is running and nothing is stored in
            // InstallTelemetryData.
            SurveyNext(sd);
            Assert.Null(key.GetValue("InstallTelemetryData"));

            sd.stringDictionary.Remove("/UNINSTALL:");
            // With /UNINSTALL: removed, the same unposted data is kept in the registry. It is
            // stored as the body alone, from product= through &r=1111111, without the address.
            SurveyNext(sd);
            string kept = (string)Registry.LocalMachine.OpenSubKey(ProductKey).GetValue("InstallTelemetryData");
            Assert.StartsWith("product=Alvovio%20System%20Recovery", kept);
            Assert.EndsWith("&r=1111111", kept);
        }
    }
}
