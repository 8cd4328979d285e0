namespace Alvovio.BackupExec.SSRSeqDlgs
{
    partial class DlgInstallComplete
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DlgInstallComplete));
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
            resources.ApplyResources(this.pictureBoxResult, "pictureBoxResult");
            this.pictureBoxResult.Name = "pictureBoxResult";
            this.pictureBoxResult.TabStop = false;
            // 
            // labelResult
            // 
            resources.ApplyResources(this.labelResult, "labelResult");
            this.labelResult.Name = "labelResult";
            // 
            // checkBoxReadme
            // 
            resources.ApplyResources(this.checkBoxReadme, "checkBoxReadme");
            this.checkBoxReadme.Name = "checkBoxReadme";
            // 
            // checkBoxReboot
            // 
            resources.ApplyResources(this.checkBoxReboot, "checkBoxReboot");
            this.checkBoxReboot.Name = "checkBoxReboot";
            // 
            // checkBoxSurvey
            // 
            resources.ApplyResources(this.checkBoxSurvey, "checkBoxSurvey");
            this.checkBoxSurvey.Name = "checkBoxSurvey";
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
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxResult)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.PictureBox pictureBoxResult;
        private System.Windows.Forms.Label labelResult;
        private System.Windows.Forms.CheckBox checkBoxReadme;
        private System.Windows.Forms.CheckBox checkBoxReboot;
        private System.Windows.Forms.CheckBox checkBoxSurvey;
    }
}
