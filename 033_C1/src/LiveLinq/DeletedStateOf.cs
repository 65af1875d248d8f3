using C1.LiveLinq;

namespace C1.LiveLinq
{
	/// <summary>
	/// Provides methods to determine the existence of the ability to build a valid boolean expression over values stored in a distributed sequence
	/// of type <typeparamref name="T"/> to determine the state of an item (deleted or not deleted).
	/// </summary>
	/// <typeparam name="T">The type of the elements of a sequence.</typeparam>
	internal static class DeletedStateOf<T>
	{
		/// <summary>
		/// Provides a method to determine if the ability to build a valid boolean expression over values stored in a 
		/// distributed sequence of type <typeparamref name="T"/> to determine the state of an item (deleted or not deleted) exists.
		/// </summary>
		/// <returns>Method determining if the item is deleted or not.</returns>
		public static bool IsAvailable()
		{
			// Passing null is acceptable because the overload never reads its argument.
			return IsAvailable(null);
		}

		/// <summary>
		/// Provides a method to determine if the ability to build a valid boolean expression over values stored in a 
		/// distributed sequence of type <typeparamref name="T"/> to determine the state of an item (deleted or not deleted) exists.
		/// </summary>
		/// <param name="source">The distributed sequence of values to build the boolean expression over. </param>
		/// <returns>Method determining if the item is deleted or not.</returns>
		// ReSharper disable once UnusedParameter.Global
		public static bool IsAvailable(IObservableSource<T> source)
		{
			// Returns true for every T; both overloads give the same answer.
			return true;
		}
	}
}
