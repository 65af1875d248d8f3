/*
 * Supplies a ContentControl with a header, plus a set of header styling values held as dependency
 * properties for a template to use. It derives from ContentControl rather than WPF's
 * HeaderedContentControl, so Header and HeaderTemplate here are its own properties. None of the
 * properties has a change callback or layout flags, so the class itself runs no code when any of
 * them changes. Each property wrapper only gets or sets its registered value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FennoRa
{
    /// <summary>
    /// A content control with a header above its content.
    /// </summary>
    public class C1HeaderedContentControl : ContentControl
    {
        /// <summary>
        /// Header and HeaderTemplate both default to null.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(C1HeaderedContentControl), new PropertyMetadata(null));
        public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(C1HeaderedContentControl), new PropertyMetadata(null));
        /// <summary>
        /// Both header brushes default to null.
        /// </summary>
        public static readonly DependencyProperty HeaderBackgroundProperty = DependencyProperty.Register("HeaderBackground", typeof(Brush), typeof(C1HeaderedContentControl), new PropertyMetadata(null));
        public static readonly DependencyProperty HeaderForegroundProperty = DependencyProperty.Register("HeaderForeground", typeof(Brush), typeof(C1HeaderedContentControl), new PropertyMetadata(null));
        /// <summary>
        /// Padding defaults to zero on all sides. The header stretches horizontally and centres
        /// vertically unless these are set.
        /// </summary>
        public static readonly DependencyProperty HeaderPaddingProperty = DependencyProperty.Register("HeaderPadding", typeof(Thickness), typeof(C1HeaderedContentControl), new PropertyMetadata(new Thickness()));
        public static readonly DependencyProperty HorizontalHeaderAlignmentProperty = DependencyProperty.Register("HorizontalHeaderAlignment", typeof(HorizontalAlignment), typeof(C1HeaderedContentControl), new PropertyMetadata(HorizontalAlignment.Stretch));
        public static readonly DependencyProperty VerticalHeaderAlignmentProperty = DependencyProperty.Register("VerticalHeaderAlignment", typeof(VerticalAlignment), typeof(C1HeaderedContentControl), new PropertyMetadata(VerticalAlignment.Center));
        /// <summary>
        /// The font family and size defaults are read from SystemFonts once, when the static fields
        /// are initialized. A later change of the system message font does not change them; set the
        /// properties to follow it.
        /// </summary>
        public static readonly DependencyProperty HeaderFontFamilyProperty = DependencyProperty.Register("HeaderFontFamily", typeof(FontFamily), typeof(C1HeaderedContentControl), new PropertyMetadata(SystemFonts.MessageFontFamily));
        public static readonly DependencyProperty HeaderFontSizeProperty = DependencyProperty.Register("HeaderFontSize", typeof(double), typeof(C1HeaderedContentControl), new PropertyMetadata(SystemFonts.MessageFontSize));
        /// <summary>
        /// Stretch, style and weight default to their Normal values.
        /// </summary>
        public static readonly DependencyProperty HeaderFontStretchProperty = DependencyProperty.Register("HeaderFontStretch", typeof(FontStretch), typeof(C1HeaderedContentControl), new PropertyMetadata(FontStretches.Normal));
        public static readonly DependencyProperty HeaderFontStyleProperty = DependencyProperty.Register("HeaderFontStyle", typeof(FontStyle), typeof(C1HeaderedContentControl), new PropertyMetadata(FontStyles.Normal));
        public static readonly DependencyProperty HeaderFontWeightProperty = DependencyProperty.Register("HeaderFontWeight", typeof(FontWeight), typeof(C1HeaderedContentControl), new PropertyMetadata(FontWeights.Normal));

        public C1HeaderedContentControl()
        {
            // Makes the control look up the style keyed by C1HeaderedContentControl instead of
            // ContentControl's.
            DefaultStyleKey = typeof(C1HeaderedContentControl);
        }

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public DataTemplate HeaderTemplate
        {
            get { return (DataTemplate)GetValue(HeaderTemplateProperty); }
            set { SetValue(HeaderTemplateProperty, value); }
        }

        public Brush HeaderBackground
        {
            get { return (Brush)GetValue(HeaderBackgroundProperty); }
            set { SetValue(HeaderBackgroundProperty, value); }
        }

        public Brush HeaderForeground
        {
            get { return (Brush)GetValue(HeaderForegroundProperty); }
            set { SetValue(HeaderForegroundProperty, value); }
        }

        public Thickness HeaderPadding
        {
            get { return (Thickness)GetValue(HeaderPaddingProperty); }
            set { SetValue(HeaderPaddingProperty, value); }
        }

        public HorizontalAlignment HorizontalHeaderAlignment
        {
            get { return (HorizontalAlignment)GetValue(HorizontalHeaderAlignmentProperty); }
            set { SetValue(HorizontalHeaderAlignmentProperty, value); }
        }

        public VerticalAlignment VerticalHeaderAlignment
        {
            get { return (VerticalAlignment)GetValue(VerticalHeaderAlignmentProperty); }
            set { SetValue(VerticalHeaderAlignmentProperty, value); }
        }

        public FontFamily HeaderFontFamily
        {
            get { return (FontFamily)GetValue(HeaderFontFamilyProperty); }
            set { SetValue(HeaderFontFamilyProperty, value); }
        }

        public double HeaderFontSize
        {
            get { return (double)GetValue(HeaderFontSizeProperty); }
            set { SetValue(HeaderFontSizeProperty, value); }
        }

        public FontStretch HeaderFontStretch
        {
            get { return (FontStretch)GetValue(HeaderFontStretchProperty); }
            set { SetValue(HeaderFontStretchProperty, value); }
        }

        public FontStyle HeaderFontStyle
        {
            get { return (FontStyle)GetValue(HeaderFontStyleProperty); }
            set { SetValue(HeaderFontStyleProperty, value); }
        }

        public FontWeight HeaderFontWeight
        {
            get { return (FontWeight)GetValue(HeaderFontWeightProperty); }
            set { SetValue(HeaderFontWeightProperty, value); }
        }
    }
}
