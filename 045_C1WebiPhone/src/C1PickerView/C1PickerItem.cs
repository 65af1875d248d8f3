using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.Design;
using System.Drawing.Design;

namespace C1.Web.iPhone.C1PickerView
{
    /// <summary>
    /// Represents picker necessary item, which is used to show the picker
    /// values.
    /// </summary>
    /// <remarks>
    /// Picker item can contain image and text which describes this item.
    /// </remarks>
    [ToolboxItem(false)]
    [DefaultProperty("Text")]
    public class C1PickerItem : IPhoneElement, C1ITypedOwner
    {
        #region fields

        private C1Picker _owner;
        private string _text = "";
        private string _value = "";
        private int _index = -1;
        private string _imageUrl = "";
        private ImagePosition _imagePosition;
        private Unit _imageWidth = Unit.Empty;
        private Unit _imageHeight = Unit.Empty;
        private Unit _imagePaddingTop = Unit.Empty;
        private Unit _imagePaddingLeft = Unit.Empty;
        private Unit _imagePaddingRight = Unit.Empty;

        #endregion

        #region construction

        /// <summary>
        /// Initializes a new instance of the <see cref="C1PickerItem"/> class.
        /// </summary>
        public C1PickerItem()
            : base(HtmlTextWriterTag.Div)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1PickerItem"/> class
        /// based on it's text.
        /// </summary>
        /// <param name="text">Text to display.</param>
        public C1PickerItem(string text)
            : this()
        {
            Text = text;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1PickerItem"/> class
        /// based on it's text and value.
        /// </summary>
        /// <param name="text">Text to display.</param>
        /// <param name="value">Item value.</param>
        public C1PickerItem(string text, string value)
            : this()
        {
            Text = text;
            Value = value;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets content of the picker item.
        /// </summary>
        [C1Description("C1PickerItem.Text")]
        [Json(true, true, "")]
        [Layout(LayoutType.Appearance)]
        [C1Category("Category.Appearance")]
        public virtual string Text
        {
            get
            {
                return _text;
            }

            set
            {
                _text = value;
            }
        }

        /// <summary>
        /// Gets or sets value associated with the picker item.
        /// </summary>
        [C1Description("C1PickerItem.Value")]
        [C1Category("Category.Appearance")]
        [Json(true, true, "")]
        [Layout(LayoutType.Appearance)]
        public virtual string Value
        {
            get
            {
                return _value;
            }

            set
            {
                _value = value;
            }
        }

        /// <summary>
        /// Gets index of the C1PickerItem inside the C1Picker.
        /// </summary>
        public int Index
        {
            get
            {
                return _index;
            }
        }

        /// <summary>
        /// Gets or sets a URL adress of the image within picker item.
        /// </summary>
        [DefaultValue("")]
        [C1Description("C1PickerItem.ImageUrl")]
        [C1Category("Category.Appearance")]
        [Layout(LayoutType.Appearance)]
        [Json(true)]
        [UrlProperty()]
        [Editor(typeof(ImageUrlEditor), typeof(UITypeEditor))]
        public string ImageUrl
        {
            get
            {
                return _imageUrl;
            }

            set
            {
                if (value == null)
                {
                    value = "";
                }

                _imageUrl = value;
            }
        }

        /// <summary>
        /// Gets or sets image align of the item inside the picker.
        /// </summary>
        [DefaultValue(ImagePosition.Left)]
        [C1Description("C1PickerItem.ImagePosition")]
        [C1Category("Category.Appearance")]
        [Json(true, true, ImagePosition.Left)]
        [Layout(LayoutType.Appearance)]
        public ImagePosition ImagePosition
        {
            get
            {
                return _imagePosition;
            }

            set
            {
                _imagePosition = value;
            }
        }

        /// <summary>
        /// Gets or sets pading top of the image within picker item.
        /// </summary>
        [DefaultValue(typeof(Unit), "")]
        [C1Category("Category.Appearance")]
        [Layout(LayoutType.Appearance)]
        public virtual Unit ImagePaddingTop
        {
            get
            {
                return _imagePaddingTop;
            }

            set
            {
                _imagePaddingTop = value;
            }
        }

        /// <summary>
        /// Gets or sets pading left of the image within picker item.
        /// </summary>
        [DefaultValue(typeof(Unit), "")]
        [C1Category("Category.Appearance")]
        [Layout(LayoutType.Appearance)]
        public virtual Unit ImagePaddingLeft
        {
            get
            {
                return _imagePaddingLeft;
            }

            set
            {
                _imagePaddingLeft = value;
            }
        }

        /// <summary>
        /// Gets or sets pading right of the image within picker item.
        /// </summary>
        [DefaultValue(typeof(Unit), "")]
        [C1Category("Category.Appearance")]
        [Layout(LayoutType.Appearance)]
        public virtual Unit ImagePaddingRight
        {
            get
            {
                return _imagePaddingRight;
            }

            set
            {
                _imagePaddingRight = value;
            }
        }

        /// <summary>
        /// Gets or sets the image's width.
        /// </summary>
        [C1Description("C1PickerItem.ImageWidth")]
        [DefaultValue(typeof(Unit), "")]
        [C1Category("Category.Appearance")]
        [Layout(LayoutType.Appearance)]
        [Json(true, true, "")]
        public virtual Unit ImageWidth
        {
            get
            {
                return _imageWidth;
            }

            set
            {
                // Unit.Empty has Value 0, so clearing the width is allowed. Only negative sizes
                // throw.
                if (value.Value < 0)
                {
                    throw new HttpException("Negative values for the 'width' property are not allowed");
                }

                _imageWidth = value;
            }
        }

        /// <summary>
        /// Gets or sets image item image height.
        /// </summary>
        [C1Description("C1PickerItem.ImageHeight")]
        [DefaultValue(typeof(Unit), "")]
        [C1Category("Category.Appearance")]
        [Layout(LayoutType.Appearance)]
        [Json(true, true, "")]
        public virtual Unit ImageHeight
        {
            get
            {
                return _imageHeight;
            }

            set
            {
                if (value.Value < 0)
                {
                    throw new HttpException("Negative values for the 'height' property are not allowed");
                }

                _imageHeight = value;
            }
        }

        /// <summary>
        /// Hidden
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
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

        #endregion

        #region overrides

        /// <summary>
        /// Adds picker item attributes to rendering.
        /// </summary>
        /// <param name="writer">The HtmlTextWriter instance used to serialize the item.</param>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // The "C1PickerItem" class is added only while attributes are written and the user's
            // CssClass is restored after, so repeated renders do not duplicate it.
            string originalClass = this.CssClass;
            string css = "C1PickerItem";
            if (!string.IsNullOrEmpty(originalClass))
            {
                css = css + " " + originalClass;
            }

            this.CssClass = css;

            // The item's Value is written as a "value" attribute on the div so the client script
            // can read it.
            writer.AddAttribute("value", this.Value);
            base.AddAttributesToRender(writer);

            this.CssClass = originalClass;
        }

        /// <summary>
        /// Renders the picker item.
        /// </summary>
        /// <param name="writer">The HtmlTextWriter instance used to serialize the picker item.</param>
        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
        }

