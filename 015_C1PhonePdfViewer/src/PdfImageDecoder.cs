/*
 * Turns PDF image objects into WriteableBitmap-based ImageSource values, or returns null when
 * decoding fails. GetImage first checks that every /Filter name is one of five supported filters
 * and reads the width and height. For DCTDecode it tries GetImageJpeg and otherwise hands the
 * bytes to Util.CreateImageSource. For other filters it tries a fixed chain of decoders: RGB,
 * CMYK, stencil, monochrome, indexed, separation and gray. Each decoder returns null when the data
 * size or color space does not fit, and the first non-null result wins. Every decoder writes
 * premultiplied pixels through SetPixel into a bitmap from CreateBitmap and finishes with
 * GetImageSource. Exceptions go to the parser's ParsingErrorAction and yield null.
 */
using System.Diagnostics.CodeAnalysis;
using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.Text;
using System.Windows;

namespace C1.Phone.PdfViewer
{
  /// <summary>
  /// PdfImageDecoder for decoding images inside of PDF.
  /// </summary>
  internal static class PdfImageDecoder
  {
    // default unavailable image source.
    static ImageSource _imgNotAvailable;

    /// <summary>
    /// This class decodes image inside of PDF.
    /// </summary>
    /// <param name="colorSpaceDict">Color space information.</param>
    /// <param name="obj">Image object from which to decode image.</param>
    /// <returns>Return a WPF ImageSource object normally. Return null on failure.</returns>
    public static ImageSource GetImage(Dictionary<string, object> colorSpaceDict, PdfObject obj)
    {
      // The decoders below test this byte count against uncompressed sample sizes, such as three
      // bytes per pixel for RGB, to decide whether they apply.
      byte[] data = obj.GetStreamData();

      // This stream is kept at its start for the fallback calls to Util.CreateImageSource.
      // Decoders that read a stream get their own MemoryStream over the same bytes.
      MemoryStream stream = new MemoryStream(data);
      // default source
      try
      {
        bool supported = true;

        // A non-null result here means /Filter is a single name. Otherwise the else branch looks
        // at the raw value, which may be an array.
        string filter = obj.GetString("/Filter");

        if (filter != null)
        {
          supported &= (filter == "/FlateDecode" ||
              filter == "/LZWDecode" ||
              filter == "/CCITTFaxDecode" ||
              filter == "/ASCII85Decode" ||
              filter == "/DCTDecode");
        }
        else
        {
          // The array may be wrapped in a PdfObject, in which case its Content holds the list.
          // Otherwise the raw value is used as is.
          object filterObject = obj.GetValue("/Filter");
          object filterList = null;
          if (filterObject != null && filterObject is PdfObject)
          {
            filterList = (filterObject as PdfObject).Content;
          }
          else
          {
            filterList = obj.GetValue("/Filter");
          }

          // If /Filter is absent or not a list, supported stays true and filter stays null, so the
          // data is treated as having no filter.
          List<object> filterArray = filterList as List<object>;
          if (filterArray != null) //Filter is list of filter names
          {
            foreach (object o in filterArray)
            {
              // Every entry must be supported, and a non-string entry becomes null and fails.
              // filter keeps the last name, so [/ASCII85Decode /DCTDecode] leads to the JPEG path
              // below.
              filter = o as string;
              supported &= (filter == "/FlateDecode" ||
                  filter == "/LZWDecode" ||
                  filter == "/CCITTFaxDecode" ||
                  filter == "/ASCII85Decode" ||
                  filter == "/DCTDecode");
            }
          }
        }

        if (supported)
        {
          // If both keys are missing, int.Parse receives null and throws, and the catch below then
          // reports the error and returns null.
          int width = int.Parse(obj.GetString("/Width") ?? obj.GetString("/W"));
          int height = int.Parse(obj.GetString("/Height") ?? obj.GetString("/H"));
          if (filter == "/DCTDecode")
          {
            ImageSource imgSource = GetImageJpeg(colorSpaceDict, obj, width, height, new MemoryStream(data));
            if (imgSource != null)
              return imgSource;
            // GetImageJpeg only handles Separation /Black images, so any other JPEG is decoded as
            // is from the untouched stream.
            return Util.CreateImageSource(stream);
          }

          // The order matters because each decoder accepts the first layout that fits. Data of
          // exactly width*height*3 bytes is always taken as RGB, whatever the color space says.
          ImageSource src = GetImageRGB(obj, width, height, data);
          if (src == null)
            src = GetImageCMYK(obj, width, height, data);
          // The stencil decoder has no length check and accepts any 1-bit image. For FlateDecode
          // data it therefore catches 1-bit images before the monochrome decoder sees them.
          if (src == null && filter == "/FlateDecode")
            src = GetStencilMaskedPixels(obj, width, height, data);
          if (src == null)
            src = GetImageMonochrome(obj, width, height, data, filter == "/CCITTFaxDecode");
          if (src == null)
            src = GetImageIndexed(colorSpaceDict, obj, width, height, data);
          if (src == null)
            src = GetImageSeparation(colorSpaceDict, obj, width, height, data);
          if (src == null)
            src = GetImageDeviceGray(obj, width, height, new MemoryStream(data), false);

          if (src != null)
            return src;
        }

        // This line is reached when a filter is unsupported or no decoder matched, and the raw
        // bytes are then left to the platform image decoder.
        return Util.CreateImageSource(stream);
      }
      catch (Exception e)
      {
        // Short data makes the decoders index past the array, and bad numbers make Parse throw.
        // Either way the failure is reported here when a handler is set, and the method returns
        // null.
        if (obj != null && obj.Parser != null && obj.Parser.ParsingErrorAction != null)
        {
          obj.Parser.ParsingErrorAction(obj, new ParsingErrorEventArgs(e));
        }
      }

      // null when decoding is failed.
      return null;
    }

