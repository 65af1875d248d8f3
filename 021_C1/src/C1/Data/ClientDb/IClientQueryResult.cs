using System;
using System.Collections.Specialized;

namespace C1.Data.ClientDb
{
	/// <summary>
	/// The result of a client query that keeps track of changes in its items.
	/// </summary>
	internal interface IClientQueryResult<T> : IQueryResult<T>
	{
		/// <summary>
		/// Results can become invalid; Invalidated fires and IsValid turns false.
		/// </summary>
		ClientQuery<T> Query { get; }
		event NotifyCollectionChangedEventHandler ItemsChanged;
		event Action TotalItemCountChanged;
		bool IsValid { get; }
		event Action Invalidated;
	}
}
