/*
 * Fills a newly placed chart with sample content. After the base defaults, it builds a ChartData
 * holding two DataSeries and five item names, and assigns it as the chart's Data with a Column
 * chart type. It then adds a legend child, fixes the chart's size and clears both alignments.
 */
using Microsoft.Windows.Design.Model;
using Microsoft.Windows.Design.Services;

namespace C1.Phone.Chart.Design
{
    internal class C1ChartInitializer : DefaultInitializer
    {
        public override void InitializeDefaults(ModelItem item)
        {
            base.InitializeDefaults(item);

            ModelProperty prop = item.Properties["Data"];
            ModelItem chartData = ModelFactory.CreateItem(item.Context, typeof(ChartData));                        

            ModelItem dsItem = ModelFactory.CreateItem(item.Context, typeof(DataSeries));                
            dsItem.Properties["Values"].SetValue("20, 22, 19, 24, 25");
            dsItem.Properties["Label"].SetValue("s1");

            chartData.Properties["Children"].Collection.Add(dsItem);

            dsItem = ModelFactory.CreateItem(item.Context, typeof(DataSeries));
            dsItem.Properties["Values"].SetValue("8, 12, 10, 12, 15");
            dsItem.Properties["Label"].SetValue("s2");

            chartData.Properties["Children"].Collection.Add(dsItem);
      
            // Five names, one for each value in each series above.
            chartData.Properties["ItemNames"].SetValue("P1 P2 P3 P4 P5");
            
            item.Properties["Data"].SetValue(chartData);                        
            item.Properties["ChartType"].SetValue("Column");

            ModelItem legendItem = ModelFactory.CreateItem(item.Context, typeof(C1ChartLegend));                        
            item.Properties["Children"].Collection.Add(legendItem);

            // The d suffix makes these double values, not int.
            item.Properties["Width"].SetValue(200d);
            item.Properties["Height"].SetValue(150d);

            // Clearing removes any alignment set so far, so the chart falls back to the property
            // defaults.
            item.Properties["HorizontalAlignment"].ClearValue();
            item.Properties["VerticalAlignment"].ClearValue();
        }
    }
}
