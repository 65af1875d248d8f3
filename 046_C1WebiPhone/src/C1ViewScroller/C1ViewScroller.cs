#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Drawing;
using System.Drawing.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI.Design;
using System.Web.Security;
using System.Xml;

using C1.Web.iPhone;
using C1.Web.iPhone.Design;

#endregion

namespace C1.Web.iPhone.C1ViewScroller
{
	/// <summary>
	/// Represents an C1ViewScroller control allowing quick scroll to a section of a page.
	/// </summary>
	[ToolboxData("<{0}:C1ViewScroller runat=\"server\"><Items><{0}:C1ScrollerItem runat=\"server\" ImageUrl=\"res:search_icon.png\" /><{0}:C1ScrollerItem runat=\"server\" Text=\"A\" /><{0}:C1ScrollerItem runat=\"server\" TopOffset=\"-45\" Text=\"B\" /><{0}:C1ScrollerItem runat=\"server\" TopOffset=\"-90\" Text=\"C\" /><{0}:C1ScrollerItem runat=\"server\" TopOffset=\"-135\" Text=\"D\" /><{0}:C1ScrollerItem runat=\"server\" TopOffset=\"-180\" Text=\"E\" /><{0}:C1ScrollerItem runat=\"server\" TopOffset=\"-225\" Text=\"F\" /></Items></{0}:C1ViewScroller>")]
	[Designer(typeof(C1ViewScrollerDesigner))]
	[ToolboxBitmapAttribute(typeof(C1ViewScroller), "C1ViewScroller.png")]
	[Localizable(true)]
	[LicenseProvider(typeof(ProductLicenseProvider))]
	public class C1ViewScroller : C1ThemeableControl, IPostBackDataHandler, IPostBackEventHandler, IUrlResolutionService, IC1Serializable
	{
		#region ** fields

		private C1ScrollerItemsCollection _items;

		#endregion ** fields

		#region ** Constructor

		/// <summary>
		/// Create a new instance of the <see cref="C1ViewScroller"/> class.
		/// </summary>
		public C1ViewScroller()
			: base(HtmlTextWriterTag.Div)
		{
			// The collection is created once here and is given this control as its owner. Items
			// never returns null.
			_items = new C1ScrollerItemsCollection(this);
		}

		#endregion ** Constructor

		#region ** Behavior properties

		/// <summary>
		/// Gets or sets a value indicating whether the C1ViewScroller is displayed.
		/// </summary>
		[C1Description("C1ViewScroller.DisplayVisible")]
		[DefaultValue(true)]
		[Json(true, true, true)]
		public virtual bool DisplayVisible
		{
			get
			{
				// A missing entry reads as true, so the control is shown until DisplayVisible is
				// set to false.
				return ViewState["DisplayVisible"] == null || (bool)ViewState["DisplayVisible"];
			}
			set
			{
				// The value is compared first, so setting the current value neither writes
				// ViewState nor raises OnPropertyChanged.
				if (DisplayVisible != value)
				{
					ViewState["DisplayVisible"] = value;
					OnPropertyChanged("DisplayVisible");
				}
			}
		}

		#endregion ** Behavior properties

		#region ** Object Model

		#region ** Items

