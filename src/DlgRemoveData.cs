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
        /// Returning false shows the page. It is shown for a removal, which the maintenance page
        /// or the command line asks for with /UNINSTALL:, and skipped otherwise.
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
            // The remove-data choice writes "0" and the keep-data choice "1". A silent run keeps
            // the command line's /SAVEDATA: value, unless /REMOVEALL: ticked remove-data in OnShow.
            if (this.removeBEandData.Checked)
            {
                m_sharedData.SetString(SSRInstallDefines.SWITCH_SAVEDATA, "0");
            }
            else if (!this.Silent)
            {
                m_sharedData.SetString(SSRInstallDefines.SWITCH_SAVEDATA, "1");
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
