using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;
using System.ComponentModel;
using System.Resources;
using System;
using System.Drawing.Design;

[assembly: System.Web.UI.WebResource("C1.Web.iPhone.C1ViewPort.C1ViewPort.css", "text/css")]
[assembly: System.Web.UI.WebResource("C1.Web.iPhone.C1ViewPort.Resources.C1ViewPortClient.js", "application/x-javascript")]

namespace C1.Web.iPhone.C1ViewPort
{
#pragma warning disable 1591
    using System.Drawing;
    using System.ComponentModel.Design;
    using C1.Web.iPhone.Design;

    #region Control
    /// <summary>
    /// The C1ViewPort control provides an iPhone look and feel for a web application running within a WebClip on an iPhone mobile phone or iPod Touch.
    /// </summary>
	[ToolboxData("<{0}:C1ViewPort runat=\"server\"></{0}:C1ViewPort>")]
	[Designer(typeof(C1ViewPortControlDesigner))]
	[Localizable(true)]
	[ParseChildren(true)]
	[ToolboxBitmap(typeof(C1ViewPort), "C1ViewPort.png")]
	[PersistChildren(false)]
	[LicenseProviderAttribute(typeof(ProductLicenseProvider))]
	public class C1ViewPort : C1ThemeableControl,
		INamingContainer, ICompositeControlDesignerAccessor, IPostBackEventHandler, IPostBackDataHandler, IWebApplicationMasterControl
	{
		private C1NavigationBarLeftButton leftButton;
		private C1NavigationBarRightButton rightButton;
		private C1NavigationBarSegmentedButtons segmentedButtons;
		private C1NavigationBarType _navigationBarType;
		private C1NavigationBarPanel _navigationBarPanel;
        private ITemplate _content;
        private ContentPanel _contentPanel;
        private ITemplate _toolBar;
        private ContentPanel _toolBarPanel;		
		private JsonSerializableHelper _serializer;
        private ITemplate _navigationBarTemplate;

		/// <summary>
		/// Initializes a new instance of the <see cref="C1ViewPort"/>class.
		/// </summary>
		public C1ViewPort()
			: base(HtmlTextWriterTag.Div)
		{
			_serializer = new JsonSerializableHelper(this, this);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1ViewPort"/>class.
		/// </summary>
		public C1ViewPort(string text)
			: this()
		{
			this.Text = text;
		}

        /// <summary>
		/// Gets or sets the value that specifies whether to show the Left button.
		/// </summary>
		[NotifyParentProperty(true)]
		[C1Description("C1ViewPort.LeftButtonVisibility")]
		[DefaultValue(C1LeftButtonVisibility.Auto)]
		[RefreshProperties(RefreshProperties.All)]
		[Layout(LayoutType.Appearance)]
		[Json(true)]
		[C1Category("Category.Appearance")]
        public C1LeftButtonVisibility LeftButtonVisibility
		{
			get
			{
				if (ViewState["LeftButtonVisibility"] != null)
				{
					return (C1LeftButtonVisibility)ViewState["LeftButtonVisibility"];
				}
				return C1LeftButtonVisibility.Auto;
			}
			set
			{
                if (this.LeftButtonVisibility != value)
				{
					ViewState["LeftButtonVisibility"] = value;
					OnPropertyChanged("LeftButtonVisibility");
				}
			}
		}

		/// <summary>
		/// Specifies whether the NavigationBar contains a set of segmented buttons displayed under the title, or a Title and two buttons (left and right), both with specified images.
		/// </summary>
		[Json(true)]
		[DefaultValue(C1NavigationBarType.TitleBar)]
		[C1Description("C1ViewPort.NavigationBarType")]
		[C1Category("Category.Behavior")]
		[Layout(LayoutType.Behavior)]
		public C1NavigationBarType NavigationBarType
		{
			// Kept in a field, not view state, so the value is not carried across postbacks by
			// view state.
			get { return _navigationBarType; }
			set
			{
				if (_navigationBarType != value)
				{
					_navigationBarType = value;
					OnPropertyChanged("NavigationBarType");
				}
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="C1.Web.iPhone.C1ViewPort.C1NavigationBarLeftButton"/> control in the <see cref="C1.Web.iPhone.C1ViewPort.C1ViewPort"/> control.
		/// </summary>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Always)]
		[C1Description("C1ViewPort.LeftButton")]
		[NotifyParentProperty(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Browsable(true)]
		[RefreshProperties(RefreshProperties.All)]
		public C1NavigationBarLeftButton LeftButton
		{
			get
			{
				if (leftButton == null)
				{
					leftButton = new C1NavigationBarLeftButton(this);
				}
				// IncludeScripts is copied on every access, so the button follows later changes to
				// it; the right and segmented buttons copy it only when created.
				if (!IsDesignMode)
				{
					leftButton.IncludeScripts = IncludeScripts;
				}
				return leftButton;
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="C1.Web.iPhone.C1ViewPort.C1NavigationBarRightButton"/> control in the <see cref="C1.Web.iPhone.C1ViewPort.C1ViewPort"/> control.
		/// </summary>
		[Browsable(true)]
		[C1Description("C1ViewPort.RightButton")]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.All)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Always)]
		public C1NavigationBarRightButton RightButton
		{
			get
			{
				if (rightButton == null)
				{
					rightButton = new C1NavigationBarRightButton(this);
					if (!IsDesignMode)
					{
						rightButton.IncludeScripts = IncludeScripts;
					}
				}
				return rightButton;
			}
		}

        /// <summary>
		/// Gets or sets the <see cref="C1.Web.iPhone.C1ViewPort.C1NavigationBarSegmentedButtons"/> control in the <see cref="C1.Web.iPhone.C1ViewPort.C1ViewPort"/> control.
		/// </summary>
		[C1Description("C1ViewPort.SegmentedButtons")]
		[Browsable(true)]
		[RefreshProperties(RefreshProperties.All)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Always)]
		public C1NavigationBarSegmentedButtons SegmentedButtons
		{
			get
			{
				if (segmentedButtons == null)
				{
					segmentedButtons = new C1NavigationBarSegmentedButtons(this);
					if (!IsDesignMode)
					{
						// The segmented buttons get a fixed ID only outside the designer.
						segmentedButtons.ID = "SegmentedButtons";
						segmentedButtons.IncludeScripts = IncludeScripts;
					}
				}

				return segmentedButtons;
			}
		}

		/// <summary>
        /// Specifies the content displayed within the title bar of a C1ViewPort. You can add an image or customize the background of the NavigationBarTemplate.
		/// </summary>
        [C1Description("C1ViewPort.NavigationBarTemplate")]
		[Browsable(false)]
		[TemplateContainer(typeof(ContentPanel))]
		[TemplateInstance(TemplateInstance.Single)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Bindable(false)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Layout(LayoutType.Appearance)]
		public ITemplate NavigationBarTemplate
		{
			get
			{
                return _navigationBarTemplate;
			}
			set
			{
                _navigationBarTemplate = value;
			}
		}          

        /// <summary>
        /// Gets or sets the string shown on C1ViewPort control.
        /// </summary>
		[C1Description("C1ViewPort.Text")]
		[DefaultValue("")]
		[Json(true, true, "")]
		public string Text
		{
			get
			{
				if (ViewState["Text"] != null)
				{
				    return (string)ViewState["Text"];
				}
				return "";
			}
			set
			{
				if (Text != value)
				{
					ViewState["Text"] = value;
					OnPropertyChanged("Text");
				}
			}
		}        

		/// <summary>
		/// Gets or sets the left button text which should show on the C1ViewPort control to be restored on reverting from full screen mode.
		/// </summary>
		[Json(true, true, "")]
		[DefaultValue("")]
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public string InitialLeftButtonText
		{
			get
			{
				// LeftButton creates the button on first access, so this always returns the left
				// button's current text.
				if (LeftButton != null)
				{
					return LeftButton.Text;
				}
				return "";
			}
		}

		/// <summary>
		/// By default, the Content of the ViewPort may be focusable and is scrollable and zoomable, as appropriate. Set the IsContentScrollable to false to prevent these behaviors
		/// </summary>
		[C1Description("C1ViewPort.IsContentScrollable")]
		[C1Category("Category.Behavior")]
		[DefaultValue(true)]
		[Json(true, true, true)]
		[Layout(LayoutType.Behavior)]
		public bool IsContentScrollable
		{
			get
			{
				// A missing view state entry means true, matching the default value.
				return (ViewState["IsContentScrollable"] == null) || (bool)ViewState["IsContentScrollable"];
			}
			set
			{
				if (this.IsContentScrollable != value)
				{
					ViewState["IsContentScrollable"] = value;
					OnPropertyChanged("IsContentScrollable");
				}
			}
		}

		/// <summary>
        /// Specifies the visibility of the NavigationBar. The NavigationBar is located at the top of the C1ViewPort and displays the title text.
		/// </summary>
		[C1Description("C1ViewPort.NavigationBarVisible")]
		[C1Category("Category.Appearance")]
		[DefaultValue(true)]
		[Json(true, true, true)]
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
                    if (_navigationBarPanel != null)
                    {
                        _navigationBarPanel.DisplayVisible = value;
                    }
				}
			}
		}

