using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;

#if PHONE
namespace C1.Phone.Chart
#else
namespace FennoRa.Chart
#endif
{
    /// <summary>
    /// A chart: its data (series of values with shared item names) drawn by its view as the chart
    /// type says, in the colours of its palette and theme, with the elements shown beside it (such
    /// as a legend).
    /// </summary>
    public class C1Chart : Control
    {
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(ChartData), typeof(C1Chart), new PropertyMetadata(null, OnDataChanged));
        public static readonly DependencyProperty ChartTypeProperty = DependencyProperty.Register("ChartType", typeof(ChartType), typeof(C1Chart), new PropertyMetadata(ChartType.Line, (d, e) => ((C1Chart)d).Invalidate()));
        public static readonly DependencyProperty PaletteProperty = DependencyProperty.Register("Palette", typeof(Palette), typeof(C1Chart), new PropertyMetadata(Palette.Default, (d, e) => ((C1Chart)d).Invalidate()));
        public static readonly DependencyProperty ThemeProperty = DependencyProperty.Register("Theme", typeof(ChartTheme), typeof(C1Chart), new PropertyMetadata(ChartTheme.SameAsParent, (d, e) => ((C1Chart)d).ApplyTheme()));

        private static readonly Color[] DefaultColors = { Color.FromRgb(0x41, 0x69, 0xE1), Color.FromRgb(0xFF, 0x8C, 0x00), Color.FromRgb(0x2E, 0x8B, 0x57), Color.FromRgb(0xDC, 0x14, 0x3C), Color.FromRgb(0x93, 0x70, 0xDB), Color.FromRgb(0x8B, 0x45, 0x13) };
        private static readonly Color[] Office2007Colors = { Color.FromRgb(0x4F, 0x81, 0xBD), Color.FromRgb(0xC0, 0x50, 0x4D), Color.FromRgb(0x9B, 0xBB, 0x59), Color.FromRgb(0x80, 0x64, 0xA2), Color.FromRgb(0x4B, 0xAC, 0xC6), Color.FromRgb(0xF7, 0x96, 0x46) };

        private readonly ObservableCollection<UIElement> _children = new ObservableCollection<UIElement>();
        private readonly ObservableCollection<ChartAction> _actions = new ObservableCollection<ChartAction>();
        private readonly ObservableCollection<LegendItem> _legendItems = new ObservableCollection<LegendItem>();
        private readonly ChartView _view = new ChartView();
        private int _updating;

        static C1Chart()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1Chart), new FrameworkPropertyMetadata(typeof(C1Chart)));
            ForegroundProperty.OverrideMetadata(typeof(C1Chart), new FrameworkPropertyMetadata((d, e) => ((C1Chart)d).Invalidate()));
        }

        public C1Chart()
        {
            _view.Chart = this;
            _children.CollectionChanged += OnChildrenChanged;
            Data = new ChartData();
        }

        /// <summary>Gets or sets the chart's data.</summary>
        public ChartData Data { get { return (ChartData)GetValue(DataProperty); } set { SetValue(DataProperty, value); } }

        /// <summary>Gets or sets how the data is drawn.</summary>
        public ChartType ChartType { get { return (ChartType)GetValue(ChartTypeProperty); } set { SetValue(ChartTypeProperty, value); } }

        /// <summary>Gets or sets the colours that the series take in turn.</summary>
        public Palette Palette { get { return (Palette)GetValue(PaletteProperty); } set { SetValue(PaletteProperty, value); } }

        /// <summary>Gets or sets the theme that gives the background, text and plot colours not set otherwise.</summary>
        public ChartTheme Theme { get { return (ChartTheme)GetValue(ThemeProperty); } set { SetValue(ThemeProperty, value); } }

        /// <summary>Gets the view that draws the plot area and axes.</summary>
        public ChartView View { get { return _view; } }

        /// <summary>Gets the elements shown with the chart, such as its legend.</summary>
        public ObservableCollection<UIElement> Children { get { return _children; } }

        /// <summary>Gets the actions that the user's gestures run (translate, scale, zoom).</summary>
        public ObservableCollection<ChartAction> Actions { get { return _actions; } }

        /// <summary>Gets the entries of the chart's legend: one a series (one a point for a pie).</summary>
        public ObservableCollection<LegendItem> LegendItems { get { return _legendItems; } }

        /// <summary>Holds back drawing until the matching <see cref="EndUpdate"/>.</summary>
        public void BeginUpdate()
        {
            _updating++;
        }

        /// <summary>Ends an update begun by <see cref="BeginUpdate"/> and draws the chart again.</summary>
        public void EndUpdate()
        {
            if (_updating > 0 && --_updating == 0)
                Invalidate();
        }

        internal Brush GetPaletteBrush(int index)
        {
            var colors = Palette == Palette.Office2007 ? Office2007Colors : DefaultColors;
            return new SolidColorBrush(colors[index % colors.Length]);
        }

        private void Invalidate()
        {
            if (_updating == 0)
                _view.Invalidate();
        }

        private void ApplyTheme()
        {
            if (Theme == ChartTheme.SameAsParent)
                return;
            bool dark = Theme == ChartTheme.Dark;
            // the theme fills in only what is not set
            if (ReadLocalValue(BackgroundProperty) == DependencyProperty.UnsetValue)
                SetCurrentValue(BackgroundProperty, dark ? Brushes.Black : Brushes.White);
            if (ReadLocalValue(ForegroundProperty) == DependencyProperty.UnsetValue)
                SetCurrentValue(ForegroundProperty, dark ? Brushes.White : Brushes.Black);
            if (_view.ReadLocalValue(ChartView.PlotBackgroundProperty) == DependencyProperty.UnsetValue)
                _view.SetCurrentValue(ChartView.PlotBackgroundProperty, dark ? Brushes.DimGray : Brushes.WhiteSmoke);
        }

        private static void OnDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (C1Chart)d;
            if (e.OldValue != null)
                ((ChartData)e.OldValue).Changed -= chart.OnDataContentChanged;
            if (e.NewValue != null)
                ((ChartData)e.NewValue).Changed += chart.OnDataContentChanged;
            chart.Invalidate();
        }

        private void OnDataContentChanged(object sender, EventArgs e)
        {
            Invalidate();
        }

        private void OnChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (var legend in e.OldItems)
                    if (legend is C1ChartLegend) ((C1ChartLegend)legend).Chart = null;
            if (e.NewItems != null)
                foreach (var legend in e.NewItems)
                    if (legend is C1ChartLegend) ((C1ChartLegend)legend).Chart = this;
        }
    }

    /// <summary>
    /// The legend of a chart: it lists the chart's legend items.
    /// </summary>
    public class C1ChartLegend : ItemsControl
    {
        public static readonly DependencyProperty ChartProperty = DependencyProperty.Register("Chart", typeof(C1Chart), typeof(C1ChartLegend), new PropertyMetadata(null, OnChartChanged));

        static C1ChartLegend()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1ChartLegend), new FrameworkPropertyMetadata(typeof(C1ChartLegend)));
        }

        /// <summary>Gets or sets the chart whose series the legend lists.</summary>
        public C1Chart Chart { get { return (C1Chart)GetValue(ChartProperty); } set { SetValue(ChartProperty, value); } }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new Legend();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is Legend;
        }

        private static void OnChartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (C1Chart)e.NewValue;
            ((C1ChartLegend)d).ItemsSource = chart != null ? chart.LegendItems : null;
        }
    }

    /// <summary>
    /// A legend's entry: a series' label and colour.
    /// </summary>
    public class LegendItem : DependencyObject
    {
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(object), typeof(LegendItem), new PropertyMetadata(null));
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Fill", typeof(Brush), typeof(LegendItem), new PropertyMetadata(null));

        public object Label { get { return GetValue(LabelProperty); } set { SetValue(LabelProperty, value); } }
        public Brush Fill { get { return (Brush)GetValue(FillProperty); } set { SetValue(FillProperty, value); } }
    }

    /// <summary>
    /// The container of one legend item: a swatch of its colour and its label.
    /// </summary>
    public class Legend : ContentControl
    {
        static Legend()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Legend), new FrameworkPropertyMetadata(typeof(Legend)));
        }
    }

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
