using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using System.Web.Handlers;
using C1.Web.iPhone.Localization;
using System.Drawing;

namespace C1.Web.iPhone.C1CoverFlow
{
	/// <summary>
	/// The C1CoverFlow control represents a container for C1Cover objects which can be animated in 3D, as they are in Apple iPhone.
	/// e.g. scrolled, opened, closed etc.
	/// </summary> 
	[Localizable(true), 
	ParseChildren(true), 
	ToolboxBitmap(typeof(C1CoverFlow), "C1CoverFlow.png"), ToolboxData("<{0}:C1CoverFlow runat=\"server\"></{0}:C1CoverFlow>"), 
	Designer(typeof(C1.Web.iPhone.Design.C1CoverFlowDesigner)), LicenseProvider(typeof(ProductLicenseProvider))]
	public class C1CoverFlow : C1ThemeableControl, IPostBackDataHandler, IPostBackEventHandler, IUrlResolutionService, IC1Serializable
	{
		/// <summary>
		/// Created on first read of Covers, so the collection always exists once any code has asked
		/// for it.
		/// </summary>
		C1CoverCollection _covers = null;
		/// <summary>
		/// Initializes a new instance of the <see cref="T:C1.Web.iPhone.C1CoverFlow"/> class.
		/// </summary>
		public C1CoverFlow()
			: base(HtmlTextWriterTag.Div)
		{
		}

		#region public

