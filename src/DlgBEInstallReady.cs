/*
 * Builds the read-only page shown before setup changes the machine. OnShow picks one action label
 * from shared data. For anything but removal, it also lists the destination folder and each
 * feature that is being installed. It then puts the text in the label and writes it to the log.
 */
using System.ComponentModel;
using System.Text;

using Alvovio.IFrameSDK.Iframe2;

namespace Alvovio.BackupExec.SSRSeqDlgs
{
    /// <summary>
    /// The summary shown before anything changes: what is about to happen, the folder and the
    /// chosen features. It is never skipped.
    /// </summary>
    public partial class DlgBEInstallReady : BaseDialog
    {
        public DlgBEInstallReady()
        {
            InitializeComponent();
            StatusText = Resources.string_BESUMMARYTITLE;
        }

        public override int OnShow()
        {
            StringBuilder summary = new StringBuilder();
            // Removal is signalled only by the presence of the uninstall switch key, whatever its
            // value; the same flag decides below whether the folder and features are listed at
            // all.
            bool bUninstall = m_sharedData.stringDictionary.ContainsKey(SSRInstallDefines.SWITCH_UNINSTALL);
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DlgBEInstallReady));
            // Install is the default label, and the checks run in order, so removal wins over
            // repair and repair wins over change features when several flags are set.
            string strAction = resources.GetString("actionInstall");
            if (bUninstall)
            {
                strAction = resources.GetString("actionRemove");
            }
            else if (m_sharedData.GetBool(SSRInstallDefines.SSR_BOOL_INSTALL_REPAIR_MODE))
            {
                strAction = resources.GetString("actionRepair");
            }
            else if (m_sharedData.GetBool(SSRInstallDefines.SSR_BOOL_INSTALL_ADDOPTIONS_MODE))
            {
                strAction = resources.GetString("actionChangeFeatures");
            }
            // With repair mode set and no uninstall switch, the first line is the repair label, a
            // colon and a space, then the product name.
            summary.AppendLine(strAction + ": " + Resources.string_PRODUCT_NAME);

            if (!bUninstall)
            {
                summary.AppendLine();
                summary.AppendLine(Resources.string_RA_DESFOLDER_INFO);
                summary.AppendLine("    " + m_sharedData.GetString(SSRInstallDefines.SWITCH_DEST));
                summary.AppendLine();
                summary.AppendLine(Resources.string_BE_OPTIONS);
                // The feature list comes from the same shared install info object that
                // SSRInstaller.GetCommandLine reads to build ADDLOCAL and REMOVE.
                SSRInstInfo serialInformation = (SSRInstInfo)m_sharedData.GetObject(SSRInstallDefines.SSR_INSTALL_INFO);
                // Entry 0 is the product itself.
                foreach (FeatureItem feature in serialInformation.featureList)
                {
                    // Entry 0 is skipped by reference comparison and only features flagged
                    // IsInstalling are listed; when none are, the options heading stands alone.
                    if (feature != serialInformation.featureList[0] && feature.IsInstalling)
                    {
                        summary.AppendLine("    " + feature.FeatureName);
                    }
                }
            }
            // The finished text is logged as well, so the setup log holds the summary the user
            // saw.
            labelSummary.Text = summary.ToString();
            Logger.Log_Write("Summary: " + labelSummary.Text);
            return 0;
        }

        public override bool Pass()
        {
            return false;
        }
    }
}
