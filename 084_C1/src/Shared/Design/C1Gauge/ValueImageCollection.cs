/*
 * Holds the value images of one gauge element, attaching each image to the owner and calling its
 * NotifyChanged(true) after every change made through the list hooks. GetSortedImages first
 * resolves, for every image, the image that is actually drawn. It then returns the images that
 * have a position, taken from a fixed Value or from a bound pointer, sorted by position and then
 * by list index. DetachAll clears the collection and resets the custom image of each former
 * member.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace C1.Shared.Design.C1Gauge
{
	public class ValueImageCollection : System.Collections.CollectionBase, System.Collections.Generic.IComparer<ValueImage>
	{
		internal ValueImageCollection(IGaugeElement owner)
		{
			this.owner = owner;
		}

		public ValueImage this[int index]
		{
			get
			{
				return (ValueImage)InnerList[index];
			}
			set
			{
				List[index] = value;
			}
		}

		internal ValueImage FindById(long id)
		{
			// Returns the first image with the matching Id, or null.
			System.Collections.ArrayList items = InnerList;
			for (int index = 0; index < items.Count; index++)
			{
				ValueImage image = (ValueImage)items[index];
				if (image.Id == id)
				{
					return image;
				}
			}
			return null;
		}

		public bool ContainsImage(ValueImage image)
		{
			return InnerList.Contains(image);
		}

		public int IndexOfImage(ValueImage image)
		{
			return InnerList.IndexOf(image);
		}

		public int AddImage(ValueImage image)
		{
			return List.Add(image);
		}

		public void AddRange(ValueImage[] images)
		{
			System.Collections.ArrayList items = InnerList;
			foreach (ValueImage image in images)
			{
				// OnValidate is called here because writing to the inner list skips the hooks; if
				// an item fails, the items before it stay added and the owner is not notified.
				OnValidate(image);
				this.AttachItem(image);
				items.Add(image);
			}
			this.owner.NotifyChanged(true);
		}

		public void InsertImage(int index, ValueImage image)
		{
			List.Insert(index, image);
		}

		public void RemoveImage(ValueImage image)
		{
			List.Remove(image);
		}

		public void DetachAll()
		{
			if (Count > 0)
			{
				// The images are copied before Clear, which detaches every image and notifies the
				// owner once; the copy is then used to reset each image's custom image.
				System.Collections.ArrayList items = (System.Collections.ArrayList)InnerList.Clone();
				Clear();
				for (int index = 0; index < items.Count; ++index)
				{
					((ValueImage)items[index]).ResetCustomImage();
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
				ValueImage image = (ValueImage)items[fromIndex];
				items.RemoveAt(fromIndex);
				items.Insert(toIndex, image);
				// The owner is not notified; only the moved image is invalidated.
				image.Invalidate();
			}
		}

		protected override void OnInsertComplete(int index, object value)
		{
			// An image that already has an owner throws here, and CollectionBase takes it back out
			// of the list.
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
			// Detach runs before attach, so an image can be set back into its own slot.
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
			if (!(value is ValueImage))
			{
				throw new System.ArgumentException("Item does not derive from 'C1GaugeValueImage'.");
			}
		}

		private void DetachItem(object value)
		{
			((ValueImage)value).Owner = null;
		}

		private void AttachItem(object value)
		{
			ValueImage image = (ValueImage)value;
			// Any existing owner blocks the add, so the same image cannot be added twice.
			if (image.Owner != null)
			{
				throw new System.ApplicationException("This C1GaugeValueImage has already been added to another collection.");
			}
			image.Owner = this.owner;
		}

		internal bool HasPendingValue()
		{
			System.Collections.ArrayList items = InnerList;
			for (int index = 0; index < items.Count; index++)
			{
				ValueImage image = (ValueImage)items[index];
				// An image is pending when it is bound to a pointer but has no fixed Value.
				if (image.PointerIndex >= 0 && double.IsNaN(image.Value))
				{
					return true;
				}
			}
			return false;
		}

		int System.Collections.Generic.IComparer<ValueImage>.Compare(ValueImage x, ValueImage y)
		{
			// Sorts by position, then by original index, so images at equal offsets keep their
			// list order.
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

		internal System.Collections.Generic.List<ValueImage> GetSortedImages(GaugeElement2 element)
		{
			// This one list is reused, so the result of a previous call is overwritten.
			this.sortedImages.Clear();
			GaugeBase gauge = element.GetOwnerGauge();
			System.Collections.ArrayList items = InnerList;
			for (int index = 0; index < items.Count; index++)
			{
				ValueImage image = (ValueImage)items[index];
				// A common image registered on the gauge under this image's common image name
				// takes precedence over the image's own Image; with no such entry, the image's own
				// Image is drawn. This runs for every image, even those later left out of the
				// sorted list.
				CommonImage2 commonImage = gauge.FindCommonImage(image.Image.GetCommonImageName());
				image.RenderImage = commonImage != null ? commonImage.GetGaugeImage() : image.Image;
				image.RenderOrder = index;
				if (!double.IsNaN(image.Value))
				{
					image.LayoutOffset = image.Value;
					this.sortedImages.Add(image);
				}
				else
				{
					if (image.PointerIndex >= 0)
					{
						// Example: an image with Value NaN and PointerIndex 1 takes the gauge's
						// value for pointer 1, say 30, as its offset; had that value been NaN, the
						// image would be skipped.
						image.LayoutOffset = gauge.GetPointerValue(image.PointerIndex, element.IsDecoratorView());
						if (!double.IsNaN(image.LayoutOffset))
						{
							this.sortedImages.Add(image);
						}
					}
				}
			}
			this.sortedImages.Sort(this);
			return this.sortedImages;
		}

		private System.Collections.Generic.List<ValueImage> sortedImages = new System.Collections.Generic.List<ValueImage>();
		private IGaugeElement owner;
	}
}
