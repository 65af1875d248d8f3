using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.ComponentModel.Design;
using Microsoft.Win32;
using System.Security;
using System.Web.Compilation;
using System.CodeDom;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Web.UI.Design;
using System.Collections.ObjectModel;
using System.Web.Script.Serialization;
using System.Security.Cryptography;
using System.Web.Hosting;
using System.Web.UI.Design.WebControls;

namespace C1.Util.Licensing
{
	/// <summary>
	/// Inherited = false means subclasses of a marked type do not report this attribute.
	/// </summary>
	[System.AttributeUsage(System.AttributeTargets.All, Inherited = false)]
	internal class C1AboutNameAttribute : Attribute
	{
		private string _aboutName;

		public C1AboutNameAttribute(string aboutName)
		{
			_aboutName = aboutName;
		}

		public string AboutName
		{
			get
			{
				return _aboutName;
			}
		}
	}
}

namespace C1.Web.iPhone.C1ViewScroller
{
	/// <summary>
	/// Represents an item of the C1ViewScroller control
	/// </summary>
	[DefaultProperty("Text")]
	[ToolboxItem(false)]
	public class C1ScrollerItem : IPhoneElement, IPhoneOwner
	{
		private string _text = "";
		private string _imageUrl = "";
		private int _topOffset;
		private int _leftOffset;
		private string _scrollToId = "";
		private C1ViewScroller _owner;

		/// <summary>
		/// Initializes a new instance of the C1ScrollerItem class.
		/// </summary>
		public C1ScrollerItem() : base(System.Web.UI.HtmlTextWriterTag.Div)
		{
		}

		/// <summary>
		/// Initializes a new instance of the C1ScrollerItem class.
		/// </summary>
		/// <param name="text"></param>
		public C1ScrollerItem(string text) : this()
		{
			// This goes through the virtual setter, so a subclass override of Text also applies
			// here.
			Text = text;
		}

		/// <summary>
		/// Initializes a new instance of the C1ScrollerItem class.
		/// </summary>
		/// <param name="text"></param>
		/// <param name="offset"></param>
		public C1ScrollerItem(string text, int offset)
			: this()
		{
			Text = text;
			// This form sets only the top offset. LeftOffset stays 0.
			TopOffset = offset;
		}

		#region Public properties

		/// <summary>
		/// Gets or sets the text displayed on the item.
		/// </summary>
        [Json(true, true, "")]
		[C1Category("Category.Appearance")]
		[LayoutAttribute(LayoutType.Appearance)]
		public virtual string Text
		{
			get
			{
				return this._text;
			}
			set
			{
				this._text = value;
			}
		}

		/// <summary>
		/// Gets or sets the URL of the image displayed on the item (optional).
		/// </summary>
		[UrlProperty, LayoutAttribute(LayoutType.Appearance)]
		[Editor(typeof(ImageUrlEditor), typeof(UITypeEditor))]
		[DefaultValue("")]
		[C1Category("Category.Appearance")]
		[Json(true)]
        [C1Description("C1ScrollerItem.ImageUrl")]
		public string ImageUrl
		{
			get
			{
				return this._imageUrl;
			}
			set
			{
				// Null is stored as "", so readers never see null. Text has no such normalization.
				if (value == null)
				{
					value = "";
				}
				this._imageUrl = value;
			}
		}


		/// <summary>
		/// Gets or sets the preferred offset (in pixels) of the page top edge relative to the viewport.
		/// </summary>
		[C1Category("Category.Appearance")]
		[Json(true, true, 0)]
		[DefaultValue(0)]
		[LayoutAttribute(LayoutType.Appearance)]
		[C1Description("C1ScrollerItem.TopOffset")]
		public virtual int TopOffset
		{
			get
			{
				return _topOffset;
			}
			set
			{
				_topOffset = value;
			}
		}

		/// <summary>
		/// Gets or sets the preferred offset (in pixels) of the page left edge relative to the viewport.
		/// </summary>
		[C1Category("Category.Appearance")]
		[Json(true, true, 0)]
		[DefaultValue(0)]
		[LayoutAttribute(LayoutType.Appearance)]
		[C1Description("C1ScrollerItem.LeftOffset")]
		public virtual int LeftOffset
		{
			get
			{
				return _leftOffset;
			}
			set
			{
				_leftOffset = value;
			}
		}

