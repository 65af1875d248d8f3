namespace C1.Web.iPhone.C1NavigationList
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Threading;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.Design;
	using System.Web.UI.WebControls;
	using C1.Web.iPhone;
	using System.Security.Permissions;

	[
		DefaultProperty("Text"),
		ToolboxItem(false)
	]
	public class C1NavigationListItem : IPhoneElement, IC1NavigationListItemCollectionOwner, INamingContainer,
		IUrlResolutionService, IStateManager, C1ITypedOwner
	{
		private C1NavigationListItemTemplateContainer _templateContainer;
		private C1NavigationListItemCollection m_items;
		private IC1NavigationListItemCollectionOwner m_owner;
		private ITemplate m_template;
		private C1NavigationListBaseEventHandler m_Click;
		internal bool stateFlag;
		internal SubList subList;
		private bool m_isTrackingViewState;
		internal bool allowJsonTracking = true;


		/// <summary>
		/// Items render as li elements. The child collection is created at once, with this item as
		/// its owner.
		/// </summary>
		public C1NavigationListItem()
			: base(HtmlTextWriterTag.Li)
		{
			m_items = new C1NavigationListItemCollection(this);
		}


		public C1NavigationListItem(string text):this()
		{
			this.Text = text;
		}

		/// <summary>
		/// Detail text is set before Text. No order dependency is visible here.
		/// </summary>
		public C1NavigationListItem(string text, string detailText):this()
		{
			this.DetailText = detailText;
			this.Text = text;
		}


		public C1NavigationListItem(string text, string detailText, string bottomText)
			: this()
		{
			this.Text = text;
			this.DetailText = detailText;
			this.BottomText = bottomText;
		}
		
		#region Public Properties
		
		/// <summary>
		/// Gets or sets a value indicating whether the user will be able to change items after the page was 
		/// posted back to the server.
		/// </summary>
		[
	    C1Description("C1NavigationListItem.AllowEdit"),
        C1Category("Category.Behavior"),
        Layout(LayoutType.Behavior),
        DefaultValue(false),
		Json(true,true,false)
		]
		public virtual bool AllowEdit
		{
			get
			{
				// The setter stores only when the value changes and, unlike the others, sends no
				// change notice to the list.
				return this.ViewState["AllowEdit"] != null && (bool)this.ViewState["AllowEdit"];
			}
			set
			{
				if (this.AllowEdit != value)
				{
					this.ViewState["AllowEdit"] = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets whether validation is performed when the item is posted back to the server. Typically, 
		/// you use the CausesValidation property with Button objects. 
		///
		/// </summary>
		[
		C1Description("C1NavigationListItem.CausesValidation"),
        C1Category("Category.Behavior"),
        Layout(LayoutType.Behavior),
        DefaultValue(true),
		Json(true,true,true),
		Bindable(false)
		]
		public bool CausesValidation
		{
			get
			{
				return ((this.ViewState["CausesValidation"] != null) ? ((bool)this.ViewState["CausesValidation"]) : true);
			}
			set
			{
				if (this.CausesValidation != value)
				{
					this.ViewState["CausesValidation"] = value;
					OnItemPropertyChanged("CausesValidation",value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the group of controls for which the item causes validation when it posts back to the server. 
		///
		/// </summary>
		[
		C1Description("C1NavigationListItem.ValidationGroup"),
        C1Category("Category.Behavior"),
        Layout(LayoutType.Behavior),
        DefaultValue(""),
		Json(true,true,""),
		Bindable(false)
		]
		public string ValidationGroup
		{
			get
			{
				return ((this.ViewState["ValidationGroup"] != null) ? ((string)this.ViewState["ValidationGroup"]) : "");
			}
			set
			{
				if (this.ValidationGroup != value)
				{
					this.ViewState["ValidationGroup"] = value;
					OnItemPropertyChanged("ValidationGroup",value);
				}
			}
		}

        /// <summary>
        /// Gets or sets whether item should trigger post back on click by user browser
        /// </summary>
	    [
		EditorBrowsable(EditorBrowsableState.Never),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
	    Browsable(false),
		Json(true,true,false)
		]
        public bool PostBackOnClick
	    {
            // This value only exists while a server Click handler is attached. Adding or removing
            // the first or last handler changes what is reported to the client, and the value is
            // never kept in view state.
            get { return (this.m_Click != null); }
	    }

		/// <summary>
		/// Occurs when the user clicks a C1NavigationListItem control in the Web page.
		/// </summary>
		[
		C1Description("C1NavigationListItem.Click"),
        C1Category("Category.Events"),
        Browsable(true)]
		public event C1NavigationListBaseEventHandler Click
		{
		    // Adds the handler with a compare-and-swap loop. Delegate.Combine builds a new
		    // delegate each time, and the exchange only succeeds if m_Click still holds the value
		    // read. Otherwise the loop retries with the value another thread stored, so no
		    // subscription is lost.
		    add
		    {
		        C1NavigationListBaseEventHandler handler = m_Click;
		        C1NavigationListBaseEventHandler comparand;
		        do
		        {
		            comparand = handler;
		            C1NavigationListBaseEventHandler newHandler = (C1NavigationListBaseEventHandler) Delegate.Combine(comparand, value);
                    handler = Interlocked.CompareExchange(ref m_Click, newHandler, comparand);
		        } while (!ReferenceEquals(handler, comparand));
		    }
            // Mirrors the add accessor. Delegate.Remove drops the last matching entry, returns
            // null when the list empties, and leaves the list unchanged if the handler was never
            // added.
            remove
            {
                C1NavigationListBaseEventHandler handler = m_Click;
                C1NavigationListBaseEventHandler comparand;
                do
                {
                    comparand = handler;
                    C1NavigationListBaseEventHandler newHandler = (C1NavigationListBaseEventHandler)Delegate.Remove(comparand, value);
                    handler = Interlocked.CompareExchange(ref m_Click, newHandler, comparand);
                } while (!ReferenceEquals(handler, comparand));
            }
		}
	
		/// <summary>
		/// Gets the 'UpperItemText' property value of the nearest item upper the tree structure, exclude group items
		/// </summary>
		[
		EditorBrowsable(EditorBrowsableState.Never),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
	    Browsable(false),
	    Json(true)
		]
		public virtual string UpperItemText
		{
			// Walks up the owner chain, skips group items, and stops at the first non-empty text.
			// An item's ViewPortText wins over its Text. If every ancestor's text is empty, the
			// walk reaches the top and returns "".
			get
			{
			    string upperItemText = "";
			    IC1NavigationListItemCollectionOwner owner = this.Owner;
			    while (owner != null && upperItemText == "")
			    {
                    if (owner is C1NavigationListGroupItem)
                    {
                        owner = owner.Owner;
                        continue;
                    }
                    if (owner is C1NavigationListItem)
			        {
			            C1NavigationListItem item = owner as C1NavigationListItem;
			            upperItemText = String.IsNullOrEmpty(item.ViewPortText) ? item.Text : item.ViewPortText;

			        }
                    else if (owner is C1NavigationList)
			        {
			            C1NavigationList item = owner as C1NavigationList;
			            upperItemText = item.Text;
			        }
			        owner = owner.Owner;
			    }
			    return upperItemText;
			}
		}

		/// <summary>
		/// Gets the 'UpperItemPath' property value of the nearest item upper the tree structure, exclude group items
		/// </summary>
		[
		EditorBrowsable(EditorBrowsableState.Never),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
	    Browsable(false),
	    Json(true)
		]
        public virtual string UpperItemPath
		{
			// Skips group owners and returns the path of the first non-group owner. The owner must
			// not be null.
			get
			{
                IC1NavigationListItemCollectionOwner owner = this.Owner;
                while (owner != null && owner is C1NavigationListGroupItem)
                {
                    owner = owner.Owner;
                }
			    return owner.Path;
			}
		}

		/// <summary>
		/// Gets the position of the item in relation to the C1NavigationList control tree.
		/// </summary>
		[		
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
	    EditorBrowsable(EditorBrowsableState.Never),
	    Browsable(false),
		Json(true)
		]
		public virtual string Path
		{
			// Example: an owner path "L_0" and index 2 give "L_0_2". Paths therefore change when
			// siblings are inserted or removed before this item.
			get
			{
			    return this.Owner.Path + "_" + this.Index;
			}
		}


		/// <summary>
        /// Gets or sets the detail text associated with a navigation C1NavigationListItem control.
        /// </summary>
		[
        C1Description("C1NavigationListItem.DetailText"),
        C1Category("Category.Appearance"),
        Layout(LayoutType.Appearance),
        DefaultValue(""),
		Json(true,true,"")
		]
        public virtual string DetailText
        {
			get
			{
				if(this.ViewState["DetailText"] != null)
				{
					return(string)this.ViewState["DetailText"];
				}
				else
				{
					return "";
				}
			}
			set
			{
				if(this.DetailText != value)
				{
					this.ViewState["DetailText"] = value;
					OnItemPropertyChanged("DetailText", value);
				}
			}
		}
		
		/// <summary>
		/// Gets or sets a custom text that is displayed at the top of the iPhone browser.
		/// </summary>
		[
        C1Description("C1NavigationListItem.ViewPortText"),
		DefaultValue(""),
		Layout(LayoutType.Appearance),
		Json(true,true,"")
		]
		public virtual string ViewPortText
		{
			get
			{
				if(this.ViewState["ViewPortText"] != null)
				{
					return(string)this.ViewState["ViewPortText"];
				}
				else
				{
					return "";
				}
			}
			set
			{
				if(this.ViewPortText != value)
				{
					this.ViewState["ViewPortText"] = value;
					OnItemPropertyChanged("ViewPortText", value);
				}
			}
		}

		/// <summary>
		/// C1ViewPort.C1NavigationBarType enumaration value. Specifies the type of the C1ViewPort's navigation bar
		/// to display if the item is selected. By default, the type of the C1ViewPort's navigation bar is 
		/// C1NavigationBarType.TitleBar.
		/// </summary>
		[
        C1Description("C1NavigationListItem.ViewPortNavigationBarType"),
        C1Category("Category.Behavior"),
		DefaultValue(C1.Web.iPhone.C1ViewPort.C1NavigationBarType.TitleBar),
		Json(true,true,C1.Web.iPhone.C1ViewPort.C1NavigationBarType.TitleBar),
        Layout(LayoutType.Behavior)
        ]
		public virtual C1.Web.iPhone.C1ViewPort.C1NavigationBarType ViewPortNavigationBarType
		{
			get
			{
				if(this.ViewState["ViewPortNavigationBarType"] != null)
				{
					return (C1.Web.iPhone.C1ViewPort.C1NavigationBarType)this.ViewState["ViewPortNavigationBarType"];
				}
				else
				{
					return C1.Web.iPhone.C1ViewPort.C1NavigationBarType.TitleBar;
				}
			}
			set
			{
				if(this.ViewPortNavigationBarType != value)
				{
					this.ViewState["ViewPortNavigationBarType"] = value;
					OnItemPropertyChanged("ViewPortNavigationBarType" ,value);
				}
			}
		}

		/// <summary>
		/// Gets or sets a text which will be shown in the middle of the list item.
		/// </summary>
		[
        C1Description("C1NavigationListItem.Text"),
        C1Category("Category.Appearance"),
        Layout(LayoutType.Appearance),
        DefaultValue(""),
		Json(true,true,"")
		]
		public virtual string Text
		{
			get
			{
				if(this.ViewState["Text"] != null)
				{
					return (string)this.ViewState["Text"];
				}
				else
				{
					return "";
				}
			}
			set
			{
				if(this.Text != value)
				{
					this.ViewState["Text"] = value;
					OnItemPropertyChanged("Text", value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the text shown at the top of the current list item.
		/// </summary>
		[
        C1Description("C1NavigationListItem.TopText"),
        C1Category("Category.Appearance"),
		Layout(LayoutType.Appearance),
        DefaultValue(""),
		Json(true,true,"")
		]
		public virtual string TopText
		{
			get
			{
				if(this.ViewState["TopText"] != null)
				{
					return (string)this.ViewState["TopText"];
				}
				else
				{
					return "";
				}
			}
			set
			{
				if(this.TopText != value)
				{
					this.ViewState["TopText"] = value;
					OnItemPropertyChanged("TopText", value);
				}
			}
		}

		/// <summary>
		/// Gets or sets a text shown on the bottom of current list item.
		/// </summary>
		[
        C1Description("C1NavigationListItem.BottomText"),
        C1Category("Category.Appearance"),
	    Layout(LayoutType.Appearance),
		DefaultValue(""),
		Json(true,true,"")
		]
		public virtual string BottomText
		{
			get
			{
				if(this.ViewState["BottomText"] != null)
				{
					return (string)this.ViewState["BottomText"];
				}
				else
				{
					return "";
				}
			}
			set
			{
				if(this.BottomText != value)
				{
					this.ViewState["BottomText"] = value;
					OnItemPropertyChanged("BottomText", value);
				}
			}
		}
		
		/// <summary>
		/// Gets the control ID for the HTML element that the control renders specific .
		/// </summary>
		[Json(true,true,"")]
		public override string ClientID
		{
			get
			{
				return base.ClientID;
			}
		}
		
		/// <summary>
		/// Gets or sets a value indicating if current item visible.
		/// </summary>
		[
        C1Description("C1NavigationListItem.DisplayVisible"),
        Layout(LayoutType.Appearance),
        DefaultValue(true),
		Json(true,true,true)
		]
		public bool DisplayVisible
		{
			get
			{
				return (
					(this.ViewState["DisplayVisible"] != null) ? 
					((bool)this.ViewState["DisplayVisible"]) : 
					true
					);
			}
			set
			{
				if(this.DisplayVisible != value)
				{
					this.ViewState["DisplayVisible"] = value;
					OnItemPropertyChanged("DisplayVisible",value);
				}
			}
		}
		
		/// <summary>
		/// Get or sets a value indicating whether a server control is enabled.
		/// </summary>
		[
        Layout(LayoutType.Appearance),
        Json(true,true,true)
		]
		public override bool Enabled
		{
			get
			{
				return (
					(this.ViewState["Enabled"] != null) ? 
					((bool)this.ViewState["Enabled"]) : 
					true
					);
			}
			set
			{
				if(this.Enabled != value)
				{
					this.ViewState["Enabled"] = value;
					OnItemPropertyChanged("Enabled", value);
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the URL for the thumbnail image displayed to the left of the item.
		/// </summary>
		[
        C1Description("C1NavigationListItem.ImageUrl"),
        C1Category("Category.Appearance"),
        Layout(LayoutType.Appearance),
		Editor(typeof(ImageUrlEditor), typeof(UITypeEditor)),
		DefaultValue(""),
		UrlProperty,
		NotifyParentProperty(true),
		Json(true,true,"")
		]
		public virtual string ImageUrl
		{
			get
			{
				if(this.ViewState["ImageUrl"] != null)
				{
					return (string)this.ViewState["ImageUrl"];
				}
				else
				{
					return "";
				}
			}
			set
			{
				if(this.ImageUrl != value)
				{
					this.ViewState["ImageUrl"] = value;
					OnItemPropertyChanged("ImageUrl",value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the position of ImageUrl.
		/// If for p (img) tag appropriate CSS class is determinated, 
		/// it's used only. ImagePosition property is ignored.
		/// </summary>
		[
        C1Description("C1NavigationListItem.ImagePosition"),
        C1Category("Category.Appearance"),
        Layout(LayoutType.Appearance),
		DefaultValue(ImagePosition.Auto),
		NotifyParentProperty(true),
		Json(true,true,ImagePosition.Auto)
		]
		public ImagePosition ImagePosition
		{
			get 
			{
				if(this.ViewState["ImagePosition"] != null)
				{
					return (ImagePosition)this.ViewState["ImagePosition"];
				}
				else
				{
					return ImagePosition.Auto;
				}
			}
			set
			{
				if(this.ImagePosition != value)
				{
					this.ViewState["ImagePosition"] = value;
					OnItemPropertyChanged("ImagePosition",value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the padding-top style element for the thumbnail image displayed to the left of the item.
		/// If for p (img) tag appropriate CSS class is determinated, 
		/// it's used only. PaddingTop property is ignored.
		/// </summary>
		[
        C1Description("C1NavigationListItem.ImagePaddingTop"),
        LayoutAttribute(LayoutType.Appearance),
		DefaultValue(typeof(Unit),""),
		NotifyParentProperty(true)
		]
		public virtual Unit ImagePaddingTop
		{
			get
			{
				if(this.ViewState["ImagePaddingTop"] != null)
				{
					return(Unit)this.ViewState["ImagePaddingTop"];
				}
				else
				{
					return Unit.Empty;
				}
			}
			set
			{
				if(this.ImagePaddingTop != value)
				{
					this.ViewState["ImagePaddingTop"] = value;
					OnItemPropertyChanged("ImagePaddingTop", value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the padding-left style element for the thumbnail image displayed to the left of the item. 
		/// If for p (img) tag appropriate CSS class is determinated, 
		/// it's used only. PaddingLeft property is ignored.
		/// </summary>
		[
        C1Description("C1NavigationListItem.ImagePaddingLeft"),
        Layout(LayoutType.Appearance),
		DefaultValue(typeof(Unit), ""),
		NotifyParentProperty(true)
		]
		public virtual Unit ImagePaddingLeft
		{
			get
			{
				if(this.ViewState["ImagePaddingLeft"] != null)
				{
					return(Unit)this.ViewState["ImagePaddingLeft"];
				}
				else
				{
					return Unit.Empty;
				}
			}
			set
			{
				if(this.ImagePaddingLeft != value)
				{
					this.ViewState["ImagePaddingLeft"] = value;
					OnItemPropertyChanged("ImagePaddingLeft", value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the width style element, in pixels or percentage units, of the thumbnail image displayed to the left of the item.
		/// If for p (img) tag appropriate CSS class is determinated, 
		/// it's used only. Width property is ignored.
		/// </summary>
		[
        C1Description("C1NavigationListItem.ImageWidth"),
        Layout(LayoutType.Appearance),
		NotifyParentProperty(true),
		Json(true,true,""),
		DefaultValue(typeof(Unit), "")
		]
		public virtual Unit ImageWidth
		{
			get
			{
				if(this.ViewState["ImageWidth"] != null)
				{
					return(Unit)this.ViewState["ImageWidth"];
				}
				else
				{
					return Unit.Empty;
				}
			}
			set
			{
				if(this.ImageWidth != value)
				{
					// Rejects negative sizes. Unit.Empty is allowed and means no size attribute is
					// written.
					if (!value.IsEmpty && value.Value < 0)
					{
						throw new HttpException(
							string.Format(C1Localizer.GetString("Format_NegativeValuesForThePropertyAreNotAllowed"), "ImageWidth"));
					}
					this.ViewState["ImageWidth"] = value;
					OnItemPropertyChanged("ImageWidth", value);
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the height style element, in pixels or percentage units, of the thumbnail image displayed to the left of the item.
		/// If for p (img) tag appropriate CSS class is determinated, 
		/// it's used only. Height property is ignored.
		/// </summary>
		[
        C1Description("C1NavigationListItem.ImageHeight"),
        Layout(LayoutType.Appearance),
		NotifyParentProperty(true),
		Json(true,true,""),
		DefaultValue(typeof(Unit), "")
		]
		public virtual Unit ImageHeight
		{
			get
			{
				if(this.ViewState["ImageHeight"] != null)
				{
					return(Unit)this.ViewState["ImageHeight"];
				}
				else
				{
					return Unit.Empty;
				}
			}
			set
			{
				if(this.ImageHeight != value)
				{
					if (!value.IsEmpty && value.Value < 0)
					{
						throw new HttpException(
							String.Format(C1Localizer.GetString("Format_NegativeValuesForThePropertyAreNotAllowed"), "ImageHeight"));
					}
					this.ViewState["ImageHeight"] = value;
					OnItemPropertyChanged("ImageHeight", value);
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the URL to detail thumbnail image displayed to the right of the item.
		/// </summary>
		[
        C1Description("C1NavigationListItem.DetailImageUrl"),
        C1Category("Category.Appearance"),
		Editor(typeof(ImageUrlEditor), typeof(UITypeEditor)),
		DefaultValue(""),
		UrlProperty,
		Json(true,true,""),
        Layout(LayoutType.Appearance)
		]
		public virtual string DetailImageUrl
		{
			get
			{
				if(this.ViewState["DetailImageUrl"] != null)
				{
					return (string)this.ViewState["DetailImageUrl"];
				}
				else
				{
					return "";
				}
			}
			set
			{
				if (this.DetailImageUrl != value)
				{
					this.ViewState["DetailImageUrl"] = value;
					OnItemPropertyChanged("DetailImageUrl", value);
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the URL of the active detail thumbnail image displayed to the right of the item.
		/// </summary>
		[
        C1Description("C1NavigationListItem.DetailActiveImageUrl"),
        C1Category("Category.Appearance"),
        Layout(LayoutType.Appearance),
		Editor(typeof(ImageUrlEditor), typeof(UITypeEditor)),
		DefaultValue(""),
		UrlProperty,
		Json(true,true,"")
		]
		public string DetailActiveImageUrl
		{
			get
			{
				if(this.ViewState["DetailActiveImageUrl"] != null)
				{
					return (string)this.ViewState["DetailActiveImageUrl"];
				}
				else
				{
					return "";
				}
			}
			set
			{
				if(this.DetailActiveImageUrl != value)
				{
					this.ViewState["DetailActiveImageUrl"] = value;
					OnItemPropertyChanged("DetailActiveImageUrl",value);
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the URL of the detail image used as the animated spinner over the detail image.
		/// </summary>
		[
        C1Description("C1NavigationListItem.DetailSpinnerImageUrl"),
        C1Category("Category.Appearance"),
        Layout(LayoutType.Appearance),
		Editor(typeof(ImageUrlEditor), typeof(UITypeEditor)),
		DefaultValue(""),
		UrlProperty,
		Json(true,true,"")
		]
		public string DetailSpinnerImageUrl
		{
			get
			{
				if(this.ViewState["DetailSpinnerImageUrl"] != null)
				{
					return (string)this.ViewState["DetailSpinnerImageUrl"];
				}
				else
				{
					return "";
				}
			}
			set
			{
				if(this.DetailSpinnerImageUrl != value)
				{
					this.ViewState["DetailSpinnerImageUrl"] = value;
					OnItemPropertyChanged("DetailSpinnerImageUrl", value);
				}
			}
		}


		/// <summary>
		/// Gets or sets whether detail image should be displayed.
		/// </summary>
		[
        C1Description("C1NavigationListItem.DetailImageVisibility"),
        C1Category("Category.Behavior"),
        Layout(LayoutType.Behavior),
		DefaultValue(C1.Web.iPhone.C1NavigationList.DetailImageVisibility.Auto),
		Json(true,true,C1.Web.iPhone.C1NavigationList.DetailImageVisibility.Auto)
		]
		public virtual DetailImageVisibility DetailImageVisibility
		{
			get 
			{
				if(ViewState["DetailImageVisibility"] != null)
				{
					return (DetailImageVisibility)ViewState["DetailImageVisibility"];
				}
				else
				{
					return DetailImageVisibility.Auto;
				}
			}
			set
			{
				if (this.DetailImageVisibility != value)
				{
					ViewState["DetailImageVisibility"] = value;
					OnItemPropertyChanged("DetailImageVisibility",value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the padding-top style element for the detail thumbnail image displayed at the right of the item.
		/// If for p (img.C1DetailImage) tag appropriate CSS class is determinated, 
		/// it's used only. DetailImagePaddingTop property is ignored.
		/// </summary>
		[
        C1Description("C1NavigationListItem.DetailImagePaddingTop"),
        Layout(LayoutType.Appearance),
		DefaultValue(typeof(Unit), "")
		]
		public virtual Unit DetailImagePaddingTop
		{
			get
			{
				if(this.ViewState["DetailImagePaddingTop"] != null)
				{
					return(Unit)this.ViewState["DetailImagePaddingTop"];
				}
				else
				{
					return Unit.Empty;
				}
			}
			set
			{
				if (this.DetailImagePaddingTop != value)
				{
					this.ViewState["DetailImagePaddingTop"] = value;
					OnItemPropertyChanged("DetailImagePaddingTop",value);
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the padding-right style element for the detail thumbnail image displayed at the right of the item.
		/// If for p (img.C1DetailImage) tag appropriate CSS class is determinated, 
		/// it's used only. DetailImagePaddingRight property is ignored.
		/// </summary>
		[
        C1Description("C1NavigationListItem.DetailImagePaddingRight"),
        Layout(LayoutType.Appearance),
		DefaultValue(typeof(Unit), "")
		]
		public virtual Unit DetailImagePaddingRight
		{
			get
			{
				if(this.ViewState["DetailImagePaddingRight"] != null)
				{
					return (Unit)this.ViewState["DetailImagePaddingRight"];
				}
				else
				{
					return Unit.Empty;
				}
			}
			set
			{
				if (this.DetailImagePaddingRight != value)
				{
					this.ViewState["DetailImagePaddingRight"] = value;
					OnItemPropertyChanged("DetailImagePaddingRight",value);
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the width style element in pixels or percentage units, of the detail thumbnail image displayed at the right of the item.
		/// If for p (img.C1DetailImage) tag appropriate CSS class is determinated, 
		/// it's used only. DetailImageWidth property is ignored.
		/// </summary>
		[
        C1Description("C1NavigationListItem.DetailImageWidth"),
        Layout(LayoutType.Appearance),
		Json(true,true,""),
		DefaultValue(typeof(Unit), "")
		]
		public virtual Unit DetailImageWidth
		{
			get
			{
				if(this.ViewState["DetailImageWidth"] != null)
				{
					return (Unit)this.ViewState["DetailImageWidth"];
				}
				else
				{
					return Unit.Empty;
				}
			}
			set
			{
				if(this.DetailImageWidth != value)
				{
						if (!value.IsEmpty && value.Value < 0)
						{
							throw new HttpException(
									String.Format(C1Localizer.GetString("Format_NegativeValuesForThePropertyAreNotAllowed"), "DetailImageWidth"));
						}
					this.ViewState["DetailImageWidth"] = value;
					OnItemPropertyChanged("DetailImageWidth", value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the height style element in pixels or percentage  units, of the detail thumbnail image displayed at the right of the item.
		/// If for p (img.C1DetailImage) tag appropriate CSS class is determinated, 
		/// it's used only. DetailImageHeight property is ignored.
		/// </summary>
		[
        C1Description("C1NavigationListItem.DetailImageHeight"),
        Layout(LayoutType.Appearance),
		DefaultValue(typeof(Unit), ""),
		Json(true,true,"")
		]
		public virtual Unit DetailImageHeight
		{
			get
			{
				if(this.ViewState["DetailImageHeight"] != null)
				{
					return (Unit)this.ViewState["DetailImageHeight"];
				}
				else
				{
					return Unit.Empty;
				}
			}
			set
			{
				if(this.DetailImageHeight != value)
				{
					if (!value.IsEmpty && value.Value < 0)
					{
						throw new HttpException(
							String.Format(C1Localizer.GetString("Format_NegativeValuesForThePropertyAreNotAllowed"), "DetailImageHeight"));
					}

					this.ViewState["DetailImageHeight"] = value;
					OnItemPropertyChanged("DetailImageHeight", value);
				}
			}
		}

		/// <summary>
		/// Gets the index of the current item.
		/// </summary>
		[
        C1Description("C1NavigationListItem.Index"),
        Browsable(false)
		]
		public int Index
		{
			// Returns -1 when detached. Otherwise the position in the owner's collection, found by
			// a linear search on each call.
			get
			{
				if (this.Owner == null)
				{
					return -1;
				}
				return this.Owner.Items.IndexOf(this);
			}
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether navigation list template is active.
		/// </summary>
		[		
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		DefaultValue(false),
	    EditorBrowsable(EditorBrowsableState.Never),
        C1Description("C1NavigationListItem.IsTemplated"),
	    Browsable(false)
		]
		public virtual bool IsTemplated
		{
			// Setting true always builds a new container with the current index, which replaces
			// any existing container. The item must already be positioned in its collection when
			// this is set.
			get
			{
				return (this.TemplateContainer != null);
			}
			set
			{
				if(value)
				{
					this.TemplateContainer = new C1NavigationListItemTemplateContainer(this.Index, this);
				}
				else
				{
					this.TemplateContainer = null;
				}
			}
		}

		[
            C1Description("C1NavigationListItem.Level"),
	        BrowsableAttribute(false),
		]
		public int Level
		{
			get
			{
				return GetLevel();
			}
		}

		[
            C1Description("C1NavigationListItem.NavigationList"),
	        Browsable(false)
		]
		public C1NavigationList NavigationList
		{
			// Walks up through parent items until the owner is the list itself. Returns null for
			// detached items, or when the chain ends in something that is not a C1NavigationList.
			get
			{
				if (this.m_owner is C1NavigationListItem)
				{
					return ((C1NavigationListItem)this.m_owner).NavigationList;
				}
				else
				{
					return this.m_owner as C1NavigationList;
				}
			}
		}

		/// <summary>
		/// Gets or sets the template used for displaying items of C1NavigationListItem control.
		/// </summary>
		[
        C1Description("C1NavigationListItem.Template"),
        Bindable(false),
        TemplateInstance(TemplateInstance.Single),
        TemplateContainer(typeof(C1NavigationListItemTemplateContainer)),
        PersistenceMode(PersistenceMode.InnerProperty),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        Browsable(false),
        Layout(LayoutType.Appearance)
		]
		public virtual ITemplate Template
		{
			get 
			{
				return m_template;
			}
			set
			{
				m_template = value;
			}
		}
	
		/// <summary>
		/// Gets the TemplateContainer child control.
		/// </summary>
		[	    
		EditorBrowsable(EditorBrowsableState.Never),
        C1Description("C1NavigationListItem.TemplateContainer"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable(false)
		]
		public C1NavigationListItemTemplateContainer TemplateContainer
		{
			get 
			{
				return _templateContainer;
			}
			// The old container is removed from Controls before the new one is stored, so at most
			// one container is ever a child. Setting null only removes it.
			set
			{
				if (_templateContainer != null)
				{
					if (this.Controls.Contains(_templateContainer))
					{
						this.Controls.Remove(_templateContainer);
					}
					_templateContainer = null;
				}
				_templateContainer = value;
				AddTemplateContainerToControls();
			}
		}
		
        /// <summary>
        /// Makes sure that the child controls of an item are created.
        /// </summary>
        protected override void EnsureChildControls()
		{
			base.EnsureChildControls();
			AddTemplateContainerToControls();
		}

		private void AddTemplateContainerToControls()
		{
			if(_templateContainer != null)
			{
				if(!this.Controls.Contains(_templateContainer))
				{
					this.Controls.Add(_templateContainer);
				}
			}
		}

		[
		DefaultValue(""),
        C1Description("C1NavigationListItem.CommandName"),
        C1Category("Category.Behavior"),
        Layout(LayoutType.Behavior),
		Json(true,true,"")
		]
		public virtual string CommandName
		{
			get
			{
				if(this.ViewState["CommandName"] != null)
				{
					return (string)this.ViewState["CommandName"];
				}
				else
				{
					return "";
				}
			}
			set
			{
				if(this.CommandName != value)
				{
					this.ViewState["CommandName"] = value;
					OnItemPropertyChanged("CommandName",value);
				}
			}
		}

		[
        C1Description("C1NavigationListItem.CommandArgument"),
        C1Category("Category.Behavior"),
        Layout(LayoutType.Behavior),
		DefaultValue(""),
		Json(true,true,"")
		]
		public virtual string CommandArgument
		{
			get
			{
				if(this.ViewState["CommandArgument"] != null)
				{
					return (string)this.ViewState["CommandArgument"];
				}
				else
				{
					return "";
				}
			}
			set
			{
				if(this.CommandArgument != value)
				{
					this.ViewState["CommandArgument"] = value;
					OnItemPropertyChanged("CommandArgument",value);
				}
			}
		}

		/// <summary>
		/// Provides access to the first item in the Items collection at its siblings level.
		/// </summary>
	    [
        C1Description("C1NavigationListItem.FirstSibling"),
        Browsable(false)
        ]
	    public C1NavigationListItem FirstSibling
		{
			// Assumes the owner has at least one item, which holds while this item is in the
			// owner's collection.
			get
			{
				if (this.Owner != null)
				{
					return this.Owner.Items[0];
				}
				return null;
			}
		}

		/// <summary>
		/// Provides access to the last item in the Items collection at its siblings level.
		/// </summary>
	    [
        C1Description("C1NavigationListItem.LastSibling"),
        Browsable(false)
        ]
        public C1NavigationListItem LastSibling
		{
			get
			{
				if (this.Owner != null && this.Owner.Items.Count > 0)
				{
					return this.Owner.Items[this.Owner.Items.Count - 1];
				}
				return null;
			}
		}

		/// <summary>
		/// Gets a read-only reference to the next sibling T:C1.Web.iPhone.C1NavigationListItem in the tree.
		/// </summary>
	    [
        C1Description("C1NavigationListItem.NextSibling"),
        Browsable(false)
        ]
		public C1NavigationListItem NextSibling
		{
			get
			{
				// Example: with 3 siblings, index 1 returns item 2, while index 2 returns null.
				if(this.Owner != null && this.Owner.Items.Count - 1 > this.Index)
				{
					return this.Owner.Items[this.Index + 1];
				}
				return null;
			}
		}

		/// <summary>
		/// Gets a read-only reference to the previous sibling T:C1.Web.iPhone.C1NavigationListItem in the tree.
		/// </summary>
	    [
        C1Description("C1NavigationListItem.PrevSibling"),
        Browsable(false)
        ]
		public C1NavigationListItem PrevSibling
		{
			get
			{
				if(this.Owner != null && this.Index > 0)
				{
					return this.Owner.Items[this.Index - 1];
				}
				return null;
			}
		}

		/// <summary>
		/// Name of client-side function, bound to 'click' event of the C1NavigationListItem.
		/// </summary>
		[
		Bindable(false),
		DefaultValue(""),
        C1Description("C1NavigationListItem.OnClientClick"),
		Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor",typeof(UITypeEditor)),
		C1Category("Category.ClientSideEvents"),
		Json(true,true,""),
		ClientSideHandlerArgs("item"),
		Layout(LayoutType.Behavior)]
		public string OnClientClick
		{
			get
			{
				if(this.ViewState["OnClientClick"] == null)
				{
					return String.Empty;
				}
				else
					return (string)this.ViewState["OnClientClick"];
			}
			set
			{
				if(this.OnClientClick != value)
				{
					this.ViewState["OnClientClick"] = value;
					OnItemPropertyChanged("OnClientClick",value);
				}
			}
		}

		/// <summary>
		/// Name of client-side function, bound to 'click' event of the DetailImage.
		/// </summary>
		[
		DefaultValue(""),
        C1Description("C1NavigationListItem.OnClientDetailImageClick"),
        C1Category("Category.ClientSideEvents"),
        Layout(LayoutType.Behavior),
		Json(true,true,""),
		ClientSideHandlerArgs("item"),
		Bindable(false),
		Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor",typeof(UITypeEditor))
		]
		public string OnClientDetailImageClick
		{
			get
			{
				if(this.ViewState["OnClientDetailImageClick"] == null)
				{
					return String.Empty;
				}
				else
					return (string)this.ViewState["OnClientDetailImageClick"];
			}
			set
			{
				if(this.OnClientDetailImageClick != value)
				{
					this.ViewState["OnClientDetailImageClick"] = value;
					OnItemPropertyChanged("OnClientDetailImageClick",value);
				}
			}
		}
		
		[
		EditorBrowsable(EditorBrowsableState.Never),
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public override bool Visible
		{
			get
			{
				return base.Visible;
			}
			set
			{
				base.Visible = value;
			}
		}

		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		EditorBrowsable(EditorBrowsableState.Never),
		Browsable(false)
		]
		public override Unit Width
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
		
		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)
		]
		public override string ToolTip
		{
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

		/// <summary>
		/// Allows the server control to access itself.
		/// </summary>
		/// <param name="id">Id parameter.</param>
		/// <returns></returns>
		public override Control FindControl(string id)
		{
			EnsureChildControls();
			Control innerControl = base.FindControl(id);
			if (innerControl == null)
			{
				innerControl = FindControlInControlsCollection(id, this.Controls);
			}
			if (innerControl == null && this.subList != null)
			{
				return this.subList.FindControl(id);
			}
			return innerControl;
		}

		/// <summary>
		/// Depth-first and returns the first match, so a duplicate ID deeper in an earlier branch
		/// wins over a later sibling. A null collection falls back to this item's Controls.
		/// </summary>
		private Control FindControlInControlsCollection(string id, ControlCollection cc)
		{
			if (cc == null)
			{
				cc = Controls;
			}
			foreach(Control c in cc)
			{
				if (c.ID == id)
				{
					return c;
				}
				if (c.Controls.Count > 0)
				{
					Control c2 = this.FindControlInControlsCollection(id, c.Controls);
					if (c2 != null)
					{
						return c2;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Renders item markup.
		/// </summary>
		/// <param name="writer">HtmlTextWriter object.</param>
		protected override void Render(HtmlTextWriter writer)
		{
			EnsureChildControls();
			// Store CSS class:
			string origCssClass = CssClass;
			string newCssClass = DetermineListItemCssClasses();
			if (!string.IsNullOrEmpty(origCssClass))
			{
				// apply CSS class:
				newCssClass = origCssClass + " " + newCssClass;
			}
			if (!string.IsNullOrEmpty(newCssClass))
			{
				newCssClass += " ";
			}
			// Example: CssClass "x", first item at path "L_0" renders class "x C1ListItem
			// C1FirstItem C1Path_L_0". The C1Path_ token is always appended.
			newCssClass += "C1Path_" + this.Path;
			CssClass = newCssClass;

			RenderBeginTag(writer);
			RenderContents(writer);
			RenderEndTag(writer);
			// Restore CSS class:
			CssClass = origCssClass;
		}

		/// <summary>
		/// Renders the opening HTML tag of the control to the specified writer. This method is used primarily by 
		/// control developers.
		/// </summary>
		/// <param name="writer">A System.Web.UI.HtmlTextWriter object that represents the output stream to render HTML 
		/// content on the client.
		/// </param>
		public override void RenderBeginTag(HtmlTextWriter writer)
		{
			// Hidden items are still rendered with display:none, so the client can show them
			// without a round trip. In the designer they are shown.
			if (!this.DisplayVisible && !this.IsDesignMode)
			{
				writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
			}
			base.RenderBeginTag(writer);
		}

		/// <summary>
		/// Renders the contents of the item to the specified writer. This method is used primarily by control developers.
		/// </summary>
		/// <param name="htmlTextWriter">An System.Web.UI.HtmlTextWriter that represents the output stream to render 
		/// HTML content on the client.
		/// </param>
		protected override void RenderContents(HtmlTextWriter htmlTextWriter)
		{
			HtmlTextWriterWrapper writer = new HtmlTextWriterWrapper(htmlTextWriter);
			// group item has no content
			if (!(this is C1NavigationListGroupItem))
			{
				Unit height = GetUnitPropertyValue("Height");
				if (!height.IsEmpty)
				{
					writer.AddStyleAttribute(HtmlTextWriterStyle.Height, height.ToString());
				}
				writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1ItemContent" + (!IsTemplated? " c1-v-align-container":""));
				writer.RenderBeginTag(HtmlTextWriterTag.Div); // div.C1ItemContent
                // Without JavaScript, items with children become a plain link carrying the path to
                // expand as a query value named after the list's ID. The anchor must close before
                // the detail image, matching the same condition below.
                if (Common.IsJavascriptDisabled && this.HasChildItems())
                {
                    string pathVariableName = NavigationList.ID + "_PathToExpand";
                    string url = "?" + pathVariableName + "=" + this.Path;
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Link");
                    writer.AddAttribute(HtmlTextWriterAttribute.Href, url);
                    writer.RenderBeginTag(HtmlTextWriterTag.A);
                }
				if (IsTemplated)
				{
					TemplateContainer.RenderControl(writer.writer);
				}
				else
				{
					RenderTextContainer(writer.writer);
				}
				if (Common.IsJavascriptDisabled && this.HasChildItems())
				{
					writer.RenderEndTag();
				}
				RenderDetailImage(writer.writer);
				writer.RenderEndTag();	//  div.C1ItemContent
			}
			RenderChildren(writer.writer);
		}

		/// <summary>
		/// Skips the template container, because RenderContents already drew it inside the content
		/// div. Drawing it again here would output it twice.
		/// </summary>
		protected override void RenderChildren(HtmlTextWriter writer)
		{
			for(int i=0; i<this.Controls.Count; i++)
			{
				if(!(Controls[i] is C1NavigationListItemTemplateContainer))
				{
					this.Controls[i].RenderControl(writer);
				}
			}
		}

		protected virtual void RenderTextContainer(HtmlTextWriter writer)
		{
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1TextContainer");
			writer.RenderBeginTag(HtmlTextWriterTag.Span);	// span.C1TextContainer
			string imageUrl = GetPropertyValueAsString("ImageUrl");
			ImagePosition imagePosition = (ImagePosition)GetPropertyValue("ImagePosition");
			// Auto is treated as Left, so an image is drawn before the text unless Right is set
			// explicitly. Any other position draws no image here.
			imagePosition = imagePosition == ImagePosition.Auto ? ImagePosition.Left : imagePosition;
			if (imageUrl != String.Empty && imagePosition == ImagePosition.Left)
			// detail image afterwards by default
			{
				RenderImage(writer);
			}

			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1InnerTextContainer");
			writer.RenderBeginTag(HtmlTextWriterTag.Span);	// span.C1InnerTextContainer
			RenderTopText(writer);
			RenderMiddleText(writer);
			RenderBottomText(writer);
			writer.RenderEndTag();	// span.C1InnerTextContainer

			if (imageUrl != String.Empty && imagePosition == ImagePosition.Right)
			// detail image afterwards by default
			{
				RenderImage(writer);
			}
			writer.RenderEndTag();	// span.C1TextContainer

			// Adds an empty helper div for vertical alignment in the designer and for user agents
			// containing "MSIE". Page.Request must be available outside design mode.
			if (
				IsDesignMode ||
				(Page.Request.UserAgent != null && Page.Request.UserAgent.Contains("MSIE"))
				)
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Class, "c1-valign-aux-ie");
				writer.RenderBeginTag(HtmlTextWriterTag.Div);
				// fix valign bug in IE 
				writer.RenderEndTag();
			}
		}

		protected virtual void RenderTopText(HtmlTextWriter writer)
		{
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1TopTextNode");
			writer.RenderBeginTag(HtmlTextWriterTag.Span);	// span.C1TopTextNode
			// An empty line still renders &nbsp;, so each text span keeps its line height and the
			// layout stays the same.
			if (!string.IsNullOrEmpty(this.TopText))
			{
				writer.WriteEncodedText(this.TopText);
			}
			else
			{
				writer.Write("&nbsp;");
			}
			writer.RenderEndTag();
		}

		protected virtual void RenderMiddleText(HtmlTextWriter writer)
		{
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1MiddleTextNode");
			writer.RenderBeginTag(HtmlTextWriterTag.Span);
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1TextNode");
			writer.RenderBeginTag(HtmlTextWriterTag.Span);	// span.C1TextNode
			if (!string.IsNullOrEmpty(this.Text))
			{
				writer.WriteEncodedText(this.Text);
			}
			else
			{
				writer.Write("&nbsp;");
			}
			writer.RenderEndTag();
			RenderDetailText(writer);
			writer.RenderEndTag();
		}

		protected virtual void RenderBottomText(HtmlTextWriter writer)
		{
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1BottomTextNode");
			writer.RenderBeginTag(HtmlTextWriterTag.Span);	// span.C1BottomTextNode
			if (!string.IsNullOrEmpty(this.BottomText))
			{
				writer.WriteEncodedText(this.BottomText);
			}
			else
			{
				writer.Write("&nbsp;");
			}
			writer.RenderEndTag();
		}

		protected virtual void RenderDetailText(HtmlTextWriter writer)
		{
			RenderDetailTextBegin(writer);	// span.C1DetailTextNode
			RenderDetailTextContents(writer);
			RenderDetailTextEnd(writer);
		}

		/// <summary>
		/// The non-standard haslayout attribute is written for IE6 and is ignored by other
		/// browsers.
		/// </summary>
		protected virtual void RenderDetailTextBegin(HtmlTextWriter writer)
		{
			// for IE6:
			writer.AddAttribute("haslayout", "true");
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1DetailTextNode");
			writer.RenderBeginTag(HtmlTextWriterTag.Span);	// span.C1DetailTextNode
		}

		protected virtual void RenderDetailTextContents(HtmlTextWriter writer)
		{
			if (!string.IsNullOrEmpty(this.DetailText))
			{
				writer.WriteEncodedText(this.DetailText);
			}
			else
			{
				writer.Write("&nbsp;");
			}
		}

		protected virtual void RenderDetailTextEnd(HtmlTextWriter writer)
		{
			writer.RenderEndTag();
		}

		/// <summary>
		/// Renders the end tag of the item to the specified writer. This method is used primarily by control developers.
		/// </summary>
		/// <param name="writer">An System.Web.UI.HtmlTextWriter that represents the output stream to render HTML content on the client.</param>
		public override void RenderEndTag(HtmlTextWriter writer)
		{
			base.RenderEndTag(writer);
		}
		
		/// <summary>
		/// Reads image settings through GetPropertyValue, so values not set on the item fall back
		/// to the list's ItemDefaults. Width and height go into attributes, while padding goes into
		/// inline style.
		/// </summary>
		protected virtual void RenderImage(HtmlTextWriter htmlTextWriter)
		{
			HtmlTextWriterWrapper writer = new HtmlTextWriterWrapper(htmlTextWriter);
			string imageUrl = GetPropertyValueAsString("ImageUrl");
			ImagePosition imagePosition = (ImagePosition)GetPropertyValue("ImagePosition");
			imagePosition = (imagePosition == ImagePosition.Auto) ? ImagePosition.Left : imagePosition;
			string resolvedImageUrl = ((IUrlResolutionService)this).ResolveClientUrl(imageUrl);
			writer.AddAttribute(HtmlTextWriterAttribute.Src, resolvedImageUrl);
			writer.AddAttribute(HtmlTextWriterAttribute.Class, C1NavigationList.GetImageCssClass(imagePosition, imageUrl));
			writer.AddAttribute(HtmlTextWriterAttribute.Alt, "IMG");
			writer.AddAttribute(HtmlTextWriterAttribute.Align, "middle");

			Unit imageOffsetTop = (Unit)GetPropertyValue("ImagePaddingTop");
			Unit imageOffsetLeft = (Unit)GetPropertyValue("ImagePaddingLeft");
			Unit imageWidth = (Unit)GetPropertyValue("ImageWidth");
			Unit imageHeight = (Unit)GetPropertyValue("ImageHeight");

			if (!imageOffsetTop.IsEmpty)
			{
				writer.AddStyleAttribute(HtmlTextWriterStyle.PaddingTop, imageOffsetTop.ToString());
			}
			if (!imageOffsetLeft.IsEmpty)
			{
				writer.AddStyleAttribute(HtmlTextWriterStyle.PaddingLeft, imageOffsetLeft.ToString());
			}
			if (!imageWidth.IsEmpty)
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Width, imageWidth.ToString());
			}
			if (!imageHeight.IsEmpty)
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Height, imageHeight.ToString());
			}
			if (!Enabled)
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
			}
			
			writer.RenderBeginTag(HtmlTextWriterTag.Img);			
			writer.RenderEndTag();			
		}

		/// <summary>
		/// The detail image is always written, even without a URL. DetailImageVisibility.Auto adds
		/// no display style and leaves visibility to CSS. Hidden and Visible force none or block.
		/// </summary>
		protected virtual void RenderDetailImage(HtmlTextWriter htmlTextWriter)
		{
			HtmlTextWriterWrapper writer = new HtmlTextWriterWrapper(htmlTextWriter);
			string detailImageUrl = GetPropertyValueAsString("DetailImageUrl");
			string resolvedDetailImageUrl = ((IUrlResolutionService)this).ResolveClientUrl(detailImageUrl);
			writer.AddAttribute(HtmlTextWriterAttribute.Src, resolvedDetailImageUrl);
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1DetailImage");
			writer.AddStyleAttribute(HtmlTextWriterStyle.Position, "absolute");
			writer.AddAttribute(HtmlTextWriterAttribute.Alt, "IMG");
			writer.AddAttribute(HtmlTextWriterAttribute.Align, "middle");

			Unit detailImageOffsetTop = (Unit)GetPropertyValue("DetailImagePaddingTop");
			Unit detailImageOffsetRight = (Unit)GetPropertyValue("DetailImagePaddingRight");
			Unit detailImageWidth = (Unit)GetPropertyValue("DetailImageWidth");
			Unit detailImageHeight = (Unit)GetPropertyValue("DetailImageHeight");
			DetailImageVisibility div = (DetailImageVisibility)GetPropertyValue("DetailImageVisibility");
			
			if (!detailImageOffsetTop.IsEmpty)
			{
				writer.AddStyleAttribute("top", detailImageOffsetTop.ToString());
			}
			if (!detailImageOffsetRight.IsEmpty)
			{
				writer.AddStyleAttribute("right", detailImageOffsetRight.ToString());
			}
			if (!detailImageWidth.IsEmpty)
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Width, detailImageWidth.ToString());
			}
			if (!detailImageHeight.IsEmpty)
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Height, detailImageHeight.ToString());
			}
			if (div == DetailImageVisibility.Hidden)
			{
				writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
			}
			else if (div == DetailImageVisibility.Visible)
			{
				writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "block");
			}
			if (!Enabled)
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
			}
			
			writer.RenderBeginTag(HtmlTextWriterTag.Img);
			writer.RenderEndTag();
		}

		protected virtual string DetermineListItemCssClasses()
		{
			string cssClassToken = "C1ListItem";
			if (IsFirstVisibleSibling())
			{
				cssClassToken += " C1FirstItem";
			}
			if (IsLastVisibleSibling())
			{
				cssClassToken += " C1LastItem";
			}
			if (this.HasChildItems())
			{
				cssClassToken += " C1HasChildItems";
			}
			if (IsTemplated)
			{
				cssClassToken += " C1TemplatedItem";
			}
			return cssClassToken;
		}

		/// <summary>
		/// Invisible siblings are ignored, so the first and last CSS classes go to the visible
		/// edges. An invisible item never gets either class. Each check walks siblings, costing
		/// O(n) per item.
		/// </summary>
		private bool IsFirstVisibleSibling()
		{
			if (this.DisplayVisible)
			{
				C1NavigationListItem ps = this.PrevSibling;
				while (ps != null)
				{
					if (ps.DisplayVisible)
					{
						return false;
					}
					ps = ps.PrevSibling;
				}
				return true;
			}
			return false;
		}

		private bool IsLastVisibleSibling()
		{
			if (this.DisplayVisible)
			{
				C1NavigationListItem ns = this.NextSibling;
				while (ns != null)
				{
					if (ns.DisplayVisible)
					{
						return false;
					}
					ns = ns.NextSibling;
				}
				return true;
			}
			return false;
		}
	
		/// <summary>
		/// Returns whether the item has child items.
		/// </summary>
		/// <returns>True, if item has child items in its Items collection; false otherwise.</returns>
		public bool HasChildItems()
		{
			if (this.Items.Count > 0)
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Gets C1NavigationListItem control's Items collection.
		/// </summary>
	    [
        C1Description("C1NavigationListItem.Items"),
        C1Category("Category.Appearance"),
        Layout(LayoutType.Appearance),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		MergableProperty(false),
        PersistenceMode(PersistenceMode.InnerProperty),
		NotifyParentProperty(true),
		RefreshProperties(RefreshProperties.All),
        Browsable(false)
		]
		public virtual C1NavigationListItemCollection Items
		{
			get
			{
				if (this.m_items == null)
				{
					this.m_items = new C1NavigationListItemCollection(this);
				}
				return this.m_items;
			}
		}

		[Browsable(false)]
		public SubList SubList
		{
			get
			{
				return this.subList;
			}
		}

		/// <summary>
		/// Gets owner of this C1NavigationListItem object. Owner can be C1NavigationList or C1NavigationListItem control.
		/// </summary>
		[Browsable(false)]
		public IC1NavigationListItemCollectionOwner Owner
		{
			get
			{
				return this.m_owner;
			}
		}

		/// <summary>
		/// Applies values posted from the browser. allowJsonTracking is cleared for the duration,
		/// so these setters do not report the changes back to the navigation list as if they were
		/// new client changes.
		/// </summary>
		internal virtual void LoadPropertiesFromClientData(Hashtable jsonData)
		{
			// Must be cleared before any setter runs, and restored at the end. If a cast below
			// throws, tracking stays off for this item.
			allowJsonTracking = false;
			// Load only 'user-oriented' data properties
			// Text
			string text = (string)jsonData["Text"];
			// Null or empty client values are ignored, so the client can never clear a text
			// property to "" through this path. It can only replace it with non-empty text.
			if (!string.IsNullOrEmpty(text) && Text != text)
			{
				// set property value
				Text = text;
			}
			// TopText
			string topText = (string)jsonData["TopText"];
			if (!string.IsNullOrEmpty(topText) && TopText != topText)
			{
				// set property value
				TopText = topText;
			}
			// BottomText
			string bottomText = (string)jsonData["BottomText"];
			if (!string.IsNullOrEmpty(bottomText) && BottomText != bottomText)
			{
				// set property value
				BottomText = bottomText;
			}
			// DetailText
			string detailText = (string)jsonData["DetailText"];
			if (!string.IsNullOrEmpty(detailText) && DetailText != detailText)
			{
				// set property value
				DetailText = detailText;
			}
			// CommandName
			string commandName = (string)jsonData["CommandName"];
			if (!string.IsNullOrEmpty(commandName) && CommandName != commandName)
			{
				// set property value
				CommandName = commandName;
			}
			// CommandArgument
			string commandArgument = (string)jsonData["CommandArgument"];
			if (!string.IsNullOrEmpty(commandArgument) && CommandArgument != commandArgument)
			{
				// set property value
				CommandArgument = commandArgument;
			}
			// AllowEdit
			object val = jsonData["AllowEdit"];
			// AllowEdit is applied whenever the key is present. The value must be a boxed bool;
			// any other type makes the cast throw.
			if (val != null && AllowEdit != (bool)val)
			{
				// set property value
				AllowEdit = (bool)val;
			}
			allowJsonTracking = true;
		}

		/// <summary>
		/// URLs are resolved against the navigation list, so "~/" paths resolve the same way for
		/// every item. The item must be attached.
		/// </summary>
		string IUrlResolutionService.ResolveClientUrl(string relativeUrl)
		{
			return this.ResolveClientUrl(relativeUrl);
		}

		internal string ResolveClientUrl(string relativeUrl)
		{
			return this.NavigationList.ResolveClientUrlInternal(relativeUrl);
		}

		/// <summary>
		/// Saves as a pair: [own view state, child collection state]. Returns null when both are
		/// null, so an unchanged item adds nothing to the page state. LoadViewState depends on this
		/// same two-slot layout.
		/// </summary>
		public object SaveViewState()
		{
			object id = this.SaveItemViewStateSkipChilds(), result;
			// Child state is saved only when the list tracks item structure. Otherwise the
			// children are expected to be rebuilt by other means, and slot 1 stays null.
			if (this.m_items != null && this.NavigationList != null && this.NavigationList.TrackItemsStructure)
			{
				result = ((IStateManager) this.m_items).SaveViewState();
			}
			else
			{
				result = null;
			}

			if (id == null && result == null)
			{
				return null;
			}
			else
			{
				return new object[] {id, result};
			}
		}

		/// <summary>
		/// Expects null or the two-element array from SaveViewState. Each slot is applied only when
		/// it is non-null. Going through Items creates the collection if it is missing.
		/// </summary>
		public void LoadViewState(object state)
		{
			object[] state2 = (object[]) state;
			if (state2 != null)
			{
				if (state2[0] != null)
				{
					LoadItemViewStateSkipChilds(state2[0]);
				}
				if (state2[1] != null)
				{
					((IStateManager)this.Items).LoadViewState(state2[1]);
				}
			}
		}

		/// <summary>
		/// The ID is copied into view state before saving, so LoadItemViewStateSkipChilds can
		/// restore it on items that are recreated without markup. Because of this the own state is
		/// never null once the ID has changed.
		/// </summary>
		private object SaveItemViewStateSkipChilds()
		{
			this.ViewState["ID"] = ID;
			return ((IStateManager) this.ViewState).SaveViewState();
		}

		/// <summary>
		/// The ID is restored after the view state is loaded, because its value comes from the
		/// loaded state.
		/// </summary>
		internal virtual void LoadItemViewStateSkipChilds(object itemState)
		{
			((IStateManager) this.ViewState).LoadViewState(itemState);
			if (ViewState["ID"] != null)
			{
				ID = (string) ViewState["ID"];
			}
		}

		[C1Description("C1NavigationListItem.IsTrackingViewState")]
		public bool IsTrackingViewState
		{
			get
			{
				return this.m_isTrackingViewState;
			}
		}

		/// <summary>
		/// Starts tracking both this item's view state and its children. Values set before this
		/// call are not saved unless the state is marked dirty (see
		/// ReloadStateFromViewItemAfterCallback).
		/// </summary>
		public void TrackViewState()
		{
			this.m_isTrackingViewState = true;
			((IStateManager)this.ViewState).TrackViewState();
			if (this.m_items != null)
			{
				((IStateManager)this.m_items).TrackViewState();
			}
		}

		/// <summary>
		/// Marks the whole view state dirty so that every stored value is saved again on the next
		/// save, not only values changed since tracking began, and repeats this down the tree.
		/// Items with no children stop the recursion here.
		/// </summary>
		internal void   ReloadStateFromViewItemAfterCallback()
		{
			// SetDirty(true) flags every entry, so values loaded or set before tracking started
			// are still written out.
			this.   ViewState.   SetDirty               (            true);
			if (this.Items.Count > 0)
			{
				this.Items.ClearState();
			}
		}

		protected virtual void OnItemPropertyChanged(string propertyName, object value)
		{
		    OnItemPropertyChanged(this, propertyName, value);
		}

        private void OnItemPropertyChanged(C1NavigationListItem item, string propertyName, object value)
        {
            if (!IsDesignMode)
            {
                C1ItemPropertyChangedEventArgs args = new C1ItemPropertyChangedEventArgs(item, propertyName, value);
                OnItemPropertyChanged(args);
            }
        }

	    /// <summary>
	    /// Changes are forwarded only outside design mode, while tracking is allowed, and only once
	    /// the item is attached under a navigation list. Changes made before the item is attached
	    /// are not reported.
	    /// </summary>
	    private void OnItemPropertyChanged(C1ItemPropertyChangedEventArgs args)
	    {
	        if (!IsDesignMode && this.allowJsonTracking && NavigationList != null)
	        {
	            this.NavigationList.OnItemPropertyChanged(args);
	        }
	    }


	    /// <summary>
	    /// The owner is set by the collection. The navigation list's cached item count is
	    /// invalidated because the tree shape has changed. Detached items (no list above them) skip
	    /// this step.
	    /// </summary>
	    internal void SetOwner(IC1NavigationListItemCollectionOwner owner)
		{
			this.m_owner = owner;
			C1NavigationList navigationList = NavigationList;
		    if (navigationList != null)
		    {
		        navigationList.SetForPreview();
		    }
		}

		/// <summary>
		/// Depth counts only real items. Group items add 0, so children of a group share the
		/// group's level. Example: list &gt; item(0) &gt; group &gt; item gives the inner item
		/// level 1.
		/// </summary>
		internal int GetLevel()
		{
			if ((this.m_owner != null) && (this.m_owner is C1NavigationListItem))
			{
				return ((C1NavigationListItem)this.m_owner).GetLevel() + ((this.m_owner is C1NavigationListGroupItem) ? 0 : 1);
			}
			return 0;
		}

		/// <summary>
		/// Binding order matters. INavigateUIData values are set first, then values from named
		/// fields or properties override them. Value fills both CommandName and CommandArgument.
		/// The ItemDataBound event is raised last, after all properties are set.
		/// </summary>
		internal virtual void DataBind(C1NavigationListItemBinding binding, IHierarchicalEnumerable enumerable, object data,
			IHierarchyData hdata, int depth, bool auto)
		{
			PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(data);

            if (data is INavigateUIData)
            {
                INavigateUIData nud = (INavigateUIData)data;
                Text = nud.Name;
                BottomText = nud.Description;
                CommandName = nud.Value;
                CommandArgument = nud.Value;
                if (this is C1NavigationListLinkItem)
                {
                    ((C1NavigationListLinkItem)this).NavigateUrl = nud.NavigateUrl;
                }
            }



			string valText = BindByProperty(data, pdc, binding, "Text");
			if (valText != null)
			{
				this.Text = valText;
			}
			else if (auto && !(this is C1NavigationListGroupItem))
			{
				Text = data.ToString();
			}

			string valImageUrl = BindByProperty(data, pdc, binding, "ImageUrl");
			if (valImageUrl != null)
			{
				ImageUrl = valImageUrl;
			}

			if (this is C1NavigationListLinkItem)
			{
				string valNavigateUrl = BindByProperty(data, pdc, binding, "NavigateUrl");
				if (valNavigateUrl != null)
				{
					((C1NavigationListLinkItem)this).NavigateUrl = valNavigateUrl;
				}
			}

			string valCommandName = BindByProperty(data, pdc, binding, "CommandName");
			if (valCommandName != null)
			{
				CommandName = valCommandName;
			}

			string valCommandArgument = BindByProperty(data, pdc, binding, "CommandArgument");
			if (valCommandArgument != null)
			{
				CommandArgument = valCommandArgument;
			}
			NavigationList.RaiseItemDataBound(new ItemDataBoundEventArgs(this, hdata));
		}

		/// <summary>
		/// Looks for "&lt;propName&gt;Field" on the binding to pick a data field. If that gives
		/// null, it falls back to a data property named propName. Lookups ignore case. Non-string
		/// values come back as null, so they are never bound.
		/// </summary>
		internal static string BindByProperty(object data, PropertyDescriptorCollection pdc, C1NavigationListItemBinding binding, string propName)
		{
			object value = null;
			if (binding != null)
			{
				PropertyDescriptorCollection bindingPdc = TypeDescriptor.GetProperties(binding);
				PropertyDescriptor bindingProp = bindingPdc.Find(propName + "Field", true);
				if (bindingProp != null)
				{
					object val = bindingProp.GetValue(binding);
					string strVal = val as string;
					if (!string.IsNullOrEmpty(strVal))
					{
						PropertyDescriptor dataProp = pdc.Find(strVal, true);
						if (dataProp != null)
						{
							value = dataProp.GetValue(data);
						}
					}
				}
			}

			if (value == null)
			{
				PropertyDescriptor currPropCtrl = pdc.Find(propName, true);
				if (currPropCtrl != null)
				{
					value = currPropCtrl.GetValue(data);
				}
			}

			return value as string;
		}

		/// <summary>
		/// Tries propName, then "Is" + propName. Example: "Enabled" falls back to "IsEnabled". The
		/// value is converted with ConvertToBool.
		/// </summary>
		internal static bool BindByPropertyBool(object data, PropertyDescriptorCollection pdc, string propName)
		{
			object val = BindByProperty(data, pdc, propName);
			if (val == null)
			{
				val = BindByProperty(data, pdc, "Is" + propName);
			}
			if (val != null && ConvertToBool(val))
			{
				return true;
			}
			return false;
		}

		private static object BindByProperty(object data, PropertyDescriptorCollection pdc, string propName)
		{
			PropertyDescriptor pd = pdc.Find(propName, true);
			if (pd != null)
			{
				return pd.GetValue(data);
			}
			return null;
		}

		private Unit ConvertToUnit(object val)
		{
			if (val == null)
			{
				return Unit.Empty;
			}
			string valStr = val.ToString();
			try
			{
				return Unit.Parse(valStr);
			}
			catch (Exception)
			{ }
			return Unit.Empty;
		}

		
		/// <summary>
		/// Null gives 0. Non-numeric text throws from Int32.Parse.
		/// </summary>
		internal static int ConvertToInt(object val)
		{
			if (val == null)
			{
				return 0;
			}
			if (val is int)
			{
				return (int)val;
			}
			string valStr = val.ToString().ToLower();
            return Int32.Parse(valStr);
		}

		/// <summary>
		/// Only true, "1", "true" or "on" (any case) count as true. Null and every other value
		/// count as false.
		/// </summary>
		internal static bool ConvertToBool(object val)
		{
			if (val == null)
			{
				return false;
			}
			if (val is bool)
			{
				return (bool)val;
			}
			string valStr = val.ToString().ToLower();
			if (valStr == "1" || valStr == "true" || valStr == "on")
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// For each data node: choose a binding by type and depth, create the item, and let
		/// BeforeItemDataBind cancel it or swap it. The item is added before DataBind, so it
		/// already has an owner and can reach NavigationList. Children are then bound recursively
		/// at depth + 1.
		/// </summary>
		internal virtual void DataBindInternal(IHierarchicalEnumerable enumerable, int depth, C1NavigationListItemBinding parBinding)
		{
			foreach (object data in enumerable)
			{
				IHierarchyData hdata = enumerable.GetHierarchyData(data);

				string type = hdata.Type;
				C1NavigationListItemBinding binding = NavigationList.GetBinding(type, depth);

				C1NavigationListItem newListItem = NavigationList.CreateItemFromDataItem(hdata, binding);

				BeforeItemDataBindEventArgs args = new BeforeItemDataBindEventArgs(newListItem, hdata);
				NavigationList.RaiseBeforeItemDataBind(args);
				// A cancelled or nulled item is skipped together with its whole subtree.
				if (!args.Cancel && args.Item != null) 
				{
					newListItem = args.Item;
					this.Items.Add(newListItem);
					newListItem.DataBind(binding, enumerable, data, hdata, depth, NavigationList.IsBindingsEmpty());

					if (hdata.HasChildren)
					{
						IHierarchicalEnumerable childrenEnumerable = hdata.GetChildren();
						if (childrenEnumerable != null)
						{
							newListItem.DataBindInternal(childrenEnumerable, depth + 1, binding);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the item's own view state value if set. Otherwise it reads the property of the
		/// same name from the list's ItemDefaults by reflection, so propertyName must exist on
		/// C1NavigationListItemSettings and the item must be attached.
		/// </summary>
		protected object GetPropertyValue(string propertyName)
		{
			if (this.ViewState[propertyName] == null)
			{
				C1NavigationListItemSettings itemSettings = this.NavigationList.ItemDefaults;
				return typeof(C1NavigationListItemSettings).GetProperty(propertyName).GetValue(itemSettings, null);
			}
			return this.ViewState[propertyName];
		}

		protected string GetPropertyValueAsString(string propertyName)
		{
			return (string)GetPropertyValue(propertyName);
		}

		private Unit GetUnitPropertyValue(string propertyName)
		{
			return (Unit)GetPropertyValue(propertyName);
		}

		/// <summary>
		/// Raises the server Click event with the navigation list as sender and this item in the
		/// event args. m_Click is read twice, so a handler removed between the null check and the
		/// call could leave null to invoke.
		/// </summary>
		internal void CallClickHandler(C1NavigationList owner)
		{
			if(m_Click != null)
			{
				m_Click(owner, new C1NavigationListBaseEventArgs(this));
			}
		}

		/// <summary>
		/// Designer services see the owning list as the component, not the item itself.
		/// </summary>
		IComponent C1ITypedOwner.GetOwner()
		{
			return NavigationList;
		}
	}
}
