/*
 * Removes cached entities that nothing still needs. PerformEviction builds a retained set from
 * every scope's locked entities plus the cached entities that IsChanged reports. ExpandRefs then
 * grows that set through collections and, when ShouldIncludeReferences is true, through
 * relationships taken from the database metadata. Entities whose type is locked by any scope, or
 * is a subtype of a locked type, are also kept. Every other cached entity goes to Detach and then
 * to the database for query invalidation, while subclasses supply the entity list, the change test
 * and the detach step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.DomainServices.Client;
using System.Windows;
using C1.Data.ClientDb;
using C1.Data.ClientDb.Metadata;

namespace C1.Data.ClientDb
{
    internal abstract class CacheEviction
    {
        /// <summary>
        /// When true, ExpandRefs also follows each entity's relationships from metadata; when
        /// false, only the elements of collections found in the retained set are added.
        /// </summary>
        protected abstract bool ShouldIncludeReferences { get; }

        protected abstract IEnumerable<object> GetAllEntities();
        protected abstract bool IsChanged(object entity);
        protected abstract void Detach(object entity);

        /// <summary>
        /// Trackers from all scopes of the cache; both the locked entities and the locked entity
        /// types are gathered from them.
        /// </summary>
        private IEnumerable<EntityReferenceTracker> EntityRefs
        {
            get
            {
                return ClientCache.Scopes.Select(c => c.EntityTracker);
            }
        }

        protected ClientCacheBase ClientCache { get; private set; }

        public CacheEviction(ClientCacheBase clientCache)
        {
            this.ClientCache = clientCache;
        }

        /// <summary>
        /// Grows items in place to its closure by breadth-first traversal. Each object is queued
        /// only once, because HashSet.Add returns false for one already present, so cycles and
        /// shared references end the walk. For example, a locked order whose relationships yield
        /// two lines that point back to it adds the two lines and then stops.
        /// </summary>
        private void ExpandRefs(HashSet<object> items)
        {
            var entitiesToProcess = new Queue<object>(items);

            Action<object> queueEntity = delegate(object e)
            {
                if (items.Add(e))
                {
                    entitiesToProcess.Enqueue(e);
                }
            };

            Action<IEnumerable<object>> queueEntities = delegate(IEnumerable<object> es)
            {
                foreach (var m in es)
                    queueEntity(m);
            };

            var db = ClientCache.Database;

            // Optimization: assume that all entities passed to us in
            // the cache will be of the same type and remember last
            // type to avoid spurious metadata lookups.
            ClientEntityType lastClientEntityType = null;
            while (entitiesToProcess.Any())
            {
                var entity = entitiesToProcess.Dequeue();
                // Any object that is an IEnumerable is treated as a container: the object stays in
                // the set and its elements are queued instead of looking it up as an entity.
                var collectionEntity = entity as System.Collections.IEnumerable;
                if (collectionEntity != null)
                {
                    queueEntities(collectionEntity.OfType<object>());
                }
                else if (ShouldIncludeReferences)
                {
                    var entityType = entity.GetType();
                    if (lastClientEntityType == null || lastClientEntityType.ClrType != entityType)
                    {
                        // An entity whose CLR type has no metadata stays in the set, but its
                        // references are not followed.
                        var clientEntityType = db.GetEntityType(entity.GetType());
                        if (clientEntityType == null)
                            continue;
                        lastClientEntityType = clientEntityType;
                    }

                    queueEntities(lastClientEntityType.ExtractRelationships(entity));
                }
            }
        }

        public void PerformEviction()
        {
            // Materialized once, so the same snapshot is both filtered and detached and Detach
            // cannot change the list being read.
            var cachedEntities = GetAllEntities().ToList();

            // Determine entities that must be retained
            var neededEntities = new HashSet<object>(
                EntityRefs.SelectMany(t => t.LockedEntities)
                .Concat(
                    cachedEntities.Where(e => IsChanged(e))
                )
            );

            // Expand graph
            ExpandRefs(neededEntities);

            // Determine entity types that must be retained
            var neededEntityTypes = new HashSet<Type>(
                EntityRefs.SelectMany(e => e.LockedEntityTypes)
            );

            // Perform eviction
            var evicted = cachedEntities.Where(
                e =>
                {
                    // An entity is evicted only if its type is neither a locked type nor a subtype
                    // of one and it is not in the expanded retained set; for example, with a
                    // locked base type every cached entity of a derived type is kept.
                    return
                        !neededEntityTypes.Contains(e.GetType()) &&
                        !neededEntities.Contains(e) &&
                        !neededEntityTypes.Any(bt => bt.IsAssignableFrom(e.GetType()));
                }
            ).ToList();

            // With nothing evicted, query invalidation is skipped as well.
            if (evicted.Count == 0)
                return;

            foreach (var entity in evicted)
                Detach(entity);

            // Runs after all detaches, once for the whole evicted batch.
            ClientCache.Database.InvalidateQueriesFor(evicted);
        }
    }
}
