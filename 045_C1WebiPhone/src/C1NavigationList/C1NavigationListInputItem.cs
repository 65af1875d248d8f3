/*
 * Renders one navigation-list entry as a caption followed by a text input or textarea, and keeps
 * every setting of that entry in ViewState. Each property getter returns a default when its
 * ViewState key is missing. Each setter writes the key and calls OnItemPropertyChanged only when
 * the new value differs from what the getter returns. RenderTextContainer writes a caption span,
 * then a hidden watermark span, then a single input element; the input's left offset comes from
 * GetCaptionWidth, and its type comes from TextMode and the device flags in Common.
 * DetermineListItemCssClasses adds classes based on Value, and LoadPropertiesFromClientData copies
 * Value and WaterMarkText back from a hashtable sent by the client.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Unit = System.Web.UI.WebControls.Unit;
using System.Windows.Forms;
using System.Drawing;
using C1.Web.iPhone.C1NavigationList;

namespace C1.Web.iPhone.C1NavigationList
{
    /// <summary>
    /// List item that edits a single string. ValidationProperty points ASP.NET validators at Value.
    /// The inherited child collection and the text, detail and view-port properties stay in place
    /// but are hidden from designers.
    /// </summary>
    [DefaultProperty("Value")]
    [ValidationProperty("Value")]
    [ToolboxItem(false)]
    public class C1NavigationListInputItem : C1NavigationListItem
    {

        #region Constructor
        /// <summary>
        /// Nothing is initialized here, because all state lives in ViewState and each getter
        /// supplies its own default.
        /// </summary>
        public C1NavigationListInputItem()
        {

        }
      
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the mode of the TextBox server control.
        /// </summary>
        /// <value>The text mode.</value>
        [System.Web.UI.Themeable(false)]
		[C1Description("C1NavigationListInputItem.TextMode")]
        [Layout(LayoutType.Behavior)]
        [DefaultValue(TextBoxMode.SingleLine)]
        [Category("Category.Behavior")]
        [Json(true, true, TextBoxMode.SingleLine)]
        public virtual TextBoxMode TextMode
        {
            get
            {
                // A missing entry means the mode was never assigned, so SingleLine is returned
                // without being stored. The cast assumes only a TextBoxMode is ever written under
                // this key.
                if (null != ViewState["TextMode"])
                    return (TextBoxMode) ViewState["TextMode"];

                return TextBoxMode.SingleLine;
            }
            set
            {
                // The check compares against the getter, so assigning the current value (or the
                // default when nothing is stored) neither writes ViewState nor raises
                // OnItemPropertyChanged. Every setter in this class follows this pattern.
                if (TextMode != value)
                {
                    ViewState["TextMode"] = value;
                    OnItemPropertyChanged("TextMode", value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the maximum number of characters that can be entered in a TextBox control.
        /// </summary>
        /// <value>The max length.</value>
        [System.Web.UI.Themeable(false)]
		[C1Description("C1NavigationListInputItem.MaxLength")]
        [Layout(LayoutType.Behavior)]
        [DefaultValue(0)]
        [Category("Category.Behavior")]
        public virtual int MaxLength
        {
            get
            {
                // An unset limit reads as 0, which both the Value getter and RenderTextContainer
                // treat as no limit.
                if (null != ViewState["MaxLength"])
                    return (int) ViewState["MaxLength"];

                return 0;
            }
            set
            {
                // Negative limits are clamped before the comparison, so -3 is stored as 0. If the
                // stored limit is already 0, the clamped value causes no change and no
                // notification.
                if (value < 0)
                    value = 0;

                if (MaxLength != value)
                {
                    ViewState["MaxLength"] = value;
                    OnItemPropertyChanged("MaxLength", value);
                }
            }
        }

        /// <summary>
        /// User can't input anything when set to true.
        /// </summary>
        [System.Web.UI.Themeable(false)]
		[C1Description("C1NavigationListInputItem.ReadOnly")]
        [Layout(LayoutType.Behavior)]
        [DefaultValue(false)]
        [Category("Category.Behavior")]
        public virtual bool ReadOnly
        {
            get
            {
                // The null test runs first and short-circuits, so the cast never sees a missing
                // entry and the default is false.
                return (null != ViewState["ReadOnly"]) && (bool)ViewState["ReadOnly"];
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
        /// Overridden only to hide the inherited child collection from the property grid and from
        /// designer serialization. Reads still return the base collection.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override C1NavigationListItemCollection Items
        {
            get
            {
                return base.Items;
            }
        }

        /// <summary>
        /// Text to display when the input is really empty.
        /// </summary>
        [Json(true, true, "")]
        [Layout(LayoutType.Appearance)]
        [DefaultValue("")]
		[C1Description("C1NavigationListInputItem.WaterMarkText")]
        public virtual string WaterMarkText
        {
            get
            {
                // An unset watermark reads as an empty string. RenderTextContainer then writes an
                // empty watermark span, and the span is still emitted.
                if (null != ViewState["WaterMarkText"])
                    return (string)ViewState["WaterMarkText"];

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
        /// Input Value
        /// </summary>
        [Json(true, true, "")]
        [Layout(LayoutType.Appearance)]
        [DefaultValue("")]
        [C1Description("C1NavigationListInputItem.Value")]
        public virtual string Value
        {
            get
            {
                // A missing entry becomes an empty string before truncation, so the getter never
                // returns null.
                string result = (null == ViewState["Value"])? "" : (string)ViewState["Value"];

                // The limit is applied when the value is read, not when it is stored. For example,
                // stored "abcdefgh" with MaxLength 5 reads as "abcde", and with MaxLength 0 all
                // eight characters come back. ViewState keeps the full string either way.
                if(MaxLength > 0 && result.Length > MaxLength)
                {
                    return result.Substring(0, MaxLength);
                }

                return result;
            }
            set
            {
                // The comparison uses the truncated getter. With MaxLength 5 and "abcdefgh"
                // stored, assigning "abcde" counts as no change, and the full string stays in
                // ViewState.
                if (Value != value)
                {
                    ViewState["Value"] = value;
                    OnItemPropertyChanged("Value", value);
                }
            }
        }

        #endregion

        #region ClientSideEvents

        /// <summary>
        /// A JavaScript function or function name called when the Value is changed.
        /// </summary>
        /// <remarks>
        /// <para><b>Argument List:</b></para>
        /// item: The C1NavigationListInputItem object that contains the changed content (value) data.
        /// </remarks>
        /// <value>The name of the client call back method.</value>
        [DefaultValue("")]
        [Category("Category.ClientSideEvents")]
        [Layout(LayoutType.Behavior)]
        [Json(true, true, "")]
        [ClientSideHandlerArgs(@"item")]
        [Bindable(false)]
        [Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(UITypeEditor))]
		[C1Description("C1NavigationListInputItem.OnClientValueChanged")]
        public string OnClientValueChanged
        {
            get
            {
                // Every client handler property here, including this one, reads an unset entry as
                // String.Empty. The stored string is a script function or function name and is not
                // checked on the server.
                if (null == ViewState["OnClientValueChanged"])
                    return String.Empty;

                return (string) ViewState["OnClientValueChanged"];
            }
            set
            {
                if (OnClientValueChanged != value)
                {
                    ViewState["OnClientValueChanged"] = value;
                    OnItemPropertyChanged("OnClientValueChanged", value);
                }
            }
        }

        /// <summary>
        /// A JavaScript function or function name called when the input got focus.
        /// </summary>
        /// <remarks>
        /// <para><b>Argument List:</b></para>
        /// item: The C1NavigationListInputItem object.
        /// domEvent: The domEvent.
        /// </remarks>
        /// <value>The name of the client call back method.</value>
        [DefaultValue("")]
        [Category("Category.ClientSideEvents")]
        [Layout(LayoutType.Behavior)]
        [Json(true, true, "")]
        [ClientSideHandlerArgs(@"item, domEvent")]
        [Bindable(false)]
        [Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(UITypeEditor))]
		[C1Description("C1NavigationListInputItem.OnClientFocus")]
        public string OnClientFocus
        {
            get
            {
                if (null == ViewState["OnClientFocus"])
                    return String.Empty;

                return (string) ViewState["OnClientFocus"];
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
        /// A JavaScript function or function name called when a key is pressed.
        /// </summary>
        /// <remarks>
        /// <para><b>Argument List:</b></para>
        /// item: The C1NavigationListInputItem object.
        /// domEvent: The domEvent.
        /// </remarks>
        /// <value>The name of the client call back method.</value>
        [DefaultValue("")]
        [Category("Category.ClientSideEvents")]
        [Layout(LayoutType.Behavior)]
        [Json(true, true, "")]
        [ClientSideHandlerArgs(@"item, domEvent")]
        [Bindable(false)]
        [Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(UITypeEditor))]
		[C1Description("C1NavigationListInputItem.OnClientKeyPress")]
        public string OnClientKeyPress
        {
            get
            {
                if (null == ViewState["OnClientKeyPress"])
                    return String.Empty;

                return (string) ViewState["OnClientKeyPress"];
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
        /// A JavaScript function or function name called when press submit button.
        /// </summary>
        /// <value>The name of the client call back method.</value>
        [DefaultValue("")]
        [Category("Category.ClientSideEvents")]
        [Layout(LayoutType.Behavior)]
        [Json(true, true, "")]
        [ClientSideHandlerArgs(@"item, domEvent")]
        [Bindable(false)]
        [Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(UITypeEditor))]
		[C1Description("C1NavigationListInputItem.OnClientSubmitButtonClick")]
        public string OnClientSubmitButtonClick
        {
            get
            {
                if (null == ViewState["OnClientSubmitButtonClick"])
                    return String.Empty;

                return (string) ViewState["OnClientSubmitButtonClick"];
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

        #region Properties that hide from List Item

        /// <summary>
        /// The overrides in this region forward directly to the base item. They add only attributes
        /// that hide them from the designer, from serialization and from IntelliSense, so values
        /// assigned in code still reach the base behavior.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override string TopText
        {
            get
            {
                return base.TopText;
            }
            set
            {
                base.TopText = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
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

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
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

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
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

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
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

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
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

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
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

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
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

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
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
        
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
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

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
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

        #endregion

        #region Protected methods

        /// <summary>
        /// Renders the text container div which shows the caption of this list item.
        /// </summary>
        /// <param name="writer"></param>
        protected override void RenderTextContainer(HtmlTextWriter writer)
        {
            // The URL is compared with String.Empty below. An empty string therefore means no
            // image, both for the caption-hiding test and for both image positions.
            string imageUrl = GetPropertyValueAsString("ImageUrl");

            // text node
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1TextNode");
            // The caption span is hidden only when there is neither caption text nor an image. An
            // image alone keeps it visible even with empty Text.
            if (String.IsNullOrEmpty(Text) && imageUrl == String.Empty)
                writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");

            writer.RenderBeginTag(HtmlTextWriterTag.Span);
            ImagePosition pos = (ImagePosition)GetPropertyValue("ImagePosition");
            // Auto is resolved to Left, so an image goes before the caption unless Right is
            // chosen. Any other position renders no image inside this span.
            pos = (pos == ImagePosition.Auto ? ImagePosition.Left : pos);
            if (imageUrl != String.Empty && pos == ImagePosition.Left)
            {
                RenderImage(writer);
            }
            // The caption is HTML-encoded before it is written, so markup characters in Text
            // appear literally.
            writer.Write(HttpUtility.HtmlEncode(Text));
            if (imageUrl != String.Empty && pos == ImagePosition.Right)
            {
                RenderImage(writer);
            }
            writer.RenderEndTag();

            // water mark text
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1WaterMarkNode");
            // The watermark span is always emitted hidden, with the C1WaterMarkNode class. Whether
            // the value is empty is signalled separately, through the C1WaterMarkShown class that
            // DetermineListItemCssClasses adds to the list item.
            writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");

            writer.RenderBeginTag(HtmlTextWriterTag.Span);
            writer.Write(HttpUtility.HtmlEncode(WaterMarkText));
            writer.RenderEndTag(); // Span

            // input node
            int left = GetCaptionWidth();
            // The input starts right after the caption's estimated width. For example, Text "Name"
            // outside design mode gives 4*10+3 = 43px, and an empty caption gives 0px, so the
            // input starts at the left edge.
            writer.AddStyleAttribute(HtmlTextWriterStyle.Left, left + "px");
            
            // In code view mode, no blank appears infront of C1TextNode. 
            // So that we set top 8 ,make the input at the same position as in code view.
            if (IsDesignMode)
            {
                writer.AddStyleAttribute(HtmlTextWriterStyle.Top, "8px");
            }

            writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1InputElement");
            // The maxlength attribute is written only for a positive limit, which matches the
            // getter's truncation. A browser then enforces the same limit while the user types.
            if (MaxLength > 0)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Maxlength, MaxLength.ToString());
            }
            if (ReadOnly)
            {
                // The attribute is written only when ReadOnly is true. An editable input carries
                // no readonly attribute at all.
                writer.AddAttribute(HtmlTextWriterAttribute.ReadOnly, "true");
            }

            // Each branch opens exactly one element, an input or a textarea, and the single
            // RenderEndTag after the switch closes it. Any new branch must keep this one-open,
            // one-close pairing, or the surrounding markup nests wrongly.
            switch (TextMode)
            {
                case TextBoxMode.Password:
                    // The password field is rendered with an empty value attribute, so the stored
                    // Value does not appear in the page markup.
                    writer.AddAttribute(HtmlTextWriterAttribute.Value, String.Empty);
                    writer.AddAttribute(HtmlTextWriterAttribute.Type, "password");
                    writer.RenderBeginTag(HtmlTextWriterTag.Input);
                    break;
                case TextBoxMode.MultiLine:
                    // use textarea instead of input .if input is set height will firs scoll. 
                    writer.AddStyleAttribute(HtmlTextWriterStyle.Height, "100%");
                    // The textarea puts its encoded text in the element body instead of a value
                    // attribute. The 100% height set just before makes it fill the item.
                    writer.RenderBeginTag(HtmlTextWriterTag.Textarea);
                    writer.Write(HttpUtility.HtmlEncode(Value));
                    break;
                case TextBoxMode.Telephone:
                    writer.AddAttribute(HtmlTextWriterAttribute.Value, Value);
                    // The tel type is emitted only when Common.IsIPhoneMode is true, and otherwise
                    // a plain text input is rendered. The Url, Email and Search branches below
                    // follow the same rule with their own types.
                    writer.AddAttribute(HtmlTextWriterAttribute.Type, (!Common.IsIPhoneMode)? "text" : "tel");
                    writer.RenderBeginTag(HtmlTextWriterTag.Input);
                    break;
                case TextBoxMode.Url:
                    writer.AddAttribute(HtmlTextWriterAttribute.Value, Value);
                    writer.AddAttribute(HtmlTextWriterAttribute.Type, (!Common.IsIPhoneMode) ? "text" : "url");
                    writer.RenderBeginTag(HtmlTextWriterTag.Input);
                    break;
                case TextBoxMode.Email:
                    writer.AddAttribute(HtmlTextWriterAttribute.Value, Value);
                    writer.AddAttribute(HtmlTextWriterAttribute.Type, (!Common.IsIPhoneMode) ? "text" : "email");
                    writer.RenderBeginTag(HtmlTextWriterTag.Input);
                    break;
                // if iphone, the type of number input is text,  android textbox is number.
                case TextBoxMode.Number:
                    writer.AddAttribute(HtmlTextWriterAttribute.Value, Value);
                    // This branch checks Common.IsAndroid, not IsIPhoneMode. Every non-Android
                    // client, desktop browsers included, gets a text input restricted by a
                    // digits-only pattern.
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
                    writer.AddAttribute(HtmlTextWriterAttribute.Type, (!Common.IsIPhoneMode) ? "text" : "search");
                    writer.RenderBeginTag(HtmlTextWriterTag.Input);
                    break;
                // SingleLine and any mode without its own branch end up here as a plain text input
                // showing Value.
                default:
                    writer.AddAttribute(HtmlTextWriterAttribute.Value, Value);
                    writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
                    writer.RenderBeginTag(HtmlTextWriterTag.Input);
                    break;
            }
            // Closes whichever input or textarea the switch opened.
            writer.RenderEndTag();
        }


        /// <summary>
        /// Estimates the caption width in pixels, to offset the input. Outside design mode each
        /// character counts as 10px, plus 3, so "Email" gives 53. In design mode the text is
        /// measured instead.
        /// </summary>
        private int GetCaptionWidth()
        {
            if (string.IsNullOrEmpty(this.Text))
            {
                return 0;
            }
            else if (IsDesignMode)
                return GetCaptionWidthInDesign();
            else
            {
                return  Text.Length * 10+3;
            }
        }


        /// <summary>
        /// Measures the caption as it would render, using a 14pt Helvetica font and Windows Forms
        /// TextRenderer. If measuring throws, it falls back to the same 10px-per-character estimate
        /// used at run time.
        /// </summary>
        private int GetCaptionWidthInDesign()
        {
            if (string.IsNullOrEmpty(this.Text))
            {
                return 0;
            }

            int captionWidth = 0;
          
            try
            {
                if (IsDesignMode)
                {
                    System.Drawing.Font font=new Font("Helvetica",14f);

                    captionWidth = TextRenderer.MeasureText(this.Text, font).Width;
                }
                else
                {
                    captionWidth = Text.Length * 10+3;
                }
            }
            catch (Exception)
            {
                // The fallback matches the run-time formula. For example, a 6-character caption
                // becomes 63px whenever measuring fails.
                captionWidth =Text.Length*10+3;
            }

            return captionWidth;
        }

        


        /// <summary>
        /// Method which calculates the list item css classes to apply when
        /// generating the markup for the list item and returns it.
        /// </summary>
        /// <returns></returns>
        protected override string DetermineListItemCssClasses()
        {
            // The base classes come first, and a separating space is added only when the base
            // returned something. An empty base result gives "C1InputItem", and "x" gives "x
            // C1InputItem".
            string result = base.DetermineListItemCssClasses();

            if (result != "")
                result += " ";

            result += "C1InputItem";

            // if there is no value, set WaterMarkShown class
            if (String.IsNullOrEmpty(Value))
                result += " C1WaterMarkShown";

            return result;
        }

        /// <summary>
        /// Loads the serverside item properties from a hashtable containing all
        /// client properties.
        /// </summary>
        /// <param name="jsonData"></param>
        internal override void LoadPropertiesFromClientData(System.Collections.Hashtable jsonData)
        {
            // The inherited properties are loaded first, then this item's own Value and
            // WaterMarkText.
            base.LoadPropertiesFromClientData(jsonData);

            // _isLoaded reads false only while the two assignments below run, and it is set back
            // to true after them. If a setter throws, it stays false.
            this._isLoaded = false;

            // A missing Value key becomes an empty string, so an absent entry clears the value.
            // When OnInput_Value is present, it takes precedence over Value.
            string value = jsonData["Value"] == null ? "" : (string)jsonData["Value"];
            if(jsonData["OnInput_Value"] != null)
            {
                value = (string)jsonData["OnInput_Value"];
            }
            // The assignment goes through the setter, so ViewState is written and
            // OnItemPropertyChanged raised only on a real change. The comparison uses the
            // truncated getter.
            if (Value != value)
                Value = value;

            // A missing WaterMarkText key also becomes an empty string, which clears any watermark
            // set on the server.
            value = jsonData["WaterMarkText"] == null ? "" : (string)jsonData["WaterMarkText"];
            if (WaterMarkText != value)
                WaterMarkText = value;

            this._isLoaded = true;
        }

        #endregion
    }
}
