// Stand-in for the data source control of the RIA services client (System.Windows.Controls.DomainServices):
// it loads a query of a domain context, filtered by its filter descriptors, into a view of the
// loaded entities. Only the members that the grid's RIA view (part 080) uses, and what their loading needs.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.ServiceModel.DomainServices.Client;
using System.Windows.Data;

namespace System.Windows.Controls
{
    using Expression = System.Linq.Expressions.Expression;
    using Op = FilterOperator;

    public class FilterDescriptorCollection : ObservableCollection<FilterDescriptor>
    {
    }

    /// <summary>The loaded entities as a view (sorting, grouping and editing through the list view).</summary>
    public class DomainDataSourceView : ListCollectionView
    {
        /// <summary>
        /// Sorting here is done in memory by the list view. The real DomainDataSource adds its sort
        /// descriptors to the query and loads again.
        /// </summary>
        internal DomainDataSourceView(EntityList entities)
            : base(entities)
        {
        }
    }

    internal class EntityList : ObservableCollection<object>
    {
        internal void Reset(IEnumerable items)
        {
            Items.Clear();
            foreach (var item in items)
                Items.Add(item);
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }

    /// <summary>
    /// Loads the query named QueryName (the domain context's method "QueryName" or
    /// "QueryName" + "Query") with the filter descriptors as its Where, joined by FilterOperator; a
    /// change of the filters loads again, once for all the changes made inside a DeferLoad block.
    /// </summary>
    public class DomainDataSource : Control
    {
        private readonly EntityList _entities = new EntityList();
        private readonly DomainDataSourceView _view;
        private readonly FilterDescriptorCollection _filters = new FilterDescriptorCollection();
        private int _deferLevel;
        private bool _loadPending;

        public DomainDataSource()
        {
            _view = new DomainDataSourceView(_entities);
            _filters.CollectionChanged += (s, e) => RequestLoad();
        }

        public DomainContext DomainContext { get; set; }

        public string QueryName { get; set; }

        public FilterDescriptorCollection FilterDescriptors
        {
            get { return _filters; }
        }

        public FilterDescriptorLogicalOperator FilterOperator { get; set; }

        /// <summary>Whether the source can load: a context and a query, and no changes waiting to be submitted.</summary>
        public bool CanLoad
        {
            get { return DomainContext != null && !string.IsNullOrEmpty(QueryName) && !DomainContext.HasChanges && !DomainContext.IsSubmitting; }
        }

        public bool IsLoading { get; private set; }

        public DomainDataSourceView DataView
        {
            get { return _view; }
        }

        public IEnumerable Data
        {
            get { return _view; }
        }

        public event EventHandler LoadedData;

        /// <summary>Holds back the loads that changes ask for until the block ends; then loads once.</summary>
        public IDisposable DeferLoad()
        {
            _deferLevel++;
            return new Deferral(this);
        }

        /// <summary>
        /// Any change of the filter collection loads at once unless a DeferLoad block is open. The
        /// real DomainDataSource loads on such changes only when AutoLoad is set, and only after
        /// its LoadDelay.
        /// </summary>
        private void RequestLoad()
        {
            if (_deferLevel > 0)
                _loadPending = true;
            else if (CanLoad)
                Load();
        }

        public void Load()
        {
            if (!CanLoad)
                throw new InvalidOperationException("The domain data source cannot load: it needs a domain context and a query name, and no pending changes.");
            // Only a query method with no parameters is found here, so a query that needs
            // arguments cannot be loaded. The real control passes the values of its
            // QueryParameters to the query method.
            var method = DomainContext.GetType().GetMethod(QueryName, Type.EmptyTypes) ?? DomainContext.GetType().GetMethod(QueryName + "Query", Type.EmptyTypes);
            if (method == null)
                throw new InvalidOperationException("The domain context has no query named " + QueryName + ".");
            var query = (EntityQuery)method.Invoke(DomainContext, null);
            typeof(DomainDataSource).GetMethod("LoadOf", BindingFlags.NonPublic | BindingFlags.Instance).MakeGenericMethod(query.EntityType).Invoke(this, new object[] { query });
        }

