/*
 * Supplies design-time metadata for the phone chart types. AttributeTableHook hands each chart
 * type to a base helper and registers C1ChartInitializer as the default initializer for C1Chart.
 * It then attaches attributes that hide internal collections from the property browser and list
 * the types offered when adding actions or data series. It also binds ItemNamesConverter to
 * ChartData.ItemNames, which turns a whitespace-separated string into an array of names and turns
 * a list of names back into one string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.PropertyEditing;
using System.Globalization;
using Microsoft.Windows.Design.Model;
using C1.Phone.Chart.Design;

namespace C1.Phone.Chart.Design
{
    public class ProvideAttributeTable : ProvideAttributeTableBase
    {
		protected override void AttributeTableHook()
		{
		    this.NoBrowsable<Area>();
		    this.NoBrowsable<AxisScrollBar>();
		    this.NoBrowsable<Bar>();
		    this.NoBrowsable<BoxSymbol>();
		    this.Main<C1Chart>();
		    this.Basic<C1ChartLegend>();
		    this.NoBrowsable<ChartView>();
		    this.NoBrowsable<DotSymbol>();
		    this.NoBrowsable<HLBar>();
		    this.NoBrowsable<HLOC>();
		    this.NoBrowsable<Legend>();
		    this.NoBrowsable<Lines>();
		    this.NoBrowsable<Pie>();
		    this.NoBrowsable<PlotElement>();
		    this.NoBrowsable<RPolygon>();
		    this.NoBrowsable<Star>();
		    this.NoBrowsable<Symbol>();
            this.NoBrowsable<ChartPanel>();
            this.NoBrowsable<ChartPanelObject>();
            this.NoBrowsable<DataSeries>();
            this.NoBrowsable<Axis>();
            this.NoBrowsable<AxisCanvas>();
            this.AddDefaultInitializer<C1Chart, C1ChartInitializer>();

            AddCustomAttributes<C1Chart>(x => x.LegendItems, new BrowsableAttribute(false));

            // Limits new entries in the Actions collection to these three action types.
            AddCustomAttributes<C1Chart>(x => x.Actions, new NewItemTypesAttribute(new Type[] {typeof(TranslateAction), typeof(ScaleAction), typeof(ZoomAction) }));
            AddCustomAttributes<VisualEffectGroup>(x => x.Children, new BrowsableAttribute(false));
            AddCustomAttributes<C1Chart>(x => x.Children, new BrowsableAttribute(false));
            AddCustomAttributes<ChartData>(x => x.ItemNames, new TypeConverterAttribute(typeof(ItemNamesConverter)));

            // The flag is static, so the series item types are registered once per process even if
            // the hook runs again; every other attribute here is added on each call.
            if(!loaded)
            {
                AddCustomAttributes < ChartData > (x => x.Children, new NewItemTypesAttribute(new Type[] { typeof(DataSeries), typeof(XYDataSeries) }));
                loaded = true;
            }
                            
            AddCustomAttributes<ChartView>(x => x.Children, new BrowsableAttribute(false));
            AddCustomAttributes<ChartView>(x => x.Layers, new BrowsableAttribute(false));
            AddCustomAttributes<ChartView>(x => x.PlotAreas, new BrowsableAttribute(false));
            AddCustomAttributes<ChartView>(x => x.PlotAreaColumnDefinitions, new BrowsableAttribute(false));
            AddCustomAttributes<ChartView>(x => x.PlotAreaRowDefinitions, new BrowsableAttribute(false));
            AddCustomAttributes<ChartView>(x => x.Axes, new BrowsableAttribute(false));
            // Of the ChartView members listed here, only the two axes stay browsable.
            AddCustomAttributes<ChartView>(x => x.AxisX, new BrowsableAttribute(true));
            AddCustomAttributes<ChartView>(x => x.AxisY, new BrowsableAttribute(true));
            
            AddCustomAttributes<C1ChartLegend>(x => x.Chart, new BrowsableAttribute(false));
            AddCustomAttributes<C1ChartLegend>(x => x.Items, new BrowsableAttribute(false));
		}

        /// <summary>
        /// Shared across all instances, and false until the first hook run sets it.
        /// </summary>
        static bool loaded = false;
        
    }

    /// <summary>
    /// Converts between the names list of ChartData.ItemNames and a single space-separated string.
    /// </summary>
    public sealed class ItemNamesConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }
        /// <summary>
        /// Null input throws rather than yielding an empty list; strings are handled here, and any
        /// other type goes to the base class.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value == null)
            {
                throw GetConvertFromException(value);
            }
            string s = value as string;
            if (s != null)
            {
                // A null separator splits on whitespace, and two spaces in a row give an empty
                // entry: "P1  P2" becomes {"P1", "", "P2"}.
                return s.Split(null as char[]);
            }
            return base.ConvertFrom(context, culture, value);
        }
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Only a list of strings converted to string is handled here; a string[] from
            // ConvertFrom qualifies, and an empty list gives an empty string.
            if (destinationType != null && value is IList<string>)
            {
                IList<string> strs = value as IList<string>;
                if (destinationType == typeof(string))
                {
                    // Names are separated by one space, with no trailing space, so the text
                    // split again yields the same names.
                    string result = "";
                    // For {"P1", "P2"} this builds "P1", then "P1 P2".
                    for (int i = 0; i < strs.Count; i++)
                        result += (i > 0 ? " " : "") + strs[i];
                    return result;
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

    }    
}
