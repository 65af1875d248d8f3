using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace C1.Win.C1Command
{
	/// <summary>
	/// Places a <see cref="C1Command"/> in a menu.
	/// </summary>
	[ToolboxItem(false)]
	public class C1CommandLink : Component
	{
		private C1Command _command;
		private bool _delimiter;
		private int _sortOrder;
		private string _text;

		public C1CommandLink()
		{
		}

		/// <summary>
		/// The command that the link shows and invokes.
		/// </summary>
		[DefaultValue(null)]
		public C1Command Command
		{
			get { return _command; }
			set { _command = value; }
		}

		/// <summary>
		/// Whether a separator line is drawn before the link.
		/// </summary>
		[DefaultValue(false)]
		public bool Delimiter
		{
			get { return _delimiter; }
			set { _delimiter = value; }
		}

		/// <summary>
		/// The position of the link among the links of its menu.
		/// </summary>
		[DefaultValue(0)]
		public int SortOrder
		{
			get { return _sortOrder; }
			set { _sortOrder = value; }
		}

		/// <summary>
		/// The text shown for the link; when not set, the command's text.
		/// </summary>
		[DefaultValue(null)]
		public string Text
		{
			get { return _text != null ? _text : (_command != null ? _command.Text : null); }
			set { _text = value; }
		}

		/// <summary>
		/// Makes the menu items for the links, in sort order: a separator before each delimiter
		/// link and for each dash command (never two in a row), a drop-down for each menu command,
		/// an item that follows its command's text, image and enabled state for the others.
		/// </summary>
		internal static ToolStripItem[] CreateItems(C1CommandLinks links, System.Drawing.Font font)
		{
			List<ToolStripItem> items = new List<ToolStripItem>();
			foreach (C1CommandLink link in links.Cast<C1CommandLink>().OrderBy(l => l.SortOrder))
			{
				if (link.Command == null)
					continue;
				bool lastIsSeparator = items.Count == 0 || items[items.Count - 1] is ToolStripSeparator;
				if ((link.Delimiter || link.Command.IsSeparator) && !lastIsSeparator)
					items.Add(new ToolStripSeparator());
				if (link.Command.IsSeparator)
					continue;
				items.Add(link.CreateItem(font));
			}
			return items.ToArray();
		}

		private ToolStripMenuItem CreateItem(System.Drawing.Font font)
		{
			ToolStripMenuItem item = new ToolStripMenuItem();
			if (font != null)
				item.Font = font;
			C1CommandMenu menu = _command as C1CommandMenu;
			if (menu != null)
				item.DropDownItems.AddRange(CreateItems(menu.CommandLinks, menu.Font));
			else
				item.Click += delegate { _command.OnClick(new ClickEventArgs(this)); };
			EventHandler update = delegate
			{
				item.Text = Text;
				item.Image = _command.DisplayImage;
				item.Enabled = _command.Enabled;
			};
			update(this, EventArgs.Empty);
			_command.Changed += update;
			item.Disposed += delegate { _command.Changed -= update; };
			return item;
		}
	}

	/// <summary>
	/// The links of a menu.
	/// </summary>
	public class C1CommandLinks : CollectionBase
	{
		public C1CommandLink this[int index]
		{
			get { return (C1CommandLink)List[index]; }
		}

		public int Add(C1CommandLink link)
		{
			return List.Add(link);
		}

		public void AddRange(C1CommandLink[] links)
		{
			foreach (C1CommandLink link in links)
				Add(link);
		}
	}
}
