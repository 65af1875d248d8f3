using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

#if PHONE
namespace C1.Phone.Chart
#else
namespace FennoRa.Chart
#endif
{
    /// <summary>
    /// An axis of the chart view: its range and scale, its annotations (the value labels), its
    /// ticks and the grid lines drawn across the plot area at them. A NaN range, unit or log base
    /// means automatic (a linear scale over the data); a null brush means the chart's foreground
    /// for ticks and text, and no line for a grid.
    /// </summary>
    public class Axis : FrameworkElement
    {
        public static readonly DependencyProperty AxisTypeProperty = Register("AxisType", typeof(AxisType), AxisType.X);
        public static readonly DependencyProperty TitleProperty = Register("Title", typeof(object), null);
        public static readonly DependencyProperty MinProperty = Register("Min", typeof(double), double.NaN);
        public static readonly DependencyProperty MaxProperty = Register("Max", typeof(double), double.NaN);
        public static readonly DependencyProperty ReversedProperty = Register("Reversed", typeof(bool), false);
        public static readonly DependencyProperty LogBaseProperty = Register("LogBase", typeof(double), double.NaN);
        public static readonly DependencyProperty ForegroundProperty = Register("Foreground", typeof(Brush), null);
        public static readonly DependencyProperty VisibleProperty = Register("Visible", typeof(bool), true);
        public static readonly DependencyProperty AnnoFormatProperty = Register("AnnoFormat", typeof(string), null);
        public static readonly DependencyProperty AnnoAngleProperty = Register("AnnoAngle", typeof(double), 0.0);
        public static readonly DependencyProperty AnnoVisibilityProperty = Register("AnnoVisibility", typeof(Visibility), Visibility.Visible);
        public static readonly DependencyProperty MajorUnitProperty = Register("MajorUnit", typeof(double), double.NaN);
        public static readonly DependencyProperty MajorTickHeightProperty = Register("MajorTickHeight", typeof(double), 4.0);
        public static readonly DependencyProperty MajorTickStrokeProperty = Register("MajorTickStroke", typeof(Brush), null);
        public static readonly DependencyProperty MajorTickThicknessProperty = Register("MajorTickThickness", typeof(double), 1.0);
        public static readonly DependencyProperty MajorGridStrokeProperty = Register("MajorGridStroke", typeof(Brush), null);
        public static readonly DependencyProperty MajorGridStrokeThicknessProperty = Register("MajorGridStrokeThickness", typeof(double), 1.0);
        public static readonly DependencyProperty MajorGridStrokeDashesProperty = Register("MajorGridStrokeDashes", typeof(DoubleCollection), null);
        public static readonly DependencyProperty MajorGridFillProperty = Register("MajorGridFill", typeof(Brush), null);
        public static readonly DependencyProperty MinorUnitProperty = Register("MinorUnit", typeof(double), double.NaN);
        public static readonly DependencyProperty MinorTickHeightProperty = Register("MinorTickHeight", typeof(double), 2.0);
        public static readonly DependencyProperty MinorTickStrokeProperty = Register("MinorTickStroke", typeof(Brush), null);
        public static readonly DependencyProperty MinorTickThicknessProperty = Register("MinorTickThickness", typeof(double), 1.0);
        public static readonly DependencyProperty MinorGridStrokeProperty = Register("MinorGridStroke", typeof(Brush), null);
        public static readonly DependencyProperty MinorGridStrokeThicknessProperty = Register("MinorGridStrokeThickness", typeof(double), 1.0);
        public static readonly DependencyProperty MinorGridStrokeDashesProperty = Register("MinorGridStrokeDashes", typeof(DoubleCollection), null);

        /// <summary>Occurs when a property of the axis changes.</summary>
        public event EventHandler Changed;

        public AxisType AxisType { get { return (AxisType)GetValue(AxisTypeProperty); } set { SetValue(AxisTypeProperty, value); } }
        public object Title { get { return GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
        public double Min { get { return (double)GetValue(MinProperty); } set { SetValue(MinProperty, value); } }
        public double Max { get { return (double)GetValue(MaxProperty); } set { SetValue(MaxProperty, value); } }
        public bool Reversed { get { return (bool)GetValue(ReversedProperty); } set { SetValue(ReversedProperty, value); } }
        public double LogBase { get { return (double)GetValue(LogBaseProperty); } set { SetValue(LogBaseProperty, value); } }
        public Brush Foreground { get { return (Brush)GetValue(ForegroundProperty); } set { SetValue(ForegroundProperty, value); } }
        public bool Visible { get { return (bool)GetValue(VisibleProperty); } set { SetValue(VisibleProperty, value); } }
        public string AnnoFormat { get { return (string)GetValue(AnnoFormatProperty); } set { SetValue(AnnoFormatProperty, value); } }
        public double AnnoAngle { get { return (double)GetValue(AnnoAngleProperty); } set { SetValue(AnnoAngleProperty, value); } }
        public Visibility AnnoVisibility { get { return (Visibility)GetValue(AnnoVisibilityProperty); } set { SetValue(AnnoVisibilityProperty, value); } }
        public double MajorUnit { get { return (double)GetValue(MajorUnitProperty); } set { SetValue(MajorUnitProperty, value); } }
        public double MajorTickHeight { get { return (double)GetValue(MajorTickHeightProperty); } set { SetValue(MajorTickHeightProperty, value); } }
        public Brush MajorTickStroke { get { return (Brush)GetValue(MajorTickStrokeProperty); } set { SetValue(MajorTickStrokeProperty, value); } }
        public double MajorTickThickness { get { return (double)GetValue(MajorTickThicknessProperty); } set { SetValue(MajorTickThicknessProperty, value); } }
        public Brush MajorGridStroke { get { return (Brush)GetValue(MajorGridStrokeProperty); } set { SetValue(MajorGridStrokeProperty, value); } }
        public double MajorGridStrokeThickness { get { return (double)GetValue(MajorGridStrokeThicknessProperty); } set { SetValue(MajorGridStrokeThicknessProperty, value); } }
        public DoubleCollection MajorGridStrokeDashes { get { return (DoubleCollection)GetValue(MajorGridStrokeDashesProperty); } set { SetValue(MajorGridStrokeDashesProperty, value); } }
        public Brush MajorGridFill { get { return (Brush)GetValue(MajorGridFillProperty); } set { SetValue(MajorGridFillProperty, value); } }
        public double MinorUnit { get { return (double)GetValue(MinorUnitProperty); } set { SetValue(MinorUnitProperty, value); } }
        public double MinorTickHeight { get { return (double)GetValue(MinorTickHeightProperty); } set { SetValue(MinorTickHeightProperty, value); } }
        public Brush MinorTickStroke { get { return (Brush)GetValue(MinorTickStrokeProperty); } set { SetValue(MinorTickStrokeProperty, value); } }
        public double MinorTickThickness { get { return (double)GetValue(MinorTickThicknessProperty); } set { SetValue(MinorTickThicknessProperty, value); } }
        public Brush MinorGridStroke { get { return (Brush)GetValue(MinorGridStrokeProperty); } set { SetValue(MinorGridStrokeProperty, value); } }
        public double MinorGridStrokeThickness { get { return (double)GetValue(MinorGridStrokeThicknessProperty); } set { SetValue(MinorGridStrokeThicknessProperty, value); } }
        public DoubleCollection MinorGridStrokeDashes { get { return (DoubleCollection)GetValue(MinorGridStrokeDashesProperty); } set { SetValue(MinorGridStrokeDashesProperty, value); } }

        /// <summary>
        /// The range shown and the major unit, for data from <paramref name="dataMin"/> to
        /// <paramref name="dataMax"/>: the data range widened to whole units (about five of them),
        /// unless Min, Max or MajorUnit are set. On a log scale the unit is one power of the base.
        /// </summary>
        internal void GetScale(double dataMin, double dataMax, out double min, out double max, out double unit)
        {
            bool log = IsLog;
            if (log)
            {
                dataMin = Math.Log(dataMin > 0 ? dataMin : 1, LogBase);
                dataMax = Math.Log(dataMax > 0 ? dataMax : 1, LogBase);
            }
            if (double.IsNaN(dataMin) || double.IsInfinity(dataMin)) { dataMin = 0; dataMax = 1; }
            if (dataMax <= dataMin) dataMax = dataMin + 1;
            unit = log ? 1 : !double.IsNaN(MajorUnit) && MajorUnit > 0 ? MajorUnit : NiceUnit((dataMax - dataMin) / 5);
            min = !double.IsNaN(Min) ? (log ? Math.Log(Min, LogBase) : Min) : Math.Floor(dataMin / unit) * unit;
            max = !double.IsNaN(Max) ? (log ? Math.Log(Max, LogBase) : Max) : Math.Ceiling(dataMax / unit) * unit;
            if (max <= min) max = min + unit;
        }

        internal bool IsLog
        {
            get { return !double.IsNaN(LogBase) && LogBase > 1; }
        }

        /// <summary>A value on the scale: its logarithm on a log axis.</summary>
        internal double ToScale(double value)
        {
            return IsLog ? Math.Log(value, LogBase) : value;
        }

        /// <summary>1, 2 or 5 times a power of ten, the smallest not below the given step.</summary>
        internal static double NiceUnit(double step)
        {
            if (step <= 0 || double.IsNaN(step) || double.IsInfinity(step))
                return 1;
            double power = Math.Pow(10, Math.Floor(Math.Log10(step)));
            double f = step / power;
            return (f <= 1 ? 1 : f <= 2 ? 2 : f <= 5 ? 5 : 10) * power;
        }

        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var changed = ((Axis)d).Changed;
            if (changed != null)
                changed(d, EventArgs.Empty);
        }

        private static DependencyProperty Register(string name, Type type, object defaultValue)
        {
            return DependencyProperty.Register(name, type, typeof(Axis), new PropertyMetadata(defaultValue, OnChanged));
        }
    }

    /// <summary>
    /// The canvas that holds an axis' line, ticks, annotations and title.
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
}
