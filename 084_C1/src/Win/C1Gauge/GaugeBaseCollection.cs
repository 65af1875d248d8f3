/*
 * Holds the GaugeBase items of one GaugeContainer, linking each gauge to the container on insert
 * and unlinking it on removal, replacement or clear. Hook-driven changes repaint the container
 * through Invalidate(true). AddRange repaints once for the batch, and Move repaints only the moved
 * gauge. On insert, a gauge with no Site may also be registered with the owner's IContainer under
 * a unique name.
 */
using System.Collections;

namespace C1.Win.C1Gauge
{
    public sealed class GaugeCollection : CollectionBase
    {
        internal GaugeCollection(GaugeContainer owner)
        {
            _Owner = owner;
        }

        internal GaugeContainer Owner
        {
            get
            {
                return _Owner;
            }
        }

        public GaugeBase this[int index]
        {
            get
            {
                return (GaugeBase)this.InnerList[index];
            }
            set
            {
                this.List[index] = value;
            }
        }

        /// <summary>
        /// Returns null when the name is null, empty or matches no gauge's Name.
        /// </summary>
        internal GaugeBase this[string name]
        {
            get
            {
                int index = IndexOfName(name);
                if (index >= 0)
                {
                    return (GaugeBase)this.InnerList[index];
                }
                return null;
            }
        }
        /// <summary>
        /// A linear scan comparing each gauge's ID with the argument; returns the first match or
        /// null.
        /// </summary>
        internal GaugeBase FindById(long ID)
        {
            GaugeBase item;

            foreach (GaugeBase tmpVar in this.InnerList)
            {
                item = tmpVar;
                if (item.ID == ID)
                    return item;
            }

            return null;
        }

        internal bool Contains(GaugeBase item)
        {
            return this.InnerList.Contains(item);
        }
        /// <summary>
        /// Ordinal, case-sensitive comparison with Name; a null or empty key returns false without
        /// scanning.
        /// </summary>
        internal bool ContainsName(string key)
        {
            if (!string.IsNullOrEmpty(key))
            {
                ArrayList list = this.InnerList;
                for (int i = 0; i < list.Count; i++)
                {
                    GaugeBase item = (GaugeBase)list[i];
                    if (string.Equals(key, item.Name))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        internal int IndexOf(GaugeBase item)
        {
            return this.InnerList.IndexOf(item);
        }
        /// <summary>
        /// Returns the first matching index, or -1; the string indexer depends on that -1 to return
        /// null.
        /// </summary>
        internal int IndexOfName(string key)
        {
            if (!string.IsNullOrEmpty(key))
            {
                ArrayList list = this.InnerList;
                for (int i = 0; i < list.Count; i++)
                {
                    GaugeBase item = (GaugeBase)list[i];
                    if (string.Equals(key, item.Name))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        public int Add(GaugeBase item)
        {
            return this.List.Add(item);
        }
        /// <summary>
        /// Uses the private attach, so each gauge is linked, and possibly registered with the
        /// IContainer, without a repaint. The container is invalidated once at the end. A gauge
        /// already in a container throws before it is appended, leaving earlier gauges added and
        /// skipping the repaint.
        /// </summary>
        internal void AddRange(GaugeBase[] items)
        {
            ArrayList innerList = this.InnerList;
            foreach (GaugeBase item in items)
            {
                OnValidate(item);
                OnInsertComplete(item);
                innerList.Add(item);
            }

            _Owner.Invalidate(true);
        }
        internal void Insert(int index, GaugeBase item)
        {
            this.List.Insert(index, item);
        }
        internal void Remove(GaugeBase item)
        {
            this.List.Remove(item);
        }
        /// <summary>
        /// Clones first because Clear empties InnerList. Clear unlinks every gauge and repaints
        /// once; each gauge is disposed only after it has left the list. An empty list does
        /// nothing.
        /// </summary>
        internal void DisposeAll()
        {
            if (Count > 0)
            {
                ArrayList oldList = (ArrayList)InnerList.Clone();
                Clear();
                for (int i = 0; i < oldList.Count; i++)
                {
                    ((GaugeBase)oldList[i]).Dispose();
                }
            }
        }

        /// <summary>
        /// Reorders without unlinking; only the moved gauge is invalidated, not the container.
        /// Example: with [A, B, C, D], Move(1, 3) removes B and inserts it at 3, giving [A, C, D,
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

                GaugeBase item = (GaugeBase)innerList[fromIndex];
                innerList.RemoveAt(fromIndex);
                innerList.Insert(toIndex, item);
                item.Invalidate(true);
            }
        }

        protected override void OnInsertComplete(int index, object value)
        {
            OnInsertComplete(value);
            _Owner.Invalidate(true);
        }
        protected override void OnRemoveComplete(int index, object value)
        {
            OnRemoveComplete(value);
            _Owner.Invalidate(true);
        }
        /// <summary>
        /// Unlinking the old gauge first lets a slot be set to the gauge it already holds, because
        /// GetContainer() is cleared before the check.
        /// </summary>
        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            OnRemoveComplete(oldValue);
            OnInsertComplete(newValue);
            _Owner.Invalidate(true);
        }

        /// <summary>
        /// Unlinks each gauge while InnerList still holds it; the repaint comes once from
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
            _Owner.Invalidate(true);
        }

        protected override void OnValidate(object value)
        {
            if (!(value is GaugeBase))
            {
                throw new System.ArgumentException("Item does not derive from 'C1GaugeBase'.");
            }
        }

        #region Internal

        private void OnRemoveComplete(object value)
        {
            ((GaugeBase)value).SetOwner(null);
        }
        /// <summary>
        /// A gauge can join one container at a time: a non-null GetContainer() throws before
        /// SetOwner runs.
        /// </summary>
        private void OnInsertComplete(object value)
        {
            GaugeBase item = (GaugeBase)value;
            if (item.GetContainer() != null)
            {
                throw new System.ApplicationException("The Gauge has already been added to some container.");
            }
            item.SetOwner(_Owner);

            // Only a gauge without a Site is registered, and only when the owner's
            // PaintEnabledValue() is false and ContainerAccessor() returns a container. The name
            // comes from GaugeHelper.CreateUniqueName, given that container and the gauge's
            // GetElementName().
            if ((item.Site == null) && (!_Owner.PaintEnabledValue()))
            {
                System.ComponentModel.IContainer cont = _Owner.ContainerAccessor();
                if (cont != null)
                {
                    cont.Add(item, GaugeHelper.CreateUniqueName(cont, item.GetElementName()));
                }
            }
        }
        #endregion

        #region Private

        private GaugeContainer _Owner;

        #endregion
    }
}
