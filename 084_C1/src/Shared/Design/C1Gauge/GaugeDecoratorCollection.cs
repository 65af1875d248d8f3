/*
 * Keeps the GaugeElement2 decorators of one GaugeBase, setting each item's gauge when it joins and
 * clearing it when it leaves. Changes through List and Clear pass through the CollectionBase
 * hooks, which call Invalidate(true) on the owning gauge. AddRange and Move write to InnerList and
 * handle attachment and repainting themselves. Items can be found by index, by GetName() or by
 * GetElementId().
 */
using System.Collections;

namespace C1.Shared.Design.C1Gauge
{
    public sealed class GaugeDecoratorCollection : CollectionBase
    {
        internal GaugeDecoratorCollection(GaugeBase owner)
        {
            OwnerGauge = owner;
        }

        internal GaugeBase Owner
        {
            get
            {
                return OwnerGauge;
            }
        }

        /// <summary>
        /// The setter goes through List, so the new item is validated and the old one is detached
        /// through OnSetComplete.
        /// </summary>
        public GaugeElement2 this[int index]
        {
            get
            {
                return (GaugeElement2)this.InnerList[index];
            }
            set
            {
                this.List[index] = value;
            }
        }

        /// <summary>
        /// Returns null rather than throwing when the name is null, empty or unmatched.
        /// </summary>
        internal GaugeElement2 this[string name]
        {
            get
            {
                int index = IndexOfName(name);
                if (index >= 0)
                {
                    return (GaugeElement2)this.InnerList[index];
                }
                return null;
            }
        }
        /// <summary>
        /// A linear scan returning the first item whose GetElementId() equals the id, or null.
        /// </summary>
        internal GaugeElement2 FindById(long ID)
        {
            GaugeElement2 item;
            foreach (GaugeElement2 tmpVar in this.InnerList)
            {
                item = tmpVar;
                if (item.GetElementId() == ID)
                    return item;
            }

            return null;
        }

        internal bool Contains(GaugeElement2 item)
        {
            return this.InnerList.Contains(item);
        }
        /// <summary>
        /// Ordinal, case-sensitive comparison with GetName(); a null or empty key returns false
        /// without scanning.
        /// </summary>
        internal bool ContainsName(string key)
        {
            if (!string.IsNullOrEmpty(key))
            {
                ArrayList list = this.InnerList;
                for (int i = 0; i < list.Count; i++)
                {
                    GaugeElement2 item = (GaugeElement2)list[i];
                    if (string.Equals(key, item.GetName()))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        internal int IndexOf(GaugeElement2 item)
        {
            return this.InnerList.IndexOf(item);
        }
        /// <summary>
        /// Returns the index of the first matching name, so later duplicates are never found;
        /// returns -1 when nothing matches.
        /// </summary>
        internal int IndexOfName(string key)
        {
            if (!string.IsNullOrEmpty(key))
            {
                ArrayList list = this.InnerList;
                for (int i = 0; i < list.Count; i++)
                {
                    GaugeElement2 item = (GaugeElement2)list[i];
                    if (string.Equals(key, item.GetName()))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        public int Add(GaugeElement2 item)
        {
            return this.List.Add(item);
        }
        /// <summary>
        /// Calls the one-argument private OnInsertComplete, not the override, so each item is
        /// attached without a repaint, and the gauge is invalidated once after the loop. An item
        /// already used by a gauge throws before it is appended, leaving earlier items added and
        /// skipping the invalidation.
        /// </summary>
        internal void AddRange(GaugeElement2[] items)
        {
            ArrayList innerList = this.InnerList;
            foreach (GaugeElement2 item in items)
            {
                OnValidate(item);
                OnInsertComplete(item);
                innerList.Add(item);
            }

            OwnerGauge.Invalidate(true);
        }
        internal void Insert(int index, GaugeElement2 item)
        {
            this.List.Insert(index, item);
        }
        internal void Remove(GaugeElement2 item)
        {
            this.List.Remove(item);
        }
        /// <summary>
        /// Clones first because Clear empties InnerList. Clear detaches each decorator and
        /// invalidates the gauge once; then each former item gets OnDispose. An empty list does
        /// nothing.
        /// </summary>
        internal void ReinitializeAll()
        {
            if (Count > 0)
            {
                ArrayList oldList = (ArrayList)InnerList.Clone();
                Clear();
                for (int i = 0; i < oldList.Count; i++)
                {
                    ((GaugeElement2)oldList[i]).OnDispose();
                }
            }
        }

        /// <summary>
        /// Reorders without detaching or repainting the gauge; only the moved item's NotifyChanged
        /// runs. Example: with [A, B, C], Move(2, 0) removes C and inserts it at 0, giving [C, A,
        /// B].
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

                GaugeElement2 item = (GaugeElement2)innerList[fromIndex];
                innerList.RemoveAt(fromIndex);
                innerList.Insert(toIndex, item);
                item.NotifyChanged();
            }
        }

        protected override void OnInsertComplete(int index, object value)
        {
            OnInsertComplete(value);
            OwnerGauge.Invalidate(true);
        }
        protected override void OnRemoveComplete(int index, object value)
        {
            OnRemoveComplete(value);
            OwnerGauge.Invalidate(true);
        }
        /// <summary>
        /// Detaching before attaching lets a slot be set to the decorator it already holds, since
        /// its gauge is cleared before the check.
        /// </summary>
        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            OnRemoveComplete(oldValue);
            OnInsertComplete(newValue);
            OwnerGauge.Invalidate(true);
        }

        /// <summary>
        /// Detaches each decorator before CollectionBase clears InnerList; the repaint waits for
        /// OnClearComplete.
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
            OwnerGauge.Invalidate(true);
        }

        protected override void OnValidate(object value)
        {
            if (!(value is GaugeElement2))
            {
                throw new System.ArgumentException("Item does not derive from 'C1GaugeDecorator'.");
            }
        }

        #region Internal
        private void OnRemoveComplete(object value)
        {
            ((GaugeElement2)value).SetGauge(null);
        }
        /// <summary>
        /// A decorator may serve one gauge at a time: one whose GetOwnerGauge() is set throws and
        /// is left as it was.
        /// </summary>
        private void OnInsertComplete(object value)
        {
            GaugeElement2 item = (GaugeElement2)value;
            if (item.GetOwnerGauge() != null)
            {
                throw new System.ApplicationException("This C1GaugeDecorator is already used in some Gauge.");
            }
            item.SetGauge(OwnerGauge);
        }
        #endregion

        #region Private

        private GaugeBase OwnerGauge;

        #endregion
    }
}
