using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.PropertyEditing;
using FennoRa.Design;

namespace FennoRa.Chart.Design
{
    // Register related types (extra editors) for your custom elements.
    public class ProvideAttributeTable : ProvideAttributeTableBase
    {
        static bool loaded = false;

        protected override void AttributeTableHook()
        {
            NoBrowsable<Area>();
            NoBrowsable<AxisScrollBar>();
            NoBrowsable<Bar>();
            NoBrowsable<BoxSymbol>();
            // C1Chart gets its own editors; its legend is grouped with it.
            Main<C1Chart>();                       // use my own editors
            Basic<C1ChartLegend>();                // these are within main group
            NoBrowsable<ChartView>();
            NoBrowsable<DotSymbol>();
            NoBrowsable<HLBar>();
            NoBrowsable<HLOC>();
            NoBrowsable<Legend>();
            NoBrowsable<Lines>();
            NoBrowsable<Pie>();
            NoBrowsable<PlotElement>();
            NoBrowsable<RPolygon>();
            NoBrowsable<Star>();
            NoBrowsable<Symbol>();
            NoBrowsable<ChartPanel>();
            NoBrowsable<ChartPanelObject>();
            NoBrowsable<DataSeries>();
            NoBrowsable<Axis>();
            NoBrowsable<AxisCanvas>();


            AddDefaultInitializer<C1Chart, C1ChartInitializer>();
            // hide some properties for a class
            AddCustomAttributes<C1Chart>(x => x.LegendItems, new BrowsableAttribute(false));
            // Limits the items the designer offers for Actions to these three action types.
            AddCustomAttributes<C1Chart>(x => x.Actions, new NewItemTypesAttribute(typeof(TranslateAction),
                typeof(ScaleAction), typeof(ZoomAction)));
            AddCustomAttributes<VisualEffectGroup>(x => x.Children, new BrowsableAttribute(false));
            AddCustomAttributes<C1Chart>(x => x.Children, new BrowsableAttribute(false));
            AddCustomAttributes<ChartData>(x => x.ItemNames, new TypeConverterAttribute(typeof(ItemNamesConverter)));
            // Static flag: the ChartData.Children item types are added only on the first call of
            // this hook, even if it runs again.
            if (!loaded)
            {
                AddCustomAttributes<ChartData>(x => x.Children, new NewItemTypesAttribute(typeof(DataSeries), typeof(XYDataSeries)));
                loaded = true;
            }
            AddCustomAttributes<ChartView>(x => x.Children, new BrowsableAttribute(false));
            AddCustomAttributes<ChartView>(x => x.Layers, new BrowsableAttribute(false));
            AddCustomAttributes<ChartView>(x => x.PlotAreas, new BrowsableAttribute(false));
            AddCustomAttributes<ChartView>(x => x.PlotAreaColumnDefinitions, new BrowsableAttribute(false));
            AddCustomAttributes<ChartView>(x => x.PlotAreaRowDefinitions, new BrowsableAttribute(false));
            AddCustomAttributes<ChartView>(x => x.Axes, new BrowsableAttribute(false));
            // AxisX and AxisY stay visible although the Axes collection is hidden.
            AddCustomAttributes<ChartView>(x => x.AxisX, new BrowsableAttribute(true));
            AddCustomAttributes<ChartView>(x => x.AxisY, new BrowsableAttribute(true));
            AddCustomAttributes<C1ChartLegend>(x => x.Chart, new BrowsableAttribute(false));
            AddCustomAttributes<C1ChartLegend>(x => x.Items, new BrowsableAttribute(false));
        }
    }

    /// <summary>
    /// TypeConverter for the ChartData.ItemNames property, which is actually
    /// of type IList.  Casting to a specific List type would limit ChartData.ItemNames
    /// to one kind of data source (array, list, etc).
    /// </summary>
    public sealed class ItemNamesConverter : TypeConverter
    {
        #region ** overrides

        // override CanConvertFrom; provide conversion *from* string
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }
        // provide conversion *to* string
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }
        // override conversion *from* string, splitting it at white space
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value == null)
            {
                // Null cannot be converted and raises the standard conversion exception.
                throw GetConvertFromException(value);
            }

            string s = value as string;
            if (s != null)
            {
                // Split() with no arguments splits at any white space and keeps empty entries, so
                // "P1  P2" yields three names, one of them empty.
                // Returns a string array, which fits the IList-typed ItemNames without fixing a
                // list type.
                return s.Split();
            }

            return base.ConvertFrom(context, culture, value);
        }
        // override conversion *to* string
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // only convert to string
            if (destinationType != null && value is IList<string>)
            {
                // Only IList of string is joined; other lists fall through to the base converter.
                IList<string> names = (IList<string>)value;
                if (destinationType == typeof(string))
                {
                    string s = "";
                    // Names are separated by one space, so { "P1", "P2" } becomes "P1 P2", which
                    // converts back to the same names.
                    for (int i = 0; i < names.Count; i++)
                        s += (i > 0 ? " " : "") + names[i];
                    return s;
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
        #endregion
    }
}
