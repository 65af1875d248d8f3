/*
 * Holds the Clipping items of one IGaugeElement and keeps each item's owner in step with
 * membership: inserting an item sets its owner to the collection's owner, and removing, replacing
 * or clearing sets it back to null. Changes made through CollectionBase.List reach the overridden
 * hooks, which also call NotifyChanged(true) on the owner. AddRange and Move write to InnerList
 * directly, so they do their own owner bookkeeping and notification.
 */
using System.Collections;

namespace C1.Shared.Design.C1Gauge
{
    public sealed class ClippingCollection : CollectionBase
    {
        internal ClippingCollection(IGaugeElement owner)
        {
            _Owner = owner;
        }

        internal bool Contains(Clipping item)
        {
            return this.InnerList.Contains(item);
        }
        internal int IndexOf(Clipping item)
        {
            return this.InnerList.IndexOf(item);
        }

        internal int Add(Clipping item)
        {
            return this.List.Add(item);
        }
        /// <summary>
        /// Validates and attaches each item before appending it, so an item that already has an
        /// owner throws before it enters the list. Earlier items in the array stay added and owned,
        /// and the exception skips the final NotifyChanged. On success, NotifyChanged runs once for
        /// the whole array rather than once per item.
        /// </summary>
        internal void AddRange(Clipping[] items)
        {
            ArrayList innerList = this.InnerList;
            foreach (Clipping item in items)
            {
                OnValidate(item);
                OnInsertComplete(item);
                innerList.Add(item);
            }

            _Owner.NotifyChanged(true);
        }
        internal void Insert(int index, Clipping item)
        {
            this.List.Insert(index, item);
        }
        internal void Remove(Clipping item)
        {
            this.List.Remove(item);
        }

        /// <summary>
        /// Reorders through InnerList, so no detach or attach happens and the owner is not
        /// notified; only the moved item is invalidated. Example: with [A, B, C], Move(0, 2)
        /// removes A to give [B, C], then inserts it at 2, giving [B, C, A]. Equal indexes change
        /// nothing.
        /// </summary>
        internal void Move(int fromIndex, int toIndex)
        {
            ArrayList innerList = this.InnerList;
            if (fromIndex < 0 || fromIndex >= innerList.Count)
            {
                throw new System.ArgumentOutOfRangeException("fromIndex");
            }
            if (fromIndex != toIndex)
            {
                if (toIndex < 0 || toIndex >= innerList.Count)
                {
                    throw new System.ArgumentOutOfRangeException("toIndex");
                }

                Clipping item = (Clipping)innerList[fromIndex];
                innerList.RemoveAt(fromIndex);
                innerList.Insert(toIndex, item);
                item.Invalidate();
            }
        }

        protected override void OnInsertComplete(int index, object value)
        {
            OnInsertComplete(value);
            _Owner.NotifyChanged(true);
        }
        protected override void OnRemoveComplete(int index, object value)
        {
            OnRemoveComplete(value);
            _Owner.NotifyChanged(true);
        }
        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            OnRemoveComplete(oldValue);
            OnInsertComplete(newValue);
            _Owner.NotifyChanged(true);
        }

        /// <summary>
        /// Runs before CollectionBase empties InnerList, so each item is still reachable and can be
        /// detached. The single owner notification follows in OnClearComplete.
        /// </summary>
        protected override void OnClear()
        {
            ArrayList list = this.InnerList;
            for (int i = 0; i < list.Count; i++)
            {
                OnRemoveComplete(list[i]);
            }
        }
        protected override void OnClearComplete()
        {
            _Owner.NotifyChanged(true);
        }

        protected override void OnValidate(object value)
        {
            if (!(value is Clipping))
            {
                throw new System.ArgumentException("Item does not derive from 'C1GaugeClipping'.");
            }
        }

        #region Internal

        private void OnRemoveComplete(object value)
        {
            ((Clipping)value).SetOwner(null);
        }
        /// <summary>
        /// Chosen over the two-argument override by its single parameter. It rejects an item that
        /// already has an owner, then claims the item, and it does not notify.
        /// </summary>
        private void OnInsertComplete(object value)
        {
            Clipping item = (Clipping)value;
            if (item.GetOwner() != null)
            {
                throw new System.ApplicationException("This C1GaugeClipping has already been added to another collection.");
            }
            item.SetOwner(_Owner);
        }
        #endregion

        #region Properties

        public Clipping this[int index]
        {
            get
            {
                return (Clipping)this.InnerList[index];
            }
            set
            {
                this.List[index] = value;
            }
        }

        #endregion

        private IGaugeElement _Owner = null;
    }
}
