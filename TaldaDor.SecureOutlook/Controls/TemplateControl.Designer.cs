namespace TaldaDor.SecureOutlook.Controls
{
    partial class TemplateControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TemplateControl));
            this.lblShowAllOptions = new System.Windows.Forms.Label();
            this.lblTemplateOptionsTitle = new System.Windows.Forms.Label();
            this.pnlTemplate = new System.Windows.Forms.Panel();
            this.cmbTemplate = new CustomDropDownList();
            this.templateOptionList = new TemplateOptionListControl();
            this.pnlTemplate.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblShowAllOptions
            // 
            resources.ApplyResources(this.lblShowAllOptions, "lblShowAllOptions");
            this.lblShowAllOptions.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblShowAllOptions.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(2)))), ((int)(((byte)(142)))), ((int)(((byte)(205)))));
            this.lblShowAllOptions.Name = "lblShowAllOptions";
            this.lblShowAllOptions.Click += new System.EventHandler(this.onAdvancedOptionClick);
            // 
            // lblTemplateOptionsTitle
            // 
            resources.ApplyResources(this.lblTemplateOptionsTitle, "lblTemplateOptionsTitle");
            this.lblTemplateOptionsTitle.Name = "lblTemplateOptionsTitle";
            // 
            // pnlTemplate
            // 
            resources.ApplyResources(this.pnlTemplate, "pnlTemplate");
            this.pnlTemplate.Controls.Add(this.cmbTemplate);
            this.pnlTemplate.Name = "pnlTemplate";
            this.pnlTemplate.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlTemplate_Paint);
            // 
            // cmbTemplate
            // 
            resources.ApplyResources(this.cmbTemplate, "cmbTemplate");
            this.cmbTemplate.BackColor = System.Drawing.Color.White;
            this.cmbTemplate.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cmbTemplate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbTemplate.FormattingEnabled = true;
            this.cmbTemplate.Name = "cmbTemplate";
            this.cmbTemplate.SelectedIndexChanged += new System.EventHandler(this.onSelectedTemplateChanged);
            // 
            // templateOptionList
            // 
            resources.ApplyResources(this.templateOptionList, "templateOptionList");
            this.templateOptionList.BackColor = System.Drawing.Color.White;
            this.templateOptionList.ConfigurationPanelsProvider = null;
            this.templateOptionList.EvenRowColor = System.Drawing.Color.Empty;
            this.templateOptionList.Name = "templateOptionList";
            this.templateOptionList.OddRowColor = System.Drawing.Color.Empty;
            this.templateOptionList.SelectedOptions = 0;
            this.templateOptionList.ShowAllOptions = true;
            this.templateOptionList.Template = null;
            // 
            // TemplateControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.pnlTemplate);
            this.Controls.Add(this.lblTemplateOptionsTitle);
            this.Controls.Add(this.lblShowAllOptions);
            this.Controls.Add(this.templateOptionList);
            this.Name = "TemplateControl";
            this.pnlTemplate.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private CustomDropDownList cmbTemplate;
        private TemplateOptionListControl templateOptionList;
        private System.Windows.Forms.Label lblShowAllOptions;
        private System.Windows.Forms.Label lblTemplateOptionsTitle;
        private System.Windows.Forms.Panel pnlTemplate;
    }
}
