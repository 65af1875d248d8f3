using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using C1.LiveLinq.Utils;

namespace C1.LiveLinq.LiveViews
{
	/// <summary>
	/// Tracks listeners to the CollectionChanged event.  Allows for handle-specific removal
	/// from CollectionChanged.
	/// </summary>
	internal class ListenerTracker : IEnumerable<object>
	{
		/// <summary>
		/// Recursion is allowed because methods that hold the write lock call HasListeners, which
		/// takes the read lock again.
		/// </summary>
		readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim( LockRecursionPolicy.SupportsRecursion );

		EventHandler _hasListenersChanged;

		EventHandler _hasListenersBecomingTrue;

		readonly LinkedList<object> _handles = new LinkedList<object>();

		/// <summary>
		/// Counts child trackers that currently have listeners; it holds no references to them.
		/// </summary>
		DependenciesTracker _dependenciesWithListeners;

		bool _isDisposed;

		/// <summary>
		/// Initializes a new instance of the listener tracker.
		/// </summary>
		public ListenerTracker()
		{
			_dependenciesWithListeners = new DependenciesTracker();
		}

		/// <summary>
		/// Gets a value indicating whether the specified <paramref name="handle"/> is the last one
		/// being listened and there are no other listeners.
		/// </summary>
		/// <returns>
		/// <see langword="true"/> if the event would have had other listeners without the specified
		/// <paramref name="handle"/>; otherwise, <see langword="false"/>.
		/// </returns>
		internal bool WouldHaveListenersWithout(object handle)
		{
			// Is this not the last handle (there can only be one instance of the given handle)  Are there any handle-listening children?
			return _dependenciesWithListeners.Count != 0 || _handles.Count != 1;
		}

		/// <summary>
		/// Gets a value indicating whether there are listeners to this event (CollectionChanged).
		/// </summary>
		/// <value>
		/// <see langword="true"/> if there are listeners; otherwise, <see langword="false"/>.
		/// </value>
		internal bool HasListeners
		{
			get
			{
				_lock.EnterReadLock();
				try
				{
					return _handles.Count > 0 || _dependenciesWithListeners.Count > 0;
				}
				finally
				{
					_lock.ExitReadLock();
				}
			}
		}

		/// <summary>
		/// Occurs when the value of the <see cref="HasListeners"/> property changes.
		/// </summary>
		internal event EventHandler HasListenersChanged
		{
			add
			{
				// Lock-free add: retries until no other thread replaced the delegate between the
				// read and the swap.
				EventHandler snapshot, original;
				do
				{
					snapshot = _hasListenersChanged;
					EventHandler newValue = snapshot + value;
					original = Interlocked.CompareExchange(ref _hasListenersChanged, newValue, snapshot);
				} while (original != snapshot);
			}
			remove
			{
				EventHandler snapshot, original;
				do
				{
					snapshot = _hasListenersChanged;
					EventHandler newValue = snapshot - value;
					original = Interlocked.CompareExchange(ref _hasListenersChanged, newValue, snapshot);
				} while (original != snapshot);
			}
		}

		/// <summary>
		/// Raises the <see cref="HasListenersChanged"/> event.
		/// </summary>
		protected void OnHasListenersChanged(EventArgs e)
		{
			// Copied to a local so a concurrent unsubscribe cannot null it between the check and
			// the call.
			var eh = _hasListenersChanged;
			if (eh != null)
				eh(this, e);
		}

		/// <summary>
		/// Occurs when the value of the <see cref="HasListeners"/> property changes from
		/// <see langword="false"/> to <see langword="true"/>.
		/// </summary>
		internal event EventHandler HasListenersBecomingTrue
		{
			add
			{
				EventHandler snapshot, original;
				do
				{
					snapshot = _hasListenersBecomingTrue;
					EventHandler newValue = snapshot + value;
					original = Interlocked.CompareExchange(ref _hasListenersBecomingTrue, newValue, snapshot);
				} while (original != snapshot);
			}
			remove
			{
				EventHandler snapshot, original;
				do
				{
					snapshot = _hasListenersBecomingTrue;
					EventHandler newValue = snapshot - value;
					original = Interlocked.CompareExchange(ref _hasListenersBecomingTrue, newValue, snapshot);
				} while (original != snapshot);
			}
		}

		/// <summary>
		/// Raises the <see cref="HasListenersBecomingTrue"/> event.
		/// </summary>
		protected void OnHasListenersBecomingTrue(EventArgs e)
		{
			var eh = _hasListenersBecomingTrue;
			if (eh != null)
				eh(this, e);
		}

		/// <summary>
		/// Runs the change under the write lock but raises HasListenersChanged only after releasing
		/// it, so handlers may reenter this tracker.
		/// </summary>
		private void LockAndMonitorChangeOfHasListeners(Action change)
		{
			// Read before taking the write lock; the read lock cannot be taken while a write lock
			// is requested from a non-recursive state.
			bool oldHasListeners = HasListeners;
			_lock.EnterWriteLock();
			bool newHasListeners;
			try
			{
				change();

				newHasListeners = HasListeners;
			}
			finally
			{
				_lock.ExitWriteLock();
			}
			if (newHasListeners != oldHasListeners)
				OnHasListenersChanged(EventArgs.Empty);
		}

