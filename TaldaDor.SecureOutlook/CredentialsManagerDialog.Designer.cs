namespace TaldaDor.SecureOutlook
{
    partial class CredentialsManagerDialog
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CredentialsManagerDialog));
            this.loginPanelsContainer = new TaldaDor.SecureOutlook.Controls.LoginPanelsContainer();
            this.accountsContainer = new TaldaDor.SecureOutlook.Controls.AccountsContainerControl();
            this.SuspendLayout();
            // 
            // loginPanelsContainer
            // 
            resources.ApplyResources(this.loginPanelsContainer, "loginPanelsContainer");
            this.loginPanelsContainer.Name = "loginPanelsContainer";
            this.loginPanelsContainer.LoginSuccess += new System.EventHandler<TaldaDor.SecureOutlook.AccountAssociation>(this.onLoginDone);
            this.loginPanelsContainer.LogoutCompleted += new System.EventHandler<TaldaDor.SecureOutlook.AccountAssociation>(this.onLoginDone);
            this.loginPanelsContainer.LoginFailed += new System.EventHandler<TaldaDor.SecureOutlook.AccountAssociation>(this.onLoginFailed);
            this.loginPanelsContainer.LoginOperationStart += new System.EventHandler<TaldaDor.SecureOutlook.AccountAssociation>(this.onLoginOperationStart);
            this.loginPanelsContainer.LoginOperationCompleted += new System.EventHandler<TaldaDor.SecureOutlook.AccountAssociation>(this.onLoginOperationCompleted);
            // 
            // accountsContainer
            // 
            resources.ApplyResources(this.accountsContainer, "accountsContainer");
            this.accountsContainer.Name = "accountsContainer";
            this.accountsContainer.CurrentAccountChanged += new System.EventHandler<TaldaDor.SecureOutlook.AccountAssociation>(this.onCurrentAccountChanged);
            // 
            // CredentialsManagerDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.loginPanelsContainer);
            this.Controls.Add(this.accountsContainer);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CredentialsManagerDialog";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.onFormClosed);
            this.ResumeLayout(false);
        }

        #endregion

        private TaldaDor.SecureOutlook.Controls.LoginPanelsContainer loginPanelsContainer;
        private TaldaDor.SecureOutlook.Controls.AccountsContainerControl accountsContainer;
    }
}
