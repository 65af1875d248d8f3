// Stand-in for the IDE designer framework (Microsoft.Windows.Design.Model): the items of a
// collection property, kept in step with the live collection that the property holds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Windows.Design.Model
{
	/// <summary>The model items of a collection property; changes go to the live collection.</summary>
	public class ModelItemCollection : IList<ModelItem>
	{
		private readonly ModelProperty _property;
		private readonly List<ModelItem> _items = new List<ModelItem>();

		internal ModelItemCollection(ModelProperty property)
		{
			_property = property;
		}

		// the live list; a collection property left null gets a new collection of its type
		private IList List
		{
			get
			{
				var list = _property.ComputedValue as IList;
				if (list == null)
				{
					if (_property.PropertyType.IsAbstract || _property.PropertyType.IsInterface)
						throw new InvalidOperationException("The property " + _property.Name + " holds no collection.");
					_property.SetValue(Activator.CreateInstance(_property.PropertyType));
					list = (IList)_property.ComputedValue;
				}
				return list;
			}
		}

		// the model items of the live elements, reusing those made before
		private List<ModelItem> Items
		{
			get
			{
				var current = new List<ModelItem>();
				foreach (object value in List)
				{
					ModelItem item = _items.FirstOrDefault(i => Equals(i.GetCurrentValue(), value) && !current.Contains(i))
						?? new ModelItem(_property.Parent.Context, value, value == null ? typeof(object) : value.GetType()) { Source = _property };
					current.Add(item);
				}
				_items.Clear();
				_items.AddRange(current);
				return current;
			}
		}

		public int Count
		{
			get { return List.Count; }
		}

		public ModelItem this[int index]
		{
			get { return Items[index]; }
			set
			{
				RemoveAt(index);
				Insert(index, value);
			}
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public ModelItem Add(object value)
		{
			return Insert(Count, value);
		}

		public void Add(ModelItem item)
		{
			Insert(Count, item);
		}

		/// <summary>Inserts an item (or a value, which gets its model item) and returns its model item.</summary>
		public ModelItem Insert(int index, object value)
		{
			ModelItem item = value as ModelItem ?? new ModelItem(_property.Parent.Context, value, value.GetType());
			List.Insert(index, item.GetCurrentValue());
			item.Source = _property;
			_items.Add(item);
			_property.MarkSet();
			_property.Parent.OnItemsChanged(new[] { item }, new ModelItem[0]);
			return item;
		}

		public void Insert(int index, ModelItem item)
		{
			Insert(index, (object)item);
		}

		public bool Remove(ModelItem item)
		{
			int index = IndexOf(item);
			if (index < 0)
				return false;
			RemoveAt(index);
			return true;
		}

		public bool Remove(object value)
		{
			var item = value as ModelItem;
			return item != null ? Remove(item) : Remove(Items.FirstOrDefault(i => Equals(i.GetCurrentValue(), value)));
		}

		public void RemoveAt(int index)
		{
			ModelItem item = Items[index];
			List.RemoveAt(index);
			_items.Remove(item);
			item.Source = null;
			_property.Parent.OnItemsChanged(new ModelItem[0], new[] { item });
		}

		public void Clear()
		{
			List<ModelItem> removed = Items;
			List.Clear();
			_items.Clear();
			foreach (ModelItem item in removed)
				item.Source = null;
			_property.Parent.OnItemsChanged(new ModelItem[0], removed);
		}

		public int IndexOf(ModelItem item)
		{
			return Items.IndexOf(item);
		}

		public bool Contains(ModelItem item)
		{
			return IndexOf(item) >= 0;
		}

		public void CopyTo(ModelItem[] array, int arrayIndex)
		{
			Items.CopyTo(array, arrayIndex);
		}

		public IEnumerator<ModelItem> GetEnumerator()
		{
			return Items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
