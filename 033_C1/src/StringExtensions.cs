/*
 * Extension helpers for text: appending a sequence to a StringBuilder, formatting with the
 * invariant culture, lazily splitting a string while skipping empty pieces, lowering the first
 * character, and scanning a StringBuilder for a substring or for the bracket that closes a nested
 * group.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

namespace C1
{
    [SmartAssembly.Attributes.DoNotObfuscate]
    internal static class StringExtensions
    {
        #region StringBuilder(s)

        public static StringBuilder AppendAll<T>(this StringBuilder builder, IEnumerable<T> elements)
        {
            Argument.NotNull(builder, "builder");
            // A null sequence appends nothing; the builder is returned either way so calls can
            // chain.
            if (elements != null)
                foreach (var x in elements)
                    builder.Append(x);

            return builder;
        }

        [SmartAssembly.Attributes.DoNotPrune]
        [SmartAssembly.Attributes.DoNotObfuscate]
        public static string InvariantFormat(this string format, params object[] args)
        {
            // Uses InvariantCulture so numbers and dates format the same whatever the current
            // culture; the overloads below do the same for fixed argument counts.
            return String.Format(CultureInfo.InvariantCulture, format, args);
        }

        [SmartAssembly.Attributes.DoNotPrune]
        [SmartAssembly.Attributes.DoNotObfuscate]
        public static string InvariantFormat(this string format, object arg1, object arg2, object arg3, object arg4)
        {
            return String.Format(CultureInfo.InvariantCulture, format, arg1, arg2, arg3, arg4);
        }

        [SmartAssembly.Attributes.DoNotObfuscate]
        [SmartAssembly.Attributes.DoNotPrune]
        public static string InvariantFormat(this string format, object arg1, object arg2, object arg3)
        {
            return String.Format(CultureInfo.InvariantCulture, format, arg1, arg2, arg3);
        }

        [SmartAssembly.Attributes.DoNotPrune]
        [SmartAssembly.Attributes.DoNotObfuscate]
        public static string InvariantFormat(this string format, object arg1, object arg2)
        {
            return String.Format(CultureInfo.InvariantCulture, format, arg1, arg2);
        }

        [SmartAssembly.Attributes.DoNotPrune]
        [SmartAssembly.Attributes.DoNotObfuscate]
        public static string InvariantFormat(this string format, object arg1)
        {
            return String.Format(CultureInfo.InvariantCulture, format, arg1);
        }

        #endregion

        public static IEnumerable<string> LinqSplit(this string text, string separator)
        {
            return text.LinqSplit(separator, 0);
        }

        /// <summary>
        /// Runs lazily and yields nothing for empty pieces. For "a,,b" with ",": pos 1 yields "a"
        /// and startIndex becomes 2; pos 2 is not past 2, so nothing is yielded and startIndex
        /// becomes 3; no further match yields "b".
        /// </summary>
        public static IEnumerable<string> LinqSplit(this string text, string separator, int startIndex)
        {
            do
            {
                int pos = text.IndexOf(separator, startIndex);
                if (pos == -1)
                {
                    yield return text.Substring(startIndex);
                    yield break;
                }
                if (pos > startIndex)
                    yield return text.Substring(startIndex, pos - startIndex);
                // A separator at the very end makes startIndex reach text.Length, which ends the
                // loop with no trailing piece.
                startIndex = pos + separator.Length;
            } while (startIndex < text.Length);
        }

        public static string MakeFirstLetterLower(this string text)
        {
            // Returns the same instance when there is nothing to change; "Name" becomes "name".
            if (text.Length == 0 || char.IsLower(text[0])) return text;
            return char.ToLower(text[0]) + text.Substring(1);
        }

        public static int IndexOf(this StringBuilder sb, string value)
        {
            return sb.IndexOf(value, 0);
        }

        public static int IndexOf(this StringBuilder sb, string value, int startAt)
        {
            // The count covers everything from startAt to the end of the builder.
            return sb.IndexOf(value, startAt, sb.Length - startAt);
        }

        public static int IndexOf(this StringBuilder sb, string value, int startAt, int count)
        {
            // An empty builder gives -1 even for an empty value; otherwise an empty value matches
            // at startAt.
            if (sb.Length == 0) return -1;
            if (value.Length == 0) return startAt;

            for (int i = 0; i < count; i++)
            {
                bool match = true;

                for (int j = 0; j < value.Length; j++)
                {
                    // A candidate that would run past the end fails the match instead of reading
                    // out of range. For "abcabc" and "ca", i = 2 is the first full match, so 2 is
                    // returned.
                    if (startAt + i + j >= sb.Length || sb[startAt + i + j] != value[j])
                    {
                        match = false;
                        break;
                    }
                }

                if (match) return startAt + i;
            }

            return -1;
        }

        /// <summary>
        /// Given a string builder and offset in it (must point right after opening bracket), returns the offset of the matching closing bracket
        /// </summary>
        public static int FindClosingBracket(this StringBuilder text, int startAt)
        {
            return text.FindClosingBracket(startAt, '(', ')');
        }

        public static int FindClosingBracket(this StringBuilder text, int startAt, char openingBracket, char closingBracket)
        {
            // Starts one before startAt because the loop increments first; depth starts at 1 for
            // the opening bracket already passed.
            int i = startAt - 1;
            int depth = 1;

            do
            {
                // Running off the end before depth reaches zero returns -1.
                if (++i >= text.Length) return -1;

                if (text[i] == openingBracket)
                    depth++;
                else if (text[i] == closingBracket)
                    depth--;

            } while (depth > 0);

            // For "(a(b)c)" with startAt 1, depth rises to 2 at index 2 and falls to 0 at index 6,
            // which is returned.
            return i;
        }
    }
}
