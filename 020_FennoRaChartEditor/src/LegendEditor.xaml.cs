/*
 * Lets the user add or remove a legend on the chart held in DataContext and binds the inner legend
 * editor to it. When DataContext changes, the first legend among the chart's children becomes the
 * one edited. The add button appends a new legend, and the remove button takes out the one being
 * edited. Each path sets the button visibility, the inner editor's DataContext and its visibility
 * together, so only one of the two buttons is shown.
 */
namespace FennoRa.Chart.Editor
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using FennoRa.Chart;
    using FennoRa.Extended;

    /// <summary>
    /// Provides UI for add/remove adn edit <see cref="C1ChartLegend"/> to chart
    /// </summary>
    public partial class LegendEditor : Editor
    {
        /// <summary>
        /// Creates new instance of LegendEditor
        /// </summary>
        public LegendEditor()
        {
            this.InitializeComponent();

            // Appends a new default legend while a chart is present. The add button is then
            // hidden, so a second legend cannot be added from here.
            this.btnAddLegend.Click += (s, e) =>
                {
                    if (this.Chart != null)
                    {
                        C1ChartLegend legend = new C1ChartLegend();
                        this.Chart.Children.Add(legend);
                        this.btnAddLegend.Visibility = Visibility.Collapsed;
                        this.btnRemoveLegend.Visibility = Visibility.Visible;
                        this.led.DataContext = legend;
                        this.led.Visibility = Visibility.Visible;
                    }
                };

            this.btnRemoveLegend.Click += (s, e) =>
                {
                    // Only the legend bound to the inner editor is removed; any other legends
                    // among the chart's children stay.
                    if (this.Chart != null && this.led.DataContext is C1ChartLegend)
                    {
                        this.Chart.Children.Remove((C1ChartLegend)this.led.DataContext);
                        this.btnAddLegend.Visibility = Visibility.Visible;
                        this.btnRemoveLegend.Visibility = Visibility.Collapsed;
                        this.led.DataContext = null;
                        this.led.Visibility = Visibility.Collapsed;
                    }
                };
        }

        protected override void OnDataContextChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            base.OnDataContextChanged(obj, args);
            // If the new DataContext is not a chart, the buttons and the editor keep their
            // previous state.
            if (this.Chart != null)
            {
                C1ChartLegend legend = null;
                // The loop stops at the first legend child, so any later legends are not edited
                // here.
                foreach (UIElement el in this.Chart.Children)
                {
                    if (el is C1ChartLegend)
                    {
                        legend = (C1ChartLegend)el;
                        break;
                    }
                }

                if (legend != null)
                {
                    this.btnAddLegend.Visibility = Visibility.Collapsed;
                    this.btnRemoveLegend.Visibility = Visibility.Visible;
                    this.led.DataContext = legend;
                    this.led.Visibility = Visibility.Visible;
                }
                else
                {
                    this.btnAddLegend.Visibility = Visibility.Visible;
                    this.btnRemoveLegend.Visibility = Visibility.Collapsed;
                    this.led.DataContext = null;
                    this.led.Visibility = Visibility.Collapsed;
                }
            }
        }

        private C1Chart Chart { get { return this.DataContext as C1Chart; } }
    }
}
