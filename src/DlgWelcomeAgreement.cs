/*
 * Welcome and license page: it shows the EULA in an embedded browser, gates Next on the accept
 * button, and records the telemetry choice. The constructor finds a localized EULA beside the
 * program or writes the built-in copy to TEMP. On show, the install mode read from shared data can
 * hide telemetry and reword the welcome text. On Next the telemetry choice is saved before the
 * license answer is checked, and the page is passed over when /S: is in the shared data.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using System.IO;

using Alvovio.IFrameSDK.Iframe2;
using Alvovio.IFrameSDK.CommonOps;

namespace Alvovio.BackupExec.SSRSeqDlgs
{
	/// <summary>
	/// Summary description for DlgWelcomeAgreement
	/// </summary>
	public class DlgWelcomeAgreement : BaseDialog
	{
		private System.ComponentModel.IContainer components;
        private System.Windows.Forms.WebBrowser WelcomeAgreementWebBrowser;
        private System.Windows.Forms.Panel panel1;
        /// <summary>
        /// Checked in the designer, so Next starts disabled until the user accepts.
        /// </summary>
        private RadioButton radioButtonWelLicDecline;
        private RadioButton radioButtonWelLicAccept;
        private Label label1;
        private LinkLabel telemetryLinkLabelWelcome;
        private CheckBox telemetryCheckBoxWelcome;
        private System.Windows.Forms.Label m_lblWelAgreementText;

		public DlgWelcomeAgreement()
		{
			InitializeComponent();
            
             // An empty result means neither the localized nor the English EULA was found under
             // Media\Bin.
             string licPath = GetLicenseHTMLPath();
            if (string.IsNullOrEmpty(licPath))
            {
                 // The built-in English EULA is written to TEMP\tempURL.htm, and the logo is saved
                 // next to it as logo.jpg. Both files are overwritten each time this runs.
                 licPath = System.IO.Path.Combine(System.Environment.GetEnvironmentVariable("TEMP"), "tempURL.htm");
                //Create a temporary file and write the resource
                TextWriter tw = new StreamWriter(licPath);
                tw.Write(Resources.EULA_en);                            
                tw.Close();
                //Save the logo in TEMP dir.To be used by EULA in absence of its location pointing to Backup Exec media. 
                string logoPath = System.IO.Path.Combine(System.Environment.GetEnvironmentVariable("TEMP"), "logo.jpg");
                Bitmap bmp = Resources.logo;
                bmp.Save(logoPath);
            }
            try
            {
                // A bare file path is accepted here as an absolute file URI. A load failure is
                // only logged, which leaves the browser empty while the page still works.
                this.WelcomeAgreementWebBrowser.Url = new System.Uri(licPath, System.UriKind.Absolute);
            }
            catch(System.Exception exc)
            {
                Logger.Log_Warning("Error loading url into web browser: " + exc.Message);
            }
		}

        /// <summary>
        /// Sets the selected user's decision of sending Telemetry information to Alvovio
        /// </summary>
        private void SetTelemetry()
        {
                m_sharedData.SetBool("/TELEMETRY_SELECTED:", telemetryCheckBoxWelcome.Checked);
                Logger.Log_Write(string.Format("Telemetry Switch setting : {0}", this.m_sharedData.GetBool("/TELEMETRY_SELECTED:")));
        }

        /// <summary>
        /// Gets the EULA file's path in supported language depending on OS language.
        /// </summary>
        /// <returns></returns>
        protected string GetLicenseHTMLPath()
        {
            // The suffix is mapped to file names: CH becomes zh_TW, ZH becomes zh_CN and JP
            // becomes ja. For example JP looks for Media\Bin\EULA_ja.htm under the startup folder.
            // Any other suffix is used as it is.
            string LangString = CLangOps.GetTwoLetterLangSuffix();
            if (LangString.ToUpper().Equals("CH"))
            {
                LangString = "zh_TW";
            }
            if (LangString.ToUpper().Equals("ZH"))
            {
                LangString = "zh_CN";
            }
            if (LangString.ToUpper().Equals("JP"))
            {
                LangString = "ja";
            }
            string LicFileName = string.Format("EULA_{0}.htm",LangString);
            string LicPath = System.IO.Path.Combine(Application.StartupPath, "Media\\Bin");
            string FinalLicPath = System.IO.Path.Combine(LicPath, LicFileName);
            if (System.IO.File.Exists(FinalLicPath))
                return FinalLicPath;
            // If the language file is missing, English is tried next, and an empty string is
            // returned when that is missing too.
            FinalLicPath = System.IO.Path.Combine(LicPath, "EULA_en.htm");
            if (System.IO.File.Exists(FinalLicPath))
                return FinalLicPath;
            return "";
        }


		public override int OnShow()
		{

            // In minor upgrade mode the telemetry controls are hidden and unchecked, so OnNext
            // stores false. InitTelemetryItems below can only clear the box, never tick it again.
            if (m_sharedData.GetInt("SSR_INSTALL_MODE") == SSRInstallDefines.INT_INSTALL_MINOR_UPGRADE_MODE)
            {
                telemetryCheckBoxWelcome.Visible = false;
                telemetryLinkLabelWelcome.Visible = false;
                this.telemetryCheckBoxWelcome.Checked = false;
            }
            
			// Next is re-synced to the accept button on each show, so coming back to the page
			// keeps an earlier accept.
			if (this.radioButtonWelLicAccept.Checked == false)
			{
				this.EnableNext = false;
			}
			else
			{
				this.EnableNext = true;
			}

            m_DlgController.SetCurrentDlgValues();
            // The upgrade modes replace the welcome text with the previous product name and its
            // /PREVDEST: folder. Supported and minor upgrades share one string; legacy upgrades
            // use the unsupported one.
            if (m_sharedData.GetInt("SSR_INSTALL_MODE") == SSRInstallDefines.INT_INSTALL_UPGRADE_MODE) //suppourted Upgrade
            {
                Logger.Log_Write("Supported Upgrade mode");
                m_lblWelAgreementText.Text = string.Format(Resources.string_SUPPORTEDUPGRADETEXT, m_sharedData.GetString("SSR_PREVIOUS_INSTALLED_PRODUCT"), m_sharedData.GetString("/PREVDEST:"));
            }
            if (m_sharedData.GetInt("SSR_INSTALL_MODE") == SSRInstallDefines.INT_INSTALL_MINOR_UPGRADE_MODE) //Minor Upgrade
            {
                Logger.Log_Write("Minor Upgrade mode");
                m_lblWelAgreementText.Text = string.Format(Resources.string_SUPPORTEDUPGRADETEXT, m_sharedData.GetString("SSR_PREVIOUS_INSTALLED_PRODUCT"), m_sharedData.GetString("/PREVDEST:"));
            }
            if (m_sharedData.GetInt("SSR_INSTALL_MODE") == SSRInstallDefines.INT_LEGACY_PRODUCT_UPGRADE_MODE) //un suppurted upgrade
            {
                Logger.Log_Write("Legacy Upgrade mode");
                m_lblWelAgreementText.Text = string.Format(Resources.string_UNSUPPORTEDUPGRADETEXT, m_sharedData.GetString("SSR_PREVIOUS_INSTALLED_PRODUCT"),m_sharedData.GetString("/PREVDEST:"));
            }
            Logger.Log_Write("Normal mode");

            Logger.Log_Write("Initialize the telemetry items on the dialog");
            InitTelemetryItems();

			return base.OnShow();
		}

        /// <summary>
        /// Initilizes the Telemetry items
        /// </summary>
        private void InitTelemetryItems()
        {
            // With /DISABLETELEMETRY: present, a stored true, or no stored value, which the box's
            // default tick stands for, is overridden by clearing the box.
            bool TelemetrySwitch = m_sharedData.GetBool("/TELEMETRY_SELECTED:", true);
            if (m_sharedData.stringDictionary.ContainsKey("/DISABLETELEMETRY:"))
            {
                if (TelemetrySwitch)
                {
                    this.telemetryCheckBoxWelcome.Checked = false;
                }
            }
        }

        /// <summary>
        /// Function to handle the NEXT button click event
        /// </summary>
        /// <returns></returns>

		public override int OnNext()
		{
            SetTelemetry();
			// Telemetry was already saved above, so the choice is recorded even when a decline
			// returns -1.
			if (this.radioButtonWelLicDecline.Checked)
			{
                return -1;
			}
			return 0;
		}
        /// <summary>
        /// Valiadates the status of license accepted button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radioButtonLicAccept_CheckedChanged(object sender, System.EventArgs e)
        {
            // Both radio handlers read only the accept button. When the two swap, both handlers
            // fire and each sets the same EnableNext value.
            if (this.radioButtonWelLicAccept.Checked == false)
            {
                this.EnableNext = false;
            }
            else
            {
                this.EnableNext = true;
            }
        }
        /// <summary>
        /// Valiadates the status of license accepted button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radioButtonLicDecline_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.radioButtonWelLicAccept.Checked == false)
            {
                this.EnableNext = false;
            }
            else
            {
                this.EnableNext = true;
            }
        }
        /// <summary>
        /// Function to handle Print button click  events.
        /// </summary>
        /// <returns></returns>
        public override int onMiscButton()
        {
            // The Misc button, shown through ShowMisc in the designer, prints the EULA loaded in
            // the browser.
            WelcomeAgreementWebBrowser.ShowPrintDialog();
            return base.onMiscButton();
        }



        public override bool Pass()
		{
            // With /S: present in the shared data, the page is skipped, so neither the license
            // answer nor the telemetry choice is collected.
            if (this.m_sharedData.stringDictionary.ContainsKey("/S:"))
                return true;
            return false;
		}


        private void telemetryLinkLabelWelcome_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            MessageBox.Show(Resources.string_TELEMETRY_INFO, Resources.string_PRODUCT_NAME, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DlgWelcomeAgreement));
            this.WelcomeAgreementWebBrowser = new System.Windows.Forms.WebBrowser();
            this.panel1 = new System.Windows.Forms.Panel();
            this.radioButtonWelLicDecline = new System.Windows.Forms.RadioButton();
            this.radioButtonWelLicAccept = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.telemetryLinkLabelWelcome = new System.Windows.Forms.LinkLabel();
            this.telemetryCheckBoxWelcome = new System.Windows.Forms.CheckBox();
            this.m_lblWelAgreementText = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // WelcomeAgreementWebBrowser
            // 
            resources.ApplyResources(this.WelcomeAgreementWebBrowser, "WelcomeAgreementWebBrowser");
            this.WelcomeAgreementWebBrowser.Name = "WelcomeAgreementWebBrowser";
            this.WelcomeAgreementWebBrowser.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.WelcomeAgreementWebBrowser);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // radioButtonWelLicDecline
            // 
            resources.ApplyResources(this.radioButtonWelLicDecline, "radioButtonWelLicDecline");
            this.radioButtonWelLicDecline.Checked = true;
            this.radioButtonWelLicDecline.Name = "radioButtonWelLicDecline";
            this.radioButtonWelLicDecline.TabStop = true;
            this.radioButtonWelLicDecline.UseVisualStyleBackColor = true;
            this.radioButtonWelLicDecline.CheckedChanged += new System.EventHandler(this.radioButtonLicDecline_CheckedChanged);
            // 
            // radioButtonWelLicAccept
            // 
            this.radioButtonWelLicAccept.AccessibleRole = System.Windows.Forms.AccessibleRole.RadioButton;
            resources.ApplyResources(this.radioButtonWelLicAccept, "radioButtonWelLicAccept");
            this.radioButtonWelLicAccept.Name = "radioButtonWelLicAccept";
            this.radioButtonWelLicAccept.UseVisualStyleBackColor = true;
            this.radioButtonWelLicAccept.CheckedChanged += new System.EventHandler(this.radioButtonLicAccept_CheckedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // telemetryLinkLabelWelcome
            // 
            resources.ApplyResources(this.telemetryLinkLabelWelcome, "telemetryLinkLabelWelcome");
            this.telemetryLinkLabelWelcome.Name = "telemetryLinkLabelWelcome";
            this.telemetryLinkLabelWelcome.TabStop = true;
            this.telemetryLinkLabelWelcome.UseCompatibleTextRendering = true;
            this.telemetryLinkLabelWelcome.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.telemetryLinkLabelWelcome_LinkClicked);
            // 
            // telemetryCheckBoxWelcome
            // 
            resources.ApplyResources(this.telemetryCheckBoxWelcome, "telemetryCheckBoxWelcome");
            this.telemetryCheckBoxWelcome.Checked = true;
            this.telemetryCheckBoxWelcome.CheckState = System.Windows.Forms.CheckState.Checked;
            this.telemetryCheckBoxWelcome.Name = "telemetryCheckBoxWelcome";
            this.telemetryCheckBoxWelcome.UseVisualStyleBackColor = true;
            // 
            // m_lblWelAgreementText
            // 
            resources.ApplyResources(this.m_lblWelAgreementText, "m_lblWelAgreementText");
            this.m_lblWelAgreementText.Name = "m_lblWelAgreementText";
            // 
            // DlgWelcomeAgreement
            // 
            this.AlreadyShown = true;
            this.Controls.Add(this.m_lblWelAgreementText);
            this.Controls.Add(this.telemetryLinkLabelWelcome);
            this.Controls.Add(this.telemetryCheckBoxWelcome);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.radioButtonWelLicDecline);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.radioButtonWelLicAccept);
            resources.ApplyResources(this, "$this");
            this.Name = "DlgWelcomeAgreement";
            this.ShowMisc = true;
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
		}
		#endregion
	}
}
