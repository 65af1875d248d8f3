namespace C1.Web.iPhone.C1Dialog
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Drawing;
	using System.ComponentModel;
	using System.Web.UI;
	using System.Web.UI.Design;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;

	/// <summary>
	/// Defines a special case of <see cref="HtmlGenericControl"/> intended to serve as 
	/// container control for other controls.
	/// </summary>
	[Designer(typeof(C1.Web.iPhone.Design.C1DialogDesigner))]
	[ToolboxData("<{0}:C1Dialog runat=\"server\"></{0}:C1Dialog>")]
	[System.Drawing.ToolboxBitmap(typeof(C1Dialog), "C1Dialog.png")]
	[ParseChildren(true)]
	[PersistChildren(false)]
	[LicenseProvider(typeof(C1LicenseProvider))]
	[Localizable(true)]
	public class C1Dialog : C1ThemeableControl, INamingContainer, ICompositeControlDesignerAccessor, 
		IPostBackDataHandler, IPostBackEventHandler, IUrlResolutionService
	{
		#region fields

		private ITemplate _content = null;
		private ContentPanel _cntPneContent = null;

		#endregion

		#region constructor/destructor
		/// <summary>
		/// Initializes a new instance of the <see cref="C1Dialog"/> class.
		/// </summary>
		public C1Dialog()
			: base(HtmlTextWriterTag.Div)
		{
		}

		#endregion end of constructor/destructor

		#region public Members

		/// <summary>
		/// Gets or sets an object that defines the dialog content of a Web server control. 
		/// The content defines the user interface (UI) that Web server controls render in the client browser.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[LayoutAttribute(LayoutType.Misc)]
		[C1Description("C1Dialog.Content")]
		[DefaultValue(null)]
		[TemplateInstanceAttribute(TemplateInstance.Single)]
		[TemplateContainer(typeof(ContentPanel))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Browsable(false)]
		public ITemplate Content
		{
			get { return _content; }
			set { _content = value; }
		}

		/// <summary>
		/// Gets the Panel control that contains content in C1Dialog.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[C1Description("C1Dialog.ContentPanel")]
		public ContentPanel ContentPanel
		{
			get
			{
				EnsureChildControls();
				// Normally already set by CreateChildControls through EnsureChildControls; this is
				// a fallback if it is still null.
				if (_cntPneContent == null)
				{
					_cntPneContent = new ContentPanel();
					_cntPneContent.ID = "CntPnl";
					_cntPneContent.CssClass = "C1DialogContentArea ui-helper-device-width ui-helper-device-height";
					this.Controls.Add(_cntPneContent);
				}

				return _cntPneContent;
			}
		}

		/// <summary>
		/// Gets or sets whether dialog is visible.
		/// </summary>
		[DefaultValue(false)]
		[C1Description("C1Dialog.DisplayVisible")]
		[Json(true)]
		public bool DisplayVisible
		{
			get
			{
				// When nothing is stored, the value is false, so the dialog is hidden by default.
				return this.ViewState["DisplayVisible"] == null ? false : (bool)this.ViewState["DisplayVisible"];
			}
			set
			{
				// Writing only on a real change keeps view state small and avoids spurious change
				// notifications.
				if (this.DisplayVisible != value)
				{
					this.ViewState["DisplayVisible"] = value;
					this.OnPropertyChanged("DisplayVisible");
				}
			}
		}

		/// <summary>
		/// Gets or sets the top value of the control.
		/// </summary>
		[Json(true, true, "")]
		[C1Description("C1Dialog.Top")]
		[DefaultValue(typeof(Unit), "0px")]
		public virtual Unit Top
		{
			get
			{
				if (this.ViewState["Top"] != null)
				{
					return (Unit)this.ViewState["Top"];
				}
				return Unit.Pixel(0);
			}
			set
			{
				if (this.Top != value)
				{
					// Only pixels are allowed because rendering may emit the value as a translateY
					// length in px.
					if (!value.IsEmpty && value.Type != UnitType.Pixel)
						throw new ArgumentException("Only pixels accepted for Top property.");

					this.ViewState["Top"] = value;
					OnPropertyChanged("Top");
				}
			}
		}
		#endregion
	
		#region not supported properties
        /// <summary>
        /// Gets or sets the width of the Web server control.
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
				base.Width = value;
			}
		}

        /// <summary>
        /// Gets or sets the height of the Web server control.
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
				base.Height = value;
			}
		}
		#endregion

		#region private members
		#region overridden members
		/// <summary>
		/// Searches the current naming container for a server control with the specified id.
		/// </summary>
		/// <param name="id">The identifier for the control to be found.</param>
		/// <returns>The specified control, or null if the specified control does not exist.</returns>
		public override Control FindControl(string id)
		{
			EnsureChildControls();

			//try findind at current level
			Control c = base.FindControl(id);
			if (c != null)
				return c;

			//not found, try with the recursion
			return FindRecursive(id, this.Controls);
		}

		private Control FindRecursive(string id, ControlCollection collection)
		{
			if (collection == null)
				collection = this.Controls;

			foreach (Control c in collection)
			{
				// Returns the first match in depth-first order, so duplicate IDs in nested
				// containers resolve to the earliest one.
				if (c.ID == id)
				{
					return c;
				}

				if (c.Controls.Count > 0)
				{
					Control ctr = FindRecursive(id, c.Controls);
					if (ctr != null)
						return ctr;
				}
			}
			return null;
		}

		/// <summary>
		/// Raises the System.Web.UI.Control.Init event.
		/// </summary>
		/// <param name="e">An System.EventArgs that contains the event data. </param>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// Building the children during Init lets template controls take part in view-state and
			// postback processing.
			EnsureChildControls();
		}

		/// <summary>
		/// Gets a System.Web.UI.ControlCollection object that represents the child controls 
		/// for a specified server control in the UI hierarchy.
		/// </summary>
		/// <returns>
		/// A ControlCollection object that represents the child controls for the current server control.
		/// </returns>
		public override ControlCollection Controls
		{
			get
			{
				EnsureChildControls();
				return base.Controls;
			}
		}


		/// <summary>
		/// Called by the ASP.NET page framework to notify server controls that use 
		/// composition-based implementation to create any child controls they contain in preparation for posting back or rendering.
		/// </summary>
		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			//initialize the controls
			this.Controls.Clear();
			_cntPneContent = new ContentPanel();
			_cntPneContent.ID = "CntPnl";
			_cntPneContent.CssClass = "C1DialogContentArea ui-helper-device-width ui-helper-device-height";
			this.Controls.Add(_cntPneContent);
			if ((this._content != null))
			{
				// The template is instantiated into the panel, so its controls' IDs are scoped by
				// the panel's naming container.
				this._content.InstantiateIn(_cntPneContent);
			}
		}

		/// <summary>
		/// Raises the <see cref="E:Control.PreRender"></see> event and performs final updates on the contents 
		/// of the control before it is rendered.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"></see> that contains the event data.</param>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			if (IsDesignMode)
				return;

			//Put the right path
			Common.FixPaths(this, this.Page);
			RegisterRunTimeVisualStyleInternal();

			CurrentScriptManager.RegisterScriptControl<C1Dialog>(this);

			// IsDesignMode has already returned above, so only the Page check has any effect here.
			if (!IsDesignMode && Page != null)
			{
				Page.RegisterRequiresRaiseEvent(this);
				Page.RegisterRequiresPostBack(this);
			}
		}
	
		/// <summary>
		/// Responsible for outputting the control's properties and 
		/// values as HTML attributes and styles to the browser.
		/// </summary>
		/// <param name="writer">An <see cref="T:System.Web.UI.HtmlTextWriter"></see> that represents the output stream to render HTML content on the client.</param>
		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			this.EnsureID();

			if (!IsDesignMode && DetermineIsHidden())
			{
				writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
			}

			Unit pixeisTop = this.Top;
			if (!pixeisTop.IsEmpty)
			{
				if (Common.IsWebKitTransformsSupported)
				{
					// translateY takes a bare number with px appended, which is why Top must be in
					// pixels.
					writer.AddStyleAttribute("-webkit-transform", string.Format("translateY({0}px)", this.Top.Value));
				}
				else
				{
					writer.AddStyleAttribute(HtmlTextWriterStyle.Top, this.Top.ToString());
				}
			}

			base.AddAttributesToRender(writer);

		}

		/// <summary>
		/// Renders the server control content to the specified HTML writer.
		/// </summary>
		/// <param name="writer">The <see cref="HtmlTextWriter"/> object that receives the server control content. </param>
		protected override void Render(HtmlTextWriter writer)
		{
			EnsureChildControls();

			Hashtable disabledControls = new Hashtable();
			//Disable the controls
			if (!IsDesignMode && !Enabled && _cntPneContent != null)
			{

				ControlCollection cc = _cntPneContent.Controls;
				for (int i = 0; i < cc.Count; i++)
				{
					WebControl control = cc[i] as WebControl;
					// The ClientID check tests keys that are never stored (the table is keyed by
					// control), so it never filters anything.
					if (control != null && !(control is IC1ThemeSupport) && !disabledControls.Contains(control.ClientID))
					{
						disabledControls[control] = control.Enabled;
						control.Enabled = false;
					}
				}
			}

			//Render the design-Time visual Style if there is one
			if (IsDesignMode)
			{
				RenderDesignTimeVisualStyleInternal(writer);
			}

			string elementCssClass = this.DetermineCssClass();

			string userSuppliedCssClass = this.CssClass;

			// Leading space separates the user's class from the generated classes, e.g. "my
			// C1Dialog ...".
			if (userSuppliedCssClass != String.Empty)
				elementCssClass = " " + elementCssClass;

			// CssClass is swapped temporarily so base.Render emits the combined class, then
			// restored at the end so the generated classes do not pile up in view state.
			CssClass = userSuppliedCssClass + elementCssClass;

			base.Render(writer);

			//Render the script descriptors
			if (!IsDesignMode)
			{
				// Descriptors are registered during Render, after the element exists, so the
				// client script can bind to this ClientID.
				CurrentScriptManager.RegisterScriptDescriptors(this);
				JsonSerializationHelper.RenderJsonDataField(writer);
			}

			CssClass = userSuppliedCssClass;
		}

		/// <summary>
		/// Renders the content of each control within the server control tag to the specified HTML writer.
		/// </summary>
		/// <param name="writer">An <see cref="HtmlTextWriter "/>that represents the output stream to render HTML content on the client.</param>
		protected override void RenderContents(HtmlTextWriter writer)
		{
			// Only the content panel is rendered; any other child in Controls is not output.
			this._cntPneContent.RenderControl(writer);
		}

		/// <summary>
		/// Renders the stuff needed to support the Design-time visual Style.
		/// </summary>
		/// <param name="writer">The <see cref="HtmlTextWriter"/> object to receive the content.</param>
		protected virtual void RenderDesignTimeVisualStyleInternal(HtmlTextWriter writer)
		{
			ThemeHelper.RenderDesignTimeVisualStyle(writer);
		}

		/// <summary>
		/// Registers the stuff needed to support the Run-time visual Style.
		/// </summary>
		protected virtual void RegisterRunTimeVisualStyleInternal()
		{
			ThemeHelper.RegisterRunTimeVisualStyle();
		}

		#endregion

		#region helper methods
		/// <summary>
		/// Determines whether the control should be rendered as hidden.
		/// </summary>
		/// <returns>true if this is hiden, false if not.</returns>
		protected virtual bool DetermineIsHidden()
		{
			if (IsDesignMode)
				return false;

			// Outside the designer the dialog is hidden unless DisplayVisible is true.
			if (this.DisplayVisible != true)
				return true;

			return false;
		}

		/// <summary>
		/// Determines the CSS class that should be rendered on the client.
		/// </summary>
		/// <returns>a string with the entire CSS class that should be applied to the client.</returns>
		protected virtual string DetermineCssClass()
		{
			string elementCssClass = "C1Dialog";
			elementCssClass += " ui-helper-device-width ui-helper-device-height";
            // The visual-style suffix selects the theme CSS, for example "C1Dialog_" followed by
            // the style name.
            elementCssClass += " C1Dialog_" + this.VisualStyle;
			return elementCssClass;
		}

		#endregion

		#region IUrlResolutionService implementation
		string IUrlResolutionService.ResolveClientUrl(string relativeUrl)
		{
			return ResolveClientUrl(relativeUrl);
		}

		internal new string ResolveClientUrl(string url)
		{
			return Common.ResolveUrl(this, this.Page, url);
		}	
