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
	/// Represents an option item of a <see cref="C1NavigationList"/> control.
	/// </summary>
	[ToolboxItem(false)]
	[DefaultProperty("Text")]
	public class C1NavigationListOptionItem : C1NavigationListItem
	{
        /// <summary>
        /// Kept in a private field rather than in view state, so handlers must be attached again on
        /// every request; PostBackOnCheckedChanged reads it.
        /// </summary>
        private C1NavigationListBaseEventHandler _checkedChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="C1NavigationListOptionItem"/> class.
        /// </summary>
        public C1NavigationListOptionItem()
            : base()
        
        {
        }

        #region Properties

        /// <summary>
        /// Indicates whether this option item, if checked, will remain checked when other option items are checked.
        /// If this property is false, this option item will be automatically unchecked whenever another option item
        /// is checked.
        /// </summary>
        [C1Description("C1NavigationListOptionItem.AllowMultiple", "Indicates whether this option item, if checked, will remain checked when other option items are checked. If this property is false, this option item will be automatically unchecked whenever another option item is checked.")]
        [Json(true, true, false)]
        [DefaultValue(false)]
        [Layout(LayoutType.Behavior)]
        public virtual bool AllowMultiple
        {
            get
            {
                // A missing view state entry reads as false, matching DefaultValue(false).
                return (ViewState["AllowMultiple"] != null && (bool)ViewState["AllowMultiple"]);
            }
            set
            {
                ViewState["AllowMultiple"] = value;
                // Turning AllowMultiple off on a checked item enforces single choice at once:
                // siblings that also have AllowMultiple false are unchecked.
                if (value == false && this.Checked){
                    UncheckOtherOptionItems(this.UniqueID);
                }
                OnItemPropertyChanged("AllowMultiple", value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the option item is checked.
        /// </summary>
        [Json(true, true, false)]
		[DefaultValue(false)]
		[Layout(LayoutType.Behavior)]
		public virtual bool Checked
		{
			get
			{
                // A missing entry reads as unchecked, so a new item starts unchecked without
                // writing view state.
                return (ViewState["Checked"] != null && (bool)ViewState["Checked"]);
            }

			set
			{
				// Assigning the current value does nothing, so no sibling is unchecked and no
				// change is reported.
				if (Checked != value)
				{
					// Only one option item in a list can be checked at the same time if AllowMultiple is false
                    ViewState["Checked"] = value;
                    // Only checking enforces single choice; unchecking leaves siblings alone.
                    // Siblings with AllowMultiple true keep their state.
                    if (value == true && !AllowMultiple){
                        UncheckOtherOptionItems(this.UniqueID);
                    }
                    OnItemPropertyChanged("Checked", value);
				}
			}
		}

        /// <summary>
        /// Gets or sets the position (when the view port is displayed) of the check box image to its associated control.
        /// </summary>
        [DefaultValue(typeof(C1CheckIconPosition), "Right")]
        [NotifyParentProperty(true)]
        [Layout(LayoutType.Appearance)]
        public virtual C1CheckIconPosition CheckIconPosition
        {
            get
            {
                // Right is the default when nothing was stored, matching the DefaultValue
                // attribute.
                return ViewState["CheckIconPosition"] != null ? (C1CheckIconPosition)ViewState["CheckIconPosition"] : C1CheckIconPosition.Right;
            }
            set
            {
                if (this.CheckIconPosition != value)
                {
                    ViewState["CheckIconPosition"] = value;
                    OnItemPropertyChanged("CheckIconPosition", value);
                }
            }
        }

        /// <summary>
        /// Gets a <see cref="C1NavigationListItemCollection">C1NavigationListItemCollection</see> containing the 
        /// <see cref="C1NavigationListItem"/> objects in the first level beneath this item.
        /// </summary>
        /// <remarks>No nested list items area allowed under a <see cref="C1NavigationListOptionItem"/>.</remarks>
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
        /// This property is not applicable for <see cref="C1NavigationListOptionItem"/>.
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
        /// Specify the name of the client-side function which will be called when the Checked property value is changed.
        /// </summary>
        [DefaultValue("")]
        [ClientSideHandlerArgs(new string[] { "item" })]
        [Json(true, true, "")]
        [C1Description("C1NavigationListOptionItem.OnClientCheckedChanged")]
        [C1Category("Category.ClientSideEvents")]
        [Layout(LayoutType.Behavior)]
        [Bindable(false)]
        [Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(System.Drawing.Design.UITypeEditor))]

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
        /// Occurs when the value of the Checked property has changed.
        /// </summary>
        [C1Description("C1NavigationListOptionItem.CheckedChanged")]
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
        [Json(true, true, false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool PostBackOnCheckedChanged
        {
            // True once any server handler is attached, so the browser only posts back when
            // someone listens on the server.
            get { return (_checkedChanged != null); }
        }

        /// <summary>
        /// This property is not applicable for <see cref="C1NavigationListOptionItem"/>.
        /// For internal use only.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override C1ViewPort.C1NavigationBarType ViewPortNavigationBarType
        {
            get { return base.ViewPortNavigationBarType; }

            set { base.ViewPortNavigationBarType = value; }
        }

        /// <summary>
        /// This property is not applicable for <see cref="C1NavigationListOptionItem"/>.
        /// For internal use only.
        /// </summary>
        /// <remarks>Setting this property has no effect.</remarks>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override string ViewPortText
        {
            get { return base.ViewPortText; }

            set { base.ViewPortText = value; }
        }        

        #endregion

        #region methods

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

            cssClasses += "C1OptionItem";

            if (this.CheckIconPosition == C1CheckIconPosition.Left)
            {
                if (cssClasses != "")
                    cssClasses += " ";
                // The literal already starts with a space, so together with the separator above
                // the class list holds two spaces here; browsers split class lists on any
                // whitespace.
                cssClasses += " C1CheckIconAtLeft";
            }

            if (this.Checked)
            {
                if (cssClasses != "")
                    cssClasses += " ";

                // Same double space as for C1CheckIconAtLeft, e.g. "C1OptionItem  C1Checked".
                cssClasses += " C1Checked";
            }

            return cssClasses;
        }

        /// <summary>
        /// See <see cref="T:System.Web.UI.Control"/>.
        /// </summary>
        /// <param name="writer">Input writer</param>
        protected override void Render(HtmlTextWriter writer)
        {
            // If this item is checked, and AllowMultiple is false, uncheck all other option items in the same group

            if (this.Checked && AllowMultiple == false)
                UncheckOtherOptionItems(this.UniqueID);

            // Siblings are unchecked before rendering, so markup never shows two single-choice
            // items checked even if state was set out of order.
            base.Render(writer);
        }

        #endregion

        #region base overrides

        internal override void LoadPropertiesFromClientData(System.Collections.Hashtable jsonData)
        {
            base.LoadPropertiesFromClientData(jsonData);
            // The flag is cleared while Checked is applied, so the setter runs its normal path,
            // unchecking siblings and reporting the change, then set back before returning.
            _loadFromClientDataInProgress = false;

            // A missing "Checked" key reads as unchecked.
            bool newChecked = jsonData["Checked"] != null && (bool)jsonData["Checked"];
            if (this.Checked != newChecked)
            {
                this.Checked = newChecked;
            }

            _loadFromClientDataInProgress = true;
        }

        #endregion

        #region internal methods        

        /// <summary>
        /// Walks every sibling from FirstSibling to the end, skipping the item whose UniqueID is
        /// passed in. Siblings of other item types are left alone.
        /// </summary>
        private void UncheckOtherOptionItems(string uniqueID)
        {
            for (C1NavigationListItem item = this.FirstSibling; item != null; item = item.NextSibling)
            {
                if (item.UniqueID != uniqueID && 
                    item is C1NavigationListOptionItem && !((C1NavigationListOptionItem)(item)).AllowMultiple)
                {
                    ((C1NavigationListOptionItem)(item)).Checked = false;
                }
            }
        }

        /// <summary>
        /// Raised with the list as sender; does nothing when no handler is attached.
        /// </summary>
        internal void OnCheckedChanged(C1NavigationList nav)
        {
            if (_checkedChanged != null)
                _checkedChanged(nav, new C1NavigationListBaseEventArgs(this));
        }

        #endregion

    }
}
