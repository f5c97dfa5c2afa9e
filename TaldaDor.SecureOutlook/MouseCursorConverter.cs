/*
 * Derives from AxHost only to reach its protected static GetIPictureFromCursor, which turns a
 * Windows Forms cursor into an OLE StdPicture; never instantiated.
 */
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TaldaDor.SecureOutlook
{
    public class MouseCursorConverter : AxHost
    {

        private MouseCursorConverter() : base(string.Empty) { }

        public static stdole.StdPicture GetPictureFromCursor(Cursor cursor)
        {
            return (stdole.StdPicture) GetIPictureFromCursor(cursor);
        }
    }
}
