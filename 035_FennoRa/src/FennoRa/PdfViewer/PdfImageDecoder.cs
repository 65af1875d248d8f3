/*
 * Turns the raw stream of a PDF image object into a WPF ImageSource. GetImage first checks the
 * filter names and reads the width and height. It then tries a fixed chain of format decoders,
 * which return null when the byte count, bit depth or color space does not fit, and the first
 * non-null result wins. If nothing matches, the bytes go to Util.CreateImageSource as an encoded
 * picture file. The raw decoders fill a premultiplied Pbgra32 WriteableBitmap through SetPixel and
 * GetColor, while very large 1-bit images are written into ImageComposition, which spreads them
 * over 2000-pixel tiles on a Canvas.
 */
using System;
using System.Windows.Media.Imaging;
using System.IO;
using System.Windows.Media;
using System.Collections.Generic;
using System.Text;
using System.Windows.Controls;
using System.Reflection;
using System.Windows;

namespace FennoRa.PdfViewer
{
    static class PdfImageDecoder
    {
        /// <summary>
        /// Cached placeholder picture loaded on first use by ImageNotAvailable; it stays null while
        /// no matching resource is found.
        /// </summary>
        private static ImageSource _imgNotAvailable;

        /// <summary>
        /// colorSpaceDict maps the color space names an object uses to their definitions and is
        /// passed on to the indexed, separation and JPEG 2000 decoders. After a caught exception
        /// the result is null.
        /// </summary>
        public static ImageSource GetImage(Dictionary<string, object> colorSpaceDict, PdfObject obj)
        {
            // This call sits outside the try, so an exception thrown while reading the stream
            // reaches the caller instead of ParsingErrorAction.
            byte[] data = obj.GetStreamData();
            try
            {
                bool ok = true;
                // A single filter name, under its full or abbreviated key, is checked directly.
                // When GetString yields null, the else branch looks for an array of filters
                // instead.
                string filter = obj.GetString("/Filter") ?? obj.GetString("/F");
                if (filter != null)
                {
                    // ok stays true only for names in this set. An unknown filter skips every raw
                    // decoder and sends the bytes straight to Util.CreateImageSource.
                    ok = ok && (filter == "/FlateDecode" || filter == "/LZWDecode" || filter == "/CCITTFaxDecode" || filter == "/ASCII85Decode" || filter == "/DCTDecode" || filter == "/ASCIIHexDecode" || filter == "/AHx" || filter == "/RunLengthDecode" || filter == "/RL" || filter == "/JBIG2Decode" || filter == "/JPXDecode" || filter == "/CCF" || filter == "/Fl");
                }
                else
                {
                    object o = obj.GetValue("/Filter");
                    if (o == null) o = obj.GetValue("/F");
                    object content = null;
                    // The filter value may be a PdfObject wrapping the array, so its Content is
                    // unwrapped; otherwise the direct value is used.
                    if (o != null && o is PdfObject)
                    {
                        content = (o as PdfObject).Content;
                    }
                    else
                    {
                        content = obj.GetValue("/Filter");
                        if (content == null)
                            content = obj.GetValue("/F");
                    }
                    // Every entry must be a known name, and a non-string entry becomes null, which
                    // clears ok. filter ends up holding the last entry, which the DCT, JPX and
                    // Flate checks below compare against; an empty array leaves it null.
                    List<object> filters = content as List<object>;
                    if (filters != null)
                        foreach (var f in filters)
                        {
                            filter = f as string;
                            ok = ok && (filter == "/FlateDecode" || filter == "/LZWDecode" || filter == "/CCITTFaxDecode" || filter == "/ASCII85Decode" || filter == "/DCTDecode" || filter == "/ASCIIHexDecode" || filter == "/AHx" || filter == "/RunLengthDecode" || filter == "/RL" || filter == "/JBIG2Decode" || filter == "/JPXDecode" || filter == "/CCF" || filter == "/Fl");
                        }
                }
                if (ok)
                {
                    // Width and height are required: a missing value makes int.Parse throw, which
                    // the catch reports and turns into null.
                    int width = int.Parse(obj.GetString("/Width") ?? obj.GetString("/W"));
                    int height = int.Parse(obj.GetString("/Height") ?? obj.GetString("/H"));
                    // Grayscale JPEG data goes to the platform decoder first; if that throws or
                    // returns null, the raw decoders below still get a try.
                    if (filter == "/DCTDecode" && obj.GetString("/ColorSpace") == "/DeviceGray")
                    {
                        try
                        {
                            var imgSource = Util.CreateImageSource(new MemoryStream(data));
                            if (imgSource != null)
                                return imgSource;
                        }
                        catch (Exception)
                        {
                        }
                    }

                    // Order matters because RGB and CMYK are recognised by length alone before any
                    // color space is read. For example, a 10x10 image with 300 bytes is read as
                    // RGB and one with 400 bytes as CMYK.
                    ImageSource img = GetImageRGB(obj, width, height, data);
                    if (img == null && filter == "/JPXDecode")
                    {
                        img = GetImageJPG2000(colorSpaceDict, obj, width, height, data);
                    }
                    if (img == null)
                    {
                        img = GetImageCMYK(obj, width, height, data);
                    }
                    // Only Flate data reaches the 1-bit stencil decoder here; 1-bit images with
                    // other filters fall through to GetImageMonochrome.
                    if (img == null && filter == "/FlateDecode")
                    {
                        img = GetStencilMaskedPixels(obj, width, height, data);
                    }
                    if (img == null)
                    {
                        img = GetImageMonochrome(obj, width, height, data);
                    }
                    if (img == null)
                    {
                        img = GetImageIndexed(colorSpaceDict, obj, width, height, data);
                    }
                    if (img == null)
                    {
                        img = GetImageSeparation(colorSpaceDict, obj, width, height, data);
                    }
                    if (img == null)
                    {
                        // The array is wrapped in a fresh stream at position 0 because
                        // GetImageDeviceGray reads bytes sequentially.
                        img = GetImageDeviceGray(obj, width, height, new MemoryStream(data), false);
                    }
                    if (img != null)
                    {
                        return img;
                    }
                }
                // Fallback for unknown filters or data no raw decoder accepted: the bytes are
                // treated as an encoded image file.
                MemoryStream ms = new MemoryStream(data);
                return Util.CreateImageSource(ms);
            }
            catch (Exception ex)
            {
                // Failures go to the parser's ParsingErrorAction when one is set; either way the
                // caller receives null.
                if (obj != null && obj.Parser != null && obj.Parser.ParsingErrorAction != null)
                {
                    obj.Parser.ParsingErrorAction(obj, new ParsingErrorEventArgs(ex));
                }
            }
            return null;
        }

