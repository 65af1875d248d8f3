/*
 * Presents a fixed sequence, empty by default, as an observable source that never reports a
 * change. Handlers added to Changed are discarded, and EnableItemOrdinals does nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace C1.LiveLinq
{
	/// <summary>
	/// Dummy observable source which does not change.
	/// </summary>
	class ObservableSourceStub<T> : IObservableSource<T>
	{
		private readonly IEnumerable<T> _source;

		public ObservableSourceStub(IEnumerable<T> source)
		{
			_source = source;
		}

		public ObservableSourceStub()
			: this(Enumerable.Empty<T>())
		{
		}

		public IEnumerator<T> GetEnumerator()
		{
			return _source.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
		    return GetEnumerator();
		}

		/// <summary>
		/// The empty accessors drop every handler, so subscribing has no effect.
		/// </summary>
		public event EventHandler<SourceChangeEventArgs<T>> Changed { add { } remove { } }

		public void EnableItemOrdinals() {}

		/// <summary>
		/// Ordinals are claimed as supported because no change event is ever raised that would
		/// carry one.
		/// </summary>
		public bool SupportsItemOrdinals  { get { return true; } }

		/// Whether source supports enumeration, which also contains deleted items.
        bool IObservableSource<T>.IsDeletedStateAvailable {  get { return DeletedStateOf<T>.IsAvailable(); } }

		/// <summary>
		/// A null CreateNew gives callers no factory for new items.
		/// </summary>
		Func<T> IObservableSource<T>.CreateNew {	 get { return null; } }
	}
}
