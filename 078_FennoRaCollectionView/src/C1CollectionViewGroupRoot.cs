/*
 * The top of the group tree: it owns the access info shared by all groups, builds the whole tree
 * from the base list, and wraps ProtectedItems in a collection whose change notifications can be
 * held back. BuildGroups resets state, creates one access info entry per group description,
 * creates its own child hash, then adds each base item with AddItem in initializing mode.
 * Notifications are suppressed throughout the build and released in a finally block even if a step
 * throws. The add-new helpers place an item directly at the end of the root.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Windows.Data;
using FennoRa.CollectionView;

namespace FennoRa.CollectionView
{
    internal class C1CollectionViewGroupRoot : C1CollectionViewGroupBase
    {
        private IList<GroupDataAccessInfo> _accessInfoList;                 // accessors to group property values.

        private readonly C1CollectionView _view;
        private bool _isBuilt;
         /// <summary>
         /// Read-only view of ProtectedItems whose notifications are held back during builds.
         /// </summary>
         private readonly SuppressableReadOnlyObservableCollection<object> _itemsROSuppressable;

        public C1CollectionViewGroupRoot(C1CollectionView view)
            : base(null)
        {
            _view = view;
            _itemsROSuppressable = new SuppressableReadOnlyObservableCollection<object>(ProtectedItems);
        }

        internal SuppressableReadOnlyObservableCollection<object> ItemsSuppressable
        {
            get
            {
                return _itemsROSuppressable;
            }
        }

        #region Access info
        internal override IList<GroupDataAccessInfo> AccessInfoList
        {
            get
            {
                return _accessInfoList;
            }
        }

        public bool IsBuilt
        {
            get
            {
                return _isBuilt;
            }
        }

        #endregion

        #region Build 

        /// <summary>
        /// Clears everything BuildGroups derives, so a later build starts from an empty tree; Clear
        /// is skipped on an empty list, so no reset notification is raised then.
        /// </summary>
        internal void Reset()
        {
            _isBuilt = false;
            _accessInfoList = null;
            ChildGroupsAccessInfo = null;
            GroupsHash = null;
            ProtectedItemCount = 0;

            if (ProtectedItems.Count > 0)
            {
                ProtectedItems.Clear();
            }
        }

        internal void BuildGroups()
        {
            SuppressUserNotifications();
            try
            {
                Reset();

                // Access info must exist before EnsureGroupsHash runs, because it reads the child
                // level's entry from this list.
                _accessInfoList = CreateAccessInfoList();

                EnsureGroupsHash();

                IIndexAccessor addList = CreateBaseListAccessor();

                int n = addList.Count;
                int index;
                for (int i = 0; i < n; i++)
                {
                    // During initializing, i as exposedListIdx plays no part in placement; each
                    // item goes at the end of its groups.
                    AddItem(addList.GetAt(i), true, out index, i);
                }
                _isBuilt = true;
            }
            finally
            {
                ResumeUserNotifications();
            }
        }

        /// <summary>
        /// Appends directly to the root's items and count, bypassing group names.
        /// </summary>
        internal void AddAddNewItem(object item)
        {
            ProtectedItemCount++;
            ProtectedItems.Add(item);
        }

        /// <summary>
        /// Removes item only when it is the root's last entry, where AddAddNewItem puts it;
        /// otherwise nothing changes.
        /// </summary>
        internal void RemoveAddNew(object item)
        {
            int last = ProtectedItems.Count;
            if (last > 0 && ProtectedItems[last - 1] == item)
            {
                ProtectedItemCount--;
                ProtectedItems.RemoveAt(last - 1);
            }
        }

        #endregion

        #region Access Info construction.

        /// <summary>
        /// Builds one entry per group description. An entry gets an accessor and a string comparer
        /// only for a PropertyGroupDescription, or a subclass that overrides neither NamesMatch nor
        /// GroupNameFromItem. Any other description gets null, so its names come from
        /// GroupNameFromItem and no child hash is made for that level.
        /// </summary>
        private IList<GroupDataAccessInfo> CreateAccessInfoList()
        {
            ObservableCollection<GroupDescription> descrs = View.GroupDescriptions;
            GroupDataAccessInfo[] res = new GroupDataAccessInfo[descrs.Count];

            Type u = typeof(PropertyGroupDescription);
            MethodInfo nameMatchesMi = u.GetMethod("NamesMatch", new Type[] { typeof(object), typeof(object) });
            MethodInfo nameFromItemMi = u.GetMethod("GroupNameFromItem", new Type[] { typeof(object), typeof(int), typeof(CultureInfo) });

            for (int i = 0; i < res.Length; i++)
            {
                GroupDescription gd = descrs[i];
                Type t = gd.GetType();
                bool isStandardGroupDescription = u.Equals(t) ||
                                        u.IsAssignableFrom(t) &&
                                        !HasOverriddenMethod(nameMatchesMi, t) &&
                                        !HasOverriddenMethod(nameFromItemMi, t);

                if (isStandardGroupDescription)
                {
                    PropertyGroupDescription pgd = (PropertyGroupDescription)gd;
                    string path = pgd.PropertyName;

                    var pathComplexity = MiscHelpers.GetBindingPathComplexity(path);

                    ValueAccessorBase v = null;

                    if (v == null)
                    {
                        v = new PropertyGroupDescriptorAccessor(pgd, i, View.Culture);
                    }

                    // The comparer is chosen from the description's StringComparison and later
                    // keys the parent groups' GroupHashtable.
                    res[i] = new GroupDataAccessInfo(v, ComparisonUtils.GetStringComparer(pgd.StringComparison));
                }
                else
                {
                    res[i] = null;
                }
            }

            return res;
        }

        #endregion

        #region Overridden properties

        protected override C1CollectionViewGroupRoot RootGroup
        {
            get
            {
                return this;
            }
        }

        protected override int Level
        {
            get
            {
                return -1;
            }
        }

        protected internal override C1CollectionViewGroupBase ParentGroup
        {
            get
            {
                return null;
            }
        }

        protected internal override C1CollectionView View
        {
            get
            {
                return _view;
            }
        }
        #endregion

        #region Utility methods

        /// <summary>
        /// Finds the most derived public method on overriddenClass with the same name and parameter
        /// types, and reports whether its declaring type differs from the base method's.
        /// </summary>
        private static bool HasOverriddenMethod(MethodInfo baseMi, Type overriddenClass)
        {
            ParameterInfo[] parameters = baseMi.GetParameters();
            Type[] data = new Type[parameters.Length];
            int j;
            for (j = 0; j < data.Length; j++)
            {
                data[j] = parameters[j].ParameterType;
            }
            MethodInfo overridden = overriddenClass.GetMethod(baseMi.Name, data);

            System.Diagnostics.Debug.Assert(baseMi.DeclaringType.Equals(overridden.DeclaringType) || overridden.DeclaringType.IsSubclassOf(baseMi.DeclaringType));

            return !baseMi.DeclaringType.Equals(overridden.DeclaringType);
        }
        #endregion

        /// <summary>
        /// Suppressions nest; notifications resume only after every Suppress call has been matched
        /// by ResumeUserNotifications.
        /// </summary>
        internal void SuppressUserNotifications()
        {
            ItemsSuppressable.SuppressNotifications();
        }
        internal void SuppressUserNotifications(bool singleNotificationMode)
        {
            ItemsSuppressable.SuppressNotifications(singleNotificationMode);
        }
        internal void ResumeUserNotifications()
        {
            ItemsSuppressable.ResumeNotifications();    
        }
    }
}
