using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Resources;
using System.Windows.Forms;
using C1.Win.C1FlexGrid.Util.Styles;
using System.ComponentModel.Design;
#if LT2005
using System.Windows.Forms.Design;
#endif

namespace C1.Win.C1FlexGrid
{
	/// <summary>
	/// Maintains a Marquee selection rectangle in a Control. Use <see cref="Update"/> to convert it from/to a rectangle.
	/// </summary>
	internal class Marquee
	{
		private Rectangle _rc;
		private Control _ctl;
		private static Brush _br;
		
		internal Marquee(Control ctl)
		{
			_ctl = ctl;
			_rc = new Rectangle(0,0,0,0);
			if(_br == null)
			{
				_br = new SolidBrush(Color.Black);
			}
		}

		/// <summary>
		/// Clears the current marquee.
		/// </summary>
		internal void Reset()
		{
			Update(new Rectangle(0,0,0,0));
		}
		
		/// <summary>
		/// Converts the marquee from its current rectangle to a new rectangle.
		/// </summary>
		/// <param name="rc">The new rectangle.</param>
		internal void Update(Rectangle rc)
		{
			if(_rc.Equals(rc))
			{
				return;
			}

			if(_rc.Width > 0 && _rc.Height > 0)
			{
				// clear the old rectangle
				_ctl.Invalidate(_rc);
				_ctl.Update();
			}

			if(rc.Width > 0 && rc.Height > 0)
			{
				// draw the new rectangle
				using(Graphics g = _ctl.CreateGraphics())
				{
					g.FillRectangle(_br, rc);
				}
			}

			_rc = rc;
		}
	}
}
