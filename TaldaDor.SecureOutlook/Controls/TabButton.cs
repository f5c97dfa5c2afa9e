using System;
using System.Drawing;
using System.Windows.Forms;

namespace TaldaDor.SecureOutlook.Controls
{
	public class TabButton : RadioButton
	{
		/// <summary>
		/// The empty override keeps the base from running, so CheckedChanged handlers on this
		/// button never fire.
		/// </summary>
		protected override void OnCheckedChanged(EventArgs e)
		{
			// prevent the base from firing.
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// allow the base to paint itself.
			base.OnPaint(e);

			// sets colors for the bottom line
			if (this.Checked)
			{
				// Only the bottom edge is drawn, as a 2-pixel line. The other three edges have
				// width 0.
				ControlPaint.DrawBorder(e.Graphics, this.ClientRectangle, Color.Black, 0, ButtonBorderStyle.None, 
					Color.Black, 0, ButtonBorderStyle.None, 
					Color.Black, 0, ButtonBorderStyle.None, 
					Color.FromArgb(2, 142, 205), 2, ButtonBorderStyle.Solid);
				// ForeColor is set while painting, so the text colour follows Checked on every
				// repaint.
				this.ForeColor = Color.FromArgb(2, 142, 205);
			}
			else
			{
				this.ForeColor = Color.Black;
			}
		}
	}
}
