using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.Design;
using System.Web.Script.Serialization;
using System.Web.UI.Design.WebControls;
using System.Drawing.Design;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI.HtmlControls;
using System.Web.UI.Adapters;
using System.Security.Permissions;

namespace C1.Web.iPhone.C1Button
{
	/// <summary>
	/// A button control rendered with the iPhone visual style.
	/// </summary>
	[Localizable(true)]
	[LicenseProvider(typeof(C1.Web.iPhone.ProductLicenseProvider)), ParseChildren(true), DefaultEvent("Click"), ToolboxBitmap(typeof(C1Button), "C1Button.png"), Designer(typeof(C1.Web.iPhone.Design.C1ButtonDesigner)), ToolboxData("<{0}:C1Button runat=\"server\" Text=\"Button\"></{0}:C1Button>"), PersistChildren(false)]
	public class C1Button : C1ThemeableControl, IPostBackDataHandler, IPostBackEventHandler, IUrlResolutionService
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="C1Button"/> class.
		/// </summary>
		public C1Button() : base(HtmlTextWriterTag.Div)
		{

		}
		/// <summary>
		/// Initializes a new instance of the <see cref="C1Button"/> class.
		/// </summary>
		/// <param name="settings">The settings.</param>
		public C1Button(C1ButtonSettings settings)
			: this()
		{
			// The settings object is dereferenced directly, so a null argument throws before any
			// property is set; the Text setter turns a null Text into an empty string.
			this.Text = settings.Text;
			this.ButtonType = settings.ButtonType;
			this.NavigateUrl = settings.NavigateUrl;
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="C1Button"/> class.
		/// </summary>
		/// <param name="text">The text.</param>
		public C1Button(string text)
			: this()
		{
			this.Text = text;

		}
		/// <summary>
		/// Initializes a new instance of the <see cref="C1Button"/> class.
		/// </summary>
		/// <param name="buttonType">Type of the button.</param>
		public C1Button(C1ButtonType buttonType)
			: this()
		{
			this.ButtonType = buttonType;
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="C1Button"/> class.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="buttonType">Type of the button.</param>
		public C1Button(string text, C1ButtonType buttonType)
			: this()
		{
			this.Text = text;
			this.ButtonType = buttonType;
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="C1Button"/> class.
		/// </summary>
		/// <param name="buttonType">Type of the button.</param>
		/// <param name="text">The text.</param>
		/// <param name="navigateUrl">The URL to link to when the <see cref="C1Button"/> is clicked.</param>
		public C1Button(string text, C1ButtonType buttonType, string navigateUrl)
			: this()
		{
			this.Text = text;
			this.ButtonType = buttonType;
			this.NavigateUrl = navigateUrl;
		}

		#region C1Button Ctrl properties
		/// <summary>
		/// Gets or sets a value indicating whether <see cref="C1Button"/> is displayed.
		/// <para>If value is '<c>true</c>', the control is displayed. Otherwise, the control is hidden.</para>
		/// </summary>
		[DefaultValue(true), C1Description("C1Button.DisplayVisible"), Json(true, true, true)]
		public virtual bool DisplayVisible
		{
			get
			{
				// A missing ViewState entry counts as visible, so the button shows unless
				// DisplayVisible was explicitly set to false.
				return (ViewState["DisplayVisible"] == null || (bool)ViewState["DisplayVisible"]);
			}
			set
			{
				// Comparing against the current value first keeps ViewState and the change
				// notification untouched when the value is reassigned unchanged.
				if (this.DisplayVisible != value)
				{
					ViewState["DisplayVisible"] = value;
					OnPropertyChanged("DisplayVisible");
				}
			}
		}

		/// <summary>
		/// Client action when click the button.
		/// </summary>
		[C1Category("Category.ClientSideEvents")]
		[DefaultValue("")]
		[Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(System.Drawing.Design.UITypeEditor))]
		[Bindable(false)]
		[Layout(LayoutType.Behavior), ClientSideHandlerArgs("button, cancelArgs")]
		[Json(true, true, "")]
		[C1Description("C1Button.OnClientClick")]
		public string OnClientClick
		{
			get
			{
				if (ViewState["OnClientClick"] == null)
				{
					return string.Empty;
				}
				else
				{
					return (string)ViewState["OnClientClick"];
				}
			}
			set
			{
				// Unlike the other setters, this one raises no property-changed notification, so a
				// change here is only persisted in ViewState.
				if (OnClientClick != value)
				{
					ViewState["OnClientClick"] = value;
				}
			}
		}

		/// <summary>
		/// The URL of image to display in the <see cref="C1Button"/>.
		/// </summary>
		[Json(true)]
		[Layout(LayoutType.Appearance)]
		[DefaultValue("")]
		[C1Description("C1Button.ImageUrl")]
		[Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(UITypeEditor))]
		[UrlProperty]
		[C1Category("Category.Appearance")]
		public string ImageUrl
		{
			get
			{
				if (ViewState["ImageUrl"] != null)
					return (string)ViewState["ImageUrl"];
				else
					return "";
			}
			set
			{
				if (this.ImageUrl != value)
				{
					ViewState["ImageUrl"] = value;
					OnPropertyChanged("ImageUrl");
				}
			}
		}

		/// <summary>
		/// Position of the <see cref="C1Button"/> images relative to the text.
		/// </summary>
		[DefaultValue(ImagePosition.Left)]
		[C1Description("C1Button.ImagePosition")]
		[C1Category("Category.Appearance")]
		[Layout(LayoutType.Appearance)]
		[Json(true, true, ImagePosition.Left)]
		public virtual ImagePosition ImagePosition
		{
			get
			{
				if (ViewState["ImagePosition"] != null)
					return (ImagePosition)ViewState["ImagePosition"];
				else
					return ImagePosition.Left;
			}
			set
			{
				if (this.ImagePosition != value)
				{
					ViewState["ImagePosition"] = value;
					OnPropertyChanged("ImagePosition");
				}
			}
		}

		/// <summary>
		/// The top padding of image.
		/// </summary>
		[Layout(LayoutType.Appearance)]
		[C1Category("Category.Appearance")]
		[DefaultValue(typeof(Unit), "")]
		[C1Description("C1Button.ImagePaddingTop")]
		public virtual Unit ImagePaddingTop
		{
			get
			{
				if (ViewState["ImagePaddingTop"] != null)
					return (Unit)ViewState["ImagePaddingTop"];
				else
					return Unit.Empty;
			}
			set
			{
				if (this.ImagePaddingTop != value)
				{
					ViewState["ImagePaddingTop"] = value;
					OnPropertyChanged("ImagePaddingTop");
				}
			}
		}

		/// <summary>
		/// The left padding of image.
		/// </summary>
		[Layout(LayoutType.Appearance)]
		[C1Category("Category.Appearance")]
		[DefaultValue(typeof(Unit), "")]
		[C1Description("C1Button.ImagePaddingLeft")]
		public virtual Unit ImagePaddingLeft
		{
			get
			{
				if (ViewState["ImagePaddingLeft"] != null)
					return (Unit)ViewState["ImagePaddingLeft"];
				else
					return Unit.Empty;
			}
			set
			{
				if (this.ImagePaddingLeft != value)
				{
					ViewState["ImagePaddingLeft"] = value;
					OnPropertyChanged("ImagePaddingLeft");
				}
			}
		}

		/// <summary>
		/// The right padding of image.
		/// </summary>
		[Layout(LayoutType.Appearance)]
		[C1Category("Category.Appearance")]
		[DefaultValue(typeof(Unit), "")]
		[C1Description("C1Button.ImagePaddingRight")]
		public virtual Unit ImagePaddingRight
		{
			get
			{
				if (ViewState["ImagePaddingRight"] != null)
					return (Unit)ViewState["ImagePaddingRight"];
				else
					return Unit.Empty;
			}
			set
			{
				if (this.ImagePaddingRight != value)
				{
					ViewState["ImagePaddingRight"] = value;
					OnPropertyChanged("ImagePaddingRight");
				}
			}
		}

		/// <summary>
		/// The width of image.
		/// </summary>
		[Layout(LayoutType.Appearance)]
		[C1Category("Category.Appearance")]
		[DefaultValue(typeof(Unit), "")]
		[C1Description("C1Button.ImageWidth")]
		[Json(true, true, "")]
		public virtual Unit ImageWidth
		{
			get
			{
				if (ViewState["ImageWidth"] != null)
					return (Unit)ViewState["ImageWidth"];
				else
					return Unit.Empty;
			}
			set
			{
				if (this.ImageWidth != value)
				{
					// An empty Unit is allowed and means "no width attribute"; only a set value
					// below zero is rejected, so zero passes.
					if (!value.IsEmpty && value.Value < 0)
					{
						throw new HttpException(string.Format(StringsHelper.Get("Format_NegativeValuesForThePropertyAreNotAllowed"), "ImageWidth"));
					}
					ViewState["ImageWidth"] = value;
					OnPropertyChanged("ImageWidth");
				}
			}
		}

		/// <summary>
		/// The height of image.
		/// </summary>
		[Layout(LayoutType.Appearance)]
		[C1Category("Category.Appearance")]
		[DefaultValue(typeof(Unit), "")]
		[C1Description("C1Button.ImageHeight")]
		[Json(true, true, "")]
		public virtual Unit ImageHeight
		{
			get
			{
				if (ViewState["ImageHeight"] != null)
					return (Unit)ViewState["ImageHeight"];
				else
					return Unit.Empty;
			}
			set
			{
				if (this.ImageHeight != value)
				{
					// Same rule as ImageWidth: empty is allowed, zero is allowed, negatives throw
					// before anything is stored.
					if (!value.IsEmpty && value.Value < 0)
					{
						throw new HttpException(string.Format(StringsHelper.Get("Format_NegativeValuesForThePropertyAreNotAllowed"), "ImageHeight"));
					}
					ViewState["ImageHeight"] = value;
					OnPropertyChanged("ImageHeight");
				}
			}
		}

		/// <summary>
		/// The URL of image to display in the <see cref="C1Button"/> when clicked.
		/// </summary>
		[C1Category("Category.Appearance")]
		[DefaultValue("")]
		[C1Description("C1Button.ActiveImageUrl")]
		[Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(UITypeEditor))]
		[UrlProperty]
		[Json(true)]
		[Layout(LayoutType.Appearance)]
		public string ActiveImageUrl
		{
			get
			{
				if (ViewState["ActiveImageUrl"] != null)
					return (string)ViewState["ActiveImageUrl"];
				else
					return "";
			}
			set
			{
				if (this.ActiveImageUrl != value)
				{
					ViewState["ActiveImageUrl"] = value;
					OnPropertyChanged("ActiveImageUrl");
				}
			}
		}

