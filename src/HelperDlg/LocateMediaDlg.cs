using System;
using System.IO;
using System.Windows.Forms;

namespace Alvovio.BackupExec.SSRSeqDlgs.HelperDlg
{
    /// <summary>
    /// Asks for the media root when maintenance needs the product's package. OK is taken only
    /// when the folder's SSR\SSR32 (msitype 1) or SSR\SSRx64 (msitype 2) Install\Media holds it.
    /// </summary>
    public partial class LocateMediaDlg : Form
    {
        private int m_msitype;

        public LocateMediaDlg(int msitype)
        {
            m_msitype = msitype;
            InitializeComponent();
            string strRequired = (msitype == 2) ? Resources.string_64_MEDIA_REQUIRED : Resources.string_32_MEDIA_REQUIRED;
            labelMediaRequired.Text = string.Format(strRequired, Resources.string_PRODUCT_NAME, Resources.string_MSI_PRODUCT_NAME);
            Text = Resources.string_PRODUCT_NAME;
        }

        /// <summary>The media root the user chose.</summary>
        public string MediaPath
        {
            get { return textBoxMediaPath.Text; }
            set { textBoxMediaPath.Text = value; }
        }

        /// <summary>
        /// True when the product's package lies where DlgInstallProg will look for it below the
        /// chosen root.
        /// </summary>
        public bool IsValidMedia(string strRoot)
        {
            string strLayout = (m_msitype == 2) ? @"\SSR\SSRx64\Install\Media\" : @"\SSR\SSR32\Install\Media\";
            return strRoot.Trim() != "" && File.Exists(strRoot.TrimEnd('\\') + strLayout + Resources.string_MSI_PRODUCT_NAME + ".msi");
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (!IsValidMedia(MediaPath))
            {
                MessageBox.Show(this, (m_msitype == 2) ? Resources.string_CHOOSE_SRC_64_INVALID : Resources.string_CHOOSE_SRC_32_INVALID,
                    Resources.string_PRODUCT_NAME, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            DialogResult = DialogResult.OK;
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog fb = new FolderBrowserDialog();
            if (fb.ShowDialog(this) == DialogResult.OK)
            {
                MediaPath = fb.SelectedPath;
            }
        }
    }
}
