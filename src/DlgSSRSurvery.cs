/*
 * Runs a survey page in the setup sequence, with three rating boxes, a free-text comment, and the
 * actions taken when the user moves on. OnShow fills the boxes with rating scales and records the
 * user as not taking part. Each box's TextChanged handler rejects any text outside its scale by
 * restoring the placeholder. On Next the host calls Pass, then SaveParamsToSharedData, then
 * OnNext, as their summaries state. The save step turns rating labels into score strings in shared
 * data, and OnNext then shows or schedules the readme, sends telemetry and restarts if asked, all
 * driven by values in m_sharedData.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using Alvovio.BackupExec.SSRSeqDlgs.Telemetry;
using Alvovio.IFrameSDK.CommonOps;
using Alvovio.IFrameSDK.Iframe2;
using Microsoft.Win32;

namespace Alvovio.BackupExec.SSRSeqDlgs
{
    /// <summary>
    /// Survey dialog whose state passes to later steps only through m_sharedData keys, not through
    /// its own fields.
    /// </summary>
    public class DlgSSRSurvery : BaseDialog
    {
        /// <summary>
        /// Never assigned in InitializeComponent, so it stays null here and Dispose skips it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cbBERecommend;
        private System.Windows.Forms.ComboBox cbBEInstallExperience;
        private System.Windows.Forms.Label lbBEInstallExperienc;
        private System.Windows.Forms.TextBox rtbBEExperience;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox skipSurveyCheckBox;
        private System.Windows.Forms.ComboBox cbAlvovioRecommend;

        public DlgSSRSurvery()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Main entry point for DlgSSRSurvery. This method is called right before 
        /// showing the dialog. You can do any needed initialization in this method.
        /// </summary>
        public override int OnShow()
        {
            // Hidden, so the user cannot tick it on this page; SaveParamsToSharedData reads its
            // Checked state, which decides whether answers are saved.
            this.skipSurveyCheckBox.Visible = false;
            Logger.Log_Write("Show Survery dialog.");
            // Fills the boxes and sets each one to the placeholder; those Text assignments raise
            // TextChanged, which accepts the placeholder.
            SurveyScaleList();

            // Stays false unless SaveParamsToSharedData runs, which overwrites it from the
            // checkbox.
            m_sharedData.SetBool("SSR_BOOL_PARTICIPATE_SURVEY", false);
            return 0;
        }

        /// <summary>
        /// Show Readme if required
        /// </summary>
        internal void RunReadMe()
        {
            // Both a request in shared data and a non-silent run are required; otherwise nothing
            // is opened or scheduled.
            if (m_sharedData.GetBool("SSR_SHOW_README") && !Silent)
            {
                Logger.Log_Write("Executing inside RunReadMe");

                //Get the Readme file name
                String ReadmeFileName = SSRSeqDlgsSeq.GetReadmeFileName(m_sharedData.GetString("/SSRLANG:"));

                // Plain concatenation, so "/DEST:" must end in a backslash; for example "C:\App\"
                // and "R.txt" give "C:\App\Shared\R.txt".
                String ReadmeFileFullName = m_sharedData.GetString("/DEST:") + @"Shared\" + ReadmeFileName;

                Logger.Log_Write("RunReadMe file name -" + ReadmeFileName);

                //Launch Readme if Reboot is not selected
                if (m_sharedData.GetBool("SSR_REBOOT_CHECKED"))
                {
                    // With a restart pending, opening the file now would be cut off, so it is
                    // deferred to the next logon.
                    CRegOps regOps = new CRegOps();

                    Logger.Log_Write("Reboot Ststem is selected. README will be shown after REBOOT.");
                    Logger.Log_Write("RunOnce Key created - " + ReadmeFileFullName);

                    // A RunOnce value under the current user runs once at that user's next logon
                    // and Windows then deletes it; quotes keep paths containing spaces intact.
                    regOps.WriteRegValue("\"" + ReadmeFileFullName + "\"", "BEViewReadme", @"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce",
                                Microsoft.Win32.RegistryHive.CurrentUser, String.Empty);
                }
                else
                {
                    // No restart is pending, so the file is opened at once.
                    Process.Start(ReadmeFileFullName);
                }
            }
        }

        internal void RebootSystem()
        {
            // Restarts only when the reboot flag in shared data is set; otherwise OnNext simply
            // finishes.
            if (m_sharedData.GetBool("SSR_REBOOT_CHECKED"))
            {
                Logger.Log_Write("The installation process detected a reboot is required.");
                Logger.Log_Write("The REBOOT switch was detected. A system restart has been initiated.");
                // The logger is shut down first so the lines above are written before the restart
                // is requested.
                Logger.Log_ShutDownAndWait(10000);
                CMiscOps.MISC_RebootSystem();
            }
        }

        private void RunFinalTelemetry()
        {
            Logger.Log_Write("User Opt-in for Telemetry..");
            // The telemetry object is given the whole shared store, so it can see the survey
            // answers, since OnNext runs after SaveParamsToSharedData.
            SSRTelemetry telemetryClient = new SSRTelemetry(m_sharedData);
            telemetryClient.TransmitTelemetry();
        }

        /// <summary>
        /// This method is called when user clicks Next.
        /// Return false to stay on this dialog, true to go on.
        /// </summary>
        /// <returns></returns>
        public override bool Pass()
        {
            CRegOps regOps = new CRegOps();
            // Default used if the registry read leaves the value untouched, which keeps the "TRUE"
            // test below false.
            string value = "FALSE";
            // Maintenance and uninstall runs always let the user move on.
            bool bUpdateInstallMode = m_sharedData.GetInt("SSR_INSTALL_MODE") == SSRInstallDefines.INT_INSTALL_MAINTENANCE_MODE;
            bool bUninstall = m_sharedData.stringDictionary.ContainsKey("/UNINSTALL:");

            // The value must exist and be read successfully (a return of 0); if either check
            // fails, Next proceeds.
            if (regOps.IsValidValue("TelemetryStatus", @"SOFTWARE\Alvovio\Alvovio System Recovery", RegistryHive.LocalMachine, string.Empty) && (regOps.ReadRegValue(ref value, "TelemetryStatus", @"SOFTWARE\Alvovio\Alvovio System Recovery", RegistryHive.LocalMachine, string.Empty) == 0))
            {
                // Holds the page only when every condition holds: status "TRUE", not maintenance,
                // not uninstall, and the "SURVEYFINISH_CHECKED" key present; for example, the same
                // state during an uninstall returns true.
                if (value.Equals("TRUE") && !bUpdateInstallMode && !bUninstall && (m_sharedData.stringDictionary.ContainsKey("SURVEYFINISH_CHECKED")))
                    return false;
                else
                    return true;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// When the skip checkbox is checked, the survey controls are disabled.
        /// When it is unchecked, they are enabled again.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void skipSurveyCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            // Turns every survey label and input on or off together, so a skipped survey leaves
            // nothing editable.
            if (this.skipSurveyCheckBox.Checked)
            {
                this.label1.Enabled = false;
                this.cbAlvovioRecommend.Enabled = false;
                this.label2.Enabled = false;
                this.cbBERecommend.Enabled = false;
                this.lbBEInstallExperienc.Enabled = false;
                this.cbBEInstallExperience.Enabled = false;
                this.label3.Enabled = false;
                this.rtbBEExperience.Enabled = false;
                Logger.Log_Write("Not participate the Survey.");
            }
            else
            {
                this.label1.Enabled = true;
                this.cbAlvovioRecommend.Enabled = true;
                this.label2.Enabled = true;
                this.cbBERecommend.Enabled = true;
                this.lbBEInstallExperienc.Enabled = true;
                this.cbBEInstallExperience.Enabled = true;
                this.label3.Enabled = true;
                this.rtbBEExperience.Enabled = true;
                Logger.Log_Write("Participate Survey.");
            }
        }

        /// <summary>
        /// Save any user given inputs to sharedData. Any data saved here can further be used 
        /// by other dialogs.
        /// This method is called after Pass() and before going to the nextdialog.
        /// </summary>
        /// <returns>0 on success and non-zero on failure</returns>
        public override int SaveParamsToSharedData()
        {
            // Taking part is the skip checkbox left clear.
            m_sharedData.SetBool("SSR_BOOL_PARTICIPATE_SURVEY", !this.skipSurveyCheckBox.Checked);
            // When skipped, no survey strings are written, so those keys keep whatever shared data
            // already held.
            if (!this.skipSurveyCheckBox.Checked)
            {
                // The comment is cut when it is longer than 250 characters. For example, a
                // 300-character comment keeps its first 250 characters.
                if (rtbBEExperience.Text.Length > 250)
                {
                    // Written back into the box, so the truncated text is also what the user now
                    // sees.
                    rtbBEExperience.Text = rtbBEExperience.Text.Substring(0, 250);
                }
                // Each rating is stored in converted form, so only the anchor labels become
                // numbers and other entries keep their display text.
                m_sharedData.SetString("SSR_STRING_SURVEY_SELECTIONLINE1", 
                    TransmitString(this.cbAlvovioRecommend.Text));
                m_sharedData.SetString("SSR_STRING_SURVEY_SELECTIONLINE2", 
                    TransmitString(this.cbBERecommend.Text));
                m_sharedData.SetString("SSR_STRING_SURVEY_SELECTIONLINE3", 
                    TransmitString(this.cbBEInstallExperience.Text));
                // Stored as typed, with no conversion.
                m_sharedData.SetString("SSR_STRING_SURVEY_SUGGESTIONTEXT", this.rtbBEExperience.Text);
            }
            return base.SaveParamsToSharedData();
        }

        /// <summary>
        /// This function is used for transform selected survey string to number string.
        /// </summary>
        /// <param name="sTransmitString">The string of selected Item</param>
        /// <returns>Number string</returns>
        private string TransmitString(string sTransmitString)
        {
            // Exact matches against both scales, since the recommend and satisfaction boxes use
            // different wording for the 10, 5 and 0 anchors.
            if ((sTransmitString.CompareTo(Resources.string_INSTALLSURVEY_10EXTREMELYLIKELY) == 0) ||
                (sTransmitString.CompareTo(Resources.string_INSTALLSURVEY_10EXTREMELYSATISFIED) == 0))
            {
                sTransmitString = "10";
            }
            else if ((sTransmitString.CompareTo(Resources.string_INSTALLSURVEY_5NEILIKENORUNLIKE) == 0) ||
                (sTransmitString.CompareTo(Resources.string_INSTALLSURVEY_5NEISATISNORDISSSATIS) == 0))
            {
                sTransmitString = "5";
            }
            else if ((sTransmitString.CompareTo(Resources.string_INSTALLSURVEY_0NOTATALLLIKELY) == 0) ||
                (sTransmitString.CompareTo(Resources.string_INSTALLSURVEY_0NOTATALLSATISFIED) == 0))
            {
                sTransmitString = "0";
            }
            else if ((sTransmitString.CompareTo(Resources.string_INSTALLSURVEY_CLICKHERE) == 0))
            {
                // An untouched placeholder is saved as an empty string, meaning no answer.
                sTransmitString = "";
            }
            else if ((sTransmitString.CompareTo(Resources.string_INSTALLSURVEY_NOTAPPLICABLE) == 0))
            {
                // Fixed text, independent of the localized resource text.
                sTransmitString = "Not applicable";
            }
            // Any other text, such as the entries from 9 down to 1, is returned unchanged.
            return sTransmitString;
        }

        /// <summary>
        /// Process key messages before they are dispatched to controls. Return
        /// true from this method if you want to stop the further processing of
        /// the message.
        /// </summary>
        /// <param name="m">Message</param>
        /// <returns></returns>
        protected override bool ProcessKeyPreview(ref Message m)
        {
            // In Windows, 258 is the WM_CHAR message and 13 a carriage return; returning false
            // skips the base preview so Enter reaches the focused control, such as the comment
            // box, which accepts returns.
            if(m.WParam.ToInt32() == 13 && m.Msg == 258)
                return false;

            return base.ProcessKeyPreview(ref m);
        }

        /// <summary>
        /// This method is called when Next button is clicked and 
        /// after Pass() and SaveParamsToSharedData() methods are called.
        /// </summary>
        /// <returns></returns>
        public override int OnNext()
        {
            // Order matters: the readme is opened or its RunOnce entry written, and telemetry
            // sent, before any restart that ends the process.
            RunReadMe();
            RunFinalTelemetry();
            RebootSystem();
            return 0;
        }

        /// <summary>
        /// The boxes accept typing, so any text not in the scale is replaced with the placeholder
        /// and focus stays on the box.
        /// </summary>
        private void cbAlvovioRecommend_TextChanged(object sender, EventArgs e)
        {
            if (!VerifySurveyItems(this.cbAlvovioRecommend))
            {
                // This assignment raises TextChanged again, but the placeholder passes the check,
                // so it cannot loop.
                this.cbAlvovioRecommend.Text = Resources.string_INSTALLSURVEY_CLICKHERE;
                cbAlvovioRecommend.Focus();
            }
        }

        private void cbBERecommend_TextChanged(object sender, EventArgs e)
        {
            if (!VerifySurveyItems(this.cbBERecommend))
            {
                this.cbBERecommend.Text = Resources.string_INSTALLSURVEY_CLICKHERE;
                cbBERecommend.Focus();
            }
        }

        private void cbBEInstallExperience_TextChanged(object sender, EventArgs e)
        {
            if (!VerifySurveyItems(this.cbBEInstallExperience))
            {
                this.cbBEInstallExperience.Text = Resources.string_INSTALLSURVEY_CLICKHERE;
                cbBEInstallExperience.Focus();
            }
        }

        /// <summary>
        /// Selects the scale by the box's Name property, so each box needs a distinct Name set in
        /// InitializeComponent; a box matching neither branch always fails.
        /// </summary>
        private bool VerifySurveyItems(ComboBox cbSelectedItem)
        {
            // The two recommend boxes share the likelihood scale, including "not applicable" and
            // the placeholder.
            if ((cbSelectedItem.Name == this.cbAlvovioRecommend.Name) 
                || (cbSelectedItem.Name == this.cbBERecommend.Name))
            {
                // The box text is compared exactly with the entries that SurveyScaleList adds.
                if ((cbSelectedItem.Text.CompareTo(Resources.string_INSTALLSURVEY_NOTAPPLICABLE) == 0) ||
                    (cbSelectedItem.Text.CompareTo(Resources.string_INSTALLSURVEY_10EXTREMELYLIKELY) == 0) ||
                    (cbSelectedItem.Text.CompareTo(Resources.string_INSTALLSURVEY_9) == 0) ||
                    (cbSelectedItem.Text.CompareTo(Resources.string_INSTALLSURVEY_8) == 0) ||
                    (cbSelectedItem.Text.CompareTo(Resources.string_INSTALLSURVEY_7) == 0) ||
                    (cbSelectedItem.Text.CompareTo(Resources.string_INSTALLSURVEY_6) == 0) ||
                    (cbSelectedItem.Text.CompareTo(Resources.string_INSTALLSURVEY_5NEILIKENORUNLIKE) == 0) ||
                    (cbSelectedItem.Text.CompareTo(Resources.string_INSTALLSURVEY_4) == 0) ||
                    (cbSelectedItem.Text.CompareTo(Resources.string_INSTALLSURVEY_3) == 0) ||
                    (cbSelectedItem.Text.CompareTo(Resources.string_INSTALLSURVEY_2) == 0) ||
                    (cbSelectedItem.Text.CompareTo(Resources.string_INSTALLSURVEY_1) == 0) ||
                    (cbSelectedItem.Text.CompareTo(Resources.string_INSTALLSURVEY_0NOTATALLLIKELY) == 0) ||
                    (cbSelectedItem.Text.CompareTo(Resources.string_INSTALLSURVEY_CLICKHERE) == 0))
                {
                    return true;
                }
            }
            else if (cbSelectedItem.Name == this.cbBEInstallExperience.Name)
            {
                if ((cbSelectedItem.Text.CompareTo(Resources.string_INSTALLSURVEY_10EXTREMELYSATISFIED) == 0) ||
                    (cbSelectedItem.Text.CompareTo(Resources.string_INSTALLSURVEY_9) == 0) ||
                    (cbSelectedItem.Text.CompareTo(Resources.string_INSTALLSURVEY_8) == 0) ||
                    (cbSelectedItem.Text.CompareTo(Resources.string_INSTALLSURVEY_7) == 0) ||
                    (cbSelectedItem.Text.CompareTo(Resources.string_INSTALLSURVEY_6) == 0) ||
                    (cbSelectedItem.Text.CompareTo(Resources.string_INSTALLSURVEY_5NEISATISNORDISSSATIS) == 0) ||
                    (cbSelectedItem.Text.CompareTo(Resources.string_INSTALLSURVEY_4) == 0) ||
                    (cbSelectedItem.Text.CompareTo(Resources.string_INSTALLSURVEY_3) == 0) ||
                    (cbSelectedItem.Text.CompareTo(Resources.string_INSTALLSURVEY_2) == 0) ||
                    (cbSelectedItem.Text.CompareTo(Resources.string_INSTALLSURVEY_1) == 0) ||
                    (cbSelectedItem.Text.CompareTo(Resources.string_INSTALLSURVEY_0NOTATALLSATISFIED) == 0) ||
                    (cbSelectedItem.Text.CompareTo(Resources.string_INSTALLSURVEY_CLICKHERE) == 0))
                {
                    return true;
                }
            }
            // Reached for any text outside the chosen scale, for example a single typed character.
            return false;
        }

        /// <summary>
        /// Builds the likelihood list once for the first two boxes, then reuses the same list
        /// object for the satisfaction scale.
        /// </summary>
        private void SurveyScaleList()
        {
            List<string> surveyScaleList = new List<string>();
            surveyScaleList.Add(Resources.string_INSTALLSURVEY_NOTAPPLICABLE);
            surveyScaleList.Add(Resources.string_INSTALLSURVEY_10EXTREMELYLIKELY);
            surveyScaleList.Add(Resources.string_INSTALLSURVEY_9);
            surveyScaleList.Add(Resources.string_INSTALLSURVEY_8);
            surveyScaleList.Add(Resources.string_INSTALLSURVEY_7);
            surveyScaleList.Add(Resources.string_INSTALLSURVEY_6);
            surveyScaleList.Add(Resources.string_INSTALLSURVEY_5NEILIKENORUNLIKE);
            surveyScaleList.Add(Resources.string_INSTALLSURVEY_4);
            surveyScaleList.Add(Resources.string_INSTALLSURVEY_3);
            surveyScaleList.Add(Resources.string_INSTALLSURVEY_2);
            surveyScaleList.Add(Resources.string_INSTALLSURVEY_1);
            surveyScaleList.Add(Resources.string_INSTALLSURVEY_0NOTATALLLIKELY);

            cbAlvovioRecommend.Items.Clear();
            foreach (string item in surveyScaleList)
            {
                this.cbAlvovioRecommend.Items.Add(item);
            }
            // The placeholder is shown as text but is not one of the items, so it cannot be chosen
            // again from the list.
            cbAlvovioRecommend.Text = Resources.string_INSTALLSURVEY_CLICKHERE;

            foreach (string item in surveyScaleList)
            {
                this.cbBERecommend.Items.Add(item);
            }
            cbBERecommend.Text = Resources.string_INSTALLSURVEY_CLICKHERE;
            
            {
                // Cleared before refilling, so the experience box receives only the 11
                // satisfaction entries, not the likelihood ones.
                surveyScaleList.Clear();
                surveyScaleList.Add(Resources.string_INSTALLSURVEY_10EXTREMELYSATISFIED);
                surveyScaleList.Add(Resources.string_INSTALLSURVEY_9);
                surveyScaleList.Add(Resources.string_INSTALLSURVEY_8);
                surveyScaleList.Add(Resources.string_INSTALLSURVEY_7);
                surveyScaleList.Add(Resources.string_INSTALLSURVEY_6);
                surveyScaleList.Add(Resources.string_INSTALLSURVEY_5NEISATISNORDISSSATIS);
                surveyScaleList.Add(Resources.string_INSTALLSURVEY_4);
                surveyScaleList.Add(Resources.string_INSTALLSURVEY_3);
                surveyScaleList.Add(Resources.string_INSTALLSURVEY_2);
                surveyScaleList.Add(Resources.string_INSTALLSURVEY_1);
                surveyScaleList.Add(Resources.string_INSTALLSURVEY_0NOTATALLSATISFIED);
                foreach (string item in surveyScaleList)
                {
                    this.cbBEInstallExperience.Items.Add(item);
                }
                cbBEInstallExperience.Text = Resources.string_INSTALLSURVEY_CLICKHERE;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                // Only managed components are released, and only when disposing.
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }


        /// <summary>
        /// Text and layout come from the form's resource file under each control's key; Name values
        /// set here are what VerifySurveyItems compares, and the dialog shows neither Back nor
        /// Cancel, so Next is the only way forward.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DlgSSRSurvery));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cbBERecommend = new System.Windows.Forms.ComboBox();
            this.cbBEInstallExperience = new System.Windows.Forms.ComboBox();
            this.lbBEInstallExperienc = new System.Windows.Forms.Label();
            this.rtbBEExperience = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.skipSurveyCheckBox = new System.Windows.Forms.CheckBox();
            this.cbAlvovioRecommend = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // cbAlvovioRecommend
            // 
            this.cbAlvovioRecommend.FormattingEnabled = true;
            resources.ApplyResources(this.cbAlvovioRecommend, "cbAlvovioRecommend");
            this.cbAlvovioRecommend.Name = "cbAlvovioRecommend";
            this.cbAlvovioRecommend.TextChanged += new System.EventHandler(this.cbAlvovioRecommend_TextChanged);
            // 
            // cbBERecommend
            // 
            this.cbBERecommend.FormattingEnabled = true;
            resources.ApplyResources(this.cbBERecommend, "cbBERecommend");
            this.cbBERecommend.Name = "cbBERecommend";
            this.cbBERecommend.TextChanged += new System.EventHandler(this.cbBERecommend_TextChanged);
            // 
            // cbBEInstallExperience
            // 
            this.cbBEInstallExperience.FormattingEnabled = true;
            resources.ApplyResources(this.cbBEInstallExperience, "cbBEInstallExperience");
            this.cbBEInstallExperience.Name = "cbBEInstallExperience";
            this.cbBEInstallExperience.TextChanged += new System.EventHandler(this.cbBEInstallExperience_TextChanged);
            // 
            // lbBEInstallExperienc
            // 
            resources.ApplyResources(this.lbBEInstallExperienc, "lbBEInstallExperienc");
            this.lbBEInstallExperienc.Name = "lbBEInstallExperienc";
            // 
            // rtbBEExperience
            // 
            this.rtbBEExperience.AcceptsReturn = true;
            resources.ApplyResources(this.rtbBEExperience, "rtbBEExperience");
            this.rtbBEExperience.Name = "rtbBEExperience";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // skipSurveyCheckBox
            // 
            resources.ApplyResources(this.skipSurveyCheckBox, "skipSurveyCheckBox");
            this.skipSurveyCheckBox.Name = "skipSurveyCheckBox";
            this.skipSurveyCheckBox.UseCompatibleTextRendering = true;
            this.skipSurveyCheckBox.UseVisualStyleBackColor = true;
            this.skipSurveyCheckBox.CheckedChanged += new System.EventHandler(this.skipSurveyCheckBox_CheckedChanged);
            // 
            // DlgSSRSurvery
            // 
            this.AlreadyShown = true;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.skipSurveyCheckBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.rtbBEExperience);
            this.Controls.Add(this.lbBEInstallExperienc);
            this.Controls.Add(this.cbBEInstallExperience);
            this.Controls.Add(this.cbBERecommend);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cbAlvovioRecommend);
            this.Name = "DlgBESurvery";
            this.NextButtonText = Resources.string_BTN_NEXT;
            this.ShowBack = false;
            this.ShowCancel = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
