namespace TaldaDor.SecureOutlook.Controls
{
    partial class AccountsContainerControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AccountsContainerControl));
            this.pnlControl = new System.Windows.Forms.Panel();
            this.lblPg4 = new System.Windows.Forms.Label();
            this.lblPage = new System.Windows.Forms.Label();
            this.lblPg3 = new System.Windows.Forms.Label();
            this.lblPg2 = new System.Windows.Forms.Label();
            this.lblPg1 = new System.Windows.Forms.Label();
            this.lblAccounts = new System.Windows.Forms.Label();
            this.flowPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.accountsPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.lblPg5 = new System.Windows.Forms.Label();
            this.pnlControl.SuspendLayout();
            this.flowPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlControl
            // 
            resources.ApplyResources(this.pnlControl, "pnlControl");
            this.pnlControl.Controls.Add(this.lblPg5);
            this.pnlControl.Controls.Add(this.lblPg4);
            this.pnlControl.Controls.Add(this.lblPage);
            this.pnlControl.Controls.Add(this.lblPg3);
            this.pnlControl.Controls.Add(this.lblPg2);
            this.pnlControl.Controls.Add(this.lblPg1);
            this.pnlControl.Controls.Add(this.lblAccounts);
            this.pnlControl.Name = "pnlControl";
            // 
            // lblPg4
            // 
            resources.ApplyResources(this.lblPg4, "lblPg4");
            this.lblPg4.Name = "lblPg4";
            this.lblPg4.Tag = "3";
            this.lblPg4.Click += new System.EventHandler(this.onPageClick);
            // 
            // lblPage
            // 
            resources.ApplyResources(this.lblPage, "lblPage");
            this.lblPage.Name = "lblPage";
            // 
            // lblPg3
            // 
            resources.ApplyResources(this.lblPg3, "lblPg3");
            this.lblPg3.Name = "lblPg3";
            this.lblPg3.Tag = "2";
            this.lblPg3.Click += new System.EventHandler(this.onPageClick);
            // 
            // lblPg2
            // 
            resources.ApplyResources(this.lblPg2, "lblPg2");
            this.lblPg2.Name = "lblPg2";
            this.lblPg2.Tag = "1";
            this.lblPg2.Click += new System.EventHandler(this.onPageClick);
            // 
            // lblPg1
            // 
            resources.ApplyResources(this.lblPg1, "lblPg1");
            this.lblPg1.Name = "lblPg1";
            this.lblPg1.Tag = "0";
            this.lblPg1.Click += new System.EventHandler(this.onPageClick);
            // 
            // lblAccounts
            // 
            resources.ApplyResources(this.lblAccounts, "lblAccounts");
            this.lblAccounts.Name = "lblAccounts";
            // 
            // flowPanel
            // 
            resources.ApplyResources(this.flowPanel, "flowPanel");
            this.flowPanel.Controls.Add(this.accountsPanel);
            this.flowPanel.Controls.Add(this.pnlControl);
            this.flowPanel.Name = "flowPanel";
            // 
            // accountsPanel
            // 
            resources.ApplyResources(this.accountsPanel, "accountsPanel");
            this.accountsPanel.Name = "accountsPanel";
            // 
            // lblPg5
            // 
            resources.ApplyResources(this.lblPg5, "lblPg5");
            this.lblPg5.Name = "lblPg5";
            this.lblPg5.Tag = "4";
            this.lblPg5.Click += new System.EventHandler(this.onPageClick);
            // 
            // AccountsContainerControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.flowPanel);
            this.Name = "AccountsContainerControl";
            this.pnlControl.ResumeLayout(false);
            this.pnlControl.PerformLayout();
            this.flowPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Panel pnlControl;
        private System.Windows.Forms.Label lblAccounts;
        private System.Windows.Forms.Label lblPg1;
        private System.Windows.Forms.Label lblPage;
        private System.Windows.Forms.Label lblPg3;
        private System.Windows.Forms.Label lblPg2;
        private System.Windows.Forms.Label lblPg4;
        private System.Windows.Forms.FlowLayoutPanel flowPanel;
        private System.Windows.Forms.FlowLayoutPanel accountsPanel;
        private System.Windows.Forms.Label lblPg5;
    }
}
