using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace C1.Phone.Chart
{
    /// <summary>
    /// The kinds of chart.
    /// </summary>
    public enum ChartType
    {
        Line,
        Area,
        Column,
        Bar,
        Pie,
        HighLowOpenClose,
    }

    /// <summary>
    /// A chart: its data (series of values with shared item names), its type, the elements shown
    /// with it (a legend) and the actions that the user's gestures run.
    /// </summary>
    public class C1Chart : Control
    {
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(ChartData), typeof(C1Chart), new PropertyMetadata(null));
        public static readonly DependencyProperty ChartTypeProperty = DependencyProperty.Register("ChartType", typeof(ChartType), typeof(C1Chart), new PropertyMetadata(ChartType.Line));

        private readonly ObservableCollection<UIElement> _children = new ObservableCollection<UIElement>();
        private readonly ObservableCollection<ChartAction> _actions = new ObservableCollection<ChartAction>();
        private readonly ObservableCollection<LegendItem> _legendItems = new ObservableCollection<LegendItem>();

        public C1Chart()
        {
            Data = new ChartData();
        }

        /// <summary>Gets or sets the chart's data.</summary>
        public ChartData Data { get { return (ChartData)GetValue(DataProperty); } set { SetValue(DataProperty, value); } }

        /// <summary>Gets or sets how the data is drawn.</summary>
        public ChartType ChartType { get { return (ChartType)GetValue(ChartTypeProperty); } set { SetValue(ChartTypeProperty, value); } }

        /// <summary>Gets the elements shown with the chart, such as its legend.</summary>
        public ObservableCollection<UIElement> Children { get { return _children; } }

        /// <summary>Gets the actions that the user's gestures run (translate, scale, zoom).</summary>
        public ObservableCollection<ChartAction> Actions { get { return _actions; } }

        /// <summary>Gets the entries of the chart's legend, one a series.</summary>
        public ObservableCollection<LegendItem> LegendItems { get { return _legendItems; } }
    }
}
