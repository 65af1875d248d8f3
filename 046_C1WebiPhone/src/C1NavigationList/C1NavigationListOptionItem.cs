using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Drawing.Design;
using System.Collections;

namespace C1.Web.iPhone.C1NavigationList
{
	/// <summary>
	/// Represents a list item in the navigation list which contains checkbox or radio button.
	/// </summary>
	[ToolboxItem(false)]
	[DefaultProperty("Text")]
	public class C1NavigationListOptionItem : C1NavigationListItem
	{
		/// <summary>
		/// Indicates whether this option item, if checked, will remain checked 
		/// when other option items are checked.
		/// If this property is false, this option item will be automatically 
		/// unchecked whenever another option item is checked.
		/// </summary>
		[C1Description("C1NavigationListOptionItem.AllowMultiple", "Indicates whether this option item, if checked, will remain checked when other option items are checked. If this property is false, this option item will be automatically unchecked whenever another option item is checked.")]
		[LayoutAttribute(LayoutType.Behavior)]
		[System.ComponentModel.DefaultValue(false)]
		[Json(true, true, false)]
		public virtual bool AllowMultiple
		{
			// A missing ViewState entry reads as false, matching the declared default, so the
			// value is only stored once it has been set.
			get { return ViewState["AllowMultiple"] != null && (bool)ViewState["AllowMultiple"]; }
			set 
			{
				this.ViewState["AllowMultiple"] = value;
				// Turning AllowMultiple off on a checked item unchecks the other exclusive
				// siblings at once, so at most one exclusive item stays checked.
				if (!value && Checked)
				{
					this.ToggleOtherCheckedItemsUnChecked(this.UniqueID);
				}
				this.OnItemPropertyChanged("AllowMultiple", value);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this item is checked.
		/// </summary>
		[LayoutAttribute(LayoutType.Behavior)]
		[System.ComponentModel.DefaultValue(false)]
		[Json(true, true, false)]
		public virtual bool Checked
		{
			get { return this.ViewState["Checked"] != null && (bool)this.ViewState["Checked"]; }
			set
			{
				// Assigning the current value does nothing: no sibling toggling and no change
				// notification.
				if (this.Checked != value)
				{
					this.ViewState["Checked"] = value;
					// Only an exclusive item clears its siblings; an item with AllowMultiple true
					// can be checked alongside any others.
					if (value && !this.AllowMultiple)
					{
						this.ToggleOtherCheckedItemsUnChecked(this.UniqueID);
					}
					this.OnItemPropertyChanged("Checked", value);
				}
			}
		}

		/// <summary>
		/// Determines the position of the checkbox in a C1NavigationListOptionItem.
		/// </summary>
		[LayoutAttribute(LayoutType.Appearance)]
		[System.ComponentModel.DefaultValue(C1CheckIconPosition.Right)]
		[System.ComponentModel.NotifyParentProperty(true)]
		public virtual C1CheckIconPosition CheckIconPosition
		{
			get 
			{
				if ((this.ViewState["CheckIconPosition"] != null))
				{
					return (C1CheckIconPosition)this.ViewState["CheckIconPosition"];
				}
				
				return C1CheckIconPosition.Right;
			}
			set 
			{
				// Comparing against the getter means setting Right on a fresh item stores nothing,
				// since Right is already the default.
				if (this.CheckIconPosition != value)
				{
					this.ViewState["CheckIconPosition"] = value;
					this.OnItemPropertyChanged("CheckIconPosition", value);
				}
			}
		}

		/// <summary>
		/// This property is not applicable to C1NavigationListOptionItem.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override C1NavigationListItemCollection Items
		{
			get { 
				return base.Items; 
			}
		}

		/// <summary>
		/// This property is not applicable to C1NavigationListOptionItem.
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
		/// Gets or sets the client-side event handler that is called when value of Checked property is changed.
		/// </summary>
		[LayoutAttribute(LayoutType.Behavior)]
		[C1Description("C1NavigationListOptionItem.OnClientCheckedChanged")]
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
		[C1Description("C1NavigationListOptionItem.CheckedChanged")]
		[C1Category("Category.Events")]
		[System.ComponentModel.Browsable(true)]
		public event C1NavigationListBaseEventHandler CheckedChanged;

		/// <summary>
		/// Indicates whether there is a listener on C1NavigationListOptionItem.CheckedChanged event.
		/// </summary>
		[Json(true, true, false)]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool PostBackOnCheckedChanged
		{
			// True only while a server handler is attached; this value goes to the client through
			// the Json attribute.
			get { return CheckedChanged != null; }
		}

		/// <summary>
		/// This property is not applicable to C1NavigationListOptionItem.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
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
		/// This property is not applicable to C1NavigationListOptionItem.
		/// </summary>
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

		/// <summary>
		/// Class order is the base classes, then "C1OptionItem", then the left-icon and checked
		/// markers.
		/// </summary>
		protected override string DetermineListItemCssClasses()
		{
			string cssClass = base.DetermineListItemCssClasses();
			// Adds a separator only when the base class returned classes, so an empty base gives
			// "C1OptionItem" without a leading space.
			if (cssClass != "")
				cssClass += " ";

			cssClass += "C1OptionItem";
			if (this.CheckIconPosition == C1CheckIconPosition.Left)
			{
				if (cssClass != "")
					cssClass += " ";
				// The literal already starts with a space, so after the appended separator the
				// result holds two spaces, for example "C1OptionItem  C1CheckIconAtLeft".
				cssClass += " C1CheckIconAtLeft";
			}
			if(this.Checked)
			{
				if(cssClass != "")
					cssClass += " ";
				cssClass += " C1Checked";
			}
			return cssClass;
		}

		protected override void Render(HtmlTextWriter writer)
		{
			// Re-applies exclusivity just before output, so the rendered markup never shows two
			// exclusive items checked even if states were set while this item allowed multiple.
			if (this.Checked && !this.AllowMultiple)
			{
				this.ToggleOtherCheckedItemsUnChecked(this.UniqueID);
			}
			base.Render(writer);
		}

		internal override void LoadPropertiesFromClientData(Hashtable jsonData)
		{
			base.LoadPropertiesFromClientData(jsonData);
			// Change tracking is off while the posted Checked value is applied and on again
			// afterwards.
			this.allowJsonTracking = false;

			// A missing "Checked" key in the posted data counts as unchecked.
			bool itemIsChecked = jsonData["Checked"] != null && (bool)jsonData["Checked"];
			if (this.Checked != itemIsChecked)
			{
				// Going through the setter makes a posted check also uncheck exclusive siblings
				// and raise the property-changed notification.
				this.Checked = itemIsChecked;
			}
			this.allowJsonTracking = true;
		}

		/// <summary>
		/// Walks every sibling from the first one; items that are not option items, or that allow
		/// multiple, are left as they are.
		/// </summary>
		private void ToggleOtherCheckedItemsUnChecked(string checkedItemID)
		{
			C1NavigationListItem listItem = this.FirstSibling;
			while(listItem != null)
			{
				// Comparing by UniqueID skips the item that was just checked, so its own setter is
				// not called again.
				if(listItem.UniqueID != checkedItemID && listItem is C1NavigationListOptionItem && !((C1NavigationListOptionItem)listItem).AllowMultiple)
				{
					((C1NavigationListOptionItem)listItem).Checked = false;
				}
				listItem = listItem.NextSibling;
			}
		}

		/// <summary>
		/// The owning list is passed as the sender, not this item; nothing happens when no handler
		/// is attached.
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
