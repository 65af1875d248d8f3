/*
 * Defines shared, named appearance settings for gauges: a brush filling, a font, a gradient, an
 * image, a map of value images and a shadow. Each one derives from GaugeElement3 and reads and
 * writes itself as XML. Every ReadXml sets each property from its attribute. When the attribute is
 * absent or empty, it falls back to a fixed default, and the matching WriteXml omits any value
 * equal to that same default, so attributes appear only for non-default values. Setters raise
 * NotifyChanged only when the stored value really changes, and they silently ignore values outside
 * their accepted range. The image-based classes wrap other objects and answer IGaugeElement
 * queries by forwarding to Owner().
 */
using System;
using System.Xml;

namespace C1.Win.C1Gauge
{
	#region CommonFilling2 sınıfı

	/// <summary>
	/// Holds a brush description: a brush type, two colors with separate opacities, a swap flag, a
	/// hatch style, a wrap mode and a texture image. Color.Empty is used as the "no color" state
	/// for both colors.
	/// </summary>
	public class CommonFilling : GaugeElement3
	{
		/// <summary>
		/// Every property is replaced in a fixed order, and any attribute that is missing resets
		/// its property to the default rather than keeping the previous value. Enum.Parse throws
		/// ArgumentException for a name that is not a member, so a bad brushType stops the read
		/// after only the name has been set. Example: an element carrying only a color gives
		/// SolidColor, that color, opacity 1.0 and no second color.
		/// </summary>
		internal override void ReadXml(XmlNode node)
		{
			Name(XmlAttributeHelper.ReadStringAttribute(node, "name", string.Empty));
			string text = XmlAttributeHelper.ReadStringAttribute(node, "brushType", string.Empty);
			if (text.Length > 0) {
				SetBrushType((C1GaugeBrushType)Enum.Parse(typeof(C1GaugeBrushType), text));
			} else {
				SetBrushType(C1GaugeBrushType.SolidColor);
			}
			text = XmlAttributeHelper.ReadStringAttribute(node, "color", string.Empty);

			if (text.Length > 0) {
				SetColor(GaugeHelper.ParseColor(text));
			} else {
				ClearColor();
			}
			// SetOpacity ignores a value outside 0..1 read from the file, so the property keeps
			// whatever value it held before the read rather than taking the 1.0 default.
			SetOpacity(XmlAttributeHelper.ReadDoubleAttribute(node, "opacity", 1.0));
			text = XmlAttributeHelper.ReadStringAttribute(node, "color2", string.Empty);

			if (text.Length > 0) {
				SetColor2(GaugeHelper.ParseColor(text));
			} else {
				ClearColor2();
			}
			SetOpacity2(XmlAttributeHelper.ReadDoubleAttribute(node, "opacity2", 1.0));
			SetSwapColors(XmlAttributeHelper.ReadBoolAttribute(node, "swapColors", false));
			text = XmlAttributeHelper.ReadStringAttribute(node, "hatchStyle", string.Empty);

			if (text.Length > 0) {
				SetHatchStyle((C1GaugeHatchStyle)Enum.Parse(typeof(C1GaugeHatchStyle), text));
			} else {
				SetHatchStyle(C1GaugeHatchStyle.BackwardDiagonal);
			}
			text = XmlAttributeHelper.ReadStringAttribute(node, "wrapMode", string.Empty);

			if (text.Length > 0) {
				SetWrapMode((System.Drawing.Drawing2D.WrapMode)Enum.Parse(typeof(System.Drawing.Drawing2D.WrapMode), text));
			} else {
				SetWrapMode(System.Drawing.Drawing2D.WrapMode.Tile);
			}
			SetTextureImage(XmlAttributeHelper.ReadImageAttribute(node, "textureImage"));
		}

		/// <summary>
		/// Each attribute is skipped when it equals the default ReadXml falls back to, so the
		/// defaults in both methods must be kept identical. Enum values are written by name through
		/// ToString, which is the form Enum.Parse reads back.
		/// </summary>
		internal override void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("commonFilling");
			XmlAttributeHelper.WriteStringAttribute(writer, "name", Name(), string.Empty);
			if (GetBrushType() != C1GaugeBrushType.SolidColor) {
				writer.WriteAttributeString("brushType", GetBrushType().ToString());
			}
			if (HasColor()) {
				writer.WriteAttributeString("color", GaugeHelper.ColorToString(GetColor()));
			}
			XmlAttributeHelper.WriteDoubleAttribute(writer, "opacity", GetOpacity(), 1.0);
			if (HasColor2()) {
				writer.WriteAttributeString("color2", GaugeHelper.ColorToString(GetColor2()));
			}
			XmlAttributeHelper.WriteDoubleAttribute(writer, "opacity2", GetOpacity2(), 1.0);
			XmlAttributeHelper.WriteBoolAttribute(writer, "swapColors", GetSwapColors(), false);
			if (GetHatchStyle() != C1GaugeHatchStyle.BackwardDiagonal) {
				writer.WriteAttributeString("hatchStyle", GetHatchStyle().ToString());
			}
			if (GetWrapMode() != System.Drawing.Drawing2D.WrapMode.Tile) {
				writer.WriteAttributeString("wrapMode", GetWrapMode().ToString());
			}
			XmlAttributeHelper.WriteImageAttribute(writer, "textureImage", GetTextureImage());
			writer.WriteEndElement();
		}

