/*
 * Base for views that expand each outer source row into a collection and project every (outer
 * item, collection item) pair through a two-parameter result selector. A dictionary maps each
 * outer row to an Entry holding the selected collection, the outer item and an inner ResultView.
 * That inner view's one-parameter transformation has the outer item bound in by
 * ParameterSubstitutor. Inner views forward their changes to innerView_Changed, and their listener
 * sets depend on this view's listeners. MaintainFromLogs drives maintenance: a reset log rebuilds
 * everything, while other logs go through ProcessLog. Subclasses supply counting and events
 * through the abstract members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Diagnostics;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.Threading;
using C1.LiveLinq.Optimization.LogicalOperators;
using System.ComponentModel;
using C1.LiveLinq.LiveViews.Transformation;
using C1.LiveLinq.LiveViews.Projection;
using C1.LiveLinq.Utils;

namespace C1.LiveLinq.LiveViews.SelectMany
{
	internal abstract class ExpansionView<TSource, TCollection, TResult> : UnaryView<TSource, TResult>
	{
		private static readonly bool Tracing = Trace.IsEnabledFor(typeof(ExpansionView<,,>));
		protected BinaryTransformation<TSource, TCollection, TResult> _transformation;
		protected Dictionary<ViewRow<TSource>, Entry> _views;
		/// <summary>
		/// True only while MaintainInnerViews walks the views with a change map.
		/// </summary>
		internal bool _maintainingInnerViews;
		/// <summary>
		/// Nesting depth of MaintainFromLogs, used to tell the outermost call from re-entrant ones.
		/// </summary>
		private int _maintaining;

		protected abstract void AddRows(ResultView rows);
		protected abstract void ClearRows();
		protected abstract void ProcessCollectionChanged(Entry entry, IObservableSource<TCollection> collection);
		protected abstract void ProcessRemoved(ViewRow<TSource> row, int ordinal);
		protected abstract void innerView_Changed(object sender, RowChange<TResult> change);

		public Function<TSource, IObservableSource<TCollection>> CollectionSelector { get;	private set; }

		public override Transformation.Transformation<TResult> Transformation
		{
			get { return _transformation; }
		}

		public override OperatorType OpType
		{
			get { return OperatorType.Expansion; }
		}

		internal override bool ProducesNewRows
		{
			get { return true; }
		}

		protected ExpansionView(UnaryViewArguments<TSource> args, Function<TSource, IObservableSource<TCollection>> collectionSelector, BinaryTransformation<TSource, TCollection, TResult> transformation)
			: base(args)
		{
			this.CollectionSelector = collectionSelector;
			_transformation = transformation;
			_transformation.Owner = this;
		}

		protected override void Initialize()
		{
			// The capacity is the current outer row count, since there is one entry per outer row.
			_views = new Dictionary<ViewRow<TSource>, Entry>(Source.View.Count);
			base.Initialize();
		}

		/// <summary>
		/// Resets the count, disposes every inner view and then builds one entry per current outer
		/// row. No change events are raised here.
		/// </summary>
		protected override void RebuildCore()
		{
			this.ClearRows();

			foreach (var entry in _views.Values)
				StopListening(entry.InnerView);
			_views.Clear();

			foreach (var row in Source.View)
			{
				var entry = this.CreateEntry(row);
				// The inner view is brought up to date before AddRows counts its rows.
				entry.InnerView.Maintain(false);
				this.AddRows(entry.InnerView);
				try
				{
					_views.Add(row, entry);
				}
				catch (ArgumentException)
				{
					// A duplicate outer row makes Dictionary.Add throw ArgumentException, which is
					// reported as an InvalidOperationException.
					throw new InvalidOperationException(EMLiveViews.LiveViews_DuplicatesNotSupported.InvariantFormat(row));
				}
				StartListening(entry.InnerView);
			}
		}

		protected Entry GetEntry(ViewRow<TSource> row)
		{
			Entry entry;
			if (!_views.TryGetValue(row, out entry))
				throw new InvalidOperationException(EMCommon.ObservableSource_ItemWasNotAdded.InvariantFormat(row));

			return entry;
		}

		protected Function<TCollection, TResult> SubstituteParameter(ViewRow<TSource> item)
		{
			// Yields a one-parameter function over collection items, with the outer row fixed.
			return new ParameterSubstitutor(_transformation.Function, item);
		}

		protected Entry CreateEntry(ViewRow<TSource> outer, IObservableSource<TCollection> inners)
		{
			var transformation = new UnaryTransformation<TCollection, TResult>(SubstituteParameter(outer), this.Source.View.ResultInfo,
				enhanceTypes: false);
			return new Entry
			{
				Item = outer.Item,
				Collection = inners,
				InnerView = CreateInnerView(outer, inners, transformation)
			};
		}

		protected Entry CreateEntry(ViewRow<TSource> row)
		{
			return this.CreateEntry(row, this.SelectCollection(row.Item));
		}

		protected ResultView CreateInnerView(ViewRow<TSource> outer, IObservableSource<TCollection> inners, UnaryTransformation<TCollection, TResult> transformation)
		{
			// A selector that returns null still gets an inner view, built over a stub source.
			inners = inners ?? new ObservableSourceStub<TCollection>();

			var args = new UnaryViewArguments<TCollection> { Source = inners.AsSetView().ToArg() };
			var innerView = this.CreateInnerViewCore(outer, args, transformation);
			innerView.EnsureInitialized();
			return innerView;
		}

		protected virtual ResultView CreateInnerViewCore(ViewRow<TSource> outer, UnaryViewArguments<TCollection> args, UnaryTransformation<TCollection, TResult> transformation)
		{
			return new ResultView(this, outer, args, transformation);
		}

		public IObservableSource<TCollection> SelectCollection(TSource item)
		{
			try
			{
				return CollectionSelector.Invoke(item);
			}
			catch (Exception ex)
			{
				// Any exception from the selector is wrapped, with the original kept as the inner
				// exception.
				throw new InvalidOperationException(EMCommon.Exception_InCollectionSelector, ex);
			}
		}

		protected virtual void MaintainInnerViews(ChangeMap<TSource> except)
		{
			// Without a map, every inner view is simply maintained. With a map, an outer row
			// marked Replace or Modify has its results refreshed and, unless pinned, its
			// collection selected again. Replace always swaps in a new inner view; Modify swaps
			// only when the selected collection is a different reference. If there was no swap but
			// the inner source has pending log entries, a rebuild is posted to the trampoline
			// instead of being run inline.
			if (except != null)
			{
				_maintainingInnerViews = true;
				try
				{
					foreach (var kvp in _views)
					{
						Action maintainView = null;

						var sourceItem = kvp.Key;
						var entry = kvp.Value;
						var view = entry.InnerView;
						ChangeMap<TSource>.Entry change;
						if (except.TryGetValue(sourceItem, out change) && (change.Type == RowChangeType.Replace || change.Type == RowChangeType.Modify))
						{
							UpdateAllItemsBecauseOfOuterModification(view);

							bool isCollectionChanged = false;
							if (!sourceItem.IsPinned) // Pinned source items can not be updated, so no need to re-build collections from them
							{
								var collection = SelectCollection(sourceItem.Item);
								if (change.Type == RowChangeType.Replace || !ReferenceEquals(collection, entry.Collection)) // ! is here because != calls EqualityComparer static constructor
								{
									ProcessCollectionChanged(entry, collection);
									isCollectionChanged = true;
								}
							}

							if (!isCollectionChanged && view.SourceLogsHasChanges)
							{
								Trampoline.Current.Post(maintainView ?? (maintainView = () =>
								{
									// The view may have been disposed by StopListening before the
									// posted action runs.
									if (view.IsDisposedOrDisposing) return;
									Trace.WriteLineIf(Tracing, "View source has new change log entries. Going to Rebuild the view");
									// The snapshot lets innerView_Changed report per-row removals
									// and additions for the Reset this rebuild produces.
									view.RowsBeforeRebuild = view.ToArray();
									try
									{
										view.Rebuild();
									}
									finally
									{
										view.RowsBeforeRebuild = null;
									}
								}));
							}
						}
						else
						{
							Trace.WriteLineIf(Tracing, "Item {0} is not modified. Going to maintain the view", sourceItem);
							view.Maintain(false);
						}
					}
				}
				finally
				{
					_maintainingInnerViews = false;
				}
			}
			else
			{
				foreach (var entry in _views.Values)
					entry.InnerView.Maintain(false);
			}
		}

		private void UpdateAllItemsBecauseOfOuterModification(ResultView view)
		{
			// When the transformation keeps a reference to the outer argument, each inner result
			// is reported as modified, at positions 0, 1, 2 and so on.
			if (_transformation.PreservesRefToOuterArg)
			{
				var i = 0;
				foreach (var row in view)
					innerView_Changed(view, RowChange<TResult>.Modification(row, i++));
			}
			view.ProcessResultSelectorChanged();
		}

		public override ViewMaintenanceMode MaintenanceMode
		{
			get
			{ return base.MaintenanceMode; }
			set
			{
				// Does nothing when the value is unchanged. _views is null until Initialize runs.
				if (base.MaintenanceMode == value) return;
				if (_views != null)
				{
					foreach (var entry in _views.Values)
						entry.InnerView.MaintenanceMode = ViewMaintenanceMode.Default;
				}
				try
				{
					base.MaintenanceMode = value;
				}
				finally
				{
					if (_views != null)
					{
						foreach (var entry in _views.Values)
							entry.InnerView.MaintenanceMode = base.MaintenanceMode;
					}
				}
			}
		}

		protected void StartListening(ResultView view)
		{
			// The dependency is disposed again in StopListening.
			view._listenerDependency = view.Listeners.AddDependency(Listeners);
			view.MaintenanceMode = this.MaintenanceMode;
		}

		protected void StopListening(ResultView view)
		{
			// _listenerDependency defaults to Disposable.Empty, so this also works for a view that
			// was never started. The view is disposed here and must not be reused.
			view._listenerDependency.Dispose();
			view.Dispose();
		}

		protected virtual void ProcessAdded(ViewRow<TSource> row)
		{
			var entry = this.CreateEntry(row);
			// The ordinal is taken before the new rows are counted, so they are numbered after the
			// existing ones. With 7 rows and 3 inner rows, the events use 7, 8 and 9.
			var eventOrdinal = this.Count;
			try
			{
				_views.Add(row, entry);
			}
			catch (ArgumentException)
			{
				throw new InvalidOperationException(EMLiveViews.LiveViews_DuplicatesNotSupported.InvariantFormat(row));
			}
			entry.InnerView.Maintain(false);
			AddRows(entry.InnerView);
			Trace.WriteLineIf(Tracing, "Start listening inner view of row {0}", row);
			Trace.WriteLineIf(Tracing, "Maintenance mode = {0}", entry.InnerView.MaintenanceMode);
			StartListening(entry.InnerView);
			RaiseEvents(entry, RowChangeType.Add, eventOrdinal);
		}

		internal sealed override bool MaintainFromLogs()
		{
			// Only the outermost call maintains the inner views when the source has no log; nested
			// calls skip inner maintenance.
			var isRootEntry = _maintaining == 0;
			_maintaining++;
			try
			{
				// The source keeps item order in its log only when this view preserves order.
				var changes = this.Source.GetChanges(preserveItemOrder: this.Order == ViewOrder.Preserved);
				if (changes == null) // Does not produce log - ignoring
				{
					if (isRootEntry)
						MaintainInnerViews(null);
					return false;
				}
				else if (changes.IsReset)
				{
					Rebuild();
					// Only the rebuild path returns true.
					return true;
				}
				else
				{
					ProcessLog(changes);
					return false;
				}
			}
			finally
			{
				_maintaining--;
			}
		}

		protected override void ProcessLog(SourceChanges<TSource> changes)
		{
			Trace.WriteLineIf(Tracing, "Processing change log");
			// Expects a set change log; a different log type would leave setChanges null.
			var setChanges = changes as SourceChanges<TSource>.SetChanges;
			var map = setChanges._changes;
			Trace.WriteAllIf(Tracing, "Change log", changes);
			bool hasStandaloneModifications = false;

			// Removals are handled first, with no position. Modifications only set a flag here.
			foreach (var change in map)
			{
				var modificationType = change.Value.Type;
				if (modificationType == RowChangeType.Remove)
				{
					var item = change.Key;
					Trace.WriteLineIf(Tracing, "Item removed: {0}", item);
					this.ProcessRemoved(item, -1);
				}
				else if (modificationType == RowChangeType.Modify || modificationType == RowChangeType.Replace)
					hasStandaloneModifications = true;
			}
			this.MaintainInnerViews(hasStandaloneModifications ? map : null); // We can't ignore modifications and we have to update inner rows even if order doesn't matter (consider a.SelectMany(x->x.inner.OrderBy(y:>y.A)).OrderBy(x:>x.B) case when we modify x.B)

			// Additions come after MaintainInnerViews, so a newly added outer row is maintained
			// once, by ProcessAdded, and not again by the loop over _views.
			foreach (var change in changes)
			{
				if (change.Type == RowChangeType.Add)
				{
					Trace.WriteLineIf(Tracing, "Item added: {0}", change.Row);
					ProcessAdded(change.Row);
				}
			}
		}

		protected void RaiseEvents(Entry entry, RowChangeType changeType, int ordinalStart)
		{
			RaiseEvents(entry.InnerView, changeType, ordinalStart);
		}

		protected void RaiseEvents(IEnumerable<ViewRow<TResult>> rows, RowChangeType changeType, int ordinalStart)
		{
			// Each row gets the next ordinal, counting up from ordinalStart.
			foreach (var row in rows)
				OnChanged(row, changeType, ordinalStart++);
		}

		public override void InitUpdaterProperties(UpdaterProperty[] properties)
		{
			_transformation.InitUpdaterProperties(Source.View, UpdateSide.Outer, properties);
		}

		public override Func<TResult> CreateNewItem
		{
			get
			{
				// To probe support, this getter creates a source item and runs the selector on it.
				if (Source.View.CreateNewItem != null && SelectCollection(Source.View.CreateNewItem()).CreateNew != null)
					return CreateNewResult;
				return null;
			}
		}

		/// <summary>
		/// Rechecks both conditions on each call, because they can change after CreateNewItem was
		/// read. It throws InvalidOperationException if either condition no longer holds.
		/// </summary>
		private TResult CreateNewResult()
		{
			if (Source.View.CreateNewItem == null)
				throw new InvalidOperationException(EMCommon.CreateNew_IsDirty);
			var item = Source.View.CreateNewItem();
			var collection = SelectCollection(item);
			if (collection.CreateNew == null)
				throw new InvalidOperationException(EMCommon.CreateNew_IsDirty);
			return _transformation.Transform(item, collection.CreateNew());
		}

		protected override List<KeyValuePair<int?, LambdaExpression>> GetUsedExpressions()
		{
			var expressions = new List<KeyValuePair<int?, LambdaExpression>>();
			// The collection selector is reported under index 0.
			expressions.Add(0, CollectionSelector.Expression);
			return expressions;
		}

		protected class Entry
		{
			public IObservableSource<TCollection> Collection;
			public ResultView InnerView;
			public TSource Item;
		}

		/// <summary>
		/// Projection over one outer row's collection. Its rows are ResultRows that point back to
		/// the outer row. Changes are passed to the owner unless this view is disposing.
		/// </summary>
		protected class ResultView : ProjectionSetView<TCollection, TResult>
		{
			/// <summary>
			/// Non-null only while a rebuild posted by MaintainInnerViews is running.
			/// </summary>
			internal ViewRow<TResult>[] RowsBeforeRebuild;
			public ViewRow<TSource> OuterRow { get; private set; }
			internal IDisposable _listenerDependency = Disposable.Empty;
			internal readonly ExpansionView<TSource, TCollection, TResult> _owner;

		    public ResultView(
				ExpansionView<TSource, TCollection, TResult> owner,
				ViewRow<TSource> outer,
				UnaryViewArguments<TCollection> inner,
				UnaryTransformation<TCollection, TResult> transformation)
				: base(inner, transformation)
			{
				_owner = owner;
				OuterRow = outer;
			}

			protected override UnaryView<TCollection, TResult> Clone(UnaryViewArguments<TCollection> args)
			{
				return new ResultView(_owner, OuterRow, args, _transformation.Clone());
			}

			protected override UnaryRow<TCollection, TResult> CreateRow(ViewRow<TCollection> source, TResult result)
			{
				return new ResultRow(OuterRow, source, result, _owner);
			}

			protected override void SendChange(RowChange<TResult> change)
			{
				if (!IsDisposedOrDisposing)
					_owner.innerView_Changed(this, change);
			}
		}

		protected class ResultRow : UnaryRow<TCollection, TResult>, IExpansionResultRow
		{
			public ViewRow<TSource> Outer;
			public ViewRow<TCollection> Inner { get { return Source; } }

			/// <summary>
			/// Falls back to a default value when there is no outer row.
			/// </summary>
			internal override object ArgItem1 { get { return Outer == null ? (object)default(TCollection) : Outer.ValueInternal; } }

			/// <summary>
			/// Rows created by AddNew have no inner row, so this returns the default collection
			/// value.
			/// </summary>
			internal override object ArgItem2 { get { return Inner == null ? default(TCollection) : Inner.Item; } }

			internal override bool HasSameSourceAs(ViewRow other)
			{
				return Outer.HasSameSourceAs(other);
			}

			ViewRow IExpansionResultRow.Source { get { return Source; } }

			internal ResultRow(ViewRow<TSource> outer, ViewRow<TCollection> inner, TResult result, ExpansionView<TSource, TCollection, TResult> owner)
				: base(inner, result, owner)
			{
				Outer = outer;
			}

			internal override ViewRow GetUpdateTarget()
			{
				// Updates to this row are directed to its outer row.
				return Outer;
			}

			internal override IEnumerable<ViewRow> SourcesToPin()
			{
				// The outer row is always pinned, and the inner row only when present.
				yield return Outer;
				if (Inner != null)
					yield return Inner;
			}
		}

		/// <summary>
		/// Binds the first parameter of the result selector to the item of an outer row.
		/// </summary>
		private class ParameterSubstitutor : Function<TCollection, TResult>
		{
			private readonly Function<TSource, TCollection, TResult> _original;
			private readonly ViewRow<TSource> _sourceItem;

			static Expression<Func<TCollection, TResult>> SubstituteParameter(Function<TSource, TCollection, TResult> original, ViewRow<TSource> arg)
			{
				// Replaces the first parameter with a read of the captured row's Item property, so
				// the expression sees the row's current item whenever it is evaluated.
				var bodyExpression = original.Expression.ExtractBody(System.Linq.Expressions.Expression.Property(System.Linq.Expressions.Expression.Constant(arg), ViewRow<TSource>.ItemPropertyInfo), original.Parameter2);
				return Lambda.Function<TCollection, TResult>(bodyExpression, original.Parameter2);
			}

			public ParameterSubstitutor(Function<TSource, TCollection, TResult> original, ViewRow<TSource> sourceItem) : base(SubstituteParameter(original, sourceItem))
			{
				_original = original;
				_sourceItem = sourceItem;
			}

			protected override Func<TCollection, TResult> Compile()
			{
				// Does not compile the substituted expression. The original delegate is called
				// with the row's current item on every call.
				var originalCompiled = _original.AsDelegate();
                return delegate(TCollection x) { return originalCompiled(_sourceItem.Item, x); };
			}
		}
	}
}
