using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media.Effects;

namespace C1.Phone.Chart
{
    /// <summary>
    /// An action that a gesture on the chart runs.
    /// </summary>
    public abstract class ChartAction : DependencyObject
    {
    }

    /// <summary>Moves the visible range of the axes.</summary>
    public class TranslateAction : ChartAction { }

    /// <summary>Scales the visible range of the axes.</summary>
    public class ScaleAction : ChartAction { }

    /// <summary>Zooms into a rectangle of the plot area.</summary>
    public class ZoomAction : ChartAction { }

    /// <summary>
    /// Effects drawn on the plot elements, one over the other.
    /// </summary>
    public class VisualEffectGroup : DependencyObject
    {
        private readonly ObservableCollection<Effect> _children = new ObservableCollection<Effect>();

        public ObservableCollection<Effect> Children { get { return _children; } }
    }
}