        /// <summary>
        /// Decodes JPEG data with FluxJpeg for two color spaces: a /Separation array, whose decoded
        /// RGB channels are each inverted with XOR 0xFF, and the name /DeviceCMYK, whose colors are
        /// kept as decoded. Any other color space returns null without reading the stream.
        /// </summary>
        private static ImageSource GetImageJpeg(Dictionary<string, object> colorSpaceDict, PdfObject obj, int width, int height, Stream stream)
        {
            object colorSpace = obj.GetValue("/ColorSpace") ?? obj.GetValue("/CS");
            // A named color space is replaced by its definition from colorSpaceDict. TryGetValue
            // sets colorSpace to null when the name is missing, so an unknown name ends as no
            // color space.
            if (colorSpace is string)
            {
                if (colorSpaceDict != null)
                    colorSpaceDict.TryGetValue(colorSpace as string, out colorSpace);
            }
            List<object> list = PdfObject.AsList(colorSpace);

            int nrBitsPerComponent = 8;
            string nrBPC = (obj.GetValue("/BitsPerComponent") ?? obj.GetValue("/BPC")) as string;
            if (nrBPC != null)
                nrBitsPerComponent = int.Parse(nrBPC);

            Func<Color, Color> postprocessColorFunc = null;
            if (list != null && list.Count >= 4 && list[0].ToString() == "/Separation")
            {
                bool isBlack = list[1].ToString() == "/Black";
                postprocessColorFunc = color => Color.FromArgb(color.A, (byte)(color.R ^ 0xFF), (byte)(color.G ^ 0xFF), (byte)(color.B ^ 0xFF));
            }
            else if (obj.GetString("/ColorSpace") == "/DeviceCMYK")
            {
                postprocessColorFunc = color => color;
            }

            if (postprocessColorFunc != null)
            {
                FluxJpeg.Core.Decoder.JpegDecoder d = new FluxJpeg.Core.Decoder.JpegDecoder(stream);
                FluxJpeg.Core.DecodedJpeg decodedJpeg = d.Decode();
                // After conversion the raster is indexed [channel][x, y], with channels 0, 1 and 2
                // read as red, green and blue.
                decodedJpeg.Image.ChangeColorSpace(FluxJpeg.Core.ColorSpace.RGB);
                byte[][,] raster = decodedJpeg.Image.Raster;
                WriteableBitmap bmp = CreateBitmap(decodedJpeg.Image.Width, decodedJpeg.Image.Height);
                for (int h = 0; h < decodedJpeg.Image.Height; h++)
                {
                    for (int w = 0; w < decodedJpeg.Image.Width; w++)
                    {
                        byte r = raster[0][w, h];
                        byte g = raster[1][w, h];
                        byte b = raster[2][w, h];
                        Color clr = postprocessColorFunc(Color.FromArgb(255, r, g, b));
                        SetPixel(bmp, w, h, clr);
                    }
                }
                return GetImageSource(bmp);
            }

            return null;
        }

        /// <summary>
        /// Builds an alpha mask from a stencil or soft-mask stream. Only a single /FlateDecode or
        /// /CCITTFaxDecode filter, or none, is accepted, and the stream must name /DeviceGray,
        /// because GetImageDeviceGray returns null otherwise. Each gray sample becomes the alpha of
        /// a white pixel.
        /// </summary>
        public static ImageSource GetImageMask(PdfObject obj)
        {
            byte[] data = obj.GetStreamData();
            MemoryStream data2 = new MemoryStream(data);
            try
            {
                string filter = obj.GetString("/Filter");
                if (filter == "/FlateDecode" || filter == "/CCITTFaxDecode" || filter == null)
                {
                    int width = obj.GetInt("/Width");
                    int height = obj.GetInt("/Height");
                    return GetImageDeviceGray(obj, width, height, new MemoryStream(data), true);
                }
            }
            catch (Exception ex)
            {
                if (obj != null && obj.Parser != null && obj.Parser.ParsingErrorAction != null)
                {
                    obj.Parser.ParsingErrorAction(obj, new ParsingErrorEventArgs(ex));
                }
            }
            return null;
        }

