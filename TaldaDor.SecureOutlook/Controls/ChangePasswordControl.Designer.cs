namespace TaldaDor.SecureOutlook.Controls
{
    partial class ChangePasswordControl
    {
        /// <summary> 
        /// Variabile di progettazione necessaria.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Pulire le risorse in uso.
        /// </summary>
        /// <param name="disposing">ha valore true se le risorse gestite devono essere eliminate, false in caso contrario.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Codice generato da Progettazione componenti

        /// <summary> 
        /// Metodo necessario per il supporto della finestra di progettazione. Non modificare 
        /// il contenuto del metodo con l'editor di codice.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChangePasswordControl));
            this.panelLogin = new System.Windows.Forms.Panel();
            this.labelPasswordChangeError = new System.Windows.Forms.Label();
            this.newPassword = new System.Windows.Forms.TextBox();
            this.passwordConfirm = new System.Windows.Forms.TextBox();
            this.headerSwitcher = new System.Windows.Forms.SplitContainer();
            this.label4 = new System.Windows.Forms.Label();
            this.labelTaldaDor = new System.Windows.Forms.Label();
            this.changePasswordMessage = new System.Windows.Forms.Label();
            this.lblAlternativeHeader = new System.Windows.Forms.Label();
            this.panelLogin.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.headerSwitcher)).BeginInit();
            this.headerSwitcher.Panel1.SuspendLayout();
            this.headerSwitcher.Panel2.SuspendLayout();
            this.headerSwitcher.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelLogin
            // 
            this.panelLogin.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelLogin.Controls.Add(this.labelPasswordChangeError);
            this.panelLogin.Controls.Add(this.newPassword);
            this.panelLogin.Controls.Add(this.passwordConfirm);
            this.panelLogin.Controls.Add(this.headerSwitcher);
            resources.ApplyResources(this.panelLogin, "panelLogin");
            this.panelLogin.Name = "panelLogin";
            // 
            // labelPasswordChangeError
            // 
            resources.ApplyResources(this.labelPasswordChangeError, "labelPasswordChangeError");
            this.labelPasswordChangeError.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.labelPasswordChangeError.ForeColor = System.Drawing.Color.Red;
            this.labelPasswordChangeError.Name = "labelPasswordChangeError";
            // 
            // newPassword
            // 
            resources.ApplyResources(this.newPassword, "newPassword");
            this.newPassword.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.newPassword.Name = "newPassword";
            this.newPassword.TextChanged += new System.EventHandler(this.onTextFieldChanged);
            // 
            // passwordConfirm
            // 
            resources.ApplyResources(this.passwordConfirm, "passwordConfirm");
            this.passwordConfirm.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.passwordConfirm.Name = "passwordConfirm";
            this.passwordConfirm.TextChanged += new System.EventHandler(this.onTextFieldChanged);
            // 
            // headerSwitcher
            // 
            resources.ApplyResources(this.headerSwitcher, "headerSwitcher");
            this.headerSwitcher.Name = "headerSwitcher";
            // 
            // headerSwitcher.Panel1
            // 
            this.headerSwitcher.Panel1.Controls.Add(this.label4);
            this.headerSwitcher.Panel1.Controls.Add(this.labelTaldaDor);
            this.headerSwitcher.Panel1.Controls.Add(this.changePasswordMessage);
            this.headerSwitcher.Panel1Collapsed = true;
            // 
            // headerSwitcher.Panel2
            // 
            this.headerSwitcher.Panel2.Controls.Add(this.lblAlternativeHeader);
            // 
            // label4
            // 
            this.label4.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // labelTaldaDor
            // 
            this.labelTaldaDor.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            resources.ApplyResources(this.labelTaldaDor, "labelTaldaDor");
            this.labelTaldaDor.Name = "labelTaldaDor";
            // 
            // changePasswordMessage
            // 
            this.changePasswordMessage.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            resources.ApplyResources(this.changePasswordMessage, "changePasswordMessage");
            this.changePasswordMessage.Name = "changePasswordMessage";
            // 
            // lblAlternativeHeader
            // 
            resources.ApplyResources(this.lblAlternativeHeader, "lblAlternativeHeader");
            this.lblAlternativeHeader.Name = "lblAlternativeHeader";
            // 
            // ChangePasswordControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelLogin);
            this.Name = "ChangePasswordControl";
            this.panelLogin.ResumeLayout(false);
            this.panelLogin.PerformLayout();
            this.headerSwitcher.Panel1.ResumeLayout(false);
            this.headerSwitcher.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.headerSwitcher)).EndInit();
            this.headerSwitcher.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panelLogin;
        private System.Windows.Forms.TextBox passwordConfirm;
        private System.Windows.Forms.TextBox newPassword;
        private System.Windows.Forms.Label labelPasswordChangeError;
        private System.Windows.Forms.SplitContainer headerSwitcher;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label labelTaldaDor;
        private System.Windows.Forms.Label changePasswordMessage;
        private System.Windows.Forms.Label lblAlternativeHeader;
    }
}
