using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace C1.Win.C1TopicBar
{
	/// <summary>
	/// Represents a link in a <see cref="C1TopicPage"/>: a bullet image and a text that raises
	/// <see cref="C1TopicBar.LinkClick"/> when clicked, or a line of plain text when
	/// <see cref="IsCommand"/> is false.
	/// </summary>
	[ToolboxItem(false)]
	public class C1TopicLink
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the C1TopicLink class.
		/// </summary>
		public C1TopicLink()
		{
			_imageIndex = -1;
			_visible = true;
			_enabled = true;
			_isCommand = true;
		}

		/// <summary>
		/// Initializes a new instance of the C1TopicLink class.
		/// </summary>
		/// <param name="text">The text of the link.</param>
		/// <param name="toolTipText">The ToolTip text shown while the pointer is over the link.</param>
		/// <param name="imageIndex">The index of the bullet image in the page's ImageList.</param>
		/// <param name="value">An object that contains data to associate with the link.</param>
		public C1TopicLink(string text, string toolTipText, int imageIndex, object value) : this()
		{
			_text = text;
			_toolTipText = toolTipText;
			_imageIndex = imageIndex;
			_tag = value;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets the text of the link.
		/// </summary>
		[Category("Appearance"), DefaultValue(null)]
		public string Text
		{
			get { return _text; }
			set
			{
				if (_text != value)
				{
					_text = value;
					Relayout();
				}
			}
		}

		/// <summary>
		/// Gets or sets the ToolTip text of the link.
		/// </summary>
		[Category("Appearance"), DefaultValue(null)]
		public string ToolTipText
		{
			get { return _toolTipText; }
			set { _toolTipText = value; }
		}

		/// <summary>
		/// Gets or sets the index of the bullet image in the page's ImageList.
		/// </summary>
		[Category("Appearance"), DefaultValue(-1),
		EditorAttribute(typeof(ImageIndexEditor), typeof(UITypeEditor)),
		TypeConverter(typeof(ImageIndexConverter))]
		public int ImageIndex
		{
			get { return _imageIndex; }
			set
			{
				if (_imageIndex != value)
				{
					_imageIndex = value;
					Relayout();
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the link is shown. A hidden link takes no room in its page.
		/// </summary>
		[Category("Appearance"), DefaultValue(true)]
		public bool Visible
		{
			get { return _visible; }
			set
			{
				if (_visible != value)
				{
					_visible = value;
					Relayout();
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the link can be clicked. A disabled link is drawn grayed.
		/// </summary>
		[Category("Behavior"), DefaultValue(true)]
		public bool Enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled != value)
				{
					_enabled = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the link is a command. A link that is not a command is drawn as
		/// plain text, shows no hand cursor and raises no click.
		/// </summary>
		[Category("Behavior"), DefaultValue(true)]
		public bool IsCommand
		{
			get { return _isCommand; }
			set
			{
				if (_isCommand != value)
				{
					_isCommand = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Gets or sets the object that contains data about the link.
		/// </summary>
		[Category("Data"), DefaultValue(null)]
		public object Tag
		{
			get { return _tag; }
			set { _tag = value; }
		}

		/// <summary>
		/// Gets the page that holds the link.
		/// </summary>
		[Browsable(false)]
		public C1TopicPage Page
		{
			get { return _page; }
		}

		#endregion

		#region Internal Methods

		internal void SetInCollection(C1TopicBar topicBar, C1TopicPage page)
		{
			_topicBar = topicBar;
			_page = page;
		}

		internal void RefreshBounds()
		{
			_boundsCalculated = false;
		}

		/// <summary>
		/// The height the link takes in a page body whose inner width is <paramref name="width"/>:
		/// the wrapped text height, at least the bullet image height, 0 when hidden.
		/// </summary>
		internal int GetLinkHeight(int width)
		{
			if (!Visible)
				return 0;
			int height = _topicBar.GetFontHeight();
			if (!string.IsNullOrEmpty(Text))
			{
				using (Graphics g = _topicBar.CreateGraphics())
				using (Font font = GetFont(false))
				{
					SizeF size = g.MeasureString(Text, font, Math.Max(width - GetTextIndent(), 1), _page.LinkStringFormat);
					height = Math.Max(height, (int)Math.Ceiling(size.Height));
				}
			}
			if (HasImage)
				height = Math.Max(height, _page.ImageList.ImageSize.Height);
			return height;
		}

		internal void Paint(PaintEventArgs e)
		{
			if (!Visible)
				return;
			Rectangle bounds = Bounds;
			bounds.Offset(0, _topicBar.AutoScrollPosition.Y);
			if (HasImage)
				_page.ImageList.Draw(e.Graphics, bounds.Left, bounds.Top, ImageIndex);
			if (string.IsNullOrEmpty(Text))
				return;
			Rectangle textBounds = new Rectangle(bounds.Left + GetTextIndent(), bounds.Top,
				bounds.Width - GetTextIndent(), bounds.Height);
			using (Font font = GetFont(_hot))
			using (Brush brush = new SolidBrush(TextColor))
			{
				e.Graphics.DrawString(Text, font, brush, textBounds, _page.LinkStringFormat);
			}
		}

		/// <summary>
		/// Updates the hover state; returns true while the pointer is over a clickable link.
		/// </summary>
		internal bool OnMouseMove(MouseEventArgs e)
		{
			bool hot = Clickable && Bounds.Contains(e.X, e.Y - _topicBar.AutoScrollPosition.Y);
			if (hot != _hot)
			{
				_hot = hot;
				_topicBar.OnHoverStateChange(hot);
				if (hot)
					_topicBar.SetToolTipText(ToolTipText);
				Invalidate();
			}
			return hot;
		}

		internal void OnMouseLeave(EventArgs e)
		{
			if (_hot)
			{
				_hot = false;
				Invalidate();
			}
		}

		internal void OnMouseUp(MouseEventArgs e)
		{
			if (Clickable && Bounds.Contains(e.X, e.Y - _topicBar.AutoScrollPosition.Y))
				_topicBar.RaiseLinkClick(_page, this);
		}

		/// <summary>
		/// The link's rectangle in the bar's unscrolled layout: inside the page body, below the
		/// links before it, each followed by the 2 pixel gap that the page counts.
		/// </summary>
		internal Rectangle Bounds
		{
			get
			{
				if (!_boundsCalculated)
				{
					Rectangle body = _page.BodyBounds;
					int padding = _topicBar.PagePadding;
					int width = body.Width - 2 * padding;
					int top = body.Top + padding;
					foreach (C1TopicLink link in _page.Links)
					{
						if (link == this)
							break;
						top += link.GetLinkHeight(width) + 2;
					}
					_bounds = new Rectangle(body.Left + padding, top, width, GetLinkHeight(width));
					_boundsCalculated = true;
				}
				return _bounds;
			}
		}

		#endregion

		#region Private Helpers

		private bool Clickable
		{
			get { return Visible && Enabled && IsCommand && _page != null && !_page.Collapsed; }
		}

		private bool HasImage
		{
			get { return _imageIndex >= 0 && _page.ImageList != null && _page.ImageList.Images.Count > _imageIndex; }
		}

		private int GetTextIndent()
		{
			return HasImage ? _page.ImageList.ImageSize.Width + 4 : 0;
		}

		private Font GetFont(bool hot)
		{
			return new Font(_topicBar.CurrentFont, hot ? FontStyle.Underline : FontStyle.Regular);
		}

		private Color TextColor
		{
			get
			{
				if (!Enabled)
					return SystemColors.GrayText;
				if (!IsCommand)
					return SystemColors.WindowText;
				return _topicBar.GetLinkTextColor(_hot);
			}
		}

		private void Relayout()
		{
			if (_topicBar != null)
			{
				_topicBar.RefreshBounds();
				_topicBar.Invalidate();
			}
		}

		private void Invalidate()
		{
			if (_topicBar != null)
				_topicBar.Invalidate();
		}

		#endregion

		#region Data members

		private string _text;
		private string _toolTipText;
		private int _imageIndex;
		private bool _visible;
		private bool _enabled;
		private bool _isCommand;
		private object _tag;

		private C1TopicBar _topicBar;
		private C1TopicPage _page;
		private bool _boundsCalculated;
		private Rectangle _bounds;
		private bool _hot;

		#endregion
	}
}
