using System;
using System.Collections.Generic;
using System.IO;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Web.UI;
using System.Collections.ObjectModel;
using System.Resources;
using C1.Util.Licensing;
using C1.Util.Localization;
using System.Drawing;
using C1.Web.iPhone.Design;
using System.Media;
using System.Web.UI.Design;
using System.Drawing.Design;

namespace C1.Web.iPhone.C1LaunchPad
{
	/// <summary>
	/// Represents the C1LaunchPad control.
	/// </summary>
	[ToolboxData("<{0}:C1LaunchPad runat=server></{0}:C1LaunchPad>")]
	[ToolboxBitmap(typeof(C1LaunchPad), "C1LaunchPad.png")]
	[Designer(typeof(C1.Web.iPhone.Design.C1LaunchPadDesigner))]
	[LicenseProvider(typeof(ProductLicenseProvider))]
	public class C1LaunchPad : C1ThemeableControl, INamingContainer, IC1Serializable, IWebApplicationMasterControl, IPostBackDataHandler, IPostBackEventHandler
	{
		/// <summary>
		/// Serializes the properties marked with Json attributes to and from the hidden client data
		/// field written during Render.
		/// </summary>
		private JsonSerializableHelper _jsonHelper;

		/// <summary>
		/// Initializes a new instance of the <see cref="C1LaunchPad"/> class.
		/// </summary>
		public C1LaunchPad()
									: base(HtmlTextWriterTag.Div)
		{
			// The control passes itself both as the object whose properties are serialized and as
			// the owner that receives client values back.
			_jsonHelper = new JsonSerializableHelper(this, this);
		}

		/// <summary>
		/// Gets the collection of child controls in a <see cref="T:System.Web.UI.Control"/>.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.Web.UI.ControlCollection"/> containing the child controls for this server control.
		/// </returns>
		public override System.Web.UI.ControlCollection Controls
		{
			get
			{
				// Child controls are built on first access, so Controls never returns a collection
				// that skips the pages and toolbar items.
				this.EnsureChildControls();
				return base.Controls;
			}
		}

		private Collection<C1LaunchPage> _pages;

		/// <summary>
		/// Gets the collection of <see cref="C1LaunchPage"/> pages.
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Json(true)]
		[C1Category("Category.Appearance")]
		[Layout(LayoutType.Appearance)]
		public Collection<C1LaunchPage> Pages
		{
			// Created lazily, so a launch pad with no markup pages still returns an empty
			// collection instead of null.
			get
			{
				if (_pages == null)
					_pages = new Collection<C1LaunchPage>();

				return _pages;
			}
		}

		private C1LaunchPadItemCollection _toolbarItems;

		/// <summary>
		/// Gets a value of the C1PadItem collection
		/// that is located at the bottom of the control.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[Json(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[NotifyParentProperty(true)]
		[MergableProperty(false)]
		[C1Description("C1LaunchPad.ToolbarItems")]
		[C1Category("Category.Appearance")]
		[Layout(LayoutType.Appearance)]
		public virtual C1LaunchPadItemCollection ToolbarItems
		{
			get
			{
				if (_toolbarItems == null)
				{
					// The toolbar collection has no page, so null is passed; items added through
					// it still get this control as their launch pad for URL resolution.
					_toolbarItems = new C1LaunchPadItemCollection(this, null);
				}
				return _toolbarItems;
			}
		}

		#region ** embedded style sheets

		/// <summary>
		/// Gets the collection of style-sheets to register for run-time mode.
		/// </summary>
		public override string[] EmbeddedVisualStyles
		{
			get
			{
				return new string[] { "IPhone" };
			}
		}

		#endregion

