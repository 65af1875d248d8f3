namespace C1.Web.iPhone.C1NavigationList
{
  #region Using Directives
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Drawing.Design;
  using System.Threading;
  using System.Web;
  using System.Web.UI;
  using System.Web.UI.Design;
  using System.Web.UI.WebControls;
  using C1.Web.iPhone.Design.Lists;
  using C1.Web.iPhone.C1ViewPort;
  #endregion

  /// <summary>
  /// Base class for any type of navigation list item.
  /// </summary>
  [ToolboxItem(false)]
  [DefaultProperty("Text")]
  public class C1NavigationListItem : IPhoneElement, IC1NavigationListItemCollectionOwner, INamingContainer, IUrlResolutionService, IStateManager, IComponentContainer
  {
    #region Fields (C1NavigationListItem) 

    private C1NavigationListItemTemplateContainer _templateContainer;
    private C1NavigationListItemCollection _items;
    private IC1NavigationListItemCollectionOwner _owner;
    private ITemplate _template;
    private C1NavigationListBaseEventHandler postBackOnClickEventHandler;
    #pragma warning disable 169, 649
    internal bool DelayMarkDirty;
    #pragma warning restore 169, 649

    internal SubList _subList;
    private bool isTrackingViewState = false;
    internal bool _needUpdateProperties = true;

    #endregion Fields 

    #region Constructors (C1NavigationListItem) 

    /// <summary>
    /// Creates a new instance of this class.
    /// </summary>
    public C1NavigationListItem()
      : base(HtmlTextWriterTag.Li)
    {
      _items = new C1NavigationListItemCollection(this);
    }

    /// <summary>
    /// Creates a new instance of this class.
    /// </summary>
    /// <param name="text">The main item text to use, when no template is used.</param>
    public C1NavigationListItem(string text)
      : this()
    {
      this.Text = text;
    }

    /// <summary>
    /// Creates a new instance of this class.
    /// </summary>
    /// <param name="text">The main item text to use, when no template is used.</param>
    /// <param name="detailText">The detail text to use.</param>
    public C1NavigationListItem(string text, string detailText)
      : this()
    {
      this.DetailText = detailText;
      this.Text = text;
    }

    /// <summary>
    /// Creates a new instance of this class.
    /// </summary>
    /// <param name="text">The main item text to use, when no template is used.</param>
    /// <param name="detailText">The detail text to use.</param>
    /// <param name="bottomText">The bottom text to use.</param>
    public C1NavigationListItem(string text, string detailText, string bottomText)
      : this()
    {
      this.Text = text;
      this.DetailText = detailText;
      this.BottomText = bottomText;
    }
    #endregion Constructors 

    #region Properties (C1NavigationListItem) 
  
    #region Properties (C1NavigationListItem) 
 
    /// <summary>
    /// Gets or sets a value indicating whether the item can be edited.
    /// </summary>
    [C1Description("C1NavigationListItem.AllowEdit")]
    [C1Category("Category.Behavior")]
    [DefaultValue(false)]
    [Json(true, true, false)]
    [Layout(LayoutType.Behavior)]
    public virtual bool AllowEdit
    {
      get
      {
        // An unset value reads as false. The setter writes view state only on change, and unlike
        // the other properties raises no change notification.
        return (this.ViewState["AllowEdit"] != null) && (bool)this.ViewState["AllowEdit"];
      }
      set
      {
        if (this.AllowEdit != value)
        {
          this.ViewState["AllowEdit"] = value;
        }
      }
    }
 
    /// <summary>
    /// Gets or sets a value indicating whether cause validation when this item is clicked.
    /// </summary>
    [Bindable(false)]
    [DefaultValue(true)]
    [C1Description("C1NavigationListItem.CausesValidation")]
    [C1Category("Category.Behavior")]
    [Json(true, true, true)]
    [Layout(LayoutType.Behavior)]
    public bool CausesValidation
    {
      get
      {
        // Defaults to true when never set, so validation runs unless turned off.
        return (bool)(ViewState["CausesValidation"] ?? true);
      }
      set
      {
        if (this.CausesValidation != value)
        {
          ViewState["CausesValidation"] = value;
          this.OnItemPropertyChanged( "CausesValidation", value);
        }
      }
    }
 
    /// <summary>
    /// Gets or sets the group of controls for which this nav list item causes validation when it posts back to the server.
    /// </summary>
    [C1Description("C1NavigationListItem.ValidationGroup")]
    [C1Category("Category.Behavior")]
    [Bindable(false)]
    [DefaultValue("")]
    [Json(true, true, "")]
    [Layout(LayoutType.Behavior)]
    public string ValidationGroup
    {
      get
      {
        return (string)(ViewState["ValidationGroup"] ?? "");
      }
      set
      {
        if (this.ValidationGroup != value)
        {
          ViewState["ValidationGroup"] = value;
          this.OnItemPropertyChanged("ValidationGroup", value);
        }
      }
    }
 
    /// <summary>
    /// Gets the Javascript event that is used to postback to server when this link item is clicked.
    /// </summary>
    [DefaultValue(false)]
    [Json(true, true, false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool PostBackOnClick 
    {
      get 
      { 
        // True as soon as any server Click handler is attached. The client side reads this through
        // its JSON serialization to decide whether a click posts back.
        return (this.postBackOnClickEventHandler != null); 
      }
    }

    /// <summary>
    /// Occurs when a navigation list item is clicked.
    /// </summary>
    [C1Category("Category.Events")]
    [C1Description("C1NavigationListItem.Click")]
    [Browsable(true)]
    public event C1NavigationListBaseEventHandler Click
    {
      add
      {
        C1NavigationListBaseEventHandler clickHandler = this.postBackOnClickEventHandler;
        C1NavigationListBaseEventHandler handler2;
        // Lock-free add: the new delegate is built from a snapshot and published with
        // CompareExchange only if the field still holds that snapshot; otherwise the loop retries
        // with the value another thread stored in the meantime.
        do
        {
          handler2 = clickHandler;
          C1NavigationListBaseEventHandler handler3 = (C1NavigationListBaseEventHandler)System.Delegate.Combine(handler2, value);
          clickHandler = Interlocked.CompareExchange<C1NavigationListBaseEventHandler>(ref this.postBackOnClickEventHandler, handler3, handler2);
        }
        while (clickHandler != handler2);
      }
      remove
      {
        C1NavigationListBaseEventHandler clickHandler = postBackOnClickEventHandler;
        C1NavigationListBaseEventHandler handler2;
        // Same compare-and-swap retry as the add accessor, so a concurrent add and remove never
        // lose each other's change.
        do
        {
          handler2 = clickHandler;
          C1NavigationListBaseEventHandler handler3 = (C1NavigationListBaseEventHandler)System.Delegate.Remove(handler2, value);
          clickHandler = Interlocked.CompareExchange<C1NavigationListBaseEventHandler>(ref this.postBackOnClickEventHandler, handler3, handler2);
        }
        while (clickHandler != handler2);
      }
    }

  
    /// <summary>
    /// Gets the text string considering from the upper item firstly. 
    /// If cannot found anyone then uses the NavigationList's Text as value.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Json(true)]
    public virtual string UpperItemText
    {
      get
      {
        string result = "";
        IC1NavigationListItemCollectionOwner owner = this.Owner;
        // Walks up the owner chain until a non-empty caption is found. Group items are skipped
        // because they do not open a view of their own, so the header shows the nearest real item
        // or the list itself.
        while (owner != null && result == "")
        {
          if (!(owner is C1NavigationListGroupItem))
          {
            if (owner is C1NavigationListItem)
            {
              // ViewPortText takes precedence over Text, so an item can show a different caption
              // in the view port header than in the list row.
              result = string.IsNullOrEmpty(((C1NavigationListItem)owner).ViewPortText) ? 
                ((C1NavigationListItem)owner).Text : ((C1NavigationListItem)owner).ViewPortText;
            }
            else if (owner is C1NavigationList)
            {
              result = ((C1NavigationList)owner).Text;
            }
          }
          owner = owner.Owner;
        }
        return result;
      }
    }

    /// <summary>
    /// Gets the path of the first item from the upper items. Group was not consider as an item.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Json(true)]
    public virtual string UpperItemPath
    {
      get
      {
        IC1NavigationListItemCollectionOwner owner = this.Owner;
        // Groups are transparent for navigation, so the loop climbs past any number of nested
        // groups to the first non-group owner.
        while (owner != null && owner is C1NavigationListGroupItem)
        {
          owner = owner.Owner;
        }
        return owner.Path; 
      }
    }

    /// <summary>
    /// Gets the item path within the underlying C1NavigationList control.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Json(true)]
    public virtual string Path
    {
      get 
      {
        // Each level appends "_" plus the zero-based index within its owner, so the path of the
        // second child of the first root item is the list's path followed by "_0_1". An index
        // change, by insert or removal, changes the path of the item and of all its descendants.
        string result = this.Owner.Path + "_" + this.Index;
        return result;
      }
    }

    /// <summary>
    /// Gets or sets the detail text associated with the item. 
    /// The detail text shown in a separate area located on the right edge at the list item. 
    /// </summary>
    [C1Description("C1NavigationListItem.DetailText")]
    [C1Category("Category.Appearance")]
    [DefaultValue("")]
    [Json(true, true, "")]
    [Layout(LayoutType.Appearance)]
    public virtual string DetailText
    {
      get 
      {
        return (ViewState["DetailText"] != null) ? (string)ViewState["DetailText"] : "";
      }
      set 
      {
        if (this.DetailText != value)
        {
          ViewState["DetailText"] = value;
          this.OnItemPropertyChanged("DetailText", value);
        }
      }
    }
  
    /// <summary>
    /// Gets or sets the alternative text apperar in the ViewPort Header, when navigated to child list.
    /// If empty then item's Text will used instead. 
    /// </summary>
    [C1Description("C1NavigationListItem.ViewPortText")]
    [DefaultValue("")]
    [Json(true, true, "")]
    [Layout(LayoutType.Appearance)]
    public virtual string ViewPortText
    {
      get 
      {
        return (ViewState["ViewPortText"] != null) ? (string)ViewState["ViewPortText"] : "";
      }
      set 
      {
        if (this.ViewPortText != value)
        {
          ViewState["ViewPortText"] = value;
          this.OnItemPropertyChanged("ViewPortText", value);
        }
      }
    }
   
    /// <summary>
    /// Gets or sets the navigation bar type applied to a ViewPort Header 
    /// when this item opens a new child nav list.
    /// </summary>
    [C1Description("C1NavigationListItem.ViewPortNavigationBarType")]
    [C1Category("Category.Behavior")]
    [DefaultValue(C1NavigationBarType.TitleBar)]
    [Json(true, true, C1NavigationBarType.TitleBar)]
    [Layout(LayoutType.Behavior)]
    public virtual C1NavigationBarType ViewPortNavigationBarType
    {
      get 
      {
        return (ViewState["ViewPortNavigationBarType"] != null) ? 
          (C1NavigationBarType)ViewState["ViewPortNavigationBarType"] : C1NavigationBarType.TitleBar;
      }
      set 
      {
        if (this.ViewPortNavigationBarType != value)
        {
          ViewState["ViewPortNavigationBarType"] = value;
          this.OnItemPropertyChanged("ViewPortNavigationBarType", value);
        }
      }
    }
 
    /// <summary>
    /// Gets or sets the main item text.
    /// </summary>
    [C1Description("C1NavigationListItem.Text")]
    [C1Category("Category.Appearance")]
    [DefaultValue("")]
    [Json(true, true, "")]
    [Layout(LayoutType.Appearance)]
    public virtual string Text
    {
      get 
      {
        return (ViewState["Text"] != null) ? (string)ViewState["Text"] : "";
      }
      set 
      {
        if (this.Text != value)
        {
          ViewState["Text"] = value;
          this.OnItemPropertyChanged("Text", value);
        }
      }
    }
 
    /// <summary>
    /// Gets or sets the text shown above the main text content. Typical usage is to group list items together.
    /// </summary>
    [C1Description("C1NavigationListItem.TopText")]
    [C1Category("Category.Appearance")]
    [DefaultValue("")]
    [Json(true, true, "")]
    [Layout(LayoutType.Appearance)]
    public virtual string TopText
    {
      get 
      {
        return (ViewState["TopText"] != null) ? (string)ViewState["TopText"] : "";
      }
      set 
      {
        if (this.TopText != value)
        {
          ViewState["TopText"] = value;
          this.OnItemPropertyChanged("TopText", value);
        }
      }
    }
 
    /// <summary>
    /// Gets or sets the text shown below the main text content. 
    /// Typical usage is to shown additional info to the detail text.
    /// </summary>
    [C1Description("C1NavigationListItem.BottomText")]
    [C1Category("Category.Appearance")]
    [DefaultValue("")]
    [Json(true, true, "")]
    [Layout(LayoutType.Appearance)]
    public virtual string BottomText
    {
      get 
      {
        return (ViewState["BottomText"] != null) ? (string)ViewState["BottomText"] : "";
      }
      set 
      {
        if (this.BottomText != value)
        {
          ViewState["BottomText"] = value;
          this.OnItemPropertyChanged("BottomText", value);
        }
      }
    }

    /// <summary>
    /// Gets the client identifier of the item.
    /// </summary>
    [Json(true, true, "")]
    public override string ClientID
    {
      get
      {
        return base.ClientID;
      }
    }

    /// <summary>
    /// Gets or sets whether the list item is visible.
    /// </summary>
    [C1Description("C1NavigationListItem.DisplayVisible")]
    [DefaultValue(true)]
    [Json(true, true, true)]
    [Layout(LayoutType.Appearance)]
    public bool DisplayVisible
    {
      get 
      {
        // Unset means visible; only an explicit false hides the item.
        return (ViewState["DisplayVisible"] == null || (bool)ViewState["DisplayVisible"]);
      }
      set 
      {
        if (this.DisplayVisible != value)
        {
          ViewState["DisplayVisible"] = value;
          OnItemPropertyChanged("DisplayVisible", value);
        }
      }
    }

    /// <summary>
    /// Gets or sets the enabled status of the list item.
    /// </summary>
    [Json(true, true, true)]
    [Layout(LayoutType.Appearance)]
    public override bool Enabled
    {
      get 
      {
        return (ViewState["Enabled"] == null || (bool)ViewState["Enabled"]);
      }
      set 
      {
        if (this.Enabled != value)
        {
          ViewState["Enabled"] = value;
          OnItemPropertyChanged("Enabled", value);
        }
      }
    }
  
    /// <summary>
    /// Gets or sets the url of the image shown to the left of the item's text.
    /// </summary>
    [Editor(typeof(ImageUrlEditor), typeof(UITypeEditor))]
    [C1Description("C1NavigationListItem.ImageUrl")]
    [UrlProperty]
    [NotifyParentProperty(true)]
    [C1Category("Category.Appearance")]
    [DefaultValue("")]
    [Json(true, true, "")]
    [Layout(LayoutType.Appearance)]
    public virtual string ImageUrl
    {
      get 
      {
        return (ViewState["ImageUrl"] != null) ? (string)ViewState["ImageUrl"] : "";
      }
      set 
      {
        if (this.ImageUrl != value)
        {
          ViewState["ImageUrl"] = value;
          OnItemPropertyChanged("ImageUrl", value);
        }
      }
    }

    /// <summary>
    /// If an image is specified, the position indicates where the image will be rendered on the left or right.
    /// </summary>
    [C1Description("C1NavigationListItem.ImagePosition")]
    [C1Category("Category.Appearance")]
    [DefaultValue(ImagePosition.Auto)]
    [Json(true, true, ImagePosition.Auto)]
    [Layout(LayoutType.Appearance)]
    [NotifyParentProperty(true)]
    public ImagePosition ImagePosition
    {
      get
      {
        return (ViewState["ImagePosition"] != null) ? (ImagePosition)ViewState["ImagePosition"] : ImagePosition.Auto;
      }
      set
      {
        if (this.ImagePosition != value)
        {
          ViewState["ImagePosition"] = value;
          OnItemPropertyChanged("ImagePosition", value);
        }
      }
    }

    /// <summary>
    /// Gets or sets the top offset of the image.
    /// </summary>
    [C1Description("C1NavigationListItem.ImagePaddingTop")]
    [NotifyParentProperty(true)]
    [Layout(LayoutType.Appearance)]
    [DefaultValue(typeof(Unit), "")]
    public virtual Unit ImagePaddingTop
    {
      get
      {
        return (ViewState["ImagePaddingTop"] != null) ? (Unit)ViewState["ImagePaddingTop"] : Unit.Empty;
      }
      set
      {
        if (this.ImagePaddingTop != value)
        {
          ViewState["ImagePaddingTop"] = value;
          OnItemPropertyChanged("ImagePaddingTop", value);
        }
      }
    }

    /// <summary>
    /// Gets or sets the left offset of the image.
    /// </summary>
    [C1Description("C1NavigationListItem.ImagePaddingLeft")]
    [NotifyParentProperty(true)]
    [Layout(LayoutType.Appearance)]
    [DefaultValue(typeof(Unit), "")]
    public virtual Unit ImagePaddingLeft
    {
      get
      {
        return (ViewState["ImagePaddingLeft"] != null) ? (Unit)ViewState["ImagePaddingLeft"] : Unit.Empty;
      }
      set
      {
        if (this.ImagePaddingLeft != value)
        {
          ViewState["ImagePaddingLeft"] = value;
          OnItemPropertyChanged("ImagePaddingLeft", value);
        }
      }
    }

    /// <summary>
    /// Gets or sets the width of the image.
    /// </summary>
    [C1Description("C1NavigationListItem.ImageWidth")]
    [NotifyParentProperty(true)]
    [Layout(LayoutType.Appearance)]
    [DefaultValue(typeof(Unit), "")]
    [Json(true, true, "")]
    public virtual Unit ImageWidth
    {
      get
      {
        return (ViewState["ImageWidth"] != null) ? (Unit)ViewState["ImageWidth"] : Unit.Empty;
      }
      set
      {
        if (this.ImageWidth != value)
        {
          // Empty units are allowed and mean no size; any negative number is rejected before it is
          // stored. The same rule applies to the other size properties.
          if (!value.IsEmpty && (value.Value < 0))
          {
            throw new HttpException(
              string.Format(C1Localizer.GetString("Format_NegativeValuesForThePropertyAreNotAllowed"), "ImageWidth"));
          }
          ViewState["ImageWidth"] = value;
          OnItemPropertyChanged("ImageWidth", value);
        }
      }
    }

    /// <summary>
    /// Gets or sets the height of the image.
    /// </summary>
    [C1Description("C1NavigationListItem.ImageHeight")]
    [NotifyParentProperty(true)]
    [Layout(LayoutType.Appearance)]
    [DefaultValue(typeof(Unit), "")]
    [Json(true, true, "")]
    public virtual Unit ImageHeight
    {
      get
      {
        return (ViewState["ImageHeight"] != null) ? (Unit)ViewState["ImageHeight"] : Unit.Empty;
      }
      set
      {
        if (this.ImageHeight != value)
        {
          if (!value.IsEmpty && (value.Value < 0))
          {
            throw new HttpException(
              string.Format(C1Localizer.GetString("Format_NegativeValuesForThePropertyAreNotAllowed"), "ImageHeight"));

          }
          ViewState["ImageHeight"] = value;
          OnItemPropertyChanged("ImageHeight", value);
        }
      }
    }

    /// <summary>
    /// Gets or sets the URL of the image shown to the left of the detail text.
    /// </summary>
    [Editor(typeof(ImageUrlEditor), typeof(UITypeEditor))]
    [C1Description("C1NavigationListItem.DetailImageUrl")]
    [UrlProperty]
    [C1Category("Category.Appearance")]
    [DefaultValue("")]
    [Json(true, true, "")]
    [Layout(LayoutType.Appearance)]
    public virtual string DetailImageUrl
    {
      get 
      {
        return (ViewState["DetailImageUrl"] != null) ? (string)ViewState["DetailImageUrl"] : "";
      }
      set 
      {
        if (this.DetailImageUrl != value)
        {
          ViewState["DetailImageUrl"] = value;
          OnItemPropertyChanged("DetailImageUrl", value);
        }
      }
    }

    /// <summary>
    /// Gets or sets the URL of the image shown after the anchor is clicked.
    /// </summary>
    [Editor(typeof(ImageUrlEditor), typeof(UITypeEditor))]
    [C1Description("C1NavigationListItem.DetailActiveImageUrl")]
    [UrlProperty]
    [C1Category("Category.Appearance")]
    [DefaultValue("")]
    [Json(true, true, "")]
    [Layout(LayoutType.Appearance)]
    public string DetailActiveImageUrl
    {
      get
      {
        return (ViewState["DetailActiveImageUrl"] != null) ? (string)ViewState["DetailActiveImageUrl"] : "";
      }
      set
      {
        if (this.DetailActiveImageUrl != value)
        {
          ViewState["DetailActiveImageUrl"] = value;
          OnItemPropertyChanged("DetailActiveImageUrl", value);
        }
      }
    }

    /// <summary>
    /// Gets or sets the URL of the spinner image shown when an anchor has been clicked 
    /// but the content of the child list control is not loaded yet.
    /// </summary>
    [Editor(typeof(ImageUrlEditor), typeof(UITypeEditor))]
    [C1Description("C1NavigationListItem.DetailSpinnerImageUrl")]
    [UrlProperty]
    [C1Category("Category.Appearance")]
    [DefaultValue("")]
    [Json(true, true, "")]
    [Layout(LayoutType.Appearance)]
    public string DetailSpinnerImageUrl
    {
      get
      {
        return (ViewState["DetailSpinnerImageUrl"] != null) ? (string)ViewState["DetailSpinnerImageUrl"] : "";
      }
      set
      {
        if (this.DetailSpinnerImageUrl != value)
        {
          ViewState["DetailSpinnerImageUrl"] = value;
          OnItemPropertyChanged("DetailSpinnerImageUrl", value);
        }
      }
    }
  
    /// <summary>
    /// Determines whether the detail image is visible.
    /// </summary>
    [C1Description("C1NavigationListItem.DetailImageVisibility")]
    [C1Category("Category.Behavior")]
    [DefaultValue(DetailImageVisibility.Auto)]
    [Json(true, true, DetailImageVisibility.Auto)]
    [Layout(LayoutType.Behavior)]
    public virtual DetailImageVisibility DetailImageVisibility
    {
      get
      {
        return (ViewState["DetailImageVisibility"] != null) ? (DetailImageVisibility)ViewState["DetailImageVisibility"] : DetailImageVisibility.Auto;
      }
      set
      {
        if (this.DetailImageVisibility != value)
        {
          ViewState["DetailImageVisibility"] = value;
          OnItemPropertyChanged("DetailImageVisibility", value);
        }
      }
    }

    /// <summary>
    /// Gets or sets the top offset of the detail image.
    /// </summary>
    [C1Description("C1NavigationListItem.DetailImagePaddingTop")]
    [Layout(LayoutType.Appearance)]
    [DefaultValue(typeof(Unit), "")]
    public virtual Unit DetailImagePaddingTop
    {
      get
      {
        return (ViewState["DetailImagePaddingTop"] != null) ? (Unit)ViewState["DetailImagePaddingTop"] : Unit.Empty;
      }
      set
      {
        if (this.DetailImagePaddingTop != value)
        {
          ViewState["DetailImagePaddingTop"] = value;
          OnItemPropertyChanged("DetailImagePaddingTop", value);
        }
      }
    }

    /// <summary>
    /// Gets or sets the right offset of the detail image.
    /// </summary>
    [C1Description("C1NavigationListItem.DetailImagePaddingRight")]
    [Layout(LayoutType.Appearance)]
    [DefaultValue(typeof(Unit), "")]
    public virtual Unit DetailImagePaddingRight
    {
      get
      {
        return (ViewState["DetailImagePaddingRight"] != null) ? (Unit)ViewState["DetailImagePaddingRight"] : Unit.Empty;
      }
      set
      {
        if (this.DetailImagePaddingRight != value)
        {
          ViewState["DetailImagePaddingRight"] = value;
          OnItemPropertyChanged("DetailImagePaddingRight", value);
        }
      }
    }

    /// <summary>
    /// Gets or sets the width of the detail image.
    /// </summary>
    [C1Description("C1NavigationListItem.DetailImageWidth")]
    [Layout(LayoutType.Appearance)]
    [DefaultValue(typeof(Unit), "")]
    [Json(true, true, "")]
    public virtual Unit DetailImageWidth
    {
      get
      {
        return (ViewState["DetailImageWidth"] != null) ? (Unit)ViewState["DetailImageWidth"] : Unit.Empty;
      }
      set
      {
        if (this.DetailImageWidth != value)
        {
          if (!value.IsEmpty && (value.Value < 0))
          {
            throw new HttpException(
              string.Format(C1Localizer.GetString("Format_NegativeValuesForThePropertyAreNotAllowed"), "DetailImageWidth"));

          }
          ViewState["DetailImageWidth"] = value;
          OnItemPropertyChanged("DetailImageWidth", value);
        }
      }
    }

    /// <summary>
    /// Gets or sets the height of the detail image.
    /// </summary>
    [C1Description("C1NavigationListItem.DetailImageHeight")]
    [Layout(LayoutType.Appearance)]
    [DefaultValue(typeof(Unit), "")]
    [Json(true, true, "")]
    public virtual Unit DetailImageHeight
    {
      get
      {
        return (ViewState["DetailImageHeight"] != null) ? (Unit)ViewState["DetailImageHeight"] : Unit.Empty;
      }
      set
      {
        if (this.DetailImageHeight != value)
        {
          if (!value.IsEmpty && (value.Value < 0))
          {
            throw new HttpException(
              string.Format(C1Localizer.GetString("Format_NegativeValuesForThePropertyAreNotAllowed"), "DetailImageHeight"));

          }
          ViewState["DetailImageHeight"] = value;
          OnItemPropertyChanged("DetailImageHeight", value);
        }
      }
    }

    /// <summary>
    /// Gets zero-based index of the item within the underlying C1NavigationList control.
    /// </summary>
    [Browsable(false)]
    [C1Description("C1NavigationListItem.Index")]
    public int Index
    {
      get 
      {
        if (Owner == null)
        {
          return -1;
        }
        // Position comes from IndexOf on the owner's collection, so it changes whenever earlier
        // siblings are inserted or removed; a detached item returns -1.
        return ((IC1NavigationListItemCollectionOwner)Owner).Items.IndexOf(this);
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the item is using templates.
    /// </summary>
    [C1Description("C1NavigationListItem.IsTemplated")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(false)]
    public virtual bool IsTemplated
    {
      get
      {
        return (TemplateContainer != null);
      }
      set
      {
        if (value)
        {
          // A new container is created with the current index, so the item should be connected to
          // its owner first; unconnected items get -1.
          TemplateContainer = new C1NavigationListItemTemplateContainer(Index, this);
        }
        else
        {
          TemplateContainer = null;
        }
      }
    }

    /// <summary>
    /// Gets the level of the item within the control containment. 
    /// The root items start with zero, while each sub tree item has level incremented by +1.
    /// </summary>
    [Browsable(false)]
    [C1Description("C1NavigationListItem.Level")]
    public int Level
    {
      get 
      {
        return GetLevel();
      }
    }

    /// <summary>
    /// Gets the C1NavigationList object that is the parent control for this item.
    /// </summary>
    [Browsable(false)]
    [C1Description("C1NavigationListItem.NavigationList")]
    public C1NavigationList NavigationList
    {
      get 
      {
        // Walks up through nested items recursively until the owner is the list itself; an item
        // not yet connected returns null.
        if (_owner is C1NavigationListItem)
        {
          return ((C1NavigationListItem)_owner).NavigationList;
        }
        return (_owner as C1NavigationList);
      }
    }

    /// <summary>
    /// Gets or sets the template that will be used for this item.
    /// </summary>
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [Bindable(false)]
    [TemplateContainer(typeof(C1NavigationListItemTemplateContainer))]
    [Layout(LayoutType.Appearance)]
    [C1Description("C1NavigationListItem.Template")]
    [Browsable(false)]
    [TemplateInstance(TemplateInstance.Single)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public virtual ITemplate Template
    {
      get 
      {
        return _template;
      }
      set 
      {
        _template = value;
      }
    }

    /// <summary>
    /// Gets internal reference to the template container. 
    /// Use template container for declarative databinding, {Container.DataItem.[DataField]}
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [C1Description("C1NavigationListItem.TemplateContainer")]
    public C1NavigationListItemTemplateContainer TemplateContainer
    {
      get
      {
        return _templateContainer;
      }
      set 
      {
        // The previous container is removed from Controls before the new one is added, so at most
        // one container is ever a child.
        if (_templateContainer != null)
        {
          if (this.Controls.Contains(_templateContainer))
          {
            this.Controls.Remove(_templateContainer);
          }
          _templateContainer = null;
        }
        _templateContainer = value;
        AddTemplateContainerToControls();
      }
    }

    /// <summary>
    /// Ensures the correct addition of the template container to the controls collection (if needed).
    /// </summary>
    protected override void EnsureChildControls()
    {
      base.EnsureChildControls();
      AddTemplateContainerToControls();
    }

    /// <summary>
    /// Add the template container to the controls collection (if needed).
    /// </summary>
    private void AddTemplateContainerToControls()
    {
      // Adding only when the container is not already present keeps repeated EnsureChildControls
      // and setter calls from adding it twice.
      if (_templateContainer != null)
      {
        if (!this.Controls.Contains(_templateContainer))
        {
          this.Controls.Add(_templateContainer);
        }
      }
    }
  
    /// <summary>
    /// Gets or sets the command name associated with this item.
    /// </summary>
    [C1Description("C1NavigationListItem.CommandName")]
    [C1Category("Category.Behavior")]
    [DefaultValue("")]
    [Json(true, true, "")]
    [Layout(LayoutType.Behavior)]
    public virtual string CommandName
    {
      get 
      {
        return (ViewState["CommandName"] != null) ? (string)ViewState["CommandName"] : "";
      }
      set 
      {
        if (this.CommandName != value)
        {
          ViewState["CommandName"] = value;
          OnItemPropertyChanged("CommandName", value);
        }
      }
    }
 
    /// <summary>
    /// Gets or sets the command argument associated with this item.
    /// </summary>
    [C1Description("C1NavigationListItem.CommandArgument")]
    [C1Category("Category.Behavior")]
    [DefaultValue("")]
    [Json(true, true, "")]
    [Layout(LayoutType.Behavior)]
    public virtual string CommandArgument
    {
      get 
      {
        return (ViewState["CommandArgument"] != null) ? (string)ViewState["CommandArgument"] : "";
      }
      set 
      {
        if (this.CommandArgument != value)
        {
          ViewState["CommandArgument"] = value;
          OnItemPropertyChanged("CommandArgument", value);
        }
      }
    }
   
    /// <summary>
    /// Returns the first item from the current item's Owner's List. If none then return null.
    /// </summary>
    [Browsable(false)]
    [C1Description("C1NavigationListItem.FirstSibling")]
    public C1NavigationListItem FirstSibling
    {
      get 
      {
        if (this.Owner != null)
        {
          // Index 0 of the owner's collection is read directly, so an owner with no items would
          // throw here.
          return this.Owner.Items[0];
        }
        return null;
      }
    }

    /// <summary>
    /// Returns the last item from the current item's Owner's List. If none then return null.
    /// </summary>
    [Browsable(false)]
    [C1Description("C1NavigationListItem.LastSibling")]
    public C1NavigationListItem LastSibling
    {
      get 
      {
        // The last item is read from the end of the owner's collection.
        if ((this.Owner != null) && (this.Owner.Items.Count > 0))
        {
          return this.Owner.Items[this.Owner.Items.Count - 1];
        }
        return null;
      }
    }

    /// <summary>
    /// Returns the next item from the current item's Owner's List. If none then return null.
    /// </summary>
    [Browsable(false)]
    [C1Description("C1NavigationListItem.NextSibling")]
    public C1NavigationListItem NextSibling
    {
      get 
      {
        // The next sibling exists only when this item is not the last; a detached item has index
        // -1 and gets null because its owner is null.
        if ((this.Owner != null) && (this.Owner.Items.Count - 1 > this.Index))
        {
          return this.Owner.Items[this.Index + 1];
        }
        return null;
      }
    }

    /// <summary>
    /// Returns the previous item from the current item's Owner's List. If none then return null.
    /// </summary>
    [Browsable(false)]
    [C1Description("C1NavigationListItem.PrevSibling")]
    public C1NavigationListItem PrevSibling
    {
      get 
      {
        // The first item of a collection has no previous sibling and gets null.
        if ((this.Owner != null) && (this.Index > 0))
        {
          return this.Owner.Items[this.Index - 1];
        }
        return null;
      }
    }
  
    /// <summary>
    /// Gets or sets the client-side handler (event or callback function) to run when the item is clicked. 
    /// </summary>
    [C1Description("C1NavigationListItem.OnClientClick")]
    [C1Category("Category.ClientSideEvents")]
    [DefaultValue("")]
    [Json(true, true, "")]
    [Layout(LayoutType.Behavior)]
    [ClientSideHandlerArgs("item")]
    [Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(UITypeEditor))]
    [Bindable(false)]
    public string OnClientClick
    {
      get
      {
        if (this.ViewState["OnClientClick"] == null)
        {
          return string.Empty;
        }
        return (string)ViewState["OnClientClick"];
      }
      set
      {
        if (this.OnClientClick != value)
        {
          ViewState["OnClientClick"] = value;
          this.OnItemPropertyChanged("OnClientClick", value);
        }
      }
    }
 
    /// <summary>
    /// Gets or sets the client-side handler (event or callback function) to run when the detail image is clicked.
    /// </summary>
    [C1Description("C1NavigationListItem.OnClientDetailImageClick")]
    [C1Category("Category.ClientSideEvents")]
    [DefaultValue("")]
    [Json(true, true, "")]
    [Layout(LayoutType.Behavior)]
    [Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(UITypeEditor))]
    [ClientSideHandlerArgs("item")]
    [Bindable(false)]
    public string OnClientDetailImageClick
    {
      get
      {
        if (this.ViewState["OnClientDetailImageClick"] == null)
        {
          return string.Empty;
        }
        return (string)ViewState["OnClientDetailImageClick"];
      }
      set
      {
        if (OnClientDetailImageClick != value)
        {
          ViewState["OnClientDetailImageClick"] = value;
          this.OnItemPropertyChanged("OnClientDetailImageClick", value);
        }
      }
    }

    /// <summary>
    /// Unused property. Use the DisplayVisible.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public override bool Visible
    {
      get
      {
        return base.Visible;
      }
      set
      {
        base.Visible = value;
      }
    }

    /// <summary>
    /// Unused property.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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
    /// Unused property.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public override string ToolTip
    {
      get
      {
        return base.ToolTip;
      }
      set
      {
        base.ToolTip = value;
      }
    }
    #endregion Properties

    #region Methods (C1NavigationListItem) 

    /// <summary>
    /// Returns reference to this object itself, or any of the child controls below it.
    /// </summary>
    /// <param name="id"></param>
    /// <returns>Control that match the specified id.</returns>
    public override Control FindControl(string id)
    {

      // Child controls, including the template container, must exist before the search, or
      // controls inside the template are not found.
      EnsureChildControls();

      Control c = base.FindControl(id);
      if (c == null)
      {
        c = FindInControlCollection(id, this.Controls);
      }
      // When nothing inside the item matches, the search continues into the attached sub list.
      if (c == null && _subList != null)
      {
        return _subList.FindControl(id);
      }
      return c;
    }
    private Control FindInControlCollection(string udc, ControlCollection cc)
    {
      object c;
      if (cc == null)
      {
        cc = this.Controls;
      }
      // Depth-first search on the ID property only, not on naming-container-qualified IDs; the
      // first match in document order wins.
      foreach (Control ctrl in cc)
      {
        if (ctrl.ID == udc)
        {
          c = ctrl;
          return (Control)c;
        }
        if (ctrl.Controls.Count > 0)
        {
          c = FindInControlCollection(udc, ctrl.Controls);
          if (c != null)
          {
            return (Control)c;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Render this control to the specified HtmlTextWriter writer.
    /// </summary>
    /// <param name="writer">The encapsulation of the writer to use in the rendering.</param>
    protected override void Render(HtmlTextWriter writer)
    {
      EnsureChildControls();

      // The original value is kept so the temporary class string set below can be undone once the
      // LI has been written.
      string originalCSSClass = CssClass;

      // Determine the new Css classes
      string newCssClass = DetermineListItemCssClasses();
      if (!string.IsNullOrEmpty(originalCSSClass))
      {
        newCssClass = originalCSSClass + " " + newCssClass;
      }
      if (!string.IsNullOrEmpty(newCssClass))
      {
        newCssClass = newCssClass + " ";
      }
      // The path class is always appended last, after any user CssClass and the computed state
      // classes, so client script can find the element by its "C1Path_" class. For example,
      // CssClass "menu" on the third child of the second root item gives "menu C1ListItem ...
      // C1Path_<list path>_1_2".
      newCssClass = newCssClass + "C1Path_" + this.Path;
      // CssClass is overwritten only for the duration of rendering and restored after the end tag,
      // so the computed classes never reach view state or leak into the next render.
      this.CssClass = newCssClass;

      RenderBeginTag(writer); // <LI....
      RenderContents(writer);
      RenderEndTag(writer);   // </LI>

      // Restore the CssClass property to whatever was there originally
      this.CssClass = originalCSSClass;
    }

    /// <summary>
    /// This method is responsible for rendering the markup that starts
    /// the tag representing the item.
    /// </summary>
    /// <param name="writer"></param>
    public override void RenderBeginTag(HtmlTextWriter writer)
    {
      // DisplayVisible hides the item with CSS instead of skipping it, so it stays in the markup
      // and can be shown again by client script. The designer always shows it.
      if (!DisplayVisible && !IsDesignMode)
      {
        writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
      }
      base.RenderBeginTag(writer);
    }

    /// <summary>
    /// The RenderContents method is responsible for putting the content
    /// of a control within a tag I element and can be used when you subclass
    /// an existing server control to reuse the standard tag I but want to
    /// change the contents.
    /// </summary>
    /// <param name="htmlTextWriter"></param>
    protected override void RenderContents(HtmlTextWriter htmlTextWriter)
    {
      HtmlTextWriterWrapper writer = new HtmlTextWriterWrapper(htmlTextWriter);
      // Group items render no content cell of their own, only their children.
      if (!(this is C1NavigationListGroupItem))
      {
        Unit height = this.GetPropertyValueAsUnit("Height");
        if (!height.IsEmpty)
        {
          writer.AddStyleAttribute(HtmlTextWriterStyle.Height, height.ToString());
        }

        // The vertical-align class is added only for non-templated items; templated content is
        // left to lay itself out.
        writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1ItemContent" + (!IsTemplated ? " c1-v-align-container" : ""));
        writer.RenderBeginTag(HtmlTextWriterTag.Div);

        // Without client script, an item with children becomes a plain link that reloads the page
        // with "<list ID>_PathToExpand=<path>" in the query string, so the server can open that
        // branch. The anchor is closed under the same condition below, so both checks must stay in
        // step.
        if (Common.IsJavascriptDisabled && HasChildItems())
        {
          string qs = this.NavigationList.ID + "_PathToExpand";
          string url = "?" + qs + "=" + this.Path;
          writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Link");
          writer.AddAttribute(HtmlTextWriterAttribute.Href, url);
          writer.RenderBeginTag(HtmlTextWriterTag.A);
        }
        if (IsTemplated)
        {
          // The template container is rendered here, inside the content cell, and skipped by
          // RenderChildren so it is not written twice.
          TemplateContainer.RenderControl(writer.writer);
        }
        else
        {
          this.RenderTextContainer(writer.writer);
        }
        if (Common.IsJavascriptDisabled && HasChildItems())
        {
          writer.RenderEndTag();
        }
        // The detail image is always emitted, even with an empty URL; its display style is chosen
        // in RenderDetailImage.
        this.RenderDetailImage(writer.writer);
        writer.RenderEndTag();
      }
      RenderChildren(writer.writer);
    }

    /// <summary>
    /// Render start tag and child previously assigned controls.
    /// </summary>
    /// <param name="writer"></param>
    protected override void RenderChildren(HtmlTextWriter writer)
    {
      for (int i = 0; i < this.Controls.Count; i++)
      {
        // Everything except the template container is rendered after the content cell, which is
        // where nested child lists appear.
        if (!(this.Controls[i] is C1NavigationListItemTemplateContainer))
        {
          this.Controls[i].RenderControl(writer);
        }
      }
    }

    /// <summary>
    /// Rendering the item text representation, if the item has no child lists then the anchor is rendered,
    /// otherwise the text span element will be rendered.
    /// </summary>
    /// <param name="writer"></param>
    protected virtual void RenderTextContainer(HtmlTextWriter writer)
    {
      writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1TextContainer");
      writer.RenderBeginTag(HtmlTextWriterTag.Span);
      // The image is resolved through the list defaults, so an item with no ImageUrl of its own
      // still shows the default image.
      string imageUrl = this.GetPropertyValueAsString("ImageUrl");
      ImagePosition imgPos = (ImagePosition)this.GetPropertyValue("ImagePosition");
      // Auto is treated as Left, so only an explicit Right places the image after the text.
      imgPos = (imgPos == ImagePosition.Auto ? ImagePosition.Left : imgPos);
      // The image goes either before or after the inner text span, never both, because the
      // position is Left or Right after the Auto mapping.
      if (imageUrl != string.Empty && imgPos == ImagePosition.Left)
      {
        this.RenderImage(writer);
      }
      writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1InnerTextContainer");
      writer.RenderBeginTag(HtmlTextWriterTag.Span);
      this.RenderTopText(writer);
      this.RenderMiddleText(writer);
      this.RenderBottomText(writer);
      writer.RenderEndTag();
      if (imageUrl != string.Empty && imgPos == ImagePosition.Right)
      {
        this.RenderImage(writer);
      }
      writer.RenderEndTag();
      // An extra empty div is emitted for Internet Explorer and in the designer, selected by a
      // simple substring match on the user agent.
      if (IsDesignMode || (this.Page.Request.UserAgent != null && this.Page.Request.UserAgent.Contains("MSIE")))
      {
        writer.AddAttribute(HtmlTextWriterAttribute.Class, "c1-valign-aux-ie");
        writer.RenderBeginTag(HtmlTextWriterTag.Div);
        writer.RenderEndTag();
      }
    }

    /// <summary>
    /// Renders the 'top text' element within the item cell.
    /// </summary>
    /// <param name="writer"></param>
    protected virtual void RenderTopText(HtmlTextWriter writer)
    {
      writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1TopTextNode");
      writer.RenderBeginTag(HtmlTextWriterTag.Span);
      if (!string.IsNullOrEmpty(this.TopText))
      {
        // Text parts are HTML-encoded. An empty part writes a non-breaking space so the span keeps
        // its height and the layout does not collapse.
        writer.WriteEncodedText(this.TopText);
      }
      else
      {
        writer.Write("&nbsp;");
      }
      writer.RenderEndTag();
    }

    /// <summary>
    /// Renders the 'main text' element within the item cell, which include the 'text' element and the 'detail text'.
    /// </summary>
    /// <param name="writer"></param>
    protected virtual void RenderMiddleText(HtmlTextWriter writer)
    {
      writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1MiddleTextNode");
      writer.RenderBeginTag(HtmlTextWriterTag.Span);
      writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1TextNode");
      writer.RenderBeginTag(HtmlTextWriterTag.Span);
      if (!string.IsNullOrEmpty(this.Text))
      {
        writer.WriteEncodedText(this.Text);
      }
      else
      {
        writer.Write("&nbsp;");
      }
      writer.RenderEndTag();
      this.RenderDetailText(writer);
      writer.RenderEndTag();
    }

    /// <summary>
    /// Renders the 'bottom text' element within the item cell.
    /// </summary>
    /// <param name="writer"></param>
    protected virtual void RenderBottomText(HtmlTextWriter writer)
    {
      writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1BottomTextNode");
      writer.RenderBeginTag(HtmlTextWriterTag.Span);
      if (!string.IsNullOrEmpty(this.BottomText))
      {
        writer.WriteEncodedText(this.BottomText);
      }
      else
      {
        writer.Write("&nbsp;");
      }
      writer.RenderEndTag();
    }

    /// <summary>
    /// Renders the 'detail text' element within the item cell.
    /// </summary>
    /// <param name="writer"></param>
    protected virtual void RenderDetailText(HtmlTextWriter writer)
    {
      this.RenderDetailTextBegin(writer);
      this.RenderDetailTextContents(writer);
      this.RenderDetailTextEnd(writer);
    }

    /// <summary>
    /// Called when the detail text element will be rendered.
    /// </summary>
    /// <param name="writer"></param>
    protected virtual void RenderDetailTextBegin(HtmlTextWriter writer)
    {
      // A custom "haslayout" attribute is written on the detail text span for the stylesheet or
      // script to use.
      writer.AddAttribute("haslayout", "true");
      writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1DetailTextNode");
      writer.RenderBeginTag(HtmlTextWriterTag.Span);
    }

    /// <summary>
    /// Called to render the detail text content.
    /// </summary>
    /// <param name="writer"></param>
    protected virtual void RenderDetailTextContents(HtmlTextWriter writer)
    {
      if (!string.IsNullOrEmpty(this.DetailText))
      {
        writer.WriteEncodedText(this.DetailText);
      }
      else
      {
        writer.Write("&nbsp;");
      }
    }

    /// <summary>
    /// Called when rendering of the detail text element has been completed.
    /// </summary>
    /// <param name="writer"></param>
    protected virtual void RenderDetailTextEnd(HtmlTextWriter writer)
    {
      writer.RenderEndTag();
    }

    /// <summary>
    /// Render the closing element tags.
    /// </summary>
    /// <param name="writer"></param>
    public override void RenderEndTag(HtmlTextWriter writer)
    {
      base.RenderEndTag(writer);
    }

    /// <summary>
    /// Called when rendering the item's image element.
    /// </summary>
    /// <param name="htmlTextWriter"></param>
    protected virtual void RenderImage(HtmlTextWriter htmlTextWriter)
    {
      HtmlTextWriterWrapper writer = new HtmlTextWriterWrapper(htmlTextWriter);
      string imageUrl = this.GetPropertyValueAsString("ImageUrl");
      ImagePosition imgPos = (ImagePosition)this.GetPropertyValue("ImagePosition");
      imgPos = (imgPos == ImagePosition.Auto ? ImagePosition.Left : imgPos);
      // URLs are resolved through the owning list's RealizePath, not through the page, so a
      // detached item cannot resolve images.
      string resolvedImageUrl = this.ResolveClientUrl(imageUrl);
      writer.AddAttribute(HtmlTextWriterAttribute.Src, resolvedImageUrl);
      writer.AddAttribute(HtmlTextWriterAttribute.Class, C1NavigationList.GetCssByImagePosition(imgPos, imageUrl));
      writer.AddAttribute(HtmlTextWriterAttribute.Alt, "IMG");
      writer.AddAttribute(HtmlTextWriterAttribute.Align, "middle");
      Unit imgPaddingTop = (Unit)this.GetPropertyValue("ImagePaddingTop");
      Unit imgPaddingLeft = (Unit)this.GetPropertyValue("ImagePaddingLeft");
      Unit imgWidth = (Unit)this.GetPropertyValue("ImageWidth");
      Unit imgHeight = (Unit)this.GetPropertyValue("ImageHeight");
      if (!imgPaddingTop.IsEmpty)
      {
        writer.AddStyleAttribute(HtmlTextWriterStyle.PaddingTop, imgPaddingTop.ToString());
      }
      if (!imgPaddingLeft.IsEmpty)
      {
        writer.AddStyleAttribute(HtmlTextWriterStyle.PaddingLeft, imgPaddingLeft.ToString());
      }
      if (!imgWidth.IsEmpty)
      {
        writer.AddAttribute(HtmlTextWriterAttribute.Width, imgWidth.ToString());
      }
      if (!imgHeight.IsEmpty)
      {
        writer.AddAttribute(HtmlTextWriterAttribute.Height, imgHeight.ToString());
      }
      if (!this.Enabled)
      {
        // A disabled item marks its images disabled as well.
        writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
      }
      writer.RenderBeginTag(HtmlTextWriterTag.Img);
      writer.RenderEndTag();
    }

    /// <summary>
    /// Called when rendering the item's detail image element.
    /// </summary>
    /// <param name="htmlTextWriter"></param>
    protected virtual void RenderDetailImage(HtmlTextWriter htmlTextWriter)
    {
      HtmlTextWriterWrapper writer = new HtmlTextWriterWrapper(htmlTextWriter);
      string imageUrl = this.GetPropertyValueAsString("DetailImageUrl");
      string resolvedUrl = this.ResolveClientUrl(imageUrl);
      writer.AddAttribute(HtmlTextWriterAttribute.Src, resolvedUrl);
      writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1DetailImage");
      // The detail image is absolutely positioned, so the top and right paddings act as offsets
      // from the row's edge rather than as padding.
      writer.AddStyleAttribute(HtmlTextWriterStyle.Position, "absolute");
      writer.AddAttribute(HtmlTextWriterAttribute.Alt, "IMG");
      writer.AddAttribute(HtmlTextWriterAttribute.Align, "middle");
      Unit imgPaddingTop = (Unit)this.GetPropertyValue("DetailImagePaddingTop");
      Unit imgPaddingRight = (Unit)this.GetPropertyValue("DetailImagePaddingRight");
      Unit imgWidth = (Unit)this.GetPropertyValue("DetailImageWidth");
      Unit imgHeight = (Unit)this.GetPropertyValue("DetailImageHeight");
      DetailImageVisibility imVis = (DetailImageVisibility)this.GetPropertyValue("DetailImageVisibility");
      if (!imgPaddingTop.IsEmpty)
      {
        writer.AddStyleAttribute("top", imgPaddingTop.ToString());
      }
      if (!imgPaddingRight.IsEmpty)
      {
        writer.AddStyleAttribute("right", imgPaddingRight.ToString());
      }
      if (!imgWidth.IsEmpty)
      {
        writer.AddAttribute(HtmlTextWriterAttribute.Width, imgWidth.ToString());
      }
      if (!imgHeight.IsEmpty)
      {
        writer.AddAttribute(HtmlTextWriterAttribute.Height, imgHeight.ToString());
      }
      // Auto writes no display style and leaves visibility to the stylesheet; only Hidden and
      // Visible force none or block.
      if (imVis == DetailImageVisibility.Hidden)
      {
        writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
      }
      else if (imVis == DetailImageVisibility.Visible)
      {
        writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "block");
      }
      if (!this.Enabled)
      {
        writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
      }
      writer.RenderBeginTag(HtmlTextWriterTag.Img);
      writer.RenderEndTag();
    }
  
    /// <summary>
    /// Determines the Css classes that should get output to the browser based on
    /// the current state of the list item.  For example, non-root items could
    /// contain a style to show them differently.
    /// </summary>
    /// <returns>The string representing the new Css class(es).</returns>
    protected virtual string DetermineListItemCssClasses()
    {
      // "C1ListItem" is always present; the other classes are added in a fixed order for first,
      // last, has-children and templated.
      string newCssClass = "C1ListItem";
      // ListItem class properties
      if (this.IsFirstDisplayedListItem())
      {
        newCssClass += " C1FirstItem";
      }
      if (this.IsLastDisplayedListItem())
      {
        newCssClass += " C1LastItem";
      }
      if (this.HasChildItems())
      {
        newCssClass += " C1HasChildItems";
      }
      if (IsTemplated)
      {
        newCssClass += " C1TemplatedItem";
      }
      return newCssClass;
    }
    private bool IsFirstDisplayedListItem()
    {
      // An item counts as first only when it is visible and every earlier sibling is hidden, so
      // the first and last styling follows the rows actually shown. A hidden item is never first
      // or last.
      if (this.DisplayVisible)
      {
        C1NavigationListItem prevItem = this.PrevSibling;
        while (prevItem != null)
        {
          if (prevItem.DisplayVisible)
          {
            return false;
          }
          prevItem = prevItem.PrevSibling;
        }
        return true;
      }
      return false;
    }

    private bool IsLastDisplayedListItem()
    {
      // Mirror of the first-item check: visible, and every later sibling hidden.
      if (this.DisplayVisible)
      {
        C1NavigationListItem nextItem = this.NextSibling;
        while (nextItem != null)
        {
          if (nextItem.DisplayVisible)
          {
            return false;
          }
          nextItem = nextItem.NextSibling;
        }
        return true;
      }
      return false;
    }

    /// <summary>
    /// Returns true if the Items collection of this item is not empty.
    /// </summary>
    /// <returns></returns>
    public bool HasChildItems()
    {
      if (this.Items.Count > 0)
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Gets the child list of the item.
    /// </summary>
    [Browsable(false)]
    public SubList SubList
    {
      get
      {
        return this._subList;
      }
    }
 
    /// <summary>
    /// A collection of C1NavigationListItem objects that define the items that 
    /// appear within this item within the C1NavigationList.
    /// </summary>
    [C1Description("C1NavigationListItem.Items")]
    [C1Category("Category.Appearance")]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [MergableProperty(false)]
    [Browsable(false)]
    [Layout(LayoutType.Appearance)] // to allow designer send changes out
    [NotifyParentProperty(true)]
    [RefreshProperties(RefreshProperties.All)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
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
    /// Gets a reference to the owner control of the item.
    /// </summary>
    [Browsable(false)]
    public IC1NavigationListItemCollectionOwner Owner
    {
      get 
      {
        return _owner;
      }
    }
  
    #region Base64Serialization 
    internal virtual void LoadPropertiesFromClientData(Hashtable jsonData)
    {
      // While the flag is false, setters still write view state but SendPropertyChange does not
      // forward the change to the list, so values arriving from the client are not echoed back as
      // new changes. The flag must be restored at the end, and an exception in between would leave
      // it off.
      _needUpdateProperties = false;
      string strValue = null;

      strValue = (string)jsonData["Text"];
      // Empty or missing client values are ignored, so the client can only set a text to a
      // non-empty value, never clear it.
      if (!string.IsNullOrEmpty(strValue) && this.Text != strValue)
      {
        Text = strValue;
      }
      strValue = (string)jsonData["TopText"];
      if (!string.IsNullOrEmpty(strValue) && this.TopText != strValue)
      {
        TopText = strValue;
      }
      strValue = (string)jsonData["BottomText"];
      if (!string.IsNullOrEmpty(strValue) && this.BottomText != strValue)
      {
        BottomText = strValue;
      }
      strValue = (string)jsonData["DetailText"];
      if (!string.IsNullOrEmpty(strValue) && this.DetailText != strValue)
      {
        DetailText = strValue;
      }
      strValue = (string)jsonData["CommandName"];
      if (!string.IsNullOrEmpty(strValue) && this.CommandName != strValue)
      {
        CommandName = strValue;
      }
      strValue = (string)jsonData["CommandArgument"];
      if (!string.IsNullOrEmpty(strValue) && this.CommandArgument != strValue)
      {
        CommandArgument = strValue;
      }
      object convValue = jsonData["AllowEdit"];
      // AllowEdit is copied only when the client sent it; the cast requires the JSON value to be a
      // real boolean.
      if (convValue != null && this.AllowEdit != (bool)convValue)
      {
        AllowEdit = (bool)convValue;
      }

      // Re-enables change notification for ordinary property sets.
      _needUpdateProperties = true;
    }
    #endregion Base64Serialization

    /// <summary>
    /// Explicit implementation for IUrlResolutionService.
    /// </summary>
    /// <param name="relativeUrl"></param>
    /// <returns></returns>
    string IUrlResolutionService.ResolveClientUrl(string relativeUrl)
    {
      return this.ResolveClientUrl(relativeUrl);
    }

    /// <summary>
    /// Hides Control.ResolveClientUrl so every URL of the item is resolved by the list; the
    /// explicit interface member above forwards to it.
    /// </summary>
    internal new string ResolveClientUrl(string url)
    {
      return NavigationList.RealizePath(url);
    }

    #region StateManagement 
    // StateManagement implementation.
    /// <summary>
    /// When implemented, retrieves the current view state of the object.
    /// </summary>
    /// <returns>As the returned data must be serialized,
    /// it can consist of either a String instance or an array of objects.</returns>
    public object SaveViewState()
    {
      object[] state = new object[2];
      state[0] = SaveItemViewState();
      // Child items are stored with the item only when the list tracks item structure; otherwise
      // the children must be recreated on each request, for example by data binding.
      if (_items != null && NavigationList != null && NavigationList.TrackItemsStructure)
      {
        state[1] = ((IStateManager)_items).SaveViewState();
      }
      // Returning null when neither the item's own state nor the child state exists keeps empty
      // items out of view state entirely.
      if (state[0] == null && state[1] == null)
      {
        return null;
      }
      return state;
    }

    /// <summary>
    /// When implemented, restores view-state information from a previous request 
    /// that was saved with the SaveViewState method.
    /// </summary>
    /// <param name="state"></param>
    public void LoadViewState(object state)
    {
      // The array layout is [own state, child collection state], matching SaveViewState; either
      // slot may be null.
      object[] s = (object[])state;
      if (s != null)
      {
        if (s[0] != null)
        {
          // Only this item's own values are restored here; children are restored separately from
          // the second slot so the two parts stay independent.
          LoadItemViewStateSkipChilds(s[0]);
        }
        if (s[1] != null)
        {
          ((IStateManager)this.Items).LoadViewState(s[1]);
        }
      }
    }

    private object SaveItemViewState()
    {
      // ID is written into view state on every save so that items recreated without markup get
      // their old ID back, keeping the generated client IDs stable between requests.
      ViewState["ID"] = ID;
      return ((IStateManager)ViewState).SaveViewState();
    }

    internal virtual void LoadItemViewStateSkipChilds(object itemState)
    {
      ((IStateManager)ViewState).LoadViewState(itemState);
      // The ID is reapplied only when one was saved; an item saved with a null ID keeps whatever
      // ID it has.
      if (ViewState["ID"] != null)
      {
        ID = (string)ViewState["ID"];
      }
    }

    /// <summary>
    /// Gets a value indicating whether the item is tracking its view state. 
    /// The IsTrackingViewState Property can be used to determine whether the 
    /// server control is currently tracking its view state changes.
    /// </summary>
    [C1Description("C1NavigationListItem.IsTrackingViewState")]
    public bool IsTrackingViewState
    {
      get
      {
        return this.isTrackingViewState;
      }
    }
    /// <summary>
    /// Tells the server control to track changes to its view state.
    /// </summary>
    public void TrackViewState()
    {
      isTrackingViewState = true;
      ((IStateManager)ViewState).TrackViewState();

      // Only an existing collection is told to track; one created lazily later is not tracking
      // yet.
      if (_items != null)
      {
        ((IStateManager)_items).TrackViewState();
      }
    }

    internal void MarkDirtyRoot()
    {
      // Marks the whole view state dirty, so every stored value is saved on the next request even
      // if it was set before tracking started.
      ViewState.SetDirty(true);
      if (Items.Count > 0)
      {
        Items.MarkDirty();
      }
    }

    /// <summary>
    /// Called when the one ore more item's 
    /// property is changed in design-time or runtime.
    /// </summary>
    /// <param name="propertyName">The name of the property that has been changed.</param>
    /// <param name="value">The new value of the property.</param>
    protected virtual void OnItemPropertyChanged(string propertyName, object value)
    {
      this.SendPropertyChange(this, propertyName, value);
    }

    #endregion StateManagement

    private void SendPropertyChange(C1NavigationListItem itemSender, string propertyName, object value)
    {
      // In the designer no change events are raised at all.
      if (!IsDesignMode)
      {
        C1ItemPropertyChangedEventArgs evArgs =
          new C1ItemPropertyChangedEventArgs(itemSender, propertyName, value);
        this.SendPropertyChange(evArgs);
      }
    }

    private void SendPropertyChange(C1ItemPropertyChangedEventArgs eventArgs)
    {
      // Changes are forwarded only at run time, while notification is enabled, and once the item
      // is attached to a list; changes made before the item is connected are kept only in view
      // state.
      if (!IsDesignMode && _needUpdateProperties && NavigationList != null)
      {
        NavigationList.HandlePostBack(eventArgs);
      }
    }

    /// <summary>
    /// Connects the item to its owner.
    /// </summary>
    /// <param name="owner"></param>
    internal void ConnectToOwner(IC1NavigationListItemCollectionOwner owner)
    {
      this._owner = owner;
      // Reconnecting an item moves it in the tree, so the list is told to recalculate its view key
      // positions, which depend on item paths.
      C1NavigationList navList = NavigationList;
      if (navList != null)
      {
        navList.ForceProcessViewKeysPos();
      }
    }

    /// <summary>
    /// For the items up in the tree it returns the level as a number representing
    /// how deep in the tree the item resides.  For example, root items return zero,
    /// while each sub tree item will return level incremented by +1.
    /// </summary>
    /// <returns>Integer representing the level, as defined above.</returns>
    internal int GetLevel()
    {
      if (_owner != null && _owner is C1NavigationListItem)
      {
        // Group items add no depth: a child of a group has the same level as the group, while a
        // child of an ordinary item is one level deeper. Two nested ordinary items under a root
        // item give levels 0, 1 and 2.
        return ((C1NavigationListItem)_owner).GetLevel() + (_owner is C1NavigationListGroupItem ? 0 : 1);
      }
      return 0;
    }

    internal virtual void DataBind(C1NavigationListItemBinding binding, IHierarchicalEnumerable enumerable, object data, IHierarchyData hdata, int depth, bool auto)
    {
      PropertyDescriptorCollection propDescriptors = TypeDescriptor.GetProperties(data);
      // Values from INavigateUIData are applied first; field values read below overwrite them when
      // present. Value fills both CommandName and CommandArgument.
      if (data is INavigateUIData)
      {
        INavigateUIData navdata = (INavigateUIData)data;
        this.Text = navdata.Name;
        this.BottomText = navdata.Description;
        this.CommandName = navdata.Value;
        this.CommandArgument = navdata.Value;
        if (this is C1NavigationListLinkItem)
        {
          ((C1NavigationListLinkItem)this).NavigateUrl = navdata.NavigateUrl;
        }
      }
      string text = GetValue(data, propDescriptors, binding, "Text");
      if (text != null)
      {
        this.Text = text;
      }
      else if (auto && !(this is C1NavigationListGroupItem))
      {
        this.Text = data.ToString();
      }
      string imageUrl = GetValue(data, propDescriptors, binding, "ImageUrl");
      if (imageUrl != null)
      {
        this.ImageUrl = imageUrl;
      }
      if (this is C1NavigationListLinkItem)
      {
        string url = GetValue(data, propDescriptors, binding, "NavigateUrl");
        if (url != null)
        {
          ((C1NavigationListLinkItem)this).NavigateUrl = url;
        }
      }
      string cmd = GetValue(data, propDescriptors, binding, "CommandName");
      if (cmd != null)
      {
        this.CommandName = cmd;
      }
      string cargs = GetValue(data, propDescriptors, binding, "CommandArgument");
      if (cargs != null)
      {
        this.CommandArgument = cargs;
      }
      // ItemDataBound is raised after all bound values are applied, so handlers see the final
      // values and can override them.
      NavigationList.RaiseItemDataBound(new ItemDataBoundEventArgs(this, hdata));
    }

    internal static string GetValue(object data, PropertyDescriptorCollection propDescriptors, C1NavigationListItemBinding binding, string name)
    {
      object value = null;
      if (binding != null)
      {
        PropertyDescriptorCollection allprops = TypeDescriptor.GetProperties(binding);
        // A binding maps a property through a "<Name>Field" property that holds the source field
        // name, for example TextField = "Title" reads the data item's Title.
        PropertyDescriptor desc = allprops.Find(name + "Field", true);
        if (desc != null)
        {
          object colname = desc.GetValue(binding);
          string scolname = colname as string;
          if (!string.IsNullOrEmpty(scolname))
          {
            PropertyDescriptor hdesc = propDescriptors.Find(scolname, true);
            if (hdesc != null)
            {
              value = hdesc.GetValue(data);
            }
          }
        }
      }
      // When the binding gives no value, a data property with the same name as the item property
      // is tried.
      if (value == null)
      {
        PropertyDescriptor desc = propDescriptors.Find(name, true);
        if (desc != null)
        {
          value = desc.GetValue(data);
        }
      }
      // Only string values are used; a non-string value such as a number gives null and leaves the
      // item property unchanged.
      return value as string;
    }

    internal static bool GetBoolValue(object data, PropertyDescriptorCollection propDescriptors, string name)
    {
      object value = GetObjValue(data, propDescriptors, name);
      // Tries "Name" first and then "IsName", so a data property called IsEnabled also serves a
      // lookup of Enabled.
      if (value == null)
      {
        value = GetObjValue(data, propDescriptors, "Is" + name);
      }
      if (value != null)
      {
        if (GetBoleanObjValue(value))
        {
          return true;
        }
      }
      return false;
    }

    private static object GetObjValue(object data, PropertyDescriptorCollection propDescriptors, string name)
    {
      PropertyDescriptor desc = propDescriptors.Find(name, true);
      if (desc != null)
      {
        return desc.GetValue(data);
      }
      return null;
    }

    private Unit GetUnitObjectValue(object value)
    {
      if (value == null)
      {
        return Unit.Empty;
      }
      string sval = value.ToString();
      try
      {
        // Any value that Unit.Parse rejects becomes Unit.Empty instead of an exception.
        Unit unitValue = Unit.Parse(sval);
        return unitValue;
      }
      catch (Exception)
      {
      }
      return Unit.Empty;
    }

    internal static int GetIntObjValue(object value)
    {
      if (value == null)
      {
        return 0;
      }
      if (value is int)
      {
        return (int)value;
      }
      string str = value.ToString().ToLower();
      // Non-int values are parsed from their text, so a value that is not a whole number throws a
      // FormatException; null gives 0.
      return Int32.Parse(str);
    }

    internal static bool GetBoleanObjValue(object value)
    {
      if (value == null)
      {
        return false;
      }
      if (value is bool)
      {
        return (bool)value;
      }
      string str = value.ToString().ToLower();
      // Text values count as true only for "1", "true" or "on" in any letter case; everything
      // else, including unparseable text, is false.
      if (str == "1" || str == "true" || str == "on")
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Performs databind process internally.
    /// </summary>
    /// <param name="enumerable"></param>
    /// <param name="depth"></param>
    /// <param name="parBinding"></param>
    internal virtual void DataBindInternal(IHierarchicalEnumerable enumerable, int depth, C1NavigationListItemBinding parBinding)
    {
      foreach (object current in enumerable)
      {
        IHierarchyData hdata = enumerable.GetHierarchyData(current);
        string type = hdata.Type;
        // The binding is chosen per data type and depth, and the same binding is passed to the
        // item's own DataBind.
        C1NavigationListItemBinding binding = this.NavigationList.GetBinding(type, depth);
        C1NavigationListItem item = this.NavigationList.CreateItem(hdata, binding);
        BeforeItemDataBindEventArgs beforeBindEventArgs = new BeforeItemDataBindEventArgs(item, hdata);
        this.NavigationList.RaiseBeforeItemDataBind(beforeBindEventArgs);
        // A BeforeItemDataBind handler can cancel the item, or replace it through Item; a null
        // Item drops it, and its children are skipped too.
        if (!beforeBindEventArgs.Cancel && beforeBindEventArgs.Item != null)
        {
          item = beforeBindEventArgs.Item;
          // The item is added to the collection before binding, so during DataBind it already has
          // an owner, a path and access to the list.
          this.Items.Add(item);
          item.DataBind(binding, enumerable, current, hdata, depth, this.NavigationList.GetAutoBind());
          if (hdata.HasChildren)
          {
            IHierarchicalEnumerable subEnumerable = hdata.GetChildren();
            if (subEnumerable != null)
            {
              // Children are bound recursively one level deeper under the new item.
              item.DataBindInternal(subEnumerable, depth + 1, binding);
            }
          }
        }
      }
    }
  
    /// <summary>
    /// Gets the value of the item property. Used internally.
    /// </summary>
    /// <param name="propertyName"></param>
    /// <returns></returns>
    protected object GetPropertyValue(string propertyName)
    {
      // A value never set on the item falls back to the list-wide ItemDefaults. The name must
      // match a public property of C1NavigationListItemSettings exactly; an unknown name throws a
      // NullReferenceException from the missing property lookup.
      if (ViewState[propertyName] == null)
      {
        C1NavigationListItemSettings settings = NavigationList.ItemDefaults;
        return typeof(C1NavigationListItemSettings).GetProperty(propertyName).GetValue(settings, null);
      }
      // An explicit value on the item always wins over the list default, even when it equals the
      // default.
      return ViewState[propertyName];
    }

    /// <summary>
    /// Gets the value of the item property. Used internally.
    /// </summary>
    /// <param name="propertyName"></param>
    /// <returns></returns>
    protected string GetPropertyValueAsString(string propertyName)
    {
      return (string)this.GetPropertyValue(propertyName);
    }

    private Unit GetPropertyValueAsUnit(string propertyName)
    {
      Unit result = (Unit)this.GetPropertyValue(propertyName);
      return result;
    }

    internal void HandlePostback(C1NavigationList navList)
    {
      if (postBackOnClickEventHandler != null)
      {
        // The list, not this item, is passed as sender; the item itself travels in the event
        // arguments.
        postBackOnClickEventHandler(navList, new C1NavigationListBaseEventArgs(this));
      }
    }

    #region IComponent Members

    System.ComponentModel.IComponent IComponentContainer.GetComponent()
    {
      // The component reported for this item is the owning list.
      return this.NavigationList;
    }

    #endregion
    #endregion Methods 
 
    #endregion Methods 

 }
}