        public static ImageSource ImageNotAvailable
        {
            get
            {
                // Loads the first embedded resource whose name ends in ImageNotAvailable.png. If
                // none exists, the property returns null and searches again on the next call.
                if (_imgNotAvailable == null)
                {
                    var asm = typeof(PdfImageDecoder).Assembly;
                    foreach (var resName in asm.GetManifestResourceNames())
                    {
                        if (resName.EndsWith("ImageNotAvailable.png"))
                        {
                            var stream = asm.GetManifestResourceStream(resName);
                            _imgNotAvailable = Util.CreateImageSource(stream);
                            break;
                        }
                    }
                }
                return _imgNotAvailable;
            }
        }

        #region RGB

        /// <summary>
        /// Reads interleaved 8-bit RGB with no row padding. The length must equal width*height*3
        /// exactly, computed in long so large sizes do not overflow int. Example: 4x2 needs 24
        /// bytes, and 25 bytes returns null.
        /// </summary>
        private static ImageSource GetImageRGB(PdfObject obj, int width, int height, byte[] data)
        {
            if (data.Length == ((long)width * height * 3))
            {
                byte[] rgbMask = null;
                // A six-number /Mask is a color-key mask: min and max for red, green and blue in
                // turn. A value above 255 makes byte.Parse throw, which GetImage catches.
                List<object> listMask = obj.GetValue("/Mask") as List<object>;
                if (listMask != null && listMask.Count == 6)
                {
                    rgbMask = new byte[6];
                    for (var i = 0; i < 6; i++)
                    {
                        rgbMask[i] = byte.Parse(listMask[i].ToString());
                    }
                }

                WriteableBitmap bmp = CreateBitmap(width, height);
                int idx = 0;
                for (int h = 0; h < height; h++)
                {
                    for (int w = 0; w < width; w++)
                    {
                        byte r = data[idx];
                        byte g = data[idx + 1];
                        byte b = data[idx + 2];
                        byte alpha = GetAlpha(r, g, b, rgbMask);
                        SetPixel(bmp, w, h, Color.FromArgb(alpha, r, g, b));
                        idx += 3;
                    }
                }

                return GetImageSource(bmp);
            }

            return null;
        }

        private static byte GetAlpha(byte r, byte g, byte b, byte[] rgbMask)
        {
            // A pixel is transparent only when all three channels fall inside their inclusive
            // ranges. Example: with mask [0 10 0 10 0 10], (5,5,5) gets alpha 0 while (5,5,11)
            // stays opaque.
            bool isMask = rgbMask != null
                && r >= rgbMask[0] && r <= rgbMask[1]
                && g >= rgbMask[2] && g <= rgbMask[3]
                && b >= rgbMask[4] && b <= rgbMask[5];
            return (byte)(isMask ? 0 : 255);
        }

        #endregion

        #region CMYK

        private static ImageSource GetImageCMYK(PdfObject obj, int width, int height, byte[] data)
        {
            // Four bytes per pixel in C, M, Y, K order with no padding; only the exact length
            // width*height*4 is accepted.
            if (data.Length == ((long)width * height * 4))
            {
                WriteableBitmap bmp = CreateBitmap(width, height);
                int idx = 0;
                for (int h = 0; h < height; h++)
                {
                    for (int w = 0; w < width; w++)
                    {
                        Color clr = GetCMYK(data[idx], data[idx + 1], data[idx + 2], data[idx + 3]);
                        SetPixel(bmp, w, h, clr);
                        idx += 4;
                    }
                }
                return GetImageSource(bmp);
            }

            return null;
        }

        /// <summary>
        /// Each ink is combined with black as x*(1-k)+k, then inverted and rounded to a byte.
        /// Example: C=255 with the rest 0 gives (0,255,255), and K=255 alone gives black. K=128
        /// alone gives 127 per channel, since (1-128/255)*255+0.5 = 127.5 truncates to 127.
        /// </summary>
        private static Color GetCMYK(byte c, byte m, byte y, byte k)
        {
            double rr = c;
            double rg = m;
            double rb = y;
            double rk = k;

            rr /= 255;
            rg /= 255;
            rb /= 255;
            rk /= 255;
            double r = (rr * (1 - rk) + rk);
            double g = (rg * (1 - rk) + rk);
            double b = (rb * (1 - rk) + rk);

            return Color.FromArgb(255, (byte)(((1 - r) * 255) + 0.5), (byte)(((1 - g) * 255) + 0.5), (byte)(((1-b) * 255)+0.5));
        }

        #endregion

