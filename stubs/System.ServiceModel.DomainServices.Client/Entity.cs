// Stand-in for the RIA services client (System.ServiceModel.DomainServices.Client), which no
// served package provides: entities with change tracking, entity sets and their container, the
// queries that a domain context composes, and a domain client that answers them from in-memory
// entity lists instead of a web service.
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace System.ServiceModel.DomainServices.Client
{
    public enum EntityState
    {
        Detached,
        Unmodified,
        Modified,
        New,
        Deleted
    }

    /// <summary>
    /// An entity of a domain context. The properties marked [Key] give its identity; a change of a
    /// property reported through RaisePropertyChanged marks an unmodified entity modified and keeps
    /// its original values.
    /// </summary>
    public abstract class Entity : INotifyPropertyChanged, IRevertibleChangeTracking
    {
        private Dictionary<PropertyInfo, object> _original;

        public EntityState EntityState { get; internal set; }

        public EntitySet EntitySet { get; internal set; }

        public ICollection<ValidationResult> ValidationErrors { get; } = new List<ValidationResult>();

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            if (EntityState == EntityState.Unmodified && DataMember(propertyName) != null)
                EntityState = EntityState.Modified;
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The values of the key properties, or one of them alone.
        /// </summary>
        public virtual object GetIdentity()
        {
            var keys = DataMembers(GetType()).Where(p => p.IsDefined(typeof(KeyAttribute), true)).Select(p => p.GetValue(this, null)).ToArray();
            if (keys.Length == 0)
                return null;
            return keys.Length == 1 ? keys[0] : string.Join("|", keys.Select(k => Convert.ToString(k)));
        }

        /// <summary>
        /// The entity as it was when it was loaded or last accepted; null when it has no changes.
        /// </summary>
        public Entity GetOriginal()
        {
            if (_original == null || EntityState != EntityState.Modified)
                return null;
            var original = (Entity)MemberwiseClone();
            foreach (var pair in _original)
                pair.Key.SetValue(original, pair.Value, null);
            original.PropertyChanged = null;
            return original;
        }

        internal void AcceptChanges()
        {
            _original = DataMembers(GetType()).ToDictionary(p => p, p => p.GetValue(this, null));
            EntityState = EntityState.Unmodified;
        }

        internal void RejectChanges()
        {
            if (_original == null)
                return;
            foreach (var pair in _original)
            {
                if (!Equals(pair.Key.GetValue(this, null), pair.Value))
                {
                    pair.Key.SetValue(this, pair.Value, null);
                    var handler = PropertyChanged;
                    if (handler != null)
                        handler(this, new PropertyChangedEventArgs(pair.Key.Name));
                }
            }
            EntityState = EntityState.Unmodified;
        }

        bool IChangeTracking.IsChanged
        {
            get { return EntityState == EntityState.Modified || EntityState == EntityState.New || EntityState == EntityState.Deleted; }
        }

        void IChangeTracking.AcceptChanges()
        {
            AcceptChanges();
        }

        void IRevertibleChangeTracking.RejectChanges()
        {
            RejectChanges();
        }

        /// <summary>
        /// A detached copy, as an entity arrives from the server.
        /// </summary>
        internal Entity CloneDetached()
        {
            var copy = (Entity)MemberwiseClone();
            copy.PropertyChanged = null;
            copy.EntitySet = null;
            copy.EntityState = EntityState.Detached;
            copy._original = null;
            return copy;
        }

        /// <summary>
        /// Copies the values of the data members of another entity of the same type.
        /// </summary>
        internal void CopyFrom(Entity other)
        {
            foreach (var property in DataMembers(GetType()))
            {
                var value = property.GetValue(other, null);
                if (!Equals(property.GetValue(this, null), value))
                {
                    property.SetValue(this, value, null);
                    var handler = PropertyChanged;
                    if (handler != null)
                        handler(this, new PropertyChangedEventArgs(property.Name));
                }
            }
        }

        private PropertyInfo DataMember(string name)
        {
            return DataMembers(GetType()).FirstOrDefault(p => p.Name == name);
        }

        /// <summary>
        /// The public read-write properties of simple values (not associations).
        /// </summary>
        internal static IEnumerable<PropertyInfo> DataMembers(Type type)
        {
            return type.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && p.DeclaringType != typeof(Entity)
                    && (p.PropertyType.IsValueType || p.PropertyType == typeof(string)));
        }
    }
}
