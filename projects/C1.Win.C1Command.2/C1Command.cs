using System;
using System.ComponentModel;
using System.Drawing;

namespace C1.Win.C1Command
{
	/// <summary>
	/// Represents the method that handles a command's <see cref="C1Command.Click"/> event.
	/// </summary>
	public delegate void ClickEventHandler(object sender, ClickEventArgs e);

	/// <summary>
	/// Data of a <see cref="C1Command.Click"/>: the link through which the command was invoked.
	/// </summary>
	public class ClickEventArgs : EventArgs
	{
		private readonly C1CommandLink _callerLink;

		public ClickEventArgs(C1CommandLink callerLink)
		{
			_callerLink = callerLink;
		}

		/// <summary>
		/// The link that was clicked.
		/// </summary>
		public C1CommandLink CallerLink
		{
			get { return _callerLink; }
		}
	}

	/// <summary>
	/// How menus are drawn.
	/// </summary>
	public enum LookAndFeelEnum
	{
		/// <summary>The system's menu look.</summary>
		Default,
		/// <summary>Gradient menus and highlights of the 2003 office suite.</summary>
		Office2003
	}

	/// <summary>
	/// An action with a text and an image, shown through the <see cref="C1CommandLink"/>s that
	/// point at it; changing the command changes every link that shows it.
	/// </summary>
	[ToolboxItem(false)]
	public class C1Command : Component
	{
		private string _name;
		private string _text;
		private bool _enabled = true;
		private Icon _icon;
		private Image _image;

		/// <summary>
		/// Occurs when the command is invoked through one of its links.
		/// </summary>
		public event ClickEventHandler Click;

		/// <summary>
		/// Occurs when the text, image or enabled state changes.
		/// </summary>
		internal event EventHandler Changed;

		[DefaultValue(null)]
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		[DefaultValue(null)]
		public string Text
		{
			get { return _text; }
			set { _text = value; OnChanged(); }
		}

		[DefaultValue(true)]
		public bool Enabled
		{
			get { return _enabled; }
			set { _enabled = value; OnChanged(); }
		}

		/// <summary>
		/// The command's icon; shown when <see cref="Image"/> is not set.
		/// </summary>
		[DefaultValue(null)]
		public Icon Icon
		{
			get { return _icon; }
			set { _icon = value; OnChanged(); }
		}

		[DefaultValue(null)]
		public Image Image
		{
			get { return _image; }
			set { _image = value; OnChanged(); }
		}

		/// <summary>
		/// A command whose text is a single dash is drawn as a separator line.
		/// </summary>
		internal bool IsSeparator
		{
			get { return _text == "-"; }
		}

		internal Image DisplayImage
		{
			get { return _image != null ? _image : (_icon != null ? _icon.ToBitmap() : null); }
		}

		/// <summary>
		/// Raises <see cref="Click"/> when the command is enabled.
		/// </summary>
		protected internal virtual void OnClick(ClickEventArgs e)
		{
			if (_enabled && Click != null)
				Click(this, e);
		}

		private void OnChanged()
		{
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// A command that opens a menu of links.
	/// </summary>
	[ToolboxItem(false)]
	public class C1CommandMenu : C1Command
	{
		private readonly C1CommandLinks _commandLinks = new C1CommandLinks();
		private Font _font;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public C1CommandLinks CommandLinks
		{
			get { return _commandLinks; }
		}

		/// <summary>
		/// The font of the menu's items; null keeps the menu's default font.
		/// </summary>
		[DefaultValue(null)]
		public Font Font
		{
			get { return _font; }
			set { _font = value; }
		}
	}
}
