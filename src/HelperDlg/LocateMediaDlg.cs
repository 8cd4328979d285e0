using System;
using System.IO;
using System.Windows.Forms;

namespace Alvovio.BackupExec.SSRSeqDlgs.HelperDlg
{
    /// <summary>
    /// Asks for the media root when maintenance needs the product's package. OK is taken only
    /// when the folder's SSR\SSR32 (msitype 1) or SSR\SSRx64 (msitype 2) Install\Media holds it.
    /// </summary>
    public class LocateMediaDlg : Form
    {
        private int m_msitype;
        private System.Windows.Forms.Label labelMediaRequired;
        private System.Windows.Forms.TextBox textBoxMediaPath;
        private System.Windows.Forms.Button buttonBrowse;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;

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

        private void InitializeComponent()
        {
            this.labelMediaRequired = new System.Windows.Forms.Label();
            this.textBoxMediaPath = new System.Windows.Forms.TextBox();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelMediaRequired
            // 
            this.labelMediaRequired.Location = new System.Drawing.Point(12, 12);
            this.labelMediaRequired.Name = "labelMediaRequired";
            this.labelMediaRequired.Size = new System.Drawing.Size(420, 60);
            // 
            // textBoxMediaPath
            // 
            this.textBoxMediaPath.Location = new System.Drawing.Point(12, 80);
            this.textBoxMediaPath.Name = "textBoxMediaPath";
            this.textBoxMediaPath.Size = new System.Drawing.Size(330, 22);
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.Location = new System.Drawing.Point(350, 78);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new System.Drawing.Size(82, 26);
            this.buttonBrowse.Text = "Browse...";
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(262, 120);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(82, 26);
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(350, 120);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(82, 26);
            this.buttonCancel.Text = "Cancel";
            // 
            // LocateMediaDlg
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(444, 158);
            this.Controls.Add(this.labelMediaRequired);
            this.Controls.Add(this.textBoxMediaPath);
            this.Controls.Add(this.buttonBrowse);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "LocateMediaDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