		internal virtual IDisposable AddDependency(ListenerTracker tracker)
		{
			Action locked = null;
			_lock.EnterUpgradeableReadLock();
			try
			{
				// Raised before the dependency is counted, so the becoming-true notice precedes
				// the count change.
				if (tracker.HasListeners)
					DependencyHasListenerBecomingTrue(tracker, EventArgs.Empty);
				if (locked == null)
					locked = delegate
					{
						if (tracker.HasListeners)
							_dependenciesWithListeners.Increase(tracker);
						tracker.HasListenersChanged += DependencyHasListenerChanged;
						tracker.HasListenersBecomingTrue += DependencyHasListenerBecomingTrue;
					};
				LockAndMonitorChangeOfHasListeners(locked);
			}
			finally
			{
				_lock.ExitUpgradeableReadLock();
			}

			return Disposable.Create(delegate
			{
				// Unsubscribing and the decrement happen together under the write lock; after
				// Dispose the count was already cleared, so it is not decremented below zero.
				LockAndMonitorChangeOfHasListeners(delegate
				{
					Unwire(tracker);
					if (tracker.HasListeners && !_isDisposed)
						_dependenciesWithListeners.Decrease(tracker);
				});
			});
		}

		private void Unwire(ListenerTracker tracker)
		{
			// Unwire is reached both from inside a write lock and from event handlers without one;
			// this avoids a second write-lock acquisition.
			if (_lock.IsWriteLockHeld)
			{
				tracker.HasListenersChanged -= DependencyHasListenerChanged;
				tracker.HasListenersBecomingTrue -= DependencyHasListenerBecomingTrue;
			}
			else
			{
				_lock.EnterWriteLock();
				try
				{
					Unwire(tracker);
				}
				finally
				{
					_lock.ExitWriteLock();
				}
			}
		}

		void DependencyHasListenerBecomingTrue(object sender, EventArgs e)
		{
			var tracker = (ListenerTracker)sender;
			if (_isDisposed)
			{
				Unwire(tracker);
				return;
			}
			// Only forwarded when this tracker has no listeners yet; otherwise HasListeners is
			// already true and nothing is becoming true.
			if (HasListeners)
				return;
			OnHasListenersBecomingTrue(e);
		}

		void DependencyHasListenerChanged(object sender, EventArgs e)
		{
			var tracker = (ListenerTracker)sender;
			if (_isDisposed)
			{
				Unwire(tracker);
				return;
			}
			LockAndMonitorChangeOfHasListeners(delegate
			{
				if (tracker.HasListeners)
					_dependenciesWithListeners.Increase(tracker);
				else
					_dependenciesWithListeners.Decrease(tracker);
			});
		}

		internal void Dispose()
		{
			// A second Dispose is a no-op.
			if (_isDisposed)
				return;
			_isDisposed = true;
			LockAndMonitorChangeOfHasListeners(delegate
			{
				_dependenciesWithListeners.Clear();
				_handles.Clear();
			});
		}

		/// <summary>
		/// Returns whether the tracker contains the specified handle.
		/// </summary>
		internal bool Contains(object handle)
		{
			_lock.EnterReadLock();
			try
			{
				return _handles.Contains(handle);
			}
			finally
			{
				_lock.ExitReadLock();
			}
		}

		internal int HandleCount
		{
			get { return _handles.Count; }
		}

		internal virtual void ChangeRange(ICollection handles, bool addNotRemove, bool checkRemove)
		{
			// After Dispose adding throws, while removing is silently ignored so late unsubscribes
			// do not fail.
			if (_isDisposed)
			{
				if (addNotRemove)
					throw new ObjectDisposedException(GetType().Name);
				return;
			}
			int count = handles.Count;
			if (count == 0)
				return;
			// Raised before the handles are added, while HasListeners is still false.
			if (addNotRemove && !HasListeners)
				OnHasListenersBecomingTrue(EventArgs.Empty);

			LockAndMonitorChangeOfHasListeners(delegate
			{
				// Duplicates are kept; Remove drops only the first matching occurrence.
				foreach (var handle in handles)
					if (addNotRemove)
						_handles.AddLast(handle);
					else
						_handles.Remove(handle);
			});
		}
		
		private void ChangeRange(ICollection handles, bool addNotRemove)
		{
			ChangeRange(handles, addNotRemove, true);
		}

		internal void AddRange(Array handles)
		{
			ChangeRange(handles, true);
		}

		internal void RemoveRange(Array handles)
		{
			RemoveRange(handles, true);
		}

		internal void RemoveRange(Array handles, bool checkRemove)
		{
			ChangeRange(handles, false, checkRemove);
		}

		internal void Add(object handle)
		{
			ChangeRange(new[] { handle }, true);
		}

		internal void Remove(object handle)
		{
			ChangeRange(new[] { handle }, false);
		}

		#region Tracker Methods

		internal void ChangeRange(ListenerTracker tracker, bool addNotRemove)
		{
			// Holds the source tracker's read lock so its handle list cannot change while it is
			// copied.
			tracker._lock.EnterReadLock();
			try
			{
				ChangeRange(tracker._handles, addNotRemove);
			}
			finally
			{
				tracker._lock.ExitReadLock();
			}
		}

		internal void AddRange(ListenerTracker tracker)
		{
			ChangeRange(tracker, true);
		}

		internal void RemoveRange(ListenerTracker tracker)
		{
			ChangeRange(tracker, false);
		}
		#endregion
		public IEnumerator<object> GetEnumerator()
		{
			// Enumerates the live list without the lock; concurrent changes can invalidate the
			// enumerator.
			return _handles.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Tracks dependencies with listeners.
		/// </summary>
		private class DependenciesTracker
		{
			/// <summary>
			/// Can go negative if Decrease is called more often than Increase; callers keep the
			/// calls paired.
			/// </summary>
			public virtual int Count { get; private set; }

			internal virtual void Increase(ListenerTracker tracker)
			{
				++Count;
			}

			internal virtual void Decrease(ListenerTracker tracker)
			{
				--Count;
			}

			internal virtual void Clear()
			{
				Count = 0;
			}
		}

		[Conditional("DEBUG")]
		internal void SetOwner(object owner)
		{
		}
	}
}
