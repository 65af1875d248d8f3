#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
	using System;

	/// <summary>
	/// Provides data for the <see cref="C1ListPickerBase{T}.SelectionChanged"/> event.
	/// </summary>
	/// <typeparam name="T">The type of data object in the related <see cref="C1ListPickerBase{T}"/> control instance.</typeparam>
	public class SelectionChangedEventArgs<T>: EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SelectionChangedEventArgs&lt;T>"/> class.
		/// </summary>
		public SelectionChangedEventArgs(IOrderedSet<T> addedItems, IOrderedSet<T> removedItems)
		{
			// Both sets are stored as passed in, with no null check. Handlers see exactly what the
			// raising control supplies, including null.
			AddedItems = addedItems;
			RemovedItems = removedItems;
		}

		/// <summary>
		/// Gets the items that are added during a selection.
		/// </summary>
		public IOrderedSet<T> AddedItems { get; private set; }

		/// <summary>
		/// Gets the items that are removed during a selection.
		/// </summary>
		public IOrderedSet<T> RemovedItems { get; private set; }
	}
}
