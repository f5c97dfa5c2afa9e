/*
 * Draws the items of this combo box itself: each item with an index gets a white or highlighted
 * fill, then its text and a focus rectangle.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace TaldaDor.SecureOutlook.Controls
{
    public class CustomDropDownList : ComboBox
    {
        public CustomDropDownList()
        {

        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            // Draws the background of the ComboBox elements.
            if (e.Index != -1)
            {
                e.DrawBackground();
                // Only a focused item gets the highlight fill. A focused item whose bounds start
                // at Y 3 is filled white like the others.
                if ((e.State & DrawItemState.Focus) != 0 && e.Bounds.Y != 3)
                {
                    // The shared system brush, so no brush is created per draw.
                    e.Graphics.FillRectangle(SystemBrushes.GradientInactiveCaption, e.Bounds);

                }
                else
                {
                    e.Graphics.FillRectangle(Brushes.White, e.Bounds);
                }
                // The text is the item's ToString in the control's font, laid out inside the item
                // bounds.
                e.Graphics.DrawString(this.Items[e.Index].ToString(), this.Font, SystemBrushes.ControlText, e.Bounds);


                e.DrawFocusRectangle();

            }
        }
    }
}
