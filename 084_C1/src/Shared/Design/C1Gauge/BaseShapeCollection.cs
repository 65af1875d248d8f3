/*
 * Keeps an ordered list of gauge shapes that one renderer owns and draws as a single drawable.
 * Every change made through the CollectionBase hooks sets or clears each shape's owner reference
 * and then calls NotifyChanged(true) on the renderer, which must also implement IGaugeElement for
 * those casts to succeed. A shape can have only one owner at a time, so adding one that already
 * has an owner throws. AddRange and MoveItem write to the inner list directly and skip the
 * per-item hooks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace C1.Shared.Design.C1Gauge
{
	public class BaseShapeCollection : System.Collections.CollectionBase, IGaugeDrawable
	{
		internal BaseShapeCollection(IGaugeRenderer renderer)
		{
			this.renderer = renderer;
		}

		void IGaugeDrawable.Draw(Graphics graphics, bool shadow)
		{
			// The shadow flag is not passed on; the renderer receives the whole collection.
			this.renderer.Render(graphics, this);
		}

		/// <summary>
		/// Always reports no visible shadow, whatever the shapes hold.
		/// </summary>
		bool IGaugeDrawable.IsShadowVisible()
		{
			return false;
		}

		public GaugeShape this[int index]
		{
			get
			{
				return (GaugeShape)InnerList[index];
			}
			set
			{
				List[index] = value;
			}
		}

		public GaugeShape this[string name]
		{
			get
			{
				// Names are matched ordinally and case-sensitively; a null, empty or unknown name
				// yields null rather than an exception.
				int index = this.IndexOfName(name);
				if (index >= 0)
				{
					return (GaugeShape)InnerList[index];
				}
				return null;
			}
		}

		public bool ContainsShape(GaugeShape shape)
		{
			return InnerList.Contains(shape);
		}

		public bool ContainsName(string name)
		{
			// Null and empty names never match, not even a shape whose name is empty; the scan
			// stops at the first hit.
			if (!string.IsNullOrEmpty(name))
			{
				System.Collections.ArrayList items = InnerList;
				for (int index = 0; index < items.Count; index++)
				{
					if (string.Equals(name, ((GaugeShape)items[index]).Name()))
					{
						return true;
					}
				}
			}
			return false;
		}

		public int IndexOfShape(GaugeShape shape)
		{
			return InnerList.IndexOf(shape);
		}

		public int IndexOfName(string name)
		{
			if (!string.IsNullOrEmpty(name))
			{
				System.Collections.ArrayList items = InnerList;
				// With duplicate names the lowest index wins, because the scan runs front to back.
				for (int index = 0; index < items.Count; index++)
				{
					if (string.Equals(name, ((GaugeShape)items[index]).Name()))
					{
						return index;
					}
				}
			}
			return -1;
		}

		public int AddShape(GaugeShape shape)
		{
			return List.Add(shape);
		}

		/// <summary>
		/// Adds without per-item hooks and activates the renderer once; a shape already owned
		/// throws before it is put in the list.
		/// </summary>
		public void AddRange(GaugeShape[] shapes)
		{
			System.Collections.ArrayList items = InnerList;
			foreach (GaugeShape shape in shapes)
			{
				// OnValidate is called here because adding to the inner list does not run the
				// CollectionBase hooks; if an item throws, the items before it stay attached and
				// in the list, and the renderer is not notified.
				OnValidate(shape);
				this.AttachItem(shape);
				items.Add(shape);
			}
			((IGaugeElement)this.renderer).NotifyChanged(true);
		}

		public void InsertShape(int index, GaugeShape shape)
		{
			List.Insert(index, shape);
		}

		public void RemoveShape(GaugeShape shape)
		{
			List.Remove(shape);
		}

		public void DetachAll()
		{
			if (Count > 0)
			{
				// The copy is taken first because Clear empties the inner list; Clear itself
				// detaches every shape and notifies the renderer once, and then each shape from
				// the copy releases its resources.
				System.Collections.ArrayList items = (System.Collections.ArrayList)InnerList.Clone();
				Clear();
				for (int index = 0; index < items.Count; ++index)
				{
					((GaugeShape)items[index]).ReleaseResources();
				}
			}
		}

		public void MoveItem(int fromIndex, int toIndex)
		{
			System.Collections.ArrayList items = InnerList;
			// fromIndex is always checked, but toIndex only when it differs, since an equal index
			// is already known to be valid and the call then does nothing.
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
				GaugeShape shape = (GaugeShape)items[fromIndex];
				// Example: [A, B, C] with MoveItem(0, 2) removes A to give [B, C], then inserts at
				// 2 for [B, C, A]; the list shrank by one, so any valid toIndex is still a valid
				// insert position.
				items.RemoveAt(fromIndex);
				items.Insert(toIndex, shape);
				// No hook runs and the renderer is not notified; the moved shape's Invalidate is
				// the only signal of the change.
				shape.Invalidate();
			}
		}

		protected override void OnInsertComplete(int index, object value)
		{
			// Runs after the shape is already in the list; if it throws because the shape has
			// another owner, CollectionBase removes the shape again before the exception reaches
			// the caller.
			this.AttachItem(value);
			((IGaugeElement)this.renderer).NotifyChanged(true);
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			this.DetachItem(value);
			((IGaugeElement)this.renderer).NotifyChanged(true);
		}

		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			// Detaching the old shape before attaching the new one lets a shape be set back into
			// its own slot; setting a shape that sits at another index of this list still throws,
			// because it keeps its owner.
			this.DetachItem(oldValue);
			this.AttachItem(newValue);
			((IGaugeElement)this.renderer).NotifyChanged(true);
		}

		protected override void OnClear()
		{
			// Runs before the list is emptied, so every shape still present loses its owner; the
			// renderer is notified once, in OnClearComplete.
			System.Collections.ArrayList items = InnerList;
			for (int index = 0; index < items.Count; ++index)
			{
				this.DetachItem(items[index]);
			}
		}

		protected override void OnClearComplete()
		{
			((IGaugeElement)this.renderer).NotifyChanged(true);
		}
		
		protected override void OnValidate(object value)
		{
			// CollectionBase calls this before each add, insert, set and remove, and AddRange
			// calls it for each item.
			if (!(value is GaugeShape))
			{
				throw new System.ArgumentException("Item does not derive from 'C1GaugeBaseShape'.");
			}
		}

		private void DetachItem(object value)
		{
			((GaugeShape)value).SetOwnerRef(null);
		}

		private void AttachItem(object value)
		{
			GaugeShape shape = (GaugeShape)value;
			// Any owner counts, this renderer included, so adding the same shape twice throws
			// ApplicationException.
			if (shape.GetOwnerRef() != null)
			{
				throw new System.ApplicationException("This C1GaugeBaseShape has already been added to another collection.");
			}
			shape.SetOwnerRef(this.renderer);
		}

		/// <summary>
		/// Serves as both the owner given to each shape and the target of change notifications.
		/// </summary>
		private IGaugeRenderer renderer;
	}
}
