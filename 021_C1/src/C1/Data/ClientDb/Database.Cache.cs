using C1.Data.ClientDb;
using System;
using System.ServiceModel.DomainServices.Client;
using System.Windows;

namespace C1.Data.ClientDb
{
    /// <remarks>This class is the lowest level common ancestor of db query types.</remarks>
    internal abstract class BaseQuery : IEquatable<BaseQuery>
    {
        public ClientDatabase Database { get; private set; }
        public abstract Type EntityType { get; }

        public BaseQuery(ClientDatabase db)
        {
            Database = db;
        }

        /// <summary>
        /// Subclasses must compare the query definition, so that equal queries can share one cache
        /// entry in hashed collections.
        /// </summary>
        public abstract bool Equals(BaseQuery other);
        public override bool Equals(object obj)
        {
            // A non-BaseQuery argument becomes null here, so the typed overload must return false
            // for null.
            return Equals(obj as BaseQuery);
        }
        /// <summary>
        /// Forced abstract so that every subclass keeps the hash code consistent with its Equals.
        /// </summary>
        public abstract override int GetHashCode();
    }

    /// <summary>
    /// Represents a remote query.
    /// </summary>
    /// <typeparam name="T">Entity type.</typeparam>
    internal abstract class BaseQuery<T> : BaseQuery
    {
        public BaseQuery(ClientDatabase db)
            : base(db)
        {
        }

        /// <summary>
        /// The remote query.
        /// </summary>
        public abstract IRemoteQuery<T> Query { get; }
        /// <summary>
        /// The entity type.
        /// </summary>
        public override Type EntityType { get { return typeof(T); } }
    }
}
