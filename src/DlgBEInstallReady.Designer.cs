namespace Alvovio.BackupExec.SSRSeqDlgs
{
    partial class DlgBEInstallReady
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DlgBEInstallReady));
            this.labelSummary = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelSummary
            // 
            resources.ApplyResources(this.labelSummary, "labelSummary");
            this.labelSummary.Name = "labelSummary";
            // 
            // DlgBEInstallReady
            // 
            this.AlreadyShown = true;
            this.Controls.Add(this.labelSummary);
            this.Name = "DlgBEInstallReady";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label labelSummary;
    }
}
