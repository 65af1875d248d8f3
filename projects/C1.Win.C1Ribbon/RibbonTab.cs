/*
 * Models tabs and groups: a tab owns a group collection and a header element, a group owns an item
 * collection and a group element, each created once in the constructor with the component passed
 * in. GetViewElement and View return that same object, so the designer and layout see one view for
 * the component's whole life. Setting Image or HasLauncherButton goes through OnChanged, which
 * lays the owning control out again.
 */
using System.ComponentModel;
using System.Drawing;
using C1.Framework;

namespace C1.Win.C1Ribbon
{
	[Designer("C1.Win.C1Ribbon.Design.RibbonTabDesigner, C1.Win.C1Ribbon.Design")]
	public class RibbonTab : RibbonComponent
	{
		private readonly RibbonGroupCollection _groups;
		private readonly TabHeaderElement _header;
		private Image _image;

		public RibbonTab()
		{
			_groups = new RibbonGroupCollection(this);
			_header = new TabHeaderElement(this);
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("C1.Win.C1Ribbon.Design.RibbonGroupCollectionEditor, C1.Win.C1Ribbon.Design", typeof(System.Drawing.Design.UITypeEditor))]
		public RibbonGroupCollection Groups
		{
			get { return _groups; }
		}

		[DefaultValue(null)]
		public Image Image
		{
			get { return _image; }
			set { _image = value; OnChanged(); }
		}

		/// <summary>
		/// Gets the tab's header on the tab strip.
		/// </summary>
		public TabHeaderElement GetViewElement()
		{
			return _header;
		}

		internal override ViewElement View
		{
			get { return _header; }
		}

		/// <summary>
		/// Gets the part of the header that shows the caption.
		/// </summary>
		public ViewElement GetCaptionElement()
		{
			return _header.GetTextElement();
		}

		/// <summary>
		/// Used by Init only when the tab has no text and no site.
		/// </summary>
		protected override string DefaultText
		{
			get { return Strings.NewTab; }
		}
	}

	[Designer("C1.Win.C1Ribbon.Design.RibbonGroupDesigner, C1.Win.C1Ribbon.Design")]
	public class RibbonGroup : RibbonComponent
	{
		private readonly RibbonItemCollection _items;
		private readonly GroupElement _element;
		private Image _image;
		private bool _hasLauncherButton;

		public RibbonGroup()
		{
			_items = new RibbonItemCollection(this);
			_element = new GroupElement(this);
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("C1.Win.C1Ribbon.Design.RibbonItemCollectionEditor, C1.Win.C1Ribbon.Design", typeof(System.Drawing.Design.UITypeEditor))]
		public RibbonItemCollection Items
		{
			get { return _items; }
		}

		[DefaultValue(null)]
		public Image Image
		{
			get { return _image; }
			// A Quick Access Toolbar button made for the group copies this image as its small
			// image when it is created; a later change here does not reach an existing button.
			set { _image = value; OnChanged(); }
		}

		/// <summary>
		/// Gets or sets whether the group shows the small button at the right of its caption.
		/// </summary>
		[DefaultValue(false)]
		public bool HasLauncherButton
		{
			get { return _hasLauncherButton; }
			// DrawGroup draws the launcher as a small square at the right of the caption.
			set { _hasLauncherButton = value; OnChanged(); }
		}

		public RibbonTab GetTab()
		{
			// Only the direct parent is checked, so this is null for a group outside a tab;
			// RibbonItem.GetGroup climbs past nested items to reach the group before calling this.
			return GetParent() as RibbonTab;
		}

		public GroupElement GetViewElement()
		{
			return _element;
		}

		internal override ViewElement View
		{
			get { return _element; }
		}

		/// <summary>
		/// Gets the part of the group that shows the caption.
		/// </summary>
		public ViewElement GetCaptionElement()
		{
			return _element.GetCaptionElement();
		}

		public override RibbonItemCollectionBase GetItems(RibbonItemListKind kind)
		{
			// Only the Items kind is answered; RibbonComponent.Dispose asks for each kind, so
			// disposing a group clears and disposes its items.
			return kind == RibbonItemListKind.Items ? _items : null;
		}

		protected override string DefaultText
		{
			get { return Strings.NewGroup; }
		}
	}
}
