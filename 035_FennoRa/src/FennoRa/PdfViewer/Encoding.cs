using System;

#if FENNORA
namespace FennoRa.PdfViewer
#else
namespace C1.Phone.PdfViewer
#endif
{
    /// <summary>
    /// The text encodings that PDF's fonts and strings use, under one type (the plug-in and phone
    /// frameworks lack some): <see cref="Default"/> is Windows-1252 (WinAnsiEncoding) on every
    /// platform, <see cref="Macintosh"/> is Mac OS Roman (MacRomanEncoding); UTF8 and
    /// BigEndianUnicode are the framework's.
    /// </summary>
    internal abstract class Encoding : System.Text.Encoding
    {
        private static readonly Encoding _default = new Windows1252Encoding();
        private static readonly Encoding _macintosh = new MacintoshEncoding();
        private static readonly Encoding _utf8 = new FrameworkEncoding(System.Text.Encoding.UTF8);
        private static readonly Encoding _bigEndianUnicode = new FrameworkEncoding(System.Text.Encoding.BigEndianUnicode);

        public static new Encoding Default
        {
            get { return _default; }
        }

        public static Encoding Macintosh
        {
            get { return _macintosh; }
        }

        public static new Encoding UTF8
        {
            get { return _utf8; }
        }

        public static new Encoding BigEndianUnicode
        {
            get { return _bigEndianUnicode; }
        }

        private class FrameworkEncoding : Encoding
        {
            private readonly System.Text.Encoding _inner;

            public FrameworkEncoding(System.Text.Encoding inner)
            {
                _inner = inner;
            }

            public override int GetByteCount(char[] chars, int index, int count) { return _inner.GetByteCount(chars, index, count); }
            public override int GetBytes(char[] chars, int charIndex, int charCount, byte[] bytes, int byteIndex) { return _inner.GetBytes(chars, charIndex, charCount, bytes, byteIndex); }
            public override int GetCharCount(byte[] bytes, int index, int count) { return _inner.GetCharCount(bytes, index, count); }
            public override int GetChars(byte[] bytes, int byteIndex, int byteCount, char[] chars, int charIndex) { return _inner.GetChars(bytes, byteIndex, byteCount, chars, charIndex); }
            public override int GetMaxByteCount(int charCount) { return _inner.GetMaxByteCount(charCount); }
            public override int GetMaxCharCount(int byteCount) { return _inner.GetMaxCharCount(byteCount); }
        }

        /// <summary>
        /// One byte a character: bytes below 0x80 stand for the same code points, the others for
        /// the characters of <see cref="UpperHalf"/>.
        /// </summary>
        internal abstract class SingleByteEncoding : Encoding
        {
            protected abstract string UpperHalf { get; }

            public override int GetByteCount(char[] chars, int index, int count)
            {
                return count;
            }

            public override int GetBytes(char[] chars, int charIndex, int charCount, byte[] bytes, int byteIndex)
            {
                for (int i = 0; i < charCount; i++)
                {
                    char c = chars[charIndex + i];
                    int upper = c < 0x80 ? -1 : UpperHalf.IndexOf(c);
                    bytes[byteIndex + i] = c < 0x80 ? (byte)c : upper >= 0 ? (byte)(0x80 + upper) : (byte)'?';
                }
                return charCount;
            }

            public override int GetCharCount(byte[] bytes, int index, int count)
            {
                return count;
            }

            public override int GetChars(byte[] bytes, int byteIndex, int byteCount, char[] chars, int charIndex)
            {
                for (int i = 0; i < byteCount; i++)
                {
                    byte b = bytes[byteIndex + i];
                    chars[charIndex + i] = b < 0x80 ? (char)b : UpperHalf[b - 0x80];
                }
                return byteCount;
            }

            public override int GetMaxByteCount(int charCount)
            {
                return charCount;
            }

            public override int GetMaxCharCount(int byteCount)
            {
                return byteCount;
            }
        }

        internal class Windows1252Encoding : SingleByteEncoding
        {
            // 0x80-0x9F differ from Latin-1 (unassigned ones keep their code points); 0xA0-0xFF are Latin-1
            private static readonly string _upperHalf =
                "\u20AC\u0081\u201A\u0192\u201E\u2026\u2020\u2021\u02C6\u2030\u0160\u2039\u0152\u008D\u017D\u008F" +
                "\u0090\u2018\u2019\u201C\u201D\u2022\u2013\u2014\u02DC\u2122\u0161\u203A\u0153\u009D\u017E\u0178" +
                Latin1Upper(0xA0);

            protected override string UpperHalf
            {
                get { return _upperHalf; }
            }

            private static string Latin1Upper(int from)
            {
                var chars = new char[0x100 - from];
                for (int i = 0; i < chars.Length; i++)
                {
                    chars[i] = (char)(from + i);
                }
                return new string(chars);
            }
        }

        internal class MacintoshEncoding : SingleByteEncoding
        {
            private const string _upperHalf =
                "\u00C4\u00C5\u00C7\u00C9\u00D1\u00D6\u00DC\u00E1\u00E0\u00E2\u00E4\u00E3\u00E5\u00E7\u00E9\u00E8" +
                "\u00EA\u00EB\u00ED\u00EC\u00EE\u00EF\u00F1\u00F3\u00F2\u00F4\u00F6\u00F5\u00FA\u00F9\u00FB\u00FC" +
                "\u2020\u00B0\u00A2\u00A3\u00A7\u2022\u00B6\u00DF\u00AE\u00A9\u2122\u00B4\u00A8\u2260\u00C6\u00D8" +
                "\u221E\u00B1\u2264\u2265\u00A5\u00B5\u2202\u2211\u220F\u03C0\u222B\u00AA\u00BA\u03A9\u00E6\u00F8" +
                "\u00BF\u00A1\u00AC\u221A\u0192\u2248\u2206\u00AB\u00BB\u2026\u00A0\u00C0\u00C3\u00D5\u0152\u0153" +
                "\u2013\u2014\u201C\u201D\u2018\u2019\u00F7\u25CA\u00FF\u0178\u2044\u20AC\u2039\u203A\uFB01\uFB02" +
                "\u2021\u00B7\u201A\u201E\u2030\u00C2\u00CA\u00C1\u00CB\u00C8\u00CD\u00CE\u00CF\u00CC\u00D3\u00D4" +
                "\uF8FF\u00D2\u00DA\u00DB\u00D9\u0131\u02C6\u02DC\u00AF\u02D8\u02D9\u02DA\u00B8\u02DD\u02DB\u02C7";

            protected override string UpperHalf
            {
                get { return _upperHalf; }
            }
        }
    }
}
