namespace C1.Web.iPhone
{
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.ComponentModel;

    /// <summary>
    /// The base class of the elements used in the iPhone controls.
    /// </summary>
    [ToolboxItem(false),ParseChildren(true),PersistChildren(false)]
    public class IPhoneElement : WebControl
    {
        /// <summary>
        /// Shows wether the control is on design mode.
        /// </summary>
        protected bool IsDesignMode = HttpContext.Current == null;

        /// <summary>
        /// Initializes a new instance of the <see cref="IPhoneElement"/> class.
        /// </summary>
        public IPhoneElement()
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IPhoneElement"/> class.
        /// </summary>
        /// <param name="tag">The tag.</param>
        public IPhoneElement(string tag)
            : base(tag)
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IPhoneElement"/> class.
        /// </summary>
        /// <param name="tag">The tag.</param>
        public IPhoneElement(HtmlTextWriterTag tag)
            : base(tag)
        { 
        }

        /// <summary>
        /// Gets or sets the CSS class.
        /// </summary>
        /// <value>
        /// The CSS class.
        /// </value>
        [DefaultValue("")]
        [LayoutAttribute(LayoutType.Appearance)]
        [LocalizedCategory("Category.Appearance")]
        [CssClassProperty]
        public override string CssClass
        {
            // CssClass is kept in ViewState under "CssClass" instead of in the control style. It
            // survives postbacks, and an unset or null value reads as "".
            get
            {
                if (ViewState["CssClass"] != null)
                {
                    return (string)ViewState["CssClass"];
                }
                return "";
            }
            set
            {
                // Null may be stored here, but the getter still returns "".
                ViewState["CssClass"] = value;
            }
        }
        /// <summary>
        /// Renders the HTML opening tag of the control to the specified writer.
        /// </summary>
        /// <param name="writer">An <see cref="T:System.Web.UI.HtmlTextWriter"/> that represents the output stream to render HTML content on the client.</param>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // The base writes its standard attributes first. The class and a fallback id are added
            // after it.
            base.AddAttributesToRender(writer);

