using System;
using System.Collections.Generic;

namespace FennoRa.SpellChecker
{
    /// <summary>
    /// Represents a list of <see cref="CharRange"/> objects.
    /// </summary>
    public class CharRangeList : List<CharRange>
    {
        /// <summary>
        /// Adds the specified word to the list.
        /// </summary>
        /// <param name="word">The word.</param>
        /// <param name="start">The start index.</param>
        /// <param name="duplicate">See <see cref="CharRange.Duplicate"/>.</param>
        public void Add(string word, int start, bool duplicate)
        {
            Add(new CharRange(word, start, duplicate));
        }

        /// <summary>
        /// Returns the range containing the specified character position.
        /// </summary>
        /// <param name="charPosition">The position.</param>
        /// <returns>The range.</returns>
        public CharRange GetRangeFromPosition(int charPosition)
        {
            int i= GetRangeIndexFromPosition(charPosition);
            if (i >= 0)
                return this[i];
            return null;
        }

        /// <summary>
        /// Returns the index of the range containing the specified character position.
        /// </summary>
        /// <param name="charPosition">The position.</param>
        /// <returns>The index.</returns>
        public int GetRangeIndexFromPosition(int charPosition)
        {
            // The linear scan assumes ranges are sorted by Start. It stops at the first range
            // starting past the position.
            for (int i = 0; i < Count; i++)
            {
                CharRange r = this[i];
                if (r.Start > charPosition)
                    break;
                // The end is inclusive, so the position just after a word matches it, as in
                // GetWordAt. With adjacent ranges the earlier one wins.
                if (charPosition <= r.Start + r.Text.Length)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Overridden <see cref="System.Object.Equals"/> to compare <see cref="CharRangeList"/> objects.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>
        /// <see langword="true"/> if equal; otherwise, <see langword="false"/>.
        /// </returns>
        public override bool Equals(object obj)
        {
            CharRangeList other = obj as CharRangeList;
            // Lists are equal only with the same count and element-wise equal ranges in the same
            // order.
            if (other == null || other.Count != Count)
                return false;
            for (int i = 0; i < Count; i++)
            {
                if (!other[i].Equals(this[i]))
                    return false;
            }
            return true;
        }
        /// <summary>
        /// See <see cref="System.Object.GetHashCode"/>
        /// </summary>
        /// <returns>
        /// An hash code for the current <see cref="CharRangeList"/>.
        /// </returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
