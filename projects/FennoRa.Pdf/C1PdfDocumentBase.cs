using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Media;
using C1.C1Zip;

namespace FennoRa.Pdf
{
    /// <summary>
    /// A PDF document built page by page and written by <see cref="Save"/>. Drawing goes to the
    /// current page (the last one, unless <see cref="CurrentPageIndex"/> picks another); the
    /// document starts with one page and <see cref="NewPage"/> adds the next. Coordinates are
    /// points (1/72 inch) from the top-left corner of the page.
    /// Text uses the standard PDF fonts (Helvetica, Times, Courier), so no font is embedded.
    /// </summary>
    public abstract class C1PdfDocumentBase
    {
        const double PointsPerPixel = 72.0 / 96.0;
        // the distance along the tangents that makes a cubic Bézier curve a quarter ellipse
        const double Kappa = 0.5523;

        readonly List<StringBuilder> _pages = new List<StringBuilder>();
        readonly List<string> _fonts = new List<string>();
        readonly List<Image> _images = new List<Image>();

        class Image
        {
            public int Width, Height;
            public byte[] Data;
        }

        protected C1PdfDocumentBase()
        {
            // US Letter
            PageSize = new Size(612, 792);
            NewPage();
        }

        /// <summary>
        /// Gets or sets the size of the pages, in points.
        /// </summary>
        public Size PageSize { get; set; }

        /// <summary>
        /// Gets the number of pages.
        /// </summary>
        public int PageCount
        {
            get { return _pages.Count; }
        }

        /// <summary>
        /// Gets or sets the index of the page that drawing goes to.
        /// </summary>
        public int CurrentPageIndex { get; set; }

        /// <summary>
        /// Converts a length in screen pixels (1/96 inch) to points (1/72 inch).
        /// </summary>
        public static double ToPoints(double pixels)
        {
            return pixels * PointsPerPixel;
        }

        public static Size ToPoints(Size pixels)
        {
            return new Size(ToPoints(pixels.Width), ToPoints(pixels.Height));
        }

        /// <summary>
        /// Converts a size in points to screen pixels.
        /// </summary>
        public static Size ToPixels(Size points)
        {
            return new Size(points.Width / PointsPerPixel, points.Height / PointsPerPixel);
        }

        /// <summary>
        /// Starts a new page; drawing goes to it from now on.
        /// </summary>
        public void NewPage()
        {
            _pages.Add(new StringBuilder());
            CurrentPageIndex = _pages.Count - 1;
        }

        /// <summary>
        /// Draws a line.
        /// </summary>
        public void DrawLine(Pen pen, double x1, double y1, double x2, double y2)
        {
            var page = BeginStroke(pen);
            Append(page, "{0} {1} m {2} {3} l S Q\n", x1, Y(y1), x2, Y(y2));
        }

        /// <summary>
        /// Draws the outline of a rectangle whose corners are rounded by the given radii (none
        /// when empty).
        /// </summary>
        public void DrawRectangle(Pen pen, Rect rect, Size cornerRadius)
        {
            var page = BeginStroke(pen);
            AppendRectangle(page, rect, cornerRadius);
            page.Append("S Q\n");
        }

        /// <summary>
        /// Fills a rectangle whose corners are rounded by the given radii (none when empty); a
        /// transparent colour draws nothing.
        /// </summary>
        public void FillRectangle(Color color, Rect rect, Size cornerRadius)
        {
            if (color.A == 0)
                return;
            var page = CurrentPage;
            Append(page, "q {0} {1} {2} rg\n", color.R / 255.0, color.G / 255.0, color.B / 255.0);
            AppendRectangle(page, rect, cornerRadius);
            page.Append("f Q\n");
        }