    static ImageSource GetImageJpeg(Dictionary<string, object> colorSpaceDict, PdfObject obj, int width, int height, Stream stream)
    {
      // A color space given as a name is replaced by its entry in colorSpaceDict. On a miss,
      // TryGetValue sets csExpanded to null.
      object csExpanded = obj.GetValue("/ColorSpace") ?? obj.GetValue("/CS");

      if (csExpanded is string && colorSpaceDict != null)
      {
        colorSpaceDict.TryGetValue(csExpanded as string, out csExpanded);
      }

      List<object> csParams = PdfObject.AsList(csExpanded);

      int bpc = 8;
      string bpcStr = (obj.GetValue("/BitsPerComponent") ?? obj.GetValue("/BPC")) as string;
      if (bpcStr != null)
        bpc = int.Parse(bpcStr);

      // Only [/Separation /Black ...] arrays with at least four entries are handled. Every other
      // case returns null so the caller decodes the JPEG unchanged.
      if (csParams != null && csParams.Count >= 4
        && csParams[0].ToString() == "/Separation")
      {
        bool isBlack = csParams[1].ToString() == "/Black";
        if (isBlack)
        {
          BitmapSource img = Util.CreateImageSource(stream) as BitmapSource;
          WriteableBitmap bmp = new WriteableBitmap(img);
          int[] bmpPixels = bmp.Pixels();

          for (int i = 0; i < height; i++)
          {
            for (int j = 0; j < width; j++)
            {
              // Each pixel is a packed ARGB int, with alpha in bits 24-31 and red, green and blue
              // in the lower bytes.
              byte a = (byte)((bmpPixels[i * width + j] >> 24));
              byte r = (byte)((bmpPixels[i * width + j] >> 16));
              byte g = (byte)((bmpPixels[i * width + j] >> 8));
              byte b = (byte)(bmpPixels[i * width + j]);

              // XOR with 0xFF inverts each channel while keeping alpha, so 0x20 becomes 0xDF. This
              // makes a high black tint dark.
              r ^= 0xFF;
              g ^= 0xFF;
              b ^= 0xFF;

              Color color = Color.FromArgb(a, r, g, b);
              SetPixel(bmp, j, i, color);
            }
          }

          return GetImageSource(bmp);
        }
      }

      return null;
    }