		internal override GaugeElement3 CreateInstance()
		{
			return new CommonFilling2();
		}

		/// <summary>
		/// Fields are assigned directly rather than through the setters, so no range checks run and
		/// NotifyChanged is not raised here. The texture Image reference is shared with the source,
		/// not duplicated. The cast throws InvalidCastException unless other is a CommonFilling2.
		/// </summary>
		internal override void CopyFrom(GaugeElement3 other)
		{
			CommonFilling2 source = (CommonFilling2)other;
			brushType = source.brushType;
			color = source.color;
			opacity = source.opacity;
			color2 = source.color2;
			opacity2 = source.opacity2;
			swapColors = source.swapColors;
			hatchStyle = source.hatchStyle;
			wrapMode = source.wrapMode;
			textureImage = source.textureImage;
		}

		#region Public properties

		public C1GaugeBrushType GetBrushType()
		{
			return brushType;
		}

		/// <summary>
		/// All setters in this class follow the same pattern: assign the value and notify only on a
		/// real change, so setting the same value again raises nothing.
		/// </summary>
		public void SetBrushType(C1GaugeBrushType value)
		{
			if (brushType != value) {
				brushType = value;
				NotifyChanged();
			}
		}

		public System.Drawing.Color GetColor()
		{
			return color;
		}

		public void SetColor(System.Drawing.Color value)
		{
			if (color != value) {
				color = value;
				NotifyChanged();
			}
		}

		/// <summary>
		/// HasColor decides whether WriteXml emits the color attribute, and ClearColor returns the
		/// property to the unset state. System.Drawing.Color equality compares more than the ARGB
		/// value, so a transparent black built with FromArgb is not Empty and counts as set.
		/// </summary>
		protected bool HasColor()
		{
			return GetColor() != System.Drawing.Color.Empty;
		}

		protected void ClearColor()
		{
			SetColor(System.Drawing.Color.Empty);
		}

		public double GetOpacity()
		{
			return opacity;
		}

		/// <summary>
		/// Values outside 0..1 are dropped, and NaN is dropped too because it fails both
		/// comparisons. Example: SetOpacity(1.2) keeps the current value, while SetOpacity(0.4)
		/// stores 0.4 and notifies.
		/// </summary>
		public void SetOpacity(double value)
		{
			if (opacity != value && value >= 0.0 && value <= 1.0) {
				opacity = value;
				NotifyChanged();
			}
		}

		public System.Drawing.Color GetColor2()
		{
			return color2;
		}

		public void SetColor2(System.Drawing.Color value)
		{
			if (color2 != value) {
				color2 = value;
				NotifyChanged();
			}
		}

		protected bool HasColor2()
		{
			return GetColor2() != System.Drawing.Color.Empty;
		}

		protected void ClearColor2()
		{
			SetColor2(System.Drawing.Color.Empty);
		}

		public double GetOpacity2()
		{
			return opacity2;
		}

		public void SetOpacity2(double value)
		{
			// Applies the same inclusive 0..1 rule as SetOpacity, but to the second color's
			// opacity.
			if (opacity2 != value && value >= 0.0 && value <= 1.0) {
				opacity2 = value;
				NotifyChanged();
			}
		}

		public bool GetSwapColors()
		{
			return swapColors;
		}

		public void SetSwapColors(bool value)
		{
			if (swapColors != value) {
				swapColors = value;
				NotifyChanged();
			}
		}

		public C1GaugeHatchStyle GetHatchStyle()
		{
			return hatchStyle;
		}

		public void SetHatchStyle(C1GaugeHatchStyle value)
		{
			if (hatchStyle != value) {
				hatchStyle = value;
				NotifyChanged();
			}
		}

		public System.Drawing.Image GetTextureImage()
		{
			return textureImage;
		}

		public void SetTextureImage(System.Drawing.Image value)
		{
			if (textureImage != value) {
				textureImage = value;
				NotifyChanged();
			}
		}

		public System.Drawing.Drawing2D.WrapMode GetWrapMode()
		{
			return wrapMode;
		}

		public void SetWrapMode(System.Drawing.Drawing2D.WrapMode value)
		{
			if (wrapMode != value) {
				wrapMode = value;
				NotifyChanged();
			}
		}
		#endregion

		#region private fields

