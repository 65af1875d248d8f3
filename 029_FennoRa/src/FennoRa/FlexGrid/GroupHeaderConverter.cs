using System;
using System.Windows.Data;
using System.Windows.Controls.Primitives;

#if FENNORA
namespace FennoRa.FlexGrid
#else
namespace C1.Phone.FlexGrid
#endif
{
    internal class GroupHeaderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The GroupRow comes through the converter parameter, and without it the value is
            // returned unchanged.
            GroupRow gr = parameter as GroupRow;

            var group = gr != null ? gr.Group : null;
            if (group != null && gr != null && targetType == typeof(string))
            {
                var cv = gr.Grid.CollectionView;
                object objValue = group.Name;
                int count = group.ItemCount;
                string msgCount = count == 1 ? "item" : "items";
                string s = objValue != null ? objValue.ToString() : string.Empty;
                // This text comes from the group name's ToString and is shown as empty.
                if (s == "{DependencyProperty.UnsetValue}")
                {
                    //098598 no propergy group description (use other format), 
                    s = string.Empty;
                }

                // The group description is picked by the row's Level, so a grid nested three
                // levels deep reads GroupDescriptions[2].
                PropertyGroupDescription pgd = cv != null ? cv.GroupDescriptions[gr.Level] as PropertyGroupDescription : null;
                IFormattable formattableObj = objValue as IFormattable;

                if (formattableObj != null && pgd != null && gr.Grid.Columns.Contains(pgd.PropertyName))
                {
                    // formatting: figure out format from column...
                    Column col = gr.Grid.Columns[pgd.PropertyName];
                    if (col != null && !string.IsNullOrEmpty(col.Format) && formattableObj != null)
                    {
                        try
                        {
                            // The bound column's Format is used when the group value can be
                            // formatted; on failure the plain ToString text stays.
                            s = formattableObj.ToString(col.Format, culture);
                        }
                        catch { };
                    }
                }

                if (pgd == null)
                {
                   // Without a property group description the raw name is used, for example "Red
                   // (3 items)".
                   return string.Format("{0} ({1:n0} {2})", objValue, count, msgCount);
                }
                else
                {
                   // For example, with "[Color]", "Red" and a count of 1 this gives "Color: Red (1
                   // item)".
                   return string.Format("{0}: {1} ({2:n0} {3})", TrimBrackets(pgd.PropertyName), s, count, msgCount);
                }
            }
            return value;
        }

        // trim any brackets around header
        private static string TrimBrackets(string s)
        {
            if (s != null && s.StartsWith("[") && s.EndsWith("]"))
            {
                return s.Substring(1, s.Length - 2);
            }
            return s;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
