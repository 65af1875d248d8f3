/*
 * Fills a chart newly created in the designer with sample content: two labeled data series over
 * five named points, drawn as columns with a legend. It also sets a fixed 200 by 150 size and the
 * Office2007 palette.
 */
using Microsoft.Windows.Design.Interaction;
using Microsoft.Windows.Design.Model;

namespace FennoRa.Chart.Design
{
    class C1ChartInitializer : DefaultInitializer
    {
        public override void InitializeDefaults(ModelItem item)
        {
            // The base defaults run first, so every value set below is applied after them.
            base.InitializeDefaults(item);
            ModelProperty p = item.Properties["Data"];
            var chartData = ModelFactory.CreateItem(item.Context, typeof(ChartData));
            var series = ModelFactory.CreateItem(item.Context, typeof(DataSeries));
            // Each series holds five values, one for each of the five item names set on the chart
            // data below.
            series.Properties["Values"].SetValue("20, 22, 19, 24, 25");
            series.Properties["Label"].SetValue("s1");
            chartData.Properties["Children"].Collection.Add(series);
            // The variable now refers to a new item, so the second series is separate from the one
            // already added.
            series = ModelFactory.CreateItem(item.Context, typeof(DataSeries));
            series.Properties["Values"].SetValue("8, 12, 10, 12, 15");
            series.Properties["Label"].SetValue("s2");
            chartData.Properties["Children"].Collection.Add(series);
            chartData.Properties["ItemNames"].SetValue("P1 P2 P3 P4 P5");
            item.Properties["Data"].SetValue(chartData);
            item.Properties["ChartType"].SetValue("Column");
            var legend = ModelFactory.CreateItem(item.Context, typeof(C1ChartLegend));
            item.Properties["Children"].Collection.Add(legend);
            // Width and height are fixed because the alignments are cleared below.
            item.Properties["Width"].SetValue(200d);
            item.Properties["Height"].SetValue(150d);
            item.Properties["HorizontalAlignment"].ClearValue();  // clear inherited 'Stretch'
            item.Properties["VerticalAlignment"].ClearValue();
            // set different palette (Office2007)
            item.Properties["Palette"].SetValue(Palette.Office2007);
        }
    }
}