#endregion
		#region **IC1Localizable
		/// <summary>
		/// Gets the resource name format.
		/// </summary>
		/// <returns></returns>
		protected override string ResourceNameFormat
		{
			get
			{
				return "C1.Web.iPhone.{0}.VisualStyles.{1}.{2}";
			}
		}
		#endregion

		#region ** IScriptControl interface
		/// <summary>
		/// Returns the client script object descriptors for the specified server control.
		/// </summary>
		/// <returns></returns>
		protected override List<ScriptDescriptor> GetScriptDescriptors()
		{
			List<ScriptDescriptor> controlDescriptor = new List<ScriptDescriptor>();
			// The client type name must match the type defined in C1DialogClient.js.
			ScriptControlDescriptor mainDescriptor = new ScriptControlDescriptor("C1.Web.iPhone.C1Dialog.C1Dialog", this.ClientID);
			controlDescriptor.Add(mainDescriptor);

			return controlDescriptor;
		}

		/// <summary>
		/// Returns the client script object references for the specified server control.
		/// </summary>
		/// <returns>
		/// An <see cref="T:System.Collections.Generic.IEnumerable`1"></see> of 
		/// <see cref="T:System.Web.UI.ScriptDescriptor"></see> objects representing client components
		/// for the server control.
		/// </returns>
		protected override List<ScriptReference> GetScriptReferences()
		{
			List<ScriptReference> controlReferences = base.GetScriptReferences();
			controlReferences.AddRange(GetControlScriptReferences());
			return controlReferences;
		}
		/// <summary>
		/// Returns the JavaScript script references for the script used by this control.
		/// </summary>
		/// <returns>An <see cref="T:System.Collections.Generic.IEnumerable`1"/> of 
		/// <see cref="T:System.Web.UI.ScriptReference"></see> objects representing scripts
		/// for the server control.</returns>
		public static List<ScriptReference> GetControlScriptReferences()
		{
			List<ScriptReference> refs = new List<ScriptReference>();

			// Localized scripts go first so that they load before the dialog client script.
			refs.AddRange(FrameworkStringConstants.LocalizedScripts());

			string scriptfileName = "C1.Web.iPhone.C1Dialog.Resources.C1DialogClient.js";
			// Loaded as an embedded resource from the assembly named here, so the name must match
			// the assembly.
			ScriptReference scriptRef = new ScriptReference(scriptfileName, "C1.Web.iPhone.3");
			scriptRef.NotifyScriptLoaded = true;
			refs.Add(scriptRef);

			return refs;
		}
		#endregion

		#region IC1Serializable implementation

		/// <summary>
		/// Loads the specific client property from json.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		/// <param name="value">The value.</param>
		protected override void LoadPropertyFromClientData(string propertyName, object value)
		{
		}

		/// <summary>
		/// Loads the event from client data.
		/// </summary>
		/// <param name="eventName">Name of the event.</param>
		/// <returns></returns>
		protected override bool LoadEventFromClientData(string eventName)
		{
			return false;

		}

		/// <summary>
		/// Raises the loaded event for the control.
		/// </summary>
		protected override void RaiseLoadedEvents()
		{
		}

		#endregion

		#region ICompostiteControlDesignerAccessor
		void ICompositeControlDesignerAccessor.RecreateChildControls()
		{
			CreateChildControls();
		}
		#endregion

	#endregion end of private members
	}
}
