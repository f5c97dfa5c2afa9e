using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace TaldaDor.SecureOutlook.Encryptor
{
    /// <summary>
    /// The FolderControl class representing a folder item inside a users folder structure.
    /// </summary>
    public class FolderControl : UserControl
    {
        #region "Variables"
        private string _folderName;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblArrow;
        private System.Windows.Forms.Label lblName;
        #endregion
        #region "Constructors"

        /// <summary>
        /// Constructor.
        /// </summary>
        public FolderControl()
        {
            InitializeComponent();
            // This is the default hover colour; callers can replace it after construction.
            MouseHoverBackColor = SystemColors.ActiveCaption;
        }

        #endregion
        #region "Properties"

        /// <summary>
        /// Gets or sets the folder path.
        /// </summary>
        public string FolderPath { get; set; }

        /// <summary>
        /// Gets or sets the folder name.
        /// </summary>
        public string FolderName
        {
            get { return _folderName; }
            // The label text is set before resizing because the label auto-sizes, so
            // adjustControlSize measures the new name, not the old one.
            set { _folderName = lblName.Text = value; adjustControlSize(); }
        }

        /// <summary>
        /// Gets or sets a reference to the folder in the database (if not null).
        /// </summary>
        public FolderItemReference FolderReference { get; set; }

        /// <summary>
        /// Gets or sets the back color of the name when a mouse is over.
        /// </summary>
        public Color MouseHoverBackColor { get; set; }

        #endregion
        #region "Private Methods"

        private void onMouseEnter(object sender, EventArgs e)
        {
            lblName.BackColor = MouseHoverBackColor;
        }

        private void onMouseLeave(object sender, EventArgs e)
        {
            // Restores the control's own back colour, not whatever the label had before the hover.
            lblName.BackColor = this.BackColor;
        }

        /// <summary>
        /// Adjusts the width of the user control based on the contents.
        /// </summary>
        public void AdjustControlSize()
        {
            adjustControlSize();
        }
        private void adjustControlSize()
        {
            // Width is the name plus the arrow, and the height is kept; for example, a 35 px name
            // and an 8 px arrow give 43 px.
            this.Size = new Size(lblName.Width + lblArrow.Width, this.Height);
        }
        private void onMouseClick(object sender, EventArgs e)
        {
            // A click on the name label is re-raised as this control's Click, which the navigation
            // bar subscribes to.
            this.OnClick(e);
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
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
            this.lblArrow = new System.Windows.Forms.Label();
            this.lblName = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblArrow
            // 
            this.lblArrow.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
            this.lblArrow.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblArrow.Location = new System.Drawing.Point(0, 4);
            this.lblArrow.Margin = new System.Windows.Forms.Padding(0);
            this.lblArrow.Name = "lblArrow";
            this.lblArrow.Size = new System.Drawing.Size(8, 13);
            this.lblArrow.TabIndex = 0;
            this.lblArrow.Text = "\\";
            this.lblArrow.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblName
            // 
            this.lblName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
            this.lblName.AutoSize = true;
            this.lblName.Location = new System.Drawing.Point(8, 2);
            this.lblName.Margin = new System.Windows.Forms.Padding(0);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(35, 13);
            this.lblName.TabIndex = 1;
            this.lblName.Text = "label1";
            this.lblName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblName.Click += new System.EventHandler(this.onMouseClick);
            this.lblName.MouseEnter += new System.EventHandler(this.onMouseEnter);
            this.lblName.MouseLeave += new System.EventHandler(this.onMouseLeave);
            // 
            // FolderControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblArrow);
            this.Controls.Add(this.lblName);
            this.Name = "FolderControl";
            this.Size = new System.Drawing.Size(67, 19);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
