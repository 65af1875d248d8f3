using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using C1.Data.ClientDb.Metadata;
using C1.LiveLinq.Listeners;

namespace C1.Data.ClientDb
{
    /// <summary>
    /// The tables of one entity type. The group listens to the property changes of the entities
    /// and tells its tables which properties of which entity changed.
    /// </summary>
    internal abstract class ClientTableGroup : IDisposable, System.Collections.IEnumerable
    {
        private readonly List<ClientTable> _tables = new List<ClientTable>();

        protected ClientTableGroup(ClientDatabase database, ClientEntityType entityType)
        {
            Database = database;
            EntityType = entityType;
        }

        public ClientDatabase Database { get; private set; }

        public ClientEntityType EntityType { get; private set; }

        public bool IsDisposed { get; private set; }

        public IEnumerable<ClientTable> Tables
        {
            get { return _tables; }
        }

        /// <summary>
        /// Adds the table to the group and registers it in the database under its base query, so
        /// that asking the database for the same query again finds this table.
        /// </summary>
        internal virtual void AddTable(ClientTable table)
        {
            _tables.Add(table);
            Database._tables[table.BaseQuery] = table;
        }

        /// <summary>
        /// The table that can give all entities of the type, if any.
        /// </summary>
        public abstract ClientTable DefaultTable { get; }

        /// <summary>
        /// Calls onChanged with each entity of the group whose property of that name changes,
        /// until the result is disposed.
        /// </summary>
        public abstract IDisposable AddDependency(string propertyName, Action<object> onChanged);

        /// <summary>
        /// All entities of the type that the context holds.
        /// </summary>
        protected abstract System.Collections.IEnumerator GetEnumeratorCore();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumeratorCore();
        }

        public void Dispose()
        {
            if (IsDisposed)
                return;
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            IsDisposed = true;
        }
    }

    internal abstract class ClientTableGroup<T> : ClientTableGroup
    {
        private ClientTable<T> _defaultTable;
        private readonly Dictionary<string, List<Action<object>>> _dependencies = new Dictionary<string, List<Action<object>>>();

        protected ClientTableGroup(ClientDatabase database, ClientEntityType entityType)
            : base(database, entityType)
        {
            Listener = PropertyChangeListener<T>.CreateDefault();
            Listener.PropertyChanged += OnEntityPropertyChanged;
        }

        /// <summary>
        /// Listens to the entities of the group.
        /// </summary>
        protected PropertyChangeListener<T> Listener { get; private set; }

        public new IEnumerable<ClientTable<T>> Tables
        {
            get { return base.Tables.Cast<ClientTable<T>>(); }
        }

        /// <summary>
        /// The first table that can give all entities of the type, such as a query without
        /// parameters; lookups use it.
        /// </summary>
        public override ClientTable DefaultTable
        {
            get { return _defaultTable; }
        }

        public override IDisposable AddDependency(string propertyName, Action<object> onChanged)
        {
            List<Action<object>> handlers;
            if (!_dependencies.TryGetValue(propertyName, out handlers))
                _dependencies[propertyName] = handlers = new List<Action<object>>();
            handlers.Add(onChanged);
            return C1.LiveLinq.Utils.Disposable.Create(() => handlers.Remove(onChanged));
        }

        protected override System.Collections.IEnumerator GetEnumeratorCore()
        {
            return EnumerateAll().GetEnumerator();
        }

        internal override void AddTable(ClientTable table)
        {
            base.AddTable(table);
            if (_defaultTable == null && CanBeDefaultTable((ClientTable<T>)table))
                _defaultTable = (ClientTable<T>)table;
        }

        internal virtual bool CanBeDefaultTable(ClientTable<T> table)
        {
            return true;
        }

        /// <summary>
        /// All entities of the type that the context holds.
        /// </summary>
        protected abstract IEnumerable<T> EnumerateAll();

        private void OnEntityPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (IsDisposed || !(sender is T))
                return;
            var names = new[] { e.PropertyName };
            foreach (var table in Tables)
                table.OnEntityModified((T)sender, names);
            List<Action<object>> handlers;
            if (e.PropertyName != null && _dependencies.TryGetValue(e.PropertyName, out handlers))
                foreach (var handler in handlers.ToList())
                    handler(sender);
        }

        protected override void Dispose(bool disposing)
        {
            Listener.Clear();
            base.Dispose(disposing);
        }
    }
}