		private double opacity = 1.0;
		private double opacity2 = 1.0;
		private System.Drawing.Color color = System.Drawing.Color.Empty;
		private System.Drawing.Color color2 = System.Drawing.Color.Empty;
		private C1GaugeBrushType brushType = C1GaugeBrushType.SolidColor;
		private C1GaugeHatchStyle hatchStyle = C1GaugeHatchStyle.BackwardDiagonal;
		private System.Drawing.Image textureImage;
		/// <summary>
		/// Left at the enum's zero value, WrapMode.Tile, which is also the default used by ReadXml
		/// and WriteXml.
		/// </summary>
		private System.Drawing.Drawing2D.WrapMode wrapMode;
		private bool swapColors;
		#endregion
	}

	#endregion

	#region CommonFont2 sınıfı

	/// <summary>
	/// Holds an optional color, font and font size, each with its own unset state: Color.Empty, a
	/// null Font and a NaN size.
	/// </summary>
	public class CommonFont : GaugeElement3
	{
		/// <summary>
		/// Missing attributes reset each property to its unset state. The font text is parsed by
		/// the Font TypeConverter under the invariant culture, the same culture WriteXml uses, so
		/// the text does not depend on the current culture's number format.
		/// </summary>
		internal override void ReadXml(XmlNode node)
		{
			Name(XmlAttributeHelper.ReadStringAttribute(node, "name", string.Empty));
			string text = XmlAttributeHelper.ReadStringAttribute(node, "color", string.Empty);
			if (text.Length > 0) {
				SetColor(GaugeHelper.ParseColor(text));
			} else {
				ClearColor();
			}
			text = XmlAttributeHelper.ReadStringAttribute(node, "font", string.Empty);

			if (text.Length > 0) {
				System.ComponentModel.TypeConverter converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(System.Drawing.Font));
				SetFont((System.Drawing.Font)converter.ConvertFromString(null, System.Globalization.CultureInfo.InvariantCulture, text));
			} else {
				SetFont(null);
			}
			// NaN is the default here, so a file with no fontSize attribute leaves the size unset.
			SetFontSize(XmlAttributeHelper.ReadDoubleAttribute(node, "fontSize", double.NaN));
		}

		internal override void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("commonFont");
			XmlAttributeHelper.WriteStringAttribute(writer, "name", Name(), string.Empty);
			if (HasColor()) {
				writer.WriteAttributeString("color", GaugeHelper.ColorToString(GetColor()));
			}
			// The font is written only when one is set. The converter packs the family, size and
			// style into a single invariant-culture string.
			if (GetFont() != null) {
				System.ComponentModel.TypeConverter converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(System.Drawing.Font));
				string fontText = converter.ConvertToString(null, System.Globalization.CultureInfo.InvariantCulture, GetFont());
				writer.WriteAttributeString("font", fontText);
			}
			XmlAttributeHelper.WriteDoubleAttribute(writer, "fontSize", GetFontSize(), double.NaN);
			writer.WriteEndElement();
		}

		internal override GaugeElement3 CreateInstance()
		{
			return new CommonFont2();
		}

		/// <summary>
		/// Assigns the fields directly, with no setter checks or notifications; the Font reference
		/// ends up shared between the two objects.
		/// </summary>
		internal override void CopyFrom(GaugeElement3 other)
		{
			CommonFont2 source = (CommonFont2)other;
			color = source.color;
			font = source.font;
			fontSize = source.fontSize;
		}

		#region Public properties

		public System.Drawing.Color GetColor()
		{
			return color;
		}

		public void SetColor(System.Drawing.Color value)
		{
			if (color != value) {
				color = value;
				NotifyChanged();
			}
		}

		protected bool HasColor()
		{
			return GetColor() != System.Drawing.Color.Empty;
		}

		protected void ClearColor()
		{
			SetColor(System.Drawing.Color.Empty);
		}

		public System.Drawing.Font GetFont()
		{
			return font;
		}

		public void SetFont(System.Drawing.Font value)
		{
			if (font != value) {
				font = value;
				NotifyChanged();
			}
		}

		public double GetFontSize()
		{
			return fontSize;
		}

		/// <summary>
		/// Only NaN (unset) or a strictly positive size is accepted; zero and negative sizes are
		/// ignored. Example: SetFontSize(0) leaves the size unchanged, while SetFontSize(9.5)
		/// stores it. Because NaN != NaN is true, a NaN argument always passes the first test.
		/// </summary>
		public void SetFontSize(double value)
		{
			if (fontSize != value) {

				if (double.IsNaN(value) || value > 0.0) {
					fontSize = value;
					NotifyChanged();
				}
			}
		}
		#endregion

		#region private fields

		private double fontSize = double.NaN;
		private System.Drawing.Color color = System.Drawing.Color.Empty;
		private System.Drawing.Font font;
		#endregion
	}

	#endregion

	#region CommonGradient2 sınıfı

	/// <summary>
	/// Holds gradient parameters: direction, falloff, a center point, focus, focus scales, a
	/// translation and a scale. Each setter applies its own range rule.
	/// </summary>
	public class CommonGradient : GaugeElement3
	{
		/// <summary>
		/// Each numeric attribute falls back to the same default WriteXml compares against. A file
		/// value that a setter rejects, such as a NaN center, a focus outside 0..1 or a negative
		/// scale, leaves the previous value in place.
		/// </summary>
		internal override void ReadXml(XmlNode node)
		{
			Name(XmlAttributeHelper.ReadStringAttribute(node, "name", string.Empty));
			string text = XmlAttributeHelper.ReadStringAttribute(node, "direction", string.Empty);
			if (text.Length > 0) {
				SetDirection((C1GaugeGradientDirection)Enum.Parse(typeof(C1GaugeGradientDirection), text));
			} else {
				SetDirection(C1GaugeGradientDirection.ForwardDiagonal);
			}
			text = XmlAttributeHelper.ReadStringAttribute(node, "falloff", string.Empty);

			if (text.Length > 0) {
				SetFalloff((C1GaugeGradientFalloff)Enum.Parse(typeof(C1GaugeGradientFalloff), text));
			} else {
				SetFalloff(C1GaugeGradientFalloff.Plain);
			}
			SetCenterPointX(XmlAttributeHelper.ReadDoubleAttribute(node, "centerPointX", 0.5));
			SetCenterPointY(XmlAttributeHelper.ReadDoubleAttribute(node, "centerPointY", 0.5));
			SetFocus(XmlAttributeHelper.ReadDoubleAttribute(node, "focus", 0.5));
			SetFocusScaleX(XmlAttributeHelper.ReadDoubleAttribute(node, "focusScaleX", 0.0));
			SetFocusScaleY(XmlAttributeHelper.ReadDoubleAttribute(node, "focusScaleY", 0.0));
			SetTranslateX(XmlAttributeHelper.ReadDoubleAttribute(node, "translateX", 0.0));
			SetTranslateY(XmlAttributeHelper.ReadDoubleAttribute(node, "translateY", 0.0));
			SetScaleX(XmlAttributeHelper.ReadDoubleAttribute(node, "scaleX", 1.0));
			SetScaleY(XmlAttributeHelper.ReadDoubleAttribute(node, "scaleY", 1.0));
		}

		/// <summary>
		/// Writes a commonGradient element, omitting every attribute that equals its read default.
		/// </summary>
		internal override void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("commonGradient");
			XmlAttributeHelper.WriteStringAttribute(writer, "name", Name(), string.Empty);
			if (GetDirection() != C1GaugeGradientDirection.ForwardDiagonal) {
				writer.WriteAttributeString("direction", GetDirection().ToString());
			}
			if (GetFalloff() != C1GaugeGradientFalloff.Plain) {
				writer.WriteAttributeString("falloff", GetFalloff().ToString());
			}
			XmlAttributeHelper.WriteDoubleAttribute(writer, "centerPointX", GetCenterPointX(), 0.5);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "centerPointY", GetCenterPointY(), 0.5);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "focus", GetFocus(), 0.5);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "focusScaleX", GetFocusScaleX(), 0.0);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "focusScaleY", GetFocusScaleY(), 0.0);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "translateX", GetTranslateX(), 0.0);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "translateY", GetTranslateY(), 0.0);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "scaleX", GetScaleX(), 1.0);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "scaleY", GetScaleY(), 1.0);
			writer.WriteEndElement();
		}

		internal override GaugeElement3 CreateInstance()
		{
			return new CommonGradient2();
		}

		/// <summary>
		/// Copies all eleven gradient fields directly, bypassing the setter checks and
		/// notifications; the cast requires other to be a CommonGradient2.
		/// </summary>
		internal override void CopyFrom(GaugeElement3 other)
		{
			CommonGradient2 source = (CommonGradient2)other;
			direction = source.direction;
			falloff = source.falloff;
			centerPointX = source.centerPointX;
			centerPointY = source.centerPointY;
			focus = source.focus;
			focusScaleX = source.focusScaleX;
			focusScaleY = source.focusScaleY;
			translateX = source.translateX;
			translateY = source.translateY;
			scaleX = source.scaleX;
			scaleY = source.scaleY;
		}

		#region Public properties

		public C1GaugeGradientDirection GetDirection()
		{
			return direction;
		}

		public void SetDirection(C1GaugeGradientDirection value)
		{
			if (direction != value) {
				direction = value;
				NotifyChanged();
			}
		}

		public C1GaugeGradientFalloff GetFalloff()
		{
			return falloff;
		}

		public void SetFalloff(C1GaugeGradientFalloff value)
		{
			if (falloff != value) {
				falloff = value;
				NotifyChanged();
			}
		}

		public double GetCenterPointX()
		{
			return centerPointX;
		}

		public void SetCenterPointX(double value)
		{
			// Every value except NaN is accepted here, including negative values, values above 1
			// and infinities.
			if (centerPointX != value && !double.IsNaN(value)) {
				centerPointX = value;
				NotifyChanged();
			}
		}

		public double GetCenterPointY()
		{
			return centerPointY;
		}

		public void SetCenterPointY(double value)
		{
			if (centerPointY != value && !double.IsNaN(value)) {
				centerPointY = value;
				NotifyChanged();
			}
		}

		public double GetFocus()
		{
			return focus;
		}

		public void SetFocus(double value)
		{
			// Focus is limited to the inclusive range 0..1. Example: 1.5 is ignored, while 0.25 is
			// stored and notifies.
			if (focus != value && value >= 0.0 && value <= 1.0) {
				focus = value;
				NotifyChanged();
			}
		}

		public double GetFocusScaleX()
		{
			return focusScaleX;
		}

		public void SetFocusScaleX(double value)
		{
			// Uses the same inclusive 0..1 rule as SetFocus.
			if (focusScaleX != value && value >= 0.0 && value <= 1.0) {
				focusScaleX = value;
				NotifyChanged();
			}
		}

		public double GetFocusScaleY()
		{
			return focusScaleY;
		}

		public void SetFocusScaleY(double value)
		{
			if (focusScaleY != value && value >= 0.0 && value <= 1.0) {
				focusScaleY = value;
				NotifyChanged();
			}
		}

		public double GetTranslateX()
		{
			return translateX;
		}

		public void SetTranslateX(double value)
		{
			// Only NaN is rejected; any other offset, including a negative one, is stored.
			if (translateX != value && !double.IsNaN(value)) {
				translateX = value;
				NotifyChanged();
			}
		}

		public double GetTranslateY()
		{
			return translateY;
		}

		public void SetTranslateY(double value)
		{
			if (translateY != value && !double.IsNaN(value)) {
				translateY = value;
				NotifyChanged();
			}
		}

		public double GetScaleX()
		{
			return scaleX;
		}

		public void SetScaleX(double value)
		{
			// Zero and positive scales are accepted. Negative values and NaN fail the >= test and
			// are ignored.
			if (scaleX != value && value >= 0.0) {
				scaleX = value;
				NotifyChanged();
			}
		}

		public double GetScaleY()
		{
			return scaleY;
		}

		public void SetScaleY(double value)
		{
			if (scaleY != value && value >= 0.0) {
				scaleY = value;
				NotifyChanged();
			}
		}
		#endregion

		#region private fields

		private double centerPointX = 0.5;
		private double centerPointY = 0.5;
		private double focus = 0.5;
		/// <summary>
		/// Zero-initialized, which matches the 0.0 default used when reading and writing
		/// focusScaleX.
		/// </summary>
		private double focusScaleX;
		private double focusScaleY;
		private double translateX;
		private double translateY;
		private double scaleX = 1.0;
		private double scaleY = 1.0;
		private C1GaugeGradientDirection direction = C1GaugeGradientDirection.ForwardDiagonal;
		private C1GaugeGradientFalloff falloff;
		#endregion
	}

	#endregion

	#region CommonImage2 sınıfı

	/// <summary>
	/// Wraps a GaugeImage created in the constructor, and every image property get and set is
	/// forwarded to it. Any validation or change tracking for those values therefore happens inside
	/// GaugeImage.
	/// </summary>
	public class CommonImage : GaugeElement3, IGaugeElement
	{
		/// <summary>
		/// Missing attributes reset to the defaults: width and height NaN, keepAspectRatio true,
		/// keepSize false, hue, saturation and lightness 0, and opacity 1.
		/// </summary>
		internal override void ReadXml(XmlNode node)
		{
			Name(XmlAttributeHelper.ReadStringAttribute(node, "name", string.Empty));
			SetWidth(XmlAttributeHelper.ReadDoubleAttribute(node, "width", double.NaN));
			SetHeight(XmlAttributeHelper.ReadDoubleAttribute(node, "height", double.NaN));
			// The keepAspectRatio attribute is passed to SetActive, which stores it as the
			// GaugeImage's keep-aspect-ratio flag.
			SetActive(XmlAttributeHelper.ReadBoolAttribute(node, "keepAspectRatio", true));
			SetKeepSize(XmlAttributeHelper.ReadBoolAttribute(node, "keepSize", false));
			string text = XmlAttributeHelper.ReadStringAttribute(node, "rotateFlipType", string.Empty);

			if (text.Length > 0) {
				SetRotateFlipType((C1GaugeRotateFlipType)Enum.Parse(typeof(C1GaugeRotateFlipType), text));
			} else {
				SetRotateFlipType(C1GaugeRotateFlipType.RotateNoneFlipNone);
			}
			SetHue(XmlAttributeHelper.ReadDoubleAttribute(node, "hue", 0.0));
			SetSaturation(XmlAttributeHelper.ReadDoubleAttribute(node, "saturation", 0.0));
			SetLightness(XmlAttributeHelper.ReadDoubleAttribute(node, "lightness", 0.0));
			SetOpacity(XmlAttributeHelper.ReadDoubleAttribute(node, "opacity", 1.0));
			SetImage(XmlAttributeHelper.ReadImageAttribute(node, "image"));
		}

		internal override void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("commonImage");
			XmlAttributeHelper.WriteStringAttribute(writer, "name", Name(), string.Empty);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "width", GetWidth(), double.NaN);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "height", GetHeight(), double.NaN);
			XmlAttributeHelper.WriteBoolAttribute(writer, "keepAspectRatio", GetKeepAspectRatio(), true);
			XmlAttributeHelper.WriteBoolAttribute(writer, "keepSize", GetKeepSize(), false);
			if (GetRotateFlipType() != C1GaugeRotateFlipType.RotateNoneFlipNone) {
				writer.WriteAttributeString("rotateFlipType", GetRotateFlipType().ToString());
			}
			XmlAttributeHelper.WriteDoubleAttribute(writer, "hue", GetHue(), 0.0);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "saturation", GetSaturation(), 0.0);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "lightness", GetLightness(), 0.0);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "opacity", GetOpacity(), 1.0);
			// The image written out is the source image, which GetOwner returns.
			XmlAttributeHelper.WriteImageAttribute(writer, "image", GetOwner());
			writer.WriteEndElement();
		}

		internal override GaugeElement3 CreateInstance()
		{
			return new CommonImage2();
		}

		/// <summary>
		/// The GaugeImage is created once here and kept for the object's lifetime; every property
		/// accessor depends on it.
		/// </summary>
		public CommonImage()
		{
			image = new GaugeImage(this);
		}

		/// <summary>
		/// Delegates to the GaugeImage's ResetRendering; the property values and the source image
		/// are not touched here.
		/// </summary>
		internal override void ReleaseResources()
		{
			image.ResetRendering();
		}

		/// <summary>
		/// Returns null when the element has no owner; otherwise it asks the owner for its
		/// container.
		/// </summary>
		GaugeContainer IGaugeElement.GetContainer()
		{
			if (Owner() == null) {
				return null;
			}
			return Owner().GetContainer();
		}

		GaugeBase IGaugeElement.GetOwner()
		{
			if (Owner() == null) {
				return null;
			}
			return Owner().GetOwner();
		}

		/// <summary>
		/// The bool argument is not used; the call maps to this element's parameterless
		/// NotifyChanged.
		/// </summary>
		void IGaugeElement.NotifyChanged(bool value)
		{
			NotifyChanged();
		}

		/// <summary>
		/// Unlike the other CopyFrom methods in this file, this one copies through the public
		/// setters, so each value passes through GaugeImage. The source image reference is shared,
		/// and the cast requires a CommonImage2.
		/// </summary>
		internal override void CopyFrom(GaugeElement3 other)
		{
			CommonImage2 source = (CommonImage2)other;
			SetWidth(source.GetWidth());
			SetHeight(source.GetHeight());
			SetActive(source.GetKeepAspectRatio());
			SetKeepSize(source.GetKeepSize());
			SetRotateFlipType(source.GetRotateFlipType());
			SetHue(source.GetHue());
			SetSaturation(source.GetSaturation());
			SetLightness(source.GetLightness());
			SetOpacity(source.GetOpacity());
			SetImage(source.GetOwner());
		}

		#region internal properties

		internal GaugeImage GetGaugeImage()
		{
			return image;
		}

		#endregion

		#region Public properties

		public double GetWidth()
		{
			return image.GetWidth();
		}

		public void SetWidth(double value)
		{
			image.SetWidth(value);
		}

		public double GetHeight()
		{
			return image.GetHeight();
		}

		public void SetHeight(double value)
		{
			image.SetHeight(value);
		}

		/// <summary>
		/// Returns the wrapped GaugeImage's source image, not an owner object.
		/// </summary>
		public System.Drawing.Image GetOwner()
		{
			return image.GetSourceImage();
		}

		public void SetImage(System.Drawing.Image value)
		{
			image.SetSourceImage(value);
		}

		public bool GetKeepAspectRatio()
		{
			return image.GetKeepAspectRatio();
		}

		/// <summary>
		/// Sets the keep-aspect-ratio flag of the wrapped GaugeImage.
		/// </summary>
		public void SetActive(bool value)
		{
			image.SetKeepAspectRatio(value);
		}

		public bool GetKeepSize()
		{
			return image.GetKeepSize();
		}

		public void SetKeepSize(bool value)
		{
			image.SetKeepSize(value);
		}

		public C1GaugeRotateFlipType GetRotateFlipType()
		{
			return image.GetRotateFlipType();
		}

		public void SetRotateFlipType(C1GaugeRotateFlipType value)
		{
			image.SetRotateFlipType(value);
		}

		public double GetHue()
		{
			return image.GetHue();
		}

		public void SetHue(double value)
		{
			image.SetHue(value);
		}

		public double GetSaturation()
		{
			return image.GetSaturation();
		}

		public void SetSaturation(double value)
		{
			image.SetSaturation(value);
		}

		public double GetLightness()
		{
			return image.GetLightness();
		}

		public void SetLightness(double value)
		{
			image.SetLightness(value);
		}

		public double GetOpacity()
		{
			return image.GetOpacity();
		}

		public void SetOpacity(double value)
		{
			image.SetOpacity(value);
		}
		#endregion
		#region private fields
		private GaugeImage image;
		#endregion
	}

	#endregion

	#region ImageMap sınıfı

	/// <summary>
	/// Keeps an id and a collection of ValueImage items. Its XML is split in two parts: a content
	/// element (imageMap) with the name, the id and each item's own XML, and a separate view
	/// element (imageMapView) with the id and each item's appearance.
	/// </summary>
	public class CommonImageMap : GaugeElement3, IGaugeElement
	{
		/// <summary>
		/// Clears the collection with DetachAll before reading, so the result holds exactly the
		/// valueImage children of the node. The id from the file replaces the one assigned in the
		/// constructor.
		/// </summary>
		internal override void ReadXml(XmlNode node)
		{
			Name(XmlAttributeHelper.ReadStringAttribute(node, "name", string.Empty));
			SetId(XmlAttributeHelper.ReadViewTag(node));
			GetValueImages().DetachAll();
			// The path is relative to node. When the valueImages wrapper is absent, no nodes are
			// selected and the collection stays empty.
			foreach (XmlNode imageNode in node.SelectNodes("valueImages/valueImage")) {
				ValueImage valueImage = new ValueImage();
				// Each item joins the collection before its own ReadXml runs, so it is already
				// attached while its attributes are read.
				GetValueImages().AddImage(valueImage);
				valueImage.ReadXml(imageNode);
			}
		}

		internal override void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("imageMap");
			XmlAttributeHelper.WriteStringAttribute(writer, "name", Name(), string.Empty);
			XmlAttributeHelper.WriteViewTag(writer, GetId());
			// The valueImages wrapper is written only when there are items; ReadXml treats its
			// absence as an empty collection.
			if (HasValueImages() == true) {
				writer.WriteStartElement("valueImages");
				foreach (ValueImage valueImage in GetValueImages()) {
					valueImage.WriteXml(writer);
				}
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Applies appearance data to items that already exist, matched by id, so ReadXml must have
		/// filled the collection first. View nodes whose id matches no item are skipped. Example:
		/// view ids 5 and 9 with only item 5 present update item 5 alone.
		/// </summary>
		internal void LoadViewFromXml(XmlNode node)
		{
			foreach (XmlNode viewNode in node.SelectNodes("valueImages/valueImageView")) {
				long imageId = XmlAttributeHelper.ReadViewTag(viewNode);
				ValueImage valueImage = GetValueImages().FindById(imageId);
				if (valueImage != null) {
					valueImage.ReadAppearance(viewNode);
				}
			}
		}

		/// <summary>
		/// This is the counterpart of LoadViewFromXml. Because loading matches items by id, the
		/// order in which items are written does not matter.
		/// </summary>
		internal void SaveViewToXml(XmlWriter writer)
		{
			writer.WriteStartElement("imageMapView");
			XmlAttributeHelper.WriteViewTag(writer, GetId());
			if (HasValueImages() == true) {
				writer.WriteStartElement("valueImages");
				foreach (ValueImage valueImage in GetValueImages()) {
					valueImage.WriteAppearance(writer);
				}
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		internal override GaugeElement3 CreateInstance()
		{
			return new ImageMap();
		}

		public CommonImageMap()
		{
			// Each new map gets a fresh id from GaugeHelper.NextId; ReadXml and SetId can later
			// replace it.
			id = GaugeHelper.NextId();
			valueImages = new ValueImageCollection(this);
		}

		/// <summary>
		/// Clones each source item through ICloneable and appends the clone. The collection is not
		/// cleared first, so items already present stay. The cast requires an ImageMap.
		/// </summary>
		internal override void CopyFrom(GaugeElement3 other)
		{
			ImageMap source = (ImageMap)other;
			foreach (ValueImage valueImage in source.valueImages) {
				valueImages.AddImage((ValueImage)((System.ICloneable)valueImage).Clone());
			}
		}

		/// <summary>
		/// Detaches every value image, which leaves the collection empty.
		/// </summary>
		internal override void ReleaseResources()
		{
			valueImages.DetachAll();
		}

		GaugeContainer IGaugeElement.GetContainer()
		{
			if (Owner() == null) {
				return null;
			}
			return Owner().GetContainer();
		}

		GaugeBase IGaugeElement.GetOwner()
		{
			if (Owner() == null) {
				return null;
			}
			return Owner().GetOwner();
		}

		void IGaugeElement.NotifyChanged(bool value)
		{
			NotifyChanged();
		}

		#region public properties
		public long GetId()
		{
			return id;
		}

		/// <summary>
		/// Unlike the other setters in this file, this one stores the id without raising
		/// NotifyChanged.
		/// </summary>
		public void SetId(long value)
		{
			id = value;
		}

		public ValueImageCollection GetValueImages()
		{
			return valueImages;
		}

		protected bool HasValueImages()
		{
			return valueImages.Count > 0;
		}
		#endregion

		#region private fields

		private long id;
		private ValueImageCollection valueImages;
		#endregion
	}

	#endregion

	#region CommonShadow2 sınıfı

	/// <summary>
	/// Holds shadow settings: opacity, color, x and y offsets, and visibility. NaN opacity or
	/// offsets mean unset, and Color.Empty means no color.
	/// </summary>
	public class CommonShadow : GaugeElement3
	{
		internal override void ReadXml(XmlNode node)
		{
			Name(XmlAttributeHelper.ReadStringAttribute(node, "name", string.Empty));
			// NaN is the default here, so a file without an opacity attribute leaves the opacity
			// unset.
			SetOpacity(XmlAttributeHelper.ReadDoubleAttribute(node, "opacity", double.NaN));
			string text = XmlAttributeHelper.ReadStringAttribute(node, "color", string.Empty);
			if (text.Length > 0) {
				SetColor(GaugeHelper.ParseColor(text));
			} else {
				ClearColor();
			}
			SetOffsetX(XmlAttributeHelper.ReadDoubleAttribute(node, "offsetX", double.NaN));
			SetOffsetY(XmlAttributeHelper.ReadDoubleAttribute(node, "offsetY", double.NaN));
			SetVisible(XmlAttributeHelper.ReadBoolAttribute(node, "visible", false));
		}

		internal override void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("commonShadow");
			XmlAttributeHelper.WriteStringAttribute(writer, "name", Name(), string.Empty);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "opacity", GetOpacity(), double.NaN);
			if (HasColor()) {
				writer.WriteAttributeString("color", GaugeHelper.ColorToString(GetColor()));
			}
			XmlAttributeHelper.WriteDoubleAttribute(writer, "offsetX", GetOffsetX(), double.NaN);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "offsetY", GetOffsetY(), double.NaN);
			XmlAttributeHelper.WriteBoolAttribute(writer, "visible", GetVisible(), false);
			writer.WriteEndElement();
		}

		internal override GaugeElement3 CreateInstance()
		{
			return new CommonShadow2();
		}

		/// <summary>
		/// Copies the five fields directly, without setter checks or notifications; the cast
		/// requires a CommonShadow2.
		/// </summary>
		internal override void CopyFrom(GaugeElement3 other)
		{
			CommonShadow2 source = (CommonShadow2)other;
			opacity = source.opacity;
			color = source.color;
			offsetX = source.offsetX;
			offsetY = source.offsetY;
			visible = source.visible;
		}

		#region Public properties

		public double GetOpacity()
		{
			return opacity;
		}

		/// <summary>
		/// Uses double.Equals, which, unlike !=, treats NaN as equal to NaN, so setting NaN again
		/// does not notify. The accepted values are 0..1 or NaN. Example: 1.3 is ignored, while NaN
		/// is stored as unset.
		/// </summary>
		public void SetOpacity(double value)
		{
			if (!opacity.Equals(value)) {

				if (value >= 0.0 && value <= 1.0 || double.IsNaN(value)) {
					opacity = value;
					NotifyChanged();
				}
			}
		}

		public System.Drawing.Color GetColor()
		{
			return color;
		}

		public void SetColor(System.Drawing.Color value)
		{
			if (color != value) {
				color = value;
				NotifyChanged();
			}
		}

		protected bool HasColor()
		{
			return color != System.Drawing.Color.Empty;
		}

		protected void ClearColor()
		{
			SetColor(System.Drawing.Color.Empty);
		}

		public double GetOffsetX()
		{
			return offsetX;
		}

		public void SetOffsetX(double value)
		{
			// Any value is accepted, including NaN and negatives. The Equals test keeps a repeated
			// NaN from raising a notification.
			if (!offsetX.Equals(value)) {
				offsetX = value;
				NotifyChanged();
			}
		}

		public double GetOffsetY()
		{
			return offsetY;
		}

		public void SetOffsetY(double value)
		{
			if (!offsetY.Equals(value)) {
				offsetY = value;
				NotifyChanged();
			}
		}

		public bool GetVisible()
		{
			return visible;
		}

		public void SetVisible(bool value)
		{
			if (visible != value) {
				visible = value;
				NotifyChanged();
			}
		}
		#endregion

		#region private fields

		private double opacity = double.NaN;
		private double offsetX = double.NaN;
		private double offsetY = double.NaN;
		private System.Drawing.Color color = System.Drawing.Color.Empty;
		/// <summary>
		/// Defaults to false, which matches the default ReadXml and WriteXml use for the visible
		/// attribute.
		/// </summary>
		private bool visible;
		#endregion
	}
	#endregion
}