    /// <summary>
    /// Decodes a mask image as alpha over white through GetImageDeviceGray. The result is non-null
    /// only when the filter is FlateDecode, CCITTFaxDecode or absent, and /ColorSpace is the name
    /// /DeviceGray.
    /// </summary>
    public static ImageSource GetImageMask(PdfObject obj)
    {
      byte[] data = obj.GetStreamData();
      MemoryStream stream = new MemoryStream(data);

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
      catch (Exception e)
      {
        if (obj != null && obj.Parser != null && obj.Parser.ParsingErrorAction != null)
        {
          obj.Parser.ParsingErrorAction(obj, new ParsingErrorEventArgs(e));
        }
      }

      return null;
    }

    /// <summary>
    /// Lazily loads the first embedded resource whose name ends with ImageNotAvailable.png and
    /// caches it in _imgNotAvailable. If no resource matches, the property returns null and
    /// searches again on the next call.
    /// </summary>
    public static ImageSource ImageNotAvailable
    {
      get
      {
        if (_imgNotAvailable == null)
        {
          // load default source of "image not available"
          System.Reflection.Assembly assembly =
            typeof(PdfImageDecoder).Assembly;
          foreach (string resName in
            assembly.GetManifestResourceNames())
          {
            if (resName.EndsWith("ImageNotAvailable.png"))
            {
              Stream strm = assembly.GetManifestResourceStream(resName);
              _imgNotAvailable = Util.CreateImageSource(strm);
              break;
            }
          }
        }
        return _imgNotAvailable;
      }
    }

    // get image from raw decoded RGB data
    static ImageSource GetImageRGB(
        PdfObject obj,
        int width,
        int height,
        byte[] data)
    {
      // Accepts only 8-bit samples, three per pixel, with no row padding. A 10x2 image needs
      // exactly 60 bytes.
      if (data.Length == width * height * 3)
      {
        //Shall we render this image transparent (for images with /Mask specified)
        byte[] rgbMask = null; //{ r0,r1,g0,g1,b0,b1 }
        // A six-number /Mask array is a color-key mask: inclusive [min max] pairs for red, green
        // and blue. byte.Parse throws on values above 255.
        List<object> maskList = obj.GetValue("/Mask") as List<object>;
        if (maskList != null && maskList.Count == 6)
        {
          rgbMask = new byte[6];
          for (int i = 0; i < 6; i++)
          {
            rgbMask[i] = byte.Parse(maskList[i].ToString());
          }
        }

        WriteableBitmap bmp = CreateBitmap(width, height);
        int readed = 0;
        for (int i = 0; i < height; i++)
        {
          for (int j = 0; j < width; j++)
          {
            byte r = data[readed];
            byte g = data[readed + 1];
            byte b = data[readed + 2];
            byte alpha = GetAlpha(r, g, b, rgbMask);
            SetPixel(bmp, j, i, Color.FromArgb(alpha, r, g, b));
            readed += 3;
          }
        }
        return GetImageSource(bmp);
      }
      return null;
    }

    /// <summary>
    /// Returns 0 when every component lies inside its inclusive range, and 255 otherwise or when
    /// there is no mask. With mask [250 255 250 255 250 255], the pixel (252,251,255) becomes
    /// transparent; !(b &gt; max) is the same as b &lt;= max.
    /// </summary>
    static byte GetAlpha(byte r, byte g, byte b, byte[] rgbMask)
    {
      bool isTransparent = rgbMask != null
        && r >= rgbMask[0] && r <= rgbMask[1]
        && g >= rgbMask[2] && g <= rgbMask[3]
        && b >= rgbMask[4] && !(b > rgbMask[5]);
      return (byte)(isTransparent ? 0 : 255);
    }

