using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.WebControls;
using C1.Web.iPhone;

namespace C1.Web.iPhone.C1SwitchButton
{
    /// <summary>
    /// Represents the switch button widget.
    /// </summary>
    [Localizable(true)]
    [DefaultProperty("Checked")]
    [ToolboxData("<{0}:C1SwitchButton runat=\"server\"></{0}:C1SwitchButton>")]
    [ParseChildren(true)]
    [PersistChildren(false)]
    [ToolboxBitmap(typeof(C1SwitchButton), "C1SwitchButton.png")]
    [LicenseProvider(typeof(ProductLicenseProvider))]
    [Designer(typeof(Design.C1SwitchButtonDesigner))]
    [DefaultEvent("CheckedChanged")]
    public class C1SwitchButton : C1ThemeableControl, IPostBackEventHandler, IPostBackDataHandler
    {
        JsonSerializableHelper _helper;
        private bool _eventCheckedChanged;

        #region ctors

        /// <summary>
        /// Initializes a new instance of the <see cref="T:C1SwitchButton"/> class.
        /// </summary>
        public C1SwitchButton() : base(HtmlTextWriterTag.Div)
        {
            _helper = new JsonSerializableHelper(this, this);
        }
        #endregion

        #region overrided ResourceName property
        /// <summary>
        /// Holder for property ResourceName.
        /// </summary>
        protected override string ResourceNameFormat
        {
            get
            {
                return "C1.Web.iPhone.{0}.VisualStyles.{1}.{2}";
            }
        }
        #endregion overrided ResourceName property

        #region overridable visual style rule

        /// <summary>
        /// Gets lists with images to cache for this control.
        /// </summary>
        protected override void GetClientCacheVars(out List<string> imagesToCache, out string htmlToCache, out string hashKey)
        {
            hashKey = "c1switchbutton";
            htmlToCache = null;

            if (UseEmbeddedVisualStyles)
            {
                imagesToCache = new List<string>();
                imagesToCache.Add(Page.ClientScript.GetWebResourceUrl(typeof(C1SwitchButton), "C1.Web.iPhone.C1SwitchButton.VisualStyles.IPhone.Images.toggle_button_onoff_move.png"));
                imagesToCache.Add(Page.ClientScript.GetWebResourceUrl(typeof(C1SwitchButton), "C1.Web.iPhone.C1SwitchButton.VisualStyles.IPhone.Images.toggle_button_off.png"));
                imagesToCache.Add(Page.ClientScript.GetWebResourceUrl(typeof(C1SwitchButton), "C1.Web.iPhone.C1SwitchButton.VisualStyles.IPhone.Images.toggle_button_on.png"));
            }
            else
            {
                imagesToCache = null;
            }
        }
        #endregion overridable visual style rule