        /// <summary>
        /// Decodes 1-bit images into two colors, only when BitsPerComponent is the string "1". For
        /// stencil masks (/ImageMask true), bit 0 paints black and bit 1 stays transparent, and the
        /// pair is swapped when the first /Decode value is 1. Other images keep the same pair
        /// unless the color space is a two-entry /Indexed /DeviceRGB palette.
        /// </summary>
        private static ImageSource GetStencilMaskedPixels(PdfObject obj, int width, int height, byte[] data)
        {
            if (Equals(obj.GetValue("/BitsPerComponent") ?? obj.GetValue("/BPC"), "1"))
            {
                uint defaultValue = 0;
                Color color1 = Colors.Black;
                Color color2 = Colors.Transparent;
                if (Equals(obj.GetValue("/ImageMask") ?? obj.GetValue("/IM"), "true"))
                {
                    List<object> list = null;
                    var o = obj.GetValue("/Decode");
                    if (o != null)
                    {
                        list = PdfObject.AsList(o);
                    }
                    if (list != null)
                    {
                        double v = 0;
                        // An unparsable first Decode entry returns null, so later decoders in
                        // GetImage can still try.
                        if (!double.TryParse(list[0].ToString(), out v))
                        {
                            return null;
                        }
                        defaultValue = (uint)v;
                    }
                    if (defaultValue == 1)
                    {
                        var tmp = color1;
                        color1 = color2;
                        color2 = tmp;
                    }
                }
                else
                {
                    object colorSpace = obj.GetValue("/ColorSpace") ?? obj.GetValue("/CS");
                    List<object> list = PdfObject.AsList(colorSpace);
                    if (list != null && list.Count == 4)
                    {
                        // SMask with indexed color space with 2 colors
                        if (Equals(list[0], "/Indexed") && Equals(list[1], "/DeviceRGB") && Equals(list[2], "1"))
                        {
                            // The palette may be an inline byte array or a stream object; entry 0
                            // is bytes 0-2 and entry 1 is bytes 3-5.
                            byte[] rgbParams = list[3] is PdfObject ? (list[3] as PdfObject).GetStreamData() : list[3] as byte[];
                            color1 = GetColorInColorSpace(true, 0, rgbParams);
                            color2 = GetColorInColorSpace(true, 1, rgbParams);
                        }
                    }
                }
                if (!HasPixelData(data.Length, width, height, 1))
                    return null;
                WriteableBitmap bmp = CreateBitmap(width, height);
                int idx = 0;
                for (int h = 0; h < height; h++)
                {
                    // Each step of w consumes one byte and spreads its bits, most significant
                    // first, over up to eight pixels; the w + i < width test drops the row's
                    // padding bits. Example: width 10 uses two bytes per row, and only the top two
                    // bits of the second byte are drawn.
                    for (int w = 0; w < width; w += 8)
                    {
                        byte mask = data[idx++];
                        for (int i = 0; i < 8; i++)
                        {
                            if (w + i < width)
                            {
                                int idx2 = (mask >> (7 - i)) & 1;
                                Color col = idx2 == 0 ? color1 : color2;
                                SetPixel(bmp, w + i, h, col);
                            }
                        }
                    }
                }
                return GetImageSource(bmp);
            }
            return null;
        }

        private static ImageSource GetImageMonochrome(PdfObject obj, int width, int height, byte[] data)
        {
            // passes counts the padding bits that round a row up to whole bytes, and the data must
            // be exactly height such rows. Example: width 10 gives passes 6, so 3 rows need
            // (10+6)*3/8 = 6 bytes.
            int passes = (8 - (width % 8)) % 8;
            if (data.Length == (((long)width + passes) * height / 8))
            {
                // Stencil masks are sent to GetStencilMaskedPixels so they get transparency
                // instead of black and white.
                if (Equals(obj.GetValue("/ImageMask") ?? obj.GetValue("/IM"), "true"))
                {
                    return GetStencilMaskedPixels(obj, width, height, data);
                }
                bool s_1_bit = false;
                WriteableBitmap bmp = null;
                ImageComposition composition = null;

                // When width plus height exceeds 16000, pixels go into a tiled ImageComposition
                // instead of one bitmap. StartCompose must run first so the tiles exist before
                // SetPixel.
                s_1_bit = width + height > (2000 * 8);
                if (s_1_bit)
                {
                    composition = new ImageComposition(width, height);
                    composition.StartCompose();
                }
                else
                {
                    bmp = CreateBitmap(width, height);
                }

                int idx = 0;
                Color color1 = Colors.Black;
                Color color2 = Colors.White;
                bool isGray = false;
                bool isRGB = false;
                byte[] rgbParams = null;
                object o = (obj.GetValue("/ColorSpace") ?? obj.GetValue("/CS"));

                List<object> list = PdfObject.AsList(o);
                // Colors come from a two-entry /Indexed /DeviceRGB palette or from /DeviceGray,
                // given as a name or wrapped in a PdfObject. Any other color space keeps black for
                // 0 and white for 1.
                if (list != null && list.Count == 4 && Equals(list[0], "/Indexed") && Equals(list[1], "/DeviceRGB") && Equals(list[2], "1"))
                {
                    // "1" bit SMask with indexed color space with 2 colors
                    isRGB = true;
                    rgbParams = list[3] is PdfObject ? (list[3] as PdfObject).GetStreamData() : list[3] as byte[];
                }
                else if (o is string)
                {
                    if (o as string == "/DeviceGray")
                        isGray = true;
                }
                else if (o is PdfObject && Equals((o as PdfObject).Content, "/DeviceGray"))
                {
                    isGray = true;
                }
                for (int h = 0; h < height; h++)
                {
                    for (int w = 0; w < width; w += 8)
                    {
                        byte line = data[idx++];
                        for (int i = 0; i < 8; i++)
                        {
                            if (w + i < width)
                            {
                                int pixel = (line >> (7-i)) & 1;
                                Color col;
                                if (isRGB || isGray)
                                {
                                    col = GetColorInColorSpace(isRGB, pixel, rgbParams);
                                }
                                else
                                {
                                    col = pixel == 0 ? color1 : color2;
                                }
                                if (s_1_bit)
                                    composition.SetPixel(w + i, h, col);
                                else
                                    SetPixel(bmp, w+i, h, col);
                            }
                        }
                    }
                }
                // The composition is itself a BitmapSource, so it is returned as is, without the
                // Invalidate call single bitmaps get.
                if (bmp != null)
                    return GetImageSource(bmp);
                if (composition != null)
                    return composition;
            }
            return null;
        }

