namespace C1.Web.iPhone.C1NavigationList
{
    using System;
    using System.ComponentModel;
    using System.Web.UI;
    using System.Web.UI.WebControls;

	/// <summary>
	/// Represents a group item of a <see cref="C1NavigationList"/>
	/// </summary>
	
	[ToolboxItem(false)]
	[DefaultProperty("Text")]
	
	public class C1NavigationListGroupItem : C1NavigationListItem
	{

		/// <summary>
		/// Initializes a new instance of the <see cref="C1NavigationListGroupItem">C1NavigationListGroupItem</see>
		/// class.
		/// </summary>
		public C1NavigationListGroupItem()
			: base()
		{
		}
		/// <summary>
		/// The group item keeps this template in a plain field, not in view state, so it must be
		/// set again on every request, as markup does when the page is parsed.
		/// </summary>
		private ITemplate _itemsTemplate;
		/// <summary>	
		/// Defines the template that specifies how to render items of this group.
		/// </summary>
		[C1Description("C1NavigationListGroupItem.ItemsTemplate")]
		[Browsable(false)]
		[Bindable(false)]
		[C1Category("Category.Behavior")]
		[TemplateInstance(TemplateInstance.Single)]
		[TemplateContainer(typeof(C1NavigationListItemTemplateContainer))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public virtual ITemplate ItemsTemplate
		{
			get { return this._itemsTemplate; }
			set { this._itemsTemplate = value; }
		}
		/// <summary>
		/// Overridden only to hide the inherited template from designer serialization, which steers
		/// authors to ItemsTemplate for this item type.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override ITemplate Template
		{
			get
			{
				return base.Template;
			}
			set
			{
				base.Template = value;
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
			// Overridden only so the property can be hidden from the property grid and designer
			// serialization; the value still lives in the base class.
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
			// Hidden for group items; reads and writes pass straight to the base class.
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
		/// Gets or sets the height of the image displayed with the C1NavigationListItem.
		/// </summary>
		/// <value>Gets or set the height of the image displayed with the 
		/// C1NavigationListItem</value>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Unit ImageHeight
		{
			// The image settings below are hidden for group items in the same way; each only
			// forwards to the base implementation.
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

        /// <summary>
        /// Render the begin tag for this item.
        /// </summary>
        /// <param name="writer">Html writer to write to.</param>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            // The base begin tag is written first, so the span below ends up inside the item
            // element the base opens.
            base.RenderBeginTag(writer);

            //render the text
            if (string.IsNullOrEmpty(this.Text))
            {
                // The span is still written when there is no text and is only hidden with
                // display:none, so the markup has the same shape whether or not text is set.
                writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
            }

            // Write text
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1TextNode");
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

            // This guards against a leading space when the base returns no classes; for example ""
            // becomes "C1GroupItem", not " C1GroupItem".
            if (result != "")
                result += " ";

            result += "C1GroupItem";

            // This strips the generic list item class so group items are not styled as ordinary
            // items; for example "C1ListItem C1GroupItem" becomes "C1GroupItem". Only a match
            // followed by a space is removed, so "C1ListItem" is kept when it is the last class.
            result = result.Replace("C1ListItem ", "");

            return result;
        }
	}
}
