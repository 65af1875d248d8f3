// Test helper, stand-ins for the few WPF types and WPF-based gauge classes that the phone gauge's
// DecoratorUtils.cs and DecoratorRepeaterManager.cs name (Mono has no WPF), so that their plain
// logic runs under Mono.
using System.Collections.Generic;

namespace System.Windows
{
    public class FrameworkElement
    {
        public Media.Transform RenderTransform { get; set; }
    }

    public class DataTemplate
    {
        public object LoadContent()
        {
            throw new NotSupportedException();
        }
    }
}

namespace System.Windows.Media
{
    public class Transform
    {
    }

    public class ScaleTransform : Transform
    {
    }

    public class TransformGroup : Transform
    {
        public List<Transform> Children { get; } = new List<Transform>();
    }
}

namespace C1.Phone.Gauge
{
    public class C1Gauge
    {
        public List<C1GaugeDecorator> Decorators { get; } = new List<C1GaugeDecorator>();
    }

    public class GaugeDrawingContext
    {
        public C1Gauge Gauge { get; set; }
    }

    // Records the values whose visual it shows.
    public class C1GaugeDecorator
    {
        public List<double> Values { get; set; } = new List<double>();
        public SortedSet<double> Shown { get; } = new SortedSet<double>();

        protected internal virtual IList<double> RepeaterValues { get { return Values; } }
        protected internal virtual bool IsVisible(double value) { return true; }
        protected internal virtual void ShowVisual(GaugeDrawingContext context, double value) { Shown.Add(value); }
        protected internal virtual void HideVisual(GaugeDrawingContext context, double value) { Shown.Remove(value); }
    }
}
