/*
 * A non-root group in the tree, holding its level, root and parent; these supply View and
 * AccessInfoList to the base class. Match and MatchName test an item or a name against this
 * group's Name using its level's GroupDescription.
 */
using System.Windows.Data;
using System.Collections.Generic;
using System.ComponentModel;

namespace FennoRa.CollectionView
{
    internal class C1CollectionViewGroupRegular : C1CollectionViewGroupBase
    {
        private readonly int _level;
        private readonly C1CollectionViewGroupRoot _rootGroup;
        private readonly C1CollectionViewGroupBase _parentGroup;



        // used to generate sub-groups
        public C1CollectionViewGroupRegular(object name, int level, C1CollectionViewGroupRoot rootGroup, C1CollectionViewGroupBase parentGroup)
            : base(name)
        {

            _level = level;
            _rootGroup = rootGroup;
            _parentGroup = parentGroup;
            #region Optimization code
            // Runs after the fields are assigned, because EnsureGroupsHash reads Level, View and
            // AccessInfoList through them.
            EnsureGroupsHash();
            #endregion Optimization code
        }

        private GroupDescription GroupDescription
        {
            get
            {
                return View.GroupDescriptions[Level];
            }
        }

        internal override IList<GroupDataAccessInfo> AccessInfoList
        {
            get
            {
                return RootGroup.AccessInfoList;
            }
        }

        protected override C1CollectionViewGroupRoot RootGroup
        {
            get
            {
                return _rootGroup;
            }
        }
        protected internal override C1CollectionViewGroupBase ParentGroup
        {
            get
            {
                return _parentGroup;
            }
        }
        protected override int Level
        {
            get
            {
                return _level;
            }
        }
        protected internal override C1CollectionView View
        {
            get
            {
                return RootGroup.View;
            }
        }

        #region Utility methods
        /// <summary>
        /// Reads the item's name at this group's own level, unlike the base class lookups, which
        /// read Level + 1 for children.
        /// </summary>
        internal bool Match(object item)
        {
            return MatchName(GroupNameFromItem(item, Level));
        }

        internal bool MatchName(object name)
        {
            return GroupDescription.NamesMatch(Name, name);
        }

        #endregion

    }

}
