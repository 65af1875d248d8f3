// Stand-in for the IDE designer framework (Microsoft.Windows.Design.Model): the properties of a
// model item, read and written on the live instance (CLR, dependency and attached properties).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using Microsoft.Windows.Design.Metadata;

namespace Microsoft.Windows.Design.Model
{
	/// <summary>One property of a model item.</summary>
	public class ModelProperty
	{
		private readonly ModelItem _parent;
		private readonly string _name;
		private readonly PropertyInfo _clrProperty;
		private readonly DependencyProperty _dependencyProperty;
		private bool _isSet;
		private ModelItem _valueItem;
		private ModelItemCollection _collection;

		internal ModelProperty(ModelItem parent, string name, PropertyInfo clrProperty, DependencyProperty dependencyProperty)
		{
			_parent = parent;
			_name = name;
			_clrProperty = clrProperty;
			_dependencyProperty = dependencyProperty;
		}

		public string Name
		{
			get { return _name; }
		}

		public ModelItem Parent
		{
			get { return _parent; }
		}

		public Type PropertyType
		{
			get { return _clrProperty != null ? _clrProperty.PropertyType : _dependencyProperty.PropertyType; }
		}

		/// <summary>Whether the document sets the property (rather than leaving its default).</summary>
		public bool IsSet
		{
			get
			{
				var d = _parent.GetCurrentValue() as DependencyObject;
				return _isSet || _dependencyProperty != null && d != null && d.ReadLocalValue(_dependencyProperty) != DependencyProperty.UnsetValue;
			}
		}

		/// <summary>The live value of the property.</summary>
		public object ComputedValue
		{
			get
			{
				object instance = _parent.GetCurrentValue();
				if (_dependencyProperty != null)
					return ((DependencyObject)instance).GetValue(_dependencyProperty);
				return _clrProperty.GetValue(instance, null);
			}
		}

		/// <summary>The model item of the value; null when the value is null.</summary>
		public ModelItem Value
		{
			get
			{
				object value = ComputedValue;
				if (value == null)
					return null;
				if (_valueItem == null || !Equals(_valueItem.GetCurrentValue(), value))
					_valueItem = new ModelItem(_parent.Context, value, value.GetType()) { Source = this };
				return _valueItem;
			}
		}

		public bool IsCollection
		{
			get { return typeof(IList).IsAssignableFrom(PropertyType) || ComputedValue is IList; }
		}

		/// <summary>The items of a collection property; null for other properties.</summary>
		public ModelItemCollection Collection
		{
			get
			{
				if (!IsCollection)
					return null;
				return _collection ?? (_collection = new ModelItemCollection(this));
			}
		}

		/// <summary>Sets the value (a model item stands for its instance) and returns the value's model item.</summary>
		public ModelItem SetValue(object value)
		{
			var item = value as ModelItem;
			object raw = item != null ? item.GetCurrentValue() : value;
			if (raw is string && PropertyType != typeof(string) && PropertyType != typeof(object))
			{
				// markup sets values as text: convert it the way the XAML reader does
				PropertyDescriptor pd = _clrProperty != null ? TypeDescriptor.GetProperties(_parent.ItemType)[_name] : null;
				raw = (pd != null ? pd.Converter : TypeDescriptor.GetConverter(PropertyType)).ConvertFromInvariantString((string)raw);
			}
			Write(raw);
			_isSet = true;
			if (item != null)
			{
				item.Source = this;
				_valueItem = item;
			}
			_parent.OnPropertyChanged(this);
			return Value;
		}

