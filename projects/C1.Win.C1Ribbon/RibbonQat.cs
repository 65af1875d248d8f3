using System.ComponentModel;
using System.Drawing;
using C1.Framework;

namespace C1.Win.C1Ribbon
{
	/// <summary>
	/// The Quick Access Toolbar: a row of entries that stand for tabs' items and groups, shown
	/// above or below the ribbon.
	/// </summary>
	public class RibbonQat : RibbonItem
	{
		private readonly RibbonQatItemCollection _items;
		private readonly RibbonQatItemCollection _menuItems;
		private bool _belowRibbon;

		public RibbonQat()
		{
			_items = new RibbonQatItemCollection(this);
			_menuItems = new RibbonQatItemCollection(this);
		}

		/// <summary>
		/// Gets the entries shown on the toolbar.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("C1.Win.C1Ribbon.Design.QatItemsUITypeEditor, C1.Win.C1Ribbon.Design", typeof(System.Drawing.Design.UITypeEditor))]
		public RibbonQatItemCollection Items
		{
			get { return _items; }
		}

		/// <summary>
		/// Gets the entries of the toolbar's "Customize" menu (the hot item list).
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("C1.Win.C1Ribbon.Design.QatMenuItemsUITypeEditor, C1.Win.C1Ribbon.Design", typeof(System.Drawing.Design.UITypeEditor))]
		public RibbonQatItemCollection MenuItems
		{
			get { return _menuItems; }
		}

		[DefaultValue(false)]
		public bool BelowRibbon
		{
			get { return _belowRibbon; }
			set { _belowRibbon = value; OnChanged(); }
		}

		public override RibbonItemCollectionBase GetItems(RibbonItemListKind kind)
		{
			return kind == RibbonItemListKind.QatItems ? _items : null;
		}

		protected override RibbonItemContext CreateContext()
		{
			return new QuickAccessItem(this);
		}
	}

	/// <summary>
	/// The entries of the Quick Access Toolbar. Adding a tab's item adds a copy that stands for it;
	/// adding a group adds a button that opens it. Lookups by the original find its entry.
	/// </summary>
	public class RibbonQatItemCollection : RibbonItemCollectionBase
	{
		private readonly RibbonQat _qat;

		internal RibbonQatItemCollection(RibbonQat qat) : base(qat)
		{
			_qat = qat;
		}

		/// <summary>
		/// Adds an entry for an item or a group; an item made for the toolbar itself is added as it is.
		/// </summary>
		public int Add(RibbonElement element)
		{
			RibbonItem entry;
			RibbonGroup group = element as RibbonGroup;
			RibbonItem item = element as RibbonItem;
			if (group != null)
				entry = new RibbonQatGroupButton(group);
			else if (item != null && item.GetParent() != null)
				entry = item.Clone();
			else
				entry = item;
			return base.Add(entry);
		}

		/// <summary>
		/// Gets the index of the entry that is, or stands for, an element.
		/// </summary>
		public int IndexOf(RibbonElement element)
		{
			for (int i = 0; i < Count; i++)
			{
				RibbonItem entry = this[i];
				RibbonQatGroupButton button = entry as RibbonQatGroupButton;
				if (ReferenceEquals(entry, element) || ReferenceEquals(entry._qatSource, element) || button != null && ReferenceEquals(button.InnerGroup, element))
					return i;
			}
			return -1;
		}

		public bool Contains(RibbonElement element)
		{
			return IndexOf(element) >= 0;
		}

	}

	/// <summary>
	/// A Quick Access Toolbar entry that stands for a group.
	/// </summary>
	public class RibbonQatGroupButton : RibbonItem
	{
		private readonly RibbonGroup _group;

		public RibbonQatGroupButton()
		{
		}

		internal RibbonQatGroupButton(RibbonGroup group)
		{
			_group = group;
			Text = group.Text;
			SmallImage = group.Image;
		}

		[Browsable(false)]
		public RibbonGroup InnerGroup
		{
			get { return _group; }
		}
	}

	/// <summary>
	/// Helpers the designers use on tabs, groups and items and on their toolbar entries.
	/// </summary>
	public static class RibbonQatHelper
	{
		/// <summary>
		/// Gets the name an element is listed under: its site name and its text.
		/// </summary>
		public static string GetElementName(RibbonComponent element)
		{
			string name = element.Site != null ? element.Site.Name : element.Name;
			if (string.IsNullOrEmpty(name))
				return element.Text;
			return string.IsNullOrEmpty(element.Text) ? name : string.Format("{0} ({1})", element.Text, name);
		}

		/// <summary>
		/// Gets the font an element's text is drawn with.
		/// </summary>
		public static Font GetText(RibbonElement element)
		{
			RibbonHost host = element.Owner;
			return host != null ? host.Font : System.Windows.Forms.Control.DefaultFont;
		}

		/// <summary>
		/// Removes and disposes the toolbar entries that stand for an element, or for anything it holds.
		/// </summary>
		public static void RemoveReference(RibbonQat qat, RibbonElement element)
		{
			foreach (RibbonQatItemCollection entries in new RibbonQatItemCollection[] { qat.Items, qat.MenuItems })
			{
				for (int i = entries.Count - 1; i >= 0; i--)
				{
					RibbonItem entry = entries[i];
					RibbonQatGroupButton button = entry as RibbonQatGroupButton;
					RibbonElement source = button != null ? button.InnerGroup : entry._qatSource;
					if (source != null && Holds(element, source))
					{
						entry.DetachFromQat();
						entries.RemoveAt(i);
						entry.Dispose();
					}
				}
			}
		}

		private static bool Holds(RibbonElement element, RibbonElement part)
		{
			for (RibbonElement e = part; e != null; e = e.GetParent())
			{
				if (ReferenceEquals(e, element))
					return true;
			}
			return false;
		}
	}
}
