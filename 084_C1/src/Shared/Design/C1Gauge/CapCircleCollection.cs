/*
 * Keeps an ordered list of CapCircle items for one Cap and ties each item's owner link to its
 * membership. Changes made through List pass through the CollectionBase hooks, which check the
 * type, set or clear the item's owner and invalidate the cap. AddRange and Move work on InnerList
 * and do those steps themselves. An item whose owner is already set cannot be added, so a circle
 * belongs to at most one cap at a time.
 */
using System;

namespace C1.Shared.Design.C1Gauge
{
    public class CapCircleCollection : System.Collections.CollectionBase
    {
        #region ** fields

        /// <summary>
        /// The cap that every registered item gets as owner and that is invalidated after each
        /// change.
        /// </summary>
        private Cap owner;

        #endregion

        #region ** ctor

        internal CapCircleCollection(Cap owner)
            : base()
        {
            this.owner = owner;
        }

        #endregion

        #region ** collection:

        // collection operations

        public CapCircle this[int index]
        {
            get
            {
                return (CapCircle)InnerList[index];
            }
            set
            {
                // automatically handles OnValidate(..)
                List[index] = value;
            }
        }

        public bool Contains(CapCircle item)
        {
            return InnerList.Contains(item);
        }

        public int IndexOf(CapCircle item)
        {
            return InnerList.IndexOf(item);
        }

        public int Add(CapCircle item)
        {
            return List.Add(item);
        }

        /// <summary>
        /// Bypasses the List hooks so the cap is invalidated once for the whole array rather than
        /// once per item. An item that already has an owner makes RegisterItem throw, and so does
        /// an item listed twice in the array. Items before it stay added and registered, and
        /// Invalidate is not reached.
        /// </summary>
        public void AddRange(CapCircle[] items)
        {
            System.Collections.ArrayList list = InnerList;

            foreach (CapCircle item in items)
            {
                OnValidate(item);

                RegisterItem(item);

                list.Add(item);
            }

            owner.Invalidate();
        }

        public void Insert(int index, CapCircle item)
        {
            // automatically handles OnValidate(..)
            List.Insert(index, item);
        }

        public void Remove(CapCircle item)
        {
            // automatically handles OnValidate(..)
            List.Remove(item);
        }

        /// <summary>
        /// Reorders without the hooks, so ownership is untouched. Example: [A, B, C] with Move(0,
        /// 2) removes A to give [B, C], then inserts at 2 to give [B, C, A]. When both indices are
        /// equal nothing happens and toIndex is not checked.
        /// </summary>
        public void Move(int fromIndex, int toIndex)
        {
            System.Collections.ArrayList list = InnerList;

            if (fromIndex < 0 || fromIndex >= list.Count)
            {
                throw new ArgumentOutOfRangeException("fromIndex");
            }

            if (fromIndex != toIndex)
            {
                if (toIndex < 0 || toIndex >= list.Count)
                {
                    throw new ArgumentOutOfRangeException("toIndex");
                }

                CapCircle item = (CapCircle)list[fromIndex];
                list.RemoveAt(fromIndex);

                list.Insert(toIndex, item);

                item.InvalidateOwner();
            }
        }

        #endregion

        #region ** hook methods

        protected override void OnInsertComplete(int index, object value)
        {
            RegisterItem(value);

            owner.Invalidate();
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            UnregisterItem(value);

            owner.Invalidate();
        }

        /// <summary>
        /// Unregistering before registering lets an item be assigned to the slot it already holds,
        /// because its owner is cleared before RegisterItem checks it.
        /// </summary>
        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            UnregisterItem(oldValue);
            RegisterItem(newValue);

            owner.Invalidate();
        }

        /// <summary>
        /// Runs before the list is emptied, so every item can still be read here and is released
        /// for use in another collection.
        /// </summary>
        protected override void OnClear()
        {
            System.Collections.ArrayList list = InnerList;

            int index = 0;

            while (index < list.Count)
            {
                UnregisterItem(list[index]);

                index++;
            }
        }

        protected override void OnClearComplete()
        {
            owner.Invalidate();
        }

        protected override void OnValidate(object value)
        {
            if (!(value is CapCircle))
            {
                throw new ArgumentException("Item does not derive from 'C1GaugeCapCircle'.");
            }
        }

        #endregion

        #region ** private methods

        private void UnregisterItem(object value)
        {
            // un-register:
            ((CapCircle)value).SetOwner(null);
        }

        private void RegisterItem(object value)
        {
            // register:
            CapCircle item = (CapCircle)value;

            // if an owner is set, the circle belongs to another cap! (not allowed)
            if (item.Owner() != null)
            {
                // Also thrown for an item already owned by this same cap.
                throw new ApplicationException("This C1GaugeCapCircle has already been added to another collection.");
            }

            item.SetOwner(owner);
        }

        #endregion
    }
}
