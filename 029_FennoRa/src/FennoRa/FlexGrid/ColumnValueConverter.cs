#if FENNORA
namespace FennoRa.FlexGrid
#else
namespace C1.Phone.FlexGrid
#endif
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.Reflection;
    using System.Windows.Data;

    /// <summary>
    /// A <see cref="IValueConverter"/> that can convert cell values using a list of replacements.
    /// </summary>
    /// <remarks>
    /// You can assign instances of this class to the <see cref="Column.Converter"/> properties of
    /// Silverlight <see cref="C1FlexGrid"/> and <see cref="C1FlexGridFilter"/> columns, or to the
    /// <see cref="C1ColumnFilter.Converter"/> property of WPF <see cref="C1FlexGridFilter"/> columns.
    /// When an instance of this class is assigned to a column converter, the grid will use the
    /// conversion dictionary to display a different value on the screen.
    /// <para>
    /// For example, consider a grid with a column storing integer values, which are used to
    /// access lookup values on a collection or on a database.
    /// You would create a dictionary that maps the stored value to the desired output, then
    /// create an instance of this class using the dictionary, create a grid column, set the
    /// column's <see cref="Column.Converter"/> property to the converter instance, and set the
    /// <see cref="Column.ShowDropDown"/> value to false to disable the drop-down list.
    /// </para>
    /// <para>
    /// The grid shows raw values as long as the editing is active, so any conversions apply
    /// only to the view, and don't affect the actual contents of the grid.
    /// </para>
    /// </remarks>
    public class ColumnValueConverter : IEditValueConverter
    {
        private Dictionary<object, string> _dct;
        private ICollection _values;
        private bool _exclusive;
        /// <summary>
        /// Kept so the handler can be detached from the old source when SetSource is called again.
        /// </summary>
        private INotifyCollectionChanged _ncc;
        private string _valuePath, _displayPath;

        /// <summary>
        /// Creates a new instance of the <see cref="ColumnValueConverter"/> class.
        /// </summary>
        /// <remarks>
        /// The default constructor creates an empty <see cref="ColumnValueConverter"/> that does not
        /// alter the values it receives. To use this converter, call <see cref="SetSource"/> to populate
        /// the converter with a dictionary of replacement values.
        /// </remarks>
        public ColumnValueConverter()
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="ColumnValueConverter"/> class.
        /// </summary>
        /// <remarks>
        /// This constructor creates an instance of <see cref="ColumnValueConverter"/> using a replacement dictionary.
        /// The dictionary may be produced by LINQ queries executed in the client from data retrieved from
        /// remote sources (such as XML documents, databases).
        /// </remarks>
        /// <param name="dictionary">Replacement dictionary describing the conversion to be used.</param>
        public ColumnValueConverter(IDictionary dictionary)
        {
            SetSource(dictionary);
        }

        /// <summary>
        /// Creates a new instance of the <see cref="ColumnValueConverter"/> class.
        /// </summary>
        /// <remarks>
        /// This constructor creates an instance of <see cref="ColumnValueConverter"/> using a list of values
        /// and an <b>exclusive</b> flag that indicates whether the list is exclusive.
        /// When exclusive, the effective edit values must come from the source values list, 'as-is'. Otherwise the
        /// combo box allows to input custom values. Client application should subscribe <see cref="C1FlexGrid.CellEditEnded"/>
        /// to handle the new values inputed by users.
        /// </remarks>
        /// <param name="values">List of possible values to the columns.</param>
        /// <param name="exclusive"><b>true</b> if the value returned to the grid has to come from the list,
        /// or <b>false</b> if the list just provides suggestions and the user may enter a custom value.
        /// When exclusive, the effective edit values must come from the source values list, 'as-is'. Otherwise the
        /// combo box allows to input custom values. Client application should subscribe <see cref="C1FlexGrid.CellEditEnded"/>
        /// to handle the new values inputed by users. </param>
        public ColumnValueConverter(ICollection values, bool exclusive)
        {
            SetSource(values, exclusive);
        }

        /// <summary>
        /// Creates a new instance of the <see cref="ColumnValueConverter"/> class.
        /// </summary>
        /// <remarks>
        /// This constructor creates an instance of <see cref="ColumnValueConverter"/> using a collection, the property name,
        /// and display member path.
        /// </remarks>
        /// <param name="values">An enumerable object that can dynamically provide a list of values.</param>
        /// <param name="valuePath">Description of the columns''s value visualization</param>
        /// <param name="displayMemberPath">Description of the columns' value filter</param>
        public ColumnValueConverter(IEnumerable values, string valuePath, string displayMemberPath)
        {
            SetSource(values, valuePath, displayMemberPath);
        }

        /// <summary>
        /// Sets the replacement dictionary for this converter.
        /// </summary>
        /// <param name="dictionary">The replacement dictionary to use for this converter.</param>
        public void SetSource(IDictionary dictionary)
        {
            // Setting a dictionary drops any value list, and the dictionary always acts as
            // exclusive.
            _values = null;
            _dct = new Dictionary<object, string>();
            _exclusive = true;
            if (dictionary != null)
            {
                foreach (var key in dictionary.Keys)
                {
                    // Display text is taken from ToString once, here; a null value in the source
                    // dictionary would throw.
                    _dct[key] = dictionary[key].ToString();
                }
            }
        }

        /// <summary>
        /// Sets the possible values dictionary for this converter.
        /// </summary>
        /// <param name="values">List of possible values for a column.</param>
        /// <param name="exclusive"><b>true</b> if the value returned to the grid has to come from the list,
        /// or <b>false</b> if the list just provides suggestions and the user may enter a custom value.
        /// When exclusive, the effective edit values must come from the source values list, 'as-is'. Otherwise the
        /// combo box allows to input custom values. Client application should subscribe <see cref="C1FlexGrid.CellEditEnded"/>
        /// to handle the new values inputed by users. </param>
        public void SetSource(ICollection values, bool exclusive)
        {
            // The dictionary is not cleared here, so a dictionary set earlier still wins in Values
            // and Lookup.
            _values = values;
            _exclusive = exclusive;
        }

        /// <summary>
        /// Sets the possible values dictionary for this converter.
        /// </summary>
        /// <param name="values">An enumerable object that can dynamically provide a list of values.</param>
        /// <param name="valuePath">Description of the columns''s value visualization.</param>
        /// <param name="displayMemberPath">Description of the columns' value filter.</param>
        public void SetSource(IEnumerable values, string valuePath, string displayMemberPath)
        {
            if (_ncc != null)
            {
                _ncc.CollectionChanged -= new NotifyCollectionChangedEventHandler(ncc_CollectionChanged);
            }
            _ncc = values as INotifyCollectionChanged;
            _valuePath = valuePath;
            _displayPath = displayMemberPath;
            if (_ncc != null)
            {
                _ncc.CollectionChanged += new NotifyCollectionChangedEventHandler(ncc_CollectionChanged);
            }
            // The dictionary is built once right away, and rebuilt in full on every collection
            // change, whatever the change kind.
            ncc_CollectionChanged(values, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        // update source dictionary when enumerable sources change.
        private void ncc_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Properties are looked up from the first item's type and then reused, so all items
            // are taken to share that type. If either property is missing, the lookup is tried
            // again on the next item.
            PropertyInfo valuePathInfo = null, displayPathInfo = null;
            var newdct = new Dictionary<object, string>();
            var values = sender as IEnumerable;
            if (values != null)
            {
                foreach (var item in values)
                {
                    if (valuePathInfo == null || displayPathInfo == null)
                    {
                        var type = item.GetType();
                        valuePathInfo = type.GetProperty(_valuePath);
                        displayPathInfo = type.GetProperty(_displayPath);
                    }
                    if (valuePathInfo != null && displayPathInfo != null)
                    {
                        var key = valuePathInfo.GetValue(item, null);
                        var display = displayPathInfo.GetValue(item, null);
                        // A duplicate key overwrites the earlier entry, so the last item wins; a
                        // null display value maps to an empty string.
                        newdct[key] = display != null ? display.ToString() : string.Empty;
                    }
                }
            }
            SetSource(newdct);
        }

        /// <summary>
        /// Gets the collection of source values of this converter.
        /// </summary>
        /// <remarks>
        /// This property will return <b>null</b> if the converter is using a dictionary
        /// of replacement values instead of a list of source values.
        /// </remarks>
        public ICollection Values
        {
            get
            {
                // Values is the dictionary's display strings when a dictionary is set, and
                // otherwise the raw value list.
                if (_dct == null)
                {
                    return _values;
                }
                return _dct.Values;
            }
        }

        /// <summary>
        /// Gets a <see cref="Boolean"/> that determines whether the source list of values is exclusive
        /// or inclusive.
        /// </summary>
        public bool Exclusive
        {
            get { return _exclusive; }
        }

        #region IEditValueConverter Members

        /// <summary>
        /// Converts a value from its original representation to a converted representation.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="targetType">The target type required for the conversion.</param>
        /// <param name="parameter">A <see cref="Column"/> or additional parameter to be used during the
        /// conversion operation.</param>
        /// <param name="culture">The current culture to be used in the conversion.</param>
        /// <returns>The converted value.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // lookup value
            if (targetType == typeof(string) || targetType == typeof(object))
            {
                // Only exact key matches are converted; unknown values pass through unchanged, so
                // raw values still show.
                if (_dct != null && value != null && _dct.ContainsKey(value))
                {
                    return _dct[value];
                }
            }

            //convert true/false value to True/False
            if (targetType == typeof(string) && value != null && !(value is IFormattable)) //like bool
            {
                value = value.ToString();
            }

            return value;
        }

        /// <summary>
        /// Converts a value from its changed representation to its original representation.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="targetType">The target type required for the conversion.</param>
        /// <param name="parameter">A <see cref="Column"/> or additional parameter to be used during the
        /// conversion operation.</param>
        /// <param name="culture">The current culture to be used in the conversion.</param>
        /// <returns>The converted value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Lookup runs first, so a format parse or type change below works on the stored key,
            // not the display text.
            value = Lookup(value);

            // same that we did in Convert but for targetType==object
            var col = parameter as Column;
            // An object target tells nothing about the type, so the column's DataType is used
            // instead.
            if (col != null && targetType == typeof(object))
            {
                targetType = col.DataType;
            }

            // parse string values using column's format
            if (value is string && col != null && !string.IsNullOrEmpty(col.Format))
            {
                // specific for DateTime/Nullable(DateTime)
                if (targetType == typeof(DateTime) || targetType == typeof(DateTime?))
                {
                    DateTime result;
                    var dateTimeStyle = DateTimeStyles.AllowWhiteSpaces
                                        | DateTimeStyles.AssumeLocal;
                    // Only exact matches of the column format are accepted; any other text falls
                    // through to TryChangeType below.
                    if (DateTime.TryParseExact((string)value, col.Format, culture, dateTimeStyle, out result))
                    {
                        return result;
                    }
                }
            }

            // convert values to binding one-way target type
            // (Converter is shared, so ConvertBack depends on the Convert action.)
            // For example, binding one-way using DateTime and converter NumberToCodeConverter(), but server side Value is Nullable(Int16);
            // otherwise, it will throw out an exception while assign value.
            // Since FlexGrid's values are all nullable now, .NET handles this conversion automatically.
            // (fixes TFS 69296)
            if (col != null && col.Grid != null && col.TryChangeType(ref value))
            {
                return value;
            }

            // and return the converted result
            return value;
        }

        /// <summary>
        /// Matches display text first and then the key's own text, both without regard to case.
        /// When several keys share a display text, the first one found wins. Throws when the
        /// dictionary or an exclusive list has no match.
        /// </summary>
        private object Lookup(object value)
        {
            if (_dct != null && value != null)
            {
                // look up in dictionary
                var s1 = value.ToString();
                foreach (var key in _dct.Keys)
                {
                    if (string.Equals(s1, _dct[key], StringComparison.OrdinalIgnoreCase))
                    {
                        return key;
                    }
                }

                // look up in dictionary using keys... (this happens in drop-down scenario)
                foreach (var key in _dct.Keys)
                {
                    if (string.Equals(s1, key.ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        return key;
                    }
                }

                throw new Exception("Value not found in converter dictionary.");
            }

            if (_values != null && _exclusive && value != null)
            {
                var s2 = value.ToString();
                foreach (var val in _values)
                {
                    if (val != null && string.Equals(s2, val.ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        // Exclusive list matches return the list entry's own spelling as a string,
                        // not the typed text and not the original object.
                        return val.ToString();
                    }
                }

                throw new Exception("Value not found in converter value list.");
            }

            return value;
        }

        #endregion
    }
}
