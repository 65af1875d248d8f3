/*
 * Tests client-side entity caching over a domain context, together with live filtered and paged
 * views. Customer and ShopContext define one entity type and one query. QueuedContext holds back
 * posted completions until the test calls RunPosted, so the test decides when a load finishes. The
 * cache test loads through the context and then filters, pages and edits. The other tests check
 * live views over observable collections, one-way sync order, and setting a property through
 * entity metadata.
 */
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceModel.DomainServices.Client;
using FennoRa.Data.RiaServices;
using System.Threading;
using Xunit;

namespace LiveLinq.Tests
{
    public class Customer : Entity
    {
        private int _id;
        private string _city;

        [Key]
        public int Id
        {
            get { return _id; }
            // Raising change notifications lets a live filter on City re-evaluate an entity when
            // it is edited, as the final checks rely on.
            set { _id = value; RaisePropertyChanged("Id"); }
        }

        public string City
        {
            get { return _city; }
            set { _city = value; RaisePropertyChanged("City"); }
        }
    }

    public class ShopContext : DomainContext
    {
        public ShopContext(DomainClient client) : base(client) { }

        protected override EntityContainer CreateEntityContainer()
        {
            return new ShopContainer();
        }

        private class ShopContainer : EntityContainer
        {
            public ShopContainer() { CreateEntitySet<Customer>(); }
        }

        public EntityQuery<Customer> GetCustomersQuery()
        {
            return CreateQuery<Customer>("GetCustomers", null, false, true);
        }
    }

    /// <summary>
    /// A single-thread context like a UI thread: the domain client posts its completions here and
    /// the test runs them when it would otherwise wait for the server.
    /// </summary>
    internal class QueuedContext : SynchronizationContext
    {
        /// <summary>
        /// Posted callbacks are held in FIFO order and do not run until RunPosted is called.
        /// </summary>
        private readonly Queue<KeyValuePair<SendOrPostCallback, object>> _posted = new Queue<KeyValuePair<SendOrPostCallback, object>>();

        public override void Post(SendOrPostCallback d, object state)
        {
            _posted.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
        }

        public void RunPosted()
        {
            // The queue is rechecked on every pass, so callbacks posted while earlier ones run are
            // also run before RunPosted returns.
            while (_posted.Count > 0)
            {
                var next = _posted.Dequeue();
                next.Key(next.Value);
            }
        }
    }

    public class ClientCacheTests
    {
        [Fact]
        public void CacheLoadsThroughRiaAndServesFilteredPagedViews()
        {
            var ui = new QueuedContext();
            var previous = SynchronizationContext.Current;
            // The queued context is installed for this thread and the previous one is restored in
            // finally, so other tests do not see it.
            SynchronizationContext.SetSynchronizationContext(ui);
            try
            {
                LoadFilterAndPage(ui);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        [Fact]
        public void SubQueryFilterAndPageFollowRemovesAndInserts()
        {
            // A sub query of a cached result is filtered live, then paged, as the client table does.
            var items = new ObservableCollection<int>(Enumerable.Range(1, 20));
            var even = C1.CollectionExtensions.LiveWhere<int>(items, i => i % 2 == 0);
            // The even values are 2 to 20. With 3 per page, page 1 holds the second three: 8, 10,
            // 12.
            var page = C1.CollectionExtensions.LivePage<int>(even, 3, 1);
            Assert.Equal(new[] { 8, 10, 12 }, page);

            // Removing 10 shifts the page to 8, 12, 14. Inserting 0 at the front adds an even
            // value, so the page moves back to 6, 8, 12.
            items.Remove(10);
            Assert.Equal(new[] { 2, 4, 6, 8, 12, 14, 16, 18, 20 }, even);
            Assert.Equal(new[] { 8, 12, 14 }, page);

            items.Insert(0, 0);
            Assert.Equal(new[] { 6, 8, 12 }, page);
        }

        [Fact]
        public void PageContentSyncKeepsTheSourceOrder()
        {
            // The paging view copies a loaded page into its content this way (as a set).
            var source = new ObservableCollection<string> { "a", "b", "c" };
            var asSet = new List<string>();
            var asList = new List<string>();
            C1.CollectionExtensions.SyncOneWay(source, asSet);
            // One call uses the default sync and the other passes null and false. Both must follow
            // inserts and replacements in the source's order.
            C1.CollectionExtensions.SyncOneWay(source, asList, null, false);

            source.Insert(0, "x");
            source[2] = "y";
            Assert.Equal(new[] { "x", "a", "y", "c" }, asSet);
            Assert.Equal(new[] { "x", "a", "y", "c" }, asList);
        }

        [Fact]
        public void EntityMetadataSetsAStringProperty()
        {
            var context = new ShopContext(new InMemoryDomainClient((query, parameters) => new List<Customer>()));
            var city = new RiaClientCache(context).Database.GetEntityType(typeof(Customer)).Properties["City"];
            var customer = new Customer { City = "Oslo" };
            city.SetValue(customer, "Bergen");
            Assert.Equal("Bergen", customer.City);
        }

        private static void LoadFilterAndPage(QueuedContext ui)
        {
            // There are 25 customers: the 12 with even ids are in Oslo and the 13 with odd ids are
            // in Bergen.
            var server = Enumerable.Range(1, 25).Select(i => new Customer { Id = i, City = i % 2 == 0 ? "Oslo" : "Bergen" }).ToList();
            var context = new ShopContext(new InMemoryDomainClient((query, parameters) => server));
            var scope = new RiaClientCache(context).CreateScope();

            var all = scope.GetItems<Customer>("GetCustomers");
            // The load finishes only when its posted completion runs, so the list is empty until
            // RunPosted is called.
            Assert.Empty(all);
            ui.RunPosted();
            Assert.Equal(25, all.Count());

            // Oslo customers sorted by ascending Id, 5 per page, make 3 pages of 12 customers.
            // Zero-based page 2 holds 22 and 24.
            var paged = all.AsFiltered(c => c.City == "Oslo").Paging(c => c.Id, true, 5);
            paged.Load();
            ui.RunPosted();
            Assert.Equal(new[] { 2, 4, 6, 8, 10 }, paged.Select(c => c.Id).ToArray());
            Assert.Equal(3, paged.PageCount);
            paged.PageIndex = 2;
            ui.RunPosted();
            Assert.Equal(new[] { 22, 24 }, paged.Select(c => c.Id).ToArray());

            var oslo = all.AsFiltered(c => c.City == "Oslo");
            // Moving customer 1 to Oslo raises the live count to 13. RejectChanges undoes the
            // edit, bringing it back to 12.
            all.First(c => c.Id == 1).City = "Oslo";
            Assert.Equal(13, oslo.Count());
            context.RejectChanges();
            Assert.Equal(12, oslo.Count());
        }
    }
}