    // get image from raw decoded CMYK data
    static ImageSource GetImageCMYK(PdfObject obj, int width, int height, byte[] data)
    {
      // Accepts only four bytes per pixel, for example 40 bytes for a 5x2 image.
      if (data.Length == width * height * 4)
      {
        WriteableBitmap bmp = CreateBitmap(width, height);
        int readed = 0;
        for (int i = 0; i < height; i++)
        {
          for (int j = 0; j < width; j++)
          {
            Color color = GetCMYK(data[readed], data[readed + 1],
                data[readed + 2], data[readed + 3]);
            SetPixel(bmp, j, i, color);
            readed += 4;
          }
        }
        return GetImageSource(bmp);
      }
      return null;
    }

    // get color form CMYK
    static Color GetCMYK(byte c, byte m, byte y, byte k)
    {
      double dc = c;
      double dm = m;
      double dy = y;
      double dk = k;

      dc /= 255;
      dm /= 255;
      dy /= 255;
      dk /= 255;

      // Each channel works out to (1-c)(1-k) once inverted at the end. Pure cyan (255,0,0,0) gives
      // (0,255,255), and k=255 gives black whatever c, m and y are.
      double r = dc * (1 - dk) + dk;
      double g = dm * (1 - dk) + dk;
      double b = dy * (1 - dk) + dk;

      // Adding 0.5 before the byte cast rounds instead of truncating. For c=128 and k=0, 0.498*255
      // = 127.0, which becomes 127.
      return Color.FromArgb(255,
          (byte)((1 - r) * 255 + 0.5),
          (byte)((1 - g) * 255 + 0.5),
          (byte)((1 - b) * 255 + 0.5));
    }

