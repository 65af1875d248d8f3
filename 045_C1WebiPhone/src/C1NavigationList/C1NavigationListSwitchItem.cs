using System.ComponentModel;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel.Design;
using System.Design;
using System.Windows.Forms;
using System.Drawing.Design;

namespace C1.Web.iPhone.C1NavigationList
{
	/// <summary>
	/// Represents a Switch item of a C1NavigationList control.
	/// </summary>	
	[ToolboxItem(false)]
	[DefaultProperty("Text")]
    public class C1NavigationListSwitchItem : C1NavigationListItem
    {

        /// <summary>
        /// Kept in a private field rather than in view state, so handlers must be attached again on
        /// every request; PostBackOnCheckedChanged reads it.
        /// </summary>
        private C1NavigationListBaseEventHandler _checkedChanged;


        /// <summary>
        /// Initializes a new instance of the <see cref="C1NavigationListSwitchItem"/> class.
        /// </summary>
        public C1NavigationListSwitchItem()
        {
        }

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether the Switch item is checked.
        /// </summary>
        [Json(true, true, false)]
        [DefaultValue(false)]
        [Layout(LayoutType.Behavior)]
        public virtual bool Checked
        {

            get
            {
                // A missing view state entry reads as unchecked, matching DefaultValue(false).
                return (ViewState["Checked"] != null && (bool)ViewState["Checked"]);
            }
            set
            {
                {
                    // The old value is read before writing, so the change is reported only when
                    // the value really differs; an equal value is still written to view state.
                    bool oldValue = this.Checked;
                    ViewState["Checked"] = value;
                    if (oldValue != value)
                    {
                        // Unlike option items, switches never touch their siblings, so each switch
                        // is independent.
                        OnItemPropertyChanged("Checked", value);
                    }
                }
            }
        }



        /// <summary>
        /// Gets a <see cref="C1NavigationListItemCollection">C1NavigationListItemCollection</see> containing the 
        /// <see cref="C1NavigationListItem"/> objects in the first level beneath this item.
        /// </summary>
        /// <remarks>No nested list items area allowed under a <see cref="C1NavigationListSwitchItem"/>.</remarks>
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
        /// Specify the name of the client-side function which will be called when the Checked property value is changed. 
        /// </summary>
        [Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(System.Drawing.Design.UITypeEditor))]
        [DefaultValue("")]
        [ClientSideHandlerArgs(new string[] { "item" })]
        [Json(true, true, "")]
        [C1Description("C1NavigationListSwitchItem.OnClientCheckedChanged")]
        [C1Category("Category.ClientSideEvents")]
        [Layout(LayoutType.Behavior)]
        [Bindable(false)]

        public string OnClientCheckedChanged
        {
            get
            {
                return (ViewState["OnClientCheckedChanged"] == null) ? string.Empty : (string)ViewState["OnClientCheckedChanged"];
            }

            set
            {
                // Comparing first means assigning the same handler name again raises no property
                // change.
                if (this.OnClientCheckedChanged != value)
                {
                    ViewState["OnClientCheckedChanged"] = value;
                    OnItemPropertyChanged("OnClientCheckedChanged", value);
                }
            }
        }

        /// <summary>
        /// This property is not applicable for <see cref="C1NavigationListSwitchItem"/>.
        /// For internal use only.
        /// </summary>
        /// <remarks>Setting this property has no effect.</remarks>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public override string DetailText
        {
            get { return base.DetailText; }

            set { base.DetailText = value; }
        }

        /// <summary>
        /// This property is not applicable for <see cref="C1NavigationListSwitchItem"/>.
        /// For internal use only.
        /// </summary>
        /// <remarks>Setting this property has no effect.</remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Unit DetailImageHeight
        {
            get { return base.DetailImageHeight; }

            set { base.DetailImageHeight = value; }
        }

        /// <summary>
        /// This property is not applicable for <see cref="C1NavigationListSwitchItem"/>.
        /// For internal use only.
        /// </summary>
        /// <remarks>Setting this property has no effect.</remarks>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public override Unit DetailImagePaddingRight
        {
            get { return base.DetailImagePaddingRight; }

            set { base.DetailImagePaddingRight = value; }
        }

        /// <summary>
        /// This property is not applicable for <see cref="C1NavigationListSwitchItem"/>.
        /// For internal use only.
        /// </summary>
        /// <remarks>Setting this property has no effect.</remarks>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public override Unit DetailImagePaddingTop
        {
            get { return base.DetailImagePaddingTop; }

            set { base.DetailImagePaddingTop = value; }
        }

        /// <summary>
        /// This property is not applicable for <see cref="C1NavigationListSwitchItem"/>.
        /// For internal use only.
        /// </summary>
        /// <remarks>Setting this property has no effect.</remarks>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public override Unit DetailImageWidth
        {
            get { return base.DetailImageWidth; }

            set { base.DetailImageWidth = value; }
        }

