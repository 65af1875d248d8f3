/*
 * A generic base for live views whose rows are ViewRow<T>: it builds itself lazily, keeps itself
 * current from its argument views' change logs, and broadcasts every row change. The first request
 * goes through EnsureInitialized, which initializes and builds the argument views, subscribes to
 * the property paths the view's expressions read, creates the change log and starts listening. A
 * build brings the sources up to date, calls the derived RebuildCore, resets the source logs and
 * stamps the time. After that, Maintain replays pending changes under _maintenanceLock through the
 * derived MaintainFromLogs. Each change passes through OnChanged, which records it in Log,
 * triggers ChangeEvents and updates the item listener.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Threading;
using C1.LiveLinq;
using C1.LiveLinq.Incremental;
using C1.LiveLinq.Listeners;
using C1.LiveLinq.Metadata;
using C1.LiveLinq.Optimization;
using C1.LiveLinq.Optimization.LogicalOperators;
using C1.LiveLinq.Threading;
using C1.LiveLinq.Updating;
using Err = System.InvalidOperationException;

namespace C1.LiveLinq.LiveViews {
	[SmartAssembly.Attributes.DoNotObfuscate]
	[DebuggerTypeProxy(typeof(SequenceDebugView))]
	internal abstract class ViewImpl<T> : ViewImpl, IList<ViewRow<T>>
	{
		/// <summary>
		/// Computed once for each closed generic type, but always checked against the open generic
		/// type, so every T shares the same setting.
		/// </summary>
		private static readonly bool Tracing = Trace.IsEnabledFor(typeof(ViewImpl<>));

		/// <summary>
		/// Created on first access through FrontEnd and then reused.
		/// </summary>
		private ViewFrontEnd<T> _frontEnd;
		/// <summary>
		/// True only while EnsureInitialized runs. While it is set, Maintain and EnsureInitialized
		/// return false at once, so calls made from argument initialization or enumeration during a
		/// build do not start a second build.
		/// </summary>
		private bool _building;
		/// <summary>
		/// Exists only when a Transformation is present. It watches the items of this view's rows
		/// and reports their property changes to OnItemChanged.
		/// </summary>
		private ViewItemListener<T> _itemListener;
		public WeakChangeEvent<RowChange<T>> ChangeEvents;


		//Methods that must be implemented by derived classes
		//===================================================

		internal abstract ViewImpl<T> Clone(bool isUpdateTarget);
		/// <summary>
		/// Called by Maintain to apply pending source changes. Its result is what Maintain returns.
		/// </summary>
		internal abstract bool MaintainFromLogs();
		protected abstract void RebuildCore();
		protected abstract IEnumerator<ViewRow<T>> GetEnumeratorCore();

		
		//Basic members
		//==============

		public virtual C1.LiveLinq.LiveViews.Transformation.Transformation<T> Transformation {
			get { return null; }
		}

		public override bool ItemsAreEnhanced {
			get { return Transformation != null && Transformation.GetExtendedType() != null; }
		}

		public override C1.LiveLinq.LiveViews.Transformation.IViewResultInfo ResultInfo {
			// A view that produces new rows is described by its own transformation. Otherwise the
			// first argument view's result info is used, or null when there is no first argument.
			get { return ProducesNewRows ? (C1.LiveLinq.LiveViews.Transformation.IViewResultInfo) Transformation : !(ArgView1 != null) ? null : ArgView1.View.ResultInfo; }
		}

		internal override bool ProducesNewRows {
			get { return Transformation != null; }
		}

		internal override bool OpTreeReshapesItems {
			get { return Transformation != null || base.OpTreeReshapesItems; }
		}

		/// <summary>
		/// A view whose row type differs can never share rows, so the result is false.
		/// </summary>
		internal override sealed bool HasRowsOf(ViewImpl view) {
			var impl = view as ViewImpl<T>;
			return impl != null && HasRowsOf(impl);
		}

		internal bool HasRowsOf(ViewImpl<T> view) {
			// True for this view itself, otherwise derived views decide.
			return view == this || HasRowsOfCore(view);
		}

		protected virtual bool HasRowsOfCore(ViewImpl<T> view) {
			return false;
		}

		internal ViewFrontEnd<T> FrontEnd {
			get {
				if (_frontEnd == null) {
					_frontEnd = CreateFrontEnd();
				}
				return _frontEnd;
			}
		}

		protected virtual ViewFrontEnd<T> CreateFrontEnd() {
			return new ViewFrontEnd<T>(this);
		}

		internal override sealed View CreateWrapperUntyped() {
			return CreateWrapper();
		}

		[SmartAssembly.Attributes.DoNotObfuscate]
		internal virtual View<T> CreateWrapper() {
			return new View<T>(this);
		}

		[SmartAssembly.Attributes.DoNotObfuscate, SmartAssembly.Attributes.DoNotPrune]
		internal new View<T> Wrapper {
			get { return (View<T>) base.Wrapper; }
		}

		public override Type ItemType {
			get { return typeof (T); }
		}

		protected override PropertyDescriptorCollection CreateItemPropertyCollection() {
			// Uses the plain properties of T without a transformation, and the transformation's
			// item properties with one.
			return Transformation == null ? TypeInfo.GetProperties<T>() : Transformation.CreateItemProperties();
		}

		protected override ViewRowPropertyDescriptorCollection CreateRowPropertyCollection() {
			return CreatePropertyCollection(ItemProperties);
		}

		protected ViewRowPropertyDescriptorCollection CreatePropertyCollection(PropertyDescriptorCollection itemProperties) {
			// A view with no item properties shares the single Empty collection.
			if (itemProperties.Count == 0)
				return ViewRowPropertyDescriptorCollection.Empty;
			var updaterProps = ItemProperties
				.Cast<PropertyDescriptor>()
				.Select(p => new UpdaterProperty(PropertyPath.From(p))).
				ToArray();
			// The updater properties are initialized before the row property collection is built
			// from them.
			InitUpdaterProperties(updaterProps);
			return itemProperties.CreateRowProperties(updaterProps);
		}


		/// <summary>
		/// Null until Initialize runs. OnChanged appends every change to it.
		/// </summary>
		internal virtual ChangeLog<T> Log { get; private set; }

		//Initialization and rebuilding
		//------------------------------
		internal readonly object _maintenanceLock = new object();

		protected ViewImpl(bool isUpdateTarget)
			: base(isUpdateTarget) {
			// Created in the constructor so subscribers can attach before the view is initialized.
			ChangeEvents = new WeakChangeEvent<RowChange<T>>(this);
		}

		internal ViewImpl<T> Clone() {
			return Clone(IsUpdateTarget);
		}

		/// <summary>
		/// Only operators that take a result selector override this; here it always throws.
		/// </summary>
		internal virtual ViewImpl<T2> Clone<T2>(LambdaExpression resultSelector) {
			// override only for operators that expect result selectors
			throw new NotSupportedException(EMLiveViews.View_NoResultSelector);
		}

		public ViewRow<T>[] ToArray() {
			// An empty view returns the shared empty array instead of allocating one.
			return Count == 0 ? EmptyArray<ViewRow<T>>.Instance : Enumerable.ToArray(this);
		}

		/// <summary>
		/// By default there is no order to drop, so the view returns itself.
		/// </summary>
		internal virtual ViewImpl<T> DestroyOrder() {
			return this;
		}

		//Maintenance logic
		//-----------------
		public override long TimeLastMaintained { get; set; }
		public long TimeLastChanged { get; protected set; }
		public override bool DeferredMaintenance { get { return _deferredMaintenance; } }

		/// <summary>
		/// Returns false while building or disposing. Without force, it returns false unless
		/// maintenance is deferred and the source logs hold changes. For example, a non-deferred
		/// view called with force false is skipped.
		/// </summary>
		public override bool Maintain(bool force = false) {
			if (_building || IsDisposedOrDisposing)
				return false;

			lock (_maintenanceLock) {

				if (!force) {
					if (!DeferredMaintenance || !SourceLogsHasChanges) {
						Trace.WriteLineIf(Tracing, "Skipping maintenance");
						return false;
					}
				}

				// True means the view had not been initialized, so it was just built from scratch;
				// that counts as maintained, and there is no log to replay.
				if (EnsureInitialized(true)) {
					// View got initialized and rebuilt regardless
					return true;
				}

				return Trampoline.Current.EnsureRunning(() => {
					var ret = MaintainFromLogs();
					// Stamped with Time.Current, not with an incremented time.
					TimeLastMaintained = Time.Current;
					return ret;
				});
			}
		}

		/// <summary>
		/// Derived views that are complete once Initialize returns report true, so
		/// EnsureInitialized marks them Built and skips the rebuild.
		/// </summary>
		protected virtual bool IsBuiltAfterInitialization {
			get { return false; }
		}

		public bool EnsureInitialized() {
			return EnsureInitialized(false);
		}
		
		/// <summary>
		/// Returns true only when this call ran Initialize. A first call with build false
		/// initializes and returns true. A later call with build true skips Initialize, rebuilds,
		/// sets Built and returns false. Any call after that returns false at once.
		/// </summary>
		public override bool EnsureInitialized(bool build) {
			Assert.IsValidEnum(_state);

			if (IsDisposedOrDisposing || _state == ViewState.Built || _building) {
				return false;
			}

			_building = true;
			try {

				bool wasNewlyInitialized = _state == ViewState.Initialized;

				if (!wasNewlyInitialized) {
					// Initialize on first request
					Initialize();
					// A state other than Initialized or Built means the view has never been
					// initialized.
					_state = IsBuiltAfterInitialization ? ViewState.Built : ViewState.Initialized;
				}

				if (build && _state != ViewState.Built) {
					// Build return rows immediately
					InternalRebuildOperator();
					if (_itemListener != null) {
						// Tells the item listener that the whole row set was replaced by the fresh
						// build.
						_itemListener.Maintain(RowChange<T>.Reset);
					}
					_state = ViewState.Built;
				}
				// The wrapper is told only once rows exist.
				if (_state == ViewState.Built && _wrapper != null) {
					_wrapper.OnViewInitialized();
				}

				return !wasNewlyInitialized;
			}
			finally {
				// Cleared even when Initialize or the rebuild throws, so later calls are not
				// blocked. The state keeps whatever was set before the failure.
				_building = false;
			}
		}

		protected virtual void Initialize() {
			// Argument views are built first so this view can read their rows.
			PerformArgumentAction(arg => arg.View.EnsureInitialized(true));
			if (Transformation != null) {
				_itemListener = new ViewItemListener<T>(this.Select(x => x.Item), CreateResulItemListener());
				_itemListener.Changed += OnItemChanged;
			}

			foreach (var kv in GetUsedPropertyPaths()) {
				// Each used property path is routed to the argument view it belongs to, which then
				// raises change notifications for that path.
				this.GetArgView(kv.Key).RequestChangeNotificationsFor(kv.Value);
			}
			// The log exists before listening starts, so the first incoming change already has a
			// place to be recorded.
			Log = new ChangeLog<T>();
			PerformArgumentAction(arg => arg.StartListening());
		}

		public override void Rebuild() {
			// When EnsureInitialized returns true the view was just built and there is nothing
			// more to do. Otherwise it rebuilds explicitly. Rows it created are detached first,
			// and one Reset change is raised afterwards.
			if (!EnsureInitialized(true)) {
				if (MarkRowsAsDetachedBeforeRebuild)
					MarkRowsAsDetached();
				InternalRebuildOperator();
				OnChanged(null, RowChangeType.Reset);
			}
		}

		public bool MaintainSources() {
			return AnyOfArguments(arg => arg.View.Maintain(), false);
		}

		/// <summary>
		/// Order matters: sources are brought up to date, the rows are rebuilt, and only then are
		/// the source logs cleared. This way changes already built in are not replayed later by
		/// MaintainFromLogs.
		/// </summary>
		private void InternalRebuildOperator() {
			MaintainSources();
			RebuildCore();
			ResetSourceLogs();
			TimeLastMaintained = Time.Increment();
		}

		public override void PurgeEmptyGroups() {
		}

		protected virtual IPropertyChangeListener<T> CreateResulItemListener() {
			// Extended result types and value types get the Null listener. Other types get the
			// default listener, wrapped for deferred mode.
			if (Transformation.GetExtendedType() != null || typeof(T).IsValueType)
				return PropertyChangeListener<T>.Null;
			return new WithDeferredModeListener<T>(
				PropertyChangeListener<T>.CreateDefault()
			);
		}

		/// <summary>
		/// Maintains first so the rows are current. It then walks every row, counting its ordinal,
		/// and raises Modify for each row that holds the changed item. Rows that are in the middle
		/// of an update (_isUpdating not zero) are skipped.
		/// </summary>
		private void OnItemChanged(T item) {
			if (IsDisposedOrDisposing) return;
			Maintain();
			int i = 0;
			foreach (ViewRow<T> row in AsRowSequence()) {
				if (row._isUpdating == 0 && row.ItemIs(item)) {
					OnChanged(row, RowChangeType.Modify, i);
				}
				i++;
			}
		}

		/// <summary>
		/// A null key means the argument is chosen by the lambda parameter that each path starts
		/// from.
		/// </summary>
		protected virtual List<KeyValuePair<int?, LambdaExpression>> GetUsedExpressions() {
			var res = new List<KeyValuePair<int?, LambdaExpression>>();
			if (Transformation != null)
				res.Add(null, Transformation.Function);
			return res;
		}

		protected virtual IEnumerable<KeyValuePair<int, PropertyPath>> GetUsedPropertyPaths() {
			foreach (var exp in GetUsedExpressions()) {
				foreach (var p in PropertyPath.ExtractAll(exp.Value)) {
					// For example, with a null key, (a, b) => b.Name yields a path rooted at b,
					// which gives argument ordinal 1.
					var argOrdinal = exp.Key ?? exp.Value.Parameters.IndexOf(p.Key);
					yield return new KeyValuePair<int, PropertyPath>(argOrdinal, p.Value);
				}
			}
		}

		
		//Event handling
		//==============

		protected bool RaiseRowPropertyChangeEvents { get { return ProducesNewRows; } }

		/// <summary>
		/// Only Modify and Replace changes qualify, and only in views that produce their own rows.
		/// </summary>
		private bool ShouldRaiseRowPropertyChangeEvent(RowChange<T> change) {
			return (change.Type == RowChangeType.Modify || change.Type == RowChangeType.Replace)
			       && RaiseRowPropertyChangeEvents;
		}

		internal virtual void OnChanged(RowChange<T> change) {
			if (IsDisposedOrDisposing)
				return;

			// Done before anything else, so every later step sees the repaired change.
			RepairChange(ref change);

			switch (change.Type) {
				case RowChangeType.Remove:
					// Rows this view created are detached when they are removed.
					if (MarkRemovedRowsDetachedAutomatically) {
						change.Row.TransitionToDetachedState();
					}
					break;
				case RowChangeType.Add:
					if (_addNewHandler != null) {
						_addNewHandler((ViewRow)change.Row);
					}
					break;
			}
			// Recorded before listeners run, so a view that maintains from this log while handling
			// the event already finds the change in it.
			Log.AddChange(change);
			SendChange(change);

			if (_itemListener != null) {
				_itemListener.Maintain(change);
			}
			// Each change takes a fresh time stamp.
			TimeLastChanged = Time.Increment();
		}

		protected virtual void SendChange(RowChange<T> change) {
			ChangeEvents.Trigger(change);
			if (ShouldRaiseRowPropertyChangeEvent(change)) {
				// Row-level property notification follows the collection-level event.
				change.Row.OnPropertyChanged(change);	// Actual modification notification
			}
		}

		internal virtual bool KeepsOwnRowCollection { get { return true; } }

		#region Paranoia

		[Conditional("DEBUG")]
		void ValidateChange(RowChange<T> change, bool afterChange) {
			Action assertContains = () => 
				Assert.That(_provideItemOrdinals);
			Action<bool> expectContains = shouldContain => {
				if (_provideItemOrdinals) {
				}
			};
			Action assertNotContains = () =>
				Assert.That(_provideItemOrdinals);
			switch (change.Type) {
				case RowChangeType.Add:
					if (afterChange) assertContains();
					expectContains(afterChange);
					break;
				case RowChangeType.Replace:
					if (KeepsOwnRowCollection && !DeferredMaintenance) assertContains();
					expectContains(true);
					assertNotContains();
					break;
				case RowChangeType.Modify:
					if (KeepsOwnRowCollection && !DeferredMaintenance) assertContains();
					expectContains(true);
					break;
				case RowChangeType.Remove:
					if (!afterChange) assertContains();
					expectContains(!afterChange);
					assertNotContains();
					break;
			}
		}

		#endregion


		private void RepairChange(ref RowChange<T> change) {
			// when removing from a new row producer, the ViewRow is disposed already
			if (ProducesNewRows && change.Type == RowChangeType.Remove) {
				change = change.WithAdditionalInfo(change.Row.Item);
			}
		}

		//event firing shorthands
		//-----------------------
		internal void OnChanged(IEnumerable<RowChange<T>> es) {
			foreach (var e in es)
				OnChanged(e);
		}

		/// <summary>
		/// An ordinal of -1 marks the position as unknown.
		/// </summary>
		internal void OnChanged(ViewRow<T> row, RowChangeType changeType) {
			OnChanged(row, changeType, -1);
		}

		internal void OnChanged(ViewRow<T> row, RowChangeType changeType, int ordinal) {
			OnChanged(RowChange<T>.CreatePerformed(row, changeType, ordinal));
		}

		internal void OnReplaced(ViewRow<T> row, T oldItem) {
			OnReplaced(row, oldItem, -1);
		}

		internal void OnReplaced(ViewRow<T> row, T oldItem, int ordinal) {
			Trace.WriteLineIf(Tracing, "{0} -> {1}", oldItem, row.Item);
			OnChanged(new RowChange<T>(row, RowChangeType.Replace, ordinal, oldItem));
		}

		/// <summary>
		/// A replaced item becomes a Replace change that carries the old item. An in-place edit
		/// becomes Modify.
		/// </summary>
		internal void OnEdited(ViewRow<T> row, bool itemReplaced, T oldItem, int ordinal = -1) {
			if (itemReplaced)
				OnReplaced(row, oldItem, ordinal);
			else
				OnChanged(row, RowChangeType.Modify, ordinal);
		}

		protected static RowChange<T> CreateChange(ViewRow<T> row, RowChangeType changeType, int ordinal) {
			return new RowChange<T>(row, changeType, ordinal, null);
		}

		internal bool MarkRemovedRowsDetachedAutomatically {
			get { return ProducesNewRows; }
		}

		/// <summary>
		/// Defaults to the same rule as MarkRemovedRowsDetachedAutomatically, but derived views may
		/// change it.
		/// </summary>
		internal virtual bool MarkRowsAsDetachedBeforeRebuild {
			get { return ProducesNewRows; }
		}

		internal void MarkRowsAsDetached() {
			// Iterates a copied list rather than the live view while the rows change state.
			foreach (var row in this.ToList()) {
				row.TransitionToDetachedState();
			}
		}

		public virtual Func<T> CreateNewItem {
			// Null when T has no default item factory.
			get { return ItemFactory<T>.Default == null ? (Func<T>)null : ItemFactory<T>.Default.Create; }
		}

		internal override void CheckAnonymousTypesUsage() {
			// Anonymous result types are allowed while the View._allowAnonymousType counter is
			// positive, or when items are enhanced.
			if (View._allowAnonymousType > 0 || ItemsAreEnhanced)
				return;
			
			var tr = Transformation;
			//default sources are not recognized as queries here due to opType &| preid == 0
			// in those cases, the error is thrown directly via the source invocation.
			// Exception are groupings which create anonymous types but don't use (the static) View.Select (directly) 
			if (tr != null && this.OpType != OperatorType.Grouping &&
				ViewItemEnhancement.AsNewAnonymous(tr.Function.Body) != null) {
				Action report = () => {
					throw new InvalidOperationException(EMLiveViews.ViewItemEnhancement_NonDynamicAnonymous.InvariantFormat(tr.Function));
				};
				// The exception is thrown from a posted action rather than at this call.
				report.PostToCurrent();
			}
		}


		//IEnumerable(Of ViewRow(Of T))
		//====================

		public IEnumerator<ViewRow<T>> GetEnumerator() {
			// Enumerating always forces initialization and a build first.
			EnsureInitialized(true);
			return GetEnumeratorCore();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}
		

		//ViewRow IEnumarble implementation
		//=================================

		public override IEnumerable<ViewRow> AsRowSequence() {
			// Uses the typed enumerator, so the same build happens.
			foreach (var row in this)
				yield return row;
		}
		
		//IList(Of ViewRow(Of T))
		//===================
		
		void IList<ViewRow<T>>.Insert(int index, ViewRow<T> row) {
			throw new NotSupportedException();
		}
		
		void ICollection<ViewRow<T>>.Add(ViewRow<T> item) {
			throw new NotSupportedException();
		}

		ViewRow<T> IList<ViewRow<T>>.this[int index] {
			get {
				// Reading goes through the view's indexer. Writing, like Insert and Add, always
				// throws.
				return this[index];
			}
			set {
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Derived list views supply positional access so the same row object is returned each
		/// time.
		/// </summary>
		public virtual ViewRow<T> this[int ordinal] {
			get {
				//no default implementation because we need to maintain object identity 
				throw Error.NoImplementation(Type == ViewType.List);
			}
		}

		public override bool Contains(ViewRow row) {
			return Contains(row as ViewRow<T>);
		}
		
		/// <summary>
		/// A linear scan by reference; a null row is never contained.
		/// </summary>
		public bool Contains(ViewRow<T> row) {
			if (row == null)
				return false;
			foreach (var r in this)
				if (r == row)
					return true;
			return false;
		}
		
		/// <summary>
		/// Compares items, not rows, using the default comparer for T.
		/// </summary>
		public bool Contains(T item) {
			var equalityComparer = EqualityComparer<T>.Default;
			foreach (var row in this)
				if (equalityComparer.Equals(item, row.Item))
					return true;
			return false;
		}
		
		public virtual int IndexOf(ViewRow<T> row) {
			// Only list views support positions; any other view returns -1.
			if (Type == ViewType.List) {
				for (var i = 0; i < Count; i++)
					if (row == this[i])
						return i;
			}
			return -1;
		}
		
		public virtual int IndexOf(T item) {
			var equalityComparer = EqualityComparer<T>.Default;
			for (var i = 0; i < Count; i++)
				if (equalityComparer.Equals(item, this[i].Item))
					return i;
			return -1;
		}
		
		public bool IsReadOnly {
			get {
				// Read-only only when adding, editing and deleting are all unavailable.
				return !CanAddNew && !CanEdit && !CanDelete;
			}
		}
		
		public void CopyTo(ViewRow<T>[] array, int arrayIndex) {
			// The array and index are checked against Count before anything is copied.
			array.CheckCopyToArgs(arrayIndex, Count);
			if (Count == 0)
				return;
			foreach (var item in this)
				array[arrayIndex++] = item;
		}
		
		bool ICollection<ViewRow<T>>.Remove(ViewRow<T> row) {
			// Rows that do not belong to this view are left alone and false is returned.
			if (!Contains(row))
				return false;
			row.Delete();
			return true;
		}
		
		void IList<ViewRow<T>>.RemoveAt(int ordinal) {
			this[ordinal].Delete();
		}
		
		//Non-public stuff
		//================
		
		void ICollection<ViewRow<T>>.Clear() {
			Clear();
		}

		internal ViewRow<T> FirstOrDefault() {
			if (Count == 0)
				return null;
			// List views read position 0 directly; other views take the first enumerated row.
			return Type == ViewType.List ? this[0] : this.ActualFirstOrDefault();
		}

		internal bool SameRow(ViewRow<T> row, int ordinal) {
			return SameItem(row.Item, ordinal);
		}

		internal bool SameItem(T item, int ordinal) {
			// The ordinal is checked first, so an out-of-range value returns false instead of
			// reaching the indexer.
			return IsValidOrdinal(ordinal) && EqualityComparer<T>.Default.Equals(item, this[ordinal].Item);
		}

		internal bool IsValidOrdinal(int ordinal) {
			// Valid ordinals run from 0 to Count - 1; with Count 0, none are valid.
			return ordinal >= 0 && ordinal < Count;
		}


		//Dependent views
		//===============

		internal ViewArgument<T> ToArg() {
			return new ViewArgument<T>(this);
		}

		internal UnaryViewArguments<T> MakeUnaryViewArgs() {
			// The argument wraps this view and copies its update-target flag.
			return new UnaryViewArguments<T> {Source = ToArg(), IsUpdateTarget = IsUpdateTarget};
		}

	}
}
