namespace C1.Web.iPhone.C1NavigationList
{
    using System;
    using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.ComponentModel;

	/// <summary>
	/// Represents a button item
	/// </summary>
	[ToolboxItem(false)]
	[DefaultProperty("Text")]
	public class C1NavigationListButtonItem : C1NavigationListItem
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="C1NavigationListButtonItem">C1NavigationListButtonItem</see>
		/// class.
		/// </summary>
		public C1NavigationListButtonItem() : base()
		{
		}


		/// <summary>
		/// Button items cannot be edited, hold children, or show viewport or image settings. These
		/// overrides only hide the inherited members.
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


		#region images
		/// <summary>
		/// Gets or sets the height of the image displayed with the C1NavigationListItem.
		/// </summary>
		/// <value>Gets or set the height of the image displayed with the 
		/// C1NavigationListItem</value>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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
		/// Gets or sets the width of the image displayed with the C1NavigationListItem.
		/// </summary>
		/// <value>Gets or set the width of the image displayed with the 
		/// C1NavigationListItem</value>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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
		/// Gets or sets the left padding (in pixels) of the image displayed with the C1NavigationListItem.
		/// </summary>
		/// <value>Gets or set the left padding (in pixels) of the image displayed with the 
		/// C1NavigationListItem</value>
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
		/// Gets or sets the top padding (in pixels) of the image displayed with the C1NavigationListItem.
		/// </summary>
		/// <value>Gets or set the top padding (in pixels) of the image displayed with the 
		/// C1NavigationListItem</value>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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
		/// Gets or sets the URL of the image C1NavigationListItem. The URL is relative to the application..
		/// </summary>
		/// <value>Gets or set the URL of the image of the 
		/// C1NavigationListItem</value>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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

        /// <summary>
        /// Render the begin tag for this item.
        /// </summary>
        /// <param name="writer">Html writer to write to.</param>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            // No extra markup is added here, unlike the group item, which appends its text span
            // after the base begin tag.
            base.RenderBeginTag(writer);
        }

        /// <summary>
        /// Renders the list item's text container.
        /// </summary>
        /// <param name="writer">The <see cref="HtmlTextWriter">HtmlTextWriter</see> stream to which content is written.</param>
        protected override void RenderTextContainer(HtmlTextWriter writer)
        {
            // Write text
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1TextNode");
            // This replaces the base text container entirely, so a button shows only its Text and
            // never detail or bottom text.
            writer.RenderBeginTag(HtmlTextWriterTag.Span);
            writer.Write(this.Text);
            writer.RenderEndTag();
        }

        /// <summary>
        /// Creates a string containing all css classes concatenated with spaces.
        /// </summary>
        /// <returns></returns>
        protected override string DetermineListItemCssClasses()
        {
            string result = base.DetermineListItemCssClasses();

            // The same separator rule as the other item types; for example "" becomes
            // "C1ButtonItem".
            if (result != "")
                result += " ";

            result += "C1ButtonItem";

            return result;
        }
	}
}
