using System.Drawing;
using System;
using System.Net.Mail;
using System.Windows.Forms;

namespace TaldaDor.SecureOutlook.Controls
{
    /// <summary>
    /// Control to configure an expiry either as a date or as a period.
    /// </summary>
    partial class ExpiryConfigurationControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExpiryConfigurationControl));
            this.rdoDate = new System.Windows.Forms.RadioButton();
            this.rdoPeriod = new System.Windows.Forms.RadioButton();
            this.dateLimit = new System.Windows.Forms.DateTimePicker();
            this.cmbPeriodType = new System.Windows.Forms.ComboBox();
            this.txtPeriodValue = new System.Windows.Forms.TextBox();
            this.lblError = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // rdoDate
            // 
            resources.ApplyResources(this.rdoDate, "rdoDate");
            this.rdoDate.Checked = true;
            this.rdoDate.Name = "rdoDate";
            this.rdoDate.TabStop = true;
            this.rdoDate.UseVisualStyleBackColor = true;
            this.rdoDate.CheckedChanged += new System.EventHandler(this.onDateChecked);
            // 
            // rdoPeriod
            // 
            resources.ApplyResources(this.rdoPeriod, "rdoPeriod");
            this.rdoPeriod.Name = "rdoPeriod";
            this.rdoPeriod.UseVisualStyleBackColor = true;
            // 
            // dateLimit
            // 
            resources.ApplyResources(this.dateLimit, "dateLimit");
            this.dateLimit.Name = "dateLimit";
            // 
            // cmbPeriodType
            // 
            this.cmbPeriodType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPeriodType.FormattingEnabled = true;
            resources.ApplyResources(this.cmbPeriodType, "cmbPeriodType");
            this.cmbPeriodType.Name = "cmbPeriodType";
            // 
            // txtPeriodValue
            // 
            resources.ApplyResources(this.txtPeriodValue, "txtPeriodValue");
            this.txtPeriodValue.Name = "txtPeriodValue";
            // 
            // lblError
            // 
            resources.ApplyResources(this.lblError, "lblError");
            this.lblError.ForeColor = System.Drawing.Color.Red;
            this.lblError.Name = "lblError";
            // 
            // ExpiryConfigurationControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblError);
            this.Controls.Add(this.txtPeriodValue);
            this.Controls.Add(this.cmbPeriodType);
            this.Controls.Add(this.dateLimit);
            this.Controls.Add(this.rdoPeriod);
            this.Controls.Add(this.rdoDate);
            this.Name = "ExpiryConfigurationControl";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.RadioButton rdoDate;
        private System.Windows.Forms.RadioButton rdoPeriod;
        private System.Windows.Forms.DateTimePicker dateLimit;
        private System.Windows.Forms.ComboBox cmbPeriodType;
        private System.Windows.Forms.TextBox txtPeriodValue;
        private System.Windows.Forms.Label lblError;


    }
}
