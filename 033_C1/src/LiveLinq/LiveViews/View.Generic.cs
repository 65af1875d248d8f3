/*
 * Presents the rows of a ViewImpl<T> root operator as a read-only IList<T> and
 * IObservableSource<T>, and builds the LINQ operators on top of it. Each operator builds a new
 * ViewImpl from this view's arguments and returns that implementation's Wrapper. Row-level events
 * from Rows._rows are turned into item-level Changed and CollectionChanged events, but the row
 * collection is hooked up only when EnsureMaterialized first runs. Most operators call
 * OnExpectedToBeLoaded first and choose list or set implementations from
 * RootOp.OrderForNewOperators. AttachView stores dependent views in RootOp.UserAttachedObjects,
 * either under the singleton key or under caller keys, never both.
 */
namespace C1.LiveLinq.LiveViews
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Runtime.CompilerServices;
    using C1.LiveLinq;
    using C1.LiveLinq.Expressions;
    using C1.LiveLinq.LiveViews.Grouping;
    using C1.LiveLinq.LiveViews.Join;
    using C1.LiveLinq.LiveViews.Ordering;
    using C1.LiveLinq.LiveViews.Projection;
    using C1.LiveLinq.LiveViews.Selection;
    using C1.LiveLinq.LiveViews.SelectMany;
    using C1.LiveLinq.LiveViews.Transformation;
    using C1.LiveLinq.LiveViews.Union;
    using C1.LiveLinq.Utils;
    using C1.LiveLinq.Utils.DataBinding;
    using SmartAssembly.Attributes;

    [DebuggerDisplay("Count={Count}")]
    [DebuggerTypeProxy(typeof(SequenceDebugView))]
    public partial class View<T> : View, IList<T>, IObservableSource<T>
    {
        #region Data Binding

        /// <summary>
        /// Created by the first GetGroups call from Rows.GroupDescriptions and reused by every
        /// later call.
        /// </summary>
        private C1.LiveLinq.Utils.DataBinding.GroupByManager<T> _groupBy;

        internal override ReadOnlyObservableCollection<object> GetGroups()
        {
            if (_groupBy == null)
            {
                _groupBy = new C1.LiveLinq.Utils.DataBinding.GroupByManager<T>(this, Rows.GroupDescriptions);
            }

            return _groupBy.Groups;
        }

        [DoNotObfuscate, DoNotPrune]
        internal override ICollectionView CreateCollectionView()
        {
            return new C1CollectionView<T>(this, null);
        }

        #endregion

        #region Events bridging

        /// <summary>
        /// Ensures the row collection handlers are attached only once; without this flag, each
        /// EnsureMaterialized call would add another set of handlers and every event would be
        /// raised several times.
        /// </summary>
        private bool _rowsAreWired;
        /// <summary>
        /// Backing delegate of the Changed event; OnRowsChanged reads it.
        /// </summary>
        private EventHandler<SourceChangeEventArgs<T>> _changed;

        internal ViewImpl<T> RootOp
        {
            get
            {
                return (ViewImpl<T>)base.RootOp;
            }
        }

        [DoNotPrune, DoNotObfuscate]
        internal ViewFrontEnd<T> FrontEnd
        {
            get
            {
                return this.RootOp.FrontEnd;
            }
        }

        internal override void EnsureMaterialized(bool ensureLoaded)
        {
            // Loading is requested only when the caller asks for it; the Changed event
            // materializes with false, so subscribing alone does not force a load.
            if (ensureLoaded)
            {
                OnExpectedToBeLoaded();
            }

            if (!_rowsAreWired)
            {
                Rows._rows.Changed += new EventHandler<SourceChangeEventArgs<ViewRow>>(OnRowsChanged);
                Rows._rows.CollectionChanged += new NotifyCollectionChangedEventHandler(OnRowCollectionChanged);
                // Row PropertyChanged notifications are re-raised with this view as the sender.
                Rows._rows.PropertyChanged += (_, e) => _propertyChanged(this, e);
                _rowsAreWired = true;
            }
        }

        /// <summary>
        /// Reset maps to the shared Reset argument. Every other change keeps its type and ordinal,
        /// with the row unwrapped to its ValueInternal cast to T.
        /// </summary>
        private static SourceChangeEventArgs<T> ConvertEventArg(SourceChangeEventArgs<ViewRow> e)
        {
            switch (e.ChangeType)
            {
                case SourceChangeType.Reset:
                    return SourceChangeEventArgs<T>.Reset;

                default:
                    return new SourceChangeEventArgs<T>((T)e.Item.ValueInternal, e.ChangeType, e.Ordinal);
            }
        }

        private void OnRowsChanged(object sender, SourceChangeEventArgs<ViewRow> e)
        {
            // Copying the delegate to a local keeps it stable between the null check and the calls
            // below.
            var ev = _changed;
            if (ev != null)
            {
                var re = e as RowChange<T>.RowChangeEventArgs<ViewRow>;
                // A Replace row change is split into a Remove of AlternativeItem followed by an
                // Add of the row's current Item, both at the same ordinal. For example, a replace
                // at ordinal 3 is reported as Remove(old, 3) and then Add(new, 3).
                if (re != null && re.OriginalChange.Type == RowChangeType.Replace)
                {
                    ev(this, new SourceChangeEventArgs<T>(re.OriginalChange.AlternativeItem, SourceChangeType.Remove, e.Ordinal));
                    ev(this, new SourceChangeEventArgs<T>(re.OriginalChange.Row.Item, SourceChangeType.Add, e.Ordinal));
                }
                else
                {
                    ev(this, ConvertEventArg(e));
                }
            }

            // Runs even when no Changed listener exists, after any listeners have seen the reset.
            if (e.ChangeType == SourceChangeType.Reset && this.MoveToFirstOnReset)
            {
                MoveToFirst();
            }
        }

        private void OnRowCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var ev = _collectionChanged;
            if (ev == null) return;

            // Reads only the first row of the list, so each converted event carries one item value
            // instead of a ViewRow.
            Func<IList, object> convert = (rows) => ((ViewRow)rows[0]).Value;

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    e = new NotifyCollectionChangedEventArgs(e.Action, convert(e.NewItems), e.NewStartingIndex);
                    break;

                case NotifyCollectionChangedAction.Remove:
                    e = new NotifyCollectionChangedEventArgs(e.Action, convert(e.OldItems), e.OldStartingIndex);
                    break;

                case NotifyCollectionChangedAction.Replace:
                    e = new NotifyCollectionChangedEventArgs(e.Action, convert(e.NewItems), convert(e.OldItems), e.NewStartingIndex);
                    break;

                // Move and Reset arguments are forwarded exactly as received.
                case NotifyCollectionChangedAction.Move:
                    break;

                case NotifyCollectionChangedAction.Reset:
                    break;
            }

            ev(this, e);
        }

        internal override IDisposable Bind(Action<SourceChangeEventArgs<object>> handler)
        {
            // Adapts item events to object-typed events while keeping the change type and ordinal.
            EventHandler<SourceChangeEventArgs<T>> onChanged = (s, e) => handler(new SourceChangeEventArgs<object>(e.Item, e.ChangeType, e.Ordinal));

            // Subscribing through Changed materializes the view and updates the listener count.
            Changed += onChanged;

            // Removes the same delegate instance that was added, so disposing undoes exactly this
            // binding.
            return Disposable.Create(() => Changed -= onChanged);
        }

        internal ViewRowCollection<T> Rows
        {
            get
            {
                return (ViewRowCollection<T>)base.Rows;
            }
        }

        internal override ViewRowCollection GetRows()
        {
            // The row collection is owned by the front end of the root operator; the Rows property
            // casts base.Rows to the typed collection.
            return this.FrontEnd.RowCollection;
        }

        #endregion Events bridging

        internal IEnumerable<ViewRow<T>> RowSeq
        {
            get
            {
                // The typed row sequence that enumeration, search, copy and removal walk over.
                return this.Rows.Cast<ViewRow<T>>();
            }
        }

        [DoNotObfuscate]
        internal virtual ViewRowCollection<T> CreateRowCollection()
        {
            // Builds a typed row collection over this view's front end.
            return new ViewRowCollection<T>(this.FrontEnd);
        }

        internal View(ViewImpl<T> rootOp)
            : base(rootOp)
        { }

        public IEnumerator<T> GetEnumerator()
        {
            // Yields each row's Item in row order, reading the rows lazily as the enumerator
            // advances.
            foreach (var row in RowSeq)
            {
                yield return row.Item;
            }
        }

        // Collection support

        void ICollection<T>.Add(T item)
        {
            // The view is read-only through IList<T>; adding throws the exception that
            // AttemptUpdate returns.
            throw AttemptUpdate();
        }

        public bool Contains(T item)
        {
            // Linear scan that compares with each row's ItemIs, so the cost grows with the row
            // count.
            foreach (var i in RowSeq)
                if (i.ItemIs(item))
                    return true;
            return false;
        }

        void ICollection<T>.CopyTo(T[] array, int arrayIndex)
        {
            // Argument validation happens before the empty check, so a bad array or index is
            // rejected even when the view has no rows.
            array.CheckCopyToArgs(arrayIndex, this.Count);
            if (this.Count == 0)
                return;

            // Items are written in row order starting at arrayIndex.
            foreach (var i in RowSeq)
                array[arrayIndex++] = i.Item;
        }

        bool ICollection<T>.Remove(T item)
        {
            return this.Remove(item);
        }

        private bool Remove(T item)
        {
            // Finds the row that holds the item; no match returns false without touching the row
            // collection.
            var i = RowSeq.FindRow(item);
            if (i == null)
                return false;

            // Removal goes through the row collection, so it follows the row collection's update
            // rules rather than editing items directly.
            return this.Rows.Remove(i);
        }

        /// <summary>
        /// Delegates to the non-generic IList.Clear implemented by the base view.
        /// </summary>
        void ICollection<T>.Clear() { ((IList)this).Clear(); }

        // List support

        void IList<T>.Insert(int index, T item)
        {
            throw AttemptUpdate();
        }

        public T this[int ordinal]
        {
            get
            {
                // Reads the row at the given ordinal and casts its stored value to T.
                return (T)this.Rows[ordinal].ValueInternal;
            }
        }

        T IList<T>.this[int index]
        {
            get { return this[index]; }
            set { throw AttemptUpdate(); }
        }

        public int IndexOf(T item)
        {
            int result;
            // The returned index is whatever FindRow writes to its out parameter, including the
            // not-found case.
            RowSeq.FindRow(item, out result);
            return result;
        }

        void IList<T>.RemoveAt(int index)
        {
            ((IList)this).RemoveAt(index);
        }

        // Observable source support

        private IObservableSource<ViewRow> RowsObservableSource
        {
            get { return this.Rows; }
        }

        bool IObservableSource<T>.IsDeletedStateAvailable
        {
            get { return this.RowsObservableSource.IsDeletedStateAvailable; }
        }

        public event EventHandler<SourceChangeEventArgs<T>> Changed
        {
            // Adding materializes the view and records the listener before storing the handler;
            // removing does the same steps in reverse. Synchronized serializes add and remove on
            // this instance.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.EnsureMaterialized(false); OnListenersChanged(value, true); _changed += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _changed -= value; OnListenersChanged(value, false); }
        }

        void IObservableSource<T>.EnableItemOrdinals()
        {
            EnableItemOrdinals();
        }

        internal override void EnableItemOrdinals()
        {
            // Ordinal support is managed by the row collection, not by this wrapper.
            RowsObservableSource.EnableItemOrdinals();
        }

        bool IObservableSource<T>.SupportsItemOrdinals
        {
            get { return this.RowsObservableSource.SupportsItemOrdinals; }
        }

        Func<T> IObservableSource<T>.CreateNew
        {
            // New items are produced by the root operator's CreateNewItem delegate.
            get { return RootOp.CreateNewItem; }
        }

        internal ViewArgument<T> ToArg()
        {
            return RootOp.ToArg();
        }

        [DoNotObfuscate]
        internal UnaryViewArguments<T> MakeUnaryViewArgs()
        {
            return RootOp.MakeUnaryViewArgs();
        }

        /// <summary>
        /// The binary result is an update target when either side is one; this path does not reject
        /// the case where both sides are.
        /// </summary>
        private BinaryViewArgs<T, TInner> MakeBinaryViewArgs<TInner>(ViewImpl<TInner> inner)
        {
            return new BinaryViewArgs<T, TInner>
            {
                Outer = this.ToArg(),
                Inner = inner.ToArg(),
                IsUpdateTarget = this.IsUpdateTarget || inner.IsUpdateTarget,
            };
        }

        private JoinViewArgs<T, TInner, TKey> MakeJoinArgs<TInner, TKey>(
            Expression<Func<T, TKey>> outerKeySelector,
            ViewImpl<TInner> inner,
            Expression<Func<TInner, TKey>> innerKeySelector)
        {
            // Joins refuse two update targets and throw before any join arguments are built.
            if (this.IsUpdateTarget && inner.IsUpdateTarget)
            {
                throw new InvalidOperationException(EMLiveViews.BinaryView_BothArgumentsAreUpdateTargets);
            }

            var args = new JoinViewArgs<T, TInner, TKey>
            {
                Outer = new JoinSide<T, TKey>(this.RootOp, outerKeySelector.ToFunc()),
                Inner = new JoinSide<TInner, TKey>(inner, innerKeySelector.ToFunc()),
                IsUpdateTarget = this.IsUpdateTarget || inner.IsUpdateTarget,
            };

            return args;
        }

        private UnaryTransformation<T, TResult> CreateTransformation<TResult>(Expression<Func<T, TResult>> function)
        {
            // Compiles the expression and pairs it with the root operator's result info.
            return new UnaryTransformation<T, TResult>(function.ToFunc(), this.RootOp.ResultInfo, true);
        }

        private BinaryTransformation<T, TInner, TResult> CreateTransformation<TInner, TResult>(Expression<Func<T, TInner, TResult>> function, ViewImpl<TInner> innerView)
        {
            // A null inner view, as in the dependent SelectMany path, gives null inner result
            // info.
            var innerResultInfo = innerView == null ? null : innerView.ResultInfo;
            return new BinaryTransformation<T, TInner, TResult>(function.ToFunc(), this.RootOp.ResultInfo, innerResultInfo);
        }

        public View<TResult> Select<TResult>(Expression<Func<T, TResult>> selector)
        {
            Argument.NotNull(selector, "selector");

            // Select(v => v) is treated as a cast: it returns this same view without loading and
            // without building a projection.
            if (ReferenceEquals(selector.Parameters[0], selector.Body))
            {
                // Dealing with Select(v => v) - which actually is Cast<TResult>() operation

                var cast = this as View<TResult>;
                return cast;
            }

            this.OnExpectedToBeLoaded();

            // When the source does not preserve order, the projection is built as a set; otherwise
            // it is a list that carries the source order setting forward.
            if (RootOp.OrderForNewOperators == ViewOrder.NotPreserved)
            {
                // If parent view does not preserve row order, the projection is a set
                return new ProjectionSetView<T, TResult>(this.MakeUnaryViewArgs(), this.CreateTransformation(selector)).Wrapper;
            }

            return new ProjectionListView<T, TResult>(this.MakeUnaryViewArgs(), this.CreateTransformation(selector), RootOp.OrderForNewOperators).Wrapper;
        }

        public View<T> Where(Expression<Func<T, bool>> predicate)
        {
            Argument.NotNull(predicate, "predicate");

            this.OnExpectedToBeLoaded();

            // Preserved order gives an ordered selection list, PartiallyPreserved gives a plain
            // selection list, and NotPreserved gives a selection set.
            var order = RootOp.OrderForNewOperators;
            ViewImpl<T> impl;
            switch (order)
            {
                case ViewOrder.Preserved:
                    impl = new OrderedSelectionListView<T>(this.MakeUnaryViewArgs(), predicate.ToFunc(), true);
                    break;
                case ViewOrder.PartiallyPreserved:
                    // In this branch the order comparison is always true, so the selection list is
                    // always created with its flag set.
                    impl = new SelectionListView<T>(this.MakeUnaryViewArgs(), predicate.ToFunc(), order == ViewOrder.PartiallyPreserved);
                    break;
                case ViewOrder.NotPreserved:
                    impl = new SelectionSetView<T>(this.MakeUnaryViewArgs(), predicate.ToFunc());
                    break;

                default:
                    // Reached only for an unexpected ViewOrder value.
                    Ensure.Fail();
                    return null;
            }

            return impl.Wrapper;
        }

        public View<TResult> Join<TInner, TKey, TResult>(
            IObservableSource<TInner> inner,
            Expression<Func<T, TKey>> outerKeySelector,
            Expression<Func<TInner, TKey>> innerKeySelector,
            Expression<Func<T, TInner, TResult>> resultSelector)
        {
            Argument.NotNull(inner, "inner");
            Argument.NotNull(outerKeySelector, "outerKeySelector");
            Argument.NotNull(innerKeySelector, "innerKeySelector");
            Argument.NotNull(resultSelector, "resultSelector");

            this.OnExpectedToBeLoaded();

            // The inner source is always turned into a set view, and the equi-join result is a set
            // whatever the order of the outer view.
            var innerSetView = inner.AsSetView();
            var args = this.MakeJoinArgs(outerKeySelector, innerSetView, innerKeySelector);

            var joinView = new EquiJoinSetView<T, TInner, TKey, TResult>(args, this.CreateTransformation(resultSelector, innerSetView));
            return joinView.Wrapper;
        }

        public View<TResult> GroupJoin<TInner, TKey, TResult>(
            IObservableSource<TInner> inner,
            Expression<Func<T, TKey>> outerKeySelector,
            Expression<Func<TInner, TKey>> innerKeySelector,
            Expression<Func<T, GroupView<TKey, TInner>, TResult>> resultSelector)
        {
            Argument.NotNull(inner, "inner");
            Argument.NotNull(outerKeySelector, "outerKeySelector");
            Argument.NotNull(innerKeySelector, "innerKeySelector");
            Argument.NotNull(resultSelector, "resultSelector");

            this.OnExpectedToBeLoaded();

            var innerSetView = inner.AsSetView();
            var args = this.MakeJoinArgs(outerKeySelector, innerSetView, innerKeySelector);
            // The group-join transformation receives the result info of both the outer view and
            // the inner view.
            var tr = new GroupJoinView<T, TInner, TKey, TResult>.GroupJoinTransformation(resultSelector.ToFunc(), this.RootOp.ResultInfo, innerSetView.ResultInfo);

            var joinView = new GroupJoinSetView<T, TInner, TKey, TResult>(args, tr);
            return joinView.Wrapper;
        }

        public OrderedView<T> OrderBy<TKey>(Expression<Func<T, TKey>> keySelector)
        {
            return OrderBy(keySelector, true);
        }

        public OrderedView<T> OrderByDescending<TKey>(Expression<Func<T, TKey>> keySelector)
        {
            return OrderBy(keySelector, false);
        }

        internal OrderedView<T> OrderBy<TKey>(Expression<Func<T, TKey>> keySelector, bool ascending)
        {
            Argument.NotNull(keySelector, "keySelector");

            this.OnExpectedToBeLoaded();

            // Builds a single ordering key segment; ascending is true for OrderBy and false for
            // OrderByDescending.
            var key = new OrderingKeySegment<T, TKey>(keySelector.ToFunc(), ascending);
            var orderedView = new OrderingViewImpl<T>(this.MakeUnaryViewArgs(), key);
            return orderedView.Wrapper;
        }

        public View<GroupView<TKey, T>> GroupBy<TKey>(Expression<Func<T, TKey>> keySelector)
        {
            Argument.NotNull(keySelector, "keySelector");
            this.OnExpectedToBeLoaded();

            // Grouping without an element selector keeps each source item unchanged through the
            // shared identity transformation.
            UnaryTransformation<T, T> identity = IdentityUnaryTransformation<T>.Instance;
            return new GroupingListView<T, TKey, T>(this.MakeUnaryViewArgs(), keySelector.ToFunc(), identity).Wrapper;
        }

        public View<GroupView<TKey, TElement>> GroupBy<TKey, TElement>(Expression<Func<T, TKey>> keySelector, Expression<Func<T, TElement>> elementSelector)
        {
            Argument.NotNull(keySelector, "keySelector");
            Argument.NotNull(elementSelector, "elementSelector");
            this.OnExpectedToBeLoaded();

            return new GroupingListView<T, TKey, TElement>(this.MakeUnaryViewArgs(), keySelector.ToFunc(), this.CreateTransformation(elementSelector)).Wrapper;
        }

        public View<TResult> GroupBy<TKey, TElement, TResult>(
                            Expression<Func<T, TKey>> keySelector,
                            Expression<Func<T, TElement>> elementSelector,
                            Expression<Func<TKey, IEnumerable<TElement>, TResult>> resultSelector)
        {
            // Only resultSelector is checked here; the key and element selectors are checked by
            // the two-argument GroupBy called below.
            Argument.NotNull(resultSelector, "resultSelector");

            // Rewrites (key, elements) => body into g => body, replacing the key parameter with
            // g.Key and the elements parameter with g cast to IEnumerable<TElement>. For example,
            // (k, es) => es.Count() becomes g => ((IEnumerable<TElement>)g).Count(). The result is
            // then applied as a Select over the grouped view.
            var param = Expression.Parameter(typeof(GroupView<TKey, TElement>), "g");

            var keyProperty = Expression.Property(param, "Key");
            var items = Expression.Convert(param, typeof(IEnumerable<TElement>));

            var lambdaBody = resultSelector.Body.Replace(x =>
            {
                if (ReferenceEquals(x, resultSelector.Parameters[0]))
                {
                    return keyProperty;
                }
                else if (ReferenceEquals(x, resultSelector.Parameters[1]))
                {
                    return items;
                }
                else
                {
                    return ExpressionExtensions.Nothing;
                }
            });

            var converter = Lambda.Function<GroupView<TKey, TElement>, TResult>(lambdaBody, param);

            var group = GroupBy(keySelector, elementSelector);
            var view = group.Select(converter);
            return view;
        }

        public View<TResult> SelectMany<TCollection, TResult>(
            Expression<Func<T, IObservableSource<TCollection>>> collectionSelector,
            Expression<Func<T, TCollection, TResult>> resultSelector)
        {
            Argument.NotNull(collectionSelector, "collectionSelector");
            Argument.NotNull(resultSelector, "resultSelector");
            this.OnExpectedToBeLoaded();

            ViewImpl<TResult> selectManyView;
            // A selector that uses its parameter, such as c => c.Orders, is expanded for each
            // outer item. A selector that does not use it is evaluated once here to a fixed
            // source, and the result is a Cartesian product with that source.
            if (collectionSelector.IsDependentOnParameters())
            {
                var transformation = this.CreateTransformation(resultSelector, null);
                selectManyView = new ExpansionSetView<T, TCollection, TResult>(this.MakeUnaryViewArgs(), collectionSelector.ToFunc(), transformation);
            }
            else
            {
                var innerSetView = collectionSelector.Body.Eval<IObservableSource<TCollection>>().AsSetView();
                var transformation = this.CreateTransformation(resultSelector, innerSetView);
                selectManyView = new CartesianProductSetView<T, TCollection, TResult>(this.MakeBinaryViewArgs(innerSetView), transformation);
            }

            return selectManyView.Wrapper;
        }

        public View<TResult> SelectMany<TResult>(Expression<Func<T, IObservableSource<TResult>>> selector)
        {
            Argument.NotNull(selector, "selector");
            this.OnExpectedToBeLoaded();

            ViewImpl<TResult> selectManyView;
            // This transformation returns the inner item, so each result is an element of the
            // selected collections.
            var transformation = SecondParameterBinaryTransformation<T, TResult>.Instance;
            if (selector.IsDependentOnParameters())
            {
                selectManyView = new ExpansionSetView<T, TResult, TResult>(this.MakeUnaryViewArgs(), selector.ToFunc(), transformation);
            }
            else
            {
                var innerSetView = selector.Body.Eval<IObservableSource<TResult>>().AsSetView();
                selectManyView = new CartesianProductSetView<T, TResult, TResult>(this.MakeBinaryViewArgs(innerSetView), transformation);
            }

            return selectManyView.Wrapper;
        }

        public View<T> Concat(IObservableSource<T> second)
        {
            Argument.NotNull(second, "second");
            this.OnExpectedToBeLoaded();

            // The second source is made live with preserved order. The result is a set when either
            // side does not preserve order, and an ordered list only when both sides do.
            var secondView = second.AsLive(ViewOrder.Preserved);
            if (RootOp.OrderForNewOperators == ViewOrder.NotPreserved || secondView.RootOp.OrderForNewOperators == ViewOrder.NotPreserved)
            {
                // If either side does not preserve row order, the result is a set
                return new ConcatSetView<T>(this.MakeBinaryViewArgs(secondView.RootOp)).Wrapper;
            }

            return new ConcatListView<T>(this.MakeBinaryViewArgs(secondView.RootOp)).Wrapper;
        }

        public View<T> Union(IObservableSource<T> second)
        {
            Argument.NotNull(second, "second");
            this.OnExpectedToBeLoaded();

            var secondView = second.AsLive(ViewOrder.Preserved);

            // The union is always a set view, whatever the order of either side.
            var unionView = new UnionSetView<T>(this.MakeBinaryViewArgs(secondView.RootOp));
            return unionView.Wrapper;
        }

        public View<TResult> AttachView<TResult>(Func<View<T>, View<TResult>> selector)
        {
            // Uses the singleton key, so only one attached view can exist when this overload is
            // used.
            return AttachView(ViewImpl._singletonAttachedObjectKey, selector);
        }

        public View<TResult> AttachView<TResult>(object subqueryId, Func<View<T>, View<TResult>> selector)
        {
            // Views are cached by subqueryId. Calling again with the same id returns the stored
            // view without calling selector. A stored object of another type causes an
            // ArgumentException naming the id, the stored type and the requested type.
            Argument.NotNull(subqueryId, "subqueryId");
            Argument.NotNull(selector, "selector");

            object result;
            if (RootOp.UserAttachedObjects.TryGetValue(subqueryId, out result))
            {
                try
                {
                    return (View<TResult>)result;
                }
                catch (InvalidCastException)
                {
                    var resultTypes = result.GetType();
                    throw new ArgumentException(StringExtensions.InvariantFormat(EMLiveViews.View_AttachView_InvalidKey, subqueryId, resultTypes, typeof(View<TResult>)), "subqueryId");
                }
            }

            // Reference comparison on object. The singleton key may only be used when nothing is
            // attached, and a caller key is refused once the singleton key is present.
            if (subqueryId == ViewImpl._singletonAttachedObjectKey)
            {
                if (RootOp.UserAttachedObjects.Count > 0)
                {
                    throw new InvalidOperationException(EMLiveViews.View_AlreadyHasAttachedViews);
                }
            }
            else if (RootOp.UserAttachedObjects.ContainsKey(ViewImpl._singletonAttachedObjectKey))
            {
                throw new InvalidOperationException(EMLiveViews.View_AlreadyHasAttachedViews);
            }

            // The selector runs with this view as its argument, and its result must not already be
            // attached to another view.
            var newView = selector(this);

            if (newView.RootOp.IsAttachedToAnotherView)
            {
                throw new InvalidOperationException(EMLiveViews.View_IsAlreadyAttached);
            }

            // The view is recorded under its id before being attached to this root operator.
            RootOp.UserAttachedObjects.Add(subqueryId, newView);

            newView.RootOp.AttachTo(RootOp);

            return newView;
        }

        public AggregationView<T, TResult> AttachAggregationView<TResult>(
            object subqueryId,
            Func<View<T>, AggregationView<T, TResult>> selector)
        {
            // Goes through AttachView, so the same id caching and singleton rules apply, and the
            // result is cast back to the aggregation view type.
            return (AggregationView<T, TResult>)AttachView(subqueryId, v => selector(v));
        }

        public AggregationView<T, TResult> AttachAggregationView<TResult>(Func<View<T>, AggregationView<T, TResult>> selector)
        {
            return AttachAggregationView(ViewImpl._singletonAttachedObjectKey, selector);
        }

        #region Native view

        internal override void OnViewInitialized()
        {
            base.OnViewInitialized();

            // The handler is declared first and assigned afterwards so that the lambda can
            // unsubscribe itself after it has run once.
            EventHandler moveToFirst = null;
            moveToFirst = (_, __) =>
            {
                ((ICollectionView)this).Refresh();
                this.MoveToFirst();
                FrontEnd.RowCollectionInitialized -= moveToFirst;
            };

            // If the row collection is already initialized, the refresh and move to first happen
            // at once; otherwise they wait for the RowCollectionInitialized event.
            if (FrontEnd.IsRowCollectionInitialized)
            {
                moveToFirst(null, null);
                return;
            }

            FrontEnd.RowCollectionInitialized += moveToFirst;
        }

        #endregion Native view

        internal override View<object> AsDynamicCore()
        {
            // A dynamic view can only be derived from a root operator that has a result
            // transformation.
            if (RootOp.Transformation == null)
            {
                throw new NotSupportedException(EMLiveViews.View_NoResultSelector);
            }

            // An object view whose items are already enhanced is returned unchanged.
            if (this as View<object> != null && RootOp.ItemsAreEnhanced)
            {
                return (View<object>)(object)this;
            }

            var predefinedFunction = RootOp.Transformation.Function;

            var dynFunction = ViewItemEnhancement.ConvertToDynamic(predefinedFunction);

            // A null result from ConvertToDynamic means the result selector cannot be converted,
            // and the error message reports the function.
            if (dynFunction == null)
            {
                throw new NotSupportedException(StringExtensions.InvariantFormat(EMLiveViews.View_ResultSelectorWithAnonymousTypeExpected, predefinedFunction));
            }

            // Clones the root operator with the dynamic function and returns the clone's wrapper
            // as the new view.
            var dynView = RootOp.Clone<object>(dynFunction).Wrapper;
            return dynView;
        }

        public override string ToString()
        {
            return this.RootOp.ToString();
        }

        internal override void IncreaseListenerCount(Delegate handler)
        {
            // Listener counts are kept by the root operator; this view only forwards each handler.
            this.RootOp.IncreaseListenerCount(handler);
        }

        internal override void DecreaseListenerCount(Delegate handler)
        {
            this.RootOp.DecreaseListenerCount(handler);
        }
    }
}
