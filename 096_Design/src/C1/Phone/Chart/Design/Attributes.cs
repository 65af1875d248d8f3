/*
 * Sets up the chart library's design-time behaviour. A single hook registers the chart's element
 * types through base-class helpers and hides internal collections from the property grid. It also
 * lists the item types that collection editors may create, and attaches a string converter and a
 * default initializer. ItemNamesConverter turns the space-separated text typed for
 * ChartData.ItemNames into a string array and joins a string list back into one line, so the two
 * directions round-trip. The C1ChartInitializer registered here fills a newly placed chart with
 * sample data.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.PropertyEditing;
using System.Windows.Media.Animation;
using C1.Phone.Chart;

namespace C1.Phone.Chart.Design {
  
  public class ProvideAttributeTable : ProvideAttributeTableBase 
  {
    /// <summary>
    /// Static, so it is shared by every instance of the table for the life of the process; once
    /// set, later runs of the hook skip the ChartData.Children registration.
    /// </summary>
    static bool loaded = false;

    /// <summary>
    /// Does the whole registration in one pass; each AddCustomAttributes call picks one property
    /// with a lambda and attaches the given attributes to it.
    /// </summary>
    protected override void AttributeTableHook()
    {
      NoBrowsable<Area>();
      NoBrowsable<AxisScrollBar>();
      NoBrowsable<Bar>();
      NoBrowsable<BoxSymbol>();
      Main<C1Chart>();
      Basic<C1ChartLegend> ();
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

      // initialize built-in default data
      AddDefaultInitializer<C1Chart, C1ChartInitializer>();


			// hide from property grid
			AddCustomAttributes<C1Chart>(x => x.LegendItems,
				new BrowsableAttribute (false));
			// The collection editor for Actions offers exactly these three action types when a new
			// item is added.
			AddCustomAttributes<C1Chart>(x => x.Actions,
        new NewItemTypesAttribute(typeof(TranslateAction), 
                                  typeof(ScaleAction), 
                                  typeof(ZoomAction)));
      AddCustomAttributes<VisualEffectGroup>(x => x.Children,
				new BrowsableAttribute (false));
      AddCustomAttributes<C1Chart>(x => x.Children,
        new BrowsableAttribute(false));

      // setup type converter for ChartData.ItemNames property
      AddCustomAttributes<ChartData>(x => x.ItemNames, 
        new System.ComponentModel.TypeConverterAttribute(typeof(ItemNamesConverter)));

      // setup collection editor for ChartData.Children property
      if (!loaded)
      {
        // Only DataSeries and XYDataSeries are offered as new children of ChartData, and the guard
        // around this call makes it happen on the first run of the hook only.
        AddCustomAttributes<ChartData>(x => x.Children,
          new NewItemTypesAttribute(typeof(DataSeries),typeof(XYDataSeries)));
        loaded = true;
      }

      // hide from property grid
			AddCustomAttributes<ChartView>(x => x.Children, new BrowsableAttribute(false));
			AddCustomAttributes<ChartView>(x => x.Layers, new BrowsableAttribute(false));
			AddCustomAttributes<ChartView>(x => x.PlotAreas, new BrowsableAttribute(false));

			AddCustomAttributes<ChartView>(x => x.PlotAreaColumnDefinitions, new BrowsableAttribute(false));
			AddCustomAttributes<ChartView>(x => x.PlotAreaRowDefinitions, new BrowsableAttribute(false));

			AddCustomAttributes<ChartView>(x => x.Axes, new BrowsableAttribute(false));
			// The Axes collection as a whole is hidden, but the single X and Y axes stay visible
			// so they can still be edited directly.
			AddCustomAttributes<ChartView>(x => x.AxisX, new BrowsableAttribute(true));
			AddCustomAttributes<ChartView>(x => x.AxisY, new BrowsableAttribute(true));

			AddCustomAttributes<C1ChartLegend>(x => x.Chart, new BrowsableAttribute(false));
			AddCustomAttributes<C1ChartLegend>(x => x.Items, new BrowsableAttribute(false));

    }

  }


  /// <summary>
  /// Converter class to allow conversion from string
  /// to string[] for the designer.
  /// </summary>
  public sealed class ItemNamesConverter : TypeConverter
  {

    /// <summary>
    /// Accepts plain strings from the property grid; any other source type is left to the base
    /// converter.
    /// </summary>
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
      return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
    }


    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
    }


    public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
    {
      // A null value cannot be converted, so the base helper's conversion exception is thrown
      // instead of returning null.
      if (value == null)
      {
        throw base.GetConvertFromException(value);
      }
      string stringValue = value as string;
      if (stringValue != null)
      {
        // An empty separator array makes Split break on any white-space character, and empty
        // entries are kept, so "P1  P2" gives "P1", "", "P2" and an empty string gives a single
        // empty name.
        string[] names = stringValue.Split(
          new char[] {}
          );
        return names;
      }
      return base.ConvertFrom(context, culture, value);
    }


    public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
    {
      // Only a string list going to string is handled here; a null destination type or any other
      // kind of value falls through to the base converter.
      if (destinationType != null && value is IList<string>)
      {
        IList<string> names = (IList<string>)value;
        if (destinationType == typeof(string))
        {
          string namesValue="";
          for(int i=0;i<names.Count;i++)
          {
            // Names are separated by a single space with none after the last, so two names
            // "P1","P2" give "P1 P2", which splits back into the same two entries.
            namesValue += names[i] + (i < names.Count - 1 ? " " : "");
          }
          // An empty list yields an empty string, because the loop never runs.
          return namesValue;
        }
      }
      return base.ConvertTo(context, culture, value, destinationType);
    }

  }

}