		/// <summary>
		/// Returns a collection of C1ScrollerItem items.
		/// </summary>
		[C1Description("C1ViewScroller.Items")]
		[C1Category("Category.Appearance")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[Layout(LayoutType.Appearance)]
		[NotifyParentProperty(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[System.ComponentModel.MergableProperty(false)]
		public C1ScrollerItemsCollection Items
		{
			get
			{
				return this._items;
			}
		}

		#endregion ** Items

		#region ** ScrollTargetId

		/// <summary>
		/// This required property specifies the ClientID of the element that C1ViewScroller should scroll to.
		/// </summary>
		[NotifyParentProperty(true)]
		[C1Description("C1ViewScroller.ScrollTargetId")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[C1Category("Category.Appearance")]
		public string ScrollTargetId
		{
			get
			{
				if (ViewState["ScrollTargetId"] != null)
				{
					// If the value was set to null, the check above fails and "" is returned, so
					// this getter never returns null.
					return (string)ViewState["ScrollTargetId"];
				}
				return "";
			}
			set
			{
				ViewState["ScrollTargetId"] = value;
			}
		}

		/// <summary>
		/// The client id the ScrollTargetId property was set to. This property is only used internally.
		/// </summary>
		[Json(true, true, "")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string ResolvedScrollTargetId
		{
			get
			{
				// An empty ScrollTargetId short-circuits here, so no page-tree search runs and the
				// client receives "".
				if (ScrollTargetId == "")
				{
					return "";
				}
				return GetClientId(ScrollTargetId);
			}
		}

		#endregion ** ScrollTargetId

		#region ** ScrollMode

		/// <summary>
		/// This property is used to determined how C1ViewScroller should scroll when an item is touched,
		/// it can be set to 'Top' or 'None'. 'None' mode enables page scrolling while 'Top' mode will
		/// scroll the element referenced in ScrollTargetId to the top of the page.
		/// </summary>
		[NotifyParentProperty(true)]
		[C1Description("C1ViewScroller.ScrollMode")]
		[Json(true)]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[C1Category("Category.Behavior")]
		[LayoutAttribute(LayoutType.Behavior)]
		[DefaultValue(ScrollMode.Top)]
		public virtual ScrollMode ScrollMode
		{
			get
			{
				if (ViewState["ScrollMode"] != null)
				{
					return (ScrollMode)ViewState["ScrollMode"];
				}
				return ScrollMode.Top;
			}
			set
			{
				// As with DisplayVisible, only a real change is stored and announced. Top, Right
				// and Left have no such check and never raise OnPropertyChanged.
				if (ScrollMode != value)
				{
					ViewState["ScrollMode"] = value;
					OnPropertyChanged("ScrollMode");
				}
			}
		}

		#endregion ** ScrollMode

		#region ** Top

		/// <summary>
		/// Gets or sets the distance of the C1ViewScroller from the top of the page.
		/// </summary>
		[C1Description("C1ViewScroller.Top")]
		[Json(true)]
		[C1Category("Category.Layout")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[NotifyParentProperty(true)]
		[LayoutAttribute(LayoutType.Sizes)]
		[DefaultValue(typeof(Unit), "5px")]
		public virtual Unit Top
		{
			get
			{
				if (ViewState["Top"] != null)
				{
					return (Unit)ViewState["Top"];
				}
				return Unit.Pixel(5);
			}
			set
			{
				ViewState["Top"] = value;
			}
		}

		#endregion ** Top

		#region ** Right

		/// <summary>
		/// Gets or sets the distance of the C1ViewScroller from the right of the page.
		/// </summary>
		[C1Description("C1ViewScroller.Right")]
		[Json(true)]
		[C1Category("Category.Layout")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[NotifyParentProperty(true)]
		[LayoutAttribute(LayoutType.Sizes)]
		[DefaultValue(typeof(Unit), "4px")]
		public virtual Unit Right
		{
			get
			{
				if (ViewState["Right"] != null)
				{
					return (Unit)ViewState["Right"];
				}
				return Unit.Pixel(4);
			}
			set
			{
				ViewState["Right"] = value;
			}
		}

		#endregion ** Right

		#region ** Left

		/// <summary>
		/// Gets or sets the distance of the C1ViewScroller from the left of the page.
		/// </summary>
		[C1Description("C1ViewScroller.Left")]
		[Json(true)]
		[C1Category("Category.Layout")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[NotifyParentProperty(true)]
		[LayoutAttribute(LayoutType.Sizes)]
		[DefaultValue(typeof(Unit), "")]
		public virtual Unit Left
		{
			get
			{
				if (ViewState["Left"] != null)
				{
					return (Unit)ViewState["Left"];
				}
				return Unit.Empty;
			}
			set
			{
				ViewState["Left"] = value;
			}
		}

		/// <summary>
		/// Override the Height property.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override Unit Height
		{
			// Height is only hidden from the designer and property grid; it still reads and writes
			// the base value.
			get
			{
				return base.Height;
			}
			set
			{
				base.Height = value;
			}
		}

		#endregion ** Left

		#endregion // ** Object Model.

		#region ** Client-Server coupling

		/// <summary>
		/// Registers the C1ViewScroller instance with the specified <see cref="ScriptManager"/> control.
		/// </summary>
		/// <param name="e">
		/// The <see cref="EventArgs"/> object that contains the event data.
		/// </param>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (!IsDesignMode)
			{
				this.RegisterRunTimeVisualStyleInternal();
				CurrentScriptManager.RegisterScriptControl<C1ViewScroller>(this);
				if (!IsDesignMode && this.Page != null)
				{
					// Registering for postback means this control's postback data handling is
					// called on each postback, even when no form field carries its name.
					this.Page.RegisterRequiresRaiseEvent(this);
					this.Page.RegisterRequiresPostBack(this);
				}
			}
		}

		/// <summary>
		/// Adds the positioning and display style attributes of the C1ViewScroller control
		/// to the provided <see cref="HtmlTextWriter"/> object.
		/// </summary>
		/// <param name="writer">
		/// The <see cref="HtmlTextWriter"/> object that receives the C1ViewScroller control content.
		/// </param>
		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			// The control is hidden only at runtime, so the designer still draws it when
			// DisplayVisible is false.
			if (!DisplayVisible && !IsDesignMode)
			{
				writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
			}

			// Top and Right default to 5px and 4px, so they are always emitted unless they are
			// explicitly set to Unit.Empty.
			if (Top != Unit.Empty)
			{
				writer.AddStyleAttribute(HtmlTextWriterStyle.Top, Top.ToString());
			}

			if (Right != Unit.Empty)
			{
				writer.AddStyleAttribute("right", Right.ToString());
			}

			// Left defaults to Unit.Empty and is therefore omitted unless set. Setting both Left
			// and Right emits both styles.
			if (Left != Unit.Empty)
			{
				writer.AddStyleAttribute(HtmlTextWriterStyle.Left, Left.ToString());
			} 
			// The base attributes are added after the position styles written above.
			base.AddAttributesToRender(writer);
		}

		/// <summary>
		/// Renders the contents of the C1ViewScroller control to the specified writer. This method is normally not used,
		/// unless implementing extensibility for C1ViewScroller control.
		/// </summary>
		/// <param name="writer">
		/// The <see cref="HtmlTextWriter"/> that represents the output stream to render HTML content on the client.
		/// </param>
		protected override void Render(HtmlTextWriter writer)
		{
			if (!IsDesignMode)
			{
				// Script descriptors and the JSON data field are emitted only at runtime, matching
				// the ScriptManager registration done in OnPreRender.
				CurrentScriptManager.RegisterScriptDescriptors(this);
				JsonSerializationHelper.RenderJsonDataField(writer);
			}
			// DetermineCssClass is called again here so that, when CssClass is set, the theme
			// classes get a leading space. For example, CssClass "box" with VisualStyle "X"
			// renders as "box C1ViewScroller C1ViewScroller_X".
			string cssClass = this.DetermineCssClass();
			string orgCssClass = this.CssClass;
			if (orgCssClass != String.Empty)
			{
				cssClass = " " + DetermineCssClass();
			}
			// The combined class is set only for this render and restored right after. This keeps
			// the theme classes from piling up in CssClass and being saved into ViewState on every
			// request.
			this.CssClass = orgCssClass + cssClass;
			base.Render(writer);
			// Restoring the caller's value is required even though the markup has already been
			// written. Without it, the next render would prepend the theme classes a second time.
			this.CssClass = orgCssClass;
		}

		/// <summary>
		/// Override this method if you derived from C1ViewScroller.
		/// </summary>
		/// <param name="writer">Output stream.</param>
		protected override void RenderContents(HtmlTextWriter writer)
		{
			//Render the header
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Header");
			writer.RenderBeginTag(HtmlTextWriterTag.Div);

			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Outer");
			writer.RenderBeginTag(HtmlTextWriterTag.Div);

			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Inner");
			writer.RenderBeginTag(HtmlTextWriterTag.Div);

			// These three end tags close C1Inner, C1Outer and C1Header in that order. The count
			// must match the three begin tags above.
			writer.RenderEndTag();
			writer.RenderEndTag();
			writer.RenderEndTag();
			//End header

			//Render the body
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1ScrollerItemsContainer");
			writer.RenderBeginTag(HtmlTextWriterTag.Div);

			C1ScrollerItemsCollection items = this.Items;
			// Items render in collection order inside the container. An empty collection still
			// renders the container div, with the header and footer around it.
			foreach (C1ScrollerItem item in items)
			{
				item.RenderControl(writer);
			}

			writer.RenderEndTag();
			//End body

			//Render the footer
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Footer");
			writer.RenderBeginTag(HtmlTextWriterTag.Div);
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Outer");
			writer.RenderBeginTag(HtmlTextWriterTag.Div);
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Inner");
			writer.RenderBeginTag(HtmlTextWriterTag.Div);

			// These end tags close the footer's inner, outer and footer divs.
			writer.RenderEndTag();
			writer.RenderEndTag();
			writer.RenderEndTag();
			//End footer

			if (IsDesignMode)
			{
				// The design-time styles are written inside the control's own div, after the
				// footer.
				RenderDesignTimeVisualStyleInternal(writer);
			}
		}

		/// <summary>
		/// Override this method if you derived from C1ViewScroller.
		/// </summary>
		/// <param name="writer">Output stream.</param>
		protected virtual void RenderDesignTimeVisualStyleInternal(HtmlTextWriter writer)
		{
			ThemeHelper.RenderDesignTimeVisualStyle(writer);
		}

		/// <summary>
		/// Override this method if you derived from C1ViewScroller.
		/// </summary>
		protected virtual void RegisterRunTimeVisualStyleInternal()
		{
			ThemeHelper.RegisterRunTimeVisualStyle();
		}

		/// <summary>
		/// Constructs the CSS class values.
		/// </summary>
		protected virtual string DetermineCssClass()
		{
			// The result always holds two classes: the base class and one built from VisualStyle.
			string cssClass = "C1ViewScroller C1ViewScroller_" + base.VisualStyle;

			return cssClass;
		}

		/// <summary>
		/// Returns the collection of <see cref="ScriptDescriptor"/> objects that represent ECMAScript (JavaScript)
		/// client components.
		/// </summary>
		/// <returns>
		/// An IEnumerable collection of <see cref="ScriptDescriptor"/> objects.
		/// </returns>
		protected override List<ScriptDescriptor> GetScriptDescriptors()
		{
			List<ScriptDescriptor> descriptor = base.GetScriptDescriptors();
			// The client type name must match the type defined in C1ViewScrollerClient.js.
			ScriptControlDescriptor scriptDescriptor = new ScriptControlDescriptor("C1.Web.iPhone.C1ViewScroller.C1ViewScroller", this.ClientID);

			descriptor.Add(scriptDescriptor);
			return descriptor;
		}

		/// <summary>
		/// Returns a collection of <see cref="ScriptReference"/> objects that define script resources
		/// that the control requires.
		/// </summary>
		/// <returns>
		/// An IEnumerable collection of <see cref="ScriptReference"/> objects.
		/// </returns>
		protected override List<ScriptReference> GetScriptReferences()
		{
			List<ScriptReference> scripts = base.GetScriptReferences();
			scripts.AddRange(GetControlScriptReferences());
			return scripts;
		}

		/// <summary>
		/// Returns a collection of <see cref="ScriptReference"/> objects that define script resources
		/// that the control requires.
		/// </summary>
		/// <returns>
		/// An IEnumerable collection of <see cref="ScriptReference"/> objects.
		/// </returns>
		public static List<ScriptReference> GetControlScriptReferences()
		{
			List<ScriptReference> scripts = new List<ScriptReference>();
			// The framework references are added first, so they come before the control's own
			// script in the list.
			scripts.AddRange(FrameworkStringConstants.GetPSReferences());

			ScriptReference scriptRef = new ScriptReference("C1.Web.iPhone.C1ViewScroller.Resources.C1ViewScrollerClient.js",
				"C1.Web.iPhone.4");
			scripts.Add(scriptRef);
			return scripts;
		}

		#region IUrlResolutionService Members

		string IUrlResolutionService.ResolveClientUrl(string relativeUrl)
		{
			return this.ResolveClientUrl(relativeUrl);
		}
		#endregion IUrlResolutionService Members

		#region ** ResolveClientUrl

		/// <summary>
		/// Enumerates through the individual descriptor objects that are passed in and converts each URL property
		/// to URL relative to virtual app root path.
		/// </summary>
		/// <param name="relativeUrl">Url to resolve.</param>
		/// <returns>Url converted to virtual url.</returns>
		internal string ResolveClientUrl(string relativeUrl)
		{
			return Common.GetPlatformResourceUrl(this, this.Page, relativeUrl);
		}

		#endregion ** ResolveClientUrl

		#region ** RaisePostBackDataChangedEvent

		/// <summary>
		/// When overridden in a derived class, processes post-back data for a server control.
		/// </summary>
		/// <param name="propertyName">A string that specifies the property name.</param>
		/// <param name="value">The value sent by the client.</param>
		protected override void LoadPropertyFromClientData(string propertyName, object value)
		{
		}

		/// <summary>
		/// When overridden in a derived class, processes post-back data for a server control.
		/// </summary>
		/// <param name="eventName">A string that specifies the client event name.</param>
		/// <returns>Return always false.</returns>
		protected override bool LoadEventFromClientData(string eventName)
		{
			// No client event is recognized, so RaiseLoadedEvents has nothing to raise.
			return false;
		}

		/// <summary>
		/// When overridden in a derived class, raises changed events in a consistent order, if postback data 
		/// identifies one or more change events.
		/// </summary>
		protected override void RaiseLoadedEvents()
		{
		}

		#endregion ** RaisePostBackDataChangedEvent

		#endregion ** Client-Server coupling

		#region ** Layout serializing

		/// <summary>
		/// Serializes the control's properties to layout.xml file.
		/// </summary>
		/// <param name="filename">Xml filename.</param>
		public void SaveLayout(string filename)
		{
			C1ViewScrollerSerializer serializer = new C1ViewScrollerSerializer(this);
			serializer.SaveLayout(filename);
		}

		/// <summary>
		/// Serializes the control's properties to specified stream.
		/// </summary>
		/// <param name="stream">A stream to save the layout to.</param>
		public void SaveLayout(Stream stream)
		{
			C1ViewScrollerSerializer serializer = new C1ViewScrollerSerializer(this);
			serializer.SaveLayout(stream);
		}

		/// <summary>
		/// Deserializes layout from specified file, overriding all of the current control settings.
		/// </summary>
		/// <remarks>The layout file must be generated by C1ViewScroller control <see cref="SaveLayout(string)"/> method.</remarks>
		/// <param name="filename">Xml layout filename.</param>
		public void LoadLayout(string filename)
		{
			// Loading from a file without a filter restores every layout category.
			LoadLayout(filename, LayoutType.All);
		}

		/// <summary>
		/// Deserializes layout from specified stream, overriding all of the current control settings.
		/// </summary>
		/// <remarks>The layout file must be generated by C1ViewScroller control <see cref="SaveLayout(string)"/> method.</remarks>
		/// <param name="stream">A stream that represents an XML layout of the control.</param>
		public void LoadLayout(Stream stream)
		{
			// Loading from a stream without a filter likewise restores every layout category.
			LoadLayout(stream, LayoutType.All);
		}

		/// <summary>
		/// Deserializes layout from specified file, overriding all of the current control settings.
		/// </summary>
		/// <remarks>The layout file must be generated by C1ViewScroller control <see cref="SaveLayout(string)"/> method.</remarks>
		/// <param name="filename">A string that represents a filename to load the layout from.</param>
		/// <param name="layoutTypes">A bitwise combination of the enumeration values that specify what type of properties to deserialize.</param>
		public void LoadLayout(string filename, LayoutType layoutTypes)
		{
			C1ViewScrollerSerializer serializer = new C1ViewScrollerSerializer(this);
			serializer.LoadLayout(filename, layoutTypes);
		}

		/// <summary>
		/// Deserializes layout from specified stream, overriding all of the current control settings.
		/// </summary>
		/// <remarks>The layout file must be generated by C1ViewScroller control <see cref="SaveLayout(string)"/> method.</remarks>
		/// <param name="stream">A stream that represents an XML layout of the control.</param>
		/// <param name="layoutTypes">A bitwise combination of the enumeration values that specify what type of properties to deserialize.</param>
		public void LoadLayout(Stream stream, LayoutType layoutTypes)
		{
			C1ViewScrollerSerializer serializer = new C1ViewScrollerSerializer(this);
			serializer.LoadLayout(stream, layoutTypes);
		}

		#endregion ** Layout serializing

		#region ** Helpers
		/// <summary>
		/// If no control has the given ID, the string is returned unchanged. This lets
		/// ScrollTargetId hold a plain client element id as well as a server ID.
		/// </summary>
		private string GetClientId(string clientID)
		{
			// At design time the value is passed through as typed, without walking the page tree.
			if (this.IsDesignMode)
			{
				return clientID;
			}
			// The search always starts from the page root, not from this control's naming
			// container. It needs a non-null Page.
			ControlCollection collection = this.Page.Controls;
			Control control = this.FindControl(collection, clientID);
			if (control != null)
			{
				clientID = control.ClientID;
			}

			return clientID;
		}

		/// <summary>
		/// This is a depth-first search on the server ID, in page order, and the first match wins.
		/// If two controls share an ID in different naming containers, the one that appears earlier
		/// in the tree is used.
		/// </summary>
		internal Control FindControl(ControlCollection controls, string id)
		{
			if (controls != null)
			{
				for (int i = 0; i < controls.Count; i++)
				{
					Control c = controls[i];
					// Only the server ID is compared here, not ClientID. A value that matches no
					// server ID falls through and is handled by the caller.
					if (c.ID == id)
					{
						return c;
					}
					// Both branches recurse into the child Controls collection, so user controls
					// are searched the same way as any other container.
					if (c is UserControl)
					{
						c = FindControl(((UserControl)c).Controls, id);
					}
					else
					{
						c = FindControl(c.Controls, id);
					}
					if (c != null)
					{
						return c;
					}
				}
			}
			return null;
		}
		#endregion
	}
}
