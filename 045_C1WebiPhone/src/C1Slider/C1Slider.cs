/*
 * Renders an iPhone-styled horizontal slider: an outer div holding a root panel with a decrement
 * button, a track (which holds the selected region and the thumb) and an increment button.
 * Settings are kept in ViewState. Setters store a value and call OnPropertyChanged, and the ones
 * that change markup also reset ChildControlsCreated so that CreateChildControls rebuilds the
 * tree. Values and events sent from the client come in through LoadPropertyFromClientData and
 * LoadEventFromClientData, and RaiseLoadedEvents raises ValueChanged later. OnPreRender registers
 * the control with the script manager and sets the flag that Render checks before it writes the
 * JSON state field and the script descriptors.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Drawing.Design;
using C1.Web.iPhone;
using C1.Util.Licensing;
using C1.Util.Localization;
using AttributeCollection = System.Web.UI.AttributeCollection;
using System.Web.UI.Design.WebControls;
using System.Drawing;
using System.IO;
using System.Web;
using System.Web.UI.Design;
using System.Xml.Serialization;

namespace C1.Web.iPhone.C1Slider
{
    /// <summary>
    /// Slider control with rapid user interface
    /// </summary>
    [LicenseProvider(typeof(p))]
    [Designer(typeof(C1.Web.iPhone.Design.C1SliderDesigner))]
    [ToolboxData("<{0}:C1Slider runat=server ></{0}:C1Slider>")]
    [ToolboxBitmap(typeof(C1.Web.iPhone.C1Slider.C1Slider), "C1Slider.png")]
    public class C1Slider : C1ThemeableControl, INamingContainer, IC1Serializable, IPostBackEventHandler, IPostBackDataHandler
    {
        /// <summary>
        /// CSS classes appended to the root panel's class list by CreateRootPanel when the matching
        /// Show* property is false, so the stylesheet can hide that part.
        /// </summary>
        const string DecButtonHidden = "C1DecButtonHidden";
        const string IncButtonHidden = "C1IncButtonHidden";
        const string ThumbHidden = "C1ThumbHidden";

        /// <summary>
        /// Hover and active class names for the three buttons, kept next to the other class
        /// constants.
        /// </summary>
        const string DecButtonHover = "C1DecButton-C1Hover";
        const string IncButtonHover = "C1IncButton-C1Hover";
        const string ThumbHover = "C1Thumb-C1Hover";
        const string DecButtonActive = "C1DecButton-C1Active";
        const string IncButtonActive = "C1IncButton-C1Active";
        const string ThumbActive = "C1Thumb-C1Active";

        /// <summary>
        /// Suffix joined to the visual-style class name by GetHorizontalCssClass, giving for
        /// example "C1Slider_IPhone-C1Horizontal".
        /// </summary>
        const string HorizontalStyle = "-C1Horizontal";
        /// <summary>
        /// Added to the root panel's classes when Enabled is false, so the disabled look comes from
        /// CSS rather than from removing elements.
        /// </summary>
        const string Disabled = "C1Disabled";

        /// <summary>
        /// Shared by the MaximumValue DefaultValue attribute and its getter, so the designer's
        /// default and the runtime fallback stay equal.
        /// </summary>
        private const int _DefaultMaximumValue = 100;

        /// <summary>
        /// Created in the constructor with this control passed twice; Render uses it to write the
        /// JSON data field outside design mode.
        /// </summary>
        private JsonSerializableHelper _state;

        public C1Slider()
            : base()
        {
            // Built here so that the JSON helper exists before any render pass.
            _state = new JsonSerializableHelper(this, this);
        }

        /// <summary>
        /// Raised from two places: the Value setter, when OnPropertyChanged returns true, and
        /// RaiseLoadedEvents, after the client reports a "ValueChanged" event.
        /// </summary>
        [C1Category("Category.Behavior")]
        [C1Description("C1Slider.ValueChanged")]
        public event C1SliderEventHandler ValueChanged;

        /// <summary>
        /// Gets or sets the change in value of a slider when dragging.
        /// Cannot be less that 1, default value is 1
        /// </summary>
        [Json(true)]
        [DefaultValue(1)]
        [C1Category("Category.Data")]
        [C1Description("C1Slider.Step")]
        public int Step
        {
            // A missing ViewState entry means the documented default of 1.
            get
            {
                object val = ViewState["Step"];
                if (val == null)
                {
                    return 1;
                }
                return (int)ViewState["Step"];
            }
            set
            {
                // Validation runs only when the value differs. Assigning 0 throws, and assigning
                // the current value does nothing.
                if (Step != value)
                {
                    if (value < 1)
                        throw new ArgumentException("Out Of Range");
                        
                    ViewState["Step"] = value;
                    OnPropertyChanged("Step");
                }
            }
        }

        /// <summary>
        /// Contains the properties and methods which are specific to the decrement button in the slider.
        /// </summary>
        [Json(true)]
        [NotifyParentProperty(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [C1Category("Category.Style")]
        [C1Description("C1Slider.DecrementButton")]
        public C1SliderButton DecrementButton
        {
            // Created lazily and owned by this slider. CreateDecrementButton reads its ImageUrl
            // each time the child tree is built.
            get
            {
                if (m_decButton == null)
                {
                    m_decButton = new C1SliderButton(this);
                }
                return m_decButton;
            }
        }
        //Fields
        private C1SliderButton m_decButton;

        /// <summary>
        /// Gets or sets the properties of the increment button.
        /// </summary>
        [Json(true)]
        [NotifyParentProperty(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [C1Category("Category.Style")]
        [C1Description("C1Slider.IncrementButton")]
        public C1SliderButton IncrementButton
        {
            // Created lazily in the same way; CreateIncrementButton reads its ImageUrl.
            get
            {
                if (m_incButton == null)
                {
                    m_incButton = new C1SliderButton(this);
                }
                return m_incButton;
            }
        }
        //Fields
        private C1SliderButton m_incButton;


        /// <summary>
        /// Gets or sets the properties of the thumb button.
        /// </summary>
        [Json(true)]
        [NotifyParentProperty(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [C1Category("Category.Style")]
        [C1Description("C1Slider.ThumbButton")]
        public C1SliderButton ThumbButton
        {
            // Created lazily; CreateThumbButton reads its ImageUrl.
            get
            {
                if (m_thumbButton == null)
                {
                    m_thumbButton = new C1SliderButton(this);
                }
                return m_thumbButton;
            }
        }
        //Fields
        private C1SliderButton m_thumbButton;

        /// <summary>
        /// Set only in OnPreRender. Render registers script descriptors only when it is true, so a
        /// render that skips PreRender emits no client-side descriptor.
        /// </summary>
        private bool needsScriptControlDescriptor;


        /// <summary>
        /// Defaults to 30 through the attribute. Changing it resets ChildControlsCreated because
        /// the design-time root panel copies this size.
        /// </summary>
        [Json(true)]
        [DefaultValue(typeof(Unit), "30")]
        [RefreshProperties(RefreshProperties.All)]
        public override Unit Height
        {
            get { return base.Height; }
            set
            {
                if (Height != value)
                {
                    ChildControlsCreated = false;
                    base.Height = value;
                    OnPropertyChanged("Height");
                }
            }
        }

        /// <summary>
        /// Resetting ChildControlsCreated matters because the design-time layout in
        /// CreateChildControls derives the track width from this width.
        /// </summary>
        [Json(true)]
        [RefreshProperties(RefreshProperties.All)]
        public override Unit Width
        {
            get { return base.Width; }
            set
            {
                if (Width != value)
                {
                    ChildControlsCreated = false;
                    base.Width = value;
                    OnPropertyChanged("Width");
                }
            }
        }

        /// <summary>
        /// Overridden only to add the Json attribute, so the unique ID goes out with the other
        /// Json-marked properties.
        /// </summary>
        [Json(true)]
        public override string UniqueID
        {
            get { return base.UniqueID; }
        }

        /// <summary>
        /// Gets or sets the value of the slider.
        /// </summary>
        [Json(true)]
        [DefaultValue(0)]
        [RefreshProperties(RefreshProperties.All)]
        [NotifyParentProperty(true)]
        [C1Category("Category.Data")]
        [C1Description("C1Slider.Value")]
        public int Value
        {
            // An absent entry reads as 0, which matches the DefaultValue attribute.
            get
            {
                object val = ViewState["Value"];
                if (val == null)
                {
                    return 0;
                }
                return (int)ViewState["Value"];
            }
            set
            {
                // ViewState is written before OnPropertyChanged runs, so a ValueChanged handler
                // that reads Owner.Value sees the new number. No clamping to MinimumValue or
                // MaximumValue happens here.
                if (Value != value)
                {
                    ViewState["Value"] = value;
                    if (OnPropertyChanged("Value") && ValueChanged != null)
                    {
                        ValueChanged(this, new C1SliderEventArgs(this));
                    }
                }
            }
        }


        /// <summary>
        /// Gets or sets the maximum value of the slider.
        /// </summary>
        [Json(true)]
        [DefaultValue(_DefaultMaximumValue)]
        [C1Category("Category.Data")]
        [C1Description("C1Slider.MaximumValue")]
        public int MaximumValue
        {
            // An absent entry falls back to the shared 100 constant.
            get
            {
                object val = ViewState["MaximumValue"];
                if (val == null)
                {
                    return _DefaultMaximumValue;
                }
                return (int)ViewState["MaximumValue"];
            }
            set
            {
                // Nothing here compares the maximum with MinimumValue. ValueToPixels returns 0
                // only when the two are equal.
                if (MaximumValue != value)
                {
                    ViewState["MaximumValue"] = value;
                    OnPropertyChanged("MaximumValue");
                }
            }
        }


        /// <summary>
        /// Gets or sets the minimum value of the slider.
        /// </summary>
        [Json(true)]
        [DefaultValue(0)]
        [C1Category("Category.Data")]
        [C1Description("C1Slider.MinimumValue")]
        public int MinimumValue
        {
            // An absent entry reads as 0.
            get
            {
                object val = ViewState["MinimumValue"];
                if (val == null)
                {
                    return 0;
                }
                return (int)ViewState["MinimumValue"];
            }
            set
            {
                if (MinimumValue != value)
                {
                    ViewState["MinimumValue"] = value;
                    OnPropertyChanged("MinimumValue");
                }
            }
        }

        [Json(true)]
        [DefaultValue(true)]
        [C1Category("Category.Appearance")]
        [C1Description("C1Slider.ShowDecrementButton")]
        public bool ShowDecrementButton
        {
            // An absent entry counts as true, so the button is shown until the property is set to
            // false.
            get
            {
                return ViewState["ShowDecrementButton"] == null || (bool)ViewState["ShowDecrementButton"];
            }
            set
            {
                // Resetting ChildControlsCreated makes CreateRootPanel run again and add or drop
                // the C1DecButtonHidden class.
                if (ShowDecrementButton != value)
                {
                    ChildControlsCreated = false;
                    ViewState["ShowDecrementButton"] = value;
                    OnPropertyChanged("ShowDecrementButton");
                }
            }
        }


        [Json(true)]
        [DefaultValue(true)]
        [C1Category("Category.Appearance")]
        [C1Description("C1Slider.ShowIncrementButton")]
        public bool ShowIncrementButton
        {
            // Same default-to-true reading as ShowDecrementButton.
            get
            {
                return ViewState["ShowIncrementButton"] == null || (bool)ViewState["ShowIncrementButton"];
            }
            set
            {
                if (ShowIncrementButton != value)
                {
                    // The rebuild updates both the C1IncButtonHidden class and the design-time
                    // Visible flag set on the increment button in CreateChildControls.
                    ChildControlsCreated = false;
                    ViewState["ShowIncrementButton"] = value;
                    OnPropertyChanged("ShowIncrementButton");
                }
            }
        }


        [Json(true)]
        [DefaultValue(true)]
        [C1Category("Category.Appearance")]
        [C1Description("C1Slider.ShowThumbButton")]
        public bool ShowThumbButton
        {
            // Same default-to-true reading. At design time this value also sets the thumb
            // element's Visible flag.
            get
            {
                return ViewState["ShowThumbButton"] == null || (bool)ViewState["ShowThumbButton"];
            }
            set
            {
                if (ShowThumbButton != value)
                {
                    // The rebuild updates C1ThumbHidden on the root panel and, at design time, the
                    // thumb's visibility.
                    ChildControlsCreated = false;
                    ViewState["ShowThumbButton"] = value;
                    OnPropertyChanged("ShowThumbButton");
                }
            }
        }


        /// <summary>
        /// Gets or sets a value indicating whether the control automatically posts back to the server when the
        /// slider value changes.
        /// </summary>
        [Json(true)]
        [DefaultValue(false)]
        [LayoutAttribute(LayoutType.Behavior)]
        [C1Category("Category.Behavior")]
        [C1Description("C1Slider.AutoPostBack")]
        public bool AutoPostBack
        {
            // An absent entry counts as false. The setter does not reset child controls, because
            // markup does not depend on this value.
            get { return ViewState["AutoPostBack"] != null && (bool)ViewState["AutoPostBack"]; }
            set
            {
                if (AutoPostBack != value)
                {
                    ViewState["AutoPostBack"] = value;
                    OnPropertyChanged("AutoPostBack");
                }
            }
        }

        [LayoutAttribute(LayoutType.Behavior)]
        [C1Category("Category.Behavior")]
        [C1Description("C1Slider.EnableViewState")]
        public override bool EnableViewState
        {
            // Overridden only to attach the Behavior layout attribute and designer category. Both
            // accessors pass straight through to the base.
            get { return base.EnableViewState; }
            set
            {
                base.EnableViewState = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the control is visible on the page or within its parent control for runtime.
        /// </summary>
        [Json(true)]
        [LayoutAttribute(LayoutType.Behavior)]
        public override bool Visible
        {
            // The setter reports the change through OnPropertyChanged like the data properties,
            // and the Json attribute includes it in client state.
            get { return base.Visible; }
            set
            {
                if (Visible != value)
                {
                    base.Visible = value;
                    OnPropertyChanged("Visible");
                }
            }
        }

        ///<summary>
        ///Gets the HTML tag that is used to create the control.
        ///</summary>
        protected override HtmlTextWriterTag TagKey
        {
            // The outer element is a div. CreateChildControls places a second div-based panel, the
            // root panel, inside it.
            get { return HtmlTextWriterTag.Div; }
        }

        [C1Category("Category.Behavior")]
        [C1Description("C1Slider.TrackMarginLeft")]
        [DefaultValue(5)]
        [Json(true)]
        public int TrackMarginLeft
        {
            // Defaults to 5. At design time it is part of the gap between the decrement button and
            // the track, and it narrows the track.
            get
            {
                if (ViewState["TrackMarginLeft"] != null)
                    return (int)ViewState["TrackMarginLeft"];
                return 5;
            }
            set
            {
                if (TrackMarginLeft != value)
                {
                    ViewState["TrackMarginLeft"] = value;
                    OnPropertyChanged("TrackMarginLeft");
                }
            }
        }

        [C1Category("Category.Behavior")]
        [C1Description("C1Slider.TrackMarginRight")]
        [DefaultValue(5)]
        [Json(true)]
        public int TrackMarginRight
        {
            // Defaults to 5 and is subtracted from the design-time track width along with
            // TrackMarginLeft.
            get
            {
                if (ViewState["TrackMarginRight"] != null)
                    return (int)ViewState["TrackMarginRight"];
                return 5;
            }
            set
            {
                if (TrackMarginRight != value)
                {
                    ViewState["TrackMarginRight"] = value;
                    OnPropertyChanged("TrackMarginRight");
                }
            }
        }

        /// <summary>
        /// A fresh array with a single "IPhone" entry, which matches the "C1Slider_IPhone" fallback
        /// name in GetVisualStyleCssName.
        /// </summary>
        public override string[] EmbeddedVisualStyles
        {
            get
            {
                return new string[] { "IPhone" };
            }
        }

        #region Hide inherited properties
        /// <summary>
        /// Hidden from the designer and IntelliSense; the accessors pass through to the base.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string ToolTip
        {
            get { return base.ToolTip; }
            set { base.ToolTip = value; }
        }

        /// <summary>
        /// Hidden like the other inherited style properties. Its setter also resets
        /// ChildControlsCreated so that the child tree is rebuilt.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Color BackColor 
        { 
            get { return base.BackColor; } 
            set 
            {
                ChildControlsCreated = false;
                base.BackColor = value; 
            } 
        }
        /// <summary>
        /// Hidden from designers and editors; it passes through to the base.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Color BorderColor 
        { 
            get { return base.BorderColor; } 
            set { base.BorderColor = value; } 
        }
        /// <summary>
        /// Hidden from designers and editors; it passes through to the base.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override BorderStyle BorderStyle 
        { 
            get { return base.BorderStyle; } 
            set { base.BorderStyle = value; } 
        }
        /// <summary>
        /// Hidden from designers and editors; it passes through to the base.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Unit BorderWidth 
        { 
            get { return base.BorderWidth; } 
            set { base.BorderWidth = value; } 
        }
        #endregion /*Hide inherited properties*/

        #region ** Client side events
        /// <summary>
        /// A value, in JScript, indicating the client-side event handler that should be
        /// called when the control is initialized.
        /// Note that you must create the control's script yourself. (Visual Studio will
        /// attempt to create a script if you double-click on any of the properties in the
        /// Client Events tab. Rename the script, if necessary, so that you don't lose
        /// it.)
        /// </summary>
        [C1Category("Category.ClientSideEvents")]
        [C1Description("C1Slider.OnClientLoad")]
        [ClientSideHandlerArgs("sender, eventargs")]
        [Json(true, true, "")]
        [Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(UITypeEditor))]
        [DefaultValue("")]
        public string OnClientLoad
        {
            // Returns an empty string when the entry is absent, which matches the DefaultValue of
            // "". Unlike the data properties, the setter writes ViewState directly and does not
            // call OnPropertyChanged.
            get
            {
                if (this.ViewState["OnClientLoad"] != null)
                {
                    return (string)this.ViewState["OnClientLoad"];
                }
                return string.Empty;
            }
            set
            {
                this.ViewState["OnClientLoad"] = value;
            }
        }

        /// <summary>
        /// Handler name stored in ViewState, defaulting to an empty string. The
        /// ClientSideHandlerArgs attribute declares the handler's arguments as the slider and a
        /// cancel object.
        /// </summary>
        [C1Category("Category.ClientSideEvents")]
        [C1Description("C1Slider.OnClientBeforeValueChange", "Fires on client side before the slider value is changed. Event is cancelable.")]
        [ClientSideHandlerArgs("oSlider, cancelArgs")]
        [Json(true, true, "")]
        [Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(UITypeEditor))]
        [DefaultValue("")]
        public string OnClientBeforeValueChange
        {
            // An absent entry reads as the empty string.
            get
            {
                if (this.ViewState["OnClientBeforeValueChange"] != null)
                {
                    return (string)this.ViewState["OnClientBeforeValueChange"];
                }
                return string.Empty;
            }
            set
            {
                this.ViewState["OnClientBeforeValueChange"] = value;
            }
        }

        /// <summary>
        /// A value, in JScript, indicating the client-side event handler that should be
        /// called when the slider value changes.
        /// </summary>
        [C1Category("Category.ClientSideEvents")]
        [C1Description("C1Slider.OnClientValueChanged")]
        [ClientSideHandlerArgs("oSlider")]
        [Json(true, true, "")]
        [Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(UITypeEditor))]
        [DefaultValue("")]
        public string OnClientValueChanged
        {
            // An absent entry reads as the empty string. Like the other client-event properties,
            // the setter bypasses OnPropertyChanged.
            get
            {
                if (this.ViewState["OnClientValueChanged"] != null)
                {
                    return (string)this.ViewState["OnClientValueChanged"];
                }
                return string.Empty;
            }
            set
            {
                this.ViewState["OnClientValueChanged"] = value;
            }
        }

        #endregion
        #region methods

        /// <summary>
        /// Lets other classes in this assembly force CreateChildControls to run again on the next
        /// EnsureChildControls call.
        /// </summary>
        internal void InvalidateChildControls()
        {
            ChildControlsCreated = false;
        }

        /// <summary>
        /// Looks up the property by exact, case-sensitive name through TypeDescriptor and sets it.
        /// If no property matches, the call returns without doing anything and without throwing.
        /// </summary>
        private void SetPropertyValue(object component, string propertyName, object value)
        {
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(component);
            PropertyDescriptor prop = props.Find(propertyName, false);
            if (prop != null)
            {
                prop.SetValue(component, value);
            }
        }

        /// <summary>
        /// Return the decrement button.
        /// </summary>
        /// <returns>HtmlGenericControl</returns>
        private HtmlGenericControl CreateDecrementButton()
        {
            // A plain div whose look comes from the C1DecButton class. An inline background image
            // is added only when DecrementButton.ImageUrl is non-empty, and the URL is resolved
            // relative to this control.
            HtmlGenericControl decButton = new HtmlGenericControl("DIV");
            decButton.Attributes.Add("class", string.Format("{0}", "C1DecButton"));
            if (DecrementButton.ImageUrl != "")
            {
                decButton.Style.Add(HtmlTextWriterStyle.BackgroundImage, ResolveClientUrl(DecrementButton.ImageUrl));
            }
            return decButton;
        }

        /// <summary>
        /// Returns the track.
        /// </summary>
        /// <returns></returns>
        private Panel CreateTrack()
        {
            // A panel with the C1Track class. Its width and left offset are set only at design
            // time, in CreateChildControls.
            Panel sliderPath = new Panel();
            sliderPath.CssClass = "C1Track";
            return sliderPath;
        }

        /// <summary>
        /// Return the increment button.
        /// </summary>
        /// <returns>HtmlGenericControl</returns>
        private HtmlGenericControl CreateIncrementButton()
        {
            // Built the same way as the decrement button, using the C1IncButton class and
            // IncrementButton.ImageUrl.
            HtmlGenericControl incButton = new HtmlGenericControl("DIV");
            incButton.Attributes.Add("class", string.Format("{0}", "C1IncButton"));
            if (IncrementButton.ImageUrl != "")
            {
                incButton.Style.Add(HtmlTextWriterStyle.BackgroundImage, ResolveClientUrl(IncrementButton.ImageUrl));
            }
            return incButton;
        }

        /// <summary>
        /// Returns the selected region.
        /// </summary>
        /// <returns></returns>
        private Panel CreateSelectedRegion()
        {
            // A panel with the C1SelectedRegion class. At design time its CSS width equals the
            // pixel position of Value on the track.
            Panel selectedRegion = new Panel();
            selectedRegion.CssClass = "C1SelectedRegion";
            return selectedRegion;
        }

        /// <summary>
        /// Return the thumb button.
        /// </summary>
        /// <returns>HtmlGenericControl</returns>
        private HtmlGenericControl CreateThumbButton()
        {
            // A div with the C1Thumb class, with an optional inline background image taken from
            // ThumbButton.ImageUrl.
            HtmlGenericControl thumbButton = new HtmlGenericControl("DIV");
            thumbButton.Attributes.Add("class", string.Format("{0}", "C1Thumb"));
            if (ThumbButton.ImageUrl != "")
            {
                thumbButton.Style.Add(HtmlTextWriterStyle.BackgroundImage, ResolveClientUrl(ThumbButton.ImageUrl));
            }
            HtmlGenericControl spanContainer = new HtmlGenericControl("span");
            // Only at design time is the thumb hidden through Visible. At runtime the root panel's
            // C1ThumbHidden class does that job.
            if (!DesignMode)
            {
                spanContainer.InnerText = "ThumbButton";
            }
            else
            {
                spanContainer.InnerText = ".";
                thumbButton.Visible = ShowThumbButton;
            }     
            return thumbButton;
        }

        private Panel CreateRootPanel()
        {
            // Collects its CSS classes in a fixed order. For example, with ShowDecrementButton and
            // Enabled both false the class becomes "C1SliderContainer C1DecButtonHidden
            // C1Disabled".
            Panel root = new Panel();
            root.CssClass = "C1SliderContainer";
            // The root panel takes the control's own size only in the designer, where there is no
            // client script to lay it out.
            if (IsDesignMode)
            {
                root.Width = this.Width;
                root.Height = this.Height;
            }
            if (!ShowDecrementButton)
            {
                root.CssClass += string.Format(" {0}", DecButtonHidden);
            }
            if (!ShowIncrementButton)
            {
                root.CssClass += string.Format(" {0}", IncButtonHidden);
            }
            if (!ShowThumbButton)
            {
                root.CssClass += string.Format(" {0}", ThumbHidden);
            }
            if (!Enabled)
            {
                root.CssClass += string.Format(" {0}", Disabled);
            }
            return root;
        }

        /// <summary>
        /// Builds the tree root &gt; [decrement, track &gt; [selected region, thumb], increment].
        /// Calling Controls.Clear first stops a rebuild, caused by a setter resetting
        /// ChildControlsCreated, from doubling the children.
        /// </summary>
        protected override void CreateChildControls()
        {
            Controls.Clear();
            Panel root = CreateRootPanel();

            Panel track = CreateTrack();
            HtmlGenericControl decButton = CreateDecrementButton();

            Panel selectedRegion = CreateSelectedRegion();
            HtmlGenericControl thumb = CreateThumbButton();
            HtmlGenericControl incButton = CreateIncrementButton();

            // Only the designer gets pixel positions computed on the server. At runtime, positions
            // are left to the client script and the stylesheet.
            if (IsDesignMode)
            {
                incButton.Visible = ShowIncrementButton;
                int width = Common.FindPixelWidthValue(this.Width, this.Style, 300);
                int decWidth = Common.FindPixelWidthValue(Unit.Empty, decButton.Style, 30);
                int incWidth = Common.FindPixelWidthValue(Unit.Empty, incButton.Style, 30);
                // Worked example: if FindPixelWidthValue yields 300, 30 and 30, with both margins
                // at 5, the track is 300 − 30 − 30 − 10 = 230px wide and starts at 35px.
                int trackWidth = width - decWidth - incWidth - (this.TrackMarginLeft + this.TrackMarginRight);
                // A zero or negative result, from a slider narrower than its buttons and margins,
                // leaves the track width unset.
                if (trackWidth > 0)
                {
                    track.Width = Unit.Pixel(trackWidth);
                }
                track.Style[HtmlTextWriterStyle.Left] = (decWidth + TrackMarginLeft).ToString() + "px";
                int thumbWidth = Common.FindPixelWidthValue(Unit.Empty, thumb.Style, 44);

                selectedRegion.Style[HtmlTextWriterStyle.Left] = "0px";
                int value = this.Value;
                // The pixel offset is measured from the track's left edge. With a 230px track, a
                // range of 0–100 and Value 50, this gives 115.
                int selectedWidth = this.ValueToPixels((double)value, trackWidth);

                selectedRegion.Style[HtmlTextWriterStyle.Width] = selectedWidth.ToString() + "px";
                // Centers the thumb on the value. With a thumb width of 44, the left edge is 115 −
                // 22 = 93px.
                thumb.Style[HtmlTextWriterStyle.Left] = (selectedWidth - thumbWidth / 2).ToString() + "px";
            }

            // The order of these Add calls is the DOM order the stylesheet and client script work
            // with: decrement, then track, then increment, with the thumb after the selected
            // region inside the track.
            root.Controls.Add(decButton);
            track.Controls.Add(selectedRegion);
            track.Controls.Add(thumb);
            root.Controls.Add(track);
            root.Controls.Add(incButton);
            Controls.Add(root);
            // The children are rebuilt from the slider's own properties on every pass, so any view
            // state they collected is discarded.
            ClearChildViewState();
        }

        /// <summary>
        /// Maps a value linearly onto the track. The difference from the minimum is cast to int
        /// before the multiply, and the division truncates. With minimum 0, maximum 100, a 230px
        /// track and value 33, the result is 33·230/100 = 75.
        /// </summary>
        private int ValueToPixels(double value, int trackWidth)
        {
            int min = this.MinimumValue;
            int max = this.MaximumValue;
            int range = max - min;
            // An equal minimum and maximum would mean dividing by zero, so 0 is returned instead.
            if (range == 0)
            {
                return 0;
            }
            int pixels = (int)(value - min) * trackWidth / range;
            return pixels;
        }

        /// <summary>
        /// An empty VisualStyle falls back to "C1Slider_IPhone"; a style named "X" gives
        /// "C1Slider_X".
        /// </summary>
        internal string GetVisualStyleCssName()
        {
            if (VisualStyle != String.Empty)
            {
                return String.Format("C1Slider_{0}", VisualStyle);
            }
            return "C1Slider_IPhone";
        }

        /// <summary>
        /// Appends "-C1Horizontal" to the style class. GetVisualStyleCssName never returns an empty
        /// string, so the suffixed form is always produced.
        /// </summary>
        private string GetHorizontalCssClass()
        {
            string visualStyle = GetVisualStyleCssName();
            string visualStyleCss = "";
            if (visualStyle != "")
            {
                visualStyleCss = visualStyle + HorizontalStyle;
            }
            return visualStyleCss;
        }

        /// <summary>
        /// Registering for postback here, as well as in OnPreRender, means the page calls this
        /// control's postback data loading even when no form field posts under its UniqueID.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // render 2 way binding values
            Page.RegisterRequiresPostBack(this);
        }


        /// <summary>
        /// Raises the System.Web.UI.Control.PreRender event.
        /// </summary>
        /// <param name="e">An System.EventArgs that contains the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            // Runtime stylesheet registration and postback registration are both skipped in the
            // designer, where there is no live Page request.
            base.OnPreRender(e);
            if (!IsDesignMode)
            {
                ThemeHelper.RegisterRunTimeVisualStyle();
            }
            if (!IsDesignMode && Page != null)
            {
                // RegisterRequiresRaiseEvent has the page call this control's postback event
                // handler on the next postback.
                Page.RegisterRequiresRaiseEvent(this);
                Page.RegisterRequiresPostBack(this);
            }

            // The script manager registration comes before the flag is set. Render then emits the
            // descriptors only for controls that reached this point.
            CurrentScriptManager.RegisterScriptControl<C1Slider>(this);
            needsScriptControlDescriptor = true;
        }

        private string GetPostBackReference()
        {
            // Produces the client script call that posts back with this control as the event
            // target and an empty argument.
            return Page.ClientScript.GetPostBackEventReference(this, String.Empty); //you can pass some data    
        }

        /// <summary>       
        /// Adds HTML attributes and styles that need to be rendered to the specified System.Web.UI.HtmlTextWriterTag.        
        /// This method is used primarily by control developers.        
        /// </summary>        
        /// <param name="writer">An System.Web.UI.HtmlTextWriter that represents the output stream to render HTML content on the client.</param>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // EnsureID makes sure an ID exists before the attributes are written.
            EnsureID();
            var cssClass = CssClass;
            // The user's CssClass is swapped out only for the duration of
            // base.AddAttributesToRender. The rendered class becomes, for example, "C1Control
            // C1Slider C1Slider_IPhone-C1Horizontal myClass". It is then restored, so the composed
            // prefix is never stored and does not pile up across renders.
            CssClass = string.Format("C1Control C1Slider {0} {1}", GetHorizontalCssClass(), cssClass);
            base.AddAttributesToRender(writer);
            CssClass = cssClass ;
        }
        protected override void Render(HtmlTextWriter writer)
        {
            // Builds the child tree, if a setter reset it, before the base writes the outer div
            // and its children.
            EnsureChildControls();
            base.Render(writer);

            // The JSON field and the script descriptors follow the div's closing tag and are
            // written only at runtime.
            if (!IsDesignMode)
            {
                _state.RenderJsonDataField(writer);
                if (needsScriptControlDescriptor)
                {
                    CurrentScriptManager.RegisterScriptDescriptors(this);
                }
            }
        }

        /// <summary>
        /// Overridden. Outputs server control content to a provided System.Web.UI.HtmlTextWriter
        /// object and stores tracing information about the control if tracing is enabled.
        /// </summary>
        /// <param name="writer">The System.Web.UI.HtmlTextWriter object that receives the control content.</param>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            // After the child panels, this writes whatever design-time visual style markup the
            // theme helper produces.
            base.RenderContents(writer);

            ThemeHelper.RenderDesignTimeVisualStyle(writer);
        }

        #region client state manager, json serialization and scripts


        /// <summary>
        /// Build a collection of ScriptDescriptors.
        /// </summary>
        /// <returns>The collection of ScriptDescriptor objects associated with this object.</returns>
        protected override System.Collections.Generic.List<ScriptDescriptor> GetScriptDescriptors()
        {
            // Adds one descriptor binding the client class "C1.Web.iPhone.C1Slider.C1Slider" to
            // this ClientID. That name has to match the type defined in the client script
            // registered below.
            List<ScriptDescriptor> control = base.GetScriptDescriptors();

            ScriptControlDescriptor descriptor = new ScriptControlDescriptor("C1.Web.iPhone.C1Slider.C1Slider", ClientID);
            control.Add(descriptor);
            return control;
        }

        /// <summary>
        /// Build a collection of ScriptReference objects.
        /// </summary>
        /// <returns>The collection of ScriptReference objects associated with this object.</returns>
        protected override System.Collections.Generic.List<System.Web.UI.ScriptReference> GetScriptReferences()
        {
            // Combines the base references with the slider's own list, so page-level script
            // manager registration and manual registration use the same set.
            List<ScriptReference> control = base.GetScriptReferences();
            control.AddRange(GetControlScriptReferences());
            return control;
        }

        /// <summary>
        /// GetControlScriptReferences generate a JavaScript reference to client-side widget.
        /// Use following code to register JavaScript for client script manager.
        /// ScriptManager.GetCurrent(Page).Scripts.AddRange(C1Slider.GetControlScriptReferences());
        /// </summary>
        /// <returns>A simple list of ScriptReference.</returns>
        public static List<ScriptReference> GetControlScriptReferences()
        {
            // Public and static so that pages can register the scripts without an instance. The
            // shared framework references come first, ahead of the slider's own script, in that
            // order.
            List<ScriptReference> scripts = new List<ScriptReference>();

            scripts.AddRange(FrameworkStringConstants.GetPSReferences());

            const string filePath = "C1.Web.iPhone.C1Slider.Resources.C1SliderClient.js";
            ScriptReference widgetScript;

            // Loads the embedded client script from the assembly named by the second argument,
            // with NotifyScriptLoaded turned on.
            widgetScript = new ScriptReference(filePath, "C1.Web.iPhone.3");
            widgetScript.NotifyScriptLoaded = true;
            scripts.Add(widgetScript);
            return scripts;
        }

        /// <summary>
        /// Only Value, MinimumValue, MaximumValue and Enabled are applied. Any other name, or a
        /// null value, is ignored. Values go through the public setters, so a changed Value can
        /// raise ValueChanged here.
        /// </summary>
        protected override void LoadPropertyFromClientData(string propertyName, object value)
        {
            if (value != null)
            {
                switch (propertyName)
                {
                    case "Value":
                        Value = Convert.ToInt32(value);
                        break;
                    case "MinimumValue":
                        MinimumValue = Convert.ToInt32(value);
                        break;
                    case "MaximumValue":
                        MaximumValue = Convert.ToInt32(value);
                        break;
                    case "Enabled":
                        Enabled = Convert.ToBoolean(value);
                        break;
                }
            }
            // Runs for every property name, even ignored ones, so the next render rebuilds the
            // child tree and reflects the new values and the Enabled state.
            ChildControlsCreated = false;

        }

        /// <summary>
        /// Set when the client reports a ValueChanged event and cleared when RaiseLoadedEvents
        /// handles it.
        /// </summary>
        private bool _fireValueChanged;

        /// <summary>
        /// Only "ValueChanged" is recorded here and reported as handled; every other event name
        /// goes to the base.
        /// </summary>
        protected override bool LoadEventFromClientData(string eventName)
        {
            if (eventName == "ValueChanged")
            {
                _fireValueChanged = true;
                return true;
            }
            return base.LoadEventFromClientData(eventName);
        }

        /// <summary>
        /// The flag is cleared before the handlers run, so each recorded client event raises
        /// ValueChanged once. OnPropertyChanged("Value") is then called whether or not a handler is
        /// attached.
        /// </summary>
        protected override void RaiseLoadedEvents()
        {
            if (_fireValueChanged)
            {
                _fireValueChanged = false;
                if (ValueChanged != null)
                {
                    ValueChanged(this, new C1SliderEventArgs(this));
                }
                OnPropertyChanged("Value");
            }
        }
        #endregion

        #region ** ISerializable implementation
        /// <summary>
        /// Serializes this instance to a file.
        /// </summary>
        /// <param name="filename">The name of the layout file.</param>
        public void SaveLayout(string filename)
        {
            // A new serializer wraps this instance on each call, so no serializer state is kept
            // between calls.
            C1SliderSerializer serializer = new C1SliderSerializer(this);
            serializer.SaveLayout(filename);
        }

        /// <summary>
        /// Serializes this instance to a stream.
        /// </summary>
        /// <param name="stream">The input System.IO.Stream instance.</param>
        public void SaveLayout(Stream stream)
        {
            C1SliderSerializer serializer = new C1SliderSerializer(this);
            serializer.SaveLayout(stream);
        }

        /// <summary>
        /// Populates the component with the data from a external file.
        /// </summary>
        /// <param name="filename">The name of the layout file.</param>
        public void LoadLayout(string filename)
        {
            // Loads every layout category by passing LayoutType.All.
            LoadLayout(filename, LayoutType.All);
        }

        /// <summary>
        /// Deserialize this instance from a stream.
        /// </summary>
        /// <param name="stream">The input System.IO.Stream instance.</param>
        public void LoadLayout(Stream stream)
        {
            // Loads every layout category from the stream by passing LayoutType.All.
            LoadLayout(stream, LayoutType.All);
        }

        /// <summary>
        /// Populates the component with the data from a external file.
        /// </summary>
        /// <param name="filename">The name of the layout file.</param>
        /// <param name="layoutTypes">The custom layout types.</param>
        public void LoadLayout(string filename, LayoutType layoutTypes)
        {
            // The layoutTypes argument is handed unchanged to the serializer, which writes into
            // this instance.
            C1SliderSerializer serializer = new C1SliderSerializer(this);
            serializer.LoadLayout(filename, layoutTypes);

        }

        /// <summary>
        /// Deserialize an instance from a stream.
        /// </summary>
        /// <param name="stream">The input System.IO.Stream instance.</param>
        /// <param name="layoutTypes">The custom layout types.</param>
        public void LoadLayout(Stream stream, LayoutType layoutTypes)
        {
            // Same as the file overload, except that the data is read from the stream.
            C1SliderSerializer serializer = new C1SliderSerializer(this);
            serializer.LoadLayout(stream, layoutTypes);
        }
        #endregion /*ISerializable implementation*/
        #endregion


        #region ** theme support
        /// <summary>
        /// Registers the slider stylesheet for the owner's visual style under the key
        /// "C1Slider.&lt;theme&gt;.F". For embedded styles it uses the web resource
        /// "C1.Web.iPhone.C1Slider.VisualStyles.&lt;theme&gt;.styles.css". Otherwise the path is
        /// "&lt;VisualStylePath&gt;/&lt;theme&gt;/C1Slider/styles.css".
        /// </summary>
        internal static void RegisterRunTimeStyleSheets(C1ThemeHelper themeHelper, C1.Web.iPhone.C1NavigationList.C1NavigationList owner, System.Web.UI.Page page)
        {
            string theme = owner.VisualStyle;
            string embeddedCss, embeddedCssUrl;
            if (owner.UseEmbeddedVisualStyles)
            {
                // Embedded styles return early, so only one of the two stylesheets is registered.
                embeddedCss = "C1.Web.iPhone.C1Slider.VisualStyles." + theme + ".styles.css";
                embeddedCssUrl = page.ClientScript.GetWebResourceUrl(typeof(C1Slider), embeddedCss);
                themeHelper.RegisterRunTimeStyleSheet(embeddedCssUrl, "C1Slider." + theme + ".F");
                return;
            }
            string cssFileLocation = owner.VisualStylePath + "/" + theme + "/C1Slider/styles.css";
            themeHelper.RegisterRunTimeStyleSheet(cssFileLocation, "C1Slider." + theme + ".F");
        }
        #endregion /*theme support*/
    }

    /// <summary>
    /// Provides properties and methods which are specific to the Increment, Decrement and thumb buttons of the slider.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class C1SliderButton
    {
        /// <summary>
        /// The slider that created this button through the lazy getters on C1Slider.
        /// </summary>
        internal C1Slider owner;

        /// <summary>
        /// Internal, so only code in this assembly creates buttons; the slider's getters create one
        /// for each of its three buttons.
        /// </summary>
        internal C1SliderButton(C1Slider owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Get or set the image path which serves as the background image for the button. 
        /// </summary>
        [Json(true)]
        [LayoutAttribute(LayoutType.Appearance)]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(UITypeEditor))]
        [C1Category("Category.Appearance")]
        [C1Description("C1SliderButton.ImageUrl")]
        public string ImageUrl
        {
            get
            {
                // Null is normalized to "", which lets the Create*Button methods test for an image
                // with a plain comparison against "".
                return m_imageUrl == null ? "" : m_imageUrl;
            }
            set
            {
                m_imageUrl = value;
            }
        }
        private string m_imageUrl;

        /// <summary>
        /// Get or set the image path which serves as the background image for the button
        /// when it is pressed.
        /// </summary>
        [Json(true)]
        [LayoutAttribute(LayoutType.Appearance)]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(UITypeEditor))]
        [C1Category("Category.Appearance")]
        [C1Description("C1SliderButton.PressedImageUrl")]
        public string PressedImageUrl
        {
            get
            {
                // Null is normalized to "", in the same way as ImageUrl.
                return m_pressedImageUrl == null ? "" : m_pressedImageUrl;
            }
            set
            {
                m_pressedImageUrl = value;
            }
        }
        private string m_pressedImageUrl;

    }

    /// <summary>
    /// Specializes the generic layout serializer for C1Slider. The SaveLayout and LoadLayout
    /// methods above create one of these around the slider for each call.
    /// </summary>
    public class C1SliderSerializer : C1BaseSerializer<C1Slider, object, object>
    {
        public C1SliderSerializer(object obj)
            : base(obj)
        {
        }
    }

    /// <summary>
    /// Carries only the slider that raised ValueChanged. Handlers read the new Value through Owner.
    /// </summary>
    public class C1SliderEventArgs : EventArgs
    {
        private C1Slider fOwner;
        public C1SliderEventArgs(C1Slider Owner)
        {
            fOwner = Owner;
        }

        public C1Slider Owner
        {
            get { return fOwner; }
        }
    }
 }
