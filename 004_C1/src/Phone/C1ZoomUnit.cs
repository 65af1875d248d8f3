 using System;
using System.Windows;
using System.ComponentModel;
using System.Globalization;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    /// <summary>
    /// Specifies a size for an item at a specified zoom level.
    /// </summary>
    [TypeConverter(typeof(C1ZoomUnitTypeConverter))]
    public struct C1ZoomUnit
    {
        private double _value;
        private C1ZoomUnitType _type;

        /// <summary>
        /// Initializes a new instance of a <see cref="C1ZoomUnit"/> structure.
        /// </summary>
        /// <param name="zoom">A zoom value which determines the size of an item relative to the uncscaled size (value of 1.0)</param>
        public C1ZoomUnit(double zoom)
        {
            // Any double is accepted without validation, including zero and negative values.
            _type = C1ZoomUnitType.Fixed;
            _value = zoom;
        }
        /// <summary>
        /// Initializes a new instance of a <see cref="C1ZoomUnit"/> structure.
        /// </summary>
        /// <param name="value">The value of a <see cref="C1ZoomUnit"/>.  It's interpretation
        /// depends on the <see cref="C1ZoomUnitType"/> parameter value.</param>
        /// <param name="type">The type of a <see cref="C1ZoomUnit"/>.</param>
        public C1ZoomUnit(double value, C1ZoomUnitType type)
        {
            _type = type;
            _value = value;
        }
        /// <summary>
        /// Gets the type of a <see cref="C1ZoomUnit"/>.
        /// </summary>
        public C1ZoomUnitType Type { get { return _type; } }
        /// <summary>
        /// Gets the value of the <see cref="C1ZoomUnit"/>.  Interpretation of this
        /// value depends on the value of <see cref="C1ZoomUnitType"/>.
        /// </summary>
        public double Value { get { return _value; } }

        /// <summary>
        /// Gets a value indicating if a <see cref="C1ZoomUnit"/> scales an item at a fixed size. For example: "1" and "1.5".
        /// </summary>
        public bool IsFixed { get { return _type == C1ZoomUnitType.Fixed; } }
        /// <summary>
        /// Gets a value indicating if a <see cref="C1ZoomUnit"/> fills the available space. For example: "Fill".
        /// </summary>
        public bool IsFill { get { return _type == C1ZoomUnitType.Fill; } }
        /// <summary>
        /// Gets a value indicating if a <see cref="C1ZoomUnit"/> fills one item. For example: "OneItem". 
        /// </summary>
        public bool IsOneItem { get { return _type == C1ZoomUnitType.OneItem; } }

        /// <summary>
        /// A zoom unit representing fill.
        /// </summary>
        public static C1ZoomUnit Fill { get { return new C1ZoomUnit(1, C1ZoomUnitType.Fill); } }
        /// <summary>
        /// A zoom unit representing one item.
        /// </summary>
        public static C1ZoomUnit OneItem { get { return new C1ZoomUnit(1, C1ZoomUnitType.OneItem); } }

        /// <summary>
        /// Compares two zoom unit instances for equality.
        /// </summary>
        /// <param name="gl1">The first instance</param>
        /// <param name="gl2">The second instance</param>
        /// <returns>A value indicating if the first instance is equal to the second.</returns>
        public static bool operator ==(C1ZoomUnit gl1, C1ZoomUnit gl2)
        {
            // Value takes part in the comparison for every type, so a Fill with value 1 differs
            // from a Fill with value 2. Doubles are compared with ==, so NaN never equals itself
            // here.
            return gl1._type == gl2._type && gl1._value == gl2._value;
        }

        /// <summary>
        /// Compares two zoom unit instances for in-equality.
        /// </summary>
        /// <param name="gl1">The first instance</param>
        /// <param name="gl2">The second instance</param>
        /// <returns>A value indicating if the first instance is not equal to the second.</returns>
        public static bool operator !=(C1ZoomUnit gl1, C1ZoomUnit gl2)
        {
            return !(gl1 == gl2);
        }

        /// <summary>
        /// Compares this instance to another instance for equality.
        /// </summary>
        /// <param name="obj">An instance to compare to this one.</param>
        /// <returns>A value indicating if the instance is equal to this one.</returns>
        public override bool Equals(object obj)
        {
            return (obj is C1ZoomUnit) && this == (C1ZoomUnit)obj;
        }

        /// <summary>
        /// Gets a hash code for this instance.
        /// </summary>
        /// <returns>A hash code for this instance.</returns>
        public override int GetHashCode()
        {
            // Consistent with ==, since both fields feed into the hash.
            return _type.GetHashCode() ^ _value.GetHashCode();
        }

        /// <summary>
        /// Gets a string representing the <see cref="C1ZoomUnit"/> instance.
        /// </summary>
        /// <returns>A string representing the <see cref="C1ZoomUnit"/> instance.</returns>
        public override string ToString()
        {
            switch (_type)
            {
                case C1ZoomUnitType.Fixed:
                    // The number is formatted with the current culture, while ConvertFrom parses
                    // with the invariant culture. In cultures that use a comma for the decimal
                    // separator, the text may not convert back to the same value.
                    return String.Format("{0}", _value);
                case C1ZoomUnitType.Fill:
                    return "Fill";
                case C1ZoomUnitType.OneItem:
                    return "OneItem";
            }
            // An undefined enum value is reported as "Fill", although its type stays unchanged.
            return "Fill";
        }
    }

    /// <summary>
    /// Provides type conversion for <see cref="C1ZoomUnit"/> instances to
    /// and from strings.
    /// </summary>
    public class C1ZoomUnitTypeConverter : TypeConverter
    {
        /// <summary>
        /// Gets a value indicting if string can be converted into a <see cref="C1ZoomUnit"/> instance.
        /// </summary>
        /// <param name="context">An object that provides a format context.</param>
        /// <param name="sourceType">Type of source.</param>
        /// <returns>The value indicting if string can be converted into a <see cref="C1ZoomUnit"/> instance.</returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // The match is on the exact type name, so only strings can be converted from.
            if (sourceType.FullName == "System.String")
                return true;
            return false;
        }


        /// <summary>
        /// Converts the string which represents a value of <see cref="C1ZoomUnit"/> type to the type itself.
        /// </summary>
        /// <param name="context">An object that provides a format context.</param>
        /// <param name="culture">The culture to use as the current culture.</param>
        /// <param name="value">A string to convert to a <see cref="C1ZoomUnit"/>.</param>
        /// <returns>A converted <see cref="C1ZoomUnit"/> value.</returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string tmpStr = value as string;
            if (tmpStr != null)
            {
                tmpStr = tmpStr.Trim();

                // Matching is case-sensitive after trimming, so "fill" becomes a fixed zoom of 1
                // rather than Fill.
                if ("Fill" == tmpStr)
                    return C1ZoomUnit.Fill;

                if ("OneItem" == tmpStr)
                    return C1ZoomUnit.OneItem;

                C1ZoomUnitType type = C1ZoomUnitType.Fixed;
                double val;
                // Text that does not parse falls back to a fixed zoom of 1 instead of throwing.
                // NumberStyles.Any also accepts currency symbols and thousands separators.
                if (!Double.TryParse(tmpStr, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out val))
                    val = 1;
                return new C1ZoomUnit(val, type);
            }
            // Input that is not a string returns null rather than throwing.
            return null;
        }
    }

}
