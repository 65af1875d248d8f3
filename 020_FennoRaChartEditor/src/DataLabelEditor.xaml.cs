/*
 * Edits the label or tooltip settings of the chart held in DataContext and applies them to every
 * data series as a generated template. DataLabelEditor reads the stored options from the chart
 * when its DataContext changes and writes new options back through ChartEditorOptions. It rebuilds
 * the templates whenever the current LabelOptions raises PropertyChanged. LabelOptions holds text,
 * alignment and offsets and turns them into a DataTemplate by filling a XAML string and parsing
 * it. UseTooltips chooses between tooltip and label storage and targets, so it has to be set
 * before DataContext is assigned.
 */
namespace FennoRa.Chart.Editor
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using FennoRa.Extended;

    /// <summary>
    /// Provides user interface elements for C1Chart <see cref="LabelOptions"/>
    /// </summary>
    public partial class DataLabelEditor : Editor
    {
        /// <summary>
        /// Current options; null means the chart has no labels or tooltips, and the add button is
        /// shown instead of the editor.
        /// </summary>
        private LabelOptions _lopts;

        /// <summary>
        /// Creates new DataLabelEditor.
        /// </summary>
        public DataLabelEditor()
        {
            this.InitializeComponent();
            // Runs on load so the property grid and buttons exist. In tooltip mode it hides the
            // attributes at fixed indices 0, 2 and 3, which depends on the order of the grid's
            // attributes.
            this.Loaded += (s, e) =>
                {
                    if (this.UseTooltips)
                    {
                        this.pg.PropertyAttributes[0].Browsable = false;
                        this.pg.PropertyAttributes[2].Browsable = false;
                        this.pg.PropertyAttributes[3].Browsable = false;
                    }
                    this.UpdateControls();
                };
            // Both buttons go through the LabelOptions setter. Adding stores fresh default options
            // on the chart, and removing stores null, which clears the template from every series.
            this.btnAdd.Click += (s, e) => this.LabelOptions = new LabelOptions();
            this.btnRemove.Click += (s, e) => this.LabelOptions = null;
        }

        /// <summary>
        /// If true DataLabelEditor operates with Tooltip it operates with Data labels otherwise
        /// </summary>
        public bool UseTooltips { get; set; }

        /// <summary>
        /// Gets/sets LabelOptions to edit
        /// </summary>
        public LabelOptions LabelOptions 
        {
            get { return this._lopts; }
            set
            {
                // Assigning the instance already held does nothing, so no second PropertyChanged
                // handler is attached and the chart is not rebuilt.
                if (this._lopts != value)
                {
                    if (this._lopts != null)
                    {
                        // Clear drops every PropertyChanged handler of the old instance, so later
                        // edits to it no longer rebuild the chart.
                        this._lopts.Clear();
                    }
                    this._lopts = value;
                    // Storing the options on the chart lets the next OnDataContextChanged for this
                    // chart read them back.
                    if (this.Chart != null)
                    {
                        if (this.UseTooltips)
                        {
                            ChartEditorOptions.SetTooltipOptions(this.Chart, value);
                        }
                        else
                        {
                            ChartEditorOptions.SetLabelOptions(this.Chart, value);
                        }
                    }
                    if (this._lopts != null)
                    {
                        // Any change to text, alignment or offsets regenerates the template for
                        // all series.
                        this._lopts.PropertyChanged += (s, e) =>
                            {
                                this.UpdateChart();
                            };
                    }
                    this.editor.DataContext = this.LabelOptions;
                    this.UpdateControls();
                    this.UpdateChart();
                }
            }
        }
        

        private C1Chart Chart { get { return this.DataContext as C1Chart; } }

        protected override void OnDataContextChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            base.OnDataContextChanged(obj, args);
            if (this.Chart != null)
            {
                // If the chart's stored options are the instance already held, the setter returns
                // early and nothing is refreshed. When DataContext is not a chart, the current
                // options stay as they are.
                this.LabelOptions = this.UseTooltips ? ChartEditorOptions.GetTooltipOptions(this.Chart) : ChartEditorOptions.GetLabelOptions(this.Chart);
            }
        }

        private void UpdateControls()
        {
            if (this.LabelOptions == null)
            {
                this.btnAdd.Visibility = Visibility.Visible;
                this.editor.Visibility = this.btnRemove.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.btnAdd.Visibility = Visibility.Collapsed;
                this.editor.Visibility = this.btnRemove.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Builds one template and assigns it to every series in chart.Data.Children, between
        /// BeginUpdate and EndUpdate so the changes are batched. A null template, from null options
        /// or a failed parse, removes the labels or tooltips from all series.
        /// </summary>
        private void UpdateChart()
        {
            C1Chart chart = this.Chart;
            if (chart != null && chart != null && chart.Data != null)
            {
                DataTemplate tmpl = this.LabelOptions != null ? this.LabelOptions.CreateTemplate() : null;
                chart.BeginUpdate();
                foreach (DataSeries series in chart.Data.Children)
                {
                    if (UseTooltips)
                    {
                        series.PointTooltipTemplate = tmpl;
                    }
                    else
                    {
                        series.PointLabelTemplate = tmpl;
                    }
                }
                chart.EndUpdate();
            }
        }
    }

    /// <summary>
    /// Represents label settings for a <see cref="FennoRa.Chart.C1Chart"/>
    /// </summary>
    public class LabelOptions : INotifyPropertyChanged
    {
        /// <summary>
        /// string.Format fills the placeholders: {0} is the alignment, {1} and {2} are the offsets,
        /// and {3} is the text, which becomes the ConverterParameter of DataPointConverter. The
        /// doubled braces come out single, so the StaticResource markup extension survives
        /// formatting.
        /// </summary>
        private static string deftempl =
@"<DataTemplate 
            xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
            xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'
            xmlns:sys='clr-namespace:System;assembly=mscorlib'
            xmlns:c1chart='clr-namespace:FennoRa.Chart;assembly=FennoRa.Chart'
            > 
            <Border c1chart:PlotElement.LabelAlignment='{0}' c1chart:PlotElement.LabelOffset='{1},{2}'>
            <TextBlock >
              <TextBlock.Resources>
                <c1chart:DataPointConverter x:Key='fc' />
              </TextBlock.Resources>
              <TextBlock.Text  >
               <Binding Converter='{{StaticResource fc}}'>
                  <Binding.ConverterParameter>
                    <sys:String>{3}</sys:String>
                  </Binding.ConverterParameter>
               </Binding>
              </TextBlock.Text>
            </TextBlock>
            </Border>
          </DataTemplate>";

        /// <summary>
        /// Default text for new options; it reaches DataPointConverter unchanged apart from XML
        /// escaping.
        /// </summary>
        private string _text = "{#Value}";
        private LabelAlignment _alignment;
        private double _offsetX;
        private double _offsetY;

        /// <summary>
        /// Gets/sets box content for labels
        /// </summary>
        public string Text
        {
            get { return this._text; }
            set
            {
                // Each setter raises PropertyChanged only when the value really changes, so
                // setting a property to its current value does not rebuild the chart.
                if (this._text != value)
                {
                    this._text = value;
                    this.OnPropertyChanged("Text");
                }
            }
        }

        /// <summary>
        /// Gets/sets alignment label
        /// </summary>
        public LabelAlignment Alignment
        {
            get { return this._alignment; }
            set
            {
                if (this._alignment != value)
                {
                    this._alignment = value;
                    this.OnPropertyChanged("Alignment");
                }
            }
        }

        /// <summary>
        /// Gets/sets X offset of label
        /// </summary>
        public double OffsetX
        {
            get { return this._offsetX; }
            set
            {
                if (this._offsetX != value)
                {
                    this._offsetX = value;
                    this.OnPropertyChanged("OffsetX");
                }
            }
        }
        /// <summary>
        /// Gets/sets Y offset of label
        /// </summary>
        public double OffsetY
        {
            get { return this._offsetY; }
            set
            {
                if (this._offsetY != value)
                {
                    this._offsetY = value;
                    this.OnPropertyChanged("OffsetY");
                }
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// Removes all subscribers at once, including any not added by DataLabelEditor.
        /// </summary>
        internal void Clear()
        {
            this.PropertyChanged = null;
        }

        internal DataTemplate CreateTemplate()
        {
            // Makes the text literal inside a XAML element. & is replaced first so the entities
            // just added are not escaped again: "a<b & c" becomes "a&lt;b &amp; c".
            string text = this.Text == null ? null : this.Text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
            // InvariantCulture keeps the decimal point a dot: offsets 1.5 and 2 give LabelOffset
            // '1.5,2', where a comma culture would give '1,5,2'. Alignment is written as its enum
            // name, and null text becomes an empty string element.
            string xaml = string.Format(System.Globalization.CultureInfo.InvariantCulture, deftempl, this.Alignment, this.OffsetX, this.OffsetY, text);
            try
            {
                // Malformed markup or an unparsable attribute value makes Parse throw. The catch
                // turns that into null, which UpdateChart applies as no template.
                return System.Windows.Markup.XamlReader.Parse(xaml) as DataTemplate;
            }
            catch
            {
                return null;
            }
        }
    }
}
