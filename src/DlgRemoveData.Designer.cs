namespace Alvovio.BackupExec.SSRSeqDlgs
{
    partial class DlgRemoveData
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DlgRemoveData));
            this.removeDataLabel = new System.Windows.Forms.Label();
            this.removeBEOnly = new System.Windows.Forms.RadioButton();
            this.removeBEandData = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // removeDataLabel
            // 
            resources.ApplyResources(this.removeDataLabel, "removeDataLabel");
            this.removeDataLabel.Name = "removeDataLabel";
            // 
            // removeBEOnly
            // 
            resources.ApplyResources(this.removeBEOnly, "removeBEOnly");
            this.removeBEOnly.Checked = true;
            this.removeBEOnly.Name = "removeBEOnly";
            this.removeBEOnly.TabStop = true;
            this.removeBEOnly.UseVisualStyleBackColor = true;
            // 
            // removeBEandData
            // 
            resources.ApplyResources(this.removeBEandData, "removeBEandData");
            this.removeBEandData.Name = "removeBEandData";
            this.removeBEandData.UseVisualStyleBackColor = true;
            // 
            // DlgRemoveData
            // 
            this.AlreadyShown = true;
            this.Controls.Add(this.removeBEandData);
            this.Controls.Add(this.removeBEOnly);
            this.Controls.Add(this.removeDataLabel);
            this.Name = "DlgRemoveData";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label removeDataLabel;
        private System.Windows.Forms.RadioButton removeBEOnly;
        private System.Windows.Forms.RadioButton removeBEandData;
    }
}
