using System.Windows;
using System.Windows.Media;

namespace FennoRa.TileView
{
    /// <summary>
    /// Brushes that a control hands on to the parts it creates in code (the tile panel's scroll bar):
    /// the highlight under the mouse and while pressed, read by the part's template.
    /// </summary>
    public static class ClearStyleExtensions
    {
        /// <summary>Identifies the attached brush of an element under the mouse.</summary>
        public static readonly DependencyProperty MouseOverBrushProperty =
            DependencyProperty.RegisterAttached("MouseOverBrush", typeof(Brush), typeof(ClearStyleExtensions), null);

        /// <summary>Identifies the attached brush of a pressed element.</summary>
        public static readonly DependencyProperty PressedBrushProperty =
            DependencyProperty.RegisterAttached("PressedBrush", typeof(Brush), typeof(ClearStyleExtensions), null);

        public static Brush GetMouseOverBrush(DependencyObject element) { return (Brush)element.GetValue(MouseOverBrushProperty); }
        public static void SetMouseOverBrush(DependencyObject element, Brush value) { element.SetValue(MouseOverBrushProperty, value); }
        public static Brush GetPressedBrush(DependencyObject element) { return (Brush)element.GetValue(PressedBrushProperty); }
        public static void SetPressedBrush(DependencyObject element, Brush value) { element.SetValue(PressedBrushProperty, value); }
    }
}
