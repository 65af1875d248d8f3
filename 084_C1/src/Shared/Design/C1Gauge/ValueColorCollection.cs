/*
 * Holds the value colors of one gauge element, linking each color to the owner while it is a
 * member and calling the owner's NotifyChanged(true) after every change. Besides plain list
 * access, it finds colors by Id and builds on demand a sorted list of the colors that currently
 * have a position. A color gets its position from a fixed Value or, failing that, from the current
 * value of a bound pointer. The sorted list is one reused instance, ordered by position and then
 * by list index.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;

namespace C1.Shared.Design.C1Gauge
{
	public class ValueColorCollection : System.Collections.CollectionBase, System.Collections.Generic.IComparer<ValueColor>
	{
		internal ValueColorCollection(IGaugeElement owner)
		{
			this.owner = owner;
		}

		public ValueColor this[int index]
		{
			get
			{
				return (ValueColor)InnerList[index];
			}
			set
			{
				List[index] = value;
			}
		}

		internal ValueColor FindById(long id)
		{
			// Returns the first color with a matching Id, or null.
			System.Collections.ArrayList items = InnerList;
			for (int index = 0; index < items.Count; index++)
			{
				ValueColor color = (ValueColor)items[index];
				if (color.Id == id)
				{
					return color;
				}
			}
			return null;
		}

		public bool ContainsColor(ValueColor color)
		{
			return InnerList.Contains(color);
		}

		public int IndexOfColor(ValueColor color)
		{
			return InnerList.IndexOf(color);
		}

		public int AddColor(ValueColor color)
		{
			return List.Add(color);
		}

		public void AddRange(ValueColor[] colors)
		{
			// Items go straight into the inner list, so OnValidate and AttachItem are called here,
			// and the owner is notified once after the whole batch.
			System.Collections.ArrayList items = InnerList;
			foreach (ValueColor color in colors)
			{
				OnValidate(color);
				this.AttachItem(color);
				items.Add(color);
			}
			this.owner.NotifyChanged(true);
		}

		public void InsertColor(int index, ValueColor color)
		{
			List.Insert(index, color);
		}

		public void RemoveColor(ValueColor color)
		{
			List.Remove(color);
		}

		public void MoveItem(int fromIndex, int toIndex)
		{
			System.Collections.ArrayList items = InnerList;
			if (fromIndex < 0 || fromIndex >= items.Count)
			{
				throw new System.ArgumentOutOfRangeException("fromIndex");
			}
			if (fromIndex != toIndex)
			{
				if (toIndex < 0 || toIndex >= items.Count)
				{
					throw new System.ArgumentOutOfRangeException("toIndex");
				}
				ValueColor color = (ValueColor)items[fromIndex];
				items.RemoveAt(fromIndex);
				items.Insert(toIndex, color);
				// Reordering bypasses the hooks, so the owner is not notified; the moved color is
				// invalidated instead.
				color.Invalidate();
			}
		}

		protected override void OnInsertComplete(int index, object value)
		{
			// A color that already has an owner throws here, and CollectionBase removes it from
			// the list again.
			this.AttachItem(value);
			this.owner.NotifyChanged(true);
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			this.DetachItem(value);
			this.owner.NotifyChanged(true);
		}

		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			this.DetachItem(oldValue);
			this.AttachItem(newValue);
			this.owner.NotifyChanged(true);
		}

		protected override void OnClear()
		{
			System.Collections.ArrayList items = InnerList;
			for (int index = 0; index < items.Count; ++index)
			{
				this.DetachItem(items[index]);
			}
		}

		protected override void OnClearComplete()
		{
			this.owner.NotifyChanged(true);
		}

		protected override void OnValidate(object value)
		{
			if (!(value is ValueColor))
			{
				throw new System.ArgumentException("Item does not derive from 'C1GaugeValueColor'.");
			}
		}

		private void DetachItem(object value)
		{
			((ValueColor)value).Owner = null;
		}

		private void AttachItem(object value)
		{
			ValueColor color = (ValueColor)value;
			// Any existing owner, including this collection's owner, blocks the add.
			if (color.Owner != null)
			{
				throw new System.ApplicationException("This C1GaugeValueColor has already been added to another collection.");
			}
			color.Owner = this.owner;
		}

		internal bool HasPendingValue()
		{
			System.Collections.ArrayList items = InnerList;
			for (int index = 0; index < items.Count; index++)
			{
				ValueColor color = (ValueColor)items[index];
				// A color is pending when it is bound to a pointer (index 0 or more) but has no
				// fixed Value, so its position depends on a pointer value.
				if (color.PointerIndex >= 0 && double.IsNaN(color.Value))
				{
					return true;
				}
			}
			return false;
		}

		int System.Collections.Generic.IComparer<ValueColor>.Compare(ValueColor x, ValueColor y)
		{
			// Sorts by LayoutOffset, then by RenderOrder, so colors at the same position keep
			// their list order, which List.Sort alone does not guarantee; offsets are never NaN
			// here because GetSortedColors drops such colors, and RenderOrder holds small
			// non-negative indices, so the subtraction cannot overflow.
			if (x.LayoutOffset < y.LayoutOffset)
			{
				return -1;
			}
			if (x.LayoutOffset > y.LayoutOffset)
			{
				return 1;
			}
			return x.RenderOrder - y.RenderOrder;
		}

		internal System.Collections.Generic.List<ValueColor> GetSortedColors(GaugeElement2 element)
		{
			// The same list instance is cleared and returned on every call, so an earlier result
			// changes when this runs again.
			this.sortedColors.Clear();
			GaugeBase gauge = element.GetOwnerGauge();
			System.Collections.ArrayList items = InnerList;
			for (int index = 0; index < items.Count; index++)
			{
				ValueColor color = (ValueColor)items[index];
				// RenderOrder is stored for every color, whether or not it is kept.
				color.RenderOrder = index;
				if (!double.IsNaN(color.Value))
				{
					color.LayoutOffset = color.Value;
					this.sortedColors.Add(color);
				}
				else
				{
					// Example: a (Value 50), b (NaN, pointer 0 reading 20), c (NaN, pointer -1)
					// and d (Value 20) give offsets 50, 20, none and 20; c is dropped, and the
					// sort yields b (order 1), d (order 3), a (order 0).
					if (color.PointerIndex >= 0)
					{
						color.LayoutOffset = gauge.GetPointerValue(color.PointerIndex, element.IsDecoratorView());
						// If the pointer value is NaN, the color is left out.
						if (!double.IsNaN(color.LayoutOffset))
						{
							this.sortedColors.Add(color);
						}
					}
				}
			}
			this.sortedColors.Sort(this);
			return this.sortedColors;
		}

		private System.Collections.Generic.List<ValueColor> sortedColors = new System.Collections.Generic.List<ValueColor>();
		private IGaugeElement owner;
	}
}
