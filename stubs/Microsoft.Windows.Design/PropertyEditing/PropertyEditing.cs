// Stand-in for the IDE designer framework (Microsoft.Windows.Design.PropertyEditing): property grid
// editors, the value they edit, and the types offered for new items of a collection.
using System;
using System.ComponentModel;
using System.Windows;
using Microsoft.Windows.Design.Model;

namespace Microsoft.Windows.Design.PropertyEditing
{
	/// <summary>An editor shown inside the property grid's row.</summary>
	public class PropertyValueEditor
	{
		public PropertyValueEditor()
		{
		}

		public PropertyValueEditor(DataTemplate inlineEditorTemplate)
		{
			InlineEditorTemplate = inlineEditorTemplate;
		}

		/// <summary>The template of the editor; its data context is the <see cref="PropertyValue"/>.</summary>
		public DataTemplate InlineEditorTemplate { get; set; }

		/// <summary>The attribute that puts an editor of the given type on a property.</summary>
		public static EditorAttribute CreateEditorAttribute(Type propertyValueEditorType)
		{
			if (propertyValueEditorType == null) throw new ArgumentNullException("propertyValueEditorType");
			if (!typeof(PropertyValueEditor).IsAssignableFrom(propertyValueEditorType))
				throw new ArgumentException(propertyValueEditorType + " is no PropertyValueEditor.", "propertyValueEditorType");
			return new EditorAttribute(propertyValueEditorType, typeof(PropertyValueEditor));
		}
	}

	/// <summary>The value of one property as an editor sees it.</summary>
	public class PropertyValue : INotifyPropertyChanged
	{
		private readonly ModelProperty _property;

		public PropertyValue(ModelProperty property)
		{
			if (property == null) throw new ArgumentNullException("property");
			_property = property;
		}

		/// <summary>The property's value; setting it writes the property and raises <see cref="PropertyChanged"/>.</summary>
		public object Value
		{
			get { return _property.ComputedValue; }
			set
			{
				_property.SetValue(value);
				if (PropertyChanged != null)
					PropertyChanged(this, new PropertyChangedEventArgs("Value"));
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
	}

	/// <summary>Creates the instance that the collection editor adds for a new item.</summary>
	public class NewItemFactory
	{
		public virtual object CreateInstance(Type type)
		{
			return Activator.CreateInstance(type);
		}
	}

	/// <summary>The types that the collection editor offers for new items of a property.</summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = true)]
	public sealed class NewItemTypesAttribute : Attribute
	{
		private Type _factoryType = typeof(NewItemFactory);

		public NewItemTypesAttribute(params Type[] types)
		{
			if (types == null || types.Length == 0) throw new ArgumentNullException("types");
			Types = types;
		}

		public Type[] Types { get; private set; }

		/// <summary>A <see cref="NewItemFactory"/> type that creates the new items.</summary>
		public Type FactoryType
		{
			get { return _factoryType; }
			set
			{
				if (value == null || !typeof(NewItemFactory).IsAssignableFrom(value))
					throw new ArgumentException("The factory type must derive from NewItemFactory.");
				_factoryType = value;
			}
		}

		public override object TypeId
		{
			get { return Tuple.Create(typeof(NewItemTypesAttribute), string.Join(";", Array.ConvertAll(Types, t => t.AssemblyQualifiedName))); }
		}
	}
}

namespace Microsoft.Windows.Design.PropertyEditing
{
	/// <summary>A place in the order of the property grid: early, default or late.</summary>
	public sealed class PropertyOrder : IComparable<PropertyOrder>
	{
		public static readonly PropertyOrder Early = new PropertyOrder(-1);
		public static readonly PropertyOrder Default = new PropertyOrder(0);
		public static readonly PropertyOrder Late = new PropertyOrder(1);

		private readonly int _rank;

		private PropertyOrder(int rank)
		{
			_rank = rank;
		}

		public int CompareTo(PropertyOrder other)
		{
			return _rank.CompareTo(other._rank);
		}
	}

	/// <summary>Where the property grid lists a property.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class PropertyOrderAttribute : Attribute
	{
		public PropertyOrderAttribute(PropertyOrder order)
		{
			if (order == null) throw new ArgumentNullException("order");
			Order = order;
		}

		public PropertyOrder Order { get; private set; }
	}
}
