using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Handlers;
using C1.Web.iPhone.Localization;

namespace C1.Web.iPhone.C1CoverFlow
{
	/// <summary>
	/// Represents a C1Cover object.
	/// </summary>
	[ToolboxItem(false)]
	public class C1Cover : IPhoneElement, C1ITypedOwner
	{
		/// <summary>
		/// Parent C1CoverFlow control.
		/// </summary>
		C1CoverFlow _parent;

		/// <summary>
		/// Gets or sets a value indicating whether display beckcover.
		/// Default value is <c>true</c>.
		/// </summary>
		[C1Description("C1Cover.AllowOpen")]
		[LayoutAttribute(LayoutType.Behavior)]
		[DefaultValue(true)]
		public bool AllowOpen
		{
			get
			{
				// An unset value counts as true, which matches DefaultValue(true).
				return (ViewState["AllowOpen"] == null) ||
				(((bool)ViewState["AllowOpen"]) == true);
			}
			set
			{
				ViewState["AllowOpen"] = value;
			}
		}

		private ITemplate _frontCoverContent = null;
		/// <summary>
		/// Gets or sets the content of FrontCoverPanel.
		/// </summary>
		[Bindable(false)]
		[Browsable(false)]
		[C1Description("C1Cover.FrontCoverContent")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[TemplateInstance(TemplateInstance.Single), TemplateContainer(typeof(ContentPanel))]
		[LayoutAttribute(LayoutType.Appearance)]
		public ITemplate FrontCoverContent
		{
			get { return _frontCoverContent; }
			set { _frontCoverContent = value; }
		}

		private ITemplate _backCoverContent = null;
		/// <summary>
		/// Gets or sets the content of BackPanel.
		/// </summary>
		[Bindable(false)]
		[Browsable(false)]
		[C1Description("C1Cover.BackCoverContent")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[TemplateInstance(TemplateInstance.Single), TemplateContainer(typeof(ContentPanel))]
		[LayoutAttribute(LayoutType.Appearance)]
		public ITemplate BackCoverContent
		{
			get { return _backCoverContent; }
			set { _backCoverContent = value; }
		}

		#region public property

        /// <summary>
        /// Gets or sets the text that will be shown in a front of the cover.
        /// </summary>
        [C1Category("Category.Appearance")]
        [C1Description("C1Cover.Text", "The text that will be shown in a front of the cover.")]
        [LayoutAttribute(LayoutType.Appearance)]
        [DefaultValue("")]
        [Bindable(true)]
        [RefreshProperties(RefreshProperties.All)]
        [NotifyParentProperty(true)]
        [Localizable(true)]
        public string Text
        {
            get
            {
                string s = (string)this.ViewState["Text"];
                return (s == null) ? String.Empty : s;
            }
            set
            {
                this.ViewState["Text"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the back text that will be shown on a back of the cover.
        /// </summary>
        [C1Category("Category.Appearance")]
        [C1Description("C1Cover.BackCoverText", "The back text that will be shown on a back of the cover.")]
        [LayoutAttribute(LayoutType.Appearance)]
        [DefaultValue("")]
        [Bindable(true)]
        [RefreshProperties(RefreshProperties.All)]
        [NotifyParentProperty(true)]
        [Localizable(true)]
        public string BackCoverText
        {
            get
            {
                string s = (string)this.ViewState["BackCoverText"];
                return (s == null) ? String.Empty : s;
            }
            set
            {
                this.ViewState["BackCoverText"] = value;
            }
        }

		/// <summary>
		/// Gets the index of the child cover within parent collection.
		/// </summary>
		public int Index
		{
			get
			{
				if ( _parent != null )
				{
					return _parent.Covers.IndexOf(this);
				}
				return -1;
			}
		}

		/// <summary>
		/// Gets or sets the URL of an image to display within the image element of the <see cref="C1.Web.iPhone.CoverFlow.C1Cover" />.
		/// </summary>
		[UrlProperty]
		[C1Category("Category.Appearance")]
		[C1Description("C1Cover.ImageUrl")]
		[LayoutAttribute(LayoutType.Appearance)]
		[Json(true, true, "")]
		[DefaultValue("")]
		[Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string ImageUrl
		{
			get
			{
				if (ViewState["ImageUrl"] != null)
				{
					return (string)ViewState["ImageUrl"];
				}
				return "";
			}
			set
			{
				ViewState["ImageUrl"] = value;
			}
		}

        /// <summary>
        /// Gets or sets width for the parent C1CoverFlow.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Unit Width
        {
            // Without a parent the fallback is 150 by 225, while the parent's default height is
            // 170; the setter drops all values so size always comes from the parent.
            get { return _parent == null ? Unit.Pixel(150) : Unit.Pixel(_parent.CoverWidth);  }
            set { }
        }

        /// <summary>
        /// Gets or sets height for the parent C1CoverFlow.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Unit Height
        {
			get { return _parent == null ? Unit.Pixel(225) : Unit.Pixel(_parent.CoverHeight); }
            set { }
        }

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="T:C1.Web.iPhone.C1CoverFlow.C1Cover"/> class.
		/// </summary>
		public C1Cover()
			: base(HtmlTextWriterTag.Div)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="T:C1.Web.iPhone.C1CoverFlow.C1Cover"/> class.
		/// </summary>
		public C1Cover(string imageUrl, string text)
			: base(HtmlTextWriterTag.Div)
		{
			ImageUrl = imageUrl;
			Text = text;
		}

		private ContentPanel _frontPanel;
		/// <summary>
		/// Gets front C1ContentPanel.
		/// </summary>
		private ContentPanel FrontPanel
		{
			get
			{
				if (_frontPanel == null)
					_frontPanel = new ContentPanel();

				return _frontPanel;
			}
		}

		private ContentPanel _backPanel;
		/// <summary>
		/// Gets back C1ContentPanel.
		/// </summary>
		private ContentPanel BackPanel
		{
			get
			{
				if (_backPanel == null)
					_backPanel = new ContentPanel();

				return _backPanel;
			}
		}


		/// <summary>
		/// Called by the ASP.NET page framework to notify server controls 
		/// that use composition-based implementation to create any child 
		/// controls they contain in preparation for posting back or rendering.
		/// </summary>
		protected override void CreateChildControls()
		{
			for ( int i = this.Controls.Count - 1; i >= 0; i-- )
				this.Controls.RemoveAt(i);

			// Index is -1 for a cover with no parent, giving "FrontPanel-1". Index also changes
			// after inserts or removals, so IDs depend on the cover's position.
			FrontPanel.ID = "FrontPanel" + Index;
			FrontPanel.CssClass = "C1FrontCoverContent";
			// Templates are optional; a cover without one still renders an empty panel.
			if (_frontCoverContent != null)
				_frontCoverContent.InstantiateIn(FrontPanel);

			BackPanel.ID = "BackPanel" + Index;
			BackPanel.CssClass = "C1BackCoverContent";
			if (_backCoverContent != null)
				_backCoverContent.InstantiateIn(BackPanel);

			this.Controls.Add(FrontPanel);
			this.Controls.Add(BackPanel);
		}

		/// <summary>
		/// Renders the control to the specified HTML writer.
		/// </summary>
		/// <param name="writer">A System.Web.UI.HtmlTextWriter that represents the output stream to render HTML content on the client.</param>
		protected override void Render(HtmlTextWriter writer)
		{
			EnsureChildControls();

			// The class names are added only for this render and then put back, so they do not
			// build up in view state across postbacks.
			string oldCssClass = this.CssClass;

			string className = "C1Cover";

			if (!string.IsNullOrEmpty(oldCssClass))
			{
				className += " ";
				className += oldCssClass;
			}
			
			if (!Enabled)
				className += " C1Disabled";

			this.CssClass = className;

			// _parent is used without a null check here, so a cover must be added to a C1CoverFlow
			// before it renders.
			writer.AddStyleAttribute(HtmlTextWriterStyle.Width, _parent.CoverWidth + "px");
			writer.AddStyleAttribute(HtmlTextWriterStyle.Height, _parent.CoverHeight + "px");

			int width = _parent.CoverWidth;
			// Covers are spread one width apart. Example: width 150 and Index 3 give 450px.
			int left = (width) * Index;
			// Browsers with WebKit transforms get a translate plus a Y rotation by FlowAngle;
			// others get only a plain left offset.
			if (C1.Web.iPhone.Common.IsWebKitTransformsSupported)
				writer.AddStyleAttribute("-webkit-transform", string.Format("translateX({0}px) rotateY({1}deg)", left, _parent.FlowAngle));
			else
				writer.AddStyleAttribute(HtmlTextWriterStyle.Left, left + "px");

			// The client script reads this attribute to decide whether the cover may be opened.
			writer.AddAttribute("allowopen", AllowOpen ? "true" : "false");
			base.Render(writer);
			this.CssClass = oldCssClass;
		}

		/// <summary>
		/// Renders the contents of the control to the specified HTML writer.
		/// </summary>
		/// <param name="writer">A System.Web.UI.HtmlTextWriter that represents the output stream to render HTML content on the client.</param>
		protected override void RenderContents(HtmlTextWriter writer)
		{
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Front");
			writer.RenderBeginTag(HtmlTextWriterTag.Div);

			if (_frontPanel != null)
				_frontPanel.RenderControl(writer);

			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1FrontTitleNode");
			writer.RenderBeginTag(HtmlTextWriterTag.Span);
			// Text is HTML-encoded, so markup in it shows as literal text.
			writer.Write(HttpUtility.HtmlEncode(Text));
			writer.RenderEndTag();

			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Image");
			string imageUrl = ImageUrl;
			// An empty ImageUrl falls back to the blank image, so the img, reflection and back
			// image always get a source.
			if (string.IsNullOrEmpty(imageUrl))
				imageUrl = _parent.BlankImageUrl;
			string resImageUrl = _parent.ResolveClientUrl(imageUrl);
			writer.AddAttribute(HtmlTextWriterAttribute.Src, resImageUrl);
			writer.RenderBeginTag(HtmlTextWriterTag.Img);
			writer.RenderEndTag();

			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Canvas");
			// WebKit gets a canvas, presumably for a reflection drawn on the client; other
			// browsers get a flipped, half-transparent copy of the image through an IE filter.
			if (C1.Web.iPhone.Common.IsWebKitEnabled)
				writer.RenderBeginTag("canvas");
			else
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Src, resImageUrl);
				writer.AddStyleAttribute("filter", "flipv progid:DXImageTransform.Microsoft.Alpha(" +
					"opacity=50, style=1, finishOpacity=0, startx=0, starty=0, finishx=0, finishy=50)");
				writer.AddStyleAttribute("background-position", "left bottom");
				writer.RenderBeginTag(HtmlTextWriterTag.Img);
			}
			writer.RenderEndTag();

			writer.RenderEndTag();

			// Without WebKit the back face starts hidden.
			if (!C1.Web.iPhone.Common.IsWebKitEnabled)
				writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");

			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Back");
			writer.RenderBeginTag(HtmlTextWriterTag.Div);

			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1BackHeader");
			writer.RenderBeginTag(HtmlTextWriterTag.Div);

			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1BackTitleNode");
			writer.RenderBeginTag(HtmlTextWriterTag.Span);
			// An empty BackCoverText falls back to Text for the back title.
			writer.Write(HttpUtility.HtmlEncode(this.BackCoverText == "" ? this.Text : this.BackCoverText));
			writer.RenderEndTag();

			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1BackImage");
			writer.AddAttribute(HtmlTextWriterAttribute.Src, resImageUrl);
			writer.RenderBeginTag(HtmlTextWriterTag.Img);
			writer.RenderEndTag();

			writer.RenderEndTag();

			if (_backPanel != null)
				_backPanel.RenderControl(writer);


			writer.RenderEndTag();
		}

		internal void SetOwner(C1CoverFlow owner)
		{
			_parent = owner;
		}

		IComponent C1ITypedOwner.GetOwner()
		{
			return _parent;
		}

		/// <summary>
		/// Calls <see cref="EnsureChildControls"/> method.
		/// </summary>
		internal void EnsureChildControlsPublic()
		{
			EnsureChildControls();
		}
	}
}
