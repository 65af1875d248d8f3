/*
 * A list item that shows a slider in place of its usual text. The slider is created lazily by the
 * Slider getter, added to Controls in CreateChildControls, and rendered from RenderTextContainer
 * after its VisualStyle is copied from the NavigationList. RenderChildren is left empty, so the
 * slider is written only once, at the text position. The inherited detail, image, edit, child-item
 * and viewport properties are overridden only to forward to the base. Their attributes hide them
 * from the property grid and IntelliSense, and keep the designer from persisting them, since this
 * item has no use for them. DetermineListItemCssClasses adds a class that marks the item as a
 * slider item.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using C1.Web.iPhone.C1Slider;

namespace C1.Web.iPhone.C1NavigationList
{
    /// <summary>
    /// Represents an item contained in the <see cref="C1NavigationList"/> control
    /// that allows the user to display the value of a slider.
    /// </summary>
    [ToolboxItem(false)]
    [DefaultProperty("Text")]
    public class C1NavigationListSliderItem : C1NavigationListItem
    {
        /// <summary>
        /// Backing field for Slider. It stays null until Slider is first read, and from then on it
        /// holds the one instance that is added to Controls and rendered.
        /// </summary>
        C1Slider.C1Slider _slider;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public C1NavigationListSliderItem()
        { }

        /// <summary>
        /// Gets the embedded C1Slider object.
        /// </summary>
        [Json(true)]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.All)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(true), EditorBrowsable(EditorBrowsableState.Always)]
        public C1Slider.C1Slider Slider
        {
            get
            {
                // The slider is built on first access, so the designer, persistence and rendering
                // all work with the same instance. Its ID is fixed, which gives it a stable child
                // ID inside this item.
                if (_slider == null)
                {
                    _slider = new C1Slider.C1Slider();
                    _slider.ID = "SliderControl";
                    // The full width is applied only at run time. In design mode the slider keeps
                    // its own width, which may differ from its look at run time.
                    if (!IsDesignMode)
                        _slider.Width = Unit.Percentage(100);
                }
                // Every later read returns the cached instance, so settings made through the
                // designer's expandable properties remain on the slider that gets rendered.
                return _slider;
            }
        }

        /// <summary>
        /// This override and the ones that follow add no behaviour; each getter and setter only
        /// forwards to the base. The attributes hide the property from the property grid and
        /// IntelliSense, and Hidden keeps the designer from writing its value into the page markup.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string DetailText
        {
            get
            {
                return base.DetailText;
            }
            set
            {
                base.DetailText = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Unit DetailImageHeight
        {
            get
            {
                return base.DetailImageHeight;
            }
            set
            {
                base.DetailImageHeight = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Unit DetailImagePaddingRight
        {
            get
            {
                return base.DetailImagePaddingRight;
            }
            set
            {
                base.DetailImagePaddingRight = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Unit DetailImagePaddingTop
        {
            get
            {
                return base.DetailImagePaddingTop;
            }
            set
            {
                base.DetailImagePaddingTop = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Unit DetailImageWidth
        {
            get
            {
                return base.DetailImageWidth;
            }
            set
            {
                base.DetailImageWidth = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override DetailImageVisibility DetailImageVisibility
        {
            get
            {
                return base.DetailImageVisibility;
            }
            set
            {
                base.DetailImageVisibility = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string DetailImageUrl
        {
            get
            {
                return base.DetailImageUrl;
            }
            set
            {
                base.DetailImageUrl = value;
            }
        }

        /// <summary>
        /// Hidden from design-time tools in the same way, so editing cannot be turned on for this
        /// item from the designer.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override bool AllowEdit
        {
            get
            {
                return base.AllowEdit;
            }
            set
            {
                base.AllowEdit = value;
            }
        }


        /// <summary>
        /// Only the getter is forwarded. Hiding Items stops child items from being added or
        /// serialized at design time for a slider item.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override C1NavigationListItemCollection Items
        {
            get
            {
                return base.Items;
            }
        }

        /// <summary>
        /// The viewport settings are hidden as well. ViewPortText below follows the same pattern.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override C1.Web.iPhone.C1ViewPort.C1NavigationBarType ViewPortNavigationBarType
        {
            get
            {
                return base.ViewPortNavigationBarType;
            }
            set
            {
                base.ViewPortNavigationBarType = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string ViewPortText
        {
            get
            {
                return base.ViewPortText;
            }
            set
            {
                base.ViewPortText = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Unit ImageHeight
        {
            get
            {
                return base.ImageHeight;
            }
            set
            {
                base.ImageHeight = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Unit ImageWidth
        {
            get
            {
                return base.ImageWidth;
            }
            set
            {
                base.ImageWidth = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Unit ImagePaddingLeft
        {
            get
            {
                return base.ImagePaddingLeft;
            }
            set
            {
                base.ImagePaddingLeft = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Unit ImagePaddingTop
        {
            get
            {
                return base.ImagePaddingTop;
            }
            set
            {
                base.ImagePaddingTop = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string ImageUrl
        {
            get
            {
                return base.ImageUrl;
            }
            set
            {
                base.ImageUrl = value;
            }
        }

        /// <summary>
        /// Ensures the correct child controls are created on initialization.
        /// </summary>
        protected override void CreateChildControls()
        {
            // The base children are created first, and then the slider is added. The Contains
            // check keeps a second copy from being added if CreateChildControls runs again after
            // the child controls have been reset.
            base.CreateChildControls();
            if (!Controls.Contains(Slider))
                Controls.Add(Slider);
        }

        /// <summary>
        /// Calls the base RenderBeginTag.
        /// </summary>
        /// <param name="writer">The HtmlTextWriter to use.</param>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            // Rendering of the opening tag is left exactly as in the base class.
            base.RenderBeginTag(writer);
        }

        /// <summary>
        /// Renders the slider control.
        /// </summary>
        /// <param name="writer">The HtmlTextWriter to use.</param>
        protected override void RenderTextContainer(HtmlTextWriter writer)
        {
            // EnsureChildControls makes sure CreateChildControls has run, so the slider exists and
            // sits in Controls before it is rendered.
            EnsureChildControls();
            // Styles must be set before RenderControl, because the slider reads VisualStyle while
            // it renders.
            SetSlidersStyles();
            // The field is used directly. It cannot be null here, because SetSlidersStyles has
            // just read Slider, which creates the slider if needed. This call is the only place
            // the slider is written, since RenderChildren is empty.
            _slider.RenderControl(writer);
        }

        /// <summary>
        /// Overridden to avoid rendering any of the child controls.
        /// </summary>
        /// <param name="writer">The HtmlTextWriter to use.</param>
        protected override void RenderChildren(System.Web.UI.HtmlTextWriter writer)
        {
        }

        /// <summary>
        /// Sets the slider styles.
        /// </summary>
        private void SetSlidersStyles()
        {
            // The list's style is copied on every render, so a VisualStyle change made on the list
            // after the slider was created still reaches the slider.
            Slider.VisualStyle = NavigationList.VisualStyle;
        }

        /// <summary>
        /// Adds the addtional css classes necessary to make this item render correctly.
        /// </summary>
        /// <returns>The css classes of the list item.</returns>
        protected override string DetermineListItemCssClasses()
        {
            // The base item classes come first, and the slider class is added after them.
            string classes = base.DetermineListItemCssClasses();
            // A separating space is added only when the base returned something. For example, "a
            // b" becomes "a b C1SliderItem", while an empty result becomes just "C1SliderItem".
            if (classes != "")
                classes += " ";
            classes += "C1SliderItem";
            return classes;
        }

        /// <summary>
        /// Loads the properties of this list item from the client data.
        /// </summary>
        /// <param name="jsonData">Hash table containing the client data.</param>
        internal override void LoadPropertiesFromClientData(System.Collections.Hashtable jsonData)
        {
            // Only the base loading runs here; this override reads nothing extra for the slider
            // from the client data.
            base.LoadPropertiesFromClientData(jsonData);
        }
    }
}
