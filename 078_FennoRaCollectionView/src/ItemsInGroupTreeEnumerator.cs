/*
 * Walks a group tree depth-first and yields leaf items in tree order, creating a child enumerator
 * for each group it enters. In All mode it yields every item; in FirstInGroupItems mode each item
 * list yields at most its first item, so every non-empty bottom group contributes one item. While
 * a child enumerator is active, FillCurrentGroupIndexes reports the index of the entry taken at
 * each level, outermost first, which ties the current item to its path of groups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Data;

namespace FennoRa.CollectionView
{
    // use this class to determine the index of an item in the outer- most list if we know the index of inner-most items
    internal class ItemsInGroupTreeEnumerator : System.Collections.Generic.IEnumerator<object>
    {
        public enum EnumerationMode
        {
            All,
            FirstInGroupItems
        }

        private readonly IList _items;
        private readonly bool _itemsAreGroups;
        private readonly EnumerationMode _enumerationMode;

        private int _curChildIdx = -1;
        private ItemsInGroupTreeEnumerator _curChildGroupsEnumerator;

        private object _current;
        private EnumerationState _enumerationState = EnumerationState.NotStarted;




        public ItemsInGroupTreeEnumerator(IList items, bool itemsAreGroups, EnumerationMode enumerationMode)
        {
            _items = items;
            _itemsAreGroups = itemsAreGroups;
            _enumerationMode = enumerationMode;
        }
        #region IEnumerator<object> Members

        public object Current
        {
            get
            {
                return _current;
            }
        }

        /// <summary>
        /// On the first call for a group list, MoveToNextEnumerator finds the first non-empty child
        /// and also positions on its first item, so the call returns at once. Later calls advance
        /// the current child and move to the next child when that one is exhausted; for a plain
        /// item list the index moves over the items.
        /// </summary>
        public bool MoveNext()
        {
            if (_enumerationState == EnumerationState.NotStarted)
            {
                _enumerationState = EnumerationState.Started;
                if (_itemsAreGroups)
                {
                    MoveToNextEnumerator(); // move to the first enumerator
                    if (_curChildGroupsEnumerator == null)
                    {
                        _enumerationState = EnumerationState.Finished;
                        return false;
                    }
                    // we have reached the first leaf element
                    return true;
                }
            }

            if (_curChildGroupsEnumerator != null)
            {
                bool isMoved = _curChildGroupsEnumerator.MoveNext();
                if (isMoved)
                {
                    _current = _curChildGroupsEnumerator.Current;
                }
                else
                {

                    MoveToNextEnumerator();
                    if (_curChildGroupsEnumerator == null)
                    {
                        _enumerationState = EnumerationState.Finished;
                    }
                }

            }
            else
            {
                _curChildIdx++;
                // E.g. in FirstInGroupItems mode a list of 4 items gives maxIndex 1 and an empty
                // list gives 0.
                int maxIndex = (_enumerationMode == EnumerationMode.FirstInGroupItems) ? Math.Min(1, _items.Count) : _items.Count;

                if (_curChildIdx < maxIndex)
                {
                    _current = _items[_curChildIdx];
                }
                else
                {
                    _current = null;
                    _enumerationState = EnumerationState.Finished;
                }
            }

            // The state becomes Finished once items run out, so the call that runs out returns
            // false.
            return (_enumerationState == EnumerationState.Started);


        }

        public void Reset()
        {
            _curChildGroupsEnumerator = null;
            _curChildIdx = -1;
            _current = null;
            _enumerationState = EnumerationState.NotStarted;
        }

        #endregion

        /// <summary>
        /// Appends this level's child index, then recurses; an enumerator over plain items adds
        /// nothing, so for a bottom group the list ends with that group's index in its parent.
        /// </summary>
        internal void FillCurrentGroupIndexes(IList<int> indexList)
        {
            if (_curChildGroupsEnumerator != null)
            {
                indexList.Add(_curChildIdx);
                _curChildGroupsEnumerator.FillCurrentGroupIndexes(indexList);
            }
        }


        #region IDisposable Members

        void IDisposable.Dispose()
        {
            Reset();
        }

        #endregion

        /// <summary>
        /// Advances to the next child that yields an item, skipping groups with ItemCount 0 and
        /// children whose enumerator yields nothing; a non-group entry in a group list is wrapped
        /// as a one-item list. When none remains, the child enumerator and current item are
        /// cleared, which MoveNext reads as the end.
        /// </summary>
        private void MoveToNextEnumerator()
        {
            _curChildIdx++;
            while (_curChildIdx < _items.Count)
            {
                _curChildGroupsEnumerator = null;
                object childGroup = _items[_curChildIdx];
                CollectionViewGroup childCVG = childGroup as CollectionViewGroup;

                if (childCVG == null || childCVG.ItemCount > 0) // skip empty groups
                {
                    IList childList;
                    bool childItemsAreGroups;
                    if (childCVG != null)
                    {
                        childList = childCVG.Items;
                        childItemsAreGroups = !childCVG.IsBottomLevel;
                    }
                    else
                    {
                        childList = new object[] { childGroup };
                        childItemsAreGroups = false;
                    }

                    _curChildGroupsEnumerator = new ItemsInGroupTreeEnumerator(childList, childItemsAreGroups, _enumerationMode);
                    if (_curChildGroupsEnumerator.MoveNext())
                    {
                        _current = _curChildGroupsEnumerator.Current;
                        break;
                    }
                }

                _curChildIdx++;
            }

            if (_curChildIdx >= _items.Count) // all sub-items are enumerated - stop.
            {
                _curChildGroupsEnumerator = null;
                _current = null;
            }
        }
    }
}
