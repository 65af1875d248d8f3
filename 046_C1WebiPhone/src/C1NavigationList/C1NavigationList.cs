using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Drawing.Design;
using System.Collections;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Drawing;
using C1.Web.iPhone.C1Slider;
using System.Reflection;
using System.Diagnostics;


namespace C1.Web.iPhone.C1NavigationList
{
	/// <summary>
	/// The navigation list control provides a list of items that display a hierarchical collection of navigation links.
	/// </summary>
	[ParseChildren(true)]
	[Designer(typeof(C1.Web.iPhone.Design.C1NavigationListDesigner))]
	[ToolboxData("<{0}:C1NavigationList runat=server></{0}:C1NavigationList>")]
	[LicenseProvider(typeof(C1ControlLicenseProvider))]
	[ToolboxBitmap(typeof(C1NavigationList), "C1NavigationList.png")]
	public class C1NavigationList : C1ThemeableHierarchicalDataBoundControl, INamingContainer, IC1NavigationListItemCollectionOwner, IC1ThemeSupport, IC1Serializable, ICallbackEventHandler, IPostBackEventHandler, IPostBackDataHandler, IWebApplicationMasterControl
	{
		#region ** fields
		private C1NavigationListType _type;
		private List<KeyValuePair<string, string>> _listItemClicks = new List<KeyValuePair<string, string>>();
		private List<KeyValuePair<string, string>> _listDeleteItems = new List<KeyValuePair<string, string>>();
		private List<KeyValuePair<string, string>> _listItemCheckedChanged = new List<KeyValuePair<string, string>>();
		private C1NavigationListItemCollection _items;
		private ITemplate _itemsTemplate;
		private ITemplate _topItemsTemplate;
		private ITemplate _childItemsTemplate;
		internal C1AjaxHelper _ajaxHelper;
		internal Hashtable _trackedTemplateItemsState;
		private C1NavigationListItemSettings _itemDefaults;
		private JsonSerializableHelper _jsHelper;
		private bool _dirty = true;
		private string _text = "";
		private string _expandClick = "";
		/// <summary>
		/// occurs on server side when item is created and initialized
		/// </summary>
		private ItemHandler _itemInit;

		/// <summary>
		/// occurs on server side when item is about to be deleted
		/// </summary>
		private ItemDeleteHandler _itemDelete;

		/// <summary>
		/// occurs on server side when any item click event takes place
		/// </summary>
		private C1NavigationListBaseEventHandler _onClick;

		/// <summary>
		/// occurs on server side when item state is changed (input changed state such as checkbox)
		/// </summary>
		private C1NavigationListBaseEventHandler _onCheckedChanged;

		/// <summary>
		/// Occurs when a property in any child in the C1NavigationList is changed on the client side.
		/// </summary>
		private C1ItemPropertyChangedEventHandler _itemPropertyChanged;

		/// <summary>
		/// occurs on server side before the items are data-bound
		/// </summary>
		private BeforeItemDataBindEventHandler _beforeItemDataBind;

		/// <summary>
		/// occurs on server side after the items are data-bound
		/// </summary>
		private ItemDataBoundEventHandler _itemDataBound;
		internal SubList _subList;
		private C1NavigationListItemBindingCollection _dataBindings;
		private int _level;
		private string _callBackResult = "";
		private string _callBackEventArgument;
		private NameValueCollection _postcollection;
		private UpdatableContainerPanel[] _updPanels;
		private ArrayList _controlsInAsyncRequest = new ArrayList();

		#endregion

		#region ** constructor

		/// <summary>
		/// Constructor
		/// </summary>
		public C1NavigationList()
			: base()
		{
			_jsHelper = new JsonSerializableHelper(this, this);
			_ajaxHelper = new C1AjaxHelper(this);
		}

		#endregion

		#region ** properties

		/// <summary>
		/// The TrackItemsStructure determines whether control items structure should be tracked (saved in viewstate).
		/// </summary>
		[Layout(LayoutType.Behavior)]
		[DefaultValue(true)]
		[C1Description("C1NavigationList.TrackItemsStructure")]
		[Json(true, true, true)]
		public virtual bool TrackItemsStructure
		{
			get
			{
				return (ViewState["TrackItemsStructure"] == null) || (bool)ViewState["TrackItemsStructure"];
			}
			set
			{
				if (TrackItemsStructure != value)
				{
					ViewState["TrackItemsStructure"] = value;
					OnPropertyChanged("TrackItemsStructure");
				}
			}
		}

		/// <summary>
		/// Gets or sets the value that indicates whether or not items are editable.
		/// </summary>
		[Layout(LayoutType.Behavior)]
		[DefaultValue(false)]
		[Json(true, true, false)]
		[C1Description("C1NavigationList.AllowEdit")]
		public bool AllowEdit
		{
			get
			{
				return ViewState["AllowEdit"] != null && (bool)ViewState["AllowEdit"];
			}
			set
			{
				if (AllowEdit != value)
				{
					ViewState["AllowEdit"] = value;
					OnPropertyChanged("AllowEdit");
				}
			}
		}

		/// <summary>
		/// Gets the <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListItemSettings"/> that allows configuring
		/// settings of the newly added <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListItem"/> (or any of its descendants).
		/// </summary>
		/// <value>The <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListItemSettings"/> instance.</value>
		[C1Category("Category.Appearance")]
		[C1Description("C1NavigationList.ItemDefaults")]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[RefreshProperties(RefreshProperties.All)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Json(true)]
		public C1NavigationListItemSettings ItemDefaults
		{
			get
			{
				if (_itemDefaults == null)
				{
					_itemDefaults = new C1NavigationListItemSettings(this);
					// Settings created after tracking has started must track at once, or later
					// changes would not reach view state.
					if (IsTrackingViewState)
					{
						((IStateManager)_itemDefaults).TrackViewState();
					}
				}
				return _itemDefaults;
			}
		}

		/// <summary>
		/// A value indicating whether the control is enabled.
		/// </summary>
		[Json(true, true, true)]
		public override bool Enabled
		{
			get { return base.Enabled; }
			set { if (Enabled != value) { base.Enabled = value; OnPropertyChanged("Enabled"); } }
		}

        /// <summary>
        /// A unique control ID.
        /// </summary>
		[Json(true)]
		public override string UniqueID
		{
			get { return base.UniqueID; }
		}

		/// <summary>
		/// Gets or sets the value that indicates whether to make automatic postback when any of embedded html-elements (inputs) gets focus.
		/// </summary>
		[C1Category("Category.Behavior")]
		[DefaultValue(false)]
		[C1Description("C1NavigationList.AutoPostBack")]
		[Json(true, true, false)]
		public bool AutoPostBack
		{
			get {
				if (ViewState["AutoPostBack"] == null) { return false; }
				return (bool)ViewState["AutoPostBack"];
			}
			set { if (AutoPostBack != value)
			{ ViewState["AutoPostBack"] = value;
				OnPropertyChanged("AutoPostBack");
			}
			}
		}

		/// <summary>
		/// Gets or sets the value that indicates whether the delete should be performed on the client.
		/// </summary>
		[C1Category("Category.Behavior")]
		[DefaultValue(true)]
		[Json(true, true, true)]
		[C1Description("C1NavigationList.CallbackOnItemDelete")]
		public bool CallbackOnItemDelete 
		{
			get
			{
				if (ViewState["CallbackOnItemDelete"] == null) { return true; }
				return (bool)ViewState["CallbackOnItemDelete"];
			}
			set
			{
				if (CallbackOnItemDelete != value)
				{
					ViewState["CallbackOnItemDelete"] = value;
					OnPropertyChanged("CallbackOnItemDelete");
				}
			}			
		}

