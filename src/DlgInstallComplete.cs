
using Alvovio.IFrameSDK.CommonOps;
using Alvovio.IFrameSDK.Iframe2;
using Microsoft.Win32;

namespace Alvovio.BackupExec.SSRSeqDlgs
{
    /// <summary>
    /// Shows the result of the install or removal. After an install or a major upgrade it takes the
    /// choices that DlgSSRSurvery acts on: view the readme, restart now and take the survey.
    /// </summary>
    public partial class DlgInstallComplete : BaseDialog
    {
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

            // Maintenance and minor upgrades hold no survey page, so the choices follow an install or
            // a major upgrade alone. The survey also needs the telemetry that DlgSSRSurvery.Pass reads.
            int iMode = m_sharedData.GetInt(SSRInstallDefines.INT_MODE_INSTALL);
            bool bChoices = bSuccess && !bUninstall && iMode != SSRInstallDefines.INT_INSTALL_MAINTENANCE_MODE && iMode != SSRInstallDefines.INT_INSTALL_MINOR_UPGRADE_MODE;
            string strTelemetry = "";
            new CRegOps().ReadRegValue(ref strTelemetry, SSRInstallDefines.SSR_TELEMETRY_VALUE, SSRInstallDefines.SSR_KEY, RegistryHive.LocalMachine);
            checkBoxReadme.Visible = bChoices;
            checkBoxSurvey.Visible = bChoices && strTelemetry == "TRUE";
            checkBoxReboot.Visible = bChoices && m_sharedData.GetBool(SSRInstallDefines.BOOL_BER_INSTALL_REBOOT);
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

        /// <summary>
        /// DlgSSRSurvery opens the readme and restarts after the survey; when it will not follow,
        /// this page does both.
        /// </summary>
        public override int OnNext()
        {
            using (DlgSSRSurvery survey = new DlgSSRSurvery())
            {
                survey.m_sharedData = m_sharedData;
                if (survey.Pass())
                {
                    survey.RunReadMe();
                    survey.RebootSystem();
                }
            }
            return 0;
        }

        public override bool Pass()
        {
            return false;
        }
    }
}
