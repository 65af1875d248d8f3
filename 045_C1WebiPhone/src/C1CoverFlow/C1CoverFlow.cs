/*
 * Builds a server-rendered cover-flow strip for ASP.NET pages: a C1CoverFlow div holds a
 * collection of C1Cover children, each drawn as a front face (template content, title, image and a
 * reflection) and a back face, placed side by side and rotated by a shared angle. The flow control
 * stores its sizes, angle and client handler names in view state. Covers read the owner's
 * CoverWidth, CoverHeight and FlowAngle while rendering, so a cover must get an owner through
 * C1CoverCollection before it renders. C1CoverFlowSerializer saves and loads layouts and routes
 * collection changes back through that collection. C1ResourceLoader looks up localized strings,
 * first in the web application's global resources and then in an embedded resource set; the two
 * attribute classes only carry the values set on properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using C1.Web.iPhone.C1CoverFlow;
using C1.Web.iPhone.Design;
using C1.Web.iPhone.Localization;

namespace C1.Web.iPhone.C1CoverFlow
{
	/// <summary>
	/// ParseChildren(true) maps nested markup elements to properties such as Covers rather than
	/// turning them into child controls directly; CreateChildControls then adds the covers itself.
	/// </summary>
	[ToolboxBitmap(typeof(C1CoverFlow), "C1CoverFlow.png"), ToolboxData("<{0}:C1CoverFlow runat=\"server\"></{0}:C1CoverFlow>"), Designer(typeof(C1CoverFlowDesigner)), ParseChildren(true), Localizable(true), LicenseProvider(typeof(RuntimeLicenseProvider))]
	public class C1CoverFlow : C1ThemeableControl, IPostBackDataHandler, IPostBackEventHandler, IUrlResolutionService, IC1Serializable
	{
		/// <summary>
		/// Backing field that Covers fills lazily; it stays null until the first read.
		/// </summary>
		private C1CoverCollection internalCovers;

		public C1CoverFlow()
			: base(HtmlTextWriterTag.Div)
		{
		}

		[PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), RefreshProperties(RefreshProperties.All), Browsable(false), MergableProperty(false), C1Category("Category.Appearance"), NotifyParentProperty(true), C1Description("C1CoverFlow.Covers"), LayoutAttribute(LayoutType.Appearance)]
		public virtual C1CoverCollection Covers
		{
			get
			{
				// Created on first access with this control as owner, so every cover inserted
				// through the collection gets SetOwner and can read the shared sizes and angle.
				if (this.internalCovers == null)
				{
					this.internalCovers = new C1CoverCollection(this);
				}
				return this.internalCovers;
			}
		}

		/// <summary>
		/// Angle in degrees that each cover puts into rotateY when transforms are supported; the
		/// default 70 renders as rotateY(70deg). The value lives in view state, and 70 is returned
		/// while it is unset.
		/// </summary>
		[C1Description("C1CoverFlow.FlowAngle"), DefaultValue(70), C1Category("Category.Appearance"), NotifyParentProperty(true), Localizable(true), RefreshProperties(RefreshProperties.All), Json(true, true, 70), Bindable(true)]
		public int FlowAngle
		{
			get
			{
				if (this.ViewState["FlowAngle"] != null)
				{
					return (int)this.ViewState["FlowAngle"];
				}
				return 70;
			}
			set
			{
				// Comparing with the current value first leaves view state and OnPropertyChanged
				// untouched when the same value is assigned. No range check is made here, unlike
				// the size properties.
				if (this.FlowAngle != value)
				{
					this.ViewState["FlowAngle"] = value;
					this.OnPropertyChanged("FlowAngle");
				}
			}
		}

		public override string[] EmbeddedVisualStyles
		{
			get
			{
				// A new array is returned on each read, so a caller can change it without
				// affecting later reads.
				return new string[] { "IPhone" };
			}
		}

		[LayoutAttribute(LayoutType.Appearance), Json(true, true, true), C1Description("C1CoverFlow.DisplayVisible"), DefaultValue(true), C1Category("Category.Appearance")]
		public bool DisplayVisible
		{
			get
			{
				// Unset view state means visible; only an explicit false hides the control,
				// through DetermineIsHidden.
				return this.ViewState["DisplayVisible"] == null || (bool)this.ViewState["DisplayVisible"];
			}
			set
			{
				if (value != this.DisplayVisible)
				{
					this.ViewState["DisplayVisible"] = value;
					this.OnPropertyChanged("DisplayVisible");
				}
			}
		}

		/// <summary>
		/// Width of each cover in pixels, default 150. It sizes every cover, spaces the covers
		/// (cover N starts at N times this width) and centres the container by half of it.
		/// </summary>
		[Browsable(false), LayoutAttribute(LayoutType.Behavior), C1Description("C1CoverFlow.CoverWidth", "The width of the cover in pixels."), C1Category("Category.Behavior"), DefaultValue(150), Json(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int CoverWidth
		{
			get
			{
				if (this.ViewState["CoverWidth"] != null)
				{
					return (int)this.ViewState["CoverWidth"];
				}
				return 150;
			}
			set
			{
				// The equality check runs before validation, so assigning the current value again
				// never throws. Zero is accepted, and any negative value raises an HttpException
				// with a localized message that names the property.
				if (this.CoverWidth != value)
				{
					if (value < 0)
					{
						throw new HttpException(string.Format(Strings.LocalizationResources("Format_NegativeValuesForThePropertyAreNotAllowed"), "CoverWidth"));
					}
					this.ViewState["CoverWidth"] = value;
					this.OnPropertyChanged("CoverWidth");
				}
			}
		}

		/// <summary>
		/// Height of each cover in pixels, default 170; half of it, rounded, becomes the
		/// container's negative top margin.
		/// </summary>
		[DefaultValue(170), Browsable(false), LayoutAttribute(LayoutType.Behavior), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Json(true), C1Description("C1CoverFlow.CoverHeight", "The height of the cover in pixels."), C1Category("Category.Behavior")]
		public int CoverHeight
		{
			get
			{
				if (this.ViewState["CoverHeight"] != null)
				{
					return (int)this.ViewState["CoverHeight"];
				}
				return 170;
			}
			set
			{
				if (this.CoverHeight != value)
				{
					if (value < 0)
					{
						throw new HttpException(string.Format(Strings.LocalizationResources("Format_NegativeValuesForThePropertyAreNotAllowed"), "CoverHeight"));
					}
					this.ViewState["CoverHeight"] = value;
					this.OnPropertyChanged("CoverHeight");
				}
			}
		}

		[Json(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public string BlankImageUrl
		{
			get
			{
				// Resolved on every read through the overridable resolver; covers fall back to it
				// when their ImageUrl is empty.
				return this.ResolveClientUrlInternal("res:blank_image.png");
			}
		}

		/// <summary>
		/// Hidden from the designer and editors; the value still passes straight through to the
		/// base control.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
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

		[EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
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

		/// <summary>
		/// Client handler text, empty by default; ClientSideHandlerArgs records "cover" as its
		/// argument list.
		/// </summary>
		[C1Category("Category.ClientSideEvents"), DefaultValue(""), ClientSideHandlerArgs("cover"), LayoutAttribute(LayoutType.Behavior), Json(true, true, ""), C1Description("C1CoverFlow.OnClientBeforeOpenCover", "Fires on client side before open cover."), Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(UITypeEditor))]
		public string OnClientBeforeOpenCover
		{
			get
			{
				if (this.ViewState["OnClientBeforeOpenCover"] != null)
				{
					return (string)this.ViewState["OnClientBeforeOpenCover"];
				}
				return "";
			}
			set
			{
				if (this.OnClientBeforeOpenCover != value)
				{
					this.ViewState["OnClientBeforeOpenCover"] = value;
					this.OnPropertyChanged("OnClientBeforeOpenCover");
				}
			}
		}

		[DefaultValue(""), C1Description("C1CoverFlow.OnClientBeforeCloseCover", "Fires on client side before close cover."), LayoutAttribute(LayoutType.Behavior), ClientSideHandlerArgs("cover"), C1Category("Category.ClientSideEvents"), Json(true, true, ""), Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(UITypeEditor))]
		public string OnClientBeforeCloseCover
		{
			get
			{
				if (this.ViewState["OnClientBeforeCloseCover"] != null)
				{
					return (string)this.ViewState["OnClientBeforeCloseCover"];
				}
				return "";
			}
			set
			{
				if (this.OnClientBeforeCloseCover != value)
				{
					this.ViewState["OnClientBeforeCloseCover"] = value;
					this.OnPropertyChanged("OnClientBeforeCloseCover");
				}
			}
		}

		/// <summary>
		/// Rebuilds the child list from Covers each time child controls are created. Clearing first
		/// keeps covers from being added twice. Each cover is added to the tree before its own
		/// child creation is forced.
		/// </summary>
		protected override void CreateChildControls()
		{
			Controls.Clear();
			for (Int32 i = 0; i < this.Covers.Count; i++)
			{
				Controls.Add(this.Covers[i]);
				this.Covers[i].CreateChildControlsInternalCovers();
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			// Runtime setup only: in design mode no scripts or styles are registered. The two Page
			// registrations ask the page to pass postback data and a postback event to this
			// control on the next request, through its IPostBackDataHandler and
			// IPostBackEventHandler members.
			base.OnPreRender(e);
			if (!this.IsDesignMode)
			{
				Common.RegisterFrameworkScriptFile(this, this.Page);
				this.RegisterRunTimeVisualStyleInternal();
				CurrentScriptManager.RegisterScriptControl(this);
				if (!this.IsDesignMode && this.Page != null)
				{
					this.Page.RegisterRequiresRaiseEvent(this);
					this.Page.RegisterRequiresPostBack(this);
				}
			}
		}

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			// display:none is queued before the base attributes, so it lands in the outer div's
			// style attribute together with any other styles.
			if (this.DetermineIsHidden())
			{
				writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
			}
			base.AddAttributesToRender(writer);
		}

		protected override void Render(HtmlTextWriter writer)
		{
			// Makes sure the covers exist even if nothing called EnsureChildControls earlier.
			// Design mode draws the design-time style; at runtime the script descriptors and the
			// JSON data field are written ahead of the div.
			EnsureChildControls();
			if (this.IsDesignMode)
			{
				this.RenderDesignTimeVisualStyleInternal(writer);
			}
			if (!this.IsDesignMode)
			{
				CurrentScriptManager.RegisterScriptDescriptors(this);
				JsonSerializationHelper.RenderJsonDataField(writer);
			}
			// Composes the class list: with CssClass "a" and VisualStyle "IPhone" the div gets "a
			// C1CoverFlow C1CoverFlow_IPhone ui-helper-device-width ui-helper-device-height"; with
			// an empty CssClass no leading space is added. The user's value is put back after
			// rendering, so the composed string does not stay in the property.
			string cssClass = DetermineCssClass();
			string cssClass2 = CssClass;
			if (cssClass2 != string.Empty)
			{
				cssClass = " " + cssClass;
			}
			CssClass = cssClass2 + cssClass + " ui-helper-device-width ui-helper-device-height";
			base.Render(writer);
			CssClass = cssClass2;
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			// Centres the inner container with negative offsets of half a cover: width 150 gives
			// left -75px and height 170 gives margin-top -85px. Math.Round uses banker's rounding,
			// so width 151 (75.5) and width 153 (76.5) both give -76px.
			writer.AddStyleAttribute(HtmlTextWriterStyle.Left, (-Math.Round((Double)this.CoverWidth / 2)) + "px");
			writer.AddStyleAttribute(HtmlTextWriterStyle.MarginTop, (-Math.Round((Double)this.CoverHeight / 2)) + "px");
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1CoversContainer");
			writer.RenderBeginTag(HtmlTextWriterTag.Div);
			// Covers render in collection order inside the container, and each cover works out its
			// own position from its Index.
			for (Int32 i = 0; i < this.Covers.Count; i++)
			{
				this.Covers[i].RenderControl(writer);
			}
			writer.RenderEndTag();
		}

		protected virtual void RenderDesignTimeVisualStyleInternal(HtmlTextWriter writer)
		{
			ThemeHelper.RenderDesignTimeVisualStyle(writer);
		}

		protected virtual void RegisterRunTimeVisualStyleInternal()
		{
			ThemeHelper.RegisterRunTimeVisualStyle();
		}

		/// <summary>
		/// Design mode never hides the control, so it stays visible in the designer; otherwise the
		/// control is hidden exactly when DisplayVisible is false.
		/// </summary>
		protected virtual bool DetermineIsHidden()
		{
			if (this.IsDesignMode)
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
		/// For example, VisualStyle "IPhone" yields "C1CoverFlow C1CoverFlow_IPhone".
		/// </summary>
		protected virtual string DetermineCssClass()
		{
			String text = "C1CoverFlow";
			text = text + " C1CoverFlow_" + this.VisualStyle;
			return text;
		}

		/// <summary>
		/// The explicit interface member forwards to the virtual method, so a subclass that
		/// overrides it changes both this interface and BlankImageUrl.
		/// </summary>
		String IUrlResolutionService.ResolveClientUrl(String relativeUrl)
		{
			return ResolveClientUrlInternal(relativeUrl);
		}

		protected virtual String ResolveClientUrlInternal(String relativeUrl)
		{
			return Common.ResolveClientUrl(this, Page, relativeUrl);
		}

		protected override string ResourceNameFormat
		{
			get
			{
				return "C1.Web.iPhone.{0}.VisualStyles.{1}.{2}";
			}
		}

		/// <summary>
		/// A single descriptor ties the client-side type name to this control's ClientID; no
		/// properties are added to it here.
		/// </summary>
		protected override List<ScriptDescriptor> GetScriptDescriptors()
		{
			List<ScriptDescriptor> list = new List<ScriptDescriptor>();
			ScriptControlDescriptor item = new ScriptControlDescriptor("C1.Web.iPhone.C1CoverFlow.C1CoverFlow", ClientID);
			list.Add(item);
			return list;
		}

		protected override List<ScriptReference> GetScriptReferences()
		{
			List<ScriptReference> list = base.GetScriptReferences();
			list.AddRange(GetControlScriptReferences());
			return list;
		}

		/// <summary>
		/// Static, so the list can be built without an instance. The core references come first,
		/// followed by the cover-flow client script embedded in the named assembly, which is
		/// flagged to notify when it has loaded.
		/// </summary>
		public static List<ScriptReference> GetControlScriptReferences()
		{
			List<ScriptReference> list = new List<ScriptReference>();
			list.AddRange(FrameworkStringConstants.CoreScriptReferenceses());
			string text = "C1.Web.iPhone.C1CoverFlow.Resources.C1CoverFlowClient.js";
			ScriptReference item = new ScriptReference(text, "C1.Web.iPhone.3");
			item.NotifyScriptLoaded = true;
			list.Add(item);
			return list;
		}

		protected override void LoadPropertyFromClientData(string propertyName, object value)
		{
		}

		protected override bool LoadEventFromClientData(string eventName)
		{
			return false;
		}

		protected override void RaiseLoadedEvents()
		{
		}

		/// <summary>
		/// Each save or load builds a fresh serializer, with this control as both the object to
		/// serialize and the owner.
		/// </summary>
		public void SaveLayout(String filename)
		{
			C1CoverFlowSerializer c1JsonSerializer = new C1CoverFlowSerializer(this, this);
			c1JsonSerializer.SaveLayout(filename);
		}

		public void SaveLayout(Stream stream)
		{
			C1CoverFlowSerializer c1JsonSerializer = new C1CoverFlowSerializer(this, this);
			c1JsonSerializer.SaveLayout(stream);
		}

		/// <summary>
		/// The overloads without a layoutTypes argument pass LayoutType.All.
		/// </summary>
		public void LoadLayout(String filename)
		{
			this.LoadLayout(filename, LayoutType.All);
		}

		public void LoadLayout(Stream stream)
		{
			this.LoadLayout(stream, LayoutType.All);
		}

		public void LoadLayout(String filename, LayoutType layoutTypes)
		{
			C1CoverFlowSerializer c1JsonSerializer = new C1CoverFlowSerializer(this, this);
			c1JsonSerializer.LoadLayout(filename, layoutTypes);
		}

		public void LoadLayout(Stream stream, LayoutType layoutTypes)
		{
			C1CoverFlowSerializer c1JsonSerializer = new C1CoverFlowSerializer(this, this);
			c1JsonSerializer.LoadLayout(stream, layoutTypes);
		}

		protected override void OnInit(EventArgs e)
		{
			// Child controls are created right after Init, so the covers and their template panels
			// are in the tree before view state and postback data are loaded.
			base.OnInit(e);
			EnsureChildControls();
		}
	}
}

namespace C1.Web.iPhone.C1CoverFlow
{
	/// <summary>
	/// Hidden from the toolbox; a cover is meant to live in a C1CoverFlow's Covers collection, and
	/// its rendering reads sizes and the angle from that owner.
	/// </summary>
	[ToolboxItem(false)]
	public class C1Cover : IPhoneElement, IC1OwnerControl
	{
		// Methods
		public C1Cover()
			: base(HtmlTextWriterTag.Div)
		{
		}

		public C1Cover(String imageUrl, String text)
			: base(HtmlTextWriterTag.Div)
		{
			// Stores both values in view state, the same as setting ImageUrl and Text.
			this.ImageUrl = imageUrl;
			this.Text = text;
		}

		internal void SetOwner(C1CoverFlow owner)
		{
			// Called by C1CoverCollection.Insert; the owner drives Index, Width and Height and the
			// values Render reads.
			this.ownerControl = owner;
		}

		IComponent IC1OwnerControl.GetOwner()
		{
			return this.ownerControl;
		}

		internal void CreateChildControlsInternalCovers()
		{
			// Lets the owning flow force this cover's child creation from its own
			// CreateChildControls, because EnsureChildControls is protected.
			EnsureChildControls();
		}

		// Properties
		[LayoutAttribute(LayoutType.Behavior), DefaultValue(true), C1Description("C1Cover.AllowOpen")]
		public bool AllowOpen
		{
			get
			{
				// Defaults to true when unset; Render writes it as an allowopen attribute with the
				// value "true" or "false".
				return this.ViewState["AllowOpen"] == null || (bool)this.ViewState["AllowOpen"];
			}
			set
			{
				this.ViewState["AllowOpen"] = value;
			}
		}

		/// <summary>
		/// Instantiated into the front panel by CreateChildControls; setting it after the child
		/// controls exist has no effect until they are built again.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Bindable(false), Browsable(false), PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(ContentPanel)), TemplateInstance(TemplateInstance.Single), C1Description("C1Cover.FrontCoverContent"), LayoutAttribute(LayoutType.Appearance)]
		public ITemplate FrontCoverContent
		{
			get
			{
				return this.frontCoverContent;
			}
			set
			{
				this.frontCoverContent = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Bindable(false), Browsable(false), C1Description("C1Cover.BackCoverContent"), PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(ContentPanel)), TemplateInstance(TemplateInstance.Single), LayoutAttribute(LayoutType.Appearance)]
		public ITemplate BackCoverContent
		{
			get
			{
				return this.backCoverContent;
			}
			set
			{
				this.backCoverContent = value;
			}
		}

		[RefreshProperties(RefreshProperties.All), NotifyParentProperty(true), Localizable(true), DefaultValue(""), Bindable(true), C1Category("Category.Appearance"), C1Description("C1Cover.Text", "The text that will be shown in a front of the cover."), LayoutAttribute(LayoutType.Appearance)]
		public string Text
		{
			get
			{
				// Missing view state yields an empty string, never null.
				String text = (String)this.ViewState["Text"];
				if (text != null)
				{
					return text;
				}
				return String.Empty;
			}
			set
			{
				this.ViewState["Text"] = value;
			}
		}

		[Localizable(true), RefreshProperties(RefreshProperties.All), C1Description("C1Cover.BackCoverText", "The back text that will be shown on a back of the cover."), DefaultValue(""), Bindable(true), C1Category("Category.Appearance"), NotifyParentProperty(true), LayoutAttribute(LayoutType.Appearance)]
		public string BackCoverText
		{
			get
			{
				// When this is empty, RenderContents uses Text as the back title.
				String text = (String)this.ViewState["BackCoverText"];
				if (text != null)
				{
					return text;
				}
				return String.Empty;
			}
			set
			{
				this.ViewState["BackCoverText"] = value;
			}
		}

		/// <summary>
		/// Position in the owner's Covers, or -1 when there is no owner. It is found by IndexOf on
		/// every read, so it shifts when earlier covers are inserted or removed.
		/// </summary>
		public int Index
		{
			get
			{
				if ((this.ownerControl != null))
				{
					return this.ownerControl.Covers.IndexOf(this);
				}
				return -1;
			}
		}

		[System.Web.UI.UrlProperty, Editor(typeof(ImageUrlEditor), typeof(UITypeEditor)), C1Category("Category.Appearance"), C1Description("C1Cover.ImageUrl"), Json(true, true, ""), LayoutAttribute(LayoutType.Appearance), DefaultValue("")]
		public string ImageUrl
		{
			get
			{
				// An empty value makes RenderContents fall back to the owner's BlankImageUrl.
				if (this.ViewState["ImageUrl"] != null)
				{
					return (string)this.ViewState["ImageUrl"];
				}
				return "";
			}
			set
			{
				this.ViewState["ImageUrl"] = value;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never)]
		public override Unit Width
		{
			get
			{
				// The size follows the owner's cover size, and fixed pixel values are returned
				// without an owner. The setter discards what is assigned, so the size cannot be
				// set per cover.
				if ((this.ownerControl == null))
				{
					return Unit.Pixel(150);
				}
				else
				{
					return Unit.Pixel(this.ownerControl.CoverWidth);
				}
			}
			set
			{
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public override Unit Height
		{
			get
			{
				// Follows the same rule as Width.
				if ((this.ownerControl == null))
				{
					return Unit.Pixel(225);
				}
				else
				{
					return Unit.Pixel(this.ownerControl.CoverHeight);
				}
			}
			set
			{
			}
		}

		private ContentPanel FrontPanel
		{
			get
			{
				// Created on first use and then kept, so rebuilding the child controls reuses the
				// same panel instance.
				if ((this.frontPanel == null))
				{
					this.frontPanel = new ContentPanel();
				}
				return this.frontPanel;
			}
		}

		private ContentPanel BackPanel
		{
			get
			{
				if ((this.backPanel == null))
				{
					this.backPanel = new ContentPanel();
				}
				return this.backPanel;
			}
		}

		// Methods
		protected override void CreateChildControls()
		{
			Controls.Clear();
			// Panel IDs depend on Index: the third cover gets FrontPanel2 and BackPanel2, and a
			// cover without an owner gets FrontPanel-1. Templates are instantiated only when set,
			// but both panels are always added.
			this.FrontPanel.ID = ("FrontPanel" + this.Index);
			this.FrontPanel.CssClass = "C1FrontCoverContent";
			if ((this.frontCoverContent != null))
			{
				this.frontCoverContent.InstantiateIn(FrontPanel);
			}
			this.BackPanel.ID = ("BackPanel" + this.Index);
			this.BackPanel.CssClass = "C1BackCoverContent";
			if ((this.backCoverContent != null))
			{
				this.backCoverContent.InstantiateIn(BackPanel);
			}
			Controls.Add(this.FrontPanel);
			Controls.Add(this.BackPanel);
		}

		protected override void Render(HtmlTextWriter writer)
		{
			EnsureChildControls();
			// Class list: "C1Cover", then the user's class, then " C1Disabled" when Enabled is
			// false, as in "C1Cover big C1Disabled". The user's value is restored after
			// base.Render.
			String className = CssClass;
			String cssClass = "C1Cover";
			if (!String.IsNullOrEmpty(className))
			{
				cssClass += " ";
				cssClass += className;
			}
			if (!Enabled)
			{
				cssClass += " C1Disabled";
			}
			CssClass = cssClass;
			// Size and position come from the owner, so the owner has to be set before rendering.
			writer.AddStyleAttribute(HtmlTextWriterStyle.Width, ownerControl.CoverWidth + "px");
			writer.AddStyleAttribute(HtmlTextWriterStyle.Height, ownerControl.CoverHeight + "px");
			Int32 coverWidth = ownerControl.CoverWidth;
			// Covers are laid out in a row by index. With width 150, cover 2 sits at 300px and
			// renders as translateX(300px) rotateY(70deg) when transforms are supported, or as
			// left:300px with no rotation otherwise.
			Int32 left = coverWidth * this.Index;
			if ((Common.IsWebKitTransformsSupported == true))
			{
				writer.AddStyleAttribute("-webkit-transform", "translateX(" + left + "px) rotateY(" + this.ownerControl.FlowAngle + "deg)");
			}
			else
			{
				writer.AddStyleAttribute(HtmlTextWriterStyle.Left, left + "px");
			}
			writer.AddAttribute("allowopen", (AllowOpen == true) ? "true" : "false");
			base.Render(writer);
			CssClass = className;
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			// Front face: the template panel, the HTML-encoded title, then the image with class
			// C1Image.
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Front");
			writer.RenderBeginTag(HtmlTextWriterTag.Div);
			if ((this.frontPanel != null))
			{
				this.frontPanel.RenderControl(writer);
			}
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1FrontTitleNode");
			writer.RenderBeginTag(HtmlTextWriterTag.Span);
			writer.Write(HttpUtility.HtmlEncode(Text));
			writer.RenderEndTag();
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Image");
			// An empty ImageUrl falls back to the blank image; the chosen URL is resolved once and
			// reused for the reflection and the back image.
			String url = ImageUrl;
			if (String.IsNullOrEmpty(url))
			{
				url = ownerControl.BlankImageUrl;
			}
			String s = ownerControl.ResolveClientUrl(url);
			writer.AddAttribute(HtmlTextWriterAttribute.Src, s);
			writer.RenderBeginTag(HtmlTextWriterTag.Img);
			writer.RenderEndTag();
			// The reflection is a canvas when WebKit is reported enabled; otherwise it is an img
			// of the same picture with a flip and alpha filter style. The first RenderEndTag below
			// closes this element and the second closes the front div.
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Canvas");
			if ((Common.IsWebKitEnabled == true))
			{
				writer.RenderBeginTag("canvas");
			}
			else
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Src, s);
				writer.AddStyleAttribute("filter", "flipv progid:DXImageTransform.Microsoft.Alpha(opacity=50, style=1, finishOpacity=0, startx=0, starty=0, finishx=0, finishy=50)");
				writer.AddStyleAttribute("background-position", "left bottom");
				writer.RenderBeginTag(HtmlTextWriterTag.Img);
			}
			writer.RenderEndTag();
			writer.RenderEndTag();
			// Without WebKit the back face is still rendered, but hidden with display:none.
			if ((Common.IsWebKitEnabled == false))
			{
				writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
			}
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Back");
			writer.RenderBeginTag(HtmlTextWriterTag.Div);
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1BackHeader");
			writer.RenderBeginTag(HtmlTextWriterTag.Div);
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1BackTitleNode");
			writer.RenderBeginTag(HtmlTextWriterTag.Span);
			// The back title uses BackCoverText, or Text when BackCoverText is empty.
			writer.Write(HttpUtility.HtmlEncode((BackCoverText == "")
				? Text
				: BackCoverText));
			writer.RenderEndTag();
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1BackImage");
			writer.AddAttribute(HtmlTextWriterAttribute.Src, s);
			writer.RenderBeginTag(HtmlTextWriterTag.Img);
			writer.RenderEndTag();
			writer.RenderEndTag();
			// The back panel follows the back header inside the back div.
			if ((this.backPanel != null))
			{
				this.backPanel.RenderControl(writer);
			}
			writer.RenderEndTag();
		}

		// Fields
		private C1CoverFlow ownerControl;

		/// <summary>
		/// Built lazily by FrontPanel and BackPanel; RenderContents checks these fields directly,
		/// so a panel that was never created is simply not drawn.
		/// </summary>
		private ContentPanel frontPanel;

		private ContentPanel backPanel;

		/// <summary>
		/// Templates set from markup; null leaves the matching panel empty.
		/// </summary>
		private ITemplate frontCoverContent;

		private ITemplate backCoverContent;
	}
}

namespace C1.Web.iPhone.C1CoverFlow
{
	/// <summary>
	/// Typed collection of covers owned by one C1CoverFlow; additions through Add go via Insert, so
	/// each added cover gets its owner.
	/// </summary>
	public class C1CoverCollection : C1ObservableItemCollection<C1CoverFlow, C1Cover>, IJsonEmptiable
	{
		public C1CoverCollection(C1CoverFlow owner)
			: base(owner)
		{
		}

		// Methods
		public void Clear()
		{
			this.ClearItems();
		}

		public void Add(C1Cover child)
		{
			// Null covers are ignored without an error; anything else is appended at Count.
			if (child != null)
			{
				this.Insert(Count, child);
			}
		}

		public void Insert(int index, C1Cover child)
		{
			// The child must not be null, because SetOwner is called on it before insertion. When
			// the collection is empty the index argument is ignored and the cover goes in at
			// position 0.
			child.SetOwner(Owner);
			if (Count == 0)
			{
				this.InsertItem(0, child);
			}
			else
			{
				this.InsertItem(index, child);
			}
		}

		public void Remove(C1Cover child)
		{
			// Looks the cover up with IndexOf, then removes it at that position.
			this.RemoveAt(this.IndexOf(child));
		}

		public void RemoveAt(int index)
		{
			this.RemoveItem(index);
		}

		// Properties
		public bool IsEmpty
		{
			get
			{
				// True when Count is zero; this is the emptiness check of the IJsonEmptiable
				// contract.
				return (Count <= 0);
			}
		}
	}
}

namespace C1.Web.iPhone.C1CoverFlow
{
	/// <summary>
	/// Layout serializer for C1CoverFlow and its covers; it overrides only how items are added and
	/// cleared.
	/// </summary>
	public class C1CoverFlowSerializer : C1BaseSerializer<C1CoverFlow, C1Cover, C1CoverFlow>
	{
		public C1CoverFlowSerializer(Object objectToSerialize, C1CoverFlow ownerCoverFlow)
			: base(objectToSerialize, ownerCoverFlow)
		{
		}

		protected override bool OnAddItem(Object collection, Object item)
		{
			// Cover collections are filled through their own Add, so loaded covers get their
			// owner, and the method returns true once handled. Any other collection is left to the
			// base class.
			if ((collection is C1CoverCollection))
			{
				((C1CoverCollection)(collection)).Add(((C1Cover)(item)));
				return true;
			}
			return base.OnAddItem(collection, item);
		}

		protected override bool OnClearItems(Object collection)
		{
			// Clears cover collections directly and reports them as handled; other collections go
			// to the base class.
			if ((collection is C1CoverCollection))
			{
				((C1CoverCollection)(collection)).Clear();
				return true;
			}
			return base.OnClearItems(collection);
		}
	}
}

namespace C1.Web.iPhone.Localization
{
	/// <summary>
	/// Resolves localized strings in two steps: first the web application's global resource class
	/// named after the last segment of the base name, then the assembly's embedded resources.
	/// </summary>
	public class C1ResourceLoader
	{
		public C1ResourceLoader()
		{
			this.resourceBaseName = "C1.Web.iPhone.Localization.Resources.C1iPhone";
			this.assemblyInfo = Assembly.GetExecutingAssembly();
			this.Initialize();
		}

		public C1ResourceLoader(String baseName, Assembly assembly)
		{
			this.resourceBaseName = baseName;
			this.assemblyInfo = assembly;
			this.Initialize();
		}

		private void Initialize()
		{
			// The class key is the text after the last dot:
			// "C1.Web.iPhone.Localization.Resources.C1iPhone" gives ".C1iPhone", which is trimmed
			// to "C1iPhone". A base name with no dot makes Substring(-1) throw, so the name must
			// contain one.
			this.resLoader3 = new C1ResourceLoader.Loader3(resourceBaseName.Substring(resourceBaseName.LastIndexOf('.')).TrimStart(new char[] { '.' }));
			this.resLoader2 = new C1ResourceLoader.Loader2(resourceBaseName, assemblyInfo);
		}

		public String GetString(String resourceKey)
		{
			return this.GetString(resourceKey, System.Globalization.CultureInfo.CurrentUICulture);
		}

		public String GetString(String resourceKey, System.Globalization.CultureInfo culture)
		{
			// Global resources take priority; the embedded set is consulted only when the first
			// lookup returns null.
			String result = this.resLoader3.GetString(resourceKey, culture);
			if (result == null)
			{
				result = this.resLoader2.GetString(resourceKey, culture);
			}
			return result;
		}

		public static C1ResourceLoader GetResourceLoader(String baseName, Assembly assembly)
		{
			return new C1ResourceLoader(baseName, assembly);
		}

		#region Support structures

		private interface IInnerResourceLoader
		{
			String GetString(String resourceKey, System.Globalization.CultureInfo culture);
		}

		private class Loader2 : C1ResourceLoader.IInnerResourceLoader
		{
			public Loader2(String baseName, Assembly asm)
			{
				this.rm = new System.Resources.ResourceManager(baseName, asm);
				// IgnoreCase lets keys match whatever their letter case.
				this.rm.IgnoreCase = true;
			}

			public String GetString(String resourceKey, System.Globalization.CultureInfo culture)
			{
				System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
				System.Threading.Thread.CurrentThread.CurrentCulture = culture;
				return this.rm.GetString(resourceKey, culture);
			}

			private System.Resources.ResourceManager rm;
		}

		private class Loader3 : C1ResourceLoader.IInnerResourceLoader
		{
			public Loader3(String classKey)
			{
				this.classKey = classKey;
			}

			public String GetString(String resourceKey, System.Globalization.CultureInfo culture)
			{
				String result = null;
				// The cache key is the class key plus the culture name: "C1iPhone" with "en-US"
				// gives "C1iPhoneen-US". A null culture uses the current UI culture.
				String key = (culture == null) ? System.Globalization.CultureInfo.CurrentUICulture.Name : culture.Name;

				// A stored "no" marks a class key and culture whose global lookup threw before;
				// such calls return null at once and leave the lookup to Loader2.
				object val = C1ResourceLoader.allResources[this.classKey + key];
				if (val is String)
				{
					if ((String)val == "no")
					{
						return result;
					}
				}

				try
				{
					// The cast assumes the global resource, when present, is a string.
					result = (String)System.Web.HttpContext.GetGlobalResourceObject(this.classKey, resourceKey, culture);
				}
				catch
				{
					// Any exception marks this class key and culture as failed in the shared
					// static table, so later calls for them skip the lookup.
					C1ResourceLoader.allResources[this.classKey + key] = "no";
				}

				return result;
			}

			private String classKey;
		}

		#endregion

		#region fields
		private C1ResourceLoader.IInnerResourceLoader resLoader3;
		private C1ResourceLoader.IInnerResourceLoader resLoader2;
		private readonly String resourceBaseName;
		private readonly Assembly assemblyInfo;
		#endregion

		#region static fields
		/// <summary>
		/// Shared by every loader instance and keyed by class key plus culture name; only failure
		/// markers are stored in it.
		/// </summary>
		private static readonly System.Collections.Hashtable allResources = new System.Collections.Hashtable();
		#endregion
	}
}

namespace C1.Web.iPhone
{
	/// <summary>
	/// Carries the argument-list text for a client handler property, such as "cover" on the client
	/// open and close handlers.
	/// </summary>
	public class ClientSideHandlerArgsAttribute : Attribute
	{
		public ClientSideHandlerArgsAttribute(String args)
		{
			arguments = args;
		}

		public String Arguments
		{
			get
			{
				return arguments;
			}
		}
		private String arguments;
	}
}

namespace C1.Web.iPhone
{
	public class JsonAttribute : Attribute
	{
		/// <summary>
		/// Stores three values that the properties below return. The three-argument form on
		/// FlowAngle, Json(true, true, 70), pairs the two flags with the property's default value.
		/// </summary>
		public JsonAttribute(bool isSerializableToJson, bool skipIfEmpty, object emptyValue)
		{
			isSerializable = isSerializableToJson;
			skipIsEmpty = skipIfEmpty;
			this.emptyValue = emptyValue;

		}

		/// <summary>
		/// Leaves skip-if-empty false and the empty value null.
		/// </summary>
		public JsonAttribute(bool isSerializableToJson)
			: this(isSerializableToJson, false, null)
		{

		}

		public bool IsSerializableToJson
		{
			get { return isSerializable; }
		}

		public bool IsSkipIfEmpty
		{
			get { return skipIsEmpty; }
		}

		public object EmptyValue
		{
			get { return emptyValue; }
		}

		private bool isSerializable;
		private bool skipIsEmpty;
		private object emptyValue;
	}
}