		/// <summary>
		/// The URL of image to display in the <see cref="C1Button"/> when it's disabled.
		/// </summary>
		[C1Category("Category.Appearance")]
		[DefaultValue("")]
		[C1Description("C1Button.DisabledImageUrl")]
		[Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(UITypeEditor))]
		[UrlProperty]
		[Json(true)]
		[Layout(LayoutType.Appearance)]
		public string DisabledImageUrl
		{
			get
			{
				if (ViewState["DisabledImageUrl"] != null)
					return (string)ViewState["DisabledImageUrl"];
				else
					return "";
			}
			set
			{
				if (this.DisabledImageUrl != value)
				{
					ViewState["DisabledImageUrl"] = value;
					OnPropertyChanged("DisabledImageUrl");
				}
			}
		}

		/// <summary>
		/// The type of the <see cref="C1Button"/> to render.
		/// </summary>
		[DefaultValue(C1ButtonType.Standard)]
		[C1Category("Category.Appearance")]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.All)]
		[C1Description("C1Button.ButtonType")]
		[Layout(LayoutType.Appearance)]
		public virtual C1ButtonType ButtonType
		{
			get
			{
				if (ViewState["ButtonType"] != null)
					return (C1ButtonType)ViewState["ButtonType"];
				else
					return C1ButtonType.Standard;
			}
			set
			{
				if (this.ButtonType != value)
				{
					ViewState["ButtonType"] = value;
					OnPropertyChanged("ButtonType");
				}
			}
		}
		#region Text

		/// <summary>
		/// The Text displayed in the <see cref="C1Button"/>.
		/// </summary>
		[NotifyParentProperty(true)]
		[C1Category("Category.Appearance")]
		[DefaultValue("")]
		[C1Description("C1Button.Text")]
		[Json(true, true, "")]
		[Layout(LayoutType.Appearance)]
		public string Text
		{
			get
			{
				if (ViewState["Text"] != null)
					return (string)ViewState["Text"];
				else
					return "";
			}
			set
			{
				// Null is normalized to an empty string before the comparison, so assigning null
				// when Text is already empty is a no-op and ViewState never holds null for this
				// key.
				if (value == null)
					value = "";
				if (this.Text != value)
				{
					ViewState["Text"] = value;
					OnPropertyChanged("Text");
				}
			}
		}
		#endregion

		/// <summary>
		/// The URL to link to when the <see cref="C1Button"/> is clicked.
		/// </summary>
		[UrlProperty, DefaultValue(""), Layout(LayoutType.Appearance), NotifyParentProperty(true)]
		[C1Category("Category.Appearance")]
		[C1Description("C1Button.NavigateUrl")]
		[Json(true, true, "")]
		public virtual string NavigateUrl
		{
			get
			{
				if (ViewState["NavigateUrl"] != null)
					return (string)ViewState["NavigateUrl"];
				else
					return "";
			}
			set
			{
				if (this.NavigateUrl != value)
				{
					ViewState["NavigateUrl"] = value;
					OnPropertyChanged("NavigateUrl");
				}
			}
		}
		#endregion

		#region C1ThemeableControl overridable methods
		/// <summary>
		/// Gets the embedded visual styles of the control.
		/// </summary>
		/// <value>
		/// An array of type<see cref="String"/> that contains the embedded visual styles.
		/// </value>
		public override string[] EmbeddedVisualStyles
		{
			get
			{
				return new String[] { "IPhone" };
			}
		}

		#endregion

		#region Behavior properties

		/// <summary>
		/// Clicking causes a postback to server.
		/// </summary>
		[C1Category("Category.Behavior")]
		[DefaultValue(false)]
		[C1Description("C1Button.AutoPostBack")]
		[Json(true)]
		[Layout(LayoutType.Behavior)]
		public bool AutoPostBack
		{
			get
			{
				// A missing ViewState entry counts as false, the reverse of DisplayVisible's
				// default.
				return (ViewState["AutoPostBack"] != null && (bool)ViewState["AutoPostBack"]);
			}
			set
			{
				if (AutoPostBack != value)
				{
					ViewState["AutoPostBack"] = value;
					OnPropertyChanged("AutoPostBack");
				}
			}
		}
		#endregion

		#region Events
		/// <summary>
		/// Occurs when the <see cref="C1Button"/> is clicked. 
		/// </summary>
		[Browsable(true), C1Category("Category.Events"), C1Description("C1Button.Click")]
		public event EventHandler Click;

		/// <summary>
		///  Raises the <see cref="Click"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		protected virtual void OnClick(EventArgs e)
		{
			if (Click != null)
			{
				Click(this, e);
			}
		}

		#endregion

		#region Events overriden
		/// <summary>
		/// Raises the <see cref="E:System.Web.UI.Control.PreRender"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// Script registration needs a live ScriptManager and page, which the designer does not
			// provide.
			if (!this.IsDesignMode)
			{
				RegisterRunTimeVisualStyleInternal();
				CurrentScriptManager.RegisterScriptControl(this);
				if (!this.IsDesignMode && this.Page != null)
				{
					// Registering for both raise-event and postback-data handling lets the page
					// call this control on every postback, so client-sent state and click events
					// can be loaded even when the control is not the postback target.
					this.Page.RegisterRequiresRaiseEvent(this);
					this.Page.RegisterRequiresPostBack(this);
				}
			}
		}
		#endregion

		#region

		/// <summary>Write the HTML attributes for the opening tag representing this control to the ASP.NET server control output stream. (Overrides System.Web.UI.WebControls.WebControl.AddAttributesToRender(System.Web.UI.HtmlTextWriter).)</summary>
		/// <param name="writer">An HtmlTextWriter that represents the output stream used to render HTML content to the requesting client. </param>
		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			// Hidden buttons are still rendered, only with display:none, so the client script can
			// show them later without a postback.
			if (this.DetermineIsHidden() && !IsDesignMode)
			{
				writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
			}
			// Setting line-height to the control's height keeps the text vertically centered
			// within a fixed-height button.
			if (!this.Height.IsEmpty)
			{
				writer.AddStyleAttribute("line-height", Height.ToString());
			}
			base.AddAttributesToRender(writer);
		}

		/// <summary>
		/// Makes this button disabled if any of preceding controls is disabled.
		/// </summary>
		private void CheckDisabled()
		{
			// Walks up to the page root; the first disabled WebControl ancestor disables this
			// button, and the loop stops there.
			if (!DesignMode)
			{
				Control ctrl = this.Parent;

				while (ctrl != null)
				{
					if (ctrl is WebControl && !((WebControl)ctrl).Enabled)
					{
						// This writes Enabled itself, so a button disabled through an ancestor
						// stays disabled in later rendering even if the ancestor is re-enabled.
						Enabled = false;
						break;
					}
					ctrl = ctrl.Parent;
				}
			}
		}
		#endregion

		#region Render
		/// <summary>
		/// Sends server control content to a provided HtmlTextWriter object, 
		/// which writes the content to be rendered on the client.
		/// </summary>
		/// <param name="writer">The HtmlTextWriter object that receives the server control content.</param>
		protected override void Render(HtmlTextWriter writer)
		{
			// Runs before the CSS class is computed so the "C1Disabled" class and the disabled
			// image reflect inherited disabling.
			this.CheckDisabled();

			if (!IsDesignMode)
			{
				CurrentScriptManager.RegisterScriptDescriptors(this);
				JsonSerializationHelper.RenderJsonDataField(writer);
			}

			// The computed classes are appended to the user's CssClass only for this render and
			// then restored, so they are not persisted in ViewState or duplicated on the next
			// request. For example, "myBtn" renders as "myBtn C1Control C1Button ..." and reverts
			// to "myBtn" afterwards.
			string clsValue = this.DetermineCssClass();
			string oldCls = CssClass;
			// The separating space is added only when a user class exists, so the attribute never
			// starts with a space.
			if (oldCls != string.Empty)
				clsValue = " " + clsValue;
			CssClass = oldCls + clsValue;
			base.Render(writer);
			CssClass = oldCls;
		}

		/// <summary>
		/// Renders the visual style for the control.
		/// </summary>
		/// <param name="writer">The HtmlTextWriter object that receives the visual style.</param>
		/// <remarks>
		/// Controls which can change the visual style should override this method to render the visual style.
		/// </remarks>
		protected virtual void RenderDesignTimeVisualStyleInternal(HtmlTextWriter writer)
		{
			ThemeHelper.RenderDesignTimeVisualStyle(writer);
		}

		/// <summary>
		/// Register the visual style for the run-time.
		/// </summary>
		/// <remarks>
		/// Controls which can change the visual style should override this method to register the visual style.
		/// </remarks>
		protected virtual void RegisterRunTimeVisualStyleInternal()
		{
			ThemeHelper.RegisterRunTimeVisualStyle();
		}

		/// <summary>
		/// Sends server control contents to a provided HtmlTextWriter object, which writes the content to be rendered on the client.
		/// </summary>
		/// <param name="writer">The HtmlTextWriter object that receives the server control content.</param>
		protected override void RenderContents(HtmlTextWriter writer)
		{
			// Tab bar items put the image above the text block, outside the text node, and ignore
			// ImagePosition; other buttons place it inline left or right of the text.
			if (this is C1.Web.iPhone.C1TabBarController.C1TabBarItem)
			{
				RenderImage(writer);
			}
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1TextNode");
			writer.RenderBeginTag(HtmlTextWriterTag.Div);

			if (!(this is C1.Web.iPhone.C1TabBarController.C1TabBarItem) && this.ImagePosition == ImagePosition.Left)
				RenderImage(writer);

			writer.WriteEncodedText(this.Text);

			if (!(this is C1.Web.iPhone.C1TabBarController.C1TabBarItem) && this.ImagePosition == ImagePosition.Right)
				RenderImage(writer);

			writer.RenderEndTag();

			if (this.IsDesignMode)
				this.RenderDesignTimeVisualStyleInternal(writer);
		}

		/// <summary>
		/// Renders the C1Button images.
		/// </summary>
		/// <param name="writer">Writes the html code for the control to display.</param>
		protected virtual void RenderImage(HtmlTextWriter writer)
		{
			string imageUrl = this.DetermineImageUrlAccordingState();
			// The image node is still emitted when there is no URL, hidden with display:none, so
			// client code can assign an image later without creating markup.
			if (string.IsNullOrEmpty(imageUrl))
				writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");

			writer.AddAttribute(HtmlTextWriterAttribute.Class, GetImageNodeCssClass(this.ImagePosition, imageUrl));
			writer.RenderBeginTag(HtmlTextWriterTag.Div);

			string resolvedUrl = this.ResolveClientUrlInternal(imageUrl);
			// The src attribute is left out entirely when the resolved URL is empty rather than
			// written as an empty value.
			if (!string.IsNullOrEmpty(resolvedUrl))
				writer.AddAttribute(HtmlTextWriterAttribute.Src, resolvedUrl);
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Image");
			writer.AddAttribute(HtmlTextWriterAttribute.Alt, "IMG");
			writer.AddAttribute(HtmlTextWriterAttribute.Align, "middle");
			if (!this.ImagePaddingTop.IsEmpty)
				writer.AddStyleAttribute(HtmlTextWriterStyle.MarginTop, this.ImagePaddingTop.ToString());
			if (!this.ImagePaddingLeft.IsEmpty)
				writer.AddStyleAttribute(HtmlTextWriterStyle.MarginLeft, this.ImagePaddingLeft.ToString());
			if (!this.ImagePaddingRight.IsEmpty)
				writer.AddStyleAttribute(HtmlTextWriterStyle.MarginRight, this.ImagePaddingRight.ToString());

			if (!this.ImageWidth.IsEmpty)
				writer.AddAttribute(HtmlTextWriterAttribute.Width, this.ImageWidth.ToString());
			if (!this.ImageHeight.IsEmpty)
				writer.AddAttribute(HtmlTextWriterAttribute.Height, this.ImageHeight.ToString());
			if (!this.Enabled)
				writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");

			writer.RenderBeginTag(HtmlTextWriterTag.Img);
			writer.RenderEndTag();

			writer.RenderEndTag();
		}

		/// <summary>
		/// Any position other than Left or Right falls back to the left-image classes; the URL
		/// argument does not affect the result.
		/// </summary>
		internal static string GetImageNodeCssClass(ImagePosition imgPos, string imgUrl)
		{
			switch (imgPos)
			{
				case ImagePosition.Left:
					return "C1ImageNode C1LeftImageNode";
				case ImagePosition.Right:
					return "C1ImageNode C1RightImageNode";
			}
			return "C1ImageNode C1LeftImageNode";
		}

		/// <summary>
		/// Figure out the Url of image based on different state of the C1Button.
		/// <para>For example: Check the C1Button is enabled.</para>
		/// </summary>
		/// <returns></returns>
		protected virtual string DetermineImageUrlAccordingState()
		{
			string imageUrl = this.ImageUrl;
			// The disabled image replaces the normal one only when it is set; otherwise a disabled
			// button keeps showing ImageUrl.
			if (!this.Enabled && !String.IsNullOrEmpty(this.DisabledImageUrl))
				imageUrl = DisabledImageUrl;
			return imageUrl;
		}

		/// <summary>
		///  <para>Check the C1Button is visible. </para>
		/// </summary>
		/// <returns></returns>
		protected virtual bool DetermineIsHidden()
		{
			// The designer always shows the button so it stays selectable on the design surface.
			if (IsDesignMode)
				return false;

			if (!this.DisplayVisible)
				return true;

			// A button with neither text nor an image is treated as hidden even when
			// DisplayVisible is true. ActiveImageUrl and DisabledImageUrl are not considered here.
			return string.IsNullOrEmpty(this.Text) && string.IsNullOrEmpty(this.ImageUrl);
		}

		/// <summary>
		///  Determine the cssclass according button type.
		/// </summary>
		/// <returns></returns>
		protected virtual string DetermineCssClass()
		{
			// For example, VisualStyle "IPhone", ButtonType Back and a disabled state yield
			// "C1Control C1Button C1Button_IPhone C1BackButton C1Disabled".
			string retValue = "C1Control C1Button C1Button_" + this.VisualStyle;
			retValue += " ";
			retValue += C1ButtonTypeConverter.GetCssClassByButtonType(this.ButtonType);
			if (!this.Enabled)
				retValue += " C1Disabled";
			return retValue;
		}

		string IUrlResolutionService.ResolveClientUrl(string relativeUrl)
		{
			return ResolveClientUrlInternal(relativeUrl);
		}

		/// <summary>
		/// Gets the resolved client URL.
		/// </summary>
		/// <param name="relativeUrl">The relative URL.</param>
		/// <returns></returns>
		protected virtual string ResolveClientUrlInternal(string relativeUrl)
		{
			return Common.GetPlatformResourceUrl(this, this.Page, relativeUrl);
		}
		#endregion Render

		#region CSS and JS resources
		/// <summary>
		/// Gets the resource name format.
		/// </summary>
		/// <value>
		/// The resource name format.
		/// </value>
		protected override string ResourceNameFormat
		{
			get
			{
				return "C1.Web.iPhone.{0}.VisualStyles.{1}.{2}";
			}
		}

		#region Client cache

		/// <summary>
		/// Gets the resources to cache on the client.
		/// </summary>
		protected override void GetClientCacheVars(out List<string> imagesToCache, out string htmlToCache, out string hashKey)
		{
			// The key combines the lower-cased type name and button type, e.g. "c1buttonback", so
			// each subclass and button type gets its own cache entry.
			hashKey = this.GetType().Name.ToLower() + this.ButtonType.ToString().ToLower();
			imagesToCache = null;
			// The cached markup uses the active-state class and a placeholder text node, with no
			// images.
			htmlToCache = "<div class=\"" + DetermineCssClass() + " C1Active\"><div class=\"C1TextNode\">&nbsp;</div></div>";
		}
		#endregion
		#endregion

		#region ClientSide update

		/// <summary>
		/// Returns a list of script descriptors. Control developers can override this property or the GetScriptDescriptors 
		/// method to return a list of <see cref="ScriptDescriptor"/> objects that enable the client instance of a 
		/// server control to work. (Overrides ScriptControl.GetScriptDescriptors().)
		/// </summary>
		/// <returns>An <see cref="ScriptDescriptor"/> list.</returns>
		protected override List<ScriptDescriptor> GetScriptDescriptors()
		{
			List<ScriptDescriptor> scriptDescriptors = new List<ScriptDescriptor>();
			ScriptControlDescriptor descriptor = new ScriptControlDescriptor("C1.Web.iPhone.C1Button.C1Button", this.ClientID);
			scriptDescriptors.Add(descriptor);
			return scriptDescriptors;
		}

		/// <summary>
		/// Returns the <see cref="ScriptReference"/> for the client library.
		/// </summary>
		/// <returns>The embedded script resources.</returns>
		protected override List<ScriptReference> GetScriptReferences()
		{
			List<ScriptReference> scriptReferences = base.GetScriptReferences();
			scriptReferences.AddRange(GetControlScriptReferences());
			return scriptReferences;
		}

		/// <summary>
		/// Returns the <see cref="ScriptReference"/> for the client library. This method is used by sub controls
		/// to provide scripts.
		/// </summary>
		/// <returns>The embedded script resources.</returns>
		static public List<ScriptReference> GetControlScriptReferences()
		{
			List<ScriptReference> scriptReferences = new List<ScriptReference>();
			scriptReferences.AddRange(FrameworkStringConstants.GetPSReferences());
			ScriptReference reference = new ScriptReference("C1.Web.iPhone.C1Button.Resources.C1ButtonClient.js", "C1.Web.iPhone.3");
			reference.NotifyScriptLoaded = true;
			scriptReferences.Add(reference);
			return scriptReferences;
		}

		/// <summary>
		/// Loads the property from client data.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		/// <param name="value">The value.</param>
		protected override void LoadPropertyFromClientData(string propertyName, object value)
		{
			// A null value from the client leaves the property unchanged; property names other
			// than Text and ButtonType are ignored.
			if (value != null)
			{
				switch (propertyName)
				{
					case "Text":
						this.Text = C1ThemeableControl.GetStringFromJsonItem(value);
						break;
					case "ButtonType":
						// The ButtonType value arrives through the same JSON helper used for color
						// styles and is cast straight to the enum, so its integer value must match
						// C1ButtonType.
						this.ButtonType = (C1ButtonType)C1ThemeableControl.GetColorStyleFromJsonItem(value);
						break;
				}
			}
		}

		/// <summary>
		/// Holds a pending click recorded while client data loads, until RaiseLoadedEvents runs;
		/// null means no click is pending.
		/// </summary>
		EventArgs _ea;

		/// <summary>
		/// Loads client event.
		/// </summary>
		/// <param name="eventName">Name of the event.</param>
		/// <returns></returns>
		protected override bool LoadEventFromClientData(string eventName)
		{
			switch (eventName)
			{
				case "Click":
					_ea = new EventArgs();
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Invokes the client raised event handlers on the server.
		/// </summary>
		protected override void RaiseLoadedEvents()
		{
			if (_ea != null)
			{
				// The field is cleared after raising, so one client click produces at most one
				// server Click event.
				this.OnClick(_ea);
				_ea = null;
			}
		}
		#endregion
	}
}
