using System;
using System.Windows.Data;
using System.Globalization;

namespace FennoRa.Schedule
{
    /// <summary>
    /// Base converter for enum values.
    /// </summary>
    public abstract class SelectedEnumMemberConverterBase : IValueConverter
    {
        bool _isFlag;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="isFlag">True if flag required, false otherwise.</param>
        protected SelectedEnumMemberConverterBase(bool isFlag)
        {
            _isFlag = isFlag;
        }

        /// <summary>
        /// Return a value of the converter.
        /// </summary>
        /// <param name="value">Source value.</param>
        /// <param name="targetType">Target type. Usually ignored.</param>
        /// <param name="parameter">Converter parameter. Usually ignored.</param>
        /// <param name="culture">Culture to be used during value conversion.</param>
        /// <returns><b>True</b> if enum's value equal to parameter; otherwise returns <b>false</b>.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Enum val = value as Enum;
            if (val == null)
                return false;

            // to avoid any problems with underlying types variations for enum object
            long valAsLong = (long)System.Convert.ChangeType(val, typeof(long), culture);
            Enum param = ConvertParam(val.GetType(), parameter);

            if (_isFlag)
            {
                long paramAsLong = (long)System.Convert.ChangeType(param, typeof(long), culture);
                // Flag mode is true only if every bit of the parameter is set: value 0b0110 with
                // parameter 0b0100 gives true.
                return (valAsLong & paramAsLong) == paramAsLong;
            }

            // Exact-match mode compares the enum values directly.
            return param.Equals(val);
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Throws when the target sends anything other than a bool.
            bool isChecked = (bool)value;
            // Unchecking leaves the source unchanged, so in a radio-button group only the checked
            // one writes.
            if (isChecked)
                return ConvertParam(targetType, parameter);
            return BindingUtils.DoNothing;
        }

        /// <summary>
        /// Convert parameter to enum value.
        /// </summary>
        /// <param name="enumType">Enum type.</param>
        /// <param name="parameter">Parameter value.</param>
        /// <returns>Enum value.</returns>
        internal static Enum ConvertParam(Type enumType, object parameter)
        {
            // support for attached properties
            Enum enumParam = parameter as Enum;
            // Accepts either an Enum instance or its name as a string; anything else is an
            // ArgumentException.
            if (enumParam == null)
            {
                string strParam = parameter as string;
                if (strParam == null)
                    throw new ArgumentException("parameter");
                // Parsing is case-sensitive and throws on an unknown name.
                enumParam = (Enum)Enum.Parse(enumType, strParam.Trim(), false);
            }
            return enumParam;
        }
    }

    /// <summary>
    /// Converter to use when we need to handle enum values.
    /// </summary>
    public class SelectedEnumMemberConverter : SelectedEnumMemberConverterBase
    {
        public SelectedEnumMemberConverter() : base(false) { }

        /// <summary>
        /// Default property of the SelectedEnumMemberConverter class.
        /// </summary>
        public static readonly SelectedEnumMemberConverter Default = new SelectedEnumMemberConverter();
    }

    /// <summary>
    /// Converter to use when we need to handle enum flags
    /// </summary>
    public class SelectedEnumMemberFlagConverter : SelectedEnumMemberConverterBase
    {
        public SelectedEnumMemberFlagConverter() : base(true) { }

        /// <summary>
        /// Default property of the SelectedEnumMemberFlagConverter class.
        /// </summary>
        public static readonly SelectedEnumMemberFlagConverter Default = new SelectedEnumMemberFlagConverter();
    }

    /// <summary>
    /// True when the value equals any member listed in the parameter, for example "Low;High" or
    /// "Low,High".
    /// </summary>
    public class EnsureEnumMemberConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Enum enumValue = value as Enum;
            if (enumValue == null)
                return false;

            Enum[] enumMembers = ConvertParam(enumValue.GetType(), parameter);
            foreach (Enum enumMember in enumMembers)
            {
                if (enumValue.Equals(enumMember))
                    return true;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object result = BindingUtils.DoNothing;
            bool isChecked = (bool)value;
            if (isChecked)
            {
                Enum[] enumMembers = ConvertParam(targetType, parameter);
                // Checking writes back the first listed member only.
                if (enumMembers.Length > 0)
                    result = enumMembers[0];
            }
            return result;
        }

        internal static Enum[] ConvertParam(Type enumType, object parameter)
        {
            Enum[] result = new Enum[0];
            string strParam = parameter as string;
            if (DataValueUtils.EmptyOrSpaceString(strParam))
                return result;

            // Items are not trimmed, so "Low, High" fails to parse " High".
            string[] separated = strParam.Split(new char[] { ';', ',' });
            if (separated.Length == 0)
                return result;

            result = new Enum[separated.Length];
            for (int i = 0; i < separated.Length; ++i)
                result[i] = (Enum)Enum.Parse(enumType, separated[i], false);

            return result;
        }

        /// <summary>
        /// Default property of the EnsureEnumMemberConverter class.
        /// </summary>
        public static readonly EnsureEnumMemberConverter Default = new EnsureEnumMemberConverter();
    }
}
