/*
 * Adapts a RIA EntityContainer to the transaction layer. Changes are rolled back per entity
 * according to its state. Snapshots are built with reflection as maps from setter method to the
 * value read at that time, and restoring a snapshot calls each setter again. Change notification
 * and enumeration cover every entity set in the container. StoreVersion is a counter that starts
 * at 0 and changes only when a caller invokes IncreaseStoreVersion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ServiceModel.DomainServices.Client;
using C1.Data.Transactions;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.Linq.Expressions;
using C1;

namespace FennoRa.Data.RiaServices
{
    /// <summary>
    /// RIA transacatble source used for transactables.
    /// </summary>
    internal class RiaTransactionSource : ITransactableSource, INotifyCollectionChanged, IEnumerable<object>
    {
        readonly EntityContainer _container;

        public RiaTransactionSource(EntityContainer container)
        {
            Argument.NotNull(container, "container");
            _container = container;
        }

        public int StoreVersion { get; private set; }

        public void IncreaseStoreVersion()
        {
            StoreVersion++;
        }

        EntitySet FindEntitySet(Entity entity)
        {
            var entityType = entity.GetType();
            // Matches the runtime type, or the nearest base type that has a set. Single throws when
            // no set, or more than one set, has that entity type.
            while (entityType != null && !_container.EntitySets.Any(es => es.EntityType == entityType))
                entityType = entityType.BaseType;
            return _container.EntitySets.Single(es => es.EntityType == entityType);
        }

        public void RejectChanges(object entity)
        {
            var e = (Entity)entity;
            // A new entity has no original state to return to, so removing it from its set is the
            // whole rollback and RejectChanges is not called.
            if (e.EntityState == EntityState.New)
            {
                // Remove before RejectChanges
                FindEntitySet(e).Remove(e);
                return;
            }
            if (e.EntityState == EntityState.Deleted)
            {
                // Add before RejectChanges
                FindEntitySet(e).Add(e);
            }

            ((IRevertibleChangeTracking)e).RejectChanges();
        }

        public bool IsUnchanged(object item)
        {
            var e = (Entity)item;
            return e.EntityState == EntityState.Unmodified;
        }

        public bool IsDetached(object item)
        {
            var e = (Entity)item;
            return e.EntityState == EntityState.Detached;
        }

        public object TakeSnapshot(object entity)
        {
            // Takes properties marked DataMember or Association that have a public parameterless
            // getter and a public one-argument setter. Each getter is invoked while the snapshot
            // is built.
            var pairs = entity.GetType().GetProperties()
                .Where(p =>
                    p.IsDefined(typeof(DataMemberAttribute), true) ||
                    p.IsDefined(typeof(AssociationAttribute), true)) // is association or composition
                .Select(p => new { p, getter = p.GetGetMethod() })
                .Select(a => new { a, setter = a.p.GetSetMethod() })
                .Where(a => a.a.getter != null && a.a.getter.GetParameters().Length == 0)
                .Where(a => a.setter != null && a.setter.GetParameters().Length == 1)
                .Select(a => new
                {
                    setter = a.setter,
                    value = a.a.getter.Invoke(entity, null)
                });

            // ToDictionary enumerates the query at once, so the values are the ones current at
            // snapshot time, keyed by the setter that restores them.
            return pairs.ToDictionary(p => p.setter, p => p.value);
        }

        public void RestoreEntityState(object entity, object snapshot)
        {
            var memberPairs = (IDictionary<MethodInfo, object>)snapshot;
            // Calls each stored setter with its saved value, in the dictionary's enumeration
            // order.
            foreach (var pair in memberPairs)
                pair.Key.Invoke(entity, new[] { pair.Value });
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add
            {
                // The handler is attached to each entity set the container holds at subscription
                // time. The sender it receives is the individual set, not this source.
                foreach (var set in _container.EntitySets)
                    ((INotifyCollectionChanged)set).CollectionChanged += value;
            }
            remove
            {
                foreach (var set in _container.EntitySets)
                    ((INotifyCollectionChanged)set).CollectionChanged -= value;
            }
        }

        public IEnumerator<object> GetEnumerator()
        {
            // Yields all entities, grouped set by set in the container's set order.
            foreach (var eset in _container.EntitySets)
                foreach (var item in eset)
                    yield return item;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
