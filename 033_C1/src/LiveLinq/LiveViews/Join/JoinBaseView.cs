/*
 * Serves as the base for join views whose two sides carry key selectors. It exposes the sides as
 * JoinSide and converts between join and binary view arguments for cloning. It also adds both key
 * selector expressions to the view's used expressions.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using C1.LiveLinq.LiveViews.Transformation;
using C1.LiveLinq.Optimization.LogicalOperators;

namespace C1.LiveLinq.LiveViews.Join
{
internal abstract class JoinBaseView<TOuter, TInner, TKey, TResult> : BinaryView<TOuter, TInner, TResult>
{
  protected abstract BinaryView<TOuter, TInner, TResult> Clone(JoinViewArgs<TOuter, TInner, TKey> args);

  public new JoinSide<TOuter, TKey> Outer
  {
    get
    {
      // The as cast gives null if the side is not a JoinSide.
      return base.Outer as JoinSide<TOuter, TKey>;
    }
  }
  public new JoinSide<TInner, TKey> Inner
  {
    get
    {
      return base.Inner as JoinSide<TInner, TKey>;
    }
  }
  internal JoinViewArgs<TOuter, TInner, TKey> ViewArgs
  {
    get
    {
      // A fresh args object is built on each access from the current sides and IsUpdateTarget.
      return new JoinViewArgs<TOuter, TInner, TKey> { Outer = Outer, Inner = Inner, IsUpdateTarget = IsUpdateTarget };
    }
  }
  protected JoinBaseView(JoinViewArgs<TOuter, TInner, TKey> args)
  :base(args.ToBinary())
  {}

  protected override BinaryView<TOuter, TInner, TResult> Clone(BinaryViewArgs<TOuter, TInner> args)
  {
    return Clone(JoinViewArgs<TOuter, TInner, TKey>.From(args));
  }

  protected override List<KeyValuePair<int?, LambdaExpression>> GetUsedExpressions()
  {
    var result = base.GetUsedExpressions();

    // The outer key selector is tagged 0 and the inner one 1.
    result.Add(0, Outer.KeySelector.Expression);
    result.Add(1, Inner.KeySelector.Expression);

    return result;
  }
}
}
