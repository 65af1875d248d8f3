/*
 * Tests the PDF writer's core, C1PdfDocumentBase, through an empty subclass: each test draws into
 * a document, saves it to memory and inspects the file as text. Save decodes with code page 28591,
 * which maps every byte to one character, so string positions equal byte offsets. That is what
 * lets the cross-reference offsets and the image stream be checked by substring. The tests check
 * content-stream operators, the y-axis flip, font-name mapping, string escaping and image
 * encoding.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using C1.C1Zip;
using Xunit;

namespace FennoRa.Pdf.Tests
{
    public class PdfWriterTests
    {
        // the writer's core; its public face draws WPF text blocks and bitmaps, which Mono lacks
        class Document : C1PdfDocumentBase
        {
        }

        static readonly Color Red = Color.FromArgb(255, 255, 0, 0);

        /// <summary>
        /// Latin-1 decoding keeps a one-to-one byte to character mapping; a multi-byte encoding
        /// would shift the offsets the tests parse.
        /// </summary>
        static string Save(C1PdfDocumentBase pdf)
        {
            var ms = new MemoryStream();
            pdf.Save(ms);
            return Encoding.GetEncoding(28591).GetString(ms.ToArray());
        }

        [Fact]
        public void PagesOfTextAndLinesMakeAPdfFileWithACorrectIndex()
        {
            var pdf = new Document();
            pdf.BeginText(72, 100);
            pdf.AddText("Hello ", C1PdfDocumentBase.GetFontName("Arial", false, false), 12, Red);
            pdf.AddText("world", C1PdfDocumentBase.GetFontName("Times New Roman", true, true), 12, Red);
            pdf.EndText();
            pdf.NewPage();
            pdf.DrawLine(new Pen(Red, 1) { DashStyle = DashStyle.Custom, DashPattern = new[] { 2.0, 1.0 } }, 0, 0, 612, 0);
            pdf.FillRectangle(Color.FromArgb(0, 0, 0, 0), new Rect(0, 0, 10, 10), Size.Empty);

            string file = Save(pdf);

            Assert.StartsWith("%PDF-1.4", file);
            Assert.EndsWith("%%EOF\n", file);
            // NewPage added a second page, so the page tree counts two.
            Assert.Contains("/Count 2", file);
            // the y axis is flipped: 100 points down a 792-point page is 692 from the bottom
            Assert.Contains("BT 72 692 Td\n/F1 12 Tf 1 0 0 rg (Hello ) Tj\n/F2 12 Tf 1 0 0 rg (world) Tj\nET", file);
            // Fonts get /F1 and /F2 in order of first use. Arial maps to Helvetica, and Times New
            // Roman bold italic maps to Times-BoldItalic.
            Assert.Contains("/BaseFont /Helvetica ", file);
            Assert.Contains("/BaseFont /Times-BoldItalic ", file);
            // dashes are multiples of the pen's width; a transparent fill draws nothing
            Assert.Contains("q 1 0 0 RG 1 w [ 2 1 ] 0 d\n0 792 m 612 792 l S Q\n", file);
            // No " re" operator appears, so the transparent fill wrote no rectangle.
            Assert.DoesNotContain(" re\n", file);

            // every object that the cross-reference table lists starts at its offset
            int xref = int.Parse(Regex.Match(file, @"startxref\n(\d+)").Groups[1].Value);
            // "0 10" means ten entries: entry 0 is the free-list head, leaving nine objects.
            Assert.StartsWith("xref\n0 10\n", file.Substring(xref));
            var offsets = Regex.Matches(file.Substring(xref), @"(\d{10}) 00000 n");
            Assert.Equal(9, offsets.Count);
            // Entry i names object i + 1, so each listed offset must land on that object's header.
            for (int i = 0; i < offsets.Count; i++)
                Assert.StartsWith((i + 1) + " 0 obj\n", file.Substring(int.Parse(offsets[i].Groups[1].Value)));
        }

        [Fact]
        public void TextIsEscapedAndTypographicQuotesUseTheWindowsCodePage()
        {
            var pdf = new Document();
            pdf.BeginText(0, 0);
            // The text holds both parentheses, a backslash and U+2019.
            pdf.AddText("a (b) c\\d \u2019", "Courier", 10, Red);
            pdf.EndText();

            string file = Save(pdf);

            // Parentheses and backslashes are escaped with a backslash, and U+2019 becomes byte
            // 0x92, its Windows-1252 code.
            Assert.Contains("(a \\(b\\) c\\\\d \u0092) Tj", file);
            // Family names the writer does not know still map to one of the three base families:
            // Consolas to Courier, Georgia to Times, Microsoft Sans Serif to Helvetica.
            Assert.Equal("Courier-BoldOblique", C1PdfDocumentBase.GetFontName("Consolas", true, true));
            Assert.Equal("Times-Roman", C1PdfDocumentBase.GetFontName("Georgia", false, false));
            Assert.Equal("Helvetica-Oblique", C1PdfDocumentBase.GetFontName("Microsoft Sans Serif", false, true));
        }

        [Fact]
        public void AnImageIsDeflatedRgbOverWhiteInItsRectangle()
        {
            var pdf = new Document();
            // premultiplied ARGB: opaque blue, half-transparent black, transparent
            pdf.DrawImage(new[] { unchecked((int)0xFF0000FF), unchecked((int)0x80000000), 0 }, 3, 1, new Rect(10, 20, 30, 10));
            pdf.FillRectangle(Red, new Rect(10, 20, 30, 10), new Size(5, 5));

            string file = Save(pdf);

            // The cm matrix scales the image to 30 by 10 and puts its bottom edge at 792 - 20 - 10
            // = 762.
            Assert.Contains("q 30 0 0 10 10 762 cm /Im1 Do Q", file);
            // a rounded rectangle is a closed path of lines and quarter-ellipse curves
            Assert.Contains("15 772 m 35 772 l\n37.762 772 40 769.762 40 767 c\n", file);
            // The image stream's bytes start right after "stream\n" and run for /Length bytes.
            var header = Regex.Match(file, @"/Width 3 /Height 1 .*?/Length (\d+) >>\nstream\n");
            Assert.True(header.Success);
            int start = header.Index + header.Length, length = int.Parse(header.Groups[1].Value);
            var packed = new MemoryStream(Encoding.GetEncoding(28591).GetBytes(file.Substring(start, length)));
            var rgb = new byte[9];
            Assert.Equal(9, new C1ZStreamReader(packed).Read(rgb, 0, 9));
            // Each pixel is composited over white as c + 255 x (1 - a/255). Half-transparent black
            // (a = 128, c = 0) gives 255 x 127/255 = 127, and a transparent pixel gives 255.
            Assert.Equal(new byte[] { 0, 0, 255, 127, 127, 127, 255, 255, 255 }, rgb);
        }
    }
}
