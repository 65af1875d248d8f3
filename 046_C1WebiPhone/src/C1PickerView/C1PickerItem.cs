using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using C1.Web.iPhone;
using System.Web.UI.Design;
using System;

namespace C1.Web.iPhone.C1PickerView
{
	/// <summary>
	/// <para>The <see cref="C1PickerItem"/> determines each item inside C1Picker.</para>
	/// </summary>
	[DefaultProperty("Text")]
	[ToolboxItem(false)]
	public partial class C1PickerItem : IPhoneElement, IProxy
	{
		private C1Picker _owner;

		private string _text = "";
		private string _value = "";
		/// <summary>
		/// Stays -1 until the item is inserted into a collection or rendered by a picker.
		/// </summary>
		private int _index = -1;

		private string _imageUrl = "";
		private ImagePosition _imagePosition;

		private Unit _imageWidth = Unit.Empty;
		private Unit _imageHeight = Unit.Empty;
		private Unit _imagePaddingTop = Unit.Empty;
		private Unit _imagePaddingLeft = Unit.Empty;
		private Unit _imagePaddingRight = Unit.Empty;

		/// <summary>
		/// Initializes a new instance of the <see cref="C1PickerItem"/> class.
		/// </summary>
		public C1PickerItem()
			: base(HtmlTextWriterTag.Div)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1PickerItem"/>
		/// class with the specified <paramref name="text"/>.
		/// </summary>
		/// <param name="text"> The text of the <see cref="C1PickerItem"/>.</param>
		public C1PickerItem(string text)
			: this()
		{
			Text = text;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1PickerItem"/>
		/// class with the specified <paramref name="text"/> and <paramref name="value"/>.
		/// </summary>
		/// <param name="text"> The text of the <see cref="C1PickerItem"/>.</param>
		/// <param name="value"> The value of the <see cref="C1PickerItem"/>.</param>
		public C1PickerItem(string text, string value)
			: this()
		{

			Text = text;
			Value = value;
		}


		/// <summary>
		/// Gets or sets the Text value of this item.
		/// </summary>
		[Category("Category.Appearance")]
		[Layout(LayoutType.Appearance)]
		[C1Description("C1PickerItem.Text")]
		[Json(true, true, "")]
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
		/// Gets or sets the Value of this item.
		/// </summary>
		[Category("Category.Appearance")]
		[Json(true, true, "")]
		[Layout(LayoutType.Appearance)]
		[C1Description("C1PickerItem.Value")]
		public virtual string Value
		{
			get
			{
				return _value;
			}
			set
			{
				_value = value;
			}
		}

		/// <summary>
		/// Gets the index of an item in the <see cref="C1PickerItemCollection"/> collection.
		/// </summary>
		public int Index
		{
			get
			{
				return _index;
			}
		}

		/// <summary>
		/// Gets or sets the url to the image associated with this item.
		/// </summary>
		[UrlProperty]
		[Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue("")]
		[Json(true)]
		[Category("Category.Appearance")]
		[Layout(LayoutType.Appearance)]
		[C1Description("C1PickerItem.ImageUrl")]
		public string ImageUrl
		{
			get
			{
				return _imageUrl;
			}
			set
			{
				// Null is stored as an empty string, so the getter never returns null.
				if (value == null)
				{
					value = string.Empty;
				}

				_imageUrl = value;
			}
		}

		/// <summary>
		/// Gets or sets the ImagePosition property of this item.
		/// </summary>
		[Json(true, true, ImagePosition.Left)]
		[DefaultValue(ImagePosition.Left)]
		[C1Description("C1PickerItem.ImagePosition")]
		[Layout(LayoutType.Appearance)]
		[Category("Category.Appearance")]
		public ImagePosition ImagePosition
		{
			get
			{
				return _imagePosition;
			}
			set
			{
				_imagePosition = value;
			}
		}

		/// <summary>
		/// Gets or sets the ImagePadding property of this item.
		/// </summary>
		[Layout(LayoutType.Appearance)]
		[DefaultValue(typeof(Unit), "")]
		[Category("Category.Appearance")]
		public virtual Unit ImagePaddingTop
		{
			get
			{
				return _imagePaddingTop;
			}
			set
			{
				_imagePaddingTop = value;
			}
		}

		/// <summary>
		/// Gets or sets the ImagePadding property of this item.
		/// </summary>
		[Category("Category.Appearance")]
		[Layout(LayoutType.Appearance)]
		[DefaultValue(typeof(Unit), "")]
		public virtual Unit ImagePaddingLeft
		{
			get
			{
				return _imagePaddingLeft;
			}
			set
			{
				_imagePaddingLeft = value;
			}
		}

		/// <summary>
		/// Gets or sets the ImagePadding property of this item.
		/// </summary>
		[DefaultValue(typeof(Unit), "")]
		[Category("Category.Appearance")]
		[Layout(LayoutType.Appearance)]
		public virtual Unit ImagePaddingRight
		{
			get
			{
				return _imagePaddingRight;
			}
			set
			{
				_imagePaddingRight = value;
			}
		}

		/// <summary>
		/// <para>Gets or sets the width of the item's image.</para>
		/// </summary>
		[DefaultValue(typeof(Unit), "")]
		[Category("Category.Appearance")]
		[Layout(LayoutType.Appearance)]
		[C1Description("C1PickerItem.ImageWidth")]
		[Json(true, true, "")]
		public virtual Unit ImageWidth
		{
			get
			{
				return _imageWidth;
			}
			set
			{
				// Checks only the numeric part, so an empty Unit passes and any negative length
				// throws HttpException whatever its unit.
				if (value.Value < 0)
				{
					throw new HttpException("Negative values for the 'width' property are not allowed");
				}
				_imageWidth = value;
			}
		}

		/// <summary>
		/// <para>Gets or sets the height of the item's image.</para>
		/// </summary>
		[DefaultValue(typeof(Unit), "")]
		[C1Description("C1PickerItem.ImageHeight")]
		[Category("Category.Appearance")]
		[Json(true, true, "")]
		[Layout(LayoutType.Appearance)]
		public virtual Unit ImageHeight
		{
			get
			{
				return _imageHeight;
			}
			set
			{
				// Same rule as ImageWidth: negative heights throw HttpException, empty passes.
				if (value.Value < 0)
				{
					throw new HttpException("Negative values for the 'height' property are not allowed");
				}
				_imageHeight = value;
			}
		}

		/// <summary>
		/// <para>Indicates the <see cref="Height"/>.</para>
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Unit Height
		{
			get { return base.Height; }
			set { base.Height = value; }
		}
	}

