using System;
using C1.Data.ClientDb;
using System.ServiceModel.DomainServices.Client;
using System.ComponentModel.DataAnnotations;
using System.Collections.Specialized;
using System.Linq.Expressions;
using System.Reflection.Emit;

using C1.Data;
using C1.Data.ClientDb.Metadata;
using C1.LiveLinq;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.LiveViews.Relation;
using C1.Data.RiaServices;
using C1;

namespace FennoRa.Data.RiaServices
{
    /// <summary>Provides extensions methods to simplify .NET RIA Services integration.</summary>
    public static class RiaServicesExtensions
    {
        /// <summary>Creates a <see cref="LiveView{T}"/> that reflects the contents of the <see cref="EntityCollection{T}"/>.</summary>
        /// <typeparam name="T">Type of entities.</typeparam>
        /// <param name="entities">The <see cref="EntityCollection{T}"/> that will be mirrored by the view.</param>
        /// <param name="clientCache">The <see cref="RiaClientCache"/> containing <paramref name="entities"/>.</param>
        /// <returns>A <see cref="C1.LiveLinq.LiveViews.View{T}"/> that reflects the contents of the <paramref name="entities"/>.</returns>
        /// <example>
        /// The following example illustrates how to create a live view that tracks <c>EntityCollection&lt;Order&gt;</c>
        /// entities in a <c>dbCache : RiaClientCache</c> object.
        /// <code>
        /// // Create a live view that reflects Orders in the cache:
        /// View&lt;Order> orders = dbCache.Orders.AsLive(dbCache);
        /// </code>
        /// </example>
        public static View<T> AsLive<T>(this EntityCollection<T> entities, RiaClientCache clientCache)
            where T : Entity
        {
            // clientCache is not checked and is dereferenced below, so it must be non-null.
            Argument.NotNull(entities, "entities");

            // The view follows the collection's change notifications.
            var result = ((INotifyCollectionChanged)entities).AsLive<T>();

            var lastOp = (BaseDataView<T>)result.RootOp;
            var set = clientCache.DomainContext.EntityContainer.GetEntitySet<T>();
            // Swaps in an updater so changes made through the view reach the EntityCollection and
            // the cache's entity set for T.
            lastOp._updater = new EntityCollectionUpdater<T>(lastOp, entities, set);
            
            return result;
        }

    }
}