        /// <summary>
        /// Maps a 1-bit sample. For RGB, entry component is read from the palette at three bytes
        /// per entry, so the palette must hold 3*(component+1) bytes; for gray, 0 gives black and 1
        /// gives white.
        /// </summary>
        private static Color GetColorInColorSpace(bool isRGB, int component, byte[] rgbParams = null)
        {
            if (isRGB)
            {
                return Color.FromArgb(255, rgbParams[component * 3], rgbParams[component * 3 + 1], rgbParams[component * 3 + 2]);
            }
            else
            {
                // DeviceGray
                return Color.FromArgb(255, (byte)(component * 255), (byte)(component * 255), (byte)(component * 255));
            }
        }

        /// <summary>
        /// Handles [/Indexed base hival lookup] color spaces at depths up to 8 bits, turning each
        /// sample into a palette index resolved by GetPaletteColor. A color space name missing from
        /// colorSpaceDict becomes null through TryGetValue, and the method returns null.
        /// </summary>
        private static ImageSource GetImageIndexed(Dictionary<string, object> colorSpaceDict, PdfObject obj, int width, int height, byte[] data)
        {
            object o = obj.GetValue("/ColorSpace") ?? obj.GetValue("/CS");
            if (o is string)
            {
                if (colorSpaceDict != null)
                    colorSpaceDict.TryGetValue(o as string, out o);
            }
            List<object> list = PdfObject.AsList(o);
            int nrBPC = 8;
            string strBPC = (obj.GetValue("/BitsPerComponent") ?? obj.GetValue("/BPC")) as string;

            if (strBPC != null)
                nrBPC = int.Parse(strBPC);
            if (list != null && list.Count >= 4 && list[0].ToString() == "/Indexed")
            {
                int hival = int.Parse(list[2].ToString());
                byte[] pal;
                PdfObject objPal = list[3] as PdfObject;
                if (objPal != null)
                    pal = objPal.GetStreamData();
                else
                    pal = list[3] as byte[];
                // The base is usually a name. For an [/ICCBased stream] array, the profile's
                // /Alternate name is used, or else /N picks gray, RGB or CMYK by component count.
                // Any other base leaves baseCS null, and GetPaletteColor then yields transparent
                // pixels.
                string baseCS = list[1] as string;

                if (baseCS == null)
                {
                    var baseCPdf = list[1] as PdfObject;
                    if (baseCPdf != null)
                    {
                        var baseCsl = baseCPdf.Content as List<object>;
                        if (baseCsl != null && baseCsl.Count == 2 && baseCsl[0] is string && ((string)baseCsl[0]).Equals("/ICCBased"))
                        {
                            var iccPdf = baseCsl[1] as PdfObject;
                            if (iccPdf != null)
                            {
                                baseCS = iccPdf.GetValue("/Alternate") as string;
                                string nstr = iccPdf.GetValue("/N") as string;
                                if (string.IsNullOrEmpty(baseCS) && !string.IsNullOrEmpty(nstr))
                                {
                                    int c = int.Parse(nstr);
                                    switch (c)
                                    {
                                        case 1:
                                            baseCS = "/DeviceGray";
                                            break;
                                        case 3:
                                            baseCS = "/DeviceRGB";
                                            break;
                                        case 4:
                                            baseCS = "/DeviceCMYK";
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }

                if (!HasPixelData(data.Length, width, height, nrBPC))
                    return null;
                WriteableBitmap bmp = CreateBitmap(width, height);
                int idx = 0;
                for (int h = 0; h < height; h++)
                {
                    // The bit accumulator restarts on every row because rows begin on byte
                    // boundaries.
                    int currentByte = 0;
                    int bitsLeft = 0;
                    for (int w = 0; w < width; w++)
                    {
                        // Samples are read most significant bit first. A byte is appended when
                        // fewer than nrBPC bits remain, the top nrBPC bits are taken, and the XOR
                        // clears them so the accumulator stays small. Example with 4 bits and byte
                        // 0xA3: the first index is 10 and the second is 3.
                        if (bitsLeft < nrBPC)
                        {
                            currentByte = (currentByte << 8) | data[idx++];
                            bitsLeft += 8;
                        }
                        int pixel = (currentByte >> (bitsLeft - nrBPC)) & ((1 << nrBPC) - 1);
                        currentByte = currentByte ^ (pixel << (bitsLeft - nrBPC));
                        bitsLeft -= nrBPC;
                        Color clr = GetPaletteColor(pal, baseCS, pixel);
                        SetPixel(bmp, w, h, clr);
                    }
                }
                return GetImageSource(bmp);
            }
            return null;
        }

        /// <summary>
        /// Uses 1, 3 or 4 palette bytes per entry for gray, RGB or CMYK bases. A negative index, an
        /// index past the palette, a null palette or an unknown base yields default(Color), which
        /// is all zero and therefore transparent black. Example: a 6-byte RGB palette holds entries
        /// 0 and 1, and index 2 would need 9 bytes.
        /// </summary>
        private static Color GetPaletteColor(byte[] pal, string baseCS, int palIndex)
        {
            int components = baseCS == "/DeviceGray" ? 1 : baseCS == "/DeviceRGB" ? 3 : baseCS == "/DeviceCMYK" ? 4 : 0;
            if (components > 0 && (pal == null || palIndex < 0 || ((long)palIndex + 1) * components > pal.Length))
                return new Color();
            switch (baseCS)
            {
                case "/DeviceGray":
                    return Color.FromArgb(255, pal[palIndex], pal[palIndex], pal[palIndex]);
                case "/DeviceRGB":
                    return Color.FromArgb(255, pal[palIndex * 3], pal[palIndex * 3 + 1], pal[palIndex * 3 + 2]);
                case "/DeviceCMYK":
                    return GetCMYK(pal[palIndex * 4], pal[palIndex * 4 + 1], pal[palIndex * 4 + 2], pal[palIndex * 4 + 3]);
                default:
                    return new Color();
            }
        }

        /// <summary>
        /// Packs a color for Pbgra32: alpha in the top byte, then red, green and blue. Each channel
        /// is multiplied by alpha/255 because the format stores premultiplied values. Example:
        /// alpha 128 with red 200 stores red 100.
        /// </summary>
        private static int GetColor(byte a, byte r, byte g, byte b)
        {
            if (a != 255)
            {
                r = (byte)(r * (a / 255.0));
                g = (byte)(g * (a / 255.0));
                b = (byte)(b * (a / 255.0));
            }

            return (a << 24 | r << 16 | g << 8 | b);
        }

        /// <summary>
        /// Shows a /Separation image as gray. Samples under 8 bits are stretched to 0..255, and for
        /// a colorant named /Black the value is inverted so more ink is darker. Example with 2
        /// bits: sample 2 becomes 2*255/3 = 170, or 85 for /Black.
        /// </summary>
        private static ImageSource GetImageSeparation(Dictionary<string, object> colorSpaceDict, PdfObject obj, int width, int height, byte[] data)
        {
            object o = obj.GetValue("/ColorSpace") ?? obj.GetValue("/CS");
            if (o is string)
            {
                if (colorSpaceDict != null)
                    colorSpaceDict.TryGetValue(o as string, out o);
            }
            List<object> list = PdfObject.AsList(o);
            int nrBPC = 8;
            string strBPC = (obj.GetValue("/BitsPerComponent") ?? obj.GetValue("/BPC")) as string;

            if (strBPC != null)
                nrBPC = int.Parse(strBPC);
            if (list != null && list.Count >= 4 && list[0].ToString() == "/Separation")
            {
                bool isBlack = list[1].ToString() == "/Black";

                if (!HasPixelData(data.Length, width, height, nrBPC))
                    return null;
                WriteableBitmap bmp = CreateBitmap(width, height);
                int idx = 0;
                for (int h = 0; h < height; h++)
                {
                    int currentByte = 0;
                    int bitsLeft = 0;
                    for (int w = 0; w < width; w++)
                    {
                        if (bitsLeft < nrBPC)
                        {
                            currentByte = (currentByte << 8) | data[idx++];
                            bitsLeft += 8;
                        }
                        byte paletteIdx = (byte)((currentByte >> (bitsLeft - nrBPC)) & ((1 << nrBPC) - 1));
                        currentByte = currentByte ^ (paletteIdx << (bitsLeft - nrBPC));
                        bitsLeft -= nrBPC;
                        if (nrBPC < 8)
                            paletteIdx = (byte)(paletteIdx * 255 / ((1 << nrBPC) - 1));
                        if (isBlack)
                            paletteIdx = (byte)(0xFF ^ paletteIdx);
                        Color clr = Color.FromArgb(255, paletteIdx, paletteIdx, paletteIdx);
                        SetPixel(bmp, w, h, clr);
                    }
                }
                return GetImageSource(bmp);
            }
            return null;
        }

        /// <summary>
        /// Decodes JPEG 2000 through CSJ2K and uses the result as one byte array per row. Pixels
        /// take three bytes in B, G, R order for 1 or 3 components, and four bytes in A, B, G, R
        /// order otherwise. The declared width and height are used, and every row is length-checked
        /// before any bitmap is made.
        /// </summary>
        private static ImageSource GetImageJPG2000(Dictionary<string, object> colorSpaceDict, PdfObject obj, int width, int height, byte[] data)
        {
            int nc;
            var pixels = CSJ2K.J2kImage.FromBytes(data, out nc);
            int bytesPerPixel = (nc == 1 || nc == 3) ? 3 : 4;
            if (width <= 0 || height <= 0 || pixels == null || pixels.Length < height)
                return null;
            for (int h = 0; h < height; h++)
            {
                if (pixels[h] == null || pixels[h].Length < (long)width * bytesPerPixel)
                    return null;
            }
            var bmp = CreateBitmap(width, height);
            for (int h = 0; h < height; h++)
            {
                for (int w = 0; w < width; w++)
                {
                    byte a, r, g, b;
                    if (nc == 1 || nc == 3)
                    {
                        a = 255;
                        b = pixels[h][w * 3];
                        g = pixels[h][w * 3 + 1];
                        r = pixels[h][w * 3 + 2];
                    }
                    else
                    {
                        a = pixels[h][w * 4];
                        b = pixels[h][w * 4 + 1];
                        g = pixels[h][w * 4 + 2];
                        r = pixels[h][w * 4 + 3];
                    }
                    Color clr = Color.FromArgb(a, r, g, b);
                    SetPixel(bmp, w, h, clr);
                }
            }
            return GetImageSource(bmp);
        }

        /// <summary>
        /// This function is used for decoding /DeviceGray images, also ImageMask images with FlateDecode or CCITTFaxDecode filter
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="data"></param>
        /// <param name="mask">only for creating image mask (used to set transparent color)</param>
        /// <returns></returns>
        private static ImageSource GetImageDeviceGray(PdfObject obj, int width, int height, Stream data, bool mask)
        {
            // Only a color space given directly as the name /DeviceGray is accepted; any other
            // name, or an array, returns null.
            object o = obj.GetValue("/ColorSpace") ?? obj.GetValue("/CS");
            string cs = o as string;

            int nrBPC = 8;
            string strBPC = (obj.GetValue("/BitsPerComponent") ?? obj.GetValue("/BPC")) as string;

            if (strBPC != null)
                nrBPC = int.Parse(strBPC);
            if (cs == "/DeviceGray")
            {
                // data.Length is the whole stream length. For depths up to 8 bits, this check
                // keeps the ReadByte calls below from running past the end, where ReadByte would
                // return -1.
                if (!HasPixelData(data.Length, width, height, nrBPC))
                    return null;
                WriteableBitmap bmp = CreateBitmap(width, height);
                for (int h = 0; h < height; h++)
                {
                    int currentByte = 0;
                    int bitsLeft = 0;
                    for (int w = 0; w < width; w++)
                    {
                        if (bitsLeft < nrBPC)
                        {
                            currentByte = (currentByte << 8) | data.ReadByte();
                            bitsLeft += 8;
                        }
                        byte pixel = (byte)((currentByte >> (bitsLeft - nrBPC)) & ((1 << nrBPC) - 1));
                        currentByte = currentByte ^ (pixel << (bitsLeft - nrBPC));
                        bitsLeft -= nrBPC;
                        // Samples are stretched to 0..255: at 1 bit, 1 becomes 255; at 4 bits, 7
                        // becomes 7*255/15 = 119.
                        if (nrBPC < 8)
                            pixel = (byte)(pixel * 255 / ((1 << nrBPC) - 1));
                        // in /DeviceGray pixel == 0 is black, == 255 is white
                        Color clr = mask ? Color.FromArgb(pixel, 0xFF, 0xFF, 0xFF) : Color.FromArgb(255, pixel, pixel, pixel);
                        // In mask mode the gray level is the alpha of a white pixel, so 0 is fully
                        // transparent and 255 is opaque.
                        SetPixel(bmp, w, h, clr);
                    }
                }
                return GetImageSource(bmp);
            }
            return null;
        }

        /// <summary>
        /// Every decoder draws into a 96 dpi Pbgra32 bitmap, the layout GetColor's packing is built
        /// for.
        /// </summary>
        internal static WriteableBitmap CreateBitmap(int width, int height)
        {
            return new WriteableBitmap(width, height, 96, 96, PixelFormats.Pbgra32, null);
        }

        /// <summary>
        /// True when the data holds at least ceil(width*bitsPerPixel/8) bytes for every row;
        /// trailing bytes are allowed. Example: width 10 at 1 bit needs 2 bytes per row, so 6 bytes
        /// pass for height 3, while 5 bytes fail because 5/3 truncates to 1.
        /// </summary>
        private static bool HasPixelData(long length, int width, int height, int bitsPerPixel)
        {
            if (width <= 0 || height <= 0 || bitsPerPixel <= 0)
                return false;
            long rowBytes = ((long)width * bitsPerPixel + 7) / 8;
            return rowBytes <= length / height;
        }

        internal static void SetPixel(WriteableBitmap bmp, int x, int y, Color color)
        {
            // Writes into the buffer Pixels() returns at row-major index y*PixelWidth + x, so
            // callers must keep x and y inside the bitmap.
            bmp.Pixels()[y * bmp.PixelWidth + x] = GetColor(color.A, color.R, color.G, color.B);
        }

        internal static ImageSource GetImageSource(WriteableBitmap bmp)
        {
            // Every single-bitmap decoder ends here, calling Invalidate after its last SetPixel
            // and returning the same bitmap.
            bmp.Invalidate();
            return bmp;
        }
    }

    /// <summary>
    /// A BitmapSource that stores a large picture as a grid of WriteableBitmap tiles, each shown by
    /// an Image on canvasRoot at its offset. Callers construct it, call StartCompose to build the
    /// tiles, and then draw with SetPixel, which routes each pixel to its tile. RenderControl
    /// exposes the canvas for display.
    /// </summary>
    class ImageComposition : BitmapSource
    {
        /// <summary>
        /// Full tiles are this many pixels per side; only the last column and last row can be
        /// smaller.
        /// </summary>
        public const int TileSize = 2000;
        Canvas canvasRoot;
        /// <summary>
        /// Indexed [tile row][tile column]; null until StartCompose runs.
        /// </summary>
        WriteableBitmap[][] bmps;
        #region Properties

        /// <summary>
        /// width of the image
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// height of the image
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// numer of tiles vertical
        /// </summary>
        public int RowCount { get; private set; }

        /// <summary>
        /// number of tiles horizontal
        /// </summary>
        public int ColCount { get; private set; }

        /// <summary>
        /// this is the FrameworkElement (Canvas at the moment) which can be painted with the tiles
        /// </summary>
        public FrameworkElement RenderControl
        {
            get
            {
                return canvasRoot;
            }
        }
        #endregion

        public Size GetSizeByLocation(int x, int y)
        {
            // The first argument selects the tile row and the second the column, matching the
            // layout of bmps.
            var bitmap = bmps[x][y];
            return new Size(bitmap.PixelWidth, bitmap.PixelHeight);
        }

        public ImageComposition(int width, int height)
        {
            // Only sizes the canvas; no tiles exist until StartCompose.
            canvasRoot = new Canvas();
            canvasRoot.Width = Width = width;
            canvasRoot.Height = Height = height;
        }

        // WPF's bitmap sources are freezables, which copy themselves through this
        protected override Freezable CreateInstanceCore()
        {
            // The copy gets the same size but no tiles, since StartCompose is not called on it.
            return new ImageComposition(Width, Height);
        }

        public void StartCompose()
        {
            // Must run before SetPixel or GetImages. Calling it again adds another full set of
            // Images to the canvas.
            Compose(Width, Height, canvasRoot);
        }

        /// <summary>
        /// get the temporary created tiles
        /// </summary>
        /// <returns></returns>
        public WriteableBitmap[][] GetImages()
        {
            return bmps;
        }

        /// <summary>
        /// arrange the tiles manually
        /// </summary>
        /// <param name="bmps"></param>
        public void ArrangeImageSource(WriteableBitmap[][] bmps)
        {
            // Places the given tiles next to any Images already on the canvas. Each tile's left
            // offset is the sum of the widths before it in its row, and each row's top offset adds
            // the height of that row's first tile.
            int top = 0;
            for (int h = 0; h < bmps.Length; h++)
            {
                int left = 0;
                for (int w = 0; w < bmps[h].Length; w++)
                {
                    Image img = new Image { Source = bmps[h][w] };
                    canvasRoot.Children.Add(img);
                    Canvas.SetLeft(img, left);
                    Canvas.SetTop(img, top);
                    left += bmps[h][w].PixelWidth;
                }
                top += bmps[h][0].PixelHeight;
            }
        }

        private void Compose(int width, int height, Canvas root)
        {
            // rows holds width % TileSize, the width of a partial last column, and cols rounds the
            // column count up. Example: width 4500 gives rows 500 and cols 3, so the tiles are
            // 2000, 2000 and 500 wide; width 4000 gives rows 0 and two full columns.
            int rows = width % TileSize;
            int cols = width / TileSize;
            if (rows > 0)
                cols++;

            ColCount = cols;

            // Heights follow the same rule: height 2500 gives remains 500 and two tile rows.
            int remains = height % TileSize;
            int vertCount = height / TileSize;
            if (remains > 0)
                vertCount++;

            RowCount = vertCount;

            bmps = new WriteableBitmap[vertCount][];
            for (int i = 0; i < vertCount; i++)
            {
                bmps[i] = new WriteableBitmap[cols];
                for (int j = 0; j < cols; j++)
                {
                    // A tile is full size unless it reaches past the right or bottom edge, where
                    // the remainder is used instead.
                    int tw = ((j + 1) * TileSize <= width) ? TileSize : rows;
                    int th = ((i + 1) * TileSize <= height) ? TileSize : remains;
                    WriteableBitmap bmp = new WriteableBitmap(tw, th, 96, 96, PixelFormats.Pbgra32, null);
                    bmps[i][j] = bmp;
                    var image = new Image();
                    image.Source = bmp;
                    image.Width = tw;
                    image.Height = th;
                    root.Children.Add(image);
                    Canvas.SetTop(image, i * TileSize);
                    Canvas.SetLeft(image, j * TileSize);
                }
            }
        }

        /// <summary>
        /// set a specific color to a pixel
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="color"></param>
        public void SetPixel(int x, int y, Color color)
        {
            // x and y come back tile-local, so the shared SetPixel indexes within the tile.
            var bmp = GetBitmapByCood(ref x, ref y);
            PdfImageDecoder.SetPixel(bmp, x, y, color);
        }

        /// <summary>
        /// retrieve the WriteableBitmap for the given coordinate, and 
        /// xx is the new x- Value
        /// yy is the new y - Value
        /// 
        /// both relative to the found tile
        /// </summary>
        /// <param name="pixelX"></param>
        /// <param name="pixelY"></param>
        /// <returns></returns>
        private WriteableBitmap GetBitmapByCood(ref int pixelX, ref int pixelY)
        {
            // Dividing by TileSize finds the tile, and the remainders are written back through ref
            // as tile-local coordinates. Example: (4100, 2050) selects bmps[1][2] and becomes
            // (100, 50).
            int x = pixelX / TileSize;
            int y = pixelY / TileSize;

            pixelX = pixelX % TileSize;
            pixelY = pixelY % TileSize;

            return bmps[y][x];
        }
    }




}
