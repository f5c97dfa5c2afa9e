namespace TaldaDor.SecureOutlook.Controls
{
    partial class PhoneNumberControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PhoneNumberControl));
            this.txtPhoneNumber = new System.Windows.Forms.TextBox();
            this.lblAccount = new System.Windows.Forms.Label();
            this.pnlNumber = new System.Windows.Forms.Panel();
            this.pnlNumber.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtPhoneNumber
            // 
            resources.ApplyResources(this.txtPhoneNumber, "txtPhoneNumber");
            this.txtPhoneNumber.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtPhoneNumber.Name = "txtPhoneNumber";
            this.txtPhoneNumber.Click += new System.EventHandler(this.onControlClick);
            this.txtPhoneNumber.KeyUp += new System.Windows.Forms.KeyEventHandler(this.onPhoneNumberKeyUp);
            // 
            // lblAccount
            // 
            resources.ApplyResources(this.lblAccount, "lblAccount");
            this.lblAccount.Name = "lblAccount";
            this.lblAccount.Click += new System.EventHandler(this.onControlClick);
            // 
            // pnlNumber
            // 
            resources.ApplyResources(this.pnlNumber, "pnlNumber");
            this.pnlNumber.BackColor = System.Drawing.Color.White;
            this.pnlNumber.Controls.Add(this.txtPhoneNumber);
            this.pnlNumber.Name = "pnlNumber";
            this.pnlNumber.Click += new System.EventHandler(this.onControlClick);
            this.pnlNumber.Paint += new System.Windows.Forms.PaintEventHandler(this.onPaint);
            // 
            // PhoneNumberControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlNumber);
            this.Controls.Add(this.lblAccount);
            this.Name = "PhoneNumberControl";
            this.pnlNumber.ResumeLayout(false);
            this.pnlNumber.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TextBox txtPhoneNumber;
        private System.Windows.Forms.Label lblAccount;
        private System.Windows.Forms.Panel pnlNumber;
    }
}
