namespace TaldaDor.SecureOutlook.Controls
{
    partial class StrongAuthenticationControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StrongAuthenticationControl));
            this.panelTwoLevel = new System.Windows.Forms.Panel();
            this.headerSwitcher = new System.Windows.Forms.SplitContainer();
            this.strongAuthHelper = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.labelTaldaDor = new System.Windows.Forms.Label();
            this.strongAuthMessage = new System.Windows.Forms.Label();
            this.lblHelper = new System.Windows.Forms.Label();
            this.Resend = new System.Windows.Forms.LinkLabel();
            this.checkBoxTrust = new System.Windows.Forms.CheckBox();
            this.ThoLevelCode = new System.Windows.Forms.TextBox();
            this.panelTwoLevel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.headerSwitcher)).BeginInit();
            this.headerSwitcher.Panel1.SuspendLayout();
            this.headerSwitcher.Panel2.SuspendLayout();
            this.headerSwitcher.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelTwoLevel
            // 
            this.panelTwoLevel.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelTwoLevel.Controls.Add(this.headerSwitcher);
            this.panelTwoLevel.Controls.Add(this.Resend);
            this.panelTwoLevel.Controls.Add(this.checkBoxTrust);
            this.panelTwoLevel.Controls.Add(this.ThoLevelCode);
            resources.ApplyResources(this.panelTwoLevel, "panelTwoLevel");
            this.panelTwoLevel.Name = "panelTwoLevel";
            // 
            // headerSwitcher
            // 
            resources.ApplyResources(this.headerSwitcher, "headerSwitcher");
            this.headerSwitcher.BackColor = System.Drawing.SystemColors.Control;
            this.headerSwitcher.Name = "headerSwitcher";
            // 
            // headerSwitcher.Panel1
            // 
            this.headerSwitcher.Panel1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.headerSwitcher.Panel1.Controls.Add(this.strongAuthHelper);
            this.headerSwitcher.Panel1.Controls.Add(this.label5);
            this.headerSwitcher.Panel1.Controls.Add(this.labelTaldaDor);
            this.headerSwitcher.Panel1.Controls.Add(this.strongAuthMessage);
            this.headerSwitcher.Panel1Collapsed = true;
            // 
            // headerSwitcher.Panel2
            // 
            this.headerSwitcher.Panel2.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.headerSwitcher.Panel2.Controls.Add(this.lblHelper);
            // 
            // strongAuthHelper
            // 
            this.strongAuthHelper.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            resources.ApplyResources(this.strongAuthHelper, "strongAuthHelper");
            this.strongAuthHelper.Name = "strongAuthHelper";
            // 
            // label5
            // 
            this.label5.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // labelTaldaDor
            // 
            this.labelTaldaDor.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            resources.ApplyResources(this.labelTaldaDor, "labelTaldaDor");
            this.labelTaldaDor.Name = "labelTaldaDor";
            // 
            // strongAuthMessage
            // 
            this.strongAuthMessage.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            resources.ApplyResources(this.strongAuthMessage, "strongAuthMessage");
            this.strongAuthMessage.Name = "strongAuthMessage";
            // 
            // lblHelper
            // 
            resources.ApplyResources(this.lblHelper, "lblHelper");
            this.lblHelper.Name = "lblHelper";
            // 
            // Resend
            // 
            resources.ApplyResources(this.Resend, "Resend");
            this.Resend.Name = "Resend";
            this.Resend.TabStop = true;
            this.Resend.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.onResendLinkClick);
            // 
            // checkBoxTrust
            // 
            resources.ApplyResources(this.checkBoxTrust, "checkBoxTrust");
            this.checkBoxTrust.Name = "checkBoxTrust";
            this.checkBoxTrust.UseVisualStyleBackColor = true;
            // 
            // ThoLevelCode
            // 
            resources.ApplyResources(this.ThoLevelCode, "ThoLevelCode");
            this.ThoLevelCode.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.ThoLevelCode.Name = "ThoLevelCode";
            this.ThoLevelCode.TextChanged += new System.EventHandler(this.onTextFieldChanged);
            // 
            // StrongAuthenticationControl
            // 
            this.AlternativeHeader = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelTwoLevel);
            this.Name = "StrongAuthenticationControl";
            this.panelTwoLevel.ResumeLayout(false);
            this.panelTwoLevel.PerformLayout();
            this.headerSwitcher.Panel1.ResumeLayout(false);
            this.headerSwitcher.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.headerSwitcher)).EndInit();
            this.headerSwitcher.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panelTwoLevel;
        private System.Windows.Forms.LinkLabel Resend;
        private System.Windows.Forms.CheckBox checkBoxTrust;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox ThoLevelCode;
        private System.Windows.Forms.SplitContainer headerSwitcher;
        private System.Windows.Forms.Label strongAuthMessage;
        private System.Windows.Forms.Label labelTaldaDor;
        private System.Windows.Forms.Label strongAuthHelper;
        private System.Windows.Forms.Label lblHelper;
    }
}
