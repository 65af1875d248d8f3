/*
 * Renders a div-based page frame with three child panels: a navigation bar panel, a content panel
 * and a toolbar panel. CreateChildControls builds these panels and instantiates the
 * NavigationBarTemplate, Content and ToolBar templates into them. Most settings live in ViewState,
 * and their setters call OnPropertyChanged only when the value actually changes. Render applies
 * the bar heights and design-time sizing, then writes the JSON data field and registers script
 * descriptors. RenderContents writes the navigation bar, a wrapper div around the content and then
 * the toolbar, using absolute pixel positions when the URL bar is hidden. On postback,
 * LoadPropertyFromClientData applies client-sent values back through the same property setters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using System.Drawing.Design;
using C1.Web.iPhone.Design;

namespace C1.Web.iPhone.C1ViewPort
{
    /// <summary>
    /// Represents a Web server control which is used to display and navigate between views in web browser application UI.
    /// </summary>
	[ToolboxBitmap(typeof(C1ViewPort), "C1ViewPort.png")]
	[ParseChildren(true)]
    [Localizable(true)]
	[ToolboxData("<{0}:C1ViewPort runat=\"server\"></{0}:C1ViewPort>")]
	[LicenseProvider(typeof(ProductLicenseProvider))]
    [Designer(typeof(C1ViewPortControlDesigner))]
    [PersistChildren(false)]
    public class C1ViewPort : C1ThemeableControl, INamingContainer, ICompositeControlDesignerAccessor, IPostBackEventHandler, IPostBackDataHandler, IWebApplicationMasterControl
    {
        /// <summary>
        /// Created on first read of LeftButton, with this control passed as its owner.
        /// </summary>
        private C1NavigationBarLeftButton _leftButton;
        private C1NavigationBarRightButton _rightButton;
        private C1NavigationBarSegmentedButtons _segmentedButtons;
        /// <summary>
        /// Kept in a plain field rather than ViewState, so it starts at the enum's zero value.
        /// After a postback it changes only through the setter, for example from
        /// LoadPropertyFromClientData.
        /// </summary>
        private C1NavigationBarType _navigationBarType;
        /// <summary>
        /// Exists only after CreateChildControls has run, so NavigationBarVisible and Render check
        /// it for null before using it.
        /// </summary>
        private C1NavigationBarPanel _navigatonBarPanel;
        private ITemplate _navigationBarTemplate;
        /// <summary>
        /// CreateChildControls replaces this field each time it runs. The ContentPanel getter
        /// builds a fallback only if the field is still null.
        /// </summary>
        private ContentPanel _contentPanel;
        private ITemplate _contentBarTemplate;
        /// <summary>
        /// Built the same way as _contentPanel. The ToolBarVisible setter and
        /// EnsureContentPanelInheirtedClass keep its DisplayVisible in step with ToolBarVisible.
        /// </summary>
        private ContentPanel _toolBarPanel;
        /// <summary>
        /// Render uses this helper to write the JSON data field that precedes the control's markup.
        /// </summary>
        private JsonSerializableHelper _jsonSerializableHelper;
        private ITemplate _toolBarTemplate;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the C1ViewPort class.
        /// </summary>
        public C1ViewPort()
            : base(HtmlTextWriterTag.Div)
        {
            // This control is passed as both helper arguments, so the helper reads and serializes
            // this control's own Json-marked properties.
            _jsonSerializableHelper = new JsonSerializableHelper(this, this);
        }

        /// <summary>
        /// Initializes a new instance of the C1ViewPort class.
        /// </summary>
        /// <param name="text">The text of C1ViewPort.</param>
        public C1ViewPort(string text) : this() { this.Text = text; }
        #endregion

        #region ** Properties

        /// <summary>
        /// Gets or sets a value indicating whether left button is visible.
        /// </summary>
        [NotifyParentProperty(true)]
        [DefaultValue(C1LeftButtonVisibility.Auto)]
        [C1Description("C1ViewPort.LeftButtonVisibility")]
        [RefreshProperties(RefreshProperties.All)]
        [C1Category("Category.Appearance")]
        [Json(true)]
        [Layout(LayoutType.Appearance)]
        public C1LeftButtonVisibility LeftButtonVisibility
        {
            get
            {
                // When nothing is stored, the getter returns Auto, which matches the DefaultValue
                // attribute.
                if (ViewState["LeftButtonVisibility"] != null)
                {
                    return (C1LeftButtonVisibility)ViewState["LeftButtonVisibility"];
                }
                return C1LeftButtonVisibility.Auto;
            }
            set
            {
                // The comparison goes through the getter. Assigning Auto while nothing is stored
                // therefore writes nothing to ViewState and raises no change notification.
                if (this.LeftButtonVisibility != value)
                {
                    ViewState["LeftButtonVisibility"] = value;
                    OnPropertyChanged("LeftButtonVisibility");
                }
            }
        }

        /// <summary>
        /// Gets or sets navigation bar type.
        /// </summary>
        [Json(true)]
        [DefaultValue(C1NavigationBarType.TitleBar)]
        [C1Description("C1ViewPort.NavigationBarType")]
        [C1Category("Category.Behavior")]
        [Layout(LayoutType.Behavior)]
        public C1NavigationBarType NavigationBarType
        {
            get
            {
                return _navigationBarType;
            }
            set
            {
                // Change notification fires only on a real change, so loading the same value again
                // from client data is silent.
                if (_navigationBarType != value)
                {
                    _navigationBarType = value;
                    OnPropertyChanged("NavigationBarType");
                }
            }
        }

        /// <summary>
        /// Gets left side C1NavigationBarLeftButton explorer object.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [RefreshProperties(RefreshProperties.All)]
        [C1Description("C1ViewPort.LeftButton")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [NotifyParentProperty(true)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [Browsable(true)]
        public C1NavigationBarLeftButton LeftButton
        {
            get
            {
                // Created on demand, so this getter never returns null.
                if (_leftButton == null)
                {
                    _leftButton = new C1NavigationBarLeftButton(this);
                }
                // IncludeScripts is copied on every read outside design mode, so a later change to
                // this control's IncludeScripts reaches the left button.
                if (!IsDesignMode)
                    _leftButton.IncludeScripts = IncludeScripts;
                return _leftButton;
            }
        }

        /// <summary>
        /// Gets right side C1NavigationBarRightButton explorer object.
        /// </summary>
        [C1Description("C1ViewPort.RightButton")]
        [NotifyParentProperty(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Browsable(true)]
        [RefreshProperties(RefreshProperties.All)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public C1NavigationBarRightButton RightButton
        {
            get
            {
                // Unlike LeftButton, IncludeScripts is copied only once, when the button is first
                // created.
                if (_rightButton == null)
                {
                    _rightButton = new C1NavigationBarRightButton(this);
                    if (!IsDesignMode)
                        _rightButton.IncludeScripts = IncludeScripts;
                }
                return _rightButton;
            }
        }

        /// <summary>
        /// Gets explorer within C1SegmentedButtons to display segmented button(s).
        /// </summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [C1Description("C1ViewPort.SegmentedButtons")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [RefreshProperties(RefreshProperties.All)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public C1NavigationBarSegmentedButtons SegmentedButtons
        {
            get
            {
                if (_segmentedButtons == null)
                {
                    _segmentedButtons = new C1NavigationBarSegmentedButtons(this);
                    if (!IsDesignMode)
                    {
                        // The fixed ID is assigned only at run time. In design mode the segmented
                        // buttons keep whatever ID they are given.
                        _segmentedButtons.ID = "SegmentedButtons";
                        _segmentedButtons.IncludeScripts = IncludeScripts;
                    }
                }
                return _segmentedButtons;
            }
        }

        /// <summary>
        /// Gets or sets the template used to display navigation bar of C1ViewPort.
        /// </summary>
        [Browsable(false)]
        [Layout(LayoutType.Appearance)]
        [TemplateContainer(typeof(ContentPanel))]
        [Bindable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [TemplateInstance(TemplateInstance.Single)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [C1Description("C1ViewPort.NavigationBarTemplate")]
        public ITemplate NavigationBarTemplate
        {
            // The template is only stored here. It is instantiated into the navigation bar panel's
            // TemplateContainer when CreateChildControls runs, so setting it afterwards has no
            // effect until the child controls are rebuilt.
            get { return _navigationBarTemplate; }
            set { _navigationBarTemplate = value; }
        }

        /// <summary>
        /// Gets or sets the title text.
        /// </summary>
        [DefaultValue("")]
        [Json(true, true, "")]
        [C1Description("C1ViewPort.Text")]
        public string Text
        {
            get
            {
                // Returns an empty string rather than null when no title has been stored.
                return (ViewState["Text"] != null) ? (string)ViewState["Text"] : string.Empty;
            }
            set
            {
                if (this.Text != value)
                {
                    ViewState["Text"] = value;
                    OnPropertyChanged("Text");
                }
            }
        }

        /// <summary>
        /// Gets initial text of left button.
        /// </summary>
        [Browsable(false)]
        [Json(true, true, "")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DefaultValue("")]
        public string InitialLeftButtonText
        {
            get
            {
                // Reading LeftButton creates the button if it is missing, so reading this property
                // also creates the left button.
                return (this.LeftButton == null) ? string.Empty : this.LeftButton.Text;
            }
        }

        /// <summary>
        /// Gets or sets the template used to display content area of C1ViewPort.
        /// </summary>
        [TemplateInstance(TemplateInstance.Single)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DefaultValue(null)]
        [TemplateContainer(typeof(ContentPanel))]
        [Layout(LayoutType.Misc)]
        [Browsable(false)]
        [RefreshProperties(RefreshProperties.All)]
        [C1Description("C1ViewPort.Content")]
        public ITemplate Content
        {
            // Instantiated directly into the content panel by CreateChildControls.
            get { return _contentBarTemplate; }
            set { _contentBarTemplate = value; }
        }

        /// <summary>
        /// Gets explorer which provides direct access to the groups in the collection.
        /// </summary>
        [C1Description("C1ViewPort.ContentPanel")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ContentPanel ContentPanel
        {
            get
            {
                // EnsureChildControls normally builds _contentPanel through CreateChildControls.
                // If the field is still null, the fallback creates a panel with the same ID that
                // is not added to Controls.
                this.EnsureChildControls();

                if (_contentPanel == null)
                {
                    _contentPanel = new ContentPanel();
                    _contentPanel.ID = "CntPnl";
                }

                return _contentPanel;
            }
        }

        /// <summary>
        /// Gets or sets the template used to display toolbar area of C1ViewPort.
        /// </summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateInstance(TemplateInstance.Single)]
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(false)]
        [C1Description("C1ViewPort.ToolBar")]
        [TemplateContainer(typeof(ContentPanel))]
        [DefaultValue(null)]
        [Layout(LayoutType.Misc)]
        public ITemplate ToolBar
        {
            get { return _toolBarTemplate; }
            set { _toolBarTemplate = value; }
        }

        /// <summary>
        /// Gets explorer which provides direct access to the toolbars in the collection.
        /// </summary>
        [Browsable(false)]
        [C1Description("C1ViewPort.ToolBarPanel")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ContentPanel ToolBarPanel
        {
            get
            {
                // Same pattern as ContentPanel. The fallback panel is detached from the control
                // tree.
                this.EnsureChildControls();

                if (_toolBarPanel == null)
                {
                    _toolBarPanel = new ContentPanel();
                    _toolBarPanel.ID = "ToolBarPnl";
                }

                return _toolBarPanel;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the URL address bar should be visible for C1ViewPort in web browser application.
        /// </summary>
        [DefaultValue(false)]
        [Json(true, true, false)]
        [C1Description("C1ViewPort.UrlBarVisible")]
        [Layout(LayoutType.Appearance)]
        public bool UrlBarVisible
        {
            get
            {
                // In BlackBerry mode this always returns true. Assigning false there still stores
                // the value and raises notifications, but the getter keeps reporting true.
                if (Common.IsBlackBerryMode)
                {
                    return true;
                }
                object v = ViewState["UrlBarVisible"];
                return v != null && (bool)v;
            }
            set
            {
                if (UrlBarVisible != value)
                {
                    ViewState["UrlBarVisible"] = value;
                    // The visual style change is raised as well, because this value switches the
                    // C1ViewPort-FixedPosition CSS class and the fixed pixel layout in
                    // RenderContents.
                    OnVisualStyleChanged();
                    OnPropertyChanged("UrlBarVisible");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the content area is scrollable for C1ViewPort in web browser application.
        /// </summary>
        [Json(true, true, true)]
        [Layout(LayoutType.Behavior)]
        [DefaultValue(true)]
        [C1Category("Category.Behavior")]
        [C1Description("C1ViewPort.IsContentScrollable")]
        public bool IsContentScrollable
        {
            get
            {
                // A missing entry counts as true, which matches DefaultValue(true).
                return (ViewState["IsContentScrollable"] == null || (bool)ViewState["IsContentScrollable"]);
            }
            set
            {
                if (IsContentScrollable != value)
                {
                    ViewState["IsContentScrollable"] = value;
                    OnPropertyChanged("IsContentScrollable");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the navigation bar area should be visible.
        /// </summary>
        [DefaultValue(true)]
        [Json(true, true, true)]
        [C1Category("Category.Appearance")]
        [C1Description("C1ViewPort.NavigationBarVisible")]
        [Layout(LayoutType.Appearance)]
        public bool NavigationBarVisible
        {
            get
            {
                if (ViewState["NavigationBarVisible"] == null)
                {
                    return true;
                }
                return (bool)ViewState["NavigationBarVisible"];
            }
            set
            {
                if (NavigationBarVisible != value)
                {
                    ViewState["NavigationBarVisible"] = value;
                    OnPropertyChanged("NavigationBarVisible");
                    // The new value is pushed to an already created panel. If the panel is not
                    // built yet, CreateChildControls copies the value when it creates the panel.
                    if (_navigatonBarPanel != null)
                        _navigatonBarPanel.DisplayVisible = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the toolbar area should be visible for C1ViewPort in web browser application.
        /// </summary>
        [C1Description("C1ViewPort.ToolBarVisible")]
        [DefaultValue(true)]
        [Json(true, true, true)]
        public bool ToolBarVisible
        {
            get
            {
                if (ViewState["ToolBarVisible"] == null)
                {
                    return true;
                }
                return (bool)ViewState["ToolBarVisible"];
            }
            set
            {
                if (ToolBarVisible != value)
                {
                    ViewState["ToolBarVisible"] = value;
                    OnPropertyChanged("ToolBarVisible");
                    // Pushes the value to the toolbar panel when it differs.
                    // EnsureContentPanelInheirtedClass syncs in the opposite direction, from the
                    // panel back to this property.
                    if (_toolBarPanel != null && value != _toolBarPanel.DisplayVisible)
                        _toolBarPanel.DisplayVisible = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the height of C1ViewPort navigation bar area.
        /// </summary>
        [Json(true, true, "44px")]
        [DefaultValue(typeof(Unit), "44px")]
        [C1Description("C1ViewPort.NavigationBarHeight")]
        public Unit NavigationBarHeight
        {
            get
            {
                object v = ViewState["NavigationBarHeight"];
                if (v == null)
                {
                    // The default is 44 pixels. RenderContents treats this value as an integer
                    // pixel count.
                    return Unit.Pixel(44);
                }
                else
                {
                    return (Unit)v;
                }
            }
            set
            {
                // Non-pixel units are rejected because GetRealNavigationBarHeight casts Value
                // straight to int pixels. For example, Unit.Percentage(50) throws here before
                // anything is stored.
                if (value.Type != UnitType.Pixel)
                {
                    throw new ArgumentException("Only pixels allowed for this property.");
                }

                if (NavigationBarHeight != value)
                {
                    ViewState["NavigationBarHeight"] = value;
                    OnPropertyChanged("NavigationBarHeight");
                }
            }
        }

        /// <summary>
        /// Gets or sets the height of C1ViewPort toolbar area.
        /// </summary>
        [C1Description("C1ViewPort.ToolBarHeight")]
        [Json(true, true, "49px")]
        [DefaultValue(typeof(Unit), "49px")]
        public Unit ToolBarHeight
        {
            get
            {
                // The default is 49 pixels, used as the toolbar's pixel height in RenderContents.
                if (ViewState["ToolBarHeight"] == null)
                    return Unit.Pixel(49);
                else
                    return (Unit)ViewState["ToolBarHeight"];
            }
            set
            {
                // Same pixel-only rule as NavigationBarHeight, because GetRealToolBarHeight casts
                // Value to int pixels.
                if (value.Type != UnitType.Pixel)
                {
                    throw new ArgumentException("Only pixels allowed for this property.");
                }

                if (ToolBarHeight != value)
                {
                    ViewState["ToolBarHeight"] = value;
                    OnPropertyChanged("ToolBarHeight");
                }
            }
        }

        /// <summary>
        /// This property is not supported by this control.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Unit Width
        {
            get
            {
                return base.Width;
            }
            set
            {
                // At run time, Render sets Width to Unit.Empty both before and after base.Render,
                // so a width set by page code is never rendered.
                base.Width = value;
            }
        }

        /// <summary>
        /// This property is not supported by this control.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Unit Height
        {
            get
            {
                return base.Height;
            }
            set
            {
                // Render overwrites Height the same way, so only the design-time sizing computed
                // in Render ever reaches the output.
                base.Height = value;
            }
        }
        #endregion

        #region ** override CreateChildControlsC1PagerItem
        /// <summary>
        /// Overrides C1Control.FindControl.
        /// </summary>
        /// <param name="id">Name of control to find.</param>
        /// <returns>
        /// A C1Control control that matches the specified value for the id parameter.
        /// </returns>
        public override Control FindControl(string id)
        {
            // Child controls are ensured first so that controls from the three templates can be
            // found. If the base lookup finds nothing, a recursive search over the whole subtree
            // follows.
            this.EnsureChildControls();

            Control ctrl = base.FindControl(id);
            if (ctrl != null)
                return ctrl;

            return FindControlInternal(id, Controls);
        }

        /// <summary>
        /// Depth-first search that compares each control's ID with the argument and returns the
        /// first match in collection order, or null if there is none. A null collection means the
        /// search starts from this control's Controls.
        /// </summary>
        Control FindControlInternal(string uniqueId, ControlCollection controls)
        {
            if (controls == null)
            {
                controls = this.Controls;
            }

            foreach (Control control in controls)
            {
                if (control.ID == uniqueId)
                {
                    return control;
                }

                if (control.Controls.Count > 0)
                {
                    Control ret = FindControlInternal(uniqueId, control.Controls);
                    if (ret != null)
                    {
                        return ret;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Overrides C1Control.OnInit.
        /// </summary>
        /// <param name="e">e</param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Builds the panels and template contents during Init, so they exist for the page
            // lifecycle stages that follow.
            EnsureChildControls();
        }

        /// <summary>
        /// Overrides C1Control.Controls.
        /// </summary>
        public override ControlCollection Controls
        {
            get
            {
                // Any access to Controls builds the child controls first.
                this.EnsureChildControls();
                return base.Controls;
            }
        }

        /// <summary>
        /// Overrides C1Control.CreateChildControls.
        /// </summary>
        protected override void CreateChildControls()
        {
            // Clearing first lets the designer accessor call this method again without duplicating
            // panels.
            this.Controls.Clear();

            _navigatonBarPanel = new C1NavigationBarPanel(this);
            _navigatonBarPanel.ID = "NavBarPnl";
            this.Controls.Add(_navigatonBarPanel);
            // Visibility is copied at creation time. Later changes to NavigationBarVisible are
            // applied to this panel by its setter.
            _navigatonBarPanel.DisplayVisible = NavigationBarVisible;

            // The navigation bar template goes into the panel's TemplateContainer, not into the
            // panel itself. Render sizes that container separately.
            if (_navigationBarTemplate != null)
                _navigationBarTemplate.InstantiateIn(_navigatonBarPanel.TemplateContainer);

            // content panel
            _contentPanel = new ContentPanel();
            _contentPanel.ID = "CntPnl";
            // The content panel is added second, after the navigation bar panel.
            this.Controls.Add(_contentPanel);

            if (_contentBarTemplate != null)
                _contentBarTemplate.InstantiateIn(_contentPanel);

            // tool bar panel
            _toolBarPanel = new ContentPanel();
            _toolBarPanel.ID = "ToolBarPnl";
            // Added last, so the order in Controls is navigation bar, content, toolbar.
            this.Controls.Add(_toolBarPanel);

            if (_toolBarTemplate != null)
                _toolBarTemplate.InstantiateIn(_toolBarPanel);
            // Set after the toolbar template has been instantiated.
            _toolBarPanel.DisplayVisible = ToolBarVisible;
        }

        /// <summary>
        /// Adds HTML attributes and styles that need to be rendered to the specified HtmlTextWriterTag.
        /// </summary>
        /// <param name="writer">A HtmlTextWriterTag that represents the output stream to render HTML content on the client.</param>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // The fixed-position class depends only on UrlBarVisible, even when JavaScript is
            // disabled. For example, with UrlBarVisible false and CssClass "x", the class becomes
            // "C1ViewPort ui-helper-device-width C1ViewPort-FixedPosition x".
            string css = "C1ViewPort ui-helper-device-width" + ((!UrlBarVisible) ? " C1ViewPort-FixedPosition" : "");

            if (!string.IsNullOrEmpty(base.CssClass))
            {
                css += " " + base.CssClass;
            }

            writer.AddAttribute(HtmlTextWriterAttribute.Class, css);
            if (IsDesignMode)
            {
                // Relative positioning is used in the designer only.
                writer.AddStyleAttribute(HtmlTextWriterStyle.Position, "relative");
            }
            // The base call runs after this method's own class and style attributes, so the base
            // attributes are added after them.
            base.AddAttributesToRender(writer);
        }

        /// <summary>
        /// Overrides C1Control.OnPreRender.
        /// </summary>
        /// <param name="e">The EventArgs that contains the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (!IsDesignMode)
            {
                ThemeHelper.RegisterRunTimeVisualStyle();
                Common.RenderSpecialIPhoneMetas(this, Page);
                if (!IsDesignMode && Page != null)
                {
                    // Registering for both raise-event and post-data handling makes the page call
                    // this control's IPostBackEventHandler and IPostBackDataHandler members on
                    // postback.
                    Page.RegisterRequiresRaiseEvent(this);
                    Page.RegisterRequiresPostBack(this);
                }

                // Pairs with RegisterScriptDescriptors in Render. Neither runs in design mode.
                CurrentScriptManager.RegisterScriptControl<C1ViewPort>(this);
            }
        }

        /// <summary>
        /// Adds the toolbar and content CSS classes at most once. The Contains checks stop repeated
        /// renders from appending them again. For example, an empty toolbar CssClass becomes "
        /// C1ToolBar C1ViewPortToolBar".
        /// </summary>
        private void EnsureContentPanelInheirtedClass()
        {

            if (!_toolBarPanel.CssClass.Contains("C1ToolBar C1ViewPortToolBar"))
                _toolBarPanel.CssClass += " C1ToolBar C1ViewPortToolBar";
            // css class

            if (!_contentPanel.CssClass.Contains(" C1ContentArea"))
                _contentPanel.CssClass += " C1ContentArea";

            // Copies the panel's DisplayVisible back into ToolBarVisible. The setter then stores
            // it in ViewState and raises a change notification, but it does not touch the panel
            // again because the values now match.
            if (ToolBarVisible != _toolBarPanel.DisplayVisible)
                ToolBarVisible = _toolBarPanel.DisplayVisible;
        }

        /// <summary>
        /// Overrides C1Control.Render.
        /// </summary>
        /// <param name="writer">HtmlTextWriter</param>
        protected override void Render(HtmlTextWriter writer)
        {
            // CSS classes and toolbar visibility are settled before heights are applied and any
            // markup is written.
            EnsureContentPanelInheirtedClass();

            Unit navigationBarHeight = NavigationBarHeight;
            // The navigation bar height is applied to both the panel and its TemplateContainer, so
            // the template content gets the same pixel height.
            if (!navigationBarHeight.IsEmpty && _navigatonBarPanel != null)
            {
                _navigatonBarPanel.Height = NavigationBarHeight;
                if (_navigatonBarPanel.TemplateContainer != null)
                    _navigatonBarPanel.TemplateContainer.Height = NavigationBarHeight;
            }
            // The toolbar height defaults to 49px, so in practice this branch runs unless an empty
            // Unit was stored.
            if (!ToolBarHeight.IsEmpty && _toolBarPanel != null)
            {
                _toolBarPanel.Height = ToolBarHeight;
            }

            if (IsDesignMode)
            {
                ThemeHelper.RenderDesignTimeVisualStyle(writer);

                // Design mode uses a fixed 320px width. The height comes from
                // Common.GetDeviceClientAreaHeight only when the URL bar is hidden.
                Width = new Unit(320, UnitType.Pixel);
                if (!UrlBarVisible)
                {
                    Height = new Unit(Common.GetDeviceClientAreaHeight(false, true, false), UnitType.Pixel);
                }

                if (_contentPanel != null)
                {
                    // In the designer, the content panel fills the height given to the control.
                    _contentPanel.Height = Unit.Percentage(100);
                }
            }
            else
            {
                // At run time no inline width or height is written.
                Width = Unit.Empty;
                Height = Unit.Empty;

                if (!IsDesignMode && Page != null)
                {
                    // The JSON data field is written before base.Render, so it appears in the
                    // output ahead of this control's div.
                    _jsonSerializableHelper.RenderJsonDataField(writer);
                    CurrentScriptManager.RegisterScriptDescriptors(this);
                }
            }

            base.Render(writer);

            // Resets the sizes forced above, so they do not stay on the control after rendering.
            Width = Unit.Empty;
            Height = Unit.Empty;
        }

        /// <summary>
        /// Overrides C1Control.RenderContents
        /// </summary>
        /// <param name="writer">HtmlTextWriter</param>
        protected override void RenderContents(HtmlTextWriter writer)
        {
         
            // The navigation bar is always rendered first, even when it is hidden; its
            // DisplayVisible was set from NavigationBarVisible.
            _navigatonBarPanel.RenderControl(writer);

            // When the layout is fixed, the content wrapper is positioned absolutely. Suppose the
            // client area height were 400: with the navigation bar visible, top is 44 and height
            // is 400 - 44 = 356, and a visible 49px toolbar brings the height to 307.
            if (IsFixedPositionThroughStyle())
            {
                // when url bar isn't visible the available height is changed, so we have to recalculate it
                int top = 0;
                int height = Common.GetDeviceClientAreaHeight(false, !UrlBarVisible, false);
                // HeaderOverContent is always false, so this condition reduces to
                // NavigationBarVisible.
                if (NavigationBarVisible && !HeaderOverContent)
                {
                    int navigationBarHeight = GetRealNavigationBarHeight();
                    height -= navigationBarHeight;
                    top = navigationBarHeight;
                }

                // ToolBarOverContent is always false, so the toolbar height is subtracted whenever
                // the toolbar is visible.
                if (ToolBarVisible && !ToolBarOverContent)
                {
                    height -= GetRealToolBarHeight();
                }

                // These style attributes attach to the next RenderBeginTag, which is the wrapper
                // div below.
                writer.AddStyleAttribute(HtmlTextWriterStyle.Top, top + "px");
                writer.AddStyleAttribute(HtmlTextWriterStyle.Left, "0px");
                writer.AddStyleAttribute(HtmlTextWriterStyle.Height, height + "px");
            }

            // Added so Opera does not break when Height is 100%
            writer.AddAttribute("haslayout", "true");
            // The wrapper div carries the computed position, and the content panel renders inside
            // it.
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1ContentAreaWrapper");

            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            _contentPanel.RenderControl(writer);
            writer.RenderEndTag();


            // Places the toolbar at the bottom of the client area, whether or not the toolbar is
            // visible. With a client area of 400 and a 49px toolbar, its top is 351px.
            if (IsFixedPositionThroughStyle())
            {
                int top = Common.GetDeviceClientAreaHeight(false, !UrlBarVisible, false) - GetRealToolBarHeight();
                // This is written into the panel's Style collection, so it stays on the panel and
                // is overwritten on the next render.
                _toolBarPanel.Style[HtmlTextWriterStyle.Top] = top + "px";
            }

            _toolBarPanel.RenderControl(writer);
        }
        #endregion

        #region ** Utilities

        /// <summary>
        /// Casting Unit.Value (a double) to int truncates fractions, for example 44.6px becomes 44.
        /// The pixel-only setters guarantee the unit is pixels.
        /// </summary>
        private int GetRealToolBarHeight()
        {
            return (int)this.ToolBarHeight.Value;
        }

        private int GetRealNavigationBarHeight()
        {
            return (int)this.NavigationBarHeight.Value;
        }

        /// <summary>
        /// Inline fixed positioning is used only when JavaScript is not disabled and the URL bar is
        /// hidden.
        /// </summary>
        private bool IsFixedPositionThroughStyle()
        {
            if (Common.IsJavascriptDisabled)
                return false;
            return !UrlBarVisible;
        }

        /// <summary>
        /// Always false, so RenderContents always reserves space for a visible navigation bar.
        /// </summary>
        private bool HeaderOverContent
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Always false, so RenderContents always reserves space for a visible toolbar.
        /// </summary>
        private bool ToolBarOverContent
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region ** protected

        /// <summary>
        /// Gets a collection of ScriptDescriptor objects that represent the script controls that are associated with this C1ViewPort instance.
        /// </summary>
        /// <returns>A collection of ScriptDescriptor objects that represent the script controls that are associated with this C1ViewPort instance.</returns>
        protected override List<ScriptDescriptor> GetScriptDescriptors()
        {
            // Returns one descriptor with the client type name and ClientID. No properties or
            // events are added to it here.
            List<ScriptDescriptor> descriptors = new List<ScriptDescriptor>();
            ScriptControlDescriptor descriptor = new ScriptControlDescriptor(
                "C1.Web.iPhone.C1ViewPort.C1ViewPort", this.ClientID);
            descriptors.Add(descriptor);
            return descriptors;
        }

        /// <summary>
        /// Gets a collection of ScriptReference objects that define script resources that the control requires.
        /// </summary>
        /// <returns>An enumerable ScriptReference collection.</returns>
        protected override List<ScriptReference> GetScriptReferences()
        {
            // Appends this control's scripts after those from the base class.
            List<ScriptReference> scripts = base.GetScriptReferences();
            scripts.AddRange(GetControlScriptReferences());
            return scripts;
        }

        /// <summary>
        /// Returns a collection of Script references that are required for the control and its dependent controls.
        /// </summary>
        /// <returns>Collection of Script references that are required for the control and its dependent controls.</returns>
        public static List<ScriptReference> GetControlScriptReferences()
        {
            // Framework scripts come first, then the Button and SegmentedButtons scripts, and the
            // ViewPort client script is added last. This method is static, so other controls can
            // request the same set.
            List<ScriptReference> scriptRefColl = new List<ScriptReference>();

            // framewor javascript
            scriptRefColl.AddRange(FrameworkStringConstants.GetPSReferences());

            // control javascript
            string soureName = "C1.Web.iPhone.C1ViewPort.Resources.C1ViewPortClient.js";
            ScriptReference clientjS = new ScriptReference(soureName, FrameworkStringConstants.FRAMEWORK_ASSEMBLY_NAME);
            // Asks the script manager to have the client signal when this script has loaded.
            clientjS.NotifyScriptLoaded = true;

            // dependent controls
            scriptRefColl.AddRange(C1Button.C1Button.GetControlScriptReferences());
            // The segmented buttons scripts are needed because SegmentedButtons renders as a
            // C1NavigationBarSegmentedButtons child.
            scriptRefColl.AddRange(C1SegmentedButtons.C1SegmentedButtons.GetControlScriptReferences());
            scriptRefColl.Add(clientjS);

            // return the collection
            return scriptRefColl;

        }

        /// <summary>
        /// Gets visual style URL.
        /// </summary>
        protected override string ResourceNameFormat
        {
            get
            {
                // A format string with three positional slots. The base class fills these slots to
                // build a visual style resource name.
                return "C1.Web.iPhone.{0}.VisualStyles.{1}.{2}";
            }
        }
        #endregion

#region ** ICompositeControlDesignerAccessor

        void ICompositeControlDesignerAccessor.RecreateChildControls()
        {
            // Calls CreateChildControls directly. That method clears Controls first, so the
            // designer gets freshly built panels and templates.
            this.CreateChildControls();
        }

#endregion

#region ** IJsonSerializable

        /// <summary>
        /// Method to Load the properties JSON data from the Page.
        /// </summary>
        protected override void LoadPropertyFromClientData( string propertyName, object value )
        {
            // Null values skip the switch but are still passed to the base class below.
            if (value != null)
            {
                switch (propertyName)
                {
                    case "NavigationBarType":
                        // NavigationBarType and Text arrive in array form and are unpacked with
                        // IntFromArray and TextFromArray. Every case assigns through the property
                        // setter, so change notification and panel syncing happen just as they do
                        // for page code.
                        this.NavigationBarType = (C1NavigationBarType)IntFromArray(value);
                        break;
                    case "Text":
                        this.Text = TextFromArray(value);
                        break;
                    case "UrlBarVisible":
                        // The boolean values are converted with ToBoolean. Setting
                        // NavigationBarVisible or ToolBarVisible here also updates existing panels
                        // through their setters.
                        this.UrlBarVisible = ToBoolean(value);
                        break;
                    case "NavigationBarVisible":
                        this.NavigationBarVisible = ToBoolean(value);
                        break;
                    case "ToolBarVisible":
                        this.ToolBarVisible = ToBoolean(value);
                        break;
                }
            }

            // Every property, including unlisted names, is forwarded to the base class.
            base.LoadPropertyFromClientData(propertyName, value);
        }

        string IUrlResolutionService.ResolveClientUrl(string relativeUrl)
        {
            // Delegates to the internal method so that other code in the assembly can resolve URLs
            // the same way.
            return ResolveClientUrlInternal(relativeUrl);
        }

        internal string ResolveClientUrlInternal(string relativeUrl)
        {
            // URL resolution goes through Common.GetPlatformResourceUrl with this control and its
            // Page.
            return Common.GetPlatformResourceUrl(this, this.Page, relativeUrl);
        }

#endregion ** JsonSerializableHelper

#region[approach about sample browser app settings]

        /// <summary>
        /// Gets or sets the URL of the image used as the home screen icon.
        /// </summary>
        [DefaultValue( "cres:HomeScreenIcon.png" )]
        [Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(UITypeEditor))]
        [UrlProperty()]
        [C1Description("C1ViewPort.HomeScreenImageUrl")]
        [C1Category("Category.WebApplication")]
        [Layout(LayoutType.Misc)]
        public virtual string HomeScreenImageUrl
        {
            get
            {
                // The "cres:" default is returned when nothing is stored, which matches
                // DefaultValue.
                if (ViewState["HomeScreenImageUrl"] != null)
                    return (string)ViewState["HomeScreenImageUrl"];
                return "cres:HomeScreenIcon.png";
            }
            set
            {
                // The comparison goes through the getter, so assigning the default while nothing
                // is stored writes nothing.
                if (this.HomeScreenImageUrl != value)
                {
                    ViewState["HomeScreenImageUrl"] = value;
                    OnPropertyChanged("HomeScreenImageUrl");
                }
            }
        }

        /// <summary>
        /// Gets or sets the URL of the image shown while the application starts.
        /// </summary>
        [DefaultValue( "cres:StartupImage.png" )]
        [Layout(LayoutType.Misc)]
        [UrlProperty()]
        [Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(UITypeEditor))]
        [C1Description("C1ViewPort.StartupImageUrl")]
        [C1Category("Category.WebApplication")]
        public virtual string StartupImageUrl
        {
            get
            {
                // Same pattern as HomeScreenImageUrl, with its own default.
                if (ViewState["StartupImageUrl"] != null)
                    return (string)ViewState["StartupImageUrl"];
                return "cres:StartupImage.png";
            }
            set
            {
                if (this.StartupImageUrl != value)
                {
                    ViewState["StartupImageUrl"] = value;
                    OnPropertyChanged("StartupImageUrl");
                }
            }
        }

        /// <summary>
        /// Gets or sets the flag indicates weather this sample should be displayed on full screen.
        /// </summary>
        [DefaultValue(false)]
        [C1Category("Category.WebApplication")]
        [Layout(LayoutType.Misc)]
        [C1Description("C1ViewPort.FullScreenCapable")]
        public virtual bool FullScreenCapable
        {
            get
            {
                // A missing entry counts as false.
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
        /// Gets or sets the application status bar style.
        /// </summary>
        [DefaultValue(StatusBarStyle.Standard)]
        [Json(true, true, StatusBarStyle.Standard)]
        [Layout(LayoutType.Misc)]
        [C1Category("Category.WebApplication")]
        [C1Description("C1ViewPort.StatusBarStyle")]
        public StatusBarStyle StatusBarStyle
        {
            get
            {
                if (ViewState["StatusBarStyle"] != null)
                {
                    return (StatusBarStyle)ViewState["StatusBarStyle"];
                }
                // Standard is returned when nothing is stored, which matches both DefaultValue and
                // the Json attribute default.
                return C1.Web.iPhone.StatusBarStyle.Standard;
            }
            set
            {
                // Notification fires only on a real change, as with the other ViewState-backed
                // properties.
                if (this.StatusBarStyle != value)
                {
                    ViewState["StatusBarStyle"] = value;
                    OnPropertyChanged("StatusBarStyle");
                }
            }
        }
#endregion
    }
}