        /// <summary>
        /// Writes the document in PDF to a stream.
        /// </summary>
        public void Save(Stream stream)
        {
            var w = new PdfWriter(stream);
            w.Write("%PDF-1.4\n%\u00e2\u00e3\u00cf\u00d3\n");
            // objects: 1 catalog, 2 page tree, 3 resources, then the fonts, the images and for
            // each page its page object and its content stream
            int firstFont = 4, firstImage = firstFont + _fonts.Count, firstPage = firstImage + _images.Count;
            w.BeginObject(1);
            w.Write("<< /Type /Catalog /Pages 2 0 R >>\n");
            w.BeginObject(2);
            w.Write("<< /Type /Pages /Count " + _pages.Count + " /Kids [");
            for (int i = 0; i < _pages.Count; i++)
                w.Write(" " + (firstPage + 2 * i) + " 0 R");
            w.Write(" ] >>\n");
            w.BeginObject(3);
            w.Write("<< /ProcSet [/PDF /Text /ImageC] /Font <<");
            for (int i = 0; i < _fonts.Count; i++)
                w.Write(" /F" + (i + 1) + " " + (firstFont + i) + " 0 R");
            w.Write(" >> /XObject <<");
            for (int i = 0; i < _images.Count; i++)
                w.Write(" /Im" + (i + 1) + " " + (firstImage + i) + " 0 R");
            w.Write(" >> >>\n");
            for (int i = 0; i < _fonts.Count; i++)
            {
                w.BeginObject(firstFont + i);
                w.Write("<< /Type /Font /Subtype /Type1 /BaseFont /" + _fonts[i] + " /Encoding /WinAnsiEncoding >>\n");
            }
            for (int i = 0; i < _images.Count; i++)
            {
                var image = _images[i];
                w.BeginObject(firstImage + i);
                w.Write("<< /Type /XObject /Subtype /Image /Width " + image.Width + " /Height " + image.Height +
                    " /ColorSpace /DeviceRGB /BitsPerComponent 8 /Filter /FlateDecode /Length " + image.Data.Length + " >>\nstream\n");
                w.Write(image.Data);
                w.Write("\nendstream\n");
            }
            for (int i = 0; i < _pages.Count; i++)
            {
                w.BeginObject(firstPage + 2 * i);
                w.Write(Format("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {0} {1}] /Resources 3 0 R /Contents {2} 0 R >>\n",
                    PageSize.Width, PageSize.Height, firstPage + 2 * i + 1));
                var content = PdfWriter.GetBytes(_pages[i].ToString());
                w.BeginObject(firstPage + 2 * i + 1);
                w.Write("<< /Length " + content.Length + " >>\nstream\n");
                w.Write(content);
                w.Write("\nendstream\n");
            }
            w.End(firstPage + 2 * _pages.Count);
        }

        // ** text

        /// <summary>
        /// The standard font for a font family (its name, or a list of names as a family
        /// source gives them), weight and style: Times for serif faces, Courier for fixed-pitch
        /// ones, Helvetica otherwise.
        /// </summary>
        internal static string GetFontName(string family, bool bold, bool italic)
        {
            family = (family ?? string.Empty).ToLowerInvariant();
            if (family.Contains("courier") || family.Contains("consolas") || family.Contains("mono"))
                return "Courier" + (bold ? (italic ? "-BoldOblique" : "-Bold") : (italic ? "-Oblique" : ""));
            if (family.Contains("times") || family.Contains("georgia") || family.Contains("cambria") ||
                (family.Contains("serif") && !family.Contains("sans")))
                return "Times-" + (bold ? (italic ? "BoldItalic" : "Bold") : (italic ? "Italic" : "Roman"));
            return "Helvetica" + (bold ? (italic ? "-BoldOblique" : "-Bold") : (italic ? "-Oblique" : ""));
        }

        /// <summary>
        /// Starts a line of text whose baseline begins at the given point; the pieces added
        /// by <see cref="AddText"/> follow each other, and <see cref="EndText"/> ends the line.
        /// </summary>
        internal void BeginText(double x, double baseline)
        {
            Append(CurrentPage, "BT {0} {1} Td\n", x, Y(baseline));
        }

        /// <summary>
        /// Adds a piece of text in a standard font (see <see cref="GetFontName"/>), a size in
        /// points and a colour to the line of text.
        /// </summary>
        internal void AddText(string text, string fontName, double fontSize, Color color)
        {
            int font = _fonts.IndexOf(fontName);
            if (font < 0)
            {
                _fonts.Add(fontName);
                font = _fonts.Count - 1;
            }
            var page = CurrentPage;
            Append(page, "/F{0} {1} Tf {2} {3} {4} rg (", font + 1, fontSize, color.R / 255.0, color.G / 255.0, color.B / 255.0);
            foreach (char c in text)
            {
                if (c == '(' || c == ')' || c == '\\')
                    page.Append('\\').Append(c);
                else if (c == '\r')
                    page.Append("\\r");
                else if (c == '\n')
                    page.Append("\\n");
                else
                    page.Append(c);
            }
            page.Append(") Tj\n");
        }

        internal void EndText()
        {
            CurrentPage.Append("ET\n");
        }

        // ** images

        /// <summary>
        /// Draws an image, given as premultiplied ARGB pixels row by row, into a rectangle;
        /// transparent parts show white.
        /// </summary>
        internal void DrawImage(int[] pixels, int width, int height, Rect rect)
        {
            var rgb = new byte[width * height * 3];
            for (int i = 0; i < width * height; i++)
            {
                int p = pixels[i], white = 255 - ((p >> 24) & 0xFF);
                rgb[3 * i] = (byte)Math.Min(255, ((p >> 16) & 0xFF) + white);
                rgb[3 * i + 1] = (byte)Math.Min(255, ((p >> 8) & 0xFF) + white);
                rgb[3 * i + 2] = (byte)Math.Min(255, (p & 0xFF) + white);
            }
            var packed = new MemoryStream();
            var zip = new C1ZStreamWriter(packed);
            zip.Write(rgb, 0, rgb.Length);
            zip.Flush();
            _images.Add(new Image { Width = width, Height = height, Data = packed.ToArray() });
            Append(CurrentPage, "q {0} 0 0 {1} {2} {3} cm /Im{4} Do Q\n", rect.Width, rect.Height, rect.X, Y(rect.Bottom), _images.Count);
        }

