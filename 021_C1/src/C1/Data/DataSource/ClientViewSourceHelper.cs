/*
 * Turns filter descriptors and sort descriptions into LINQ expression trees for client views, and
 * also evaluates the same filter operators directly on plain values. ToPredicate resolves each
 * descriptor's dotted property path, converts its value to the member's type, builds one condition
 * through ApplyFilterToExpression and folds the conditions with AndAlso or OrElse into one lambda.
 * ToOrderKeys maps sort descriptions to remote query order keys and can fall back to an entity's
 * key properties. The overloads with an out error catch failures, unwrap reflection wrappers with
 * StripError and report a ClientViewSourceException instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Controls;
using System.Collections;
using System.Globalization;

namespace C1.Data.DataSource
{
    internal class ClientViewSourceHelper
    {
        /// <summary>
        /// Typed null used as the right side of the member != null guard placed before lowered
        /// string comparisons; its string type lets Expression.NotEqual pair it with a string
        /// member.
        /// </summary>
        private static readonly Expression NullStr = Expression.Constant(null, typeof(string));

        /// <summary>
        /// Open generic Enumerable.Contains(source, value), the overload without a comparer; it is
        /// closed over the element type when a target type has no matching instance Contains.
        /// </summary>
        private static MethodInfo _linqContainsMethod = typeof(Enumerable).GetMember("Contains").Cast<MethodInfo>().Single(m => m.GetParameters().Length == 2);

        private static Expression ResolvePropertyPath(Expression expr, string propertyPath)
        {
            // Folds each dot-separated segment into a property or field access, so "Customer.Name"
            // on x becomes x.Customer.Name; an unknown segment makes Expression.PropertyOrField
            // throw ArgumentException.
            return propertyPath.Split('.').Aggregate(expr, Expression.PropertyOrField);
        }

        /// <summary>
        /// Wraps a resolved path in a one-parameter lambda, x =&gt; x.A.B, whose parameter type is
        /// argType.
        /// </summary>
        private static LambdaExpression PropertyPathToLambda(Type argType, string propertyPath)
        {
            ParameterExpression x = Expression.Parameter(argType, "x");
            Expression expr = ResolvePropertyPath(x, propertyPath);
            return Expression.Lambda(expr, x);
        }

        /// <summary>
        /// Builds the condition comparing expr with value under op. For case-insensitive matching
        /// both sides are wrapped in ToLower calls, but only for string members and non-null
        /// values; member keeps the unlowered expression so a null guard can be put in front.
        /// </summary>
        internal static Expression ApplyFilterToExpression(Expression expr, FilterOperator op, bool isCaseSensitive, Expression value)
        {
            Expression member = expr;

            // Non-string members can't be lowered, so they are always compared as they are.
            if (expr.Type != typeof(string))
                isCaseSensitive = true;
            if (!isCaseSensitive)
            {
                var constVal = value as ConstantExpression;
                // Calling ToLower on a null constant would fail when the predicate runs, so a null
                // comparison value falls back to a plain comparison.
                if (constVal != null && constVal.Value == null)
                    isCaseSensitive = true;
                else
                {
                    expr = Expression.Call(expr, "ToLower", null);
                    value = Expression.Call(value, "ToLower", null);
                }
            }

            switch (op)
            {
                case FilterOperator.IsEqualTo:
                case FilterOperator.IsNotEqualTo:
                case FilterOperator.IsLessThan:
                case FilterOperator.IsLessThanOrEqualTo:
                case FilterOperator.IsGreaterThanOrEqualTo:
                case FilterOperator.IsGreaterThan:
                    // Derives the node type from the operator name: the leading "Is" is cut and a
                    // trailing "To" removed, so IsLessThanOrEqualTo gives LessThanOrEqual and
                    // IsEqualTo gives Equal, each a member of ExpressionType.
                    string kind = op.ToString().Substring(2);
                    if (kind.EndsWith("To"))
                        kind = kind.Substring(0, kind.Length - 2);
                    var nodeType = (ExpressionType)Enum.Parse(typeof(ExpressionType), kind, false);
                    var expression = Expression.MakeBinary(nodeType, expr, value);
                    if (isCaseSensitive)
                        return expression;
                    else
                    {
                        // The guard is tested first and AndAlso short-circuits, so ToLower is
                        // never called on a null member.
                        var guard = Expression.NotEqual(member, NullStr);
                        return Expression.AndAlso(guard, expression);
                    }

                // StartsWith, EndsWith and Contains call the method of that name on the member;
                // IsContainedIn swaps the two sides so it becomes value.Contains(member).
                case FilterOperator.StartsWith:
                case FilterOperator.EndsWith:
                case FilterOperator.Contains:
                case FilterOperator.IsContainedIn:
                    string methodName;
                    if (op != FilterOperator.IsContainedIn)
                        methodName = op.ToString();
                    else
                    {
                        var tmp = expr;
                        expr = value;
                        value = tmp;
                        methodName = FilterOperator.Contains.ToString();
                    }
                    // After a swap value.Type is the member's type, so the method lookup and any
                    // Cast fallback use it as the element type.
                    Type[] types = new Type[] { value.Type };
                    Expression call;
                    if (op == FilterOperator.Contains || op == FilterOperator.IsContainedIn)
                    {
                        // Looks for an instance Contains taking the argument's type, as on string
                        // or a typed list; if there is none, the target is cast to IEnumerable of
                        // that type and Enumerable.Contains is called instead.
                        var method = expr.Type.GetMethod(methodName, types);
                        if (method == null)
                        {
                            expr = Expression.Call(typeof(Enumerable).GetMethod("Cast").MakeGenericMethod(types), expr);
                            call = Expression.Call(_linqContainsMethod.MakeGenericMethod(types), expr, value);
                        }
                        else
                            call = Expression.Call(expr, methodName, null, value);
                    }
                    else
                        call = Expression.Call(expr, methodName, null, value);
                    // After the swap, member still is the member but the call target is the
                    // constant, so a null guard on the member is added only for string members.
                    if (op == FilterOperator.IsContainedIn && member.Type != typeof(string))
                        return call;

                    // The null constant has the member's own type, and AndAlso evaluates the call
                    // only for a non-null member.
                    var notNull = Expression.NotEqual(member, Expression.Constant(null, member.Type));
                    return Expression.AndAlso(notNull, call);
            }
            // Reached only by operators not handled above.
            Ensure.Fail();
            return null;
        }

        /// <summary>
        /// Evaluates op on two plain values, a on the member side and b on the value side, as in
        /// ApplyFilterToExpression. Equality and ordering lower both values only when both are
        /// strings; the text operators lower their own string forms further down. Operators not
        /// handled return false.
        /// </summary>
        internal static bool ApplyFilterOperator(FilterOperator op, bool isCaseSensitive, object a, object b)
        {
            if (!isCaseSensitive)
            {
                switch (op)
                {
                    case FilterOperator.IsEqualTo:
                    case FilterOperator.IsNotEqualTo:
                    case FilterOperator.IsLessThan:
                    case FilterOperator.IsLessThanOrEqualTo:
                    case FilterOperator.IsGreaterThanOrEqualTo:
                    case FilterOperator.IsGreaterThan:
                        if (a is string && b is string)
                        {
                            a = ((string)a).ToLower();
                            b = ((string)b).ToLower();
                        }
                        break;
                }
            }

            switch (op)
            {
                case FilterOperator.IsEqualTo:
                    return object.Equals(a, b);
                case FilterOperator.IsNotEqualTo:
                    return !object.Equals(a, b);
                case FilterOperator.IsLessThan:
                case FilterOperator.IsLessThanOrEqualTo:
                case FilterOperator.IsGreaterThanOrEqualTo:
                case FilterOperator.IsGreaterThan:
                    // Comparer.DefaultInvariant compares under the invariant culture, so ordering
                    // doesn't depend on the current culture; values that aren't comparable make it
                    // throw.
                    int comparison = Comparer.DefaultInvariant.Compare(a, b);
                    switch (op)
                    {
                        case FilterOperator.IsGreaterThan:
                            return comparison > 0;
                        case FilterOperator.IsGreaterThanOrEqualTo:
                            return comparison >= 0;
                        case FilterOperator.IsLessThan:
                            return comparison < 0;
                        case FilterOperator.IsLessThanOrEqualTo:
                            return comparison <= 0;
                    }
                    break;
                case FilterOperator.StartsWith:
                case FilterOperator.EndsWith:
                case FilterOperator.Contains:
                case FilterOperator.IsContainedIn:
                    // Same swap as in the expression builder: "ell" IsContainedIn "Hello" is
                    // tested as "Hello" Contains "ell".
                    if (op == FilterOperator.IsContainedIn)
                    {
                        object obj = a;
                        a = b;
                        b = obj;
                    }

                    // A non-string collection is also matched element by element; strings are left
                    // out because they would enumerate as characters.
                    var aSequence =
                        a is IEnumerable && !(a is string)
                        ? ((IEnumerable)a).Cast<object>()
                        : null;

                    // Convert.ToString turns null into an empty string, so the text tests below
                    // never see null.
                    string s1 = Convert.ToString(a);
                    string s2 = Convert.ToString(b);

                    if (!isCaseSensitive)
                    {
                        s1 = s1.ToLower();
                        s2 = s2.ToLower();
                        if (b is string)
                            b = s2;
                        // Only string elements are lowered; other elements are kept so they can
                        // still match b by equality.
                        if (aSequence != null)
                            aSequence = aSequence.Select(x => new
                            {
                                x = x,
                                str = x as string
                            }).Select(p => p.str == null ? p.x : p.str.ToLower());
                    }
                    switch (op)
                    {
                        case FilterOperator.StartsWith:
                            // True if the sequence's first element is b, or if the text of a
                            // starts with the text of b; with a = "Hello", b = "he" and
                            // case-insensitive matching, "hello" starts with "he", so the result
                            // is true.
                            return aSequence != null && aSequence.FirstOrDefault() == b
                                || s1.StartsWith(s2);
                        case FilterOperator.EndsWith:
                            return aSequence != null && aSequence.LastOrDefault() == b
                                || s1.EndsWith(s2);
                        case FilterOperator.Contains:
                        case FilterOperator.IsContainedIn:
                            // Enumerable.Contains uses default equality, so a collection of ints
                            // matches a boxed int b; otherwise the text of b must occur in the
                            // text of a.
                            return aSequence != null && aSequence.Contains(b)
                                 || s1.Contains(s2);
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Builds x =&gt; c0 op c1 op ... over T, with op AndAlso unless logicalOp is Or.
        /// Descriptors whose value equals IgnoredValue add nothing; if none adds a condition, null
        /// is returned, meaning no filter. Failures are thrown with the descriptor's index.
        /// </summary>
        internal static Expression<Func<T, bool>> ToPredicate<T>(IList<FilterDescriptor> filters, FilterDescriptorLogicalOperator logicalOp, CultureInfo culture)
        {
            ParameterExpression x = Expression.Parameter(typeof(T), "x");
            Expression body = null;
            for (int i = 0; i < filters.Count; i++)
            {
                FilterDescriptor filterDescriptor = filters[i];
                // A descriptor without a path can't be resolved, so it is reported with its index
                // i.
                if (string.IsNullOrEmpty(filterDescriptor.PropertyPath))
                    throw new InvalidOperationException(EMData.FilterDescriptor_PropertyPathIsNull.InvariantFormat((object)i));
                // Checked on the raw value and again after ConvertValue, so a value that only
                // equals IgnoredValue once converted is skipped too.
                if (!object.Equals((object)filterDescriptor.Value, (object)filterDescriptor.IgnoredValue))
                {
                    Expression member = ResolvePropertyPath(x, filterDescriptor.PropertyPath);
                    // Converted to the member's non-nullable type; values that aren't
                    // IConvertible, such as collections for IsContainedIn, pass through unchanged.
                    object value = ConvertValue(filterDescriptor.Value, member.Type, culture);
                    if (!object.Equals(value, filterDescriptor.IgnoredValue))
                    {
                        // For a non-string member, IsContainedIn needs a collection of the
                        // member's type; one with another element type is wrapped by
                        // Enumerable.Cast, invoked through reflection because the type is known
                        // only at run time.
                        if (member.Type != typeof(string) && filterDescriptor.Operator == FilterOperator.IsContainedIn)
                        {
                            if (!(value is IEnumerable))
                                throw new NotSupportedException(EMData.FilterDescriptor_IsContainedInNull);
                            if (!typeof(IEnumerable<>).MakeGenericType(member.Type).IsAssignableFrom(value.GetType()))
                            {
                                MethodInfo method = typeof(Enumerable).GetMethod("Cast").MakeGenericMethod(member.Type);
                                value = method.Invoke(null, new object[]
                                {
                            value
                                });
                            }
                        }
                        Expression condition;
                        try
                        {
                            // The constant's static type decides which method
                            // ApplyFilterToExpression looks up: the collection's runtime type for
                            // IsContainedIn, and the element type of the member's sequence for
                            // Contains.
                            Type type = member.Type;
                            if (type != typeof(string))
                            {
                                if (filterDescriptor.Operator == FilterOperator.IsContainedIn)
                                    type = value.GetType();
                                else if (filterDescriptor.Operator == FilterOperator.Contains)
                                    type = (member.Type).GetSequenceElementType();
                            }
                            condition = ApplyFilterToExpression(member, filterDescriptor.Operator, filterDescriptor.IsCaseSensitive, Expression.Constant(value, type));
                        }
                        catch (Exception ex)
                        {
                            // Any failure while building the condition, such as a member type
                            // lacking the needed method or operator, is reported as unsupported
                            // for descriptor i.
                            throw new NotSupportedException(EMData.FilterDescriptor_IsNotSupported.InvariantFormat((object)i), ex);
                        }
                        // Left fold: with Or, three conditions give (c0 || c1) || c2; any other
                        // operator gives AndAlso.
                        body = body != null ? (logicalOp != FilterDescriptorLogicalOperator.Or ? Expression.AndAlso(body, condition) : Expression.OrElse(body, condition)) : condition;
                    }
                }
            }
            if (body == null)
                return null;
            return Expression.Lambda<Func<T, bool>>(body, x);
        }

        /// <summary>
        /// Non-throwing form that reports failures in error. A null return means either an error or
        /// no active filter, so callers check error first.
        /// </summary>
        internal static Expression<Func<T, bool>> ToPredicate<T>(IList<FilterDescriptor> filters, FilterDescriptorLogicalOperator logicalOp, CultureInfo culture, out ClientViewSourceException error)
        {
            error = null;
            try
            {
                return ToPredicate<T>(filters, logicalOp, culture);
            }
            catch (Exception err)
            {
                // Drops TargetInvocationException layers, such as from the reflective Cast call,
                // so the message shows the real cause.
                err = StripError(err);
                error = new ClientViewSourceException(EMData.ClientViewSource_ErrorInFilterDescriptors.InvariantFormat(err.Message), err);
                return null;
            }
        }

        /// <summary>
        /// Lazy query: paths are resolved only when the result is enumerated, so errors surface
        /// then. Blank property names are skipped, and each key is x =&gt; path, ascending unless
        /// the direction is Descending.
        /// </summary>
        internal static IEnumerable<IRemoteQueryOrderKey<T>> ToOrderKeys<T>(IEnumerable<SortDescription> descriptions)
        {
            ParameterExpression x = Expression.Parameter(typeof(T), "x");
            return
                from d in descriptions
                where !string.IsNullOrWhiteSpace(d.PropertyName)
                let key = ResolvePropertyPath(x, d.PropertyName)
                let lambda = Expression.Lambda(key, x)
                select RemoteQuery.CreateOrderKey<T>(lambda, d.Direction == ListSortDirection.Ascending);
        }

        internal static IList<IRemoteQueryOrderKey<T>> ToOrderKeys<T>(IEnumerable<SortDescription> descriptions, out ClientViewSourceException error)
        {
            error = null;
            try
            {
                // ToList forces the lazy query inside the try, so path errors are caught here
                // rather than later by the caller.
                return ToOrderKeys<T>(descriptions).ToList();
            }
            catch (Exception err)
            {
                err = StripError(err);
                error = new ClientViewSourceException(EMData.ClientViewSource_ErrorInSortDescriptors.InvariantFormat(err.Message), err);
                // On error an empty list is returned, not null, so callers can still count it.
                return global::C1.LiveLinq.EmptyArray<IRemoteQueryOrderKey<T>>.Instance;
            }
        }

        /// <summary>
        /// When no sort description applies and defaultIfEmpty is set, the entity type's key
        /// properties become the sort keys; if db doesn't know the entity type, the list stays
        /// empty.
        /// </summary>
        internal static IList<IRemoteQueryOrderKey<T>> ToOrderKeys<T>(IEnumerable<SortDescription> descriptions, ClientDb.ClientDatabase db,
            bool defaultIfEmpty, out ClientViewSourceException error)
        {
            var orderKeys = ToOrderKeys<T>(descriptions, out error);
            // Only the fresh list from a successful call is added to; after an error the shared
            // empty instance is returned untouched.
            if (orderKeys.Count == 0 && error == null)
            {
                if (defaultIfEmpty)
                {
                    var entityType1 = db.GetEntityType(typeof(T));
                    if (entityType1 != null)
                        foreach (var item in entityType1.KeyProperties)
                            orderKeys.Add((IRemoteQueryOrderKey<T>)item.RemoteQueryOrderKey);
                }
            }
            return orderKeys;
        }

        private static Type GetNonNullableType(Type type)
        {
            // Unwraps Nullable<T> to T, so int? gives int; other types come back unchanged.
            while (type.IsOfGenericType(typeof(Nullable<>)))
                type = type.GetGenericArguments()[0];
            return type;
        }

        /// <summary>
        /// Converts a filter value to the member's type ignoring Nullable, parsing text with
        /// culture, so "1,5" becomes 1.5 for a double under a culture with a decimal comma. Null
        /// and values already of that type are returned as is.
        /// </summary>
        private static object ConvertValue(object value, Type targetType, CultureInfo culture)
        {
            targetType = GetNonNullableType(targetType);
            if (value == null || value.GetType() == targetType)
                return value;
            try
            {
                // Text or numbers going to an enum are parsed by name or number, ignoring case, so
                // "red" matches a member named Red.
                if (targetType.IsEnum && !GetNonNullableType(value.GetType()).IsEnum)
                    value = Enum.Parse(targetType, value.ToString(), true);
                else if (value is global::System.IConvertible)
                    value = Convert.ChangeType(value, targetType, culture);
            }
            catch (Exception err)
            {
                // Known conversion failures become one ArgumentException naming both types, such
                // as String and Int32; other exceptions propagate unchanged.
                if (err is FormatException || err is InvalidCastException || err is NotSupportedException
                    || err is OverflowException || err is ArgumentException)
                    throw new ArgumentException(EMData.FilterDescriptor_CannotConvertValue.InvariantFormat(GetTypeName(value.GetType()), GetTypeName(targetType)));
                else
                    throw;
            }
            return value;
        }

        /// <summary>
        /// Short type name with a trailing '?' for Nullable types, so int? gives "Int32?".
        /// </summary>
        private static string GetTypeName(Type type)
        {
            Type t = GetNonNullableType(type);
            string s = t.Name;
            if (type != t)
                s += '?';
            return s;
        }

        /// <summary>
        /// Peels off TargetInvocationException wrappers down to the inner cause; any other
        /// exception is returned unchanged.
        /// </summary>
        internal static Exception StripError(Exception error)
        {
            while (error.InnerException != null && error is TargetInvocationException)
                error = error.InnerException;
            return error;
        }
    }
}
