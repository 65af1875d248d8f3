/*
 * Contracts for one group inside a grouping view. The untyped part reports the owning view and a
 * count. The generic part is a TKey-keyed grouping of element rows that receives source rows
 * through internal add, remove, clear and edit calls. It tracks removing and removed flags, holds
 * its own row and wrapper, and maps element rows back to source rows.
 */
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace C1.LiveLinq.LiveViews.Grouping
{
	internal interface IGroupImpl
	{
		ViewImpl Owner
		{
			get;
		}

		int Count
		{
			get;
		}
	}

	/// <summary>
	/// RemoveInternal and OnSourceRowEdited both receive the previous item alongside the row.
	/// </summary>
	internal interface IGroupImpl<TSource, TKey, TElement> : IGroupImpl, IGrouping<TKey, ViewRow<TElement>>, IEnumerable<ViewRow<TElement>>
	{
		void OnSourceRowEdited(ViewRow<TSource> row, bool itemReplaced, TSource oldItem);

		void AddInternal(ViewRow<TSource> row, bool raiseEvents);

		bool RemoveInternal(ViewRow<TSource> row, TSource oldItem);

		void ClearInternal();

		bool ContainsInternal(ViewRow<TSource> row);

		bool IsRemoving
		{ get; set; }

		IEnumerable<ViewRow<TSource>> SourceRows
		{ get; }

		bool Removed
		{ get; set; }

		ViewRow<GroupView<TKey, TElement>> Row
		{ get; set; }

		GroupView<TKey, TElement> Wrapper
		{ get; }

		void RaiseReset();

		bool EnsureInitialized(bool build);

		IEnumerable<ViewRow> AsRowSequence();

		ViewRow<TSource> GetSource(ViewRow<TElement> element);
	}
}
