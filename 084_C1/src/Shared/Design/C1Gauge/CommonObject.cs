/*
 * Provides a base list of GaugeElement3 items tied to one IGaugeElement owner, plus typed
 * subclasses for borders, fillings, fonts, gradients, images, shadows, shapes, ValueColorMap and
 * ImageMap items. The base class keeps each item's Owner in step with membership through the
 * CollectionBase hooks. It calls NotifyChanged(true) on the owner after each change made through
 * List or Clear. Each subclass narrows OnValidate to its own type, adds typed members and a string
 * indexer built on the base name lookup, and fills InnerList directly in AddRange with a single
 * notification. Two subclasses also look items up by id.
 */
using System.Collections;

namespace C1.Shared.Design.C1Gauge
{
    public class CommonItemCollection : CollectionBase
    {
        /// <summary>
        /// The element that every attached item points to and that is notified after each change;
        /// only the constructor sets it.
        /// </summary>
        private IGaugeElement _Owner;

        #region Constructor

        internal CommonItemCollection(IGaugeElement owner) :
            base()
        {
            _Owner = owner;
        }

        #endregion

        #region Methods
        /// <summary>
        /// Uses string.Equals, an ordinal, case-sensitive comparison, against each item's Name(). A
        /// null or empty key returns false without scanning the list.
        /// </summary>
        internal bool ContainsName(string key)
        {
            if (!string.IsNullOrEmpty(key))
            {
                ArrayList list = InnerList;
                for (int i = 0; i < list.Count; i++)
                {
                    if (string.Equals(key, ((GaugeElement3)list[i]).Name()))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Returns the index of the first item whose Name() equals the key, so when names repeat,
        /// the later items cannot be reached by name. Null, empty or unmatched keys give -1, which
        /// the subclasses' string indexers turn into null.
        /// </summary>
        internal int IndexOfName(string key)
        {
            if (!string.IsNullOrEmpty(key))
            {
                ArrayList list = InnerList;
                for (int i = 0; i < list.Count; i++)
                {
                    if (string.Equals(key, ((GaugeElement3)list[i]).Name()))
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Appends names in list order and skips items whose Name() is empty, so the destination
        /// can receive fewer entries than Count. Duplicate names are added each time they occur,
        /// and the destination is not cleared first.
        /// </summary>
        internal void CopyNamesTo(IList destList)
        {
            ArrayList list = InnerList;
            for (int i = 0; i < list.Count; i++)
            {
                GaugeElement3 ci = (GaugeElement3)list[i];
                if (ci.Name().Length > 0)
                {
                    destList.Add(ci.Name());
                }
            }
        }

        /// <summary>
        /// Takes a shallow copy first because Clear empties InnerList. Clear detaches every item
        /// and notifies the owner once; only after that does each former item release its
        /// resources. On an empty list nothing runs and the owner is not notified.
        /// </summary>
        internal void ReinitializeAll()
        {
            if (Count > 0)
            {
                ArrayList oldList = (ArrayList)InnerList.Clone();
                Clear();
                for (int i = 0; i < oldList.Count; i++)
                {
                    ((GaugeElement3)oldList[i]).ReleaseResources();
                }
            }
        }

        /// <summary>
        /// Reorders through InnerList, so ownership is untouched and the owner gets no
        /// NotifyChanged call; the moved item's own NotifyChanged is called instead. Example: with
        /// [A, B, C, D], Move(3, 1) removes D and reinserts it at 1, giving [A, D, B, C]. The
        /// toIndex check is skipped when both indexes are equal, since nothing moves.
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

                GaugeElement3 item = (GaugeElement3)innerList[fromIndex];
                innerList.RemoveAt(fromIndex);
                innerList.Insert(toIndex, item);
                item.NotifyChanged();
            }
        }
        #endregion

        #region CollectionBase
        /// <summary>
        /// CollectionBase calls this after List.Add or List.Insert has already placed the item in
        /// InnerList. If AttachItem throws because the item has another owner, CollectionBase
        /// removes the item again before passing the exception on.
        /// </summary>
        protected override void OnInsertComplete(int index, object value)
        {
            AttachItem(value);
            _Owner.NotifyChanged(true);
        }
        protected override void OnRemoveComplete(int index, object value)
        {
            DetachItem(value);
            _Owner.NotifyChanged(true);
        }
        /// <summary>
        /// Runs after the slot already holds the new value. Detaching the old item before attaching
        /// the new one lets a slot be set to the item it already holds: its Owner is cleared first,
        /// so the ownership check passes.
        /// </summary>
        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            DetachItem(oldValue);
            AttachItem(newValue);
            _Owner.NotifyChanged(true);
        }
        /// <summary>
        /// Detaches every item while InnerList still holds them. Notification is left to
        /// OnClearComplete, so one clear costs one NotifyChanged, however many items there were.
        /// </summary>
        protected override void OnClear()
        {
            ArrayList list = InnerList;
            for (int i = 0; i < list.Count; i++)
            {
                DetachItem(list[i]);
            }
        }
        protected override void OnClearComplete()
        {
            _Owner.NotifyChanged(true);
        }
        #endregion

        #region Internal
        /// <summary>
        /// Lets the subclasses' AddRange methods notify the same owner that the hooks notify.
        /// </summary>
        internal IGaugeElement Owner
        {
            get
            {
                return _Owner;
            }
        }
        /// <summary>
        /// Casts without a type check, so the value must be a GaugeElement3. It clears the item's
        /// Owner whatever that owner was.
        /// </summary>
        internal void DetachItem(object value)
        {
            ((GaugeElement3)value).Owner(null);
        }
        /// <summary>
        /// An item may belong to only one collection at a time: one whose Owner() is already set
        /// throws ApplicationException and keeps its current owner.
        /// </summary>
        internal void AttachItem(object value)
        {
            GaugeElement3 item = (GaugeElement3)value;
            if (item.Owner() != null)
            {
                throw new System.ApplicationException("This CommonItem has already been added to another collection.");
            }
            item.Owner(_Owner);
        }
        #endregion
    }

    /// <summary>
    /// Limits the list to CommonBorder2 items through OnValidate and adds typed access by index and
    /// by name, on top of the base class's ownership rules.
    /// </summary>
    public sealed class CommonBorderCollection : CommonItemCollection
    {
        #region Constructor

        internal CommonBorderCollection(IGaugeElement owner) :
            base(owner)
        {
        }
        #endregion

        #region Methods

        internal bool Contains(CommonBorder2 item)
        {
            return this.InnerList.Contains(item);
        }
        internal int IndexOf(CommonBorder2 item)
        {
            return this.InnerList.IndexOf(item);
        }

        /// <summary>
        /// Goes through List, so OnValidate and the base insert hook validate, attach and notify;
        /// returns the index the item landed at.
        /// </summary>
        internal int Add(CommonBorder2 item)
        {
            return this.List.Add(item);
        }
        /// <summary>
        /// Bypasses the CollectionBase hooks so that NotifyChanged runs once for the whole batch. If an
        /// item throws partway, the earlier items stay added; an item that fails the owner check
        /// is not added.
        /// </summary>
        internal void AddRange(CommonBorder2[] items)
        {
            ArrayList innerList = this.InnerList;
            foreach (CommonBorder2 item in items)
            {
                OnValidate(item);
                base.AttachItem(item);
                innerList.Add(item);
            }

            Owner.NotifyChanged(true);
        }
        /// <summary>
        /// Goes through List, which accepts indexes from 0 to Count; later items shift up by one.
        /// </summary>
        internal void Insert(int index, CommonBorder2 item)
        {
            this.List.Insert(index, item);
        }
        /// <summary>
        /// Going through List makes the removed item lose its owner and notifies the owner once.
        /// </summary>
        internal void Remove(CommonBorder2 item)
        {
            this.List.Remove(item);
        }
        #endregion

        #region CollectionBase

        /// <summary>
        /// List.Add, Insert and the setter call this before changing the list, so a wrong type
        /// throws with the list unchanged. AddRange calls it explicitly because it bypasses List.
        /// </summary>
        protected override void OnValidate(object value)
        {
            if (!(value is CommonBorder2))
            {
                throw new System.ArgumentException("The type of the given value is not 'CommonBorder'.");
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// The getter reads InnerList directly; the setter goes through List, so the new item is
        /// validated and the old one is swapped out through OnSetComplete.
        /// </summary>
        public CommonBorder2 this[int index]
        {
            get
            {
                return (CommonBorder2)InnerList[index];
            }
            set
            {
                List[index] = value;
            }
        }
        /// <summary>
        /// A read-only lookup that returns null for a null, empty or unmatched name instead of
        /// throwing.
        /// </summary>
        public CommonBorder2 this[string key]
        {
            get
            {
                int index = IndexOfName(key);
                if (index >= 0)
                {
                    return (CommonBorder2)InnerList[index];
                }
                return null;
            }
        }
        #endregion
    }

    /// <summary>
    /// Same shape as the border list, but restricted to CommonFilling2 items.
    /// </summary>
    public sealed class CommonFillingCollection : CommonItemCollection
    {
        #region Constructor

        internal CommonFillingCollection(IGaugeElement owner) :
            base(owner)
        {
        }
        #endregion

        #region Methods

        internal bool Contains(CommonFilling2 item)
        {
            return this.InnerList.Contains(item);
        }
        internal int IndexOf(CommonFilling2 item)
        {
            return this.InnerList.IndexOf(item);
        }

        internal int Add(CommonFilling2 item)
        {
            return this.List.Add(item);
        }
        /// <summary>
        /// Items are validated and attached in array order, each before it is appended. An
        /// exception at item k leaves items 0 to k-1 added and owned, and NotifyChanged is not
        /// reached.
        /// </summary>
        internal void AddRange(CommonFilling2[] items)
        {
            ArrayList innerList = this.InnerList;
            foreach (CommonFilling2 item in items)
            {
                OnValidate(item);
                base.AttachItem(item);
                innerList.Add(item);
            }

            Owner.NotifyChanged(true);
        }
        internal void Insert(int index, CommonFilling2 item)
        {
            this.List.Insert(index, item);
        }
        internal void Remove(CommonFilling2 item)
        {
            this.List.Remove(item);
        }
        #endregion

        #region CollectionBase

        /// <summary>
        /// A null value fails the is test, so null items are rejected here with ArgumentException.
        /// </summary>
        protected override void OnValidate(object value)
        {
            if (!(value is CommonFilling2))
            {
                throw new System.ArgumentException("The type of the given value is not 'CommonFilling'.");
            }
        }
        #endregion

        #region Properties

        public CommonFilling2 this[int index]
        {
            get
            {
                return (CommonFilling2)InnerList[index];
            }
            set
            {
                List[index] = value;
            }
        }
        /// <summary>
        /// Returns the first CommonFilling2 whose Name() matches, or null.
        /// </summary>
        public CommonFilling2 this[string key]
        {
            get
            {
                int index = IndexOfName(key);
                if (index >= 0)
                {
                    return (CommonFilling2)InnerList[index];
                }
                return null;
            }
        }

        #endregion
    }

    /// <summary>
    /// Same shape as the border list, but restricted to CommonFont2 items.
    /// </summary>
    public sealed class CommonFontCollection : CommonItemCollection
    {
        #region Constructor

        internal CommonFontCollection(IGaugeElement owner) :
            base(owner)
        {
        }
        #endregion

        #region Methods

        internal bool Contains(CommonFont2 item)
        {
            return this.InnerList.Contains(item);
        }
        internal int IndexOf(CommonFont2 item)
        {
            return this.InnerList.IndexOf(item);
        }

        /// <summary>
        /// The returned value is the new position: with three items present, the added font gets
        /// index 3.
        /// </summary>
        internal int Add(CommonFont2 item)
        {
            return this.List.Add(item);
        }
        /// <summary>
        /// Uses the same batch pattern: it validates, attaches and appends each item, then
        /// activates the owner once.
        /// </summary>
        internal void AddRange(CommonFont2[] items)
        {
            ArrayList innerList = this.InnerList;
            foreach (CommonFont2 item in items)
            {
                OnValidate(item);
                base.AttachItem(item);
                innerList.Add(item);
            }

            Owner.NotifyChanged(true);
        }
        internal void Insert(int index, CommonFont2 item)
        {
            this.List.Insert(index, item);
        }
        internal void Remove(CommonFont2 item)
        {
            this.List.Remove(item);
        }
        #endregion

        #region CollectionBase

        /// <summary>
        /// Rejects anything that is not a CommonFont2, including null, before List changes
        /// anything.
        /// </summary>
        protected override void OnValidate(object value)
        {
            if (!(value is CommonFont2))
            {
                throw new System.ArgumentException("The type of the given value is not 'CommonFont'.");
            }
        }
        #endregion

        #region Properties

        public CommonFont2 this[int index]
        {
            get
            {
                return (CommonFont2)InnerList[index];
            }
            set
            {
                List[index] = value;
            }
        }
        /// <summary>
        /// Returns null when no font has the given name, so callers must check the result.
        /// </summary>
        public CommonFont2 this[string key]
        {
            get
            {
                int index = IndexOfName(key);
                if (index >= 0)
                {
                    return (CommonFont2)InnerList[index];
                }
                return null;
            }
        }
        #endregion
    }

    /// <summary>
    /// Same shape as the border list, but restricted to CommonGradient2 items.
    /// </summary>
    public sealed class CommonGradientCollection : CommonItemCollection
    {
        #region Constructor

        internal CommonGradientCollection(IGaugeElement owner) :
            base(owner)
        {
        }
        #endregion

        #region Methods

        internal bool Contains(CommonGradient2 item)
        {
            return this.InnerList.Contains(item);
        }
        internal int IndexOf(CommonGradient2 item)
        {
            return this.InnerList.IndexOf(item);
        }

        internal int Add(CommonGradient2 item)
        {
            return this.List.Add(item);
        }
        /// <summary>
        /// Uses the same batch pattern; an item that is already owned throws before it is
        /// added.
        /// </summary>
        internal void AddRange(CommonGradient2[] items)
        {
            ArrayList innerList = this.InnerList;
            foreach (CommonGradient2 item in items)
            {
                OnValidate(item);
                base.AttachItem(item);
                innerList.Add(item);
            }

            Owner.NotifyChanged(true);
        }
        internal void Insert(int index, CommonGradient2 item)
        {
            this.List.Insert(index, item);
        }
        internal void Remove(CommonGradient2 item)
        {
            this.List.Remove(item);
        }
        #endregion

        #region CollectionBase

        /// <summary>
        /// Runs first in List.Add, Insert and the indexer setter, and explicitly in AddRange.
        /// </summary>
        protected override void OnValidate(object value)
        {
            if (!(value is CommonGradient2))
            {
                throw new System.ArgumentException("The type of the given value is not 'CommonGradient'.");
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// An index outside 0 to Count-1 throws ArgumentOutOfRangeException from the underlying
        /// list, for both get and set.
        /// </summary>
        public CommonGradient2 this[int index]
        {
            get
            {
                return (CommonGradient2)InnerList[index];
            }
            set
            {
                List[index] = value;
            }
        }
        public CommonGradient2 this[string key]
        {
            get
            {
                int index = IndexOfName(key);
                if (index >= 0)
                {
                    return (CommonGradient2)InnerList[index];
                }
                return null;
            }
        }
        #endregion
    }

    /// <summary>
    /// Same shape as the border list, but restricted to CommonImage2 items.
    /// </summary>
    public sealed class CommonImageCollection : CommonItemCollection
    {
        #region Constructor

        internal CommonImageCollection(IGaugeElement owner) :
            base(owner)
        {
        }
        #endregion

        #region Methods

        internal bool Contains(CommonImage2 item)
        {
            return this.InnerList.Contains(item);
        }
        internal int IndexOf(CommonImage2 item)
        {
            return this.InnerList.IndexOf(item);
        }

        internal int Add(CommonImage2 item)
        {
            return this.List.Add(item);
        }
        /// <summary>
        /// Uses the same batch pattern, with one NotifyChanged call for the whole array.
        /// </summary>
        internal void AddRange(CommonImage2[] items)
        {
            ArrayList innerList = this.InnerList;
            foreach (CommonImage2 item in items)
            {
                OnValidate(item);
                base.AttachItem(item);
                innerList.Add(item);
            }

            Owner.NotifyChanged(true);
        }
        internal void Insert(int index, CommonImage2 item)
        {
            this.List.Insert(index, item);
        }
        internal void Remove(CommonImage2 item)
        {
            this.List.Remove(item);
        }
        #endregion

        #region CollectionBase

        /// <summary>
        /// Rejects anything that is not a CommonImage2; the base AttachItem then casts to
        /// GaugeElement3, so the item must be one of those too.
        /// </summary>
        protected override void OnValidate(object value)
        {
            if (!(value is CommonImage2))
            {
                throw new System.ArgumentException("The type of the given value is not 'CommonImage'.");
            }
        }
        #endregion

        #region Properties

        public CommonImage2 this[int index]
        {
            get
            {
                return (CommonImage2)InnerList[index];
            }
            set
            {
                List[index] = value;
            }
        }
        /// <summary>
        /// Name lookup delegates to the base IndexOfName, so the key comparison is ordinal and
        /// case-sensitive.
        /// </summary>
        public CommonImage2 this[string key]
        {
            get
            {
                int index = IndexOfName(key);
                if (index >= 0)
                {
                    return (CommonImage2)InnerList[index];
                }
                return null;
            }
        }
        #endregion
    }

    /// <summary>
    /// Same shape as the border list, but restricted to CommonShadow2 items.
    /// </summary>
    public sealed class CommonShadowCollection : CommonItemCollection
    {
        #region Constructor

        internal CommonShadowCollection(IGaugeElement owner) :
            base(owner)
        {
        }
        #endregion

        #region Methods

        internal bool Contains(CommonShadow2 item)
        {
            return this.InnerList.Contains(item);
        }
        internal int IndexOf(CommonShadow2 item)
        {
            return this.InnerList.IndexOf(item);
        }

        internal int Add(CommonShadow2 item)
        {
            return this.List.Add(item);
        }
        /// <summary>
        /// An empty array appends nothing but still calls NotifyChanged once.
        /// </summary>
        internal void AddRange(CommonShadow2[] items)
        {
            ArrayList innerList = this.InnerList;
            foreach (CommonShadow2 item in items)
            {
                OnValidate(item);
                base.AttachItem(item);
                innerList.Add(item);
            }

            Owner.NotifyChanged(true);
        }
        internal void Insert(int index, CommonShadow2 item)
        {
            this.List.Insert(index, item);
        }
        internal void Remove(CommonShadow2 item)
        {
            this.List.Remove(item);
        }
        #endregion

        #region CollectionBase

        /// <summary>
        /// Rejects anything that is not a CommonShadow2, with the list left unchanged.
        /// </summary>
        protected override void OnValidate(object value)
        {
            if (!(value is CommonShadow2))
            {
                throw new System.ArgumentException("The type of the given value is not 'CommonShadow'.");
            }
        }
        #endregion

        #region Properties

        public CommonShadow2 this[int index]
        {
            get
            {
                return (CommonShadow2)InnerList[index];
            }
            set
            {
                List[index] = value;
            }
        }
        /// <summary>
        /// Returns null for a null or empty key without scanning.
        /// </summary>
        public CommonShadow2 this[string key]
        {
            get
            {
                int index = IndexOfName(key);
                if (index >= 0)
                {
                    return (CommonShadow2)InnerList[index];
                }
                return null;
            }
        }
        #endregion
    }

    /// <summary>
    /// Same shape as the border list, but restricted to CommonShape2 items.
    /// </summary>
    public sealed class CommonShapeCollection : CommonItemCollection
    {
        #region Constructor

        internal CommonShapeCollection(IGaugeElement owner) :
            base(owner)
        {
        }
        #endregion

        #region Methods

        internal bool Contains(CommonShape2 item)
        {
            return this.InnerList.Contains(item);
        }
        internal int IndexOf(CommonShape2 item)
        {
            return this.InnerList.IndexOf(item);
        }

        internal int Add(CommonShape2 item)
        {
            return this.List.Add(item);
        }
        /// <summary>
        /// An array holding the same item twice throws at the second copy, because the first copy's
        /// attach has already set its owner.
        /// </summary>
        internal void AddRange(CommonShape2[] items)
        {
            ArrayList innerList = this.InnerList;
            foreach (CommonShape2 item in items)
            {
                OnValidate(item);
                base.AttachItem(item);
                innerList.Add(item);
            }

            Owner.NotifyChanged(true);
        }
        internal void Insert(int index, CommonShape2 item)
        {
            this.List.Insert(index, item);
        }
        internal void Remove(CommonShape2 item)
        {
            this.List.Remove(item);
        }
        #endregion

        #region CollectionBase

        /// <summary>
        /// Rejects anything that is not a CommonShape2 before List changes anything.
        /// </summary>
        protected override void OnValidate(object value)
        {
            if (!(value is CommonShape2))
            {
                throw new System.ArgumentException("The type of the given value is not 'CommonShape'.");
            }
        }
        #endregion

        #region Properties

        public CommonShape2 this[int index]
        {
            get
            {
                return (CommonShape2)InnerList[index];
            }
            set
            {
                List[index] = value;
            }
        }
        public CommonShape2 this[string key]
        {
            get
            {
                int index = IndexOfName(key);
                if (index >= 0)
                {
                    return (CommonShape2)InnerList[index];
                }
                return null;
            }
        }
        #endregion
    }

    /// <summary>
    /// Holds ValueColorMap items under the same ownership rules, with an extra lookup by MapId().
    /// </summary>
    public sealed class CommonColorMapCollection : CommonItemCollection
    {
        #region Constructor

        internal CommonColorMapCollection(IGaugeElement owner) :
            base(owner)
        {
        }
        #endregion

        #region Methods

        internal bool Contains(ValueColorMap item)
        {
            return this.InnerList.Contains(item);
        }
        internal int IndexOf(ValueColorMap item)
        {
            return this.InnerList.IndexOf(item);
        }

        internal int Add(ValueColorMap item)
        {
            return this.List.Add(item);
        }
        /// <summary>
        /// Same batch pattern: validate, attach, append each item, then notify once, with no
        /// notification if any item throws.
        /// </summary>
        internal void AddRange(ValueColorMap[] items)
        {
            ArrayList innerList = this.InnerList;
            foreach (ValueColorMap item in items)
            {
                OnValidate(item);
                base.AttachItem(item);
                innerList.Add(item);
            }

            Owner.NotifyChanged(true);
        }
        internal void Insert(int index, ValueColorMap item)
        {
            this.List.Insert(index, item);
        }
        internal void Remove(ValueColorMap item)
        {
            this.List.Remove(item);
        }
        #endregion

        #region CollectionBase

        /// <summary>
        /// The exception message names CommonColorMap, but the check is for ValueColorMap.
        /// </summary>
        protected override void OnValidate(object value)
        {
            if (!(value is ValueColorMap))
            {
                throw new System.ArgumentException("The type of the given value is not 'CommonColorMap'.");
            }
        }

        #endregion

        #region Properties

        public ValueColorMap this[int index]
        {
            get
            {
                return (ValueColorMap)InnerList[index];
            }
            set
            {
                List[index] = value;
            }
        }
        /// <summary>
        /// Returns the first map with a matching Name(), or null.
        /// </summary>
        public ValueColorMap this[string key]
        {
            get
            {
                int index = IndexOfName(key);
                if (index >= 0)
                {
                    return (ValueColorMap)InnerList[index];
                }
                return null;
            }
        }

        /// <summary>
        /// A linear scan comparing MapId() with the id. It returns the first match in list order,
        /// or null when none matches, including on an empty list.
        /// </summary>
        internal ValueColorMap FindById(long id)
        {
            foreach (ValueColorMap item in this.InnerList)
            {
                if (item.MapId() == id)
                {
                    return item;
                }
            }
            return null;
        }

        #endregion
    }

    /// <summary>
    /// Holds ImageMap items under the same ownership rules, with an extra lookup by GetId().
    /// </summary>
    public sealed class CommonImageMapCollection : CommonItemCollection
    {
        #region Constructor

        internal CommonImageMapCollection(IGaugeElement owner) :
            base(owner)
        {
        }
        #endregion

        #region Methods

        internal bool Contains(ImageMap item)
        {
            return this.InnerList.Contains(item);
        }
        internal int IndexOf(ImageMap item)
        {
            return this.InnerList.IndexOf(item);
        }

        internal int Add(ImageMap item)
        {
            return this.List.Add(item);
        }
        /// <summary>
        /// Same batch pattern as the other subclasses; an already-owned ImageMap throws before it
        /// is appended.
        /// </summary>
        internal void AddRange(ImageMap[] items)
        {
            ArrayList innerList = this.InnerList;
            foreach (ImageMap item in items)
            {
                OnValidate(item);
                base.AttachItem(item);
                innerList.Add(item);
            }

            Owner.NotifyChanged(true);
        }
        internal void Insert(int index, ImageMap item)
        {
            this.List.Insert(index, item);
        }
        internal void Remove(ImageMap item)
        {
            this.List.Remove(item);
        }
        #endregion

        #region CollectionBase

        /// <summary>
        /// The exception message names CommonImageMap, but the check is for ImageMap.
        /// </summary>
        protected override void OnValidate(object value)
        {
            if (!(value is ImageMap))
            {
                throw new System.ArgumentException("The type of the given value is not 'CommonImageMap'.");
            }
        }

        #endregion

        #region Properties

        public ImageMap this[int index]
        {
            get
            {
                return (ImageMap)InnerList[index];
            }
            set
            {
                List[index] = value;
            }
        }
        public ImageMap this[string key]
        {
            get
            {
                int index = IndexOfName(key);
                if (index >= 0)
                {
                    return (ImageMap)InnerList[index];
                }
                return null;
            }
        }

        /// <summary>
        /// Compares GetId() with the id in list order and returns the first match, or null if none
        /// matches.
        /// </summary>
        internal ImageMap FindById(long id)
        {
            foreach (ImageMap item in this.InnerList)
            {
                if (item.GetId() == id)
                {
                    return item;
                }
            }
            return null;
        }

        #endregion
    }
}
