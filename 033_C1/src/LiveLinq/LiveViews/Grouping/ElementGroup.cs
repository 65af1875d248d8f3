#region ================================================================================ USING

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using C1.LiveLinq.Transactions;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.LiveViews.Projecting;
using C1.LiveLinq.LiveViews.Grouping;
using C1.LiveLinq.LiveViews.Transformation;

#endregion

namespace C1.LiveLinq.LiveViews.Grouping
{
	/// <summary>
	/// Group whose rows pair each source row with an element computed from it by the owner's
	/// ElementTransformation.
	/// </summary>
	internal sealed class ElementGroup<TSource, TKey, TElement> : Group<TSource, TKey, TElement, ElementGroup<TSource, TKey, TElement>.ElementRow>
	{
		public ElementGroup(IGroupingView<TSource, TKey, TElement> owner, TKey key)
			: base(owner, key)
		{}

		#region ObjectModel

		public override Transformation.Transformation<TElement> Transformation
		{
			get { return _owner.ElementTransformation; }
		}
		#endregion

		#region NonPublic

		#region Override
		protected override IEnumerator<ViewRow<TElement>> GetEnumeratorCore() {
			// Rows are enumerated in list order, the same order IndexOf and the indexer use.
			return _rows.GetRowEnumerator();
		}
		#endregion

		#region Override
		protected override ElementRow CreateRow(ViewRow<TSource> source)
		{
			return new ElementRow(source, SelectElement(source), this);
		}
		#endregion

		#region Override
		protected override ViewRow<TSource> GetSource(ElementRow arg)
		{
			return arg.Source;
		}
		#endregion

		#region Override
		public override int IndexOf(ViewRow<TSource> sourceRow)
		{
			// Linear search matching the source row by reference; returns -1 when no row wraps it.
			return _rows.IndexOf(r => r.Source == sourceRow);
		}
		#endregion

		#region Override
		protected override TElement CreateNewElement() {
			// A source without an item factory cannot supply an item to transform, so adding a new
			// element is refused.
			if (SourceView.CreateNewItem == null) throw new InvalidOperationException(EMCommon.CreateNew_IsDirty);
			return SelectElement(SourceView.CreateNewItem());
		}
		#endregion

		#region Override
		public override void OnSourceRowEdited(ViewRow<TSource> sourceRow, bool itemReplaced, TSource oldItem)
		{
			var ordinal = IndexOf(sourceRow);
			// The row must already be in this group; a missing row means the grouping view lost
			// track of it.
			if (ordinal == -1)
			{
				throw new InvalidOperationException(StringExtensions.InvariantFormat(EMCommon.ObservableSource_ItemWasNotAdded, sourceRow));
			}
			var transformation = _owner.ElementTransformation;
			// The transformation is shared by all groups of the owner, so it points at this group
			// only for the update and is reset in finally even if UpdateRow throws.
			transformation.Owner = this;
			try
			{
				// When the item was replaced (itemReplaced true) the third argument is false;
				// otherwise true.
				transformation.UpdateRow(_rows[ordinal], ordinal, !itemReplaced);
			}
			finally
			{
				transformation.Owner = null;
			}
		}
		#endregion

		public class ElementRow : UnaryRow<TSource, TElement>
		{
			internal ElementRow(ViewRow<TSource> source, TElement result, ElementGroup<TSource, TKey, TElement> owner) : base(source, result, owner) {
      }
		}
		#endregion
	}
}
