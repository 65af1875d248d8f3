/*
 * Supplies one shared equality comparer per item type for view items, choosing a strategy once in
 * the constructor: anonymous types compare property by property, views compare as unordered sets
 * of their items, aggregation views compare their Value, and every other type uses
 * EqualityComparer<T>.Default. The non-default strategies are built as expression trees and
 * compiled into the _equals and _getHashCode delegates. Those trees call back into
 * DefaultViewItemComparer<X>.Instance for each nested element or property type, so nested
 * anonymous objects and views are compared structurally at every level.
 */
#region ================================================================================ USING

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Expression = System.Linq.Expressions.Expression;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.LiveViews.Grouping;
using C1.LiveLinq.LiveViews.Joining;
using C1.LiveLinq.Optimization.LogicalOperators;
using C1.LiveLinq.Transactions;
using C1.LiveLinq.LiveViews.RowFilter;
using C1.LiveLinq.LiveViews.Unions;
using System.Diagnostics.CodeAnalysis;
using C1.LiveLinq.LiveViews.Sorting;
using C1.LiveLinq.LiveViews.Difference;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.LiveViews.Joining.BinarySearchTree;
using C1.LiveLinq.LiveViews.Projecting;
using SmartAssembly.Attributes;
using C1.LiveLinq.LiveViews.Transformation;
using C1.LiveLinq.LiveViews.Differences;
using C1.LiveLinq.LiveViews.DataBinding;
using System.ComponentModel.DataAnnotations;

#endregion

namespace C1.LiveLinq.LiveViews {
  internal class DefaultViewItemComparer<T> : IEqualityComparer<T>
  {
    /// <summary>
    /// Created on first use of each closed T; the constructor's reflection and compilation cost is
    /// paid once per type.
    /// </summary>
    [DoNotObfuscate]
    public static readonly DefaultViewItemComparer<T> Instance = new DefaultViewItemComparer<T>(); 
    
    /// <summary>
    /// Compiled strategy delegates set by the constructor; Equals and GetHashCode only forward to
    /// them.
    /// </summary>
    private Func<T, int> _getHashCode; 
    private Func<T, T, bool> _equals;

    private DefaultViewItemComparer() {
      if (typeof(T).IsAnonymous()) {
        InitAsAnonymous();
      }
      else if (typeof(View).IsAssignableFrom(typeof(T))) {
        InitAsView();
      } else if (typeof(T).IsOfGenericType(typeof (AggregationView<,>))) {
        InitAsAggregation();
      } else {
        var defaultComparer = EqualityComparer<T>.Default;
        _getHashCode = defaultComparer.GetHashCode;
        _equals = defaultComparer.Equals;
      }
    }


    /// <summary>
    /// XOR ignores order, so two views holding the same items in different orders get the same
    /// hash, matching the set comparison in ViewsEqual.
    /// </summary>
    [DoNotObfuscate,DoNotPrune]
    static int GetHashCodeOfView<T2>(View<T2> view) {
      int result = 0;
      foreach (var item in view) {
        result ^= DefaultViewItemComparer<T2>.Instance.GetHashCode(item);
      }
      return result;
    }

    /// <summary>
    /// InitAsView finds this method and GetHashCodeOfView by name through reflection, so renaming
    /// either breaks view comparison.
    /// </summary>
    [DoNotPrune, DoNotObfuscate]
    static bool ViewsEqual<T2>(View<T2> a, View<T2> b) {
      return Sequence.SetEquals(a, b, DefaultViewItemComparer<T2>.Instance);
    }

    /// <summary>
    /// Builds a read of the static Instance field of the comparer for itemType, so compiled code
    /// reuses that type's singleton instead of creating comparers.
    /// </summary>
    static MemberExpression GetComparerFor(Type itemType) {
      return Expression.Field(null, typeof(DefaultViewItemComparer<>).MakeGenericType(itemType).GetField("Instance"));
    }

