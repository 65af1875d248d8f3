/*
 * Renders one launch-pad tile as a div holding an optional status badge, an image node and a
 * caption. When Common.IsJavascriptDisabled is set and NavigateUrl is non-empty, a link wraps the
 * tile. Text and StatusText live in view state, while ImageUrl and NavigateUrl are plain fields.
 * URLs go through the owning C1LaunchPad once SetLaunchPad has been called, which
 * C1LaunchPadItemCollection.Insert does, and otherwise through the control's own ResolveClientUrl.
 * The same owner is returned for any service type requested through IServiceProvider.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.ComponentModel;
using System.Drawing.Design;
using C1.Util.Localization;

namespace C1.Web.iPhone.C1LaunchPad
{
	/// <summary>
	/// Represents a single item in the <see cref="C1LaunchPage"/> control.
	/// </summary>
	[DefaultProperty("Text")]
	[ToolboxItem(false)]
	public class C1LaunchPadItem : IPhoneElement, INamingContainer, IUrlResolutionService, IServiceProvider
	{
		/// <summary>
		/// Set by SetLaunchPad and null until then, in which case Resolve falls back to this
		/// control's own ResolveClientUrl.
		/// </summary>
		private C1LaunchPad _launchPad;

		public C1LaunchPadItem()
									: base(HtmlTextWriterTag.Div)
		{

		}

		#region **mobile** generic properties
		[Json(true, true, true)]
		public override bool Enabled
		{
			get
			{
				return base.Enabled;
			}
			set
			{
				base.Enabled = value;
			}
		}
		#endregion

		#region ** page-oriented properties
		private string _imageUrl = string.Empty;
		/// <summary>
		/// Gets or sets the URL of the image to display for the button.
		/// </summary>
		[Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[C1Category("Category.Behavior")]
		[DefaultValue("")]
		[Layout(LayoutType.Behavior)]
		[UrlProperty]
		[Json(true, true, "")]
		[C1Description("C1LaunchPadItem.ImageUrl")]
		[Bindable(true)]
		public virtual string ImageUrl
		{
			get
			{
				return _imageUrl;
			}
			set
			{
				_imageUrl = value;
			}
		}

		#endregion

		#region ** NavigateUrl
		private string _navigateUrl = string.Empty;
		[DefaultValue("")]
		[C1Category("Category.Behavior")]
		[Layout(LayoutType.Behavior)]
		[C1Description("C1LaunchPadItem.NavigateUrl")]
		[Json(true, true, "")]
		[Bindable(true)]
		[UrlProperty]
		public virtual string NavigateUrl
		{
			get
			{
				return _navigateUrl;
			}
			set
			{
				_navigateUrl = value;
			}
		}

		#endregion

		#region ** StatusText
		[C1Category("Category.Appearance")]
		[DefaultValue("")]
		[Layout(LayoutType.Appearance)]
		[Localizable(true)]
		[C1Description("C1LaunchPadItem.StatusText")]
		[Bindable(true)]
		public string StatusText
		{
			get
			{
				string s = (string)this.ViewState["StatusText"];
				if (s != null)
					return s;
				return string.Empty;
			}
			set
			{
				this.ViewState["StatusText"] = value;
			}
		}
		#endregion

		#region ** Text
		[Layout(LayoutType.Appearance)]
		[Localizable(true)]
		[Bindable(true)]
		[DefaultValue("")]
		[C1Description("C1LaunchPadItem.Text")]
		[C1Category("Category.Appearance")]
		public string Text
		{
			get
			{
				string s = (string)this.ViewState["Text"];
				if (s != null)
					return s;
				return string.Empty;
			}
			set
			{
				this.ViewState["Text"] = value;
			}
		}
		#endregion

		#region ** runtime events
		protected override void CreateChildControls()
		{
			base.CreateChildControls();
		}
		#endregion

		#region ** accessory code

		private string GetText(string input)
		{
			return input;
		}
		#endregion

		#region ** overrides
		protected override void Render(HtmlTextWriter writer)
		{
			string oldCss = this.CssClass;
			// The item classes come before any user class, and oldCss is put back after rendering
			// so the property keeps the value the user set.
			this.CssClass = "C1LaunchPadItem C1Thumb " + oldCss;
			
			base.Render(writer);
			
			// restore the state
			this.CssClass = oldCss;
		}

		protected override void RenderContents(HtmlTextWriter htmlTextWriter)
		{
			var writer = new HtmlTextWriterWrapper(htmlTextWriter);
			// The closing RenderEndTag at the end of this method repeats this exact test, so the
			// two conditions must be changed together or the anchor tag will be left unbalanced.
			if(
				Common.IsJavascriptDisabled
				&& ! string.IsNullOrEmpty(this.NavigateUrl)
			   )
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Link");
				writer.AddAttribute(HtmlTextWriterAttribute.Href, this.Resolve(this.NavigateUrl));
				writer.RenderBeginTag(HtmlTextWriterTag.A);
			}
			
			// The badge is drawn only for non-empty StatusText.
			if(this.StatusText.Length > 0)
			{
				if(this.StatusText.Length > 1)
				{
					// Width grows by 4 px per character, minus one. For example, "12" gives 2 * 4
					// - 1 = 7px. A single character gets no width style, so its size comes from
					// CSS alone.
					int width = this.StatusText.Length * 4;
					writer.AddStyleAttribute(HtmlTextWriterStyle.Width, (width - 1) + "px");
				}
				writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Status");
				writer.RenderBeginTag(HtmlTextWriterTag.Div);

				writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Text");

				writer.RenderBeginTag(HtmlTextWriterTag.Span);
				writer.Write(this.StatusText);
				writer.RenderEndTag();

				writer.RenderEndTag();
			}

			// Text is used three times: as the title of the image node, as the alt of the img, and
			// as the caption below.
			writer.AddAttribute(HtmlTextWriterAttribute.Title, this.Text);
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1ImageNode");
			writer.RenderBeginTag(HtmlTextWriterTag.Div);

			writer.AddAttribute(HtmlTextWriterAttribute.Border, "none");
			writer.AddAttribute(HtmlTextWriterAttribute.Alt, this.Text);
			// With no ImageUrl, the img tag is still rendered, with an empty src.
			string src = "";
			if(!string.IsNullOrEmpty(this.ImageUrl))
			{
				// This calls the inherited ResolveClientUrl by name. The explicit
				// IUrlResolutionService implementation below is reached only through an interface
				// reference, so the owner pad is not consulted here.
				src = ResolveClientUrl(this.ImageUrl);
			}
			writer.AddAttribute(HtmlTextWriterAttribute.Src, src);
			writer.RenderBeginTag(HtmlTextWriterTag.Img);
			writer.RenderEndTag();

			writer.RenderEndTag();

			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Caption");
			writer.RenderBeginTag(HtmlTextWriterTag.Span);
			// GetText returns its input unchanged, so the caption is Text exactly as stored.
			writer.Write(GetText(this.Text));
			
			writer.RenderEndTag();//caption
			if(
				Common.IsJavascriptDisabled
					&& ! string.IsNullOrEmpty(this.NavigateUrl)
				)
			{
				writer.RenderEndTag();
			}

		}

        /// <summary>
        /// Reached only through an IUrlResolutionService reference; it routes to Resolve, so the
        /// owner pad resolves the URL once it is set.
        /// </summary>
        string IUrlResolutionService.ResolveClientUrl(string relativeUrl)
        {
            return this.Resolve(relativeUrl);
        }

        internal string Resolve(string url)
        {
            // With an owner, the URL is handled by the pad's Resolve, which calls
            // Common.GetPlatformResourceUrl with the pad and its Page.
            return this._launchPad != null ? this._launchPad.Resolve(url) : ResolveClientUrl(url);
        }

        internal void SetLaunchPad(C1LaunchPad launchPad)
        {
            this._launchPad = launchPad;
        }

        /// <summary>
        /// Returns the owner pad whatever serviceType is asked for, and null before SetLaunchPad.
        /// </summary>
        object IServiceProvider.GetService(Type serviceType)
        {
            return this._launchPad; 
        }
        #endregion
    }

}
