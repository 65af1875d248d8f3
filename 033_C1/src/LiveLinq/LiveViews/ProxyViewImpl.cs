/*
 * Wraps a "real" view and passes almost every view operation, property and edit straight through
 * to it. The wrapper re-raises the real view's row changes as its own, links its listeners to the
 * real view, and keeps a nesting count of deferred-maintenance requests. Assigning Real detaches
 * all of this from the old view and attaches it to the new one, carrying over any open deferral.
 * If the old view had already been initialized, the new view is initialized to the same degree and
 * a Reset change is raised.
 */
namespace C1.LiveLinq.LiveViews
{
	using System;
	using System.Linq.Expressions;
	using System.Collections.Generic;
	using C1.LiveLinq.Optimization.LogicalOperators;
	using System.ComponentModel;
	using C1.LiveLinq.LiveViews.Transformation;
	using C1.LiveLinq.Utils;
	using C1.LiveLinq.Optimization;
	using SmartAssembly.Attributes;
	using PropertyDescriptorCollection = C1.LiveLinq.PropertyDescriptorCollection;

	[DoNotPrune, DoNotObfuscate]
	internal class ProxyViewImpl<T> : ViewImpl<T>
	{
		[DoNotPrune, DoNotObfuscate]
		protected ViewImpl<T> Real
		{
			get { return _real; }
			set
			{
				// Assigning the same view does nothing, so handlers and deferral handles are not
				// torn down and rebuilt for no change.
				if (_real == value) return;

				var oldReal = _real;

				// The old view is unhooked before the field changes. The dependency field starts
				// as Disposable.Empty, so the very first assignment can dispose it without a null
				// check.
				_realListenerDependency.Dispose();
				if (_real != null)
				{
					_real.ChangeEvents.Remove(_changeHandler);
					_real.DeferredMaintenanceChanged -= _real_DeferredMaintenanceChangedHandler;
				}
				// The old view's deferral is released here; it is taken again on the new view
				// below if this proxy still has open deferrals.
				if (_realDeferMaintenance != null)
				{
					_realDeferMaintenance.Dispose();
					_realDeferMaintenance = null;
				}

				// The effective deferred state is read through Real, so it is captured before the
				// swap to detect a change afterwards.
				var deferredMaintenance = DeferredMaintenance;

				_real = (ViewImpl<T>)value;
				if (_real != null)
				{
					// Changes from the real view are triggered on this proxy's ChangeEvents, which
					// are read at event time, so subscribers to the proxy see them.
					_changeHandler = _real.ChangeEvents.Add(
						(object s, RowChange<T> c) =>
						{
							ChangeEvents.Trigger(c);
						});
					// The handle returned here is kept so that the next swap can undo this
					// listener dependency.
					_realListenerDependency = _real.Listeners.AddDependency(Listeners);

					_real.DeferredMaintenanceChanged +=_real_DeferredMaintenanceChangedHandler;
					// Any DeferMaintenance handles still held on the proxy now also defer the new
					// view, and the final dispose of those handles releases it.
					if (_deferMaintenanceLevel > 0)
						_realDeferMaintenance = _real.DeferMaintenance();

					// Only subclasses that override ChangeWrapper to return true push this proxy's
					// Wrapper into the real view.
					if (ChangeWrapper)
						_real._wrapper = Wrapper;
				}

				// The event is raised only when the effective value flips; for example, going from
				// a deferred old view to an undeferred new one.
				if (deferredMaintenance != DeferredMaintenance)
					OnDeferredMaintenanceChanged();

				// This runs only when one view replaces another. The new view is built if the old
				// one was Built and only initialized otherwise, and the Reset tells consumers to
				// re-read every row.
				if (oldReal != null && _real != null)
				{
					if (oldReal.State != ViewState.NotInitialized)
					{
						_real.EnsureInitialized(oldReal.State == ViewState.Built);
						OnChanged(null, RowChangeType.Reset);
					}
				}
			}
		}

		/// <summary>
		/// Starts as Disposable.Empty so the Real setter can always dispose it.
		/// </summary>
		private IDisposable _realListenerDependency = Disposable.Empty;

		private ChangeHandlerRef<RowChange<T>> _changeHandler;
		private ViewImpl<T> _real;
		/// <summary>
		/// The handler delegate is created once and stored, so the same instance is passed to both
		/// += and -=.
		/// </summary>
		private readonly EventHandler _real_DeferredMaintenanceChangedHandler;

