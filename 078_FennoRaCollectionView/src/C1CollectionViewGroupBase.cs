/*
 * Maintains a tree of groups over the view's items: a non-bottom group's ProtectedItems holds
 * child groups, a bottom-level group's ProtectedItems holds the items themselves, and
 * ProtectedItemCount counts the leaf items below a group. AddItem walks down from a group by the
 * group name read at each level, creates any missing child groups and inserts the item. During an
 * initial build it appends; otherwise it places the item by comparing against the list returned by
 * CreateBaseListAccessor. RemoveItem, GetItemAt, GetItemIndex and the IndexOfItem methods convert
 * between a flat index and a tree position by summing the ProtectedItemCount of preceding sibling
 * groups. A name-keyed hash of child groups is consulted only while initializing; at other times
 * groups are found by a linear scan with MatchName.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows.Data;

using System.Windows.Markup;
using System.Windows;


namespace FennoRa.CollectionView
{
    internal abstract class C1CollectionViewGroupBase : CollectionViewGroup // using CollectionViewGroup base class mainly for DataGrid compatibility.
    {
        /// <summary>
        /// Stands in for a null group name so it can serve as a dictionary key, since Dictionary
        /// rejects null keys.
        /// </summary>
        private static readonly object _nullKey = new object();

        protected C1CollectionViewGroupBase(object name)
            : base(name)
        {

        }

        protected abstract C1CollectionViewGroupRoot RootGroup { get; }        

        /// <summary>
        /// Depth of this group: the root reports -1 and its children 0, so Level + 1 indexes
        /// GroupDescriptions and AccessInfoList for the names of this group's children.
        /// </summary>
        protected abstract int Level { get; }

        #region Child groups active record

        protected internal abstract C1CollectionViewGroupBase ParentGroup { get; }


        protected internal abstract C1CollectionView View { get; }

        /// <summary>
        /// Maps a group name to a child group, comparing keys with the child level's comparer
        /// through a wrapper; null names are stored under _nullKey via GetNonNullKey.
        /// </summary>
        protected class GroupHashtable : Dictionary<object, C1CollectionViewGroupRegular>
        {
            public GroupHashtable(IEqualityComparer comparer)
                : base(new ValueConversionUtils.ObjectEqualityComparerWrapper(comparer))
            {
            }
        }


        /// <summary>
        /// Stays null unless EnsureGroupsHash found access info for the child level, and
        /// UseGroupsHash tests exactly that.
        /// </summary>
        protected GroupHashtable GroupsHash  {get; set;}
        protected GroupDataAccessInfo ChildGroupsAccessInfo {get;set;}
        /// <summary>
        /// One entry per group description, indexed by level; an entry is null where the
        /// description isn't handled by a prebuilt accessor.
        /// </summary>
        internal abstract IList<GroupDataAccessInfo> AccessInfoList { get; }


       
        private bool UseGroupsHash
        {
            get
            {
                return GroupsHash != null;
            }
        }

        /// <summary>
        /// True when this group's children are items rather than groups. With one group
        /// description, Count - 1 is 0, so level-0 groups are bottom level and the root (-1) is
        /// not; with no descriptions the root itself is bottom level.
        /// </summary>
        public override bool IsBottomLevel
        {
            get
            {
                return Level == View.GroupDescriptions.Count - 1;
            }
        }

        #endregion

        #region Child groups access 

        /// <summary>
        /// Maps a flat index to a leaf item by skipping whole child groups. E.g. children holding 3
        /// and 4 items with index 5: the first is skipped (index becomes 2) and the call recurses
        /// into the second with 2.
        /// </summary>
        internal object GetItemAt(int index)
        {
            int count = ProtectedItemCount;
            if (index < 0 || index >= count)
            {
                throw new IndexOutOfRangeException();
            }

            if (IsBottomLevel)
            {
                return ProtectedItems[index];
            }
            else // group is not at the bottom level.
            {
                ObservableCollection<object> myItems = ProtectedItems;
                int c = myItems.Count;
                C1CollectionViewGroupBase group = null;
                for (int i = 0; i < c; i++)
                {
                    group = (C1CollectionViewGroupBase)myItems[i];
                    int itemCount = group.ProtectedItemCount;
                    if (itemCount > 0 && index < itemCount)
                    {
                        break;
                    }

                    index -= itemCount;
                }

                return group.GetItemAt(index);
            }
        }
        
        #endregion

        #region Manipulate Items

        /// <summary>
        /// Inserts item under the group path given by its group names and returns its flat index in
        /// index, or -1 when isInitializing. During initializing, items arrive in base-list order,
        /// so each goes at the end of its groups and counts are raised on the way down. Otherwise
        /// exposedListIdx, the item's position in the base list, places any new group and the item
        /// among existing ones, and counts are raised afterwards along the parent chain.
        /// </summary>
        protected internal void AddItem(object item, bool isInitializing, out int index, int exposedListIdx)
        {
            // locate group

            int level = -1;
            
            // Descends through existing groups, stopping at the bottom level or at the first level
            // that has no group with the item's name.
            C1CollectionViewGroupBase currentGroup = this;
            while (!currentGroup.IsBottomLevel)
            {
                object name = currentGroup.GroupNameFromItem(item, level + 1);
                C1CollectionViewGroupBase g = currentGroup.FindGroupByName(name, isInitializing);

                if (g == null)
                {
                    break;
                }

                // The initial build increments each group it passes through; the non-initializing
                // path instead walks up ParentGroup after insertion.
                if (isInitializing)
                {
                    currentGroup.ProtectedItemCount++;
                }

                currentGroup = g;
                level++;
            }

            // create groups if necessary

            if (!currentGroup.IsBottomLevel)
            {
                // Only the first new group needs a computed position; every group created below it
                // is new and empty, so those go at index 0.
                int groupIndex = isInitializing ? currentGroup.ProtectedItems.Count : 
                                            currentGroup.FindPreviousGroupIndex(exposedListIdx, level + 1) + 1;
                while (!currentGroup.IsBottomLevel)
                {
                    object name = currentGroup.GroupNameFromItem(item, level + 1);
                    C1CollectionViewGroupRegular g = new C1CollectionViewGroupRegular(name, level + 1, RootGroup, currentGroup); 
                    // The new group built its own hash in its constructor; here it is registered
                    // in the parent's hash so later items in the build find it.
                    if(isInitializing && currentGroup.UseGroupsHash)
                    {
                        currentGroup.AddGroupToHash(g);
                    }
                    if (isInitializing)
                    {
                        currentGroup.ProtectedItemCount++;
                    }

                    System.Diagnostics.Debug.Assert(groupIndex >= 0 && groupIndex <= currentGroup.ProtectedItems.Count);

                    currentGroup.ProtectedItems.Insert(groupIndex, g);
                    groupIndex = 0;

                    currentGroup = g;
                    level++;
                }
            }

            int newItemIndex = 0;
            if (isInitializing)
            {
                newItemIndex = currentGroup.ProtectedItems.Count;
                currentGroup.ProtectedItemCount++;
            }
            else // add to an existing group
            {
                // Raises counts from the leaf group up to the root, so GetItemIndex and the flat
                // lookups include the new item.
                for (C1CollectionViewGroupBase g = currentGroup; g != null; g = g.ParentGroup)
                {
                    g.ProtectedItemCount++;
                }

                if (currentGroup.ProtectedItems.Count > 0)
                {
                    newItemIndex = DetermineNewItemIndexInGroup(currentGroup, exposedListIdx);
                }
            }


            System.Diagnostics.Debug.Assert(newItemIndex >= 0 && newItemIndex <= currentGroup.ProtectedItems.Count);

            currentGroup.ProtectedItems.Insert(newItemIndex, item);

            // GetItemIndex only sums counts of siblings that precede the path, so the increments
            // just made to the path's own groups don't shift the result.
            index = isInitializing ? -1 : GetItemIndex(currentGroup, newItemIndex);
        }
        // find index of the first group that appears before the new item's linked groups
        // note: we need to traverse groups in the right order and determine enclosing groups
        // There is no easy link from the new item to existing enclosing groups yet.

        private int FindPreviousGroupIndex(int exposedListIdx, int level)
        {
            // Walks the tree in FirstInGroupItems mode, so each step yields the first item of one
            // bottom group while idx moves through the base list in step. When the base item at
            // idx is that first item, the group lies before the new item. The last such group
            // under this group supplies its ancestor's index at level, and -1 means the new group
            // goes first.
            IIndexAccessor baseItemAccessor = CreateBaseListAccessor();
            ItemsInGroupTreeEnumerator e = new ItemsInGroupTreeEnumerator(RootGroup.ProtectedItems, true, ItemsInGroupTreeEnumerator.EnumerationMode.FirstInGroupItems);

            List<int> groupIndexes = null;
            int groupCount = View.GroupDescriptions.Count;

            int idx = -1;
            bool isNotDone = true;
            while (isNotDone && e.MoveNext())
            {
                object item = e.Current;
                idx++;

                // Advances idx past base items that don't start a group until it reaches either
                // the new item's position or the current group's first item.
                while (true)
                {
                    // reached the 'exposedListIdx' which is the index of the new item.
                    if (idx == exposedListIdx)
                    {
                        isNotDone = false;
                        break;
                    }

                    // reached a group of interest:
                    if (baseItemAccessor.GetAt(idx) == item)
                    {
                        List<int> indexes = new List<int>(groupCount);
                        e.FillCurrentGroupIndexes(indexes);
                        // Only paths that pass through this group count, since the caller needs an
                        // index among this group's own children.
                        if (IsPathOfThisGroup(indexes))
                        {
                            groupIndexes = indexes;
                        }
                        break;
                    }
                    idx++;
                }
            }
            if (groupIndexes == null)
            {
                return -1;
            }
            return groupIndexes[level];
        }

        // true when the group indexes lie under this group at every ancestor level
        private bool IsPathOfThisGroup(List<int> groupIndexes)
        {
            // Compares, at each ancestor level, the enumerator's index with this chain's real
            // position in its parent. E.g. for a group at Level 1, indexes[1] must be its index in
            // its parent and indexes[0] the parent's index in the root.
            C1CollectionViewGroupBase child = this;
            for (C1CollectionViewGroupBase parent = ParentGroup; parent != null; parent = parent.ParentGroup)
            {
                if (groupIndexes[child.Level] != parent.ProtectedItems.IndexOf(child))
                {
                    return false;
                }
                child = parent;
            }
            return true;
        }

        /// <summary>
        /// Returns the slot after the last item of group that appears in the base list before
        /// exposedListIdx, or 0 when none does; it matches by reference and relies on the group's
        /// items being in base-list order. E.g. group [A, C], base list [A, B, C, X] with X at 3: A
        /// matches at 0 and C at 2, so the result is 2.
        /// </summary>
        private int DetermineNewItemIndexInGroup(C1CollectionViewGroupBase group, int exposedListIdx)
        {
            IIndexAccessor baseItemAccessor = CreateBaseListAccessor();
            IList<object> items = group.ProtectedItems;
            if (items.Count == 0)
            {
                return 0;
            }

            int idx = -1;
            int resIdx = -1;

            bool isNotDone = true;
            for (int i = 0; isNotDone && i < items.Count; i++)
            {
                object item = items[i];
                idx++;

               while (true)
                {
                    // if we passed the item already - return resIdx.
                    if (idx == exposedListIdx)
                    {
                        isNotDone = false;
                        break;
                    }

                    // if it is the item we want to have it - set resIdx.
                    if (baseItemAccessor.GetAt(idx) == item)
                    {
                        resIdx = i;
                        break;
                    }

                    idx++;
                }
            }
            return resIdx + 1 /* item goes after the last found one*/;
        }

        /// <summary>
        /// Removes item from the leaf group holding it and returns its former flat index, or -1 if
        /// the item is absent. Each level adds the counts of preceding sibling groups to the
        /// child's result, drops a child group that became empty, and decrements its own count only
        /// when the item was found.
        /// </summary>
        protected internal int RemoveItem(object item)
        {
            int index = -1;

            if (IsBottomLevel)
            {
                index = ProtectedItems.IndexOf(item);
                if (index >= 0)
                {
                    ProtectedItems.RemoveAt(index);
                }
            }
            else
            {
                int preceedingItemCount = 0;
                ObservableCollection<object> myItems = ProtectedItems;

                int c = myItems.Count;
                for (int i = 0; i < c; i++)
                {
                    C1CollectionViewGroupRegular g = (C1CollectionViewGroupRegular)myItems[i];
                    // get the index of the item in this group or -1 if it is not there
                    index = g.RemoveItem(item);
                    if (index >= 0)
                    {
                        index += preceedingItemCount;
                        // Checked after the child's own decrement, so a group that has just lost
                        // its last item is taken out.
                        if (g.ProtectedItemCount == 0)
                        {
                            ProtectedItems.RemoveAt(i);
                        }
                        break;
                    }
                    preceedingItemCount += g.ProtectedItemCount;
                }
                
            }
            if (index >= 0)
            {
                ProtectedItemCount--;
            }

            return index;
        }

        #endregion

        #region Virtual methods

        /// <summary>
        /// Base list that AddItem and its helpers compare against, read by index; the paged root
        /// overrides it.
        /// </summary>
        protected virtual IIndexAccessor CreateBaseListAccessor()
        {
            return new ListAccessor(View.ExposedList);  
        }

        #endregion

        #region Overriden utility methods

        /// <summary>
        /// Creates a child-level hash only for non-bottom groups whose child level has access info,
        /// so levels without access info always use the linear search.
        /// </summary>
        protected void EnsureGroupsHash()
        {
            if (!IsBottomLevel)
            {
                ChildGroupsAccessInfo = AccessInfoList[Level + 1];
                if (ChildGroupsAccessInfo != null)
                {
                    GroupsHash = new GroupHashtable(ChildGroupsAccessInfo.EqualityComparer);
                }
            }
        }

        
        /// <summary>
        /// Uses the prebuilt accessor when the level has one; otherwise asks the level's
        /// GroupDescription, passing the view's culture.
        /// </summary>
        protected object GroupNameFromItem(object item, int level)
        {
            GroupDataAccessInfo gdai = AccessInfoList[level];
            if (gdai != null)
            {
                return gdai.ValueAccessor.ReadValue(item);
            }
            else
            {
                return View.GroupDescriptions[level].GroupNameFromItem(item, level, View.Culture);
            }
        }

        internal static object GetNonNullKey(object key)
        {
            return (key == null) ? _nullKey : key;
        }
        #endregion

        /// <summary>
        /// Converts a position in a leaf group into a flat index by adding, at each ancestor, the
        /// counts of the siblings that precede the path. E.g. a leaf that is the root's second
        /// child, whose first sibling holds 5 items, with indexInGroup 1 gives 6.
        /// </summary>
        private static int GetItemIndex(C1CollectionViewGroupBase leafGroup, int indexInGroup)
        {
            int resIndexInGroup = 0;

            C1CollectionViewGroupBase currentChildGroup = leafGroup;
            for (C1CollectionViewGroupBase parentGroup = leafGroup.ParentGroup; parentGroup != null; parentGroup = parentGroup.ParentGroup)
            {
                foreach (C1CollectionViewGroupBase g in parentGroup.ProtectedItems)
                {
                    if (g == currentChildGroup)
                    {
                        break;
                    }
                    resIndexInGroup += g.ProtectedItemCount;
                }
                currentChildGroup = parentGroup;
            }

            return resIndexInGroup + indexInGroup;
        }
        
        #region Overriden utility methods

        private C1CollectionViewGroupRegular FindGroupForItem(object item, bool isInitializing)
        {
            return FindGroupByName(GroupNameFromItem(item, Level + 1), isInitializing);
        }

        /// <summary>
        /// The hash is consulted only during an initial build; at other times a linear scan with
        /// the level's NamesMatch is used.
        /// </summary>
        private C1CollectionViewGroupRegular FindGroupByName(object name, bool isInitializing)
        {
            if (isInitializing && UseGroupsHash)
            {
                return FindGroupByNameUsingHash(name);
            }
            else
            {
                return FindGroupByNameUsingExhaustion(name);
            }
        }

        private void AddGroupToHash(C1CollectionViewGroupRegular group)
        {
            GroupsHash.Add(GetNonNullKey(group.Name), group);
        }

        private C1CollectionViewGroupRegular FindGroupForItemUsingHash(object item)
        {
            return FindGroupByNameUsingHash(GroupNameFromItem(item, Level + 1));
        }

        private C1CollectionViewGroupRegular FindGroupByNameUsingHash(object name)
        {
            C1CollectionViewGroupRegular res;
            if (!GroupsHash.TryGetValue(GetNonNullKey(name), out res))
            {
                return null;
            }
            return res;
        } 

        private C1CollectionViewGroupRegular FindGroupForItemUsingExhaustion(object item)
        {
            return FindGroupByNameUsingExhaustion(GroupNameFromItem(item, Level + 1));
        }

        private C1CollectionViewGroupRegular FindGroupByNameUsingExhaustion(object name)
        {
            foreach (C1CollectionViewGroupRegular g in ProtectedItems)
            {
                if (g.MatchName(name))
                {
                    return g;
                }
            }

            return null;
        }
        #endregion

        internal int IndexOfItem(object item, bool canOptimize)
        {
            if (canOptimize)
            {
                return IndexOfItemOptimized(item);
            }
            else
            {
                return IndexOfItemEquilityCompareOnly(item);
            }
        }

        /// <summary>
        /// Returns the flat index of item, or -1. A bottom-level group searches with
        /// View.ActualComparer when one is set, so it relies on its items being sorted by that
        /// comparer. Upper levels search only child groups whose name matches the item, except
        /// groups with fewer than 5 items, which are searched regardless of name.
        /// </summary>
        internal int IndexOfItemOptimized(object item)
        {
            if (IsBottomLevel)
            {
                IComparer<object> comparer = View.ActualComparer;
                if (comparer != null)
                {
                    int index = C1CollectionView.FindInSortedList(ProtectedItems, item, comparer);
                    if (index >= 0)
                        return index;
                    else
                        return -1;
                }
                else
                {
                    return ProtectedItems.IndexOf(item);
                }
            }
            else
            {
                int index = -1;
                int precedingItemCount = 0;
                foreach (C1CollectionViewGroupRegular group in ProtectedItems)
                {

                    if (group.ProtectedItemCount < 5 || group.Match(item))
                    {
                        index = group.IndexOfItemOptimized(item);
                    }

                    if (index >= 0)
                    {
                        return precedingItemCount + index;
                    }
                    precedingItemCount += group.ProtectedItemCount;
                }
                return -1;
            }

        }

        /// <summary>
        /// Uses the same traversal as IndexOfItemOptimized but searches every child group with
        /// IndexOf, so it doesn't depend on sort order or group names.
        /// </summary>
        internal int IndexOfItemEquilityCompareOnly(object item)
        {
            if (IsBottomLevel)
            {
                return ProtectedItems.IndexOf(item);
            }
            else
            {
                int index = -1;
                int precedingItemCount = 0;
                foreach (C1CollectionViewGroupRegular group in ProtectedItems)
                {
                    index = group.IndexOfItemEquilityCompareOnly(item);
                    if (index >= 0)
                    {
                        return precedingItemCount + index;
                    }
                    precedingItemCount += group.ProtectedItemCount;
                }
                return -1;
            }

        }
    }
}