		/// <summary>
		/// Determines whether the input item will be submitted to the server when value has changed.
		/// </summary>
		[Layout(LayoutType.Appearance)]
		[DefaultValue(true)]
		[Json(true, true, true)]
		[C1Description("C1NavigationList.SuppressPostbackForInputItems")]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.All)]
		public virtual bool SuppressPostbackForInputItems
		{
			get
			{
				return (ViewState["SuppressPostbackForInputItems"] == null) || (bool)ViewState["SuppressPostbackForInputItems"];
			}
			set
			{
				ViewState["SuppressPostbackForInputItems"] = value;
			}
		}


		/// <summary>
		/// Indicates whether any server-side OnItemDelete is attached
		/// </summary>
		[Json(true, true, false)]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool PostBackOnItemDelete
		{
			// When CallbackOnItemDelete is on, deletes never post back, even with a handler
			// attached or AutoPostBack set.
			get { return (_itemDelete != null || AutoPostBack) && !CallbackOnItemDelete; }
		}

		/// <summary>
		/// Indicates whether any server-side OnClick is attached
		/// </summary>
		[Json(true, true, false)]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool PostBackOnClick
		{
			get { return _onClick != null || AutoPostBack; }
		}

		/// <summary>
		/// Indicates whether any server-side ItemCheckedChanged is attached
		/// </summary>
		[Json(true, true, false)]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool PostBackOnCheckedChanged
		{
			get { return _onCheckedChanged != null || AutoPostBack; }
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether the control is rendered with style visibility="visible" or visibility="hidden" attribute.
		/// </summary>
		[C1Description("C1NavigationList.DisplayVisible")]
		[DefaultValue(true)]
		[Json(true, true, true)]
		[Layout(LayoutType.Appearance)]
		public bool DisplayVisible
		{
			get {
				return (ViewState["DisplayVisible"] == null) || (bool)ViewState["DisplayVisible"];
			}
			set { if (DisplayVisible != value)
			{ ViewState["DisplayVisible"] = value;
			  OnPropertyChanged("DisplayVisible");}
			}
		}

		/// <summary>
		/// Gets or sets the image that is used as a separator between list item and item child list (in DrillDown mode).
		/// </summary>
		/// <remarks>Image should be 21x21 pixels</remarks>
		[C1Category("Category.Appearance")]
		[DefaultValue("res:detail_spinner.png")]
		[Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Layout(LayoutType.Appearance)]
		[C1Description("C1NavigationList.SpinnerImageUrl")]
		[UrlProperty]
		[Json(true)]
		public string SpinnerImageUrl
		{
			get
			{
				if (ViewState["SpinnerImageUrl"] != null) { return (string)ViewState["SpinnerImageUrl"]; }
				return "res:detail_spinner.png";
			}
			set
			{
				if (SpinnerImageUrl != value)
				{
					ViewState["SpinnerImageUrl"] = value;
					OnPropertyChanged("SpinnerImageUrl");
				}
			}
		}

		/// <summary>
		/// Determines the path of top level item. Implementation of the interface
		/// member <see cref="IC1NavigationListItemCollectionOwner"/>.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual string UpperItemPath
		{
			get { return "r"; }
		}

		/// <summary>
		/// Determines the path of top level item. Implementation of the interface
		/// member <see cref="IC1NavigationListItemCollectionOwner"/>.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual string Path 
		{ 
			// "r" is the root of every item path, as in "r_0_2".
			get { return "r";  } 
		}

		/// <summary>
		/// Gets the names of all embedded visual styles.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override string[] EmbeddedVisualStyles
		{
			get
			{
				return new string[] { "IPhone" };
			}
		}

		/// <summary>
		/// Gets or sets the value that indicates whether or not child items are loaded as needed using AJAX requests.
		/// </summary>
		[Json(true, true, true)]
		[Layout(LayoutType.Behavior)]
		[C1Category("Category.Behavior")]
		[C1Description("C1NavigationList.LoadOnDemand", "Gets or sets the value that indicates whether or not child items are loaded as needed using AJAX requests.")]
		[DefaultValue(true)]
		public bool LoadOnDemand 
		{
			get
			{
				// With scripts disabled, on-demand loading is always off, whatever value is
				// stored.
				if (Common.IsJavascriptDisabled)
				{
					return false;
				}
				return (ViewState["LoadOnDemand"] == null) || (bool)ViewState["LoadOnDemand"];
			}
			set
			{
				if (LoadOnDemand != value)
				{
					ViewState["LoadOnDemand"] = value;
					OnPropertyChanged("LoadOnDemand");
				}
			}
		}
		
		/// <summary>
		/// The collection of items in the navigation list.
		/// </summary>
		[C1Category("Category.Appearance")]
		[C1Description("C1NavigationList.Items")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		[Layout(LayoutType.Appearance)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[MergableProperty(false)]
		[RefreshProperties(RefreshProperties.All)]
		public virtual C1NavigationListItemCollection Items
		{
			get
			{
				if (_items == null)
				{
					_items = new C1NavigationListItemCollection(this);
				}
				return _items;
			}
		}

		/// <summary>
		/// Gets or sets the type of the navigation list.
		/// </summary>
		[DefaultValue(C1NavigationListType.SimpleList)]
		[C1Description("C1NavigationList.NavigationListType")]
		[C1Category("Category.Appearance")]
		[Layout(LayoutType.Appearance)]
		[Browsable(true)]
		[Json(true, true, C1NavigationListType.SimpleList)]
		public C1NavigationListType NavigationListType
		{
			get
			{
				return _type;
			}
			set
			{
				if (_type != value)
				{
					_type = value;
					OnPropertyChanged("NavigationListType");
				}
			}
		}


		/// <summary>
		/// Gets or sets the collection of items in the C1NavigationList that is directly 
		/// owned by the NavigationList. Implementation of the interface member <see cref="IC1NavigationListItemCollectionOwner"/>.
		/// </summary>
		[Browsable(false)]
		[C1Description("C1NavigationList.Owner")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public IC1NavigationListItemCollectionOwner Owner
		{
			// The root list has no owner.
			get { return null; }
		}

		/// <summary>
		/// Gets or sets the optional text for the C1NavigationList control.
		/// </summary>
		[C1Category("Category.Behavior")]
		[DefaultValue("")]
		[Layout(LayoutType.Appearance)]
		[C1Description("C1NavigationList.Text")]
		[Json(true, true, "")]
		public virtual string Text
		{
			get
			{
				return _text;
			}
			set
			{
				if (_text != value) { _text = value; OnPropertyChanged("Text"); }
			}
		}

		/// <summary>
		/// Gets or sets the template for item(s) when this list is the topmost.
		/// </summary>
		[C1Description("C1NavigationList.ItemsTemplate")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[TemplateInstance(TemplateInstance.Single)]
		[TemplateContainer(typeof(C1NavigationListItemTemplateContainer))]
		[Browsable(false), Bindable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public virtual ITemplate ItemsTemplate
		{
			get
			{
				return _itemsTemplate;
			}
			set
			{
				_itemsTemplate = value;
			}
		}

		/// <summary>
		/// Gets or sets the template for topmost items of the list.
		/// If TopItemsTemplate is set, then the ItemTemplate will not apply to topmost items
		/// </summary>
		[C1Description("C1NavigationList.TopItemsTemplate")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[TemplateInstance(TemplateInstance.Single)]
		[TemplateContainer(typeof(C1NavigationListItemTemplateContainer))]
		[Browsable(false), Bindable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public virtual ITemplate TopItemsTemplate
		{
			get
			{
				return _topItemsTemplate;
			}
			set
			{
				_topItemsTemplate = value;
			}
		}

		/// <summary>
		/// Gets or sets the template for the child items.
		/// If ChildItemsTemplate is set, then the ItemTemplate will not apply to non-topmost items
		/// </summary>
		[C1Description("C1NavigationList.ChildItemsTemplate")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[TemplateInstance(TemplateInstance.Single)]
		[TemplateContainer(typeof(C1NavigationListItemTemplateContainer))]
		[Browsable(false), Bindable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public virtual ITemplate ChildItemsTemplate
		{
			get
			{
				return _childItemsTemplate;
			}
			set
			{
				_childItemsTemplate = value;
			}
		}

		/// <summary>
		/// The enclosing tag
		/// </summary>
		protected override HtmlTextWriterTag TagKey
		{
			get
			{
				return HtmlTextWriterTag.Div;
			}
		}

        /// <summary>
        /// The width of the control in pixels.
        /// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override Unit Width
		{
			get
			{
				return base.Width;
			}
			set
			{
				base.Width = value;
			}
		}

        /// <summary>
        /// The height of the control in pixels.
        /// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override Unit Height
		{
			get
			{
				return base.Height;
			}
			set
			{
				base.Height = value;
			}
		}

		#endregion

		#region client-side handlers

		#region ** client callbacks

		/// <ClientSideEvent>
		/// Occurs on server side when navigation list item is created and initialized. Use this event in order to provide additional processing, e.g. this event can be used for templated items in order to re-create template when item is loaded on-demand.
		/// </ClientSideEvent>
		[C1Category("Category.Events")]
		[C1Description("C1NavigationList.ItemInit", "Occurs on server side when navigation list item is created and initialized. Use this event in order to provide additional processing, e.g. this event can be used for templated items in order to re-create template when item is loaded on-demand.")]
		public event ItemHandler ItemInit
		{
			add { _itemInit += value; }
			remove { _itemInit -= value; }
		}

		/// <ClientSideEvent>
		/// Server-side event that is raised on item delete. Use this event to cancel the operation, e.g. confirm delete or perform some deleting pre-processing. 
		/// </ClientSideEvent>
		[C1Category("Category.Events")]
		[C1Description("C1NavigationList.ItemDelete")]
		public event ItemDeleteHandler ItemDelete
		{
			add { _itemDelete += value; }
			remove { _itemDelete -= value; }
		}



		/// <ClientSideEvent>
		/// Occurs on server side when click event takes place. This event is handle only as a postback event.
		/// </ClientSideEvent>
		[C1Category("Category.Events")]
		[C1Description("C1NavigationList.ItemClick")]
		[Browsable(true)]
		public event C1NavigationListBaseEventHandler ItemClick
		{
			add { _onClick += value; }
			remove { _onClick -= value; }
		}

		/// <ClientSideEvent>
		/// Occurs on server side when item state is changed (input changed state such as checkbox)
		/// </ClientSideEvent>
		[C1Category("Category.Events")]
		[C1Description("C1NavigationList.ItemCheckedChanged")]
		[Browsable(true)]
		public event C1NavigationListBaseEventHandler ItemCheckedChanged
		{
			add { _onCheckedChanged += value; }
			remove { _onCheckedChanged -= value; }
		}

		/// <ClientSideEvent>
		/// Occurs when a property in any item in the C1NavigationList is changed on the client side.
		/// </ClientSideEvent>
		[C1Category("Category.Events")]
		[C1Description("C1NavigationList.ItemPropertyChanged")]
		public event C1ItemPropertyChangedEventHandler ItemPropertyChanged
		{
			add { _itemPropertyChanged += value; }
			remove { _itemPropertyChanged -= value; }
		}

		/// <ClientSideEvent>
		/// Occurs on server side before the items are data-bound
		/// </ClientSideEvent>
		[C1Category("Category.Data")]
		[C1Description("C1NavigationList.BeforeItemDataBind")]
		public event BeforeItemDataBindEventHandler BeforeItemDataBind
		{
			add { _beforeItemDataBind += value; }
			remove { _beforeItemDataBind -= value; }
		}

		/// <ClientSideEvent>
		/// Occurs on the server side when an Item is data-bound to data in an item data source.
		/// </ClientSideEvent>
		[C1Category("Category.Data")]
		[C1Description("C1NavigationList.ItemDataBound")]
		public event ItemDataBoundEventHandler ItemDataBound
		{
			add { _itemDataBound += value; }
			remove { _itemDataBound -= value; }
		}

		internal virtual void RaiseBeforeItemDataBind(BeforeItemDataBindEventArgs eventArgs)
		{
			if (_beforeItemDataBind != null)
			{
				_beforeItemDataBind(eventArgs);
			}
		}

		internal virtual void RaiseItemDataBound(ItemDataBoundEventArgs eventArgs)
		{
			if (_itemDataBound != null)
			{
				_itemDataBound(eventArgs);
			}
		}

		internal virtual void RaiseItemInit(C1NavigationListItem item)
		{
			if (_itemInit != null)
			{
				_itemInit(item);
			}
		}


		#endregion

		#region ** hander developers

        /// <ClientSideEvent>
        /// Client-side event that is raised on item delete. The clients can cancel default behavior provided by the event and do their own implementation of it.
        /// </ClientSideEvent>
		/// <seealso cref="C1.Web.iPhone.C1NavigationList.C1NavigationListItem.Deleting"/>
		[Layout(LayoutType.Behavior)]
		[C1Category("Category.ClientSideEvents")]
		[DefaultValue("")]
		[Bindable(false)]
		[C1Description("C1NavigationList.OnClientItemDelete")]
		[Json(true, true, "")]
		[ClientSideHandlerArgs("item, cancelArgs")]
		[Editor(typeof(C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor), typeof(UITypeEditor))]
		public string OnClientItemDelete
		{
			get
			{
				if (ViewState["OnClientItemDelete"] == null)
				{
					return string.Empty;
				}
				return (string)ViewState["OnClientItemDelete"];
			}
			set
			{
				if ((string)ViewState["OnClientItemDelete"] != value)
				{
					ViewState["OnClientItemDelete"] = value;
					OnPropertyChanged("OnClientItemDelete");
				}
			}
		}

        /// <ClientSideEvent>
        /// Client-side event that is raised on multilevel item expand. The clients can get a hold of the expanded item that is about to be shown.
        /// </ClientSideEvent>
		[C1Category("Category.ClientSideEvents")]
		[DefaultValue("")]
		[Layout(LayoutType.Behavior)]
		[C1Description("C1NavigationList.OnClientExpand")]
		[Json(true, true, "")]
		[ClientSideHandlerArgs("expandedItem")]
		[Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(UITypeEditor))]
		public string OnClientExpand
		{
			get
			{
				return _expandClick;
			}
			set
			{
				_expandClick = value;
				if (_expandClick != value)
				{
					_expandClick = value;
					OnPropertyChanged("OnClientExpand");
				}
			}
		}

        /// <ClientSideEvent>
        /// Client-side event that is raised on item click. The clients can cancel default behavior provided by the event and do their own implementation of it.
        /// </ClientSideEvent>
		/// <seealso cref="C1.Web.iPhone.C1NavigationList.C1NavigationListItem.Clicking"/>
		[Layout(LayoutType.Behavior)]
		[C1Category("Category.ClientSideEvents")]
		[DefaultValue("")]
		[Bindable(false)]
		[C1Description("C1NavigationList.OnClientItemClick")]
		[Json(true, true, "")]
		[ClientSideHandlerArgs("item, domEvent")]
		[Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(UITypeEditor))]
		public string OnClientItemClick
		{
			get
			{
				if (ViewState["OnClientItemClick"] == null)
				{
					return string.Empty;
				}
				return (string)ViewState["OnClientItemClick"];
			}
			set
			{
				if ((string)ViewState["OnClientItemClick"] != value)
				{
					ViewState["OnClientItemClick"] = value;
					OnPropertyChanged("OnClientItemClick");
				}
			}
		}

        /// <ClientSideEvent>
        /// Client-side event that is raised on details image click. The clients can cancel default behavior provided by the event and do their own implementation of it.
        /// </ClientSideEvent>
		/// <seealso cref="C1.Web.iPhone.C1NavigationList.C1NavigationListItem.DetailImageClicking"/>
		[C1Category("Category.ClientSideEvents")]
		[DefaultValue("")]
		[Json(true, true, "")]
		[Layout(LayoutType.Behavior)]
		[Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(UITypeEditor))]
		[Bindable(false)]
		[ClientSideHandlerArgs("item, domEvent")]
		[C1Description("C1NavigationList.OnClientItemDetailImageClick")]
		public string OnClientItemDetailImageClick
		{
			get
			{
				if (ViewState["OnClientItemDetailImageClick"] == null)
				{
					return string.Empty;
				}
				return (string)ViewState["OnClientItemDetailImageClick"];
			}
			set
			{
				if ((string)ViewState["OnClientItemDetailImageClick"] != value)
				{
					ViewState["OnClientItemDetailImageClick"] = value;
					OnPropertyChanged("OnClientItemDetailImageClick");
				}
			}
		}


		/// <ClientSideEvent>
		/// Client-side event that is raised on item check changed. (Only for C1OptionListItem, C1NavigationListSwitchItem or C1NavigationListOptionItem)
		/// </ClientSideEvent>
		[Layout(LayoutType.Behavior)]
		[C1Category("Category.ClientSideEvents")]
		[DefaultValue("")]
		[Bindable(false)]
		[C1Description("C1NavigationList.OnClientItemCheckedChanged")]
		[Json(true, true, "")]
		[ClientSideHandlerArgs("item")]
		[Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(UITypeEditor))]
		public string OnClientItemCheckedChanged
		{
			get
			{
				if (ViewState["OnClientItemCheckedChanged"] == null)
				{
					return string.Empty;
				}
				return (string)ViewState["OnClientItemCheckedChanged"];
			}
			set
			{
				if (OnClientItemCheckedChanged != value)
				{
					ViewState["OnClientItemCheckedChanged"] = value;
					OnPropertyChanged("OnClientItemCheckedChanged");
				}
			}
		}

		#endregion

		#endregion

		#region ** methods

		/// <summary>
		/// FindControl method overrided to iterate the collection loaded from client data on POSTBACK.
		/// </summary>
		public override System.Web.UI.Control FindControl(string id)
		{
			// Children are built first, so items and template controls can be found. If the
			// naming-container lookup fails, a depth-first search by plain ID returns the first
			// match.
			EnsureChildControls();
			System.Web.UI.Control value = base.FindControl(id);
			if (value != null) return value;
			else return FindControlRecursive(id, Controls);
		}


		/// <summary>
		/// Recursive implementation of the FindControl (because the default one does not searches inside the user controls).
		/// </summary>
		private System.Web.UI.Control FindControlRecursive(string id, ControlCollection controls)
		{
			// A null collection means the search starts from this control's children.
			if (controls == null)
				controls = Controls;
			foreach (System.Web.UI.Control control in controls)
			{
				if (control.ID == id)
					return control;
				if (control.Controls.Count > 0)
				{
					System.Web.UI.Control ctl = FindControlRecursive(id, control.Controls);
					if (ctl != null) return ctl;
				}
			}
			return null;
		}
		
		/// <summary>
		/// The initialization stage throws exceptions when editing the master page in Design view, unless we check here for the Designer
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			// Setting RequiresDataBinding makes binding happen in the normal page lifecycle. In
			// design mode it is not set.
			base.OnInit(e);
			if (!this.IsDesignMode)
				if (!String.IsNullOrEmpty(DataSourceID) || DataSource != null)
					{
						RequiresDataBinding = true;
					}
		}
		/// <summary>
		/// Creates the child controls.
		/// </summary>
		protected override void EnsureChildControls()
		{
			// The base call builds the children once. The dirty check rebuilds them again when
			// ExpandedItemPath or ActiveUpdatePanelIndex changed after that first build.
			// Exceptions from the rebuild are swallowed.
			base.EnsureChildControls();
			if (_dirty)
			{
				try
				{
					CreateChildControls();
				}
				catch (Exception)
				{
				}
			}
		}


		/// <summary>
		/// Creates the child controls.
		/// </summary>
		protected override void CreateChildControls()
		{
			base.CreateChildControls();
			
			if (_dirty)
				CreateChildControlsFromItems(false);
		}



		/// <summary>
		/// The active update panel index (used on postback in order to preserve control loaded
		/// on previous callback).
		/// </summary>
		[Json(true)]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int ActiveUpdatePanelIndex
		{
			get
			{
				if (ViewState["ActiveUpdatePanelIndex"] != null) { return (int)ViewState["ActiveUpdatePanelIndex"]; }
				return 0;
			}
			set
			{
				if (ActiveUpdatePanelIndex != value)
				{
					ViewState["ActiveUpdatePanelIndex"] = value;
					// A new active panel forces the child tree to be rebuilt on the next
					// EnsureChildControls.
					_dirty = true;
				}
			}
		}


		/// <summary>
		/// Total number of update panels (used for callbacks). 
		/// The control will recreate sublists in this number of update panels depending on the
		/// number of expanded levels.
		/// The last one will be active and be updated after the callback.
		/// </summary>
		[Json(true)]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int UpdatePanelsCount
		{
			get
			{
				if (ViewState["UpdatePanelsCount"] != null) { return (int)ViewState["UpdatePanelsCount"]; }
				return 10;
			}
			set
			{
				ViewState["UpdatePanelsCount"] = value;
			}
		}

		/// <summary>
		/// The collection of paths of where update panels should be created.
		/// </summary>
		[Json(true)]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] UpdatePanelsPaths
		{
			get
			{
				string[] pathes = ViewState["UpdatePanelsPaths"] as string[];
				if (pathes == null)
				{
					// On first read, UpdatePanelsCount empty paths are created and stored. A later
					// change to UpdatePanelsCount does not resize this array.
					pathes = new string[UpdatePanelsCount];
					for (int i = 0; i < pathes.Length; i++)
					{
						pathes[i] = "";
					}
					ViewState["UpdatePanelsPaths"] = pathes;
				}
				return pathes;
			}
			set
			{
				ViewState["UpdatePanelsPaths"] = value;
			}
		}

		/// <summary>
		/// Creates the child controls from items.
		/// </summary>
		protected virtual void CreateChildControlsFromItems(bool dataBinding)
		{
			// The dirty flag is cleared before Controls is touched, because the Controls getter
			// calls EnsureChildControls, which comes back here while the flag is still set.
			// Clearing it first stops that recursion.
			_dirty = false;
			this.Controls.Clear();
			LoadPostBackTarget();
			if (!LoadOnDemand || IsDesignMode)
			{
				// With scripts disabled, only the one container for the expanded path is rendered.
				// A path that does not resolve to an item falls back to the root list.
				if (Common.IsJavascriptDisabled)
				{
					// we want only one container to be expanded/active at any moment
					string expandedItemPath = this.ExpandedItemPath;

					int level = 0;
					IC1NavigationListItemCollectionOwner owner = FindItemOrRootByPath(expandedItemPath);
					
					if (owner != null)
					{
						if (owner is C1NavigationListItem) {
							level = ((C1NavigationListItem)owner).Level + 1;
						}
						else
						{
							expandedItemPath = this.Path;
							owner = this;
						}

					}
					else
					{
						expandedItemPath = this.Path;
						owner = this;
					}

					ContainerPanel cp = new ContainerPanel(expandedItemPath);
					cp.Controls.Add(CreateSubList(owner, level, this, dataBinding));
					Controls.Add(cp);
				}
				else
				{
					// With scripts enabled and on-demand loading off, the root panel and one panel
					// for every item with children are all rendered up front, so the client can
					// show and hide them without a server request.
					ContainerPanel cp = new ContainerPanel(this.Path);
					cp.Controls.Add(CreateSubList(this, 0, this, dataBinding));
					Controls.Add(cp);
					if (!IsDesignMode)
					{	
						for (int i = 0; i < Items.Count; i++)
						{
							CreateChildContainerPanels(Items[i], 1, dataBinding);
						}
					}
				}
			}
			else  // _loadOnDemand == true
			{
				// In load-on-demand mode the active panel slot records the currently expanded
				// path. UpdatePanelsPaths must have at least UpdatePanelsCount entries for this
				// indexing and the loop below.
				this.UpdatePanelsPaths[ActiveUpdatePanelIndex] = this.ExpandedItemPath;
				if (_updPanels == null)
				{
					_updPanels = new UpdatableContainerPanel[UpdatePanelsCount];
				}

				for (int i = 0; i < UpdatePanelsCount; i++)
				{
					UpdatableContainerPanel panel = new UpdatableContainerPanel(this.UpdatePanelsPaths[i]);
					// Panels are recreated on every build with the fixed IDs
					// UpdatePanel0..UpdatePanel(n-1). This keeps their IDs, and the partial-update
					// targets, the same across requests.
					panel.ID = "UpdatePanel" + i;
					panel.RenderMode = UpdatePanelRenderMode.Block;
					// With Conditional mode, only the panel that has Update called on it is
					// refreshed in a partial postback.
					panel.UpdateMode = UpdatePanelUpdateMode.Conditional;
					_updPanels[i] = panel;
				}

				UpdatableContainerPanel updatePanel = _updPanels[ActiveUpdatePanelIndex];

				string itemPath = this.UpdatePanelsPaths[ActiveUpdatePanelIndex];
				IC1NavigationListItemCollectionOwner owner = FindItemOrRootByPath(itemPath);
				// If the stored path no longer resolves, the method returns before any panel is
				// added, and the control renders no lists.
				if (owner == null)
				{
					return;
				}
				if (owner != null)
				{
					// The root list builds its sublist at level 0. An expanded item's children sit
					// one level below it, and the level decides which template applies.
					int lvl = owner is C1NavigationList ? 0 : ((C1NavigationListItem)owner).Level + 1;
					SubList subl = CreateSubList(owner, lvl, this, dataBinding);
					updatePanel.ContentTemplateContainer.Controls.Add(subl);
				}

				for (int i = 0; i < UpdatePanelsCount; i++)
				{
					this.Controls.Add(_updPanels[i]);
				}
					updatePanel.Update();
					// The client is told to refresh the active panel's items only during an
					// asynchronous postback. The instruction goes out with the other pending
					// scripts in OnPreRender.
					if (CurrentScriptManager.IsInAsyncPostBack)
					{
						RegisterPendingScript(this, "UPDATE_ACTIVE_PANEL_ITEMS");
					}
			}
		}

		private void RegisterPendingScript(C1NavigationList lst, string scriptToRegister)
		{
			_controlsInAsyncRequest.Add(scriptToRegister);
		}

		/// <summary>
		/// Creates all container <see cref="C1.Web.iPhone.Panel"/>s for the specified <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListItem"/> (used to expand / hide lists).
		/// </summary>
		protected void CreateChildContainerPanels(C1NavigationListItem item, int level, bool dataBinding)
		{
			// no need for the C1NavigationListGroupItem
			if (IsDesignMode)
				return;
			// Group items get no container of their own; their children are visited for containers
			// instead. Other items get a container only when they have children.
			if (item is C1NavigationListGroupItem)
			{
				for (int i = 0; i < item.Items.Count; i++)
				{
					CreateChildContainerPanels(item.Items[i], ++level, dataBinding);
				}
			}
			else
			{
				if (item.Items.Count > 0)
				{
					ContainerPanel cp = new ContainerPanel(item.Path);
					cp.Controls.Add(CreateSubList(item, ++level, this, dataBinding));
					Controls.Add(cp);
					for (int i = 0; i < item.Items.Count; i++)
					{
						CreateChildContainerPanels(item.Items[i], ++level, dataBinding);
					}
				}
			}
		}

		/// <summary>
		/// Builds one SubList holding the owner's items. A group item gets a nested SubList at the
		/// same level, so grouping does not add depth.
		/// </summary>
		private SubList CreateSubList(IC1NavigationListItemCollectionOwner owner, int level, C1NavigationList list, bool dataBinding)
		{
			SubList sub = new SubList(owner, this);
			C1NavigationListItemCollection col = owner.Items;
			for (int i = 0; i < col.Count; i++)
			{
				C1NavigationListItem itm = col[i];
				// ItemInit is raised before the template is applied, so a handler can still set or
				// recreate the item's template. This matters for items loaded on demand.
				RaiseItemInit(itm);
				InstantiateTemplate(itm, level, dataBinding);
				sub.Controls.Add(itm);
				if (itm is C1NavigationListGroupItem)
				{
					SubList itmSub = CreateSubList(itm, level, this, dataBinding);
					// Earlier SubLists are removed first, so rebuilding the tree does not stack
					// duplicate sublists inside the group item.
					RemoveSubLists(itm.Controls);
					itm.Controls.Add(itmSub);
				}
			}

			return sub;
		}

		private void RemoveSubLists(ControlCollection cc)
		{
			if (cc != null)
			{
				// The loop runs backwards so that RemoveAt does not shift the indexes still to be
				// visited.
				for (int i = cc.Count - 1; i >= 0; i--)
				{
					if (cc[i] is SubList)
					{
						cc.RemoveAt(i);
					}
				}
			}
		}

		/// <summary>
		/// Template lookup order is: the item's own Template, then TopItemsTemplate at level 0 or
		/// ChildItemsTemplate below it, then ItemsTemplate, then the owning group's ItemsTemplate.
		/// Group items are never templated.
		/// </summary>
		private void InstantiateTemplate(C1NavigationListItem itm, int level, bool dataBinding)
		{
			if (!(itm is C1NavigationListGroupItem))
			{
				ITemplate itemTemplate = itm.Template;
				if (itemTemplate == null)
				{
					if (level == 0)
					{
						itemTemplate = TopItemsTemplate;
					}
					else { itemTemplate = ChildItemsTemplate; }
					if (itemTemplate == null)
					{
						itemTemplate = ItemsTemplate;
					}
				}

				if (itemTemplate == null)
				{
					if (itm.Owner is C1NavigationListGroupItem)
					{
						itemTemplate = ((C1NavigationListGroupItem)itm.Owner).ItemsTemplate;
					}
				}

				if (itemTemplate != null)
				{
					C1NavigationListItemTemplateContainer container = new C1NavigationListItemTemplateContainer(itm.Index, itm);
					itm.TemplateContainer = container;
					itemTemplate.InstantiateIn(container);
					// Template contents are data-bound only during a data-binding pass. On other
					// passes the template controls are created but not bound.
					if (dataBinding)
					{
						container.DataBind();
					}
					// The template controls are fresh instances on each build, so posted values
					// are copied back into them here.
					SaveTextInput(container.Controls);
				}
			}
		}

		/// <summary>
		/// Gets the child controls of this C1NavigationList control.
		/// </summary>
		public override ControlCollection Controls
		{
			get
			{
				EnsureChildControls();
				return base.Controls;
			}
		}

		/// <summary>
		/// Gets the <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListItemBindingCollection"/> used to bind items to data. 
		/// </summary>
		[C1Description("C1NavigationList.DataBindings")]
		[C1Category("Category.Data")]
		[Editor("C1.Web.iPhone.Design.UITypeEditors.C1NavigationListBindingsUITypeEditor, C1.Web.iPhone.Design.3", typeof(UITypeEditor))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[MergableProperty(false)]
		[DefaultValue(null)]
		public C1NavigationListItemBindingCollection DataBindings
		{
			get
			{
				if (_dataBindings == null)
				{
					_dataBindings = new C1NavigationListItemBindingCollection(this);
				}
				return _dataBindings;
			}
		}

		/// <summary>
		/// Binds the control to the specified data source.
		/// </summary>
		protected override void PerformDataBinding()
		{
			// Without a DataSourceID or DataSource, only the base binding runs and the existing
			// items are kept.
			base.PerformDataBinding();

			// do not bind when there is no data source
			if (!IsBoundUsingDataSourceID && DataSource == null) { return; }
			// The designer's sample data is not walked as a hierarchy. The existing items are
			// rebuilt with data binding on.
			if (!IsBoundUsingDataSourceID && DataSource.GetType().Name == "HierarchicalSampleData")
			{
				CreateChildControlsFromItems(true);
				return;
			}

			HierarchicalDataSourceView view = GetData(null);
			if (view == null)
			{
				throw new InvalidOperationException("No view returned by data source control.");
			}

			IHierarchicalEnumerable enumerable = view.Select();
			_level = 0;
			// When the first binding has depth 1, the first root node is skipped, and its children
			// become the top items at depth 1. Any other root nodes are ignored.
			if (DataBindings.Count >= 1 && DataBindings[0].Depth == 1)
			{
				// the root is preserved for the new C1NavigationListItemBindingCollection
				// look for the first item:
				object enm = null;
				foreach (object obj in enumerable)
				{
					enm = obj;
					break;
				}
				if (enm != null)
				{
					IHierarchyData data = enumerable.GetHierarchyData(enm);
					enumerable = data.GetChildren();
					_level = 1;
				}
			}


			CreateItemsFromDataSource(enumerable);
			CreateChildControlsFromItems(true);
			// Marking child controls as created keeps the base EnsureChildControls from building
			// them again.
			ChildControlsCreated = true;
		}

		/// <summary>
		/// Creates the items from data source.
		/// </summary>
		/// <param name="enumerable">The hierarchical data to create the items from.</param>
		protected virtual void CreateItemsFromDataSource(IHierarchicalEnumerable enumerable)
		{
			// Existing items are cleared on every bind. BeforeItemDataBind may cancel an item or
			// replace it, and a null replacement also skips it.
			Items.Clear();
			foreach (object enumItem in enumerable)
			{
				IHierarchyData data = enumerable.GetHierarchyData(enumItem);
				string type = data.Type;
				C1NavigationListItemBinding bndn = GetBinding(type, GetDepth());
				C1NavigationListItem item = CreateItem(data, bndn);

				BeforeItemDataBindEventArgs eventArgs = new BeforeItemDataBindEventArgs(item, data);
				RaiseBeforeItemDataBind(eventArgs);

				if (!eventArgs.Cancel && eventArgs.Item != null)
				{
					item = eventArgs.Item;
					// The item is added to the collection before it is bound.
					Items.Add(item);
					item.DataBind(bndn, enumerable, enumItem, data, GetDepth(), CheckForDefaults());

					// bind child items for first level items
					if (data.HasChildren)
					{
						IHierarchicalEnumerable children = data.GetChildren();
						if (children != null)
						{
							// Child rows are bound one level below the top items.
							item.DataBindInternal(children, 1, bndn);
						}
					}
				}
			}
		}

		/// <summary>
		/// ItemType is matched case-insensitively by substring, and the first match in the order
		/// below wins. "ButtonGroup" gives a button item, and "TextSwitch" gives a switch item.
		/// With no match, a non-empty NavigateUrl gives a link item; otherwise a plain item is
		/// created.
		/// </summary>
		internal C1NavigationListItem CreateItem(IHierarchyData data, C1NavigationListItemBinding bndn)
		{
			C1NavigationListItem item = null;
			PropertyDescriptorCollection pd = TypeDescriptor.GetProperties(data);
			string itmType = C1NavigationListItem.GetPropertyValue(data, pd, bndn, "ItemType");
			if (!string.IsNullOrEmpty(itmType))
			{
				itmType = itmType.ToLower();
				if (itmType.Contains("button")) { item = new C1NavigationListButtonItem(); }
				else if (itmType.Contains("group")) { item = new C1NavigationListGroupItem(); }
				else if (itmType.Contains("header")) { item = new C1NavigationListHeaderItem(); }
				else if (itmType.Contains("link")) { item = new C1NavigationListLinkItem(); }
				else if (itmType.Contains("option")) { item = new C1NavigationListOptionItem(); }
				else if (itmType.Contains("slider")) { item = new C1NavigationListSliderItem(); }
				else if (itmType.Contains("switch")) { item = new C1NavigationListSwitchItem(); }
				else if (itmType.Contains("text")) { item = new C1NavigationListTextItem(); }
			}

			if (item == null)
			{
				// try ot determine the type by non-empty NavigateUrl member.
				string u = C1NavigationListItem.GetPropertyValue(data, pd, bndn, "NavigateUrl");
				if (!String.IsNullOrEmpty(u) || (data is INavigateUIData && !String.IsNullOrEmpty(((INavigateUIData)data).NavigateUrl)))
				{
					item = new C1NavigationListLinkItem();
				}
			}

			if (item == null)
			{
				item = new C1NavigationListItem();
			}
			return item;
		}

		internal bool CheckForDefaults()
		{
			// Default field mapping is used only when no DataBindings are defined.
			if (_dataBindings == null) return true;
			return _dataBindings.Count == 0;
		}

		internal virtual C1NavigationListItemBinding GetBinding(string dataMember, int depth)
		{
			if (_dataBindings == null) return null;
			return _dataBindings.FindBinding(dataMember, depth);
		}

		internal int GetDepth()
		{
			return _level;
		}

		/// <summary>
		/// Fires the PagePreLoad event.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An EventArgs that contains the PagePreLoad event data.</param>
		protected override void OnPagePreLoad(object sender, EventArgs e)
		{
			base.OnPagePreLoad(sender, e);
			// The item tree is built before the page's Load stage.
			EnsureChildControls();
		}

		/// <summary>
		/// Creates the child controls and resolves page client scripts.
		/// </summary>
		/// <param name="e">An EventArgs that contains the Load event data.</param>
		protected override void OnPreRender(EventArgs e)
		{
			EnsureChildControls();
			C1.Web.iPhone.Common.ResolveClientUrls(this, Page);
			base.OnPreRender(e);
			if (!IsDesignMode)
			{
				ThemeHelper.RegisterRunTimeVisualStyle();
				C1.Web.iPhone.C1Slider.C1Slider.RenderClientScriptRegistration(ThemeHelper, this, Page);
				this.CurrentScriptManager.RegisterScriptControl<C1NavigationList>(this);
				if (Page != null)
				{
					// Both registrations make the page call LoadPostData and RaisePostBackEvent on
					// every postback, even when no form field carries this control's UniqueID.
					Page.RegisterRequiresRaiseEvent(this);
					Page.RegisterRequiresPostBack(this); 
				}

				_ajaxHelper.RegisterToCallbacks();
				// Scripts queued during the request reach the client as a JSON data item, and only
				// in an asynchronous postback.
				if (_controlsInAsyncRequest.Count > 0)
				{
					try
					{
							if (CurrentScriptManager.IsInAsyncPostBack)
							{
								CurrentScriptManager.RegisterDataItem(this, JsonHelper.ObjectToString(_controlsInAsyncRequest, this));
							}
					}
					catch (Exception) { }
				}
			}
		}

		/// <summary>
		/// Adds the attributes.
		/// </summary>
		/// <param name="writer">Writer.</param>
		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			string oldstyle = CssClass;
			// The visual-style class is added only for this write and then removed, so it does not
			// build up in CssClass across requests.
			CssClass = string.Format("{0} {1}", GetVisualStyleCssClassName(), oldstyle);
			if (!DisplayVisible && !IsDesignMode)
			{
				writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
			}
			base.AddAttributesToRender(writer);
			CssClass = oldstyle;
		}

		/// <summary>
		/// Returns or sets true if the list of items needs to be re-created
		/// </summary>
		internal bool IsPreviewDirty
		{
			get
			{
				return _dirty;
			}
			set
			{
				_dirty = value;
			}
		}

		internal void MarkPreviewAsDirty()
		{
			_dirty = true;
		}

		/// <summary>
		/// Renders the content to the HTML output page.
		/// </summary>
		/// <param name="writer">The HtmlTextWriter to render the content to.</param>
		protected override void Render(HtmlTextWriter writer)
		{
			EnsureChildControls();
			string old = CssClass;
			string typeName = GetVisualStyleCssClassName();
			typeName = typeName + "-" + NavigationListType.ToString();
			// With VisualStyle "IPhone" and type SimpleList, the rendered class is
			// "C1NavigationList_IPhone C1Control C1NavigationList
			// C1NavigationList_IPhone-SimpleList". AddAttributesToRender adds the first name on
			// top of this value.
			CssClass = "C1Control C1NavigationList " + typeName;
			Common.ResetFocusedElement(writer, IsDesignMode);
			RenderBeginTag(writer);
			RenderContents(writer);
			RenderEndTag(writer);
			CssClass = old;
			// The JSON state field and script descriptors are written only at run time with
			// scripts enabled.
			if (!IsDesignMode && !Common.IsJavascriptDisabled)
			{
				_jsHelper.RenderJsonDataField(writer);
				CurrentScriptManager.RegisterScriptDescriptors(this);
			}
			if (IsDesignMode)
			{
				ThemeHelper.RenderDesignTimeVisualStyle(writer);
			}
		}

		/// <summary>
		/// Renders the HTML opening tag to the specified.
		/// </summary>
		/// <param name="writer">The HtmlTextWriter to render the opening tag to.</param>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
			base.RenderBeginTag(writer);
        }

		/// <summary>
		/// Renders the control contents.
		/// </summary>
		/// <param name="writer">The HtmlTextWriter to render the control contents to.</param>
		protected override void RenderContents(HtmlTextWriter writer)
		{
			RenderChildren(writer);
        }
		/// <summary>
		/// Renders the control's children.
		/// </summary>
		/// <param name="writer">The HtmlTextWriter to render the control's children to.</param>
		protected override void RenderChildren(HtmlTextWriter writer)
		{
			base.RenderChildren(writer);
		}

		/// <summary>
		/// Renders the HTML enclosing tag to the specified.
		/// </summary>
		/// <param name="writer">The HtmlTextWriter to render the closing tag to.</param>
		public override void RenderEndTag(HtmlTextWriter writer)
		{
			base.RenderEndTag(writer);
		}

		/// <summary>
		/// Saves layout to specified file.
		/// </summary>
		/// <param name="filename">Layout file name.</param>
		public void SaveLayout(string filename)
		{
			C1NavigationListSerializer serializer = new C1NavigationListSerializer(this);
			serializer.SaveLayout(filename);
		}

		/// <summary>
		/// Saves layout to specified stream.
		/// </summary>
		/// <param name="stream">Stream to save layout.</param>
		public void SaveLayout(System.IO.Stream stream)
		{
			C1NavigationListSerializer serializer = new C1NavigationListSerializer(this);
			serializer.SaveLayout(stream);
		}

		/// <summary>
		/// Loads layout from specified file (loads all supported layout options).
		/// </summary>
		/// <param name="filename">Layout file name.</param>
		public void LoadLayout(string filename)
		{
			LoadLayout(filename, LayoutType.All);
		}

		/// <summary>
		/// Loads layout from specified stream (loads all supported layout options).
		/// </summary>
		/// <param name="stream">Stream to load layout from.</param>
		public void LoadLayout(System.IO.Stream stream)
		{
			LoadLayout(stream, LayoutType.All);
		}

		/// <summary>
		/// Loads layout from specified file (loads only specified options from the file).
		/// </summary>
		/// <param name="filename">Layout file name.</param>
		/// <param name="layoutTypes">Layout options to load from file.</param>
		public void LoadLayout(string filename, LayoutType layoutTypes)
		{
			C1NavigationListSerializer serializer = new C1NavigationListSerializer(this);
			serializer.LoadLayout(filename, layoutTypes);
		}

		/// <summary>
		/// Loads layout from specified stream (loads only specified options from the file).
		/// </summary>
		/// <param name="stream">Stream to load layout from.</param>
		/// <param name="layoutTypes">Layout options to load from file.</param>
		public void LoadLayout(System.IO.Stream stream, LayoutType layoutTypes)
		{
			C1NavigationListSerializer serializer = new C1NavigationListSerializer(this);
			serializer.LoadLayout(stream, layoutTypes);
		}

		/// <summary>
		/// Finds the item by ID (comparing as IDs as well as ClientIDs).
		/// </summary>
		/// <param name="itemId">The item id (should be real one, the value returned from ClientID or real value saved as C1NavigationListItem.ID).</param>
		public C1NavigationListItem FindItemByID(string itemId)
		{
			// The prefix is stripped so that both ClientIDs and plain IDs are accepted. The search
			// is depth-first in item order and returns the first match.
			itemId = StripIdPrefix(itemId);
			C1NavigationListItemCollection col = Items;
			for (int i = 0; i < col.Count; i++)
			{
				C1NavigationListItem itm = FindItemByID(itemId, col[i]);
				if (itm != null)
				{
					return itm;
				}
			}
			return null;
		}

		/// <summary>
		/// Finds the item by CommandName.
		/// </summary>
		/// <param name="commandName">The string that represents Command name of returned item (it's value of CommandName property).</param>
		public C1NavigationListItem FindItemByCommandName(string commandName)
		{
			C1NavigationListItemCollection col = Items;
			for (int i = 0; i < col.Count; i++)
			{
				C1NavigationListItem itm = FindItemByCommandName(commandName, col[i]);
				if (itm != null)
				{
					return itm;
				}
			}
			return null;
		}

		/// <summary>
		/// Finds the item by CommandArgument.
		/// </summary>
		/// <param name="commandArgument">The string that represents CommandArgument of returned item (it's value of CommandArgument property).</param>
		public C1NavigationListItem FindItemByCommandArgument(string commandArgument)
		{
			C1NavigationListItemCollection col = Items;
			for (int i = 0; i < col.Count; i++)
			{
				C1NavigationListItem itm = FindItemByCommandArgument(commandArgument, col[i]);
				if (itm != null)
				{
					return itm;
				}
			}
			return null;
		}

		private C1NavigationListItem FindItemByID(string itemId, C1NavigationListItem item)
		{
			// An item matches on either its ID or its ClientID.
			if (item.ID == itemId ||
				item.ClientID == itemId)
			{
				return item;
			}
			else if (item.Items.Count > 0)
			{
				C1NavigationListItemCollection col = item.Items;
				for (int i = 0; i < col.Count; i++)
				{
					C1NavigationListItem itm = FindItemByID(itemId, col[i]);
					if (itm != null)
					{
						return itm;
					}
				}
			}
			return null;
		}

		private C1NavigationListItem FindItemByCommandName(string commandName, C1NavigationListItem item)
		{
			if (item.CommandName == commandName)
			{
				return item;
			}
			else if (item.Items.Count > 0)
			{
				C1NavigationListItemCollection col = item.Items;
				for (int i = 0; i < col.Count; i++)
				{
					C1NavigationListItem itm = FindItemByCommandName(commandName, col[i]);
					if (itm != null)
					{
						return itm;
					}
				}
			}
			return null;
		}

		private C1NavigationListItem FindItemByCommandArgument(string commandArgument, C1NavigationListItem item)
		{
			if (item.CommandArgument == commandArgument)
			{
				return item;
			}
			else if (item.Items.Count > 0)
			{
				C1NavigationListItemCollection col = item.Items;
				for (int i = 0; i < col.Count; i++)
				{
					C1NavigationListItem itm = FindItemByCommandArgument(commandArgument, col[i]);
					if (itm != null)
					{
						return itm;
					}
				}
			}
			return null;
		}


		/// <summary>
		/// Renders the control's style sheet during design time (to the design-time HTML markup).
		/// </summary>
		public override void RenderDesignTimeStyleSheets(HtmlTextWriter writer)
		{
			if (!IsDesignMode) { return; }
			string resourceUrl = "C1.Web.iPhone.C1NavigationList.Resources.C1NavigationList.css";
			ThemeHelper.RenderDesignTimeStyleSheet(writer, resourceUrl, true);
		}

		/// <summary>
		/// Renders the control's style sheet during run time (this control puts the stylesheet into Header).
		/// </summary>
		public override void RegisterRunTimeStyleSheets()
		{
			// The web resource URL is written into page markup, so its "&t" query separator is
			// HTML-encoded.
			string styleUri = this.Page.ClientScript.GetWebResourceUrl(Common.GetC1WebiPhoneControlType(this), "C1.Web.iPhone.C1NavigationList.Resources.C1NavigationList.css").Replace("&t", "&amp;t");
			ThemeHelper.RegisterRunTimeStyleSheet(styleUri, "c1navlist_css_common");
		}

		/// <summary>
		/// Returns the visual style name of this C1.Web.iPhone.C1NavigationList.C1NavigationList control.
		/// </summary>
		/// <returns>The visual style name of this C1.Web.iPhone.C1NavigationList.C1NavigationList control.</returns>
		protected virtual string GetVisualStyleCssClassName()
		{
			// An empty VisualStyle gives no class name; Render then emits "-SimpleList" for a
			// SimpleList.
			if (this.VisualStyle != string.Empty)
				return string.Format("C1NavigationList_{0}", VisualStyle);
			else
				return "";
		}

		/// <summary>
		/// A function used by the infrastructure to get the ScriptDescriptors for this control.
		/// </summary>
		/// <returns>The descriptors.</returns>
		protected override List<System.Web.UI.ScriptDescriptor> GetScriptDescriptors()
		{
			List<System.Web.UI.ScriptDescriptor> descriptors = new List<System.Web.UI.ScriptDescriptor>();
			ScriptControlDescriptor descriptor = new ScriptControlDescriptor("C1.Web.iPhone.C1NavigationList.C1NavigationList", ClientID);
			descriptors.Add(descriptor);
			return descriptors;
		}

		/// <summary>
		/// A function used by the infrastructure to get the ScriptReferences for this control.
		/// </summary>
		/// <returns>The references.</returns>
		protected override List<ScriptReference> GetScriptReferences()
		{
			List<ScriptReference> referenceList = base.GetScriptReferences();
			referenceList.AddRange(GetControlScriptReferences());
			return referenceList;
		}

		/// <summary>
		/// Returns the list of script references. Usage of this static method allows to identify what scripts will be used by the control.
		/// </summary>
		/// <returns>An array of ScriptReference objects.</returns>
		public static List<ScriptReference> GetControlScriptReferences()
		{
			// Framework scripts come first, then this control's script, then the slider and
			// viewport scripts.
			List<ScriptReference> referenceList = new List<ScriptReference>();

			referenceList.AddRange(FrameworkStringConstants.GetPSReferences());
			const string resourceUrl = "C1.Web.iPhone.C1NavigationList.Resources.C1NavigationListClient.js";
			ScriptReference reference = new ScriptReference(resourceUrl, "C1.Web.iPhone.4");
			referenceList.Add(reference);

			referenceList.AddRange(C1.Web.iPhone.C1Slider.C1Slider.GetControlScriptReferences());
			referenceList.AddRange(C1ViewPort.C1ViewPort.GetControlScriptReferences());
			return referenceList;
		}

		/// <summary>
		/// Gets the sub list of this control.
		/// </summary>
		[Browsable(false)]
		public SubList SubList
		{
			get
			{
				return _subList;
			}
		}

		/// <summary>
		/// Aligns the server collection with the client's list of ClientIDs. When the server has
		/// extra items, it removes items at each position until the ClientIDs match, then trims the
		/// tail. When it has too few, it inserts items built from the client data wherever the
		/// ClientIDs differ. If the counts still differ afterwards, it returns false.
		/// </summary>
		private bool SynchronizeCollectionWithClientIds(C1NavigationListItemCollection items, ArrayList clientIds)
		{
			bool dirty = false;
			if (items.Count > clientIds.Count)
			{
				for (int i = 0; i < clientIds.Count; i++)
				{
					Hashtable item = (Hashtable)clientIds[i];
					string clid = "-";
					if (items.Count > i)
					{
						clid = items[i].ClientID;
					}
					string itemClid = (string)item["ClientID"];
					while (clid != itemClid && items.Count > i)
					{
						items.RemoveAt(i);
						if (items.Count > i)
						{
							clid = items[i].ClientID;
						}
					}
				}
				while (items.Count > clientIds.Count)
				{
					items.RemoveAt(items.Count - 1);
				}
			}
			if (items.Count < clientIds.Count)
			{
				for (int i = 0; i < clientIds.Count; i++)
				{
					Hashtable item = (Hashtable)clientIds[i];
					string clid = "-";
					if (items.Count > i)
					{
						clid = items[i].ClientID;
					}
					string itemClid = (string)item["ClientID"];
					if (clid != itemClid)
					{
						C1NavigationListItem itmRef = CreateItemFromJsonData(item);
						items.Insert(i, itmRef);
					}
				}

				while (items.Count > clientIds.Count)
				{
					items.RemoveAt(items.Count - 1);
				}
			}
			if (items.Count != clientIds.Count)
			{
				return false;
			}
			return dirty;
		}

		protected virtual C1NavigationListItem CreateItemFromJsonData(Hashtable jsonItem)
		{
			// Items created from client data are always the base item type. The client hashtable
			// supplies only their properties.
			C1NavigationListItem itm = new C1NavigationListItem();
			itm.LoadPropertiesFromClientData(jsonItem);
			return itm;
		}

		/// <summary>
		/// Loads the post data.
		/// </summary>
		/// <param name="postDataKey">The post data key.</param>
		/// <param name="postCollection">The post collection.</param>
		public override bool LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			// The posted collection is kept for SaveTextInput, which runs later when templates are
			// instantiated.
			_postcollection = postCollection;
			return base.LoadPostData(postDataKey,postCollection);
		}

		/// <summary>
		/// Saves input data entered by the user.
		/// </summary>
		private void SaveTextInput(ControlCollection col)
		{
			// Posted values are looked up by UniqueID and applied only when non-empty, and only to
			// direct children of the container. A checkbox is set only when "on" was posted; an
			// absent value does not clear it. If LoadPostData has not run yet, nothing is
			// restored.
			if (_postcollection != null)
			{
				for (int i = 0; i < col.Count; i++)
				{
					try
					{
						if (!string.IsNullOrEmpty(col[i].UniqueID))
						{
							if (col[i] is System.Web.UI.WebControls.TextBox)
							{
								string val = _postcollection[col[i].UniqueID];
								if (!string.IsNullOrEmpty(val))
								{
									((System.Web.UI.WebControls.TextBox)col[i]).Text = val;
								}
							}
							else if (col[i] is System.Web.UI.WebControls.DropDownList)
							{
								string val = _postcollection[col[i].UniqueID];
								if (!string.IsNullOrEmpty(val))
								{
									((System.Web.UI.WebControls.DropDownList)col[i]).Text = val;
								}
							}
							else if (col[i] is System.Web.UI.WebControls.CheckBox)
							{
								string val = _postcollection[col[i].UniqueID];
								if (!string.IsNullOrEmpty(val) && val == "on")
								{
									((System.Web.UI.WebControls.CheckBox)col[i]).Checked = true;
								}
							}
						}
					}
					catch (Exception) { }
				}
			}
		}

        /// <summary>
        /// A function used by the infrastructure to load property from client data into the control.
        /// </summary>
        /// <param name="propertyName">Property name received from client (as key in the *.SET_client_property_value construct).</param>
        /// <param name="value">The value of the property to assign.</param>
		protected override void LoadPropertyFromClientData(string propertyName, object value)
		{
			// A name of the form "item:<path>:<Property>" is routed to that item, for example
			// "item:r_0_1:Text". A malformed name or a path that does not resolve is ignored. If
			// the path resolves to the root list, the stripped property name falls through to the
			// list's own properties.
			if (value != null)
			{
				C1NavigationListItem itm = null;
				if (propertyName.StartsWith("item:"))
				{
					propertyName = propertyName.Substring("item:".Length);
					int clnIndex = propertyName.IndexOf(":");
					if (clnIndex == -1)
					{
						// malformed property name:
						return;
					}
					string clid = propertyName.Substring(0, clnIndex);
					propertyName = propertyName.Substring(clid.Length + 1);
					IC1NavigationListItemCollectionOwner target = FindItemOrRootByPath(clid);
					if (target == null)
					{
						return;
					}
					itm = target as C1NavigationListItem;
					if (itm != null)
					{
						Hashtable itemProps = new Hashtable();
						itemProps[propertyName] = value;
						itm.LoadPropertiesFromClientData(itemProps);
						return;
					}
				}
				if (itm == null)
				{
					switch (propertyName)
					{
						case "ActiveUpdatePanelIndex":
							{
								int panelIndex = SafeConvert.ToInt32(value);
								// The panel index is accepted only when it is within both
								// UpdatePanelsCount and the stored paths array. An out-of-range
								// value leaves the current index in place.
								if (panelIndex >= 0 && panelIndex < UpdatePanelsCount && panelIndex < UpdatePanelsPaths.Length)
								{
									ActiveUpdatePanelIndex = panelIndex;
								}
							}
							break;
						case "ExpandedItemPath":
							ExpandedItemPath = SafeConvert.ToString(value);
							break;
						case "AllowEdit":
							AllowEdit = SafeConvert.ToBoolean(value);
							break;
						case "Enabled":
							Enabled = SafeConvert.ToBoolean(value);
							break;
						case "DisplayVisible":
							DisplayVisible = SafeConvert.ToBoolean(value);
							break;
						case "LoadOnDemand":
							LoadOnDemand = SafeConvert.ToBoolean(value);
							break;
						case "NavigationListType":
							// The client sends the list type as its integer value.
							NavigationListType = (C1NavigationListType)SafeConvert.ToInt32(value);
							break;
						case "Text":
							Text = SafeConvert.ToString(value);
							break;
						case "TrackedItemsState":
							{
								// Each key is an item path, and its value holds that item's
								// client-side state.
								_trackedTemplateItemsState = value as Hashtable;
								if (_trackedTemplateItemsState != null)
								{
									foreach (DictionaryEntry entry in _trackedTemplateItemsState)
									{
										string key = (string)entry.Key;
										Hashtable itemState = (Hashtable)entry.Value;
										C1NavigationListItem item = FindItemOrRootByPath(key) as C1NavigationListItem;
										if (item != null)
										{
											item.LoadPropertiesFromClientData(itemState);
										}
									}
								}
							}
							break;


					}
				}
			}
			// The base class is reached only for list-level names; item-level properties return
			// above.
			base.LoadPropertyFromClientData(propertyName, value);

		}

        /// <summary>
        /// A function used by the infrastructure to load property from client data into the control.
        /// </summary>
        /// <param name="eventName">Event name received from client (as key in the *.DO_client_event construct).</param>
		protected override bool LoadEventFromClientData(string eventName)
		{
			// Client events are only queued here and are raised in RaiseLoadedEvents. Without the
			// "item:" prefix, both ids stay "", and the root path is then used when the event
			// resolves.
			string clid = "";
			string itemCollId = "";

			if (eventName.StartsWith("item:"))
			{
				eventName = eventName.Substring("item:".Length);
				int clnIndex = eventName.IndexOf(":");
				if (clnIndex == -1)
				{
					// malformed property name:
					return false;
				}
				ParseItemName(eventName, out eventName, out clid, out itemCollId);
			}

			switch (eventName)
			{
				case "ItemDelete":
					this._listDeleteItems.Add(new KeyValuePair<string, string>(clid, itemCollId));
					return true;
				case "Click":
					_listItemClicks.Add(new KeyValuePair<string, string>(clid, itemCollId));
					return true;
				case "ItemCheckedChanged":
				// "CheckedChanged" is accepted as a second name for the same event.
				case "CheckedChanged":
					_listItemCheckedChanged.Add(new KeyValuePair<string, string>(clid, itemCollId));
					return true;
			}
			// no events with args are accepted
			return false;
		}

		/// <summary>
		/// Expanded list
		/// </summary>
		[Browsable(false)]
		[Json(true)]
		[DefaultValue("r")]
		[C1Description("C1NavigationList.ExpandedItemPath")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ExpandedItemPath
		{
			get
			{
				// An unset path means the root list, "r".
				return (string)ViewState["ExpandedItemPath"] ?? "r";
			}
			set
			{
				if (ExpandedItemPath != value)
				{
					ViewState["ExpandedItemPath"] = value;
					OnPropertyChanged("ExpandedItemPath");
					// A new path forces the child tree to be rebuilt.
					_dirty = true;
				}
			}
		}

		internal void LoadPostBackTarget()
		{
			if (Common.IsJavascriptDisabled)
			{
				// Without scripts, the path to expand arrives as the request parameter
				// "<ID>_PathToExpand". An empty value keeps the current path.
				string pathToExpandKey = this.ID + "_PathToExpand";
				string pathToExpand = this.Page.Request.Params[pathToExpandKey];
				if (!string.IsNullOrEmpty(pathToExpand))
				{
					ExpandedItemPath = pathToExpand;
				}
			}

		}

		/// <summary>
		/// Raises loaded events
		/// </summary>
		protected override void RaiseLoadedEvents()
		{
			// Events queued during post-data loading are raised only after data binding, so the
			// item paths resolve against the bound tree. The order is clicks, then checked
			// changes, then deletes.
			EnsureDataBound();
			int i;
			for (i = 0; i < _listItemClicks.Count; i++)
			{
				KeyValuePair<string, string> pair = _listItemClicks[i];
				C1NavigationListItem itm = GetIteItmFromID(pair) as C1NavigationListItem;
				if (itm != null)
				{
					if (_onClick != null)
					{
						_onClick(this, new C1NavigationListBaseEventArgs(itm));
					}
					itm.RaiseClickedEvent(this);
					// setting the expanded item path when required
					if (itm.Items.Count > 0 && ! (itm is C1NavigationListGroupItem))
					{
						// Queues a client instruction to expand a clicked item that has children.
						// Group items are excluded because they render their children inline. The
						// instruction is sent to the client in OnPreRender.
						RegisterPendingScript(this, "TRY_EXPAND_CLICKED_ITEM_" + itm.Path);
					}
				}
			}

			for (i = 0; i < _listItemCheckedChanged.Count; i++)
			{
				KeyValuePair<string, string> pair = _listItemCheckedChanged[i];
				C1NavigationListItem itm = GetIteItmFromID(pair) as C1NavigationListItem;
				if (itm != null)
				{
					if (_onCheckedChanged != null)
					{
						_onCheckedChanged(this, new C1NavigationListBaseEventArgs(itm));
					}
					if (itm is C1NavigationListOptionItem)
					{
						((C1NavigationListOptionItem)itm).UpdateState(this);
					}
					else if (itm is C1NavigationListSwitchItem)
					{
						((C1NavigationListSwitchItem)itm).UpdateState(this);
					}
				}
			}

			// Every item to delete is resolved before any is removed. Paths are index based, so
			// removing one item first would shift its siblings and make later paths point at the
			// wrong item.
			List<C1NavigationListItem> itmsToDel = new List<C1NavigationListItem>();
			for (i = 0; i < _listDeleteItems.Count; i++)
			{
				KeyValuePair<string, string> pair = _listDeleteItems[i];
				C1NavigationListItem itmb = GetIteItmFromID(pair) as C1NavigationListItem;
				if (itmb != null)
				{
					itmsToDel.Add(itmb);
				}
			}

			for (i = 0; i < itmsToDel.Count; i++)
			{
				C1NavigationListItem itm = itmsToDel[i];
				if (_itemDelete != null)
				{
					_itemDelete(itm, new ItemDeleteEventArgs(itm));
				}
				// The ItemDelete handler runs before the item leaves its owner's collection, so
				// the handler still sees it in place.
				itm.Owner.Items.Remove(itm);
			}

			// The queues are replaced so each client event is raised only once per request.
			_listItemClicks = new List<KeyValuePair<string, string>>();
			_listDeleteItems = new List<KeyValuePair<string, string>>();
			_listItemCheckedChanged = new List<KeyValuePair<string, string>>();
		}


		/// <summary>
		/// Hidden property that holds state settings of templated tracked items.
		/// The settings
		/// are saved to and loaded from this property.
		/// </summary>
		[Browsable(false)]
		[Json(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Hashtable TrackedItemsState
		{
			get
			{
				// A new table is built on each read, and it holds only the keys that still resolve
				// to an item or the root.
				Hashtable ht = new Hashtable();
				if (_trackedTemplateItemsState != null)
				{
					foreach (DictionaryEntry entry in _trackedTemplateItemsState)
					{
						IC1NavigationListItemCollectionOwner itm = FindItemOrRootByPath((string)entry.Key) as IC1NavigationListItemCollectionOwner;
						if (itm != null)
						{
							ht[entry.Key] = itm;
						}
					}
				}
				return ht;
			}
		}

		string IUrlResolutionService.ResolveClientUrl(string relativeUrl)
		{
			return ResolveClientUrlInternal(relativeUrl);
		}

		internal string ResolveClientUrlInternal(string url)
		{
			return C1.Web.iPhone.Common.ResolveUrl(this, Page, url);
		}

		#region ** ViewState
		/// <summary>
		/// Tracks view state changes.
		/// </summary>
		protected override void TrackViewState()
		{
			// Reading Items and ItemDefaults creates them if needed, so both start tracking state
			// from this point.
			base.TrackViewState();
			((IStateManager)Items).TrackViewState();
			((IStateManager)ItemDefaults).TrackViewState();
		}

		/// <summary>
		/// Saves control view state.
		/// </summary>
		protected override object SaveViewState()
		{
			// Slot order must match LoadViewState: 0 is the base state, 1 the items, 2 the item
			// defaults. Items are saved only when TrackItemsStructure is on.
			Object[] states = new Object[3];
			states[0] = base.SaveViewState();
			bool notEmpty = states[0] != null;
			if (TrackItemsStructure)
			{
				states[1] = ((IStateManager)Items).SaveViewState();
			}
			if (_itemDefaults != null)
			{
				states[2] = ((IStateManager)_itemDefaults).SaveViewState();
			}
			return (notEmpty || states[1] != null)
				? states
				: null;
		}
		/// <summary>
		/// Loads control view state.
		/// </summary>
		protected override void LoadViewState(object state)
		{
			if (state != null)
			{
				Object[] states = (Object[])state;
				if (states[0] != null)
				{
					base.LoadViewState(states[0]);
				}
				if (states[1] != null)
				{
					((IStateManager)Items).LoadViewState(states[1]);
				}
				if (states[2] != null)
				{
					((IStateManager)ItemDefaults).LoadViewState(states[2]);
				}
			}
		}
		#endregion

		#region ** iPhone WebApplication properties


		/// <summary>
		/// The URL of the home screen image used to represent a Web application.
		/// </summary>
		[DefaultValue("cres:HomeScreenIcon.png")]
		[C1Description("C1ViewPort.HomeScreenImageUrl")]
		[UrlProperty]
		[Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(UITypeEditor))]
		[Layout(LayoutType.Misc)]
		[C1Category("Category.WebApplication")]
		public virtual string HomeScreenImageUrl
		{
			get
			{
				if (ViewState["HomeScreenImageUrl"] != null) { return (string)ViewState["HomeScreenImageUrl"]; }
				return "cres:HomeScreenIcon.png";
			}
			set
			{
				if (HomeScreenImageUrl != value)
				{
					ViewState["HomeScreenImageUrl"] = value;
					OnPropertyChanged("HomeScreenImageUrl");
				}
			}
		}

		/// <summary>
		/// The URL of an image to be displayed while the page is loading into browser memory.
		/// </summary>
		[C1Description("C1ViewPort.StartupImageUrl")]
		[UrlProperty]
		[Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(UITypeEditor))]
		[DefaultValue("cres:StartupImage.png")]
		[Layout(LayoutType.Misc)]
		[C1Category("Category.WebApplication")]
		public virtual string StartupImageUrl
		{
			get
			{
				if (ViewState["StartupImageUrl"] != null) { return (string)ViewState["StartupImageUrl"]; }
				return "cres:StartupImage.png";
			}
			set
			{
				if (StartupImageUrl != value)
				{
					ViewState["StartupImageUrl"] = value;
					OnPropertyChanged("StartupImageUrl");
				}
			}
		}


		/// <summary>
		/// A value indicating whether the application opens in full screen mode.
		/// </summary>
		[C1Description("C1ViewPort.FullScreenCapable")]
		[Layout(LayoutType.Misc)]
		[DefaultValue(false)]
		[C1Category("Category.WebApplication")]
		public virtual bool FullScreenCapable
		{
			get
			{
				return ViewState["FullScreenCapable"] != null && (bool)ViewState["FullScreenCapable"];
			}
			set
			{
				if (FullScreenCapable != value)
				{
					ViewState["FullScreenCapable"] = value;
					OnPropertyChanged("FullScreenCapable");
				}
			}
		}

		/// <summary>
		/// The visual style of the status bar (time, battery, and network information) that is displayed when the application is launched in full-screen mode.
		/// </summary>
		/// <seealso cref="C1.Web.iPhone.StatusBarStyle"/>
		/// <seealso cref="FullScreenCapable"/>
		[C1Description("C1ViewPort.StatusBarStyle")]
		[Layout(LayoutType.Misc)]
		[DefaultValue(StatusBarStyle.Standard)]
		[Json(true, true, StatusBarStyle.Standard)]
		[C1Category("Category.WebApplication")]
		public StatusBarStyle StatusBarStyle
		{
			get
			{
				if (ViewState["StatusBarStyle"] != null) { return (StatusBarStyle)ViewState["StatusBarStyle"]; }
				return StatusBarStyle.Standard;
			}
			set
			{
				if (StatusBarStyle != value)
				{
					ViewState["StatusBarStyle"] = value;
					OnPropertyChanged("StatusBarStyle");
				}
			}
		}


		#endregion

		#region ** utils
		internal static C1NavigationListItem CreateC1NavigationListItem(string itmType)
		{
			// Only exact type names are recognised; any other name gives a plain item.
			switch (itmType)
			{ 
				case "C1NavigationListButtonItem":
					return new C1NavigationListButtonItem();
				case "C1NavigationListGroupItem":
					return new C1NavigationListGroupItem();
				case "C1NavigationListHeaderItem":
					return new C1NavigationListHeaderItem();
				case "C1NavigationListInputItem":
					return new C1NavigationListInputItem();
				case "C1NavigationListLinkItem":
					return new C1NavigationListLinkItem();
				case "C1NavigationListOptionItem":
					return new C1NavigationListOptionItem();
				case "C1NavigationListOptionListItem":
					return new C1NavigationListOptionListItem();
				case "C1NavigationListSliderItem":
					return new C1NavigationListSliderItem();
				case "C1NavigationListSwitchItem":
					return new C1NavigationListSwitchItem();
				case "C1NavigationListTextItem":
					return new C1NavigationListTextItem();
				case "C1NavigationListItem":
					return new C1NavigationListItem();
				default:
					return new C1NavigationListItem();
			}
		}


		/// <summary>
		/// A "__d_" separator splits the input into path and client id. Without it, the text after
		/// "|" is used as the client id and the whole input is passed as the path key. Any
		/// exception, including one from a null input, is caught, and the method returns null.
		/// </summary>
		IC1NavigationListItemCollectionOwner FindItemOrRootByPath(string itmID)
		{
			try
			{
				string[] splItems;
				if (itmID.IndexOf("__d_") != -1)
				{
					string[] itmIDs = itmID.Split(new string[] { "__d_" }, StringSplitOptions.RemoveEmptyEntries);
					var val = GetIteItmFromID(
						new KeyValuePair<string, string>(
							itmIDs[0], itmIDs.Length > 1 ? itmIDs[1] : "")) as IC1NavigationListItemCollectionOwner;
					return val;
				}
				else 
				{
					splItems = itmID.Split(new char[] { '|' });
					var val = GetIteItmFromID(
						new KeyValuePair<string, string>(
							itmID, splItems.Length > 1 ? splItems[1] : "")) as IC1NavigationListItemCollectionOwner;
					return val;
				}
			}
			catch(Exception ex)
			{
				Debug.WriteLine(ex.Message);
			}
			return null;
		}


		/// <summary>
		/// Resolves an item from a (path, client id) pair. A non-empty client id is tried first,
		/// and its match is accepted only if ValidatePath agrees with the path. Otherwise the path
		/// is walked as child indexes from the root: "r_1_0" gives Items[1].Items[0], "r" gives the
		/// list itself, and an index past the end gives null.
		/// </summary>
		private IC1NavigationListItemCollectionOwner GetIteItmFromID(KeyValuePair<string, string> pair)
		{
			string path = pair.Value;
			if (!string.IsNullOrEmpty(path))
			{
				path = StripIdPrefix(path);
				IC1NavigationListItemCollectionOwner itm = FindItemByID(path);
				if (itm != null && ValidatePath(pair.Key, itm.Path))
				{
					return itm;
				}
			}
			string ppath = pair.Key;
			if (ppath == "r") return this;
			if (ppath.StartsWith("r_")) { ppath = ppath.Substring(2); }
			string[] paths = ppath.Split('_');
			IC1NavigationListItemCollectionOwner owner = this;
			for (int i = 0; i < paths.Length; i++)
			{
				int index = SafeConvert.ToInt32(paths[i]);
				if (owner.Items.Count >= 0 && index < owner.Items.Count)
				{
					owner = owner.Items[index];
				}
				else
				{
					return null;
				}
			}
			return owner;
		}

		/// <summary>
		/// Two paths match when neither has an underscore, or when both have their last underscore
		/// at the same position and agree up to it. That means the same parent, with only the last
		/// index allowed to differ. "r_1_3" and "r_1_0" match. "r_10_3" and "r_1_3" do not, because
		/// the last underscores are at positions 4 and 3.
		/// </summary>
		private bool ValidatePath(string pair1, string path)
		{
			if (pair1.IndexOf("_") == -1 && path.IndexOf("_") == -1) 
			{ return true; }
			if (pair1.LastIndexOf("_") == path.LastIndexOf("_"))
			{
				pair1 = pair1.Substring(0, pair1.LastIndexOf("_"));
				path = path.Substring(0, path.LastIndexOf("_"));
				if (pair1 == path)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Splits "path|clientId:EventName" into its parts. For "r_0_2|nav1_item3:Click" that is
		/// clidname "Click", clid "r_0_2" and itemCollId "nav1_item3". Without "|", itemCollId is
		/// "". The caller has already checked that a colon is present.
		/// </summary>
		private void ParseItemName(string eventName, out string clidname, out string clid, out string itemCollId)
		{
			int clnIndex = eventName.IndexOf(":");
			clidname = eventName.Substring(clnIndex + 1);
			string idPair = eventName.Substring(0, clnIndex);
			string [] idPairs = idPair.Split(new char[] { '|' });
			clid = idPairs[0];
			if (idPairs.Length > 1)
			{
				itemCollId = idPairs[1];
				return;
			}
			else
			{
				itemCollId = "";
			}
		}



		/// <summary>
		/// Only ids that begin with this ClientID plus "_" and have more after it are changed. For
		/// each of those the prefix is cut off and "LevelContainer_r..." runs are removed. With
		/// ClientID "nav1", "nav1_LevelContainer_r_0_item3" becomes "item3". Any other input is
		/// returned unchanged.
		/// </summary>
		private string StripIdPrefix(string clid)
		{
			if (clid.IndexOf(this.ClientID + "_") == 0 && 
				clid.Length > this.ClientID.Length + 1)
			{
				clid = clid.Substring(this.ClientID.Length + 1);
				Regex rg = new Regex("(LevelContainer_r(_|[0-9])*)");
				clid = rg.Replace(clid, "");
			}
			return clid;
		}

		internal void RaiseItemPropertyChanged(C1ItemPropertyChangedEventArgs eventArgs)
		{
			if (_itemPropertyChanged != null)
			{
				_itemPropertyChanged(this, eventArgs);
			}
		}

		private string GetClientId(string id)
		{
			// In design mode, or when no control with this ID exists on the page, the id is
			// returned unchanged.
			if (IsDesignMode)
			{
				return id;
			}

			ControlCollection controls = Page.Controls;
			string foundCID = FindControlId(controls, id);
			if (foundCID != "")
			{
				id = foundCID;
			}
			return id;
		}

		/// <summary>
		/// The search is depth-first from the page and also enters user controls. It returns ""
		/// when nothing is found.
		/// </summary>
		private string FindControlId(ControlCollection cc, string idToFind)
		{
			if (cc != null)
			{
				for (int i = 0; i < cc.Count; i++)
				{
					Control control = cc[i];
					if (control.ID == idToFind)
					{
						return control.ClientID;
					}
					string str = "";
					if (control is UserControl)
					{
						str = FindControlId(((UserControl)control).Controls, idToFind);
					}
					else
					{
						str = FindControlId(control.Controls, idToFind);
					}

					if (str != "")
					{
						return str;
					}
				}
			}
			return "";
		}

		internal static string GetClassNameByPosition(ImagePosition pos, string prefix)
		{
			// Auto and any unlisted position are rendered as a left image.
			switch (pos)
			{
				case ImagePosition.Auto:
				case ImagePosition.Left:
					return "C1Image C1LeftImage";
				case ImagePosition.Right:
					return "C1Image C1RightImage";
				default:
					return "C1Image C1LeftImage";
			}
		}

		internal ISite GetSite()
		{
			// Walks up to the nearest control that has a Site, and returns null if none does.
			if (Site != null)
			{
				return Site;
			}
			Control parent = this.Parent;
			while (parent != null)
			{
				if (parent.Site != null)
				{
					return parent.Site;
				}
				parent = parent.Parent;
			}
			return null;
		}

		internal string FormatNavigateUrl(C1NavigationListLinkItem itm)
		{
			// A link with no URL renders as a script no-op, so clicking it does not navigate.
			string navUrl = ResolveClientUrl(itm.NavigateUrl);
			if (navUrl.Length > 0)
			{
				return navUrl;
			}
			return "javascript:void(null);";
		}


		#endregion

		#region ** callback interface implementation
		/// <summary>
		/// Data-bound lists are rebound on each callback. Exceptions are wrapped into the callback
		/// response instead of propagating to the page.
		/// </summary>
		string System.Web.UI.ICallbackEventHandler.GetCallbackResult()
		{
			try
			{
				if (!IsDesignMode)
				{
					if (!String.IsNullOrEmpty(DataSourceID) || DataSource != null)
					{
						this.DataBind();
					}
				}


				CreateCallbackResult(_callBackEventArgument);
				return _ajaxHelper.PrepareResponse(_callBackResult);
			}
			catch (Exception ex)
			{
				return _ajaxHelper.PrepareResponse(ex);
			}
		}

		void System.Web.UI.ICallbackEventHandler.RaiseCallbackEvent(string eventArgument)
		{
			// The runtime calls this before GetCallbackResult, which reads the stored argument.
			_callBackEventArgument = _ajaxHelper.ProcessRequest(eventArgument);
		}

		/// <summary>
		/// The argument has the form "&lt;json properties&gt;*!||!|-||*&lt;command&gt;". The reply
		/// has the form "&lt;control json&gt;*!||!|-||*ok". Every command currently produces "ok".
		/// An empty argument throws.
		/// </summary>
		private void CreateCallbackResult(string eventArgument)
		{
			EnsureChildControls();
			if (!string.IsNullOrEmpty(eventArgument))
			{
				//
				// Parse and load properties from the event argument
				//
				int propEnd = eventArgument.IndexOf("*!||!|-||*");
				Hashtable ht = null;
				string prop;
				if (propEnd != -1)
				{
					prop = eventArgument.Substring(0, propEnd);
					eventArgument = eventArgument.Substring(propEnd + "*!||!|-||*".Length);
					ht = JsonHelper.StringToObject(prop);
					if (ht != null)
					{
						LoadPropertiesFromClientDataInternal(ht);
					}
				}
				string val;
				if (eventArgument.StartsWith("item-click:"))
				{
					//
					// This is actually the event item click and is not required in low support mode
					//
					val = "ok";
				}
				else if (eventArgument.StartsWith("item-delete:"))
				{
					//
					// This is actually the event item Delete and is not required in low support mode
					//
					val = "ok";
				}
				else
				{
					// process standard request (return all the control in json + send the event arg back to the client).
					val = "ok";
				}
				// Post-data change events are raised before the control is serialized, so the
				// reply reflects their effects.
				RaisePostDataChangedEvent();
				string obj = JsonHelper.ObjectToString(this, this);
				_callBackResult = obj + "*!||!|-||*" + ProcessResult(val);
			}
			else
			{
				throw new HttpException("Ajax Request failed because of null parameter.");
			}

		}

		private object ProcessResult(string item)
		{
			return item;
		}




		#endregion

		#endregion

	}
}
