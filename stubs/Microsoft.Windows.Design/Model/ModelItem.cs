// Stand-in for the IDE designer framework (Microsoft.Windows.Design.Model): the editing model of a
// designed document. Each item holds a live instance; its properties read and write that instance.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using Microsoft.Windows.Design.Services;

namespace Microsoft.Windows.Design.Model
{
	/// <summary>One object of the designed document: the live instance and its properties.</summary>
	public class ModelItem : INotifyPropertyChanged
	{
		private readonly EditingContext _context;
		private readonly object _value;
		private readonly Type _itemType;
		private ModelPropertyCollection _properties;

		internal ModelItem(EditingContext context, object value, Type itemType)
		{
			_context = context;
			_value = value;
			_itemType = itemType ?? value.GetType();
		}

		public EditingContext Context
		{
			get { return _context; }
		}

		public Type ItemType
		{
			get { return _itemType; }
		}

		/// <summary>The property of another item that holds this one (directly or in its collection).</summary>
		public ModelProperty Source { get; internal set; }

		public ModelItem Parent
		{
			get { return Source == null ? null : Source.Parent; }
		}

		public ModelPropertyCollection Properties
		{
			get { return _properties ?? (_properties = new ModelPropertyCollection(this)); }
		}

		/// <summary>The property named by the type's <see cref="ContentPropertyAttribute"/>; null when there is none.</summary>
		public ModelProperty Content
		{
			get
			{
				var attr = TypeDescriptor.GetAttributes(_itemType)[typeof(ContentPropertyAttribute)] as ContentPropertyAttribute;
				return attr == null || string.IsNullOrEmpty(attr.Name) ? null : Properties.Find(attr.Name);
			}
		}

		/// <summary>The visual that shows this item; null for an item that is no visual.</summary>
		public ViewItem View
		{
			get { return _value is Visual ? new ViewItem((Visual)_value) : null; }
		}

		public object GetCurrentValue()
		{
			return _value;
		}

		/// <summary>The attributes of the item's type of the given kind, those of the designer's metadata included.</summary>
		public IEnumerable<object> GetAttributes(Type attributeType)
		{
			return TypeDescriptor.GetAttributes(_itemType).Cast<Attribute>().Where(a => attributeType.IsInstanceOfType(a)).ToArray();
		}

		public event PropertyChangedEventHandler PropertyChanged;

		internal void OnPropertyChanged(ModelProperty property)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(property.Name));
			var service = _context == null ? null : _context.Services.GetService<ModelService>();
			if (service != null)
				service.OnModelChanged(new ModelChangedEventArgs(new ModelItem[0], new ModelItem[0], new[] { property }));
		}

		internal void OnItemsChanged(IEnumerable<ModelItem> added, IEnumerable<ModelItem> removed)
		{
			var service = _context == null ? null : _context.Services.GetService<ModelService>();
			if (service != null)
				service.OnModelChanged(new ModelChangedEventArgs(added, removed, new ModelProperty[0]));
		}

		public override string ToString()
		{
			return _itemType.Name;
		}
	}

	/// <summary>The visual of a model item on the design surface.</summary>
	public class ViewItem
	{
		private readonly Visual _visual;

		internal ViewItem(Visual visual)
		{
			_visual = visual;
		}

		public object PlatformObject
		{
			get { return _visual; }
		}

		public Type ItemType
		{
			get { return _visual.GetType(); }
		}

		/// <summary>The view of the element's logical parent; null at the top of the logical tree.</summary>
		public ViewItem LogicalParent
		{
			get
			{
				var parent = LogicalTreeHelper.GetParent(_visual) as Visual;
				return parent == null ? null : new ViewItem(parent);
			}
		}
	}

	/// <summary>Makes model items for new instances.</summary>
	public static class ModelFactory
	{
		public static ModelItem CreateItem(EditingContext context, Type itemType, params object[] arguments)
		{
			if (itemType == null) throw new ArgumentNullException("itemType");
			return new ModelItem(context, Activator.CreateInstance(itemType, arguments ?? new object[0]), itemType);
		}
	}
}
