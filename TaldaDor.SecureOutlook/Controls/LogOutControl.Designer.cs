namespace TaldaDor.SecureOutlook.Controls
{
    partial class LogOutControl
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LogOutControl));
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.lblTaldaDorAccountValue = new System.Windows.Forms.Label();
            this.lblEmailAccountValue = new System.Windows.Forms.Label();
            this.lblTaldaDorAccount = new System.Windows.Forms.Label();
            this.lblEmailAccount = new System.Windows.Forms.Label();
            this.lblLogoutTitle = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Controls.Add(this.lblTaldaDorAccountValue);
            this.panel1.Controls.Add(this.lblEmailAccountValue);
            this.panel1.Controls.Add(this.lblTaldaDorAccount);
            this.panel1.Controls.Add(this.lblEmailAccount);
            this.panel1.Controls.Add(this.lblLogoutTitle);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // panel2
            // 
            this.panel2.BackgroundImage = global::TaldaDor.SecureOutlook.Properties.Resources.line;
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // lblTaldaDorAccountValue
            // 
            resources.ApplyResources(this.lblTaldaDorAccountValue, "lblTaldaDorAccountValue");
            this.lblTaldaDorAccountValue.Name = "lblTaldaDorAccountValue";
            // 
            // lblEmailAccountValue
            // 
            resources.ApplyResources(this.lblEmailAccountValue, "lblEmailAccountValue");
            this.lblEmailAccountValue.Name = "lblEmailAccountValue";
            // 
            // lblTaldaDorAccount
            // 
            resources.ApplyResources(this.lblTaldaDorAccount, "lblTaldaDorAccount");
            this.lblTaldaDorAccount.Name = "lblTaldaDorAccount";
            // 
            // lblEmailAccount
            // 
            resources.ApplyResources(this.lblEmailAccount, "lblEmailAccount");
            this.lblEmailAccount.Name = "lblEmailAccount";
            // 
            // lblLogoutTitle
            // 
            resources.ApplyResources(this.lblLogoutTitle, "lblLogoutTitle");
            this.lblLogoutTitle.Name = "lblLogoutTitle";
            // 
            // LogOutControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Name = "LogOutControl";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lblLogoutTitle;
        private System.Windows.Forms.Label lblTaldaDorAccountValue;
        private System.Windows.Forms.Label lblEmailAccountValue;
        private System.Windows.Forms.Label lblTaldaDorAccount;
        private System.Windows.Forms.Label lblEmailAccount;
        private System.Windows.Forms.Panel panel2;
    }
}
