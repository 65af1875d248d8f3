// Stand-in for the CSJ2K JPEG 2000 library, which no registry serves: J2kImage.FromBytes, which the
// PDF viewer calls, and the types that the one CSJ2K interface in part 035 (CodedCBlkDataSrcDec)
// names, without members as nothing calls any. The decoding is OpenJpeg's (a served package).
using System.IO;
using OpenJpeg;

namespace CSJ2K
{
    public static class J2kImage
    {
        /// <summary>
        /// Decodes a JPEG 2000 code stream or JP2 file into rows of pixels: three bytes a pixel (blue,
        /// green, red) for one or three components, else four (alpha, blue, green, red).
        /// <paramref name="numComponents"/> receives the number of components. Null when the data
        /// cannot be decoded.
        /// </summary>
        public static byte[][] FromBytes(byte[] data, out int numComponents)
        {
            numComponents = 0;
            // a JP2 file starts with its signature box, a bare code stream with SOC (FF 4F)
            bool jp2 = data.Length > 4 && data[0] == 0 && data[1] == 0 && data[2] == 0 && data[3] == 12;
            var cinfo = new CompressionInfo(true, jp2 ? CodecFormat.Jpeg2P : CodecFormat.Jpeg2K);
            JPXImage image;
            using (var stream = new MemoryStream(data))
            {
                var cio = cinfo.OpenCIO(stream, true);
                if (!cinfo.SetupDecoder(cio, new DecompressionParameters()) || !cinfo.ReadHeader(out image) || !cinfo.Decode(image))
                {
                    return null;
                }
                cinfo.EndDecompress();
            }

            var comps = image.Components;
            numComponents = comps.Length;
            int width = comps[0].Width, height = comps[0].Height;
            int bytesPerPixel = numComponents == 1 || numComponents == 3 ? 3 : 4;
            var rows = new byte[height][];
            for (int y = 0; y < height; y++)
            {
                var row = rows[y] = new byte[width * bytesPerPixel];
                for (int x = 0; x < width; x++)
                {
                    int i = y * width + x;
                    byte c0 = Sample(comps[0], i);
                    byte c1 = numComponents < 3 ? c0 : Sample(comps[1], i);
                    byte c2 = numComponents < 3 ? c0 : Sample(comps[2], i);
                    if (bytesPerPixel == 3)
                    {
                        row[x * 3] = c2;
                        row[x * 3 + 1] = c1;
                        row[x * 3 + 2] = c0;
                    }
                    else
                    {
                        row[x * 4] = Sample(comps[numComponents == 2 ? 1 : 3], i);
                        row[x * 4 + 1] = c2;
                        row[x * 4 + 2] = c1;
                        row[x * 4 + 3] = c0;
                    }
                }
            }
            return rows;
        }

        private static byte Sample(OpenJpeg.Internal.ImageComp comp, int index)
        {
            int v = index < comp.Data.Length ? comp.Data[index] : 0;
            if (comp.Signed)
            {
                v += 1 << (comp.Prec - 1);
            }
            v = comp.Prec > 8 ? v >> (comp.Prec - 8) : v * 255 / ((1 << comp.Prec) - 1);
            return (byte)(v < 0 ? 0 : v > 255 ? 255 : v);
        }
    }
}

namespace CSJ2K.j2k.wavelet.synthesis
{
    public interface InvWTData { }
    public interface MultiResImgData { }
    public class SubbandSyn { }
}

namespace CSJ2K.j2k.entropy.decoder
{
    public class DecLyrdCBlk { }
}
