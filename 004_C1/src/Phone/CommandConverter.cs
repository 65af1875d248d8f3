using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Input;
using System.ComponentModel;

namespace C1.Phone
{
    /// <summary>
    /// Converter what acts like ICommandConverter but without design-time depedency issues.
    /// </summary>
    public sealed class CommandConverter : TypeConverter
    {
        #region ** implementation of TypeConverter

        /// <summary>
        /// Type-conversion.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="sourceType"></param>
        /// <returns></returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Only strings convert, because commands are written as names such as "Type.Name".
            return sourceType == typeof(string);
        }

        /// <summary>
        /// Type-conversion.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="destinationType"></param>
        /// <returns></returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return (destinationType == typeof(string));
        }

        /// <summary>
        /// Conversion from string.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="culture"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object source)
        {
            if (source != null && source is string)
            {
                string s = (string)source;
                // An empty string clears the command. ConvertTo turns null back into an empty
                // string.
                if (s == string.Empty) return null;
                string typeName, localName;
                // Splits at the last dot, so "A.B.Save" gives type name "A.B" and member "Save".
                // With no dot, the type name stays null.
                ParseUri(s, out typeName, out localName);
                var command = ConvertFromHelper(GetTypeFromContext(context, typeName), localName);
                // An unresolved name comes back unchanged as the string, so callers casting with
                // "as ICommand" get null.
                if (command != null) return command;
            }
            return source;
        }

        /// <summary>
        /// Conversion to another type.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <param name="destinationType"></param>
        /// <returns></returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == null) throw new ArgumentNullException("destinationType");

            if (destinationType == typeof(string))
            {
                if (value == null) return string.Empty;
                var command = value as C1Command;
                if (command != null) return command.ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        #endregion

        #region ** helper methods

        /// <summary>
        /// Looks for a public static property, then a public static field, named localName on
        /// ownerType. A value that is not an ICommand counts as not found. A null ownerType gives
        /// null.
        /// </summary>
        static internal ICommand ConvertFromHelper(Type ownerType, string localName)
        {
            ICommand command = null;
            if (ownerType != null)
            {
                // Expect that the property is flagged as public static; otherwise, we would have to search declaring types.
                PropertyInfo p = ownerType.GetProperty(localName, BindingFlags.Public | BindingFlags.Static);
                if (p != null) command = p.GetValue(null, null) as ICommand;

                // If that's not found, look for a public static field.
                if (command == null)
                {
                    FieldInfo fi = ownerType.GetField(localName, BindingFlags.Public | BindingFlags.Static);
                    if (fi != null) command = fi.GetValue(null) as ICommand;
                }
            }
            return command;
        }

        Type GetTypeFromContext(ITypeDescriptorContext context, string typeName)
        {
            // The context is ignored. The type comes only from names registered with
            // CommandManager.
            return CommandManager.GetRegisteredType(typeName);
        }

        void ParseUri(string source, out string typeName, out string localName)
        {
            typeName = null;
            localName = source.Trim();
            // Extract the object type name from the first part of the URI.
            int i = localName.LastIndexOf(".", StringComparison.Ordinal);
            if (i >= 0)
            {
                typeName = localName.Substring(0, i);
                localName = localName.Substring(i + 1);
            }
        }

        #endregion
    }
}
