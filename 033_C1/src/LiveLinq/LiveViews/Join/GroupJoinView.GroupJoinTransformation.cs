/*
 * Binds the group-join result function to its two arguments: the outer item and the group view of
 * inner items that share its key.
 */
using System.Linq.Expressions;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.LiveViews.Grouping;
using C1.LiveLinq.LiveViews.Transformation;
using C1.LiveLinq.LiveViews.Join.Optimization;
using C1.LiveLinq.Optimization.LogicalOperators;

namespace C1.LiveLinq.LiveViews.Join {
  partial class GroupJoinView<TOuter, TInner, TKey, TResult> {
    public class GroupJoinTransformation : BinaryTransformation<TOuter, GroupView<TKey, TInner>, TResult> {
      public GroupJoinTransformation(Function<TOuter, GroupView<TKey, TInner>, TResult> function, IViewResultInfo outerInfo, IViewResultInfo innerInfo)
        : base(function, outerInfo, innerInfo) {
      }

      /// <summary>
      /// Casts the base clone back to this type. The class declares no fields of its own, so the
      /// base copy is returned unchanged.
      /// </summary>
      public GroupJoinTransformation Clone() {
        var res = (GroupJoinTransformation)base.Clone();

        return res;
      }
    }
  }
}
