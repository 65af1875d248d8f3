using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace C1.Phone.Chart
{
    /// <summary>
    /// The plot area of a chart with its axes, layers and the grid of plot areas.
    /// </summary>
    public class ChartView : FrameworkElement
    {
        private readonly ObservableCollection<UIElement> _children = new ObservableCollection<UIElement>();
        private readonly ObservableCollection<UIElement> _layers = new ObservableCollection<UIElement>();
        private readonly ObservableCollection<Area> _plotAreas = new ObservableCollection<Area>();
        private readonly ObservableCollection<ColumnDefinition> _plotAreaColumnDefinitions = new ObservableCollection<ColumnDefinition>();
        private readonly ObservableCollection<RowDefinition> _plotAreaRowDefinitions = new ObservableCollection<RowDefinition>();
        private readonly ObservableCollection<Axis> _axes = new ObservableCollection<Axis>();

        public ChartView()
        {
            _axes.Add(new Axis { AxisType = AxisType.X });
            _axes.Add(new Axis { AxisType = AxisType.Y });
        }

        public ObservableCollection<UIElement> Children { get { return _children; } }
        public ObservableCollection<UIElement> Layers { get { return _layers; } }
        public ObservableCollection<Area> PlotAreas { get { return _plotAreas; } }
        public ObservableCollection<ColumnDefinition> PlotAreaColumnDefinitions { get { return _plotAreaColumnDefinitions; } }
        public ObservableCollection<RowDefinition> PlotAreaRowDefinitions { get { return _plotAreaRowDefinitions; } }
        public ObservableCollection<Axis> Axes { get { return _axes; } }

        /// <summary>Gets the first X axis.</summary>
        public Axis AxisX { get { return AxisOf(AxisType.X); } }

        /// <summary>Gets the first Y axis.</summary>
        public Axis AxisY { get { return AxisOf(AxisType.Y); } }

        private Axis AxisOf(AxisType type)
        {
            foreach (var axis in _axes)
                if (axis.AxisType == type) return axis;
            return null;
        }
    }

    /// <summary>
    /// The direction of an axis.
    /// </summary>
    public enum AxisType
    {
        X,
        Y,
    }

    /// <summary>
    /// An axis of the chart view.
    /// </summary>
    public class Axis : FrameworkElement
    {
        public static readonly DependencyProperty AxisTypeProperty = DependencyProperty.Register("AxisType", typeof(AxisType), typeof(Axis), new PropertyMetadata(AxisType.X));

        public AxisType AxisType { get { return (AxisType)GetValue(AxisTypeProperty); } set { SetValue(AxisTypeProperty, value); } }
    }

    /// <summary>
    /// The canvas that holds an axis' ticks and labels.
    /// </summary>
    public class AxisCanvas : Canvas
    {
    }

    /// <summary>
    /// The scroll bar of an axis.
    /// </summary>
    public class AxisScrollBar : ScrollBar
    {
    }

    /// <summary>
    /// A plot area of the chart view.
    /// </summary>
    public class Area : Panel
    {
    }

    /// <summary>
    /// A layer over the plot area that places its elements at data coordinates.
    /// </summary>
    public class ChartPanel : Panel
    {
    }

    /// <summary>
    /// An element of a chart panel, placed at a data point.
    /// </summary>
    public class ChartPanelObject : ContentControl
    {
    }
}
