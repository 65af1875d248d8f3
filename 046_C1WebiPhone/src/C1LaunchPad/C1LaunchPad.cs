namespace C1.Web.iPhone.C1LaunchPad {
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.ComponentModel;
  using System.ComponentModel.Design;
  using System.Drawing;
  using System.Drawing.Design;
  using System.IO;
  using System.Web.UI;
  using System.Web.UI.Design;
  using System.Web.UI.WebControls;
  using C1.Web.iPhone.Design;

  /// <summary>
  /// Represents a LaunchPad control.
  /// </summary>
  [ToolboxData("<{0}:C1LaunchPad runat=server></{0}:C1LaunchPad>")]
  [Designer(typeof(C1LaunchPadDesigner))]
  [ToolboxBitmap(typeof(C1LaunchPad), "C1LaunchPad.png")]
  [LicenseProvider(typeof(C1WebiPhoneLicenseProvider))]
  public class C1LaunchPad : C1ThemeableControl, INamingContainer, IC1Serializable, IWebApplicationMasterControl, IPostBackDataHandler, IPostBackEventHandler {
    /// <summary>
    /// Pages hold every page, hidden ones included; rendering and child creation use only the
    /// visible subset, so a page index from the client counts visible pages only.
    /// </summary>
    private Collection<C1LaunchPage> _pages;
    private C1LaunchPadItemCollection _toolbarItems;
    private JsonSerializableHelper _helper;

    /// <summary>
    /// Initializes a new instance of the <see cref="C1LaunchPad"/> class.
    /// </summary>
    public C1LaunchPad()
      : base(HtmlTextWriterTag.Div) {
      // The helper gets this control twice, once as the object whose Json-marked properties are
      // written into the hidden data field during Render.
      _helper = new JsonSerializableHelper(this, this);
    }

    /// <summary>
    /// Gets or sets the collection of controls contained within the control.
    /// </summary>
    /// <remarks>
    /// <p>The property overrides the Controls collection property 
    /// to ensure that the child controls are created.</p>
    /// </remarks>
    public override ControlCollection Controls {
      get {
        // Child controls must exist before any caller walks Controls, otherwise pages and toolbar
        // items are missing from the tree during postback processing.
        EnsureChildControls();
        return base.Controls;
      }
    }

    /// <summary>
    /// Gets the collection of pages in the control.
    /// </summary>
    /// <value>The collection of pages in the control.</value>
    /// <remarks>
    /// <p>The <see cref="C1LaunchPage"/> defined as the collection 
    /// property of the parent control.</p>
    /// </remarks>
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [C1Category("Category.Appearance")]
    [Layout(LayoutType.Appearance)]
    [NotifyParentProperty(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    [Json(true)]
    public Collection<C1LaunchPage> Pages {
      get {
        // Created lazily so markup parsing and layout loading can fill the same instance later.
        if (_pages == null) {
          _pages = new Collection<C1LaunchPage>();
        }
        return _pages;
      }
    }

    /// <summary>
    /// Gets the collection of toolbar links in the <see cref="C1LaunchPad"/>.
    /// </summary>
    /// <value>The collection of toolbar links in the control.</value>
    /// <remarks>
    /// <p>Use the <b>ToolbarItems</b> property to access the collection of
    /// toolbar items in the control. Use the items collection properties and
    /// methods to access and modify individual toolbar links and to add and
    /// remove additional links in the control.</p>
    /// </remarks>
    [MergableProperty(false)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [RefreshProperties(RefreshProperties.All)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    [NotifyParentProperty(true)]
    [C1Description("C1LaunchPad.ToolbarItems")]
    [C1Category("Category.Appearance")]
    [Layout(LayoutType.Appearance)]
    [Json(true)]
    public virtual C1LaunchPadItemCollection ToolbarItems {
      get {
        if (_toolbarItems == null) {
          // The toolbar collection has no page, which is what separates it from a page's item
          // collection.
          _toolbarItems = new C1LaunchPadItemCollection(this, null);
        }
        return _toolbarItems;
      }
    }

    /// <summary>
    /// Gets the name of the embedded visual styles.
    /// </summary>
    public override string[] EmbeddedVisualStyles {
      get {
        return new string[] {
          "IPhone"
        };
      }
    }

    /// <summary>
    /// Gets or sets the selected page index.
    /// </summary>
    [DefaultValue(0)]
    [Layout(LayoutType.Behavior)]
    [Json(true, true, 0)]
    [C1Category("Category.Behavior")]
    [C1Description("C1LaunchPad.SelectedPageIndex")]
    public virtual int SelectedPageIndex {
      get {
        // An unset index reads as 0, the first visible page.
        if (ViewState["SelectedPageIndex"] != null) {
          return (int)ViewState["SelectedPageIndex"];
        }
        return 0;
      }
      set {
        // Negative values clamp to 0; values above the page count are kept and simply select no
        // page when rendering.
        if (value < 0) {
          value = 0;
        }
        // Writing to ViewState and raising the change only when the value differs keeps repeated
        // sets from marking state dirty.
        if (SelectedPageIndex != value) {
          ViewState["SelectedPageIndex"] = value;
          OnPropertyChanged("SelectedPageIndex");
        }
      }
    }

    #region ** control size

    /// <summary>
    /// This property is hidden since C1LaunchPad has fixed size.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public override Unit Width {
      get {
        return base.Width;
      }
      set {
        base.Width = value;
      }
    }

    /// <summary>
    /// This property is hidden since C1LaunchPad has fixed size.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public override Unit Height {
      get {
        return base.Height;
      }
      set {
        base.Height = value;
      }
    }


    #endregion

    #region ** load/serialize layout

    /// <summary>
    /// Creates child controls.
    /// </summary>
    protected override void CreateChildControls() {
      base.CreateChildControls();

      // Clearing first keeps a second call from adding each page and toolbar item twice.
      Controls.Clear();

      List<C1LaunchPage> visiblePages = GetVisiblePages();
      for (int i = 0; i < visiblePages.Count; i++) {
        Controls.Add(visiblePages[i]);
      }
      if (ToolbarItems.Count > 0) {
        // create controls for 4 first elements
        int count = Math.Min(ToolbarItems.Count, 4);
        for (int i = 0; i < count; i++) {
          Controls.Add(ToolbarItems[i]);
        }
      }
    }

    #endregion

    #region ** render

    /// <summary>
    /// Raises the <see cref="Control.PreRender"/> event.
    /// </summary>
    /// <param name="e">An <see cref="EventArgs"/> object that contains the event data.</param>
    /// <remarks>
    /// <p>The method registers the controls CSS properties.</p>
    /// </remarks>
    protected override void OnPreRender(EventArgs e) {
      base.OnPreRender(e);
      // Design time skips script registration and request reading because no live request or
      // ScriptManager exists there.
      if (!IsDesignMode) {
        ThemeHelper.RegisterRunTimeVisualStyle();
        Common.HtmlEditClientAttributes(this, Page);
        CurrentScriptManager.RegisterScriptControl(this);

        if (Page != null) {
          // Both registrations are needed for this control to receive postback data and postback
          // events even when no form field carries its UniqueID.
          Page.RegisterRequiresRaiseEvent(this);
          Page.RegisterRequiresPostBack(this);
        }

        // This is the same query key as the pager links rendered when scripts are off, so
        // following one of those links selects that page here.
        string selectedPageInputElementId = this.ID + "_SelectedPageIndex";
        string selectedPageInputValue = this.Page.Request.Params[selectedPageInputElementId];

        if (!string.IsNullOrEmpty(selectedPageInputValue)) {
          // int.Parse throws FormatException on a non-numeric value, which fails the request; a
          // negative number is clamped to 0 by the setter.
          int value = int.Parse(selectedPageInputValue);
          SelectedPageIndex = value;
        }
      }
    }

    /// <summary>
    /// Creates the control's child controls for rendering.
    /// </summary>
    /// <param name="writer">The HTML writer to write out to.</param>
    /// <remarks>
    /// <p><see cref="C1LaunchPad"/> inherits and overrides the Render method to write
    ///   out the control's child elements.</p>
    /// </remarks>
    protected override void Render(HtmlTextWriter writer) {
      // CssClass is temporarily replaced with the built-in classes plus the user's, then restored
      // after rendering so the added classes never reach ViewState or pile up on later renders.
      string cssClass = CssClass;

      CssClass = "C1LaunchPad ui-helper-device-width ui-helper-device-height" + (string.IsNullOrEmpty(cssClass) ? "" : " " + cssClass);

      if (IsDesignMode) {
        ThemeHelper.RenderDesignTimeVisualStyle(writer);
        // The designer shows a fixed 320 by 460 pixel surface; at run time size is cleared so the
        // device-width and device-height classes decide it.
        Width = new Unit(320, UnitType.Pixel);
        Height = new Unit(460, UnitType.Pixel);
      } else {
        Width = Unit.Empty;
        Height = Unit.Empty;
        if (Page != null) {
          // The JSON data field and the script descriptors are written only when a Page exists,
          // since both need page-level services.
          _helper.RenderJsonDataField(writer);
          CurrentScriptManager.RegisterScriptDescriptors(this);
        }
      }

      base.Render(writer);
      // restore css class anyway [changeset 26706]
      CssClass = cssClass;
    }

    /// <summary>
    /// Renders the contents of the control to the provided writer.
    /// </summary>
    /// <param name="htmlTextWriter">The HTML writer to write out to.</param>
    /// <remarks>
    ///   <para>This method is called by the <see cref="Control.Render(HtmlTextWriter)" /> method if <see cref="Control.Visible" /> is true.</para>
    /// </remarks>
    protected override void RenderContents(HtmlTextWriter htmlTextWriter) {
      HtmlTextWriterWrapper writer = new HtmlTextWriterWrapper(htmlTextWriter);
      EnsureChildControls();

      List<C1LaunchPage> visiblePages = GetVisiblePages();

      // Main C1LaunchPage strip
      writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Strip C1LaunchPageStrip ui-helper-device-width");
      writer.RenderBeginTag(HtmlTextWriterTag.Div);

      writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Container");
      if (!Common.IsBlackBerryMode) {
        // Every page is given a 480 px slot in the strip, for example 3 visible pages make a 1440
        // px wide container; BlackBerry mode leaves the width unset.
        writer.AddStyleAttribute(HtmlTextWriterStyle.Width, (480 * visiblePages.Count) + "px");
      }
      writer.RenderBeginTag(HtmlTextWriterTag.Div);

      // NJS-11188: this to change layout, render only current page if javascript is disabled or control if design mode
      int selectedIndex = SelectedPageIndex;
      // With scripts off, or in the designer, swiping is impossible, so only the selected page is
      // rendered; an index past the last visible page renders an empty strip.
      if (Common.IsJavascriptDisabled || IsDesignMode) {
        C1LaunchPage currentPage = null;
        if (visiblePages.Count > selectedIndex) {
          currentPage = visiblePages[selectedIndex];
        }
        if (currentPage != null) {
          currentPage.RenderControl(writer.writer);
        }
      } else {
        for (int i = 0; i < visiblePages.Count; i++) {
          visiblePages[i].RenderControl(writer.writer);
        }
      }
      writer.RenderEndTag();
      writer.RenderEndTag();

      // Pages
      writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Pager");
      // The pager is 10 px per dot, for example 5 pages make 50 px.
      writer.AddStyleAttribute(HtmlTextWriterStyle.Width, (visiblePages.Count * 10) + "px");
      writer.RenderBeginTag(HtmlTextWriterTag.Div);
      for (int i = 0; i < visiblePages.Count; i++) {
        string cssClass = "C1Inactive";
        if (i == selectedIndex) {
          cssClass = "C1Active";
        }
        // A single page still gets its dot, but hidden, so the layout does not shift.
        if (visiblePages.Count < 2) {
          writer.AddStyleAttribute(HtmlTextWriterStyle.Visibility, "hidden");
        }
        writer.AddAttribute(HtmlTextWriterAttribute.Class, cssClass);
        if (Common.IsJavascriptDisabled) {
          // Without scripts each dot is a link that reloads with the page index in the query
          // string, which OnPreRender reads back.
          writer.AddAttribute(HtmlTextWriterAttribute.Href, "?" + this.ID + "_SelectedPageIndex=" + i);
          writer.RenderBeginTag(HtmlTextWriterTag.A);
        } else {
          writer.RenderBeginTag(HtmlTextWriterTag.Div);
        }
        writer.RenderEndTag();
      }
      writer.RenderEndTag();

      // Toolbar
      writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Fav ui-helper-device-width");
      writer.RenderBeginTag(HtmlTextWriterTag.Div);
      writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Strip ui-helper-device-width");
      writer.RenderBeginTag(HtmlTextWriterTag.Div);
      writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Container");
      writer.RenderBeginTag(HtmlTextWriterTag.Div);

      // Same limit of four as CreateChildControls.
      int count = Math.Min(ToolbarItems.Count, 4);
      for (int i = 0; i < count; i++) {
        ToolbarItems[i].RenderControl(writer.writer);
      }
      writer.RenderEndTag();

      // The empty caption element is a placeholder that client script fills.
      writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1ThumbCaption");
      writer.RenderBeginTag(HtmlTextWriterTag.Div);
      writer.RenderEndTag();

      writer.RenderEndTag();
      writer.RenderEndTag();
    }

    #endregion

    #region helper methods
    private List<C1LaunchPage> GetVisiblePages() {
      List<C1LaunchPage> visiblePages = new List<C1LaunchPage>();
      // Visibility is checked on each call, so toggling a page between requests needs no extra
      // bookkeeping.
      for (int i = 0; i < this.Pages.Count; i++) {
        if (this.Pages[i].Visible) {
          visiblePages.Add(this.Pages[i]);
        }
      }
      return visiblePages;
    }

    /// <summary>
    /// Saves current layout of the <see cref="C1LaunchPad"/>.
    /// </summary>
    /// <param name="filename">Name of file where layout will be saved.</param>
    public void SaveLayout(string filename) {
      C1LaunchPadSerializer serializer = new C1LaunchPadSerializer(this);
      serializer.SaveLayout(filename);
    }

    /// <summary>
    /// Saves current layout of the <see cref="C1LaunchPad"/>.
    /// </summary>
    /// <param name="stream">Stream to save layout.</param>
    public void SaveLayout(Stream stream) {
      C1LaunchPadSerializer serializer = new C1LaunchPadSerializer(this);
      serializer.SaveLayout(stream);
    }

    /// <summary>
    /// Loads layout of the <see cref="C1LaunchPad"/>.
    /// </summary>
    /// <param name="filename">Name of file where layout is stored.</param>
    public void LoadLayout(string filename) {
      LoadLayout(filename, LayoutType.All);
    }

    /// <summary>
    /// Loads layout of the <see cref="C1LaunchPad"/>.
    /// </summary>
    /// <param name="stream">Stream to load layout.</param>
    public void LoadLayout(Stream stream) {
      LoadLayout(stream, LayoutType.All);
    }

    /// <summary>
    /// Loads layout of the <see cref="C1LaunchPad"/>.
    /// </summary>
    /// <param name="filename">Name of file where layout is stored.</param>
    /// <param name="layoutTypes">Which options will be loaded.</param>
    public void LoadLayout(string filename, LayoutType layoutTypes) {
      C1LaunchPadSerializer serializer = new C1LaunchPadSerializer(this);
      serializer.LoadLayout(filename, layoutTypes);
    }

    /// <summary>
    /// Loads layout of the <see cref="C1LaunchPad"/>.
    /// </summary>
    /// <param name="stream">Stream to load layout.</param>
    /// <param name="layoutTypes">Which options will be loaded.</param>
    public void LoadLayout(Stream stream, LayoutType layoutTypes) {
      C1LaunchPadSerializer serializer = new C1LaunchPadSerializer(this);
      serializer.LoadLayout(stream, layoutTypes);
    }

    #endregion

    #region ** ScriptControls support

    protected override List<ScriptDescriptor> GetScriptDescriptors() {
      List<ScriptDescriptor> result = new List<ScriptDescriptor>();

      // The client type name must match the type defined in the embedded client script.
      ScriptControlDescriptor scriptControlDescriptor = new ScriptControlDescriptor("C1.Web.iPhone.C1LaunchPad.C1LaunchPad", this.ClientID);
      result.Add(scriptControlDescriptor);

      return result;
    }

    protected override List<ScriptReference> GetScriptReferences() {
      List<ScriptReference> result = base.GetScriptReferences();
      result.AddRange(GetControlScriptReferences());
      return result;
    }

    /// <summary>
    /// Returns the <see cref="ScriptReference"/>s for this control.
    /// </summary>
    /// <returns>A list of <see cref="ScriptReference"/>s for this control.</returns>
    public static List<ScriptReference> GetControlScriptReferences() {
      List<ScriptReference> result = new List<ScriptReference>();

      result.AddRange(FrameworkStringConstants.GetPSReferences());

      string script = "C1.Web.iPhone.C1LaunchPad.Resources.C1LaunchPadClient.js";

      // The resource is looked up in the assembly named here, so renaming the assembly or the
      // script breaks loading.
      ScriptReference launchPadScript = new ScriptReference(script, "C1.Web.iPhone.4");
      result.Add(launchPadScript);

      return result;
    }

    protected override string ResourceNameFormat {
      get {
        // Format slots are filled by the base class with resource names for the embedded visual
        // styles.
        return "C1.Web.iPhone.{0}.VisualStyles.{1}.{2}";
      }
    }

    #endregion

    #region ** Iservicesprovider members
    string IUrlResolutionService.ResolveClientUrl(string relativeUrl) {
      return ResolveUrl(relativeUrl);
    }

    /// <summary>
    /// Resolves the relative url to absolute path.
    /// </summary>
    /// <param name="relativeUrl">Relative url.</param>
    /// <returns>Absolute url path.</returns>
    internal string ResolveUrl(string relativeUrl) {
      return Common.ResolveClientUrl(this, Page, relativeUrl);
    }

    #endregion
    /// <summary>
    /// Gets or sets the HomeScreenIcon image which is used to indicate adding the web application's icon to the home screen.
    /// </summary>
    [Editor(typeof(ImageUrlEditor), typeof(UITypeEditor))]
    [UrlProperty()]
    [Layout(LayoutType.Misc)]
    [C1Category("Category.WebApplication")]
    [C1Description("C1LaunchPad.HomeScreenImageUrl")]
    [DefaultValue("cres:HomeScreenIcon.png")]
    public virtual string HomeScreenImageUrl {
      get {
        if (ViewState["HomeScreenImageUrl"] != null) {
          return (string)ViewState["HomeScreenImageUrl"];
        }
        // "cres:" values are resolved by the URL resolution helpers rather than as plain relative
        // paths.
        return "cres:HomeScreenIcon.png";
      }
      set {
        if (this.HomeScreenImageUrl != value) {
          ViewState["HomeScreenImageUrl"] = value;
          this.OnPropertyChanged("HomeScreenImageUrl");
        }
      }
    }
    /// <summary>
    /// Gets or sets the StartUp image which is used to indicate the startup image of the application.
    /// </summary>
    [UrlProperty]
    [Layout(LayoutType.Misc)]
    [C1Category("Category.WebApplication")]
    [C1Description("C1LaunchPad.StartupImageUrl")]
    [DefaultValue("cres:StartupImage.png")]
    [Editor(typeof(ImageUrlEditor), typeof(UITypeEditor))]
    public virtual string StartupImageUrl {
      get {
        if (ViewState["StartupImageUrl"] != null) {
          return (string)ViewState["StartupImageUrl"];
        }
        return "cres:StartupImage.png";
      }
      set {
        if (this.StartupImageUrl != value) {
          ViewState["StartupImageUrl"] = value;
          this.OnPropertyChanged("StartupImageUrl");
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether you can make the application run in fullscreen mode.
    /// </summary>
    [Layout(LayoutType.Misc)]
    [C1Description("C1LaunchPad.FullScreenCapable")]
    [DefaultValue(false)]
    [C1Category("Category.WebApplication")]
    public virtual bool FullScreenCapable {
      get {
        // A missing ViewState entry means false.
        return (ViewState["FullScreenCapable"] != null) && (bool)ViewState["FullScreenCapable"];
      }
      set {
        if (FullScreenCapable != value) {
          ViewState["FullScreenCapable"] = value;
          this.OnPropertyChanged("FullScreenCapable");
        }
      }
    }

    /// <summary>
    /// Gets you can set the appearance of the status bar.
    /// </summary>
    [Layout(LayoutType.Misc)]
    [C1Category("Category.WebApplication")]
    [C1Description("C1LaunchPad.StatusBarStyle")]
    [Json(true, true, StatusBarStyle.Standard)]
    [DefaultValue(StatusBarStyle.Standard)]
    public StatusBarStyle StatusBarStyle {
      get {
        if (ViewState["StatusBarStyle"] != null)
          return (StatusBarStyle)ViewState["StatusBarStyle"];
        return StatusBarStyle.Standard;
      }
      set {
        if (this.StatusBarStyle != value) {
          ViewState["StatusBarStyle"] = value;
          OnPropertyChanged("StatusBarStyle");
        }
      }
    }

    /// <summary>
    /// The client posts SelectedPageIndex back as an int; other properties are left to the base
    /// class.
    /// </summary>
    protected override void LoadPropertyFromClientData(string propertyName, object value) {
      base.LoadPropertyFromClientData(propertyName, value);

      switch (propertyName) {
        case "SelectedPageIndex":
          this.SelectedPageIndex = (int)value;
          break;
        default:
          break;
      }
    }

  }
}
