using System;
using System.Drawing;
using System.Windows.Forms;

namespace TaldaDor.SecureOutlook.Controls
{
	/// <summary>
	/// Owner-drawn combobox showing items with images.
	/// </summary>
	public sealed class ExtendedComboBox : ComboBox
	{
		/// <summary>
		/// Stays (0,0) until ScaleControl runs, so before then every scaled offset is 0.
		/// </summary>
		private SizeF _scaleFactor;
		private const int WM_PAINT = 0x000F;
		/// <summary>
		/// Read once when the control is created; it sets where the divider line is drawn beside
		/// the drop-down button.
		/// </summary>
		private int buttonWidth = SystemInformation.HorizontalScrollBarArrowWidth;

		#region Constructor
		/// <summary>
		/// Constructor.
		/// </summary>
		public ExtendedComboBox()
		{
			// Owner drawing with fixed height is what routes every item through OnDrawItem;
			// DropDownList keeps the edit area from accepting typed text.
			DrawMode = DrawMode.OwnerDrawFixed;
			DropDownStyle = ComboBoxStyle.DropDownList;
		}
		#endregion
		
		#region overridden OnDrawItem, WndProc, WM_PAINT
		/// <summary>
		/// OnDrawItem override.
		/// </summary>
		/// <param name="eventArgs">event arguments.</param>
		protected override void OnDrawItem(DrawItemEventArgs eventArgs)
		{
			// The background is painted before the try block so the item area is cleared even if
			// custom drawing throws.
			eventArgs.DrawBackground();
			try
			{
				// Index is -1 when the box has no selection; there is no item to draw then.
				if (eventArgs.Index >= 0 && eventArgs.Index < Items.Count)
				{
					customDrawItem(eventArgs);
				}
			}
			catch (Exception)
			{
				
			}
			base.OnDrawItem(eventArgs);
		}

		/// <summary>
		/// WNDPROC.
		/// </summary>
		/// <param name="m">message.</param>
		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			// The border is drawn after the base paint so the native painting does not cover it.
			base.WndProc(ref m);
			//if we are doing windows paint of the control, we need to paint a border, because
			//when the dropdownStyle is DropDownList, it looks ugly. Without border, the item
			//selected looks quite strange.
			if (m.Msg == WM_PAINT)
			{
				using (Graphics g = Graphics.FromHwnd(Handle))
				{
					using (Pen p = new Pen(Brushes.LightGray))
					{
						g.DrawRectangle(p, 0, 0, Width-1, Height-1);
						// Divider between the text area and the drop-down button, buttonWidth
						// pixels from the right edge.
						g.DrawLine(p, Width-buttonWidth, 0, Width-buttonWidth, Height);
					}
				}
			}
		}
		#endregion
		
		#region protected override ScaleControl
		/// <summary>
		/// Override the OnScale control.
		/// </summary>
		/// <param name="factor">Scale factor.</param>
		/// <param name="specified">specified bounds that are being scaled.</param>
		protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
		{
			_scaleFactor = factor;
			// Item height follows the vertical scale, for example 18 at a factor of 1.0 and 27 at
			// 1.5.
			ItemHeight = (int) (_scaleFactor.Height * 18);
			base.ScaleControl (factor, specified);
		}
		#endregion
		
		#region private method getScaledX
		/// <summary>
		/// Scales the given x coordinate by default X scale factor.
		/// </summary>
		/// <param name="x">x coordinate</param>
		/// <returns>scaled x coordinate</returns>
		private int getScaledX(int x)
		{
			return (int)(_scaleFactor.Width * x);
		}
		#endregion
		
		#region private method getScaledY
		/// <summary>
		/// Scales the given y coordinate by default Y scale factor.
		/// </summary>
		/// <param name="y">y coordinate</param>
		/// <returns>scaled y coordinate</returns>
		private int getScaledY(int y)
		{
			return (int) (_scaleFactor.Height * y);
		}
		#endregion

