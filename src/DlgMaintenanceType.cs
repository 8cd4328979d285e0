/*
 * Maintenance-mode page where the user picks add options, repair or remove, and decides on
 * telemetry. On show, a /DISABLETELEMETRY: switch can clear the telemetry box. On Next, the
 * telemetry choice is stored first, then the mode flags go into the shared data that later steps
 * read, and finally m_DlgController.SetCurrentDlgValues is called.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using Alvovio.IFrameSDK.Iframe2;

namespace Alvovio.BackupExec.SSRSeqDlgs
{
	/// <summary>
	/// Summary description for DlgMaintenanceType.
	/// </summary>
	public class DlgMaintenanceType : BaseDialog
	{
		private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PictureBox pictureBox5;
        private System.Windows.Forms.Label addOptionsLabel;
        /// <summary>
        /// Checked by default in the designer, so a user who changes nothing gets add-options mode
        /// saved on Next.
        /// </summary>
        private System.Windows.Forms.RadioButton addOptionsRadioButton1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.Label removeLabel;
        private System.Windows.Forms.Label repairLabel;
        private System.Windows.Forms.RadioButton removeRadioButton;
        private System.Windows.Forms.RadioButton repairRadioButton;
        /// <summary>
        /// Starts checked in the designer; its state when Next is pressed is written to
        /// /TELEMETRY_SELECTED:.
        /// </summary>
        private CheckBox telemetryCheckBoxWelcome;
        private LinkLabel telemetryLinkLabelWelcome;

		public DlgMaintenanceType()
		{
			InitializeComponent();
			StatusText = Resources.string_MAINTENANCETYPE_STATUSTEXT;
		}

		/// <summary>
		/// Always false, so no shared-data switch lets this page skip itself, unlike the welcome
		/// page's /S: check.
		/// </summary>
		public override bool Pass()
		{
			return false;
		}

		public override int OnShow()
		{
            InitTelemetryItems();

			return 0;
		}
        /// <summary>
        /// Initializes the telemetry items.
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

		public override int OnNext()
		{
            // The telemetry flag and mode flags are both written before SetCurrentDlgValues runs,
            // so it sees this page's final choices.
            SetTelemetry();
			SaveParamsToSharedData();
			m_DlgController.SetCurrentDlgValues();
			return 0;
		}

        /// <summary>
        /// Set Telemetry Check box/label values
        /// </summary>
        private void SetTelemetry()
        {
            m_sharedData.SetBool("/TELEMETRY_SELECTED:", telemetryCheckBoxWelcome.Checked);
            Logger.Log_Write(string.Format("Telemetry Switch setting : {0}", this.m_sharedData.GetBool("/TELEMETRY_SELECTED:")));
        }

		public override int SaveParamsToSharedData()
		{
			m_sharedData.SetBool("SSR_BOOL_INSTALL_LOCAL_INST", true);
			// Each mode flag mirrors its radio button, so with remove selected both are false.
			m_sharedData.SetBool("BE_BOOL_INSTALL_ADDOPTIONS_MODE", addOptionsRadioButton1.Checked);
			m_sharedData.SetBool("BE_BOOL_INSTALL_REPAIR_MODE", repairRadioButton.Checked);

            // Add options forces a custom rather than typical install; with any other choice,
            // earlier TYPICAL and CUSTOM values are left as they were.
            if (addOptionsRadioButton1.Checked)
            {
                m_sharedData.SetBool("SSR_BOOL_INSTALL_TYPICAL", false);
                m_sharedData.SetBool("SSR_BOOL_INSTALL_CUSTOM", addOptionsRadioButton1.Checked);
            }
			// Only the presence of /UNINSTALL: matters, so its value is empty. Picking another
			// mode deletes the key, so going back here after choosing remove undoes it.
			if (removeRadioButton.Checked)
			{
                m_sharedData.SetString("/UNINSTALL:", "");
			}
			else  //if REMOVE wasn't selected, make sure uninstall doesn't show.
            {
                if (m_sharedData.stringDictionary.ContainsKey("/UNINSTALL:"))
                {
                    m_sharedData.stringDictionary.Remove("/UNINSTALL:");
                }
			}

			return base.SaveParamsToSharedData();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DlgMaintenanceType));
            this.pictureBox5 = new System.Windows.Forms.PictureBox();
            this.addOptionsLabel = new System.Windows.Forms.Label();
            this.addOptionsRadioButton1 = new System.Windows.Forms.RadioButton();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.removeLabel = new System.Windows.Forms.Label();
            this.repairLabel = new System.Windows.Forms.Label();
            this.removeRadioButton = new System.Windows.Forms.RadioButton();
            this.repairRadioButton = new System.Windows.Forms.RadioButton();
            this.telemetryCheckBoxWelcome = new System.Windows.Forms.CheckBox();
            this.telemetryLinkLabelWelcome = new System.Windows.Forms.LinkLabel();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox5
            // 
            this.pictureBox5.Image = Resources.Icon_AddOptions_32;
            resources.ApplyResources(this.pictureBox5, "pictureBox5");
            this.pictureBox5.Name = "pictureBox5";
            this.pictureBox5.TabStop = false;
            // 
            // addOptionsLabel
            // 
            resources.ApplyResources(this.addOptionsLabel, "addOptionsLabel");
            this.addOptionsLabel.Name = "addOptionsLabel";
            // 
            // addOptionsRadioButton1
            // 
            resources.ApplyResources(this.addOptionsRadioButton1, "addOptionsRadioButton1");
            this.addOptionsRadioButton1.Checked = true;
            this.addOptionsRadioButton1.Name = "addOptionsRadioButton1";
            this.addOptionsRadioButton1.TabStop = true;
            this.addOptionsRadioButton1.UseVisualStyleBackColor = true;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = Resources.Icon_repair_32;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = Resources.Icon_remove_32;
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // removeLabel
            // 
            resources.ApplyResources(this.removeLabel, "removeLabel");
            this.removeLabel.Name = "removeLabel";
            // 
            // repairLabel
            // 
            resources.ApplyResources(this.repairLabel, "repairLabel");
            this.repairLabel.Name = "repairLabel";
            // 
            // removeRadioButton
            // 
            resources.ApplyResources(this.removeRadioButton, "removeRadioButton");
            this.removeRadioButton.Name = "removeRadioButton";
            this.removeRadioButton.UseVisualStyleBackColor = true;
            // 
            // repairRadioButton
            // 
            resources.ApplyResources(this.repairRadioButton, "repairRadioButton");
            this.repairRadioButton.Name = "repairRadioButton";
            this.repairRadioButton.UseVisualStyleBackColor = true;
            // 
            // telemetryCheckBoxWelcome
            // 
            resources.ApplyResources(this.telemetryCheckBoxWelcome, "telemetryCheckBoxWelcome");
            this.telemetryCheckBoxWelcome.Checked = true;
            this.telemetryCheckBoxWelcome.CheckState = System.Windows.Forms.CheckState.Checked;
            this.telemetryCheckBoxWelcome.Name = "telemetryCheckBoxWelcome";
            this.telemetryCheckBoxWelcome.UseVisualStyleBackColor = true;
            // 
            // telemetryLinkLabelWelcome
            // 
            resources.ApplyResources(this.telemetryLinkLabelWelcome, "telemetryLinkLabelWelcome");
            this.telemetryLinkLabelWelcome.Name = "telemetryLinkLabelWelcome";
            this.telemetryLinkLabelWelcome.TabStop = true;
            this.telemetryLinkLabelWelcome.UseCompatibleTextRendering = true;
            this.telemetryLinkLabelWelcome.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.telemetryLinkLabelWelcome_LinkClicked);
            // 
            // DlgMaintenanceType
            // 
            this.AlreadyShown = true;
            this.Controls.Add(this.telemetryLinkLabelWelcome);
            this.Controls.Add(this.telemetryCheckBoxWelcome);
            this.Controls.Add(this.pictureBox5);
            this.Controls.Add(this.addOptionsLabel);
            this.Controls.Add(this.addOptionsRadioButton1);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.removeLabel);
            this.Controls.Add(this.repairLabel);
            this.Controls.Add(this.removeRadioButton);
            this.Controls.Add(this.repairRadioButton);
            resources.ApplyResources(this, "$this");
            this.Name = "DlgMaintenanceType";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
		}
		#endregion
	}
}
