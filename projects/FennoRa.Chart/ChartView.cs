using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

#if PHONE
namespace C1.Phone.Chart
#else
namespace FennoRa.Chart
#endif
{
    /// <summary>
    /// The plot area of a chart with its axes: it turns the chart's series into plot elements
    /// (bars, lines, areas, slices, symbols), their labels and tooltips, and draws the axes' ticks,
    /// annotations and grid lines. <see cref="Children"/> are shown over the plot area and
    /// <see cref="Layers"/> (chart panels) place their elements at data coordinates.
    /// </summary>
    public class ChartView : FrameworkElement
    {
        public static readonly DependencyProperty PlotBackgroundProperty = DependencyProperty.Register("PlotBackground", typeof(Brush), typeof(ChartView), new PropertyMetadata(null, (d, e) => ((ChartView)d).Invalidate()));

        private const double AxisSize = 24, AxisLabelWidth = 44, TitleSize = 18, SymbolSize = 7;

        private readonly ObservableCollection<UIElement> _children = new ObservableCollection<UIElement>();
        private readonly ObservableCollection<UIElement> _layers = new ObservableCollection<UIElement>();
        private readonly ObservableCollection<Area> _plotAreas = new ObservableCollection<Area>();
        private readonly ObservableCollection<ColumnDefinition> _plotAreaColumnDefinitions = new ObservableCollection<ColumnDefinition>();
        private readonly ObservableCollection<RowDefinition> _plotAreaRowDefinitions = new ObservableCollection<RowDefinition>();
        private readonly ObservableCollection<Axis> _axes = new ObservableCollection<Axis>();
        private readonly Area _plot = new Area();
        private readonly AxisCanvas _axisX = new AxisCanvas(), _axisY = new AxisCanvas();
        private readonly List<UIElement> _visuals;
        private bool _dirty = true;
        private Size _plotSize;
        private Rect _plotRect;
        private double _xmin, _xmax, _ymin, _ymax;
        private bool _inverted;

        public ChartView()
        {
            _visuals = new List<UIElement> { _plot, _axisX, _axisY };
            foreach (var v in _visuals)
                AddVisualChild(v);
            _plot.ClipToBounds = true;
            _axes.CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null)
                    foreach (Axis a in e.NewItems) a.Changed += (s2, e2) => Invalidate();
                Invalidate();
            };
            _axes.Add(new Axis { AxisType = AxisType.X });
            _axes.Add(new Axis { AxisType = AxisType.Y, MajorGridStroke = Brushes.LightGray });
            _children.CollectionChanged += (s, e) => Invalidate();
            _layers.CollectionChanged += (s, e) => Invalidate();
        }

        /// <summary>Gets the elements shown over the plot area.</summary>
        public ObservableCollection<UIElement> Children { get { return _children; } }
        /// <summary>Gets the layers (such as chart panels) over the plot area.</summary>
        public ObservableCollection<UIElement> Layers { get { return _layers; } }
        /// <summary>Gets the plot areas; the view draws into the first of its own.</summary>
        public ObservableCollection<Area> PlotAreas { get { return _plotAreas; } }
        public ObservableCollection<ColumnDefinition> PlotAreaColumnDefinitions { get { return _plotAreaColumnDefinitions; } }
        public ObservableCollection<RowDefinition> PlotAreaRowDefinitions { get { return _plotAreaRowDefinitions; } }
        /// <summary>Gets the axes.</summary>
        public ObservableCollection<Axis> Axes { get { return _axes; } }
        /// <summary>Gets the first X axis.</summary>
        public Axis AxisX { get { return _axes.FirstOrDefault(a => a.AxisType == AxisType.X); } }
        /// <summary>Gets the first Y axis.</summary>
        public Axis AxisY { get { return _axes.FirstOrDefault(a => a.AxisType == AxisType.Y); } }

        /// <summary>Gets or sets the background of the plot area.</summary>
        public Brush PlotBackground
        {
            get { return (Brush)GetValue(PlotBackgroundProperty); }
            set { SetValue(PlotBackgroundProperty, value); }
        }

        internal C1Chart Chart { get; set; }

        /// <summary>
        /// The point of the plot area (in the view's coordinates) that stands for a data point.
        /// </summary>
        public Point PointFromData(Point data)
        {
            var p = ToPixel(data.X, data.Y);
            return new Point(p.X + _plotRect.X, p.Y + _plotRect.Y);
        }

        /// <summary>Makes the view draw its plot again at the next layout.</summary>
        internal void Invalidate()
        {
            _dirty = true;
            InvalidateArrange();
        }

        protected override int VisualChildrenCount { get { return _visuals.Count; } }

        protected override Visual GetVisualChild(int index) { return _visuals[index]; }

        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (var v in _visuals)
                v.Measure(availableSize);
            return new Size(double.IsInfinity(availableSize.Width) ? 200 : availableSize.Width,
                double.IsInfinity(availableSize.Height) ? 150 : availableSize.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            bool pie = Chart != null && Chart.ChartType == ChartType.Pie;
            _inverted = Chart != null && Chart.ChartType == ChartType.Bar;
            Axis horizontal = _inverted ? AxisY : AxisX, vertical = _inverted ? AxisX : AxisY;
            double left = pie || vertical == null || !vertical.Visible ? 0 : AxisLabelWidth + (vertical.Title != null ? TitleSize : 0);
            double bottom = pie || horizontal == null || !horizontal.Visible ? 0 : AxisSize + (horizontal.Title != null ? TitleSize : 0);
            _plotRect = new Rect(left, 4, Math.Max(0, finalSize.Width - left - 8), Math.Max(0, finalSize.Height - bottom - 8));
            if (_dirty || _plotRect.Size != _plotSize)
            {
                _plotSize = _plotRect.Size;
                _dirty = false;
                Render(pie, horizontal, vertical);
            }
            _plot.Arrange(_plotRect);
            _axisY.Arrange(new Rect(0, _plotRect.Top, left, _plotRect.Height));
            _axisX.Arrange(new Rect(left, _plotRect.Bottom, _plotRect.Width, bottom));
            return finalSize;
        }

        private void Render(bool pie, Axis horizontal, Axis vertical)
        {
            _plot.Children.Clear();
            _axisX.Children.Clear();
            _axisY.Children.Clear();
            _plot.Background = PlotBackground;
            var chart = Chart;
            if (chart == null || _plotSize.Width <= 0 || _plotSize.Height <= 0)
                return;
            var series = chart.Data == null ? new List<DataSeries>() : chart.Data.Children.ToList();
            var values = series.Select(s => ((IDataSeriesInfo)s).GetValues()).ToList();
            var names = chart.Data == null ? null : chart.Data.ItemNames;
            var legend = new List<LegendItem>();
            if (pie)
                RenderPies(chart, series, values, names, legend);
            else
                RenderXY(chart, series, values, names, legend, horizontal, vertical);
            foreach (var layer in _layers)
                _plot.Children.Add(layer);
            foreach (var child in _children)
                _plot.Children.Add(child);
            chart.LegendItems.Clear();
            foreach (var item in legend)
                chart.LegendItems.Add(item);
        }

        private void RenderXY(C1Chart chart, List<DataSeries> series, List<double[,]> values, IList<string> names, List<LegendItem> legend, Axis horizontal, Axis vertical)
        {
            var type = chart.ChartType;
            bool bars = type == ChartType.Column || type == ChartType.Bar;
            var axisX = AxisX ?? new Axis();
            var axisY = AxisY ?? new Axis { AxisType = AxisType.Y };
            // the data range: the X values of all series and, for bars and areas, zero among the Y values
            double xlo = double.MaxValue, xhi = double.MinValue, ylo = bars || type == ChartType.Area ? 0 : double.MaxValue, yhi = bars || type == ChartType.Area ? 0 : double.MinValue;
            foreach (var v in values.Where(v => v != null))
                for (int i = 0; i < v.GetLength(1); i++)
                {
                    if (IsValid(v[1, i])) { xlo = Math.Min(xlo, v[1, i]); xhi = Math.Max(xhi, v[1, i]); }
                    if (IsValid(v[0, i])) { ylo = Math.Min(ylo, v[0, i]); yhi = Math.Max(yhi, v[0, i]); }
                }
            if (xlo > xhi) { xlo = 0; xhi = 1; }
            if (ylo > yhi) { ylo = 0; yhi = 1; }
            if (bars) { xlo -= 0.5; xhi += 0.5; }
            double xunit, yunit;
            axisX.GetScale(xlo, xhi, out _xmin, out _xmax, out xunit);
            if (bars && double.IsNaN(axisX.Min) && double.IsNaN(axisX.Max)) { _xmin = xlo; _xmax = xhi; xunit = 1; }
            axisY.GetScale(ylo, yhi, out _ymin, out _ymax, out yunit);

            RenderGrid(axisX, _xmin, _xmax, xunit, bars);
            RenderGrid(axisY, _ymin, _ymax, yunit, false);

            int barSeries = bars ? series.Count(s => s.Connection == null) : 0, barIndex = 0;
            for (int si = 0; si < series.Count; si++)
            {
                var s = series[si];
                var v = values[si];
                var brush = chart.GetPaletteBrush(si);
                legend.Add(new LegendItem { Label = s.Label, Fill = brush });
                if (v == null)
                    continue;
                int n = v.GetLength(1);
                if (bars && s.Connection == null)
                {
                    double slot = 0.8 / Math.Max(1, barSeries);
                    for (int i = 0; i < n; i++)
                    {
                        if (!IsValid(v[0, i]) || !IsValid(v[1, i])) continue;
                        double x0 = v[1, i] - 0.4 + slot * barIndex;
                        var a = ToPixel(x0, Math.Max(_ymin, Math.Min(0, _ymax)));
                        var b = ToPixel(x0 + slot, v[0, i]);
                        var bar = new Bar { Fill = brush, Geometry = new RectangleGeometry(new Rect(a, b)) };
                        AddPoint(bar, s, si, i, v, names, b);
                    }
                    barIndex++;
                }
                else if (s.Connection != null || type == ChartType.Line || type == ChartType.LineSymbols || type == ChartType.Area)
                {
                    var lines = s.Connection as Lines ?? new Lines();
                    if (lines.Parent is Panel) ((Panel)lines.Parent).Children.Remove(lines);
                    bool area = type == ChartType.Area && s.Connection == null;
                    lines.Geometry = LinesGeometry(v, s.Display == SeriesDisplay.SkipNaN, area);
                    lines.Stroke = brush;
                    lines.StrokeThickness = s.ConnectionStrokeThickness;
                    lines.Fill = area ? brush : null;
                    _plot.Children.Add(lines);
                }
                var symbol = s.Symbol as Symbol;
                if (symbol != null || (s.Symbol == null && s.Connection == null && (type == ChartType.LineSymbols || type == ChartType.XYPlot)))
                {
                    for (int i = 0; i < n; i++)
                    {
                        if (!IsValid(v[0, i]) || !IsValid(v[1, i])) continue;
                        var center = ToPixel(v[1, i], v[0, i]);
                        var mark = symbol == null ? new DotSymbol() : (Symbol)Activator.CreateInstance(symbol.GetType());
                        mark.Geometry = mark.CreateGeometry(center, SymbolSize);
                        mark.Fill = brush;
                        mark.Stroke = chart.Foreground;
                        AddPoint(mark, s, si, i, v, names, center);
                    }
                }
                else if (!bars)
                {
                    // labels and tooltips of points that show no element of their own
                    for (int i = 0; i < n; i++)
                        if (IsValid(v[0, i]) && IsValid(v[1, i]))
                            AddLabel(s, Point(s, si, i, v, names), ToPixel(v[1, i], v[0, i]));
                }
            }
            RenderAxis(chart, horizontal, _inverted ? _ymin : _xmin, _inverted ? _ymax : _xmax, _inverted ? yunit : xunit, true, !_inverted && bars ? names : null);
            RenderAxis(chart, vertical, _inverted ? _xmin : _ymin, _inverted ? _xmax : _ymax, _inverted ? xunit : yunit, false, _inverted && bars ? names : null);
        }

        private void RenderPies(C1Chart chart, List<DataSeries> series, List<double[,]> values, IList<string> names, List<LegendItem> legend)
        {
            int count = Math.Max(1, series.Count);
            double w = _plotSize.Width / count;
            double radius = Math.Max(0, Math.Min(w, _plotSize.Height) / 2 - 4);
            int points = 0;
            for (int si = 0; si < series.Count; si++)
            {
                var v = values[si];
                if (v == null) continue;
                int n = v.GetLength(1);
                points = Math.Max(points, n);
                double sum = 0;
                for (int i = 0; i < n; i++)
                    if (IsValid(v[0, i])) sum += Math.Abs(v[0, i]);
                var center = new Point(w * si + w / 2, _plotSize.Height / 2);
                double angle = -Math.PI / 2;
                for (int i = 0; i < n && sum > 0; i++)
                {
                    if (!IsValid(v[0, i])) continue;
                    double sweep = 2 * Math.PI * Math.Abs(v[0, i]) / sum;
                    var slice = new Pie { Fill = chart.GetPaletteBrush(i), Stroke = chart.Background, Geometry = Slice(center, radius, angle, sweep) };
                    double mid = angle + sweep / 2;
                    AddPoint(slice, series[si], si, i, v, names, new Point(center.X + Math.Cos(mid) * radius * 0.6, center.Y + Math.Sin(mid) * radius * 0.6));
                    angle += sweep;
                }
            }
            for (int i = 0; i < points; i++)
                legend.Add(new LegendItem { Label = names != null && i < names.Count ? names[i] : (i + 1).ToString(CultureInfo.CurrentCulture), Fill = chart.GetPaletteBrush(i) });
        }

        private static Geometry Slice(Point c, double r, double start, double sweep)
        {
            if (sweep >= 2 * Math.PI - 1e-9)
                return new EllipseGeometry(c, r, r);
            var a = new Point(c.X + r * Math.Cos(start), c.Y + r * Math.Sin(start));
            var b = new Point(c.X + r * Math.Cos(start + sweep), c.Y + r * Math.Sin(start + sweep));
            var figure = new PathFigure { StartPoint = c, IsClosed = true };
            figure.Segments.Add(new LineSegment(a, true));
            figure.Segments.Add(new ArcSegment(b, new Size(r, r), 0, sweep > Math.PI, SweepDirection.Clockwise, true));
            return new PathGeometry(new[] { figure });
        }

        private Geometry LinesGeometry(double[,] v, bool breakAtNaN, bool area)
        {
            var geometry = new PathGeometry();
            PathFigure figure = null;
            Point last = new Point();
            for (int i = 0; i < v.GetLength(1); i++)
            {
                if (!IsValid(v[0, i]) || !IsValid(v[1, i]))
                {
                    if (breakAtNaN) figure = CloseArea(figure, last, area);
                    continue;
                }
                var p = ToPixel(v[1, i], v[0, i]);
                if (figure == null)
                {
                    figure = new PathFigure { StartPoint = area ? ToPixel(v[1, i], Math.Max(_ymin, Math.Min(0, _ymax))) : p, IsFilled = area };
                    geometry.Figures.Add(figure);
                    if (area) figure.Segments.Add(new LineSegment(p, true));
                }
                else
                    figure.Segments.Add(new LineSegment(p, true));
                last = p;
            }
            CloseArea(figure, last, area);
            return geometry;
        }

        private PathFigure CloseArea(PathFigure figure, Point last, bool area)
        {
            if (figure != null && area)
            {
                var baseline = ToPixel(0, Math.Max(_ymin, Math.Min(0, _ymax)));
                figure.Segments.Add(new LineSegment(_inverted ? new Point(baseline.X, last.Y) : new Point(last.X, baseline.Y), false));
                figure.IsClosed = true;
            }
            return null;
        }

        private void AddPoint(PlotElement element, DataSeries s, int si, int i, double[,] v, IList<string> names, Point anchor)
        {
            element.DataPoint = Point(s, si, i, v, names);
            _plot.Children.Add(element);
            if (s.PointTooltipTemplate != null)
                ToolTipService.SetToolTip(element, new ContentControl { Content = element.DataPoint, ContentTemplate = s.PointTooltipTemplate });
            AddLabel(s, element.DataPoint, anchor);
        }

        private static DataPoint Point(DataSeries s, int si, int i, double[,] v, IList<string> names)
        {
            return new DataPoint(s, si, i, v[0, i], v[1, i], names != null && i < names.Count ? names[i] : null);
        }

        /// <summary>Puts the point's label (from the series' template) beside the anchor, as its alignment and offset say.</summary>
        private void AddLabel(DataSeries s, DataPoint point, Point anchor)
        {
            if (s.PointLabelTemplate == null)
                return;
            var label = s.PointLabelTemplate.LoadContent() as FrameworkElement;
            if (label == null)
                return;
            label.DataContext = point;
            label.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            var size = label.DesiredSize;
            var alignment = PlotElement.GetLabelAlignment(label);
            var offset = PlotElement.GetLabelOffset(label);
            string name = alignment == LabelAlignment.Auto ? "TopCenter" : alignment.ToString();
            double x = name.EndsWith("Left") ? anchor.X - size.Width : name.EndsWith("Right") ? anchor.X : anchor.X - size.Width / 2;
            double y = name.StartsWith("Top") ? anchor.Y - size.Height : name.StartsWith("Bottom") ? anchor.Y : anchor.Y - size.Height / 2;
            Canvas.SetLeft(label, x + offset.X);
            Canvas.SetTop(label, y + offset.Y);
            _plot.Children.Add(label);
        }

        /// <summary>The grid lines (and alternate bands) of an axis across the plot area, behind the data.</summary>
        private void RenderGrid(Axis axis, double min, double max, double unit, bool categories)
        {
            double start = categories ? min + 0.5 : min;
            bool across = (axis.AxisType == AxisType.X) != _inverted;
            if (axis.MajorGridFill != null)
                for (double t = start, k = 0; t + unit <= max + 1e-9; t += unit, k++)
                    if (k % 2 == 0)
                        _plot.Children.Add(Band(axis, t, t + unit, across, axis.MajorGridFill));
            if (axis.MinorGridStroke != null && axis.MinorUnit > 0)
                for (double t = min; t <= max + 1e-9; t += axis.MinorUnit)
                    _plot.Children.Add(GridLine(axis, t, across, axis.MinorGridStroke, axis.MinorGridStrokeThickness, axis.MinorGridStrokeDashes));
            if (axis.MajorGridStroke != null)
                for (double t = start; t <= max + 1e-9; t += unit)
                    _plot.Children.Add(GridLine(axis, t, across, axis.MajorGridStroke, axis.MajorGridStrokeThickness, axis.MajorGridStrokeDashes));
        }

        private Line GridLine(Axis axis, double t, bool across, Brush stroke, double thickness, DoubleCollection dashes)
        {
            var p = Position(axis, t);
            var line = across ? new Line { X1 = p, X2 = p, Y2 = _plotSize.Height } : new Line { Y1 = p, Y2 = p, X2 = _plotSize.Width };
            line.Stroke = stroke;
            line.StrokeThickness = thickness;
            line.StrokeDashArray = dashes;
            return line;
        }

        private Rectangle Band(Axis axis, double from, double to, bool across, Brush fill)
        {
            double a = Position(axis, from), b = Position(axis, to);
            var band = new Rectangle { Fill = fill, Width = across ? Math.Abs(b - a) : _plotSize.Width, Height = across ? _plotSize.Height : Math.Abs(b - a) };
            Canvas.SetLeft(band, across ? Math.Min(a, b) : 0);
            Canvas.SetTop(band, across ? 0 : Math.Min(a, b));
            return band;
        }

        /// <summary>The line, ticks, annotations and title of the axis drawn along the bottom (horizontal) or left side.</summary>
        private void RenderAxis(C1Chart chart, Axis axis, double min, double max, double unit, bool horizontal, IList<string> names)
        {
            if (axis == null || !axis.Visible)
                return;
            var canvas = horizontal ? _axisX : _axisY;
            double length = horizontal ? _plotSize.Width : _plotSize.Height, depth = horizontal ? 0 : AxisLabelWidth + (axis.Title != null ? TitleSize : 0);
            var foreground = axis.Foreground ?? chart.Foreground;
            canvas.Children.Add(horizontal ? new Line { X2 = length, Stroke = foreground } : new Line { X1 = depth, X2 = depth, Y2 = length, Stroke = foreground });
            bool categories = names != null || (chart.ChartType == ChartType.Column || chart.ChartType == ChartType.Bar) && axis == AxisX;
            double start = categories ? min + 0.5 : min;
            if (axis.MinorUnit > 0 && axis.MinorTickHeight > 0)
                for (double t = min; t <= max + 1e-9; t += axis.MinorUnit)
                    canvas.Children.Add(Tick(axis, t, horizontal, depth, axis.MinorTickHeight, axis.MinorTickStroke ?? foreground, axis.MinorTickThickness));
            for (double t = start; t <= max + 1e-9; t += unit)
            {
                if (axis.MajorTickHeight > 0)
                    canvas.Children.Add(Tick(axis, t, horizontal, depth, axis.MajorTickHeight, axis.MajorTickStroke ?? foreground, axis.MajorTickThickness));
                if (axis.AnnoVisibility != Visibility.Visible)
                    continue;
                int index = (int)Math.Round(t);
                string text = categories ? (names != null && index >= 0 && index < names.Count ? names[index] : (index + 1).ToString(CultureInfo.CurrentCulture))
                    : (axis.IsLog ? Math.Pow(axis.LogBase, t) : t).ToString(axis.AnnoFormat, CultureInfo.CurrentCulture);
                var anno = new TextBlock { Text = text, Foreground = foreground, RenderTransform = new RotateTransform(axis.AnnoAngle) };
                anno.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                double p = Position(axis, t);
                Canvas.SetLeft(anno, horizontal ? p - anno.DesiredSize.Width / 2 : depth - axis.MajorTickHeight - anno.DesiredSize.Width - 2);
                Canvas.SetTop(anno, horizontal ? axis.MajorTickHeight + 1 : p - anno.DesiredSize.Height / 2);
                canvas.Children.Add(anno);
            }
            if (axis.Title != null)
            {
                var title = new ContentControl { Content = axis.Title, Foreground = foreground };
                title.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                if (horizontal)
                {
                    Canvas.SetLeft(title, (length - title.DesiredSize.Width) / 2);
                    Canvas.SetTop(title, AxisSize);
                }
                else
                {
                    title.RenderTransform = new RotateTransform(-90);
                    Canvas.SetTop(title, (length + title.DesiredSize.Width) / 2);
                }
                canvas.Children.Add(title);
            }
        }

        private Line Tick(Axis axis, double t, bool horizontal, double depth, double height, Brush stroke, double thickness)
        {
            double p = Position(axis, t);
            var tick = horizontal ? new Line { X1 = p, X2 = p, Y2 = height } : new Line { X1 = depth - height, X2 = depth, Y1 = p, Y2 = p };
            tick.Stroke = stroke;
            tick.StrokeThickness = thickness;
            return tick;
        }

        /// <summary>The pixel along the plot area of a value on the axis' scale.</summary>
        private double Position(Axis axis, double t)
        {
            bool x = axis.AxisType == AxisType.X;
            double min = x ? _xmin : _ymin, max = x ? _xmax : _ymax;
            double f = (t - min) / (max - min);
            if (axis.Reversed) f = 1 - f;
            bool horizontal = x != _inverted;
            return horizontal ? f * _plotSize.Width : (1 - f) * _plotSize.Height;
        }

        /// <summary>The pixel of the plot area that stands for a data point.</summary>
        private Point ToPixel(double x, double y)
        {
            var axisX = AxisX ?? new Axis();
            var axisY = AxisY ?? new Axis { AxisType = AxisType.Y };
            double px = Position(axisX, axisX.ToScale(x)), py = Position(axisY, axisY.ToScale(y));
            return _inverted ? new Point(py, px) : new Point(px, py);
        }

        private static bool IsValid(double value)
        {
            return !double.IsNaN(value) && !double.IsInfinity(value);
        }
    }

    /// <summary>
    /// A plot area of the chart view: the canvas that holds the plot elements.
    /// </summary>
    public class Area : Canvas
    {
    }

    /// <summary>
    /// A layer over the plot area (added to the view's <see cref="ChartView.Layers"/>) that places
    /// its <see cref="ChartPanelObject"/> children at their data points.
    /// </summary>
    public class ChartPanel : Panel
    {
        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (UIElement child in InternalChildren)
                child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return new Size();
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var view = FindView();
            foreach (UIElement child in InternalChildren)
            {
                var obj = child as ChartPanelObject;
                var p = view != null && obj != null ? view.PointFromData(obj.DataPoint) : new Point();
                if (view != null)
                    p = view.TranslatePoint(p, this);
                child.Arrange(new Rect(new Point(p.X - child.DesiredSize.Width / 2, p.Y - child.DesiredSize.Height / 2), child.DesiredSize));
            }
            return finalSize;
        }

        private ChartView FindView()
        {
            DependencyObject d = this;
            while (d != null && !(d is ChartView))
                d = VisualTreeHelper.GetParent(d);
            return d as ChartView;
        }
    }

    /// <summary>
    /// An element of a chart panel, centred on a data point.
    /// </summary>
    public class ChartPanelObject : ContentControl
    {
        public static readonly DependencyProperty DataPointProperty = DependencyProperty.Register("DataPoint", typeof(Point), typeof(ChartPanelObject), new PropertyMetadata(new Point(), (d, e) => ((UIElement)VisualTreeHelper.GetParent(d) ?? (UIElement)d).InvalidateArrange()));

        /// <summary>Gets or sets the data point (X, Y) that the element stands on.</summary>
        public Point DataPoint
        {
            get { return (Point)GetValue(DataPointProperty); }
            set { SetValue(DataPointProperty, value); }
        }
    }
}
