/*
 * Holds a column width or row height as a number plus a unit (pixels, Auto or star) and reads and
 * writes it as text such as "Auto", "*", "2*" or "120". DataGridLengthConverter parses those
 * strings and numbers, and ToString produces the same text, so a value written out can be read
 * back. DataGridColumnFreezingTypeConverter maps booleans, and the names of
 * DataGridColumnFreezing, onto that enum.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace FennoRa.DataGrid
{
    /// <summary>
    /// The width of a column or the height of a row: a number of pixels, Auto (sized to the
    /// content) or a share of the room that is left ("*", "2*").
    /// </summary>
    [TypeConverter(typeof(DataGridLengthConverter))]
    public struct DataGridLength : IEquatable<DataGridLength>
    {
        private readonly double _value;
        private readonly DataGridUnitType _type;

        /// <summary>
        /// A plain number is a width in pixels.
        /// </summary>
        public DataGridLength(double pixels)
            : this(pixels, DataGridUnitType.Pixel)
        {
        }

        public DataGridLength(double value, DataGridUnitType type)
        {
            // Auto always stores 1.0, so new DataGridLength(5, Auto) equals Auto.
            _value = type == DataGridUnitType.Auto ? 1.0 : value;
            _type = type;
        }

        public static DataGridLength Auto
        {
            get { return new DataGridLength(1.0, DataGridUnitType.Auto); }
        }

        public double Value { get { return _value; } }

        public DataGridUnitType UnitType { get { return _type; } }

        public bool IsAbsolute { get { return _type == DataGridUnitType.Pixel; } }

        public bool IsAuto { get { return _type == DataGridUnitType.Auto; } }

        public bool IsStar { get { return _type == DataGridUnitType.Star; } }

        /// <summary>
        /// Lets a plain double be used where a length is expected: 120 becomes 120 pixels.
        /// </summary>
        public static implicit operator DataGridLength(double pixels)
        {
            return new DataGridLength(pixels);
        }

        public bool Equals(DataGridLength other)
        {
            // Both the unit and the number must match, so 2 star and 2 pixels are not equal.
            return _type == other._type && _value == other._value;
        }

        public override bool Equals(object obj)
        {
            return obj is DataGridLength && Equals((DataGridLength)obj);
        }

        public override int GetHashCode()
        {
            // Equal lengths have the same unit and number, so they always give the same hash.
            return _value.GetHashCode() ^ (int)_type;
        }

        public static bool operator ==(DataGridLength a, DataGridLength b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(DataGridLength a, DataGridLength b)
        {
            return !a.Equals(b);
        }

        public override string ToString()
        {
            switch (_type)
            {
                case DataGridUnitType.Auto:
                    return "Auto";
                case DataGridUnitType.Star:
                    // A factor of 1 prints as "*"; a factor of 2.5 prints as "2.5*", always with a
                    // period, whatever the culture.
                    return _value == 1.0 ? "*" : _value.ToString(CultureInfo.InvariantCulture) + "*";
                default:
                    return _value.ToString(CultureInfo.InvariantCulture);
            }
        }
    }

    /// <summary>Reads "Auto", "*", "2*" and pixel numbers (as written in XAML).</summary>
    public class DataGridLengthConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Also accepts numbers, which become lengths in pixels.
            return sourceType == typeof(string) || sourceType == typeof(double) || sourceType == typeof(int) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Numbers, int or double, are always read as pixels.
            if (value is double || value is int)
                return new DataGridLength(Convert.ToDouble(value, CultureInfo.InvariantCulture));
            var text = value as string;
            if (text == null)
                return base.ConvertFrom(context, culture, value);
            // Surrounding spaces are ignored, and "auto" matches in any letter case.
            text = text.Trim();
            if (string.Equals(text, "Auto", StringComparison.OrdinalIgnoreCase))
                return DataGridLength.Auto;
            if (text.EndsWith("*"))
            {
                var factor = text.Substring(0, text.Length - 1);
                // A bare "*" means a factor of 1; "2*" gives 2 star. A factor that is not a number
                // makes double.Parse throw a FormatException.
                return new DataGridLength(factor.Length == 0 ? 1.0 : double.Parse(factor, CultureInfo.InvariantCulture), DataGridUnitType.Star);
            }
            // Any other text is a number of pixels, parsed with the invariant culture whatever
            // culture is passed in: "120" gives 120 pixels.
            return new DataGridLength(double.Parse(text, CultureInfo.InvariantCulture));
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is DataGridLength)
                return value.ToString();
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// Reads the grid's CanUserFreezeColumns from XAML: the names of <see cref="DataGridColumnFreezing"/>,
    /// or True (Left) and False (None).
    /// </summary>
    public class DataGridColumnFreezingTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || sourceType == typeof(bool) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // True freezes columns on the left; False freezes none.
            if (value is bool)
                return (bool)value ? DataGridColumnFreezing.Left : DataGridColumnFreezing.None;
            var text = value as string;
            if (text == null)
                return base.ConvertFrom(context, culture, value);
            bool b;
            // "True" and "false" are matched in any letter case before the enum names are tried.
            if (bool.TryParse(text, out b))
                return b ? DataGridColumnFreezing.Left : DataGridColumnFreezing.None;
            // The enum names are matched in any letter case; an unknown name makes Enum.Parse
            // throw an ArgumentException.
            return Enum.Parse(typeof(DataGridColumnFreezing), text, true);
        }
    }
}
