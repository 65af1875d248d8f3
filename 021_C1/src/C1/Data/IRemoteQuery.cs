using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;
using System.ServiceModel.DomainServices.Client;
using C1.LiveLinq;
using System.ComponentModel.DataAnnotations;
using SmartAssembly.Attributes;

namespace C1.Data
{
	/// <summary>
	/// Called when a query has finished or was canceled.
	/// </summary>
	internal delegate void QueryCallback<T>(IQueryResult<T> result);

	/// <summary>
	/// A sort key that can be applied to a remote query.
	/// </summary>
	internal interface IRemoteQueryOrderKey<T> : IKeyComponent<T>, IKeyComponent
	{
		/// <summary>
		/// Creates a comparer for the key using the given culture.
		/// </summary>
		[DoNotObfuscate]
		IComparer<T> CreateComparer(CultureInfo locale);

		/// <summary>
		/// Sorts the given query by this key.
		/// </summary>
		IRemoteQuery<T> OrderBy(IRemoteQuery<T> query, bool useThenBy);
	}

	/// <summary>
	/// Represents a type of query.
	/// </summary>
	/// <typeparam name="T">The type of items that the query retrieves.</typeparam>
	internal interface IRemoteQuery<T>
	{
		/// <summary>
		/// Runs the query and calls the given callback when the execution finished or was canceled.
		/// </summary>
		void Execute(QueryCallback<T> callback, out Action cancel);

		/// <summary>
		/// Filters the query to return only items that pass the given predicate.
		/// </summary>
		IRemoteQuery<T> Where(Expression<Func<T, bool>> predicate);

		/// <summary>
		/// Specifies a relationship to traverse in order to load associated child data.
		/// </summary>
		IRemoteQuery<T> Include(string relationName);

		/// <summary>
		/// Sorts the query using the given key and order direction.
		/// </summary>
		[DoNotObfuscate]
		IRemoteQuery<T> OrderBy<TKey>(Expression<Func<T, TKey>> keySelector, bool ascending, bool useThenBy);

		/// <summary>
		/// Skips a given number of items.
		/// </summary>
		IRemoteQuery<T> Skip(int count);

		/// <summary>
		/// Takes a given number of items.
		/// </summary>
		IRemoteQuery<T> Take(int count);

		/// <summary>
		/// True if the total item count should be retrieved when the query executes.
		/// </summary>
		bool IncludeTotalCount { get; set; }
	}
}
