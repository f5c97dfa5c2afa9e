namespace TaldaDor.SecureOutlook.Controls
{
    partial class WatermarkConfigurationControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WatermarkConfigurationControl));
            this.lblWatermakTitle = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.rdoOblique = new System.Windows.Forms.RadioButton();
            this.rdoFullScreen = new System.Windows.Forms.RadioButton();
            this.panel2 = new System.Windows.Forms.Panel();
            this.rdoAlways = new System.Windows.Forms.RadioButton();
            this.rdoOnlyPrint = new System.Windows.Forms.RadioButton();
            this.panel3.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblWatermakTitle
            // 
            resources.ApplyResources(this.lblWatermakTitle, "lblWatermakTitle");
            this.lblWatermakTitle.Name = "lblWatermakTitle";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Name = "panel1";
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.rdoOblique);
            this.panel3.Controls.Add(this.rdoFullScreen);
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            // 
            // rdoOblique
            // 
            resources.ApplyResources(this.rdoOblique, "rdoOblique");
            this.rdoOblique.Name = "rdoOblique";
            this.rdoOblique.UseVisualStyleBackColor = true;
            this.rdoOblique.Click += new System.EventHandler(this.onWatermarkTypeClick);
            // 
            // rdoFullScreen
            // 
            resources.ApplyResources(this.rdoFullScreen, "rdoFullScreen");
            this.rdoFullScreen.Checked = true;
            this.rdoFullScreen.Name = "rdoFullScreen";
            this.rdoFullScreen.TabStop = true;
            this.rdoFullScreen.UseVisualStyleBackColor = true;
            this.rdoFullScreen.Click += new System.EventHandler(this.onWatermarkTypeClick);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.rdoAlways);
            this.panel2.Controls.Add(this.rdoOnlyPrint);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // rdoAlways
            // 
            resources.ApplyResources(this.rdoAlways, "rdoAlways");
            this.rdoAlways.Name = "rdoAlways";
            this.rdoAlways.UseVisualStyleBackColor = true;
            this.rdoAlways.Click += new System.EventHandler(this.onWatermarkApplicationClick);
            // 
            // rdoOnlyPrint
            // 
            resources.ApplyResources(this.rdoOnlyPrint, "rdoOnlyPrint");
            this.rdoOnlyPrint.Checked = true;
            this.rdoOnlyPrint.Name = "rdoOnlyPrint";
            this.rdoOnlyPrint.TabStop = true;
            this.rdoOnlyPrint.UseVisualStyleBackColor = true;
            this.rdoOnlyPrint.Click += new System.EventHandler(this.onWatermarkApplicationClick);
            // 
            // WatermarkConfigurationControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.lblWatermakTitle);
            this.Name = "WatermarkConfigurationControl";
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label lblWatermakTitle;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.RadioButton rdoOblique;
        private System.Windows.Forms.RadioButton rdoFullScreen;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.RadioButton rdoAlways;
        private System.Windows.Forms.RadioButton rdoOnlyPrint;
    }
}