        /// <summary>
        /// This property is not applicable for <see cref="C1NavigationListSwitchItem"/>.
        /// For internal use only.
        /// </summary>
        /// <remarks>Setting this property has no effect.</remarks>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override DetailImageVisibility DetailImageVisibility
        {
            get { return base.DetailImageVisibility; }

            set { base.DetailImageVisibility = value; }
        }

        /// <summary>
        /// This property is not applicable for <see cref="C1NavigationListSwitchItem"/>.
        /// For internal use only.
        /// </summary>
        /// <remarks>Setting this property has no effect.</remarks>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public override string DetailImageUrl
        {
            get { return base.DetailImageUrl; }

            set { base.DetailImageUrl = value; }
        }

        /// <summary>
        /// This property is not applicable for <see cref="C1NavigationListSwitchItem"/>.
        /// For internal use only.
        /// </summary>
        /// <remarks>Setting this property has no effect.</remarks>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool AllowEdit
        {
            get { return base.AllowEdit; }

            set { base.AllowEdit = value; }
        }

        /// <summary>
        /// This property is not applicable for <see cref="C1NavigationListSwitchItem"/>.
        /// For internal use only.
        /// </summary>
        /// <remarks>Setting this property has no effect.</remarks>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override C1ViewPort.C1NavigationBarType ViewPortNavigationBarType
        {
            get { return base.ViewPortNavigationBarType; }

            set { base.ViewPortNavigationBarType = value; }
        }

        /// <summary>
        /// This property is not applicable for <see cref="C1NavigationListSwitchItem"/>.
        /// For internal use only.
        /// </summary>
        /// <remarks>Setting this property has no effect.</remarks>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override string ViewPortText
        {
            get { return base.ViewPortText; }

            set { base.ViewPortText = value; }
        }

        /// <summary>
        /// Occurs when the value of the Checked property has changed.
        /// </summary>
        [C1Description("C1NavigationListSwitchItem.CheckedChanged")]
        [C1Category("Category.Events")]
        [Browsable(true)]
        public event C1NavigationListBaseEventHandler CheckedChanged
        {
            add { _checkedChanged += value; }
            remove { _checkedChanged -= value; }
        }

        /// <summary>
        /// For internal use only. Indicates whether to postback when the checked property has changed.
        /// </summary>
        /// <remarks>This property is not meant to be accessible to developers.</remarks>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Json(true, true, false)]
        public bool PostBackOnCheckedChanged
        {
            // True once any server handler is attached, so the browser posts back only when the
            // server listens.
            get { return (_checkedChanged != null); }
        }
        #endregion

        #region Methods

        /// <summary>
        /// See<see cref="T:System.Web.UI.WebControls.WebControl" />.
        /// </summary>
        /// <param name="writer">Input writer.</param>
        protected override void RenderDetailTextContents(HtmlTextWriter writer)
        {
            // An empty div with class C1SwitchButton is written before the base detail contents,
            // for styling to draw the switch.
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1SwitchButton");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            writer.RenderEndTag();
            // The switch element comes first, then the base detail text contents follow it.
            base.RenderDetailTextContents(writer);
        }

        /// <summary>
        /// Returns the CSS class names for item's element when *each item* is show in the default navigation list view port.
        /// </summary>
        protected override string DetermineListItemCssClasses()
        {
            string cssClasses = base.DetermineListItemCssClasses();

            // Adds a separator only when the base returned classes, so an empty base result gives
            // no leading space.
            if (cssClasses != "")
                cssClasses += " ";

            cssClasses += "C1SwitchItem";

            if (this.Checked)
            {
                if (cssClasses != "")
                    cssClasses += " ";

                // The literal already starts with a space, so the class list holds two spaces
                // here, e.g. "C1SwitchItem  C1Checked".
                cssClasses += " C1Checked";
            }

            return cssClasses;
        }

        #endregion

        #region base overrides

        internal override void LoadPropertiesFromClientData(System.Collections.Hashtable jsonData)
        {
            base.LoadPropertiesFromClientData(jsonData);
            // The flag is cleared while Checked is applied so the setter reports a change as
            // usual, then it is set back before returning.
            _loadFromClientDataInProgress = false;

            // A missing "Checked" key reads as off, so this always assigns a value, possibly
            // turning a switch off.
            bool newChecked = jsonData["Checked"] != null && (bool)jsonData["Checked"];
            Checked = newChecked;

            _loadFromClientDataInProgress = true;
        }

        internal override void LoadItemViewStateSkipChilds(object itemState)
        {
            // Only forwards to the base; child state is skipped by the base method as its name
            // says.
            base.LoadItemViewStateSkipChilds(itemState);
        }

		#endregion
		
		#region internal methods
		
        internal void OnCheckedChanged(C1NavigationList nav)
        {
            // Raised with the list as sender; does nothing when no handler is attached.
            if (_checkedChanged != null)
                _checkedChanged(nav, new C1NavigationListBaseEventArgs(this));
        }
		
		#endregion
    }
}
