/*
 * Wraps one group as a row of a grouping view and links the group's implementation back to that
 * row. When the row is unpinned, it re-reads the key of each element's source row and lets the
 * owning view move any element whose key no longer matches into another group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C1.LiveLinq.LiveViews.Transformation;
using C1.LiveLinq;

namespace C1.LiveLinq.LiveViews.Grouping
{
	/// <summary>
	/// Used thoughout the Group operation implementation.
	/// </summary>
	internal class GroupRow<TSource, TKey, TElement> : ViewRow<GroupView<TKey, TElement>>
	{
		public readonly IGroupImpl<TSource, TKey, TElement> Impl;
		internal bool __raiseReset;

		public TKey Key { get { return ((IGrouping<TKey, ViewRow<TElement>>)Impl).Key; } }
		public bool KeyIs(TKey key) { return EqualityComparer<TKey>.Default.Equals(key, Key); }

		internal GroupRow(IGroupImpl<TSource, TKey, TElement> impl, GroupingView<TSource, TKey, TElement> owner)
			: base(impl.Wrapper, owner)
		{
			Impl = impl;
			// The back-link lets code that holds only the implementation reach the row, as
			// GroupingView.RemoveGroup(IGroupImpl, int) does through impl.Row.
			Impl.Row = this;
		}

		internal override ViewRow GetUpdateTarget()
		{
			return null;
		}

		internal override void OnUnpinning()
		{
			var owner = Owner as GroupingView<TSource, TKey, TElement>;
			if (owner == null)
				return;

			// The ordinal is looked up once and passed to every move, and FixGroupOrdinal corrects
			// it if earlier moves shift the list.
			int oldOrdinal = owner.IndexOf((ViewRow<GroupView<TKey, TElement>>)this);
			var children = from ViewRow<TElement> elem in Impl.AsRowSequence() select Impl.GetSource(elem);
			foreach (var row in children.ToList()) // don't use LINQ query, will change in while iterating!
			{
				owner.ProcessKeyChange(row, this, oldOrdinal);
			}
		}
	}

}
