// Stand-in for the RIA services client: the entity sets of a container (see Entity.cs).
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace System.ServiceModel.DomainServices.Client
{
    /// <summary>
    /// The entities of one type that a container holds. Entities added here are new; attached
    /// ones are unmodified; removed ones that were loaded stay until changes are accepted, as
    /// deleted entities.
    /// </summary>
    public abstract class EntitySet : IEnumerable, INotifyCollectionChanged
    {
        private readonly List<Entity> _entities = new List<Entity>();
        internal readonly List<Entity> _removed = new List<Entity>();

        internal EntitySet(Type entityType)
        {
            EntityType = entityType;
        }

        public Type EntityType { get; private set; }

        public EntityContainer EntityContainer { get; internal set; }

        public int Count
        {
            get { return _entities.Count; }
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public void Add(Entity entity)
        {
            Insert(entity, EntityState.New);
        }

        public void Attach(Entity entity)
        {
            Insert(entity, EntityState.Unmodified);
        }

        public void Remove(Entity entity)
        {
            if (!_entities.Contains(entity))
                throw new InvalidOperationException("The entity is not in the entity set.");
            Take(entity);
            if (entity.EntityState == EntityState.New)
            {
                entity.EntityState = EntityState.Detached;
                entity.EntitySet = null;
            }
            else
            {
                entity.EntityState = EntityState.Deleted;
                _removed.Add(entity);
            }
        }

        public void Detach(Entity entity)
        {
            if (_entities.Contains(entity))
                Take(entity);
            _removed.Remove(entity);
            entity.EntityState = EntityState.Detached;
            entity.EntitySet = null;
        }

        public bool Contains(Entity entity)
        {
            return _entities.Contains(entity);
        }

        internal Entity Find(object identity)
        {
            return identity == null ? null : _entities.FirstOrDefault(e => Equals(e.GetIdentity(), identity));
        }

        internal IEnumerable<Entity> Entities
        {
            get { return _entities; }
        }

        /// <summary>
        /// Neither identity nor allowed operations are checked here, so an entity whose key is
        /// already in the set is simply added beside the first. The real RIA client's Attach throws
        /// on a duplicate identity, and its Add throws when the set does not support adding.
        /// </summary>
        private void Insert(Entity entity, EntityState state)
        {
            if (!EntityType.IsInstanceOfType(entity))
                throw new ArgumentException("The entity is not of the type of the set.", "entity");
            if (entity.EntitySet != null)
                throw new InvalidOperationException("The entity already belongs to an entity set.");
            entity.EntitySet = this;
            if (state == EntityState.Unmodified)
                entity.AcceptChanges();
            else
                entity.EntityState = state;
            _entities.Add(entity);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, entity, _entities.Count - 1));
        }

        private void Take(Entity entity)
        {
            int index = _entities.IndexOf(entity);
            _entities.RemoveAt(index);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, entity, index));
        }

        private void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            var handler = CollectionChanged;
            if (handler != null)
                handler(this, e);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _entities.GetEnumerator();
        }
    }

    public sealed class EntitySet<TEntity> : EntitySet, IEnumerable<TEntity> where TEntity : Entity
    {
        public EntitySet()
            : base(typeof(TEntity))
        {
        }

        public IEnumerator<TEntity> GetEnumerator()
        {
            return Entities.Cast<TEntity>().ToList().GetEnumerator();
        }
    }

    public enum LoadBehavior
    {
        KeepCurrent,
        MergeIntoCurrent,
        RefreshCurrent
    }

    /// <summary>
    /// The entities that have changed since they were loaded.
    /// </summary>
    public sealed class EntityChangeSet
    {
        internal EntityChangeSet(IEnumerable<Entity> added, IEnumerable<Entity> modified, IEnumerable<Entity> removed)
        {
            AddedEntities = added.ToList().AsReadOnly();
            ModifiedEntities = modified.ToList().AsReadOnly();
            RemovedEntities = removed.ToList().AsReadOnly();
        }

        public IList<Entity> AddedEntities { get; private set; }

        public IList<Entity> ModifiedEntities { get; private set; }

        public IList<Entity> RemovedEntities { get; private set; }
    }

    /// <summary>
    /// The entity sets of a domain context; a derived container creates one set for each entity
    /// type.
    /// </summary>
    public abstract class EntityContainer
    {
        private readonly List<EntitySet> _sets = new List<EntitySet>();

        public IEnumerable<EntitySet> EntitySets
        {
            get { return _sets; }
        }

        /// <summary>
        /// Every set made here allows all operations. The real CreateEntitySet can also take an
        /// EntitySetOperations value that limits adding, editing and removing.
        /// </summary>
        protected void CreateEntitySet<TEntity>() where TEntity : Entity
        {
            _sets.Add(new EntitySet<TEntity> { EntityContainer = this });
        }

        public EntitySet<TEntity> GetEntitySet<TEntity>() where TEntity : Entity
        {
            return (EntitySet<TEntity>)GetEntitySet(typeof(TEntity));
        }

        public EntitySet GetEntitySet(Type entityType)
        {
            var set = _sets.FirstOrDefault(s => s.EntityType == entityType);
            if (set == null)
                throw new InvalidOperationException("The container has no entity set of type " + entityType + ".");
            return set;
        }

        public bool HasChanges
        {
            get
            {
                var changes = GetChanges();
                return changes.AddedEntities.Any() || changes.ModifiedEntities.Any() || changes.RemovedEntities.Any();
            }
        }

        public EntityChangeSet GetChanges()
        {
            var entities = _sets.SelectMany(s => s.Entities).ToList();
            return new EntityChangeSet(
                entities.Where(e => e.EntityState == EntityState.New),
                entities.Where(e => e.EntityState == EntityState.Modified),
                _sets.SelectMany(s => s._removed));
        }

        /// <summary>
        /// Puts loaded entities into their sets. An entity whose identity is already there keeps
        /// the current instance, whose values are refreshed with RefreshCurrent, or merged with
        /// MergeIntoCurrent when it has no changes of its own. Gives the instances now held.
        /// </summary>
        public IEnumerable<Entity> LoadEntities(IEnumerable<Entity> entities, LoadBehavior loadBehavior)
        {
            var result = new List<Entity>();
            foreach (var entity in entities)
            {
                var set = GetEntitySet(entity.GetType());
                var current = set.Find(entity.GetIdentity());
                if (current == null)
                {
                    set.Attach(entity);
                    result.Add(entity);
                    continue;
                }
                // With MergeIntoCurrent, this stub leaves an entity that has changes of its own
                // wholly as it is. The real client still updates that entity's members that were
                // not modified. RefreshCurrent overwrites all data members and drops pending
                // changes in both.
                if (loadBehavior == LoadBehavior.RefreshCurrent
                    || (loadBehavior == LoadBehavior.MergeIntoCurrent && current.EntityState == EntityState.Unmodified))
                {
                    current.CopyFrom(entity);
                    current.AcceptChanges();
                }
                result.Add(current);
            }
            return result;
        }

        public IEnumerable<Entity> LoadEntities(IEnumerable<Entity> entities)
        {
            return LoadEntities(entities, LoadBehavior.KeepCurrent);
        }

        internal void AcceptChanges()
        {
            foreach (var set in _sets)
            {
                foreach (var entity in set.Entities)
                    entity.AcceptChanges();
                foreach (var entity in set._removed)
                {
                    entity.EntityState = EntityState.Detached;
                    entity.EntitySet = null;
                }
                set._removed.Clear();
            }
        }

        internal void RejectChanges()
        {
            foreach (var set in _sets)
            {
                foreach (var entity in set.Entities.ToList())
                {
                    if (entity.EntityState == EntityState.New)
                        set.Detach(entity);
                    else
                        entity.RejectChanges();
                }
                foreach (var entity in set._removed.ToList())
                {
                    set._removed.Remove(entity);
                    entity.RejectChanges();
                    entity.EntitySet = null;
                    set.Attach(entity);
                }
            }
        }
    }
}
