using System.Resources;
using System.Windows.Forms;

using Alvovio.IFrameSDK.Iframe2;

namespace Alvovio.BackupExec.SSRSeqDlgs
{
    public partial class DlgRemoveData : IFrameSDK.Iframe2.BaseDialog
    {     
        public DlgRemoveData()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The page is skipped on a command-line uninstall or a major upgrade. It is shown only for
        /// an interactive removal.
        /// </summary>
        public override bool Pass()
        {

            if (m_sharedData.stringDictionary.ContainsKey(SSRInstallDefines.SWITCH_UNINSTALL) || m_sharedData.stringDictionary.ContainsKey(SSRInstallDefines.SSR_BOOL_INSTALL_MAJOR_UPGRADE))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public override int SaveParamsToSharedData()
        {
            // Only the remove-data choice writes a value, "0". Keeping data leaves any existing
            // /SAVEDATA: value untouched.
            if (this.removeBEandData.Checked)
            {
                m_sharedData.SetString(SSRInstallDefines.SWITCH_SAVEDATA, "0");
            }
            return base.SaveParamsToSharedData();
        }

        public override int OnNext()
        {
            return base.OnNext();
        }

        public override int OnShow()
        {
            // A remove-all switch selects removing the program and its data here.
            if (m_sharedData.stringDictionary.ContainsKey(SSRInstallDefines.SWITCH_REMOVEALL))
            {
                this.removeBEandData.Checked = true;
            }
            return base.OnShow();
        }
    }
}