		[DoNotPrune, DoNotObfuscate]
		protected virtual bool ChangeWrapper { get { return false; } }

		/// <summary>
		/// A null real view makes the proxy a non-update target. The handler is cached before Real
		/// is assigned because the setter subscribes it.
		/// </summary>
		public ProxyViewImpl(ViewImpl<T> real)
			: base(real == null ? false : real.IsUpdateTarget)
		{
			_real_DeferredMaintenanceChangedHandler = _real_DeferredMaintenanceChanged;
			Real = real;

			this.ChangeEvents = new WeakChangeEvent<RowChange<T>>(this);
		}

		/// <summary>
		/// Clones the real view, then wraps the clone through the virtual Clone(real), so
		/// subclasses produce their own proxy type.
		/// </summary>
		internal override ViewImpl<T> Clone(bool isUpdateTarget)
		{
			return Clone(Real.Clone(isUpdateTarget));
		}

		internal override bool MaintainFromLogs() { return Real.MaintainFromLogs(); }
		protected override void RebuildCore()
		{
			Real.Rebuild();
		}
		protected override System.Collections.Generic.IEnumerator<ViewRow<T>> GetEnumeratorCore()
		{
			return Real.GetEnumerator();
		}
		public override ViewType Type
		{
			get { return Real.Type; }
		}
		public override void RebuildRecursive()
		{
			Real.RebuildRecursive();
		}
		public override bool IsDeletedStateAvailable
		{
			get { return Real.IsDeletedStateAvailable; }
		}
		protected override int GetCount()
		{
			return Real.Count;
		}
		public override OperatorType OpType
		{
			get { return Real.OpType; }
		}
		public override IViewArgument ArgView1
		{
			get { return Real.ArgView1; }
		}
		public override IViewArgument ArgView2
		{
			get { return Real.ArgView2; }
		}
		public override IEnumerable<ViewRow> AsRowSequence() { return Real.AsRowSequence(); }
		internal override bool CanMaintainView(ViewImpl view, ViewImpl attachedOwner) { return Real.CanMaintainView(view, attachedOwner); }
		public override bool Contains(ViewRow row) { return ((ViewImpl)Real).Contains(row); } 
		protected override PropertyDescriptorCollection CreateItemPropertyCollection() { return Real.ItemProperties; }
		public override Func<T> CreateNewItem { get { return Real.CreateNewItem; } }
		internal override ViewImpl UpdateTarget { get { return Real; } }
		public override bool CanAddNew
		{
			get { return Real.CanAddNew; }
		}
		internal override ViewRow[] AddNewOpInternal(ItemAddingOutput output) { return Real.AddNewOpInternal(output); }
		public override bool CanDelete
		{
			get { return Real.CanDelete; }
		}
		public override void Delete(ViewRow row)
		{
			Real.Delete(row);
		}
		[DoNotObfuscate] public override bool CanClear
		{
			get { return Real.CanClear; }
		}
		[DoNotObfuscate] public override void Clear()
		{
			Real.Clear();
		}
		protected override ViewRowPropertyDescriptorCollection CreateRowPropertyCollection() { return Real.Properties; }
		public override void InitUpdaterProperties(UpdaterProperty[] properties) { Real.InitUpdaterProperties(properties); }
		public override bool DeferredMaintenance
		{
			// Reports false while no real view is attached.
			get { return Real != null && Real.DeferredMaintenance; }
		}
		private void _real_DeferredMaintenanceChanged(object sender, EventArgs e)
		{
			OnDeferredMaintenanceChanged();
		}
		/// <summary>
		/// The level counts the handles that DeferMaintenance has handed out and not yet disposed.
		/// Only one handle is ever held on the real view.
		/// </summary>
		private int _deferMaintenanceLevel;
		private IDisposable _realDeferMaintenance;

