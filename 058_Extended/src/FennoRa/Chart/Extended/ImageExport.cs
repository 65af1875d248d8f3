using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using System.Windows.Media;

namespace FennoRa.Chart.Extended
{
    /// <summary>
    /// Provides a way to export a C1Chart as jpeg or png format image.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class ImageExport
    {
        /// <summary>
        /// Saves a current C1Chart as an image.
        /// </summary>
        /// <param name="chart">C1Chart to save.</param>
        /// <param name="stream">Stream where the image will placed.</param>
        /// <param name="imageFormat">Data format for the image.</param>
        /// <param name="background">A background for the image.</param>
        public static void SaveImage(this C1Chart chart, Stream stream, ImageFormat imageFormat, System.Windows.Media.Brush background = null)
        {
            if (chart == null)
                throw new ArgumentNullException("chart");

            if (stream == null)
                throw new ArgumentNullException("stream");

            // Size comes from the chart's rendered layout, so a chart that has not been laid out
            // yet has zero size.
            int w = (int)chart.ActualWidth;
            int h = (int)chart.ActualHeight;

            var wb = new WriteableBitmap(w, h, 96, 96, PixelFormats.Pbgra32, null);

            if (background != null)
            {
                // The background is drawn first so that the chart, rendered next, appears on top
                // of it.
                Canvas canvas = new Canvas() 
                { 
                    Width = w, 
                    Height = h, 
                    Background = background 
                };

                wb.Render(canvas, null);
            }

            wb.Render(chart, null);
            // Invalidate is needed before the pixels are read; without it the bitmap buffer may
            // not contain the rendered content yet.
            wb.Invalidate();

            var c1bmp = new FennoRa.Imaging.C1Bitmap(wb);
            Stream png_stream = null;

            switch (imageFormat)
            {
                case ImageFormat.Jpeg:
                    png_stream = FennoRa.Imaging.JpgCodec.Encode(c1bmp);
                    break;
                case ImageFormat.Png:
                    png_stream = FennoRa.Imaging.PngCodec.Encode(c1bmp);
                    break;
            }

            if (png_stream != null)
            {
                // Reads from the encoder stream's current position with a single Read call; this
                // assumes the encoded stream is positioned at its start and returns every byte at
                // once.
                byte[] bytes = new byte[png_stream.Length];
                png_stream.Read(bytes, 0, bytes.Length);
                stream.Write(bytes, 0, bytes.Length);
            }
        }
    }

    /// <summary>
    /// Image export format.
    /// </summary>
    public enum ImageFormat 
    {
        /// <summary>
        /// Jpeg data stream format.
        /// </summary>
        Jpeg,
        /// <summary>
        /// Png data stream format.
        /// </summary>
        Png
    }
}
