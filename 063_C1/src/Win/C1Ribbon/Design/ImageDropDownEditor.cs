/*
 * Combo-box editor for an Image property, built on UITypeEditorControl with an ImageEditor for
 * picking the value. It fixes the drop-down style to a list and ties the item height to
 * LargeImage, at 22 or 38 pixels. OnDrawItem paints the current Value image in a framed 16- or
 * 32-pixel box, followed by the image's type name.
 */
using C1.Util.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing;
using C1.Util.Localization;

namespace C1.Win.C1Ribbon.Design
{
	internal class ImageDropDownEditor : UITypeEditorControl
	{
		#region Static Properties

		/// <summary>
		/// Shared format that centers label text vertically within its rectangle.
		/// </summary>
		private static readonly StringFormat stringFormat;

		static ImageDropDownEditor()
		{
			stringFormat = new StringFormat();
			stringFormat.LineAlignment = StringAlignment.Center;
		}

		#endregion

		#region Ctor

		public ImageDropDownEditor()
			: base(new ImageEditor(), true)
		{
			// default settings
			this.DropDownStyle = ComboBoxStyle.DropDownList;
			this.ItemHeight = smallItemHeight;
		}

		#endregion

		#region Public Properties

		#region ComboStyle

		/// <summary>
		/// The setter ignores its value, so the style always reads as DropDownList.
		/// </summary>
		public ComboBoxStyle ComboStyle
		{
			get
			{
				return ComboBoxStyle.DropDownList;
			}
			set
			{
				// don't allow to change DropDownStyle at design-time
			}
		}

		#endregion

		#region ItemImage

		public Image ItemImage
		{
			get
			{
				return base.Value as Image;
			}
			set
			{
				base.Value = value;
			}
		}

		#endregion

		#region LargeImage

		/// <summary>
		/// Changing the size also switches ItemHeight: 22 pixels for 16-pixel images and 38 pixels
		/// for 32-pixel images.
		/// </summary>
		public bool LargeImage
		{
			get
			{
				return bigIcons;
			}
			set
			{
				if (value != bigIcons)
				{
					bigIcons = value;
					ItemHeight = value ? bigItemHeight : smallItemHeight;
				}
			}
		}

		#endregion

		#region DropDownItemHeight

		/// <summary>
		/// The setter ignores its value; the height changes only through LargeImage.
		/// </summary>
		public int DropDownItemHeight
		{
			get
			{
				return base.ItemHeight;
			}
			set
			{
				// don't allow to change the item height directly
				// (it follows the LargeImage property)
			}
		}

		#endregion

		#endregion

		#region Overrides

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			// Every item draws the editor's current value rather than an object of its own.
			Image icon = ItemImage;
			string label = icon == null ? string.Empty : icon.GetType().Name;
			Size size;
			if (!bigIcons)
			{
				size = new Size(16, 16);
			}
			else
			{
				size = new Size(32, 32);
			}
			// For bounds at (0, 0) that are 200 pixels wide with small icons, the image sits at
			// (3, 3, 16, 16) and the label starts at x = 24 with width 200 - 16 - 5 - 3 = 176.
			Rectangle rcImage = new Rectangle(e.Bounds.X + deflateX,
				e.Bounds.Y + deflateY,
				size.Width,
				size.Height);
			Rectangle rcLabel = new Rectangle(rcImage.Right + dx,
				e.Bounds.Y,
				e.Bounds.Width - rcImage.Width - dx - interval,
				e.Bounds.Height);

			// draw item
			Graphics gr = e.Graphics;
			// background
			using (Brush brsBack = new SolidBrush(e.BackColor))
			using (Brush brsFore = new SolidBrush(e.ForeColor))
			using (Pen penFore = new Pen(e.ForeColor))
			{
				gr.FillRectangle(brsBack, e.Bounds);
				if (icon != null)
				{
					gr.DrawImage(icon, rcImage);
				}
				// The frame is drawn 2 pixels outside the image, so a 16-pixel image at (3, 3)
				// gets a 19-by-19 rectangle at (1, 1); it is drawn even when there is no image.
				gr.DrawRectangle(penFore, rcImage.X - 2, rcImage.Y - 2, rcImage.Width + 3, rcImage.Height + 3);
				gr.DrawString(label, this.Font, brsFore, rcLabel, stringFormat);
			}
		}

		#endregion

		#region Fields

		/// <summary>
		/// Margins and spacing, in pixels, used by OnDrawItem and LargeImage.
		/// </summary>
		private const int smallItemHeight = 22;
		private const int bigItemHeight = 38;
		private const int deflateX = 3;
		private const int deflateY = 3;
		private const int dx = 5;
		private const int interval = 3;

		private bool bigIcons;

		#endregion
	}
}
