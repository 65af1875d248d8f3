/*
 * Describes one page of an ordered query: the order keys, the zero-based page index, the page size
 * and whether the total count should be fetched. A descriptor applies itself to a remote query or
 * to an in-memory sequence. Descriptors never change; With and NextPage derive new ones that share
 * the same order list. Equality covers index, size and order, which is what ClientQuery relies on
 * when it compares paging.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using C1.LiveLinq;

namespace C1.Data.ClientDb
{
    /// <summary>
    /// Describes the ordering and the page to fetch from a query.
    /// </summary>
    /// <typeparam name="T">Entity type.</typeparam>
    internal class PageDescriptor<T> : IEquatable<PageDescriptor<T>>
    {
        public ReadOnlyCollection<IRemoteQueryOrderKey<T>> Order { get; private set; }
        public int PageIndex { get; private set; }
        public int PageSize { get; private set; }
        public bool UpdateTotalCount { get; private set; }

        /// <summary>
        /// Zero-based index of the page's last item: PageIndex 2 with PageSize 10 gives 3 * 10 - 1
        /// = 29.
        /// </summary>
        public int LastItemIndex
        {
            get { return (PageIndex + 1) * PageSize - 1; }
        }

        /// <summary>
        /// Uses the same fields as Equals; UpdateTotalCount is left out of both, so descriptors
        /// that differ only in that flag are equal.
        /// </summary>
        public override int GetHashCode()
        {
            return PageIndex ^ PageSize ^ Sequence.GetSequenceHashCode(Order);
        }

        public bool Equals(PageDescriptor<T> other)
        {
            if (object.ReferenceEquals(this, other))
                return true;
            return other != null &&
                PageIndex == other.PageIndex &&
                PageSize == other.PageSize &&
                Order.SequenceEqual(other.Order);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as PageDescriptor<T>);
        }

        /// <summary>
        /// RemoteQuery.Page builds the remote page from the order keys, and the total-count flag is
        /// then copied onto the returned query.
        /// </summary>
        public IRemoteQuery<T> Apply(IRemoteQuery<T> query)
        {
            query = RemoteQuery.Page(query, Order, PageIndex, PageSize);
            query.IncludeTotalCount = UpdateTotalCount;
            return query;
        }

        private PageDescriptor(ReadOnlyCollection<IRemoteQueryOrderKey<T>> order, int pageIndex, int pageSize, bool updateTotalCount)
        {
            Order = order;
            PageIndex = pageIndex;
            PageSize = pageSize;
            UpdateTotalCount = updateTotalCount;
        }

        /// <summary>
        /// A null order is rejected by ArgNotNull; otherwise it is copied into a read-only list.
        /// </summary>
        public PageDescriptor(IEnumerable<IRemoteQueryOrderKey<T>> order, int pageIndex, int pageSize, bool updateTotalCount = false)
            : this(Argument.ArgNotNull(order, "order").ToList().AsReadOnly(), pageIndex, pageSize, updateTotalCount)
        {
        }

        /// <summary>
        /// A page of one item at index 0 that carries only the order; other pages are derived from
        /// it with With.
        /// </summary>
        public static PageDescriptor<T> Stub(IEnumerable<IRemoteQueryOrderKey<T>> order)
        {
            return new PageDescriptor<T>(order, 0, 1, false);
        }

        public static PageDescriptor<T> PrepareBaseDescriptor(IEnumerable<IRemoteQueryOrderKey<T>> order)
        {
            return Stub(RemoteQuery.PrepareOrderKeys(order));
        }

        /// <summary>
        /// Null arguments keep the current values; the order list is shared with the new
        /// descriptor, not copied.
        /// </summary>
        public PageDescriptor<T> With(int? pageIndex = null, int? pageSize = null, bool? updateTotalCount = null)
        {
            return new PageDescriptor<T>(
                Order,
                pageIndex ?? PageIndex,
                pageSize ?? PageSize,
                updateTotalCount ?? UpdateTotalCount
            );
        }

        /// <summary>
        /// Order must hold at least one key, since First throws otherwise, and each key must
        /// implement IKeyComponent&lt;T&gt;. For example, PageIndex 3 with PageSize 20 skips 60
        /// items and takes 20.
        /// </summary>
        internal IEnumerable<T> Apply(IEnumerable<T> query)
        {
            query = ((IKeyComponent<T>)Order.First()).OrderBy(query);
            foreach (var key in Order.Skip(1))
            {
                query = ((IKeyComponent<T>)key).ThenBy((IOrderedEnumerable<T>)query);
            }
            int skipCount = PageIndex * PageSize;
            if (skipCount > 0)
            {
                query = query.Skip(skipCount);
            }
            query = query.Take(PageSize);
            return query;
        }

        internal PageDescriptor<T> NextPage()
        {
            return With(pageIndex: PageIndex + 1);
        }
    }
}
