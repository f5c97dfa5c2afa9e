namespace TaldaDor.SecureOutlook.Controls
{
    partial class ResharingConfigurationControl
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

        #region Código generado por el Diseñador de componentes

        /// <summary> 
        /// Método necesario para admitir el Diseñador. No se puede modificar
        /// el contenido de este método con el editor de código.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ResharingConfigurationControl));
            this.rdoAlways = new System.Windows.Forms.RadioButton();
            this.rdoAuthorized = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // rdoAlways
            // 
            resources.ApplyResources(this.rdoAlways, "rdoAlways");
            this.rdoAlways.Checked = true;
            this.rdoAlways.Name = "rdoAlways";
            this.rdoAlways.TabStop = true;
            this.rdoAlways.UseVisualStyleBackColor = true;
            // 
            // rdoAuthorized
            // 
            resources.ApplyResources(this.rdoAuthorized, "rdoAuthorized");
            this.rdoAuthorized.Name = "rdoAuthorized";
            this.rdoAuthorized.UseVisualStyleBackColor = true;
            // 
            // ResharingConfigurationControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.rdoAuthorized);
            this.Controls.Add(this.rdoAlways);
            this.Name = "ResharingConfigurationControl";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        private System.Windows.Forms.RadioButton rdoAlways;
        private System.Windows.Forms.RadioButton rdoAuthorized;
    }
}
