using System;
using System.Windows;
using System.Windows.Media;

#if FENNORA
namespace FennoRa.RichTextBox
#else
namespace C1.Phone.RichTextBox
#endif
{
    internal static class Extensions
    {
        /// <summary>
        /// Clamps each side to zero, so a negative margin never shrinks the layout.
        /// </summary>
        internal static Thickness MakePositive(this Thickness thickness)
        {
            return new Thickness(Math.Max(thickness.Left, 0), Math.Max(thickness.Top, 0), Math.Max(thickness.Right, 0), Math.Max(thickness.Bottom, 0));
        }

        internal static bool IsVisible(this Brush brush)
        {
            var sb = brush as SolidColorBrush;
            // A null brush or a transparent solid brush is not visible. Any non-solid brush counts
            // as visible.
            return brush != null && (sb == null || sb.Color != Colors.Transparent);
        }

        internal static bool IsVisible(this BorderSide border)
        {
            // A border is drawn only when it has thickness and a visible brush.
            return border != null && border.Thickness > 0 && border.Source.BorderBrush.IsVisible();
        }
    }
}
