using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Drawing;
using System.ComponentModel.Design;
using System.Web.UI.Design;
using C1.Util.Licensing;
using System.Web;
using C1.Util.Localization;
using C1.Web.iPhone.Design;
using System.Drawing.Design;
using System.Web.Util;
namespace C1.Web.iPhone.C1Slider
{
    /// <summary>
    /// Represents the <see cref="C1Slider"/> control,a web slider that slides the thumb button towards right or left.
    /// </summary>
    [ToolboxData("<{0}:C1Slider runat=server ></{0}:C1Slider>")]
    [ToolboxBitmap(typeof(C1Slider), "C1Slider.png")]
    [LicenseProvider(typeof(ProductLicenseProvider))]
    [Designer(typeof(C1.Web.iPhone.Design.C1SliderDesigner))]
    public partial class C1Slider : C1ThemeableControl, INamingContainer, IC1Serializable, IPostBackEventHandler, IPostBackDataHandler
    {
        #region ** Constants

        // Css for button visibility
        private const string C1DecButtonHiddenCssClass = "C1DecButtonHidden";
        private const string C1IncButtonHiddenCssClass = "C1IncButtonHidden";
        private const string C1ThumbHiddenCssClass = "C1ThumbHidden";

        // Css for hover
        private const string C1DecButtonHoverCssClass = "C1DecButton-C1Hover";
        private const string C1IncButtonHoverCssClass = "C1IncButton-C1Hover";
        private const string C1ThumbHoverCssClass = "C1Thumb-C1Hover";

        // Css for active
        private const string C1DecButtonActiveCssClass = "C1DecButton-C1Active";
        private const string C1IncButtonActiveCssClass = "C1IncButton-C1Active";
        private const string C1ThumbActiveCssClass = "C1Thumb-C1Active";

        // Css for disabled
        private const string C1DisabledCssClass = "C1Disabled";
        private const string HorizontalCssClass = "-C1Horizontal";
        private const int c_defaultMaxValue = 100;

        #endregion

        #region ** fields

        private JsonSerializableHelper _wrapper;
        private C1SliderButton _decBtn;
        private C1SliderButton _incBtn;
        private C1SliderButton _thumbBtn;


        /// <summary>
        /// Placeholder for event handler.
        /// </summary>
        private C1SliderEventHandler _sliderEventHandler = null;

        private bool _initialized = false;
        private bool _raiseValueChanged = false;

        #endregion

        #region ** constructor
        /// <summary>
        /// The constructor of Slider.
        /// </summary>
        public C1Slider()
        {
            // The helper gets this control in both roles. Render uses it to write the JSON data
            // field that carries state to the client.
            _wrapper = new JsonSerializableHelper(this, this);
        }
        #endregion

        #region ** events

        /// <summary>
        /// Occurs when the value of the slider is changed. 
        /// If the control has an autopostback set to true, 
        /// the <see cref="ValueChanged"/> event will be triggered when changing the slider value 
        /// either from the user interface (client-side) or programmatically (server-side).
        /// </summary>
        [C1Description("C1Slider.ValueChanged")]
        [C1Category("Category.Behavior")]
        public event C1SliderEventHandler ValueChanged
        {
            // Handlers go into a single delegate field so that both the Value setter and
            // RaiseLoadedEvents can invoke them directly.
            add { _sliderEventHandler += value; }
            remove { _sliderEventHandler -= value; }
        }

        #endregion

        #region ** public propeties

        /// <summary>
        /// Gets or sets the amount to increment ( or decrement ) this control, 
        /// when thumb button is pressed.
        /// </summary>
        [DefaultValue(1)]
        [Json(true)]
        [C1Description("C1Slider.Step")]
        [C1Category("Category.Data")]
        public int Step
        {
            get
            {
                // A missing ViewState entry means Step was never set, so the getter returns 1,
                // matching DefaultValue(1).
                object val = ViewState["Step"];
                if (val == null)
                {
                    return 1;
                }

                return (int)ViewState["Step"];
            }
            set
            {
                // The equality check runs before validation, so assigning the current value never
                // throws. Any other value below 1, such as 0 or a negative number, throws
                // ArgumentException.
                if (this.Step != value)
                {
                    if (value < 1)
                    {
                        throw new ArgumentException("Out Of Range");
                    }

                    ViewState["Step"] = value;
                    this.OnPropertyChanged("Step");
                }
            }
        }

