using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Globalization;
using System.Windows.Browser;
#if FENNORA
using FennoRa.RichTextBox;
#else
using C1.Phone.RichTextBox;
#endif

#if FENNORA
namespace FennoRa.RichTextBox.Documents
#else
namespace C1.Phone.RichTextBox.Documents
#endif
{
    // Converts from and to HTML
    // HTML elements map to container TextElement (Paragraph, Span, etc).
    // The CSS is translated to actual formatting.

    public class HtmlFilter
    {
        private const char ZeroWidthSpace = '\u200B';
        private const char LineSeparator = '\u2028';
        private const char NonBreakingSpace = '\u00A0';
        private List<StyleMapping> _styleMappings;

        // HTML elements used on initialization.
        private List<ElementMapping> _elementMappings;

        #region StyleMappings

        private void InitializeStyleMappings()
        {
            _styleMappings = new List<StyleMapping>();
            _styleMappings.Add(Identity<FontFamily>(C1TextElement.FontFamilyProperty, CssProperty.FontFamily));
            _styleMappings.Add(Identity<FontStyle>(C1TextElement.FontStyleProperty, CssProperty.FontStyle));
            _styleMappings.Add(Mapping(C1TextElement.FontWeightProperty, CssProperty.FontWeight, ApplyFontWeight));
            _styleMappings.Add(AbsoluteLengthMapping(C1TextElement.FontSizeProperty, CssProperty.FontSize, ApplyFontSize));
            _styleMappings.Add(Identity<C1TextDecorationCollection>(C1TextElement.TextDecorationsProperty, CssProperty.TextDecoration));
            _styleMappings.Add(Identity<Brush>(C1TextElement.ForegroundProperty, CssProperty.Color));
            _styleMappings.Add(new StyleMapping(C1TextElement.BackgroundProperty, new CssProperty[] { CssProperty.BackgroundColor, CssProperty.BackgroundImage }, ApplyBackground, ComputeBackground));
            _styleMappings.Add(Identity<Brush>(C1TextElement.BorderBrushProperty, new CssProperty[] { CssProperty.BorderLeftColor, CssProperty.BorderTopColor, CssProperty.BorderRightColor, CssProperty.BorderBottomColor }));
            _styleMappings.Add(ThicknessMap(C1TextElement.MarginProperty, CssProperty.MarginLeft, CssProperty.MarginTop, CssProperty.MarginRight, CssProperty.MarginBottom));
            _styleMappings.Add(ThicknessMap(C1TextElement.PaddingProperty, CssProperty.PaddingLeft, CssProperty.PaddingTop, CssProperty.PaddingRight, CssProperty.PaddingBottom));
            _styleMappings.Add(new StyleMapping(C1TextElement.BorderThicknessProperty, new CssProperty[] { CssProperty.BorderLeftWidth, CssProperty.BorderTopWidth, CssProperty.BorderRightWidth, CssProperty.BorderBottomWidth }, ApplyBorderThickness, ComputeBorderThickness));
            _styleMappings.Add(CornerRadiusMap());
            _styleMappings.Add(Identity<Cursor>(C1TextElement.CursorProperty, CssProperty.Cursor));
            _styleMappings.Add(Identity<C1VerticalAlignment>(C1TextElement.VerticalAlignmentProperty, CssProperty.VerticalAlign));
            _styleMappings.Add(Mapping(C1TextElement.LineHeightProperty, CssProperty.LineHeight, ApplyLineHeight));
            _styleMappings.Add(new StyleMapping(C1TextElement.VisibilityProperty, new CssProperty[] { CssProperty.Visibility, CssProperty.Display }, ApplyVisibility, ComputeVisibility));
            _styleMappings.Add(Identity<C1TextAlignment>(C1Block.TextAlignmentProperty, CssProperty.TextAlign));
            _styleMappings.Add(AbsoluteLengthMapping(C1Block.TextIndentProperty, CssProperty.TextIndent, ApplyTextIndent));
            _styleMappings.Add(Identity<TextMarkerStyle>(C1List.MarkerStyleProperty, CssProperty.ListStyleType));
            _styleMappings.Add(new StyleMapping(C1List.MarkerImageProperty, new CssProperty[] { CssProperty.ListStyleImage }, ApplyMarkerImage, ComputeMarkerImage));
            _styleMappings.Add(new StyleMapping(C1Table.BorderSpacingProperty, new CssProperty[] { CssProperty.BorderSpacing }, ApplyBorderSpacing, ComputeBorderSpacing));
            _styleMappings.Add(Identity<bool>(C1Table.BorderCollapseProperty, CssProperty.BorderCollapse));
            _styleMappings.Add(Identity<string>(WhitespaceProperty, CssProperty.Whitespace));
            _styleMappings.Add(LengthMapping(C1TextElement.WidthProperty, CssProperty.Width));
            _styleMappings.Add(LengthMapping(C1TextElement.HeightProperty, CssProperty.Height));
            _styleMappings.Add(Identity<bool>(C1TextElement.IsEditableProperty, CssProperty.C1Editable));
            _styleMappings.Add(Identity<PageBreak>(C1Block.PageBreakBeforeProperty, CssProperty.PageBreakBefore));
            _styleMappings.Add(Identity<PageBreak>(C1Block.PageBreakAfterProperty, CssProperty.PageBreakAfter));
            _styleMappings.Add(LengthMapping(C1TextElement.MaxWidthProperty, CssProperty.MaxWidth));
            _styleMappings.Add(LengthMapping(C1TextElement.MaxHeightProperty, CssProperty.MaxHeight));
            _styleMappings.Add(LengthMapping(C1TextElement.MinWidthProperty, CssProperty.MinWidth));
            _styleMappings.Add(LengthMapping(C1TextElement.MinHeightProperty, CssProperty.MinHeight));
        }

        /// <summary>
        /// Returns the first mapping that lists the CSS property, so a property must appear in only
        /// one mapping for import to be unambiguous.
        /// </summary>
        internal StyleMapping FindMapping(CssProperty property)
        {
            foreach(var m in this._styleMappings)
                foreach (var a in m.CssProperties)
                    if (a == property)
                        return m;
            return null;
        }

        /// <summary>
        /// Each mapping runs once per matching computed property, so mappings with several CSS
        /// properties may apply more than once; they must give the same result each time.
        /// </summary>
        internal void ApplyComputedStyle(C1HtmlElement htmlElement, C1TextElement element)
        {
            foreach(var s in htmlElement.ComputedStyle)
            {
                StyleMapping m = FindMapping(s.Key);
                if (m != null) m.Apply(htmlElement, element);
            }
        }

        internal void ComputeStyle(C1TextElement element, C1HtmlElement htmlElement)
        {
            foreach (var style in element.Style)
            {
                var s = _styleMappings.FirstOrDefault(m => m.StyleProperty == style.Key);
                if (s != null)
                    s.Compute(element, htmlElement);
            }
        }

        private static StyleMapping Mapping(StyleProperty styleProperty, CssProperty cssProperty, Action<C1HtmlElement, C1TextElement> apply)
        {
            return new StyleMapping(styleProperty, new CssProperty[] { cssProperty }, apply, IdentityCompute(styleProperty, cssProperty));
        }

        private static StyleMapping AbsoluteLengthMapping(StyleProperty styleProperty, CssProperty cssProperty, Action<C1HtmlElement, C1TextElement> apply)
        {
            // A double stored in the style is written back as a px length so it can be serialized
            // as CSS.
            return new StyleMapping(styleProperty, new CssProperty[] { cssProperty }, apply, (el, hEl) =>
            {
                object value;
                if (el.Style.TryGetValue(styleProperty, out value))
                {
                    if (value is double)
                        value = new C1CssLength((double)value, C1CssUnit.Px);
                    hEl.ComputedStyle[cssProperty] = value;
                }
            });
        }

        private StyleMapping Identity<T>(StyleProperty styleProperty, params CssProperty[] cssProperties)
        {
            return new StyleMapping(styleProperty, cssProperties, (hEl, el) =>
            {
                object value;
                foreach(CssProperty cssProp in cssProperties)
                {
                    if(hEl.TryGetStyleValue(cssProp, out value))
                    {
                        // Values of the target type (or null for reference types) are set
                        // directly. A Func<T> is a deferred value, such as a brush that must be
                        // created on the UI thread, and goes through Dispatch. Any other type is
                        // ignored.
                        if ((value == null && !typeof(T).IsValueType) || (value != null && typeof(T).IsAssignableFrom(value.GetType())))
                            el.InternalSetValue<T>(styleProperty, (T)value);
                        else if(value is Func<T>)
                            Dispatch<T>(el, styleProperty, value);
                    }
                }
            }, IdentityCompute(styleProperty, cssProperties));
        }

        private static Action<C1TextElement, C1HtmlElement> IdentityCompute(StyleProperty styleProperty, params CssProperty[] cssProperties)
        {
            return (el, hEl) =>
            {
                object value;
                if (el.Style.TryGetValue(styleProperty, out value))
                {
                    foreach(var cssProp in cssProperties)
                        hEl.ComputedStyle[cssProp] = value;
                }
            };
        }

        private static StyleMapping LengthMapping(StyleProperty styleProperty, CssProperty cssProperty)
        {
            return new StyleMapping(styleProperty, new CssProperty[] { cssProperty }, (hEl, el) =>
            {
                object value;
                if(hEl.TryGetStyleValue(cssProperty, out value) && value is C1CssLength)
                {
                    C1CssLength length = (C1CssLength)value;
                    // Percentages are kept as percent; every other unit is converted to whole
                    // pixels.
                    el.InternalSetValue<C1Length>(styleProperty, 
                        length.Unit == C1CssUnit.Percent ? new C1Length(length.Value, C1LengthUnitType.Percent) : new C1Length(ComputeLength(el, length)));
                }
            }, (el, hEl) =>
            {
                object value;
                if (el.Style.TryGetValue(styleProperty, out value) && value is C1Length)
                {
                    C1Length length = (C1Length)value;
                    // Auto and other unit types write nothing, so the CSS property stays unset.
                    switch (length.UnitType)
                    {
                        case C1LengthUnitType.Percent:
                            hEl.ComputedStyle[cssProperty] = new C1CssLength(length.Value, C1CssUnit.Percent);
                            break;
                        case C1LengthUnitType.Pixel:
                            hEl.ComputedStyle[cssProperty] = new C1CssLength(length.Value, C1CssUnit.Px);
                            break;
                    }
                }
            });
        }

        private static StyleMapping ThicknessMap(StyleProperty prop, CssProperty left, CssProperty top, CssProperty right, CssProperty bottom)
        {
            return new StyleMapping(prop, new CssProperty[] { left, top, right, bottom }, (hEl, el) =>
            {
                var value = GetThickness(hEl, el, left, top, right, bottom);
                el.InternalSetValue(prop, value);
            }, (el, hEl) =>
            {
                if (!el.Style.ContainsKey(prop))
                    return;
                SetThickness(el.GetValue<Thickness>(prop), hEl, left, top, right, bottom);
            });
        }

        private static void SetThickness(Thickness thickness, C1HtmlElement hEl, CssProperty left, CssProperty top, CssProperty right, CssProperty bottom)
        {
            hEl.ComputedStyle[left] = new C1CssLength(thickness.Left, C1CssUnit.Px);
            hEl.ComputedStyle[top] = new C1CssLength(thickness.Top, C1CssUnit.Px);
            hEl.ComputedStyle[right] = new C1CssLength(thickness.Right, C1CssUnit.Px);
            hEl.ComputedStyle[bottom] = new C1CssLength(thickness.Bottom, C1CssUnit.Px);
        }

        private static Thickness GetThickness(C1HtmlElement hEl, C1TextElement el, CssProperty left, CssProperty top, CssProperty right, CssProperty bottom)
        {
            Thickness thickness = new Thickness();
            object value;
            if (hEl.TryGetStyleValue(left, out value) && value is C1CssLength)
                thickness.Left = ComputeLength(el, (C1CssLength)value);
            if (hEl.TryGetStyleValue(top, out value) && value is C1CssLength)
                thickness.Top = ComputeLength(el, (C1CssLength)value);
            if (hEl.TryGetStyleValue(right, out value) && value is C1CssLength)
                thickness.Right = ComputeLength(el, (C1CssLength)value);
            if (hEl.TryGetStyleValue(bottom, out value) && value is C1CssLength)
                thickness.Bottom = ComputeLength(el, (C1CssLength)value);
            return thickness;
        }

        private static StyleMapping CornerRadiusMap()
        {
            var bottomLeft = CssProperty.BorderBottomLeftRadius;
            var topLeft = CssProperty.BorderTopLeftRadius;
            var topRight = CssProperty.BorderTopRightRadius;
            var bottomRight = CssProperty.BorderBottomRightRadius;
            return new StyleMapping(C1TextElement.CornerRadiusProperty, new CssProperty[] { bottomLeft, topLeft, topRight, bottomRight }, (hEl, el) =>
            {
                var cornerRadius = new CornerRadius();
                object value;
                if (hEl.TryGetStyleValue(bottomLeft, out value) && value is C1CssLength)
                    cornerRadius.BottomLeft = ComputeLength(el, (C1CssLength)value);
                if (hEl.TryGetStyleValue(topLeft, out value) && value is C1CssLength)
                    cornerRadius.TopLeft = ComputeLength(el, (C1CssLength)value);
                if (hEl.TryGetStyleValue(topRight, out value) && value is C1CssLength)
                    cornerRadius.TopRight = ComputeLength(el, (C1CssLength)value);
                if (hEl.TryGetStyleValue(bottomRight, out value) && value is C1CssLength)
                    cornerRadius.BottomRight = ComputeLength(el, (C1CssLength)value);
                el.InternalSetValue(C1TextElement.CornerRadiusProperty, cornerRadius);
            }, (el, hEl) =>
            {
                if (!el.Style.ContainsKey(C1TextElement.CornerRadiusProperty))
                    return;
                var cornerRadius = el.CornerRadius;
                hEl.ComputedStyle[bottomLeft] = new C1CssLength(cornerRadius.BottomLeft, C1CssUnit.Px);
                hEl.ComputedStyle[topLeft] = new C1CssLength(cornerRadius.TopLeft, C1CssUnit.Px);
                hEl.ComputedStyle[topRight] = new C1CssLength(cornerRadius.TopRight, C1CssUnit.Px);
                hEl.ComputedStyle[bottomRight] = new C1CssLength(cornerRadius.BottomRight, C1CssUnit.Px);
            });
        }

        /// <summary>
        /// A side with no border-style, or with none or hidden, gets zero width even when a width
        /// was given. Without a left border colour, the border takes the CSS color, or else the
        /// element's foreground once dispatched.
        /// </summary>
        private void ApplyBorderThickness(C1HtmlElement hEl, C1TextElement el)
        {
            object value;
            var thickness = GetThickness(hEl, el, CssProperty.BorderLeftWidth, CssProperty.BorderTopWidth, CssProperty.BorderRightWidth, CssProperty.BorderBottomWidth);
            Func<CssProperty, bool> isZero = p => !hEl.TryGetStyleValue(p, out value) || "none".Equals(value) || "hidden".Equals(value);
            if (isZero(CssProperty.BorderLeftStyle))
                thickness.Left = 0;
            if (isZero(CssProperty.BorderTopStyle))
                thickness.Top = 0;
            if (isZero(CssProperty.BorderRightStyle))
                thickness.Right = 0;
            if (isZero(CssProperty.BorderBottomStyle))
                thickness.Bottom = 0;
            el.InternalSetValue(C1TextElement.BorderThicknessProperty, thickness);
            if (!hEl.TryGetStyleValue(CssProperty.BorderLeftColor, out value))
            {
                if (hEl.TryGetStyleValue(CssProperty.Color, out value))
                    Dispatch<Brush>(el, C1TextElement.BorderBrushProperty, value);
                else
                    Dispatch(() => el.InternalSetValue(C1TextElement.BorderBrushProperty, el.Foreground));
            }
        }

        /// <summary>
        /// Export always writes solid style for all four sides, since import would zero any side
        /// without a style.
        /// </summary>
        private static void ComputeBorderThickness(C1TextElement element, C1HtmlElement htmlElement)
        {
            Thickness thickness = element.BorderThickness;
            SetThickness(thickness, htmlElement, CssProperty.BorderLeftWidth, CssProperty.BorderTopWidth, CssProperty.BorderRightWidth, CssProperty.BorderBottomWidth);
            htmlElement.ComputedStyle[CssProperty.BorderLeftStyle] = htmlElement.ComputedStyle[CssProperty.BorderTopStyle] =
                htmlElement.ComputedStyle[CssProperty.BorderRightStyle] = htmlElement.ComputedStyle[CssProperty.BorderBottomStyle] = "solid";
        }

        private static void ApplyFontWeight(C1HtmlElement htmlElement, C1TextElement element)
        {
            object fontWeight;
            if (htmlElement.TryGetStyleValue(CssProperty.FontWeight, out fontWeight))
            {
                if ("lighter".Equals(fontWeight))
                    fontWeight = TextHelper.Lighter(element.FontWeight);
                else if ("bolder".Equals(fontWeight))
                    fontWeight = TextHelper.Bolder(element.FontWeight);
                if (fontWeight is FontWeight)
                    element.InternalSetValue(C1TextElement.FontWeightProperty, (FontWeight)fontWeight);
            }
        }

        /// <summary>
        /// "smaller" and "larger" step by 2px from the current size. A percentage scales it, e.g.
        /// 150% of 12 gives 18. Other lengths go through ComputeLengthUnrounded.
        /// </summary>
        private static void ApplyFontSize(C1HtmlElement htmlElement, C1TextElement element)
        {
            object fontSize;
            if(htmlElement.TryGetStyleValue(CssProperty.FontSize, out fontSize))
            {
                if ("smaller".Equals(fontSize))
                    fontSize = element.FontSize - 2;
                else if ("larger".Equals(fontSize))
                    fontSize = element.FontSize + 2;
                else if(fontSize is C1CssLength)
                {
                    C1CssLength length = (C1CssLength)fontSize;
                    fontSize = length.Unit == C1CssUnit.Percent ? element.FontSize * (length.Value / 100) : ComputeLengthUnrounded(element, length);
                }
                if (fontSize is double)
                    element.InternalSetValue(C1TextElement.FontSizeProperty, (double)fontSize);
            }
        }

        private static void ApplyTextIndent(C1HtmlElement htmlElement, C1TextElement element)
        {
            object textIndent;
            if(htmlElement.TryGetStyleValue(CssProperty.TextIndent, out textIndent) && textIndent is C1CssLength)
                element.InternalSetValue(C1Block.TextIndentProperty, ComputeLength(element, (C1CssLength)textIndent));
        }

        /// <summary>
        /// An image background is set with a failure handler. If the image fails to load while it
        /// is still the background, the background colour replaces it; a deferred colour is
        /// evaluated at that point. A NotSupportedException from an unsupported image URI leaves
        /// the background unchanged.
        /// </summary>
        private void ApplyBackground(C1HtmlElement htmlElement, C1TextElement element)
        {
            object backgroundColor = null, backgroundImage;
            if(htmlElement.TryGetStyleValue(CssProperty.BackgroundColor, out backgroundImage))
            {
                backgroundColor = backgroundImage;
            }
            if(htmlElement.TryGetStyleValue(CssProperty.BackgroundImage, out backgroundImage) && backgroundImage is Uri)
            {
                try
                {
                    var imageUri = ResolveUri(htmlElement, (Uri)backgroundImage);
                    var image = new BitmapImage(imageUri);
                    var brush = new ImageBrush() { ImageSource = image };
                    // The check against brush keeps a late failure from replacing a background
                    // that was changed in the meantime.
                    EventHandler<ExceptionRoutedEventArgs> onFail = (sender, e) =>
                    {
                        if (element.Background == brush)
                        {
                            if (backgroundColor is Func<Brush>)
                                backgroundColor = ((Func<Brush>)backgroundColor)();
                            element.Background = (Brush)backgroundColor;
                        }
                    };
                    image.DownloadFailed += (sender, e) => onFail(sender, null);
                    element.InternalSetValue(C1TextElement.BackgroundProperty, brush);
                }
                catch (NotSupportedException)
                {
                }
            }
            else
            {
                Dispatch<Brush>(element, C1TextElement.BackgroundProperty, backgroundColor);
            }
        }

        private static void ComputeBackground(C1TextElement element, C1HtmlElement htmlElement)
        {
            Brush background = element.Background;
            var bgColor = background as SolidColorBrush;
            if (bgColor != null)
            {
                htmlElement.ComputedStyle[CssProperty.BackgroundColor] = bgColor;
            }
            else
            {
                var imageBrush = background as ImageBrush;
                if (imageBrush != null)
                {
                    var image = imageBrush.ImageSource as BitmapImage;
                    if (image != null && image.UriSource != null)
                    {
                        htmlElement.ComputedStyle[CssProperty.BackgroundImage] = image.UriSource;
                    }
                }
            }
        }

        private void ApplyMarkerImage(C1HtmlElement htmlElement, C1TextElement element)
        {
            object imageUri;
            if (htmlElement.TryGetStyleValue(CssProperty.ListStyleImage, out imageUri) && imageUri is Uri)
            {
                var resolvedUri = ResolveUri(htmlElement, (Uri)imageUri);
                Dispatch(() => element.InternalSetValue(C1List.MarkerImageProperty, new BitmapImage(resolvedUri)));
            }
        }

        private static void ComputeMarkerImage(C1TextElement element, C1HtmlElement htmlElement)
        {
            var image = element.GetValue<BitmapSource>(C1List.MarkerImageProperty) as BitmapImage;
            if (image != null && image.UriSource != null)
            {
                htmlElement.ComputedStyle[CssProperty.ListStyleImage] = image.UriSource;
            }
        }

        /// <summary>
        /// Line height is stored as a multiple of the font size. 1.5 and 150% both give 1.5, and
        /// 24px at 16px font also gives 1.5. A zero or negative pixel result, or a zero font size,
        /// leaves the value unset.
        /// </summary>
        private static void ApplyLineHeight(C1HtmlElement htmlElement, C1TextElement element)
        {
            object lineHeight;
            if (htmlElement.TryGetStyleValue(CssProperty.LineHeight, out lineHeight))
            {
                if (lineHeight is C1CssLength)
                {
                    C1CssLength length = (C1CssLength)lineHeight;
                    if(length.Unit == C1CssUnit.Number)
                        lineHeight = length.Value;
                    else if (length.Unit == C1CssUnit.Percent)
                        lineHeight = length.Value / 100;
                    else
                    {
                        double computedLength = ComputeLength(element, length);
                        if (computedLength > 0 && element.FontSize > 0)
                            lineHeight = computedLength / element.FontSize;
                    }
                }
                if (lineHeight is double)
                    element.InternalSetValue(C1TextElement.LineHeightProperty, (double)lineHeight);
            }
        }

        /// <summary>
        /// Any visibility other than "visible" hides the element. display:none is checked second,
        /// so collapsed wins over hidden.
        /// </summary>
        private static void ApplyVisibility(C1HtmlElement htmlElement, C1TextElement element)
        {
            object visibility;
            if (htmlElement.TryGetStyleValue(CssProperty.Visibility, out visibility) && !"visible".Equals(visibility))
                element.InternalSetValue(C1TextElement.VisibilityProperty, C1Visibility.Hidden);
            if (htmlElement.TryGetStyleValue(CssProperty.Display, out visibility) && "none".Equals(visibility))
                element.InternalSetValue(C1TextElement.VisibilityProperty, C1Visibility.Collapsed);
        }

        private static void ComputeVisibility(C1TextElement element, C1HtmlElement htmlElement)
        {
            switch (element.Visibility)
            {
                case C1Visibility.Collapsed:
                    htmlElement.ComputedStyle[CssProperty.Display] = "none";
                    break;
                case C1Visibility.Hidden:
                    htmlElement.ComputedStyle[CssProperty.Visibility] = "hidden";
                    break;
            }
        }

        /// <summary>
        /// One value sets both spacings; a second value overrides only the vertical one, as in CSS
        /// border-spacing.
        /// </summary>
        private static void ApplyBorderSpacing(C1HtmlElement htmlElement, C1TextElement element)
        {
            object borderSpacing;
            if(htmlElement.TryGetStyleValue(CssProperty.BorderSpacing, out borderSpacing) && borderSpacing is List<object>)
            {
                Size value = new Size();
                var list = (List<Object>)borderSpacing;
                if (list.Count >= 1 && list[0] is C1CssLength)
                    value.Width = value.Height = ComputeLength(element, (C1CssLength)list[0]);
                if (list.Count >= 2 && list[1] is C1CssLength)
                    value.Height = ComputeLength(element, (C1CssLength)list[1]);
                element.InternalSetValue(C1Table.BorderSpacingProperty, value);
            }
        }

        private static void ComputeBorderSpacing(C1TextElement element, C1HtmlElement htmlElement)
        {
            Size size = element.GetValue<Size>(C1Table.BorderSpacingProperty);
            var value = new List<object>() { new C1CssLength(size.Width, C1CssUnit.Px) };
            // The second value is written only when it differs, matching the one-value shorthand
            // on import.
            if (size.Width != size.Height)
                value.Add(new C1CssLength(size.Height, C1CssUnit.Px));
            htmlElement.ComputedStyle[CssProperty.BorderSpacing] = value;
        }

        /// <summary>
        /// A relative URI is resolved against the document's base URI when one exists. If combining
        /// fails, the base itself, or "/", is returned.
        /// </summary>
        private static Uri ResolveUri(C1HtmlElement element, Uri uri)
        {
            try
            {
                if (!uri.IsAbsoluteUri && element.Document.BaseUri != null)
                    uri = new Uri(element.Document.BaseUri, uri);
                return uri;
            }
            catch (UriFormatException)
            {
                return element.Document.BaseUri ?? new Uri("/", UriKind.Relative);
            }
        }

        /// <summary>
        /// Lengths are rounded to whole pixels; font size uses the unrounded form so fractional
        /// sizes such as 1.17em are kept.
        /// </summary>
        internal static double ComputeLength(C1TextElement element, C1CssLength length)
        {
            return Math.Round(ComputeLengthUnrounded(element, length));
        }

        /// <summary>
        /// Results are in 96-dpi pixels: 1in = 96px, 12pt = 16px, 1pc = 16px, 2.54cm = 96px. em and
        /// ex depend on the element's current font size, so that size must be applied before em
        /// lengths are computed. Unknown units give 0.
        /// </summary>
        private static double ComputeLengthUnrounded(C1TextElement element, C1CssLength length)
        {
            switch (length.Unit)
            {
                case C1CssUnit.Em:
                    return element.FontSize * length.Value;
                case C1CssUnit.Ex:
                    return element.FontSize * TextHelper.GetFontFamilyInfo(element.FontFamilyCode).XHeight * length.Value;
                case C1CssUnit.Px:
                    return length.Value;
                case C1CssUnit.In:
                    return length.Value * 72 * 96d/72;
                case C1CssUnit.Cm:
                    return (length.Value/100) * 39.37007874015748d * 72 * 96d/72;
                case C1CssUnit.Mm:
                    return (length.Value/1000) * 39.37007874015748d * 72 * 96d/72;
                case C1CssUnit.Pt:
                    return length.Value * 96d/72;
                case C1CssUnit.Pc:
                    return length.Value * 12 * 96d/72;
                default:
                    return 0;
            }
        }

        #endregion

        #region ElementMappings

        private ElementMapping ContainerMapping<T>(string tag, string display) where T : C1TextElement, new()
        {
            return new ElementMapping(tag, display, typeof(T), ConvertContainerFromHtml<T>, el => new C1HtmlElement(tag));
        }

        #endregion

        #region HTML Convert from C1

        /// <summary>
        /// Gets or sets the dispatcher used to update attached properties on the UI thread.
        /// </summary>
        public Dispatcher Dispatcher { get; set; }

        /// <summary>
        /// Occurs after the HTML document is converted to a C1Document.
        /// </summary>
        public event EventHandler ConvertedToDocument;

        void OnConvertedToDocument()
        {
            if (ConvertedToDocument != null)
                ConvertedToDocument(this, EventArgs.Empty);
        }

        private List<Action> _delay = new List<Action>();

        /// <summary>
        /// Creates a HtmlFilter.
        /// </summary>
        public HtmlFilter()
        {
            // Order matters in both directions. On import the last mapping with a display is the
            // fallback, so div handles unknown blocks. On export the first type match wins, so
            // inline images and table rows resolve before more general mappings.
            _elementMappings = new List<ElementMapping>()
            {
                new ElementMapping("table", "table", typeof(C1Table), ConvertTableFromHtml, ConvertTableToHtml),
                ContainerMapping<C1TableRow>("tr", "table-row"),
                ContainerMapping<C1TableRowGroup>("tbody", "table-row-group"),
                ContainerMapping<C1TableRowGroup>("thead", "table-header-group"),
                ContainerMapping<C1TableRowGroup>("tfoot", "table-footer-group"),
                new ElementMapping("td", "table-cell", typeof(C1TableCell), ConvertCellFromHtml, ConvertCellToHtml),
                new ElementMapping("a", "inline", typeof(C1Hyperlink), ConvertHyperlinkFromHtml, ConvertHyperlinkToHtml),
                new ElementMapping("img", "inline", typeof(C1InlineUIContainer), ConvertImageFromHtml, ConvertImageToHtml),
                new ElementMapping("img", "block", typeof(C1BlockUIContainer), ConvertImageFromHtml, ConvertImageToHtml),
                ContainerMapping<C1Document>("body", "block"),
                ContainerMapping<C1Paragraph>("p", "block"),
                new ElementMapping("ol", "block", typeof(C1List), ConvertListFromHtml, ConvertListToHtml),
                new ElementMapping("ul", "block", typeof(C1List), ConvertListFromHtml, ConvertListToHtml),
                ContainerMapping<C1ListItem>("li", "list-item"),
                new ElementMapping("span", "inline", typeof(C1Span), ConvertSpanFromHtml, el => new C1HtmlElement("span")),
                ContainerMapping<C1Section>("div", "block")
            };
            // Style mappings must exist before any conversion, because ApplyComputedStyle and
            // ComputeStyle iterate them.
            InitializeStyleMappings();
        }

        /// <summary>
        /// Converts a HTML string to a C1Document.
        /// </summary>
        /// <param name="html">The string to parse.</param>
        /// <returns>Returns a C1Document based on the HTML.</returns>
        public C1Document ConvertToDocument(string html) 
        {
            return ConvertToDocument(html, null);
        }

        /// <summary>
        /// Converts a HTML string to a C1Document.
        /// BaseUri is used to resolve relative images.
        /// </summary>
        /// <param name="html">The string to parse.</param>
        /// <param name="baseUri">The uri to resolve relative uripaths to.</param>
        /// <returns>Returns a C1Document based on the HTML.</returns>
        public C1Document ConvertToDocument(string html, Uri baseUri) 
        {
            var doc = ConvertToHtmlDocument(html);
            doc.BaseUri = baseUri;
            return ConvertToDocument(doc);
        }

        /// <summary>
        /// Converts a HTML string to a C1HtmlDocument.
        /// </summary>
        /// <param name="html">The string to parse.</param>
        /// <returns>Returns a C1HtmlDocument based on the HTML.</returns>
        public C1HtmlDocument ConvertToHtmlDocument(string html)
        {
            // The apostrophe entity is replaced before parsing; export does the reverse
            // replacement.
            return HtmlDocumentBuilder.Parse(html.Replace("&#39;", "'"));
        }

        /// <summary>
        /// Converts a C1HtmlNode to a C1Document.
        /// </summary>
        /// <param name="htmlDoc">The C1HtmlDocument to convert.</param>
        /// <returns>Returns a C1Document based on the HTML.</returns>
        public C1Document ConvertToDocument(C1HtmlDocument htmlDoc)
        {
            ComputeStyle(htmlDoc);
            C1Document document = new C1Document();
            foreach (C1HtmlElement element in htmlDoc.Root.Children.OfType<C1HtmlElement>())
            {
                // Only the first body element is converted. Its Section is then dissolved and its
                // children re-added straight to the document. The document got the body's style
                // and attributes, so nothing is lost.
                if (element.Name == "body")
                {
                    ApplyStyleAndAttributes(element, document);
                    Convert(document, element);
                    // unnest the Sections that represents div elements in body
                    var body = document.Children.FirstOrDefault();
                    if (body == null)
                        break;
                    Remove(body);
                    var children_ = body.Children.ToList();
                    // Children are cleared with change notification off, so they can be
                    // re-parented without the editor reacting to a removal.
                    body.PreventCollectionChanged = true;
                    body.Children.Clear();
                    body.PreventCollectionChanged = false;
                    foreach (var child in children_)
                        AddElement(document, child);
                    break;
                }
            }
            ProcessWhitespace(document);
            // Work deferred by Dispatch runs in one BeginInvoke batch, and ConvertedToDocument
            // fires only after it, so handlers see brushes and images already applied. The list is
            // swapped out before queuing so a conversion that starts in the meantime collects into
            // a fresh list.
            if (_delay.Count > 0 && Dispatcher != null)
            {
                List<Action> delay = _delay;
                _delay = new List<Action>();
                Dispatcher.BeginInvoke(() =>
                {
                    foreach (Action a in delay)
                        a();
                    OnConvertedToDocument();
                });
            }
            else
                OnConvertedToDocument();
            return document;
        }

        /// <summary>
        /// Occurs when a <see cref="C1HtmlNode"/> is about to be converted.
        /// </summary>
        public event EventHandler<ConvertingHtmlNodeEventArgs> ConvertingHtmlNode;

        /// <summary>
        /// Occurs when a <see cref="C1HtmlNode"/> is converted.
        /// </summary>
        public event EventHandler<ConvertedHtmlNodeEventArgs> ConvertedHtmlNode;

        /// <summary>
        /// Converts a C1HtmlNode and adds it to the parent element.
        /// </summary>
        /// <param name="parent">The parent TextElement to add the converted child to.</param>
        /// <param name="node">The HTML node to convert.</param>
        public void Convert(C1TextElement parent, C1HtmlNode node)
        {
            if(ConvertingHtmlNode != null)
            {
                var args = new ConvertingHtmlNodeEventArgs(parent, node);
                ConvertingHtmlNode(this, args);
                // A handler that sets Handled takes over conversion, and ConvertedHtmlNode is not
                // raised.
                if (args.Handled)
                    return;
            }
            C1TextElement element;
            C1HtmlText text = node as C1HtmlText;
            if (text != null)
            {
                element = new C1Run() { Text = text.Text };
                AddElement(parent, element);
            }
            else
            {
                C1HtmlElement htmlElement = (C1HtmlElement)node;
                // script and style content never becomes text.
                if (htmlElement.Name == "script" || htmlElement.Name == "style")
                    return;
                ElementMapping mapping = FindMapping(htmlElement);
                element = mapping != null ? mapping.ConvertFromHtml(htmlElement) : ConvertSpanFromHtml(htmlElement);
                // A div holding exactly one div, or a span holding exactly one span, collapses
                // into its child. Hyperlinks are excluded because they derive from the container
                // types but must keep their own element. The outer id, name and title are dropped
                // when the child already has them, so the child's values win.
                if(((element is C1Section && element.Children.Count == 1 && element.Children[0] is C1Section) && !(element is C1Hyperlink) && !(element.Children[0] is C1Hyperlink)) 
                    || (element is C1Span && element.Children.Count == 1 && element.Children[0] is C1Span))
                { // unnest nested div elements
                    var child = element.Children[0];
                    AddElement(parent, child); // pass the attributes / stylings to the child
                    if (!String.IsNullOrEmpty(child.Id))
                        htmlElement.Attributes.Remove("id");
                    if (!String.IsNullOrEmpty(child.Name))
                        htmlElement.Attributes.Remove("name");
                    if(child.Style.Contains(C1TextElement.ToolTipProperty))
                        htmlElement.Attributes.Remove("title");
                    // The child's computed CSS properties are removed from the outer element
                    // first, so applying the outer style below cannot overwrite what the child set
                    // itself. Text decorations are the exception: they are merged instead.
                    ComputeStyle(htmlElement, child);
                    ApplyStyleAndAttributes(htmlElement, child);
                }
                else if ((element is C1Section || (element is C1Span && !(element is C1Hyperlink))) && element.Children.Count == 1 && element.Children[0] is C1Run)
                { // unnest nested div elements
                    C1Run child = (C1Run)element.Children[0];
                    // A single-run div inside a section, or a single-run span inside a span,
                    // passes the run up directly. Otherwise the wrapper is kept, but the wrapper's
                    // style still goes onto the run.
                    if ((parent is C1Section && element is C1Section && htmlElement.Name == "div") || (parent is C1Span && element is C1Span && htmlElement.Name == "span"))
                    {
                        AddElement(parent, child); // pass the attributes / stylings to the child
                    }
                    else
                        AddElement(parent, element);
                    ComputeStyle(htmlElement, child);
                    ApplyStyleAndAttributes(htmlElement, child);
                }
                else if(element is C1Span && element.Children.OfType<C1Hyperlink>().Any())
                { // unnest spans with hyperlinks
                    foreach(var child in element.Children)
                    {
                        AddElement(parent, child);
                        ApplyStyleAndAttributes(htmlElement, child);
                    }
                }
                else
                {
                    AddElement(parent, element);
                    ApplyStyleAndAttributes(htmlElement, element);
                }
                // reset style values that behave strange
                ResetStyleValue(element, C1TextElement.WidthProperty, C1TextElement.MaxWidthProperty, C1TextElement.MinWidthProperty);
                ResetStyleValue(element, C1TextElement.HeightProperty, C1TextElement.MaxHeightProperty, C1TextElement.MinHeightProperty);
                // images should be able to get some height, check by adding a WhiteSpace character
                if (htmlElement.Name == "img")
                {
                    // The result is discarded; the first read of Height is made before the IsAuto
                    // test.
                    var _ = element.Height;
                    // An image with auto height gets a zero-width-space run after it, so the line
                    // has text and can take height. ProcessWhitespace later empties such runs.
                    if (element.Height.IsAuto)
                        AddElement(parent, new C1Run() { Text = ZeroWidthSpace.ToString() });
                }
            }
            if (ConvertedHtmlNode != null)
                ConvertedHtmlNode(this, new ConvertedHtmlNodeEventArgs(node, element));
        }

        private void ComputeStyle(C1HtmlElement htmlElement, C1TextElement el)
        {
            List<CssProperty> cssProps = new List<CssProperty>();
            foreach (var style in el.ComputedStyle)
            {
                // For each style property only the first mapping's CSS properties are taken,
                // because FirstOrDefault lookups elsewhere also use the first mapping.
                var s = _styleMappings.Where(e => e.StyleProperty == style.Key).ToList();
                if (s != null && s.Count > 0)
                    cssProps.AddRange(s.Select(e => e.CssProperties).First());
            }
            // text-decorations is combined in one property
            var stylesToCombine = el.ComputedStyle.Values.Where(e => e is C1TextDecorationCollection).ToList();
            foreach (var cssProp in cssProps)
            {
                if (cssProp.Name == "text-decoration")
                {
                    if (stylesToCombine.Count > 0)
                    {
                        var t = new C1TextDecorationCollection();
                        foreach (var s in stylesToCombine)
                            foreach (var u in (s as C1TextDecorationCollection))
                                t.Add(u);
                        if(htmlElement.ComputedStyle.Keys.Contains(cssProp))
                            foreach (var v in (htmlElement.ComputedStyle[cssProp] as C1TextDecorationCollection))
                                if (!t.Contains(v))
                                    t.Add(v);
                        htmlElement.ComputedStyle[cssProp] = t;
                    }
                }
                else
                {
                    if (htmlElement.ComputedStyle.Keys.Contains(cssProp))
                        htmlElement.ComputedStyle.Remove(cssProp);
                }
            }
        }

        // If MinWidth or MaxWidth are set, the width is clamped to their pixel values.
        private void ResetStyleValue(C1TextElement element, StyleProperty property, StyleProperty maxProperty, StyleProperty minProperty)
        {
            // Only pixel min and max clamp the value; percentage limits are left to layout. The
            // result is written straight into the style dictionary, bypassing change handling.
            if (element.Style.Contains(maxProperty) || element.Style.Contains(minProperty))
            {
                var width = GetStyleValue(element, property);
                var maxWidth = GetStyleValue(element, maxProperty);
                var minWidth = GetStyleValue(element, minProperty);

                if (minWidth.UnitType == C1LengthUnitType.Pixel)
                    width = C1Length.Max(minWidth, width);
                if (maxWidth.UnitType == C1LengthUnitType.Pixel)
                    width = C1Length.Min(width, maxWidth);
                element.Style.CodedDictionary[property] = width;
            }
        }

        private C1Length GetStyleValue(C1TextElement element, StyleProperty property)
        {
            if (!element.Style.Contains(property))
                return (C1Length)property.DefaultValue;
            return (C1Length)element.Style.CodedDictionary[property];
        }

        private void ApplyStyleAndAttributes(C1HtmlElement htmlElement, C1TextElement element)
        {
            string value;
            if (htmlElement.Attributes.TryGetValue("id", out value))
                element.Id = value;
            if (htmlElement.Attributes.TryGetValue("name", out value))
                element.Name = value;
            if (htmlElement.Attributes.TryGetValue("title", out value))
                element.InternalSetValue(C1TextElement.ToolTipProperty, HttpUtility.HtmlDecode(value));
            // style
            ApplyComputedStyle(htmlElement, element);
        }

        /// <summary>
        /// The element's CSS display selects the mapping; with no display value it counts as
        /// "inline". A tag match with the same display wins. Otherwise the last mapping with that
        /// display is used, e.g. an unknown block tag falls back to the "div" section mapping. A
        /// null result means the element becomes a span.
        /// </summary>
        private ElementMapping FindMapping(C1HtmlElement element)
        {
            object display;
            if (!element.TryGetStyleValue(CssProperty.Display, out display))
                display = "inline";
            ElementMapping displayMapping = null;
            foreach (var mapping in _elementMappings)
            {
                if (mapping.Display.Equals(display))
                {
                    if (mapping.HtmlTag.Equals(element.Name, StringComparison.OrdinalIgnoreCase))
                        return mapping;
                    displayMapping = mapping;
                }
            }
            return displayMapping;
        }

        /// <summary>
        /// Applies CSS white-space rules to every run. With "normal", "nowrap" and "pre-line", runs
        /// of spaces, tabs and, except for pre-line, newlines collapse to one space. A space is
        /// also dropped at the start or end of a block, or where the neighbouring content already
        /// ends in collapsible whitespace. A line separator (from br) always becomes '\n', and a
        /// no-break space becomes a plain space.
        /// </summary>
        private static void ProcessWhitespace(C1Document document)
        {
            var stack = new Stack<C1TextElement>();
            stack.Push(document);
            while (stack.Count > 0)
            {
                var element = stack.Pop();
                foreach (var child in element.Children)
                    stack.Push(child);
                var run = element as C1Run;
                if (run == null)
                    continue;
                string whitespace = run.GetValue<string>(WhitespaceProperty);
                bool collapse = CollapseWs(whitespace);
                // pre-line and pre keep newlines; normal and nowrap turn them into spaces before
                // collapsing.
                bool preserveNewLines = whitespace != "normal" && whitespace != "nowrap";
                var builder = new StringBuilder(run.Text.Length);
                for (int i = 0; i < run.Text.Length; i++)
                {
                    char ch = run.Text[i];
                    switch (ch)
                    {
                        case LineSeparator:
                            builder.Append('\n');
                            continue;
                        case NonBreakingSpace:
                            builder.Append(' ');
                            continue;
                        case '\n':
                        case '\r':
                            if (preserveNewLines)
                            {
                                builder.Append(ch);
                                continue;
                            }
                            ch = ' ';
                            break;
                        case '\t':
                        case ' ':
                            break;
                        default:
                            builder.Append(ch);
                            continue;
                    }
                    if (collapse)
                    {
                        bool skip;
                        // At the end of a run, the next content in the document decides: trailing
                        // space is skipped before a block boundary, or when nothing follows.
                        if (i == run.Text.Length - 1)
                        {
                            var next = FindContent(run.ContentEnd, LogicalDirection.Forward);
                            skip = next == null || next.Symbol is Tag;
                        }
                        else
                            skip = IsWhitespace(run.Text[i + 1]);
                        // A leading space is checked against the previous content. It is kept only
                        // when that content is inline text that is not collapsible whitespace, so
                        // "a <b> b</b>" keeps exactly one space.
                        if (!skip && builder.Length == 0)
                        {
                            var previous = FindContent(run.ContentStart, LogicalDirection.Backward);
                            skip = previous == null || previous.Symbol is Tag || IsWhitespace(previous.Symbol) && CollapseWs(previous.Element.GetValue<string>(WhitespaceProperty));
                        }
                        if (!skip)
                            builder.Append(' ');
                    }
                    else
                        builder.Append(ch);
                }
                run.Text = builder.ToString();
                // Runs left empty are only marked here. They are removed in the cleanup pass,
                // because removing them now would disturb the pointer walks that FindContent does
                // for later runs.
                if (run.Text.Length == 0)
                    run.SetValue<bool>(RemoveProperty, true);
                else if (run.Text == ZeroWidthSpace.ToString())
                    run.Text = "";
            }
            ProcessWhitespaceCleanup(null, document);
        }

        /// <summary>
        /// Removes marked runs and strips the temporary whitespace style. Because removal uses the
        /// unsafe collection path, Index, PreviousSibling and NextSibling are rebuilt here for
        /// every child that is kept.
        /// </summary>
        private static void ProcessWhitespaceCleanup(C1TextElement parent, C1TextElement element)
        {
            element.Style.Remove(WhitespaceProperty);
            C1TextElement previous = null;
            int index = 0;
            while (index < element.Children.Count)
            {
                var child = element.Children[index];
                if (child.Style.ContainsKey(RemoveProperty))
                {
                    element.UnsafeCollectionChange = true;
                    element.Remove(index, 1);
                    element.UnsafeCollectionChange = false;
                }
                else
                {
                    child.Index = index++;
                    child.PreviousSibling = previous;
                    child.NextSibling = null;
                    if (previous != null)
                        previous.NextSibling = child;
                    previous = child;
                    ProcessWhitespaceCleanup(element, child);
                }
            }
        }

        private static bool IsWhitespace(char ch)
        {
            return ch == ' ' || ch == '\t' || ch == '\n' || ch == '\r';
        }

        private static bool IsWhitespace(object c)
        {
            return c is char && IsWhitespace((char)c);
        }

        /// <summary>
        /// Returns the first position that is a character or a block tag. Inline tags are stepped
        /// over, so spans do not hide neighbouring text.
        /// </summary>
        private static C1TextPointer FindContent(C1TextPointer pos, LogicalDirection direction)
        {
            return pos.Enumerate(direction).FirstOrDefault(p =>
            {
                var tag = p.Symbol as Tag;
                return tag == null || tag.Element is C1Block;
            });
        }

        private static bool CollapseWs(string ws)
        {
            return ws == "normal" || ws == "nowrap" || ws == "pre-line";
        }

        /// <summary>
        /// Starts from the built-in default sheet and appends every style block found in head, so
        /// document rules override the defaults. A base href sets BaseUri only when the caller gave
        /// none, and an unparsable href is ignored.
        /// </summary>
        private static void ComputeStyle(C1HtmlDocument document)
        {
            var stylesheet = new CssStylesheet(DefaultStylesheet);
            var head = document.Root.Children.OfType<C1HtmlElement>().FirstOrDefault(c => c.Name == "head");
            if (head != null)
            {
                foreach (var child in head.Children.OfType<C1HtmlElement>())
                {
                    if (child.Name == "style")
                    {
                        var builder = new StringBuilder();
                        foreach (var text in child.Children.OfType<C1HtmlText>())
                            builder.Append(text.Text);
                        var styles = CssStylesheet.Parse(builder.ToString());
                        stylesheet.Rulesets.AddRange(styles.Rulesets);
                    }
                    else if (child.Name == "base" && document.BaseUri == null && child.Attributes.Keys.Contains("href"))
                    {
                        try
                        {
                            document.BaseUri = new Uri(child.Attributes["href"], UriKind.RelativeOrAbsolute);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            ComputeStyle(document.Root, stylesheet);
        }

        /// <summary>
        /// Cascade order: stylesheet rules in order, then presentational attributes, then the
        /// inline style attribute, with each later write overwriting earlier ones. Values are not
        /// inherited from the parent here.
        /// </summary>
        private static void ComputeStyle(C1HtmlElement element, CssStylesheet stylesheet)
        {
            element.ComputedStyle.Clear();
            foreach (var ruleset in stylesheet.Rulesets)
            {
                if (ruleset.Match(element))
                    AddDeclarations(element, ruleset.Declarations);
            }
            ComputeAttributeStyle(element);
            string style;
            if (element.Attributes.TryGetValue("style", out style))
                AddDeclarations(element, CssStylesheet.ParseDeclarations(style));
            foreach (var child in element.Children.OfType<C1HtmlElement>())
                ComputeStyle(child, stylesheet);
        }

        private static void ComputeAttributeStyle(C1HtmlElement element)
        {
            switch (element.Name)
            {
                case "font":
                case "basefont":
                    ParseAndApply(element, "face", CssProperty.FontFamily);
                    ParseAndApply(element, "color", CssProperty.Color);
                    if (element.Attributes.ContainsKey("size"))
                    {
                        string size = element.Attributes["size"];
                        if (size.StartsWith("+", StringComparison.Ordinal))
                            element.ComputedStyle[CssProperty.FontSize] = "larger";
                        else if (size.StartsWith("-", StringComparison.Ordinal))
                            element.ComputedStyle[CssProperty.FontSize] = "smaller";
                        int fontSize;
                        // Legacy font sizes 1 to 7 map to 8 to 20 px (size * 2 + 6), e.g. size="3"
                        // gives 12px. A signed value such as "+1" first sets larger or smaller. It
                        // parses as an integer too, so "+2" ends up as 10px, overriding "larger".
                        if (int.TryParse(size, NumberStyles.Integer, CultureInfo.InvariantCulture, out fontSize) && fontSize >= 1 && fontSize <= 7)
                            element.ComputedStyle[CssProperty.FontSize] = new C1CssLength(fontSize * 2 + 6, C1CssUnit.Px);
                    }
                    break;
                case "img":
                    ParseAndApply(element, "hspace", CssProperty.MarginLeft);
                    // hspace and vspace map only to the left and top margins.
                    ParseAndApply(element, "vspace", CssProperty.MarginTop);
                    break;
                case "table":
                    ParseAndApply(element, "cellspacing", CssProperty.BorderSpacing);
                    break;
                case "th":
                case "td":
                    // The cell's table is found through at most tr and one row group, so
                    // cellpadding from the enclosing table becomes the cell's padding.
                    C1HtmlElement table = element.Parent;
                    if (table != null && new string[] { "tr", "thead", "tbody", "tfoot" }.Contains(table.Name))
                    {
                        table = table.Parent;
                        if (table != null && new string[] { "thead", "tbody", "tfoot" }.Contains(table.Name))
                            table = table.Parent;
                    }
                    if (table != null && table.Name == "table")
                        ParseAndApply(element, table.Attributes, "cellpadding", CssProperty.Padding);
                    break;
            }
            switch (element.Name)
            {
                case "body":
                case "table":
                case "tr":
                case "th":
                case "td":
                    ParseAndApply(element, "bgColor", CssProperty.Background);
                    break;
            }
            if ((element.Name == "table" || element.Name == "img") && element.Attributes.ContainsKey("border"))
            {
                element.ComputedStyle[CssProperty.BorderLeftStyle] = element.ComputedStyle[CssProperty.BorderTopStyle] =
                    element.ComputedStyle[CssProperty.BorderRightStyle] = element.ComputedStyle[CssProperty.BorderBottomStyle] = "solid";
                ParseAndApply(element, "border", CssProperty.BorderWidth);
            }
            switch (element.Name)
            {
                case "col":
                case "colgroup":
                case "tbody":
                case "td":
                case "tfoot":
                case "th":
                case "thead":
                case "tr":
                    ParseAndApply(element, "valign", CssProperty.VerticalAlign);
                    break;
            }
            ParseAndApply(element, "width", CssProperty.Width);
            ParseAndApply(element, "height", CssProperty.Height);
            ParseAndApply(element, "align", CssProperty.TextAlign);
        }

        private static void ParseAndApply(C1HtmlElement element, string attribute, CssProperty property)
        {
            ParseAndApply(element, element.Attributes, attribute, property);
        }

        private static void ParseAndApply(C1HtmlElement element, IDictionary<string, string> attributes, string attribute, CssProperty property)
        {
            string value;
            if (attributes.TryGetValue(attribute, out value))
            {
                int index = 0;
                // Bare integer attributes such as width="200" are treated as pixels, because the
                // CSS parser needs a unit.
                if (Regex.Match(value, "^[0-9]+$").Success)
                    value += "px";
                AddDeclarations(element, property.Parse(CssTokenizer.Tokenize(value, false), ref index));
            }
        }

        private static void AddDeclarations(C1HtmlElement element, Dictionary<CssProperty, object> declarations)
        {
            foreach (var declaration in declarations)
                element.ComputedStyle[declaration.Key] = declaration.Value;
        }

        /// <summary>
        /// Whitespace is an inherited temporary style used only during import; the cleanup pass
        /// removes it from every element.
        /// </summary>
        internal static readonly StyleProperty WhitespaceProperty = new StyleProperty("normal", true);
        /// <summary>
        /// Marks runs emptied by whitespace processing for removal in the cleanup pass.
        /// </summary>
        private static readonly StyleProperty RemoveProperty = new StyleProperty(false, false);

        /// <summary>
        /// Default user-agent style. Display values decide which element mapping is used, and the
        /// table attribute rules translate border, frame and rules into cell borders. Later rules
        /// win, so border=0 overrides the generic border rule.
        /// </summary>
        private static readonly CssStylesheet DefaultStylesheet = CssStylesheet.Parse(@"html, address,
            blockquote,
            body, dd, div,
            dl, dt, fieldset, form,
            frame, frameset,
            h1, h2, h3, h4,
            h5, h6, noframes,
            ol, p, ul, center,
            dir, hr, menu, pre   { display: block }
            head, meta, title,
            link, style, script { display: none }
            li              { display: list-item }
            table           { display: table }
            tr              { display: table-row }
            thead           { display: table-header-group }
            tbody           { display: table-row-group }
            tfoot           { display: table-footer-group }
            col             { display: table-column }
            colgroup        { display: table-column-group }
            td, th          { display: table-cell }
            th              { font-weight: bolder; text-align: center }
            caption         { text-align: center }
            h1              { font-size: 2em; margin-bottom: .67em }
            h2              { font-size: 1.5em; margin-bottom: .75em }
            h3              { font-size: 1.17em; margin-bottom: .83em }
            h4,
            blockquote, ul,
            fieldset, form,
            ol, dl, dir,
            menu            { margin-bottom: 1.12em }
            h5              { font-size: .83em; margin-bottom: 1.5em }
            h6              { font-size: .75em; margin-bottom: 1.67em }
            h1, h2, h3, h4,
            h5, h6, b,
            strong          { font-weight: bolder }
            blockquote      { margin-left: 40px; margin-right: 40px }
            i, cite, em,
            var, address    { font-style: italic }
            pre, tt, code,
            kbd, samp       { font-family: monospace }
            pre             { white-space: pre }
            button, textarea,
            input, select   { display: inline-block }
            big             { font-size: 1.17em }
            small, sub, sup { font-size: .83em }
            sub             { vertical-align: sub }
            sup             { vertical-align: super }
            s, strike, del  { text-decoration: line-through }
            hr              { border-top: 1px inset; -c1-editable: false }
            ol, ul, dir,
            menu, dd        { margin-left: 40px }
            ol              { list-style-type: decimal }
            ol ul, ul ol,
            ul ul, ol ol    { margin-top: 0; margin-bottom: 0 }
            u, ins          { text-decoration: underline }
            center          { text-align: center }
            b               { font-weight: bold }
            a               { color: blue; text-decoration: underline }

            td, th, tr      { vertical-align: inherit }
            tbody, thead, tfoot, table > tr { vertical-align: middle }

            ol[type=1], li[type=1] { list-style-type: decimal; }
            ol[type=a], li[type=a] { list-style-type: lower-alpha; }
            ol[type=A], li[type=A] { list-style-type: upper-alpha; }
            ol[type=i], li[type=i] { list-style-type: lower-roman; }
            ol[type=I], li[type=I] { list-style-type: upper-roman; }
            ul[type=disc], li[type=disc] { list-style-type: disc; }
            ul[type=circle], li[type=circle] { list-style-type: circle; }
            ul[type=square], li[type=square] { list-style-type: square; }

            table[border] > tr > td, table[border] > tr > th,
            table[border] > thead > tr > td, table[border] > thead > tr > th,
            table[border] > tbody > tr > td, table[border] > tbody > tr > th,
            table[border] > tfoot > tr > td, table[border] > tfoot > tr > th {
                border-width: 1px;
                border-style: solid;
            }

            table[border=0] > tr > td, table[border=0] > tr > th,
            table[border=0] > thead > tr > td, table[border=0] > thead > tr > th,
            table[border=0] > tbody > tr > td, table[border=0] > tbody > tr > th,
            table[border=0] > tfoot > tr > td, table[border=0] > tfoot > tr > th {
                border-width: 0px;
            }

            table[rules], table[frame],
            table[rules] > tr > td, 
            table[rules] > tr > th,
            table[rules] > thead > tr > td, 
            table[rules] > thead > tr > th,
            table[rules] > tbody > tr > td, 
            table[rules] > tbody > tr > th,
            table[rules] > tfoot > tr > td, 
            table[rules] > tfoot > tr > th { 
                border-color: black;
            }

            table[rules] { border-collapse: collapse; }

            table[frame=void] { border-style: hidden hidden hidden hidden; }
            table[frame=above] { border-style: solid hidden hidden hidden; }
            table[frame=below] { border-style: hidden hidden solid hidden; }
            table[frame=hsides] { border-style: solid hidden solid hidden; }
            table[frame=lhs] { border-style: hidden hidden hidden solid; }
            table[frame=rhs] { border-style: hidden solid hidden hidden; }
            table[frame=vsides] { border-style: hidden solid hidden solid; }
            table[frame=box],
            table[frame=border] { border-style: solid solid solid solid; }

            table[rules=groups] > thead, 
            table[rules=groups] > tbody, 
            table[rules=groups] > tfoot {
                border-style: solid;
                border-width: 1px;
            }

            table[rules=rows] > tr, 
            table[rules=rows] > thead > tr,
            table[rules=rows] > tbody > tr, 
            table[rules=rows] > tfoot > tr {
                border-style: solid hidden;
                border-width: 1px 0px;
            }

            table[rules=cols] > tr > td, table[rules=cols] > tr > th,
            table[rules=cols] > thead > tr > td, table[rules=cols] > thead > tr > th,
            table[rules=cols] > tbody > tr > td, table[rules=cols] > tbody > tr > th,
            table[rules=cols] > tfoot > tr > td, table[rules=cols] > tfoot > tr > th {
                border-style: none solid;
                border-width: 0px 1px;
            }

            table[rules=all] > tr > td, table[rules=all] > tr > th,
            table[rules=all] > thead > tr > td, table[rules=all] > thead > tr > th,
            table[rules=all] > tbody > tr > td, table[rules=all] > tbody > tr > th,
            table[rules=all] > tfoot > tr > td, table[rules=all] > tfoot > tr > th {
                border-style: solid;
                border-width: 1px;
            }");

        #endregion

        #region HtmlEncoding

        /// <summary>
        /// Converts the document to a string, using CSS to serialize the style.
        /// </summary>
        /// <param name="doc">The document to convert.</param>
        /// <returns>Returns the document as a HTML string.</returns>
        public string ConvertFromDocument(C1Document doc)
        {
            return ConvertFromDocument(doc, HtmlEncoding.StyleSheet);
        }

        /// <summary>
        /// Converts the document to a string, using the provided encoding method to serialize the style.
        /// </summary>
        /// <param name="doc">The document to convert.</param>
        /// <param name="encoding">The HtmlEncoding to use for serializing style.</param>
        /// <returns>Returns the document as a HTML string.</returns>
        public string ConvertFromDocument(C1Document doc, HtmlEncoding encoding)
        {
            // An empty document with no style exports as an empty string, not an empty html
            // skeleton.
            if (doc.Children.Count == 0 && doc.Style.Count == 0)
                return "";
            return ConvertToHtmlDocument(doc, encoding).ToString().Replace("&#39;", "'");
        }

        /// <summary>
        /// Converts the document to a C1HtmlDocument, using the provided encoding method to serialize the style.
        /// </summary>
        /// <param name="doc">The document to convert.</param>
        /// <param name="encoding">The HtmlEncoding to use for serializing style.</param>
        /// <returns>Returns the document as a C1HtmlDocument.</returns>
        public C1HtmlDocument ConvertToHtmlDocument(C1Document doc, HtmlEncoding encoding)
        {
            C1HtmlDocument htmlDoc = new C1HtmlDocument();
            htmlDoc.Root = new C1HtmlElement("html");
            C1HtmlElement head = new C1HtmlElement("head");
            htmlDoc.Root.Add(head);
            Convert(htmlDoc.Root, doc);
            // Inline mode writes a style attribute on each element. Otherwise identical style sets
            // share one class, c0, c1 and so on, defined in a style element in head.
            if (encoding == HtmlEncoding.Inline)
            {
                SerializeStyleInline(htmlDoc.Root);
            }
            else
            {
                List<Dictionary<string, string>> styles = new List<Dictionary<string, string>>();
                CollectStyles(htmlDoc.Root, styles);
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < styles.Count; i++)
                {
                    builder.Append(".c");
                    builder.Append(i);
                    builder.Append(" { ");
                    PrintStyle(styles[i], builder);
                    builder.Append(" } ");
                }
                if (builder.Length > 0)
                {
                    C1HtmlElement style = new C1HtmlElement("style");
                    style.Attributes["type"] = "text/css";
                    style.Add(new C1HtmlText(builder.ToString()));
                    head.Add(style);
                }
            }
            return htmlDoc;
        }

        /// <summary>
        /// Occurs when a TextElement is about to convert to HTML.
        /// </summary>
        public event EventHandler<ConvertingTextElementEventArgs> ConvertingTextElement;

        /// <summary>
        /// Occurs when a TextElement has been converted to HTML.
        /// </summary>
        public event EventHandler<ConvertedTextElementEventArgs> ConvertedTextElement;

        /// <summary>
        /// Convert a C1TextElement to HTML.
        /// </summary>
        /// <param name="parent">The parent HTML element to add the converted element to.</param>
        /// <param name="element">The element to convert.</param>
        public void Convert(C1HtmlElement parent, C1TextElement element)
        {
            if(ConvertingTextElement != null)
            {
                var args = new ConvertingTextElementEventArgs(parent, element);
                ConvertingTextElement(this, args);
                // A handled element is skipped entirely, including its children.
                if (args.Handled)
                    return;
            }
            IEnumerable<C1HtmlNode> htmlElements;
            C1Run run = element as C1Run;
            if (run != null)
            {
                // A run without style is written as bare text and br nodes; a styled run gets a
                // span carrying that style.
                if (run.Style.Count == 0)
                {
                    htmlElements = ConvertRunToHtml(run);
                    parent.AddRange(htmlElements);
                }
                else
                {
                    C1HtmlElement htmlRun = new C1HtmlElement("span");
                    ComputeStyleAndAttributes(element, htmlRun);
                    htmlRun.AddRange(ConvertRunToHtml(run));
                    parent.Add(htmlRun);
                    htmlElements = new C1HtmlElement[] {htmlRun};
                }
            }
            else
            {
                // The type and all its base types are collected, so a subclass without its own
                // mapping uses the nearest mapped ancestor. Mapping order matters: the first
                // listed mapping whose type appears in that chain is used.
                List<Type> types = new List<Type>() { element.GetType() };
                while (types.Last().BaseType != null)
                    types.Add(types.Last().BaseType);
                ElementMapping mapping = _elementMappings.FirstOrDefault(m => types.Contains(m.TextElementType));
                C1HtmlElement htmlElement = mapping != null ? mapping.ConvertToHtml(element) : element is C1Block ? new C1HtmlElement("div") : new C1HtmlElement("span");
                ComputeStyleAndAttributes(element, htmlElement);
                foreach (C1TextElement child in element.Children)
                    Convert(htmlElement, child);
                parent.Add(htmlElement);
                htmlElements = new C1HtmlElement[] { htmlElement };
            }
            if (ConvertedTextElement != null)
                ConvertedTextElement(this, new ConvertedTextElementEventArgs(element, htmlElements));
        }

        /// <summary>
        /// Style and attributes are filled in before the children are converted. id, name and title
        /// set by the element mapping are not overwritten.
        /// </summary>
        private void ComputeStyleAndAttributes(C1TextElement element, C1HtmlElement htmlElement)
        {
            ComputeStyle(element, htmlElement);
            if (!string.IsNullOrEmpty(element.Id) && !htmlElement.Attributes.ContainsKey("id"))
                htmlElement.Attributes["id"] = element.Id;
            if (!string.IsNullOrEmpty(element.Name) && !htmlElement.Attributes.ContainsKey("name"))
                htmlElement.Attributes["name"] = element.Name;
            object value;
            element.Style.TryGetValue(C1TextElement.ToolTipProperty, out value);
            if(value is string && !htmlElement.Attributes.ContainsKey("title"))
                htmlElement.Attributes["title"] = (string)value;
        }

        private static void SerializeStyleInline(C1HtmlElement element)
        {
            var style = CssProperty.Serialize(element.ComputedStyle);
            if (style.Count > 0)
            {
                StringBuilder styleString = new StringBuilder();
                PrintStyle(style, styleString);
                // An existing style attribute is kept, and the computed style is not written in
                // that case.
                if(!element.Attributes.ContainsKey("style"))
                    element.Attributes.Add("style", styleString.ToString());
            }
            foreach (C1HtmlElement child in element.Children.OfType<C1HtmlElement>())
                SerializeStyleInline(child);
        }

        private static void PrintStyle(Dictionary<string, string> style, StringBuilder styleString)
        {
            foreach (KeyValuePair<string, string> pair in style)
            {
                styleString.Append(pair.Key);
                styleString.Append(": ");
                styleString.Append(pair.Value);
                styleString.Append("; ");
            }
            // Removes the final "; " separator; an empty style leaves the builder unchanged.
            if (styleString.Length > 1)
                styleString.Remove(styleString.Length - 2, 2);
        }

        /// <summary>
        /// Each element's serialized style is compared with the classes found so far, in document
        /// order. The first match is reused; otherwise a new class is added. The class attribute is
        /// always overwritten.
        /// </summary>
        private static void CollectStyles(C1HtmlElement element, List<Dictionary<string, string>> styles)
        {
            var style = CssProperty.Serialize(element.ComputedStyle);
            if (style.Count > 0)
            {
                int styleNum;
                for (styleNum = 0; styleNum < styles.Count; styleNum++)
                {
                    if (AreEqual(style, styles[styleNum]))
                        break;
                }
                if (styleNum == styles.Count) // new style
                    styles.Add(style);
                element.Attributes["class"] = "c" + styleNum;
            }
            foreach (C1HtmlElement child in element.Children.OfType<C1HtmlElement>())
                CollectStyles(child, styles);
        }

        private static bool AreEqual(Dictionary<string, string> style, Dictionary<string, string> style1)
        {
            if (style.Count != style1.Count)
                return false;
            string value;
            foreach (KeyValuePair<string, string> pair in style)
            {
                if (!style1.TryGetValue(pair.Key, out value) || value != pair.Value)
                    return false;
            }
            return true;
        }

        private C1TextElement ConvertListFromHtml(C1HtmlElement htmlElement)
        {
            C1List container = ConvertContainerFromHtml<C1List>(htmlElement);
            string start;
            int startIndex;
            // Start index 1 is the default and is not stored, so it is not written back on export
            // either.
            if (htmlElement.Attributes.TryGetValue("start", out start) && int.TryParse(start, NumberStyles.Integer, CultureInfo.InvariantCulture, out startIndex) && startIndex != 1)
                container.InternalSetValue(C1List.StartIndexProperty, startIndex);
            return container;
        }

        private C1HtmlElement ConvertListToHtml(C1TextElement element)
        {
            C1HtmlElement htmlElement;
            // Ordered marker styles export as ol; everything else, including none and custom
            // images, exports as ul.
            switch (element.GetValue<TextMarkerStyle>(C1List.MarkerStyleProperty))
            {
                case TextMarkerStyle.LowerRoman:
                case TextMarkerStyle.UpperRoman:
                case TextMarkerStyle.LowerLatin:
                case TextMarkerStyle.UpperLatin:
                case TextMarkerStyle.Decimal:
                    htmlElement = new C1HtmlElement("ol");
                    break;
                default:
                    htmlElement = new C1HtmlElement("ul");
                    break;
            }
            int startIndex = element.GetValue<int>(C1List.StartIndexProperty);
            if (startIndex != 1)
                htmlElement.Attributes["start"] = startIndex.ToString(CultureInfo.InvariantCulture);
            return htmlElement;
        }

        /// <summary>
        /// AddColumns runs first so the column widths exist before rows are added. thead is
        /// converted first and tfoot last whatever their source order, and column elements produce
        /// no rows.
        /// </summary>
        private C1TextElement ConvertTableFromHtml(C1HtmlElement htmlElement)
        {
            C1Table table = new C1Table();
            AddColumns(htmlElement, table, C1Length.Auto);
            object display;
            Func<C1HtmlElement, bool> isThead = el => el.TryGetStyleValue(CssProperty.Display, out display) && "table-header-group".Equals(display);
            C1HtmlElement thead = htmlElement.Children.OfType<C1HtmlElement>().FirstOrDefault(isThead);
            Func<C1HtmlElement, bool> isTfoot = el => el.TryGetStyleValue(CssProperty.Display, out display) && "table-footer-group".Equals(display);
            C1HtmlElement tfoot = htmlElement.Children.OfType<C1HtmlElement>().FirstOrDefault(isTfoot);
            if (thead != null)
                Convert(table, thead);
            foreach (C1HtmlElement child in htmlElement.Children.OfType<C1HtmlElement>())
            {
                child.TryGetStyleValue(CssProperty.Display, out display);
                if (child != thead && child != tfoot && !"table-column-group".Equals(display) && !"table-column".Equals(display))
                    Convert(table, child);
            }
            if (tfoot != null)
                Convert(table, tfoot);
            return table;
        }

        // Calculates the column widths based on width in <col> and <colgroup>
        private void AddColumns(C1HtmlElement element, C1Table table, C1Length defaultWidth)
        {
            bool hasColgroup = false;
            bool hasRow = false;
            foreach (C1HtmlElement child in element.Children.OfType<C1HtmlElement>())
            {
                object display;
                child.TryGetStyleValue(CssProperty.Display, out display);
                bool isColgroup = "table-column-group".Equals(display);
                if (isColgroup)
                    hasColgroup = true;
                bool isRow = "table-row".Equals(display);
                if ("table-column".Equals(display) || isColgroup || "table-cell".Equals(display))
                {
                    // find width
                    C1Length width = defaultWidth;
                    object value;
                    if (child.TryGetStyleValue(CssProperty.Width, out value) && value is C1CssLength)
                    {
                        C1CssLength length = (C1CssLength)value;
                        if (length.Unit == C1CssUnit.Percent)
                            width = new C1Length(length.Value, C1LengthUnitType.Percent);
                        else
                            width = new C1Length(ComputeLength(table, length));
                    }
                    // find span
                    int span = 1;
                    string spanValue;
                    if (child.Attributes.TryGetValue("span", out spanValue))
                    {
                        int.TryParse(spanValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out span);
                        span = Math.Max(1, span);
                    }
                    else if (child.Attributes.TryGetValue("colspan", out spanValue))
                    {
                        int.TryParse(spanValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out span);
                        span = Math.Max(1, span);
                    }
                    // add columns
                    if (isColgroup && child.Children.OfType<C1HtmlElement>().Any())
                        AddColumns(child, table, width); // use colgroup width to calculate column width
                    else
                    {
                        for (int column = 0; column < span; column++)
                        {
                            C1TableColumn col = new C1TableColumn() { Width = width };
                            table.Columns.Add(col);
                        }
                    }
                }
                else if (!hasColgroup && "table-row-group".Equals(display) && child.Children.OfType<C1HtmlElement>().Any())
                    AddColumns(child.Children.OfType<C1HtmlElement>().First(), table, defaultWidth);
                else if (isRow && !hasRow)
                {
                    // Only the first row decides the columns.
                    hasRow = true;
                    AddColumns(child, table, defaultWidth);
                }
            }
        }

        private C1HtmlElement ConvertTableToHtml(C1TextElement element)
        {
            C1HtmlElement htmlTable = new C1HtmlElement("table");
            C1Table table = element as C1Table;
            if (table != null)
            {
                // Columns are written as col elements carrying width and solid background. Auto
                // widths write no width.
                foreach (C1TableColumn col in table.Columns)
                {
                    C1HtmlElement htmlCol = new C1HtmlElement("col");
                    switch(col.Width.UnitType)
                    {
                        case C1LengthUnitType.Percent:
                            htmlCol.ComputedStyle[CssProperty.Width] = new C1CssLength(col.Width.Value, C1CssUnit.Percent);
                            break;
                        case C1LengthUnitType.Pixel:
                            htmlCol.ComputedStyle[CssProperty.Width] = new C1CssLength(col.Width.Value, C1CssUnit.Px);
                            break;
                    }
                    SolidColorBrush backgroundBrush = col.Background as SolidColorBrush;
                    if (backgroundBrush != null)
                        htmlCol.ComputedStyle[CssProperty.BackgroundColor] = backgroundBrush;
                    htmlTable.Add(htmlCol);
                }
            }
            return htmlTable;
        }

        private C1TextElement ConvertHyperlinkFromHtml(C1HtmlElement htmlElement)
        {
            C1Hyperlink link = ConvertContainerFromHtml<C1Hyperlink>(htmlElement);
            string value;
            if (htmlElement.Attributes.TryGetValue("href", out value))
                link.NavigateUri = ResolveUri(value, htmlElement.Document.BaseUri);
            if (htmlElement.Attributes.TryGetValue("target", out value))
                link.TargetName = value;
            return link;
        }

        private C1HtmlElement ConvertHyperlinkToHtml(C1TextElement element)
        {
            C1HtmlElement htmlLink = new C1HtmlElement("a");
            C1Hyperlink link = element as C1Hyperlink;
            if (link != null)
            {
                // The original string is preferred, so relative links are written back as they
                // were given.
                if (link.NavigateUri != null && (!String.IsNullOrEmpty(link.NavigateUri.OriginalString) || !String.IsNullOrEmpty(link.NavigateUri.ToString())))
                    htmlLink.Attributes["href"] = !String.IsNullOrEmpty(link.NavigateUri.OriginalString) ? link.NavigateUri.OriginalString : link.NavigateUri.ToString();
                if (!string.IsNullOrEmpty(link.TargetName))
                    htmlLink.Attributes["target"] = link.TargetName;
            }
            return htmlLink;
        }

        private C1TextElement ConvertCellFromHtml(C1HtmlElement htmlElement)
        {
            C1TableCell cell = ConvertContainerFromHtml<C1TableCell>(htmlElement);
            // Non-numeric colspan and rowspan values are ignored.
            string span;
            int value;
            if (htmlElement.Attributes.TryGetValue("colspan", out span) && int.TryParse(span, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                cell.InternalSetValue(C1TableCell.ColumnSpanProperty, value);
            if (htmlElement.Attributes.TryGetValue("rowspan", out span) && int.TryParse(span, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                cell.InternalSetValue(C1TableCell.RowSpanProperty, value);
            return cell;
        }

        private C1HtmlElement ConvertCellToHtml(C1TextElement element)
        {
            C1HtmlElement htmlCell = new C1HtmlElement("td");
            C1TableCell cell = element as C1TableCell;
            if (cell != null)
            {
                // Spans of 1 are the default and are not written.
                if (cell.ColumnSpan > 1)
                    htmlCell.Attributes["colspan"] = cell.ColumnSpan.ToString(CultureInfo.InvariantCulture);
                if (cell.RowSpan > 1)
                    htmlCell.Attributes["rowspan"] = cell.RowSpan.ToString(CultureInfo.InvariantCulture);
            }
            return htmlCell;
        }

        private static IEnumerable<C1HtmlNode> ConvertRunToHtml(C1Run run)
        {
            // An empty run is written as a zero-width space, so it survives the round trip as a
            // run. Import turns that text back into an empty run.
            if (String.IsNullOrEmpty(run.Text))
            {
                yield return new C1HtmlText(ZeroWidthSpace.ToString());
                yield break;
            }
            var builder = new StringBuilder(run.Text.Length);
            for (int i = 0; i < run.Text.Length; i++) 
            {
                // Skip carriage return
                if (run.Text[i] == '\r' && i + 1 < run.Text.Length && run.Text[i + 1] == '\n')
                    continue;
                if (run.Text[i] == '\r' || run.Text[i] == '\n') 
                {
                    if (builder.Length > 0)
                    {
                        yield return new C1HtmlText(builder.ToString());
                        builder.Length = 0;
                    }
                    yield return new C1HtmlElement("br");
                }
                else 
                {
                    // Preserve multiple spaces in HTML
                    if (run.Text[i] == ' ' && (i == 0 || run.Text[i - 1] == ' ' || i == run.Text.Length - 1))
                        builder.Append(NonBreakingSpace);
                    else
                        builder.Append(run.Text[i]);
                }
            }
            if (builder.Length > 0)
                yield return new C1HtmlText(builder.ToString());
        }

        private C1TextElement ConvertSpanFromHtml(C1HtmlElement htmlElement)
        {
            // A span wrapping one unstyled run without an id, or one hyperlink, returns that child
            // in place of the span. A real span tag with computed style is kept so its style is
            // not lost.
            C1Span span = ConvertContainerFromHtml<C1Span>(htmlElement);
            C1TextElement child = span.Children.FirstOrDefault();
            // unnest Runs
            if (span.Children.Count == 1 && 
                ((child is C1Run && child.Style.Count == 0 && String.IsNullOrEmpty(child.Id)) ||
                child is C1Hyperlink))
            {
                if (htmlElement.Name == "span" && htmlElement.ComputedStyle.Count > 0)
                    return span; // don't unnest span elements with style
                Remove(child);
                return child;
            }
            return span;
        }

        // Creates a new container, parses the children and adds all the content as runs.
        private T ConvertContainerFromHtml<T>(C1HtmlElement htmlElement) where T: C1TextElement, new()
        {
            T container = new T();
            if(htmlElement.Name == "p" && container is C1Paragraph)
            {
                // Paragraphs from p start with a 12px bottom margin. HasSetMargin is reset so this
                // default is not treated as an explicit margin.
                container.InternalSetValue(C1TextElement.MarginProperty, new Thickness(0, 0, 0, 12));
                container.HasSetMargin = false;
            }
            StringBuilder builder = new StringBuilder();
            foreach (C1HtmlNode node in htmlElement.Children)
            {
                var text = node as C1HtmlText;
                var childElement = node as C1HtmlElement;
                if (text != null)
                {
                    // unencode html strings
                    builder.Append(HttpUtility.HtmlDecode(text.Text));
                }
                else if (childElement != null && childElement.Name == "br")
                {
                    // br is stored as a line separator, not '\n', so whitespace collapsing can
                    // tell a real break from a source newline; ProcessWhitespace turns it into
                    // '\n'.
                    builder.Append(LineSeparator);
                }
                else
                {
                    // Text gathered so far is flushed as a run before a nested element, keeping
                    // document order.
                    if (builder.Length > 0)
                    {
                        var runText_ = builder.ToString();
                        AddElement(container, new C1Run { Text = runText_ });
                        builder.Length = 0;
                    }
                    Convert(container, node);
                }
            }
            if (builder.Length > 0)
            {
                var runText_ = builder.ToString();
                AddElement(container, new C1Run { Text = runText_ });
            }
            // make sure li contains a Paragraph
            if (container is C1ListItem)
            {
                // A list item must hold exactly one paragraph. Otherwise all its children are
                // moved into a new paragraph, and an empty one gets an empty run so the item has
                // something to edit.
                if (container.Children.Count != 1 || container.Children.FirstOrDefault() as C1Paragraph == null)
                {
                    container.PreventCollectionChanged = true;
                    C1Paragraph paragraph = new C1Paragraph();
                    paragraph.PreventCollectionChanged = true;
                    var children = container.Children.ToList();
                    container.Children.Clear();
                    foreach (C1TextElement child in children)
                        paragraph.Children.Add(child);
                    if (paragraph.Children.Count == 0)
                        paragraph.Children.Add(new C1Run());
                    paragraph.PreventCollectionChanged = false;
                    container.Children.Add(paragraph);
                    container.PreventCollectionChanged = false;
                }
            }

            return container;
        }

        private C1TextElement ConvertImageFromHtml(C1HtmlElement htmlElement)
        {
            object display;
            htmlElement.TryGetStyleValue(CssProperty.Display, out display);
            C1TextElement element;
            if (!"block".Equals(display))
                element = new C1InlineUIContainer();
            else
                element = new C1BlockUIContainer();
            // The image is built through Dispatch because BitmapImage needs the UI thread. The
            // container is returned now and filled in later when deferred.
            Dispatch(() =>
            {
                BitmapImage image = null;
                string source;
                htmlElement.Attributes.TryGetValue("src", out source);
                if (!String.IsNullOrEmpty(source))
                {
                    image = new BitmapImage();
                    image.DownloadFailed += delegate 
                    { 
                    };
                    Regex dataString = new Regex("data:(?<format>[\\w/]+);base64,(?<data>.*)");
                    var dataString_ = dataString.Match(source);
                    // For data URIs the raw bytes and format are attached to the image so export
                    // can write them back as data. A SetSource failure leaves an empty image.
                    if (dataString_.Success)
                    {
                        byte[] data = null;
                        try
                        {
                            data = System.Convert.FromBase64String(dataString_.Groups["data"].Value);
                        }
                        catch (FormatException)
                        {
                        }
                        if (data != null)
                        {
                            ImageAttach.SetStream(image, data);
                            ImageAttach.SetFormat(image, dataString_.Groups["format"].Value);
                            try
                            {
                                image.SetSource(new MemoryStream(data));
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    else {
                        try {
                            image.UriSource = ResolveUri(source, htmlElement.Document.BaseUri);
                        }
                        catch {
                            // If the source cannot be resolved, an empty image replaces it.
                            image = new BitmapImage();
                        }
                    }
                }
                var container = element as C1InlineUIContainer;
                if (container != null)
                {
                    container.Content = image;
                    container.ContentTemplate = ImageAttach.ImageTemplate;
                }
                var blockContainer = element as C1BlockUIContainer;
                if (blockContainer != null)
                {
                    blockContainer.Content = image;
                    blockContainer.ContentTemplate = ImageAttach.ImageTemplate;
                }
            });
            return element;
        }

        private C1HtmlElement ConvertImageToHtml(C1TextElement element)
        {
            C1HtmlElement htmlImage = new C1HtmlElement("img");
            if(element is C1BlockUIContainer)
                htmlImage.ComputedStyle[CssProperty.Display] = "block";

            // Content may be a BitmapImage or an Image control; for the control, its source is
            // used.
            object content = element is C1InlineUIContainer ? (element as C1InlineUIContainer).Content : element is C1BlockUIContainer ? (element as C1BlockUIContainer).Content : null;
            BitmapImage image = content as BitmapImage;
            if(image == null)
            {
                Image image_ = content as Image;
                if (image_ != null)
                    image = image_.Source as BitmapImage;
            }
            if (image != null)
            {
                // Attached bytes take precedence over UriSource, so images that came from data
                // URIs are exported embedded again.
                byte[] data = ImageAttach.GetStream(image);

                // save images without Uri as embedded data
                if (data != null)
                {
                    htmlImage.Attributes["src"] = "data:" + ImageAttach.GetFormat(image) + ";base64," + 
                        System.Convert.ToBase64String(data);
                }
                else if (image.UriSource != null)
                    htmlImage.Attributes["src"] = image.UriSource.ToString();
            }
            return htmlImage;
        }

        private static Uri ResolveUri(string sourceUri, Uri baseUri)
        {
            try
            {
                // A leading '~' is stripped before parsing. Unparsable input falls back to the
                // base URI, or to "/" when there is none.
                sourceUri = sourceUri.TrimStart('~');
                Uri uri = new Uri(sourceUri, UriKind.RelativeOrAbsolute);
                if (!uri.IsAbsoluteUri && baseUri != null)
                    uri = new Uri(baseUri, uri);
                return uri;
            }
            catch (UriFormatException)
            {
                return baseUri ?? new Uri("/", UriKind.Relative);
            }
        }

        /// <summary>
        /// Children are added with change notification off, so building the tree does not trigger
        /// editor updates.
        /// </summary>
        private static void AddElement(C1TextElement parent, C1TextElement element)
        {
            parent.PreventCollectionChanged = true;
            parent.Children.Add(element);
            parent.PreventCollectionChanged = false;
        }

        /// <summary>
        /// Requires the element to have a parent.
        /// </summary>
        private static void Remove(C1TextElement element)
        {
            C1TextElement parent = element.Parent;
            parent.PreventCollectionChanged = true;
            element.Remove();
            parent.PreventCollectionChanged = false;
        }

        /// <summary>
        /// Runs the action now when there is no dispatcher or we already have UI access; otherwise
        /// queues it in _delay, which ConvertToDocument replays on the dispatcher.
        /// </summary>
        private void Dispatch(Action a)
        {
            if (Dispatcher == null || Dispatcher.CheckAccess())
                a();
            else
                _delay.Add(a);
        }

        /// <summary>
        /// A Func&lt;T&gt; value is evaluated now when there is no dispatcher or we are on its
        /// thread; otherwise it is queued in _delay and run after conversion. Any value that is not
        /// a Func&lt;T&gt; clears the property to null, because plain values are expected to be set
        /// directly by the caller.
        /// </summary>
        private void Dispatch<T>(C1TextElement element, StyleProperty property, object value)
        {
            var v = value as Func<T>;
            if(v == null)
                element.InternalSetValue<object>(property, null);
            else if (Dispatcher == null || Dispatcher.CheckAccess())
                element.InternalSetValue(property, v());
            else
                _delay.Add(() => element.InternalSetValue(property, v()));
        }

        #endregion

        private class ElementMapping
        {
            public string HtmlTag { get; private set; }
            public string Display { get; private set; }
            public Type TextElementType { get; private set; }
            public Func<C1HtmlElement, C1TextElement> ConvertFromHtml { get; private set; }
            public Func<C1TextElement, C1HtmlElement> ConvertToHtml { get; private set; }

            public ElementMapping(string htmlTag, string display, Type elementType, Func<C1HtmlElement, C1TextElement> convertFromHtml, Func<C1TextElement, C1HtmlElement> convertToHtml)
            {
                HtmlTag = htmlTag;
                Display = display;
                TextElementType = elementType;
                ConvertToHtml = convertToHtml;
                ConvertFromHtml = convertFromHtml;
            }
        }
    }
}
