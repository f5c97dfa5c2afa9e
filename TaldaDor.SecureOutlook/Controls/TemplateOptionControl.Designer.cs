namespace TaldaDor.SecureOutlook.Controls
{
    partial class TemplateOptionControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TemplateOptionControl));
            this.chkSelected = new System.Windows.Forms.CheckBox();
            this.lblProperties = new System.Windows.Forms.Label();
            this.pnlProperties = new System.Windows.Forms.Panel();
            this.lblSeparator = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // chkSelected
            // 
            resources.ApplyResources(this.chkSelected, "chkSelected");
            this.chkSelected.Name = "chkSelected";
            this.chkSelected.UseVisualStyleBackColor = true;
            this.chkSelected.CheckedChanged += new System.EventHandler(this.onSelectedChanged);
            this.chkSelected.Click += new System.EventHandler(this.onSelectedClick);
            // 
            // lblProperties
            // 
            resources.ApplyResources(this.lblProperties, "lblProperties");
            this.lblProperties.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblProperties.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(2)))), ((int)(((byte)(142)))), ((int)(((byte)(205)))));
            this.lblProperties.Name = "lblProperties";
            this.lblProperties.Click += new System.EventHandler(this.onPropertiesClick);
            // 
            // pnlProperties
            // 
            resources.ApplyResources(this.pnlProperties, "pnlProperties");
            this.pnlProperties.Name = "pnlProperties";
            // 
            // lblSeparator
            // 
            this.lblSeparator.BackColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.lblSeparator, "lblSeparator");
            this.lblSeparator.Name = "lblSeparator";
            // 
            // TemplateOptionControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblSeparator);
            this.Controls.Add(this.pnlProperties);
            this.Controls.Add(this.lblProperties);
            this.Controls.Add(this.chkSelected);
            this.Name = "TemplateOptionControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.CheckBox chkSelected;
        private System.Windows.Forms.Label lblProperties;
        private System.Windows.Forms.Panel pnlProperties;
        private System.Windows.Forms.Label lblSeparator;
    }
}
