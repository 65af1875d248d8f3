using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Drawing;
using System.Web.UI.Design;
using System.Security.Permissions;
using System.Security;


namespace C1.Web.iPhone.C1Dialog
{
	/// <summary>
	/// Represents a control that displays semi-modal, actionable content to the end user in a layer above the current review content in an HTML page. 
	/// </summary>
	[Designer(typeof(C1.Web.iPhone.Design.C1DialogDesigner))]
	[LicenseProvider(typeof(ProductLicenseProvider))]
	[ToolboxBitmap(typeof(C1Dialog), "C1Dialog.png")]
	[ToolboxData("<{0}:C1Dialog runat=\"server\"></{0}:C1Dialog>")]
	[ParseChildren(true)]
	[PersistChildren(false)]
	[Localizable(true)]
	public class C1Dialog : C1ThemeableControl,
		INamingContainer,
		ICompositeControlDesignerAccessor,
		IPostBackDataHandler,
		IPostBackEventHandler,
		IUrlResolutionService
	{
		#region ** fields
		
		private ITemplate _content;
		
		private ContentPanel _contentPanel;
		#endregion

		#region ** constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="C1Dialog"/> class.
		/// </summary>
		public C1Dialog()
			: base(HtmlTextWriterTag.Div)
		{
		}
				
		#endregion
		
		#region ** properties
		
		/// <summary>
		/// Gets or sets the template to use for displaying the content of the dialog.
		/// </summary>
		[C1Description("C1Dialog.Content")]
		[DefaultValue(null)]
		[Layout(LayoutType.Misc)]
		[TemplateContainer(typeof(ContentPanel))]
		[TemplateInstance(TemplateInstance.Single)]
		[Browsable(false)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[RefreshProperties(RefreshProperties.All)]
		public ITemplate Content
		{
			get
			{
				return this._content;
			}
			set
			{
				this._content = value;
			}
		}

		/// <summary>
		/// Gets the panel that holds the content of the dialog.
		/// </summary>
		[C1Description("C1Dialog.ContentPanel")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public ContentPanel ContentPanel
		{
			get
			{
				EnsureChildControls();
				// Normally CreateChildControls has already set the panel; this fallback builds the
				// same panel with the same ID and classes so a caller never gets null.
				if (this._contentPanel == null)
				{
					this._contentPanel = new ContentPanel();
					this._contentPanel.ID = "CntPnl";
					this._contentPanel.CssClass = "C1DialogContentArea ui-helper-device-width ui-helper-device-height";
					this.Controls.Add(this._contentPanel);
				}						
				return this._contentPanel;
			}
		}

		/// <summary>
		/// Determines if the control should be rendered with the css style display = 'none'
		/// </summary>
		[C1Description("C1Dialog.DisplayVisible")]
		[DefaultValue(false)]
		[Json(true)]
		public bool DisplayVisible
		{
			get
			{
				// If nothing is stored yet, this reads as false, which matches
				// DefaultValue(false).
				return ViewState["DisplayVisible"] != null
					   && (bool)ViewState["DisplayVisible"];
			}
			set
			{
				// The value goes into view state and a change is reported only on a real change,
				// so assigning the same value fires no notification.
				if (DisplayVisible != value)
				{
					ViewState["DisplayVisible"] = value;
					OnPropertyChanged("DisplayVisible");
				}
			}
		}

		/// <summary>
		/// Sets the dialog's vertical position, in pixels, relative to the top of the screen / browser window.
		/// </summary>
		[C1Description("C1Dialog.Top")]
		[DefaultValue(typeof(Unit), "0px")]
		[Json(true, true, "")]
		public virtual Unit Top
		{
			get
			{
				if (ViewState["Top"] != null)
				{
					return (Unit)ViewState["Top"];
				}
				return Unit.Pixel(0);
			}
			set
			{
				// Setting the current value again skips both the unit check and the change
				// notification.
				if (Top != value)
				{
					// Only pixel units or an empty unit are allowed, because rendering writes the
					// raw number as a translateY pixel offset. For example, "2em" throws, while
					// "40px" is stored as 40.
					if (!value.IsEmpty && value.Type != UnitType.Pixel)
					{
						throw new ArgumentException("Only pixels accepted for Top property.");
					}
	
					ViewState["Top"] = value;
					OnPropertyChanged("Top");
				}
			}
		}
		#endregion
				
		#region hide properties

		/// <summary>
		/// Not used in C1Dialog control.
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
		/// Not used in C1Dialog control.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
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

		#region Overrides

		/// <summary>
		/// Retrieves the control specified by the id parameter by searching up, 
		/// down, and across the current naming container.
		/// </summary>
		/// <param name="id">The name of the control to search for.</param>
		/// <returns>The control with the specified id.</returns>
		public override System.Web.UI.Control FindControl(string id)
		{
			EnsureChildControls();
			System.Web.UI.Control cnt = base.FindControl(id);

			if (cnt != null)
				return cnt;
			// This manual search runs only after the standard naming-container lookup fails. It
			// walks the child tree depth-first and returns the first control whose ID matches.
			return this.FindControl(id, this.Controls);
		}

		Control FindControl(string seek, ControlCollection ctrls)
		{
			// A null collection means searching from this dialog's own Controls.
			if (ctrls == null) ctrls = this.Controls;

			foreach (Control cntrl in ctrls)
			{
				if (cntrl.ID == seek) return cntrl;
				if (cntrl.Controls.Count > 0)
				{
					Control foundCntrl = this.FindControl(seek, cntrl.Controls);
					if (foundCntrl != null)
						return foundCntrl;
				}
			}
			return null;
		}
		
		///<summary>
		/// Initializes the control.
		///</summary>
		///<param name="e">Event arguments.</param>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// Child controls are built during Init so the template content exists before view
			// state and postback data are loaded into it.
			this.EnsureChildControls();
		}

		/// <summary>
		/// Gets the collection of child controls for this control.
		/// </summary>
		public override ControlCollection Controls
		{
			get
			{
				// Building children before any access to Controls means outside code always sees
				// the content panel already in place.
				EnsureChildControls();
				return base.Controls;
			}
		}

		/// <summary>
		/// Controls need to override this method to create _contentPanel control tree.
		/// </summary>
		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			// Clearing first makes the rebuild repeatable, so a designer-triggered recreate or a
			// second call never leaves a stale content panel beside the new one.
			this.Controls.Clear();


			// The panel is created before the template is instantiated so template controls become
			// its children and render inside the content area with its CSS classes.
			this._contentPanel = new ContentPanel();
			this._contentPanel.ID = "CntPnl";
			this._contentPanel.CssClass = "C1DialogContentArea ui-helper-device-width ui-helper-device-height";
			this.Controls.Add(this._contentPanel);


			// With no Content template the dialog still renders an empty content panel, so
			// RenderContents always has a panel to write.
			if (_content != null)
			{
				_content.InstantiateIn(this._contentPanel);
			}
		}

		/// <summary>
		/// Raises the <see cref="E:PreRender"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:EventArguments"/> object that contains the event data.</param>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			// Client scripts, styles and postback registration happen only outside the designer.
			// The control registers for both postback data and postback events on every request.
			if (!IsDesignMode)
			{
				Common.RenderSpecialIPhoneMetas(this, Page);
				RegisterRunTimeVisualStyleInternal();
				CurrentScriptManager.RegisterScriptControl(this);
				
				if (!IsDesignMode && this.Page != null)
				{
					this.Page.RegisterRequiresRaiseEvent(this);
					this.Page.RegisterRequiresPostBack(this);
				}
			}
		}

