using System.Collections.Generic;

#if FENNORA
namespace FennoRa.PdfViewer
#else
namespace C1.Phone.PdfViewer
#endif
{
    internal class FontWidths
    {
        public Dictionary<char, CharIndex> DicCharIndex = new Dictionary<char, CharIndex>();
        public Dictionary<int, double> DicCharIndexWidth = new Dictionary<int, double>();
        public Dictionary<DoubleChars, DoubleCharsIndex> DoubleCharIndex = new Dictionary<DoubleChars, DoubleCharsIndex>();
        public List<object> Widths { get; set; }
        public int FirstIndex { get; set; }
        public int DefaultWidth { get; set; }

        /// <summary>
        /// Looks up the width of a character through its mapped CID. If the character is mapped but
        /// has no listed width, a positive DefaultWidth is used. In every other case the result is
        /// -1.
        /// </summary>
        internal double GetWidthbyChar(char c)
        {
            if (DicCharIndex.ContainsKey(c))
            {
                CharIndex ci = DicCharIndex[c];
                int charid = ci.CharID;
                if (DicCharIndexWidth == null || !DicCharIndexWidth.ContainsKey(charid))
                {
                    if (DefaultWidth > 0)
                        return DefaultWidth;
                }
                else
                    return DicCharIndexWidth[charid];
            }
            return -1;
        }

        /// <summary>
        /// Same lookup as GetWidthbyChar, but for two-character codes.
        /// </summary>
        internal double GetWidthsbyChars(DoubleChars c)
        {
            if (DoubleCharIndex.ContainsKey(c))
            {
                DoubleCharsIndex di = DoubleCharIndex[c];
                int charid = di.CharID;
                if (DicCharIndexWidth == null || !DicCharIndexWidth.ContainsKey(charid))
                {
                    if (DefaultWidth > 0)
                        return DefaultWidth;
                }
                else
                    return DicCharIndexWidth[charid];
            }
            return -1;
        }
    }
}