        private void LoadOf<TEntity>(EntityQuery<TEntity> query) where TEntity : Entity
        {
            var predicate = BuildPredicate<TEntity>();
            if (predicate != null)
                query = query.Where(predicate);
            IsLoading = true;
            // A failed or cancelled load is dropped here without a trace, and LoadedData carries
            // empty arguments. The real control also raises LoadedData with LoadedDataEventArgs
            // for failed loads, and it throws an error that no handler marks as handled.
            DomainContext.Load(query, LoadBehavior.RefreshCurrent, operation =>
            {
                IsLoading = false;
                if (!operation.HasError && !operation.IsCanceled)
                {
                    _entities.Reset(operation.Entities);
                    if (LoadedData != null)
                        LoadedData(this, EventArgs.Empty);
                }
            }, null);
        }

        /// <summary>The filter descriptors as one predicate (those whose value is their IgnoredValue are left out).</summary>
        private Expression<Func<TEntity, bool>> BuildPredicate<TEntity>()
        {
            var item = Expression.Parameter(typeof(TEntity), "item");
            Expression body = null;
            foreach (var filter in _filters.Where(f => !Equals(f.Value, f.IgnoredValue)))
            {
                var condition = BuildCondition(item, filter);
                body = body == null ? condition : FilterOperator == FilterDescriptorLogicalOperator.Or ? Expression.OrElse(body, condition) : Expression.AndAlso(body, condition);
            }
            return body != null ? Expression.Lambda<Func<TEntity, bool>>(body, item) : null;
        }

        private static Expression BuildCondition(ParameterExpression item, FilterDescriptor filter)
        {
            Expression member = item;
            foreach (var name in filter.PropertyPath.Split('.'))
                member = Expression.Property(member, name);
            var type = Nullable.GetUnderlyingType(member.Type) ?? member.Type;

            if (filter.Operator == Op.StartsWith || filter.Operator == Op.EndsWith || filter.Operator == Op.Contains || filter.Operator == Op.IsContainedIn)
            {
                Expression text = member.Type == typeof(string) ? member : Expression.Call(Expression.Convert(member, typeof(object)), typeof(object).GetMethod("ToString"));
                Expression value = Expression.Constant(Convert.ToString(filter.Value) ?? string.Empty);
                if (!filter.IsCaseSensitive)
                {
                    var toLower = typeof(string).GetMethod("ToLowerInvariant", Type.EmptyTypes);
                    text = Expression.Call(text, toLower);
                    value = Expression.Call(value, toLower);
                }
                var notNull = Expression.NotEqual(Expression.Convert(member, typeof(object)), Expression.Constant(null));
                Expression test;
                if (filter.Operator == Op.IsContainedIn)
                    test = Expression.Call(value, typeof(string).GetMethod("Contains", new[] { typeof(string) }), text);
                else
                    test = Expression.Call(text, typeof(string).GetMethod(filter.Operator.ToString(), new[] { typeof(string) }), value);
                return Expression.AndAlso(notNull, test);
            }

            object converted = filter.Value == null ? null : type.IsInstanceOfType(filter.Value) ? filter.Value : Convert.ChangeType(filter.Value, type, Globalization.CultureInfo.InvariantCulture);
            Expression constant = Expression.Constant(converted, member.Type);
            if (member.Type == typeof(string))
            {
                var compare = Expression.Call(typeof(string).GetMethod("Compare", new[] { typeof(string), typeof(string), typeof(bool) }), member, constant, Expression.Constant(!filter.IsCaseSensitive));
                constant = Expression.Constant(0);
                member = compare;
            }
            switch (filter.Operator)
            {
                case Op.IsLessThan:
                    return Expression.LessThan(member, constant);
                case Op.IsLessThanOrEqualTo:
                    return Expression.LessThanOrEqual(member, constant);
                case Op.IsGreaterThan:
                    return Expression.GreaterThan(member, constant);
                case Op.IsGreaterThanOrEqualTo:
                    return Expression.GreaterThanOrEqual(member, constant);
                case Op.IsNotEqualTo:
                    return Expression.NotEqual(member, constant);
                default:
                    return Expression.Equal(member, constant);
            }
        }

        private sealed class Deferral : IDisposable
        {
            private DomainDataSource _owner;

            public Deferral(DomainDataSource owner)
            {
                _owner = owner;
            }

            public void Dispose()
            {
                var owner = _owner;
                _owner = null;
                if (owner == null || --owner._deferLevel > 0 || !owner._loadPending)
                    return;
                owner._loadPending = false;
                owner.RequestLoad();
            }
        }
    }
}