            // Because CssClass bypasses the control style, the class attribute must be written
            // here. An empty class is left out entirely.
            if (CssClass != "")
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, CssClass);
            }

            // When no ID is given, the generated ClientID is written, so the element still gets an
            // id attribute. When an ID is set, this block adds nothing.
            if (ID == null || ID == "")
            {
                if (ClientID != string.Empty)
                    writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            }
        }

        #region Unused properties

        /// <summary>
        /// Gets or sets the keyboard shortcut key for a Web server control.
        /// </summary>
        /// <value></value>
        /// <returns>A keyboard shortcut key that moves the focus to a Web server control. The default value is <see cref="F:System.String.Empty"/>, which indicates no access key is defined.</returns>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string AccessKey
        {
            // The overrides below only hide members from the property grid and IntelliSense and
            // keep them out of designer persistence. Each value still passes straight to
            // WebControl, so setting it in code still affects the output.
            get
            {
                return base.AccessKey;
            }
            set
            {
                base.AccessKey = value;
            }
        }
        /// <summary>
        /// Gets the background color of the Web server control.
        /// </summary>
        /// <value></value>
        /// <returns>A <see cref="T:System.Drawing.Color"/> that represents the background color of the control. The default is <see cref="F:System.Drawing.Color.Empty"/>.</returns>
        /// <PermissionSet>
        ///   <IPermission class="System.Security.Permissions.FileIOPermission, mscorlib, Version=1.0.3300.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Read="*AllFiles*" PathDiscovery="*AllFiles*"/>
        /// </PermissionSet>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override System.Drawing.Color BackColor
        {
            // Hidden as above. A color set in code still goes to the base style.
            get
            {
                return base.BackColor;
            }
            set
            {
                base.BackColor = value;
            }
        }
        /// <summary>
        /// Gets or sets the border color of the Web control.
        /// </summary>
        /// <value></value>
        /// <returns>A <see cref="T:System.Drawing.Color"/> that represents the border color of the control. The default is <see cref="F:System.Drawing.Color.Empty"/>.</returns>
        /// <PermissionSet>
        ///   <IPermission class="System.Security.Permissions.FileIOPermission, mscorlib, Version=1.0.3300.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Read="*AllFiles*" PathDiscovery="*AllFiles*"/>
        /// </PermissionSet>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override System.Drawing.Color BorderColor
        {
            // Hidden as above. The value is still stored by the base control.
            get
            {
                return base.BorderColor;
            }
            set
            {
                base.BorderColor = value;
            }
        }
        /// <summary>
        /// Gets or sets the border style of the Web server control.
        /// </summary>
        /// <value></value>
        /// <returns>One of the <see cref="T:System.Web.UI.WebControls.BorderStyle"/> enumeration values. The default is <see cref="F:System.Web.UI.WebControls.BorderStyle.NotSet"/>.</returns>
        /// <PermissionSet>
        ///   <IPermission class="System.Security.Permissions.FileIOPermission, mscorlib, Version=1.0.3300.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Read="*AllFiles*" PathDiscovery="*AllFiles*"/>
        /// </PermissionSet>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override BorderStyle BorderStyle
        {
            // Hidden as above. The value is still stored by the base control.
            get
            {
                return base.BorderStyle;
            }
            set
            {
                base.BorderStyle = value;
            }
        }
        /// <summary>
        /// Gets or sets the border width of a Web control.
        /// </summary>
        /// <value></value>
        /// <returns>A <see cref="T:System.Web.UI.WebControls.Unit"/> that represents the border width of the control. The default is <see cref="P:System.Web.UI.WebControls.Unit.Empty"/>, which indicates that this property is not set.</returns>
        /// <PermissionSet>
        ///   <IPermission class="System.Security.Permissions.FileIOPermission, mscorlib, Version=1.0.3300.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Read="*AllFiles*" PathDiscovery="*AllFiles*"/>
        /// </PermissionSet>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Unit BorderWidth
        {
            // Hidden as above. The value is still stored by the base control.
            get
            {
                return base.BorderWidth;
            }
            set
            {
                base.BorderWidth = value;
            }
        }
        /// <summary>
        /// Gets font information for the text displayed by the Web server control.
        /// </summary>
        /// <value></value>
        /// <returns>A <see cref="T:System.Web.UI.WebControls.FontInfo"/> that represents the font information for the text displayed by the control.</returns>
        /// <PermissionSet>
        ///   <IPermission class="System.Security.Permissions.FileIOPermission, mscorlib, Version=1.0.3300.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Read="*AllFiles*" PathDiscovery="*AllFiles*"/>
        /// </PermissionSet>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override FontInfo Font
        {
            // Get-only, as in WebControl. Sub-properties set on the returned object still reach
            // the base font.
            get
            {
                return base.Font;
            }
        }
        /// <summary>
        /// Gets or sets the foreground color (typically the color of the text) of the Web control.
        /// </summary>
        /// <value></value>
        /// <returns>A <see cref="T:System.Drawing.Color"/> that represents the foreground color of the control. The default is <see cref="F:System.Drawing.Color.Empty"/>.</returns>
        /// <PermissionSet>
        ///   <IPermission class="System.Security.Permissions.FileIOPermission, mscorlib, Version=1.0.3300.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Read="*AllFiles*" PathDiscovery="*AllFiles*"/>
        /// </PermissionSet>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override System.Drawing.Color ForeColor
        {
            // Hidden as above. A color set in code still goes to the base style.
            get
            {
                return base.ForeColor;
            }
            set
            {
                base.ForeColor = value;
            }
        }
        /// <summary>
        /// Gets or sets the text displayed when the mouse pointer hovers over the Web server control.
        /// </summary>
        /// <value></value>
        /// <returns>The text displayed when the mouse pointer hovers over the Web server control. The default is <see cref="F:System.String.Empty"/>.</returns>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string ToolTip
        {
            // Hidden as above. A value set in code is still rendered by the base as a title
            // attribute.
            get
            {
                return base.ToolTip;
            }
            set
            {
                base.ToolTip = value;
            }
        }
        #endregion
    }
}