		/// <summary>
		/// A collection of C1Cover objects.
		/// </summary>
		[LayoutAttribute(LayoutType.Appearance)]
		[MergableProperty(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[RefreshProperties(RefreshProperties.All)]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[C1Category("Category.Appearance")]
		[C1Description("C1CoverFlow.Covers")]
		public virtual C1CoverCollection Covers
		{
			get
			{
				// Lazy creation passes this control as owner, which the collection hands to each
				// cover through SetOwner on insert.
				if ( _covers == null )
					_covers = new C1CoverCollection(this);
				return _covers;
			}
		}		

        /// <summary>
        /// Gets or sets the angle in degrees between the central cover and side covers in a flow.
		/// The default value is 70.
        /// </summary>
        [Json(true, true, 70)]
        [DefaultValue(70)]
        [C1Category("Category.Appearance")]
        [C1Description("C1CoverFlow.FlowAngle")]
        [RefreshProperties(RefreshProperties.All)]
        [NotifyParentProperty(true)]
        [Bindable(true)]
        [Localizable(true)]
        public int FlowAngle
        {
            get
            {
				// An unset ViewState slot means the default, so the default of 70 is never written
				// and stays out of view state until changed.
				if (ViewState["FlowAngle"] != null)
				{
					return (int)ViewState["FlowAngle"];
				}
				return 70;
            }
            set
            {
                // Comparing with the current value first skips both the ViewState write and the
                // change notification when nothing changes.
                if (FlowAngle != value)
                {
					ViewState["FlowAngle"] = value;
                    OnPropertyChanged("FlowAngle");
                }
            }
        }
		/// <summary>
		/// Get an array of the names of all embedded visual style themes provided with this component.
		/// </summary>
		public override string[] EmbeddedVisualStyles
		{
			get
			{
				return new string[]{"IPhone"};
			}
		}
        /// <summary>
        /// Gets or sets a value indicating whether the control is displayed on page.
        /// </summary>
        [Json(true, true, true)]
		[LayoutAttribute(LayoutType.Appearance)]
		[DefaultValue(true)]
        [C1Category("Category.Appearance")]
        [C1Description("C1CoverFlow.DisplayVisible")]
        public bool DisplayVisible
        {
            get
            {
				if (ViewState["DisplayVisible"] != null)
				{
					return (bool)ViewState["DisplayVisible"];
				}
				return true; 
            }
            set
            {
                // Setting true while unset is a no-op, because the getter already reports true.
                if (DisplayVisible != value)
                {
                    ViewState["DisplayVisible"] = value;
                    OnPropertyChanged("DisplayVisible");
                }
            }
        }
        /// <summary>
        /// Gets or sets the width of the cover in pixels.
        /// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(150)]
        [C1Category("Category.Behavior")]
		[LayoutAttribute(LayoutType.Behavior)]
        [C1Description("C1CoverFlow.CoverWidth", "The width of the cover in pixels.")]
		[Json(true)]
        public int CoverWidth
        {
            get
            {
				if (ViewState["CoverWidth"] != null)
				{
					return (int)ViewState["CoverWidth"];
				}
				return 150;
            }
            set
            {
                if (CoverWidth != value)
                {
					// The range check runs only for a changed value, so setting the current value
					// never throws; zero is accepted.
					if (value < 0)
						throw new HttpException(string.Format(C1Localizer.GetString("Format_NegativeValuesForThePropertyAreNotAllowed"), "CoverWidth"));

					// Covers read this through their parent when rendering, so a change here
					// resizes every cover.
					ViewState["CoverWidth"] = value;
					OnPropertyChanged("CoverWidth");
                }
            }
        }

		/// <summary>
		/// Gets or sets the height of the cover in pixels.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(170)]
		[C1Category("Category.Behavior")]
		[LayoutAttribute(LayoutType.Behavior)]
		[C1Description("C1CoverFlow.CoverHeight", "The height of the cover in pixels.")]
		[Json(true)]
		public int CoverHeight
        {
            get
            {
				if (ViewState["CoverHeight"] != null)
				{
					return (int)ViewState["CoverHeight"];
				}
				return 170;
            }
            set
            {
                if (CoverHeight != value)
                {
					// Zero is allowed; only negative heights are rejected, with the property name
					// in the message.
					if (value < 0)
						throw new HttpException(string.Format(C1Localizer.GetString("Format_NegativeValuesForThePropertyAreNotAllowed"), "CoverHeight"));

					ViewState["CoverHeight"] = value;
					OnPropertyChanged("CoverHeight");
                }
            }
        }

		/// <summary>
		/// Gets the URL of an image that can be displayed when the Image property isn't defined.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Json(true)]
		public string BlankImageUrl
		{
			get
			{
				// The "res:" prefix is handed to the control's URL resolver rather than used as a
				// literal path.
				return ResolveClientUrlInternal("res:blank_image.png");
			}
		}

        /// <summary>
        /// This property is not suppoted by the C1CoverFlow control.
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
        /// This property is not suppoted by the C1CoverFlow control.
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

		#region client event

		/// <summary>
		/// Fires on client side before open cover.
		/// </summary>
		[C1Category("Category.ClientSideEvents")]
        [C1Description("C1CoverFlow.OnClientBeforeOpenCover", "Fires on client side before open cover.")]
        [Json(true, true, "")]
		[DefaultValue("")]
        [Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(UITypeEditor))]
		[LayoutAttribute(LayoutType.Behavior)]
		[ClientSideHandlerArgs("cover")]
		public string OnClientBeforeOpenCover
		{
			get
			{
				if (ViewState["OnClientBeforeOpenCover"] != null)
					return (string)ViewState["OnClientBeforeOpenCover"];

				return "";
			}
			set
			{
				if (OnClientBeforeOpenCover != value)
				{
					ViewState["OnClientBeforeOpenCover"] = value;
					OnPropertyChanged("OnClientBeforeOpenCover");
				}
			}
		}

		/// <summary>
		/// Fires on client side before close cover.
		/// </summary>
		[C1Category("Category.ClientSideEvents")]
        [C1Description("C1CoverFlow.OnClientBeforeCloseCover", "Fires on client side before close cover.")]
        [Json(true, true, "")]
		[DefaultValue("")]
        [Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(UITypeEditor))]
		[LayoutAttribute(LayoutType.Behavior)]
		[ClientSideHandlerArgs("cover")]
		public string OnClientBeforeCloseCover
		{
			get {
				if (ViewState["OnClientBeforeCloseCover"] != null)
					return (string)ViewState["OnClientBeforeCloseCover"];

				return "";
			}
			set
			{
				if (OnClientBeforeCloseCover != value)
				{
					ViewState["OnClientBeforeCloseCover"] = value;
					OnPropertyChanged("OnClientBeforeCloseCover");
				}
			}
		}

