using System.Drawing;
using System.Windows.Forms;

namespace TaldaDor.SecureOutlook.Controls
{
	/// <summary>
	/// Summary description for CustomComboBoxItem.
	/// </summary>
	public sealed class CustomComboBoxItem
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

        /// <summary>
        /// Image drawn while the item is not highlighted.
        /// </summary>
        public Image NormalImage { get; set; }
        /// <summary>
        /// Image drawn while the item has focus.
        /// </summary>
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
		public CustomComboBoxItem()
		{
			// The default constructor alone uses Red; the other constructors default to Black.
			BackColor = Color.Red;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="value">actual value to be returned</param>
		/// <param name="descr">Description of the item to be displayed in the combobox.</param>
		public CustomComboBoxItem(string value, string descr) : this(value, descr, null, null, Color.Black)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="value">value</param>
		/// <param name="descr">description</param>
		/// <param name="normalImage">Image associated with the given value.</param>
		/// <param name="selectedImage">Image shown when the item is selected.</param>
		public CustomComboBoxItem(string value, string descr, Image normalImage, Image selectedImage) : this(value, descr, normalImage, selectedImage, Color.Black)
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
		public CustomComboBoxItem(string value, string descr, Image normalImage, Image selectedImage, Color backColor)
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
		/// Returns Value as the string for this combobox item.
		/// </summary>
		/// <returns>Returns Value as the string for this combobox item.</returns>
		public override string ToString()
		{
			// The list shows Value, not Description, wherever it falls back to ToString.
			return Value;
		}
		#endregion
	}

}
