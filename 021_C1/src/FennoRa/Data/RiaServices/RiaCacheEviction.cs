/*
 * Supplies the RIA-specific hooks of cache eviction. The candidates are all entities in every
 * entity set of the domain context's container. An entity counts as changed when it is modified,
 * new or deleted, and eviction detaches it from its type's entity set. Following of references is
 * turned off.
 */
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.DomainServices.Client;
using C1.Data.ClientDb;
using EntityState = System.ServiceModel.DomainServices.Client.EntityState;

namespace FennoRa.Data.RiaServices
{
    internal class RiaCacheEviction : CacheEviction
    {
        protected override bool ShouldIncludeReferences
        {
            get { return false; }
        }

        public RiaCacheEviction(RiaClientCache clientCache)
            : base(clientCache)
        {
        }

        protected override IEnumerable<object> GetAllEntities()
        {
            var domainContext = ((RiaClientCache)ClientCache).DomainContext;
            return domainContext.EntityContainer.EntitySets.SelectMany(x => x.Cast<object>());
        }

        protected override bool IsChanged(object entity)
        {
            var e = (Entity)entity;
            // if there are any kind of changes, don't evict
            switch (e.EntityState)
            {
                case EntityState.Modified:
                case EntityState.New:
                case EntityState.Deleted:
                    return true;
                default:
                    // Unmodified, Detached and any other state leave the entity open to eviction.
                    return false;
            }
        }

        protected override void Detach(object entity)
        {
            // The entity set is looked up by the entity's runtime type.
            var e = (Entity)entity;
            ((RiaClientCache)ClientCache).DomainContext.EntityContainer.GetEntitySet(entity.GetType()).Detach(e);
        }
    }
}