		/// <summary>Removes the document's value, so the property falls back to its default.</summary>
		public void ClearValue()
		{
			object instance = _parent.GetCurrentValue();
			if (_dependencyProperty != null)
			{
				((DependencyObject)instance).ClearValue(_dependencyProperty);
			}
			else if (_clrProperty.CanWrite)
			{
				var def = _clrProperty.GetCustomAttributes(typeof(DefaultValueAttribute), true).OfType<DefaultValueAttribute>().FirstOrDefault();
				_clrProperty.SetValue(instance, def != null ? def.Value : PropertyType.IsValueType ? Activator.CreateInstance(PropertyType) : null, null);
			}
			_isSet = false;
			_valueItem = null;
			_parent.OnPropertyChanged(this);
		}

		internal void MarkSet()
		{
			_isSet = true;
		}

		private void Write(object raw)
		{
			object instance = _parent.GetCurrentValue();
			if (_dependencyProperty != null)
				((DependencyObject)instance).SetValue(_dependencyProperty, raw);
			else
				_clrProperty.SetValue(instance, raw, null);
		}

		public override string ToString()
		{
			return _name;
		}
	}

	/// <summary>The properties of a model item: its own, and attached ones asked for by identifier.</summary>
	public class ModelPropertyCollection : IEnumerable<ModelProperty>
	{
		private readonly ModelItem _item;
		private readonly Dictionary<string, ModelProperty> _properties = new Dictionary<string, ModelProperty>();

		internal ModelPropertyCollection(ModelItem item)
		{
			_item = item;
		}

		/// <summary>Throws <see cref="ArgumentException"/> when the item has no such property.</summary>
		public ModelProperty this[string propertyName]
		{
			get { return Required(Find(propertyName), propertyName); }
		}

		public ModelProperty this[PropertyIdentifier propertyName]
		{
			get { return Required(Find(propertyName), propertyName.ToString()); }
		}

		public ModelProperty Find(string propertyName)
		{
			return Find(_item.ItemType, propertyName);
		}

		/// <summary>The property; for a declaring type that the item is not, the attached property of that type.</summary>
		public ModelProperty Find(PropertyIdentifier identifier)
		{
			Type declaringType = identifier.DeclaringType;
			return Find(declaringType == null || declaringType.IsAssignableFrom(_item.ItemType) ? _item.ItemType : declaringType, identifier.Name);
		}

		public ModelProperty Find(Type declaringType, string propertyName)
		{
			string key = declaringType.FullName + "." + propertyName;
			ModelProperty property;
			if (_properties.TryGetValue(key, out property))
				return property;
			PropertyInfo pi = null;
			DependencyProperty dp;
			if (declaringType.IsAssignableFrom(_item.ItemType))
			{
				// the most derived declaration wins where a property is hidden by a new one
				pi = _item.ItemType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
					.Where(p => p.Name == propertyName && p.GetIndexParameters().Length == 0)
					.OrderBy(p => Depth(p.DeclaringType)).FirstOrDefault();
				dp = FindDependencyProperty(_item.ItemType, propertyName);
				if (pi == null && dp == null)
					return null;
			}
			else
			{
				// an attached property of the declaring type
				dp = FindDependencyProperty(declaringType, propertyName);
				if (dp == null || !(_item.GetCurrentValue() is DependencyObject))
					return null;
			}
			// a CLR property over a dependency property is written through the property system
			property = new ModelProperty(_item, propertyName, pi, dp);
			_properties.Add(key, property);
			return property;
		}

		private int Depth(Type t)
		{
			int depth = 0;
			for (Type x = _item.ItemType; x != null && x != t; x = x.BaseType)
				depth++;
			return depth;
		}

		private static DependencyProperty FindDependencyProperty(Type type, string name)
		{
			FieldInfo field = type.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
			return field == null ? null : field.GetValue(null) as DependencyProperty;
		}

		private static ModelProperty Required(ModelProperty property, string name)
		{
			if (property == null)
				throw new ArgumentException("The item has no property " + name + ".");
			return property;
		}

		public IEnumerator<ModelProperty> GetEnumerator()
		{
			return _item.ItemType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
				.Where(p => p.GetIndexParameters().Length == 0)
				.Select(p => p.Name).Distinct().Select(Find).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