        /// <summary>
        /// Renders the contents of the picker item.
        /// </summary>
        /// <param name="writer">The HtmlTextWriter instance used to serialize the picker item.</param>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            // The image goes before the text for Left and after it for Right. Any other position
            // renders no image.
            if (this.ImagePosition == C1.Web.iPhone.C1PickerView.ImagePosition.Left)
            {
                RenderImage(writer);
            }
            
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1TextNode");
            writer.RenderBeginTag(HtmlTextWriterTag.Span);

            string text = this.Text;
            // TextFormat is applied with string.Format. For example, "{0} min" on "5" shows "5
            // min". A format whose placeholders do not fit one argument throws FormatException
            // while rendering.
            if (_owner != null && !string.IsNullOrEmpty(_owner.TextFormat))
            {
                text = string.Format(_owner.TextFormat, text);
            }

            // The text is encoded after formatting, so both the text and the format string are
            // HTML-escaped.
            writer.Write(HttpUtility.HtmlEncode(text));

            writer.RenderEndTag();

            if (this.ImagePosition == C1.Web.iPhone.C1PickerView.ImagePosition.Right)
            {
                RenderImage(writer);
            }
        }

        /// <summary>
        /// Renders nothing when ImageUrl is empty. Otherwise it needs both the owning picker and
        /// its view to resolve the path.
        /// </summary>
        private void RenderImage(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(this.ImageUrl))
            {
                string url = this.ImageUrl;
                string applicationPath = ((IUrlResolutionService)_owner.Owner).ResolveClientUrl(url);

                writer.AddAttribute(HtmlTextWriterAttribute.Src, applicationPath);
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Image " + GetImageCssClass(ImagePosition, url));
                writer.AddAttribute(HtmlTextWriterAttribute.Alt, "IMG");
                writer.AddAttribute(HtmlTextWriterAttribute.Align, "middle");

                if (!ImagePaddingTop.IsEmpty)
                {
                    writer.AddStyleAttribute(HtmlTextWriterStyle.MarginTop, this.ImagePaddingTop.ToString());
                }

                if (!ImagePaddingLeft.IsEmpty)
                {
                    writer.AddStyleAttribute(HtmlTextWriterStyle.MarginLeft, this.ImagePaddingLeft.ToString());
                }

                if (!ImagePaddingRight.IsEmpty)
                {
                    writer.AddStyleAttribute(HtmlTextWriterStyle.MarginRight, this.ImagePaddingRight.ToString());
                }

                if (!ImageWidth.IsEmpty)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Width, ImageWidth.ToString());
                }

                if (!ImageHeight.IsEmpty)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Height, ImageHeight.ToString());
                }

                // A disabled item also marks its image as disabled.
                if (!Enabled)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
                }

                writer.RenderBeginTag(HtmlTextWriterTag.Img);
                writer.RenderEndTag();
            }
        }

        /// <summary>
        /// Left and any unknown position both map to "C1LeftImage".
        /// </summary>
        internal static string GetImageCssClass(ImagePosition imagePosition, string url)
        {
            switch (imagePosition)
            {
                case C1.Web.iPhone.C1PickerView.ImagePosition.Left:
                    return "C1LeftImage";
                case C1.Web.iPhone.C1PickerView.ImagePosition.Right:
                    return "C1RightImage";
                default:
                    return "C1LeftImage";
            }
        }
        #endregion

        #region client-side

        /// <summary>
        /// Sets internal information: object which contains
        /// this instance and the index of this instance.
        /// </summary>
        /// <param name="owner">Owner picker.</param>
        /// <param name="index">Instance index.</param>
        internal void SetOwner(C1Picker owner, int index)
        {
            // Called from C1PickerItemCollection.Insert and again from C1Picker.RenderContents, so
            // the index reflects the last render position.
            _owner = owner;
            _index = index;
        }
        #endregion

        /// <summary>
        /// Gets the owner component.
        /// </summary>
        System.ComponentModel.IComponent C1ITypedOwner.GetOwner()
        {
            // Returns null for an item not yet placed in a picker, and otherwise the owning
            // picker's view, which can itself be null.
            if (_owner == null)
            {
                return null;
            }

            return _owner.Owner;
        }
    }
}
