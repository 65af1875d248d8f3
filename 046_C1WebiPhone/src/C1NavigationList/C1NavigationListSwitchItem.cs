using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Drawing.Design;
using System.Collections;

namespace C1.Web.iPhone.C1NavigationList
{
	/// <summary>
	/// Represents a list item in the navigation list which contains switch button.
	/// </summary>
	[ToolboxItem(false)]
	[DefaultProperty("Text")]
	public class C1NavigationListSwitchItem : C1NavigationListItem
	{

		/// <summary>
		/// Gets or set a value indicating whether switch button is checked. 
		/// If checked, the button move to right, otherwise move to left.
		/// </summary>
		[LayoutAttribute(LayoutType.Behavior)]
		[System.ComponentModel.DefaultValue(false)]
		[Json(true, true, false)]
		public virtual bool Checked
		{
			get { return this.ViewState["Checked"] != null && (bool)this.ViewState["Checked"]; }
			set
			{
				// The old value is read before the write, because the notification must fire only
				// on a real change; unlike the option item, the value is written even when it is
				// unchanged.
				bool oldChecked = this.Checked;
				this.ViewState["Checked"] = value;
				if (oldChecked != value)
				{
					// Switch items have no exclusivity, so changing one never touches its
					// siblings.
					OnItemPropertyChanged("Checked", value);
				}
			}
		}

		/// <summary>
		/// This property is not applicable to C1NavigationListSwitchItem.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override C1NavigationListItemCollection Items
		{
			get { 
				return base.Items; 
			}
		}

		/// <summary>
		/// Gets or sets the client-side event handler that is called when value of Checked property is changed.
		/// </summary>
		[LayoutAttribute(LayoutType.Behavior)]
		[C1Description("C1NavigationListSwitchItem.OnClientCheckedChanged")]
		[Json(true, true, "")]
		[System.ComponentModel.DefaultValue("")]
		[ClientSideHandlerArgs("item")]
		[Bindable(false)]
		[C1Category("Category.ClientSideEvents")]
		[Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(UITypeEditor))]
		public string OnClientCheckedChanged
		{
			get { return (string)(ViewState["OnClientCheckedChanged"] ?? string.Empty); }
			set
			{
				if (OnClientCheckedChanged != value)
				{
					this.ViewState["OnClientCheckedChanged"] = value;
					OnItemPropertyChanged("OnClientCheckedChanged", value);
				}
			}
		}

		/// <summary>
		/// Occurs when this item is checked.
		/// </summary>
		[C1Description("C1NavigationListSwitchItem.CheckedChanged")]
		[C1Category("Category.Events")]
		[System.ComponentModel.Browsable(true)]
		public event C1NavigationListBaseEventHandler CheckedChanged;

		/// <summary>
		/// Indicates whether there is a listener on C1NavigationListSwitchItem.CheckedChanged event.
		/// </summary>
		[Json(true, true, false)]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool PostBackOnCheckedChanged
		{
			// True only while a server handler is attached; this value is sent to the client.
			get { return CheckedChanged != null; }
		}

		/// <summary>
		/// This property is not applicable to C1NavigationListSwitchItem.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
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
		/// This property is not applicable to C1NavigationListSwitchItem.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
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

		/// <summary>
		/// This property is not applicable to C1NavigationListSwitchItem.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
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
		/// This property is not applicable to C1NavigationListSwitchItem.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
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

		/// <summary>
		/// This property is not applicable to C1NavigationListSwitchItem.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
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
		/// This property is not applicable to C1NavigationListSwitchItem.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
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

		/// <summary>
		/// This property is not applicable to C1NavigationListSwitchItem.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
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
		/// This property is not applicable to C1NavigationListSwitchItem.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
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
		/// This property is not applicable to C1NavigationListSwitchItem.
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

		/// <summary>
		/// This property is not applicable to C1NavigationListSwitchItem.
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

		public C1NavigationListSwitchItem()
            : base()
        {
        }

		protected override void RenderDetailTextContents(HtmlTextWriter writer)
		{
			// The empty div is written before the detail text so that the stylesheet can draw the
			// switch button ahead of that text.
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1SwitchButton");
			writer.RenderBeginTag(HtmlTextWriterTag.Div);
			writer.RenderEndTag();

			base.RenderDetailTextContents(writer);
		}

		protected override string DetermineListItemCssClasses()
		{
			string cssClass = base.DetermineListItemCssClasses();
			if (cssClass != "")
				cssClass += " ";
			cssClass += "C1SwitchItem";
			// "C1Checked" carries a leading space, so a checked switch gives "C1SwitchItem
			// C1Checked" with two spaces.
			if (this.Checked)
			{
				if (cssClass != "")
					cssClass += " ";
				cssClass += " C1Checked";
			}
			return cssClass;
		}

		internal override void LoadPropertiesFromClientData(Hashtable jsonData)
		{
			base.LoadPropertiesFromClientData(jsonData);
			// Change tracking is off while the posted Checked value is applied and on again
			// afterwards.
			this.allowJsonTracking = false;
			// A missing "Checked" key in the posted data counts as off.
			bool itemIsChecked = jsonData["Checked"] != null && (bool)jsonData["Checked"];
			// Assigned directly with no comparison; the setter itself raises the notification only
			// when the value actually changes.
			this.Checked = itemIsChecked;
			this.allowJsonTracking = true;
		}

		internal override void LoadItemViewStateSkipChilds(object itemState)
		{
			base.LoadItemViewStateSkipChilds(itemState);
		}

		/// <summary>
		/// The owning list is passed as the sender; nothing happens when no handler is attached.
		/// </summary>
		internal void RaiseChekedChangeEvent(C1NavigationList owner)
		{
			if (this.CheckedChanged != null)
			{
				this.CheckedChanged(owner, new C1NavigationListBaseEventArgs(this));
			}
		}

       
    }
}
