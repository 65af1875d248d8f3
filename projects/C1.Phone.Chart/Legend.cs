using System.Windows;
using System.Windows.Controls;

namespace C1.Phone.Chart
{
    /// <summary>
    /// The legend of a chart: it lists the chart's legend items.
    /// </summary>
    public class C1ChartLegend : C1ItemsControl
    {
        public static readonly DependencyProperty ChartProperty = DependencyProperty.Register("Chart", typeof(C1Chart), typeof(C1ChartLegend), new PropertyMetadata(null, OnChartChanged));

        /// <summary>Gets or sets the chart whose series the legend lists.</summary>
        public C1Chart Chart { get { return (C1Chart)GetValue(ChartProperty); } set { SetValue(ChartProperty, value); } }

        private static void OnChartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (C1Chart)e.NewValue;
            ((C1ChartLegend)d).ItemsSource = chart != null ? chart.LegendItems : null;
        }
    }

    /// <summary>
    /// A legend's entry: a series' label and symbol.
    /// </summary>
    public class LegendItem : DependencyObject
    {
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(object), typeof(LegendItem), new PropertyMetadata(null));

        public object Label { get { return GetValue(LabelProperty); } set { SetValue(LabelProperty, value); } }
    }

    /// <summary>
    /// The legend's frame inside the chart.
    /// </summary>
    public class Legend : FrameworkElement
    {
    }
}