		#region ** custom functionality properties
		/// <summary>
		/// Gets or sets the selected page index.
		/// </summary>
		[DefaultValue(0)]
		[Layout(LayoutType.Behavior)]
		[C1Description("C1LaunchPad.SelectedPageIndex")]
		[C1Category("Category.Behavior")]
		[Json(true, true, 0)]
		public virtual int SelectedPageIndex
		{
			get
			{
				// An unset index reads as 0, which matches the DefaultValue attribute so the value
				// is not persisted needlessly.
				if (this.ViewState["SelectedPageIndex"] != null)
				{
					return (int)this.ViewState["SelectedPageIndex"];
				}
				return 0;
			}
			set
			{
				// Negative values are clamped to 0. The upper bound is not checked here; rendering
				// skips the page when the index is past the visible pages.
				if (value < 0)
					value = 0;
				//correct index inside
				if (this.SelectedPageIndex != value)
				{
					this.ViewState["SelectedPageIndex"] = value;
					this.OnPropertyChanged("SelectedPageIndex");
				}
			}
		}
		#endregion

		#region **  overriden size properties
		/// <summary>
		/// Gets or sets the Width of this control.
		/// </summary>
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public override System.Web.UI.WebControls.Unit Width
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
		/// Gets or sets the Height of this control.
		/// </summary>
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public override System.Web.UI.WebControls.Unit Height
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

		#region ** runtime events

		/// <summary>
		/// Creates the child controls for the visible pages and the toolbar items.
		/// </summary>
		protected override void CreateChildControls()
		{
			base.CreateChildControls();
			// The base call may have added controls, and clearing keeps a rebuild from stacking
			// duplicates of the pages and toolbar items.
			this.Controls.Clear();

			// Hidden pages are never added as child controls, so they take part in neither
			// rendering nor postback handling.
			List<C1LaunchPage> pages = this.GetVisiblePages();
			for (int i = 0; i < pages.Count; i++)
			{
				Controls.Add(pages[i]);
			}
			if (ToolbarItems.Count > 0)
			{
				// Items past the fourth stay in ToolbarItems but are never added or rendered; for
				// example, with six items only indexes 0 to 3 appear. RenderContents uses the same
				// limit.
				const int maximumVisibleTabCount = 4;
				for (int j = 0; j < Math.Min(ToolbarItems.Count, maximumVisibleTabCount); j++)
				{
					Controls.Add(ToolbarItems[j]);
				}
			}
		}
		#endregion

