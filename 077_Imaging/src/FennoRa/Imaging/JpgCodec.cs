using System.IO;
using System.Windows.Media.Imaging;

namespace FennoRa.Imaging
{
    /// <summary>
    /// Reads JPEG images into a <see cref="C1Bitmap"/> and writes one as a JPEG image, through the
    /// framework's JPEG codec.
    /// </summary>
    public static class JpgCodec
    {
        internal static readonly byte[] Signature = { 0xFF, 0xD8 };

        /// <summary>Reads a JPEG image into the bitmap.</summary>
        public static void Decode(C1Bitmap bmp, Stream stream)
        {
            FrameworkCodec.Decode(bmp, stream);
        }

        /// <summary>The bitmap as a JPEG image, read from its start.</summary>
        public static Stream Encode(C1Bitmap bmp)
        {
            return FrameworkCodec.Encode(bmp, new JpegBitmapEncoder());
        }
    }
}
