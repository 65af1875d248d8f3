/*
 * Shared helpers: a null-argument guard, a classifier that decides how a binding path must be
 * read, and a binary search over any IList with a custom comparer.
 */
using System;
using System.Collections.Generic;

namespace FennoRa.CollectionView
{
    internal static class MiscHelpers
    {
        public enum BindingPathComplexity { Empty, SingleProperty, PropertyChain, Complex };

        public static void CheckNotNull(object value)
        {
            if(value == null) throw new ArgumentNullException();
        }

        /// <summary>
        /// Returns how complex is the given binding path. Complexity is determined by the presence of directives such as
        /// <br>&nbsp;a slash: "/"</br>
        /// <br>&nbsp;left square bracket: "["</br>
        /// </summary>
        public static BindingPathComplexity GetBindingPathComplexity(string path)
        {
            // Null, empty or whitespace-only paths mean the item itself is the value.
            if (ValueConversionUtils.EmptyOrSpaceString(path))
            {
                return BindingPathComplexity.Empty;
            }
            bool isPropertyChain = false;
            // A '/' or '[' returns Complex at once, before later dots count: "Authors[0].Name" is
            // Complex, "Author.Name" is PropertyChain, "Name" is SingleProperty.
            for (int i = 0; i < path.Length; i++)
            {
                switch (path[i])
                {
                    case '.':
                        isPropertyChain = true;
                        break;
                    case '/':
                    case '[':
                        return BindingPathComplexity.Complex;
                }
            }
            return isPropertyChain? BindingPathComplexity.PropertyChain : BindingPathComplexity.SingleProperty;
        }



        public static int BinarySearch<T>(this IList<T> list, T value, IComparer<T> comparer)
        {
            return list.BinarySearch(0, list.Count, value, comparer);
        }

        /// <summary>
        /// The range must be sorted by comparer. Returns a matching index, any one among
        /// duplicates, or the bitwise complement of the insertion point: searching 4 in [1,3,5]
        /// moves lo to 2, then hi to 1, and returns ~2 = -3.
        /// </summary>
        public static int BinarySearch<T>(this IList<T> list, int index, int count, T value, IComparer<T> comparer)
        {
            int lo = index;
            int hi = index + count - 1;
            while (lo <= hi)
            {
                int i = (lo + hi) / 2;
                int order = comparer.Compare(value, list[i]);
                if (order == 0) return i;
                if (order < 0)
                {
                    hi = i - 1;
                }
                else
                {
                    lo = i + 1;
                }
            }
            return ~lo;
        }
    }
}
