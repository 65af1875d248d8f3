/*
 * Wraps a source view as an input of an owning view and tracks how far the owner has consumed the
 * source's change log. StartListening subscribes to the source's change events and
 * deferred-maintenance changes, and uses the owner set by Init, so Init must come first. Each
 * change event is posted to the trampoline, then either maintains the owner or, in deferred mode,
 * updates the pointer bookkeeping, and finally rewires per-row property-path listeners. GetChanges
 * reads the log after the last consumed entry and advances the pointer.
 * RequestChangeNotificationsFor adds a listener per property path that turns property changes into
 * modification entries on the source log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Linq.Expressions;
using C1.LiveLinq.Listeners;
using C1.LiveLinq.Threading;

namespace C1.LiveLinq.LiveViews
{
	internal class ViewArgument<T> : IEnumerable<ViewRow<T>>, IViewArgument, IDisposable
	{
		private static readonly bool Tracing = Trace.IsEnabledFor(typeof(ViewArgument<>));

		/// <summary>
		/// Number of removals counted in deferred mode before maintenance is forced.
		/// </summary>
		private const int MaxPendingRemoves = 100;

		#region members
		protected ViewImpl _owner; 
		ChangeHandlerRef<RowChange<T>> _myChangeHandlers;
		/// <summary>
		/// The last log entry already consumed; null means nothing has been consumed, so the whole
		/// log counts as changes.
		/// </summary>
		ChangeLogEntry<T> _changeLastMaintained;
		/// <summary>
		/// Starts at -1, is reset to 0 whenever GetChanges advances the pointer, and is counted
		/// only in deferred mode.
		/// </summary>
		int _pendingRemoves = -1;
		System.EventHandler _deferredMaintenanceChangedHandler;
		#endregion

		#region Own members
		Dictionary<PropertyPath, IPropertyChangeListener<ViewRow>> _propertyPathListeners = new Dictionary<PropertyPath, IPropertyChangeListener<ViewRow>>();
		#endregion

		ViewImpl IViewArgument.Owner
		{
			get { return _owner; }
		}

		public ViewImpl<T> View { get; private set; }

		public bool IsUpdateTarget { get { return View.IsUpdateTarget; } }

		ViewImpl IViewArgument.View	{ get { return View; } }

		public bool LogHasChanges
		{
			get
			{
				// True when nothing has been consumed yet, when a newer entry follows the consumed
				// one, or when the source view's own sources hold unprocessed changes.
				return _changeLastMaintained == null || _changeLastMaintained.NextChange != null || View.SourceLogsHasChanges;
			}
		}

		public ViewArgument<T> DestroyOrder()
		{
			return new ViewArgument<T>(View.DestroyOrder());
		}

		public ViewArgument(ViewImpl<T> view)
		{
			View = view;
		}

		public void Init(ViewImpl owner)
		{
			_owner = owner;
		}

		private bool IsListening
		{
			get { return _myChangeHandlers != null; }
		}

		public void StartListening()
		{
			_myChangeHandlers = View.ChangeEvents.Add(OnViewChanged);

			// A Reset pass attaches every existing property-path listener to all current rows.
			WirePropertyPaths(RowChange<T>.Reset);

			// The handler is kept in a field so Dispose can unsubscribe the same delegate; the
			// owner's deferred mode is refreshed once right away.
			_deferredMaintenanceChangedHandler = (sender, e) => _owner.UpdateDeferredMaintenance();
			View.DeferredMaintenanceChanged += _deferredMaintenanceChangedHandler;
			_owner.UpdateDeferredMaintenance();
		}

		#region disposal

		protected void CheckDisposed()
		{
			if (IsDisposed) throw new ObjectDisposedException("View argument");
		}

		protected virtual bool IsDisposed { get { return _disposed; } }

		private bool _disposed = false;

		public void Dispose()
		{
			if (_disposed) return;

			// ProcessChange checks _disposed, so change events delivered after this point are
			// ignored.
			_myChangeHandlers = null;
			foreach (var listener in _propertyPathListeners.Values) listener.Clear();
			_propertyPathListeners.Clear();
			View.DeferredMaintenanceChanged -= _deferredMaintenanceChangedHandler;
			_deferredMaintenanceChangedHandler = null;

			_disposed = true;
		}

		#endregion

		public void RequestChangeNotificationsFor(PropertyPath path)
		{
			// Empty paths are ignored, as are single-step paths to reference types other than
			// string; a path that already has a listener is not added again.
			if (path.Length == 0) return;
			if (path.Length == 1 && !(path.PropertyType.IsValueType || path.PropertyType == typeof(string))) return; //no need for notifications
			if (_propertyPathListeners.ContainsKey(path)) return;

			// Listeners attach to ViewRow objects, so the path is prefixed with ViewRow<T>.Value
			// to reach the item's property.
			PropertyPath pathWithValueFirst = path.AddFirst(TypeInfo.GetProperties<ViewRow<T>>()["Value"]);
			IPropertyChangeListener<ViewRow> listener = _propertyPathListeners[path] = new WithDeferredModeListener<ViewRow>(new PropertyPathChangeListener(pathWithValueFirst, 2, true));

			// Handling is posted to the trampoline: the view is maintained first, rows no longer
			// in the view are dropped, then a modification is logged and processed like any other
			// change.
			listener.PropertyChanged += (sender, e) => Trampoline.Current.Post(() =>
			{
				View.Maintain(false);
				var viewChange = PropertyChangeToRowChange(sender);

				if (!View.Contains(viewChange.Row)) return;

				View.Log.AddChange(viewChange);
				ProcessChange(viewChange);
			});

			// If already listening, current rows are hooked at once; otherwise the Reset pass in
			// StartListening does it.
			if (IsListening)
			{
				foreach (var row in View.AsRowSequence())
				{
					listener.StartListening(row);
				}
			}
		}

		private RowChange<T> PropertyChangeToRowChange(object sender)
		{
			ViewRow<T> row = (ViewRow<T>)sender;
			int ordinal = -1;
			// The ordinal is looked up only when the view provides item ordinals; otherwise it
			// stays -1.
			if (View._provideItemOrdinals)
				ordinal = View.IndexOf(row);
			return RowChange<T>.Modification(row, ordinal);
		}

		private void WirePropertyPaths(RowChange<T> change)
		{
			switch (change.Type)
			{
				case RowChangeType.Add:
					foreach (var elapl in _propertyPathListeners.Values)
					{
						elapl.StartListening(change.Row);
					}
					break;
				case RowChangeType.Remove:
					foreach (var elapl in _propertyPathListeners.Values)
					{
						elapl.StopListening(change.Row);
					}
					break;
				case RowChangeType.Reset:
					// On Reset the view is brought up to date first, then each listener is cleared
					// and reattached to every current row.
					View.Maintain(false);
					foreach (var elapl in _propertyPathListeners.Values)
					{
						elapl.Clear();
						foreach (var row in View)
						{
							elapl.StartListening(row);
						}
					}
					break;
			}
		}

		private void OnViewChanged(object view, RowChange<T> change)
		{
			// Changes are posted to the trampoline instead of being handled inside the event.
			Trampoline.Current.Post(() => ProcessChange(change));
		}

		private void ProcessChange(RowChange<T> change)
		{
			if (_disposed) return;

			Trace.WriteLineIf(Tracing, "Received event: {0} -- {1}", change.Row == null ? null : change.Row.Item, change.Type);

			// Without deferred maintenance the owner is maintained at once; in deferred mode and
			// with a pointer set, a Reset clears the pointer so the whole log is read next time,
			// and removals are counted until the count exceeds MaxPendingRemoves, e.g. after 101
			// removes since the last GetChanges the next change forces Maintain(false).
			if (!_owner.DeferredMaintenance)
				_owner.Maintain(true);
			else if (_changeLastMaintained != null)
			{ //save work by clearing our change pointer
				if (change.Type == RowChangeType.Reset)
					_changeLastMaintained = null;
				else if (_pendingRemoves > MaxPendingRemoves)
					_owner.Maintain(false);
				else if (change.Type == RowChangeType.Remove)
					_pendingRemoves++; //we're only tracking removes because in the case of MoveObservableCollections, the adds will create two events, whereas the removes only create one.  We want to keep track of what we remove, but not of what we insert (in that case)
			}

			WirePropertyPaths(change);
		}

		#region Change processing

		public SourceChanges<T> GetChanges(bool preserveItemOrder)
		{
			return GetChanges(preserveItemOrder, true);
		}
		public SourceChanges<T> GetChanges(bool preserveItemOrder, bool updateState)
		{
			CheckDisposed();
			View.Maintain(false);
			// Returns null when the consumed entry is still the latest; updateState false lets a
			// caller read the changes without moving the pointer or resetting the remove count.
			if (_changeLastMaintained != null && _changeLastMaintained.NextChange == null)
			{
				return null;
			}
			else
			{
				ChangeLogEntry<T> lastChange;
				var changes = View.Log.GetChanges(_changeLastMaintained, preserveItemOrder, out lastChange);
				if (updateState)
				{
					_changeLastMaintained = lastChange;
					_pendingRemoves = 0;
				}
				return changes;
			}
		}
	
		public void ResetChangePointer()
		{
			// Marks everything now in the log as consumed without reading it.
			_changeLastMaintained = View.Log.LastChange;
		}

		#endregion

		#region IEnumerable members

		public IEnumerator<ViewRow<T>> GetEnumerator()
		{
			return View.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion

		public ViewArgument<T> Clone()
		{
			return Clone(View);
		}

		public ViewArgument<T> Clone(ViewImpl<T> view)
		{
			return CloneCore(view);
		}

		/// <summary>
		/// Subclasses override this to copy into their own type; the base copy carries only the
		/// view, with no owner, listeners or change pointer.
		/// </summary>
		protected virtual ViewArgument<T> CloneCore(ViewImpl<T> view)
		{
			return new ViewArgument<T>(view);
		}

		public ViewRow<T> AddNewTakePrimary(ViewImpl.ItemAddingOutput output)
		{
			return (ViewRow<T>)(object)View.AddNewTakePrimary(output);
		}

		public ViewRow<T> FakeRow()
		{
			// A placeholder row holding the default item, bound to this view.
			return new Relation.BaseDataRow<T>(default(T), View);
		}
	}
}
