namespace C1.Web.iPhone.C1LaunchPad {
  using System;
  using System.ComponentModel;
  using System.Drawing.Design;
  using System.Web.UI;
  using System.Web.UI.Design;
  using System.Web.UI.WebControls;

  /// <summary>
  /// Class implementing a thumb object inside a LaunchPad.
  /// </summary>
  /// <remarks>
  /// <p>The <see cref="C1LaunchPadItem"/> class is used to define options for the 
  /// <see cref="C1LaunchPage"/> elements defined as child controls for the 
  /// parent <see cref="C1LaunchPad"/> control.  Use the <see cref="ImageUrl"/>
  /// property to define the location of the image displayed in the
  /// thumb property.  Use the <see cref="Text"/> and <see cref="StatusText"/>
  /// property to specify the text that is displayed in the thumb and the
  /// rolling text that is displayed in the status bar associated with each
  /// thumb. Use the <see cref="NavigateUrl"/> property to specify the location 
  /// of the page that is invoked when the user clicks on the thumb.
  /// </p>
  /// </remarks>
  /// <example>
  /// The following code demonstrates the use of the <see cref="C1LaunchPadItem"/>
  /// class:
  /// 	<code>
  /// <![CDATA[
  /// <C1LaunchPad:C1LaunchPadItem NavigateUrl="#" ImageUrl="iphone.png" StatusText='<span class="date">230</span>sqm <span class="type">Sale 7.2 mil</span>' 
  /// Text="Park Avenue<br /> Knight Building" runat="server" />
  /// 	]]>
  /// </code>
  /// </example>
  [DefaultProperty("Text"), ToolboxItem(false)/* disable toolbox support */]
  public class C1LaunchPadItem : IPhoneElement, INamingContainer, IUrlResolutionService, C1ITypedOwner {
    /// <summary>
    /// Stays null until SetParent runs, which happens when the item is added through
    /// C1LaunchPadItemCollection; items put straight into a page's plain Items collection resolve
    /// URLs themselves.
    /// </summary>
    C1LaunchPad _parent; // used for resolving relative url's and as the owner.
    String _navigateUrl = string.Empty;
    String _imageUrl = string.Empty;

    /// <summary>
    /// Initializes a new instance of the <see cref="C1LaunchPadItem" /> class.
    /// </summary>
    public C1LaunchPadItem() : base(HtmlTextWriterTag.Div) {
    }

    /// <summary>
    /// Gets or sets a value indicating whether the control is enabled.
    /// </summary>
    /// <value>
    /// <b>True</b> if the control is enabled; otherwise, <b>false</b>. The default is <b>true</b>.
    /// </value>
    [Json(true, true, true)]
    public override bool Enabled {
      get {
        return base.Enabled;
      }
      set {
        base.Enabled = value;
      }
    }


    /// <summary>
    /// Gets or sets the location of the graphic file
    /// for the thumb element.
    /// </summary>
    /// <remarks>
    /// <para>Use the <see cref="ImageUrl"/> property of
    /// the <see cref="C1LaunchPadItem"/> object to define the location
    /// of a graphic displayed in the <see cref="C1LaunchPage"/> thumb.  
    /// The <see cref="Text"/> property is used to customize the tooltip
    /// that is displayed when the user moves the mouse over the thumb.</para>
    /// </remarks>
    [DefaultValue("")]
    [C1Category("Category.Behavior"), UrlProperty()]
    [Json(true, true, "")]
    [C1Description("C1LaunchPadItem.ImageUrl")]
    [Layout(LayoutType.Behavior)]
    [Bindable(true)]
    [Editor(typeof(ImageUrlEditor), typeof(UITypeEditor))]
    public virtual string ImageUrl {
      get {
        return _imageUrl;
      }
      set {
        _imageUrl = value;
      }
    }

    /// <summary>
    /// Gets or sets the location of the page associated
    /// with a LaunchPad thumb.
    /// </summary>
    /// <remarks>
    /// <para>The <see cref="NavigateUrl"/> property defines the location
    ///   of the Web page or graphic that is displayed when a user
    ///   clicks on a thumb in the LaunchPad.</para>
    /// </remarks>
    [Layout(LayoutType.Behavior)]
    [C1Category("Category.Behavior"), UrlProperty()]
    [Json(true, true, "")]
    [C1Description("C1LaunchPadItem.NavigateUrl")]
    [Bindable(true)]
    [DefaultValue("")]
    public virtual string NavigateUrl {
      get {
        return _navigateUrl;
      }
      set {
        _navigateUrl = value;
      }
    }

    /// <summary>
    /// Gets or sets the status text (rolling text) associated
    /// with a LaunchPad thumb.
    /// </summary>
    /// <remarks>
    /// <para>The <see cref="StatusText"/> property is used to specify the text
    /// displayed in the rolling text area of the LaunchPad.</para>
    /// </remarks>
    [DefaultValue("")]
    [Layout(LayoutType.Appearance)]
    [Localizable(true)]
    [Bindable(true)]
    [C1Description("C1LaunchPadItem.StatusText")]
    [C1Category("Category.Appearance")]
    public string StatusText {
      get {
        // A null or unset value reads as an empty string, so callers can use Length without a null
        // check.
        string s = (string)ViewState["StatusText"];
        if (s != null)
          return s;
        else
          return string.Empty;
      }
      set {
        ViewState["StatusText"] = value;
      }
    }

