// Stand-in for the RIA services client: the collections of an entity's associated entities (see
// Entity.cs).
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace System.ServiceModel.DomainServices.Client
{
    /// <summary>
    /// The entities of the parent's container that belong to the parent, as the filter tells.
    /// Adding one runs the attach action (which sets its foreign key) and puts it in the container;
    /// removing one runs the detach action.
    /// </summary>
    public sealed class EntityCollection<TEntity> : IEnumerable<TEntity>, INotifyCollectionChanged where TEntity : Entity
    {
        private readonly Entity _parent;
        private readonly Func<TEntity, bool> _filter;
        private readonly Action<TEntity> _attach;
        private readonly Action<TEntity> _detach;
        private EntitySet _set;

        public EntityCollection(Entity parent, Func<TEntity, bool> entityPredicate, Action<TEntity> attachAction, Action<TEntity> detachAction)
        {
            _parent = parent;
            _filter = entityPredicate;
            _attach = attachAction;
            _detach = detachAction;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        private EntitySet Set
        {
            get
            {
                if (_set == null && _parent.EntitySet != null)
                {
                    _set = _parent.EntitySet.EntityContainer.GetEntitySet(typeof(TEntity));
                    _set.CollectionChanged += (s, e) => OnCollectionChanged();
                }
                return _set;
            }
        }

        public void Add(TEntity entity)
        {
            _attach(entity);
            if (entity.EntitySet == null && Set != null)
                Set.Add(entity);
            OnCollectionChanged();
        }

        public void Remove(TEntity entity)
        {
            _detach(entity);
            OnCollectionChanged();
        }

        public IEnumerator<TEntity> GetEnumerator()
        {
            var set = Set;
            var entities = set == null ? Enumerable.Empty<TEntity>() : set.Cast<TEntity>().Where(_filter);
            return entities.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void OnCollectionChanged()
        {
            var handler = CollectionChanged;
            if (handler != null)
                handler(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
