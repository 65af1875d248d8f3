using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using C1.Web.iPhone.C1Slider;
using C1.Web.iPhone.C1ViewPort;

namespace C1.Web.iPhone.C1NavigationList
{
	/// <summary>
	/// Defines a C1NavigationListSliderItem for use within a C1NavigationList.
	/// </summary>
	[ToolboxItem(false)]
	[DefaultProperty(nameof(Text))]
	public class C1NavigationListSliderItem : C1NavigationListItem
	{
		private C1.Web.iPhone.C1Slider.C1Slider sliderControl;

		#region Public Properties

		/// <summary>
		/// The Slider, which is located in the text container.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[NotifyParentProperty(true)]
		[PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[Browsable(true)]
		[EditorBrowsable(EditorBrowsableState.Always)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Json(true)]
		public C1.Web.iPhone.C1Slider.C1Slider Slider
		{
			get
			{
				// Created lazily on first access, so the designer, the renderer and client data
				// all share one slider instance per item.
				if (sliderControl == null)
				{
					sliderControl = new C1.Web.iPhone.C1Slider.C1Slider();
					// A fixed ID keeps the slider's client ID stable across postbacks; each item
					// is its own naming scope only if the base class makes it one.
					sliderControl.ID = "SliderControl";
					// In design mode the slider keeps its own width; at run time it fills the text
					// container.
					if (IsDesignMode == false)
					{
						sliderControl.Width = new Unit(100.0, UnitType.Percentage);
					}
				}
				return sliderControl;
			}
		}

		#region Properties - Unsupported for now

		/// <summary>
		/// Sets the text of a list item's detail container.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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
		/// The size of the image in the detail container.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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

		/// <summary>
		/// The padding of the image in the detail container on the right.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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
		/// The padding of the image in the detail container on the top.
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
		/// The width of the image in the detail container.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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
		/// The visibility of the image in the detail container.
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
		/// Gets or sets the URL of the image to draw in the image text container.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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
		/// Sets if a list item can be removed or moved using the edit button.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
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
		/// Nested items are not supported on slider items
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override C1NavigationListItemCollection Items
		{
			get
			{
				return base.Items;
			}
		}

		/// <summary>
		/// Hidden in the designer and in markup persistence because a slider item opens no nested
		/// view port.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override C1NavigationBarType ViewPortNavigationBarType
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
		/// Hidden for the same reason as ViewPortNavigationBarType.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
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
		/// Image height on the list
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override Unit ImageHeight
		{
			get
			{
				return base.ImageHeight;
			}
			set
			{
				base.ImageHeight = value;
			}
		}

		/// <summary>
		/// Image width on the list
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override Unit ImageWidth
		{
			get
			{
				return base.ImageWidth;
			}
			set
			{
				base.ImageWidth = value;
			}
		}

		/// <summary>
		/// Set the image padding to the left of the image (Units: pixels).
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Unit ImagePaddingLeft
		{
			get
			{
				return base.ImagePaddingLeft;
			}
			set
			{
				base.ImagePaddingLeft = value;
			}
		}

		/// <summary>
		/// Set the image padding to the top of the image (Units: pixels).
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override Unit ImagePaddingTop
		{
			get
			{
				return base.ImagePaddingTop;
			}
			set
			{
				base.ImagePaddingTop = value;
			}
		}

		/// <summary>
		/// Gets or sets the URL of the image to draw in the image container.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override string ImageUrl
		{
			get
			{
				return base.ImageUrl;
			}
			set
			{
				base.ImageUrl = value;
			}
		}

		#endregion

		#endregion

		#region Overrides

		/// <summary>
		/// Creates the child controls and adds the slider.
		/// </summary>
		protected override void CreateChildControls()
		{
			base.CreateChildControls();
			// Contains guards against adding the slider twice if CreateChildControls runs again
			// after the control tree is rebuilt.
			if (!this.Controls.Contains(Slider))
			{
				this.Controls.Add(Slider);
			}
		}


		/// <summary>
		/// Renders the opening tag of the item.
		/// </summary>
		public override void RenderBeginTag(HtmlTextWriter writer)
		{
			base.RenderBeginTag(writer);
		}

		/// <summary>
		/// Rendering the container on the right side of the item.
		/// </summary>
		/// <param name="writer">The HtmlTextWriter in which to perform rendering.</param>
		protected override void RenderTextContainer(HtmlTextWriter writer)
		{
			// Child controls must exist before the slider renders, and the visual style is copied
			// from the list on every render so a style change made after creation is still picked
			// up.
			EnsureChildControls();
			UpdateControlConfiguration();
			Slider.RenderControl(writer);
		}

		/// <summary>
		/// Render children
		/// </summary>
		/// <param name="writer">The HtmlTextWriter writer.</param>
		protected override void RenderChildren(HtmlTextWriter writer)
		{
			//no children to render
		}

		private void UpdateControlConfiguration()
		{
			// NavigationList must be set by the time the item renders; the slider takes its look
			// from the parent list, not from its own settings.
			Slider.VisualStyle = NavigationList.VisualStyle;
		}

		/// <summary>
		/// Gets the cssclass of list item.
		/// </summary>
		/// <returns>The CSS classes of the list item.</returns>
		protected override string DetermineListItemCssClasses()
		{
			string listItemClass = base.DetermineListItemCssClasses();
			// The separator is added only when the base returned classes, so the result is either
			// "C1SliderItem" or, for example, "Selected C1SliderItem", never with a leading space.
			if (listItemClass != "")
			{
				listItemClass += " ";
			}
			listItemClass += "C1SliderItem";

			return listItemClass;
		}

		/// <summary>
		/// Loads data from the client.
		/// </summary>
		/// <param name="jsonData">Hash table of data deserialized from JSON.</param>		
		internal override void LoadPropertiesFromClientData(System.Collections.Hashtable jsonData)
		{
			base.LoadPropertiesFromClientData(jsonData);
		}

		#endregion

	}
}