    /// <summary>
    /// Gets or sets the tooltip display for the LaunchPad thumb.
    /// </summary>
    /// <remarks>
    /// <para>The <see cref="Text"/> property can be used to specify the
    /// tooltip text that is displayed when the user moves the mouse
    /// over the thumb in the <see cref="C1LaunchPad"/>.</para>
    /// </remarks>
    [Bindable(true)]
    [Localizable(true)]
    [Layout(LayoutType.Appearance)]
    [DefaultValue("")]
    [C1Description("C1LaunchPadItem.Text")]
    [C1Category("Category.Appearance")]
    public string Text {
      get {
        string s = (string)ViewState["Text"];
        if (s != null)
          return s;
        else
          return string.Empty;
      }
      set {
        ViewState["Text"] = value;
      }
    }

    #region ** overrides

    protected override void CreateChildControls() {
      base.CreateChildControls();
    }

    private string GetDisplayText(string text) {
      return text;
    }

    protected override void Render(HtmlTextWriter writer) {
      string origCssClass = CssClass;
      // The user's class is restored after rendering so the prefix is not stored or repeated on
      // the next render.
      CssClass = "C1LaunchPadItem C1Thumb " + origCssClass;

      base.Render(writer);

      CssClass = origCssClass;
    }

    /// <summary>
    /// Renders the child controls in an <see cref="C1LaunchPadItem"/> object.
    /// </summary>
    /// <param name="htmlTextWriter">The HTML text writer object containing the content to be rendered.</param>
    /// <remarks>
    /// <para>Typically, thumbs are defined in an <see cref="C1LaunchPage"/> element that is contained within a
    /// parent <see cref="C1LaunchPad"/> control.  Calling <b>RenderContents</b> ensures
    /// that the content is properly placed within the body of the LaunchPad.</para>
    /// </remarks>
    protected override void RenderContents(HtmlTextWriter htmlTextWriter) {
      HtmlTextWriterWrapper writer = new HtmlTextWriterWrapper(htmlTextWriter);
      // Without scripts the whole thumb is wrapped in a plain link; the closing tag at the end
      // must test the same condition so tags stay balanced.
      if (Common.IsJavascriptDisabled && !string.IsNullOrEmpty(NavigateUrl)) {
        writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Link");
        writer.AddAttribute(HtmlTextWriterAttribute.Href, ResolveUrl(NavigateUrl));
        writer.RenderBeginTag(HtmlTextWriterTag.A);
      }

      // StatusText is written as raw HTML, so markup in it reaches the page unchanged.
      if (StatusText.Length > 0) {
        if (StatusText.Length > 1) {
          // The width grows 4 px per character minus 1, for example 10 characters give 39 px; a
          // single character gets no width style.
          int statusWidth = StatusText.Length * 4;
          writer.AddStyleAttribute(HtmlTextWriterStyle.Width, (statusWidth - 1) + "px");
        }
        writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Status");
        writer.RenderBeginTag(HtmlTextWriterTag.Div);

        writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Text");
        writer.RenderBeginTag(HtmlTextWriterTag.Span);
        writer.Write(StatusText);
        writer.RenderEndTag();
        writer.RenderEndTag();
      }

      writer.AddAttribute(HtmlTextWriterAttribute.Title, Text);
      writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1ImageNode");
      writer.RenderBeginTag(HtmlTextWriterTag.Div);

      writer.AddAttribute(HtmlTextWriterAttribute.Border, "none");
      writer.AddAttribute(HtmlTextWriterAttribute.Alt, Text);
      string src = "";
      // With no ImageUrl, src is written as an empty attribute instead of being resolved.
      if (!string.IsNullOrEmpty(ImageUrl)) {
        src = ResolveClientUrl(ImageUrl);
      }
      writer.AddAttribute(HtmlTextWriterAttribute.Src, src);


      writer.RenderBeginTag(HtmlTextWriterTag.Img);

      writer.RenderEndTag();
      writer.RenderEndTag();

      writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Caption");
      writer.RenderBeginTag(HtmlTextWriterTag.Span);
      writer.Write(GetDisplayText(Text));
      writer.RenderEndTag();

      if (Common.IsJavascriptDisabled && !string.IsNullOrEmpty(NavigateUrl)) {
        writer.RenderEndTag();
      }
    }

    #endregion

    #region ** IUrlResolutionService impl

    /// <summary>
    /// Resolves the relative url to absolute path.
    /// </summary>
    /// <param name="url">Relative URL address.</param>
    /// <returns>Absolute URL address.</returns>
    string IUrlResolutionService.ResolveClientUrl(string url) {
      return ResolveUrl(url);
    }

    internal string ResolveUrl(string url) {
      // Resolution goes through the owning launch pad when one is set, so URLs resolve against its
      // naming context.
      if (_parent != null) {
        return _parent.ResolveUrl(url);
      }
      return ResolveClientUrl(url);
    }

    #endregion

    internal void SetParent(C1LaunchPad parent) {
      // we need it just to have access to this UrlResolutionService
      this._parent = parent;
    }
    #region ** Iservicesprovider members
    IComponent C1ITypedOwner.GetOwner() {
      return this._parent;
    }
    #endregion
  }
}