        // ** implementation

        StringBuilder CurrentPage
        {
            get { return _pages[CurrentPageIndex]; }
        }

        // PDF's y axis goes up from the bottom of the page
        double Y(double y)
        {
            return PageSize.Height - y;
        }

        StringBuilder BeginStroke(Pen pen)
        {
            var page = CurrentPage;
            Append(page, "q {0} {1} {2} RG {3} w", pen.Color.R / 255.0, pen.Color.G / 255.0, pen.Color.B / 255.0, pen.Width);
            if (pen.DashStyle == DashStyle.Custom && pen.DashPattern != null && pen.DashPattern.Length > 0)
            {
                page.Append(" [");
                foreach (double dash in pen.DashPattern)
                    Append(page, " {0}", dash * pen.Width);
                Append(page, " ] {0} d", pen.DashOffset);
            }
            page.Append('\n');
            return page;
        }

        void AppendRectangle(StringBuilder page, Rect rect, Size radius)
        {
            double rx = Math.Min(radius.Width, rect.Width / 2), ry = Math.Min(radius.Height, rect.Height / 2);
            double left = rect.Left, right = rect.Right, top = Y(rect.Top), bottom = Y(rect.Bottom);
            if (!(rx > 0 && ry > 0))
            {
                Append(page, "{0} {1} {2} {3} re\n", left, bottom, rect.Width, rect.Height);
                return;
            }
            double kx = rx * Kappa, ky = ry * Kappa;
            Append(page, "{0} {1} m {2} {1} l\n", left + rx, top, right - rx);
            Append(page, "{0} {1} {2} {3} {2} {4} c\n", right - rx + kx, top, right, top - ry + ky, top - ry);
            Append(page, "{0} {1} l {0} {2} {3} {4} {5} {4} c\n", right, bottom + ry, bottom + ry - ky, right - rx + kx, bottom, right - rx);
            Append(page, "{0} {1} l {2} {1} {3} {4} {3} {5} c\n", left + rx, bottom, left + rx - kx, left, bottom + ry - ky, bottom + ry);
            Append(page, "{0} {1} l {0} {2} {3} {4} {5} {4} c h\n", left, top - ry, top - ry + ky, left + rx - kx, top, left + rx);
        }

        static void Append(StringBuilder page, string format, params object[] args)
        {
            page.Append(Format(format, args));
        }

        // numbers in PDF have no exponent and use a period
        static string Format(string format, params object[] args)
        {
            for (int i = 0; i < args.Length; i++)
                if (args[i] is double)
                    args[i] = ((double)args[i]).ToString("0.###", CultureInfo.InvariantCulture);
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }

        /// <summary>
        /// Writes the file's bytes and keeps the offset of each object for the cross-reference
        /// table.
        /// </summary>
        class PdfWriter
        {
            // the characters of the Windows code page that Latin-1 places elsewhere
            static readonly Dictionary<char, byte> WinAnsi = new Dictionary<char, byte>
            {
                { '\u20AC', 0x80 }, { '\u2026', 0x85 }, { '\u2018', 0x91 }, { '\u2019', 0x92 }, { '\u201C', 0x93 },
                { '\u201D', 0x94 }, { '\u2022', 0x95 }, { '\u2013', 0x96 }, { '\u2014', 0x97 },
            };

            readonly Stream _stream;
            readonly List<long> _offsets = new List<long>();
            long _position;

            public PdfWriter(Stream stream)
            {
                _stream = stream;
            }

            public static byte[] GetBytes(string text)
            {
                var bytes = new byte[text.Length];
                for (int i = 0; i < text.Length; i++)
                {
                    char c = text[i];
                    byte b;
                    bytes[i] = c < 256 ? (byte)c : WinAnsi.TryGetValue(c, out b) ? b : (byte)'?';
                }
                return bytes;
            }

            public void Write(string text)
            {
                Write(GetBytes(text));
            }

            public void Write(byte[] bytes)
            {
                _stream.Write(bytes, 0, bytes.Length);
                _position += bytes.Length;
            }

            public void BeginObject(int number)
            {
                if (number > 1)
                    Write("endobj\n");
                _offsets.Add(_position);
                Write(number + " 0 obj\n");
            }

            public void End(int objectCount)
            {
                Write("endobj\n");
                long xref = _position;
                var sb = new StringBuilder();
                sb.Append("xref\n0 ").Append(objectCount).Append("\n0000000000 65535 f \n");
                foreach (long offset in _offsets)
                    sb.Append(offset.ToString("0000000000", CultureInfo.InvariantCulture)).Append(" 00000 n \n");
                sb.Append("trailer\n<< /Size ").Append(objectCount).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
                Write(sb.ToString());
                _stream.Flush();
            }
        }
    }
}
