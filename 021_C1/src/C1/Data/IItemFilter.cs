using System;
using System.Linq.Expressions;

namespace C1.Data
{
	/// <summary>
	/// A filter that decides whether an item passes, available both as an expression and as a method.
	/// </summary>
	internal interface IItemFilter<T>
	{
		/// <summary>
		/// Expression that decides if an item passes this filter.
		/// </summary>
		Expression<Func<T, bool>> Expression { get; }

		/// <summary>
		/// Returns true if the given item passes this filter.
		/// </summary>
		bool PassesFilter(T item);
	}
}
