using System.Windows.Forms;

using Alvovio.IFrameSDK.Iframe2;

namespace Alvovio.BackupExec.SSRSeqDlgs
{
    /// <summary>
    /// Shows the result of the install or removal and takes the choices that DlgSSRSurvery reads:
    /// view the readme, restart now and take the survey.
    /// </summary>
    public class DlgInstallComplete : BaseDialog
    {
        private System.Windows.Forms.PictureBox pictureBoxResult;
        private System.Windows.Forms.Label labelResult;
        private System.Windows.Forms.CheckBox checkBoxReadme;
        private System.Windows.Forms.CheckBox checkBoxReboot;
        private System.Windows.Forms.CheckBox checkBoxSurvey;

        public DlgInstallComplete()
        {
            InitializeComponent();
            StatusText = Resources.string_DLGSTATUS_INSTALL_COMPLETE;
            NextButtonText = Resources.string_BUTTON_FINISH;
            ShowBack = false;
            ShowCancel = false;
        }

        public override int OnShow()
        {
            bool bUninstall = m_sharedData.stringDictionary.ContainsKey(SSRInstallDefines.SWITCH_UNINSTALL);
            bool bSuccess = m_sharedData.GetBool(SSRInstallDefines.BOOL_SSR_INSTALL_SUCCESSFUL);
            // A user cancel is stored as failed installer id -1; the installers report 1602.
            bool bCancelled = m_sharedData.GetString("SHARED_STRING_FAILED_INSTALLER_ID") == SSRInstallDefines.INSTALLER_ID_USER_CANCEL.ToString()
                || m_sharedData.GetInt(SSRInstallDefines.BE_INT_INSTALL_RETVAL) == 1602;

            pictureBoxResult.Image = bSuccess ? Resources.Success_48_v1 : Resources.status_bad_48;
            if (bSuccess)
            {
                labelResult.Text = bUninstall ? string.Format(Resources.string_UNINSTALL_SUCCESS_MSG, Resources.string_PRODUCT_NAME) : Resources.string_DLG_FINISH_SUCCESS_MSG;
            }
            else if (bCancelled)
            {
                labelResult.Text = Resources.string_INSTALL_FAILURE;
            }
            else
            {
                labelResult.Text = bUninstall ? string.Format(Resources.string_NOT_COMPLETED_UNINSTALL, Logger.LogFilePath) : string.Format(Resources.string_INSTALLED_INTERRUPTED_MSG_BESR, Resources.string_PRODUCT_NAME);
            }
            Logger.Log_Write("Install result: " + labelResult.Text);

            checkBoxReadme.Visible = bSuccess && !bUninstall;
            checkBoxSurvey.Visible = bSuccess && !bUninstall;
            checkBoxReboot.Visible = m_sharedData.GetBool(SSRInstallDefines.BOOL_BER_INSTALL_REBOOT);
            if (Silent)
            {
                checkBoxReboot.Checked = m_sharedData.stringDictionary.ContainsKey(SSRInstallDefines.SWITCH_REBOOT);
            }
            return 0;
        }

        public override int SaveParamsToSharedData()
        {
            m_sharedData.SetBool(SSRInstallDefines.SSR_SHOW_README, checkBoxReadme.Visible && checkBoxReadme.Checked);
            m_sharedData.SetBool(SSRInstallDefines.SSR_REBOOT_CHECKED, checkBoxReboot.Visible && checkBoxReboot.Checked);
            // DlgSSRSurvery.Pass tests only whether this key is present.
            if (checkBoxSurvey.Visible && checkBoxSurvey.Checked)
            {
                m_sharedData.SetString(SSRInstallDefines.SURVEYFINISH_CHECKED, "");
            }
            else
            {
                m_sharedData.stringDictionary.Remove(SSRInstallDefines.SURVEYFINISH_CHECKED);
            }
            return base.SaveParamsToSharedData();
        }

        public override bool Pass()
        {
            return false;
        }

        private void InitializeComponent()
        {
            this.pictureBoxResult = new System.Windows.Forms.PictureBox();
            this.labelResult = new System.Windows.Forms.Label();
            this.checkBoxReadme = new System.Windows.Forms.CheckBox();
            this.checkBoxReboot = new System.Windows.Forms.CheckBox();
            this.checkBoxSurvey = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxResult)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBoxResult
            // 
            this.pictureBoxResult.Location = new System.Drawing.Point(10, 10);
            this.pictureBoxResult.Name = "pictureBoxResult";
            this.pictureBoxResult.Size = new System.Drawing.Size(48, 48);
            this.pictureBoxResult.TabStop = false;
            // 
            // labelResult
            // 
            this.labelResult.Location = new System.Drawing.Point(70, 10);
            this.labelResult.Name = "labelResult";
            this.labelResult.Size = new System.Drawing.Size(415, 150);
            // 
            // checkBoxReadme
            // 
            this.checkBoxReadme.Location = new System.Drawing.Point(70, 180);
            this.checkBoxReadme.Name = "checkBoxReadme";
            this.checkBoxReadme.Size = new System.Drawing.Size(415, 24);
            this.checkBoxReadme.Text = "View the readme";
            // 
            // checkBoxReboot
            // 
            this.checkBoxReboot.Location = new System.Drawing.Point(70, 210);
            this.checkBoxReboot.Name = "checkBoxReboot";
            this.checkBoxReboot.Size = new System.Drawing.Size(415, 24);
            this.checkBoxReboot.Text = "Restart now";
            // 
            // checkBoxSurvey
            // 
            this.checkBoxSurvey.Location = new System.Drawing.Point(70, 240);
            this.checkBoxSurvey.Name = "checkBoxSurvey";
            this.checkBoxSurvey.Size = new System.Drawing.Size(415, 24);
            this.checkBoxSurvey.Text = Resources.string_INSTALLSURVEY_CLICKHERE;
            // 
            // DlgInstallComplete
            // 
            this.AlreadyShown = true;
            this.Controls.Add(this.pictureBoxResult);
            this.Controls.Add(this.labelResult);
            this.Controls.Add(this.checkBoxReadme);
            this.Controls.Add(this.checkBoxReboot);
            this.Controls.Add(this.checkBoxSurvey);
            this.Name = "DlgInstallComplete";
            this.Size = new System.Drawing.Size(495, 330);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxResult)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
