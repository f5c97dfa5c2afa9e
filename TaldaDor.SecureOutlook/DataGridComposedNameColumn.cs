/*
 * Custom DataGridView cells and columns that show a composed name with a type icon, a byte count
 * as a decimal-unit size string, and an integer type code as a label. Each column installs its
 * matching cell as the template, so the grid builds that cell type for every row. Each cell's
 * Paint turns the raw value into text and passes that text to the base text-box painting. Name
 * cells read two static image arrays, which must be assigned before the first paint.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using TaldaDor.SecureOutlook.Encryptor;
using static TaldaDor.SecureOutlook.Encryptor.FolderItem;

namespace TaldaDor.SecureOutlook
{
    public class DataGridComposeNameCell : DataGridViewTextBoxCell
    {
        public override object Clone()
        {
            return base.Clone() as DataGridComposeNameCell;
        }

        /// <summary>
        /// Shared by every name cell and indexed by the item's type code; used when the item is not
        /// a personal-key item.
        /// </summary>
        public static Image[] NormalItemImages;

        public static Image[] PersonalKeyItemImages;

        /// <summary>
        /// The text is painted first and the icon after it, so the icon sits on top at the cell's
        /// top-left corner.
        /// </summary>
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
                                      DataGridViewElementStates cellState, object value, object formattedValue,
                                      string errorText, DataGridViewCellStyle cellStyle,
                                      DataGridViewAdvancedBorderStyle advancedBorderStyle,
                                      DataGridViewPaintParts paintParts)
        {
            // The cell value must be an ItemComposedName; only its ItemName reaches the base
            // painter as both value and formatted text.
            var ci = (ItemComposedName)value;

            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, ci.ItemName, ci.ItemName, errorText,
                               cellStyle, advancedBorderStyle, paintParts);

            Image image = null;

            if (ci.PersonalKey == true)
            {
                // A negative type code draws no icon, only the text.
                if (ci.ItemType >= 0)
                {
                    if (ci.ItemType < PersonalKeyItemImages.Length)
                        image = PersonalKeyItemImages[ci.ItemType];
                    else
                        image = NormalItemImages[PersonalKeyItemImages.Length - 1];
                }
            }
            else if (ci.ItemType >= 0)
            {
                // A type code past the end of the array falls back to the last image, e.g. with 5
                // images type 9 draws index 4.
                if (ci.ItemType < NormalItemImages.Length)
                    image = NormalItemImages[ci.ItemType];
                else
                    image = NormalItemImages[NormalItemImages.Length - 1];
            }

            if (image != null)
            {
                // The container saves the graphics state so the clip set next does not leak into
                // painting of other cells; EndContainer restores it.
                var containerState = graphics.BeginContainer();
                graphics.SetClip(cellBounds);
                // Drawn at the image's native size; the clip keeps any oversize image inside this
                // cell.
                graphics.DrawImageUnscaled(image, cellBounds.Location);
                graphics.EndContainer(containerState);
            }
        }
    }

    public class DataGridFileSizeCell : DataGridViewTextBoxCell
    {
        public override object Clone()
        {
            return base.Clone() as DataGridFileSizeCell;
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
                                      DataGridViewElementStates cellState, object value, object formattedValue,
                                      string errorText, DataGridViewCellStyle cellStyle,
                                      DataGridViewAdvancedBorderStyle advancedBorderStyle,
                                      DataGridViewPaintParts paintParts)
        {
            // The cell value must be a boxed long byte count; the formatted string replaces it for
            // painting.
            var s = getFileSize((long)value);
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, s, s, errorText,
                               cellStyle, advancedBorderStyle, paintParts);
        }

        private string getFileSize(long size)
        {
            // A size of -1 paints an empty cell.
            if (size == -1)
                return "";

            // Units step by powers of 1000, and "0.##" keeps at most two decimals, e.g. 1,500,000
            // gives "1.5 mB" and 999 gives "999 B".
            if (size >= 1000000000)
                return string.Format("{0:0.##} gB", size / 1000000000f);

            if (size >= 1000000)
                return string.Format("{0:0.##} mB", size / 1000000f);

            if (size >= 1000)
                return string.Format("{0:0.##} kB", size / 1000f);

            return size + " B";
        }
    }

    public class DataGridFileTypeDataCell : DataGridViewTextBoxCell
    {
        public override object Clone()
        {
            return base.Clone() as DataGridFileTypeDataCell;
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
                                      DataGridViewElementStates cellState, object value, object formattedValue,
                                      string errorText, DataGridViewCellStyle cellStyle,
                                      DataGridViewAdvancedBorderStyle advancedBorderStyle,
                                      DataGridViewPaintParts paintParts)
        {
            // The cell value must be a boxed int type code.
            var s = getItemTypeDescription((int)value);
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, s, s, errorText,
                               cellStyle, advancedBorderStyle, paintParts);
        }

        private string getItemTypeDescription(int itemType)
        {
            // The array is indexed directly by type code, so codes 0 and 1 paint blank text.
            string[] strings = { "", "", "Image", "Pdf", "Text", "Word", "Excel", "Powerpoint", "Generic", "QuickTime", "Multimedia", "AutoCAD", "OneNote", "PSD", "Visio", "Project", "Mail" };

            // Any code outside the array, negative or too large, paints "Generic".
            if (itemType >= 0 && itemType < strings.Length)
                return strings[itemType];

            return "Generic";
        }
    }

    public class DataGridComposedNameColumn : DataGridViewTextBoxColumn
    {
        public DataGridComposedNameColumn()
        {
            this.CellTemplate = new DataGridComposeNameCell();

            var padding = this.DefaultCellStyle.Padding;
            // Only the left padding is replaced, with 16 pixels that keep the text clear of the
            // icon drawn at the cell's left edge; top, right and bottom keep their current values.
            this.DefaultCellStyle.Padding = new Padding(16, padding.Top, padding.Right, padding.Bottom);
        }

        public override object Clone()
        {
            return base.Clone() as DataGridComposedNameColumn;
        }

        /// <summary>
        /// Yields null if CellTemplate has been replaced by a cell of another type, because of the
        /// "as" cast.
        /// </summary>
        private DataGridComposeNameCell ItemComposedNameCellTemplate
        {
            get { return this.CellTemplate as DataGridComposeNameCell; }
        }
    }

    public class DataGridFileSizeColumn : DataGridViewTextBoxColumn
    {
        public DataGridFileSizeColumn()
        {
            this.CellTemplate = new DataGridFileSizeCell();
        }

        public override object Clone()
        {
            return base.Clone() as DataGridFileSizeColumn;
        }

        private DataGridFileSizeCell FileSizeCellTemplate
        {
            get { return this.CellTemplate as DataGridFileSizeCell; }
        }
    }

    public class DataGridFileTypeDataColumn : DataGridViewTextBoxColumn
    {
        public DataGridFileTypeDataColumn()
        {
            this.CellTemplate = new DataGridFileTypeDataCell();
        }

        public override object Clone()
        {
            return base.Clone() as DataGridFileTypeDataColumn;
        }

        private DataGridFileTypeDataCell FileTypeCellTemplate
        {
            get { return this.CellTemplate as DataGridFileTypeDataCell; }
        }
    }

}
