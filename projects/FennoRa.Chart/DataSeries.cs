using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

#if PHONE
namespace C1.Phone.Chart
#else
namespace FennoRa.Chart
#endif
{
    /// <summary>
    /// Gives a series' values as the chart plots them.
    /// </summary>
    public interface IDataSeriesInfo
    {
        /// <summary>
        /// The processed values: row 0 holds the Y values, row 1 the X values (the point's index
        /// for a plain series); null when the series has no values.
        /// </summary>
        double[,] GetValues();
    }

    /// <summary>
    /// A series of values, one a chart item, with the label that the legend shows.
    /// </summary>
    public class DataSeries : FrameworkElement, IDataSeriesInfo
    {
        public static readonly DependencyProperty ValuesProperty = Register("Values", typeof(DoubleCollection), null);
        public static readonly DependencyProperty ValuesSourceProperty = Register("ValuesSource", typeof(IEnumerable), null);
        public static readonly DependencyProperty LabelProperty = Register("Label", typeof(string), null);
        public static readonly DependencyProperty SymbolProperty = Register("Symbol", typeof(object), null);
        public static readonly DependencyProperty ConnectionProperty = Register("Connection", typeof(object), null);
        public static readonly DependencyProperty ConnectionStrokeThicknessProperty = Register("ConnectionStrokeThickness", typeof(double), 1.0);
        public static readonly DependencyProperty DisplayProperty = Register("Display", typeof(SeriesDisplay), SeriesDisplay.Default);
        public static readonly DependencyProperty PointLabelTemplateProperty = Register("PointLabelTemplate", typeof(DataTemplate), null);
        public static readonly DependencyProperty PointTooltipTemplateProperty = Register("PointTooltipTemplate", typeof(DataTemplate), null);

        private double[,] _values;

        /// <summary>
        /// Occurs when the series' values or look change.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>Gets or sets the values.</summary>
        public DoubleCollection Values
        {
            get { return (DoubleCollection)GetValue(ValuesProperty); }
            set { SetValue(ValuesProperty, value); }
        }

        /// <summary>Gets or sets the values as any collection of numbers (used when <see cref="Values"/> is null).</summary>
        public IEnumerable ValuesSource
        {
            get { return (IEnumerable)GetValue(ValuesSourceProperty); }
            set { SetValue(ValuesSourceProperty, value); }
        }

        /// <summary>Gets or sets the label that the legend shows.</summary>
        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        /// <summary>Gets or sets the symbol drawn at each point: a plot element whose kind is used, or null for none.</summary>
        public object Symbol
        {
            get { return GetValue(SymbolProperty); }
            set { SetValue(SymbolProperty, value); }
        }

        /// <summary>Gets or sets the element that joins the points (a <see cref="Lines"/>); when set, the series is drawn as a line whatever the chart type.</summary>
        public object Connection
        {
            get { return GetValue(ConnectionProperty); }
            set { SetValue(ConnectionProperty, value); }
        }

        /// <summary>Gets or sets the thickness of the connecting line.</summary>
        public double ConnectionStrokeThickness
        {
            get { return (double)GetValue(ConnectionStrokeThicknessProperty); }
            set { SetValue(ConnectionStrokeThicknessProperty, value); }
        }

        /// <summary>Gets or sets how values that cannot be plotted are shown.</summary>
        public SeriesDisplay Display
        {
            get { return (SeriesDisplay)GetValue(DisplayProperty); }
            set { SetValue(DisplayProperty, value); }
        }

        /// <summary>Gets or sets the template of the label shown at each point (its data context is the point's <see cref="DataPoint"/>).</summary>
        public DataTemplate PointLabelTemplate
        {
            get { return (DataTemplate)GetValue(PointLabelTemplateProperty); }
            set { SetValue(PointLabelTemplateProperty, value); }
        }

        /// <summary>Gets or sets the template of the tooltip shown over each point.</summary>
        public DataTemplate PointTooltipTemplate
        {
            get { return (DataTemplate)GetValue(PointTooltipTemplateProperty); }
            set { SetValue(PointTooltipTemplateProperty, value); }
        }

        double[,] IDataSeriesInfo.GetValues()
        {
            if (_values == null)
            {
                var values = GetRawValues();
                _values = values == null ? null : ProcessValues(values);
            }
            return _values;
        }

        /// <summary>
        /// Drops the processed values, so that they are made again, and tells the chart.
        /// </summary>
        protected void Invalidate()
        {
            _values = null;
            var changed = Changed;
            if (changed != null)
                changed(this, EventArgs.Empty);
        }

        /// <summary>
        /// Turns the series' values into the values plotted; the base returns them unchanged.
        /// </summary>
        protected virtual double[,] ProcessValues(double[,] values)
        {
            return values;
        }

        /// <summary>
        /// The values as set, with each point's index as its X value.
        /// </summary>
        protected virtual double[,] GetRawValues()
        {
            var y = ToList(Values, ValuesSource);
            if (y == null)
                return null;
            var values = new double[2, y.Count];
            for (int i = 0; i < y.Count; i++)
            {
                values[0, i] = y[i];
                values[1, i] = i;
            }
            return values;
        }

        internal static List<double> ToList(DoubleCollection values, IEnumerable source)
        {
            IEnumerable items = (IEnumerable)values ?? source;
            if (items == null)
                return null;
            var list = new List<double>();
            foreach (var item in items)
                list.Add(item == null ? double.NaN : Convert.ToDouble(item, CultureInfo.InvariantCulture));
            return list;
        }

        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DataSeries)d).Invalidate();
        }

        internal static DependencyProperty Register(string name, Type type, object defaultValue)
        {
            return DependencyProperty.Register(name, type, typeof(DataSeries), new PropertyMetadata(defaultValue, OnChanged));
        }
    }

    /// <summary>
    /// A series of points: each value has its X value.
    /// </summary>
    public class XYDataSeries : DataSeries
    {
        public static readonly DependencyProperty XValuesProperty = DependencyProperty.Register("XValues", typeof(DoubleCollection), typeof(XYDataSeries), new PropertyMetadata(null, OnXChanged));
        public static readonly DependencyProperty XValuesSourceProperty = DependencyProperty.Register("XValuesSource", typeof(IEnumerable), typeof(XYDataSeries), new PropertyMetadata(null, OnXChanged));

        /// <summary>Gets or sets the X values.</summary>
        public DoubleCollection XValues
        {
            get { return (DoubleCollection)GetValue(XValuesProperty); }
            set { SetValue(XValuesProperty, value); }
        }

        /// <summary>Gets or sets the X values as any collection of numbers (used when <see cref="XValues"/> is null).</summary>
        public IEnumerable XValuesSource
        {
            get { return (IEnumerable)GetValue(XValuesSourceProperty); }
            set { SetValue(XValuesSourceProperty, value); }
        }

        /// <summary>
        /// The Y values with their X values, as many points as both have; without X values, the
        /// points' indexes.
        /// </summary>
        protected override double[,] GetRawValues()
        {
            var values = base.GetRawValues();
            var x = ToList(XValues, XValuesSource);
            if (values == null || x == null)
                return values;
            int n = Math.Min(values.GetLength(1), x.Count);
            var xy = new double[2, n];
            for (int i = 0; i < n; i++)
            {
                xy[0, i] = values[0, i];
                xy[1, i] = x[i];
            }
            return xy;
        }

        private static void OnXChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((XYDataSeries)d).Invalidate();
        }
    }
}
