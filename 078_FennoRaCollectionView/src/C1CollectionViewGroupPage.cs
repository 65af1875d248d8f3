/*
 * A root group for a paged view: it builds its groups from the current page, reading items by
 * index from the base root's view through a caching snapshot accessor instead of from the exposed
 * list.
 */
using System.Windows.Data;

namespace FennoRa.CollectionView
{
    internal class C1CollectionViewGroupPage : C1CollectionViewGroupRoot
    {
        private readonly C1CollectionViewGroupRoot _baseRoot;

        public C1CollectionViewGroupPage(C1CollectionViewGroupRoot baseRoot)
            : base(baseRoot.View)
        {
            _baseRoot = baseRoot;
        }


        private int BaseStartIndex
        {
            get
            {
                return 0;
            }
        }

        private int BaseCount
        {
            get
            {
                return View.Count;  // considers pagination
            }
        }

        protected override IIndexAccessor CreateBaseListAccessor()
        {
            return new GroupsSnapshotAccessor(_baseRoot, BaseStartIndex, BaseCount);
        }

    }    
}