	public partial class C1PickerItem
	{
		/// <summary>
		/// Prefixes the "C1PickerItem" class only while the attributes are written and then
		/// restores CssClass, so the added class never persists.
		/// </summary>
		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			string cssClass = CssClass;
			string itemCssClass = "C1PickerItem";
			if (!string.IsNullOrEmpty(cssClass))
			{
				itemCssClass = itemCssClass + " " + cssClass;
			}
			CssClass = itemCssClass;

			// The item value is emitted as a "value" attribute on the div.
			writer.AddAttribute("value", Value);
			base.AddAttributesToRender(writer);

			CssClass = cssClass;
		}

		/// <summary>
		/// Renders the <see cref="C1PickerItem"/> control to the specified <see cref="HtmlTextWriter"/>.
		/// </summary>
		/// <param name="writer"><see cref="HtmlTextWriter"/> that represents the output stream to render 
		/// HTML content on the client.</param>
		protected override void Render(HtmlTextWriter writer)
		{
			base.Render(writer);
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			// Only Left and Right place an image; any other ImagePosition renders no image at all.
			if (ImagePosition == ImagePosition.Left)
			{
				RenderImage(writer);
			}

			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1TextNode");
			writer.RenderBeginTag(HtmlTextWriterTag.Span);
			string text = Text;

			if (_owner != null)
			{
				if (!string.IsNullOrEmpty(_owner.TextFormat))
				{
					// The owner's TextFormat is a composite format string with the text as
					// argument {0}; for example "{0} min" turns "5" into "5 min". Because the
					// argument is a string, numeric format specifiers do not apply to it.
					text = string.Format(_owner.TextFormat, text);
				}
			}

			// The text is encoded after formatting, so markup in the format string or the text is
			// shown literally.
			writer.Write(HttpUtility.HtmlEncode(text));

			writer.RenderEndTag();

			if (ImagePosition == ImagePosition.Right)
			{
				RenderImage(writer);
			}
		}

		private void RenderImage(HtmlTextWriter writer)
		{
			if (!string.IsNullOrEmpty(ImageUrl))
			{
				string imagePath = ImageUrl;
				// Needs both the owning picker and its view to be set; an item with an image that
				// is rendered outside a picker would throw here.
				string resolvedUrl = _owner.Owner.ResolveUrl(imagePath);
				writer.AddAttribute(HtmlTextWriterAttribute.Src, resolvedUrl);
				writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Image " + GetPositionClass(ImagePosition, imagePath));

				writer.AddAttribute(HtmlTextWriterAttribute.Alt, "IMG");
				writer.AddAttribute(HtmlTextWriterAttribute.Align, "middle");
				if (!ImagePaddingTop.IsEmpty)
				{
					writer.AddStyleAttribute(HtmlTextWriterStyle.MarginTop, ImagePaddingTop.ToString());
				}
				if (!ImagePaddingLeft.IsEmpty)
				{
					writer.AddStyleAttribute(HtmlTextWriterStyle.MarginLeft, ImagePaddingLeft.ToString());
				}
				if (!ImagePaddingRight.IsEmpty)
				{
					writer.AddStyleAttribute(HtmlTextWriterStyle.MarginRight, ImagePaddingRight.ToString());
				}
				if (!ImageWidth.IsEmpty)
				{
					writer.AddAttribute(HtmlTextWriterAttribute.Width, ImageWidth.ToString());
				}
				if (!ImageHeight.IsEmpty)
				{
					writer.AddAttribute(HtmlTextWriterAttribute.Height, ImageHeight.ToString());
				}
				if (!Enabled)
				{
					writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
				}
				writer.RenderBeginTag(HtmlTextWriterTag.Img);
				writer.RenderEndTag();
			}
		}

		internal static string GetPositionClass(ImagePosition imagePosition, string imagePath)
		{
			switch (imagePosition)
			{
				case ImagePosition.Left:
					return "C1LeftImage";
				case ImagePosition.Right:
					return "C1RightImage";
				// Any position other than Right gets the left-image class.
				default:
					return "C1LeftImage";
			}
		}

		internal void SetOwner(C1Picker owner, int index)
		{
			_owner = owner;
			_index = index;
		}

		IComponent IProxy.GetInnerComponent()
		{
			// Items not yet added to a picker have no designer component to proxy.
			if (_owner == null)
			{
				return null;
			}

			return _owner.Owner;
		}
	}
}
