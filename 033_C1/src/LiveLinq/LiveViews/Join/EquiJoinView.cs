/*
 * Implements an equi-join view. Each row pairs an outer and an inner source row with matching
 * keys, and the binary transformation produces that pair's result. Initialize stores a LINQ Join
 * over both side views in _rebuildSource, then runs the base initialization. New items can be
 * created only when both sides can create items, and the new pair is then transformed. JoinRow
 * keeps its key and, when unpinned in a set view, completes a pending removal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C1.LiveLinq.LiveViews.Transformation;
using C1.LiveLinq.Optimization.LogicalOperators;

namespace C1.LiveLinq.LiveViews.Join
{
internal abstract class EquiJoinView<TOuter, TInner, TKey, TResult> : JoinBaseView<TOuter, TInner, TKey, TResult>
{
  protected readonly BinaryTransformation<TOuter, TInner, TResult> _transformation;
  protected IEnumerable<JoinRow> _rebuildSource;

  public override Transformation<TResult> Transformation
  {
    get { return _transformation; }
  }

  public override OperatorType OpType
  {
    get { return OperatorType.Join; }
  }

  protected EquiJoinView(JoinViewArgs<TOuter, TInner, TKey> args, BinaryTransformation<TOuter, TInner, TResult> transformation)
    :base(args)
  {
    _transformation = transformation;
    // Setting Owner ties the shared transformation back to this view.
    _transformation.Owner = this;
  }

  protected override void Initialize()
  {
    _rebuildSource =
      Outer.View
      .Join(Inner.View,
            Outer.RowKeySelector.AsDelegate(),
            Inner.RowKeySelector.AsDelegate(),
            (o,i) => CreateRow(o, i)
      );

    base.Initialize();
  }

  protected JoinRow CreateRow(ViewRow<TOuter> outer, ViewRow<TInner> inner)
  {
    // The key is taken from the outer item; the Join matched it to an equal inner key.
    return CreateRow(outer, inner,
                     Outer.SelectKey(outer.Item),
                     _transformation.Transform(outer.Item, inner.Item));
  }

  protected virtual JoinRow CreateRow(ViewRow<TOuter> outer, ViewRow<TInner> inner, TKey key, TResult result)
  {
    return new JoinRow(outer, inner, key, result, this);
  }

  public override Func<TResult> CreateNewItem
  {
    get
    {
      // If either side cannot create items, the base view's CreateNewItem is used instead.
      if (this.Outer.View.CreateNewItem == null
        || this.Inner.View.CreateNewItem == null)
        return base.CreateNewItem;
      else
        return CreateNewResult;
    }
  }

  private TResult CreateNewResult()
  {
    // The check is repeated at call time, since the delegate returned by CreateNewItem can be kept
    // and invoked later.
    if (this.Outer.View.CreateNewItem == null
      || this.Inner.View.CreateNewItem == null)
      throw new InvalidOperationException(EMCommon.CreateNew_IsDirty);
    return _transformation.Transform(this.Outer.View.CreateNewItem(), this.Inner.View.CreateNewItem());
  }

  public class JoinRow : BinaryRow<TOuter, TInner, TResult>
  {
    /// <summary>
    /// Holds the previous result for change handling elsewhere in the view.
    /// </summary>
    internal TResult OldItem;
    public readonly TKey Key;

    internal JoinRow(ViewRow<TOuter> outer, ViewRow<TInner> inner, TKey key, TResult item, EquiJoinView<TOuter, TInner, TKey, TResult> owner) : base(outer, inner, item, owner)
    {
      Key = key;
    }

    internal override void OnUnpinning()
    {
      base.OnUnpinning();
      EquiJoinSetView<TOuter, TInner, TKey, TResult> setView = Owner as EquiJoinSetView<TOuter, TInner, TKey, TResult>;
      // Only a set view tracks pending removals; if this row was one, its Remove change is raised
      // once it is unpinned.
      if (setView != null && setView.RemovePendingRemove(this))
      {
        setView.OnChanged(this, RowChangeType.Remove);
      }
    }
  }
}
}
