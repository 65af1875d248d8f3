using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace FennoRa.DataGrid
{
    /// <summary>One condition of a column's filter: the cell value compared with <see cref="Value"/>.</summary>
    public class DataGridFilterInfo
    {
        public DataGridFilterOperation FilterOperation { get; set; }

        /// <summary>How this condition joins the conditions before it (the first one's is not read).</summary>
        public DataGridFilterCombination FilterCombination { get; set; }

        public DataGridFilterType FilterType { get; set; }

        /// <summary>The value compared; a list (other than a string) is a set of values.</summary>
        public object Value { get; set; }
    }

    /// <summary>The filter of a column: its conditions, read in order.</summary>
    public class DataGridFilterState
    {
        public List<DataGridFilterInfo> FilterInfo { get; set; }

        /// <summary>Whatever the filter that built the state keeps with it (the filter row keeps the typed text).</summary>
        public object Tag { get; set; }
    }

    /// <summary>
    /// Reads the values the filters compare and tells whether a value passes a filter.
    /// </summary>
    public static class C1DataGridFilterHelper
    {
        /// <summary>
        /// Reads a property path ("Customer.Name") of an item through its property descriptors, so
        /// data rows and other typed lists answer too; an empty path gives the item itself.
        /// </summary>
        public static T GetPropertyValue<T>(object item, string path)
        {
            object value = item;
            if (!string.IsNullOrEmpty(path))
            {
                foreach (var name in path.Split('.'))
                {
                    if (value == null)
                        break;
                    var property = TypeDescriptor.GetProperties(value)[name];
                    value = property != null ? property.GetValue(value) : null;
                }
            }
            if (value == null || value == DBNull.Value)
                return default(T);
            if (value is T)
                return (T)value;
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Whether a value passes a filter: each condition is joined to the result of the ones
        /// before it by its combination (Or, else And). A null state or one with no conditions
        /// lets every value pass.
        /// </summary>
        public static bool Matches(object value, DataGridFilterState state)
        {
            if (state == null || state.FilterInfo == null || state.FilterInfo.Count == 0)
                return true;
            bool result = Matches(value, state.FilterInfo[0]);
            for (int i = 1; i < state.FilterInfo.Count; i++)
            {
                var info = state.FilterInfo[i];
                if (info.FilterCombination == DataGridFilterCombination.Or)
                    result = result || Matches(value, info);
                else
                    result = result && Matches(value, info);
            }
            return result;
        }

        /// <summary>Whether a value passes one condition.</summary>
        public static bool Matches(object value, DataGridFilterInfo info)
        {
            if (value == DBNull.Value)
                value = null;
            switch (info.FilterOperation)
            {
                case DataGridFilterOperation.Null:
                    return value == null;
                case DataGridFilterOperation.NotNull:
                    return value != null;
                case DataGridFilterOperation.EmptyString:
                    return value == null || value as string == string.Empty;
            }

            var list = info.Value as IEnumerable;
            if (list != null && !(info.Value is string))
            {
                bool found = false;
                foreach (var v in list)
                {
                    if (AreEqual(value, v))
                    {
                        found = true;
                        break;
                    }
                }
                return info.FilterOperation == DataGridFilterOperation.NotEquals ? !found : found;
            }

            switch (info.FilterType)
            {
                case DataGridFilterType.Text:
                    return MatchesText(value, info);
                case DataGridFilterType.Number:
                case DataGridFilterType.DateTime:
                    return MatchesOrder(value, info);
                default:
                    if (info.FilterOperation == DataGridFilterOperation.NotEquals)
                        return !AreEqual(value, info.Value);
                    if (info.FilterOperation == DataGridFilterOperation.Equals || info.FilterOperation == DataGridFilterOperation.ContainsDistinct)
                        return AreEqual(value, info.Value);
                    return MatchesOrder(value, info);
            }
        }

        private static bool MatchesText(object value, DataGridFilterInfo info)
        {
            string text = Convert.ToString(value, CultureInfo.CurrentCulture) ?? string.Empty;
            string filter = Convert.ToString(info.Value, CultureInfo.CurrentCulture) ?? string.Empty;
            var compare = CultureInfo.CurrentCulture.CompareInfo;
            switch (info.FilterOperation)
            {
                case DataGridFilterOperation.Equals:
                    return compare.Compare(text, filter, CompareOptions.IgnoreCase) == 0;
                case DataGridFilterOperation.NotEquals:
                    return compare.Compare(text, filter, CompareOptions.IgnoreCase) != 0;
                case DataGridFilterOperation.StartsWith:
                    return compare.IsPrefix(text, filter, CompareOptions.IgnoreCase);
                case DataGridFilterOperation.EndsWith:
                    return compare.IsSuffix(text, filter, CompareOptions.IgnoreCase);
                case DataGridFilterOperation.NotContains:
                    return compare.IndexOf(text, filter, CompareOptions.IgnoreCase) < 0;
                case DataGridFilterOperation.More:
                case DataGridFilterOperation.MoreOrEquals:
                case DataGridFilterOperation.Less:
                case DataGridFilterOperation.LessOrEquals:
                    return MatchesOrder(text, info);
                default:
                    // Undefined and None (the text as typed) and Contains
                    return compare.IndexOf(text, filter, CompareOptions.IgnoreCase) >= 0;
            }
        }

        private static bool MatchesOrder(object value, DataGridFilterInfo info)
        {
            int? c = Compare(value, info.Value);
            if (c == null)
                return info.FilterOperation == DataGridFilterOperation.NotEquals;
            switch (info.FilterOperation)
            {
                case DataGridFilterOperation.NotEquals:
                    return c != 0;
                case DataGridFilterOperation.More:
                    return c > 0;
                case DataGridFilterOperation.MoreOrEquals:
                    return c >= 0;
                case DataGridFilterOperation.Less:
                    return c < 0;
                case DataGridFilterOperation.LessOrEquals:
                    return c <= 0;
                default:
                    return c == 0;
            }
        }

        private static bool AreEqual(object a, object b)
        {
            if (a == DBNull.Value) a = null;
            if (b == DBNull.Value) b = null;
            if (a == null || b == null)
                return a == null && b == null;
            if (a.Equals(b))
                return true;
            int? c = Compare(a, b);
            return c == 0;
        }

        /// <summary>
        /// Compares a cell value with a filter value: numbers as numbers, dates as dates, other
        /// values of one type through IComparable and the rest as text; null when they cannot be
        /// compared (a null on one side only, or a number with a text that is no number).
        /// </summary>
        internal static int? Compare(object value, object filterValue)
        {
            if (value == null || filterValue == null)
                return value == null && filterValue == null ? 0 : (int?)null;
            try
            {
                if (IsNumber(value) || IsNumber(filterValue))
                {
                    double a = Convert.ToDouble(value, CultureInfo.CurrentCulture);
                    double b = Convert.ToDouble(filterValue, CultureInfo.CurrentCulture);
                    return a.CompareTo(b);
                }
                if (value is DateTime || filterValue is DateTime)
                {
                    DateTime a = Convert.ToDateTime(value, CultureInfo.CurrentCulture);
                    DateTime b = Convert.ToDateTime(filterValue, CultureInfo.CurrentCulture);
                    return a.CompareTo(b);
                }
                if (value.GetType() == filterValue.GetType() && value is IComparable)
                    return ((IComparable)value).CompareTo(filterValue);
            }
            catch (FormatException)
            {
                return null;
            }
            catch (InvalidCastException)
            {
                return null;
            }
            catch (OverflowException)
            {
                return null;
            }
            return string.Compare(Convert.ToString(value, CultureInfo.CurrentCulture), Convert.ToString(filterValue, CultureInfo.CurrentCulture), StringComparison.CurrentCultureIgnoreCase);
        }

        private static bool IsNumber(object value)
        {
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }
    }
}
