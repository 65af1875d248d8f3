/*
 * Defines a navigation-list item that renders a caption followed by an editable text field, and
 * keeps its input options in ViewState. Each property setter first compares the new value with
 * what the getter returns; it writes ViewState and calls OnItemPropertyChanged only when the two
 * differ. RenderTextContainer writes the markup in three parts. The first is a caption span
 * holding the text and an optional image. The second is a hidden watermark span. The third is an
 * input or textarea, chosen by TextMode and shifted right by the width GetTextWidth estimates for
 * the caption. DetermineListItemCssClasses adds item-level classes. LoadPropertiesFromClientData
 * copies Value and WaterMarkText back from a client data hashtable, with the tracking flag
 * switched off while it does so.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using C1.Web.iPhone.C1ViewPort;
using PC = C1.Util.Localization.C1CategoryAttribute;

namespace C1.Web.iPhone.C1NavigationList
{

    #region ** C1NavigationListInputItem
	/// <summary>
	/// Represents a C1NavigationListInputItem control which displays an input field. This is also the base class of C1NavigationListDatePickerItem.
	/// </summary>
    [ValidationProperty("Value")]
    [ToolboxItem(false)]
    [DefaultProperty("Value")]
    public class C1NavigationListInputItem : C1NavigationListItem
    {
        #region ** constructor

        /// <summary>
        /// Creates C1NavigationListInputItem instance.
        /// </summary>
        public C1NavigationListInputItem()
            : base()
        {
        }
        #endregion

        #region ** options

        /// <summary>
        /// Indicates the TextBoxMode of the input field.
        /// </summary>
        [C1Description("C1NavigationListInputItem.TextMode")]
        [PC("Category.Behavior")]
        [DefaultValue(TextBoxMode.SingleLine)]
        [Themeable(false)]
        [Layout(LayoutType.Behavior)]
        [Json(true, true, TextBoxMode.SingleLine)]
        public virtual TextBoxMode TextMode
        {
            // An unset entry reads as SingleLine, the same value the DefaultValue attribute
            // declares, so an unset item and an explicit default look alike to the designer.
            get 
            {
                if(ViewState["TextMode"] != null)
                    return (TextBoxMode) ViewState["TextMode"];
                return TextBoxMode.SingleLine;
            }
            set
            {
                // The setter compares with the getter, not with the raw ViewState entry, so
                // assigning SingleLine to an unset item stores nothing and sends no notification.
                if (TextMode != value)
                {
                    ViewState["TextMode"] = value;
                    // ViewState is written before the notification, so TextMode already returns
                    // the new value while OnItemPropertyChanged runs.
                    OnItemPropertyChanged("TextMode", value);
                }
            }
        }

        /// <summary>
        /// Indicates the maximum number of characters allowed in the input field.
        /// </summary>
        [C1Description("C1NavigationListInputItem.MaxLength")]
        [PC("Category.Behavior")]
        [DefaultValue(0)]
        [Themeable(false)]
        [Layout(LayoutType.Behavior)]
        public virtual int MaxLength
        {
            // A missing entry reads as 0, and 0 means no limit in both the Value getter and the
            // rendered maxlength attribute.
            get
            {
                if (ViewState["MaxLength"] != null)
                    return (int)ViewState["MaxLength"];
                return 0;
            }
            set
            {
                // Negative input is clamped to 0 before the comparison. For example, setting -5 on
                // an unset item becomes 0, matches the current 0, and stores nothing.
                if (value < 0) value = 0;
                if (MaxLength != value)
                {
                    ViewState["MaxLength"] = value;
                    OnItemPropertyChanged("MaxLength", value);
                }
            }
        }

        /// <summary>
        /// Indicates whether the input field is read-only.
        /// </summary>
        [C1Description("C1NavigationListInputItem.ReadOnly")]
        [PC("Category.Behavior")]
        [DefaultValue(false)]
        [Themeable(false)]
        [Layout(LayoutType.Behavior)]
        public virtual bool ReadOnly
        {
            get
            {
                // The && short-circuits, so an unset entry yields false without casting null.
                return ViewState["ReadOnly"] != null && (bool)ViewState["ReadOnly"];
            }
            set
            {
                if (ReadOnly != value)
                {
                    ViewState["ReadOnly"] = value;
                    OnItemPropertyChanged("ReadOnly", value);
                }
            }
        }

        /// <summary>
        /// Indicates the text displayed in the input field when it's empty.
        /// </summary>
        [C1Description("C1NavigationListInputItem.WaterMarkText")]
        [DefaultValue("")]
        [Json(true, true, "")]
        [Layout(LayoutType.Appearance)]
        public virtual string WaterMarkText
        {
            get
            {
                // An unset watermark reads as an empty string, which is also the value the Json
                // attribute names as its default.
                if (ViewState["WaterMarkText"] != null)
                    return (string)ViewState["WaterMarkText"];
                else
                    return "";
            }
            set
            {
                if (WaterMarkText != value)
                {
                    ViewState["WaterMarkText"] = value;
                    OnItemPropertyChanged("WaterMarkText", value);
                }
            }
        }

        /// <summary>
        /// Indicates the value of the input field.
        /// </summary>
        [C1Description("C1NavigationListInputItem.Value")]
        [DefaultValue("")]
        [Json(true, true, "")]
        [Layout(LayoutType.Appearance)]
        public virtual string Value
        {
            get
            {
                // Truncation happens on every read, and the stored string is left as it is. With
                // "abcdefgh" stored and MaxLength 5, the getter returns "abcde"; raising MaxLength
                // later exposes the longer text again.
                string value = ViewState["Value"] == null ? "" : (string)ViewState["Value"];
                if (MaxLength > 0 && value.Length > MaxLength)
                    return value.Substring(0, MaxLength);
                return value;
            }
            set
            {
                // The comparison uses the truncated value. With MaxLength 3 and "abcxyz" stored,
                // assigning "abc" matches and changes nothing. Assigning "abcdef" differs, so it
                // is stored, yet the getter still returns "abc".
                if (Value != value)
                {
                    ViewState["Value"] = value;
                    OnItemPropertyChanged("Value", value);
                }
            }
        }

        /// <summary>
        /// The function is executed when Value of input field is changed by user.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The function is only fired when Value of input field is changed by user. 
        /// While when the change of Value caused by set_property, data-loading event-triggered calling of JavaScript function will not be executed. 
        /// For example, when Ajax call changes Value，this function will not be executed.
        /// </para>
        /// </remarks>
        [C1Description("C1NavigationListInputItem.OnClientValueChanged")]
        [ClientSideHandlerArgs("item")]
        [PC("Category.ClientSideEvents")]
        [DefaultValue("")]
        [Bindable(false)]
        [Json(true, true, "")]
        [Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(UITypeEditor))]
        [Layout(LayoutType.Behavior)]
        public string OnClientValueChanged
        {
            // An unset handler reads as string.Empty. The same getter and setter pattern repeats
            // for each client event property below.
            get
            {
                if (ViewState["OnClientValueChanged"] == null)
                {
                    return string.Empty;
                }

                return (string)ViewState["OnClientValueChanged"];
            }
            set
            {
                // The handler text is stored as given, and a notification is raised only when it
                // differs from the current value.
                if (OnClientValueChanged != value)
                {
                    ViewState["OnClientValueChanged"] = value;
                    OnItemPropertyChanged("OnClientValueChanged", value);
                }
            }
        }

        /// <summary>
        /// The function is executed when the input field gets focus.
        /// </summary>
        [C1Description("C1NavigationListInputItem.OnClientFocus")]
        [ClientSideHandlerArgs("item, domEvent")]
        [PC("Category.ClientSideEvents")]
        [DefaultValue("")]
        [Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(UITypeEditor))]
        [Bindable(false)]
        [Json(true, true, "")]
        [Layout(LayoutType.Behavior)]
        public string OnClientFocus
        {
            // Like OnClientValueChanged, an absent handler reads as an empty string rather than
            // null.
            get
            {
                if (ViewState["OnClientFocus"] == null)
                {
                    return string.Empty;
                }

                return (string)ViewState["OnClientFocus"];
            }
            set
            {
                if (OnClientFocus != value)
                {
                    ViewState["OnClientFocus"] = value;
                    OnItemPropertyChanged("OnClientFocus", value);
                }
            }
        }

        /// <summary>
        /// The function is executed when a character being typed by user or for more information, please see onkeypress(http://api.jquerymobile.com/textinput/#event-keypress) of jQM event of textinput.
        /// </summary>
        [C1Description("C1NavigationListInputItem.OnClientKeyPress")]
        [ClientSideHandlerArgs("item, domEvent")]
        [PC("Category.ClientSideEvents")]
        [DefaultValue("")]
        [Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(UITypeEditor))]
        [Bindable(false)]
        [Json(true, true, "")]
        [Layout(LayoutType.Behavior)]
        public string OnClientKeyPress
        {
            // The key-press handler follows the same unset-as-empty rule.
            get
            {
                if (ViewState["OnClientKeyPress"] == null)
                {
                    return string.Empty;
                }

                return (string)ViewState["OnClientKeyPress"];
            }
            set
            {
                if (OnClientKeyPress != value)
                {
                    ViewState["OnClientKeyPress"] = value;
                    OnItemPropertyChanged("OnClientKeyPress", value);
                }
            }
        }

        /// <summary>
        /// The function is executed when the keyboard's return key is clicked or for more information, please see onsubmit(http://api.jquerymobile.com/textinput/#event-submit) of jQM event of textinput.
        /// </summary>
        [C1Description("C1NavigationListInputItem.OnClientSubmitButtonClick")]
        [ClientSideHandlerArgs("item, domEvent")]
        [PC("Category.ClientSideEvents")]
        [DefaultValue("")]
        [Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(UITypeEditor))]
        [Bindable(false)]
        [Json(true, true, "")]
        [Layout(LayoutType.Behavior)]
        public string OnClientSubmitButtonClick
        {
            // The submit handler follows the same unset-as-empty rule.
            get
            {
                if (ViewState["OnClientSubmitButtonClick"] == null)
                {
                    return string.Empty;
                }

                return (string)ViewState["OnClientSubmitButtonClick"];
            }
            set
            {
                if (OnClientSubmitButtonClick != value)
                {
                    ViewState["OnClientSubmitButtonClick"] = value;
                    OnItemPropertyChanged("OnClientSubmitButtonClick", value);
                }
            }
        }
        #endregion

        #region ** override

        /// <summary>
        /// Do not need this property for C1NavigationListInputItem control.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override C1NavigationListItemCollection Items
        {
            // The override exists only to carry the hiding attributes. It returns the base
            // collection unchanged and adds no setter.
            get
            {
                return base.Items;
            }
        }

        /// <summary>
        /// Do not need this property for C1NavigationListInputItem control.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override string TopText
        {
            // This override and the ones after it pass straight through to the base class. Their
            // only effect is the attributes, which hide the property from the property grid and
            // from designer serialization.
            get
            {
                return base.TopText;
            }
            set
            {
                base.TopText = value;
            }
        }

        /// <summary>
        /// Do not need this property for C1NavigationListInputItem control.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override string BottomText
        {
            get
            {
                return base.BottomText;
            }
            set
            {
                base.BottomText = value;
            }
        }

        /// <summary>
        /// Do not need this property for C1NavigationListInputItem control.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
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

        /// <summary>
        /// Do not need this property for C1NavigationListInputItem control.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override Unit DetailImageHeight
        {
            // The detail image size, padding and visibility overrides likewise pass through
            // unchanged; RenderTextContainer does not use them.
            get
            {
                return base.DetailImageHeight;
            }
            set
            {
                base.DetailImageHeight = value;
            }
        }

        /// <summary>
        /// Do not need this property for C1NavigationListInputItem control.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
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

        /// <summary>
        /// Do not need this property for C1NavigationListInputItem control.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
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

        /// <summary>
        /// Do not need this property for C1NavigationListInputItem control.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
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

        /// <summary>
        /// Do not need this property for C1NavigationListInputItem control.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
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

        /// <summary>
        /// Do not need this property for C1NavigationListInputItem control.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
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
        /// Do not need this property for C1NavigationListInputItem control.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override C1NavigationBarType ViewPortNavigationBarType
        {
            // The viewport overrides pass through unchanged as well.
            get
            {
                return base.ViewPortNavigationBarType;
            }
            set
            {
                base.ViewPortNavigationBarType = value;
            }
        }

        /// <summary>
        /// Do not need this property for C1NavigationListInputItem control.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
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

        /// <summary>
        /// See C1NavigationListItem.RenderTextContainer method.
        /// </summary>
        /// <param name="writer">
        /// The HtmlTextWriter object that receives the control content.
        /// </param>
        protected override void RenderTextContainer(HtmlTextWriter writer)
        {
            //1. Render Text Div
            string imageUrl = GetPropertyValueAsString("ImageUrl");
            // The caption span always gets the C1TextNode class, even when it is hidden.
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1TextNode");
            // The caption is hidden only when there is neither text nor an image URL. Either one
            // alone keeps it visible.
            if(string.IsNullOrEmpty(Text) && imageUrl == string.Empty)
            {
                //Hide text content Part
                writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
            }
            writer.RenderBeginTag(HtmlTextWriterTag.Span);

            // ImagePosition is read through GetPropertyValue and cast, so the stored value must be
            // an ImagePosition.
            ImagePosition imagePosition = (ImagePosition)GetPropertyValue("ImagePosition");
            // Auto is treated as Left. Any other position apart from Left and Right renders no
            // image inside this span.
            imagePosition = imagePosition == ImagePosition.Auto ? ImagePosition.Left : imagePosition;
            // For Left, the image is written before the caption text; the Right branch below
            // writes it after the text.
            if (imageUrl != string.Empty && (int)imagePosition == (int)ImagePosition.Left)
            {
                RenderImage(writer);
            }

            writer.Write(Text);

            if (imageUrl != string.Empty && imagePosition == ImagePosition.Right)
            {
                RenderImage(writer);
            }

            writer.RenderEndTag();

	        //2. Render WaterMark Text
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1WaterMarkNode");
            // The watermark span is always emitted hidden, and its text is HTML-encoded.
            // DetermineListItemCssClasses marks whether the value is empty with C1WaterMarkShown.
            writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
            writer.RenderBeginTag(HtmlTextWriterTag.Span);
            writer.Write(HttpUtility.HtmlEncode(WaterMarkText));
            writer.RenderEndTag();

            //3. Render Input Field
            writer.AddStyleAttribute(HtmlTextWriterStyle.Left, GetTextWidth() + "px");
            // Only in design mode does the field also get a fixed 8px top offset.
            if (IsDesignMode)
            {
                //Show Input Field in Designer
 				writer.AddStyleAttribute(HtmlTextWriterStyle.Top, "8px");
            }
            // The attributes added here apply to whichever element the switch opens next, the
            // input or the textarea.
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1InputElement");
            // A maxlength attribute is added only for positive limits, in line with the truncation
            // in the Value getter.
            if (MaxLength > 0)
                writer.AddAttribute(HtmlTextWriterAttribute.Maxlength, MaxLength.ToString());
            if (ReadOnly)
                writer.AddAttribute(HtmlTextWriterAttribute.ReadOnly, "true");

            // TextMode picks the element and its type attribute. Every branch except MultiLine
            // puts Value into the value attribute.
            switch (TextMode)
            {
                case TextBoxMode.Password:
                    // The password field is rendered with an empty value attribute, so the stored
                    // Value does not appear in the page markup.
                    writer.AddAttribute(HtmlTextWriterAttribute.Value, String.Empty);
                    writer.AddAttribute(HtmlTextWriterAttribute.Type, "password");
                    writer.RenderBeginTag(HtmlTextWriterTag.Input);
                    break;
                // Multiline renders a full-height textarea whose encoded Value becomes its
                // content, so there is no value attribute.
                case TextBoxMode.MultiLine:
                    writer.AddStyleAttribute(HtmlTextWriterStyle.Height, "100%");
                    writer.RenderBeginTag(HtmlTextWriterTag.Textarea);
                    writer.Write(HttpUtility.HtmlEncode(Value));
                    break;
                case TextBoxMode.Telephone:
                    writer.AddAttribute(HtmlTextWriterAttribute.Value, Value);
                    // The telephone type is used only when Common.IsIPhoneMode is true; otherwise
                    // the field is plain text. The Url, Email and Search branches follow the same
                    // rule.
                    writer.AddAttribute(HtmlTextWriterAttribute.Type, Common.IsIPhoneMode ? "tel" : "text");
                    writer.RenderBeginTag(HtmlTextWriterTag.Input);
                    break;
                case TextBoxMode.Url:
                    writer.AddAttribute(HtmlTextWriterAttribute.Value, Value);
                    writer.AddAttribute(HtmlTextWriterAttribute.Type, Common.IsIPhoneMode ? "url" : "text");
                    writer.RenderBeginTag(HtmlTextWriterTag.Input);
                    break;
                case TextBoxMode.Email:
                    writer.AddAttribute(HtmlTextWriterAttribute.Value, Value);
                    writer.AddAttribute(HtmlTextWriterAttribute.Type, Common.IsIPhoneMode ? "email" : "text");
                    writer.RenderBeginTag(HtmlTextWriterTag.Input);
                    break;
                case TextBoxMode.Number:
                    writer.AddAttribute(HtmlTextWriterAttribute.Value, Value);

                    // Android gets a number input. Every other platform gets a text input whose
                    // pattern allows digits only.
                    if (Common.IsAndroid)
                    {
                        writer.AddAttribute(HtmlTextWriterAttribute.Type, "number");
                    }
                    else
                    {
                        writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
                        writer.AddAttribute("pattern", "[0-9]*");
                    }

                    writer.RenderBeginTag(HtmlTextWriterTag.Input);
                    break;
                case TextBoxMode.Search:
                    writer.AddAttribute(HtmlTextWriterAttribute.Value, Value);
                    writer.AddAttribute(HtmlTextWriterAttribute.Type, Common.IsIPhoneMode ? "search" : "text");
                    writer.RenderBeginTag(HtmlTextWriterTag.Input);
                    break;
                // SingleLine, and any mode without its own case, falls through to a plain text
                // input.
                default:
                    writer.AddAttribute(HtmlTextWriterAttribute.Value, Value);
                    writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
                    writer.RenderBeginTag(HtmlTextWriterTag.Input);
                    break;
            }

            // This single end tag closes whichever element the switch opened, input or textarea.
            writer.RenderEndTag();
        }

        /// <summary>
        /// Returns the pixel width of the caption. It is 0 when there is no text, a font
        /// measurement in design mode, and 10px per character plus 3 otherwise.
        /// </summary>
        int GetTextWidth()
        {
            if (string.IsNullOrEmpty(Text))
                return 0;

            if (IsDesignMode)
                return GetTextWidthForDesignMode();
            else
                return Text.Length * 10 + 3;
        }
 
        //in design mode, estimate the text length using font
        int GetTextWidthForDesignMode()
        {
            // Measures the caption with a 14-point Helvetica font through TextRenderer. If the
            // measurement throws any exception, it uses the same 10px-per-character estimate as
            // GetTextWidth.
            if (string.IsNullOrEmpty(Text))
                return 0;

            int width = 0;
            try
            {
                if (IsDesignMode)
                {
                    var font = new System.Drawing.Font("Helvetica", 14);
                    width = System.Windows.Forms.TextRenderer.MeasureText(Text,
                        font).Width;
                }
                else
                {
                    width = Text.Length * 10 + 3; //estimated
                }
            }
            catch (Exception )
            {
                // With the fallback, a nine-character caption measures 9 * 10 + 3 = 93px.
                width = Text.Length * 10 + 3; //estimated
            }

            return width;
        }

        ///<summary> 
        ///Returns the CSS class name of the list item.
        ///</summary>
        protected override string DetermineListItemCssClasses()
        {
            // The base classes are kept, and a space is inserted only when there are some. For
            // example, "X" becomes "X C1InputItem", while an empty base result becomes
            // "C1InputItem".
            string cssClass = base.DetermineListItemCssClasses();
            if (cssClass != "")
                cssClass += " ";
            cssClass += "C1InputItem";
            // The check reads the getter, so the watermark class is added only when the stored
            // value is null or empty.
            if(string.IsNullOrEmpty(Value))
                cssClass +=" C1WaterMarkShown";
            return cssClass;
        }
        #endregion

        #region ** Private Method
        /// <summary>
        /// Applies the base class's client data first, then Value and WaterMarkText. The
        /// allowJsonTracking flag is false while these setters run and set back to true afterwards.
        /// </summary>
        internal override void LoadPropertiesFromClientData(Hashtable jsonData)
        {
            base.LoadPropertiesFromClientData(jsonData);
            this.allowJsonTracking = false;
            // A missing Value key counts as an empty string, so client data without the key clears
            // the item's value.
            string value = jsonData["Value"] == null ? "" : (string)jsonData["Value"];
            // When present, OnInput_Value takes precedence over Value.
            if (jsonData["OnInput_Value"] != null)
                value = (string)jsonData["OnInput_Value"];

            // The comparison uses the truncated getter, so data that matches the first MaxLength
            // characters leaves the stored text as it is.
            if (Value != value)
                this.Value = value;

            // A missing WaterMarkText key also resets the watermark to an empty string.
            value = jsonData["WaterMarkText"] == null ? "" : (string)jsonData["WaterMarkText"];
            if (WaterMarkText != value)
                this.WaterMarkText = value;

            this.allowJsonTracking = true;
        }
        #endregion
    }
    #endregion 
}
