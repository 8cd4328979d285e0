namespace Alvovio.BackupExec.SSRSeqDlgs
{
    partial class DlgChooseTarget
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DlgChooseTarget));
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.listViewSpaceRequirements = new System.Windows.Forms.ListView();
            this.colVolume = new System.Windows.Forms.ColumnHeader();
            this.colDiskSize = new System.Windows.Forms.ColumnHeader();
            this.colAvailable = new System.Windows.Forms.ColumnHeader();
            this.colRequired = new System.Windows.Forms.ColumnHeader();
            this.labelDiskInfo = new System.Windows.Forms.Label();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.buttonChangePath = new System.Windows.Forms.Button();
            this.m_textBoxDestinationPath = new System.Windows.Forms.TextBox();
            this.labelDestPath = new System.Windows.Forms.Label();
            this.DriveListView = new System.Windows.Forms.ListView();
            this.columnHeader0 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.label1 = new System.Windows.Forms.Label();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            this.SuspendLayout();
            // 
            // listViewSpaceRequirements
            // 
            this.listViewSpaceRequirements.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.listViewSpaceRequirements.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colVolume,
            this.colDiskSize,
            this.colAvailable,
            this.colRequired});
            this.listViewSpaceRequirements.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            resources.ApplyResources(this.listViewSpaceRequirements, "listViewSpaceRequirements");
            this.listViewSpaceRequirements.MultiSelect = false;
            this.listViewSpaceRequirements.Name = "listViewSpaceRequirements";
            this.listViewSpaceRequirements.TabStop = false;
            this.listViewSpaceRequirements.UseCompatibleStateImageBehavior = false;
            this.listViewSpaceRequirements.View = System.Windows.Forms.View.Details;
            // 
            // colVolume
            // 
            resources.ApplyResources(this.colVolume, "colVolume");
            // 
            // colDiskSize
            // 
            resources.ApplyResources(this.colDiskSize, "colDiskSize");
            // 
            // colAvailable
            // 
            resources.ApplyResources(this.colAvailable, "colAvailable");
            // 
            // colRequired
            // 
            resources.ApplyResources(this.colRequired, "colRequired");
            // 
            // labelDiskInfo
            // 
            resources.ApplyResources(this.labelDiskInfo, "labelDiskInfo");
            this.labelDiskInfo.Name = "labelDiskInfo";
            // 
            // pictureBox3
            // 
            this.pictureBox3.Image = Resources.folder;
            resources.ApplyResources(this.pictureBox3, "pictureBox3");
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.TabStop = false;
            // 
            // buttonChangePath
            // 
            this.buttonChangePath.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.buttonChangePath, "buttonChangePath");
            this.buttonChangePath.Name = "buttonChangePath";
            this.buttonChangePath.UseVisualStyleBackColor = false;
            this.buttonChangePath.Click += new System.EventHandler(this.buttonChangePath_Click);
            // 
            // m_textBoxDestinationPath
            // 
            resources.ApplyResources(this.m_textBoxDestinationPath, "textBoxDestinationPath");
            this.m_textBoxDestinationPath.Name = "textBoxDestinationPath";
            this.m_textBoxDestinationPath.TextChanged += new System.EventHandler(this.textBoxDestinationPath_TextChanged);
            // 
            // labelDestPath
            // 
            resources.ApplyResources(this.labelDestPath, "labelDestPath");
            this.labelDestPath.Name = "labelDestPath";
            // 
            // DriveListView
            // 
            this.DriveListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.DriveListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader0,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4,
            this.columnHeader1});
            this.DriveListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            resources.ApplyResources(this.DriveListView, "DriveListView");
            this.DriveListView.MultiSelect = false;
            this.DriveListView.Name = "DriveListView";
            this.DriveListView.TabStop = false;
            this.DriveListView.UseCompatibleStateImageBehavior = false;
            this.DriveListView.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader0
            // 
            resources.ApplyResources(this.columnHeader0, "columnHeader0");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // columnHeader3
            // 
            resources.ApplyResources(this.columnHeader3, "columnHeader3");
            // 
            // columnHeader4
            // 
            resources.ApplyResources(this.columnHeader4, "columnHeader4");
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // DlgChooseTarget
            // 
            this.AlreadyShown = true;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.DriveListView);
            this.Controls.Add(this.pictureBox3);
            this.Controls.Add(this.buttonChangePath);
            this.Controls.Add(this.m_textBoxDestinationPath);
            this.Controls.Add(this.labelDestPath);
            this.Name = "DlgChooseTarget";
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
        private System.Windows.Forms.Label labelDiskInfo;
        private System.Windows.Forms.ListView listViewSpaceRequirements;
        private System.Windows.Forms.ColumnHeader colVolume;
        private System.Windows.Forms.ColumnHeader colDiskSize;
        private System.Windows.Forms.ColumnHeader colAvailable;
        private System.Windows.Forms.ColumnHeader colRequired;
        private System.Windows.Forms.PictureBox pictureBox3;
        private System.Windows.Forms.Button buttonChangePath;
        private System.Windows.Forms.TextBox m_textBoxDestinationPath;
        private System.Windows.Forms.Label labelDestPath;
        private System.Windows.Forms.ListView DriveListView;
        private System.Windows.Forms.ColumnHeader columnHeader0;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.ColumnHeader columnHeader1;
    }
}
