/*
 * Serves as the base for nodes in a tree of live views. Each node has up to two argument views
 * (ArgView1, ArgView2) and may have an UpdateTarget that receives its edits. Listener tracking is
 * chained from a view down to its arguments when Listeners is first read. The listener count, the
 * maintenance mode and any open DeferMaintenance scopes together decide whether maintenance is
 * deferred. AddNew, Delete, Clear and transaction calls are forwarded along the UpdateTarget
 * chain. Dispose moves _state to Disposing and then to Disposed, and disposes the argument views
 * and the listener dependencies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using C1.LiveLinq.LiveViews.Transformation;
using C1.LiveLinq.Metadata;
using C1.LiveLinq.Optimization.LogicalOperators;
using SmartAssembly.Attributes;
using Disposable = C1.LiveLinq.Utils.Disposable;
using C1.LiveLinq.DataStructures;
using C1.LiveLinq.Threading;
using Tuple = System.Tuple;
using Debug = System.Diagnostics.Debug;

namespace C1.LiveLinq.LiveViews
{
	[DoNotObfuscate]
	internal abstract class ViewImpl : IUpdaterPropertyInitializer
	{
		private static readonly bool Tracing = Trace.IsEnabledFor(typeof(ViewImpl));

		/// <summary>
		/// Set only by AttachTo, and passed to CanMaintainView; when it is non-null,
		/// IsAttachedToAnotherView is true.
		/// </summary>
		protected ViewImpl _attachedOwner;

		internal readonly bool IsUpdateTarget;
		/// <summary>
		/// Shared by all instances and created by the first constructor that finds it null.
		/// </summary>
		private static Beta _beta;

		[DoNotObfuscate]
		internal View _wrapper;
		private ListDictionary _dependentObjectsBag;

		private Dictionary<object, object> _userAttachedObjects;
		/// <summary>
		/// Used only for its reference identity, so as a dictionary key it cannot equal any other
		/// key.
		/// </summary>
		internal static readonly object _singletonAttachedObjectKey = new object();

		protected ViewState _state;
		private ViewMaintenanceMode _maintenanceMode;

		protected ViewImpl(bool isUpdateTarget)
		{
			IsUpdateTarget = isUpdateTarget;
			if (_beta == null)
				_beta = new Beta();
		}

		public abstract ViewType Type { get; }

		[DoNotObfuscate, DoNotPrune]
		public abstract Type ItemType { get; }

		[DoNotObfuscate, DoNotPrune]
		internal View Wrapper
		{
			get
			{
				// Created on first read and cached, so every later read returns the same wrapper.
				if (_wrapper == null)
					_wrapper = CreateWrapperUntyped();
				return _wrapper;
			}
		}
		internal abstract View CreateWrapperUntyped();

		internal abstract void CheckAnonymousTypesUsage();

		internal abstract bool ProducesNewRows { get; }
		internal abstract bool HasRowsOf(ViewImpl view);

		[DoNotObfuscate, DoNotPrune]
		internal bool WasAttemptedToLoad { get; private set; }

		[DoNotObfuscate, DoNotPrune]
		internal virtual void MarkLoadAttempt()
		{
			WasAttemptedToLoad = true;
		}

		[DoNotObfuscate, DoNotPrune]
		internal void EnsureLoaded()
		{
			// Once the flag is set, whether or not that load succeeded, later calls do nothing.
			if (WasAttemptedToLoad) return;
			Load(false);
		}

		[DoNotObfuscate]
		public virtual void Load(bool ignoreCache = false)
		{
			MarkLoadAttempt();
		}

		[DoNotObfuscate]
		public virtual void OnExpectedToBeLoaded()
		{
			EnsureLoaded();
		}

		internal virtual bool OpTreeReshapesItems
		{
			// True when either argument reshapes its items; a view with no arguments gets false
			// unless it overrides this.
			get { return AnyOfArguments(a => a.View.OpTreeReshapesItems); }
		}

		internal ListDictionary DependentObjectsBag
		{
			get { return _dependentObjectsBag ?? (_dependentObjectsBag = new ListDictionary()); }
		}

		internal Dictionary<object, object> UserAttachedObjects
		{
			get { return _userAttachedObjects ?? (_userAttachedObjects = new Dictionary<object, object>()); }
		}

		[Conditional("DEBUG")]
		internal void ValidateUserAttachedObjects()
		{
		}

		internal void AttachTo(ViewImpl attachedOwner)
		{
			_attachedOwner = attachedOwner;
		}

		internal bool IsAttachedToAnotherView { get { return _attachedOwner != null; } }

		internal bool CanMaintain()
		{
			return CanMaintainView(this, _attachedOwner);
		}

		internal virtual bool CanMaintainView(ViewImpl view, ViewImpl attachedOwner)
		{
			return true;
		}

		public int Count
		{
			get
			{
				// Passing true builds the view, not just initializes it, before the count is read.
				EnsureInitialized(true);
				return GetCount();
			}
		}
		protected abstract int GetCount();

		internal ViewState State
		{
			get { return _state; }
		}

		#region Methods

		public abstract bool DeferredMaintenance { get; }

		public abstract long TimeLastMaintained { get; set; }

		public abstract bool Maintain(bool force = false);
		public abstract void RebuildRecursive();

		public abstract void Rebuild();

		public abstract bool EnsureInitialized(bool build);
		public abstract void PurgeEmptyGroups();

		public abstract bool IsDeletedStateAvailable { get; }

		public abstract IEnumerable<ViewRow> AsRowSequence();

		public abstract IViewResultInfo ResultInfo { get; }

		protected abstract PropertyDescriptorCollection CreateItemPropertyCollection();
		protected abstract ViewRowPropertyDescriptorCollection CreateRowPropertyCollection();

		public abstract bool ItemsAreEnhanced { get; }

		public abstract OperatorType OpType { get; }

		public abstract bool Contains(ViewRow row);

		#endregion
		/// <summary>
		/// Only Disposing and Disposed are assigned in this class.
		/// </summary>
		internal enum ViewState
		{
			NotInitialized,
			Initialized,
			Built,
			Disposing,
			Disposed
		}

		~ViewImpl()
		{
			// Passing false skips GC.SuppressFinalize, which only applies to an explicit Dispose.
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
			// Disposing is set before anything is torn down, so a second or re-entrant call
			// returns here.
			if (IsDisposedOrDisposing) return;

			_state = ViewState.Disposing;
			// This defaults to Disposable.Empty, so the call is valid even if Listeners was never
			// read.
			_argListenerDependency.Dispose();

			PerformArgumentAction(a => a.Dispose());
			if (_listeners != null)
				_listeners.Dispose();

			if (disposing)
				GC.SuppressFinalize(this);
			_state = ViewState.Disposed;
		}

		protected void CheckDisposed()
		{
			if (IsDisposedOrDisposing)
				throw new ObjectDisposedException(ToString());
		}

		[DoNotPrune, DoNotObfuscate]
		public bool IsDisposedOrDisposing
		{
			get { return _state == ViewState.Disposed || _state == ViewState.Disposing; }
		}

		[DoNotPrune, DoNotObfuscate]
		public virtual IViewArgument ArgView1
		{
			get { return null; }
		}

		[DoNotPrune, DoNotObfuscate]
		public virtual IViewArgument ArgView2
		{
			get { return null; }
		}

		public IViewArgument GetArgView(int ordinal)
		{
			switch (ordinal)
			{
				case 0: return ArgView1;
				case 1: return ArgView2;
				// Only 0 (ArgView1) and 1 (ArgView2) are valid.
				default: throw new ArgumentOutOfRangeException();
			}
		}

		internal void PerformArgumentAction(Action<IViewArgument> action)
		{
			if (ArgView1 != null) action(ArgView1);
			if (ArgView2 != null) action(ArgView2);
		}

		internal bool AnyOfArguments(Predicate<IViewArgument> predicate)
		{
			return AnyOfArguments(predicate, true);
		}

		/// <summary>
		/// When isPredicatePure is false, the predicate has effects that must reach both arguments,
		/// so ArgView2 is still evaluated after ArgView1 matched. The result is then true whatever
		/// ArgView2 returns. For example, with ResetChangePointer-like work, both logs are touched.
		/// </summary>
		internal bool AnyOfArguments(Predicate<IViewArgument> predicate, bool isPredicatePure)
		{
			if (ArgView1 != null && predicate(ArgView1))
			{
				if (!isPredicatePure && ArgView2 != null)
					predicate(ArgView2);
				return true;
			}
			return ArgView2 != null && predicate(ArgView2);
		}

		internal void ResetSourceLogs()
		{
			PerformArgumentAction(arg => arg.ResetChangePointer());
		}

		public bool SourceLogsHasChanges
		{
			get { return AnyOfArguments(arg => arg.LogHasChanges); }
		}

		public virtual PropertyDescriptor DefaultPublicProperty
		{
			get { return null; }
		}

		public IArgRefPreservation ArgPreservation
		{
			get { return ResultInfo; }
		}

		public PropertyDescriptorCollection ItemProperties
		{
			get { return _itemProperties ?? (_itemProperties = CreateItemPropertyCollection()); }
		}

		public ViewRowPropertyDescriptorCollection Properties
		{
			get { return _properties ?? (_properties = CreateRowPropertyCollection()); }
		}

		private PropertyDescriptorCollection _itemProperties;
		private ViewRowPropertyDescriptorCollection _properties;
		private ViewRowPropertyDescriptorCollection _publicProperties;

		[DoNotObfuscate, DoNotPrune]
		public ViewRowPropertyDescriptorCollection PublicProperties
		{
			get
			{
				// Built once from the cached Properties and kept, so later changes to Properties
				// are not reflected.
				return _publicProperties ??
					   (_publicProperties =
						new ViewRowPropertyDescriptorCollection(
							Properties.PublicOnly().Cast<ViewRowPropertyDescriptor>().ToArray()));
			}
		}

		public virtual bool SupportsItemOrdinals
		{
			// By default only list views support ordinals; EnableItemOrdinals throws for any other
			// type.
			get { return Type == ViewType.List; }
		}

		internal bool _provideItemOrdinals;
		public virtual void EnableItemOrdinals()
		{
			if (!SupportsItemOrdinals) throw new NotSupportedException();
			_provideItemOrdinals = true;
		}

		public virtual ViewOrder Order => ViewOrder.NotPreserved;

	    public virtual ViewOrder OrderForNewOperators => Order;

	    public virtual ViewMaintenanceMode MaintenanceMode
		{
			get { return _maintenanceMode; }
			set { SetMaintenanceMode(value); }
		}

		private ListenerTracker _listeners;
		private IDisposable _argListenerDependency = Disposable.Empty;
		internal ListenerTracker Listeners
		{
			// Locks on this instance, so concurrent first reads create a single tracker and a
			// single dependency.
			[MethodImpl(MethodImplOptions.Synchronized)]
			get
			{
				if (_listeners == null)
				{
					var trackerWithDependency = CreateListenerTracker();
					_listeners = trackerWithDependency.Item1;
					_argListenerDependency = trackerWithDependency.Item2;

					// Any gain or loss of listeners re-evaluates whether maintenance is deferred.
					_listeners.HasListenersChanged += (_, __) => UpdateDeferredMaintenance();
					// A view explicitly set to Deferred must never receive its first listener.
					_listeners.HasListenersBecomingTrue +=
						(_, __) =>
						{
							if (_maintenanceMode == ViewMaintenanceMode.Deferred)
								throw new InvalidOperationException(
									EMLiveViews.View_AddingListenerToDeferredView.InvariantFormat(this));
						};
				}

				return _listeners;
			}
		}

		internal bool HasListeners
		{
			get { return _listeners != null && _listeners.HasListeners; }
		}

		protected virtual Tuple<ListenerTracker, IDisposable> CreateListenerTracker()
		{
			// Each argument's tracker gets this tracker as a dependency, so listeners on this view
			// count toward its arguments. Reading ArgView.View.Listeners builds those trackers
			// recursively down the tree.
			var listeners = new ListenerTracker();
			var listenerDependency = Disposable.Empty;

			if (ArgView1 != null)
			{
				listenerDependency = ArgView1.View.Listeners.AddDependency(listeners);
				if (ArgView2 != null)
					listenerDependency = Disposable.Concat(listenerDependency, ArgView2.View.Listeners.AddDependency(listeners));
			}
			return Tuple.Create(listeners, listenerDependency);
		}

		public void IncreaseListenerCount(Delegate handler)
		{
			// Each delegate in a multicast handler is counted as a separate listener.
			if (handler != null)
				Listeners.AddRange(handler.GetInvocationList());
		}

		public void DecreaseListenerCount(Delegate handler)
		{
			if (handler != null)
				Listeners.RemoveRange(handler.GetInvocationList(), false);
		}

		/// <summary>
		/// Represents Immediate mode itself as a listener, so an Immediate view keeps its arguments
		/// maintained even with no user listeners.
		/// </summary>
		private ListenerHandle _immediateModeListenerHandle;

		private ListenerHandle ImmediateModeListenerHandle
		{
			get
			{
				if (_immediateModeListenerHandle == null)
				{
					_immediateModeListenerHandle = new ListenerHandle(EMLiveViews.ListenerHandle_ImmedaiteModeHandle);
				}
				return _immediateModeListenerHandle;
			}
		}

		internal void SetMaintenanceMode(ViewMaintenanceMode value)
		{
			if (_maintenanceMode == value)
				return;

			// Switching to Deferred is refused while real listeners exist. For example, an
			// Immediate view with one user handler still has listeners without its own handle, so
			// this throws.
			if (value == ViewMaintenanceMode.Deferred)
			{
				var otherThanMine = (_maintenanceMode == ViewMaintenanceMode.Immediate)
										? Listeners.WouldHaveListenersWithout(
											ImmediateModeListenerHandle)
										: Listeners.HasListeners;
				if (otherThanMine)
					throw new InvalidOperationException(EMLiveViews.View_HasListeners.InvariantFormat(this));
			}

			var prev = _maintenanceMode;
			// The mode is assigned before the handle is added, so the HasListenersBecomingTrue
			// check sees the new mode and does not reject it.
			_maintenanceMode = value;
			try
			{
				if (value == ViewMaintenanceMode.Immediate)
					Listeners.Add(ImmediateModeListenerHandle);
				else if (prev == ViewMaintenanceMode.Immediate)
					Listeners.Remove(ImmediateModeListenerHandle);
			}
			catch
			{
				// If the tracker throws, the old mode is restored so the mode and the handle stay
				// consistent.
				_maintenanceMode = prev;
				throw;
			}
			UpdateDeferredMaintenance();
		}

		internal void UpdateDeferredMaintenance()
		{
			// Open DeferMaintenance scopes win over the mode. In Default mode, the view is
			// deferred exactly when it has no listeners. A view that would be immediate still
			// defers if any argument defers. An unknown mode leaves everything unchanged.
			var prevDeferred = DeferredMaintenance;

			bool isDeferred;
			if (_deferMaintenance > 0)
			{
				isDeferred = true;
			}
			else
			{
				switch (_maintenanceMode)
				{
					case ViewMaintenanceMode.Default:
						isDeferred = !HasListeners;
						break;

					case ViewMaintenanceMode.Deferred:
						isDeferred = true;
						break;

					case ViewMaintenanceMode.Immediate:
						isDeferred = false;
						break;

					default:
						return;
				}

				if (!isDeferred)
				{
					if (AnyOfArguments(a => a.View.DeferredMaintenance))
						isDeferred = true;
				}
			}

			if (prevDeferred == isDeferred) return;

			// Nothing is switched while this view or an argument is being torn down.
			if (IsDisposedOrDisposing || AnyOfArguments(a => a.View.IsDisposedOrDisposing))
				return;

			// When leaving deferred mode, pending changes are applied by Maintain before the flag
			// is cleared.
			if (prevDeferred)
				Maintain();

			_deferredMaintenance = isDeferred;
			OnDeferredMaintenanceChanged();
		}

		/// <summary>
		/// Starts true, matching a Default-mode view with no listeners.
		/// </summary>
		protected bool _deferredMaintenance = true;
		/// <summary>
		/// Counts open DeferMaintenance scopes; any value above zero forces deferral.
		/// </summary>
		private int _deferMaintenance;

		// WeakCollection so no need to unsubscribe
		private WeakCollection<EventHandler> _deferredMaintenanceChanged;

		/// <summary>
		/// Scopes can nest. Each disposal of the returned object decrements the count and
		/// re-evaluates, so maintenance resumes only after the last scope is closed.
		/// </summary>
		public virtual IDisposable DeferMaintenance()
		{
			_deferMaintenance++;
			UpdateDeferredMaintenance();
			return Disposable.Create(
				() =>
					{
						_deferMaintenance--;
						UpdateDeferredMaintenance();
					});
		}

		public event EventHandler DeferredMaintenanceChanged
		{
			add
			{
				if (_deferredMaintenanceChanged == null)
					_deferredMaintenanceChanged = new WeakCollection<EventHandler>();
				_deferredMaintenanceChanged.Add(value);
			}
			remove
			{
				// ReSharper disable once UseNullPropagation
				if (_deferredMaintenanceChanged != null)
					_deferredMaintenanceChanged.Remove(value);
			}
		}

		protected virtual void OnDeferredMaintenanceChanged()
		{
			// ReSharper disable once UseNullPropagation
			if (_deferredMaintenanceChanged != null)
				foreach (EventHandler handler in _deferredMaintenanceChanged)
					handler(this, EventArgs.Empty);
		}

		[Conditional("never")]
		internal virtual void ValidateAnyway(bool suppressItemValidation)
		{
		}
		
		[Conditional("DEBUG")]
		internal void Validate()
		{
			
		}
		
		public void Init(UpdaterProperty[] properties)
		{
			InitUpdaterProperties(properties);
		}

		public virtual void InitUpdaterProperties(UpdaterProperty[] properties)
		{
			// Properties not stored by the view, or with read-only descriptors, are marked not
			// updatable.
			foreach (var property in properties)
			{
				if (!property.IsViewStored || property.Descriptor.IsReadOnly)
					property.MakeNotUpdatable();
			}
		}

		protected static void MakeNonUpdatable(UpdaterProperty[] properties)
		{
			foreach (var p in properties)
				p.MakeNotUpdatable();
		}


		internal virtual ViewImpl UpdateTarget
		{
			get { return null; }
		}

		internal IEnumerable<ViewImpl> AllUpdateTargets()
		{
			// Yields this view first, then follows UpdateTarget until null. For example, A→B→null
			// yields A, B.
			var view = this;
			while (view != null)
			{
				yield return view;
				view = view.UpdateTarget;
			}
		}


		internal bool IsAddingNew
		{
			get { return _addNewHandler != null; }
		}

		public virtual bool CanAddNew
		{
			// Recursive down the chain; a view without an UpdateTarget cannot add unless it
			// overrides this.
			get { return UpdateTarget != null && UpdateTarget.CanAddNew; }
		}

		protected Action<ViewRow> _addNewHandler;

		[DoNotPrune, DoNotObfuscateType]
		internal class ItemAddingOutput
		{
			public readonly List<IDisposable> Pins = new List<IDisposable>();
			public Action Cancel;
			public Action Commit;

			internal void AddTransaction(ITransaction transaction)
			{
				Cancel = TransactionUtil.Wrap(Cancel, transaction);
				Commit = TransactionUtil.Wrap(Commit, transaction);
			}
		}

		public ViewRow AddNew()
		{
			ViewRow newRow = null;
			ViewRow.NewState newState = null;

			// Pending tasks run before the add, so it starts from a settled state.
			Trampoline.Current.ExecutePostedTasks();
			Trampoline.Current.EnsureRunning(() =>
			{
				PrepareForAddNew();
				var output = new ItemAddingOutput();
				newRow = AddNewTakePrimary(output);
				// The new row holds the commit and cancel actions collected along the chain.
				newState = new ViewRow.NewState(newRow, output.Commit, output.Cancel);
				newRow.Transition(newState);
				// Pins taken while rows were collected are released only after the row has entered
				// its new state.
				foreach (var pin in output.Pins) pin.Dispose();
			});
			Maintain();
			return newRow;
		}

		internal ITransaction _transaction;

		internal virtual void PrepareForAddNew()
		{
			// ReSharper disable once UseNullPropagation
			if (UpdateTarget != null)
				UpdateTarget.PrepareForAddNew();
		}

		internal ViewRow AddNewTakePrimary(ItemAddingOutput output)
		{
			var rs = AddNewOpInternal(output);
			// A single pending primary row is preferred; otherwise the first row is used. More
			// than one primary makes SingleOrDefault throw.
			return rs.SingleOrDefault(r => r.IsPendingPrimaryNew) ?? rs.First();
		}

		internal virtual ViewRow[] AddNewOpInternal(ItemAddingOutput output)
		{
			// A non-null handler means an add is already running on this view, so nested adds are
			// rejected.
			if (!CanAddNew || _addNewHandler != null)
				throw new InvalidOperationException();

			// Maintain is repeated while posted tasks keep running, so the view is current before
			// and after the add.
			Action maintainAndPost = () =>
				{
					do
					{
						Maintain();
					} while (Trampoline.Current.ExecutePostedTasks());
				};
			maintainAndPost();

			var result = new List<ViewRow>();
			// While set, this handler pins each row passed to it and collects it into result;
			// IsAddingNew is true during this time.
			_addNewHandler = row =>
				{
					output.Pins.Add(row.Pin());
					result.Add(row);
				};
			try
			{
				using (TransactionScope())
				{
					AddNewCore(output);
				}
				maintainAndPost();
				var primary = result.SingleOrDefault(r => r.IsPendingPrimaryNew);
				// If no row of this view is primary, the first one whose update-target row is
				// primary is promoted and marked.
				if (primary == null)
				{
					primary = (result.FirstOrDefault(r => r.GetUpdateTarget().IsPendingPrimaryNew));
					if (primary != null)
						primary.MarkAsPendingPrimaryRow();
				}
				if (_transaction != null)
					output.AddTransaction(_transaction);
			}
			finally
			{
				// Cleared even on failure, so later adds are not rejected.
				_addNewHandler = null;
			}

			// Rows already detached during maintenance are not returned.
			result.RemoveAll(r => r.RowStateInternal == ViewRowState.Detached);
			return result.ToArray();
		}

		protected virtual void AddNewCore(ItemAddingOutput output)
		{
			// The rows returned by the target are ignored here; this view's rows are the ones
			// passed to _addNewHandler.
			UpdateTarget.AddNewOpInternal(output);
		}

		internal virtual void UseItemFactory(IItemFactoryProvider provider)
		{
			PerformArgumentAction(a => a.View.UseItemFactory(provider));
		}

		public bool CanEdit
		{
			get { return PublicProperties.Any(p => !p.IsReadOnly); }
		}

		public virtual bool CanDelete
		{
			get { return UpdateTarget != null && UpdateTarget.CanDelete; }
		}

		public virtual void Delete(ViewRow row)
		{
			// Views that produce their own rows hand the underlying row to the target.
			if (ProducesNewRows)
				row = row.GetUpdateTarget();

			using (TransactionScope())
			{
				UpdateTarget.Delete(row);
			}
		}

		[DoNotObfuscate, DoNotPrune]
		public virtual bool CanClear
		{
			get { return UpdateTarget != null && UpdateTarget.CanClear; }
		}

		[DoNotObfuscate]
		public virtual void Clear()
		{
			UpdateTarget.Clear();
		}

		internal virtual void OnRowUnpinning(ViewRow row) { }

		public virtual ITransaction Transaction
		{
			// Views that produce new rows own their transaction; other views report their
			// target's.
			get { return ProducesNewRows ? _transaction : UpdateTarget.Transaction; }
		}

		public virtual void SetTransaction(ITransaction value, bool allowPropertyPaths)
		{
			if (Transaction == value) return;

			if (ProducesNewRows)
			{
				// Views producing new rows need enhanced items. Unless property paths are allowed,
				// each property type except the enhancement helper must have no writable
				// properties.
				if (!ItemsAreEnhanced)
					throw new InvalidOperationException(EMLiveViews.Transaction_ItemsAreNotEnhanced);
				if (!allowPropertyPaths)
				{
					foreach (var p in Properties)
					{
						if (p.PropertyType != typeof(ViewItemEnhancementHelper))
							if (p.PropertyType.GetProperties().Any(prop => prop.CanWrite))
								throw new InvalidOperationException(
									EMLiveViews.View_TransactionWithComplexProperties.InvariantFormat(p.PropertyType));
					}
				}

				_transaction = value;
			}
			else
				UpdateTarget.SetTransaction(value, allowPropertyPaths);
		}

		internal IDisposable TransactionScope()
		{
			// Without a transaction, the empty disposable makes the using block do nothing.
			return _transaction != null ? _transaction.Scope() : Disposable.Empty;
		}

		internal ITransaction CreateOpTreeTransaction()
		{
			// Combines the scopes of every transaction set along the UpdateTarget chain, starting
			// with this view.
			return TransactionUtil.CombineScope(AllUpdateTargets().Where(v => v._transaction != null).Select(v => v._transaction));
		}
	}
}
