namespace TaldaDor.SecureOutlook {
    partial class MessageSecurityOptionsDialog {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MessageSecurityOptionsDialog));
            this.lblTemplate = new System.Windows.Forms.Label();
            this.lblAccessLevel = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnConfirm = new System.Windows.Forms.Button();
            this.pnlTemplatePersonalized = new System.Windows.Forms.Panel();
            this.cmbTemplate = new System.Windows.Forms.ComboBox();
            this.cmbAccessLevel = new System.Windows.Forms.ComboBox();
            this.btnTemplateOptions = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblTemplate
            // 
            resources.ApplyResources(this.lblTemplate, "lblTemplate");
            this.lblTemplate.Name = "lblTemplate";
            // 
            // lblAccessLevel
            // 
            resources.ApplyResources(this.lblAccessLevel, "lblAccessLevel");
            this.lblAccessLevel.Name = "lblAccessLevel";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.FlatAppearance.BorderColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnConfirm
            // 
            this.btnConfirm.BackColor = System.Drawing.Color.FromArgb(2, 142, 205);
            this.btnConfirm.FlatAppearance.BorderColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.btnConfirm, "btnConfirm");
            this.btnConfirm.ForeColor = System.Drawing.Color.White;
            this.btnConfirm.Name = "btnConfirm";
            this.btnConfirm.UseVisualStyleBackColor = false;
            this.btnConfirm.Click += new System.EventHandler(this.btnConfirm_Click);
            // 
            // pnlTemplatePersonalized
            // 
            this.pnlTemplatePersonalized.BackgroundImage = global::TaldaDor.SecureOutlook.Properties.Resources.look;
            resources.ApplyResources(this.pnlTemplatePersonalized, "pnlTemplatePersonalized");
            this.pnlTemplatePersonalized.Name = "pnlTemplatePersonalized";
            // 
            // cmbTemplate
            // 
            this.cmbTemplate.BackColor = System.Drawing.Color.White;
            this.cmbTemplate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbTemplate.ForeColor = System.Drawing.Color.Black;
            this.cmbTemplate.FormattingEnabled = true;
            resources.ApplyResources(this.cmbTemplate, "cmbTemplate");
            this.cmbTemplate.Name = "cmbTemplate";
            this.cmbTemplate.SelectedIndexChanged += new System.EventHandler(this.onTemplateTypeChanged);
            // 
            // cmbAccessLevel
            // 
            this.cmbAccessLevel.BackColor = System.Drawing.Color.White;
            this.cmbAccessLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbAccessLevel.FormattingEnabled = true;
            resources.ApplyResources(this.cmbAccessLevel, "cmbAccessLevel");
            this.cmbAccessLevel.Name = "cmbAccessLevel";
            this.cmbAccessLevel.SelectedIndexChanged += new System.EventHandler(this.onAccessLevelChanged);
            // 
            // btnTemplateOptions
            // 
            this.btnTemplateOptions.FlatAppearance.BorderColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.btnTemplateOptions, "btnTemplateOptions");
            this.btnTemplateOptions.Name = "btnTemplateOptions";
            this.btnTemplateOptions.UseVisualStyleBackColor = true;
            this.btnTemplateOptions.Click += new System.EventHandler(this.onTemplateOptionsClick);
            // 
            // MessageSecurityOptionsDialog
            // 
            this.AcceptButton = this.btnConfirm;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnTemplateOptions);
            this.Controls.Add(this.cmbAccessLevel);
            this.Controls.Add(this.cmbTemplate);
            this.Controls.Add(this.pnlTemplatePersonalized);
            this.Controls.Add(this.btnConfirm);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lblAccessLevel);
            this.Controls.Add(this.lblTemplate);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MessageSecurityOptionsDialog";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblTemplate;
        private System.Windows.Forms.Label lblAccessLevel;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnConfirm;
        private System.Windows.Forms.Panel pnlTemplatePersonalized;
        private System.Windows.Forms.ComboBox cmbTemplate;
        private System.Windows.Forms.ComboBox cmbAccessLevel;
        private System.Windows.Forms.Button btnTemplateOptions;
    }
}
