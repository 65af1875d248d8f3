using System;
using System.Collections;
using System.Collections.Generic;
using C1.LiveLinq.DataStructures;

namespace C1.LiveLinq.LiveViews
{
	// This class provides an ObservableSource that is also a sequence
	// -based on our IView class
    // - providing row info
    // - typed
	// (itemAdapter and rowAdapter only differ in the event handlers they register, and in how they define GetEnumerator, otherwise they both fall back to _impl)
	internal abstract class ObservableViewAdapterBase<TResult, T> :IObservableSource<TResult>, IEnumerable<TResult>
	{
		#region IView forwarding

		protected readonly ViewImpl<T> _view;

		#endregion

		// have to hook into the change events of the backing view
		private ChangeHandlerRef<RowChange<T>> _handlers;
		
		/// <summary>
		/// Registers at most once; further calls keep the first handler.
		/// </summary>
		private void StartListening()
		{
			if (_handlers != null) return;

			// Every view change goes through the public Trigger, which reads Changed at that
			// moment, so subscribers added later still get later changes.
			_handlers = _view.ChangeEvents.Add(
				(object s, RowChange<T> change) => Trigger(change));
		}

		protected abstract void Trigger(EventHandler<SourceChangeEventArgs<TResult>> handler, RowChange<T> change);
		public abstract IEnumerator<TResult> GetEnumerator();

		/// <summary>
		/// With startListening false, Changed fires only through explicit Trigger or TriggerReset
		/// calls.
		/// </summary>
		protected ObservableViewAdapterBase(ViewImpl<T> view, bool startListening)
		{
			_view = view;
			if (startListening) StartListening();
		}


		public event EventHandler<SourceChangeEventArgs<TResult>> Changed;

		public void Trigger(RowChange<T> change)
		{
			Trigger(Changed, change);
		}

		public void TriggerReset()
		{
			// A reset takes the same path as any change, so each subclass converts it in its own
			// way.
			Trigger(RowChange<T>.Reset);
		}

		public void EnableItemOrdinals()
		{
			_view.EnableItemOrdinals();
		}

		public bool SupportsItemOrdinals
		{
			get { return _view.SupportsItemOrdinals; }
		}

		public bool IsDeletedStateAvailable
		{
			get
			{
				return _view.IsDeletedStateAvailable;
			}
		}

		#region CreateNew

		/// <summary>
		/// Always null: these adapters never create items.
		/// </summary>
		public Func<TResult> CreateNew { get { return null; } }
		
		#endregion

		IEnumerator IEnumerable.GetEnumerator()
		{
			// The non-generic enumeration goes through the typed GetEnumerator override.
			return GetEnumerator();
		}
	}

	internal sealed class ObservableRowViewAdapter<T> :ObservableViewAdapterBase<ViewRow<T>, T>
	{
		public ObservableRowViewAdapter(ViewImpl<T> view, bool listen)
			: base(view, listen)
		{
		}

		protected override void Trigger(EventHandler<SourceChangeEventArgs<ViewRow<T>>> handler, RowChange<T> change)
		{
			// Handler is null when nobody subscribed to Changed.
			if (handler != null)
				handler(this, change.ToEventArgs());
		}

		public override IEnumerator<ViewRow<T>> GetEnumerator()
		{
			foreach (ViewRow<T> row in _view.AsRowSequence())
			{
				yield return row;
			}
		}
	}

	// This class is similar to ObservableRowViewAdapter, except that it returns ViewRow instead
	// of ViewRow<T>

	internal sealed class UntypedObservableRowViewAdapter<T> :ObservableViewAdapterBase<ViewRow, T>
	{
		public UntypedObservableRowViewAdapter(ViewImpl<T> view, bool startListening)
			: base(view, startListening)
		{}

		protected override void Trigger(EventHandler<SourceChangeEventArgs<ViewRow>> handler, RowChange<T> change)
		{
			// Same as the typed adapter, but builds untyped row event arguments.
			if (handler != null)
				handler(this, change.ToUntypedRowEventArgs());
		}

		public override IEnumerator<ViewRow> GetEnumerator()
		{
			foreach (var row in _view.AsRowSequence())
			{
				yield return row;
			}
		}
	}

	// this class is the ObservableSource/Sequence of Items (<-> not-row-based View)
	internal sealed class ObservableItemViewAdapter<T> :ObservableViewAdapterBase<T, T>
	{
		public ObservableItemViewAdapter(ViewImpl<T> view, bool startListening)
			: base(view, startListening)
		{}

		protected override void Trigger(EventHandler<SourceChangeEventArgs<T>> handler, RowChange<T> change)
		{
			// The change turns itself into item events on this handler, instead of one row event
			// args object.
			change.RaiseItemEvents(this, handler);
		}

		public override IEnumerator<T> GetEnumerator()
		{
			// Rows are walked but only their items are yielded, so row info is dropped.
			foreach (ViewRow<T> row in _view.AsRowSequence())
			{
				yield return row.Item;
			}
		}
	}
}
