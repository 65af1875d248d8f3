using C1.Web.iPhone.Design;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace C1.Web.iPhone.C1Button
{
  /// <summary>
  /// The C1Button control is used to post the form to the server.
  /// </summary>
  [System.Web.UI.ToolboxData("<{0}:C1Button runat=\"server\" Text=\"Button\"></{0}:C1Button>")]
  [DefaultEvent("Click")]
  [Designer(typeof(C1ButtonDesigner))]
  [ToolboxBitmap(typeof(C1Button), "C1Button.png")]
  [ParseChildren(true)]
  [PersistChildren(false)]
  [Localizable(true)]
  [LicenseProvider(typeof(ProductLicenseProvider))]
  public class C1Button : C1ThemeableControl, IPostBackDataHandler, IPostBackEventHandler, IUrlResolutionService
  {
    #region Fields
    private EventHandler _ClickHandler;
    private EventArgs _postBackArgs = null;
    #endregion //end of Fields

    #region Cons
    /// <summary>
    /// Initializes a new instance of the <see cref="C1Button"/> class.
    /// </summary>
    public C1Button()
      : base(HtmlTextWriterTag.Div)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="C1Button"/> class.
    /// </summary>
    /// <param name="settings">Settings is a <see cref="C1ButtonSettings"/> object.</param>
    public C1Button(C1ButtonSettings settings)
      : this()
    {
      this.Text = settings.Text;
      this.ButtonType = settings.ButtonType;
      this.NavigateUrl = settings.NavigateUrl;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="C1Button"/> class.
    /// </summary>
    /// <param name="text">The new Text property of the button.</param>
    public C1Button(string text)
      : this()
    {
      this.Text = text;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="C1Button"/> class.
    /// </summary>
    /// <param name="buttonType">The new ButtonType property of the button.</param>
    public C1Button(C1ButtonType buttonType)
      : this()
    {
      this.ButtonType = buttonType;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="C1Button"/> class.
    /// </summary>
    /// <param name="text">The new Text property of the button.</param>
    /// <param name="buttonType">The new ButtonType property of the button.</param>
    public C1Button(string text, C1ButtonType buttonType)
      : this()
    {
      this.Text = text;
      this.ButtonType = buttonType;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="C1Button"/> class.
    /// </summary>
    /// <param name="text">The new Text property of the button.</param>
    /// <param name="buttonType">The new ButtonType property of the button.</param>
    /// <param name="navigateUrl">The url to redirect to when the button is clicked.</param>
    public C1Button(string text, C1ButtonType buttonType, string navigateUrl)
      : this()
    {
      this.Text = text;
      this.ButtonType = buttonType;
      this.NavigateUrl = navigateUrl;
    }
    #endregion

    #region public properties

    /// <summary>
    /// A value indicating whether the button is displayed. If DisplayVisible is false, the button is hidden.
    /// </summary>
    [C1Description("C1Button.DisplayVisible")]
    [Json(true, true, true)]
    [DefaultValue(true)]
    public virtual bool DisplayVisible
    {
      get
      {
        object savedState = ViewState["DisplayVisible"];
        return ((savedState == null) ? true : (bool)savedState);
      }
      set
      {
        if (this.DisplayVisible != value)
        {
          ViewState["DisplayVisible"] = value;
          OnPropertyChanged("DisplayVisible");
        }
      }
    }


    /// <summary>
    /// This property is the name of the client-side OnClientClick event handler when the control is clicked.
    /// If OnClientClick is a function name, the first argument button is the jQuery object representation of the C1Button, 
    /// and the second argument cancelArgs is the argument for the cancel event.
    /// </summary>
    [C1Category("Category.ClientSideEvents")]
    [Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(UITypeEditor))]
    [C1Description("C1Button.OnClientClick")]
    [ClientSideHandlerArgs("button, cancelArgs")]
    [Json(true, true, "")]
    [DefaultValue("")]
    [Layout(LayoutType.Behavior)]
    [Bindable(false)]
    public string OnClientClick
    {
      get
      {
        object result = ViewState["OnClientClick"];
        if (result == null)
          return string.Empty;
        else
          return (string)result;
      }

      set
      {
        if (OnClientClick != value)
        {
          ViewState["OnClientClick"] = value;
        }
      }

    }




    /// <summary>
    /// An absolute or relative URL of the image shown in the button.
    /// </summary>
    [C1Category("Category.Appearance")]
    [C1Description("C1Button.ImageUrl")]
    [DefaultValue("")]
    [Json(true)]
    [Layout(LayoutType.Appearance)]
    [Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(UITypeEditor))]
    [UrlProperty()]
    public string ImageUrl
    {
      get
      {
        if (ViewState["ImageUrl"] != null)
        {
          return (string)ViewState["ImageUrl"];
        }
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
    /// An ImagePosition value indicating the position of the image.
    /// </summary>
    [C1Category("Category.Appearance")]
    [C1Description("C1Button.ImagePosition")]
    [DefaultValue(ImagePosition.Left)]
    [Json(true, true, ImagePosition.Left)]
    [Layout(LayoutType.Appearance)]
    public virtual ImagePosition ImagePosition
    {
      get
      {
        if (ViewState["ImagePosition"] != null)
        {
          return (ImagePosition)ViewState["ImagePosition"];
        }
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
    /// Specify a distance between image’s top border and its outer content edge.
    /// </summary>
    [C1Category("Category.Appearance")]
    [C1Description("C1Button.ImagePaddingTop")]
    [DefaultValue(typeof(Unit), "")]
    [Layout(LayoutType.Appearance)]
    public virtual Unit ImagePaddingTop
    {
      get
      {
        if (ViewState["ImagePaddingTop"] != null)
        {
          return (Unit)ViewState["ImagePaddingTop"];
        }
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
    /// Specify a distance between image’s left border and its outer content edge.
    /// </summary>
    [C1Category("Category.Appearance")]
    [C1Description("C1Button.ImagePaddingLeft")]
    [DefaultValue(typeof(Unit), "")]
    [Layout(LayoutType.Appearance)]
    public virtual Unit ImagePaddingLeft
    {
      get
      {
        if (ViewState["ImagePaddingLeft"] != null)
        {
          return (Unit)ViewState["ImagePaddingLeft"];
        }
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
    /// Specify a distance between image’s right border and its outer content edge.
    /// </summary>
    [C1Category("Category.Appearance")]
    [C1Description("C1Button.ImagePaddingRight")]
    [DefaultValue(typeof(Unit), "")]
    [Layout(LayoutType.Appearance)]
    public virtual Unit ImagePaddingRight
    {
      get
      {
        if (ViewState["ImagePaddingRight"] != null)
        {
          return (Unit)ViewState["ImagePaddingRight"];
        }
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
    ///  Gets and sets the width of the image.
    /// </summary>
    [C1Category("Category.Appearance")]
    [C1Description("C1Button.ImageWidth")]
    [DefaultValue(typeof(Unit), "")]
    [Json(true, true, "")]
    [Layout(LayoutType.Appearance)]
    public virtual Unit ImageWidth
    {
      get
      {
        if (ViewState["ImageWidth"] != null)
        {
          return (Unit)ViewState["ImageWidth"];
        }
        return Unit.Empty;
      }
      set
      {
        if (this.ImageWidth != value)
        {
          if (!value.IsEmpty && (value.Value < 0))
          {
            throw new HttpException(string.Format(C1Localizer.GetString("Format_NegativeValuesForThePropertyAreNotAllowed"), "ImageWidth"));
          }
          ViewState["ImageWidth"] = value;
          OnPropertyChanged("ImageWidth");
        }
      }
    }

    /// <summary>
    ///  Gets and sets the height of the image.
    /// </summary>
    [C1Category("Category.Appearance")]
    [C1Description("C1Button.ImageHeight")]
    [DefaultValue(typeof(Unit), "")]
    [Json(true, true, "")]
    [Layout(LayoutType.Appearance)]
    public virtual Unit ImageHeight
    {
      get
      {
        if (ViewState["ImageHeight"] != null)
        {
          return (Unit)ViewState["ImageHeight"];
        }
        return Unit.Empty;
      }
      set
      {
        if (this.ImageHeight != value)
        {
          if (!value.IsEmpty && (value.Value < 0))
          {
            throw new HttpException(string.Format(C1Localizer.GetString("Format_NegativeValuesForThePropertyAreNotAllowed"), "ImageHeight"));
          }
          ViewState["ImageHeight"] = value;
          OnPropertyChanged("ImageHeight");
        }
      }
    }

    /// <summary>
    /// An absolute or relative URL of the image shown on button if being selected.
    /// </summary>
    [C1Category("Category.Appearance")]
    [C1Description("C1Button.ActiveImageUrl")]
    [DefaultValue("")]
    [Json(true)]
    [Layout(LayoutType.Appearance)]
    [Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(UITypeEditor))]
    [UrlProperty()]
    public string ActiveImageUrl
    {
      get
      {
        if (ViewState["ActiveImageUrl"] != null)
        {
          return (string)ViewState["ActiveImageUrl"];
        }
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
    /// An absolute or relative URL of the image shown on button when the button is disabled.
    /// </summary>
    [C1Category("Category.Appearance")]
    [C1Description("C1Button.DisabledImageUrl")]
    [DefaultValue("")]
    [Json(true)]
    [Layout(LayoutType.Appearance)]
    [Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(UITypeEditor))]
    [UrlProperty()]
    public string DisabledImageUrl
    {
      get
      {
        if (ViewState["DisabledImageUrl"] != null)
        {
          return (string)ViewState["DisabledImageUrl"];
        }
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
    /// A C1ButtonType value that represents appearance of the button.
    /// </summary>
    [C1Category("Category.Appearance")]
    [C1Description("C1Button.ButtonType")]
    [RefreshProperties(RefreshProperties.All)]
    [NotifyParentProperty(true)]
    [DefaultValue(C1ButtonType.Standard)]
    [Layout(LayoutType.Appearance)]
    public virtual C1ButtonType ButtonType
    {
      get
      {
        if (ViewState["ButtonType"] != null)
        {
          return (C1ButtonType)ViewState["ButtonType"];
        }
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

    /// <summary>
    /// The text displayed in the button.
    /// </summary>
    [C1Category("Category.Appearance")]
    [C1Description("C1Button.Text")]
    [NotifyParentProperty(true)]
    [DefaultValue("")]
    [Json(true, true, "")]
    [Layout(LayoutType.Appearance)]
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
        if (value == null)
        {
          value = "";
        }
        if (this.Text != value)
        {
          ViewState["Text"] = value;
          OnPropertyChanged("Text");
        }
      }
    }

    /// <summary>
    /// Gets and sets the URL for page to link when the C1Button controll is clicked.
    /// </summary>
    [C1Category("Category.Appearance")]
    [C1Description("C1Button.NavigateUrl")]
    [NotifyParentProperty(true)]
    [DefaultValue("")]
    [UrlProperty()]
    [Layout(LayoutType.Appearance)]
    [Json(true, true, "")]
    public virtual string NavigateUrl
    {
      get
      {
        if (ViewState["NavigateUrl"] != null)
        {
          return (string)ViewState["NavigateUrl"];
        }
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

    /// <summary>
    /// Returns all visual styles embedded into control assembly
    /// </summary>
    public override string[] EmbeddedVisualStyles
    {
      get
      {
        return new string[] { "IPhone" };
      }
    }

    /// <summary>
    /// Set this to true to cause a postback when the component is clicked.
    /// </summary>
    [C1Description("C1Button.AutoPostBack")]
    [C1Category("Category.Behavior")]
    [DefaultValue(false)]
    [Json(true)]
    [Layout(LayoutType.Behavior)]
    public bool AutoPostBack
    {
      get
      {
        return ViewState["AutoPostBack"] != null && (bool)ViewState["AutoPostBack"];
      }
      set
      {
        if (this.AutoPostBack != value)
        {
          ViewState["AutoPostBack"] = value;
          OnPropertyChanged("AutoPostBack");
        }
      }
    }

    /// <summary>
    /// Occurs when the control is clicked.
    /// </summary>
    [C1Description("C1Button.Click")]
    [C1Category("Category.Events")]
    [Browsable(true)]
    public event EventHandler Click
    {
      // The lock-free add retries until no other thread has replaced the delegate between the read
      // and the CompareExchange, so concurrent subscriptions are never lost.
      add
      {
        EventHandler handler = _ClickHandler;
        EventHandler comparand;
        do
        {
          comparand = handler;
          EventHandler updated = (EventHandler)Delegate.Combine(comparand, value);
          handler = System.Threading.Interlocked.CompareExchange<EventHandler>(
              ref _ClickHandler, updated, comparand);
        }
        while (handler != comparand);
      }
      // Mirrors the add accessor: the retry loop keeps a concurrent add or remove from being
      // overwritten.
      remove
      {
        EventHandler handler = _ClickHandler;
        EventHandler comparand;
        do
        {
          comparand = handler;
          EventHandler updated = (EventHandler)Delegate.Remove(comparand, value);
          handler = System.Threading.Interlocked.CompareExchange<EventHandler>(
              ref _ClickHandler, updated, comparand);
        }
        while (handler != comparand);
      }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Raises the Click event.
    /// </summary>
    protected virtual void OnClick(EventArgs e)
    {
      // With no subscribers the field is null, so raising Click is a no-op.
      if (_ClickHandler != null)
      {
        _ClickHandler(this, e);
      }
    }

    /// <summary>
    /// Initializes the client dependent environment just before 
    /// rendering control ui on a client and invokes <see cref="M:RegisterRunTimeVisualStyleInternal"/> if control is not in design mode.
    /// </summary>
    /// <param name="e"></param>
    protected override void OnPreRender(EventArgs e)
    {
      base.OnPreRender(e);
      if (!this.IsDesignMode)
      {
        this.RegisterRunTimeVisualStyleInternal();
        // The script control registration is skipped in design mode, where no script manager
        // output is produced.
        CurrentScriptManager.RegisterScriptControl<C1Button>(this);
        // RegisterRequiresPostBack makes the page call this control's post-back data handling on
        // the next request even when no form field carries its ID; RegisterRequiresRaiseEvent
        // routes the post-back event to this control.
        if (!this.IsDesignMode && this.Page != null)
        {
          Page.RegisterRequiresRaiseEvent(this);
          Page.RegisterRequiresPostBack(this);
        }
      }
    }

    /// <summary>
    /// Renders HTML attributes on the lateset tag (usually) corresponding to this server control where tag name 
    /// was determined by <see cref="P:TagKey"/> property. 
    /// </summary>
    /// <param name="writer">HtmlTextWriter for the location to write the content to.</param>
    protected override void AddAttributesToRender(HtmlTextWriter writer)
    {
      // DetermineIsHidden already returns false in design mode, so the design-mode check here is a
      // second guard; in the designer the button always stays visible.
      if (DetermineIsHidden() && !this.IsDesignMode)
      {
        writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
      }
      // Copying Height into line-height keeps single-line text vertically centred in a
      // fixed-height button, e.g. Height 44px gives line-height 44px.
      if (!this.Height.IsEmpty)
      {
        writer.AddStyleAttribute("line-height", this.Height.ToString());
      }
      base.AddAttributesToRender(writer);
    }

    /// <summary>
    /// Disables the C1Button control instance when a containing web control is disabled.
    /// </summary>
    private void CheckContainer()
    {
      // Walks every ancestor, not only the direct parent, so a disabled panel several levels up
      // still disables this button; the walk stops at the first disabled WebControl.
      if (!this.DesignMode)
      {
        Control parent = this.Parent;
        while (parent != null)
        {
          if (parent is WebControl && (!((WebControl)parent).Enabled))
          {
            // This assignment persists on the control, so the button stays disabled for the rest
            // of the request even if the container is later re-enabled.
            this.Enabled = false;
            return;
          }
          parent = parent.Parent;
        }
      }
    }

    /// <summary>
    /// Render associated visual html strucure to the client before sending a response back to a client and invokes <see cref="M:RenderDesignTimeVisualStyleInternal"/> if control it is in design mode.
    /// Note: if control is not in design mode then script that is responsible for creation of client component is also initializes client component.
    /// </summary>
    /// <param name="writer">HtmlTextWriter for the location to write the content to.</param>
    protected override void Render(HtmlTextWriter writer)
    {
      // Must run before DetermineCssClass and before image selection, because both read Enabled to
      // add C1Disabled and pick DisabledImageUrl.
      CheckContainer();
      if (!this.IsDesignMode)
      {
        this.CurrentScriptManager.RegisterScriptDescriptors(this);
        JsonSerializationHelper.RenderJsonDataField(writer);
      }

      // The computed classes are appended to the user's CssClass only for this render and the
      // property is restored afterward, so the generated classes never accumulate in view state
      // across post-backs.
      string cssCombinedClasses = this.DetermineCssClass();
      string baseCssClass = this.CssClass;
      // The separating space is added only when the user supplied a class; with an empty CssClass
      // the result starts with the generated classes, e.g. "C1Control C1Button C1Button_IPhone
      // C1StandardButton".
      if (baseCssClass != string.Empty)
        cssCombinedClasses = " " + cssCombinedClasses;
      CssClass = baseCssClass + cssCombinedClasses;
      base.Render(writer);
      CssClass = baseCssClass;
    }

    /// <summary>
    /// Render associated HTML structure in design time.
    /// </summary>
    /// <param name="writer">HtmlTextWriter for the location to write the content to.</param>
    protected virtual void RenderDesignTimeVisualStyleInternal(HtmlTextWriter writer)
    {
      ThemeHelper.RenderDesignTimeVisualStyle(writer);
    }

    /// <summary>
    /// Registers associated style on client.
    /// </summary>
    protected virtual void RegisterRunTimeVisualStyleInternal()
    {
      ThemeHelper.RegisterRunTimeVisualStyle();
    }

    /// <summary>
    /// Renders inner html of the control.
    /// </summary>
    /// <param name="writer">HtmlTextWriter used to write to output.</param>
    protected override void RenderContents(HtmlTextWriter writer)
    {
      // A tab bar item renders its image outside and before the text node, ignoring ImagePosition;
      // every other button places the image inside the text node, before or after the text.
      if (this is C1.Web.iPhone.C1TabBarController.C1TabBarItem)
      {
        RenderImage(writer);
      }
      writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1TextNode");
      writer.RenderBeginTag(HtmlTextWriterTag.Div);
      if (!(this is C1.Web.iPhone.C1TabBarController.C1TabBarItem) && this.ImagePosition == ImagePosition.Left)
      {
        RenderImage(writer);
      }
      writer.WriteEncodedText(this.Text);
      if (!(this is C1.Web.iPhone.C1TabBarController.C1TabBarItem) && this.ImagePosition == ImagePosition.Right)
      {
        RenderImage(writer);
      }
      writer.RenderEndTag();
      // The design-time style markup is emitted after the content so it follows the button's text
      // node in the designer.
      if (IsDesignMode)
      {
        RenderDesignTimeVisualStyleInternal(writer);
      }
    }

    /// <summary>
    /// Renders an img tag in button according to ImagePosition property.
    /// </summary>
    /// <param name="writer">HtmlTextWriter used to write to output.</param>
    protected virtual void RenderImage(HtmlTextWriter writer)
    {
      string imageUrl = this.DetermineImageUrlAccordingState();
      //If image is null or empty, hide the image node
      if (string.IsNullOrEmpty(imageUrl))
      {
        writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
      }

      writer.AddAttribute(HtmlTextWriterAttribute.Class, C1Button.GetImageNodeCssClass(this.ImagePosition, imageUrl));
      writer.RenderBeginTag(HtmlTextWriterTag.Div);

      string resolvedImageUrl = ResolveClientUrlInternal(imageUrl);
      // The resolver can return null when the image cannot be found, in which case no src
      // attribute is written.
      if (!string.IsNullOrEmpty(resolvedImageUrl))
      {
        writer.AddAttribute(HtmlTextWriterAttribute.Src, resolvedImageUrl);
      }
      writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Image");
      writer.AddAttribute(HtmlTextWriterAttribute.Alt, "IMG");
      writer.AddAttribute(HtmlTextWriterAttribute.Align, "middle");
      if (!this.ImagePaddingTop.IsEmpty)
      {
        writer.AddStyleAttribute(HtmlTextWriterStyle.MarginTop, this.ImagePaddingTop.ToString());
      }
      if (!this.ImagePaddingLeft.IsEmpty)
      {
        writer.AddStyleAttribute(HtmlTextWriterStyle.MarginLeft, this.ImagePaddingLeft.ToString());
      }
      if (!this.ImagePaddingRight.IsEmpty)
      {
        writer.AddStyleAttribute(HtmlTextWriterStyle.MarginRight, this.ImagePaddingRight.ToString());
      }
      if (!this.ImageWidth.IsEmpty)
      {
        writer.AddAttribute(HtmlTextWriterAttribute.Width, this.ImageWidth.ToString());
      }
      if (!this.ImageHeight.IsEmpty)
      {
        writer.AddAttribute(HtmlTextWriterAttribute.Height, this.ImageHeight.ToString());
      }
      // A disabled button also marks its img as disabled so the image reflects the button's state.
      if (!this.Enabled)
      {
        writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
      }
      writer.RenderBeginTag(HtmlTextWriterTag.Img);
      writer.RenderEndTag();
      writer.RenderEndTag();
    }


    internal static string GetImageNodeCssClass(ImagePosition imageposition, string imageUrl)
    {
      ImagePosition pos = imageposition;
      switch (pos)
      {
        case ImagePosition.Left:
          return "C1ImageNode C1LeftImageNode";
        case ImagePosition.Right:
          return "C1ImageNode C1RightImageNode";
        // Any position other than Right is treated as Left, matching the Left default of
        // ImagePosition.
        default:
          return "C1ImageNode C1LeftImageNode";
      }
    }

    /// <summary>
    /// Determines the url of the ImageUrl.
    /// </summary>
    /// <returns></returns>
    protected virtual string DetermineImageUrlAccordingState()
    {
      string imageUrl = this.ImageUrl;
      // The disabled image is used only when one is set; otherwise a disabled button keeps its
      // normal image.
      if (!this.Enabled && !string.IsNullOrEmpty(this.DisabledImageUrl))
      {
        imageUrl = this.DisabledImageUrl;
      }
      return imageUrl;
    }

    /// <summary>
    /// Determines whether the control is hidden.
    /// </summary>
    /// <returns></returns>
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
      // A button with neither text nor an image would render empty, so it is hidden;
      // DisabledImageUrl alone does not count as content.
      return (string.IsNullOrEmpty(this.Text) && string.IsNullOrEmpty(this.ImageUrl));
    }

    /// <summary>
    /// Determines css class.
    /// </summary>
    /// <returns></returns>
    protected virtual string DetermineCssClass()
    {
      string result = "C1Control C1Button C1Button_" + VisualStyle;
      result += " ";
      result += C1ButtonTypeConverter.GetCssClassByButtonType(this.ButtonType);
      if (!this.Enabled)
      {
        result += " C1Disabled";
      }
      return result;
    }
    #endregion

    #region IUrlResolutionService Members

    string IUrlResolutionService.ResolveClientUrl(string relativeUrl)
    {
      return ResolveClientUrlInternal(relativeUrl);
    }

    /// <summary>
    /// Serches the associated image url.
    /// </summary>
    /// <param name="relativeUrl">Embedded resource id if url is assciated to an embedded resource.</param>
    /// <returns>Url or null if image was not found.</returns>
    protected virtual string ResolveClientUrlInternal(string relativeUrl)
    {
      return Common.GetPlatformResourceUrl(this, this.Page, relativeUrl);
    }

    #endregion

    #region Adapted From Base Class

    protected override string ResourceNameFormat
    {
      get
      {
        return "C1.Web.iPhone.{0}.VisualStyles.{1}.{2}";
      }
    }

    protected override void GetClientCacheVars(out List<String> imagesToCache, out String htmlToCache, out String hashKey)
    {
      // The cache key combines control type and button type, e.g. "c1button" + "primary" gives
      // "c1buttonprimary", so each button type gets its own cached markup.
      hashKey = this.GetType().Name.ToLower() + this.ButtonType.ToString().ToLower();
      imagesToCache = null;
      // The cached markup carries the C1Active class so the pressed-state styling for this button
      // type is part of the cached snippet.
      htmlToCache =
        @"<div class=""" + this.DetermineCssClass() + @" C1Active""><div class=""C1TextNode"">&nbsp;</div></div>";
    }

    protected override List<ScriptDescriptor> GetScriptDescriptors()
    {
      List<ScriptDescriptor> descriptors = new List<ScriptDescriptor>();
      // The client type name must match the component defined in C1ButtonClient.js, and the
      // element ID ties the client component to the rendered div.
      ScriptControlDescriptor descriptor = new ScriptControlDescriptor("C1.Web.iPhone.C1Button.C1Button", this.ClientID);
      descriptors.Add(descriptor);
      return descriptors;
    }

    protected override List<ScriptReference> GetScriptReferences()
    {
      var scriptReferences = base.GetScriptReferences();
      scriptReferences.AddRange(GetControlScriptReferences());
      return scriptReferences;
    }

    public static List<ScriptReference> GetControlScriptReferences()
    {
      List<ScriptReference> scriptReferences = new List<ScriptReference>();
      scriptReferences.AddRange(FrameworkStringConstants.GetPSReferences());
      ScriptReference reference = new ScriptReference("C1.Web.iPhone.C1Button.Resources.C1ButtonClient.js", "C1.Web.iPhone.4");
      scriptReferences.Add(reference);
      return scriptReferences;
    }

    /// <summary>
    /// Only Text and ButtonType are read back from client data; null values and any other property
    /// name are ignored.
    /// </summary>
    protected override void LoadPropertyFromClientData(string propertyName, object value)
    {
      if (value != null)
      {
        switch (propertyName)
        {
          case "Text":
            this.Text = C1ThemeableControl.TextFromArray(value);
            break;
          case "ButtonType":
            // The client sends ButtonType as an integer, which is cast directly to the enum
            // without range checks.
            this.ButtonType = (C1ButtonType)C1ThemeableControl.IntFromArray(value);
            break;
        }
      }
    }

    protected override bool LoadEventFromClientData(string eventName)
    {
      switch (eventName)
      {
        case "Click":
          // Only a flag is stored here; the Click event fires later from RaiseLoadedEvents, after
          // the posted property values have been applied.
          this._postBackArgs = new EventArgs();
          return true;
      }
      return false;
    }

    protected override void RaiseLoadedEvents()
    {
      if (_postBackArgs != null)
      {
        this.OnClick(_postBackArgs);
        // Clearing the args ensures Click fires only once per post-back even if RaiseLoadedEvents
        // is called again.
        _postBackArgs = null;
      }
    }
    #endregion
  }

  /// <summary>
  /// Determines type of a C1Button control
  /// </summary>
  public class C1ButtonTypeConverter
  {
    /// <summary>
    /// Convert a C1ButtonType value to css String.
    /// </summary>
    /// <param name="buttonType">buttonType to be converted.</param>
    /// <returns>Css string corresponding to buttonType.</returns>
    public static string GetCssClassByButtonType(C1ButtonType buttonType)
    {
      C1ButtonType type = buttonType;
      switch (type)
      {
        case C1ButtonType.Back:
          return "C1BackButton";

        case C1ButtonType.Destructive:
          return "C1DestructiveButton";

        case C1ButtonType.Forward:
          return "C1ForwardButton";

        case C1ButtonType.Immediate:
          return "C1ImmediateButton";

        case C1ButtonType.Primary:
          return "C1PrimaryButton";

        case C1ButtonType.TextOnly:
          return "C1TextOnlyButton";
      }
      // Standard and any unlisted value map to the standard class.
      return "C1StandardButton";
    }

    internal static C1ButtonType ButtonTypeFromCssClass(string cssClass)
    {
      // Checks are substring matches run in a fixed order, so the first matching class name wins
      // when several are present; a string with none of them yields Standard.
      if (cssClass.IndexOf("C1BackButton") != -1)
      {
        return C1ButtonType.Back;
      }
      if (cssClass.IndexOf("C1DestructiveButton") != -1)
      {
        return C1ButtonType.Destructive;
      }
      if (cssClass.IndexOf("C1ForwardButton") != -1)
      {
        return C1ButtonType.Forward;
      }
      if (cssClass.IndexOf("C1ImmediateButton") != -1)
      {
        return C1ButtonType.Immediate;
      }
      if (cssClass.IndexOf("C1PrimaryButton") != -1)
      {
        return C1ButtonType.Primary;
      }
      if (cssClass.IndexOf("C1TextOnlyButton") != -1)
      {
        return C1ButtonType.TextOnly;
      }
      if (cssClass.IndexOf("C1StandardButton") != -1)
      {
        return C1ButtonType.Standard;
      }
      return C1ButtonType.Standard;
    }
  }

  /// <summary>
  /// Defines settings for C1Button.
  /// </summary>
  public class C1ButtonSettings : IJsonEmptiable
  {
    private C1ButtonType _buttonType = C1ButtonType.Standard;
    private string _text = string.Empty;
    private string _navigateUrl = string.Empty;

    /// <summary>
    /// Gets or set ButtonType of the C1Button.
    /// </summary>
    public C1ButtonType ButtonType
    {
      get
      {
        return this._buttonType;
      }
      set
      {
        this._buttonType = value;
      }
    }

    /// <summary>
    /// Gets or sets text displayed in the C1Button.
    /// </summary>
    public string Text
    {
      get
      {
        return this._text;
      }
      set
      {
        this._text = value;
      }
    }

    /// <summary>
    /// Gets and sets the URL for page to link when the C1Button controll is clicked.
    /// </summary>
    [C1Description("C1ButtonSettings.NavigateUrl")]
    [DefaultValue("")]
    [UrlProperty()]
    public virtual string NavigateUrl
    {
      get
      {
        return this._navigateUrl;
      }
      set
      {
        this._navigateUrl = value;
      }
    }

    /// <summary>
    /// Gets a value indicating whether object is empty or not.
    /// </summary>
    public bool IsEmpty
    {
      get
      {
        // NavigateUrl is considered, so settings with only a URL do not count as empty.
        return ((this.Text == string.Empty)
          && (this.ButtonType == C1ButtonType.Standard)
          && string.IsNullOrEmpty(this.NavigateUrl));
      }
    }
  }

}
