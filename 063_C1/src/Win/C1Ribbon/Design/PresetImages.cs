/*
 * Supplies the preset image choices for an owner-drawn combo box: list entries built from enum
 * names, a draw routine for each entry, and extraction of single 32- or 16-pixel icons from
 * sprite-sheet resources. Each PresetImageItem holds either a supplied image or a preset index
 * whose image is cut from the sheet on first request and then cached.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using C1.Win.C1Ribbon.Design.Properties.Design;

namespace C1.Win.C1Ribbon.Design
{
	internal static class PresetImages
	{
		private static StringFormat _stringFormat;
		private static Image _largeImages;
		private static Image _smallImages;
		private static int _largeColumns;
		private static int _smallColumns;
		private static readonly Rectangle LargeRect = new Rectangle(0, 0, 32, 32);
		private static readonly Rectangle SmallRect = new Rectangle(0, 0, 16, 16);
		internal static List<PresetImageItem> CreatePresetItems(bool isLarge, Image currentImage)
		{
			// Enum entry 0 is shown as the localized None item rather than by its name. Example:
			// names {A, B, C} with a current image give Current(-1), None(0), B(1), C(2). The
			// capacity names.Length + 1 covers the optional Current entry.
			string[] names = isLarge ? GetPresetLargeImagesName() : GetPresetSmallImagesName();
			if (names == null || names.Length == 0)
			{
				return null;
			}

			List<PresetImageItem> list = new List<PresetImageItem>(names.Length + 1);

			if (currentImage != null)
			{
				list.Add(new PresetImageItem(isLarge, currentImage, C1.Util.Localization.LocalizedStrings.GetString("Current")));
			}
			list.Add(new PresetImageItem(isLarge, 0, C1.Util.Localization.LocalizedStrings.GetString("None")));

			for (int i = 1; i < names.Length; i++)
			{
				list.Add(new PresetImageItem(isLarge, i, names[i]));
			}

			return list;
		}

		internal static void DrawPresetItem(System.Windows.Forms.ComboBox comboBox, System.Windows.Forms.DrawItemEventArgs e)
		{
			if (e.Index < 0) return;
			PresetImageItem t = (PresetImageItem)comboBox.Items[e.Index];

			Image img = t.GetImage();
			string str = t.ToString();

			Rectangle rect = e.Bounds;
			// The image square is inset 3 pixels and sized from the row height. A 20-pixel row at
			// (0,0) gives a 14x14 image at (3,3), a frame drawn 2 pixels outside it, and text
			// starting 5 pixels right of the image.
			Rectangle imageRect = new Rectangle(rect.X + 3, rect.Y + 3, rect.Height - 6, rect.Height - 6);
			Rectangle textRect = new Rectangle(imageRect.Right + 5, rect.Y, rect.Width - imageRect.Width - 8, rect.Height);

			SolidBrush foreBrush = null;
			SolidBrush backBrush = null;
			Pen forePen = null;

			try
			{
				foreBrush = new SolidBrush(e.ForeColor);
				forePen = new Pen(e.ForeColor);
				backBrush = new SolidBrush(e.BackColor);

				Graphics g = e.Graphics;
				g.FillRectangle(backBrush, rect);
				if (img != null)
				{
					g.DrawImage(img, imageRect);
				}
				g.DrawRectangle(forePen, imageRect.X - 2, imageRect.Y - 2, imageRect.Width + 3, imageRect.Height + 3);

				// The StringFormat is created once and reused for every later draw.
				if (_stringFormat == null)
				{
					_stringFormat = new StringFormat();
					_stringFormat.LineAlignment = StringAlignment.Center;
				}

				g.DrawString(str, comboBox.Font, foreBrush, textRect, _stringFormat);
			}
			finally
			{
				if (foreBrush != null)
				{
					foreBrush.Dispose();
				}
				if (backBrush != null)
				{
					backBrush.Dispose();
				}
				if (forePen != null)
				{
					forePen.Dispose();
				}
			}
		}

		internal static Image GetLargeImage(int index)
		{
			if (_largeImages == null)
			{
				_largeImages = Resources.LargeImages;
				// The column count comes from the sheet width. A 256-pixel-wide sheet has 8
				// columns, so index 10 maps to column 2, row 1, read from source pixel (64, 32).
				// Each call returns a new bitmap.
				_largeColumns = _largeImages.Width / 32;
			}

			int left = index % _largeColumns;
			int top = index / _largeColumns;

			Bitmap b = new Bitmap(32, 32, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			using (Graphics g = Graphics.FromImage(b))
			{
				g.DrawImage(_largeImages, LargeRect, left * 32, top * 32, 32, 32, GraphicsUnit.Pixel);
			}
			return b;
		}
		internal static Image GetSmallImage(int index)
		{
			if (_smallImages == null)
			{
				_smallImages = Resources.SmallImages;
				_smallColumns = _smallImages.Width / 16;
			}

			int left = index % _smallColumns;
			int top = index / _smallColumns;

			Bitmap b = new Bitmap(16, 16, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			using (Graphics g = Graphics.FromImage(b))
			{
				g.DrawImage(_smallImages, SmallRect, left * 16, top * 16, 16, 16, GraphicsUnit.Pixel);
			}
			return b;
		}

		private static string[] GetPresetLargeImagesName()
		{
			return Enum.GetNames(typeof(LargePresetImage));
		}
		private static string[] GetPresetSmallImagesName()
		{
			return Enum.GetNames(typeof(SmallPresetImage));
		}
	}

	internal class PresetImageItem
	{
		private int _index;
		private string _label;
		private Image _image;
		private bool _isLarge;

		internal PresetImageItem(bool largeSize, Image image, string label)
		{
			_isLarge = largeSize;
			// An index of -1 marks an item with its own image, so GetImage never cuts it from the
			// sheet.
			_index = -1;
			_label = label;
			_image = image;
		}

		internal PresetImageItem(bool largeSize, int index, string label)
		{
			this._isLarge = largeSize;
			this._index = index;
			this._label = label;
		}

		#region Properties

		internal int ImageIndex
		{
			get
			{
				return _index;
			}
		}

		internal Image GetImage()
		{
			if (_image == null && _index >= 0)
			{
				_image = _isLarge ? PresetImages.GetLargeImage(_index) : PresetImages.GetSmallImage(_index);
			}
			return _image;
		}
		#endregion

		#region Override

		public override int GetHashCode()
		{
			// The hash and the text shown in the combo box both come from the label.
			return _label.GetHashCode();
		}

		public override string ToString()
		{
			return _label;
		}
		#endregion
	}
}
