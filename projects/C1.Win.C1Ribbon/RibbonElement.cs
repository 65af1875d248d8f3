using System.ComponentModel;
using System.Drawing;
using C1.Framework;

namespace C1.Win.C1Ribbon
{
	/// <summary>
	/// A part of a ribbon or status bar that the designers select and edit: the control itself, a
	/// tab, a group or an item.
	/// </summary>
	public interface RibbonElement
	{
		/// <summary>Gets the element that holds this one, or null.</summary>
		RibbonElement GetParent();

		/// <summary>Gets the view element that shows this one.</summary>
		ViewElement GetViewElement();

		/// <summary>Gets one of the element's item lists, or null when it has no such list.</summary>
		RibbonItemCollectionBase GetItems(RibbonItemListKind kind);

		/// <summary>Gets the control that shows the element.</summary>
		RibbonHost Owner { get; }
	}

	/// <summary>
	/// Names the item lists an element may hold.
	/// </summary>
	public enum RibbonItemListKind
	{
		/// <summary>The main list: a group's items, a status bar's left pane.</summary>
		Items,
		/// <summary>The status bar's right pane.</summary>
		RightPaneItems,
		/// <summary>The left pane of the application menu.</summary>
		LeftPaneItems,
		/// <summary>The entries of the Quick Access Toolbar.</summary>
		QatItems
	}

	/// <summary>
	/// A view element that stands for a ribbon element, so a hit on it selects that element.
	/// </summary>
	public interface IHitElement
	{
		RibbonElement GetTarget();
	}

	public enum VisualStyle
	{
		Office2007Blue,
		Office2007Black,
		Office2007Silver,
		Office2010Blue,
		Office2010Black,
		Office2010Silver,
		System
	}

	public enum RibbonComboBoxStyle
	{
		DropDown,
		DropDownList
	}

	/// <summary>
	/// The common state of tabs, groups and items.
	/// </summary>
	[DesignTimeVisible(false), ToolboxItem(false)]
	public abstract partial class RibbonComponent : Component, RibbonElement
	{
		private string _text = string.Empty;
		private string _toolTip = string.Empty;
		private bool _visible = true;
		private bool _enabled = true;
		internal RibbonElement _parent;

		[DefaultValue("")]
		public string Name { get; set; }

		[Localizable(true), DefaultValue("")]
		public string Text
		{
			get { return _text; }
			set { _text = value ?? string.Empty; OnChanged(); }
		}

		[Localizable(true), DefaultValue("")]
		public string ToolTip
		{
			get { return _toolTip; }
			set { _toolTip = value ?? string.Empty; }
		}

		[DefaultValue(true)]
		public bool Visible
		{
			get { return _visible; }
			set { _visible = value; OnChanged(); }
		}

		[DefaultValue(true)]
		public bool Enabled
		{
			get { return _enabled; }
			set { _enabled = value; OnChanged(); }
		}

		public RibbonElement GetParent()
		{
			return _parent;
		}

		ViewElement RibbonElement.GetViewElement()
		{
			return View;
		}

		/// <summary>
		/// Gets the view element that shows the element.
		/// </summary>
		internal abstract ViewElement View { get; }

		public virtual RibbonItemCollectionBase GetItems(RibbonItemListKind kind)
		{
			return null;
		}

		[Browsable(false)]
		public RibbonHost Owner
		{
			get
			{
				RibbonElement e = this;
				while (e != null && !(e is RibbonHost))
				{
					e = e.GetParent();
				}
				return (RibbonHost)e;
			}
		}

		/// <summary>
		/// Gets the ribbon that shows the element, or null.
		/// </summary>
		[Browsable(false)]
		public C1Ribbon Ribbon
		{
			get { return Owner as C1Ribbon; }
		}

		/// <summary>
		/// Lays the owning control out again after a change.
		/// </summary>
		public void OnChanged()
		{
			RibbonHost host = Owner;
			if (host != null)
				host.UpdateLayout();
		}

		/// <summary>
		/// Gives a new element its default text, taken from its site name when it has one.
		/// </summary>
		public void Init()
		{
			if (string.IsNullOrEmpty(_text))
				_text = Site != null ? Site.Name : DefaultText;
		}

		protected abstract string DefaultText { get; }

		public override string ToString()
		{
			string name = Site != null ? Site.Name : Name;
			return string.IsNullOrEmpty(name) ? GetType().Name : name;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				RibbonItemCollectionBase items;
				foreach (RibbonItemListKind kind in new RibbonItemListKind[] { RibbonItemListKind.Items, RibbonItemListKind.RightPaneItems, RibbonItemListKind.LeftPaneItems })
				{
					items = GetItems(kind);
					if (items != null)
						items.ClearAndDispose();
				}
			}
			base.Dispose(disposing);
		}
	}
}