    private void InitAsView() {
      // The view's element type closes the generic helpers, letting a View of Customer compare its
      // items with DefaultViewItemComparer of Customer.
      Type itemType = typeof(T).GetSequenceElementType();
      var vParam = Expression.Parameter(typeof(T), "v");

      var hashCodeMI = typeof(DefaultViewItemComparer<T>)
        .GetMethod("GetHashCodeOfView", BindingFlags.Static | BindingFlags.NonPublic)
        .MakeGenericMethod(itemType);

      _getHashCode = 
        Lambda.Function<T,int>(Expression.Call(null, hashCodeMI, vParam), vParam).Compile();

      var eqMI = typeof (DefaultViewItemComparer<T>)
        .GetMethod("ViewsEqual", BindingFlags.Static | BindingFlags.NonPublic)
        .MakeGenericMethod(itemType);

      var v2Param = Expression.Parameter(typeof(T), "v2");
      _equals = Lambda.Function<T, T, bool>(Expression.Call(null, eqMI, vParam, v2Param), vParam, v2Param).Compile();
    }

    private void InitAsAggregation() {
      var itemType = typeof (T).GetSequenceElementType();
      var comparer = GetComparerFor(itemType);

      var p = Expression.Parameter(typeof (T), "a");
      var p2 = Expression.Parameter(typeof(T), "a2");

      // Both Equals and GetHashCode work on the Value property only, so two aggregations with
      // equal values count as the same item.
      var valueExpr = Expression.Property(p, "Value");

      _equals = Lambda.Function<T, T, bool>(
        Expression.Call(comparer, "Equals", null,
          valueExpr,
          Expression.Property(p2, "Value")),
            p, p2).Compile();

     _getHashCode = Lambda.Function<T, int>(
        Expression.Call(comparer, "GetHashCode", null,
          valueExpr), p).Compile();
    }

    private void InitAsAnonymous() {
      var properties = typeof (T).GetProperties();
      // A type with no properties makes all instances equal, and 0 is a consistent hash for them.
      if (properties.Length == 0) {
        _equals = (x, y) => true;
        _getHashCode = x => 0;
        return;
      }

      var px = Expression.Parameter(typeof (T), "x");
      var py = Expression.Parameter(typeof (T), "y");

      var getXProps = MakePropertyAccesses(px, properties);
      var getYProps = MakePropertyAccesses(py, properties);

      var propeqs =
        getXProps.Select(f => GetComparerFor(f.Type)).ToArray();

      Expression equalExpr = null;
      // Joins one comparer Equals call per property with SafeAndAlso, in the order GetProperties
      // returned them.
      for (var i = 0; i < getXProps.Length; i++) {
        equalExpr = equalExpr.SafeAndAlso(Expression.Call(propeqs[i],
          "Equals", null, getXProps[i], getYProps[i]));
      }

      _equals = Lambda.Function<T, T, bool>(equalExpr, px, py).Compile();

      Expression hashCodeExpr = null;
      for (var i = 0; i < getXProps.Length; i++) {
        var getXProp = getXProps[i];
        Expression getHashCode = Expression.Call(GetComparerFor(getXProp.Type), "GetHashCode", null, getXProp);
        // Reference-typed properties are checked for null first and contribute 0, so the property
        // comparer's GetHashCode is never called with null. Example: properties A = 5 (an int
        // hashing to 5) and B = null give 5 ^ 0 = 5.
        if (!getXProp.Type.IsValueType) {
          getHashCode = Expression.Condition(Expression.NotEqual(getXProp, Expression.Constant(null, getXProp.Type)), getHashCode, Expression.Constant(0));
        }
        if (hashCodeExpr == null) {
          hashCodeExpr = getHashCode;
        }
        else {
          hashCodeExpr = Expression.ExclusiveOr(hashCodeExpr, getHashCode);
        }
      }
      _getHashCode = Lambda.Function<T, int>(hashCodeExpr, px).Compile();
    }

    private static Expression[] MakePropertyAccesses(Expression target, PropertyInfo[] props) {
      var result = new Expression[props.Length];
      for (var i = 0; i < result.Length; i++) {
        result[i] = Expression.Property(target, props[i]);
      }
      return result;
    }

    #region Implementation of IEqualityComparer<in T>

    /// <summary>
    /// Nulls are settled here, so the compiled _equals delegate only ever sees two non-null items.
    /// </summary>
    public bool Equals(T x, T y) {
      if (x == null) {
        return (y == null);
      }
      return (y != null) && _equals(x, y);
    }

    public int GetHashCode(T obj) {
      return _getHashCode(obj);
    }

    #endregion
  }
}
