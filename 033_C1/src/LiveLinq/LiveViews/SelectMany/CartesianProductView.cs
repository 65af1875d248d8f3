/*
 * Provides the shared base for views that pair each outer row with each inner row and project the
 * pair through a binary transformation. The constructor passes the arguments on with order removed
 * and makes this view the transformation's owner. Derived views call CreateRow to build result
 * rows that hold both source rows and the transformed item. Creating a new item is offered only
 * while both sources can create items.
 */
namespace C1.LiveLinq.LiveViews.SelectMany {
  using C1.LiveLinq.LiveViews.Transformation;
  using System;

  using C1.LiveLinq.Optimization.LogicalOperators;

  /// <summary>
  /// Base class for <b>LiveViews</b> implementing the <b>C1.LiveLinq.LiveQueryable.SelectMany</b>
  /// operator without a key selector. See also the MSDN documentation for the <b>SelectMany</b> operator.
  /// </summary>
  internal abstract class CartesianProductView<TOuter, TInner, TResult> : BinaryView<TOuter, TInner, TResult> {
    protected BinaryTransformation<TOuter, TInner, TResult> _transformation;
    public override Transformation<TResult> Transformation {
      get { return _transformation; }
    }

    public override OperatorType OpType {
      get { return OperatorType.CartesianProduct; }
    }

    /// <summary>
    /// Order of both inputs is dropped before the base sees them, so this view never keeps a source
    /// order.
    /// </summary>
    protected CartesianProductView(BinaryViewArgs<TOuter, TInner> args, BinaryTransformation<TOuter, TInner, TResult> transformation) : base(args.DestroyOrder()) {
      _transformation = transformation;
      _transformation.Owner = this;
    }

    protected ResultRow CreateRow(ViewRow<TOuter> outRow, ViewRow<TInner> inRow) {
      return new ResultRow(outRow, inRow, LiveViewExtensions.Transform(_transformation, outRow, inRow), this);
    }

    /// <summary>
    /// Returning null tells callers that new-item creation is unsupported whenever either source
    /// lacks a factory.
    /// </summary>
    public override Func<TResult> CreateNewItem {
      get {
        if(Outer.View.CreateNewItem == null || Inner.View.CreateNewItem == null)
          return null;
        return CreateNewResult;
      }
    }
    /// <summary>
    /// The check is repeated at call time because the delegate may be invoked well after
    /// CreateNewItem was read.
    /// </summary>
    private TResult CreateNewResult() {
      if(Outer.View.CreateNewItem == null || Inner.View.CreateNewItem == null)
        throw new InvalidOperationException(EMCommon.CreateNew_IsDirty);
      return _transformation.Transform(Outer.View.CreateNewItem(), Inner.View.CreateNewItem());
    }

    protected class ResultRow : BinaryRow<TOuter, TInner, TResult> {
      internal ResultRow(ViewRow<TOuter> outer, ViewRow<TInner> inner, TResult item, CartesianProductView<TOuter, TInner, TResult> owner)
        : base(outer, inner, item, owner) { }
    }
  }
}
