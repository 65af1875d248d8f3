/*
 * String and comparer helpers for value handling.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace FennoRa.CollectionView
{
    internal static class ValueConversionUtils
    {
        /// <summary>
        /// True for null, "" and strings made only of whitespace.
        /// </summary>
        internal static bool EmptyOrSpaceString(string s)
        {
            return s == null || s.Trim() == "";
        }

        /// <summary>
        /// Adapts a non-generic IEqualityComparer to IEqualityComparer&lt;object&gt; by forwarding
        /// both calls, so it can be used where generic collections need a comparer.
        /// </summary>
        internal class ObjectEqualityComparerWrapper : IEqualityComparer<object>
        {
            private readonly IEqualityComparer _comparer;

            public ObjectEqualityComparerWrapper(IEqualityComparer comparer)
            {
                _comparer = comparer;
            }

            public new bool Equals(object x, object y)
            {
                return _comparer.Equals(x, y);
            }

            public int GetHashCode(object obj)
            {
                return _comparer.GetHashCode(obj);
            }
        }
    }
}
