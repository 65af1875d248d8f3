using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;

#if PHONE
namespace C1.Phone.Chart
#else
namespace FennoRa.Chart
#endif
{
    /// <summary>
    /// The data of a chart: its series and the names of the items that their values stand for.
    /// </summary>
    public class ChartData : DependencyObject
    {
        public static readonly DependencyProperty ItemNamesProperty = DependencyProperty.Register("ItemNames", typeof(IList<string>), typeof(ChartData), new PropertyMetadata(null, (d, e) => ((ChartData)d).OnChanged(d, EventArgs.Empty)));

        private readonly ObservableCollection<DataSeries> _children = new ObservableCollection<DataSeries>();

        public ChartData()
        {
            _children.CollectionChanged += OnChildrenChanged;
        }

        /// <summary>
        /// Occurs when a series is added or removed, or a series' values change.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>Gets the series.</summary>
        public ObservableCollection<DataSeries> Children { get { return _children; } }

        /// <summary>Gets or sets the names of the items, one a value of each series.</summary>
        public IList<string> ItemNames
        {
            get { return (IList<string>)GetValue(ItemNamesProperty); }
            set { SetValue(ItemNamesProperty, value); }
        }

        private void OnChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (DataSeries s in e.OldItems)
                    s.Changed -= OnChanged;
            if (e.NewItems != null)
                foreach (DataSeries s in e.NewItems)
                    s.Changed += OnChanged;
            OnChanged(this, EventArgs.Empty);
        }

        private void OnChanged(object sender, EventArgs e)
        {
            var changed = Changed;
            if (changed != null)
                changed(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// One plotted point: the data context of its label and tooltip.
    /// </summary>
    public class DataPoint
    {
        internal DataPoint(DataSeries series, int seriesIndex, int pointIndex, double value, double xvalue, string name)
        {
            Series = series;
            SeriesIndex = seriesIndex;
            PointIndex = pointIndex;
            Value = value;
            XValue = xvalue;
            Name = name;
        }

        public DataSeries Series { get; private set; }
        public int SeriesIndex { get; private set; }
        public int PointIndex { get; private set; }
        public double Value { get; private set; }
        public double XValue { get; private set; }

        /// <summary>The item name of the point (from the chart data's item names), or null.</summary>
        public string Name { get; private set; }
    }

    /// <summary>
    /// Writes a data point as the text that the parameter describes: {#Value}, {#XValue}, {#Name},
    /// {#SeriesLabel} and {#PointIndex} stand for the point's own, each with an optional format
    /// after a colon, as in {#Value:0.0}.
    /// </summary>
    public class DataPointConverter : IValueConverter
    {
        private static readonly Regex _token = new Regex(@"\{#(\w+)(?::([^}]*))?\}");

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var point = value as DataPoint;
            var format = parameter as string;
            if (point == null || format == null)
                return value;
            return _token.Replace(format, m =>
            {
                object field;
                switch (m.Groups[1].Value)
                {
                    case "Value": field = point.Value; break;
                    case "XValue": field = point.XValue; break;
                    case "Name": field = point.Name; break;
                    case "SeriesLabel": field = point.Series.Label; break;
                    case "PointIndex": field = point.PointIndex; break;
                    default: return m.Value;
                }
                var formattable = field as IFormattable;
                return formattable != null ? formattable.ToString(m.Groups[2].Success ? m.Groups[2].Value : null, culture) : (field ?? string.Empty).ToString();
            });
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