		/// <summary>
		/// Gets or sets an item id that will be scrolled into view when this page is selected.
		/// </summary>
		[C1Category("Category.Appearance")]
		[Json(true, true, "")]
		[DefaultValue(0)]
		[C1Description("C1ScrollerItem.ScrollToId")]
		[LayoutAttribute(LayoutType.Appearance)]
		public virtual string ScrollToId
		{
			get
			{
				// The getter resolves on every read. Callers therefore see a client id at run time
				// but the stored server id at design time.
				return GetClientIdFromScrollToId(_scrollToId);
			}
			set
			{
				_scrollToId = value;
			}
		}

		/// <summary>
		/// Maps a server-side id to a client id. It returns the input unchanged when it is empty,
		/// at design time, when the item has no owner, or when no match is found.
		/// </summary>
		private string GetClientIdFromScrollToId(string scrollId)
		{
			if (!string.IsNullOrEmpty(scrollId) && !IsDesignMode && _owner != null)
			{
				// When the owner's scroll target is a navigation list, the id is looked up among
				// that list's items and never on the page. A miss there falls through to return
				// the raw id.
				System.Web.UI.Control c = _owner.FindControl(_owner.Page.Controls, _owner.ScrollTargetId);
				if (c != null && c is C1.Web.iPhone.C1NavigationList.C1NavigationList)
				{
					var itemFound = ((C1.Web.iPhone.C1NavigationList.C1NavigationList)c).FindItemByID(scrollId);
					if (itemFound != null)
					{
						return itemFound.ClientID;
					}
				}
				else
				{
					// Otherwise the id is searched across the whole page's controls. This needs
					// the owner to have a Page.
					c = _owner.FindControl(_owner.Page.Controls, scrollId);
					if (c != null)
					{
						return c.ClientID;
					}
				}



			}
			return scrollId;
		}

		/// <summary>
		/// Gets the index of list item.
		/// </summary>
		public int Index
		{
			get
			{
				// Returns -1 when the item has no owner. This is a linear search, so it costs O(n)
				// per call.
				return (_owner != null) ? _owner.Items.IndexOf(this) : -1;
			}
		}
		#endregion

		#region Overrides
		protected override void AddAttributesToRender(System.Web.UI.HtmlTextWriter writer)
		{
			string cssClass = CssClass;
			string newClass = "C1ScrollerItem";
			if (!string.IsNullOrEmpty(cssClass))
			{
				newClass += " " + cssClass;
			}
			// The item's own "C1ScrollerItem" class is prepended to the user's class only for this
			// render. For example, "wide" is written as class="C1ScrollerItem wide". The user
			// value is restored afterwards so that the combined string is never stored back into
			// ViewState and doubled on the next render.
			CssClass = newClass;
			// These custom attributes are queued before the base call, so they are emitted in the
			// same opening tag as the class and id.
			writer.AddAttribute("c1_topoffset", TopOffset.ToString());
			writer.AddAttribute("c1_leftoffset", LeftOffset.ToString());
			writer.AddAttribute("c1_scrolltoid", ScrollToId);
			base.AddAttributesToRender(writer);
			// The restore runs after the base call, because the base reads CssClass to write the
			// class attribute.
			CssClass = cssClass;

		}

		protected override void Render(HtmlTextWriter writer)
		{
			base.Render(writer);
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			String src = ImageUrl;
			if (!string.IsNullOrEmpty(src))
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1ImageNode");
				writer.RenderBeginTag(HtmlTextWriterTag.Div);
				// ResolveImageUrl is called on the owner, so an item with an ImageUrl must be in a
				// collection before it renders.
				string _rsrc = this._owner.ResolveImageUrl(src);
				writer.AddAttribute(HtmlTextWriterAttribute.Src, _rsrc);
				writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Image");
				writer.AddAttribute(HtmlTextWriterAttribute.Alt, "IMG");
				writer.AddAttribute(HtmlTextWriterAttribute.Align, "middle");
				writer.RenderBeginTag(HtmlTextWriterTag.Img);
				writer.RenderEndTag();
				writer.RenderEndTag();
			}
			// An empty or null Text renders no text div at all. An item with neither text nor
			// image renders an empty outer div.
			if (!string.IsNullOrEmpty(Text))
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1TextNode");
				writer.RenderBeginTag(HtmlTextWriterTag.Div);
				// The text is HTML-encoded. Markup in Text is shown literally rather than
				// interpreted.
				writer.Write(HttpUtility.HtmlEncode(Text));
				writer.RenderEndTag();
			}
		}
		#endregion

		#region IPhoneOwner implementation

		internal void SetOwner(C1ViewScroller owner)
		{
			this._owner = owner;
		}

		IComponent IPhoneOwner.GetOwner()
		{
			return _owner;
		}

		#endregion

	}
}