		#endregion
		#region overrides

		/// <summary>
		/// Called by the ASP.NET page framework to notify server controls 
		/// that use composition-based implementation to create any child 
		/// controls they contain in preparation for posting back or rendering.
		/// </summary>
		protected override void CreateChildControls()
		{
			// Removing from the end keeps earlier indexes valid while the list shrinks.
			for ( int j = this.Controls.Count - 1; j >= 0; j-- )
				this.Controls.RemoveAt(j);
			// Covers become real child controls here so they join the page lifecycle and view
			// state; each builds its own panels at once so template content exists before postback
			// data is loaded.
			for ( int i = 0; i < Covers.Count; i++ )
			{
				this.Controls.Add(Covers[i]);
				// Cover panel IDs use the cover's Index, which is only known after the cover is in
				// the collection with its owner set.
				Covers[i].EnsureChildControlsPublic();
			}
		}

		/// <summary>
		/// Raise the PreRender event.
		/// </summary>
		/// <param name="e">A System.EventArgs that contains the event data.</param>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			// Script, style and postback registration need a live page and script manager, so
			// design mode skips them all.
			if (!IsDesignMode)
			{
				Common.RenderSpecialIPhoneMetas(this, Page);
				RegisterRunTimeVisualStyleInternal();
				CurrentScriptManager.RegisterScriptControl<C1CoverFlow>(this);

				if (!IsDesignMode && this.Page != null)
				{
					// Registering for both raise-event and postback data makes the page call this
					// control's handlers on every postback, even when no posted field names it.
					this.Page.RegisterRequiresRaiseEvent(this);
					this.Page.RegisterRequiresPostBack(this);
				}
			}
		}

