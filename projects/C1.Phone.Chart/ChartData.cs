using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

namespace C1.Phone.Chart
{
    /// <summary>
    /// The data of a chart: its series and the names of the items that their values stand for.
    /// </summary>
    public class ChartData : DependencyObject
    {
        public static readonly DependencyProperty ItemNamesProperty = DependencyProperty.Register("ItemNames", typeof(IList<string>), typeof(ChartData), new PropertyMetadata(null));

        private readonly ObservableCollection<DataSeries> _children = new ObservableCollection<DataSeries>();

        /// <summary>Gets the series.</summary>
        public ObservableCollection<DataSeries> Children { get { return _children; } }

        /// <summary>Gets or sets the names of the items, one a value of each series.</summary>
        public IList<string> ItemNames { get { return (IList<string>)GetValue(ItemNamesProperty); } set { SetValue(ItemNamesProperty, value); } }
    }

    /// <summary>
    /// A series of values, with the label that the legend shows.
    /// </summary>
    public class DataSeries : FrameworkElement
    {
        public static readonly DependencyProperty ValuesProperty = DependencyProperty.Register("Values", typeof(DoubleCollection), typeof(DataSeries), new PropertyMetadata(null));
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(string), typeof(DataSeries), new PropertyMetadata(null));

        /// <summary>Gets or sets the values.</summary>
        public DoubleCollection Values { get { return (DoubleCollection)GetValue(ValuesProperty); } set { SetValue(ValuesProperty, value); } }

        /// <summary>Gets or sets the series' label.</summary>
        public string Label { get { return (string)GetValue(LabelProperty); } set { SetValue(LabelProperty, value); } }
    }

    /// <summary>
    /// A series of points: each value has its X value.
    /// </summary>
    public class XYDataSeries : DataSeries
    {
        public static readonly DependencyProperty XValuesProperty = DependencyProperty.Register("XValues", typeof(DoubleCollection), typeof(XYDataSeries), new PropertyMetadata(null));

        /// <summary>Gets or sets the X values.</summary>
        public DoubleCollection XValues { get { return (DoubleCollection)GetValue(XValuesProperty); } set { SetValue(XValuesProperty, value); } }
    }
}