		/// <summary>
		/// Adds the HTML attributes and styles that need to be rendered to the specified HtmlTextWriterTag.
		/// </summary>
		/// <param name="writer">An HtmlTextWriter that represents the output stream to render HTML content on the client.</param>
		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
            EnsureID();			
			
			// At design time the dialog always stays visible. At run time it gets display:none
			// until DisplayVisible is true.
			if (!IsDesignMode && DetermineIsHidden())
            {
				writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");    
            }
            
			Unit top = this.Top;
			if (!top.IsEmpty)
			{
                // When WebKit transforms are available the offset goes into -webkit-transform, so
                // Top=40px renders as translateY(40px); otherwise it becomes the CSS top style.
                if (Common.IsWebKitTransformsSupported)
                {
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
		/// Renders the control's contents.
		/// </summary>
		/// <param name="writer">An HtmlTextWriter that represents the output stream to render HTML content on the client.</param>
		protected override void Render(HtmlTextWriter writer)
		{
			EnsureChildControls();
			
			Hashtable enabledList = new Hashtable();
			// When the dialog is disabled, each direct child WebControl of the panel is disabled
			// for this render. Themeable C1 controls are skipped, so they keep their own Enabled
			// state. Only direct children of the panel are visited, not deeper descendants.
			if (!IsDesignMode && !Enabled && _contentPanel != null)
			{
				ControlCollection coll = _contentPanel.Controls;
				for(int i = 0; i < coll.Count; i++)
				{
					WebControl webc = coll[i] as WebControl;
					// The saved Enabled values are keyed by control, but the duplicate check looks
					// up the ClientID string, so that check never matches a stored key.
					if (webc != null && !(webc is IC1ThemeSupport) && !enabledList.Contains(webc.ClientID))
					{
						enabledList[webc] = webc.Enabled;
						webc.Enabled = false;
					}
				}
			}
			
			if (IsDesignMode)
			{
				RenderDesignTimeVisualStyleInternal(writer);
			}

			// Example: CssClass "box" with VisualStyle "Default" renders as "box C1Dialog
			// ui-helper-device-width ui-helper-device-height C1Dialog_Default". With an empty
			// CssClass no leading space is added.
			string cssClass = DetermineCssClass();
			string originalCssClass = this.CssClass;
			if (originalCssClass != string.Empty)
			{
				cssClass = " " + cssClass;
			}
			this.CssClass = originalCssClass + cssClass;
			base.Render(writer);
			if (!IsDesignMode)
            {
                // Script descriptors are registered after the markup is written, and only at run
                // time, with the JSON data field following the element.
                CurrentScriptManager.RegisterScriptDescriptors(this);
				JsonSerializationHelper.RenderJsonDataField(writer);
            }
			
			// The merged class list is only for output; restoring the user's CssClass keeps the
			// generated classes out of view state and stops them piling up on later renders.
			this.CssClass = originalCssClass;
		}

		/// <summary> 
		/// Renders the control's contents.
		/// </summary>
		protected override void RenderContents(HtmlTextWriter writer)
		{
			// Only the content panel is rendered as the dialog's inner markup.
			this._contentPanel.RenderControl(writer);
		}

		/// <summary>
		/// Runs at design-time (in the Visual Studio designer) to inject desired HTML or JavaScript onto the page.
		/// </summary>
		protected virtual void RenderDesignTimeVisualStyleInternal(HtmlTextWriter writer)
		{
			ThemeHelper.RenderDesignTimeVisualStyle(writer);
		}

		/// <summary>
		/// Runs at run-time to register needed HTML or JavaScript to execute as the page loads.
		/// </summary>
		protected virtual void RegisterRunTimeVisualStyleInternal()
		{
			ThemeHelper.RegisterRunTimeVisualStyle();
		}
		#endregion
		
		#region Helpers

		/// <summary>
		/// Determines whether the control is rendered hidden.
		/// </summary>
		protected virtual bool DetermineIsHidden()
		{
			if (IsDesignMode)
			{
				return false;
			}

			if (!this.DisplayVisible)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Gets the CSS class to be applied.
		/// </summary>
		protected virtual string DetermineCssClass()
		{
			//common style
			string className = "C1Dialog";

			className = className + " ui-helper-device-width ui-helper-device-height" + 
				" C1Dialog_" + this.VisualStyle;
			return className;
		}

		#endregion

		#region ** IUrlResolutionService

		string IUrlResolutionService.ResolveClientUrl(string relativeUrl)
		{
			return this.ResolveClientUrl(relativeUrl);
		}


		internal string ResolveClientUrl(string relativeUrl)
		{
			return Common.GetPlatformResourceUrl(this, this.Page, relativeUrl);
		}

		#endregion

		#region ** ASP.NET AJAX IScriptControl

		/// <summary>
		/// Gets the format of the resource name.
		/// </summary>
		protected override string ResourceNameFormat
		{
			get { return @"C1.Web.iPhone.{0}.VisualStyles.{1}.{2}"; }
		}

		/// <summary>
		/// When implemented by a class, returns client script objects that describe an ECMAScript (JavaScript) client component, and also associates the client control type of this server control.
		/// </summary>
		/// <returns>A collection of <see cref="T:System.Web.UI.ScriptDescriptor"/> objects.</returns>
		protected override List<ScriptDescriptor> GetScriptDescriptors()
		{
			List<ScriptDescriptor> descriptors = new List<ScriptDescriptor>();
			ScriptControlDescriptor descriptor = new ScriptControlDescriptor("C1.Web.iPhone.C1Dialog.C1Dialog", this.ClientID);
			descriptors.Add(descriptor);
			return descriptors;
		}

		/// <summary>
		/// Returns javascript files for C1Dialog
		/// </summary>
		protected override List<ScriptReference> GetScriptReferences()
		{
			List<ScriptReference> ret = base.GetScriptReferences();

			//add common iPhone scripts
			ret.AddRange(C1.Web.iPhone.C1Dialog.C1Dialog.GetControlScriptReferences());

			return ret;
		}

		/// <summary>
		/// Returns the list of javascript file references that this control depends on
		/// </summary>
		public static List<ScriptReference> GetControlScriptReferences()
		{
			List<ScriptReference> ret = new List<ScriptReference>();

			//add common javascript
			ret.AddRange(FrameworkStringConstants.GetPSReferences());

			//add control specific scripts
			string script = "C1.Web.iPhone.C1Dialog.Resources.C1DialogClient.js";
			ScriptReference cre = new ScriptReference(script, "C1.Web.iPhone.4");
			ret.Add(cre);
			return ret;
		}

		/// <summary>
		/// Loads a given property from client data
		/// </summary>
		protected override void LoadPropertyFromClientData(string propertyName, object value)
		{
		}

		/// <summary>
		/// Loads a given event from client data
		/// </summary>
		protected override bool LoadEventFromClientData(string eventName)
		{
			return false;
		}

		/// <summary>
		/// Raises the loaded events
		/// </summary>
		protected override void RaiseLoadedEvents()
		{
		}

		#endregion

		#region ICompositeControlDesignerAccessor

		void ICompositeControlDesignerAccessor.RecreateChildControls()
		{
			// The designer uses this to rebuild the child tree after a template edit;
			// CreateChildControls clears the old children first.
			this.CreateChildControls();								
		}

		#endregion

	}
}
