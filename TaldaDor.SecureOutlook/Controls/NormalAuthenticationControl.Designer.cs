namespace TaldaDor.SecureOutlook.Controls
{
    partial class NormalAuthenticationControl
    {
        /// <summary>
        /// Designer variable used to keep track of non-visual components.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes resources used by the control.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NormalAuthenticationControl));
            this.panelLogin = new System.Windows.Forms.Panel();
            this.linkForgotPassword = new System.Windows.Forms.LinkLabel();
            this.Password = new System.Windows.Forms.TextBox();
            this.headerSwitcher = new System.Windows.Forms.SplitContainer();
            this.label5 = new System.Windows.Forms.Label();
            this.loginMessage = new System.Windows.Forms.Label();
            this.labelTaldaDor = new System.Windows.Forms.Label();
            this.lblLoginHelper = new System.Windows.Forms.Label();
            this.Email = new System.Windows.Forms.TextBox();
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
            this.panelLogin.Controls.Add(this.linkForgotPassword);
            this.panelLogin.Controls.Add(this.Password);
            this.panelLogin.Controls.Add(this.headerSwitcher);
            this.panelLogin.Controls.Add(this.Email);
            resources.ApplyResources(this.panelLogin, "panelLogin");
            this.panelLogin.Name = "panelLogin";
            // 
            // linkForgotPassword
            // 
            resources.ApplyResources(this.linkForgotPassword, "linkForgotPassword");
            this.linkForgotPassword.Name = "linkForgotPassword";
            this.linkForgotPassword.TabStop = true;
            this.linkForgotPassword.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.onForgotPasswordLinkClick);
            // 
            // Password
            // 
            resources.ApplyResources(this.Password, "Password");
            this.Password.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Password.Name = "Password";
            this.Password.TextChanged += new System.EventHandler(this.onTextFieldChanged);
            // 
            // headerSwitcher
            // 
            resources.ApplyResources(this.headerSwitcher, "headerSwitcher");
            this.headerSwitcher.Name = "headerSwitcher";
            // 
            // headerSwitcher.Panel1
            // 
            this.headerSwitcher.Panel1.Controls.Add(this.label5);
            this.headerSwitcher.Panel1.Controls.Add(this.loginMessage);
            this.headerSwitcher.Panel1.Controls.Add(this.labelTaldaDor);
            this.headerSwitcher.Panel1Collapsed = true;
            // 
            // headerSwitcher.Panel2
            // 
            this.headerSwitcher.Panel2.Controls.Add(this.lblLoginHelper);
            // 
            // label5
            // 
            this.label5.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // loginMessage
            // 
            this.loginMessage.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            resources.ApplyResources(this.loginMessage, "loginMessage");
            this.loginMessage.Name = "loginMessage";
            // 
            // labelTaldaDor
            // 
            this.labelTaldaDor.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            resources.ApplyResources(this.labelTaldaDor, "labelTaldaDor");
            this.labelTaldaDor.Name = "labelTaldaDor";
            // 
            // lblLoginHelper
            // 
            resources.ApplyResources(this.lblLoginHelper, "lblLoginHelper");
            this.lblLoginHelper.Name = "lblLoginHelper";
            this.lblLoginHelper.UseCompatibleTextRendering = true;
            // 
            // Email
            // 
            resources.ApplyResources(this.Email, "Email");
            this.Email.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Email.Name = "Email";
            this.Email.TextChanged += new System.EventHandler(this.onTextFieldChanged);
            // 
            // NormalAuthenticationControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelLogin);
            this.Name = "NormalAuthenticationControl";
            this.panelLogin.ResumeLayout(false);
            this.panelLogin.PerformLayout();
            this.headerSwitcher.Panel1.ResumeLayout(false);
            this.headerSwitcher.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.headerSwitcher)).EndInit();
            this.headerSwitcher.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
