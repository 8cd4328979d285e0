/*
 * Shows the typical-versus-custom install choice and keeps it in shared data. The constructor
 * defaults to typical, and OnShow reloads both flags from shared data, forcing custom when silent.
 * Each radio change writes both flags back and refreshes the controller's current dialog values.
 * For a typical choice, OnNext marks every SERIALINFO feature as included and stores the total
 * disk size in INST_REQUIRED_DISK_SIZE.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Alvovio.IFrameSDK.Iframe2;

namespace Alvovio.BackupExec.SSRSeqDlgs
{
    public class DlgTypicalCustomType : BaseDialog
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.RadioButton installCustomRadioButton;
        private System.Windows.Forms.RadioButton installTypicalRadioButton;
        private System.Windows.Forms.Label TypicalInstLabel;
        private System.Windows.Forms.Label CustomInsatllLabel;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label labelTypeTypical;

        protected bool bUpgradingBEWS;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DlgTypicalCustomType));
            this.installCustomRadioButton = new System.Windows.Forms.RadioButton();
            this.installTypicalRadioButton = new System.Windows.Forms.RadioButton();
            this.TypicalInstLabel = new System.Windows.Forms.Label();
            this.CustomInsatllLabel = new System.Windows.Forms.Label();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.labelTypeTypical = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // installCustomRadioButton
            // 
            resources.ApplyResources(this.installCustomRadioButton, "installCustomRadioButton");
            this.installCustomRadioButton.Name = "installCustomRadioButton";
            this.installCustomRadioButton.UseVisualStyleBackColor = true;
            this.installCustomRadioButton.CheckedChanged += new System.EventHandler(this.installCustomRadioButton_CheckedChanged);
            // 
            // installTypicalRadioButton
            // 
            resources.ApplyResources(this.installTypicalRadioButton, "installTypicalRadioButton");
            this.installTypicalRadioButton.Checked = true;
            this.installTypicalRadioButton.Name = "installTypicalRadioButton";
            this.installTypicalRadioButton.TabStop = true;
            this.installTypicalRadioButton.UseVisualStyleBackColor = true;
            this.installTypicalRadioButton.CheckedChanged += new System.EventHandler(this.installTypicalRadioButton_CheckedChanged);
            // 
            // TypicalInstLabel
            // 
            resources.ApplyResources(this.TypicalInstLabel, "TypicalInstLabel");
            this.TypicalInstLabel.Name = "TypicalInstLabel";
            // 
            // CustomInsatllLabel
            // 
            resources.ApplyResources(this.CustomInsatllLabel, "CustomInsatllLabel");
            this.CustomInsatllLabel.Name = "CustomInsatllLabel";
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = global::Alvovio.BackupExec.SSRSeqDlgs.Resources.Icon_RAC_Install_32;
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::Alvovio.BackupExec.SSRSeqDlgs.Resources.Icon_Local_Install_32;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // labelTypeTypical
            // 
            resources.ApplyResources(this.labelTypeTypical, "labelTypeTypical");
            this.labelTypeTypical.Name = "labelTypeTypical";
            // 
            // DlgTypicalCustomType
            // 
            this.AlreadyShown = true;
            this.Controls.Add(this.labelTypeTypical);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.CustomInsatllLabel);
            this.Controls.Add(this.TypicalInstLabel);
            this.Controls.Add(this.installCustomRadioButton);
            this.Controls.Add(this.installTypicalRadioButton);
            resources.ApplyResources(this, "$this");
            this.Name = "DlgTypicalCustomType";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        public DlgTypicalCustomType()
        {
            InitializeComponent();

            // The default is set to typical install
            installTypicalRadioButton.Checked = true;
            bUpgradingBEWS = false;
        }

        public override int OnShow()
        {
            if (Silent)
            {
                // Silent runs always go the custom way; the flags are set here so the radio
                // buttons below pick them up.
                m_sharedData.SetBool("SSR_BOOL_INSTALL_TYPICAL", false);
                m_sharedData.SetBool("SSR_BOOL_INSTALL_CUSTOM", true);
            }

            installCustomRadioButton.Enabled = true;
            
            // Changing Checked here can fire the CheckedChanged handlers, which save both flags
            // back to shared data before the next line reads the typical flag.
            installCustomRadioButton.Checked = m_sharedData.GetBool("SSR_BOOL_INSTALL_CUSTOM");

            installTypicalRadioButton.Checked = m_sharedData.GetBool("SSR_BOOL_INSTALL_TYPICAL");

            return 0;
        }

        public override int OnNext()
        {
            if (installTypicalRadioButton.Checked)
            {
                // The base minimum plus each feature's DiskSize: a minimum of 100 with features of
                // 20 and 30 gives 150, and SIZE_DOTNET4 is added when .NET 4 is missing.
                int nSizeRequired = SSRInstallDefines.MIN_SIZE_OF_SSR_INSTALL;

                SSRInstInfo serialInformation = (SSRInstInfo)m_sharedData.GetObject("SERIALINFO");

                // Unlike the custom page, this loop does not skip featureList[0], so the product
                // entry's switch is recorded too.
                foreach (FeatureItem feature in serialInformation.featureList)
                {
                    // If typical install is selected, all features are 
                    // selected for installing. Hence update the overall
                    // features' status also to install.

                    m_sharedData.SetString(feature.Switch, "");

                    nSizeRequired += feature.DiskSize;
                    feature.InitialStatus = FeatureItem.INCLUDE_THIS_FEATURE;
                    feature.CurrentStatus = FeatureItem.INCLUDE_THIS_FEATURE;
                }

                // Add additional products on top of the nSizeRequired
                if (serialInformation.IsDotNet4Installed() == false)
                {
                    nSizeRequired = nSizeRequired + SSRInstallDefines.SIZE_DOTNET4;
                }

                m_sharedData.SetInt("INST_REQUIRED_DISK_SIZE", nSizeRequired);

            }
           
            // This action initializes the current dialog values
            m_DlgController.SetCurrentDlgValues();

            return 0;
        }

        /// Purpose		  : Used in setting the unvisited navigation branch with the correct status
        /// Return		  : Returns true if this dialog has to be passed during first time navigation
        public override bool Pass()
        {
            // This dialog is never skipped on first navigation.
            return false;
        }

        public override int SaveParamsToSharedData()
        {
            // Both flags come straight from the radio states, so they always mirror what is on
            // screen.
            m_sharedData.SetBool("SSR_BOOL_INSTALL_TYPICAL", installTypicalRadioButton.Checked);
            m_sharedData.SetBool("SSR_BOOL_INSTALL_CUSTOM", installCustomRadioButton.Checked);

            Logger.Log_Write(string.Format("Typical install value is set to : {0}", installTypicalRadioButton.Checked.ToString()));

            // The local-install flag is set to true for either choice.
            m_sharedData.SetBool("SSR_BOOL_INSTALL_LOCAL_INST", true);

            return base.SaveParamsToSharedData();
        }


        /// <summary>
        /// A click unchecks one button and checks the other, so both handlers fire and the save
        /// runs twice.
        /// </summary>
        private void installTypicalRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            SaveParamsToSharedData();

            m_DlgController.SetCurrentDlgValues();
        }

        private void installCustomRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            SaveParamsToSharedData();

            m_DlgController.SetCurrentDlgValues();
        }
    }
}
