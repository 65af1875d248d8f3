/*
 * Maps a StringComparison value to the matching StringComparer; every other value, including the
 * invariant-culture ones, yields StringComparer.OrdinalIgnoreCase.
 */
using System;

namespace FennoRa.CollectionView
{
    internal static class ComparisonUtils
    {
        public static StringComparer GetStringComparer(StringComparison comparison)
        {
            switch (comparison)
            {
                case StringComparison.CurrentCulture:
                    return StringComparer.CurrentCulture;
                case StringComparison.CurrentCultureIgnoreCase :
                    return StringComparer.CurrentCultureIgnoreCase;
                case StringComparison.Ordinal :
                    return StringComparer.Ordinal;
            }
            return StringComparer.OrdinalIgnoreCase;
        }
    }
}
