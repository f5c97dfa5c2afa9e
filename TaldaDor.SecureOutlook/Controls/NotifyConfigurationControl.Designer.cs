namespace TaldaDor.SecureOutlook.Controls
{
    partial class NotifyConfigurationControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NotifyConfigurationControl));
            this.rdoOnlyMe = new System.Windows.Forms.RadioButton();
            this.rdoAllRecipients = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // rdoOnlyMe
            // 
            resources.ApplyResources(this.rdoOnlyMe, "rdoOnlyMe");
            this.rdoOnlyMe.Checked = true;
            this.rdoOnlyMe.Name = "rdoOnlyMe";
            this.rdoOnlyMe.TabStop = true;
            this.rdoOnlyMe.UseVisualStyleBackColor = true;
            // 
            // rdoAllRecipients
            // 
            resources.ApplyResources(this.rdoAllRecipients, "rdoAllRecipients");
            this.rdoAllRecipients.Name = "rdoAllRecipients";
            this.rdoAllRecipients.UseVisualStyleBackColor = true;
            // 
            // NotifyConfigurationControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.rdoAllRecipients);
            this.Controls.Add(this.rdoOnlyMe);
            this.Name = "NotifyConfigurationControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.RadioButton rdoOnlyMe;
        private System.Windows.Forms.RadioButton rdoAllRecipients;
    }
}
