using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    // DevNote: Cultural symbols with variable length are not supported

    /// <summary>
    /// Represents a class containing operations related to symbol/text manipulation. 
    /// Separate symbol and text support methods are provided. 
    /// All text manipulations are reduced to array-to-array symbol matching and conversion 
    /// routines: Text strings may be stored and returned only in symbol arrays form,
    /// thus introducing the symbol sequence concept. 
    /// Method prefixes careful about what they consider symbols: 
    /// only grapheme clusters are taken into account and composite sequences and surrogates are not analyzed.
    /// (For more details about graphemes read http://www.unicode.org/reports/tr29/ ).
    /// </summary>
    internal static class CompositeTextUtils
    {
        /// <summary>
        /// Analyzes old and new text to create <see cref="TextChangeInfo"/>.
        /// </summary>
        /// <param name="oldTextArr">The old text to be checked for a change, provided in a symbol tokenized array form.</param>
        /// <param name="newTextArr">The newer version of text, provided in a symbol tokenized array form.</param>
        /// <param name="cursorPosition">The cursor position in a newer version of text.</param>
        /// <returns>The <see cref="TextChangeInfo" /> as result of analysis.</returns>
        public static TextChangeInfo GetTextChange(IList<string> oldTextArr, IList<string> newTextArr, int cursorPosition)
        {
            TextChangeInfo change = new TextChangeInfo();

            int oldTextLen = oldTextArr.Count;
            int newTextLen = newTextArr.Count;

            int minLen = Math.Min(oldTextLen, newTextLen);

            int startOfChange = minLen;
            for (int i = 0; i < minLen; i++)
            {
                if (oldTextArr[i] != newTextArr[i])
                {
                    startOfChange = i;
                    break;
                }
            }

            // Equal length with no differing symbol means the texts match, so an all-zero change
            // is returned.
            if (startOfChange == oldTextLen && oldTextLen == newTextLen)
            {
                // texts are equal,
                // No change
                return change;
            }

            int sameTailLen = 0;

            // The tail is only scanned when the change starts inside the old text; a pure append
            // keeps sameTailLen at zero.
            if (startOfChange < oldTextLen)
            {
                // Calc unchanged tail length

                for (int i = oldTextLen - 1, j = newTextLen - 1;
                     i >= 0 && j >= 0;
                     i--, j--)
                {
                    if (oldTextArr[i] != newTextArr[j])
                        break;
                    sameTailLen++;
                }
            }

            bool anticipatedDelReplace = false;

            // Head and tail matches can overlap when a repeated symbol is typed; for example "aa"
            // to "aaa" gives startOfChange 2 and sameTailLen 2, so the tail is trimmed to the old
            // length minus the head.
            if (oldTextLen <= newTextLen)
            {
                // Surely added
                if (startOfChange + sameTailLen > oldTextLen)
                {
                    anticipatedDelReplace = true;
                    sameTailLen = oldTextLen - startOfChange;
                }

                int textLenDif = newTextLen - oldTextLen;
                // Example: old "abcd", new "aXYd" gives startOfChange 1, sameTailLen 1,
                // replacedLen 2, so AddedLength is 2 and RemovedLength is 2.
                int replacedLen = oldTextLen - startOfChange - sameTailLen;

                change.Offset = startOfChange;
                change.AddedLength = textLenDif + replacedLen;
                change.RemovedLength = replacedLen;
            }
            else
            {
                // Surely deleted
                if (startOfChange + sameTailLen > newTextLen)
                {
                    anticipatedDelReplace = true;
                    sameTailLen = newTextLen - startOfChange;
                }

                int lenDif = oldTextLen - newTextLen;
                int replacedLen = oldTextLen - startOfChange - sameTailLen;

                change.Offset = startOfChange;
                // Deletion case: AddedLength is the replaced span minus the shrink, so a pure
                // deletion of two symbols gives RemovedLength 2 and AddedLength 0.
                change.AddedLength = replacedLen - lenDif;
                change.RemovedLength = replacedLen;
            }

            // With overlapping matches the position is ambiguous, so the cursor is trusted
            // instead: the change is placed to end at the cursor when that gives a non-negative
            // offset.
            if (anticipatedDelReplace)
            {
                // Set cursor to the end of added text
                int realOffset = cursorPosition - change.AddedLength;
                if (realOffset >= 0)
                {
                    change.Offset = realOffset;
                }
            }

            return change;
        }

        /// <summary>
        /// Separates string into text symbols (all visible symbols are taken),
        /// using grapheme cluster approach as per Unicode recommendations.
        /// (For more details about graphemes read http://www.unicode.org/reports/tr29/ ).
        /// </summary>
        /// <param name="str">The string to be analyzed.</param>
        /// <returns>The text symbol string array.</returns>
        public static IList<string> ConvertToSymbolList(string str)
        {
            // Null or empty input yields an empty list, never null.
            bool emptyStr = string.IsNullOrEmpty(str);

            List<string> symbol = new List<string>(emptyStr ? 0 : str.Length);
            if (emptyStr)
                return symbol;

            TextElementEnumerator enumerator =
                StringInfo.GetTextElementEnumerator(str);

            while (enumerator.MoveNext())
            {
                symbol.Add(enumerator.GetTextElement());
            }

            return symbol;
        }

        /// <summary>
        /// Combines symbol list into string.
        /// </summary>
        /// <param name="symbols">The symbol string array to process.</param>
        /// <returns>The string object.</returns>
        public static string ConvertSymbolListToString(IList<string> symbols)
        {
            // Capacity is a symbol count, which is only a lower bound on the character count when
            // symbols are multi-character clusters.
            StringBuilder sb = new StringBuilder(symbols.Count);
            foreach (string symbol in symbols)
            {
                sb.Append(symbol);
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// Carries info about text change.
    /// </summary>
    internal class TextChangeInfo
    {
        /// <summary>
        /// Gets or sets the position of the text change.
        /// </summary>
        public int Offset
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the number of added chars.
        /// </summary>
        public int AddedLength
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the number of removed chars.
        /// </summary>
        public int RemovedLength
        {
            get;
            set;
        }
    }
}
