using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;

namespace C1.Data
{
	/// <summary>
	/// The current state of an IQueryResult.
	/// </summary>
	internal enum QueryResultState
	{
		/// <summary>
		/// The query is not yet finished.
		/// </summary>
		Executing,
		/// <summary>
		/// The query succeeded.
		/// </summary>
		Success,
		/// <summary>
		/// The query completed with an error.
		/// </summary>
		Failed,
		/// <summary>
		/// The query was canceled.
		/// </summary>
		Canceled,
		// The names that the cache tables use for a result that has not finished.
		Waiting = Executing,
		Active = Executing
	}

	/// <summary>
	/// The status and result items of an asynchronous query.
	/// </summary>
	internal interface IQueryResult<T>
	{
		/// <summary>
		/// The current state of the query.
		/// </summary>
		QueryResultState State
		{
			// Executing is the only unfinished state; Success, Failed and Canceled all raise
			// Finished.
			get;
		}

		/// <summary>
		/// The retrieved collection of items. This is not valid until the State is set to Success.
		/// </summary>
		ReadOnlyCollection<T> Items { get; }

		/// <summary>
		/// The total number of items that would be available from the source if required.
		/// This is not valid until the State is set to Success.
		/// </summary>
		int TotalItemCount { get; }

		/// <summary>
		/// Called when the query succeeds, fails or is canceled.
		/// </summary>
		event Action Finished;

		/// <summary>
		/// The error that occurred, or null if the query was successful.
		/// </summary>
		Exception Error { get; }

		/// <summary>
		/// Validation errors that occurred on the returned items.
		/// </summary>
		IEnumerable<ValidationResult> ValidationErrors { get; }

		/// <summary>
		/// Cancels the query.
		/// </summary>
		/// <remarks>
		/// If an underlying request is already in progress, it will still complete,
		/// but invoking this method will prevent the result from being marked as
		/// successful.
		/// </remarks>
		void Cancel();
	}
}
