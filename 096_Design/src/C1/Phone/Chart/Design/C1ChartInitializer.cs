/*
 * Fills a chart that has just been placed on the design surface with sample content. After the
 * base defaults, it builds a ChartData model holding two five-point series and five shared item
 * names, then attaches it to the chart. It then sets a column chart type, adds a legend as a
 * child, fixes the size and clears both alignments. Every item is created through ModelFactory in
 * the chart's own editing context.
 */
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.Model;
using Microsoft.Windows.Design.PropertyEditing;

namespace C1.Phone.Chart.Design
{
  internal class C1ChartInitializer : DefaultInitializer
  {

    /// <summary>
    /// The base defaults run first, so the values set below replace any defaults it applies.
    /// </summary>
    public override  void InitializeDefaults(ModelItem item)
    {

      // call default base implementation
      base.InitializeDefaults(item);

      // init built-in sample data - ChartData
      var content = item.Properties["Data"];
      var chartdata = ModelFactory.CreateItem(item.Context, typeof(ChartData));

      // first series
      var series = ModelFactory.CreateItem(item.Context, typeof(DataSeries));
      series.Properties["Values"].SetValue("20, 22, 19, 24, 25");
      series.Properties["Label"].SetValue("s1");
      chartdata.Properties["Children"].Collection.Add(series);

      // second series
      series = ModelFactory.CreateItem(item.Context, typeof(DataSeries));
      // Both series carry five values, so each point lines up with one of the five names P1 to P5
      // set next.
      series.Properties["Values"].SetValue("8, 12, 10, 12, 15");
      series.Properties["Label"].SetValue("s2");
      chartdata.Properties["Children"].Collection.Add(series);

      // shared labels
      chartdata.Properties["ItemNames"].SetValue("P1 P2 P3 P4 P5");

      // done with ChartData
      item.Properties["Data"].SetValue(chartdata);
      

      // set default chart type
      item.Properties["ChartType"].SetValue("Column");


      // set default legend
      ModelItem lg = ModelFactory.CreateItem(item.Context, typeof(C1ChartLegend));
      item.Properties["Children"].Collection.Add(lg);

      // resize this chart 
      item.Properties["Width"].SetValue(200.0);
      item.Properties["Height"].SetValue(150.0);

      // clear alignments
      item.Properties["HorizontalAlignment"].ClearValue();
      // ClearValue removes any value set on the alignment properties, leaving their defaults
      // alongside the fixed 200 by 150 size.
      item.Properties["VerticalAlignment"].ClearValue();

    }
  }
}
