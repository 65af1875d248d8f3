using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

#if FENNORA
namespace FennoRa.RichTextBox.Documents
#else
namespace C1.Phone.RichTextBox.Documents
#endif
{
    /// <summary>
    /// Simplified MIME HTML (MHTML) filter.
    /// Converts MHTML data to a <see cref="C1Document"/> instance.
    /// </summary>
    public class MhtmlFilter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MhtmlFilter"/> class.
        /// </summary>
        public MhtmlFilter()
        {
            HtmlFilter = new HtmlFilter();
        }

        /// <summary>
        /// Gets the underlying html filter object.
        /// </summary>
        public HtmlFilter HtmlFilter { get; private set; }

        /// <summary>
        /// Converts the given MHTML string into a <see cref="C1Document"/> instance.
        /// </summary>
        /// <param name="mhtml">MHTML data to be converted to a <see cref="C1Document"/> element.</param>
        /// <returns>
        /// The <see cref="C1Document"/> instance equivalent to the <paramref name="mhtml"/>.
        /// </returns>
        public C1Document ConvertToDocument(string mhtml)
        {
            int i = 0;
            var headers = ParseHeaders(mhtml, ref i);
            string contentType;
            if (!headers.TryGetValue("Content-Type", out contentType))
            {
                return new C1Document();
            }

            string type;
            string subtype;
            var contentTypeAttrs = ParseContentType(contentType, out type, out subtype);
            string boundary;
            contentTypeAttrs.TryGetValue("boundary", out boundary);
            if (string.IsNullOrEmpty(boundary))
            {
                return new C1Document();
            }

            boundary = "--" + boundary;
            string html = null;
            var images = new Dictionary<string, byte[]>();
            var imageFormat = new Dictionary<string, string>();
            // Each pass finds the next boundary, reads the part headers, then keeps the first
            // text/html body or any image that has a name; other parts are skipped.
            while (i < mhtml.Length)
            {
                i = mhtml.IndexOf(boundary, i);
                if (i < 0)
                {
                    break;
                }
                // The + 2 steps over the CRLF after the boundary line, so header parsing starts on
                // the part's first header line.
                i += boundary.Length + 2;
                headers = ParseHeaders(mhtml, ref i);
                if (!headers.TryGetValue("Content-Type", out contentType))
                {
                    // A part without a Content-Type stops the scan, so later parts are never read.
                    break;
                }
                contentTypeAttrs = ParseContentType(contentType, out type, out subtype);
                byte[] buf;
                //take first html
                if (html == null && type == "text" && subtype == "html")
                {
                    // The HTML body is read by its Content-Transfer-Encoding; any other value is
                    // decoded as base64, and a body that is not valid base64 makes
                    // Convert.FromBase64String throw.
                    string encoding;
                    headers.TryGetValue("Content-Transfer-Encoding", out encoding);
                    encoding = (encoding ?? "").Trim();
                    var bodyEnd = mhtml.IndexOf(boundary, i);
                    var text = mhtml.Substring(i, (bodyEnd < 0 ? mhtml.Length : bodyEnd) - i);
                    if (string.Equals(encoding, "quoted-printable", StringComparison.OrdinalIgnoreCase))
                    {
                        buf = DecodeQuotedPrintable(text);
                        html = Encoding.UTF8.GetString(buf, 0, buf.Length);
                    }
                    else if (string.Equals(encoding, "7bit", StringComparison.OrdinalIgnoreCase) ||
                        string.Equals(encoding, "8bit", StringComparison.OrdinalIgnoreCase) ||
                        string.Equals(encoding, "binary", StringComparison.OrdinalIgnoreCase))
                    {
                        html = text;
                    }
                    else
                    {
                        buf = ParseBody(mhtml, i, boundary);
                        html = Encoding.UTF8.GetString(buf, 0, buf.Length);
                    }
                }
                else if (type == "image")
                {
                    string filename;
                    contentTypeAttrs.TryGetValue("name", out filename);
                    if (!string.IsNullOrEmpty(filename))
                    {
                        // Images are keyed by their Content-Type name; a later part with the same
                        // name replaces the earlier one.
                        imageFormat[filename] = (type + "/" + subtype);
                        images[filename] = ParseBody(mhtml, i, boundary);
                    }
                }
            }

            if (string.IsNullOrEmpty(html))
            {
                return new C1Document();
            }

            var converter = new EventHandler<ConvertedHtmlNodeEventArgs>(
                (s, e) =>
                {
                    var container = e.TextElement as C1InlineUIContainer;
                    var element = e.HtmlNode as C1HtmlElement;
                    string src;
                    if (container != null && element != null && element.Name == "img" &&
                        element.Attributes.TryGetValue("src", out src))
                    {
                        try
                        {
                            var uri = new Uri(src);
                            byte[] imgData;
                            // The lookup uses uri.LocalPath, so it matches only when the part name
                            // equals that path; a relative src makes new Uri throw
                            // UriFormatException, and that image is left as it is.
                            if (images.TryGetValue(uri.LocalPath, out imgData))
                            {
                                var image = new BitmapImage();
                                string format;
                                if (imageFormat.TryGetValue(uri.LocalPath, out format))
                                {
                                    ImageAttach.SetFormat(image, format);
                                }
                                ImageAttach.SetStream(image, imgData);
                                // A decode failure is ignored, but the raw bytes are still
                                // attached, so the picture can be saved again.
                                try
                                {
                                    image.SetSource(new MemoryStream(imgData));
                                }
                                catch
                                {
                                }
                                container.Content = image;
                            }
                        }
                        catch (UriFormatException)
                        {
                        }
                    }
                });
            // The handler is attached only for this one conversion, so other users of HtmlFilter
            // are not affected by it.
            HtmlFilter.ConvertedHtmlNode += converter;
            var doc = HtmlFilter.ConvertToDocument(html);
            HtmlFilter.ConvertedHtmlNode -= converter;
            return doc;
        }

        #region parse

        private static byte[] ParseBody(string mhtml, int i, string boundary)
        {
            // The body runs up to the next boundary, or to the end of the text when none follows.
            var end = mhtml.IndexOf(boundary, i);
            if (end < 0)
            {
                end = mhtml.Length;
            }
            // Line breaks are removed so that wrapped base64 lines decode as one string.
            return Convert.FromBase64String(mhtml.Substring(i, end - i).Replace("\r", "").Replace("\n", ""));
        }

        private static byte[] DecodeQuotedPrintable(string text)
        {
            var bytes = new List<byte>();
            for (int k = 0; k < text.Length; k++)
            {
                byte b;
                if (text[k] == '=' && CRLF(text, k + 1))
                {
                    k += 2;
                }
                else if (text[k] == '=' && k + 2 < text.Length &&
                    byte.TryParse(text.Substring(k + 1, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out b))
                {
                    bytes.Add(b);
                    k += 2;
                }
                else
                {
                    bytes.AddRange(Encoding.UTF8.GetBytes(text[k].ToString()));
                }
            }
            return bytes.ToArray();
        }

        private static Dictionary<string, string> ParseHeaders(string str, ref int i)
        {
            var headers = new Dictionary<string, string>();
            // Headers end at the first empty line (a CRLF at the start of a line).
            while (i < str.Length && !CRLF(str, i))
            {
                var oldI = i;
                var header = ParseHeader(str, ref i);
                if (!string.IsNullOrEmpty(header.Key))
                {
                    headers[header.Key] = header.Value;
                }
                // When a line does not parse as a header, i does not move; this check stops the
                // loop so it cannot run forever.
                if (oldI == i)
                {
                    break;
                }
            }
            return headers;
        }

        private static KeyValuePair<string, string> ParseHeader(string str, ref int i)
        {
            var key = new StringBuilder();
            while (i < str.Length && str[i] != ' ' && str[i] != '\t' && str[i] != ':')
            {
                key.Append(str[i]);
                i++;
            }
            if (key.Length == 0)
            {
                return new KeyValuePair<string, string>();
            }
            if (i >= str.Length || str[i] != ':')
            {
                return new KeyValuePair<string, string>();
            }
            i++;
            i = SkipSpaces(str, i);
            var value = new StringBuilder();
            // A CRLF followed by a space or tab is a folded line: the value goes on, and the CRLF
            // itself is left out of it.
            while (i < str.Length)
            {
                if (CRLF(str, i))
                {
                    i += 2;
                    if (i >= str.Length)
                    {
                        break;
                    }
                    if (IsWhitespace(str[i]))
                    {
                        continue;
                    }
                    break;
                }
                value.Append(str[i]);
                i++;
            }
            return new KeyValuePair<string, string>(key.ToString(), value.ToString());
        }

        private static Dictionary<string, string> ParseContentType(string str, out string type, out string subtype)
        {
            var attrs = new Dictionary<string, string>();
            var i = 0;
            i = SkipSpaces(str, i);
            type = ParseToken(str, ref i);
            subtype = "";
            if (i >= str.Length || str[i] != '/' || string.IsNullOrEmpty(type))
            {
                return attrs;
            }
            i++;
            subtype = ParseToken(str, ref i);
            if (i >= str.Length || string.IsNullOrEmpty(subtype))
            {
                return attrs;
            }
            i = SkipSpaces(str, i);
            while (i < str.Length && str[i] == ';')
            {
                i = SkipSpaces(str, i + 1);
                var attr = ParseToken(str, ref i);
                i = SkipSpaces(str, i);
                if (i >= str.Length || str[i] != '=' || string.IsNullOrEmpty(attr))
                {
                    break;
                }
                i = SkipSpaces(str, i + 1);

                // A quoted value is tried first; when no quote is present, a bare token is read
                // instead.
                attrs[attr] = ParseString(str, ref i) ?? ParseToken(str, ref i);
                i = SkipSpaces(str, i);
            }
            return attrs;
        }

        private static string ParseString(string str, ref int i)
        {
            if (i >= str.Length || str[i] != '"')
            {
                return null;
            }
            i++;
            var s = new StringBuilder();
            while (i < str.Length && str[i] != '"')
            {
                // A backslash escapes the next char; a trailing backslash at the end of the text
                // is dropped.
                if (str[i] == '\\')
                {
                    if (i + 1 < str.Length)
                    {
                        i++;
                        s.Append(str[i]);
                    }
                }
                else
                {
                    s.Append(str[i]);
                }
                i++;
            }
            if (i < str.Length)
            {
                i++;
            }
            return s.ToString();
        }

        private static string ParseToken(string str, ref int i)
        {
            var s = new StringBuilder();
            while (i < str.Length && !IsSpecial(str[i]) && !IsWhitespace(str[i]))
            {
                s.Append(str[i]);
                i++;
            }
            return s.ToString();
        }

        private static int SkipSpaces(string str, int i)
        {
            while (i < str.Length && IsWhitespace(str[i]))
            {
                i++;
            }
            return i;
        }

        private static bool IsSpecial(char c)
        {
            return @"()<>@,;:\""/[]?=".IndexOf(c) >= 0;
        }

        private static bool IsWhitespace(char c)
        {
            return c == ' ' || c == '\t';
        }

        private static bool CRLF(string str, int i)
        {
            // Length - 1 keeps the read of str[i + 1] inside the string.
            return i < str.Length - 1 && str[i] == '\r' && str[i + 1] == '\n';
        }

        #endregion
    }
}
