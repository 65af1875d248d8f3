/*
 * Static helpers for gauge decorators: preparing a render transform group, loading a template with
 * a fallback, listing repeater values, and testing a value against a range given in either order.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;

namespace FennoRa.Gauge
{
    internal static class DecoratorUtils
    {
        public static TransformGroup TransformGroup(this FrameworkElement element, int qty)
        {
            var group = element.RenderTransform as TransformGroup;
            // Placeholders are added only to an empty group; a group that already has children is
            // returned as is, whatever qty asks.
            if (group.Children.Count == 0)
            {
                for (var i = 0; i < qty; i++)
                {
                    group.Children.Add(new ScaleTransform());
                }
            }
            return group;
        }

        public static FrameworkElement LoadTemplate(DataTemplate template, DataTemplate fallback)
        {
            if (template != null)
            {
                return (FrameworkElement)template.LoadContent();
            }
            if (fallback != null)
            {
                return (FrameworkElement)fallback.LoadContent();
            }
            return null;
        }

        public static IList<double> GenerateValues(double from, double to, double interval)
        {
            var values = new List<double>();
            if (to > from && interval > 0)
            {
                // Truncation counts whole steps: from 0 to 10 with interval 3 gives 10/3 + 1 =
                // 4.33, so 4 values: 0, 3, 6, 9.
                var qty = (int)((to - from) / interval + 1);

                for (var i = 0; i < qty; i++)
                {
                    var value = from + i * interval;
                    values.Add(value);
                }
            }
            else if (interval == 0)
            {
                // A zero interval yields only the start value, whatever to is; other cases outside
                // the first branch give an empty list.
                values.Add(@from);
            }
            return values;
        }

        public static bool IsInRange(this double value, double min, double max)
        {
            // Both ends are inclusive and bounds may be reversed, so 5 counts as in range for min
            // 10, max 0.
            return (value >= min && value <= max) || (value <= min && value >= max);
        }
    }
}
