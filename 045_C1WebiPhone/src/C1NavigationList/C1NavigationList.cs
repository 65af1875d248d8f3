using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.UI.Design;
using LicenseProviderAttribute = C1.Web.iPhone.ProductLicenseProvider;

namespace C1.Web.iPhone.C1NavigationList
{
	/// <summary>
	/// Represents navigation list control which is a widget that presents 
	/// a list of navigational items and automatically manages functionality 
	/// allowing to navigate through list.
	/// </summary>
	[ToolboxBitmap(typeof(C1NavigationList), "C1NavigationList.png")]
	[System.ComponentModel.LicenseProvider(typeof(LicenseProviderAttribute))]
	[ParseChildren(true)]
	[Designer(typeof(C1.Web.iPhone.Design.C1NavigationListDesigner))]
	[ToolboxData("<{0}:C1NavigationList runat=server></{0}:C1NavigationList>")]
	public class C1NavigationList : C1ThemeableHierarchicalDataBoundControl,
		INamingContainer, IC1NavigationListItemCollectionOwner, IC1ThemeSupport, IC1Serializable,
		ICallbackEventHandler, IPostBackEventHandler, IPostBackDataHandler, IWebApplicationMasterControl
	{

		#region ** fields

		private C1NavigationListType _navigationListType;
		private JsonSerializableHelper _jsonSerializableHelper;

		internal bool _redrawItems = true;

		private C1NavigationListItemCollection _items;
		private ITemplate _itemsTemplate;
		private ITemplate _topItemsTemplate;
		private ITemplate _childItemsTemplate;
		internal C1AjaxHelper _ajaxHelper;

		private Hashtable _trackedItemsState;

		private C1NavigationListItemSettings _itemDefaults;

		private ItemHandler _itemInit;
		private ItemDeleteHandler _itemDelete;
		private C1NavigationListBaseEventHandler _click;
		private C1NavigationListBaseEventHandler _checkedChanged;
		private C1ItemPropertyChangedEventHandler _itemPropertyChanged;
		private BeforeItemDataBindEventHandler _beforeItemDataBind;
		private ItemDataBoundEventHandler _itemDataBound;

		private UpdatableContainerPanel[] _updatePanelsArray;
		
		// miscellaneous
		private string _text = "";
		private string _onClientExpand = "";
		private C1NavigationListItemBindingCollection _dataBindings; 

		private int _fromPathStep;

		internal SubList _subList;

		private ArrayList _responseItemsToPath = new ArrayList();

		private NameValueCollection _postCollection;
		private string _responseJSonObject = "";
		string _responseJsonID;

		private List<KeyValuePair<string, string>> _clickedItems = new List<KeyValuePair<string, string>>();
		private List<KeyValuePair<string, string>> _deletedItems = new List<KeyValuePair<string, string>>();
		private List<KeyValuePair<string, string>> _vAlChItems = new List<KeyValuePair<string, string>>();

		#endregion

		/// <summary>
		/// Creates a new instance of <see cref="C1NavigationList"/>
		/// </summary>
		public C1NavigationList()
		{
			_jsonSerializableHelper = new JsonSerializableHelper(this, this);
			_ajaxHelper = new C1AjaxHelper(this);
		}

		/// <summary>
		/// Get/Set to true in order to keep items in a viewstate between postbacks. 
		/// Otherwise items should be recreate programmatically with each postback.
		/// </summary>
		[Json(true, true, true)]
		[DefaultValue(true)]
		[C1Description("C1NavigationList.TrackItemsStructure")]
		[LayoutAttribute(LayoutType.Behavior)]
		public virtual bool TrackItemsStructure
		{
			get
			{
				// With nothing stored the value is true, so items are tracked in view state by
				// default.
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
		/// Gets or sets the value that indicates whether the C1NavigationList is editable on the client.
		/// </summary>
		[DefaultValue(false)]
		[C1Description("C1NavigationList.AllowEdit")]
		[Json(true, true, false)]
		[LayoutAttribute(LayoutType.Behavior)]
		public bool AllowEdit
		{
			get
			{
				return (ViewState["AllowEdit"] != null && (bool)ViewState["AllowEdit"]);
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

		#region ** ItemDefaults

		/// <summary>
		/// Gets a <see cref="C1NavigationListItemSettings"/> object that specifies default settings 
		/// of new children items (<see cref="C1NavigationListItem"/>).
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty), NotifyParentProperty(true),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		RefreshProperties(RefreshProperties.All)]
		[Json(true), C1Category("Category.Appearance")]
		[C1Description("C1NavigationList.ItemDefaults")]
		public C1NavigationListItemSettings ItemDefaults
		{
			get
			{
				if (_itemDefaults == null)
				{
					_itemDefaults = new C1NavigationListItemSettings(this);
					if (IsTrackingViewState)
						((IStateManager)_itemDefaults).TrackViewState();
				}
				return _itemDefaults;
			}
		}

		#endregion

		/// <summary>
		/// Gets or sets a Boolean value indicating whether the control is enabled.
		/// When the Enabled property is set on the server side, the value will be
		/// serialized and the control will appear enabled or disabled on the
		/// rendered web form. However, when the property is set using an asynchronous
		/// callback from the client, the change will not persist to the server.
		/// </summary>
		[Json(true, true, true)]
		public override bool Enabled
		{
			get { return base.Enabled; }
			set
			{
				if (this.Enabled != value)
				{
					base.Enabled = value;
					OnPropertyChanged("Enabled");
				}
			}
		}

		[Json(true)]
		public override string UniqueID
		{
			get
			{
				return base.UniqueID;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the postback to the server is raised when item is clicked.
		/// </summary>
		[Json(true, true, false), DefaultValue(false)]
		[C1Description("C1NavigationList.AutoPostBack")]
		[C1Category("Category.Behavior")]
		public bool AutoPostBack
		{
			get
			{
				if (ViewState["AutoPostBack"] == null)
				{
					return false;
				}
				return (bool)ViewState["AutoPostBack"];
			}
			set
			{
				if (this.AutoPostBack != value)
				{
					this.ViewState["AutoPostBack"] = value;
					OnPropertyChanged("AutoPostBack");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether callback is performed to the server when item is deleted.
		/// Set this property to false in order to perforom postback to the server.
		/// </summary>
		[Json(true, true, true), DefaultValue(true)]
		[C1Description("C1NavigationList.CallbackOnItemDelete")]
		[C1Category("Category.Behavior")]
		public bool CallbackOnItemDelete
		{
			get
			{
				if (ViewState["CallbackOnItemDelete"] == null)
				{
					return true;
				}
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
		/// Gets or sets a value indicating whether postback is suppressed when item input (such as C1NavigationList.C1NavigationListInputItem, C1NavigationListItem.C1NavigationListOptionItem or C1NavigationListItem.C1NavigationListSwitchItem) is changed.
		/// </summary>
		[Json(true, true, true)]
		[DefaultValue(true)]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.All)]
		[C1Description("C1NavigationList.SuppressPostbackForInputItems")]
		[LayoutAttribute(LayoutType.Appearance)]
		public virtual bool SuppressPostbackForInputItems
		{
            get
            {
                // With nothing stored the value is true. Unlike the other setters, this one raises
                // no property change.
                return (ViewState["SuppressPostbackForInputItems"] == null) || (bool)ViewState["SuppressPostbackForInputItems"];
            }
            set
            {
                ViewState["SuppressPostbackForInputItems"] = value;
            }
		}

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Json(true, true, false)]
		public bool PostBackOnItemDelete
		{
			get
			{
				// A delete postback happens only when callbacks are off and either a handler is
				// attached or AutoPostBack is on.
				return (_itemDelete != null || AutoPostBack) && !CallbackOnItemDelete;
			}
		}

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Json(true, true, false)]
		public bool PostBackOnClick
		{
			get
			{
				// Clicks post back when a handler is attached, even if AutoPostBack is false.
				return _click != null || AutoPostBack;
			}
		}

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Json(true, true, false)]
		public bool PostBackOnCheckedChanged
		{
			get
			{
				return _checkedChanged != null || AutoPostBack;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the control is visible on the page.
		/// </summary>
		[DefaultValue(true)]
		[Json(true, true, true)]
		[C1Description("C1NavigationList.DisplayVisible")]
		[LayoutAttribute(LayoutType.Appearance)]
		public bool DisplayVisible
		{
			get
			{
				return (ViewState["DisplayVisible"] == null) || (bool)ViewState["DisplayVisible"];
			}
			set
			{
				if (DisplayVisible != value)
				{
					ViewState["DisplayVisible"] = value;
					OnPropertyChanged("DisplayVisible");
				}
			}
		}

		/// <summary>
		/// Gets or sets the URL to an image to display on a button (and its child window) when a detail item is loading.
		/// </summary>
		[DefaultValue("res:detail_spinner.png")]
		[Json(true), C1Description("C1NavigationList.SpinnerImageUrl"), LayoutAttribute(LayoutType.Appearance)]
		[Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(UITypeEditor)), UrlProperty]
		[C1Category("Category.Appearance")]
		public string SpinnerImageUrl
		{
			get
			{
				if (ViewState["SpinnerImageUrl"] != null)
					return (string)ViewState["SpinnerImageUrl"];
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

		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual string UpperItemPath
		{
			get
			{
				// The root path "r" is the same path the path lookups treat as the control itself.
				return "r";
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual string Path
		{
			get
			{
				return "r";
			}
		}

		#region ** visual styles

		/// <summary>
		/// Gets a collection of strings that specify embedded visual styles used with control.
		/// Each string is a name of embedded visual style. Name must correspond to a name 
		/// of subfolder within "\Themes" folder of master assembly with *.css files 
		/// for each supported widget type.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override string[] EmbeddedVisualStyles
		{
			get { return new string[] { "IPhone" }; }
		}

		#endregion

		#region ** misc

		/// <summary>
		/// Gets or sets the value that indicates whether the child items are loaded as needed using AJAX requests.
		/// </summary>
		[Json(true, true, true)]
		[DefaultValue(true)]
		[C1Description("C1NavigationList.LoadOnDemand", "Gets or sets the value that indicates whether or not child items " +
			"are loaded as needed using AJAX requests.")]
		[C1Category("Category.Behavior")]
		[LayoutAttribute(LayoutType.Behavior)]
		public bool LoadOnDemand
		{
			get
			{
				// With JavaScript disabled, lists cannot load on demand, so the stored value is
				// ignored.
				if (Common.IsJavascriptDisabled)
				{
                    return false;
				}
				else
				{
					return (ViewState["LoadOnDemand"] == null) || (bool)ViewState["LoadOnDemand"];
				}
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

		[Browsable(false)]
		[LayoutAttribute(LayoutType.Appearance)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[MergableProperty(false)]
		[RefreshProperties(RefreshProperties.All)]
		[NotifyParentProperty(true)]
		[C1Category("Category.Appearance")]
		[C1Description("C1NavigationList.Items")]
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

		[DefaultValue(C1NavigationListType.SimpleList)]
		[LayoutAttribute(LayoutType.Appearance)]
		[Browsable(true), C1Category("Category.Appearance")]
		[C1Description("C1NavigationList.NavigationListType")]
		[Json(true, true, C1NavigationListType.SimpleList)]
		public C1NavigationListType NavigationListType
		{
			get
			{
				return _navigationListType;
			}
			set
			{
				if (_navigationListType != value)
				{
					_navigationListType = value;
					OnPropertyChanged("NavigationListType");
				}
			}
		}

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		[C1Description("C1NavigationList.Owner")]
		public IC1NavigationListItemCollectionOwner Owner
		{
			get
			{
				return null;
			}
		}

		[LayoutAttribute(LayoutType.Appearance)]
		[Json(true, true, "")]
		[C1Description("C1NavigationList.Text")]
		[C1Category("Category.Behavior")]
		[DefaultValue("")]
		public virtual string Text
		{
			get
			{
				return _text;
			}
			set
			{
				if (_text != value)
				{
					_text = value;
					OnPropertyChanged("Text");
				}
			}
		}

		#endregion

		#region ** ItemsTemplates

		/// <summary>
		/// Gets or sets the <see cref="ITemplate"/> object that is used for all items.
		/// </summary>
		[TemplateContainer(typeof(C1NavigationListItemTemplateContainer))]
		[PersistenceModeAttribute(PersistenceMode.InnerProperty)]
		[TemplateInstance(TemplateInstance.Single)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Bindable(false)]
		[C1Description("C1NavigationList.ItemsTemplate")]
		public virtual ITemplate ItemsTemplate
		{
			get { return _itemsTemplate; }
			set { _itemsTemplate = value; }
		}

		/// <summary>
		/// Gets or sets the <see cref="ITemplate"/> object that is used for top level items.
		/// </summary>
		[TemplateContainer(typeof(C1NavigationListItemTemplateContainer))]
		[PersistenceModeAttribute(PersistenceMode.InnerProperty)]
		[TemplateInstance(TemplateInstance.Single)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Bindable(false)]
		[C1Description("C1NavigationList.TopItemsTemplate")]
		public virtual ITemplate TopItemsTemplate
		{
			get { return _topItemsTemplate; }
			set { _topItemsTemplate = value; }
		}

		/// <summary>
		/// Gets or sets the <see cref="ITemplate"/> object that is used for first sublevel items (children of a top level items).
		/// </summary>
		[TemplateContainer(typeof(C1NavigationListItemTemplateContainer))]
		[PersistenceModeAttribute(PersistenceMode.InnerProperty)]
		[TemplateInstance(TemplateInstance.Single)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Bindable(false)]
		[C1Description("C1NavigationList.ChildItemsTemplate")]
		public virtual ITemplate ChildItemsTemplate
		{
			get { return _childItemsTemplate; }
			set { _childItemsTemplate = value; }
		}

		#endregion

		protected override HtmlTextWriterTag TagKey
		{
			get
			{
				return HtmlTextWriterTag.Div;
			}
		}

		#region ** width and height

		/// <summary>
		/// Gets or sets the width of the control.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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
		/// Gets or sets the height of the control.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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

		#region ** server side events

		/// <summary>
		/// Occurs on server side when navigation list item is created and initialized. 
		/// Use this event in order to provide additional processing, e.g. this event can be used for 
		/// templated items in order to re-create template when item is loaded on-demand.
		/// </summary>
		[C1Category("Category.Events")]
		[C1Description("C1NavigationList.ItemInit", "Occurs on server side when navigation list item is created and initialized. " +
			"Use this event in order to provide additional processing, e.g. this event can be used for " +
			"templated items in order to re-create template when item is loaded on-demand.")]
		public event ItemHandler ItemInit
		{
			// Lock-free add: it retries until no other thread has replaced the delegate between
			// the read and the swap.
			add
			{
				ItemHandler handler;
				ItemHandler newHandler;
				do
				{
					handler = _itemInit;
					newHandler = (ItemHandler)Delegate.Combine(handler, value);
				} while (Interlocked.CompareExchange(ref _itemInit, newHandler, handler) != handler);
			}
			remove
			{
				ItemHandler handler;
				ItemHandler newHandler;
				do
				{
					handler = _itemInit;
					newHandler = (ItemHandler)Delegate.Remove(handler, value);
				} while (Interlocked.CompareExchange(ref _itemInit, newHandler, handler) != handler);
			}
		}

		/// <summary>
		/// Occurs on server side when navigation list item is deleted.
		/// </summary>
		[C1Category("Category.Events")]
		[C1Description("C1NavigationList.ItemDelete")]
		public event ItemDeleteHandler ItemDelete
		{
			add
			{
				ItemDeleteHandler handler;
				ItemDeleteHandler newHandler;
				do
				{
					handler = _itemDelete;
					newHandler = (ItemDeleteHandler)Delegate.Combine(handler, value);
				} while (Interlocked.CompareExchange(ref _itemDelete, newHandler, handler) != handler);
			}
			remove
			{
				ItemDeleteHandler handler;
				ItemDeleteHandler newHandler;
				do
				{
					handler = _itemDelete;
					newHandler = (ItemDeleteHandler)Delegate.Remove(handler, value);
				} while (Interlocked.CompareExchange(ref _itemDelete, newHandler, handler) != handler);
			}
		}

		/// <summary>
		/// Occurs on server side when navigation list item is clicked.
		/// </summary>
		[C1Category("Category.Events")]
		[C1Description("C1NavigationList.ItemClick")]
		[Browsable(true)]
		public event C1NavigationListBaseEventHandler ItemClick
		{
			add
			{
				C1NavigationListBaseEventHandler handler;
				C1NavigationListBaseEventHandler newHandler;
				do
				{
					handler = _click;
					newHandler = (C1NavigationListBaseEventHandler)Delegate.Combine(handler, value);
				} while (Interlocked.CompareExchange(ref _click, newHandler, handler) != handler);
			}
			remove
			{
				C1NavigationListBaseEventHandler handler;
				C1NavigationListBaseEventHandler newHandler;
				do
				{
					handler = _click;
					newHandler = (C1NavigationListBaseEventHandler)Delegate.Remove(handler, value);
				} while (Interlocked.CompareExchange(ref _click, newHandler, handler) != handler);
			}
		}

		/// <summary>
		/// Occurs on server side when navigation list item is clicked.
		/// CheckedChanged event is raised for C1NavigationListOptionItem and C1NavigationListSwitchItem items.
		/// </summary>
		[C1Category("Category.Events")]
		[C1Description("C1NavigationList.ItemCheckedChanged")]
		[Browsable(true)]
        public event C1NavigationListBaseEventHandler ItemCheckedChanged
		{
			add
			{
				C1NavigationListBaseEventHandler handler;
				C1NavigationListBaseEventHandler newHandler;
				do
				{
					handler = _checkedChanged;
					newHandler = (C1NavigationListBaseEventHandler)Delegate.Combine(handler, value);
				} while (Interlocked.CompareExchange(ref _checkedChanged, newHandler, handler) != handler);
			}
			remove
			{
				C1NavigationListBaseEventHandler handler;
				C1NavigationListBaseEventHandler newHandler;
				do
				{
					handler = _checkedChanged;
					newHandler = (C1NavigationListBaseEventHandler)Delegate.Remove(handler, value);
				} while (Interlocked.CompareExchange(ref _checkedChanged, newHandler, handler) != handler);
			}
		}

		/// <summary>
		/// Occurs on the server side when a some property value of navigation is changed.
		/// </summary>
		[C1Category("Category.Events")]
		[C1Description("C1NavigationList.ItemPropertyChanged")]
		public event C1ItemPropertyChangedEventHandler ItemPropertyChanged
		{
			add
			{
				C1ItemPropertyChangedEventHandler handler;
				C1ItemPropertyChangedEventHandler newHandler;
				do
				{
					handler = _itemPropertyChanged;
					newHandler = (C1ItemPropertyChangedEventHandler)Delegate.Combine(handler, value);
				} while (Interlocked.CompareExchange(ref _itemPropertyChanged, newHandler, handler) != handler);
			}
			remove
			{
				C1ItemPropertyChangedEventHandler handler;
				C1ItemPropertyChangedEventHandler newHandler;
				do
				{
					handler = _itemPropertyChanged;
					newHandler = (C1ItemPropertyChangedEventHandler)Delegate.Remove(handler, value);
				} while (Interlocked.CompareExchange(ref _itemPropertyChanged, newHandler, handler) != handler);
			}
		}

		/// <summary>
		/// Occurs before the control's child navigation list item collection is data bound.
		/// This event can be used, for example, to cancel the binding for a specific data item.
		/// </summary>
		[C1Category("Category.Data")]
		[C1Description("C1NavigationList.BeforeItemDataBind")]
		public event BeforeItemDataBindEventHandler BeforeItemDataBind
		{
			add
			{
				BeforeItemDataBindEventHandler handler;
				BeforeItemDataBindEventHandler newHandler;
				do
				{
					handler = _beforeItemDataBind;
					newHandler = (BeforeItemDataBindEventHandler)Delegate.Combine(handler, value);
				} while (Interlocked.CompareExchange(ref _beforeItemDataBind, newHandler, handler) != handler);
			}
			remove
			{
				BeforeItemDataBindEventHandler handler;
				BeforeItemDataBindEventHandler newHandler;
				do
				{
					handler = _beforeItemDataBind;
					newHandler = (BeforeItemDataBindEventHandler)Delegate.Remove(handler, value);
				} while (Interlocked.CompareExchange(ref _beforeItemDataBind, newHandler, handler) != handler);
			}
		}

		/// <summary>
		/// Occurs after the navigation list item is data bound.
		/// </summary>
		[C1Category("Category.Data")]
		[C1Description("C1NavigationList.ItemDataBound")]
		public event ItemDataBoundEventHandler ItemDataBound
		{
			add
			{
				ItemDataBoundEventHandler handler;
				ItemDataBoundEventHandler newHandler;
				do
				{
					handler = _itemDataBound;
					newHandler = (ItemDataBoundEventHandler)Delegate.Combine(handler, value);
				} while (Interlocked.CompareExchange(ref _itemDataBound, newHandler, handler) != handler);
			}
			remove
			{
				ItemDataBoundEventHandler handler;
				ItemDataBoundEventHandler newHandler;
				do
				{
					handler = _itemDataBound;
					newHandler = (ItemDataBoundEventHandler)Delegate.Remove(handler, value);
				} while (Interlocked.CompareExchange(ref _itemDataBound, newHandler, handler) != handler);
			}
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

		#region ** client side events

		/// <summary>
		/// Gets or sets the name of the JavaScript function called on the client side
		/// when C1NavigationList item is deleted.
		/// </summary>
		[C1Category("Category.ClientSideEvents")]
		[C1Description("C1NavigationList.OnClientItemDelete")]
		[ClientSideHandlerArgs("item, cancelArgs")]
		[Json(true, true, ""), Bindable(false), DefaultValue("")]
		[LayoutAttribute(LayoutType.Behavior)]
		[Editor(typeof(C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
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

		/// <summary>
		/// Gets or sets the name of the JavaScript function called on the client side
		/// when branch of C1NavigationList is expanded.
		/// </summary>
		[C1Category("Category.ClientSideEvents")]
		[C1Description("C1NavigationList.OnClientExpand")]
		[ClientSideHandlerArgs("expandedItem")]
		[Json(true, true, ""), DefaultValue("")]
		[LayoutAttribute(LayoutType.Behavior)]
		[Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(System.Drawing.Design.UITypeEditor))]
		public string OnClientExpand
		{
			get
			{
				return _onClientExpand;
			}
			set
			{
                // The field is assigned before the comparison, so the change notification below
                // never fires.
                _onClientExpand = value;
				if (_onClientExpand != value)
				{
					_onClientExpand = value;
					OnPropertyChanged("OnClientExpand");
				}
			}
		}

		/// <summary>
		/// Gets or sets the name of the JavaScript function called on the client side
		/// when C1NavigationList item is clicked.
		/// </summary>
		[C1Category("Category.ClientSideEvents")]
		[C1Description("C1NavigationList.OnClientItemClick")]
		[ClientSideHandlerArgs("item, domEvent")]
		[Json(true, true, ""), Bindable(false), DefaultValue("")]
		[LayoutAttribute(LayoutType.Behavior)]
		[Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(System.Drawing.Design.UITypeEditor))]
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

		/// <summary>
		/// Gets or sets the name of the JavaScript function called on the client side
		/// when C1NavigationList item detail icon is clicked.
		/// </summary>
		[C1Category("Category.ClientSideEvents")]
		[C1Description("C1NavigationList.OnClientItemDetailImageClick")]
		[ClientSideHandlerArgs("item, domEvent")]
		[Json(true, true, ""), Bindable(false), DefaultValue("")]
		[LayoutAttribute(LayoutType.Behavior)]
		[Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(System.Drawing.Design.UITypeEditor))]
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

		/// <summary>
		/// Gets or sets the name of the JavaScript function called on the client side
		/// when C1NavigationList item is checked
		/// (available only for C1NavigationList.C1NavigationListOptionItem and C1NavigationList.C1NavigationListSwitchItem items).
		/// </summary>
		[C1Category("Category.ClientSideEvents")]
		[C1Description("C1NavigationList.OnClientItemCheckedChanged")]
		[ClientSideHandlerArgs("item")]
		[Json(true, true, ""), Bindable(false), DefaultValue("")]
		[LayoutAttribute(LayoutType.Behavior)]
		[Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(System.Drawing.Design.UITypeEditor))]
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

		#region ** child controls

		/// <summary>
		/// Searches the current naming container for a server control with the specified id parameter.
		/// </summary>
		/// <param name="id">The identifier for the control to be found.</param>
		/// <returns></returns>
		public override Control FindControl(string id)
		{
			// Ensures templates are instantiated so controls inside them can be found.
			EnsureChildControls();

			// search for the container controls created by the C1NavigationList
			Control c = base.FindControl(id);
			if (c != null)
			{
				return c;
			}

			// search for the controls defined in item templates
			return FindControlRecursive(id, Controls);
		}

		/// <summary>
		/// Depth-first search by ID across all descendants, including template contents that sit
		/// outside nested naming containers. The first match wins.
		/// </summary>
		private Control FindControlRecursive(string id, ControlCollection cc)
		{
			if (cc == null)
			{
				cc = Controls;
			}
			foreach (Control c in cc)
			{
				if (c.ID == id)
				{
					return c;
				}
				if (c.Controls.Count > 0)
				{
					Control cTmp = FindControlRecursive(id, c.Controls);
					if (cTmp != null)
						return cTmp;
				}
			}
			return null;
		}

		/// <summary>
		/// Raises the <see cref="E:System.Web.UI.Control.Init"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			if (!IsDesignMode)
			{
				// Binding is requested at init whenever a data source is set.
				if (!string.IsNullOrEmpty(this.DataSourceID) || this.DataSource != null)
				{
					this.RequiresDataBinding = true;
				}
			}
		}

		///<summary>
		///Ensures that the server control contains child controls. If the server control does not contain child controls, the child controls are created.
		///</summary>
		protected override void EnsureChildControls()
		{
			// Unlike the base method, this rebuilds whenever _redrawItems is set, even when child
			// controls were already created, for example after ExpandedItemPath or
			// ActiveUpdatePanelIndex changes.
			base.EnsureChildControls();

			if (_redrawItems)
			{
				try
				{
					CreateChildControls();
				}
				catch (Exception)
				{
					// in offline mode (VSDesigner) exception is thrown when trying 
					// to use Page.IsPostBack property
				}
			}
		}

		/// <summary>
		/// Creates child controls.
		/// </summary>
		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			if (_redrawItems)
			{
				CreateChildControlsFromItems(false);
			}
		}


		#region ** createing items

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Json(true)]
		public int ActiveUpdatePanelIndex
		{
			get
			{
				if (ViewState["ActiveUpdatePanelIndex"] != null)
					return (int)ViewState["ActiveUpdatePanelIndex"];
				return 0;
			}
			set
			{
				if (ActiveUpdatePanelIndex != value)
				{
					ViewState["ActiveUpdatePanelIndex"] = value;
					// Switching the active panel forces the children to be rebuilt.
					_redrawItems = true;
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Json(true)]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int UpdatePanelsCount
		{
			get
			{
				if (ViewState["UpdatePanelsCount"] != null)
					return (int)ViewState["UpdatePanelsCount"];
				// When nothing is stored, ten panels are used. The paths array is sized from this
				// count the first time it is created and stored, so a later change in the count
				// does not resize it.
				return 10;
			}
			set
			{
				ViewState["UpdatePanelsCount"] = value;
			}
		}

		[Json(true)]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] UpdatePanelsPaths
		{
			get
			{
				string[] res = ViewState["UpdatePanelsPaths"] as string[];
				if (res == null)
				{
					// Empty paths mark panels that have no list loaded yet.
					res = new string[UpdatePanelsCount];
					for (int i = 0; i < res.Length; i++)
					{
						res[i] = "";
					}
					ViewState["UpdatePanelsPaths"] = res;
				}
				return res;
			}
			set
			{
				ViewState["UpdatePanelsPaths"] = value;
			}
		}

		/// <summary>
		/// Creates child controls from the <see cref="Items"/> collection.
		/// </summary>
		/// <param name="dataBinding">A value indicating if child controls must be bound to data.</param>
		protected virtual void CreateChildControlsFromItems(bool dataBinding)
		{
			// Cleared first so that the EnsureChildControls and Controls getters called during
			// rebuilding do not start another rebuild.
			_redrawItems = false;

			// clear controls
			Controls.Clear();

			// With JavaScript disabled, the path to expand comes from a posted hidden field and
			// may change ExpandedItemPath before it is read below.
			ReadPathToExpand();
			// create controls
			if (LoadOnDemand && !IsDesignMode)
			{

				// The active panel slot is set to the expanded path. The other slots keep their
				// previous paths, so the client keeps the lists it already loaded.
				UpdatePanelsPaths[ActiveUpdatePanelIndex] = ExpandedItemPath;

				// create update panels array
				if (_updatePanelsArray == null)
				{
					// Reuses the array across rebuilds but fills it with new panels each time; its
					// length is fixed by UpdatePanelsCount when it is first created.
					_updatePanelsArray = new UpdatableContainerPanel[UpdatePanelsCount];
				}

				for (int i = 0; i < UpdatePanelsCount; i++)
				{
					UpdatableContainerPanel ucp = new UpdatableContainerPanel(UpdatePanelsPaths[i]);
					ucp.ID = "UpdatePanel" + i;
					ucp.RenderMode = UpdatePanelRenderMode.Block;
					ucp.UpdateMode = UpdatePanelUpdateMode.Conditional;
					_updatePanelsArray[i] = ucp;
				}

				// create the deepest child list
				UpdatableContainerPanel updatePanel = _updatePanelsArray[ActiveUpdatePanelIndex];
				string path = this.UpdatePanelsPaths[ActiveUpdatePanelIndex];


				IC1NavigationListItemCollectionOwner owner = GetItemByPath(path);
				
				if (owner == null)
				{
					// When the stored path no longer resolves, no panels are added and Controls
					// stays empty for this request.
					return;
				}

				if (owner != null)
				{
					// The root list is level 0; the children of an item sit one level below it.
					// Level decides whether TopItemsTemplate or ChildItemsTemplate applies.
					SubList subList = CreateSubList(owner, owner is C1NavigationList ? 0 : ((C1NavigationListItem)owner).Level + 1, this, dataBinding);
					updatePanel.ContentTemplateContainer.Controls.Add(subList);
				}

				// put all update panels to the controls collection
				for (int i = 0; i < UpdatePanelsCount; i++)
				{
					Controls.Add(_updatePanelsArray[i]);
				}

				// Panels use conditional update mode, so only the panel holding the new list is
				// sent back on an async postback.
				updatePanel.Update();

				if (CurrentScriptManager.IsInAsyncPostBack)
				{
					// Queues a marker that OnPreRender sends to the client as a script data item.
					OnLoadedChanged(this, "UPDATE_ACTIVE_PANEL_ITEMS");
				}
			}
			else
			{
				string expandedItemPath = ExpandedItemPath;

				int lvl = 0;
				if (Common.IsJavascriptDisabled)
				{
					IC1NavigationListItemCollectionOwner _startingItem = GetItemByPath(expandedItemPath);
					if (_startingItem != null && _startingItem is C1NavigationListItem)
					{
						lvl = ((C1NavigationListItem)_startingItem).Level + 1;
					}
					else
					{
						// An unresolved or root path falls back to the root, and the root list is
						// rendered.
						expandedItemPath = Path;	// "r"
						_startingItem = this;
					}

					// use container panel to avoid stack overflow issue
					ContainerPanel cpw = new ContainerPanel(expandedItemPath);
					Control navlw = CreateSubList(_startingItem, lvl, this, dataBinding);
					cpw.Controls.Add(navlw);
					Controls.Add(cpw);
				}
				else
				{
					// use container panel to avoid stack overflow issue
					ContainerPanel cp = new ContainerPanel(Path);
					cp.Controls.Add(CreateSubList(this, 0, this, dataBinding));
					Controls.Add(cp);

					// Without load on demand, every nested list is rendered up front, each one in
					// its own container panel at control level rather than nested.
					if (!IsDesignMode)
					{
						// create all lists
						for (int i = 0; i < Items.Count; i++)
						{
							CreateChildContainerPanels(Items[i], 1, dataBinding);
						}
					}
				}

			}
		}

		private void OnLoadedChanged(C1NavigationList sender, string str)
		{
			_responseItemsToPath.Add(str);
		}

		/// <summary>
		/// Group items get no panel of their own; their children are walked instead, because
		/// CreateSubList places group contents inline.
		/// </summary>
		protected void CreateChildContainerPanels(C1NavigationListItem item, int level, bool dataBinding)
		{
			if (IsDesignMode)
				return;

			if (item is C1NavigationListGroupItem)
			{
				for (int i = 0; i < item.Items.Count; i++)
				{
					// level is reassigned on each iteration, so siblings receive increasing levels
					// (level+1, level+2, ...), not the same value.
					CreateChildContainerPanels(item.Items[i], level = level + 1, dataBinding);
				}
			}
			else if (item.Items.Count > 0)
			{
				ContainerPanel cp = new ContainerPanel(item.Path);
				// This also increments level, so the children in the loop below start one level
				// further down again.
				cp.Controls.Add(CreateSubList(item, level = level + 1, this, dataBinding));
				Controls.Add(cp);

				for (int i = 0; i < item.Items.Count; i++)
				{
					CreateChildContainerPanels(item.Items[i], level = level + 1, dataBinding);
				}
			}
		}

		#endregion

		/// <summary>
		/// Builds one list for an owner's items. Group items are expanded inline at the same level,
		/// and any earlier SubList inside the group is removed first so rebuilding does not
		/// duplicate it.
		/// </summary>
		private SubList CreateSubList(IC1NavigationListItemCollectionOwner owner, int level, C1NavigationList lNavigationList, bool dataBinding)
		{
			SubList ul = new SubList(owner, this);
			var items = owner.Items;
			for (int i = 0; i < items.Count; i++)
			{
				C1NavigationListItem li = items[i];

				// ItemInit runs before the template is instantiated, so handlers can set
				// item.Template for items loaded on demand.
				RaiseItemInit(li);

				CreateChildTemplate(li, level, dataBinding);

				ul.Controls.Add(li);
				if (li is C1NavigationListGroupItem)
				{
					SubList subList = CreateSubList(li, level, this, dataBinding);
					RemoveSubLists(li.Controls);
					li.Controls.Add(subList);
				}
			}
			return ul;
		}

		private void RemoveSubLists(ControlCollection cc)
		{
			if (cc != null)
			{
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
		/// Template precedence: the item's own template, then the top-level or child template by
		/// level, then ItemsTemplate, then the owning group's ItemsTemplate. Group items themselves
		/// never get a template.
		/// </summary>
		private void CreateChildTemplate(C1NavigationListItem childItem, int level, bool dataBinding)
		{
			if (!(childItem is C1NavigationListGroupItem))
			{
				ITemplate template = childItem.Template;
				if (template == null)
				{
					if (level == 0)
						template = TopItemsTemplate;
					else
						template = ChildItemsTemplate;
					if (template == null)
						template = ItemsTemplate;
				}
				if (template == null && childItem.Owner is C1NavigationListGroupItem)
				{
					template = ((C1NavigationListGroupItem)childItem.Owner).ItemsTemplate;
				}

				if (template != null)
				{
					C1NavigationListItemTemplateContainer container = new C1NavigationListItemTemplateContainer(childItem.Index, childItem);
					childItem.TemplateContainer = container;
					template.InstantiateIn(container);
					if (dataBinding)
					{
						container.DataBind();
					}
					// Template controls are created after the normal post-data load, so posted
					// values are copied into them by hand here.
					LoadPostDataEmbeded(container.Controls);
				}
			}
		}


		/// <summary>
		/// Gets a <see cref="ControlCollection"/> object that represents child controls for C1NavigationList control.
		/// </summary>
		public override ControlCollection Controls
		{
			get
			{
				EnsureChildControls();
				return base.Controls;
			}
		}

		#endregion

		#region ** data binding

		/// <summary>
		/// Gets collection of C1NavigationListItemBinding elements.
		/// </summary>
		/// <example>
		/// DataBindings.Add(new C1NavigationListItemBinding());
		/// DataBindings[0].C1ListViewType = ListViewType;
		/// DataBindings[0].DataMember = "SubCategory";
		/// DataBindings[0].Depth = 0;
		/// 
		/// DataBindings[1].TextField = "ProductNumber";
		/// DataBindings[1].DataMember = "C1NavigationListItem";
		/// DataBindings[1].Depth = 1;
		/// </example>
		[Editor("C1.Web.iPhone.Design.UITypeEditors.C1NavigationListBindingsUITypeEditor, C1.Web.iPhone.Design.3", typeof(UITypeEditor))]
		[C1Description("C1NavigationList.DataBindings")]
		[DefaultValue(null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[C1Category("Category.Data")]
		[MergableProperty(false)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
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
		/// Performs a DataBind between the list control and a data source.
		/// </summary>
		protected override void PerformDataBinding()
		{
			// Without DataSourceID or DataSource the Items collection is left as it is, whether it
			// was declared or restored from view state.
			base.PerformDataBinding();

			// data bindings support is disabled
			if (!IsBoundUsingDataSourceID && DataSource == null)
			{
				return;
			}

			// hierarchical sample data should be hadled specially
			if (!IsBoundUsingDataSourceID &&
				DataSource.GetType().Name == "HierarchicalSampleData")
			{
				CreateChildControlsFromItems(true);
				return;
			}

			// get hierarchical view
			var view = GetData(null);
			if (view == null)
			{
				throw new InvalidOperationException("No view returned by data source control.");
			}

			// get hierarchical enumerable
			var hce = view.Select();


			// check whether there exist a databindings without DataMember (should be the first one)
			_fromPathStep = 0;
			// A first binding with depth 1 means the top data level is a single wrapper; its
			// children become the top-level items, and later depth lookups are shifted by
			// _fromPathStep.
			if (DataBindings.Count >= 1 && DataBindings[0].Depth == 1)
			{
				object dataItem = null;
				foreach (var item in hce)
				{
					dataItem = item;
					break;
				}

				// An empty source leaves _fromPathStep at 0 and binds the original enumerable.
				if (dataItem != null)
				{
					var hierarchyData = hce.GetHierarchyData(dataItem);
					hce = hierarchyData.GetChildren();
					_fromPathStep = 1;
				}
			}

			// re-create the Items collection from the hierarchical DataSource
			CreateItemsFromDataSource(hce);

			// create child controls from the Items
			CreateChildControlsFromItems(true);

			// Marks child controls as built so the binding output is not rebuilt again later in
			// this request.
			ChildControlsCreated = true;
		}

		/// <summary>
		/// Clears the <see cref="Items"/> collection and initialize it from 
		/// the associated with the control data source (supporting hierarchical data source only).
		/// </summary>
		/// <param name="enumerable"></param>
		protected virtual void CreateItemsFromDataSource(IHierarchicalEnumerable enumerable)
		{
			// Binding replaces all existing items.
			Items.Clear();
			foreach (object dataItem in enumerable)
			{
				IHierarchyData hierarchyData = enumerable.GetHierarchyData(dataItem);
				string clientDataType = hierarchyData.Type;
				C1NavigationListItemBinding binding = GetBinding(clientDataType, _fromPathStep);

				C1NavigationListItem item = CreateItemFromDataItem(hierarchyData, binding);

				// raise BeforeItemDataBind event
				var bidea = new BeforeItemDataBindEventArgs(item, hierarchyData);
				RaiseBeforeItemDataBind(bidea);

				// A handler can cancel an item or swap in another one; a null Item also skips the
				// data row and its children.
				if (!bidea.Cancel && bidea.Item != null)
				{
					item = bidea.Item;
					Items.Add(item);

					item.DataBind(binding, enumerable, dataItem, hierarchyData, _fromPathStep, IsBindingsEmpty());

					// child level
					if (hierarchyData.HasChildren)
					{
						IHierarchicalEnumerable hce = hierarchyData.GetChildren();
						if (hce != null)
						{
							item.DataBindInternal(hce, 1, binding);
						}
					}
				}
			}
		}

		/// <summary>
		/// The item class comes from the "ItemType" value by case-insensitive substring, checked in
		/// this order, so a value containing both "button" and "text" produces a button item. With
		/// no match, a NavigateUrl yields a link item, and otherwise a plain item is created.
		/// </summary>
		internal C1NavigationListItem CreateItemFromDataItem(IHierarchyData hierarchyData, C1NavigationListItemBinding binding)
		{
			C1NavigationListItem item = null;
			PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(hierarchyData);
			string itemType = C1NavigationListItem.BindByProperty(hierarchyData, pdc, binding, "ItemType");
			if (!string.IsNullOrEmpty(itemType))
			{
				itemType = itemType.ToLower();
				if (itemType.Contains("button"))
				{
					item = new C1NavigationListButtonItem();
				}
				else if (itemType.Contains("group"))
				{
					item = new C1NavigationListGroupItem();
				}
				else if (itemType.Contains("header"))
				{
					item = new C1NavigationListHeaderItem();
				}
				else if (itemType.Contains("link"))
				{
					item = new C1NavigationListLinkItem();
				}
				else if (itemType.Contains("option"))
				{
					item = new C1NavigationListOptionItem();
				}
				else if (itemType.Contains("slider"))
				{
					item = new C1NavigationListSliderItem();
				}
				else if (itemType.Contains("switch"))
				{
					item = new C1NavigationListSwitchItem();
				}
				else if (itemType.Contains("text"))
				{
					item = new C1NavigationListTextItem();
				}
			}

			if (item == null)
			{
				string navigateUrl = C1NavigationListItem.BindByProperty(hierarchyData, pdc, binding, "NavigateUrl");
				if (!string.IsNullOrEmpty(navigateUrl) || (hierarchyData is INavigateUIData) && !string.IsNullOrEmpty(((INavigateUIData)hierarchyData).NavigateUrl))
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

		internal bool IsBindingsEmpty()
		{
			if (_dataBindings == null)
				return true;
			return _dataBindings.Count == 0;
		}

		internal virtual C1NavigationListItemBinding GetBinding(string dataMember, int depth)
		{
			if (_dataBindings != null)
				return _dataBindings.GetBinding(dataMember, depth);
			return null;
		}

		internal int FromPathStep
		{
			get
			{
				return _fromPathStep;
			}
		}

		#endregion

		#region ** methods

		#region ** overrides

		#region ** overrides ControlEvents

		/// <summary>
		/// Raises the <see cref="E:PagePreLoad"/> event.
		/// </summary>
		/// <param name="sender">An <see cref="T:System.Object"/> that contains the event data.</param>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnPagePreLoad(object sender, EventArgs e)
		{
			base.OnPagePreLoad(sender, e);
			EnsureChildControls();
		}

		/// <summary>
		/// Raises the <see cref="E:System.Web.UI.Control.PreRender"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnPreRender(EventArgs e)
		{
			// Children are ensured before scripts are registered, so panel rebuilds during this
			// request can queue response markers.
			EnsureChildControls();

			Common.RenderSpecialIPhoneMetas(this, Page);

			base.OnPreRender(e);

			if (!IsDesignMode)
			{
				ThemeHelper.RegisterRunTimeVisualStyle();

				C1.Web.iPhone.C1Slider.C1Slider.RegisterStyles(ThemeHelper, this, Page);

				// register client script
				this.CurrentScriptManager.RegisterScriptControl<C1NavigationList>(this);
				if (Page != null)
				{
                    // register post back events
					Page.RegisterRequiresRaiseEvent(this);
					Page.RegisterRequiresPostBack(this);
				}
				_ajaxHelper.RegisterToCallbacks();

				// register loaded child lists
				if (_responseItemsToPath.Count > 0)
				{
					try
					{
						if (CurrentScriptManager.IsInAsyncPostBack)
						{
							CurrentScriptManager.RegisterDataItem(this, JsonHelper.ObjectToString(_responseItemsToPath, this));
						}
					}
					catch (Exception)
					{
					}
				}

			}
		}

		#endregion

		#region ** overrides AddAttributesToRender/Render

		/// <summary>
		/// Adds attributes to be rendered to the specified <see cref="T:System.Web.UI.HtmlTextWriter"/>.
		/// </summary>
		/// <param name="writer">The <see cref="T:System.Web.UI.HtmlTextWriter"/> that represents the output stream.</param>
		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			// The visual-style class is added only for rendering, and the user's CssClass is
			// restored afterwards so it does not accumulate across renders.
			string userCssClass = CssClass;
			// With an empty style name this produces a leading space, for example " myClass".
			CssClass = string.Format("{0} {1}", GetVisualStyleCssClassName(), CssClass);

			// make control invisible on the client when DisplayVisible is set to false
			if (!DisplayVisible)
			{
				if (!IsDesignMode)
				{
					writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
				}
			}

			base.AddAttributesToRender(writer);
			CssClass = userCssClass;
		}

		internal bool IsPreviewDirty
		{
			get { return _redrawItems; }
			set { _redrawItems = value; }
		}

		internal void SetForPreview()
		{
			_redrawItems = true;
		}

		/// <summary>
		/// Writes the opening tag of the control to the specified <see cref="T:HtmlTextWriter"/> object.
		/// </summary>
		/// <param name="writer">Writes html to the client</param>
		protected override void Render(HtmlTextWriter writer)
		{
			// CssClass is temporarily replaced with the fixed classes plus
			// "<style>-<NavigationListType>"; with style "C1NavigationList_X" and type SimpleList
			// the suffix is "C1NavigationList_X-SimpleList".
			EnsureChildControls();

			string userCssClass = this.CssClass;

			// update css class
			string cssClassPostfix = GetVisualStyleCssClassName();
			cssClassPostfix += "-";
			cssClassPostfix += this.NavigationListType.ToString();

			this.CssClass = "C1Control C1NavigationList " + cssClassPostfix;

			// render begin tag (with css and style attributes)
            ClientScriptHelper.WriteVersionComment(writer, IsDesignMode);
			RenderBeginTag(writer);

			RenderContents(writer);

			RenderEndTag(writer);

			this.CssClass = userCssClass;

			// The JSON state field and script descriptors are emitted only when the client script
			// can run.
			if (!IsDesignMode && !Common.IsJavascriptDisabled)
			{
				_jsonSerializableHelper.RenderJsonDataField(writer);
				CurrentScriptManager.RegisterScriptDescriptors(this);
			}

			if (IsDesignMode)
			{
				ThemeHelper.RenderDesignTimeVisualStyle(writer);
			}
		}

		/// <summary>
		/// Renders the HTML opening tag of the control to the specified writer.
		/// </summary>
		/// <param name="writer"></param>
		public override void RenderBeginTag(HtmlTextWriter writer)
		{
			base.RenderBeginTag(writer);
		}

		/// <summary>
		/// Renders the contents of the control to the specified writer. This method is used primarily by control developers.
		/// </summary>
		/// <param name="writer"></param>
		protected override void RenderContents(HtmlTextWriter writer)
		{
			RenderChildren(writer);
		}

		/// <summary>
		/// Outputs server control content to a provided HtmlTextWriter object and stores tracing information about the control if tracing is enabled.
		/// </summary>
		/// <param name="writer"></param>
		protected override void RenderChildren(HtmlTextWriter writer)
		{
			base.RenderChildren(writer);
		}

		/// <summary>
		/// Renders the HTML closing tag of the control to the specified writer.
		/// </summary>
		/// <param name="writer"></param>
		public override void RenderEndTag(HtmlTextWriter writer)
		{
			base.RenderEndTag(writer);
		}

		#endregion

		#endregion

		#region ** persistence

		/// <summary>
		/// Saves current layout into the file.
		/// </summary>
		/// <param name="filename">File name where layout will be saved.</param>
		public void SaveLayout(string filename)
		{
			var serializer = new C1NavigationListSerializer(this);
			serializer.SaveLayout(filename);
		}

		/// <summary>
		/// Saves current layout into the stream.
		/// </summary>
		/// <param name="stream">Stream where layout will be saved.</param>
		public void SaveLayout(Stream stream)
		{
			var serializer = new C1NavigationListSerializer(this);
			serializer.SaveLayout(stream);
		}

		/// <summary>
		/// Loads layout of the control from the file.
		/// </summary>
		/// <param name="filename">File name from which layout of the control will be loaded.</param>
		public void LoadLayout(string filename)
		{
			LoadLayout(filename, LayoutType.All);
		}

		/// <summary>
		/// Loads layout of the control from the stream.
		/// </summary>
		/// <param name="stream">Stream from which layout of the control will be loaded.</param>
		public void LoadLayout(Stream stream)
		{
			LoadLayout(stream, LayoutType.All);
		}

		/// <summary>
		/// Loads layout of the control from the file.
		/// </summary>
		/// <param name="filename">File name from which layout of the control will be loaded.</param>
		/// <param name="layoutTypes">Types of layout which will be loaded.</param>
		public void LoadLayout(string filename, LayoutType layoutTypes)
		{
			var serializer = new C1NavigationListSerializer(this);
			serializer.LoadLayout(filename, layoutTypes);
		}

		/// <summary>
		/// Loads layout of the control from the stream.
		/// </summary>
		/// <param name="stream">Stream from which layout of the control will be loaded.</param>
		/// <param name="layoutTypes">Types of layout which will be loaded.</param>
		public void LoadLayout(Stream stream, LayoutType layoutTypes)
		{
			var serializer = new C1NavigationListSerializer(this);
			serializer.LoadLayout(stream, layoutTypes);
		}

		#endregion

		/// <summary>
		/// Finds the first C1NavigationListItem in Items collection 
		/// having specified id client side property, and recursively searches for it in child Items.
		/// </summary>
		/// <param name="itemId">Represents the item client property to search items collection for.</param>
		/// <returns></returns>
		public C1NavigationListItem FindItemByID(string itemId)
		{
			itemId = NormalizeId(itemId);

			var items = Items;
			for (int i = 0; i < items.Count; i++)
			{
				C1NavigationListItem res = FindItemByIDRecursive(itemId, items[i]);
				if (res != null)
					return res;
			}

			return null;
		}

		/// <summary>
		/// Finds the first C1NavigationListItem in Items collection 
		/// having specified CommandName client side property, and recursively searches for it in child Items.
		/// </summary>
		/// <param name="commandName">Represents the item client property to search items collection for.</param>
		/// <returns></returns>
		public C1NavigationListItem FindItemByCommandName(string commandName)
		{
			var items = Items;
			for (int i = 0; i < items.Count; i++)
			{
				C1NavigationListItem res = FindItemByCommandNameRecursive(commandName, items[i]);
				if (res != null)
					return res;
			}

			return null;
		}

		/// <summary>
		/// Finds the first C1NavigationListItem in Items collection 
		/// having specified CommandArgument client side property, and recursively searches for it in child Items.
		/// </summary>
		/// <param name="commandArgument">Represents the item client property to search items collection for.</param>
		/// <returns></returns>
		public C1NavigationListItem FindItemByCommandArgument(string commandArgument)
		{
			var items = Items;
			for (int i = 0; i < items.Count; i++)
			{
				C1NavigationListItem res = FindItemByCommandArgumentRecursive(commandArgument, items[i]);
				if (res != null)
					return res;
			}

			return null;
		}


		/// <summary>
		/// Matches on either server ID or ClientID, checking the item itself before its children.
		/// </summary>
		private C1NavigationListItem FindItemByIDRecursive(string itemId, C1NavigationListItem item)
		{
			if (item.ID == itemId || item.ClientID == itemId)
				return item;

			var items = item.Items;
			for (int i = 0; i < items.Count; i++)
			{
				C1NavigationListItem res = FindItemByIDRecursive(itemId, items[i]);
				if (res != null)
					return res;
			}
			return null;
		}

		C1NavigationListItem FindItemByCommandNameRecursive(string commandName, C1NavigationListItem item)
		{
			if (item.CommandName == commandName)
				return item;

			var items = item.Items;
			for (int i = 0; i < items.Count; i++)
			{
				C1NavigationListItem res = FindItemByCommandNameRecursive(commandName, items[i]);
				if (res != null)
					return res;
			}
			return null;
		}

		C1NavigationListItem FindItemByCommandArgumentRecursive(string commandArgument, C1NavigationListItem item)
		{
			if (item.CommandArgument == commandArgument)
				return item;

			var items = item.Items;
			for (int i = 0; i < items.Count; i++)
			{
				C1NavigationListItem res = FindItemByCommandArgumentRecursive(commandArgument, items[i]);
				if (res != null)
					return res;
			}
			return null;
		}

		#endregion

		#region ** designer support

		/// <summary>
		/// Render CSS links used by UI in design-time.
		/// </summary>
		/// <param name="writer"></param>
		public override void RenderDesignTimeStyleSheets(HtmlTextWriter writer)
		{
			if (!IsDesignMode)
				return;

			string cssUrl = "C1.Web.iPhone.C1NavigationList.Resources.C1NavigationList.css";
			ThemeHelper.RenderDesignTimeStyleSheet(writer, cssUrl, true);
		}

		/// <summary>
		/// Registers the CSS links used by UI in run-time.
		/// </summary>
		public override void RegisterRunTimeStyleSheets()
		{
			string cssUrl = this.Page.ClientScript.GetWebResourceUrl(Common.GetC1WebiPhoneControlType(this), "C1.Web.iPhone.C1NavigationList.Resources.C1NavigationList.css");
			// Escapes the query separator for use inside markup.
			cssUrl = cssUrl.Replace("&t", "&amp;t");
			ThemeHelper.RegisterRunTimeStyleSheet(cssUrl, "c1navlist_css_common");
		}

		#endregion

		#region ** file extender support

		/// <summary>
		/// Returns the CSS class name of the current visual style.
		/// </summary>
		/// <returns></returns>
		protected virtual string GetVisualStyleCssClassName()
		{
			if (base.VisualStyle != string.Empty)
			{
				return string.Format("C1NavigationList_{0}", base.VisualStyle);
			}
			return "";
		}

		/// <summary>
		/// Returns the script descriptors of the client-side control.
		/// </summary>
		/// <returns></returns>
		protected override List<ScriptDescriptor> GetScriptDescriptors()
		{
			List<ScriptDescriptor> scriptDescriptors = new List<ScriptDescriptor>();

			// control descriptor
			ScriptControlDescriptor controlDescriptor = new ScriptControlDescriptor("C1.Web.iPhone.C1NavigationList.C1NavigationList", this.ClientID);
			scriptDescriptors.Add(controlDescriptor);

			return scriptDescriptors;
		}

		#endregion

		#region ** file extender support

		/// <summary>
		/// Returns a list of <see cref="T:System.Web.UI.ScriptReference"/> objects 
		/// that defines script resources that the Web server control requires when loading.
		/// For controls which are used with an extender control, returns a collection 
		/// of script references needed by extender.
		/// </summary>
		/// <returns></returns>
		protected override List<ScriptReference> GetScriptReferences()
		{
			List<ScriptReference> refs = base.GetScriptReferences();
			refs.AddRange(GetControlScriptReferences());

			return refs;
		}

		/// <summary>
		/// Returns a list of <see cref="T:System.Web.UI.ScriptReference"/> objects 
		/// that defines resources for client-side extender control.
		/// </summary>
		public static List<ScriptReference> GetControlScriptReferences()
		{
			List<ScriptReference> refs = new List<ScriptReference>();

			refs.AddRange(FrameworkStringConstants.GetPSReferences());
			string url = "C1.Web.iPhone.C1NavigationList.Resources.C1NavigationListClient.js";
			ScriptReference refw = new ScriptReference(url, FrameworkStringConstants.FRAMEWORK_ASSEMBLY_NAME);
			refw.NotifyScriptLoaded = true;

			refs.Add(refw);

			refs.AddRange(C1.Web.iPhone.C1Slider.C1Slider.GetControlScriptReferences());
			refs.AddRange(C1.Web.iPhone.C1ViewPort.C1ViewPort.GetControlScriptReferences());
			return refs;
		}

		#endregion

		#region ** internal for child controls

		/// <summary>
		/// Gets the <see cref="C1.Web.iPhone.C1NavigationList.SubList"/> object which represents child list of items for C1NavigationList.
		/// </summary>
		[Browsable(false)]
		public SubList SubList
		{
			get
			{
				return _subList;
			}
		}

		#endregion

		/// <summary>
		/// Reconciles the server collection with the client array by ClientID. When the server has
		/// more items, non-matching ones are removed at each position; when it has fewer, items
		/// built from the client data are inserted where the ids differ. Both branches then trim
		/// the tail to the client count.
		/// </summary>
		private bool fromJsonToItemCollection(C1NavigationListItemCollection items, ArrayList arr)
		{
			bool result = false;
			if (items.Count > arr.Count)
			{
				for (int i = 0; i < arr.Count; i++)
				{
					System.Collections.Hashtable res = (System.Collections.Hashtable)arr[i];
					string itemClientId = "-";
					if (items.Count > i)
						itemClientId = items[i].ClientID;
					string dataClientId = (string)res["ClientID"];
					while (itemClientId != dataClientId && items.Count > i)
					{
						items.RemoveAt(i);
						if (items.Count > i)
							itemClientId = items[i].ClientID;
					}
				}
				while (items.Count > arr.Count)
				{
					items.RemoveAt(items.Count - 1);
				}
			}
			if (items.Count < arr.Count)
			{
				for (int i = 0; i < arr.Count; i++)
				{
					System.Collections.Hashtable res = (System.Collections.Hashtable)arr[i];
					string itemClientId = "-";
					if (items.Count > i)
						itemClientId = items[i].ClientID;
					string dataClientId = (string)res["ClientID"];
					if (itemClientId != dataClientId)
					{
						C1NavigationListItem item = CreateItemFromJsonData(res);
						items.Insert(i, item);
					}
				}

				while (items.Count > arr.Count)
				{
					items.RemoveAt(items.Count - 1);
				}
			}

			if (items.Count != arr.Count)
				return false;

			// result is never set to true, so this returns false whether or not the counts end up
			// equal.
			return result;
		}

		/// <summary>
		/// Creates the item from client json data.
		/// </summary>
		/// <param name="jsonItem">The json item.</param>
		/// <returns></returns>
		protected virtual C1NavigationListItem CreateItemFromJsonData(System.Collections.Hashtable jsonItem)
		{
			C1NavigationListItem item = new C1NavigationListItem();
			item.LoadPropertiesFromClientData(jsonItem);
			return item;
		}

		/// <summary>
		/// Standard post-back method; is called on postback.
		/// </summary>
		/// <param name="postDataKey"></param>
		/// <param name="postCollection"></param>
		/// <returns>True if data has changed from the last postback.</returns>
		public override bool LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			_postCollection = postCollection;
			return base.LoadPostData(postDataKey, postCollection);
		}

		/// <summary>
		/// Restores posted values only for TextBox, DropDownList and CheckBox, and only when a
		/// non-empty value is posted. A checkbox is only ever set to checked here, never cleared,
		/// and a failure on one control is skipped.
		/// </summary>
		private void LoadPostDataEmbeded(ControlCollection cc)
		{
			if (_postCollection != null)
			{
				for (int i = 0; i < cc.Count; i++)
				{
					try
					{
						if (!string.IsNullOrEmpty(cc[i].UniqueID))
						{
							if (cc[i] is TextBox)
							{
								string s = _postCollection.Get(cc[i].UniqueID);
								if (!string.IsNullOrEmpty(s))
								{
									((TextBox)cc[i]).Text = s;
								}
							}
							else if (cc[i] is DropDownList)
							{
								string s = _postCollection.Get(cc[i].UniqueID);
								if (!string.IsNullOrEmpty(s))
								{
									((DropDownList)cc[i]).Text = s;
								}
							}
							else if (cc[i] is CheckBox)
							{
								string s = _postCollection.Get(cc[i].UniqueID);
								if (!string.IsNullOrEmpty(s) && s == "on")
								{
									((CheckBox)cc[i]).Checked = true;
								}
							}
						}
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Loads the json.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		/// <param name="value">The value.</param>
		protected override void LoadPropertyFromClientData(string propertyName, object value)
		{
			// Properties named "item:path:prop" target an item; the root path "r" targets the
			// control itself, and a path that does not resolve is ignored. The base handler runs for
			// the control's own properties.
			if (value != null)
			{
				C1NavigationListItem item = null;
				if (propertyName.StartsWith("item:"))
				{
					propertyName = propertyName.Substring("item:".Length);
					int seppos = propertyName.IndexOf(":");
					if (seppos == -1)
						return;
					string s_item = propertyName.Substring(0, seppos);
					propertyName = propertyName.Substring(s_item.Length + 1);

					// A path without an id goes through the numeric index walk.
					IC1NavigationListItemCollectionOwner target = GetItemByPath(s_item);	// fast search for item
					if (target == null)
						return;
					item = target as C1NavigationListItem;
					if (item != null)
					{
						Hashtable itemProps = new Hashtable();
						itemProps[propertyName] = value;
						item.LoadPropertiesFromClientData(itemProps);
						return;
					}
				}

				if (item == null)
				{
					switch (propertyName)
					{
						case "ActiveUpdatePanelIndex":
							this.ActiveUpdatePanelIndex = C1ThemeableControl.IntFromArray(value);
							break;
						case "ExpandedItemPath":
							this.ExpandedItemPath = C1ThemeableControl.TextFromArray(value);
							break;
						case "AllowEdit":
							this.AllowEdit = C1ThemeableControl.ToBoolean(value);
							break;
						case "Enabled":
							this.Enabled = C1ThemeableControl.ToBoolean(value);
							break;
						case "DisplayVisible":
							DisplayVisible = C1ThemeableControl.ToBoolean(value);
							break;
						case "LoadOnDemand":
							LoadOnDemand = C1ThemeableControl.ToBoolean(value);
							break;
						case "NavigationListType":
							NavigationListType = (C1NavigationListType)C1ThemeableControl.IntFromArray(value);
							break;
						case "Text":
							Text = C1ThemeableControl.TextFromArray(value);
							break;
						// Entries whose path no longer resolves to an item are ignored.
						case "TrackedItemsState":

							_trackedItemsState = value as System.Collections.Hashtable;

							if (_trackedItemsState != null)
							{
								foreach (DictionaryEntry x in _trackedItemsState)
								{
									string json_item_path = (string)x.Key;
									Hashtable json_item_value = (Hashtable)x.Value;
									C1NavigationListItem item1 = GetItemByPath(json_item_path) as C1NavigationListItem;	// fast search for item
									if (item1 != null)
									{
										item1.LoadPropertiesFromClientData(json_item_value);
									}
								}
							}
							break;
					}
				}
			}

			base.LoadPropertyFromClientData(propertyName, value);
		}

		/// <summary>
		/// Raises events connected with post back data.
		/// </summary>
		/// <param name="eventName"></param>
		/// <returns></returns>
		protected override bool LoadEventFromClientData(string eventName)
		{
			string navigationItemPath = "";
			string _items = "";

			int colonIndex;
			if (eventName.StartsWith("item:"))
			{
				eventName = eventName.Substring("item:".Length);
				colonIndex = eventName.IndexOf(":");
				if (colonIndex == -1)
					return false;

				LoadEventRelated(eventName, out eventName, out navigationItemPath, out _items);
			}

			switch (eventName)
			{
				case "ItemDelete":
					_deletedItems.Add(new KeyValuePair<string, string>(navigationItemPath, _items));
					return true;
				case "Click":
					_clickedItems.Add(new KeyValuePair<string, string>(navigationItemPath, _items));
					return true;
				case "ItemCheckedChanged":
				case "CheckedChanged":
					_vAlChItems.Add(new KeyValuePair<string, string>(navigationItemPath, _items));
					return true;
			}

			return false;
		}

		/// <summary>
		/// Path of the expanded item.
		/// </summary>
		[DefaultValue("r")]
		[Json(true)]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[C1Description("C1NavigationList.ExpandedItemPath")]
		public string ExpandedItemPath
		{
			get
			{
				// When nothing is stored, the root path "r" is used.
				return (string)ViewState["ExpandedItemPath"] ?? "r";
			}
			set
			{
				if (ExpandedItemPath != value)
				{
					ViewState["ExpandedItemPath"] = value;
					OnPropertyChanged("ExpandedItemPath");
					// A new path forces a rebuild on the next EnsureChildControls call.
					_redrawItems = true;
				}
			}
		}

		internal void ReadPathToExpand()
		{
			if (Common.IsJavascriptDisabled)
			{
				string hiddenFieldName = this.ID + "_PathToExpand";
				string val = this.Page.Request.Params[hiddenFieldName];

				if (!string.IsNullOrEmpty(val))
				{
					ExpandedItemPath = val;
				}
			}
		}

		/// <summary>
		/// Raises the item click, checked changed and delete events collected from the client data.
		/// Each event is raised for the proper item.
		/// </summary>
		protected override void RaiseLoadedEvents()
		{
			EnsureDataBound();

			// clicked items
			for (int i = 0; i < _clickedItems.Count; i++)
			{
				var pair = _clickedItems[i];
				C1NavigationListItem item = GetItemByPath(pair) as C1NavigationListItem;
				if (item != null)
				{
					if (_click != null)
					{
						_click(this, new C1NavigationListBaseEventArgs(item));
					}

					item.CallClickHandler(this);

					// A click on a non-group item with children asks the client to expand it.
					if (item.Items.Count > 0 && !(item is C1NavigationListGroupItem))
					{
						this.OnLoadedChanged(this, "TRY_EXPAND_CLICKED_ITEM_" + item.Path);
					}
				}
			}

			// checked changed
			for (int i = 0; i < _vAlChItems.Count; i++)
			{
				var pair = _vAlChItems[i];
				C1NavigationListItem item = GetItemByPath(pair) as C1NavigationListItem;
				if (item != null)
				{
					if (_checkedChanged != null)
					{
						_checkedChanged(this, new C1NavigationListBaseEventArgs(item));
					}

					if (item is C1NavigationListOptionItem)
					{
						((C1NavigationListOptionItem)item).RaiseChekedChangeEvent(this);
					}
					else if (item is C1NavigationListSwitchItem)
					{
						((C1NavigationListSwitchItem)item).RaiseChekedChangeEvent(this);
					}
				}
			}

			// Targets are collected before any removal, because removing an item shifts sibling
			// indices and would break path lookups for later deletions.
			List<C1NavigationListItem> toBeRemovedItems = new List<C1NavigationListItem>();

			// removed items
			for (int i = 0; i < _deletedItems.Count; i++)
			{
				var pair = _deletedItems[i];
				C1NavigationListItem item = GetItemByPath(pair) as C1NavigationListItem;
				if (item != null)
				{
					toBeRemovedItems.Add(item);
				}
			}
			for (int i = 0; i < toBeRemovedItems.Count; i++)
			{
				C1NavigationListItem item = toBeRemovedItems[i];

				if (_itemDelete != null)
				{
					_itemDelete(item, new ItemDeleteEventArgs(item));
				}

				// remove the item after the event fired
				item.Owner.Items.Remove(item);
			}


			// The queues are replaced so events are not raised again on a later call.
			_clickedItems = new List<KeyValuePair<string, string>>();
			_deletedItems = new List<KeyValuePair<string, string>>();
			_vAlChItems = new List<KeyValuePair<string, string>>();
		}

		#region ** json

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Json(true)]
		public System.Collections.Hashtable TrackedItemsState
		{
			get
			{
				Hashtable res = new Hashtable();
				if (_trackedItemsState != null)
				{
					IC1NavigationListItemCollectionOwner item;
					foreach (DictionaryEntry tis in _trackedItemsState)
					{
						item = GetItemByPath((string)tis.Key);
						if (item != null)
							res[tis.Key] = item;
					}
				}
				return res;
			}
		}

		#endregion


		string IUrlResolutionService.ResolveClientUrl(string relativeUrl)
		{
			return ResolveClientUrlInternal(relativeUrl);
		}

		internal string ResolveClientUrlInternal(string url)
		{
			return Common.GetPlatformResourceUrl(this, this.Page, url);
		}

		#region ** master control support
		
		/// <summary>
		/// Track items in view state.
		/// </summary>
		protected override void TrackViewState()
		{
			base.TrackViewState();

			((IStateManager)Items).TrackViewState();
			((IStateManager)ItemDefaults).TrackViewState();
		}


		/// <summary>
		/// Save items in to view state.
		/// </summary>
		/// <returns></returns>
		protected override object SaveViewState()
		{
			// Slots are control state, items and item defaults. Item state is saved only when
			// TrackItemsStructure is set.
			object[] values = new object[3];

			// control
			values[0] = base.SaveViewState();
			bool isViewStateSet = (values[0] != null);

			// items
			if (TrackItemsStructure)
			{
				values[1] = ((IStateManager)Items).SaveViewState();
			}
			// item defaults
			if (_itemDefaults != null)
			{
				values[2] = ((IStateManager)_itemDefaults).SaveViewState();
			}

			// Returns null when neither control nor item state exists; defaults alone are then not
			// persisted.
			return (isViewStateSet || values[1] != null) ? values : null;
		}

		/// <summary>
		/// Load items from view state.
		/// </summary>
		/// <param name="state"></param>
		protected override void LoadViewState(object state)
		{
			if (state != null)
			{
				object[] values = (object[])state;
				// control
				if (values[0] != null)
					base.LoadViewState(values[0]);
				// items
				if (values[1] != null)
					((IStateManager)Items).LoadViewState(values[1]);
				// item defaults
				if (values[2] != null)
					((IStateManager)ItemDefaults).LoadViewState(values[2]);
			}
		}

		/// <summary>
		/// Gets or sets URL to an image to use on the Home Screen as an icon when the web application is bookmarked on a device (iPhone/iPod/iPad).
		/// </summary>
		[DefaultValue("cres:HomeScreenIcon.png")]
		[C1Category("Category.WebApplication")]
		[C1Description("C1ViewPort.HomeScreenImageUrl")]
		[Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[LayoutAttribute(LayoutType.Misc)]
		[UrlProperty]
		public virtual string HomeScreenImageUrl
		{
			get
			{
				if (ViewState["HomeScreenImageUrl"] != null)
					return (string)ViewState["HomeScreenImageUrl"];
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
		/// Gets or sets URL to an image that is shown as the initial image when web application gets launched from the Home Screen.
		/// </summary>
		[UrlProperty]
		[DefaultValue("cres:StartupImage.png")]
		[C1Category("Category.WebApplication")]
		[C1Description("C1ViewPort.StartupImageUrl")]
		[Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[LayoutAttribute(LayoutType.Misc)]
		public virtual string StartupImageUrl
		{
			get
			{
				if (ViewState["StartupImageUrl"] != null)
					return (string)ViewState["StartupImageUrl"];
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
		/// Gets or sets a value indicating whether the web application can run in full-screen mode.
		/// </summary>
		[DefaultValue(false)]
		[C1Category("Category.WebApplication")]
		[C1Description("C1ViewPort.FullScreenCapable")]
		[LayoutAttribute(LayoutType.Misc)]
		public virtual bool FullScreenCapable
		{
			get
			{
				return (ViewState["FullScreenCapable"] != null && (bool)ViewState["FullScreenCapable"]);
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
		/// Gets or sets a value indicating the style of the Status Bar to use when the web application gets launched from the Home Screen.
		/// </summary>
		[DefaultValue(C1.Web.iPhone.StatusBarStyle.Standard)]
		[C1Description("C1ViewPort.StatusBarStyle")]
		[Json(true, true, C1.Web.iPhone.StatusBarStyle.Standard)]
		[C1Category("Category.WebApplication")]
		[LayoutAttribute(LayoutType.Misc)]
		public StatusBarStyle StatusBarStyle
		{
			get
			{
				if (ViewState["StatusBarStyle"] != null)
					return (StatusBarStyle)ViewState["StatusBarStyle"];
				return C1.Web.iPhone.StatusBarStyle.Standard;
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

		/// <summary>
		/// Maps an exact item type name to a new instance; unknown names produce a plain item.
		/// </summary>
		internal static C1NavigationListItem GetItemInstanceByTypeString(string s)
		{
			switch (s)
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
		/// Resolves a client path string to an item; a "__d_" marker splits the text into path and
		/// item id, otherwise the id is whatever follows the first '|'. Any exception is swallowed
		/// after tracing its message, and null is returned.
		/// </summary>
		private IC1NavigationListItemCollectionOwner GetItemByPath(string s)
		{
			string[] ss;
			try
			{
				// conversion from ajax
				if (s.IndexOf("__d_") != -1)
				{
					ss = s.Split(new string[] { "__d_" }, StringSplitOptions.RemoveEmptyEntries);
					return GetItemByPath(new KeyValuePair<string, string>(ss[0], (ss.Length > 1) ? ss[1] : ""));
				}

				ss = s.Split('|');
				// The whole string, not just the part before '|', is passed as the path key, so a
				// path carrying "|id" only resolves through the id lookup in the overload below.
				return GetItemByPath(new KeyValuePair<string, string>(s, (ss.Length > 1) ? ss[1] : ""));
			}
			catch (Exception e)
			{
				Trace.TraceError(e.Message);
			}

			return null;
		}


		/// <summary>
		/// Prefers the item id when one is given, but accepts the found item only if its path
		/// agrees with the key up to the last step; otherwise falls back to walking the numeric
		/// path.
		/// </summary>
		private IC1NavigationListItemCollectionOwner GetItemByPath(KeyValuePair<string, string> pair)
		{
			string clientID = pair.Value;
			IC1NavigationListItemCollectionOwner it;
			if (!string.IsNullOrEmpty(clientID))
			{
				clientID = NormalizeId(clientID);
				it = FindItemByID(clientID);
				if (it != null)
				{
					if (StringsAreEqualAlongStep(pair.Key, it.Path))
					{
						return it;
					}
				}
			}

			string itemPath = pair.Key;
			// "r" is the root path and resolves to the control itself.
			if (itemPath == "r")
			{
				return this;
			}
			if (itemPath.StartsWith("r_"))
			{
				itemPath = itemPath.Substring(2);
			}
			// Each step after "r_" is a zero-based child index, so "r_2_0" is the first child of
			// the third top-level item. An index that is out of range makes the whole lookup
			// return null.
			string[] s = itemPath.Split('_');
			IC1NavigationListItemCollectionOwner firstParent = this;
			for (int i = 0; i < s.Length; i++)
			{
				int currentStepIdx = C1ThemeableControl.IntFromArray(s[i]);
				if (firstParent.Items.Count >= 0 && currentStepIdx < firstParent.Items.Count)
					firstParent = firstParent.Items[currentStepIdx];
				else
					return null;
			}

			return firstParent;
		}

		/// <summary>
		/// Verifies whether a specified step index is in correct sequence in both strings: expected one and current one.
		/// </summary>
		/// <param name="expected"></param>
		/// <param name="currentPath"></param>
		/// <returns>
		/// 	<c>true</c> if strings are similar; otherwise, <c>false</c>.
		/// </returns>
		private bool StringsAreEqualAlongStep(string expected, string currentPath)
		{
			// Two single-step paths always count as equal. Otherwise the paths must have their
			// last '_' at the same position and the same prefix before it, so "r_1_3" matches
			// "r_1_5" (same parent) but not "r_2_3".
			if (expected.IndexOf("_") == -1 && currentPath.IndexOf("_") == -1)
			{
				return true;
			}
			if (expected.LastIndexOf("_") == currentPath.LastIndexOf("_"))
			{
				expected = expected.Substring(0, expected.LastIndexOf("_"));
				currentPath = currentPath.Substring(0, currentPath.LastIndexOf("_"));
				if (expected == currentPath)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Splits "path|id:event" into its parts; the event name is everything after the first ':'
		/// and the id is empty when no '|' is present. The caller has already checked that a ':'
		/// exists.
		/// </summary>
		void LoadEventRelated(string postDataValue, out string eventArgument, out string itemPath, out string itemId)
		{
			int colonIndex = postDataValue.IndexOf(":");
			eventArgument = postDataValue.Substring(colonIndex + 1);
			string pathAndId = postDataValue.Substring(0, colonIndex);
			string[] parts = pathAndId.Split('|');
			itemPath = parts[0];
			if (parts.Length > 1)
				itemId = parts[1];
			else
				itemId = "";
		}

		/// <summary>
		/// Strips this control's ClientID prefix and any "LevelContainer_r..." segments so a
		/// client-side element id compares with item ID or ClientID. Ids without the prefix, or
		/// equal to the bare prefix, are returned unchanged.
		/// </summary>
		private string NormalizeId(string itemId)
		{
			string prefix = this.ClientID + "_";

			// JavaScript client may pass a prefixed or legacy item id.
			if (itemId.IndexOf(prefix) == 0 && itemId.Length > prefix.Length)
			{
				itemId = itemId.Substring(this.ClientID.Length + 1);

				Regex r = new Regex("(LevelContainer_r(_|[0-9])*)");
				itemId = r.Replace(itemId, "");
			}

			return itemId;
		}

		internal void OnItemPropertyChanged(C1ItemPropertyChangedEventArgs eventArgs)
		{
			if (_itemPropertyChanged != null)
			{
				_itemPropertyChanged(this, eventArgs);
			}
		}

		private string GetClientIDFromID(string s)
		{
			if (IsDesignMode)
			{
				return s;
			}

			ControlCollection cc = this.Page.Controls;
			string result = FindClientID(cc, s);
			if (result != "")
				s = result;

			return s;
		}

		/// <summary>
		/// Depth-first search of the page tree by ID. The first match returns its ClientID, and an
		/// empty string means not found.
		/// </summary>
		private string FindClientID(ControlCollection cc, string s)
		{
			if (cc != null)
			{
				for (int i = 0; i < cc.Count; i++)
				{
					Control control = cc[i];
					if (control.ID == s)
					{
						return control.ClientID;
					}
					else
					{
						string res = "";
						if (control is System.Web.UI.UserControl)
						{
							res = FindClientID(((System.Web.UI.UserControl)control).Controls, s);
						}
						else
						{
							res = FindClientID(control.Controls, s);
						}
						if (res != "")
						{
							return res;
						}
					}
				}
			}
			return "";
		}

		internal static string GetImageCssClass(ImagePosition ip, string imgUrl)
		{
			switch (ip)
			{
				case ImagePosition.Auto:
				case ImagePosition.Left:
					return "C1Image C1LeftImage";
				case ImagePosition.Right:
					return "C1Image C1RightImage";
			}

			return "C1Image C1LeftImage";
		}

		/// <summary>
		/// Walks up the parents to the first control that has a design-time site.
		/// </summary>
		internal System.ComponentModel.ISite GetSite()
		{
			if (this.Site != null)
			{
				return this.Site;
			}

			Control c = this.Parent;
			while (c != null)
			{
				if (c.Site != null)
				{
					return c.Site;
				}
				else
				{
					c = c.Parent;
				}
			}

			return null;
		}

		/// <summary>
		/// An empty NavigateUrl gives a script link that does nothing, so the anchor stays
		/// clickable without navigating.
		/// </summary>
		internal string GetNavigationUrl(C1NavigationListLinkItem navigationListLinkItem)
		{
			string navigateUrl = this.ResolveClientUrl(navigationListLinkItem.NavigateUrl);
			if (navigateUrl.Length > 0)
			{
				return navigateUrl;
			}

			return "javascript:void(null);";
		}

		/// <summary>
		/// Rebinds on every callback when a data source is set, so items resolved by path come from
		/// fresh data rather than from an earlier page state.
		/// </summary>
		string ICallbackEventHandler.GetCallbackResult()
		{
			try
			{
				// it's important to call data binding on any callback
				if (!IsDesignMode)
				{
					if (!string.IsNullOrEmpty(this.DataSourceID) || this.DataSource != null)
					{
						this.DataBind();
					}
				}

				ProcessCallbackResult(_responseJsonID);

				return _ajaxHelper.PrepareResponse(_responseJSonObject);
			}
			catch (Exception e1)
			{
				return _ajaxHelper.PrepareResponse(e1);
			}
		}

		void ICallbackEventHandler.RaiseCallbackEvent(string eventArgument)
		{
			_responseJsonID = _ajaxHelper.ProcessRequest(eventArgument);
		}

		/// <summary>
		/// The callback payload is optional JSON state, then the separator, then the command text.
		/// The state is applied first so that the following events and the response see the
		/// client's values.
		/// </summary>
		private void ProcessCallbackResult(string callbackResult)
		{
			EnsureChildControls();
			if (!string.IsNullOrEmpty(callbackResult))
			{
				// a long separator has low risk of being contained in the callback data
				int jsoninfopos = callbackResult.IndexOf("*!||!|-||*");
				Hashtable json_obj = null;
				if (jsoninfopos != -1)
				{
					string json = callbackResult.Substring(0, jsoninfopos);
					callbackResult = callbackResult.Substring(jsoninfopos + "*!||!|-||*".Length);
					json_obj = JsonHelper.StringToObject(json);
					if (json_obj != null)
					{
						base.LoadPropertiesFromClientDataInternal(json_obj);
					}
				}

				string postDataValue;

				if (callbackResult.StartsWith("item-click:"))
				{
					postDataValue = "ok";
				}
				else if (callbackResult.StartsWith("item-delete:"))
				{
					postDataValue = "ok";
				}
				else
				{
					postDataValue = "ok";
				}

				RaisePostDataChangedEvent();

				string s = JsonHelper.ObjectToString(this, this);
				// The response mirrors the request format: the serialized control, the same
				// separator, then the result text.
				_responseJSonObject = s + "*!||!|-||*" + GetResultClientData(postDataValue);
			}
			else
			{
				// An empty callback argument is treated as a failed request; GetCallbackResult
				// turns the exception into an error response.
				throw new HttpException("Ajax Request failed because of null parameter.");
			}
		}

		private object GetResultClientData(string postDataValue)
		{
			return postDataValue;
		}
	}
}
