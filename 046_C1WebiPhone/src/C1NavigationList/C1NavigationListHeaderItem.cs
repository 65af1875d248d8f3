namespace C1.Web.iPhone.C1NavigationList
{
	using System.ComponentModel;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	/// <summary>
	/// Represents the header item of a <see cref="C1NavigationList"/>
	/// </summary>
	[ToolboxItem(false)]
	[DefaultProperty("Text")]
	public class C1NavigationListHeaderItem : C1NavigationListItem
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="C1NavigationListHeaderItem">C1NavigationListHeaderItem</see>
		/// class.
		/// </summary>
		public C1NavigationListHeaderItem()
			: base()
		{
		}


		/// <summary>
		/// Header items hide detail text, detail images, editing and child items. Each override
		/// below only forwards to the base class and exists to change designer and editor
		/// visibility.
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
		/// Gets or sets the height of the image displayed at the right of the 
		/// C1NavigationListItem.
		/// </summary>
		/// <value>Gets or set the height of the image displayed at the right of the 
		/// C1NavigationListItem</value>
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
		/// Gets or sets the Right padding (in pixels) of the image displayed at the right of the 
		/// C1NavigationListItem.
		/// </summary>
		/// <value>Gets or set the Right padding (in pixels) of the image displayed at the right of the 
		/// C1NavigationListItem</value>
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
		/// Gets or sets the Top padding (in pixels) of the image displayed at the right of the 
		/// C1NavigationListItem.
		/// </summary>
		/// <value>Gets or set the Top padding (in pixels) of the image displayed at the right of the 
		/// C1NavigationListItem</value>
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
		/// Gets or sets the width of the image displayed at the right of the 
		/// C1NavigationListItem.
		/// </summary>
		/// <value>Gets or set the width of the image displayed at the right of the 
		/// C1NavigationListItem</value>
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
		/// Gets or sets when the image URL specified by the DetailImageUrl property value.
		/// </summary>
		/// <value>one of the DetailImageVisibility values that specifies
		/// when the image is to be displayed at the right of the 
		/// C1NavigationListItem.</value>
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
		/// Gets or sets the URL of the image to display at the right of the 
		/// C1NavigationListItem. The URL is relative to the application.
		/// </summary>
		/// <value>Gets or set the URL of the image displayed at the right of the 
		/// C1NavigationListItem</value>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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
		/// Hidden for header items; the value is still stored and read by the base class.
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
		/// The collection is hidden from the designer but still returned, so code can still reach
		/// it.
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
		/// Gets or sets the NavigationType of C1NavigationBar.
		/// </summary>
		/// <value>
		/// Gets or sets the NavigationType of C1NavigationBar. Set to NavigationBar.None to disable post back. Set to C1NavigationBarType.Button to navigator to alowed pages on C1ViewPort by navigation stack.
		/// Set to C1NavigationBarType.Tab to navigator on C1ViewPort by TabPage.
		/// </value>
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
		/// Gets or sets the text of title for second page when navigating on a viewport.
		/// </summary>
		/// <value>
		/// Gets or sets the text of title for second page when navigating on a viewport.
		/// you can also specfify the title of back button by placing text after "|" character,for an example "TitleHeading|BackButtonHeading".)
		/// </value>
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
		/// Creates a string containing all css classes concatenated with spaces.
		/// </summary>
		/// <returns></returns>
		protected override string DetermineListItemCssClasses()
		{
			string result = base.DetermineListItemCssClasses();

			// A space is added only when the base produced classes, giving for example
			// "C1HeaderItem" alone or "C1ListItem C1HeaderItem".
			if (result != "")
				result += " ";

			result += "C1HeaderItem";

			return result;
		}
	}
}
