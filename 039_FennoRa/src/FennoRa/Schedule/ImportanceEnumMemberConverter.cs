/*
 * Two-way converter between an enum value and a bool that is true when the value equals the member
 * named by the converter parameter. Unchecking the Low or High choice resets the value to Normal.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using C1.C1Schedule;

namespace FennoRa.Schedule
{
    /// <summary>
    /// DP Converter to use when we need to handle enum values specific for ImportanceEnum.
    /// </summary>
    public class ImportanceEnumMemberConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// A non-enum value gives false; the parameter is parsed against the value's own enum type
        /// before comparing.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Enum eVal = value as Enum;
            if (eVal == null)
                return false;
            Enum eParam =
                ConvertParam(eVal.GetType(), parameter);
            return eParam.Equals(eVal);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool isChecked = (bool)value;
            if (isChecked)
            {
                return ConvertParam(targetType, parameter);
            }
            else
            {
                // Clearing the Low or High choice sets the value back to ImportanceEnum.Normal;
                // clearing any other choice, Normal included, leaves the source unchanged.
                if ((string)parameter == "Low" || (string)parameter == "High")
                {
                    return ImportanceEnum.Normal;
                }
                else
                {
                    return BindingUtils.DoNothing;
                }
            }
        }

        /// <summary>
        /// An enum parameter is used as is; a string is trimmed and parsed case-sensitively, so "
        /// High" works but "high" throws; any other parameter, null included, throws
        /// ArgumentException.
        /// </summary>
        internal static Enum ConvertParam(Type enumType, object parameter)
        {
            // support for attached properties
            Enum enumParam = parameter as Enum;
            if (enumParam == null)
            {
                string strParam = parameter as string;
                if (strParam == null)
                    throw new ArgumentException("parameter");
                enumParam = (Enum)Enum.Parse(enumType, strParam.Trim(), false);
            }
            return enumParam;
        }
        #endregion
        /// <summary>
        /// Default property of the ImportanceEnumMemberConverter class.
        /// </summary>
        public static readonly ImportanceEnumMemberConverter Default = new ImportanceEnumMemberConverter();
    }
}