		#region ** overrides

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			// Script registration and postback hooks only make sense on a live page, so the
			// designer skips them.
			if (!IsDesignMode)
			{
				ThemeHelper.RegisterRunTimeVisualStyle();
				Common.RenderSpecialIPhoneMetas(this, Page);

				CurrentScriptManager.RegisterScriptControl(this);
				if (this.Page != null)
				{
					// Registering for both raise-event and postback-data lets the page call this
					// control's handlers on every postback, even when no field was posted for it.
					this.Page.RegisterRequiresRaiseEvent(this);
					this.Page.RegisterRequiresPostBack(this);
				}
				// Without scripts, the page indicator links put the index into the query string
				// under "<ID>_SelectedPageIndex". Here that value is read back and overrides the
				// stored index.
				string tmpID = this.ID + "_SelectedPageIndex";
				string forcedPageIndex = this.Page.Request.Params[tmpID];

				if (!String.IsNullOrEmpty(forcedPageIndex))
				{
					// Int32.Parse throws on text that is not a number. A negative number is
					// clamped to 0 by the setter.
					int idx = Int32.Parse(forcedPageIndex);
					this.SelectedPageIndex = idx;
				}

			}
		}

		protected override void Render(HtmlTextWriter writer)
		{
			string oldClassName = this.CssClass;
			// The CSS class is replaced only for this render and restored afterwards, so the
			// layout classes are never saved to ViewState or serialized.
			this.CssClass = "C1LaunchPad ui-helper-device-width ui-helper-device-height" + (String.IsNullOrEmpty(oldClassName) ? "" : " " + oldClassName);

			if (IsDesignMode)
			{
				ThemeHelper.RenderDesignTimeVisualStyle(writer);
				// The designer gets a fixed 320x460 pixel preview. At run time the size is cleared
				// so the device-width and device-height classes decide it.
				this.Width = new Unit(320, UnitType.Pixel);
				this.Height = new Unit(460, UnitType.Pixel);
			}
			else
			{
				this.Width = Unit.Empty;
				this.Height = Unit.Empty;
				if (this.Page != null)
				{
					// The JSON data field and the script descriptors are written before the base
					// render, so the client script can find its data when it initializes.
					_jsonHelper.RenderJsonDataField(writer);
					this.CurrentScriptManager.RegisterScriptDescriptors(this);
				}
			}
			base.Render(writer);

			// revert to old state
			this.CssClass = oldClassName;
		}

		/// <summary>
		/// Renders the main contents for the server control into the provided HtmlTextWriter object.
		/// </summary>
		/// <param name="htmlTextWriter">The HtmlTextWriter object that receives the server control content.</param>
		protected override void RenderContents(HtmlTextWriter htmlTextWriter)
		{
			var writer = new HtmlTextWriterWrapper(htmlTextWriter);
			this.EnsureChildControls();
			List<C1LaunchPage> pages = this.GetVisiblePages();
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Strip C1LaunchPageStrip ui-helper-device-width");
			writer.RenderBeginTag(HtmlTextWriterTag.Div);

			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Container");
			if (!C1.Web.iPhone.Common.IsBlackBerryMode)
				writer.AddStyleAttribute(HtmlTextWriterStyle.Width, (480 * pages.Count) + "px");
			writer.RenderBeginTag(HtmlTextWriterTag.Div);
			int currentPage = this.SelectedPageIndex;
			// Without scripts, or in the designer, only the selected page is rendered. Nothing is
			// rendered when the index is at or past the visible page count.
			if (C1.Web.iPhone.Common.IsJavascriptDisabled || base.IsDesignMode)
			{
				C1LaunchPage item = null;
				if (pages.Count > currentPage)
				{
					item = pages[currentPage];
				}
				if (item != null)
				{
					item.RenderControl(writer.writer);
				}
			}
			else
			{
				for (int i = 0; i < pages.Count; i++)
				{
					pages[i].RenderControl(writer.writer);
				}
			}
			writer.RenderEndTag();//Container.

			writer.RenderEndTag();//Strip

			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Pager");
			// Each indicator dot takes 10px, so 5 pages give a 50px pager.
			writer.AddStyleAttribute(HtmlTextWriterStyle.Width, (pages.Count * 10) + "px");
			writer.RenderBeginTag(HtmlTextWriterTag.Div);
			for (int i = 0; i < pages.Count; i++)
			{
				string cssClass = "C1Inactive";
				if (i == currentPage)
					cssClass = "C1Active";
				// With fewer than two pages every dot is hidden, but the dots are still rendered
				// so the layout keeps its shape.
				if (pages.Count < 2)
					writer.AddStyleAttribute(HtmlTextWriterStyle.Visibility, "hidden");
				writer.AddAttribute(HtmlTextWriterAttribute.Class, cssClass);
				if (C1.Web.iPhone.Common.IsJavascriptDisabled)
				{
					// Without scripts, each dot becomes a link that sends the page index back to
					// the server in the query string; OnPreRender reads it.
					writer.AddAttribute(HtmlTextWriterAttribute.Href, "?" + this.ID + "_SelectedPageIndex=" + i);
					writer.RenderBeginTag(HtmlTextWriterTag.A);
				}
				else
				{
					writer.RenderBeginTag(HtmlTextWriterTag.Div);
				}
				writer.RenderEndTag();
			}
			writer.RenderEndTag();

			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Fav ui-helper-device-width");
			writer.RenderBeginTag(HtmlTextWriterTag.Div);

			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Strip ui-helper-device-width");
			writer.RenderBeginTag(HtmlTextWriterTag.Div);

			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Container");
			writer.RenderBeginTag(HtmlTextWriterTag.Div);

			// The same four-item limit applies as in CreateChildControls, so the rendered items
			// match the child controls.
			const int maximumVisibleTabCount = 4;
			for (int j = 0; j < Math.Min(ToolbarItems.Count, maximumVisibleTabCount); j++)
			{
				ToolbarItems[j].RenderControl(writer.writer);
			}
			writer.RenderEndTag();//Container

			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1ThumbCaption");
			writer.RenderBeginTag(HtmlTextWriterTag.Div);// C1ThumbCaption
			writer.RenderEndTag(); //C1ThumbCaption
			writer.RenderEndTag();//Strip

			writer.RenderEndTag();
		}

		private List<C1LaunchPage> GetVisiblePages()
		{
			List<C1LaunchPage> res = new List<C1LaunchPage>();
			// Page order is kept, and SelectedPageIndex counts positions in this filtered list,
			// not in Pages.
			for (int i = 0; i < this.Pages.Count; i++)
			{
				if (this.Pages[i].Visible)
				{
					res.Add(this.Pages[i]);
				}
			}
			return res;
		}

		/// <summary>
		/// Saves the current LaunchPad layout to an Xml file.
		/// </summary>
		/// <remarks>Layout serialization is used to save the LaunchPad properties to an Xml file.
		/// This file can be modified by a designer tool and loaded back to the LaunchPad control to update its appearance.
		/// <para><see cref="LoadLayout(string,LayoutType)"/>.</para></remarks>
		/// <param name="filename">File path the layout should be saved into.</param>
		public void SaveLayout(string filename)
		{
			C1LaunchPadSerializer ser = new C1LaunchPadSerializer(this);
			ser.SaveLayout(filename);
		}

		/// <summary>
		/// Saves the current LaunchPad layout to a stream.
		/// </summary>
		/// <remarks>Layout serialization is used to save the LaunchPad properties to an Xml stream.
		/// This stream can be modified by a designer tool and loaded back to the LaunchPad control to update its appearance.
		/// <para><see cref="LoadLayout(System.IO.Stream, LayoutType)"/>.</para></remarks>
		/// <param name="stream">The stream to save the layout into.</param>
		public void SaveLayout(Stream stream)
		{
			C1LaunchPadSerializer ser = new C1LaunchPadSerializer(this);
			ser.SaveLayout(stream);
		}

		/// <summary>
		/// Loads layout from an Xml file.
		/// </summary>
		/// <remarks>
		/// <para>Layout serialization is used to load the saved LaunchPad properties from an Xml file.
		/// The file should contain properties for the C1LaunchPad control and for all the child C1PadItem controls.</para>
		/// <para>When the layout is loaded, all the current properties are reset to the loaded values.</para>
		/// <para></para>
		/// </remarks>
		/// <param name="filename">File path the layout should be loaded from. For Items that are not in the file, properties are not reset (see LoadLayout(string, LayoutType...).</param>
		public void LoadLayout(string filename)
		{
			LoadLayout(filename, LayoutType.All);
		}

		/// <summary>
		/// Loads layout from a stream.
		/// </summary>
		/// <remarks>
		/// <para>Layout serialization is used to load the saved LaunchPad properties from an Xml stream.
		/// The stream should contain properties for the C1LaunchPad control and for all the child C1PadItem controls.</para>
		/// <para>When the layout is loaded, all the current properties are reset to the loaded values.</para>
		/// <para></para>
		/// </remarks>
		/// <param name="stream">The stream to load the layout from. For Items that are not in the file, properties are not reset (see LoadLayout(string, LayoutType...).</param>
		public void LoadLayout(Stream stream)
		{
			LoadLayout(stream, LayoutType.All);
		}

		/// <summary>
		/// Loads layout from an Xml file, optionally specifying required layout types.
		/// </summary>
		/// <remarks>
		/// <para>Layout serialization is used to load the saved LaunchPad properties from an Xml file.
		/// The file should contain properties for the C1LaunchPad control and for all the child C1PadItem controls.</para>
		/// <para>When the layout is loaded, all the current properties are reset to the loaded values.</para>
		/// <para></para>
		/// </remarks>
		/// <param name="filename">File path the layout should be loaded from.</param>
		/// <param name="layoutTypes">Layout categories to be loaded (see <see cref="LayoutAttribute"/>).</param>
		public void LoadLayout(string filename, LayoutType layoutTypes)
		{
			C1LaunchPadSerializer ser = new C1LaunchPadSerializer(this);
			ser.LoadLayout(filename, layoutTypes);
		}

		/// <summary>
		/// Loads layout from a stream, optionally specifying required layout types.
		/// </summary>
		/// <remarks>
		/// <para>Layout serialization is used to load the saved LaunchPad properties from a stream.
		/// The stream should contain properties for the C1LaunchPad control and for all the child C1PadItem controls.</para>
		/// <para>When the layout is loaded, all the current properties are reset to the loaded values.</para>
		/// <para></para>
		/// </remarks>
		/// <param name="stream">The stream to load the layout from.</param>
		/// <param name="layoutTypes">Layout categories to be loaded (see <see cref="LayoutAttribute"/>).</param>
		public void LoadLayout(Stream stream, LayoutType layoutTypes)
		{
			C1LaunchPadSerializer ser = new C1LaunchPadSerializer(this);
			ser.LoadLayout(stream, layoutTypes);
		}

		#endregion

		#region ** script management

		protected override List<ScriptDescriptor> GetScriptDescriptors()
		{
			List<ScriptDescriptor> descriptors = new List<ScriptDescriptor>();

			// The client type name must match the type defined in C1LaunchPadClient.js, or the
			// client component will not be created.
			ScriptControlDescriptor descriptor = new ScriptControlDescriptor("C1.Web.iPhone.C1LaunchPad.C1LaunchPad", this.ClientID);
			descriptors.Add(descriptor);

			return (descriptors);
		}

		protected override List<ScriptReference> GetScriptReferences()
		{
			List<ScriptReference> scriptReferences = base.GetScriptReferences();

			scriptReferences.AddRange(GetControlScriptReferences());

			return (scriptReferences);
		}

		public static List<ScriptReference> GetControlScriptReferences()
		{
			List<ScriptReference> scriptReferences = new List<ScriptReference>();

			scriptReferences.AddRange(FrameworkStringConstants.GetPSReferences());
			// The framework scripts are added first so the control script's dependencies are
			// already loaded.
			string scriptRef = @"C1.Web.iPhone.C1LaunchPad.Resources.C1LaunchPadClient.js";
			// The script is loaded as an embedded resource from the named assembly.
			ScriptReference script = new ScriptReference(scriptRef, FrameworkStringConstants.FRAMEWORK_ASSEMBLY_NAME);
			// The script signals when it has loaded, which the AJAX script loader needs for
			// scripts fetched in sequence.
			script.NotifyScriptLoaded = true;
			scriptReferences.Add(script);

			return (scriptReferences);
		}

		#endregion

		#region ** localization
		protected override string ResourceNameFormat
		{
			get
			{
				// The placeholders are filled by the base class when it builds resource names for
				// visual styles.
				return "C1.Web.iPhone.{0}.VisualStyles.{1}.{2}";
			}
		}
		#endregion

		#region ** resource management
		/// <summary>
		/// Gets or sets a value indicating the image referenced for the Apple TouchIcon.
		/// </summary>
		/// <remarks>
		/// <para>Use the same/similar image you provide for Favicon (<see cref="P:C1.Web.iPhone.C1Page.Favicon"/>)</para>
		/// <para></para>
		/// </remarks>
		/// <value>The icon image placed into iPhone home screen.</value>
		[DefaultValue("cres:HomeScreenIcon.png")]
		[Layout(LayoutType.Misc)]
		[UrlProperty]
		[Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[C1Description("C1LaunchPad.HomeScreenImageUrl")]
		[C1Category("Category.WebApplication")]
		public virtual string HomeScreenImageUrl
		{
			get
			{
				if (this.ViewState["HomeScreenImageUrl"] != null)
				{
					return (string)this.ViewState["HomeScreenImageUrl"];
				}
				// A "cres:" prefix marks an embedded resource path, resolved through the URL
				// resolution service below.
				return "cres:HomeScreenIcon.png";
			}
			set
			{
				if (this.HomeScreenImageUrl != value)
				{
					this.ViewState["HomeScreenImageUrl"] = value;
					this.OnPropertyChanged("HomeScreenImageUrl");
				}
			}
		}

		[Layout(LayoutType.Misc)]
		[Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue("cres:StartupImage.png")]
		[UrlProperty]
		[C1Description("C1LaunchPad.StartupImageUrl")]
		[C1Category("Category.WebApplication")]
		public virtual string StartupImageUrl
		{
			get
			{
				if (this.ViewState["StartupImageUrl"] != null)
				{
					return (string)this.ViewState["StartupImageUrl"];
				}
				return "cres:StartupImage.png";
			}
			set
			{
				if (this.StartupImageUrl != value)
				{
					this.ViewState["StartupImageUrl"] = value;
					this.OnPropertyChanged("StartupImageUrl");
				}
			}
		}
		/// <summary>
		/// Indicates whether the application is capable of running in full screen mode.
		/// </summary>
		/// <remarks>
		/// <para>Native iPhone applications are full screen by default. When you set up your web page to use as application home/start page
		/// (see <see cref="HomeScreenImageUrl"/> and <see cref="StartupImageUrl"/>), you can make this application
		/// to leave the iPhone Safari location/tool bars.</para> 
		/// <para>Set this <b>FullScreen</b> to <b>true</b> to indicate that the application is capable of
		/// running in full screen and to stop using iPhone-specific location/tool bars.</para> 
		/// <para>Use <see cref="StatusBarStyle"/> to set the style of the iPhone status bar above the application.</para> 
		/// <para></para>
		/// </remarks>
		[C1Description("C1LaunchPad.FullScreenCapable")]
		[C1Category("Category.WebApplication")]
		[DefaultValue(false)]
		[Layout(LayoutType.Misc)]
		public virtual bool FullScreenCapable
		{
			get
			{
				// Unset reads as false, which matches the DefaultValue.
				return this.ViewState["FullScreenCapable"] != null && (bool)this.ViewState["FullScreenCapable"];
			}
			set
			{
				if (this.FullScreenCapable != value)
				{
					this.ViewState["FullScreenCapable"] = value;
					this.OnPropertyChanged("FullScreenCapable");
				}
			}
		}

		/// <summary>
		/// Gets or sets the appearance of the status bar of a full-screen capable application.
		/// </summary>
		/// <remarks>The AppleMobile Status Bar Style meta tag for a full screen capable application.
		/// Valid values are Standard (the default), Black or BlackTranslucent.</remarks>
		[Layout(LayoutType.Misc)]
		[C1Description("C1LaunchPad.StatusBarStyle")]
		[DefaultValue(C1.Web.iPhone.StatusBarStyle.Standard)]
		[Json(true, true, C1.Web.iPhone.StatusBarStyle.Standard)]
		[C1Category("Category.WebApplication")]
		public StatusBarStyle StatusBarStyle
		{
			get
			{
				if (this.ViewState["StatusBarStyle"] != null)
				{
					return (StatusBarStyle)this.ViewState["StatusBarStyle"];
				}
				return C1.Web.iPhone.StatusBarStyle.Standard;
			}
			set
			{
				if (this.StatusBarStyle != value)
				{
					this.ViewState["StatusBarStyle"] = value;
					this.OnPropertyChanged("StatusBarStyle");
				}
			}
		}
		#endregion

		#region ** json serialization overrides

		protected override void LoadPropertyFromClientData(string propertyName, object value)
		{
			base.LoadPropertyFromClientData(propertyName, value);

			switch (propertyName)
			{
				case "SelectedPageIndex":
					// The client sends the index back after the user swipes; it goes through the
					// setter, so negative values are clamped.
					this.SelectedPageIndex = (int)value;
					break;
			}
		}
		#endregion

        #region IUrlResolutionService Members

        string IUrlResolutionService.ResolveClientUrl(string relativeUrl)
        {
            // URL resolution goes through Common so "cres:" and app-relative paths resolve the
            // same way for the control and its items.
            return this.Resolve(relativeUrl);
        }

        internal string Resolve(string url)
        {
            return Common.GetPlatformResourceUrl(this, this.Page, url);
        }

		#endregion
	}
}