        /// <summary>
        /// Adds HTML attributes and styles that need to be rendered to the specified 
        /// System.Web.UI.HtmlTextWriterTag. 
        /// </summary>
        /// <param name="writer">A System.Web.UI.HtmlTextWriter that represents the output stream to render HTML content on the client.</param>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // Hidden controls are still rendered with display:none so client script can find and
            // show them later.
            if (DetermineIsHidden())
                writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
            base.AddAttributesToRender(writer);
        }
		/// <summary>
		/// Renders the control to the specified HTML writer.
		/// </summary>
		/// <param name="writer">A System.Web.UI.HtmlTextWriter that represents the output stream to render HTML content on the client.</param>
		protected override void Render(HtmlTextWriter writer)
		{
			// Children must exist before rendering because RenderContents walks the covers.
			EnsureChildControls();
			if (IsDesignMode)
				RenderDesignTimeVisualStyleInternal(writer);
			if (!IsDesignMode)
			{
				// Script descriptors must be registered during Render, before the JSON data field
				// is written.
				CurrentScriptManager.RegisterScriptDescriptors(this);
				JsonSerializationHelper.RenderJsonDataField(writer);
			}

			// Theme classes are added to CssClass only for this render and then put back, so the
			// user's value is not saved with them to view state.
			string type = DetermineCssClass();
			string css = CssClass;
			// The space is needed only when a user class comes first; with an empty CssClass the
			// result has no leading space.
			if (css != string.Empty)
				type = " " + type;
			CssClass = css + type + " ui-helper-device-width ui-helper-device-height";

			base.Render(writer);
			// Restores the user's CssClass; if base.Render throws it is not restored.
			CssClass = css;
		}

		/// <summary>
		/// Renders the contents of the control to the specified HTML writer.
		/// </summary>
		/// <param name="writer">A System.Web.UI.HtmlTextWriter that represents the output stream to render HTML content on the client.</param>
		protected override void RenderContents(HtmlTextWriter writer)
		{
			// Negative offsets of half a cover center the container. Example: CoverWidth 150 gives
			// left -75px; CoverHeight 170 gives margin-top -85px; an odd width 151 gives 75.5,
			// which Math.Round turns into 76.
			writer.AddStyleAttribute(HtmlTextWriterStyle.Left, (-Math.Round(CoverWidth / (double)2)) + "px");
			writer.AddStyleAttribute(HtmlTextWriterStyle.MarginTop, (-Math.Round(CoverHeight / (double)2)) + "px");
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1CoversContainer");
			writer.RenderBeginTag(HtmlTextWriterTag.Div);
			// Covers are written in collection order, which matches the Index each cover uses for
			// its horizontal offset.
			for (int i = 0; i < Covers.Count; i++)
				Covers[i].RenderControl(writer);
			writer.RenderEndTag();
		}

		/// <summary>
		/// Used internally for rendering design time styles.
		/// </summary>
		/// <param name="writer">HtmlTextWriter</param>
		protected virtual void RenderDesignTimeVisualStyleInternal(HtmlTextWriter writer)
		{
			ThemeHelper.RenderDesignTimeVisualStyle(writer);
		}

		/// <summary>
		/// Used internally for registering run time styles.
		/// </summary>
		protected virtual void RegisterRunTimeVisualStyleInternal()
		{
			ThemeHelper.RegisterRunTimeVisualStyle();
		}

		/// <summary>
		/// Determines whether the element is hidden.
		/// </summary>
		/// <returns>ture if element hidden.</returns>
		protected virtual bool DetermineIsHidden()
		{
            // In the designer the control always shows, whatever DisplayVisible says.
            if (IsDesignMode)
                return false;

			if (!DisplayVisible)
				return true;

            return false;
		}

		/// <summary>
		/// Determines CSS class name which should be used.
		/// </summary>
		/// <returns>CSS class name.</returns>
		protected virtual string DetermineCssClass()
		{
			string css = "C1CoverFlow";
			// Example: VisualStyle "IPhone" gives "C1CoverFlow C1CoverFlow_IPhone".
			css += " C1CoverFlow_" + VisualStyle;
			return css;
		}

		#endregion
		/// <summary>
		/// Explicit implementation sends interface callers through the overridable resolver, so
		/// subclasses can change URL resolution in one place.
		/// </summary>
		string IUrlResolutionService.ResolveClientUrl(string relativeUrl)
		{
			return ResolveClientUrlInternal(relativeUrl);
		}

		/// <summary>
		/// Resolves client URL.
		/// </summary>
		/// <param name="relativeUrl">Relative URL</param>
		/// <returns>URL.</returns>
		protected virtual string ResolveClientUrlInternal(string relativeUrl)
		{
			return Common.GetPlatformResourceUrl(this, this.Page, relativeUrl);
		}

		/// <summary>
		/// Gets the resource name format that should be used when looking resources for provider.
		/// </summary>
		protected override string ResourceNameFormat
		{
			// Format slots are filled by the base class when looking up theme resources.
			get {return "C1.Web.iPhone.{0}.VisualStyles.{1}.{2}";}
		}

		#region IScriptControl

		/// <summary>
		/// Retrieves the script descriptors for the control.
		/// </summary>
		/// <returns></returns>
		protected override List<ScriptDescriptor> GetScriptDescriptors()
		{
			List<ScriptDescriptor> descriptors = new List<ScriptDescriptor>();
			// The client type name must match the type defined in C1CoverFlowClient.js, or the
			// client object is never created.
			ScriptControlDescriptor descriptor = 
				new ScriptControlDescriptor("C1.Web.iPhone.C1CoverFlow.C1CoverFlow", this.ClientID);
			descriptors.Add(descriptor);

			return descriptors;
		}

		/// <summary>
		/// Retrieves the script references for the control.
		/// </summary>
		/// <returns></returns>
		protected override List<ScriptReference> GetScriptReferences()
		{
			List<ScriptReference> references = base.GetScriptReferences();
			references.AddRange(GetControlScriptReferences());
			return references;
		}

		/// <summary>
		/// Gets the script references required by the C1CoverFlow control.
		/// </summary>
		/// <returns>A list of script references.</returns>
		public static List<ScriptReference> GetControlScriptReferences()
		{
			List<ScriptReference> references = new List<ScriptReference>();
			// Framework scripts are added first so they load before the control script that
			// depends on them.
			references.AddRange(FrameworkStringConstants.GetPSReferences());
			string scriptName = "C1.Web.iPhone.C1CoverFlow.Resources.C1CoverFlowClient.js";
			// The second argument names the assembly that holds the embedded script resource.
			ScriptReference reference = new ScriptReference(scriptName, "C1.Web.iPhone.4");
			references.Add(reference);
			return references;
		}
		#endregion

		#region IPostBackDataHandler overrides

		/// <summary>
		/// Loads Json property from client data.
		/// </summary>
		/// <param name="propertyName">Server-side property name.</param>
		/// <param name="value">Json property value.</param>
		protected override void LoadPropertyFromClientData(string propertyName, object value)
		{
		}

		/// <summary>
		/// Loads event from client side.
		/// </summary>
		/// <param name="eventName">Json event name.</param>
		/// <returns>True if event was raised in this call.</returns>
		protected override bool LoadEventFromClientData(string eventName)
		{
			// No client events are handled, so returning false tells the base that nothing was
			// raised.
			return false;
		}

		/// <summary>
		/// Raises loaded events.
		/// </summary>
		protected override void RaiseLoadedEvents()
		{
		}

		#endregion

		#region Serialization

		/// <summary>
		/// Saves <see cref="T:C1.Web.iPhone.CoverFlow.LayoutType.All" /> layout to a file.
		/// </summary>
		/// <param name="filename">
		/// The file name.
		/// </param>
		public void SaveLayout(string filename)
		{
			// This control is passed both as the object to serialize and as its owner.
			C1CoverFlowSerializer skin = new C1CoverFlowSerializer(this, this);
			skin.SaveLayout(filename);
		}

		/// <summary>
		/// Saves <see cref="T:C1.Web.iPhone.CoverFlow.LayoutType.All" /> layout to a provided stream.
		/// </summary>
		/// <param name="stream">
		/// The file stream.
		/// </param>
		public void SaveLayout(Stream stream)
		{
			C1CoverFlowSerializer skin = new C1CoverFlowSerializer(this, this);
			skin.SaveLayout(stream);
		}


		/// <summary>
		/// Loads <see cref="T:C1.Web.iPhone.CoverFlow.LayoutType.All" /> layout from a provided file.
		/// </summary>
		/// <param name="filename">
		/// The file name.
		/// </param>
		public void LoadLayout(string filename)
		{
			// Loading without a type restores every layout category.
			LoadLayout(filename, LayoutType.All);
		}

		/// <summary>
		/// Loads <see cref="T:C1.Web.iPhone.CoverFlow.LayoutType.All" /> layout from a provided file.
		/// </summary>
		/// <param name="stream">
		/// The file stream.
		/// </param>
		public void LoadLayout(Stream stream)
		{
			LoadLayout(stream, LayoutType.All);
		}

		/// <summary>
		/// Loads layout with specified layout types from a provided file.
		/// </summary>
		/// <param name="filename">
		/// The file name.
		/// </param>
		/// <param name="layoutTypes">
		/// Layout types to be loaded.
		/// </param>
		public void LoadLayout(string filename, LayoutType layoutTypes)
		{
			C1CoverFlowSerializer skin = new C1CoverFlowSerializer(this, this);
			skin.LoadLayout(filename, layoutTypes);
		}

		/// <summary>
		/// Loads layout with specified layout types from a provided file.
		/// </summary>
		/// <param name="stream">
		/// The file stream.
		/// </param>
		public void LoadLayout(Stream stream, LayoutType layoutTypes)
		{
			C1CoverFlowSerializer skin = new C1CoverFlowSerializer(this, this);
			skin.LoadLayout(stream, layoutTypes);
		}

		#endregion


		/// <summary>
		/// Raises the System.Web.UI.Control.Init event.
		/// </summary>
		/// <param name="e">An EventArgs that contains the event data.</param>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// Children are built during Init so the cover panels and their templates exist before
			// view state and postback data load.
			EnsureChildControls();
		}
	}
}