		#region Custom drawing of the item
		/// <summary>
		/// Custom draws the item and handles focus rectangle.
		/// </summary>
		/// <param name="eventArgs">event arguments.</param>
		private void customDrawItem(DrawItemEventArgs eventArgs)
		{
            // The cast throws for any item that is not an ExtendedComboBoxItem, and OnDrawItem
            // then leaves only the plain background.
            ExtendedComboBoxItem item = (ExtendedComboBoxItem)Items[eventArgs.Index];
			// The image box is square with a side of the row height minus 2 scaled pixels, for
			// example 16 for an 18-pixel row at a factor of 1.0.
			int rectSize = eventArgs.Bounds.Height - getScaledY(2);
            int imageTop = eventArgs.Bounds.Top;
            int imageLeft = eventArgs.Bounds.Left + getScaledX(3);
            int textLeft = eventArgs.Bounds.Left + rectSize + getScaledX(4);
			//drawing back color of the item
			if ((eventArgs.State & DrawItemState.Focus) != 0)
			{
				// A focused item whose top is at scaled 3 gets white instead of the highlight, and
				// later draws NormalImage too.
				if (eventArgs.Bounds.Y != getScaledY(3))
				{
					// A brush is created on each draw.
					Brush brush = new SolidBrush(SystemColors.GradientInactiveCaption);
					eventArgs.Graphics.FillRectangle(brush, eventArgs.Bounds);
				}
				else
				{
					eventArgs.Graphics.FillRectangle(Brushes.White, eventArgs.Bounds);				
				}
			}
			else
			{
				eventArgs.Graphics.FillRectangle(Brushes.White, eventArgs.Bounds);
			}
			
			//draw rectangle with back color.
			if (item.NormalImage != null && item.SelectedImage != null)
			{
				//backcolor could be empty, in that case simply go on and draw image
				//over the white background.
				if (!BackColor.IsEmpty)
				{
					// The colored square is 2 pixels smaller than the image drawn over it.
					eventArgs.Graphics.FillRectangle(new SolidBrush(item.BackColor), imageLeft, imageTop, rectSize-2, rectSize-2);                    
				}
                //draw the image
				if ((eventArgs.State & DrawItemState.Focus) != 0)
				{
					if (eventArgs.Bounds.Y != getScaledY(3))
					{
						eventArgs.Graphics.DrawImage(item.SelectedImage, imageLeft, imageTop, rectSize, rectSize);
					}
					else
					{
						eventArgs.Graphics.DrawImage(item.NormalImage, imageLeft, imageTop, rectSize, rectSize);
					}
				}
				else
				{
					eventArgs.Graphics.DrawImage(item.NormalImage, imageLeft, imageTop, rectSize, rectSize);
				}
			}

			//draw text, next to the image if there is one, otherwise at the left of the item.
			if (item.NormalImage != null)
			{
                eventArgs.Graphics.DrawString(item.Description, eventArgs.Font, Brushes.Black, textLeft, imageTop + getScaledY(2));
			}
			else
			{
                eventArgs.Graphics.DrawString(item.Description, eventArgs.Font, Brushes.Black, eventArgs.Bounds.Left, eventArgs.Bounds.Top + getScaledY(2));
			}
			
		}
        #endregion
    }

    #region class ExtendedComboBoxItem
    /// <summary>
    /// Summary description for ExtendedComboBoxItem.
    /// </summary>
    public sealed class ExtendedComboBoxItem
    {
        #region public properties
        /// <summary>
        /// actual value to be returned with the selected item of Combobox.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Displayed value object of the combobox
        /// </summary>
        public string Description { get; set; }

        public Image NormalImage { get; set; }
        public Image SelectedImage { get; set; }

        /// <summary>
        /// BackColor around the image.
        /// </summary>
        public Color BackColor { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ExtendedComboBoxItem()
        {
            // The default constructor alone uses Red; the other constructors default to Black.
            BackColor = Color.Red;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="value">actual value to be returned</param>
        /// <param name="descr">Description of the item to be displayed in the combobox.</param>
        public ExtendedComboBoxItem(string value, string descr) : this(value, descr, null, null, Color.Black)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="descr">description</param>
        /// <param name="normalImage">Image associated with the given value.</param>
        /// <param name="selectedImage">Image shown when the item is selected.</param>
        public ExtendedComboBoxItem(string value, string descr, Image normalImage, Image selectedImage)
            : this(value, descr, normalImage, selectedImage, Color.Black)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="descr">description</param>
        /// <param name="normalImage">image object</param>
        /// <param name="selectedImage">image object shown when the item is selected</param>
        /// <param name="backColor">BackColor to be displayed around the image.</param>
        public ExtendedComboBoxItem(string value, string descr, Image normalImage, Image selectedImage, Color backColor)
        {
            Value = value;
            Description = descr;
            NormalImage = normalImage;
            SelectedImage = selectedImage;
            BackColor = backColor;
        }
        #endregion

        #region overridden ToString
        /// <summary>
        /// Returns Description as the string for this combobox item.
        /// </summary>
        /// <returns>Returns Description as the string for this combobox item.</returns>
        public override string ToString()
        {
            // ToString returns Description, unlike CustomComboBoxItem, which returns Value.
            return Description;
        }
        #endregion
    }
    #endregion
}
