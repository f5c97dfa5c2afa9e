/*
 * Wraps one owner-drawn, drop-down-list ComboBox in a UserControl and forwards its items,
 * selection properties and SelectedIndexChanged event straight to that inner box. Each row is
 * painted by onDrawItem, which passes valid indices to customDrawItem to draw an optional square
 * image followed by the item's description. Pixel offsets are multiplied by the factor last passed
 * to ScaleControl, so row height and spacing follow the form's scaling.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace TaldaDor.SecureOutlook.Controls
{
    /// <summary>
    /// A custom combobox that displays images and text.
    /// </summary>
    public class CustomComboBox : UserControl
    {
        /// <summary>
        /// Last factor given to ScaleControl; until that call it holds the default zero size, so
        /// every scaled offset comes out as 0.
        /// </summary>
        private SizeF _scaleFactor;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ComboBox internalComboBox;

        /// <summary>
        /// Constructor
        /// </summary>
        public CustomComboBox()
        {
            InitializeComponent();
        }

        #region "Public Properties and Events"

        /// <summary>
        /// The internal combobox event.
        /// </summary>
        [Browsable(true)]
        public event EventHandler SelectedIndexChanged
        {
            // Handlers are attached to the inner ComboBox, so the sender they receive is that box
            // rather than this control.
            add { internalComboBox.SelectedIndexChanged += value; }
            remove { internalComboBox.SelectedIndexChanged -= value; }
        }
        /// <summary>
        /// The combobox specific items.
        /// </summary>
        public System.Windows.Forms.ComboBox.ObjectCollection Items
        {
            // The live collection of the inner box; every entry must be an ExtendedComboBoxItem,
            // since customDrawItem casts each drawn item to that type.
            get { return internalComboBox.Items; }
        }
        /// <summary>
        /// The selected item index.
        /// </summary>
        public int SelectedIndex
        {
            get { return internalComboBox.SelectedIndex; }
            set { internalComboBox.SelectedIndex = value; }
        }
        /// <summary>
        /// The selected item.
        /// </summary>
        public object SelectedItem
        {
            get { return internalComboBox.SelectedItem; }
            set { internalComboBox.SelectedItem = value; }
        }

        /// <summary>
        /// The selected item value.
        /// </summary>
        public object SelectedValue
        {
            get { return internalComboBox.SelectedValue; }
            set { internalComboBox.SelectedValue = value; }
        }

        #endregion

        #region "Private Event Handling and Methods"

        private void onDrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            // Any exception while drawing, such as a failed cast, is caught and ignored, leaving
            // that row with only its background.
            try
            {
                // Index is -1 when there is no item to draw, for example a closed box with nothing
                // selected.
                if (e.Index >= 0 && e.Index < Items.Count)
                {
                    customDrawItem(e);
                }
            }
            catch (Exception)
            {
            }
        }

        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            _scaleFactor = factor;
            // Fixed owner-draw rows all use ItemHeight; the base height of 18 is scaled and
            // truncated, e.g. a height factor of 1.25 gives 22 pixels.
            internalComboBox.ItemHeight = (int)(_scaleFactor.Height * 18);
            base.ScaleControl(factor, specified);
        }

        private int getScaledX(int x)
        {
            return (int)(_scaleFactor.Width * x);
        }
        private int getScaledY(int y)
        {
            return (int)(_scaleFactor.Height * y);
        }
        private void customDrawItem(DrawItemEventArgs e)
        {
            ExtendedComboBoxItem _item = (ExtendedComboBoxItem)Items[e.Index];

            // With a factor of 1 and an 18-pixel row at Left 0, the image is a 16-pixel square at
            // x 3 and the text starts at x 20.
            int _imageDimension = e.Bounds.Height - getScaledY(2);
            int _imageTop = e.Bounds.Top;
            int _imageLeft = e.Bounds.Left + getScaledX(3);
            int _stringLeft = e.Bounds.Left + _imageDimension + getScaledX(4);

            // Focused rows get the highlight brush unless their top equals the scaled value 3;
            // those rows, like unfocused ones, are filled white.
            if ((e.State & DrawItemState.Focus) == DrawItemState.Focus && e.Bounds.Y != getScaledY(3))
            {
                Brush _selectedBrush = SystemBrushes.GradientInactiveCaption;
                e.Graphics.FillRectangle(_selectedBrush, e.Bounds);
            }
            else
            {
                e.Graphics.FillRectangle(Brushes.White, e.Bounds);
            }

            // An image is drawn only when both images are set; SelectedImage is chosen under the
            // same condition as the highlight.
            if (_item.NormalImage != null && _item.SelectedImage != null)
            {
                if (!BackColor.IsEmpty)
                {
                    using (Brush _backBrush = new SolidBrush(_item.BackColor))
                        e.Graphics.FillRectangle(_backBrush, _imageLeft, _imageTop, _imageDimension - 2, _imageDimension - 2);
                }
                if ((e.State & DrawItemState.Focus) == DrawItemState.Focus && e.Bounds.Y != getScaledY(3))
                {
                    e.Graphics.DrawImage(_item.SelectedImage, _imageLeft, _imageTop, _imageDimension, _imageDimension);
                }
                else
                {
                    e.Graphics.DrawImage(_item.NormalImage, _imageLeft, _imageTop, _imageDimension, _imageDimension);
                }
            }

            // Text is placed after the image area whenever NormalImage is set, even if no image
            // was drawn because SelectedImage is null; otherwise it starts at the row's left edge.
            if (_item.NormalImage != null)
            {
                e.Graphics.DrawString(_item.Description, e.Font, Brushes.Black, _stringLeft, _imageTop + getScaledY(2));
            }
            else
            {
                e.Graphics.DrawString(_item.Description, e.Font, Brushes.Black, e.Bounds.Left, e.Bounds.Top + getScaledY(2));
            }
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
            this.internalComboBox = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // internalComboBox
            // 
            this.internalComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.internalComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.internalComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.internalComboBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.internalComboBox.FormattingEnabled = true;
            this.internalComboBox.Location = new System.Drawing.Point(1, 1);
            this.internalComboBox.Margin = new System.Windows.Forms.Padding(0);
            this.internalComboBox.Name = "internalComboBox";
            this.internalComboBox.Size = new System.Drawing.Size(188, 21);
            this.internalComboBox.TabIndex = 0;
            this.internalComboBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.onDrawItem);
            // 
            // CustomComboBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.LightGray;
            this.Controls.Add(this.internalComboBox);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "CustomComboBox";
            this.Size = new System.Drawing.Size(190, 33);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
