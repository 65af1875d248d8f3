/*
 * Helpers shared by the decorators: setting up transform slots, loading a template with a
 * fallback, generating evenly spaced values, and an inclusive range test.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace C1.Phone.Gauge
{
    internal static class DecoratorUtils
    {
        public static TransformGroup TransformGroup(this FrameworkElement element, int qty)
        {
            var groupTransform = element.RenderTransform as TransformGroup;
            // An empty group is filled with qty placeholder ScaleTransforms so callers can replace
            // Children by index. A group that already has children is returned unchanged, whatever
            // qty is.
            if (groupTransform.Children.Count == 0)
            {
                for (int i = 0; i < qty; i++)
                {
                    groupTransform.Children.Add(new ScaleTransform());
                }
            }

            return groupTransform;
        }

        public static FrameworkElement LoadTemplate(DataTemplate template, DataTemplate fallback)
        {
            if (template != null)
            {
                return (FrameworkElement)template.LoadContent();
            }
            else if (fallback != null)
            {
                return (FrameworkElement)fallback.LoadContent();
            }

            return null;
        }

        public static IList<double> GenerateValues(double from, double to, double interval)
        {
            List<double> values = new List<double>();

            if (to > from && interval > 0)
            {
                // The count truncates: from 0 to 100 with interval 30 gives 100/30 + 1 = 4.33, so
                // 4 values (0, 30, 60, 90). With interval 10 it gives 11 values, ending at 100.
                int n = (int)((to - from) / interval + 1);
                for (int i = 0; i < n; i++)
                {
                    double value = from + i * interval;
                    values.Add(value);
                }
            }
            else if (interval == 0)
            {
                // An interval of 0 yields only from, whatever to is. A positive interval with to
                // not above from, or a negative interval, yields an empty list.
                values.Add(from);
            }

            return values;
        }

        public static bool IsInRange(this double value, double min, double max)
        {
            // The test is inclusive and works in either bound order, so IsInRange(5, 10, 0) is
            // true.
            return (value >= min && value <= max) || (value <= min && value >= max);
        }
    }
}
