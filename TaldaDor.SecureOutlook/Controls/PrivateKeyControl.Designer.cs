namespace TaldaDor.SecureOutlook.Controls
{
    partial class PrivateKeyControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrivateKeyControl));
            this.panelPrivateKey = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.labelTaldaDor = new System.Windows.Forms.Label();
            this.PrivateKeyHint = new System.Windows.Forms.TextBox();
            this.PrivateKey = new System.Windows.Forms.TextBox();
            this.PrivateKeyConfirm = new System.Windows.Forms.TextBox();
            this.labelMessage = new System.Windows.Forms.Label();
            this.panelPrivateKey.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelPrivateKey
            // 
            this.panelPrivateKey.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelPrivateKey.Controls.Add(this.label4);
            this.panelPrivateKey.Controls.Add(this.labelTaldaDor);
            this.panelPrivateKey.Controls.Add(this.PrivateKeyHint);
            this.panelPrivateKey.Controls.Add(this.PrivateKey);
            this.panelPrivateKey.Controls.Add(this.PrivateKeyConfirm);
            this.panelPrivateKey.Controls.Add(this.labelMessage);
            resources.ApplyResources(this.panelPrivateKey, "panelPrivateKey");
            this.panelPrivateKey.Name = "panelPrivateKey";
            // 
            // label4
            // 
            this.label4.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // labelTaldaDor
            // 
            resources.ApplyResources(this.labelTaldaDor, "labelTaldaDor");
            this.labelTaldaDor.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.labelTaldaDor.Name = "labelTaldaDor";
            // 
            // PrivateKeyHint
            // 
            resources.ApplyResources(this.PrivateKeyHint, "PrivateKeyHint");
            this.PrivateKeyHint.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.PrivateKeyHint.Name = "PrivateKeyHint";
            // 
            // PrivateKey
            // 
            resources.ApplyResources(this.PrivateKey, "PrivateKey");
            this.PrivateKey.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.PrivateKey.Name = "PrivateKey";
            // 
            // PrivateKeyConfirm
            // 
            resources.ApplyResources(this.PrivateKeyConfirm, "PrivateKeyConfirm");
            this.PrivateKeyConfirm.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.PrivateKeyConfirm.Name = "PrivateKeyConfirm";
            // 
            // labelMessage
            // 
            resources.ApplyResources(this.labelMessage, "labelMessage");
            this.labelMessage.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.labelMessage.Name = "labelMessage";
            // 
            // PrivateKeyControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelPrivateKey);
            this.Name = "PrivateKeyControl";
            this.panelPrivateKey.ResumeLayout(false);
            this.panelPrivateKey.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panelPrivateKey;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label labelTaldaDor;
        private System.Windows.Forms.TextBox PrivateKeyHint;
        private System.Windows.Forms.TextBox PrivateKey;
        private System.Windows.Forms.TextBox PrivateKeyConfirm;
        private System.Windows.Forms.Label labelMessage;
    }
}
