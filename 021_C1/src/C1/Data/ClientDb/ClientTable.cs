/*
 * Base for tables that hold entities of one CLR type. The table takes its database, entity type
 * and disposal state from its group and records the base query it serves, while subclasses supply
 * adding, repair, query invalidation and enumeration.
 */
using C1.Data.ClientDb.Metadata;
using C1.LiveLinq;
using System;
using System.Collections.Generic;
using System.ServiceModel.DomainServices.Client;
using System.Windows;

namespace C1.Data.ClientDb
{
    /// <summary>
    /// Represents client table that manage entities of a single CLR type.
    /// </summary>
    internal abstract class ClientTable : System.Collections.IEnumerable
    {
        public ClientTableGroup Group { get; private set; }

        protected ClientDatabase Database { get { return Group.Database; } }
        public ClientEntityType EntityType { get { return Group.EntityType; } }
        public BaseQuery BaseQuery { get; private set; }

        public ClientTable(ClientTableGroup group, BaseQuery baseQuery)
        {
            Group = group;
            BaseQuery = baseQuery;
        }

        /// <summary>
        /// Disposal is read from the group, so every table of a disposed group reports itself
        /// disposed.
        /// </summary>
        internal bool IsDisposed { get { return Group.IsDisposed; } }

        /// <summary>
        /// The exception is named after ClientTable, not after the concrete subclass.
        /// </summary>
        protected void CheckDisposed()
        {
            if (IsDisposed)
                throw new ObjectDisposedException(typeof(ClientTable).Name);
        }

        internal abstract void InvalidateQueriesFor(IEnumerable<object> entities);
        internal abstract void InvalidateAllQueries();

        public abstract void Repair();
        public abstract void AddEntity(object entity);

        protected abstract System.Collections.IEnumerator GetEnumeratorCore();
        /// <summary>
        /// Explicit implementation that routes enumeration to the subclass's GetEnumeratorCore.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumeratorCore();
        }
    }
}
