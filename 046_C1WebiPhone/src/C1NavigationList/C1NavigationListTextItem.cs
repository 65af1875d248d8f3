using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Drawing.Design;

namespace C1.Web.iPhone.C1NavigationList
{
	/// <summary>
	/// Represents an item in the C1NavigationList which displays text only.
	/// </summary>
	[ToolboxItem(false)]
	[DefaultProperty("Text")]
	public class C1NavigationListTextItem : C1NavigationListItem
	{
		/// <summary>
		/// This property is not applicable to C1NavigationListTextItem.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override string DetailText
		{
			// Kept only to hide the member from designers and IntelliSense; reads and writes still
			// reach the base value.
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
		/// This property is not applicable to C1NavigationListTextItem.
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
		/// This property is not applicable to C1NavigationListTextItem.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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

		/// <summary>
		/// This property is not applicable to C1NavigationListTextItem.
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
		/// This property is not applicable to C1NavigationListTextItem.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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

		/// <summary>
		/// This property is not applicable to C1NavigationListTextItem.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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

		/// <summary>
		/// This property is not applicable to C1NavigationListTextItem.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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

		/// <summary>
		/// This property is not applicable to C1NavigationListTextItem.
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
		/// This property is not applicable to C1NavigationListTextItem.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override C1NavigationListItemCollection Items
		{
			// Hidden from designers and not serialized, but still returns the base collection.
			get
			{
				return base.Items;
			}
		}

		/// <summary>
		/// This property is not applicable to C1NavigationListTextItem.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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

		/// <summary>
		/// This property is not applicable to C1NavigationListTextItem.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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

		/// <summary>
		/// This property is not applicable to C1NavigationListTextItem.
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
		/// This property is not applicable to C1NavigationListTextItem.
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
		/// This property is not applicable to C1NavigationListTextItem.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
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
		/// This property is not applicable to C1NavigationListTextItem.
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
		/// This property is not applicable to C1NavigationListTextItem.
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

		/// <summary>
		/// This property is not applicable to C1NavigationListTextItem.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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

		/// <summary>
		/// This property is not applicable to C1NavigationListTextItem.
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
		/// Creates an item with no text; the text can be set afterwards.
		/// </summary>
		public C1NavigationListTextItem()
			:base()
		{
		}

		/// <summary>
		/// Passes the text straight to the base item constructor.
		/// </summary>
		public C1NavigationListTextItem(string text)
			:base(text)
		{
		}

		/// <summary>
		/// Produces the base classes followed by "C1TextItem", which styles the item as text only.
		/// </summary>
		protected override string DetermineListItemCssClasses()
		{
			string cssClass = base.DetermineListItemCssClasses();
			// Adds a separator only when the base class returned classes, so an empty base gives
			// just "C1TextItem".
			if (cssClass != "")
				cssClass += " ";
			cssClass += "C1TextItem";
			return cssClass;
		}
	}
}
