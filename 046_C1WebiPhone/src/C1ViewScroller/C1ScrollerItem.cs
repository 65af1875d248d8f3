namespace C1.Web.iPhone.C1ViewScroller
{
    using C1.Web.iPhone.C1NavigationList;
    using System;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.Design;
    using System.Web.UI.WebControls;

    /// <summary>
    /// Kept out of the toolbox, and the designer selects Text first. Each item renders as a div and
    /// is bound to its scroller through SetScroller.
    /// </summary>
    [ToolboxItem(false), DefaultProperty("Text")]
    public class C1ScrollerItem : IPhoneElement, C1ITypedOwner
    {
        #region ** fileds

        /// <summary>
        /// Stays null until SetScroller attaches the item. ScrollToId, Index and GetComponent
        /// accept null here, but RenderContents needs it whenever ImageUrl is set.
        /// </summary>
        private C1ViewScroller _owner;
        private int _topOffset;
        private int _leftOffset;
        private string _text = "";
        private string _imageUrl = "";
        /// <summary>
        /// Holds the id exactly as set. The ScrollToId getter resolves it again on every read.
        /// </summary>
        private string scrollToId_ = "";
        
        #endregion

        #region ** ctor
        /// <summary>
        /// Initializes a new instance of the <see cref="C1ScrollerItem"/> class.
        /// </summary>
        public C1ScrollerItem()
            : base(HtmlTextWriterTag.Div)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="C1ScrollerItem"/> class.
        /// </summary>
        /// <param name="text">The text.</param>
        public C1ScrollerItem(string text) : this()
        {
            this.Text = text;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="C1ScrollerItem"/> class.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="offset">The offset.</param>
        public C1ScrollerItem(string text, int offset)
            : this()
        {
            this.Text = text;
            // LeftOffset stays 0 with this constructor.
            this.TopOffset = offset;
        }

        #endregion

        #region ** properties

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>
        /// The text.
        /// </value>
        [Json(true, true, "")]
        [LayoutAttribute(LayoutType.Appearance)]
        [LocalizedCategory("Category.Appearance")]
        public virtual string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
            }
        }

		/// <summary>
		/// Gets or sets the image URL.
		/// </summary>
		/// <value></value>
		/// <returns>The URL of the image associated with the item. The default value is an empty string ("").</returns>
		/// <PermissionSet>
		///   <IPermission class="System.Security.Permissions.FileIOPermission, mscorlib, Version=1.0.3300.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Read="*AllFiles*" PathDiscovery="*AllFiles*"/>
		/// </PermissionSet>
		[LocalizedCategory("Category.Appearance")]
		[DefaultValue("")]
		[LocalizedDescription("C1ScrollerItem.ImageUrl")]
		[UrlProperty()]
		[Json(true)]
		[LayoutAttribute(LayoutType.Appearance)]
		[Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(UITypeEditor))]
		public string ImageUrl
		{
			get
			{
				return _imageUrl;
			}
			set
			{
				// Null is stored as "", so the property never returns null and matches its
				// DefaultValue.
				if(value == null)
				{
					value = "";
				}

				_imageUrl = value;
			}
		}


        /// <summary>
        /// Gets or sets the top offset.
        /// </summary>
        /// <value>
        /// The top offset.
        /// </value>
        [Json(true, true, 0)]
        [LayoutAttribute(LayoutType.Appearance)]
        [LocalizedCategory("Category.Appearance")]
        [DefaultValue(0)]
        [LocalizedDescription("C1ScrollerItem.TopOffset")]
        public virtual int TopOffset
        {
            get
            {
                return _topOffset;
            }
            set
            {
                _topOffset = value;
            }
        }
        /// <summary>
        /// Gets or sets the left offset.
        /// </summary>
        /// <value>
        /// The left offset.
        /// </value>
        [Json(true, true, 0)]
        [LayoutAttribute(LayoutType.Appearance)]
        [LocalizedCategory("Category.Appearance")]
        [DefaultValue(0)]
        [LocalizedDescription("C1ScrollerItem.LeftOffset")]
        public virtual int LeftOffset
        {
            get
            {
                return _leftOffset;
            }
            set
            {
                _leftOffset = value;
            }
        }

        /// <summary>
        /// Gets or sets the id of the element to scroll to.
        /// </summary>
        /// <value>
        /// The id of the element to scroll to.
        /// </value>
        [Json(true, true, "")]
        [LayoutAttribute(LayoutType.Appearance)]
        [LocalizedCategory("Category.Appearance")]
        [DefaultValue(0)]
        [LocalizedDescription("C1ScrollerItem.ScrollToId")]
        public virtual string ScrollToId
        {
            get
            {
                return getScrollToId_(scrollToId_);
            }
            set
            {
                this.scrollToId_ = value;
            }
        }

        /// <summary>
        /// Maps a server id to the rendered client id. An empty id, design mode or a detached item
        /// returns the id unchanged. If the owner's ScrollTargetId names a C1NavigationList, only
        /// that list's items are searched. Otherwise the page's controls are searched. A miss
        /// returns the raw id.
        /// </summary>
        private string getScrollToId_(string id)
        {
            if (!string.IsNullOrEmpty(id) && !IsDesignMode && _owner != null)
            {

                // The search starts from the page's top-level controls on each call, so every read
                // of ScrollToId repeats it.
                Control cntrl = _owner.FindControl(_owner.Page.Controls, _owner.ScrollTargetId);
                if (cntrl != null && (cntrl is C1NavigationList))
                {
                    // A miss in the list returns the raw id, and the page is not searched.
                    C1NavigationListItem cc = ((C1NavigationList)(Object)cntrl).FindItemByID(id);

                    if (cc != null)
                    {
                        return cc.ClientID;
                    }
                }
                else
                {
                    cntrl = _owner.FindControl(_owner.Page.Controls, id);
                    if (cntrl != null)
                    {

                        return cntrl.ClientID;
                    }
                }

            }

            return id;
        }
        /// <summary>
        /// Gets the index of the current C1ScrollerItem.
        /// </summary>
        /// <value>The index of this C1ScrollerItem.</value>
        public int Index
        {
            get
            {
                if (_owner != null)
                {
                    // This is a linear search. It also gives -1 when the owner is set but the item
                    // is no longer in its list.
                    return _owner.Items.IndexOf(this);
                }
                return -1;
            }
        }
        #endregion

        #region ** overridden methods

        /// <summary>
        /// Adds the HTML attributes and styles of the item to the specified <see cref="T:System.Web.UI.HtmlTextWriter"/> object.
        /// </summary>
        /// <param name="writer">An <see cref="T:System.Web.UI.HtmlTextWriter"/> that represents the output stream to render HTML content on the client.</param>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // The fixed class is prepended only for this render. For example, CssClass "big"
            // renders as class="C1ScrollerItem big", and an empty CssClass renders as just
            // "C1ScrollerItem".
            string oldCss = this.CssClass;
            string newCss = "C1ScrollerItem";
            if (!string.IsNullOrEmpty(oldCss))
            {
                newCss += " " + oldCss;
            }
            this.CssClass = newCss;
            // Offsets are formatted with the current culture. ScrollToId is resolved here, so the
            // target must already be in the page's control tree.
            writer.AddAttribute("c1_topoffset", this.TopOffset.ToString());
            writer.AddAttribute("c1_leftoffset", this.LeftOffset.ToString());
            writer.AddAttribute("c1_scrolltoid", this.ScrollToId);

            // Called after the class swap, so the base writes the combined class.
            base.AddAttributesToRender(writer);
            // Restoring the caller's value means a second render of the same instance does not
            // prefix the class twice.
            this.CssClass = oldCss;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
        }
        /// <summary>
        /// Renders the text within the <see cref="T:System.Web.UI.WebControls.WebControl"/> object into the specified <see cref="T:System.Web.UI.HtmlTextWriter"/> object.
        /// </summary>
        /// <param name="writer">An <see cref="T:System.Web.UI.HtmlTextWriter"/> that represents the output stream to render HTML content on the client.</param>
        protected override void RenderContents(HtmlTextWriter writer)
        {
			// Add Image
			string id = ImageUrl;
			// The image wrapper is written only for a non-empty ImageUrl and always comes before
			// the text. GetImagePath requires an attached owner.
			if (!string.IsNullOrEmpty(id))
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1ImageNode");
				writer.RenderBeginTag(HtmlTextWriterTag.Div);
				
				string imgSrc = _owner.ResolveClientUrl(id);
				writer.AddAttribute(HtmlTextWriterAttribute.Src, imgSrc);
				writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Image");
				writer.AddAttribute(HtmlTextWriterAttribute.Alt, "IMG");
				writer.AddAttribute(HtmlTextWriterAttribute.Align, "middle");
				writer.RenderBeginTag(HtmlTextWriterTag.Img);
				writer.RenderEndTag();
				writer.RenderEndTag();
			}
            // add text
            if (!string.IsNullOrEmpty(Text))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1TextNode");
                writer.RenderBeginTag(HtmlTextWriterTag.Div);
                // Text is HTML-encoded, so any markup in it shows literally.
                writer.Write(HttpUtility.HtmlEncode(Text));
                writer.RenderEndTag();
            }
        }

        #endregion



        #region ** IComponentProvider
        internal void SetScroller(C1ViewScroller owner)
        {
            this._owner = owner;
        }
        /// <summary>
        /// Returns null until the item is attached to a scroller.
        /// </summary>
        IComponent C1ITypedOwner.GetOwner()
        {
            return _owner;
        }

        #endregion
    }
}