    //Stencil masking where only part are masked -> See Image Masking section in pdf documentation
    static ImageSource GetStencilMaskedPixels(PdfObject obj, int width, int height, byte[] data, bool reverse = false)
    {
      // BitsPerComponent must be exactly the string "1". Otherwise the method returns null and the
      // next decoder is tried.
      if (object.Equals((obj.GetValue("/BitsPerComponent") ?? obj.GetValue("/BPC")), "1"))
      {
        uint decode = 0;
        Color onValue = Colors.Black, offValue = Colors.Transparent;

        // For an image mask, a 0 bit paints black and a 1 bit is transparent by default. A /Decode
        // array starting with 1, or reverse, swaps the two; both together still swap only once.
        if (object.Equals((obj.GetValue("/ImageMask") ?? obj.GetValue("/IM")), "true"))
        {
          List<object> decodeList = null;
          object decodeObject = obj.GetValue("/Decode");
          if (decodeObject != null)
          {
            decodeList = PdfObject.AsList(decodeObject);
          }
          if (decodeList != null)
          {
            double decodeValue = 0;
            // A first /Decode entry that is not numeric makes the whole decoder return null.
            if (!double.TryParse(decodeList[0].ToString(), out decodeValue))
            {
              return null;
            }
            decode = (uint)decodeValue;
          }
          if (decode == 1 || reverse)
          {
            Color tmpColor = onValue;
            onValue = offValue;
            offValue = tmpColor;
          }
        }
        else
        {
          object csExpanded = obj.GetValue("/ColorSpace") ?? obj.GetValue("/CS");
          List<object> csParams = PdfObject.AsList(csExpanded);

          // A non-mask 1-bit image with a two-entry RGB palette ([/Indexed /DeviceRGB 1 lookup])
          // takes palette entry 0 for 0 bits and entry 1 for 1 bits. Any other color space keeps
          // black for 0 and transparent for 1.
          if (csParams != null && csParams.Count == 4
              && object.Equals(csParams[0], "/Indexed")
              && object.Equals(csParams[1], "/DeviceRGB")
              && object.Equals(csParams[2], "1"))
          {
            byte[] paletteArray = csParams[3] is PdfObject ? (csParams[3] as PdfObject).GetStreamData() : csParams[3] as byte[];

            onValue = GetColorInColorSpace(true, 0, paletteArray);
            offValue = GetColorInColorSpace(true, 1, paletteArray);
          }
        }

        WriteableBitmap bmp = CreateBitmap(width, height);
        int readed = 0;
        for (int i = 0; i < height; i++)
        {
          // Each row starts on a fresh byte, bits are read most significant first, and the spare
          // bits of the last byte are skipped. A width of 10 uses two bytes per row, the second
          // for two pixels only.
          for (int j = 0; j < width; j += 8)
          {
            byte cur = data[readed++];
            for (int k = 0; k < 8; k++)
            {
              if (j + k < width)
              {
                int val = (cur >> (7 - k)) & 1;
                Color curColor = (val == 0 ? onValue : offValue);
                SetPixel(bmp, j + k, i, curColor);
              }
            }
          }
        }
        return GetImageSource(bmp);
      }
      return null;
    }
    /* Handling all combinations of
     * BinaryBiTonal (2-color bitmap)
     * 
     * ImageMask false + onValue black + offValue white or
     * ImageMask true + onValue black + offValue not set (https://www.adobe.com/devnet/adobepdf/pdfs/PDF32000_2008.pdf Table 93)
     * 
     */
    static ImageSource GetImageMonochrome(PdfObject obj, int width, int height, byte[] data, bool isFax)
    {
      // Rows are padded to whole bytes. Width 10 gives padding 6 and 16 bits per row, so the data
      // must be 2*height bytes long; width 16 needs no padding.
      int paddingBitToByteAlign = (8 - (width % 8)) % 8;
      if (data.Length == (width + paddingBitToByteAlign) * height / 8)
      {
        if (object.Equals((obj.GetValue("/ImageMask") ?? obj.GetValue("/IM")), "true"))
        {
          // Image masks go to the stencil decoder with reverse set. A 0 bit then becomes
          // transparent and a 1 bit black.
          return GetStencilMaskedPixels(obj, width, height, data, true);
        }

        WriteableBitmap bmp = CreateBitmap(width, height);

        // should black colors be inverted? Only fax data sets a bit for black (unless BlackIs1);
        // other samples are DeviceGray values, 0 black, and map as BlackIs1 data does.
        bool invert = !isFax;
        int readed = 0;
        Color onValue = Colors.Black, offValue = Colors.White;
        // /DecodeParms may be a dictionary or an array of them, one per filter. Only the first
        // entry of an array is used.
        Dictionary<string, object> elem = (obj.GetValue("/DecodeParms") ?? obj.GetValue("/DP")) as Dictionary<string, object>;
        if (elem == null)
        {
          List<object> list = (obj.GetValue("/DecodeParms") ?? obj.GetValue("/DP")) as List<object>;
          if (list != null && list.Count > 0)
          {
            elem = list[0] as Dictionary<string, object>;
          }
        }
        object blackIs1;
        if (elem != null && elem.TryGetValue("/BlackIs1", out blackIs1))
        {
          // Convert.ToBoolean accepts true/false strings and throws on anything else, which
          // GetImage catches. This flag only affects the palette and gray paths below.
          invert = Convert.ToBoolean(blackIs1);
        }

        bool isGrayScale = false;
        bool isRGB = false;
        byte[] rgbPalette = null;

        object rgbObj = obj.GetValue("/ColorSpace") ?? obj.GetValue("/CS");
        List<object> csParams = PdfObject.AsList(rgbObj);

        // A two-entry RGB palette and /DeviceGray, given as a name or as a PdfObject, use
        // GetBitColor. Any other color space maps 0 to black and 1 to white and ignores invert.
        if (csParams != null && csParams.Count == 4
            && object.Equals(csParams[0], "/Indexed")
            && object.Equals(csParams[1], "/DeviceRGB")
            && object.Equals(csParams[2], "1"))
        {
          isRGB = true;
          rgbPalette = csParams[3] is PdfObject ? (csParams[3] as PdfObject).GetStreamData() : csParams[3] as byte[];
        }
        else if (rgbObj != null && rgbObj is string)
        {
          if ((rgbObj as string) == "/DeviceGray")
          {
            isGrayScale = true;
          }
        }
        else if (rgbObj != null && rgbObj is PdfObject)
        {
          if (object.Equals((rgbObj as PdfObject).Content, "/DeviceGray"))
          {
            isGrayScale = true;
          }
        }

        for (int i = 0; i < height; i++)
        {
          for (int j = 0; j < width; j += 8)
          {
            byte cur = data[readed++];
            for (int k = 0; k < 8; k++)
            {
              if (j + k < width)
              {
                int val = (cur >> (7 - k)) & 1;
                Color curColor;
                if (isRGB || isGrayScale)
                {
                  curColor = GetBitColor(val, invert, isRGB, rgbPalette);
                }
                else
                {
                  curColor = (val == 0 ? onValue : offValue);
                }
                SetPixel(bmp, j + k, i, curColor);
              }
            }
          }
        }
        return GetImageSource(bmp);
      }
      return null;
    }

