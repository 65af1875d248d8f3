using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Media;
using FennoRa.Data;

namespace C1.C1Schedule
{
	/// <summary>
	/// Binds a property of the schedule objects to a field of the items of a data source:
	/// a column of a data row, or a property of any other object.
	/// </summary>
	public class MappingInfo : INotifyPropertyChanged
	{
		private readonly Type _objectType;
		private readonly Type _dataType;
		private readonly string _propertyName;
		private readonly bool _required;
		private readonly object _defaultValue;
		private string _mappingName = string.Empty;
		private PropertyInfo _property;
		private Type _propertyOwner;

		internal MappingInfo(Type type, string propName, bool required, object defaultValue)
			: this(type, null, propName, required, defaultValue)
		{
		}

		internal MappingInfo(Type type, Type dataType, string propName, bool required, object defaultValue)
		{
			_objectType = type;
			_propertyName = propName;
			_required = required;
			_defaultValue = defaultValue;
			_dataType = dataType ?? (defaultValue != null ? defaultValue.GetType() : typeof(string));
		}

		/// <summary>
		/// Gets the name of the property of the schedule object.
		/// </summary>
		public string PropertyName
		{
			get { return _propertyName; }
		}

		/// <summary>
		/// Gets or sets the name of the data source field bound to the property.
		/// </summary>
		public string MappingName
		{
			get { return _mappingName; }
			set
			{
				value = value ?? string.Empty;
				if (_mappingName != value)
				{
					_mappingName = value;
					Reset();
					if (PropertyChanged != null)
						PropertyChanged(this, new PropertyChangedEventArgs("MappingName"));
				}
			}
		}

		/// <summary>
		/// Gets whether the property is bound to a field.
		/// </summary>
		public bool IsMapped
		{
			get { return !string.IsNullOrEmpty(_mappingName); }
		}

		/// <summary>
		/// Gets whether the property must be bound when the storage is bound to a data source.
		/// </summary>
		public bool Required
		{
			get { return _required; }
		}

		/// <summary>
		/// Gets the value the property takes when the field holds none.
		/// </summary>
		public object DefaultValue
		{
			get { return _defaultValue; }
		}

		/// <summary>
		/// Gets the type of the schedule objects whose property is bound.
		/// </summary>
		public Type ObjectType
		{
			get { return _objectType; }
		}

		/// <summary>
		/// Occurs when the mapping name changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		internal C1ScheduleStorage ScheduleStorage { get; set; }

		/// <summary>
		/// Forgets the field found for the last item type.
		/// </summary>
		internal void Reset()
		{
			_property = null;
			_propertyOwner = null;
		}

		/// <summary>
		/// Reads the bound field of a data source item; null when the field is not bound or holds no value.
		/// </summary>
		internal object GetPropertyValue(object boundObject)
		{
			if (!IsMapped || boundObject == null)
				return null;
			object value;
			DataRow row = boundObject as DataRow;
			if (row != null)
			{
				if (row.Table == null || !row.Table.Columns.Contains(_mappingName))
					return null;
				value = row[_mappingName];
			}
			else
			{
				PropertyInfo pi = GetProperty(boundObject);
				if (pi == null)
					return null;
				value = pi.GetValue(boundObject, null);
			}
			if (value == null || value == DBNull.Value)
				return null;
			return FromSource(value);
		}

		/// <summary>
		/// Writes a value to the bound field of a data source item; does nothing when the field is not bound.
		/// </summary>
		internal void SetPropertyValue(object boundObject, object value)
		{
			if (!IsMapped || boundObject == null)
				return;
			DataRow row = boundObject as DataRow;
			if (row != null)
			{
				if (row.Table == null || !row.Table.Columns.Contains(_mappingName))
					return;
				DataColumn column = row.Table.Columns[_mappingName];
				row[_mappingName] = value == null ? (object)DBNull.Value : ToSource(value, column.DataType);
				return;
			}
			PropertyInfo pi = GetProperty(boundObject);
			if (pi != null && pi.CanWrite)
				pi.SetValue(boundObject, value == null ? null : ToSource(value, pi.PropertyType), null);
		}

		private PropertyInfo GetProperty(object boundObject)
		{
			Type type = boundObject.GetType();
			if (_propertyOwner != type)
			{
				_propertyOwner = type;
				_property = type.GetProperty(_mappingName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
			}
			return _property;
		}

		/// <summary>
		/// Converts a field value to the type of the property.
		/// </summary>
		private object FromSource(object value)
		{
			if (_dataType.IsInstanceOfType(value))
				return value;
			if (_dataType == typeof(Guid))
				return value is string ? (object)value : new Guid(value.ToString());
			if (_dataType == typeof(Color))
				return value is string ? PlatformIndependenceHelper.ParseARGBString((string)value)
					: PlatformIndependenceHelper.GetColor(Convert.ToUInt32(value, CultureInfo.InvariantCulture));
			if (_dataType == typeof(TimeSpan))
				return value is string ? TimeSpan.Parse((string)value, CultureInfo.InvariantCulture) : TimeSpan.FromTicks(Convert.ToInt64(value, CultureInfo.InvariantCulture));
			if (_dataType.IsEnum)
				return Enum.ToObject(_dataType, Convert.ToInt32(value, CultureInfo.InvariantCulture));
			return Convert.ChangeType(value, _dataType, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Converts a property value to the type of the field.
		/// </summary>
		private static object ToSource(object value, Type targetType)
		{
			if (targetType == null || targetType == typeof(object) || targetType.IsInstanceOfType(value))
				return value;
			Type underlying = Nullable.GetUnderlyingType(targetType);
			if (underlying != null)
				targetType = underlying;
			if (value is Color)
			{
				Color c = (Color)value;
				if (targetType == typeof(string))
					return C1Brush.GetARGBstring(c);
				return Convert.ChangeType(((uint)c.A << 24) | ((uint)c.R << 16) | ((uint)c.G << 8) | c.B, targetType, CultureInfo.InvariantCulture);
			}
			if (value is TimeSpan && targetType != typeof(string))
				return Convert.ChangeType(((TimeSpan)value).Ticks, targetType, CultureInfo.InvariantCulture);
			if (targetType == typeof(string))
				return Convert.ToString(value, CultureInfo.InvariantCulture);
			if (targetType == typeof(Guid))
				return new Guid(value.ToString());
			if (value is Enum)
				value = Convert.ToInt32(value, CultureInfo.InvariantCulture);
			return Convert.ChangeType(value, targetType, CultureInfo.InvariantCulture);
		}
	}
}