        /// <summary>
        /// Represents the options to proper decrement button.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [NotifyParentProperty(true)]
        [Json(true)]
        [C1Category("Category.Style")]
        [C1Description("C1Slider.DecrementButton")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public C1SliderButton DecrementButton
        {
            get
            {
                // The button object is created on first access and then kept for the life of the
                // control. Its owner is this slider.
                if (_decBtn == null)
                {
                    _decBtn = new C1SliderButton(this);
                }

                return _decBtn;
            }
        }

        /// <summary>
        /// Represents the options to proper increment button.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [NotifyParentProperty(true)]
        [Json(true)]
        [C1Category("Category.Style")]
        [C1Description("C1Slider.IncrementButton")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public C1SliderButton IncrementButton
        {
            get
            {
                // The button object is created on first access and then kept for the life of the
                // control.
                if (_incBtn == null)
                {
                    _incBtn = new C1SliderButton(this);
                }

                return _incBtn;
            }
        }

        /// <summary>
        /// Represents the options to thumb button.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [NotifyParentProperty(true)]
        [Json(true)]
        [C1Category("Category.Style")]
        [C1Description("C1Slider.ThumbButton")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public C1SliderButton ThumbButton
        {
            get
            {
                // The button object is created on first access and then kept for the life of the
                // control.
                if (_thumbBtn == null)
                {
                    _thumbBtn = new C1SliderButton(this);
                }

                return _thumbBtn;
            }
        }

        /// <summary>
        /// Gets or sets the height of the control.
        /// </summary>
        [DefaultValue(typeof(Unit), "30")]
        [RefreshProperties(RefreshProperties.All)]
        [Json(true)]
        public override Unit Height
        {
            get
            {
                return base.Height;
            }
            set
            {
                // Unchanged values skip both the child rebuild and the change notification.
                if (this.Height != value)
                {
                    // Clearing ChildControlsCreated makes CreateChildControls run again, so the
                    // design-time layout is recomputed from the new height.
                    this.ChildControlsCreated = false;
                    base.Height = value;
                    this.OnPropertyChanged("Height");
                }
            }
        }

        /// <summary>
        /// Gets or sets the width of the control.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Json(true)]
        public override Unit Width
        {
            get
            {
                return base.Width;
            }
            set
            {
                if (this.Width != value)
                {
                    // Clearing ChildControlsCreated makes the layout rebuild. The design-time
                    // track and thumb positions are derived from Width.
                    this.ChildControlsCreated = false;
                    base.Width = value;
                    this.OnPropertyChanged("Width");
                }
            }
        }

        /// <summary>
        /// Gets unique name of the control.
        /// </summary>
        [Json(true)]
        public override string UniqueID
        {
            get
            {
                return base.UniqueID;
            }
        }

        /// <summary>
        /// Gets or sets the value of the control.
        /// </summary>
        [DefaultValue(0)]
        [Json(true)]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.All)]
        [C1Description("C1Slider.Value")]
        [C1Category("Category.Data")]
        public int Value
        {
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
                // Assigning the current value does nothing, so no event fires.
                if (this.Value != value)
                {
                    ViewState["Value"] = value;
                    // ValueChanged fires only when OnPropertyChanged returns true. This applies to
                    // programmatic assignments and to values loaded from client data alike.
                    if (this.OnPropertyChanged("Value"))
                    {
                        if (_sliderEventHandler != null)
                        {
                            _sliderEventHandler(this, new C1SliderEventArgs(this));
                        }
                    }
                }
            }
        }
          