    /// <summary>
    /// When blackIs1 is true, the bit selects palette entry or gray level 0 or 1 directly. When
    /// false, the bit is flipped first, so val 0 gives component 1, which is white in gray.
    /// </summary>
    static Color GetBitColor(int val, bool blackIs1, bool isRGB, byte[] rgbParams = null)
    {
      if (blackIs1)
      {
        if (val == 1) // black
        {
          return GetColorInColorSpace(isRGB, 1, rgbParams);
        }
        else
        {
          return GetColorInColorSpace(isRGB, 0, rgbParams);
        }
      }
      else
      {
        if (val == 0) // black
        {
          return GetColorInColorSpace(isRGB, 1, rgbParams);
        }
        else
        {
          return GetColorInColorSpace(isRGB, 0, rgbParams);
        }
      }
    }

    /// <summary>
    /// The RGB case reads three palette bytes starting at 3*component, so component 1 uses bytes 3
    /// to 5. The gray case gives 0 for component 0 and 255 for component 1.
    /// </summary>
    static Color GetColorInColorSpace(bool isRGB, int component, byte[] rgbParams = null)
    {
      if (isRGB)
      {
        return Color.FromArgb(255, rgbParams[3 * component], rgbParams[3 * component + 1], rgbParams[3 * component + 2]);
      }
      else
      {
        return Color.FromArgb(255, (byte)(component * 255), (byte)(component * 255), (byte)(component * 255));
      }
    }