        #region object model
        /// <summary>
        /// Specifies whether to post back to the server automatically after the switch mode was changed.
        /// </summary>
        [DefaultValue(false)]
        [Json(true)]
        [C1Description("C1SwitchButton.AutoPostBack")]
        [C1Category("Category.Behavior")]
        [Layout(LayoutType.Behavior)]
        public bool AutoPostBack
        {
            get
            {
                return this.ViewState["AutoPostBack"] != null ? (bool)this.ViewState["AutoPostBack"] : false;
            }
            set
            {
                if (this.AutoPostBack != value)
                {
                    this.ViewState["AutoPostBack"] = value;
                    this.OnPropertyChanged("AutoPostBack");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the widget is turn on or off.
        /// </summary>
        [Json(true, true, false)]
        [DefaultValue(false)]
        public bool Checked
        {
            get
            {
                return this.ViewState["Checked"] != null ? (bool)this.ViewState["Checked"] : false;
            }
            set
            {
                if (this.Checked != value)
                {
                    this.ViewState["Checked"] = value;
                    this.OnPropertyChanged("Checked");
                }
            }
        }

        /// <summary>
        /// Hide Width for IPhone.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override System.Web.UI.WebControls.Unit Width
        {
            get
            {
                return base.Width;
            }
            set
            {
                base.Width = value;
            }
        }

        /// <summary>
        /// Hide Height for IPhone widget.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override System.Web.UI.WebControls.Unit Height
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
        
        /// <summary>
        /// If set to true, postback to the server occurs when the user fires the onclick and CheckedChanged events.
        /// This is a read-only property. To change the value, set the AutoPostBack property.
        /// </summary>
        [Json(true, true, false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool PostbackOnCheckedChanged
        {
            get
            {
                return CheckedChanged != null;
            }
        }

        /// <summary>
        /// Client-side handler function for the CheckedChanged client-side events.
        /// </summary>
        [C1Description("C1SwitchButton.OnClientCheckedChanged")]
        [C1Category("Category.ClientSideEvents")]
        [DefaultValue("")]
        [Layout(LayoutType.Behavior)]
        [EditorAttribute("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(System.Drawing.Design.UITypeEditor))]
        [Json(true, true, "")]
        [Bindable(false)]
        [ClientSideHandlerArgs("button")]
        public string OnClientCheckedChanged
        {
            get
            {
                return ViewState["OnClientCheckedChanged"] == null ? string.Empty : (string)ViewState["OnClientCheckedChanged"];
            }
            set
            {
                if (OnClientCheckedChanged != value)
                {
                    ViewState["OnClientCheckedChanged"] = value;
                }
            }
        }
        #endregion

        #region events
        /// <summary>
        /// Raised when the switch state is changed.
        /// </summary>
        [C1Description("C1SwitchButton.CheckedChanged")]
        [C1Category("Category.Events")]
        [Browsable(true)]
        public event CheckedChangedHandler CheckedChanged;
        #endregion

        /// <summary>
        /// Raises the OnPreRender event.
        /// Registers scripts of control and RegisterDescriptors.
        /// </summary>
        /// <param name="e"> A EventArgs that contains the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (!IsDesignMode)
            {
                if (Page != null)
                {
                    Page.RegisterRequiresRaiseEvent(this);
                    Page.RegisterRequiresPostBack(this);
                }

                //register visual style
                ThemeHelper.RegisterRunTimeVisualStyle();

#if !SILVERLIGHT
                CurrentScriptManager.RegisterScriptControl<C1SwitchButton>(this);
#endif
            }
        }

        private void VerifyEnabled()
        {
            if (!DesignMode)
            {
                Control parent = Parent;
                var selfEnabled = Enabled;
                while (parent != null)
                {
                    if (parent is WebControl
                        && !((WebControl)parent).Enabled)
                    {
                        Enabled = false;
                        return;
                    }
                    parent = parent.Parent;
                }
            }
        }

        /// <summary>
        /// Outputs control content to a provided HtmlTextWriter output stream.
        /// </summary>
        /// <param name="writer">A System.Web.UI.HtmlTextWriter that represents the output stream  to which  to write content.</param>
        protected override void Render(HtmlTextWriter writer)
        {
            VerifyEnabled();
            string oldCss = CssClass;
            string newCss = "C1SwitchButton C1SwitchButton_" + VisualStyle;

            if (!String.IsNullOrEmpty(oldCss))
                newCss += " " + oldCss;

            if (Checked)
            {
                newCss += " ";
                newCss += "C1Checked";
            }

            CssClass = newCss;

#if !SILVERLIGHT
            // Write script descriptor and register C1 client-side script libraries
            if (!IsDesignMode)
            {
                // register script descriptor
#if !BlackBerry && !DESIGN
                CurrentScriptManager.RegisterScriptDescriptors(this);
#endif

                // render JSON data
                _helper.RenderJsonDataField(writer);
            }
#endif

            base.Render(writer);

            CssClass = oldCss;
        }

        /// <summary>
        /// Inside values of nested elements. The default is the contents of the control.
        /// </summary>
        /// <param name="writer">A System.Web.UI.HtmlTextWriter object that receives the control content.</param>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            base.RenderContents(writer);

            if (IsDesignMode)
                ThemeHelper.RenderDesignTimeVisualStyle(writer);
        }

        #region ** Client scripts management

        /// <summary>
        /// Gets a collection of ScriptDescriptor objects that represent
        /// ECMAScript(JavaScript) client components.
        /// </summary>
        protected override List<ScriptDescriptor> GetScriptDescriptors()
        {
            List<ScriptDescriptor> descriptors = new List<ScriptDescriptor>();
            ScriptControlDescriptor descriptor;

            descriptor = new ScriptControlDescriptor("C1.Web.iPhone.C1SwitchButton.C1SwitchButton", this.ClientID);
            descriptors.Add(descriptor);
            return descriptors;
        }

        /// <summary>
        /// Returns a list of client script file paths that are required so that the ECMAScript (JavaScript)
        /// for the client component can run.
        /// </summary>
        /// <returns>A list of ScriptReference objects that represent ECMAScript
        /// libraries to register.</returns>
        protected override List<ScriptReference> GetScriptReferences()
        {
            List<ScriptReference> scripts = base.GetScriptReferences();
            scripts.AddRange(GetControlScriptReferences());
            return scripts;
        }

        /// <summary>
        /// Return a collection of <see cref="ScriptReference"/> for the <see cref="C1SwitchButton"/> control.
        /// </summary>
        public static List<ScriptReference> GetControlScriptReferences()
        {
            List<ScriptReference> scripts = new List<ScriptReference>();
            scripts.AddRange(FrameworkStringConstants.GetPSReferences());

            string jsPath = "C1.Web.iPhone.C1SwitchButton.Resources.C1SwitchButtonClient.js";
            var reference = new ScriptReference(jsPath, FrameworkStringConstants.FRAMEWORK_ASSEMBLY_NAME);
            reference.NotifyScriptLoaded = true;
            scripts.Add(reference);

            return scripts;
        }
        #endregion

        #region ** events handling on server-side

        /// <summary>
        /// Loads a property value sent back from the client.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="value">The value of the property.</param>
        protected override void LoadPropertyFromClientData(string propertyName, object value)
        {
            switch (propertyName)
            {
                case "Checked":
                    Checked = (bool)value;
                    break;
            }
        }

        /// <summary>
        /// Loads the event.
        /// </summary>
        /// <param name="eventName">Name of the event.</param>
        protected override bool LoadEventFromClientData(string eventName)
        {
            if (eventName == "CheckedChanged")
            {
                _eventCheckedChanged = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Fires events that result from control-side events being transmitted back to the server.
        /// </summary>
        protected override void RaiseLoadedEvents()
        {
            if (_eventCheckedChanged)
            {
                _eventCheckedChanged = false;
                if (CheckedChanged != null)
                    CheckedChanged(this);
            }
        }
        #endregion
    }
}
