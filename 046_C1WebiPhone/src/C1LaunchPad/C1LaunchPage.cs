namespace C1.Web.iPhone.C1LaunchPad {
  using System.Collections.ObjectModel;
  using System.ComponentModel;
  using System.ComponentModel.Design;
  using System.Drawing.Design;
  using System.Web.UI;
  using System.Web.UI.Design;
  using System.Web.UI.WebControls;

  /// <summary>
  /// Represents a Page element inside a LaunchPad.
  /// </summary>
  /// <remarks>
  /// <p>The <see cref="C1LaunchPage"/> class is used to create a programmatic
  /// interface to the <see cref="C1LaunchPage"/> elements in a parent <see cref="C1LaunchPad"/>
  /// control. To add <see cref="C1LaunchPadItem"/> objects to the page, use the
  /// <see cref="Items"/> collection; <see cref="VisibleItems"/> returns the visible ones.</p>
  /// </remarks>
  [ToolboxItem(false)]
  public class C1LaunchPage : IPhoneElement, INamingContainer {
    private Collection<C1LaunchPadItem> _thumbs;

    /// <summary>
    /// Initializes a new instance of the <see cref="C1LaunchPage"/> class.
    /// </summary>
    public C1LaunchPage() : base(HtmlTextWriterTag.Div) {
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
    /// Gets a <see cref="ControlCollection"/> object that represents the child controls for 
    /// the <see cref="C1LaunchPage"/> control.
    /// </summary>
    /// <returns>The collection of child controls for the specified server control. The default is an
    /// empty <see cref="ControlCollection"/>.</returns>
    /// <remarks>
    /// <p>The <see cref="C1LaunchPage"/> contains a <see cref="ControlCollection"/>
    /// object that represents all the child controls for a specified
    /// <see cref="C1LaunchPage"/> in your application. Use the <see cref="Controls"/>
    /// collection properties and methods to work with any server control that can be
    /// instantiated as a field of an <see cref="C1LaunchPage"/>.</p> 
    /// </remarks>

    public override ControlCollection Controls {
      get {
        // Forces Items to be copied into Controls before callers read the child list.
        EnsureChildControls();
        return base.Controls;
      }
    }

    /// <summary>
    /// Gets the collection of items in the control.
    /// </summary>
    /// <value>The collection of items in the control.</value>
    /// <remarks>
    /// <p>Use the <see cref="Items"/> property to access the collection of
    /// items in the control. Use the collection properties and
    /// methods to access and modify individual items and to add and
    /// remove additional items in the control.</p>
    /// </remarks>
    [MergableProperty(false)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [Json(true)]

    [NotifyParentProperty(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [RefreshProperties(RefreshProperties.All)]
    [C1Category("Category.Appearance")]
    [Layout(LayoutType.Appearance)]
    [C1Description("C1LaunchPage.Items")]
    public virtual Collection<C1LaunchPadItem> Items {
      get {
        if (_thumbs == null) {
          _thumbs = new Collection<C1LaunchPadItem>();
        }
        return _thumbs;
      }
    }

    /// <summary>
    /// Items that are visible in page.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    [Json(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public virtual Collection<C1LaunchPadItem> VisibleItems {
      get {
        // A new collection is built on each read, so adding to it does not change Items.
        Collection<C1LaunchPadItem> visibleItems = new Collection<C1LaunchPadItem>();
        for (int i = 0; i < Items.Count; i++) {
          if (Items[i].Visible) {
            visibleItems.Add(Items[i]);
          }
        }
        return visibleItems;
      }
    }

    /// <summary>
    /// Gets or sets the programmatic identifier for the server control.
    /// </summary>
    /// <value>The programmatic identifier assigned to the control. Default value is empty string.</value>
    /// <remarks>
    /// <p>The ID property provides the programmatic identifier for the control.
    /// This identifier is used to:</p>
    /// <list type="bullet">
    /// <item>
    /// <description>Provide a programmatic name for the control.</description>
    /// </item>
    /// <item>
    /// <description>Identify the control for the associated <b>FindControl</b> method.</description>
    /// </item>
    /// <item>
    /// <description>Identify the control during postbacks.</description>
    /// </item>
    /// </list>
    /// <p>Set the ID property at design time either in the page designier or
    /// in the HTML editor.</p>
    /// </remarks>
    [C1Category("Category.Appearance")]
    [Layout(LayoutType.Misc)]
    public override string ID {
      get {
        return base.ID;
      }
      set {
        base.ID = value;
      }
    }

    /// <summary>
    /// Gets or sets the width of the panel.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public override Unit Width {
      get {
        return base.Width;
      }
      set {
        base.Width = value;
      }
    }

    /// <summary>
    /// Gets or sets the height of the panel.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public override Unit Height {
      get {
        return base.Height;
      }
      set {
        base.Height = value;
      }
    }

    #region ** implementation
    protected override void CreateChildControls() {
      base.CreateChildControls();

      // Clearing first keeps repeated creation from adding items twice.
      Controls.Clear();

      for (int i = 0; i < Items.Count; i++) {
        Controls.Add(Items[i]);
      }

    }

    /// <summary>
    /// Adds the control's attributes to be rendered.
    /// </summary>    
    /// <param name="writer">An <see cref="HtmlTextWriter"/> object that represents the output stream to render HTML content on the client.</param>
    protected override void AddAttributesToRender(HtmlTextWriter writer) {
      base.AddAttributesToRender(writer);
    }

    protected override void Render(HtmlTextWriter writer) {
      EnsureChildControls();

      string origCssClass = CssClass;

      string cssClass = "C1LaunchPage C1Panel";
      if (!string.IsNullOrEmpty(origCssClass)) {
        cssClass += " ";
        cssClass += origCssClass;
      }

      CssClass = cssClass;

      // apply classNode css class
      base.Render(writer);

      // restore initial css class anyway [changeset 26706]
      CssClass = origCssClass;
    }

    /// <summary>
    /// Pours the content of the control to the specified HtmlTextWriter object.
    /// </summary>
    /// <param name="writer">The HtmlTextWriter object to which the control content is written.</param>
    protected override void RenderContents(HtmlTextWriter writer) {
      if (Items.Count == 0) {
        // A non-breaking space keeps an empty page from collapsing.
        writer.Write("&nbsp;");
      } else {
        // Renders every item, visible or not; each item's own Visible check decides its output.
        for (int i = 0; i < Items.Count; i++) {
          Items[i].RenderControl(writer);
        }
      }
    }
    #endregion
  }
}
