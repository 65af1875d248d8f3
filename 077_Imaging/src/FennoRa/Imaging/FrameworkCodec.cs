/*
 * Bridges the framework's imaging codecs and a C1Bitmap's RGBA buffer. Decode reads a stream's
 * first frame as 32-bit BGRA and copies it into the bitmap. Encode copies the bitmap out as BGRA
 * and saves it through the encoder the caller passes.
 */
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace FennoRa.Imaging
{
    /// <summary>
    /// Hands the decoding of PNG and JPEG images and the encoding of JPEG images to the framework's
    /// codecs, converting between their 32-bit BGRA pixels and the bitmap's RGBA buffer.
    /// </summary>
    internal static class FrameworkCodec
    {
        public static void Decode(C1Bitmap bmp, Stream stream)
        {
            // OnLoad decodes the whole image now, and only the first frame is used.
            BitmapSource frame = BitmapDecoder.Create(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad).Frames[0];
            var bgra = new FormatConvertedBitmap(frame, PixelFormats.Bgra32, null, 0);
            int width = bgra.PixelWidth, height = bgra.PixelHeight;
            var pixels = new byte[width * height * 4];
            bgra.CopyPixels(pixels, width * 4, 0);

            bmp.SetSize(width, height);
            byte[] data = bmp.GetImageData();
            // s walks the packed source at four bytes a pixel, while the bitmap's own index comes
            // from GetPixelIndex, so the bitmap's row layout may differ from the source.
            for (int row = 0, s = 0; row < height; row++)
            {
                for (int col = 0; col < width; col++, s += 4)
                {
                    int d = bmp.GetPixelIndex(col, row);
                    // Blue and red swap here: source bytes B,G,R,A at s land as R,G,B,A at d.
                    data[d] = pixels[s + 2];
                    data[d + 1] = pixels[s + 1];
                    data[d + 2] = pixels[s];
                    data[d + 3] = pixels[s + 3];
                }
            }
        }

        public static Stream Encode(C1Bitmap bmp, BitmapEncoder encoder)
        {
            int width = bmp.Width, height = bmp.Height;
            byte[] data = bmp.GetImageData();
            var pixels = new byte[width * height * 4];
            for (int row = 0, s = 0; row < height; row++)
            {
                for (int col = 0; col < width; col++, s += 4)
                {
                    int d = bmp.GetPixelIndex(col, row);
                    pixels[s] = data[d + 2];
                    pixels[s + 1] = data[d + 1];
                    pixels[s + 2] = data[d];
                    pixels[s + 3] = data[d + 3];
                }
            }
            var source = BitmapSource.Create(width, height, 96, 96, PixelFormats.Bgra32, null, pixels, width * 4);
            encoder.Frames.Add(BitmapFrame.Create(source));
            var stream = new MemoryStream();
            encoder.Save(stream);
            // The stream is rewound so the caller reads the image from its start.
            stream.Position = 0;
            return stream;
        }
    }
}
