using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

#if FENNORA
namespace FennoRa.FlexGrid
#else
namespace C1.Phone.FlexGrid
#endif
{
    /// <summary>
    /// Represents a set of formatting values applied to grid cells (rows, columns, headers,
    /// selection and errors). A null value leaves the cell's own setting as it is.
    /// </summary>
    public class CellStyle : INotifyPropertyChanged
    {
        FontFamily _fontFamily;
        FontWeight? _fontWeight;
        FontStyle? _fontStyle;
        double? _fontSize;
        bool? _textWrapping;
        TextTrimming? _textTrimming;
        Brush _background, _foreground, _borderBrush;
        Thickness? _borderThickness;
        HorizontalAlignment? _hAlign;
        VerticalAlignment? _vAlign;

        /// <summary>Gets or sets the font family of the cell text.</summary>
        public FontFamily FontFamily { get { return _fontFamily; } set { Set(ref _fontFamily, value, "FontFamily"); } }
        /// <summary>Gets or sets the font weight of the cell text.</summary>
        public FontWeight? FontWeight { get { return _fontWeight; } set { Set(ref _fontWeight, value, "FontWeight"); } }
        /// <summary>Gets or sets the font style of the cell text.</summary>
        public FontStyle? FontStyle { get { return _fontStyle; } set { Set(ref _fontStyle, value, "FontStyle"); } }
        /// <summary>Gets or sets the font size of the cell text.</summary>
        public double? FontSize { get { return _fontSize; } set { Set(ref _fontSize, value, "FontSize"); } }
        /// <summary>Gets or sets whether long cell text wraps.</summary>
        public bool? TextWrapping { get { return _textWrapping; } set { Set(ref _textWrapping, value, "TextWrapping"); } }
        /// <summary>Gets or sets how clipped cell text is trimmed.</summary>
        public TextTrimming? TextTrimming { get { return _textTrimming; } set { Set(ref _textTrimming, value, "TextTrimming"); } }
        /// <summary>Gets or sets the cell background.</summary>
        public Brush Background { get { return _background; } set { Set(ref _background, value, "Background"); } }
        /// <summary>Gets or sets the cell text colour.</summary>
        public Brush Foreground { get { return _foreground; } set { Set(ref _foreground, value, "Foreground"); } }
        /// <summary>Gets or sets the cell border colour.</summary>
        public Brush BorderBrush { get { return _borderBrush; } set { Set(ref _borderBrush, value, "BorderBrush"); } }
        /// <summary>Gets or sets the cell border thickness.</summary>
        public Thickness? BorderThickness { get { return _borderThickness; } set { Set(ref _borderThickness, value, "BorderThickness"); } }
        /// <summary>Gets or sets the horizontal alignment of the cell content.</summary>
        public HorizontalAlignment? HorizontalAlignment { get { return _hAlign; } set { Set(ref _hAlign, value, "HorizontalAlignment"); } }
        /// <summary>Gets or sets the vertical alignment of the cell content.</summary>
        public VerticalAlignment? VerticalAlignment { get { return _vAlign; } set { Set(ref _vAlign, value, "VerticalAlignment"); } }

        /// <summary>
        /// Occurs when a value of the style changes (the grid then repaints).
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Applies the values that are set to a cell border and to the text and controls it holds.
        /// </summary>
        public void Apply(Border bdr)
        {
            if (_background != null) bdr.Background = _background;
            if (_borderBrush != null) bdr.BorderBrush = _borderBrush;
            if (_borderThickness != null) bdr.BorderThickness = _borderThickness.Value;
            ApplyContent(bdr.Child as FrameworkElement, true);
        }

        // applies the text values to the cell content (a glyph grid's children too)
        void ApplyContent(FrameworkElement e, bool align)
        {
            if (e == null) return;
            if (align)
            {
                if (_hAlign != null) e.HorizontalAlignment = _hAlign.Value;
                if (_vAlign != null) e.VerticalAlignment = _vAlign.Value;
            }
            var tb = e as TextBlock;
            if (tb != null)
            {
                if (_fontFamily != null) tb.FontFamily = _fontFamily;
                if (_fontWeight != null) tb.FontWeight = _fontWeight.Value;
                if (_fontStyle != null) tb.FontStyle = _fontStyle.Value;
                if (_fontSize != null) tb.FontSize = _fontSize.Value;
                if (_foreground != null) tb.Foreground = _foreground;
                if (_textWrapping != null) tb.TextWrapping = _textWrapping.Value ? System.Windows.TextWrapping.Wrap : System.Windows.TextWrapping.NoWrap;
                if (_textTrimming != null) tb.TextTrimming = _textTrimming.Value;
                if (_hAlign != null) tb.TextAlignment = ToTextAlignment(_hAlign.Value);
                return;
            }
            var ctl = e as Control;
            if (ctl != null)
            {
                if (_fontFamily != null) ctl.FontFamily = _fontFamily;
                if (_fontWeight != null) ctl.FontWeight = _fontWeight.Value;
                if (_fontStyle != null) ctl.FontStyle = _fontStyle.Value;
                if (_fontSize != null) ctl.FontSize = _fontSize.Value;
                if (_foreground != null) ctl.Foreground = _foreground;
                return;
            }
            var pnl = e as Panel;
            if (pnl != null)
            {
                foreach (UIElement child in pnl.Children)
                {
                    ApplyContent(child as FrameworkElement, false);
                }
            }
        }

        static TextAlignment ToTextAlignment(HorizontalAlignment align)
        {
            switch (align)
            {
                case System.Windows.HorizontalAlignment.Center: return TextAlignment.Center;
                case System.Windows.HorizontalAlignment.Right: return TextAlignment.Right;
            }
            return TextAlignment.Left;
        }

        void Set<T>(ref T field, T value, string name)
        {
            if (!Equals(field, value))
            {
                field = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
                }
            }
        }
    }
}