		/// <summary>
		/// Nested calls share one real deferral. For example, after two calls the level is 2 with a
		/// single real handle. Disposing one handle drops the level to 1 and the real view stays
		/// deferred. Disposing the other drops it to 0 and releases the real handle.
		/// </summary>
		public override IDisposable DeferMaintenance()
		{
			_deferMaintenanceLevel++;
			if (_realDeferMaintenance == null)
				_realDeferMaintenance = Real.DeferMaintenance();
			return Disposable.Create(() =>
				{
					_deferMaintenanceLevel--;
					if (_deferMaintenanceLevel == 0)
					{
						var dispose = _realDeferMaintenance;
						_realDeferMaintenance = null;
						dispose.Dispose();
					}
				});
		}
		/// <summary>
		/// If the real view returns itself, this proxy is returned unchanged. Otherwise the new
		/// real view is wrapped in a fresh clone, and this proxy keeps its current view.
		/// </summary>
		internal override ViewImpl<T> DestroyOrder()
		{
			var real = Real.DestroyOrder();

			if (Real == real)
				return this;

			return Clone(real);
		}
		[DoNotObfuscate]
		protected virtual ViewImpl<T> Clone(ViewImpl<T> real) { return new ProxyViewImpl<T>(real); }
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		/// <summary>
		/// The flag is recorded on the proxy as well as being forwarded to the real view.
		/// </summary>
		public override void EnableItemOrdinals()
		{
			_provideItemOrdinals = true;
			Real.EnableItemOrdinals();
		}
		public override bool EnsureInitialized(bool build) { return Real.EnsureInitialized(build); }
		protected override bool HasRowsOfCore(ViewImpl<T> view) { return Real.HasRowsOf(view); }
		public override int IndexOf(T item) { return Real.IndexOf(item); }
		public override int IndexOf(ViewRow<T> row) { return Real.IndexOf(row); }
		/// <summary>
		/// Initialization happens on the real view through EnsureInitialized, so the proxy has
		/// nothing of its own to set up.
		/// </summary>
		protected override void Initialize() { }
		public override bool ItemsAreEnhanced
		{
			get { return Real.ItemsAreEnhanced; }
		}
		public override Type ItemType
		{
			get { return Real.ItemType; }
		}
		internal override bool KeepsOwnRowCollection { get { return Real.KeepsOwnRowCollection; } }
		public override bool Maintain(bool force = false) { return Real.Maintain(force); }
		public override ViewMaintenanceMode MaintenanceMode
		{
			get { return Real.MaintenanceMode; }
			set { Real.MaintenanceMode = value; }
		}
		internal override void OnChanged(RowChange<T> change) { Real.OnChanged(change); }
		public override ViewOrder Order
		{
			get { return Real.Order; }
		}
		public override ViewOrder OrderForNewOperators
		{
			get { return Real.OrderForNewOperators; }
		}
		public override void PurgeEmptyGroups() { Real.PurgeEmptyGroups(); }
		public override void Rebuild()
		{
			Real.Rebuild();
		}
		public override IViewResultInfo ResultInfo
		{
			get { return Real.ResultInfo; }
		}
		public override bool SupportsItemOrdinals
		{
			get { return Real.SupportsItemOrdinals; }
		}
		public override ViewRow<T> this[int ordinal]
		{
			get { return Real[ordinal]; }
		}
		public override long TimeLastMaintained
		{
			get { return Real.TimeLastMaintained; }
			set { Real.TimeLastMaintained = value; }
		}
		public override Transformation<T> Transformation
		{
			get { return Real.Transformation; }
		}
		internal override void ValidateAnyway(bool suppressItemValidation) { }
		internal override bool MarkRowsAsDetachedBeforeRebuild { get { return Real.MarkRowsAsDetachedBeforeRebuild; } }
		internal override bool OpTreeReshapesItems { get { return Real.OpTreeReshapesItems; } }

		internal override bool ProducesNewRows { get { return Real.ProducesNewRows; } }

		internal override ChangeLog<T> Log { get { return Real.Log; } }

		/// <summary>
		/// The real view loads first, then the base class performs its own load step for the proxy.
		/// </summary>
		public override void Load(bool ignoreCache)
		{
			Real.Load(ignoreCache);
			base.Load(ignoreCache);
		}

		public override void OnExpectedToBeLoaded()
		{
			Real.OnExpectedToBeLoaded();
		}

		public override ITransaction Transaction { get { return Real.Transaction; } }

		public override void SetTransaction(ITransaction value, bool allowPropertyPaths)
		{
			Real.SetTransaction(value, allowPropertyPaths);
		}
	}
}
