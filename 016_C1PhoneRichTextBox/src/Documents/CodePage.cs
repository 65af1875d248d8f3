using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

#if FENNORA
namespace FennoRa.RichTextBox.Documents
#else
namespace C1.Phone.RichTextBox.Documents
#endif
{
    /// <summary>
    /// The byte-to-character tables of the single-byte code pages that RTF names in \ansicpg, for
    /// the \'hh escapes of text above 0x7F.
    /// </summary>
    internal static class CodePage
    {
        private static readonly Dictionary<string, Dictionary<int, char>> _pages = new Dictionary<string, Dictionary<int, char>>();

        /// <summary>
        /// Returns the table of the code page with the given number ("1252"), or null when the
        /// number is unknown or the page is not a single-byte one.
        /// </summary>
        public static Dictionary<int, char> GetCodePage(string name)
        {
            lock (_pages)
            {
                Dictionary<int, char> page;
                if (_pages.TryGetValue(name, out page))
                    return page;

                int number;
                if (int.TryParse(name, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                {
                    try
                    {
                        var encoding = Encoding.GetEncoding(number, EncoderFallback.ExceptionFallback, DecoderFallback.ExceptionFallback);
                        if (encoding.IsSingleByte)
                        {
                            page = new Dictionary<int, char>();
                            for (var b = 0x80; b <= 0xFF; b++)
                            {
                                try
                                {
                                    var chars = encoding.GetChars(new[] { (byte)b });
                                    if (chars.Length == 1)
                                        page[b] = chars[0];
                                }
                                catch (DecoderFallbackException)
                                {
                                    // a byte the code page leaves undefined
                                }
                            }
                        }
                    }
                    catch (ArgumentException)
                    {
                    }
                    catch (NotSupportedException)
                    {
                    }
                }
                _pages[name] = page;
                return page;
            }
        }
    }
}
