/*
 * Holds the ordered pointers of one gauge and keeps each pointer's gauge link in step with its
 * membership. Add, insert, set, remove and clear go through the CollectionBase hooks, which attach
 * or detach the pointer and then call OnPointersChanged(false) on the gauge. AddRange instead
 * attaches directly and reports once. A pointer already linked to any gauge cannot be added.
 * Lookups run as linear scans by reference, name or Id, and MoveItem reorders without notifying
 * the gauge.
 */
using System;
using System.Collections.Generic;

namespace C1.Shared.Design.C1Gauge
{
	public class PointerCollection : System.Collections.CollectionBase
	{
		internal PointerCollection(GaugeBase gauge)
		{
			this.gauge = gauge;
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal GaugeBase GetGauge()
		{
			return this.gauge;
		}

		public GaugePointer this[int index]
		{
			get
			{
				return (GaugePointer)InnerList[index];
			}
			set
			{
				List[index] = value;
			}
		}

		public GaugePointer this[string name]
		{
			get
			{
				// Names are matched ordinally and case-sensitively; null, empty or unknown names
				// return null.
				int index = this.IndexOfName(name);
				if (index >= 0)
				{
					return (GaugePointer)InnerList[index];
				}
				return null;
			}
		}

		internal GaugePointer FindById(long id)
		{
			// Linear scan that returns the first pointer whose Id matches, or null when none does.
			System.Collections.ArrayList items = InnerList;
			for (int index = 0; index < items.Count; index++)
			{
				GaugePointer pointer = (GaugePointer)items[index];
				if (pointer.Id() == id)
				{
					return pointer;
				}
			}
			return null;
		}

		public bool ContainsPointer(GaugePointer pointer)
		{
			return InnerList.Contains(pointer);
		}

		public bool ContainsName(string name)
		{
			// An empty name never matches, so a pointer whose name is empty cannot be found by
			// name.
			if (!string.IsNullOrEmpty(name))
			{
				System.Collections.ArrayList items = InnerList;
				for (int index = 0; index < items.Count; index++)
				{
					if (string.Equals(name, ((GaugePointer)items[index]).Name()))
					{
						return true;
					}
				}
			}
			return false;
		}

		public int IndexOfPointer(GaugePointer pointer)
		{
			return InnerList.IndexOf(pointer);
		}

		public int IndexOfName(string name)
		{
			if (!string.IsNullOrEmpty(name))
			{
				System.Collections.ArrayList items = InnerList;
				// Duplicate names resolve to the lowest index.
				for (int index = 0; index < items.Count; index++)
				{
					if (string.Equals(name, ((GaugePointer)items[index]).Name()))
					{
						return index;
					}
				}
			}
			return -1;
		}

		public int AddPointer(GaugePointer pointer)
		{
			return List.Add(pointer);
		}

		/// <summary>
		/// Fills the inner list directly so the gauge is notified once with true instead of once
		/// per item; a pointer already in a gauge throws before it is added to the list.
		/// </summary>
		public void AddRange(GaugePointer[] pointers)
		{
			System.Collections.ArrayList items = InnerList;
			foreach (GaugePointer pointer in pointers)
			{
				OnValidate(pointer);
				this.AttachItem(pointer);
				items.Add(pointer);
			}
			this.gauge.OnPointersChanged(true);
		}

		public void InsertPointer(int index, GaugePointer pointer)
		{
			List.Insert(index, pointer);
		}

		public void RemovePointer(GaugePointer pointer)
		{
			List.Remove(pointer);
		}

		public void DetachAll()
		{
			if (Count > 0)
			{
				// Clear empties the inner list, so the pointers are copied first; Clear detaches
				// each pointer and notifies the gauge once, after which each pointer from the copy
				// releases its image.
				System.Collections.ArrayList items = (System.Collections.ArrayList)InnerList.Clone();
				Clear();
				for (int index = 0; index < items.Count; ++index)
				{
					((GaugePointer)items[index]).ReleaseImage();
				}
			}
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
				// Example: [P0, P1, P2] with MoveItem(2, 0) gives [P2, P0, P1]; the gauge is not
				// notified, and only the moved pointer is invalidated.
				GaugePointer pointer = (GaugePointer)items[fromIndex];
				items.RemoveAt(fromIndex);
				items.Insert(toIndex, pointer);
				pointer.Invalidate();
			}
		}

		protected override void OnInsertComplete(int index, object value)
		{
			// If the pointer already has a gauge, this throws and CollectionBase takes the pointer
			// back out of the list.
			this.AttachItem(value);
			this.gauge.OnPointersChanged(false);
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			this.DetachItem(value);
			this.gauge.OnPointersChanged(false);
		}

		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			// Detach runs before attach, so assigning a pointer back to its own slot succeeds.
			this.DetachItem(oldValue);
			this.AttachItem(newValue);
			this.gauge.OnPointersChanged(false);
		}

		protected override void OnClear()
		{
			// Runs while the list is still full and detaches each pointer before it is removed.
			System.Collections.ArrayList items = InnerList;
			for (int index = 0; index < items.Count; ++index)
			{
				this.DetachItem(items[index]);
			}
		}

		protected override void OnClearComplete()
		{
			this.gauge.OnPointersChanged(false);
		}
		
		protected override void OnValidate(object value)
		{
			if (!(value is GaugePointer))
			{
				throw new System.ArgumentException("Item does not derive from 'C1GaugePointer'.");
			}
		}

		private void DetachItem(object value)
		{
			((GaugePointer)value).SetGauge(null);
		}

		private void AttachItem(object value)
		{
			GaugePointer pointer = (GaugePointer)value;
			// Any gauge counts, this one included, so a pointer cannot appear twice in the
			// collection.
			if (pointer.GetGauge() != null)
			{
				throw new System.ApplicationException("This C1GaugePointer is already used in some Gauge.");
			}
			pointer.SetGauge(this.gauge);
		}

		private GaugeBase gauge;
	}
}
