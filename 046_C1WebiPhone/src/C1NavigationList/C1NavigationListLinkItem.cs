namespace C1.Web.iPhone.C1NavigationList
{
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.ComponentModel;

	/// <summary>
	/// Represents a link item
	/// </summary>
	[ToolboxItem(false)]
	[DefaultProperty("Text")]
	public class C1NavigationListLinkItem : C1NavigationListItem
	{
		#region ** constractor
		/// <summary>
		/// Initializes a new instance of the <see cref="C1NavigationListLinkItem">C1NavigationListLinkItem</see>
		/// class.
		/// </summary>
		public C1NavigationListLinkItem() : base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1NavigationListLinkItem">C1NavigationListLinkItem</see> class,
		/// using the specified text.
		/// </summary>
		/// <param name="text">Text to show in the item.</param>
		public C1NavigationListLinkItem(string text)
			: this()
		{
			this.Text = text;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1NavigationListLinkItem">C1NavigationListLinkItem</see> class,
		/// using the specified text and detail text.
		/// </summary>
		/// <param name="text">Text to show in the item.</param>
		/// <param name="detailText">Detail text to show.</param>
		public C1NavigationListLinkItem(string text, string detailText)
			: this()
		{
			// The order of assignments does not matter here, because each setter only stores its
			// own value.
			this.DetailText = detailText;
			this.Text = text;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1NavigationListLinkItem">C1NavigationListLinkItem</see> class,
		/// using the specified text, detail text and bottom text.
		/// </summary>
		/// <param name="text">Text to show in the item.</param>
		/// <param name="detailText">Detail text to show.</param>
		/// <param name="bottomText">Bottom text.</param>
		public C1NavigationListLinkItem(string text, string detailText, string bottomText)
			: this()
		{
			this.Text = text;
			this.DetailText = detailText;
			this.BottomText = bottomText;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1NavigationListLinkItem">C1NavigationListLinkItem</see> class,
		/// using the specified text, detail text, bottom text and navigate URL.
		/// </summary>
		/// <param name="text">Text to show in the item.</param>
		/// <param name="detailText">Detail text to show.</param>
		/// <param name="bottomText">Bottom text.</param>
		/// <param name="navigateUrl">Navigate URL.</param>
		public C1NavigationListLinkItem(string text, string detailText, string bottomText, string navigateUrl)
			: this()
		{
			this.Text = text;
			this.DetailText = detailText;
			this.BottomText = bottomText;
			this.NavigateUrl = navigateUrl;
		}


		#endregion

        /// <summary>
        /// Gets or sets the target URL of the C1NavigationListLinkItem.
        /// </summary>
        /// <value>A target URL.<br />Pages without a target URL specified will have a value of empty string.</value>
        [DefaultValue("")]
        [Json(true, true, "")]
        [Bindable(true)]
        [C1Description("C1NavigationListLinkItem.NavigateUrl")]
        [Layout(LayoutType.Behavior)]
        [UrlProperty]
        [C1Category("Category.Behavior")]
        public virtual string NavigateUrl
        {
            get
            {
                // An empty string, never null, is returned when nothing is stored; a null
                // assignment falls back to "" on read.
                if (this.ViewState["NavigateUrl"] != null)
                {
                    return (string)this.ViewState["NavigateUrl"];
                }

                return "";
            }
            set
            {
                // Only real changes are written and reported, which keeps view state small and
                // avoids spurious change notifications.
                if (this.NavigateUrl != value)
                {
                    this.ViewState["NavigateUrl"] = value;
                    this.OnItemPropertyChanged("NavigateUrl", value);
                }
            }
        }

		/// <summary>
		/// Link items cannot hold child items or be edited, so both are hidden from the designer
		/// and editor.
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
		/// Creates a string containing all css classes concatenated with spaces.
		/// </summary>
		/// <returns></returns>
		protected override string DetermineListItemCssClasses()
		{
			string result = base.DetermineListItemCssClasses();

			if (result != "")
				result += " ";

			result += "C1LinkItem";

			return result;
		}

		#region Rendering
		/// <summary>
		/// Renders the list item's text container.
		/// </summary>
		/// <param name="writer">The <see cref="HtmlTextWriter">HtmlTextWriter</see> stream to which content is written.</param>
		protected override void RenderTextContainer(HtmlTextWriter writer)
		{
			// Without script, the text is wrapped in a real anchor so the link still works through
			// plain navigation.
			if (Common.IsJavascriptDisabled)
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Link");
				// A disabled item or one with no URL gets an anchor without href, so the markup
				// keeps the same structure but cannot be followed.
				if (!string.IsNullOrEmpty(NavigateUrl) && this.Enabled)
				{
					writer.AddAttribute(HtmlTextWriterAttribute.Href, this.ResolveClientUrl(this.NavigateUrl));
				}
				writer.RenderBeginTag(HtmlTextWriterTag.A);
				base.RenderTextContainer(writer);
				writer.RenderEndTag();
			}
			else
			{
				base.RenderTextContainer(writer);
			}
		}
		#endregion
	}
}
