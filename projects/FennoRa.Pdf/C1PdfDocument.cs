using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace FennoRa.Pdf
{
    /// <summary>
    /// A PDF document that elements draw into: text blocks, lines, rectangles and bitmaps, placed
    /// in points (see <see cref="C1PdfDocumentBase"/>).
    /// </summary>
    public class C1PdfDocument : C1PdfDocumentBase
    {
        // where a face such as Arial places its baseline in a line of text, as a share of the
        // line's height
        const double BaselineRatio = 0.79;

        /// <summary>
        /// Draws the text of a text block, one line of its runs (or its text when it has none)
        /// with their fonts, sizes and colours, into a rectangle.
        /// </summary>
        public void DrawString(TextBlock textBlock, Rect rect)
        {
            double size = textBlock.FontSize;
            foreach (var inline in textBlock.Inlines)
                size = Math.Max(size, inline.FontSize);
            double lineHeight = Math.Max(rect.Height, ToPoints(size) / BaselineRatio * 0.9);
            BeginText(rect.X, rect.Y + lineHeight * BaselineRatio);
            if (textBlock.Inlines.Count == 0)
                AddText(textBlock.Text, textBlock, textBlock.Foreground);
            foreach (var inline in textBlock.Inlines)
            {
                var run = inline as Run;
                if (run != null)
                    AddText(run.Text, run, run.Foreground);
            }
            EndText();
        }

        /// <summary>
        /// Draws a bitmap into a rectangle.
        /// </summary>
        public void DrawImage(WriteableBitmap bitmap, Rect rect)
        {
            var source = bitmap.Format == PixelFormats.Pbgra32 ? (BitmapSource)bitmap : new FormatConvertedBitmap(bitmap, PixelFormats.Pbgra32, null, 0);
            var pixels = new int[source.PixelWidth * source.PixelHeight];
            source.CopyPixels(pixels, source.PixelWidth * 4, 0);
            DrawImage(pixels, source.PixelWidth, source.PixelHeight, rect);
        }

        void AddText(string text, DependencyObject element, Brush foreground)
        {
            var brush = foreground as SolidColorBrush;
            AddText(text ?? string.Empty,
                GetFontName(((FontFamily)element.GetValue(TextElement.FontFamilyProperty)).Source,
                    ((FontWeight)element.GetValue(TextElement.FontWeightProperty)).ToOpenTypeWeight() >= FontWeights.SemiBold.ToOpenTypeWeight(),
                    (FontStyle)element.GetValue(TextElement.FontStyleProperty) != FontStyles.Normal),
                ToPoints((double)element.GetValue(TextElement.FontSizeProperty)),
                brush != null ? brush.Color : Colors.Black);
        }
    }
}
