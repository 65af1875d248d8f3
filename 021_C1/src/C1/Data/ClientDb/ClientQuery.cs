/*
 * Describes a query over one entity type as filters, included related properties and optional
 * ordered paging. It applies that description either to a remote query or to an in-memory
 * sequence. Instances never change after construction: Where, Include and WithPaging each return a
 * new query, usually starting from Empty. Includes decides whether one query's results cover
 * another's by comparing paging, included properties and filters through PredicateAnalysis.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using C1.Data.ClientDb;
using C1.LiveLinq;
using SmartAssembly.Attributes;
using System.Windows;

namespace C1.Data.ClientDb
{
    /// <summary>
    /// Represents an abstraction of the objects involved in a query: the query itself and the paging.
    /// </summary>
    internal abstract class ClientQuery
    {
        /// <summary>
        /// True when this query's results cover those of other; the typed override answers false
        /// for a query over a different entity type.
        /// </summary>
        public abstract bool Includes(ClientQuery other);
    }

    /// <summary>
    /// Represent a query for entities of a specific type.
    /// </summary>
    /// <typeparam name="T">Entity type.</typeparam>
    internal class ClientQuery<T> : ClientQuery
    {
        /// <summary>
        /// The results are filtered with this predicate.
        /// </summary>
        public ReadOnlyCollection<IItemFilter<T>> Filters { get; private set; }
        /// <summary>
        /// Related far entity type properties that need to be included in the results.
        /// </summary>
        public ReadOnlyCollection<string> IncludedProperties { get; private set; }        
        /// <summary>
        /// Intrabase paging.
        /// </summary>
        public PageDescriptor<T> Page { get; private set; }

        /// <summary>
        /// Copies the sequences into new lists, so later changes to the sources do not affect this
        /// instance; a null filters or includedProperties argument throws from ToList.
        /// </summary>
        public ClientQuery(
            IEnumerable<IItemFilter<T>> filters,
            IEnumerable<string> includedProperties,
            PageDescriptor<T> page)
        {
            this.Filters = filters.ToList().AsReadOnly();
            this.IncludedProperties = includedProperties.ToList().AsReadOnly();
            this.Page = page;
        }

        /// <summary>
        /// Builds in a fixed order: includes first, then one Where with all filters combined into a
        /// single predicate, then ordering and paging when Page is set and applyPaging is true.
        /// Passing false gives the unpaged query with the same filters.
        /// </summary>
        public IRemoteQuery<T> Apply(IRemoteQuery<T> query, bool applyPaging = true)
        {
            foreach (var p in IncludedProperties)
            {
                query = query.Include(p);
            }
            if (Filters.Any())
            {
                query = query.Where(ItemFilter.ToPredicateExpression(Filters));
            }
            if (Page != null)
            {
                if (applyPaging)
                {
                    query = Page.Apply(query);
                }
            }
            return query;
        }

        /// <summary>
        /// IncludedProperties play no part here; each item is tested with PassesFilter, then
        /// ordered and paged by Page.
        /// </summary>
        public IEnumerable<T> Apply(IEnumerable<T> query, bool applyPaging = true)
        {
            if (Filters.Any())
            {
                query = query.Where(PassesFilter);
            }
            if (Page != null)
            {
                if (applyPaging)
                {
                    query = Page.Apply(query);
                }
            }
            return query;
        }

        public override bool Includes(ClientQuery other)
        {
            var clientQuery = other as ClientQuery<T>;
            return clientQuery != null && Includes(clientQuery);
        }

        /// <summary>
        /// Requires equal paging, included properties of other that are all also included here, and
        /// acceptance by PredicateAnalysis.Includes over both filter lists. Paging counts as equal
        /// when both are null, and PageDescriptor equality ignores UpdateTotalCount.
        /// </summary>
        public bool Includes(ClientQuery<T> other)
        {
            var pagingIsSuitable = object.Equals(Page, other.Page);
            return pagingIsSuitable &&
                !other.IncludedProperties.Except(IncludedProperties).Any() &&
                PredicateAnalysis.Includes(Filters, other.Filters);
        }

        /// <summary>
        /// Compares filters only; included properties and paging are ignored.
        /// </summary>
        public bool FiltersEqualTo(IEnumerable<IItemFilter<T>> filters)
        {
            return PredicateAnalysis.Match(Filters, filters);
        }

        internal bool PassesFilter(T item)
        {
            // With no filters every item passes.
            return Filters.Any() ? Filters.All(f => f.PassesFilter(item)) : true;
        }

        /// <summary>
        /// Union drops a filter equal to one already present and keeps the existing order, so
        /// adding the same filter twice changes nothing.
        /// </summary>
        public ClientQuery<T> Where(IItemFilter<T> filter)
        {
            return new ClientQuery<T>(
                Filters.Union(Enumerable.Repeat(filter, 1)),
                IncludedProperties,
                Page
            );
        }

        public ClientQuery<T> Include(string path)
        {
            return new ClientQuery<T>(Filters, IncludedProperties.Union(Enumerable.Repeat(path, 1)), Page);
        }

        /// <summary>
        /// No filters, no includes and no paging; because instances never change, this one shared
        /// value can seed every builder chain.
        /// </summary>
        static public readonly ClientQuery<T> Empty = new ClientQuery<T>(Enumerable.Empty<IItemFilter<T>>(), Enumerable.Empty<string>(), null);

        public ClientQuery<T> WithPaging(PageDescriptor<T> page)
        {
            return new ClientQuery<T>(Filters, IncludedProperties, page);
        }

        /// <summary>
        /// Keeps the order, size and total-count flag and changes only the page index; Page must be
        /// set, because a null Page throws here.
        /// </summary>
        public ClientQuery<T> WithPaging(int pageIndex)
        {
            return WithPaging(Page.With(pageIndex: pageIndex));
        }
    }
}