		/// <summary>
        /// Specifies the visibility of the ToolBar. The ToolBar is located at the bottom of the C1ViewPort and provides buttons to provide navigation options.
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
					// The panel exists only after child controls are created; before that,
					// CreateChildControls picks the value up from view state.
					if (_toolBarPanel != null)
					{
						if (value != _toolBarPanel.DisplayVisible)
						{
							_toolBarPanel.DisplayVisible = value;
						}
					}
				}
			}
		}
      
		/// <summary>
		/// Specifies the content displayed within the C1ViewPort ContentPanel.
		/// </summary>
		[C1Description("C1ViewPort.Content")]
        [DefaultValue((string)(null))]
        [TemplateContainer(typeof(ContentPanel))]
		[TemplateInstance(TemplateInstance.Single)]
		[Browsable(false)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[RefreshProperties(RefreshProperties.All)]
		[Layout(LayoutType.Misc)]
		public ITemplate Content
		{
			get
			{
				return _content;
			}
			set
			{
				_content = value;
			}
		}        

		/// <summary>
		/// Gets the panel specifying the content of the C1ViewPort.
		/// </summary>
		[C1Description("C1ViewPort.ContentPanel")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ContentPanel ContentPanel
		{
			get
			{
				// EnsureChildControls normally creates the panel, so the null branch only applies
				// if creation has not produced one.
				EnsureChildControls();
				if (_contentPanel == null)
				{
					_contentPanel = new ContentPanel();
					_contentPanel.ID = "CntPnl";
				}
				return _contentPanel;
			}
		}

		/// <summary>
		/// Specifies the content displayed within the tool bar of a C1ViewPort.
		/// </summary>
		[C1Description("C1ViewPort.ToolBar")]
        [DefaultValue((string)(null))]
		[TemplateContainer(typeof(ContentPanel))]
		[TemplateInstance(TemplateInstance.Single)]
		[Browsable(false)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[RefreshProperties(RefreshProperties.All)]
		[Layout(LayoutType.Misc)]
		public ITemplate ToolBar
		{
			get
			{
				return _toolBar;
			}
			set
			{
				_toolBar = value;
			}
		}

		/// <summary>
		/// Gets the panel specifying the tool bar of the C1ViewPort.
		/// </summary>
		[C1Description("C1ViewPort.ToolBarPanel")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ContentPanel ToolBarPanel
		{
			get
			{
				EnsureChildControls();
				if (_toolBarPanel == null)
				{
					_toolBarPanel = new ContentPanel();
					_toolBarPanel.ID = "ToolBarPnl";
				}
				return _toolBarPanel;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to hide browser's title and floating toolbar; Only works when lauched from a GW widget.
		/// </summary>
		[C1Description("C1ViewPort.UrlBarVisible")]
		[Layout(LayoutType.Appearance)]
		[DefaultValue(false)]
		[Json(true, true, false)]
		public bool UrlBarVisible
		{
			get
			{
				// In BlackBerry mode this always reads true, so setting true is a no-op there and
				// a stored false has no effect while that mode is on.
				if (Common.IsBlackBerryMode)
				{
					return true;
				}
				object o = ViewState["UrlBarVisible"];
				return (o != null && (bool)o == true);
			}
			set
			{
				if (this.UrlBarVisible != value)
				{
					this.ViewState["UrlBarVisible"] = value;
					// Changing the URL bar also changes the fixed-position class and the content
					// sizing, so the visual style is refreshed as well as the property.
					OnVisualStyleChanged();
					OnPropertyChanged("UrlBarVisible");
				}
			}
		}		

		/// <summary>
		/// Gets or sets the height of the NavigationBar.
		/// </summary>
        [C1Description("C1ViewPort.NavigationBarHeight")]
		[DefaultValue(typeof(Unit), "44px")]
		[Json(true, true, "44px")]
		public Unit NavigationBarHeight
		{
			get
			{
				object o = ViewState["NavigationBarHeight"];
				if (o == null)
				{
                    return Unit.Pixel(44);
				}
				return (Unit)o;
			}
			set
			{
				// Heights are used as whole pixels in layout arithmetic, so other unit types are
				// rejected; a fractional pixel value is truncated by the int cast.
				if (value.Type != UnitType.Pixel)
					throw new ArgumentException("Only pixels allowed for this property.");

				if (this.NavigationBarHeight != value)
				{
                    ViewState["NavigationBarHeight"] = value;
                    OnPropertyChanged("NavigationBarHeight");
				}
			}
		}

		/// <summary>
		/// Gets or sets the height of the ToolBar.
		/// </summary>
		[C1Description("C1ViewPort.ToolBarHeight")]
		[DefaultValue(typeof(Unit), "49px")]
        [Json(true, true, "49px")]
		public Unit ToolBarHeight
		{
			get
			{
				if (ViewState["ToolBarHeight"] == null)
				{
                    return Unit.Pixel(49);
				}
				return (Unit)ViewState["ToolBarHeight"];
			}
			set
			{
				// Same pixel-only rule as NavigationBarHeight, because the value feeds the content
				// and tool bar position arithmetic.
				if (value.Type != UnitType.Pixel)
					throw new ArgumentException("Only pixels allowed for this property.");

				if (this.ToolBarHeight != value)
				{
					ViewState["ToolBarHeight"] = value;
                    OnPropertyChanged("ToolBarHeight");
				}
			}
		}

        /// <summary>
        /// This attribute is hidden as C1ViewPort will have display width equal to 320.
        /// </summary>
        [EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
		public override Unit Width
		{
			get { return base.Width; }
			set { base.Width = value; }
		}

        /// <summary>
        /// This attribute is hidden as the height of C1ViewPort is determined by the device.
        /// </summary>
        [EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
		public override Unit Height
		{
			get { return base.Height; }
			set { base.Height = value; }
		}

		/// <summary>
		/// Searches the current naming container for the specified parameter.
		/// </summary>
		/// <param name="id">The identifier for the control to be found.</param>
		/// <returns>Returns a Control that represents the control that is identified by the id parameter. If no control is found the method returns null</returns>
		public override Control FindControl(string id)
		{
			// The built-in lookup runs first; the fallback searches all descendants, including
			// those inside nested naming containers.
			EnsureChildControls();
			Control control = base.FindControl(id);
			if (control != null)
			{
				return control;
			}
			return FindControl(id, this.Controls);
		}

        /// <summary>
        /// Depth-first search that returns the first control in tree order whose ID matches, or
        /// null; a null collection means this control's Controls.
        /// </summary>
        private Control FindControl(string id, ControlCollection controlCollection)
		{
			if (controlCollection == null)
			{
				controlCollection = this.Controls;
			}
			foreach (Control control in controlCollection)
			{
				if (control.ID == id)
				{
					return control;
				}
				if (control.Controls.Count > 0)
				{
					Control control1 = FindControl(id, control.Controls);
					if (control1 != null)
					{
						return control1;
					}
				}
			}
			return null;		
		}

		/// <summary>
		/// Called by the ASP.NET page framework to notify server controls that use composition-based implementation to create any child controls they contain in preparation for posting back or rendering.
		/// </summary>
		/// <param name="e">An EventArgs object that contains the event data.</param>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// Templates are instantiated during Init so the child controls exist before view state
			// and postback data are loaded into them.
			EnsureChildControls();
		}

		/// <summary>
		/// Gets a ControlCollection object that represents the child controls for a specified server control in the UI hierarchy.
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
		/// When overridden in a derived class, creates the control hierarchy used to render the composite control using child controls.
		/// </summary>
		protected override void CreateChildControls()
		{
			// Clearing first lets the designer call this again through RecreateChildControls
			// without duplicating panels.
			Controls.Clear();                        
            _navigationBarPanel = new C1NavigationBarPanel(this);
		    // Fixed IDs keep the child client IDs stable across postbacks; the panel getters fall
		    // back to the same IDs.
		    _navigationBarPanel.ID = "NavBarPnl";
		    Controls.Add(_navigationBarPanel);
		    // Visibility is copied from the properties at creation time; ToolBarVisible keeps the
		    // tool bar panel in sync afterwards through its setter.
		    _navigationBarPanel.DisplayVisible = NavigationBarVisible;
           
		    if (_navigationBarTemplate != null)
		    {
                _navigationBarTemplate.InstantiateIn(_navigationBarPanel.TemplateContainer as Control);
		    }

		    _contentPanel = new ContentPanel();
            _contentPanel.ID = "CntPnl";
			Controls.Add(_contentPanel);
			if (_content != null)
			{
				_content.InstantiateIn(_contentPanel);
			}			
			_toolBarPanel = new ContentPanel();
			_toolBarPanel.ID = "ToolBarPnl";
			Controls.Add(_toolBarPanel);
			if (_toolBar != null)
			{
				_toolBar.InstantiateIn(_toolBarPanel);
			}
			_toolBarPanel.DisplayVisible = this.ToolBarVisible;
		}

		/// <summary>
		/// Adds HTML attributes and styles that need to be rendered to the specified HtmlTextWriterTag. 
		/// This method is used primarily by control developers.
		/// </summary>
		/// <param name="writer">Represents the output stream to render HTML content on the client.</param>
		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			string cssClass = "C1ViewPort ui-helper-device-width";
			// Example: with no URL bar and CssClass "app", the class is "C1ViewPort
			// ui-helper-device-width C1ViewPort-FixedPosition app".
			if (!this.UrlBarVisible)
			{
				cssClass += " C1ViewPort-FixedPosition";
			}
            if (!string.IsNullOrEmpty(CssClass))
            {
                cssClass = cssClass + " " + CssClass;
            }
			writer.AddAttribute(HtmlTextWriterAttribute.Class, cssClass);

			if (this.IsDesignMode)
			{
				// Only in the designer, so the fixed-position layout stays inside the design
				// surface.
				writer.AddStyleAttribute(HtmlTextWriterStyle.Position, "relative");
			}
			base.AddAttributesToRender(writer);
		}		

		/// <summary>
		/// Overrides <see cref="System.Web.UI.Control.OnPreRender"/> method
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			// Scripts, theme styles and postback registration are run-time only; the designer
			// renders a static preview.
			if (!IsDesignMode)
			{
				ThemeHelper.RegisterRunTimeVisualStyle();
				Common.RegisterScriptFilesForControl(this, Page);

				if (!IsDesignMode && Page != null)
				{
					// Registering for both raise-event and postback-data processing makes the page
					// call this control's postback handlers on every postback, even when no posted
					// field carries its ID.
					Page.RegisterRequiresRaiseEvent(this);
					Page.RegisterRequiresPostBack(this);					
				}
				CurrentScriptManager.RegisterScriptControl(this);
			}
		}

		private void FinalizeSetup()
		{			
			// The Contains checks keep the class from being appended again when the control
			// renders more than once, for example repeatedly in the designer.
			if (!_toolBarPanel.CssClass.Contains("C1ToolBar C1ViewPortToolBar"))
			{
				_toolBarPanel.CssClass += " C1ToolBar C1ViewPortToolBar";
			}
			if (!_contentPanel.CssClass.Contains(" C1ContentArea"))
			{
				_contentPanel.CssClass += " C1ContentArea";
			}
            // The panel's DisplayVisible wins here: if it was changed directly, ToolBarVisible is
            // brought in line with it, which also raises the property change.
            if (this.ToolBarVisible != this._toolBarPanel.DisplayVisible)
            {
                ToolBarVisible = this._toolBarPanel.DisplayVisible;
            }
		}

		/// <summary>
		/// Renders the control to the specified writer.
		/// </summary>
		/// <param name="writer">The System.Web.UI.HtmlTextWriter object that receives the control content.</param>
		protected override void Render(HtmlTextWriter writer)
		{
			// Runs before any sizing so that the panel CSS classes and the tool bar visibility
			// agree with each other when the markup is written.
			FinalizeSetup();

			Unit navigationBarHeight = NavigationBarHeight;
			// Both the panel and its template container get the height, so template content fills
			// the bar instead of collapsing.
			if (!navigationBarHeight.IsEmpty && _navigationBarPanel != null)
			{
				_navigationBarPanel.Height = NavigationBarHeight;

				if (_navigationBarPanel.TemplateContainer != null)
				{
					_navigationBarPanel.TemplateContainer.Height = NavigationBarHeight;
				}
			}
            if (!ToolBarHeight.IsEmpty && _toolBarPanel != null)
            {
                _toolBarPanel.Height = ToolBarHeight;
            }

			if (IsDesignMode)
			{
				ThemeHelper.RenderDesignTimeVisualStyle(writer);

                // The designer preview is forced to a 320 px wide surface; at run time Width and
                // Height are always cleared so the device decides the size.
                Width = new Unit(320, UnitType.Pixel);
				if (!UrlBarVisible)
				{
					Height = new Unit(Common.GetDeviceClientAreaHeight(false, true, false), UnitType.Pixel);
				}

				if (_contentPanel != null)
				{
					_contentPanel.Height = Unit.Percentage(100);
				}
			}
			else
			{
				Width = Unit.Empty;
				Height = Unit.Empty;

				if (!IsDesignMode && Page != null)
				{
					_serializer.RenderJsonDataField(writer);
					CurrentScriptManager.RegisterScriptDescriptors(this);
				}
			}

			base.Render(writer);			

			// Width and Height are reset after rendering so the sizes forced for this render do
			// not stay on the control.
			Width = Unit.Empty;
			Height = Unit.Empty;
		}

		/// <summary>
		/// Renders the contents of the control to the specified writer. This method is used primarily by control developers.
		/// </summary>
		/// <param name="writer">Represents the output stream to render HTML contents on the client.</param>
		protected override void RenderContents(HtmlTextWriter writer)
		{	
            // The panels are rendered explicitly in this order (navigation bar, wrapped content,
            // tool bar) regardless of their order in Controls.
            _navigationBarPanel.RenderControl(writer);
			// Explicit top and height are written only when the control owns the page (no URL bar)
			// and script is enabled; otherwise the content area is left to the style sheet.
			if (NeedAdjustContentArea())
			{
                int contentTop = 0;
                int contentHeight = Common.GetDeviceClientAreaHeight(false, !UrlBarVisible, false);
                // HeaderOverContent and ToolBarOverContent always return false here, so a visible
                // bar always takes its height out of the content area.
                if (NavigationBarVisible && !HeaderOverContent)
                {
                    // Example: if the device client area is 416 px with both bars at their
                    // defaults, the content area gets top 44px and height 416 - 44 - 49 = 323px.
                    int headerHeight = GetNavigationBarClientHeight();
                    contentHeight -= headerHeight;
                    contentTop = headerHeight;
                }
                if (ToolBarVisible && !ToolBarOverContent)
                {
                    contentHeight -= GetToolBarClientHeight();
                }

                // These style attributes are consumed by the next RenderBeginTag, so they land on
                // the C1ContentAreaWrapper div rather than on the content panel.
                writer.AddStyleAttribute(HtmlTextWriterStyle.Top, contentTop + "px");
                writer.AddStyleAttribute(HtmlTextWriterStyle.Left, "0px");
                writer.AddStyleAttribute(HtmlTextWriterStyle.Height, contentHeight + "px");
            }
			writer.AddAttribute("haslayout", "true");
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1ContentAreaWrapper");

			writer.RenderBeginTag(HtmlTextWriterTag.Div);
			_contentPanel.RenderControl(writer);

			writer.RenderEndTag();
			if (NeedAdjustContentArea())
			{
				// The tool bar is pinned to the bottom of the client area: with a 416 px area and
				// a 49 px tool bar, its top is 416 - 49 = 367px.
				int toolBarTop = Common.GetDeviceClientAreaHeight(false, !UrlBarVisible, false) - GetToolBarClientHeight();

				this._toolBarPanel.Style[HtmlTextWriterStyle.Top] = toolBarTop + "px";
			}
			_toolBarPanel.RenderControl(writer);
		}

		private int GetToolBarClientHeight()
		{
			// Truncates to whole pixels; for example 49.5px gives 49.
			return (int)ToolBarHeight.Value;
		}

		private int GetNavigationBarClientHeight()
		{
			return (int)NavigationBarHeight.Value;
		}

		private bool NeedAdjustContentArea()
		{
			if (Common.IsJavascriptDisabled)
			{
				return false;
			}
			return !UrlBarVisible;
		}

		bool HeaderOverContent
		{
			get
			{
				return false;
			}
		}

		bool ToolBarOverContent
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Returns a list of client-side script blocks used to create an instance of the client object
		/// </summary>
		/// <returns></returns>
		protected override List<ScriptDescriptor> GetScriptDescriptors()
		{
			List<ScriptDescriptor> descriptors = new List<ScriptDescriptor>();
            // The client type name must match the type registered by C1ViewPortClient.js.
            ScriptControlDescriptor desc = new ScriptControlDescriptor("C1.Web.iPhone.C1ViewPort.C1ViewPort", this.ClientID);
			descriptors.Add(desc);
			return descriptors;
		}

		protected override List<ScriptReference> GetScriptReferences()
		{
			List<ScriptReference> refs = base.GetScriptReferences();
            refs.AddRange(GetControlScriptReferences());
			return refs;
		}

        /// <summary>
        /// Returns a list of ScriptReference used to render script of C1ViewPort
        /// </summary>
        /// <returns></returns>
        public static List<ScriptReference> GetControlScriptReferences()
        {
            List<ScriptReference> refs = new List<ScriptReference>();
            // Common scripts and the button scripts are listed before this control's own script,
            // which is added last.
            refs.AddRange(FrameworkStringConstants.GetCommonScriptReferences());
            string scriptName = "C1.Web.iPhone.C1ViewPort.Resources.C1ViewPortClient.js";
            ScriptReference scriptManger = new ScriptReference(scriptName, "C1.Web.iPhone.4");

            refs.AddRange(C1.Web.iPhone.C1Button.C1Button.GetControlScriptReferences());
            refs.AddRange(C1.Web.iPhone.C1SegmentedButtons.C1SegmentedButtons.GetControlScriptReferences());
            refs.Add(scriptManger);
            return refs;
        }

		/// <summary>
		/// Gets base ResourceNameFormat with specified VisualStyle and ID.
		/// used every time when touimage url is created.
		/// </summary>
		protected override string ResourceNameFormat
		{
			// The placeholders are filled with the control name, the visual style and the resource
			// ID.
			get { return "C1.Web.iPhone.{0}.VisualStyles.{1}.{2}"; }
		}

		void ICompositeControlDesignerAccessor.RecreateChildControls()
		{
			CreateChildControls();
		}

		/// <summary>
		/// Loads property from an object.
		/// </summary>
		/// <param name="propertyName">propertyName</param>
		/// <param name="value">value</param>
		protected override void LoadPropertyFromClientData(string propertyName, object value)
		{
			// Null client values leave the properties unchanged, but the base class still receives
			// every property name and value.
			if (value != null)
			{
                switch (propertyName)
				{
					case "NavigationBarType":
						// The client sends the enum as its integer value.
						this.NavigationBarType = (C1NavigationBarType)LoadIntProperty(value);
						break;
					case "Text":
						this.Text = LoadStringProperty(value);
						break;
                    case "UrlBarVisible":
                        this.UrlBarVisible = LoadBooleanProperty(value);
                        break;
                    case "NavigationBarVisible":
                        this.NavigationBarVisible = LoadBooleanProperty(value);
                        break;
                    case "ToolBarVisible":
                        this.ToolBarVisible = LoadBooleanProperty(value);
                        break;
				}
			}
			base.LoadPropertyFromClientData(propertyName, value);
		}
		

        string IUrlResolutionService.ResolveClientUrl(string relativeUrl)
        {
            return this.ResolveClientUrl(relativeUrl);
        }

		internal string ResolveClientUrl(string clientUrl)
		{
			return Common.GetPlatformResourceUrl(this, this.Page, clientUrl);
		}
        
        #region Web Application

        /// <summary>
		/// Gets or sets the image url to be used by a web clip for an iPhone device if the C1ViewPort is to be located on the home screen of an iPhone device.
        /// </summary>
		[C1Description("C1ViewPort.HomeScreenImageUrl")]
        [DefaultValue("cres:HomeScreenIcon.png")]
		[UrlProperty]
		[Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Layout(LayoutType.Misc)]
		[C1Category("Category.WebApplication")]
        public virtual string HomeScreenImageUrl
        {
            get
            {
                if (ViewState["HomeScreenImageUrl"] != null)
                {
                    return (string)ViewState["HomeScreenImageUrl"];
                }
                // The default is a value with a "cres:" prefix rather than a plain URL, and it is
                // returned while nothing is stored in view state.
                return "cres:HomeScreenIcon.png";
            }
            set
            {
                if (this.HomeScreenImageUrl != value)
                {
                    ViewState["HomeScreenImageUrl"] = value;
                    OnPropertyChanged("HomeScreenImageUrl");
                }
            }
        }        

		/// <summary>
		/// Gets or sets the image url to show while your web page is loading.
		/// </summary>
		[C1Description("C1ViewPort.StartupImageUrl")]
        [DefaultValue("cres:StartupImage.png")]
		[UrlProperty]
		[Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Layout(LayoutType.Misc)]
		[C1Category("Category.WebApplication")]
        public virtual string StartupImageUrl
        {
            get
            {
                if (ViewState["StartupImageUrl"] != null)
                {
                    return (string)ViewState["StartupImageUrl"];
                }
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
		/// Determines whether full-screen mode is enabled. You can access this information from the navigator.standalone JavaScript property
		/// </summary>
		[C1Description("C1ViewPort.FullScreenCapable")]
		[Layout(LayoutType.Misc)]
		[DefaultValue(false)]
		[C1Category("Category.WebApplication")]
        public virtual bool FullScreenCapable
        {
            get
            {
                // A missing entry means false, so full-screen mode is off unless set.
                return ViewState["FullScreenCapable"] != null && (bool)ViewState["FullScreenCapable"];                
            }
            set
            {
                if (this.FullScreenCapable != value)
                {
                    ViewState["FullScreenCapable"] = value;
                    OnPropertyChanged("FullScreenCapable");
                }
            }
        }

		/// <summary>
		/// Gets or sets the style of the status bar shown for the web application.
		/// </summary>
		[C1Description("C1ViewPort.StatusBarStyle")]
		[C1Category("Category.WebApplication")]
		[Layout(LayoutType.Misc)]
		[DefaultValue(StatusBarStyle.Standard)]
		[Json(true, true, StatusBarStyle.Standard)]
		public StatusBarStyle StatusBarStyle
        {
            get
            {
                if (ViewState["StatusBarStyle"] != null)
                {
					return (StatusBarStyle)ViewState["StatusBarStyle"];
                }
				return StatusBarStyle.Standard;
            }
            set
            {
                if (this.StatusBarStyle != value)
                {
                    ViewState["StatusBarStyle"] = value;
                    OnPropertyChanged("StatusBarStyle");
                }
            }
        } 
        #endregion
    }
#pragma warning restore 1591
	#endregion
}