        /// <summary>
        /// Gets or sets a value indicating the maximum value of the control.
        /// </summary>
        [DefaultValue(c_defaultMaxValue)]
        [Json(true)]
        [C1Description("C1Slider.MaximumValue")]
        [C1Category("Category.Data")]
        public int MaximumValue
        {
            get
            {
                object val = ViewState["MaximumValue"];
                if (val == null)
                {
                    // When MaximumValue is unset, the getter falls back to the constant default of
                    // 100. The setter does not compare it with MinimumValue.
                    return c_defaultMaxValue;
                }

                return (int)ViewState["MaximumValue"];
            }
            set
            {
                if (this.MaximumValue != value)
                {
                    ViewState["MaximumValue"] = value;
                    this.OnPropertyChanged("MaximumValue");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the minimum value of the control.
        /// </summary>
        [DefaultValue(0)]
        [Json(true)]
        [C1Description("C1Slider.MinimumValue")]
        [C1Category("Category.Data")]
        public int MinimumValue
        {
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
                if (this.MinimumValue != value)
                {
                    ViewState["MinimumValue"] = value;
                    this.OnPropertyChanged("MinimumValue");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show the decrement button.
        /// </summary>
        [DefaultValue(true)]
        [Json(true)]
        [C1Description("C1Slider.ShowDecrementButton")]
        [C1Category("Category.Appearance")]
        public bool ShowDecrementButton
        {
            get
            {
                // An unset entry counts as true, so the button is shown by default.
                return ViewState["ShowDecrementButton"] == null
                       || (bool)ViewState["ShowDecrementButton"];
            }
            set
            {
                if (this.ShowDecrementButton != value)
                {
                    this.ChildControlsCreated = false;
                    ViewState["ShowDecrementButton"] = value;
                    this.OnPropertyChanged("ShowDecrementButton");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show the increment button.
        /// </summary>
        [DefaultValue(true)]
        [Json(true)]
        [C1Description("C1Slider.ShowIncrementButton")]
        [C1Category("Category.Appearance")]
        public bool ShowIncrementButton
        {
            get
            {
                // An unset entry counts as true, so the button is shown by default.
                return ViewState["ShowIncrementButton"] == null
                       || (bool)ViewState["ShowIncrementButton"];
            }
            set
            {
                if (this.ShowIncrementButton != value)
                {
                    this.ChildControlsCreated = false;
                    ViewState["ShowIncrementButton"] = value;
                    this.OnPropertyChanged("ShowIncrementButton");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show the slide thumb button.
        /// </summary>
        [DefaultValue(true)]
        [Json(true)]
        [C1Description("C1Slider.ShowThumbButton")]
        [C1Category("Category.Appearance")]
        public bool ShowThumbButton
        {
            get
            {
                // An unset entry counts as true, so the thumb is shown by default.
                return ViewState["ShowThumbButton"] == null
                       || (bool)ViewState["ShowThumbButton"];
            }
            set
            {
                if (this.ShowThumbButton != value)
                {
                    this.ChildControlsCreated = false;
                    ViewState["ShowThumbButton"] = value;
                    this.OnPropertyChanged("ShowThumbButton");
                }
            }
        }

        /// <summary>
        /// Determines whether the slider value will autoPostback 
        /// when the slider value is changed.
        /// </summary>
        [DefaultValue(false)]
        [Json(true)]
        [C1Description("C1Slider.AutoPostBack")]
        [C1Category("Category.Behavior")]
        [Layout(LayoutType.Behavior)]
        public bool AutoPostBack
        {
            get
            {
                // An unset entry counts as false, so autopostback is off by default.
                return ViewState["AutoPostBack"] != null
                       && (bool)ViewState["AutoPostBack"];
            }
            set
            {
                if (this.AutoPostBack != value)
                {
                    ViewState["AutoPostBack"] = value;
                    this.OnPropertyChanged("AutoPostBack");
                }
            }
        }

        /// <summary>
        /// Function that indicates whether the server control maintains its view state.
        /// </summary>
        [C1Description("C1Slider.EnableViewState")]
        [C1Category("Category.Behavior")]
        [Layout(LayoutType.Behavior)]
        public override bool EnableViewState
        {
            get
            {
                return base.EnableViewState;
            }
            set
            {
                base.EnableViewState = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the C1Slider will be shown or not.
        /// </summary>
        [Layout(LayoutType.Behavior)]
        [Json(true)]
        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                if (this.Visible != value)
                {
                    base.Visible = value;
                    this.OnPropertyChanged("Visible");
                }
            }
        }

        /// <summary>
        /// Renders the HTML opening tag of the control to the specified writer.
        /// </summary>
        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }


        /// <summary>
        /// Gets or sets a value indicating the amount to offset from the
        /// left side of the slider.
        /// </summary>
        [DefaultValue(5)]
        [Json(true)]
        [C1Description("C1Slider.TrackMarginLeft")]
        [C1Category("Category.Behavior")]
        public int TrackMarginLeft
        {
            get
            {
                // When the margin is unset, the getter returns 5.
                return (ViewState["TrackMarginLeft"] == null) ? 5 : (int)ViewState["TrackMarginLeft"];
            }
            set
            {
                if (this.TrackMarginLeft != value)
                {
                    ViewState["TrackMarginLeft"] = value;
                    this.OnPropertyChanged("TrackMarginLeft");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the amount to offset from the 
        /// right side of the slider.
        /// </summary>
        [DefaultValue(5)]
        [Json(true)]
        [C1Description("C1Slider.TrackMarginRight")]
        [C1Category("Category.Behavior")]
        public int TrackMarginRight
        {
            get
            {
                // When the margin is unset, the getter returns 5.
                return (ViewState["TrackMarginRight"] == null) ? 5 : (int)ViewState["TrackMarginRight"];
            }
            set
            {
                if (this.TrackMarginRight != value)
                {
                    ViewState["TrackMarginRight"] = value;
                    this.OnPropertyChanged("TrackMarginRight");
                }
            }
        }

        /// <summary>
        /// Override this method to support embedded visual styles.
        /// </summary>
        public override string[] EmbeddedVisualStyles
        {
            get
            {
                // IPhone is the only embedded visual style.
                return new string[] { "IPhone" };
            }
        }

        #endregion

        #region hide serverside properties

        /// <summary>
        /// Supports the C1Silder internal infrastructure and is not intended to be used directly from your code.
        /// Hide ToolTip
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override string ToolTip
        {
            get { return base.ToolTip; }
            set { base.ToolTip = value; }
        }

        /// <summary>
        /// Supports the C1Silder internal infrastructure and is not intended to be used directly from your code.
        /// Hide BackColor
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override Color BackColor
        {
            get { return base.BackColor; }
            set
            {
                // Unlike the other hidden style properties, setting BackColor forces the child
                // controls to be rebuilt.
                this.ChildControlsCreated = false;
                base.BackColor = value;
            }
        }

        /// <summary>
        /// Supports the C1Silder internal infrastructure and is not intended to be used directly from your code.
        /// Hide BorderColor
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override Color BorderColor
        {
            get { return base.BorderColor; }
            set { base.BorderColor = value; }
        }

        /// <summary>
        /// Supports the C1Silder internal infrastructure and is not intended to be used directly from your code.
        /// Hide BorderStyle
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override BorderStyle BorderStyle
        {
            get { return base.BorderStyle; }
            set { base.BorderStyle = value; }
        }

        /// <summary>   
        /// Supports the C1Silder internal infrastructure and is not intended to be used directly from your code.
        /// Hide BorderWidth
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override Unit BorderWidth
        {
            get { return base.BorderWidth; }
            set { base.BorderWidth = value; }
        }



        #endregion

        #region ** client-side events

        /// <summary>
        /// A value containing the name of the JavaScript function that should be called 
        /// after the control has been fully rendered and finished initializing on the client.
        /// </summary>
        [DefaultValue("")]
        [ClientSideHandlerArgs("sender, eventargs")]
        [Json(true, true, "")]
        [C1Description("C1Slider.OnClientLoad")]
        [C1Category("Category.ClientSideEvents")]
        [Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(UITypeEditor))]
        public string OnClientLoad
        {
            get
            {
                if (ViewState["OnClientLoad"] != null)
                    return (string)ViewState["OnClientLoad"];
                return string.Empty;
            }
            set
            {
                // The handler name is stored as given, with no change check and no
                // property-changed notification.
                ViewState["OnClientLoad"] = value;
            }
        }

        /// <summary>
        /// Fires when before value of the control is changed. Event is cancelable. 
        /// </summary>
        [DefaultValue("")]
        [ClientSideHandlerArgs("oSlider, cancelArgs")]
        [Json(true, true, "")]
        [C1Description("C1Slider.OnClientBeforeValueChange", "Fires on client side before the slider value is changed. Event is cancelable.")]
        [C1Category("Category.ClientSideEvents")]
        [Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(UITypeEditor))]
        public string OnClientBeforeValueChange
        {
            get
            {
                if (ViewState["OnClientBeforeValueChange"] != null)
                    return (string)ViewState["OnClientBeforeValueChange"];
                return string.Empty;
            }
            set
            {
                // The handler name is stored as given, with no change check and no
                // property-changed notification.
                ViewState["OnClientBeforeValueChange"] = value;
            }
        }

        /// <summary>
        /// Fires when value of the control has been changed. 
        /// </summary>
        [DefaultValue("")]
        [ClientSideHandlerArgs("oSlider")]
        [Json(true, true, "")]
        [C1Description("C1Slider.OnClientValueChanged")]
        [C1Category("Category.ClientSideEvents")]
        [Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(UITypeEditor))]
        public string OnClientValueChanged
        {
            get
            {
                if (ViewState["OnClientValueChanged"] != null)
                    return (string)ViewState["OnClientValueChanged"];
                return string.Empty;
            }
            set
            {
                // The handler name is stored as given, with no change check and no
                // property-changed notification.
                ViewState["OnClientValueChanged"] = value;
            }
        }

        #endregion

        #region ** internal method

        /// <summary>
        /// Forces a reloading of the control when revert operation is executed.
        /// </summary>
        internal void ForceReload()
        {
            // The children are rebuilt the next time EnsureChildControls runs.
            ChildControlsCreated = false;
        }
        #endregion

        #region ** private utility method


        /// <summary>
        /// Sets a specified property to a value.
        /// </summary>
        /// <param name="component">An <see cref="System.Object"/> that represents the component to set the property of.</param>
        /// <param name="propName">A <see cref="System.String"/> that represents the name of the property to set the value for.</param>
        /// <param name="value">An <see cref="System.Object"/> that represents the value to set to a specified property.</param>
        private void SetProperty(object component, string propName, object value)
        {
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(component);
            // The name lookup is case-sensitive, and an unknown property name is silently ignored.
            PropertyDescriptor prop = props.Find(propName, false);
            if (prop != null)
            {
                prop.SetValue(component, value);
            }
        }

        /// <summary>
        /// Creates the decrement button control.
        /// </summary>
        /// <returns>a html control that comprises the decrement button.</returns>
        private HtmlGenericControl CreateDecButton()
        {
            HtmlGenericControl decBtn = new HtmlGenericControl("DIV");
            decBtn.Attributes.Add("class", string.Format("{0}", "C1DecButton"));
            // An empty ImageUrl leaves the image to the theme CSS. A non-empty URL is resolved
            // relative to this control before it is written into the style.
            if (this.DecrementButton.ImageUrl != "")
                decBtn.Style.Add(HtmlTextWriterStyle.BackgroundImage, this.ResolveClientUrl(this.DecrementButton.ImageUrl));

            return decBtn;
        }

        /// <summary>
        /// Creates the track control.
        /// </summary>
        /// <returns>a-Panel control that represents the track bar.</returns>
        private Panel CreateTrack()
        {
            Panel trackBar = new Panel();
            trackBar.CssClass = "C1Track";
            return trackBar;
        }

        /// <summary>
        /// Creates the increment button control.
        /// </summary>
        /// <returns>a html control that comprises the incrment button.</returns>
        private HtmlGenericControl CreateIncButton()
        {
            HtmlGenericControl incBtn = new HtmlGenericControl("DIV");
            incBtn.Attributes.Add("class", string.Format("{0}", "C1IncButton"));
            // An empty ImageUrl leaves the image to the theme CSS. A non-empty URL is resolved
            // relative to this control before it is written into the style.
            if (this.IncrementButton.ImageUrl != "")
                incBtn.Style.Add(HtmlTextWriterStyle.BackgroundImage, this.ResolveClientUrl(this.IncrementButton.ImageUrl));

            return incBtn;
        }

        /// <summary>
        /// Creates the selected region control.
        /// </summary>
        /// <returns>a-Panel control that comprises the selected region.</returns>
        private Panel CreateSelectedRegion()
        {
            Panel selectedRegion = new Panel();
            selectedRegion.CssClass = "C1SelectedRegion";
            return selectedRegion;
        }

        /// <summary>
        /// Creates the thumb button control.
        /// </summary>
        /// <returns>a html control that comprises the thumb button.</returns>
        private HtmlGenericControl CreateThumbButton()
        {
            HtmlGenericControl thumb_Button = new HtmlGenericControl("DIV");
            thumb_Button.Attributes.Add("class", string.Format("{0}", "C1Thumb"));
            if (this.ThumbButton.ImageUrl != "")
                thumb_Button.Style.Add(HtmlTextWriterStyle.BackgroundImage, this.ResolveClientUrl(this.ThumbButton.ImageUrl));

            HtmlGenericControl handle = new HtmlGenericControl("span");
            // Thumb visibility is set on the element only at design time. At run time, hiding is
            // done through the container CSS class instead.
            if (!this.DesignMode)
            {
                handle.InnerText = "ThumbButton";
            }
            else
            {
                handle.InnerText = ".";
                thumb_Button.Visible = this.ShowThumbButton;
            }
            return thumb_Button;
        }

        /// <summary>
        /// Creates the slider container for this control.
        /// </summary>
        /// <returns>an DIV container of type-Panel.</returns>
        private Panel CreateSliderCotainer()
        {
            Panel container = new Panel();

            container.CssClass = "C1SliderContainer";

            // At design time no client script runs, so the container takes its size directly from
            // the control.
            if (this.IsDesignMode)
            {
                container.Width = this.Width;
                container.Height = this.Height;
            }

            // Each hidden or disabled state becomes a class on the container, for example
            // "C1SliderContainer C1DecButtonHidden C1Disabled". The CSS decides what that looks
            // like.
            if (!this.ShowDecrementButton)
            {
                container.CssClass += string.Format(" {0}", C1DecButtonHiddenCssClass);
            }

            if (!this.ShowIncrementButton)
            {
                container.CssClass += string.Format(" {0}", C1IncButtonHiddenCssClass);
            }

            if (!this.ShowThumbButton)
            {
                container.CssClass += string.Format(" {0}", C1ThumbHiddenCssClass);
            }

            if (!this.Enabled)
            {
                container.CssClass += string.Format(" {0}", C1DisabledCssClass);
            }

            return container;
        }

        #endregion

        #region ** overridden methods
        /// <summary>
        /// Notifies server controls they should create child controls.
        /// </summary>
        protected override void CreateChildControls()
        {
            // Clearing first keeps repeated rebuilds, triggered by resetting ChildControlsCreated,
            // from duplicating the children.
            this.Controls.Clear();

            Panel sliderCotainer = this.CreateSliderCotainer();

            Panel track = this.CreateTrack();

            HtmlGenericControl decBtn = this.CreateDecButton();

            Panel selectedRegion = this.CreateSelectedRegion();

            HtmlGenericControl thumbBtn = this.CreateThumbButton();

            HtmlGenericControl incBtn = this.CreateIncButton();

            #region ** layouting the controls

            if (this.IsDesignMode)
            {
                // Only the design-time preview hides the increment element. At run time, the
                // container class handles it.
                incBtn.Visible = this.ShowIncrementButton;

                // The fallback widths are 300 px for the control, 30 px for each button and 44 px
                // for the thumb. For example, with 300 px and margins of 5 + 5, the track is 300 -
                // 30 - 30 - 10 = 230 px, and its left edge is at 30 + 5 = 35 px.
                int totalWidth = Common.FindPixelWidthValue(this.Width, this.Style, 300);
                int dbw = Common.FindPixelWidthValue(Unit.Empty, decBtn.Style, 30);
                int ibw = Common.FindPixelWidthValue(Unit.Empty, incBtn.Style, 30);

                int trackWidth = totalWidth - dbw - ibw - (this.TrackMarginLeft + this.TrackMarginRight);
                // When the buttons and margins use up the whole width, the track width is left
                // unset. The thumb position below still uses the non-positive figure.
                if (trackWidth > 0)
                {
                    track.Width = Unit.Pixel(trackWidth);
                }

                track.Style[HtmlTextWriterStyle.Left] = (dbw + this.TrackMarginLeft) + "px";

                int thumbWidth = Common.FindPixelWidthValue(Unit.Empty, thumbBtn.Style, 44);

                selectedRegion.Style[HtmlTextWriterStyle.Left] = "0px";
                int currentValue = this.Value;
                // thumb's center position
                int point = this.FindPointFromValue(currentValue, trackWidth);
                selectedRegion.Style[HtmlTextWriterStyle.Width] = (point) + "px";

                thumbBtn.Style[HtmlTextWriterStyle.Left] = (point - thumbWidth / 2) + "px";
            }

            // The order of the elements is decrement button, track, increment button. Inside the
            // track the order is selected region, then thumb. The CSS and the client script both
            // depend on this structure.
            sliderCotainer.Controls.Add(decBtn);

            track.Controls.Add(selectedRegion);
            track.Controls.Add(thumbBtn);
            sliderCotainer.Controls.Add(track);
            sliderCotainer.Controls.Add(incBtn);
            this.Controls.Add(sliderCotainer);

            #endregion



            // View state recorded for the previous child controls is dropped, so the rebuilt
            // children start clean.
            ClearChildViewState();
        }

        /// <summary>
        /// Find the point at which the thumb button has to be displayed when specific value is given.
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="trackWidth">total width</param>
        /// <returns>integer value </returns>
        private int FindPointFromValue(double value, int trackWidth)
        {
            int minValue = this.MinimumValue;
            int maxValue = this.MaximumValue;

            int totalValue = maxValue - minValue;

            // The cast applies only to (value - minValue). The rest is integer arithmetic, so the
            // result is truncated; for example, 1 * 230 / 100 gives 2.
            int point = (int)(value - minValue) * trackWidth / totalValue;
            return point;


        }

        /// <summary>
        /// Specify the visual style of the embedded theme control.
        /// </summary>
        internal string FindVisualStyle()
        {
            // An empty VisualStyle falls back to "C1Slider_IPhone".
            if (this.VisualStyle != string.Empty)
            {
                return string.Format("C1Slider_{0}", this.VisualStyle);
            }
            else
            {
                return "C1Slider_IPhone";
            }
        }

        /// <summary>
        /// Returns the string based on the visual style property.
        /// </summary>
        /// <returns>a string representing the overridden visual style of the control.</returns>
        private string GetStyleString()
        {
            string style = this.FindVisualStyle();
            string horizontalClass = "";
            // FindVisualStyle never returns an empty string, so this always yields a class such as
            // "C1Slider_IPhone-C1Horizontal".
            if (style != "")
            {
                horizontalClass = style + HorizontalCssClass;
            }
            return horizontalClass;
        }

        /// <summary>
        /// Raises the Init event of the control.
        /// </summary>
        /// <param name="e">An <see cref="System.EventArgs"/> that contains the event data.</param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Registering here makes the page call the postback data handler even when no form
            // field is posted under this control's UniqueID.
            this.Page.RegisterRequiresPostBack(this);
        }

        /// <summary>
        /// Raises the <see cref="Control.PreRender"/> event.
        /// </summary>
        /// <param name="e">an <see cref="EventArgs"/> object that contains the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (!IsDesignMode)
            {
                ThemeHelper.RegisterRunTimeVisualStyle();
            }

            if (!(IsDesignMode) && Page != null)
            {
                // RegisterRequiresRaiseEvent makes this control the postback event target. Like
                // the registration below, it is skipped at design time or when there is no page.
                Page.RegisterRequiresRaiseEvent(this);
                Page.RegisterRequiresPostBack(this);
            }

            CurrentScriptManager.RegisterScriptControl(this);
            // Render emits the client initialization script only after PreRender has run and set
            // this flag.
            this._initialized = true;
        }

        /// <summary>
        /// Gets the control's PostBack string.
        /// </summary>
        /// <returns>a string that contains the full PostBack function.</returns>
        private string GetPostBackString()
        {
            return this.Page.ClientScript.GetPostBackEventReference(this, "");
        }

        /// <summary>
        /// Sets the class property of the element TagName = Div.
        /// </summary>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            EnsureID();
            // The framework classes are prepended only for this render. CssClass is then restored,
            // so the user's value is kept and the prefix is not applied again on later renders.
            string oldCssClassName = CssClass;
            CssClass = string.Format("C1Control C1Slider {0} {1}", this.GetStyleString(), oldCssClassName);
            base.AddAttributesToRender(writer);
            CssClass = oldCssClassName;
        }

        /// <summary>
        /// Renders the HTML content for a specific server control to the supplied
        /// HTML writer.
        /// 
        /// Used to register the script for control in runtime.
        /// </summary>
        /// <param name="writer">An <see cref="T:System.Web.UI.HtmlTextWriter"/> that represents 
        /// the output stream to render HTML content on the client.
        /// </param>
        protected override void Render(HtmlTextWriter writer)
        {
            // Child controls must exist before the base render writes them out.
            EnsureChildControls();
            base.Render(writer);

            if (!IsDesignMode)
            {
                // The JSON state field is written after the element and only at run time.
                _wrapper.RenderJsonDataField(writer);

                if (_initialized)
                {
                    // Render initialization script...
                    CurrentScriptManager.RegisterScriptDescriptors(this);
                }
            }
        }

        /// <consumefrom>C1ThemeableControl.RenderContents</consumefrom>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            base.RenderContents(writer);

            ThemeHelper.RenderDesignTimeVisualStyle(writer);
        }

        #endregion

        #region ** IScriptControl Members

        /// <summary>
        /// Gets a collection of ScriptDescriptor objects that represent ECMAScript (JavaScript) 
        /// client components.
        /// </summary>
        /// <returns>
        /// A collection of ScriptDescriptor objects.
        /// </returns>
        protected override List<ScriptDescriptor> GetScriptDescriptors()
        {
            List<ScriptDescriptor> descriptors = base.GetScriptDescriptors();
            // The type name must match the client class defined in C1SliderClient.js. The
            // descriptor is bound to the element through ClientID.
            ScriptControlDescriptor descriptor = new ScriptControlDescriptor("C1.Web.iPhone.C1Slider.C1Slider", this.ClientID);
            descriptors.Add(descriptor);
            return descriptors;
        }

        /// <summary>
        /// Gets a collection of ScriptReference objects that define script resources 
        /// that the control requires.
        /// </summary>
        /// <returns>
        /// A collection of ScriptReference objects.
        /// </returns>
        protected override List<ScriptReference> GetScriptReferences()
        {
            List<ScriptReference> baseScripts = base.GetScriptReferences();
            baseScripts.AddRange(GetControlScriptReferences());
            return baseScripts;
        }
        #endregion

        #region ** static

        /// <summary>
        /// Return list of ScriptReference.
        /// </summary>
        public static List<ScriptReference> GetControlScriptReferences()
        {
            List<ScriptReference> scripts = new List<ScriptReference>();
            // framework
            scripts.AddRange(FrameworkStringConstants.GetPSReferences());

            string resourcePath = "C1.Web.iPhone.C1Slider.Resources.C1SliderClient.js";

            // The resource is looked up by its embedded name in the "C1.Web.iPhone.4" assembly.
            ScriptReference scriptRef = new ScriptReference(resourcePath,
                        "C1.Web.iPhone.4");
            scripts.Add(scriptRef);
            return scripts;
        }

        #endregion ** static

        #region ** IPostBackDataHandler Members

        protected override void LoadPropertyFromClientData(string propertyName, object value)
        {
            // Null values and unknown property names are ignored, but the child controls are still
            // marked for rebuild. Assigning Value here goes through the setter and can raise
            // ValueChanged.
            if (value != null)
            {
                switch (propertyName)
                {
                    case "Value":
                        this.Value = Convert.ToInt32(value);
                        break;
                    case "MinimumValue":
                        this.MinimumValue = Convert.ToInt32(value);
                        break;
                    case "MaximumValue":
                        this.MaximumValue = Convert.ToInt32(value);
                        break;
                    case "Enabled":
                        this.Enabled = Convert.ToBoolean(value);
                        break;
                }
            }

            // force reload of internal controls
            ChildControlsCreated = false;
        }

        /// <summary>
        /// Checks and sets flag to raise ValueChanged event. 
        /// </summary>
        /// <param name="eventName">string representing the event</param>
        /// <returns>True indicating the data is available, 
        /// false indicating no data exists for the control</returns>
        protected override bool LoadEventFromClientData(string eventName)
        {
            // The event is only flagged here. It is raised later in RaiseLoadedEvents, once all
            // posted data has been loaded. Returning true marks the event as handled.
            if (eventName == "ValueChanged")
            {
                this._raiseValueChanged = true;
                return true;
            }

            // Events other than ValueChanged are left to the base class.
            return base.LoadEventFromClientData(eventName);
        }

        /// <summary>
        /// Raise the ValueChanged event.
        /// </summary>
        protected override void RaiseLoadedEvents()
        {
            if (this._raiseValueChanged)
            {
                // The flag is cleared before the handlers run, so a repeated call does not raise
                // the event twice.
                _raiseValueChanged = false;

                // Server handlers run first, and the Value property-changed notification follows
                // them.
                if (_sliderEventHandler != null)
                {
                    _sliderEventHandler(this, new C1SliderEventArgs(this));
                }

                //raise property changed event
                this.OnPropertyChanged("Value");
            }
        }

        #endregion


        #region ** saving/loading layout

        /// <summary>
        /// Saves all written settings of a control to the specified file.
        /// </summary>
        /// <param name="filename">String that represents the path where save to.</param>
        public void SaveLayout(string filename)
        {
            // Each call builds a new serializer around this control. Saving and loading hold no
            // state between calls.
            C1SliderSerializer serializer = new C1SliderSerializer(this);
            serializer.SaveLayout(filename);
        }

        /// <summary>
        /// Saves all written settings of a control to the specified stream.
        /// </summary>
        /// <param name="stream">A Stream used when saving settings.</param>
        public void SaveLayout(System.IO.Stream stream)
        {
            C1SliderSerializer serializer = new C1SliderSerializer(this);
            serializer.SaveLayout(stream);
        }

        /// <summary>
        /// Loads a layout from the specified filename.
        /// </summary>
        /// <param name="filename">String,where control's settings were written earlier.</param>
        public void LoadLayout(string filename)
        {
            // LayoutType.All loads every layout category.
            LoadLayout(filename, LayoutType.All);
        }

        /// <summary>
        /// Loads a layout from the specified stream.
        /// </summary>
        /// <param name="stream">A Stream used when loading settings.</param>
        public void LoadLayout(System.IO.Stream stream)
        {
            // LayoutType.All loads every layout category.
            LoadLayout(stream, LayoutType.All);
        }

        /// <summary>
        /// Loads layout parts from the specified filename.
        /// </summary>
        /// <param name="filename">String that represents the path where to load the layout from.</param>
        /// <param name="layoutTypes">Types of loading layout from C1.Web.iPhone.LayoutType</param>
        public void LoadLayout(string filename, LayoutType layoutTypes)
        {
            C1SliderSerializer serializer = new C1SliderSerializer(this);
            serializer.LoadLayout(filename, layoutTypes);
        }

        /// <summary>
        /// Loads all items and layout options from the specified stream in UTF-8 encoding.
        /// </summary>
        /// <param name="stream">The stream where to load the layout from.</param>
        /// <param name="layoutTypes">Types of loading layout from C1.Web.iPhone.LayoutType</param>
        public void LoadLayout(System.IO.Stream stream, LayoutType layoutTypes)
        {
            C1SliderSerializer serializer = new C1SliderSerializer(this);
            serializer.LoadLayout(stream, layoutTypes);
        }

        #endregion ** saving/saving/loading layout

        #region ** utility
        /// <summary>
        /// Utility method to register css file
        /// </summary>
        /// <param name="t"><see cref="C1ThemeHelper"/> instance</param>
        /// <param name="listControl"><see cref="C1.Web.iPhone.C1NavigationList.C1NavigationList"/> instance</param>
        /// <param name="page"><see cref="Page"/> instance</param>
        internal static void RegisterStyles(C1ThemeHelper t, C1.Web.iPhone.C1NavigationList.C1NavigationList listControl, Page page)
        {
            string visualStyle = listControl.VisualStyle;

            // If we have to use theme's css
            if (listControl.UseEmbeddedVisualStyles)
            {
                // The embedded resource name is built from the visual style, for example
                // "C1.Web.iPhone.C1Slider.VisualStyles.IPhone.styles.css", so it must match a
                // resource in the assembly.
                string stylePath = "C1.Web.iPhone.C1Slider.VisualStyles." + visualStyle + ".styles.css";

                string styleUrl = page.ClientScript.GetWebResourceUrl(typeof(C1Slider), stylePath);

                // Register embedded css file
                t.RegisterRunTimeStyleSheet(styleUrl, "C1Slider." + visualStyle + ".F");
            }
            else // Or if we have to use css from user's VisualStylePath
            {
                // This gives a path such as "<VisualStylePath>/IPhone/C1Slider/styles.css".
                string styleUrl = listControl.VisualStylePath + "/" + visualStyle + "/C1Slider/" + "styles.css";

                // Register css
                t.RegisterRunTimeStyleSheet(styleUrl, "C1Slider." + visualStyle + ".F");
            }
        }
        #endregion
    }

    /// <summary>
    /// Represents an button to be rended by a <see cref="C1Slider"/> control.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class C1SliderButton
    {
        #region ** field
        /// <summary>
        /// This refers back to the slider that created this button.
        /// </summary>
        internal C1Slider _owner;
        private string _imageUrl;
        private string _pressedImageUrl;
        #endregion

        #region ** constructor
        /// <summary>
        /// Instantiates an object of type of C1SliderButton.
        /// </summary>
        /// <param name="owner">Parent C1Slider object.</param>
        internal C1SliderButton(C1Slider owner)
        {
            _owner = owner;
        }
        #endregion

        #region ** public properties.

        /// <summary>
        /// Gets or sets the URL of the image to be displayed on this button.
        /// </summary>
        [C1Description("C1SliderButton.ImageUrl")]
        [C1Category("Category.Appearance")]
        [Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(UITypeEditor))]
        [RefreshProperties(RefreshProperties.All)]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [Json(true)]
        [Layout(LayoutType.Appearance)]
        public string ImageUrl
        {
            get
            {
                // Null is reported as an empty string, so callers only ever compare against "".
                if (_imageUrl == null)
                    return "";
                return _imageUrl;
            }
            set
            {
                _imageUrl = value;
            }
        }

        /// <summary>
        /// Gets or sets the URL of the image to be displayed when this button has pressed. 
        /// </summary>
        [C1Description("C1SliderButton.PressedImageUrl")]
        [C1Category("Category.Appearance")]
        [Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(UITypeEditor))]
        [RefreshProperties(RefreshProperties.All)]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [Json(true)]
        [Layout(LayoutType.Appearance)]
        public string PressedImageUrl
        {
            get
            {
                // Null is reported as an empty string, so callers only ever compare against "".
                if (_pressedImageUrl == null)
                    return "";
                return _pressedImageUrl;
            }
            set
            {
                _pressedImageUrl = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// Serializer for <see cref="C1Slider"/>.
    /// </summary>
    public class C1SliderSerializer : C1BaseSerializer<C1Slider, object, object>
    {
        /// <summary>
        /// The base serializer does all the work. This type only fixes the control type to
        /// C1Slider.
        /// </summary>
        public C1SliderSerializer(object obj)
            : base(obj)
        {
        }
    }
}
