using System;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Web.UI;
using System.Drawing.Design;

namespace C1.Web.iPhone.C1NavigationList
{
    /// <summary>
    /// Class describes default settings for child items.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class C1NavigationListItemSettings : C1BaseStateManager
	{
		/// <summary>
		/// Owner navigation list passed in at construction; it is stored here but not read anywhere
		/// in this class.
		/// </summary>
		private C1NavigationList _owner;

		/// <summary>
		/// Constructor for C1NavigationListItemSettings
		/// </summary>
		/// <param name="owner">owner</param>
		internal C1NavigationListItemSettings(C1NavigationList owner)
		{
			_owner = owner;
			// Tracking starts in the constructor, so every value set after creation goes into view
			// state and round-trips with the page, not only values set after the page's own
			// tracking begins.
			TrackViewState();
		}

		#region properties

		/// <summary>
		/// Gets or sets the height of the item.
		/// </summary>
		[
		NotifyParentProperty(true), 
		C1Description("C1NavigationListItemSettings.Height"),
		C1Category("Category.Layout"),
		DefaultValue(typeof(Unit), ""),
		Json(true, true, ""),
		LayoutAttribute(LayoutType.Appearance),
		RefreshProperties(RefreshProperties.All)
		]
		public virtual Unit Height 
		{
			get 
			{ 
				// A missing view state entry means "never set", so the getter falls back to
				// Unit.Empty, which matches the DefaultValue attribute and keeps the designer from
				// persisting it.
				if (ViewState["Height"] != null)
					return (Unit)ViewState["Height"];
				else
					return Unit.Empty; 
			}
			set 
			{
				// Empty is allowed even though its Value is zero or unset; only an explicitly
				// negative size is rejected, so "-5px" throws while "" and "0px" are accepted.
				if (!value.IsEmpty && value.Value < 0)
				{
					// The exception carries a localized format string filled with the property
					// name, so the message names which property was given the bad value.
					throw new HttpException(string.Format(C1Localizer.GetString("Format_NegativeValuesForThePropertyAreNotAllowed"), "Height"));
				}
				ViewState["Height"] = value; 
			}
		}

		/// <summary>
		/// Gets or sets the url of the image.
		/// </summary>
		[
		NotifyParentProperty(true), 
		C1Description("C1NavigationListItemSettings.ImageUrl"),
		C1Category("Category.Appearance"),
		DefaultValue(""),
		UrlPropertyAttribute(),
		EditorAttribute(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(UITypeEditor)),
		LayoutAttribute(LayoutType.Appearance),
		RefreshProperties(RefreshProperties.All),
		Json(true, true, "")
		]
		public string ImageUrl
		{
			get
			{
				// Returns an empty string rather than null when unset, so callers can concatenate
				// or compare without a null check.
				if (ViewState["ImageUrl"] != null)
					return (string)ViewState["ImageUrl"];
				else
					return "";
			}
			set 
			{
				ViewState["ImageUrl"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the position of item image.
		/// </summary>
		[
		NotifyParentProperty(true), 
		C1Description("C1NavigationListItemSettings.ImagePosition"),
		C1Category("Category.Appearance"),
		DefaultValue(ImagePosition.Auto),
		Json(true, true, ImagePosition.Auto),
		LayoutAttribute(LayoutType.Appearance),
		RefreshProperties(RefreshProperties.All)
		]
		public ImagePosition ImagePosition
		{
			get
			{
				if (ViewState["ImagePosition"] != null)
					return (ImagePosition)ViewState["ImagePosition"];
				else
					return ImagePosition.Auto;
			}
			// Storing the value unconditionally also stores Auto explicitly, which then counts as
			// set in view state even though it equals the default.
			set { ViewState["ImagePosition"] = value; }
		}

		/// <summary>
		/// Gets or sets the top padding of item image.
		/// </summary>
		[
		NotifyParentProperty(true), 
		C1Description("C1NavigationListItemSettings.ImagePaddingTop"),
		DefaultValue(typeof(Unit), ""),
		Json(true, true, ""),
		LayoutAttribute(LayoutType.Appearance),
		RefreshProperties(RefreshProperties.All)
		]
		public virtual Unit ImagePaddingTop 
		{
			get 
			{ 
				if (ViewState["ImagePaddingTop"] != null)
					return (Unit)ViewState["ImagePaddingTop"];
				else
					return Unit.Empty; 
			}
			set 
			{ 
				// Padding values are stored as given; unlike the size properties, negative values
				// are not rejected here.
				ViewState["ImagePaddingTop"] = value; 
			}
		}

		/// <summary>
		/// Gets or sets the left padding of item image.
		/// </summary>
		[
		NotifyParentProperty(true), 
		C1Description("C1NavigationListItemSettings.ImagePaddingLeft"),
		DefaultValue(typeof(Unit), ""),
		Json(true, true, ""),
		LayoutAttribute(LayoutType.Appearance),
		RefreshProperties(RefreshProperties.All)
		]
		public virtual Unit ImagePaddingLeft 
		{
			get 
			{ 
				if (ViewState["ImagePaddingLeft"] != null)
					return (Unit)ViewState["ImagePaddingLeft"];
				else
					return Unit.Empty; 
			}
			set 
			{ 
				ViewState["ImagePaddingLeft"] = value; 
			}
		}
		
		/// <summary>
		/// Gets or sets the width of the item image.
		/// </summary>
		[
		NotifyParentProperty(true), 
		C1Description("C1NavigationListItemSettings.ImageWidth"),
		DefaultValue(typeof(Unit), ""),
		Json(true, true, ""),
		LayoutAttribute(LayoutType.Appearance),
		RefreshProperties(RefreshProperties.All)
		]
		public virtual Unit ImageWidth 
		{
			get 
			{ 
				if (ViewState["ImageWidth"] != null)
					return (Unit)ViewState["ImageWidth"];
				else
					return Unit.Empty; 
			}
			set 
			{
				// Same rule as Height: a negative explicit width throws, while an empty unit means
				// "not set".
				if (!value.IsEmpty && value.Value < 0)
				{
					throw new HttpException(string.Format(C1Localizer.GetString("Format_NegativeValuesForThePropertyAreNotAllowed"), "ImageWidth"));
				}
				ViewState["ImageWidth"] = value; 
			}
		}

		/// <summary>
		/// Gets or sets the height of the item image.
		/// </summary>
		[
		NotifyParentProperty(true), 
		C1Description("C1NavigationListItemSettings.ImageHeight"),
		DefaultValue(typeof(Unit), ""),
		Json(true, true, ""),
		LayoutAttribute(LayoutType.Appearance),
		RefreshProperties(RefreshProperties.All)
		]
		public virtual Unit ImageHeight 
		{
			get 
			{ 
				if (ViewState["ImageHeight"] != null)
					return (Unit)ViewState["ImageHeight"];
				else
					return Unit.Empty; 
			}
			set
			{
				// Same rule as Height: a negative explicit height throws, while an empty unit
				// means "not set".
				if (!value.IsEmpty && value.Value < 0)
				{
					throw new HttpException(string.Format(C1Localizer.GetString("Format_NegativeValuesForThePropertyAreNotAllowed"), "ImageHeight"));
				}
				ViewState["ImageHeight"] = value; 
			}
		}
		
		/// <summary>
		/// Gets or sets the Url of image that would be used as arrow image for the DetailLink .
		/// </summary>
		[
		NotifyParentProperty(true), 
		C1Description("C1NavigationListItemSettings.DetailImageUrl"),
		DefaultValue("res:detail_arrow.png"), 
		C1Category("Category.Appearance"), 
		UrlPropertyAttribute(),
		EditorAttribute(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(UITypeEditor)),
		LayoutAttribute(LayoutType.Appearance),
		RefreshProperties(RefreshProperties.All),
		Json(true, true, "")
		]
		public string DetailImageUrl
		{
			get
			{
				// The "res:" fallback must stay identical to the DefaultValue attribute above; if
				// they differ, the designer persists the real default as if it had been changed.
				if (ViewState["DetailImageUrl"] != null)
					return (string)ViewState["DetailImageUrl"];
				else
					return "res:detail_arrow.png";
			}
			set 
			{
				ViewState["DetailImageUrl"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the Url of image that would be used as active state for the detail image.
		/// </summary>
		[
		NotifyParentProperty(true),
		C1Description("C1NavigationListItemSettings.DetailActiveImageUrl"),
		DefaultValue("res:detail_arrow_active.png"),
		C1Category("Category.Appearance"),
		UrlPropertyAttribute(),
		EditorAttribute(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(UITypeEditor)),
		LayoutAttribute(LayoutType.Appearance),
		RefreshProperties(RefreshProperties.All),
		Json(true, true, "")
		]
		public string DetailActiveImageUrl
		{
			get
			{
				// The "res:" fallback must stay identical to the DefaultValue attribute above, for
				// the same reason as DetailImageUrl.
				if (ViewState["DetailActiveImageUrl"] != null)
					return (string)ViewState["DetailActiveImageUrl"];
				else
					return "res:detail_arrow_active.png";
			}
			set
			{
				ViewState["DetailActiveImageUrl"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the url of the spinner image.
		/// </summary>
		[
		NotifyParentProperty(true), 
		C1Description("C1NavigationListItemSettings.DetailSpinnerImageUrl"),
		DefaultValue("res:detail_spinner.png"),
		C1Category("Category.Appearance"),
		UrlPropertyAttribute(),
		EditorAttribute(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(UITypeEditor)),
		LayoutAttribute(LayoutType.Appearance),
		RefreshProperties(RefreshProperties.All),
		Json(true, true, "")
		]
		public string DetailSpinnerImageUrl
		{
			get
			{
				// The "res:" fallback must stay identical to the DefaultValue attribute above, for
				// the same reason as DetailImageUrl.
				if (ViewState["DetailSpinnerImageUrl"] != null)
					return (string)ViewState["DetailSpinnerImageUrl"];
				else
					return "res:detail_spinner.png";
			}
			set
			{
				ViewState["DetailSpinnerImageUrl"] = value;
			}
		}

		/// <summary>
		/// Gets or sets whether the detail (arrow) image is always shown for items that have any kind of onclick (link, ajax postback...), only when mouseover, or never.
		/// </summary>
		[
		NotifyParentProperty(true), 
		C1Description("C1NavigationListItemSettings.DetailImageVisibility"),
		DefaultValue(DetailImageVisibility.Auto),
		C1Category("Category.Behavior"),
		Json(true, true, DetailImageVisibility.Auto),
		LayoutAttribute(LayoutType.Behavior),
		RefreshProperties(RefreshProperties.All)
		]
		public DetailImageVisibility DetailImageVisibility
		{
			get
			{
				// When unset this falls back to Auto, which must match both the DefaultValue and
				// Json default arguments.
				if (ViewState["DetailImageVisibility"] != null)
					return (DetailImageVisibility)ViewState["DetailImageVisibility"];
				else
					return DetailImageVisibility.Auto;
			}
			set
			{
				ViewState["DetailImageVisibility"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the top padding of item's detail image.
		/// </summary>
		[
		NotifyParentProperty(true), 
		C1Description("C1NavigationListItemSettings.DetailImagePaddingTop"),
		DefaultValue(typeof(Unit), ""),
		Json(true, true, ""),
		LayoutAttribute(LayoutType.Appearance),
		RefreshProperties(RefreshProperties.All)
		]
		public virtual Unit DetailImagePaddingTop 
		{
			get 
			{ 
				if (ViewState["DetailImagePaddingTop"] != null)
					return (Unit)ViewState["DetailImagePaddingTop"];
				else
					return Unit.Empty; 
			}
			set 
			{ 
				ViewState["DetailImagePaddingTop"] = value; 
			}
		}

		/// <summary>
		/// Gets or sets the right padding of item's detail image.
		/// </summary>
		[
		NotifyParentProperty(true), 
		C1Description("C1NavigationListItemSettings.DetailImagePaddingRight"),
		DefaultValue(typeof(Unit), ""),
		Json(true, true, ""),
		LayoutAttribute(LayoutType.Appearance),
		RefreshProperties(RefreshProperties.All)
		]
		public virtual Unit DetailImagePaddingRight 
		{
			get 
			{ 
				if (ViewState["DetailImagePaddingRight"] != null)
					return (Unit)ViewState["DetailImagePaddingRight"];
				else
					return Unit.Empty; 
			}
			set 
			{ 
				ViewState["DetailImagePaddingRight"] = value; 
			}
		}

		/// <summary>
		/// Gets or sets the width of the item's detail image.
		/// </summary>
		[
		NotifyParentProperty(true), 
		C1Description("C1NavigationListItemSettings.DetailImageWidth"),
		DefaultValue(typeof(Unit), ""),
		Json(true, true, ""),
		LayoutAttribute(LayoutType.Appearance),
		RefreshProperties(RefreshProperties.All)
		]
		public virtual Unit DetailImageWidth 
		{
			get 
			{ 
				if (ViewState["DetailImageWidth"] != null)
					return (Unit)ViewState["DetailImageWidth"];
				else
					return Unit.Empty; 
			}
			set
			{
				// Unlike ImageWidth and ImageHeight, detail image sizes accept negative values
				// without a check.
				ViewState["DetailImageWidth"] = value; 
			}
		}

		/// <summary>
		/// Gets or sets the height of the item's detail image.
		/// </summary>
		[
		NotifyParentProperty(true), 
		C1Description("C1NavigationListItemSettings.DetailImageHeight"),
		DefaultValue(typeof(Unit), ""),
		Json(true, true, ""),
		LayoutAttribute(LayoutType.Appearance),
		RefreshProperties(RefreshProperties.All)
		]
		public virtual Unit DetailImageHeight 
		{
			get 
			{ 
				if (ViewState["DetailImageHeight"] != null)
					return (Unit)ViewState["DetailImageHeight"];
				else
					return Unit.Empty; 
			}
			set
			{
				ViewState["DetailImageHeight"] = value; 
			}
		}
		#endregion properties		
    }
}