namespace C1.Web.iPhone
{
	/// <summary>
	/// HTML element rendered by control.
	/// </summary>
	[ToolboxItem(false)]
	[ParseChildren(true)]
	[PersistChildren(false)]
	public class IPhoneElement : WebControl
	{
		/// <summary>
		/// Evaluated once, when the element is constructed. Having no HTTP context is taken to mean
		/// design time.
		/// </summary>
		protected bool IsDesignMode
			= HttpContext.Current == null;

		#region ** constructor

		public IPhoneElement()
			: base()
		{
		}

		public IPhoneElement(string tag)
			: base(tag)
		{
		}

		public IPhoneElement(HtmlTextWriterTag tag)
			: base(tag)
		{
		}
		#endregion ** constructor

		#region ** object model (WebControl)
		[
		CssClassProperty,
		C1Category("Category.Appearance"),
		LayoutAttribute(LayoutType.Appearance),
		DefaultValue(""),
		]
		public override string CssClass
		{
			get
			{
				// The value lives in ViewState under "CssClass", so it survives postbacks. An
				// unset value reads as "".
				if (ViewState["CssClass"] != null)
					return (string)ViewState["CssClass"];
				return "";
			}
			set { ViewState["CssClass"] = value; }
		}

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			base.AddAttributesToRender(writer);

			// The class attribute is written here from the ViewState value.
			if (CssClass != "")
				writer.AddAttribute(HtmlTextWriterAttribute.Class, CssClass);
			// When no server ID is set, the generated ClientID is still written so that client
			// script can address the element.
			if (ID == null || ID == "")
			{
				if (ClientID != string.Empty)
					writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
			}
		}

