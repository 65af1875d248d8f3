// Stand-in for the RIA services client: composable entity queries (see Entity.cs).
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace System.ServiceModel.DomainServices.Client
{
    /// <summary>
    /// A named query of a domain service with its parameters and the query operators composed on
    /// it on the client (Where, OrderBy, Skip, Take), which the domain client applies to the
    /// service's result.
    /// </summary>
    public abstract class EntityQuery
    {
        internal EntityQuery(string queryName, Type entityType, IDictionary<string, object> parameters)
        {
            QueryName = queryName;
            EntityType = entityType;
            Parameters = parameters;
        }

        public string QueryName { get; private set; }

        public Type EntityType { get; private set; }

        public IDictionary<string, object> Parameters { get; private set; }

        public bool IncludeTotalCount { get; set; }

        /// <summary>
        /// The operators composed on the query, over an empty root; null when there are none.
        /// </summary>
        public IQueryable Query { get; protected set; }
    }

    public sealed class EntityQuery<TEntity> : EntityQuery where TEntity : Entity
    {
        internal EntityQuery(string queryName, IDictionary<string, object> parameters)
            : base(queryName, typeof(TEntity), parameters)
        {
        }

        private EntityQuery(EntityQuery<TEntity> source, IQueryable<TEntity> query)
            : base(source.QueryName, typeof(TEntity), source.Parameters)
        {
            Query = query;
            IncludeTotalCount = source.IncludeTotalCount;
        }

        internal EntityQuery<TEntity> Compose(Func<IQueryable<TEntity>, IQueryable<TEntity>> compose)
        {
            var root = (IQueryable<TEntity>)Query ?? Enumerable.Empty<TEntity>().AsQueryable();
            return new EntityQuery<TEntity>(this, compose(root));
        }

        /// <summary>
        /// Applies the composed operators to the entities that the service returned.
        /// </summary>
        internal IQueryable<TEntity> ApplyTo(IEnumerable<TEntity> entities, bool pagingOperators)
        {
            var source = entities.AsQueryable();
            if (Query == null)
                return source;
            var body = new RootReplacer(source.Expression, pagingOperators).Visit(Query.Expression);
            return source.Provider.CreateQuery<TEntity>(body);
        }

        /// <summary>
        /// Puts the service's result in place of the empty root; without pagingOperators, Skip
        /// and Take are left out, which gives the total count.
        /// </summary>
        private sealed class RootReplacer : ExpressionVisitor
        {
            private readonly Expression _source;
            private readonly bool _paging;

            public RootReplacer(Expression source, bool paging)
            {
                _source = source;
                _paging = paging;
            }

            protected override Expression VisitConstant(ConstantExpression node)
            {
                return node.Value is IQueryable<TEntity> ? _source : node;
            }

            protected override Expression VisitMethodCall(MethodCallExpression node)
            {
                if (!_paging && node.Method.DeclaringType == typeof(Queryable) && (node.Method.Name == "Skip" || node.Method.Name == "Take"))
                    return Visit(node.Arguments[0]);
                return base.VisitMethodCall(node);
            }
        }
    }

    /// <summary>
    /// The query operators that may be composed on an entity query.
    /// </summary>
    public static class EntityQueryable
    {
        public static EntityQuery<TEntity> Where<TEntity>(this EntityQuery<TEntity> query, Expression<Func<TEntity, bool>> predicate) where TEntity : Entity
        {
            return query.Compose(q => q.Where(predicate));
        }

        public static EntityQuery<TEntity> OrderBy<TEntity, TKey>(this EntityQuery<TEntity> query, Expression<Func<TEntity, TKey>> keySelector) where TEntity : Entity
        {
            return query.Compose(q => q.OrderBy(keySelector));
        }

        public static EntityQuery<TEntity> OrderByDescending<TEntity, TKey>(this EntityQuery<TEntity> query, Expression<Func<TEntity, TKey>> keySelector) where TEntity : Entity
        {
            return query.Compose(q => q.OrderByDescending(keySelector));
        }

        public static EntityQuery<TEntity> ThenBy<TEntity, TKey>(this EntityQuery<TEntity> query, Expression<Func<TEntity, TKey>> keySelector) where TEntity : Entity
        {
            return query.Compose(q => ((IOrderedQueryable<TEntity>)q).ThenBy(keySelector));
        }

        public static EntityQuery<TEntity> ThenByDescending<TEntity, TKey>(this EntityQuery<TEntity> query, Expression<Func<TEntity, TKey>> keySelector) where TEntity : Entity
        {
            return query.Compose(q => ((IOrderedQueryable<TEntity>)q).ThenByDescending(keySelector));
        }

        public static EntityQuery<TEntity> Skip<TEntity>(this EntityQuery<TEntity> query, int count) where TEntity : Entity
        {
            return query.Compose(q => q.Skip(count));
        }

        public static EntityQuery<TEntity> Take<TEntity>(this EntityQuery<TEntity> query, int count) where TEntity : Entity
        {
            return query.Compose(q => q.Take(count));
        }
    }
}
