/*
 * Holds the settings for one gauge picture (size, rotation or flip, hue, saturation, lightness,
 * opacity and a source Image), reads and writes them as XML attributes, and builds an adjusted
 * copy for drawing only when it is asked for. Setters check or clamp their input, and on a real
 * change they either notify the owning IGaugeElement or mark the cached picture stale.
 * GetRenderedImage rebuilds that cache on demand through RenderImage. RenderImage rotates or flips
 * a clone and, for bitmaps, rewrites its pixels with ApplyOpacity or ApplyHslAdjustment.
 * ClearRenderedImage is where the cache is dropped, and it disposes the cache only when this
 * object created it.
 */
namespace C1.Shared.Design.C1Gauge
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;
    using System.Windows.Forms.VisualStyles;
    using System.Xml;

    public class GaugeImage
    {
        /// <summary>
        /// Fractions used by ApplyHslAdjustment, which handles hue as a fraction of a full turn, so
        /// 1/3 and 2/3 stand for 120 and 240 degrees.
        /// </summary>
        private const float OneThird = 1f / 3f; // 1/3
        private const float OneSixth = 1f / 6f; // 1/6
        private const float OneOver360 = 1f / 360f; // 1/360
        private const float OneOver510 = 1f / 510f; // 1/510
        private const float TwoThirds = 2f / 3f; // 2/3
        /// <summary>
        /// A NaN width or height means no explicit size, and TryGetSize then uses the rendered
        /// picture's pixel size instead.
        /// </summary>
        private double width = double.NaN;
        private double height = double.NaN;
        private double opacity = 1;
        private string commonImageName = string.Empty;
        /// <summary>
        /// SetHue keeps hue in (-180, 180] degrees, and saturation and lightness are percentages
        /// clamped to [-100, 100].
        /// </summary>
        private double hue;
        private double saturation;
        private double lightness; // 饱和度与暗度
        private C1GaugeRotateFlipType rotateFlipType;
        /// <summary>
        /// keepAspectRatio and keepSize are not read by the rendering in this class; changing them
        /// only invalidates the cache, and they are saved to XML.
        /// </summary>
        private bool keepAspectRatio = true;
        private Image sourceImage;
        /// <summary>
        /// The cached result of RenderImage; it can be the source Image itself (a non-bitmap with
        /// no rotation), which is why ownsRenderedImage is tracked separately.
        /// </summary>
        private Image renderedImage;
        /// <summary>
        /// True only when renderedImage was created here, so ClearRenderedImage must dispose it.
        /// </summary>
        private bool ownsRenderedImage;
        private bool keepSize;
        private IGaugeElement host;
        /// <summary>
        /// Set when the cache is stale; GetRenderedImage checks it and rebuilds before returning.
        /// </summary>
        private bool needsRender;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public GaugeImage()
        {
        }

        /// <summary>
        /// With a null host, as the parameterless constructor leaves it, no change notifications
        /// are sent and InvalidateRendering does nothing.
        /// </summary>
        internal GaugeImage(IGaugeElement host)
        {
            this.host = host;
        }

        /// <summary>
        /// ClearRenderedImage also resets needsRender, so GetRenderedImage returns null until a
        /// setter or a new source image marks the cache stale again.
        /// </summary>
        internal void ResetRendering()
        {
            this.ClearRenderedImage();
        }

        internal void LoadFromXml(XmlNode node)
        {
            // Each attribute falls back to the same default that SaveToXml passes, so an element
            // with no attributes yields the values of a fresh instance.
            string rotateFlipText;
            this.SetCommonImageName(XmlAttributeHelper.ReadStringAttribute(node, "commonImageName", string.Empty));
            this.SetWidth(XmlAttributeHelper.ReadDoubleAttribute(node, "width", double.NaN));
            this.SetHeight(XmlAttributeHelper.ReadDoubleAttribute(node, "height", double.NaN));
            this.SetKeepAspectRatio(XmlAttributeHelper.ReadBoolAttribute(node, "keepAspectRatio", true));
            SetKeepSize(XmlAttributeHelper.ReadBoolAttribute(node, "keepSize", false));

            if ((rotateFlipText = XmlAttributeHelper.ReadStringAttribute(node, "rotateFlipType", string.Empty)).Length > 0)
            {
                // Enum.Parse throws ArgumentException when the text names no C1GaugeRotateFlipType
                // member.
                this.SetRotateFlipType((C1GaugeRotateFlipType) Enum.Parse(typeof(C1GaugeRotateFlipType), rotateFlipText));
            }
            else
            {
                this.SetRotateFlipType(C1GaugeRotateFlipType.RotateNoneFlipNone);
            }

            this.SetHue(XmlAttributeHelper.ReadDoubleAttribute(node, "hue", 0.0));
            SetSaturation(XmlAttributeHelper.ReadDoubleAttribute(node, "saturation", 0.0));
            this.SetLightness(XmlAttributeHelper.ReadDoubleAttribute(node, "lightness", 0.0));
            this.SetOpacity(XmlAttributeHelper.ReadDoubleAttribute(node, "opacity", 1.0));
            // When the image differs from the current one, SetSourceImage clears the cache and
            // sets needsRender for a non-null picture, so the values read above take effect on the
            // next GetRenderedImage.
            SetSourceImage(XmlAttributeHelper.ReadImageAttribute(node, "image"));
        }

        internal void SaveToXml(XmlWriter writer, string elementName)
        {
            writer.WriteStartElement(elementName);
            XmlAttributeHelper.WriteStringAttribute(writer, "commonImageName", this.GetCommonImageName(), string.Empty);
            XmlAttributeHelper.WriteDoubleAttribute(writer, "width", this.GetWidth(), double.NaN);
            XmlAttributeHelper.WriteDoubleAttribute(writer, "height", this.GetHeight(), double.NaN);
            XmlAttributeHelper.WriteBoolAttribute(writer, "keepAspectRatio", this.GetKeepAspectRatio(), true);
            XmlAttributeHelper.WriteBoolAttribute(writer, "keepSize", this.GetKeepSize(), false);

            // Rotation is written directly and left out when it is the default, which matches the
            // fallback used in LoadFromXml.
            if (GetRotateFlipType() != C1GaugeRotateFlipType.RotateNoneFlipNone)
            {
                writer.WriteAttributeString("rotateFlipType", GetRotateFlipType().ToString());
            }

            XmlAttributeHelper.WriteDoubleAttribute(writer, "hue", this.GetHue(), 0.0);
            XmlAttributeHelper.WriteDoubleAttribute(writer, "saturation", this.GetSaturation(), 0.0);
            XmlAttributeHelper.WriteDoubleAttribute(writer, "lightness", this.GetLightness(), 0.0);
            XmlAttributeHelper.WriteDoubleAttribute(writer, "opacity", this.GetOpacity(), 1.0);
            XmlAttributeHelper.WriteImageAttribute(writer, "image", this.GetSourceImage());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Fields are assigned directly, bypassing the setters, so the host is not notified; the
        /// source Image object is shared by reference, and AssignSourceImage drops this instance's
        /// cache.
        /// </summary>
        internal void CopyFrom(GaugeImage source)
        {
            this.commonImageName = source.commonImageName;
            this.width = source.width;
            this.height = source.height;
            this.keepAspectRatio = source.keepAspectRatio;
            this.keepSize = source.keepSize;
            this.rotateFlipType = source.rotateFlipType;
            this.hue = source.hue;
            this.saturation = source.saturation;
            this.lightness = source.lightness;
            this.opacity = source.opacity;
            this.AssignSourceImage(source.sourceImage);
        }

        [SpecialName]
        public string GetCommonImageName()
        {
            return this.commonImageName;
        }

        [SpecialName]
        public void SetCommonImageName(string value)
        {
            // Null becomes empty, so comparisons and serialization never see null.
            if (value == null)
            {
                value = string.Empty;
            }

            // The name does not affect the rendered pixels here, so a change only notifies the
            // host and does not invalidate the cache.
            if (this.commonImageName != value)
            {
                this.commonImageName = value;
                this.NotifyChanged();
            }
        }

        [SpecialName]
        public double GetWidth()
        {
            return this.width;
        }

        [SpecialName]
        public void SetWidth(double value)
        {
            // NaN resets to automatic size, and negative values are ignored rather than clamped.
            if ((this.width != value) && (double.IsNaN(value) || (value >= 0.0)))
            {
                this.width = value;
                this.InvalidateRendering();
            }
        }

        [SpecialName]
        public double GetHeight()
        {
            return this.height;
        }

        [SpecialName]
        public void SetHeight(double value)
        {
            if ((this.height != value) && (double.IsNaN(value) || (value >= 0.0)))
            {
                this.height = value;
                this.InvalidateRendering();
            }
        }

        [SpecialName]
        public Image GetSourceImage()
        {
            return this.sourceImage;
        }

        [SpecialName]
        public void SetSourceImage(Image value)
        {
            if (this.sourceImage != value)
            {
                this.AssignSourceImage(value);
                this.NotifyChanged();
            }
        }

        /// <summary>
        /// Clearing first disposes an owned cache built from the old picture; needsRender is set
        /// only for a non-null picture, so a null source gives a null rendered image.
        /// </summary>
        private void AssignSourceImage(Image image)
        {
            this.ClearRenderedImage();
            this.sourceImage = image;
            this.needsRender = image != null;
        }

        [SpecialName]
        public bool GetKeepAspectRatio()
        {
            return this.keepAspectRatio;
        }

        [SpecialName]
        public void SetKeepAspectRatio(bool value)
        {
            if (this.keepAspectRatio != value)
            {
                this.keepAspectRatio = value;
                this.InvalidateRendering();
            }
        }

        [SpecialName]
        public bool GetKeepSize()
        {
            return this.keepSize;
        }

        [SpecialName]
        public void SetKeepSize(bool value)
        {
            if (this.keepSize != value)
            {
                this.keepSize = value;
                this.InvalidateRendering();
            }
        }

        [SpecialName]
        public C1GaugeRotateFlipType GetRotateFlipType()
        {
            return this.rotateFlipType;
        }

        [SpecialName]
        public void SetRotateFlipType(C1GaugeRotateFlipType value)
        {
            if (this.rotateFlipType != value)
            {
                this.rotateFlipType = value;
                this.InvalidateRendering();
            }
        }

        [SpecialName]
        public double GetHue()
        {
            return this.hue;
        }

        [SpecialName]
        public void SetHue(double value)
        {
            // NaN is ignored. C# % keeps the sign of the dividend, so 540 becomes 180, 190 becomes
            // -170, and -540 becomes -180 and then 180; the stored hue always lies in (-180, 180].
            if (!double.IsNaN(value))
            {
                value %= 360;
                if (value > 180)
                {
                    value -= 360;
                }
                else if (value <= -180)
                {
                    value += 360;
                }

                if (this.hue != value)
                {
                    this.hue = value;
                    this.InvalidateRendering();
                }
            }
        }

        [SpecialName]
        public double GetSaturation()
        {
            return this.saturation;
        }

        [SpecialName]
        public void SetSaturation(double value)
        {
            // Out-of-range values are clamped, for example 150 becomes 100; NaN passes the
            // comparisons unchanged and is then rejected by the NaN check.
            if (value < -100)
            {
                value = -100;
            }

            if (value > 100)
            {
                value = 100;
            }

            if ((this.saturation != value) && !double.IsNaN(value))
            {
                this.saturation = value;
                this.InvalidateRendering();
            }
        }

        [SpecialName]
        public double GetLightness()
        {
            return this.lightness;
        }

        [SpecialName]
        public void SetLightness(double value)
        {
            // Same clamping as saturation: values go to [-100, 100], and NaN is rejected.
            if (value < -100)
            {
                value = -100;
            }

            if (value > 100)
            {
                value = 100;
            }

            if ((this.lightness != value) && !double.IsNaN(value))
            {
                this.lightness = value;
                this.InvalidateRendering();
            }
        }

        [SpecialName]
        public double GetOpacity()
        {
            return this.opacity;
        }

        [SpecialName]
        public void SetOpacity(double value)
        {
            // Unlike saturation and lightness, values outside 0 to 1 are ignored, not clamped.
            if ((this.opacity != value) && ((value >= 0.0) && (value <= 1.0)))
            {
                this.opacity = value;
                this.InvalidateRendering();
            }
        }

        [SpecialName]
        internal Image GetRenderedImage()
        {
            // The picture is rendered only when first asked for after a change, so several setter
            // calls in a row cost one rebuild.
            if (this.needsRender)
            {
                this.RenderImage();
            }

            return this.renderedImage;
        }

        [SpecialName]
        internal IGaugeElement GetHost()
        {
            return this.host;
        }

        private void NotifyChanged()
        {
            if (this.host != null)
            {
                this.host.NotifyChanged(true);
            }
        }

        /// <summary>
        /// The cache is marked stale only when there is both a host and a source picture; without a
        /// host, the setters just store their values.
        /// </summary>
        private void InvalidateRendering()
        {
            if ((this.host != null) && (this.sourceImage != null))
            {
                this.needsRender = true;
                this.host.NotifyChanged(true);
            }
        }

        /// <summary>
        /// The scale applies only to explicit sizes. For example, width 50 at scale 2 gives
        /// 100, while a NaN width gives the rendered picture's pixel width unscaled. Returns false
        /// with zero sizes when there is no picture.
        /// </summary>
        internal bool TryGetSize(double scale, out double width, out double height)
        {
            Image image = this.GetRenderedImage();
            if (image == null)
            {
                width = 0.0;
                height = 0.0;
                return false;
            }
            width = double.IsNaN(this.GetWidth()) ? image.Width : (this.GetWidth() * scale);
            height = double.IsNaN(this.GetHeight()) ? image.Height : (this.GetHeight() * scale);
            return true;
        }

        private void ClearRenderedImage()
        {
            // If the cache is the source itself, ownsRenderedImage is false and only the reference
            // is dropped, which leaves the caller's Image undisposed.
            if (this.renderedImage != null)
            {
                if (this.ownsRenderedImage)
                {
                    this.renderedImage.Dispose();
                    ownsRenderedImage = false;
                }

                this.renderedImage = null;
            }

            this.needsRender = false;
        }

        private void RenderImage()
        {
            this.ClearRenderedImage();
            // Starts from the source itself; the non-bitmap branch with no rotation returns this
            // unchanged and leaves ownership false.
            this.renderedImage = this.sourceImage;
            RotateFlipType flipType = RotateFlipType.RotateNoneFlipNone;
            // A vertical flip equals a 180-degree turn plus a horizontal flip, so each FlipY case
            // maps to the GDI+ value turned a further 180 degrees with FlipX, and FlipXY equals a
            // 180-degree turn with no flip; for example Rotate90FlipY becomes Rotate270FlipX, and
            // Rotate180FlipXY becomes no transform.
            switch (this.GetRotateFlipType())
            {
                case C1GaugeRotateFlipType.RotateNoneFlipNone:
                    flipType = RotateFlipType.RotateNoneFlipNone;
                    break;
                case C1GaugeRotateFlipType.Rotate90FlipNone:
                    flipType = RotateFlipType.Rotate90FlipNone;
                    break;
                case C1GaugeRotateFlipType.Rotate180FlipNone:
                    flipType = RotateFlipType.Rotate180FlipNone;
                    break;
                case C1GaugeRotateFlipType.Rotate270FlipNone:
                    flipType = RotateFlipType.Rotate270FlipNone;
                    break;
                case C1GaugeRotateFlipType.RotateNoneFlipX:
                    flipType = RotateFlipType.RotateNoneFlipX;
                    break;
                case C1GaugeRotateFlipType.Rotate90FlipX:
                    flipType = RotateFlipType.Rotate90FlipX;
                    break;
                case C1GaugeRotateFlipType.Rotate180FlipX:
                    flipType = RotateFlipType.Rotate180FlipX;
                    break;
                case C1GaugeRotateFlipType.Rotate270FlipX:
                    flipType = RotateFlipType.Rotate270FlipX;
                    break;
                case C1GaugeRotateFlipType.RotateNoneFlipY:
                    flipType = RotateFlipType.Rotate180FlipX;
                    break;
                case C1GaugeRotateFlipType.Rotate90FlipY:
                    flipType = RotateFlipType.Rotate270FlipX;
                    break;
                case C1GaugeRotateFlipType.Rotate180FlipY:
                    flipType = RotateFlipType.RotateNoneFlipX;
                    break;
                case C1GaugeRotateFlipType.Rotate270FlipY:
                    flipType = RotateFlipType.Rotate90FlipX;
                    break;
                case C1GaugeRotateFlipType.RotateNoneFlipXY:
                    flipType = RotateFlipType.Rotate180FlipNone;
                    break;
                case C1GaugeRotateFlipType.Rotate90FlipXY:
                    flipType = RotateFlipType.Rotate270FlipNone;
                    break;
                case C1GaugeRotateFlipType.Rotate180FlipXY:
                    flipType = RotateFlipType.RotateNoneFlipNone;
                    break;
                case C1GaugeRotateFlipType.Rotate270FlipXY:
                    flipType = RotateFlipType.Rotate90FlipNone;
                    break;
            }

            // Pictures that are not a Bitmap, such as metafiles, only get rotation or flip; hue,
            // saturation, lightness and opacity are not applied to them.
            if (!(this.sourceImage is Bitmap))
            {
                if (flipType != RotateFlipType.RotateNoneFlipNone)
                {
                    // The clone is rotated so the source stays unchanged; if RotateFlip throws,
                    // the unrotated clone is kept, and it is still owned and later disposed.
                    this.renderedImage = (Image) this.sourceImage.Clone();
                    try
                    {
                        this.renderedImage.RotateFlip(flipType);
                    }
                    catch
                    {
                    }

                    ownsRenderedImage = true;
                }

                return;
            }
            double hueShift = this.GetHue();
            double saturationShift = this.GetSaturation();
            double lightnessShift = this.GetLightness();
            bool noColorChange = (((hueShift == 0.0) &&
                        (saturationShift == 0.0)) &&
                       (lightnessShift == 0.0));
            double alphaFactor = this.GetOpacity();
            if (noColorChange && (alphaFactor == 1.0))
            {
                // Even with no adjustment, the bitmap is cloned into premultiplied 32bpp ARGB, so
                // the cache never aliases the source and can be rotated in place.
                this.renderedImage = ((Bitmap) this.sourceImage).Clone(
                    new Rectangle(0, 0, this.sourceImage.Width, this.sourceImage.Height),
                    PixelFormat.Format32bppPArgb);
                if (flipType != RotateFlipType.RotateNoneFlipNone)
                {
                    this.renderedImage.RotateFlip(flipType);
                }
            }
            else
            {
                // The pixel passes work on non-premultiplied 32bpp ARGB, so they see straight
                // color values with four bytes per pixel; the flip is applied before them.
                Bitmap working = ((Bitmap) this.sourceImage).Clone(
                    new Rectangle(0, 0, this.sourceImage.Width, this.sourceImage.Height),
                    PixelFormat.Format32bppArgb);
                if (flipType != RotateFlipType.RotateNoneFlipNone)
                {
                    working.RotateFlip(flipType);
                }

                // Opacity alone takes the byte-only pass, and any color shift takes the HSL pass,
                // which also applies opacity.
                if (noColorChange)
                {
                    ApplyOpacity(working, (float) alphaFactor);
                }
                else
                {
                    // Percentages become fractions, for example a saturation of -40 becomes -0.4.
                    ApplyHslAdjustment(working, (float) hueShift, (float) (saturationShift*0.01), (float) (lightnessShift*0.01), (float) alphaFactor);
                }

                // Only the premultiplied clone is kept, so the working copy is disposed once it
                // has been converted.
                this.renderedImage = working.Clone(new Rectangle(0, 0, working.Width, working.Height),
                                    PixelFormat.Format32bppPArgb);
                working.Dispose();
            }

            ownsRenderedImage = true;
        }

        /// <summary>
        /// Scales each pixel's alpha by opacity, which must be 0 to 1. This relies on 4 bytes per pixel
        /// with alpha at offset 3, which holds for the 32bpp ARGB bitmap passed in.
        /// </summary>
        private static void ApplyOpacity(Bitmap bitmap, float opacity)
        {
            int bitmapWidth = bitmap.Width;
            int bitmapHeight = bitmap.Height;
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmapWidth, bitmapHeight), ImageLockMode.ReadWrite,
                                         bitmap.PixelFormat);
            int stride = data.Stride;
            IntPtr scan0 = data.Scan0;
            int length = stride*bitmapHeight;
            byte[] bytes = new byte[length];
            // The whole buffer, row padding included (stride times height), is copied out, edited,
            // and copied back before UnlockBits commits it.
            Marshal.Copy(scan0, bytes, 0, length);
            for (int y = 0; y < bitmapHeight; y++)
            {
                int alphaIndex;
                for (int x = 0; x < bitmapWidth; x++)
                {
                    alphaIndex = ((y*stride) + (x << 2)) + 3; // get alpha index
                    // Rounds half up; with opacity 0.5, alpha 255 gives 127.5 + 0.5 = 128, and
                    // alpha 200 gives 100.5, which truncates to 100.
                    bytes[alphaIndex] = (byte) ((opacity*bytes[alphaIndex]) + 0.5f);
                }
            }

            Marshal.Copy(bytes, 0, scan0, length);
            bitmap.UnlockBits(data);
        }

        /// <summary>
        /// Converts each pixel to HSL, shifts hue by hueShift degrees, scales saturation (saturationAmount) and
        /// lightness (lightnessAmount) by fractions from -1 to 1, scales alpha by opacity, and converts back.
        /// </summary>
        private static void ApplyHslAdjustment(Bitmap bitmap, float hueShift, float saturationAmount, float lightnessAmount, float opacity)
        {
            int bitmapWidth = bitmap.Width;
            int bitmapHeight = bitmap.Height;
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmapWidth, bitmapHeight), ImageLockMode.ReadWrite,
                                         bitmap.PixelFormat);
            IntPtr scan0 = data.Scan0;
            // Reads one int per pixel and treats the rows as packed with no padding, which holds
            // here because 32bpp rows are already multiples of 4 bytes; on little-endian each int
            // reads as 0xAARRGGBB.
            int pixelCount = bitmapWidth*bitmapHeight;
            int[] pixels = new int[pixelCount];
            Marshal.Copy(scan0, pixels, 0, pixelCount);
            for (int index = 0; index < pixelCount; index++)
            {
                // The variable named alpha first holds the whole packed pixel; the colors are
                // pulled out before it is reduced to its top byte, and the unsigned shift stops
                // sign extension from making alpha negative.
                int alpha = pixels[index];
                int red = (alpha >> 16) & 0xff;
                int green = (alpha >> 8) & 0xff;
                int blue = alpha & 0xff;
                alpha = (int) ((uint) alpha >> 24);
                int min, max, offset, difference, range;
                float pixelHue, pixelSaturation;
                min = red;
                if (green < min)
                {
                    min = green;
                }

                if (blue < min)
                {
                    min = blue;
                }

                // offset and difference pick the hue sector of the largest channel: red gives 0
                // (or 360 when green is below blue, so hue stays non-negative), green gives 120,
                // and blue gives 240. Ties keep the earlier channel because the comparisons are
                // strict.
                max = red;
                offset = 0;
                difference = green - blue;
                if (difference < 0)
                {
                    offset = 360;
                }

                if (green > max)
                {
                    max = green;
                    offset = 120;
                    difference = blue - red;
                }

                if (blue > max)
                {
                    max = blue;
                    offset = 240;
                    difference = red - green;
                }

                range = max - min;
                int sum = max + min;
                pixelHue = 0f;
                // Lightness is the mean of the extremes on a 0 to 1 scale, that is (max + min) /
                // 510.
                float pixelLightness = OneOver510*sum;
                // A spread of 0 or 1 level is treated as gray, with hue and saturation both 0.
                if (range <= 1)
                {
                    pixelSaturation = 0f;
                }
                else
                {
                    // Example: for (255, 0, 128), red is the maximum, difference is -128 and
                    // offset is 360, so hue is about -30.1 + 360 = 329.9; the sum is 255, so
                    // lightness is 0.5 and saturation is 255 / 255 = 1.
                    pixelHue = 60f*difference/range + offset;
                    pixelSaturation = range;
                    if (pixelLightness <= 0.5f)
                    {
                        pixelSaturation /= sum;
                    }
                    else
                    {
                        pixelSaturation /= 510f - sum;
                    }
                }

                // hueShift lies in (-180, 180] and the pixel hue in [0, 360), so one wrap of 360 brings
                // it back into range.
                pixelHue += hueShift;
                if (pixelHue < 0f)
                {
                    pixelHue += 360f;
                }
                else if (pixelHue >= 360f)
                {
                    pixelHue -= 360f;
                }

                // A positive amount moves saturation toward 1 and a negative one scales it toward
                // 0; for example 0.4 with 0.5 gives 0.7, and 0.4 with -0.5 gives 0.2.
                if (saturationAmount > 0f)
                {
                    pixelSaturation += (1f - pixelSaturation)*saturationAmount;
                }
                else
                {
                    pixelSaturation += (pixelSaturation*saturationAmount);
                }

                if (pixelSaturation < 0f)
                {
                    pixelSaturation = 0f;
                }
                else if (pixelSaturation > 1f)
                {
                    pixelSaturation = 1f;
                }

                // Same rule for lightness; for example 0.5 with 0.2 gives 0.6, and 0.5 with -1
                // gives 0 (black).
                if (lightnessAmount > 0f)
                {
                    pixelLightness += (1f - pixelLightness)*lightnessAmount;
                }
                else
                {
                    pixelLightness += (pixelLightness*lightnessAmount);
                }

                if (pixelLightness < 0f)
                {
                    pixelLightness = 0f;
                }
                else if (pixelLightness > 1f)
                {
                    pixelLightness = 1f;
                }

                // upper and lower are the largest and smallest channel values of the HSL-to-RGB
                // conversion; at saturation 0 both equal the lightness, which gives gray.
                float upper;
                if (pixelLightness < 0.5f)
                {
                    upper = (pixelSaturation + 1f)*pixelLightness;
                }
                else
                {
                    upper = (pixelLightness + pixelSaturation) - (pixelLightness*pixelSaturation);
                }

                float lower = (pixelLightness + pixelLightness) - upper;
                // slope is the rise from lower to upper over one sixth of a turn.
                float slope = (upper - lower)*6f;
                pixelHue *= OneOver360;
                // Opacity scales the original alpha with round-half-up, and the result moves back
                // into the top byte.
                alpha = ((int) ((uint) ((opacity*alpha) + 0.5f))) << 24;
                // Each channel samples the same trapezoid at the hue shifted by +1/3 (red), 0
                // (green) and -1/3 (blue), wrapped into 0 to 1. The trapezoid rises for the first
                // sixth, stays at upper until one half, falls until two thirds, and is lower
                // beyond that. For pure red (hue 0, saturation 1, lightness 0.5), upper is 1 and
                // lower is 0, so red samples 1/3 and gets 255, green samples 0 and gets 0, and
                // blue samples 2/3 and gets 0.
                float channel = pixelHue + OneThird;
                if (channel > 1f)
                {
                    channel -= 1f;
                }

                float value;
                if (channel < OneSixth)
                {
                    value = (slope*channel) + lower;
                }
                else if (channel < 0.5f)
                {
                    value = upper;
                }
                else if (channel < TwoThirds)
                {
                    value = ((TwoThirds - channel)*slope) + lower;
                }
                else
                {
                    value = lower;
                }

                red = ((int) ((value*255f) + 0.5f)) << 16;
                channel = pixelHue;
                if (channel < OneSixth)
                {
                    value = (slope*channel) + lower;
                }
                else if (channel < 0.5f)
                {
                    value = upper;
                }
                else if (channel < TwoThirds)
                {
                    value = ((TwoThirds - channel)*slope) + lower;
                }
                else
                {
                    value = lower;
                }

                green = ((int) ((value*255f) + 0.5f)) << 8;
                channel = pixelHue - OneThird;
                if (channel < 0f)
                {
                    channel += 1f;
                }

                if (channel < OneSixth)
                {
                    value = (slope*channel) + lower;
                }
                else if (channel < 0.5f)
                {
                    value = upper;
                }
                else if (channel < TwoThirds)
                {
                    value = ((TwoThirds - channel)*slope) + lower;
                }
                else
                {
                    value = lower;
                }

                blue = (int) ((value*255f) + 0.5f);
                // Red and green are already shifted into place, so OR-ing the four parts rebuilds
                // the packed 0xAARRGGBB value.
                pixels[index] = ((alpha | red) | green) | blue;
            }

            // The edited pixels go back into the locked memory before UnlockBits commits them to
            // the bitmap.
            Marshal.Copy(pixels, 0, scan0, pixelCount);
            bitmap.UnlockBits(data);
        }
    }
}