		/// <summary>
		/// The styling members below are hidden from the designer, IntelliSense and serialization.
		/// They still pass through to WebControl.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override string AccessKey
		{
			get { return base.AccessKey; }
			set { base.AccessKey = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override System.Drawing.Color BackColor
		{
			get { return base.BackColor; }
			set { base.BackColor = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override System.Drawing.Color BorderColor
		{
			get { return base.BorderColor; }
			set { base.BorderColor = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override BorderStyle BorderStyle
		{
			get { return base.BorderStyle; }
			set { base.BorderStyle = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override System.Web.UI.WebControls.Unit BorderWidth
		{
			get { return base.BorderWidth; }
			set { base.BorderWidth = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override System.Web.UI.WebControls.FontInfo Font
		{
			get { return base.Font; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override System.Drawing.Color ForeColor
		{
			get { return base.ForeColor; }
			set { base.ForeColor = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override string ToolTip
		{
			get { return base.ToolTip; }
			set { base.ToolTip = value; }
		}

		#endregion ** object model (WebControl)
	}
}

namespace C1.Web.iPhone.C1ViewScroller
{
	/// <summary>
	/// Represents a collection of C1ScrollerItem objects.
	/// </summary>
	public class C1ScrollerItemsCollection : C1ObservableItemCollection<C1ViewScroller, C1ScrollerItem>, IJsonEmptiable
	{

		/// <summary>
		/// Initializes a new instance of the C1ScrollerItemsCollection class.
		/// </summary>
		/// <param name="owner">The owner for collection.</param>
		public C1ScrollerItemsCollection(C1ViewScroller owner)
			: base(owner)
		{
		}

		/// <summary>
		/// Removes all elements from the C1ScrollerItemsCollection.
		/// </summary>
		public void Clear()
		{
			ClearItems();
		}

		/// <summary>
		/// Adds an object to the end of the C1ScrollerItemsCollection.
		/// </summary>
		/// <param name="child"></param>
		public void Add(C1ScrollerItem child)
		{
			// A null child is silently ignored here. Insert itself does not check for null.
			if (child != null)
			{
				Insert(Count, child);
			}
		}

		/// <summary>
		/// Inserts an item to the <see cref="C1ScrollerItem"/> 
		/// at the specified index with specified text.
		/// </summary>
		/// <param name="index">Index.</param>
		/// <param name="child"></param>
		public void Insert(int index, C1ScrollerItem child)
		{
			// The owner is set before insertion, so ItemAdded handlers see an item that already
			// has an owner. A null child fails here, before the collection changes.
			child.SetOwner(Owner);
			// On an empty collection the requested index is ignored and the item goes to position
			// 0.
			if (Count == 0)
			{
				InsertItem(0, child);
				return;
			}
			// insert new value
			InsertItem(index, child);
		}

		/// <summary>
		/// Removes the first occurrence of a specific object from the C1ScrollerItemsCollection.
		/// </summary>
		/// <param name="child"></param>
		public void Remove(C1ScrollerItem child)
		{
			// Removing an item that is not in the collection does nothing.
			int index = this.IndexOf(child);
			if (index >= 0)
			{
				this.RemoveAt(index);
			}
		}

		/// <summary>
		/// Removes the element at the specified index from the C1ScrollerItemsCollection.
		/// </summary>
		/// <param name="index"></param>
		public new void RemoveAt(int index)
		{
			// Goes through RemoveItem, so ItemRemoved is raised.
			RemoveItem(index);
		}

		protected override void SetItem(int index, C1ScrollerItem item)
		{
			if (item != null)
			{
				item.SetOwner(Owner);
			}
			base.SetItem(index, item);
		}

		#region IJsonEmptiable Members

		/// <summary>
		/// Gets a value indicating whether the collection has 
		/// elements in it
		/// </summary>
		/// <returns>Returns true if the collection is empty</returns>
		public bool IsEmpty
		{
			get
			{
				// Reports emptiness for JSON serialization.
				return (this.Count <= 0);
			}
		}

		#endregion




	}

}

namespace C1.Web.iPhone
{
	/// <summary>
	/// Represents a collection that raises events when its items change.
	/// </summary>
	public class C1ObservableItemCollection<TOwner, TItem> : System.Collections.ObjectModel.Collection<TItem>
	{
		#region Fields
		/// <summary>
		/// These static objects serve only as keys. Each collection instance keeps its own handlers
		/// in its own EventHandlerList.
		/// </summary>
		private readonly static object EventItemAdded = new object();
		private readonly static object EventItemRemoved = new object();
		private readonly static object EventCleared = new object();
		private readonly static object EventItemReplaced = new object();

		private TOwner owner;
		// event handler list
		private EventHandlerList events = new EventHandlerList();

		/// <summary>
		/// Describes the kind of change reported by this collection's events.
		/// </summary>
		public enum ChangeType
		{
			/// <summary>One or more items were added to the collection.</summary>
			Added,
			/// <summary>One or more items were removed from the collection.</summary>
			Removed,
			/// <summary>An item in the collection was replaced by another item.</summary>
			Replaced,
			/// <summary>The collection was cleared (ie all items removed).</summary>
			Cleared
		}

		#endregion

		#region Construction
		/// <summary>
		/// Initializes a new instance of the ObservableItemCollection class.
		/// </summary>
		public C1ObservableItemCollection(TOwner owner)
		{
			this.owner = owner;
		}

		#endregion

		#region Public properties

		[System.ComponentModel.Browsable(false)]
		public TOwner Owner
		{
			get
			{
				return owner;
			}
		}


		/// <summary>
		/// Hides the base Count only to attach designer attributes. The value is the same.
		/// </summary>
		[C1Description("C1ObservableCollection.Count")]
		[System.ComponentModel.Browsable(false)]
		public new int Count
		{
			get
			{
				return base.Count;
			}
		}

		#endregion

		#region "Sealed" Events

		/// <summary>
		/// Occurs when an item of this collection has been replaced.
		/// </summary>
		public event CollectionChangedEventHandler ItemReplaced
		{
			add { Events.AddHandler(EventItemReplaced, value); }
			remove { Events.RemoveHandler(EventItemReplaced, value); }
		}

		/// <summary>
		/// Occurs when an item is removed from the collection.
		/// </summary>
		public event CollectionChangedEventHandler ItemRemoved
		{
			add { Events.AddHandler(EventItemRemoved, value); }
			remove { Events.RemoveHandler(EventItemRemoved, value); }
		}

		/// <summary>
		/// Occurs when an item is added to the collection.
		/// </summary>
		public event CollectionChangedEventHandler ItemAdded
		{
			add { Events.AddHandler(EventItemAdded, value); }
			remove { Events.RemoveHandler(EventItemAdded, value); }
		}

		/// <summary>
		/// Occurs when the collection is cleared.
		/// </summary>
		public event CollectionChangedEventHandler Cleared
		{
			add { Events.AddHandler(EventCleared, value); }
			remove { Events.RemoveHandler(EventCleared, value); }
		}

		#endregion

		#region Protected methodst

		/// <summary>
		/// Gets the list of event handlers that are attached to this component
		/// </summary>
		protected EventHandlerList Events
		{
			get
			{
				return this.events;
			}
		}

		/// <summary>
		/// Inserts an element into the C1ObservableCollection at the specified index.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="item"></param>
		protected override void InsertItem(int index, TItem item)
		{
			// The event is raised after the change, so handlers see the updated collection and the
			// final index.
			base.InsertItem(index, item);
			// raises handler
			CollectionChangedEventHandler handler
				= (CollectionChangedEventHandler)Events[EventItemAdded];

			// if handler is registered 
			if (handler != null)
			{
				// invoke handler
				handler(this,
					new CollectionChangedEventArgs(
					ChangeType.Added,
					item,
					index));
			}
		}

		/// <summary>
		/// Removes an element from the C1ObservableCollection.
		/// </summary>
		/// <param name="index"></param>
		protected override void RemoveItem(int index)
		{
			// extract item 
			TItem item = base[index];
			// remove it 
			base.RemoveItem(index);
			// raises Handler
			CollectionChangedEventHandler handler
				= (CollectionChangedEventHandler)Events[EventItemRemoved];

			// if Handler is registered 
			if (handler != null)
			{
				// invoke Handler
				handler(this,
					new CollectionChangedEventArgs(
					ChangeType.Removed,
					item,
					index));
			}
		}

		/// <summary>
		/// Removes all elements from the C1ObservableCollection.
		/// </summary>
		protected override void ClearItems()
		{
			// The Cleared handlers receive a null item and an index of -1, since no single item is
			// affected.
			base.ClearItems();

			// raises Handler
			CollectionChangedEventHandler handler
				= (CollectionChangedEventHandler)Events[EventCleared];

			// if Handler is registered 
			if (handler != null)
			{
				// invoke Handler
				handler(this,
					new CollectionChangedEventArgs(
					ChangeType.Removed,
					null,
					-1));
			}
		}

		/// <summary>
		/// Replaces the element at the specified index.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="item"></param>
		protected override void SetItem(int index, TItem item)
		{
			// The event carries the new item. The replaced item is not reported.
			base.SetItem(index, item);

			// raises Handler
			CollectionChangedEventHandler handler
				= (CollectionChangedEventHandler)Events[EventItemReplaced];

			// if Handler is registered 
			if (handler != null)
			{
				// invoke Handler
				handler(this,
					new CollectionChangedEventArgs(
					ChangeType.Replaced,
					item,
					index));
			}
		}

		#endregion

		#region Delegates and event type definitions

		/// <summary>
		/// Represents the method that will handle the change events of the collection.
		/// </summary>
		public delegate void CollectionChangedEventHandler(
			object sender,
			CollectionChangedEventArgs e);

		/// <summary>
		/// EventArgs used for C1ObservableCollection.
		/// </summary>
		public class CollectionChangedEventArgs : EventArgs
		{
			#region Fields

			private ChangeType actionType;
			private object value;
			private int index;

			#endregion

			#region Construction

			/// <summary>
			/// Initializes a new instance of the CollectionChangedEventArgs class with the specified values.
			/// </summary>
			/// <param name="actionType"></param>
			/// <param name="value"></param>
			/// <param name="index"></param>
			internal CollectionChangedEventArgs(
				ChangeType actionType,
				object value,
				int index)
			{
				this.actionType = actionType;
				this.value = value;
				this.index = index;
			}

			#endregion

			#region Public properties

			public ChangeType ChangeType
			{
				get
				{
					return actionType;
				}
			}

			public object Item
			{
				get
				{
					return value;
				}
			}
			/// <summary>
			/// Gets the index of the item affected by the operation if appropriate for the value of the ChangeType property; otherwise -1.
			/// </summary>
			public int Index
			{
				get
				{
					return index;
				}
			}
			#endregion
		}

		#endregion
	}
}
