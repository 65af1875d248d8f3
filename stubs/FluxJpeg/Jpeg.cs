// Stand-in for the FluxJpeg JPEG decoder (FluxJpeg.Core), which no registry serves: only the members
// that the PDF viewer calls. The baseline and progressive decoding is LibJpeg.NET's; the samples are
// handed on as the file stores them (no colour conversion), as the viewer converts them itself.
using System;
using System.IO;
using BitMiracle.LibJpeg.Classic;

namespace FluxJpeg.Core
{
    /// <summary>
    /// Colour model of an image's samples.
    /// </summary>
    public enum ColorSpace
    {
        Gray,
        YCbCr,
        RGB,
        CMYK,
        YCCK
    }

    /// <summary>
    /// YCbCr (JFIF, full range) to RGB.
    /// </summary>
    public static class YCbCr
    {
        public static void toRGB(ref byte c1, ref byte c2, ref byte c3)
        {
            double y = c1, cb = c2 - 128.0, cr = c3 - 128.0;
            c1 = Clamp(y + 1.402 * cr);
            c2 = Clamp(y - 0.344136 * cb - 0.714136 * cr);
            c3 = Clamp(y + 1.772 * cb);
        }

        private static byte Clamp(double v)
        {
            return (byte)(v < 0 ? 0 : v > 255 ? 255 : Math.Round(v));
        }
    }

    /// <summary>
    /// Decoded samples: Raster[component][x, y].
    /// </summary>
    public class Image
    {
        public Image(byte[][,] raster, ColorSpace colorSpace)
        {
            Raster = raster;
            ColorSpace = colorSpace;
        }

        public byte[][,] Raster { get; private set; }
        public ColorSpace ColorSpace { get; private set; }
        public int Width { get { return Raster[0].GetLength(0); } }
        public int Height { get { return Raster[0].GetLength(1); } }

        /// <summary>
        /// Converts the samples to RGB (the only conversion asked for): grey is spread over three
        /// planes, YCbCr and the colour planes of YCCK are transformed; RGB and CMYK stay.
        /// </summary>
        public void ChangeColorSpace(ColorSpace colorSpace)
        {
            if (colorSpace != ColorSpace.RGB || ColorSpace == ColorSpace.RGB)
            {
                return;
            }
            if (ColorSpace == ColorSpace.Gray)
            {
                Raster = new[] { Raster[0], (byte[,])Raster[0].Clone(), (byte[,])Raster[0].Clone() };
            }
            else if (ColorSpace == ColorSpace.YCbCr || ColorSpace == ColorSpace.YCCK)
            {
                for (int x = 0; x < Width; x++)
                {
                    for (int y = 0; y < Height; y++)
                    {
                        YCbCr.toRGB(ref Raster[0][x, y], ref Raster[1][x, y], ref Raster[2][x, y]);
                    }
                }
            }
            else
            {
                return;
            }
            ColorSpace = ColorSpace.RGB;
        }
    }

    public class DecodedJpeg
    {
        public DecodedJpeg(Image image)
        {
            Image = image;
        }

        public Image Image { get; private set; }
    }
}

namespace FluxJpeg.Core.Decoder
{
    public class JpegDecoder
    {
        private const int App14 = 0xEE;
        private readonly Stream _input;

        public JpegDecoder(Stream input)
        {
            _input = input;
        }

        public DecodedJpeg Decode()
        {
            return Decode(null);
        }

        /// <summary>
        /// Decodes the image. When the file has an Adobe (APP14) segment, its colour transform code
        /// is handed to <paramref name="adobeColorTransform"/> first: 0 for samples stored as they
        /// are (RGB or CMYK), 1 for YCbCr, 2 for YCCK.
        /// </summary>
        public DecodedJpeg Decode(Action<int> adobeColorTransform)
        {
            var cinfo = new jpeg_decompress_struct();
            cinfo.jpeg_save_markers(App14, 0xFFFF);
            cinfo.jpeg_stdio_src(_input);
            cinfo.jpeg_read_header(true);

            ColorSpace colorSpace;
            switch (cinfo.Jpeg_color_space)
            {
                case J_COLOR_SPACE.JCS_GRAYSCALE: colorSpace = ColorSpace.Gray; break;
                case J_COLOR_SPACE.JCS_RGB: colorSpace = ColorSpace.RGB; break;
                case J_COLOR_SPACE.JCS_CMYK: colorSpace = ColorSpace.CMYK; break;
                case J_COLOR_SPACE.JCS_YCCK: colorSpace = ColorSpace.YCCK; break;
                default: colorSpace = ColorSpace.YCbCr; break;
            }
            foreach (var marker in cinfo.Marker_list)
            {
                byte[] data = marker.Data;
                if (marker.Marker == App14 && data.Length >= 12 && data[0] == 'A' && data[1] == 'd' && data[2] == 'o' && data[3] == 'b' && data[4] == 'e')
                {
                    if (adobeColorTransform != null)
                    {
                        adobeColorTransform(data[11]);
                    }
                }
            }

            // keep the samples as stored
            cinfo.Out_color_space = cinfo.Jpeg_color_space;
            cinfo.jpeg_start_decompress();
            int width = cinfo.Output_width, height = cinfo.Output_height, components = cinfo.Output_components;
            var raster = new byte[components][,];
            for (int c = 0; c < components; c++)
            {
                raster[c] = new byte[width, height];
            }
            byte[][] row = jpeg_common_struct.AllocJpegSamples(width * components, 1);
            while (cinfo.Output_scanline < height)
            {
                int y = cinfo.Output_scanline;
                cinfo.jpeg_read_scanlines(row, 1);
                for (int x = 0; x < width; x++)
                {
                    for (int c = 0; c < components; c++)
                    {
                        raster[c][x, y] = row[0][x * components + c];
                    }
                }
            }
            cinfo.jpeg_finish_decompress();
            return new DecodedJpeg(new Image(raster, colorSpace));
        }
    }
}
