/*
 * Represents a group whose rows are the source rows themselves, so TSource and TElement are
 * treated as the same type. Rows and items pass between the two type parameters by casts, and no
 * new rows are built. Source edits and removals are mapped onto the group's row list _rows. A
 * row's position is looked up only when item ordinals are requested.
 */
using System;
using System.Collections.Generic;

namespace C1.LiveLinq.LiveViews.Grouping
{
internal class SimpleGroup<TSource, TKey, TElement> : Group<TSource, TKey, TElement, ViewRow<TElement>>
{
  public SimpleGroup(IGroupingView<TSource, TKey, TElement> owner, TKey key)
  : base(owner, key)
  { }

  protected override ViewRow<TElement> CreateRow(ViewRow<TSource> source)
  {
    return source as ViewRow<TElement>;
  }

  protected override ViewRow<TSource> GetSource(ViewRow<TElement> row)
  {
    return row as ViewRow<TSource>;
  }

  public override int IndexOf(ViewRow<TSource> row)
  {
    return _rows.IndexOf(row as ViewRow<TElement>);
  }

  public override void OnSourceRowEdited(ViewRow<TSource> sourceRow, bool itemReplaced, TSource oldItem)
  {
    var row = sourceRow as ViewRow<TElement>;
    // The old item only carries meaning when the item was replaced; otherwise default is passed
    // on.
    var old = itemReplaced ? (TElement)(Object)oldItem : default(TElement);

    var ordinal = GetOrdinal(sourceRow, row);

    OnEdited(row, itemReplaced, old, ordinal);
  }

  private int GetOrdinal(ViewRow<TSource> sourceRow, ViewRow<TElement> row)
  {
    var ordinal = -1;
    // Without ordinals the result stays -1 and _rows is not searched.
    if (_provideItemOrdinals)
    {
      ordinal = _rows.IndexOf(row);

      // A missing row with ordinals enabled means the group never recorded this source row, so the
      // edit cannot be placed.
      if (ordinal == -1)
      {
        throw new System.InvalidOperationException(EMCommon.ObservableSource_ItemWasNotAdded.InvariantFormat(sourceRow));
      }
    }
    return ordinal;
  }

  protected override void RemoveAtInternal(int ordinal, TSource oldItem)
  {
    _rows.RemoveAt(ordinal, (TElement)(Object)oldItem);
  }

  protected override IEnumerator<ViewRow<TElement>> GetEnumeratorCore()
  {
    return _rows.GetEnumerator();
  }

  protected override TElement CreateNewElement()
  {
    if (SourceView.CreateNewItem == null)
      throw new System.InvalidOperationException(EMCommon.CreateNew_IsDirty);
    return (TElement)(Object)SourceView.CreateNewItem();
  }
}
}
