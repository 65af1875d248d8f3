using System;
using System.Reflection;

#if FENNORA
namespace FennoRa.FlexGrid
#else
namespace C1.Phone.FlexGrid
#endif
{
    /// <summary>
    /// Allows item properties to be accessed using binding path syntax,
    /// which supports indexers.
    /// </summary>
    internal class CustomPropertyInfo
    {
        string _name;
        Type _type;
        bool _isReadOnly;
        /// <summary>
        /// Null when the constructor that takes a name, a type and a read-only flag is used.
        /// </summary>
        PropertyInfo _pi; // null for items that don't have a PropertyInfo

        public CustomPropertyInfo(PropertyInfo pi)
        {
            _pi = pi;
            _name = pi.Name;
            _type = pi.PropertyType;
            // Read-only when the property has no setter.
            _isReadOnly = !pi.CanWrite;
        }
        public CustomPropertyInfo(string name, Type type, bool isReadOnly)
        {
            _name = name;
            _type = type;
            _isReadOnly = isReadOnly;
        }
        // standard properties
        public PropertyInfo PropertyInfo { get { return _pi; } }
        public string Name { get { return _name; } }
        public Type PropertyType { get { return _type; } }
        public bool IsReadOnly { get { return _isReadOnly; } }
    }
}
