using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace C1.C1Flash.SlideDesigner
{
	/// <summary>
	/// A text element of the slide page (header, footer, page number) that the design panel
	/// shows, selects and moves. Location and size are in page pixels.
	/// </summary>
	internal class UIElement : Component
	{
		// hatched border of selected elements, shared by all; the design panel creates and disposes it
		internal static Brush _selectorBrush;

		internal bool _selected;
		internal DesignPanel _panel;
		private Point _location;
		private Size _size = new Size(100, 20);
		private string _text = string.Empty;
		private bool _visible = true;

		/// <summary>
		/// Gets or sets the location of the UI element.
		/// </summary>
		public Point Location
		{
			get { return _location; }
			set
			{
				_location = value;
				OnChanged("Location");
			}
		}

		/// <summary>
		/// Gets or sets the size of the UI element.
		/// </summary>
		public Size Size
		{
			get { return _size; }
			set
			{
				_size = value;
				OnChanged("Size");
			}
		}

		public int Left
		{
			get { return _location.X; }
			set { Location = new Point(value, _location.Y); }
		}

		public int Top
		{
			get { return _location.Y; }
			set { Location = new Point(_location.X, value); }
		}

		public int Width
		{
			get { return _size.Width; }
		}

		public int Height
		{
			get { return _size.Height; }
		}

		public int Right
		{
			get { return _location.X + _size.Width; }
		}

		public int Bottom
		{
			get { return _location.Y + _size.Height; }
		}

		/// <summary>
		/// Gets or sets the text of the UI element.
		/// </summary>
		public string Text
		{
			get { return _text; }
			set
			{
				_text = value == null ? string.Empty : value;
				OnChanged("Text");
			}
		}

		/// <summary>
		/// Gets or sets the visibility of the UI element.
		/// </summary>
		public bool Visible
		{
			get { return _visible; }
			set
			{
				_visible = value;
				OnChanged("Visible");
			}
		}

		private void OnChanged(string property)
		{
			if (_panel != null)
				_panel.PerformUILayout(this, property);
		}

		/// <summary>
		/// Paints the element with its top left corner at the origin; a selected element gets a
		/// hatched frame three pixels wide around it.
		/// </summary>
		internal virtual void OnPaint(PaintEventArgs e)
		{
			Rectangle rect = new Rectangle(Point.Empty, _size);
			Font font = _panel != null ? _panel.Font : Control.DefaultFont;
			e.Graphics.DrawString(_text, font, Brushes.Black, rect);
			if (_selected && _selectorBrush != null)
			{
				Rectangle outer = rect;
				outer.Inflate(3, 3);
				e.Graphics.FillRectangle(_selectorBrush, outer.Left, outer.Top, outer.Width, 3);
				e.Graphics.FillRectangle(_selectorBrush, outer.Left, rect.Bottom, outer.Width, 3);
				e.Graphics.FillRectangle(_selectorBrush, outer.Left, rect.Top, 3, rect.Height);
				e.Graphics.FillRectangle(_selectorBrush, rect.Right, rect.Top, 3, rect.Height);
			}
		}
	}
}
