using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;

#if PHONE
namespace C1.Phone.Excel
#else
namespace FennoRa.Excel
#endif
{
    // give access to the list of built-in formats and to the JP date formatting methods
    internal class BuiltInFormats {

        // cached list of built-in formats
        private static IDictionary _formats;

        // build list of built-in formats
        static BuiltInFormats() {
            // The short-date pattern is read once from the culture current when the class is first
            // used, so format 14 does not follow later culture changes.
            DateTimeFormatInfo dti = CultureInfo.CurrentCulture.DateTimeFormat;
            Dictionary<short, string> formats = new Dictionary<short, string>();
            // Keys are built-in format ids, not positions; ids 23 to 29, 34 to 36 and 50 to 54 are
            // absent, so callers must test for a key rather than index by count.
            formats.Add(0, string.Empty);
            formats.Add(1, @"0");
            formats.Add(2, @"0.00");
            formats.Add(3, @"#,##0");
            formats.Add(4, @"#,##0.00");
            formats.Add(5, @"""$""#,##0_);(""$""#,##0)");
            formats.Add(6, @"""$""#,##0_);[Red](""$""#,##0)");
            formats.Add(7, @"""$""#,##0.00_);(""$""#,##0.00)");
            formats.Add(8, @"""$""#,##0.00_);[Red](""$""#,##0.00)");
            formats.Add(9, @"0%");
            formats.Add(10, @"0.00%");
            formats.Add(11, @"0.00E+00");
            formats.Add(12, @"# ?/?");
            formats.Add(13, @"# ??/??");
            formats.Add(14, dti.ShortDatePattern);
            formats.Add(15, @"D-MMM-YY");
            formats.Add(16, @"D-MMM");
            formats.Add(17, @"MMM-YY");
            formats.Add(18, @"h:mm AM/PM");
            formats.Add(19, @"h:mm:ss AM/PM");
            formats.Add(20, @"H:mm");
            formats.Add(21, @"H:mm:ss");
            formats.Add(22, @"M/D/YY H:mm");
            formats.Add(37, @"_(#,##0_);(#,##0)");
            formats.Add(38, @"_(#,##0_);[Red](#,##0)");
            formats.Add(39, @"_(#,##0.00_);(#,##0.00)");
            formats.Add(40, @"_(#,##0.00_);[Red](#,##0.00)");
            formats.Add(41, @"_(""$""* #,##0_);_(""$""* (#,##0);_(""$""* ""-""_);_(@_)");
            formats.Add(42, @"_(* #,##0_);_(* (#,##0);_(* ""-""_);_(@_)");
            formats.Add(43, @"_(* #,##0.00_);_(* \(#,##0.00\);_(* ""-""??_);_(@_)");
            formats.Add(44, @"_(""$""* #,##0.00_);_(""$""* \(#,##0.00\);_(""$""* ""-""??_);_(@_)");
            formats.Add(45, @"mm:ss");
            formats.Add(46, @"[h]:mm:ss");
            formats.Add(47, @"mm:ss.0");
            formats.Add(48, @"##0.0E+0");
            formats.Add(49, @"@");
            // Ids 30 to 33 and 55 to 58 are added after 49, so insertion order is not key order.
            formats.Add(30, @"M/D/YY");
            formats.Add(31, @"YYYY""年""M""月""D""日""");
            formats.Add(32, @"hh""時""mm""分"";@");
            formats.Add(33, @"hh""時""mm""分""ss""秒"";@");
            formats.Add(55, @"YYYY""年""M""月""");
            formats.Add(56, @"M""月""D""日"";@");
            formats.Add(57, @"ge.M.D;@");
            formats.Add(58, @"ggge""年""M""月""D""日"";@");

            // The dictionary is shared by every caller of GetFormats, so a change made through the
            // returned reference is seen by all of them.
            _formats = formats;
        }

        // get a dictionary with all default built-in formats
        internal static IDictionary GetFormats() {
            return _formats;
        }

        // JP dates are different.
        //
        // The era specifiers "ggg", "gg" and "g" are replaced with the full name, the abbreviation
        // or the Latin letter of the era, and "ee" and "e" with the year within that era.
        // Dates before the first supported era fall back to the four-digit year.
        //
        // convert Japanese date Format back to .NET format
      
        internal static string FormatJapaneseDateTime(string fmt, DateTime value) {
            // Dates before the start of the first era in the arrays below take the plain-year
            // branch.
            if (value >= _minJpDate) {
                if (_jpCalendar == null) {
                    _jpCalendar = new JapaneseCalendar();
                }
                // GetEra is one-based here and indexes the era arrays directly, so a date whose
                // era is past the last entry would index outside them.
                int era = _jpCalendar.GetEra(value);
                // Longest specifier first: replacing "g" before "ggg" would turn "ggg" into three
                // single-letter eras.
                fmt = XLStyle.ReplaceUnquoted(fmt, "ggg", _htEraGgg[era - 1]);
                fmt = XLStyle.ReplaceUnquoted(fmt, "gg", _htEraGg[era - 1]);
                fmt = XLStyle.ReplaceUnquoted(fmt, "g", _htEraG[era - 1]);

                // era year
                fmt = XLStyle.ReplaceUnquoted(fmt, "ee", _jpCalendar.GetYear(value).ToString("00"));
                // Runs after "ee", so only lone "e" is left; the era year is not zero-padded, e.g.
                // year 5 gives "5" where "ee" gives "05".
                fmt = XLStyle.ReplaceUnquoted(fmt, "e", _jpCalendar.GetYear(value).ToString());

                // By now every era specifier has been replaced with literal text, so the .NET
                // formatter only sees standard date specifiers.
                return value.ToString(fmt);
            }
            else {
                // "ee" goes first so it becomes one "yyyy" and not "yyyyyyyy".
                fmt = fmt.Replace("ee", "yyyy");
                fmt = fmt.Replace("e", "yyyy");
                return value.ToString(fmt);
            }
        }

        // abbreviations for JP eras
        static string[] _htEraGgg = new string[] { "明治", "大正", "昭和", "平成", "令和" };
        static string[] _htEraGg = new string[] { "明", "大", "昭", "平", "令" };
        /// <summary>
        /// Single quotes make the .NET formatter print the letter literally rather than read it as
        /// a specifier.
        /// </summary>
        static string[] _htEraG = new string[] { "'M'", "'T'", "'S'", "'H'", "'R'" };

        // cached calendar, minimum supported date
        static DateTime _minJpDate = new DateTime(1868 /*明治 元年*/, 9, 8);
        static Calendar _jpCalendar;
    }
}