    /// <summary>
    /// Decodes [/Indexed base hival lookup] images, where each sample is an index into the lookup
    /// table. A color space given as a name is first resolved through colorSpaceDict.
    /// </summary>
    static ImageSource GetImageIndexed(
        Dictionary<string, object> colorSpaceDict,
        PdfObject obj,
        int width,
        int height,
        byte[] data)
    {
      object csExpanded = obj.GetValue("/ColorSpace") ?? obj.GetValue("/CS");

      if (csExpanded is string && colorSpaceDict != null)
      {
        colorSpaceDict.TryGetValue(csExpanded as string, out csExpanded);
      }

      List<object> csParams = PdfObject.AsList(csExpanded);

      int bpc = 8;
      string bpcStr = (obj.GetValue("/BitsPerComponent") ?? obj.GetValue("/BPC")) as string;
      if (bpcStr != null)
        bpc = int.Parse(bpcStr);

      if (csParams != null && csParams.Count >= 4
        && csParams[0].ToString() == "/Indexed")
      {
        int hival = int.Parse(csParams[2].ToString());

        // color palette
        byte[] palette;
        // The lookup table can be a stream object or bytes held directly in the array.
        PdfObject paletteObj = csParams[3] as PdfObject;
        if (paletteObj != null)
        {
          palette = paletteObj.GetStreamData();
        }
        else
        {
          palette = csParams[3] as byte[];
        }

        string baseCS = csParams[1] as string;
        if (baseCS == null)
        {
          // An ICCBased base is reduced to its /Alternate name, or failing that to a device space
          // chosen from /N: 1, 3 or 4 components. Any other base makes GetPaletteColor return a
          // default, fully transparent color.
          PdfObject baseObj = csParams[1] as PdfObject;
          if (baseObj != null)
          {
            List<object> arr = baseObj.Content as List<object>;
            if (arr != null && arr.Count == 2
                && arr[0] is string && (arr[0] as string).Equals("/ICCBased"))
            {
              PdfObject iccProfile = arr[1] as PdfObject;
              if (iccProfile != null)
              {
                baseCS = iccProfile.GetValue("/Alternate") as string;
                string n = iccProfile.GetValue("/N") as string;
                if (string.IsNullOrEmpty(baseCS) && !string.IsNullOrEmpty(n))
                {
                  int numColor = int.Parse(n);
                  switch (numColor)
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

        WriteableBitmap bmp = CreateBitmap(width, height);

        int readed = 0;
        for (int i = 0; i < height; i++)
        {
          // The shifter holds bits not yet used and resets on each row because rows are
          // byte-aligned. With bpc 4 and byte 0xAB, the first pixel is 0xA, the XOR leaves 0x0B
          // with 4 bits, and the second pixel is 0xB without a new read.
          int shifter = 0;
          int shifterBits = 0;

          for (int j = 0; j < width; j++)
          {
            if (shifterBits < bpc)
            {
              shifter <<= 8;
              shifter |= data[readed++];
              shifterBits += 8;
            }
            int pixel = shifter >> (shifterBits - bpc);
            shifter ^= (pixel << (shifterBits - bpc));
            shifterBits -= bpc;

            // get color from palette
            int palIndex = pixel;
            Color color = GetPaletteColor(palette, baseCS, palIndex);
            SetPixel(bmp, j, i, color);
          }
        }
        return GetImageSource(bmp);
      }
      return null;
    }

    // get color from palette using base color space name and index
    static Color GetPaletteColor(byte[] pal, string baseCS, int palIndex)
    {
      // The index is scaled by the number of components in the base space. RGB index 2 reads bytes
      // 6, 7 and 8, and CMYK index 2 reads bytes 8 to 11.
      switch (baseCS)
      {
      case "/DeviceGray":
        return Color.FromArgb(255, pal[palIndex], pal[palIndex], pal[palIndex]);

      case "/DeviceRGB":
        return Color.FromArgb(255, pal[palIndex * 3], pal[palIndex * 3 + 1], pal[palIndex * 3 + 2]);

      case "/DeviceCMYK":
        return GetCMYK(pal[palIndex * 4], pal[palIndex * 4 + 1],
            pal[palIndex * 4 + 2], pal[palIndex * 4 + 3]);
      }
      return new Color();
    }

    /// <summary>
    /// Packs a color as ARGB in an int and premultiplies it for the Pbgra32 bitmap. With a=128 and
    /// r=200, red becomes 200*0.502 = 100.
    /// </summary>
    static int GetColor(byte a, byte r, byte g, byte b)
    {
      // don't premultiplied for fully opaque color
      if (a != 255)
      {
        r = (byte)(r * (a / 255.0));
        g = (byte)(g * (a / 255.0));
        b = (byte)(b * (a / 255.0));
      }

      return (a << 24) | (r << 16) | (g << 8) | (b);
    }

    /// <summary>
    /// Decodes [/Separation name ...] images as gray tint values. Samples are unpacked the same way
    /// as in GetImageIndexed.
    /// </summary>
    static ImageSource GetImageSeparation(
        Dictionary<string, object> colorSpaceDict,
        PdfObject obj,
        int width,
        int height,
        byte[] data)
    {
      object csExpanded = obj.GetValue("/ColorSpace") ?? obj.GetValue("/CS");

      if (csExpanded is string && colorSpaceDict != null)
      {
        colorSpaceDict.TryGetValue(csExpanded as string, out csExpanded);
      }

      List<object> csParams = PdfObject.AsList(csExpanded);

      int bpc = 8;
      string bpcStr = (obj.GetValue("/BitsPerComponent") ?? obj.GetValue("/BPC")) as string;
      if (bpcStr != null)
        bpc = int.Parse(bpcStr);

      if (csParams != null && csParams.Count >= 4
        && csParams[0].ToString() == "/Separation")
      {
        bool isBlack = (csParams[1].ToString() == "/Black");

        WriteableBitmap bmp = CreateBitmap(width, height);

        int readed = 0;
        for (int i = 0; i < height; i++)
        {
          int shifter = 0;
          int shifterBits = 0;

          for (int j = 0; j < width; j++)
          {
            if (shifterBits < bpc)
            {
              shifter <<= 8;
              shifter |= data[readed++];
              shifterBits += 8;
            }
            byte pixel = (byte)(shifter >> (shifterBits - bpc));
            shifter ^= (pixel << (shifterBits - bpc));
            shifterBits -= bpc;
            // Samples narrower than 8 bits are stretched to the range 0-255. With bpc 4, the
            // sample 10 becomes 10*255/15 = 170, and with bpc 1 the sample 1 becomes 255.
            if (bpc < 8)
              pixel = (byte)(pixel * 255 / ((1 << bpc) - 1));

            // Only the /Black colorant is inverted, so a full tint of 255 becomes black while
            // other colorants keep the raw value as gray.
            if (isBlack)
            {
              pixel = (byte)(0xFF ^ pixel);
            }
            Color color = Color.FromArgb(255, pixel, pixel, pixel);
            SetPixel(bmp, j, i, color);
          }
        }
        return GetImageSource(bmp);
      }
      return null;
    }

    static ImageSource GetImageDeviceGray(
        PdfObject obj,
        int width,
        int height,
        Stream data,
        bool mask)
    {
      // Only the plain name /DeviceGray matches here; an array or object color space makes cs null
      // and the method return null.
      string cs = (obj.GetValue("/ColorSpace") ?? obj.GetValue("/CS")) as string;

      int bpc = 8;
      string bpcStr = (obj.GetValue("/BitsPerComponent") ?? obj.GetValue("/BPC")) as string;
      if (bpcStr != null)
        bpc = int.Parse(bpcStr);

      if (cs == "/DeviceGray")
      {
        WriteableBitmap bmp = CreateBitmap(width, height);
        for (int i = 0; i < height; i++)
        {
          int shifter = 0;
          int shifterBits = 0;
          for (int j = 0; j < width; j++)
          {
            if (shifterBits < bpc)
            {
              shifter <<= 8;
              // Bytes come one at a time from the stream, so rows follow each other without
              // resetting the stream position.
              shifter |= data.ReadByte();
              shifterBits += 8;
            }
            byte pixel = (byte)(shifter >> (shifterBits - bpc));
            shifter ^= (pixel << (shifterBits - bpc));
            shifterBits -= bpc;
            if (bpc < 8)
              pixel = (byte)(pixel * 255 / ((1 << bpc) - 1));

            // In mask mode the gray level becomes alpha over white, so 0 is fully transparent and
            // 255 is opaque white. Otherwise the level becomes an opaque gray.
            Color color = mask ? Color.FromArgb(pixel, 255, 255, 255) : Color.FromArgb(255, pixel, pixel, pixel);
            SetPixel(bmp, j, i, color);
          }
        }
        return GetImageSource(bmp);
      }
      return null;
    }

    static WriteableBitmap CreateBitmap(int width, int height)
    {
      // Pbgra32 stores premultiplied alpha, which is why GetColor scales the channels before they
      // are stored.
      return new WriteableBitmap(width, height, 96, 96, PixelFormats.Pbgra32, null);
    }

    static void SetPixel(
        WriteableBitmap bmp, int x, int y, Color color)
    {
      // Pixels are stored row-major, so (x, y) is at x + y*PixelWidth.
      bmp.Pixels()[x + y * bmp.PixelWidth] = GetColor(
          color.A, color.R, color.G, color.B);
    }

    // convert writable bitmap to image source
    static ImageSource GetImageSource(
        WriteableBitmap bmp)
    {
      // Invalidate runs after all pixel writes so that the direct writes to the pixel array show
      // when the bitmap is drawn.
      bmp.Invalidate();
      return bmp;
    }
  }
}
