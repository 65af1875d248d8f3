namespace C1.Web.iPhone.C1NavigationList
{
	using System;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;
	using System.Drawing.Design;
	using System.Drawing.Drawing2D;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.ComponentModel.Design.Serialization;
	using System.Windows.Forms.Design;
	using System.Windows.Forms;

	/// <summary>
	///     Used to customize default settings of <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListItem"/> objects.
	/// </summary>
	/// <remarks>
	///     You can use the <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListItemSettings"/> object to customize default settings of  <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListItem"/> objects in current <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationList"/>.
	/// </remarks>
	/// <example>
	///     The following example customizes a <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListItem"/> using the <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListItemSettings"/> object at client-side.
	///     <code>
	///         client side:
	///                 var navList = $find("&lt;%= C1NavigationList1.ClientID %>");
	///                 var defaultItemSettings= navList.get_defaultItemSettings();
	///                 //Specify default height for Items.
	///                 defaultItemSettings.set_height("30px");
	///     </code>
	/// </example>
	[Serializable()]
	[TypeConverterAttribute(typeof(ExpandableObjectConverter))]
	public class C1NavigationListItemSettings : C1BaseStateManager
	{
		/// <summary>
		/// Kept for the owning list; no member shown here reads it.
		/// </summary>
		private C1NavigationList _owner;

		internal C1NavigationListItemSettings(C1NavigationList owner)
		{
			_owner = owner;
			// Tracking starts in the constructor, so every value set after construction is marked
			// dirty and goes into saved view state, including values set from markup.
			TrackViewState();
		}


		#region Layout

		/// <summary>
		///     Indicates the height of item.
		/// </summary>
		/// <remarks>
		///     <para>You can use Height to specify the height of item.</para>
		/// </remarks>
		[
		Layout(LayoutType.Appearance),
		C1Description("C1NavigationListItemSettings.Height"),
		C1Category("Category.Layout"),
		DefaultValue(typeof(Unit), ""),
		RefreshProperties(RefreshProperties.All),
		NotifyParentProperty(true),
		Json(true, true, "")
		]
		public virtual Unit Height
		{
			get
			{
				// A missing key means never set, and the getter then returns the same default the
				// DefaultValue attribute declares, so the designer and the runtime agree.
				if(ViewState["Height"] != null)
				{
					return (Unit)ViewState["Height"];
				}
				return Unit.Empty;
			}
			set
			{
				// Empty units skip the check because Unit.Empty has Value 0. Zero is allowed; only
				// values below zero, such as -5px, throw.
				if(!value.IsEmpty && value.Value < 0d)
				{
					throw new HttpException(
						String.Format(
							C1Localizer.GetString("Format_NegativeValuesForThePropertyAreNotAllowed"),
								"Height"
							)
						);
				}
				// The unit is stored with its type, so "30px" and "30%" stay distinct after a
				// postback.
				ViewState["Height"] = value;
			}
		}
		#endregion

		#region Appearance

		/// <summary>
		///     Specifies the location for an image associated with the <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListItem"/> object.
		/// </summary>
		[
		Layout(LayoutType.Appearance),
		C1Description("C1NavigationListItemSettings.ImageUrl"),
		C1Category("Category.Appearance"),
		DefaultValue(""),
		RefreshProperties(RefreshProperties.All),
		NotifyParentProperty(true),
		UrlProperty(),
		Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(UITypeEditor)),
		Json(true, true, "")
		]
		public string ImageUrl
		{
			get
			{
				if(ViewState["ImageUrl"] != null)
				{
					return (string)ViewState["ImageUrl"];
				}
				// Returns an empty string rather than null when unset, so callers can compare
				// against "" without a null check.
				return "";
			}

			set
			{
				ViewState["ImageUrl"] = value;
			}
		}
		#endregion

		#region Behavior

		/// <summary>
		///     Specifies a value which indicates whether image associated with the <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListItem"/> object is visible.
		/// </summary>
		[
		Layout(LayoutType.Appearance),
		C1Description("C1NavigationListItemSettings.ImagePosition"),
		C1Category("Category.Appearance"),
		DefaultValue(ImagePosition.Auto),
		RefreshProperties(RefreshProperties.All),
		NotifyParentProperty(true),
		Json(true, true, ImagePosition.Auto)
		]
		public ImagePosition ImagePosition
		{
			get
			{
				if(ViewState["ImagePosition"] != null)
				{
					return (ImagePosition)ViewState["ImagePosition"];
				}
				return ImagePosition.Auto;
			}
			set
			{
				ViewState["ImagePosition"] = value;
			}
		}

		/// <summary>
		///     Indicates the padding of image to the top boundary of this <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListItem"/> object.
		/// </summary>
		[
		Layout(LayoutType.Appearance),
		C1Description("C1NavigationListItemSettings.ImagePaddingTop"),
		DefaultValue(typeof(Unit), ""),
		RefreshProperties(RefreshProperties.All),
		NotifyParentProperty(true),
		Json(true, true, "")
		]
		public virtual Unit ImagePaddingTop
		{
			get
			{
				if(ViewState["ImagePaddingTop"] != null)
				{
					return (Unit)ViewState["ImagePaddingTop"];
				}
				return Unit.Empty;
			}
			set
			{
				// Unlike Height, no sign check is made here, so negative padding is stored as
				// given.
				ViewState["ImagePaddingTop"] = value;
			}
		}

		/// <summary>
		///     Indicates the padding of image to the left boundary of this <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListItem"/> object.
		/// </summary>
		[
		Layout(LayoutType.Appearance),
		C1Description("C1NavigationListItemSettings.ImagePaddingLeft"),
		DefaultValue(typeof(Unit), ""),
		RefreshProperties(RefreshProperties.All),
		NotifyParentProperty(true),
		Json(true, true, "")
		]
		public virtual Unit ImagePaddingLeft
		{
			get
			{
				if(ViewState["ImagePaddingLeft"] != null)
				{
					return (Unit)ViewState["ImagePaddingLeft"];
				}
				return Unit.Empty;
			}
			set
			{
				ViewState["ImagePaddingLeft"] = value;
			}
		}

		/// <summary>
		///     Indicates the width of image.
		/// </summary>
		[
		Layout(LayoutType.Appearance),
		C1Description("C1NavigationListItemSettings.ImageWidth"),
		DefaultValue(typeof(Unit), ""),
		RefreshProperties(RefreshProperties.All),
		NotifyParentProperty(true),
		Json(true, true, "")
		]
		public virtual Unit ImageWidth
		{
			get
			{
				if(ViewState["ImageWidth"] != null)
				{
					return (Unit)ViewState["ImageWidth"];
				}
				return Unit.Empty;
			}
			set
			{
				// Same rule as Height: only non-empty negative widths throw, and zero is accepted.
				if(!value.IsEmpty && value.Value < 0d)
				{
					throw new HttpException(
						String.Format(
							C1Localizer.GetString("Format_NegativeValuesForThePropertyAreNotAllowed"),
								"ImageWidth"
							)
						);
				}
				ViewState["ImageWidth"] = value;
			}
		}
		/// <summary>
		///     Indicates the height of image.
		/// </summary>
		[
		Layout(LayoutType.Appearance),
		C1Description("C1NavigationListItemSettings.ImageHeight"),
		DefaultValue(typeof(Unit), ""),
		RefreshProperties(RefreshProperties.All),
		NotifyParentProperty(true),
		Json(true, true, "")
		]
		public virtual Unit ImageHeight
		{
			get
			{
				if(ViewState["ImageHeight"] != null)
				{
					return (Unit)ViewState["ImageHeight"];
				}
				return Unit.Empty;
			}
			set
			{
				// Same rule as Height: only non-empty negative heights throw, and zero is
				// accepted.
				if(!value.IsEmpty && value.Value < 0d)
				{
					throw new HttpException(
						String.Format(
							C1Localizer.GetString("Format_NegativeValuesForThePropertyAreNotAllowed"),
								"ImageHeight"
							)
						);
				}
				ViewState["ImageHeight"] = value;
			}
		}
		/// <summary>
		///     Specifies the location for an image associated with the <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListItem"/> object.
		/// </summary>
		[
		Layout(LayoutType.Appearance),
		C1Description("C1NavigationListItemSettings.DetailImageUrl"),
		C1Category("Category.Appearance"),
		DefaultValue("res:detail_arrow.png"),
		RefreshProperties(RefreshProperties.All),
		NotifyParentProperty(true),
		UrlProperty(),
		Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(UITypeEditor)),
		Json(true, true, "")
		]
		public string DetailImageUrl
		{
			get
			{
				if(ViewState["DetailImageUrl"] != null)
				{
					return (string)ViewState["DetailImageUrl"];
				}
				// The fallback must match the DefaultValue attribute string exactly, or the
				// designer will persist the default as if it were changed.
				return "res:detail_arrow.png";
			}

			set
			{
				ViewState["DetailImageUrl"] = value;
			}
		}

		/// <summary>
		///     Specifies the location for an image associated with the <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListItem"/> object.
		/// </summary>
		[
		Layout(LayoutType.Appearance),
		C1Description("C1NavigationListItemSettings.DetailActiveImageUrl"),
		C1Category("Category.Appearance"),
		DefaultValue("res:detail_arrow_active.png"),
		RefreshProperties(RefreshProperties.All),
		NotifyParentProperty(true),
		UrlProperty(),
		Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(UITypeEditor)),
		Json(true, true, "")
		]
		public string DetailActiveImageUrl
		{
			get
			{
				if(ViewState["DetailActiveImageUrl"] != null)
				{
					return (string)ViewState["DetailActiveImageUrl"];
				}
				// The fallback must match the DefaultValue attribute string exactly, or the
				// designer will persist the default as if it were changed.
				return "res:detail_arrow_active.png";
			}

			set
			{
				ViewState["DetailActiveImageUrl"] = value;
			}
		}

		/// <summary>
		///     Specifies the location for an image associated with the <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListItem"/> object.
		/// </summary>
		[
		Layout(LayoutType.Appearance),
		C1Description("C1NavigationListItemSettings.DetailSpinnerImageUrl"),
		C1Category("Category.Appearance"),
		DefaultValue("res:detail_spinner.png"),
		RefreshProperties(RefreshProperties.All),
		NotifyParentProperty(true),
		UrlProperty(),
		Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(UITypeEditor)),
		Json(true, true, "")
		]
		public string DetailSpinnerImageUrl
		{
			get
			{
				if(ViewState["DetailSpinnerImageUrl"] != null)
				{
					return (string)ViewState["DetailSpinnerImageUrl"];
				}
				// The fallback must match the DefaultValue attribute string exactly, or the
				// designer will persist the default as if it were changed.
				return "res:detail_spinner.png";
			}

			set
			{
				ViewState["DetailSpinnerImageUrl"] = value;
			}
		}

		/// <summary>
		///     Specifies a value indicates whether detail image of a <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListItem"/> object is visible.
		/// </summary>
		[
		Layout(LayoutType.Behavior),
		C1Description("C1NavigationListItemSettings.DetailImageVisibility"),
		C1Category("Category.Behavior"),
		DefaultValue(DetailImageVisibility.Auto),
		RefreshProperties(RefreshProperties.All),
		NotifyParentProperty(true),
		Json(true, true, DetailImageVisibility.Auto)
		]
		public DetailImageVisibility DetailImageVisibility
		{
			get
			{
				if(ViewState["DetailImageVisibility"] != null)
				{
					return (DetailImageVisibility)ViewState["DetailImageVisibility"];
				}
				// Auto is returned when nothing is stored, matching both the DefaultValue and the
				// Json default.
				return DetailImageVisibility.Auto;
			}
			set
			{
				ViewState["DetailImageVisibility"] = value;
			}
		}


		/// <summary>
		///     Indicates the padding of detail image of a Item to the top boundary of this <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListItem"/> object.
		/// </summary>
		[
		Layout(LayoutType.Appearance),
		C1Description("C1NavigationListItemSettings.DetailImagePaddingTop"),
		DefaultValue(typeof(Unit), ""),
		RefreshProperties(RefreshProperties.All),
		NotifyParentProperty(true),
		Json(true, true, "")
		]
		public virtual Unit DetailImagePaddingTop
		{
			get
			{
				if(ViewState["DetailImagePaddingTop"] != null)
				{
					return (Unit)ViewState["DetailImagePaddingTop"];
				}
				return Unit.Empty;
			}
			set
			{
				ViewState["DetailImagePaddingTop"] = value;
			}
		}

		/// <summary>
		///     Indicates the padding of detail image of a Item to the right boundary of this <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListItem"/> object.
		/// </summary>
		[
		Layout(LayoutType.Appearance),
		C1Description("C1NavigationListItemSettings.DetailImagePaddingRight"),
		DefaultValue(typeof(Unit), ""),
		RefreshProperties(RefreshProperties.All),
		NotifyParentProperty(true),
		Json(true, true, "")
		]
		public virtual Unit DetailImagePaddingRight
		{
			get
			{
				if(ViewState["DetailImagePaddingRight"] != null)
				{
					return (Unit)ViewState["DetailImagePaddingRight"];
				}
				return Unit.Empty;
			}
			set
			{
				ViewState["DetailImagePaddingRight"] = value;
			}
		}

		/// <summary>
		///     Indicates the width of detail image.
		/// </summary>
		[
		Layout(LayoutType.Appearance),
		C1Description("C1NavigationListItemSettings.DetailImageWidth"),
		DefaultValue(typeof(Unit), ""),
		RefreshProperties(RefreshProperties.All),
		NotifyParentProperty(true),
		Json(true, true, "")
		]
		public virtual Unit DetailImageWidth
		{
			get
			{
				if(ViewState["DetailImageWidth"] != null)
				{
					return (Unit)ViewState["DetailImageWidth"];
				}
				return Unit.Empty;
			}
			set
			{
				ViewState["DetailImageWidth"] = value;
			}
		}
		/// <summary>
		///     Indicates the height of detail image.
		/// </summary>
		[
		Layout(LayoutType.Appearance),
		C1Description("C1NavigationListItemSettings.DetailImageHeight"),
		DefaultValue(typeof(Unit), ""),
		RefreshProperties(RefreshProperties.All),
		NotifyParentProperty(true),
		Json(true, true, "")
		]
		public virtual Unit DetailImageHeight
		{
			get
			{
				if(ViewState["DetailImageHeight"] != null)
				{
					return (Unit)ViewState["DetailImageHeight"];
				}
				return Unit.Empty;
			}
			set
			{
				ViewState["DetailImageHeight"] = value;
			}
		}

		#endregion
	}
}
