using System;
using System.IO;
using FennoRa.Imaging;
using Xunit;

namespace FennoRaImaging.Tests
{
    // The bitmap of part 077 on GIF images that the tests make: the frames on the logical screen,
    // what the bitmap shows (a PNG image of it) and its animation, interlaced frames.
    public class GifDecodingTests
    {
        // black, red, green, blue
        static readonly byte[] Palette = { 0, 0, 0, 255, 0, 0, 0, 255, 0, 0, 0, 255 };

        // a 4x4 screen: a full first frame (index 0 transparent) that stays, then a 2x2 blue frame at (2, 1)
        static MemoryStream Animation()
        {
            return new GifFile(4, 4, Palette).Loop(2)
                .Frame(0, 0, 4, 4, new byte[] { 1, 1, 1, 1, 2, 2, 2, 2, 0, 3, 3, 0, 1, 2, 3, 0 }, disposal: 1, delay: 10, transparent: 0)
                .Frame(2, 1, 2, 2, new byte[] { 3, 3, 3, 3 }, delay: 25)
                .ToStream();
        }

        static void AssertPixel(System.Drawing.Bitmap png, int x, int y, int a, int r, int g, int b)
        {
            var c = png.GetPixel(x, y);
            Assert.Equal(a, c.A);
            if (a != 0)
                Assert.Equal(new[] { r, g, b }, new int[] { c.R, c.G, c.B });
        }

        [Fact]
        public void AnAnimatedGifGivesItsFirstFrameAndItsFrames()
        {
            var bmp = new C1Bitmap(Animation());

            Assert.Equal(ImageFormat.Gif, C1Bitmap.GetImageFormat(Animation()));
            Assert.Equal(4, bmp.Width);
            Assert.Equal(4, bmp.Height);
            Assert.Equal(Color(255, 255, 0, 0), Argb(bmp, 0, 0));
            Assert.Equal(Color(255, 0, 255, 0), Argb(bmp, 2, 1)); // the second frame is not drawn
            Assert.Equal(Color(255, 0, 0, 255), Argb(bmp, 1, 2));
            Assert.Equal(0, bmp.GetPixel(0, 2).A);                 // transparent

            Assert.Equal(2, bmp.Frames.Count);
            Assert.Equal(2, bmp.Frames.LoopCount);
            Assert.Equal(FrameDisposal.Keep, bmp.Frames[0].FrameDisposal);
            Assert.Equal(100, bmp.Frames[0].Delay);
            Assert.Equal(new[] { 2, 1, 4, 4, 250 }, new[] { bmp.Frames[1].Left, bmp.Frames[1].Top, bmp.Frames[1].Width, bmp.Frames[1].Height, bmp.Frames[1].Delay });
        }

        [Fact]
        public void TheBitmapShowsAsPngAndItsAnimationStacksKeptFrames()
        {
            var bmp = new C1Bitmap(Animation());
            Assert.Null(bmp.GetImageSource());
            var source = bmp.ImageSource; // made at the first question, then shown
            var shown = bmp.GetImageSource();

            // first the bitmap itself (uncompressed PNG), then frames 0 and 1 three times (two loops)
            Assert.Equal(7, shown.Shown.Count);
            using (var png = new System.Drawing.Bitmap(new MemoryStream(shown.Shown[0])))
            {
                AssertPixel(png, 0, 0, 255, 255, 0, 0);
                AssertPixel(png, 2, 1, 255, 0, 255, 0);
                AssertPixel(png, 0, 2, 0, 0, 0, 0);
            }
            using (var png = new System.Drawing.Bitmap(new MemoryStream(shown.Shown[6])))
            {
                AssertPixel(png, 0, 0, 255, 255, 0, 0);  // frame 0 kept
                AssertPixel(png, 2, 1, 255, 0, 0, 255);  // frame 1 over it
                AssertPixel(png, 3, 2, 255, 0, 0, 255);
                AssertPixel(png, 1, 1, 255, 0, 255, 0);
                AssertPixel(png, 0, 2, 0, 0, 0, 0);
            }

            // the compressed stream that GetStream gives
            using (var png = new System.Drawing.Bitmap(bmp.GetStream()))
            {
                AssertPixel(png, 3, 3, 0, 0, 0, 0);
                AssertPixel(png, 2, 3, 255, 0, 0, 255);
                AssertPixel(png, 1, 3, 255, 0, 255, 0);
            }
        }

        [Fact]
        public void AnAnimationPlayedThroughPlaysAgainWithItsLoopCount()
        {
            var bmp = new C1Bitmap(Animation());
            var source = bmp.ImageSource; // plays frames 0 and 1 three times
            bmp.Frames.Stop();
            bmp.Frames.BeginAnimation();

            Assert.Equal(13, bmp.GetImageSource().Shown.Count);
            Assert.Equal(2, bmp.Frames.LoopCount);
        }

        [Fact]
        public void AnInterlacedFrameFillsItsRowsInPassOrder()
        {
            // 5x9, row y in colour y % 4: long runs, so the LZW data holds table codes and codes
            // not yet in the table, and the code size grows
            int[] stored = { 0, 8, 4, 2, 6, 1, 3, 5, 7 };
            var pixels = new byte[5 * 9];
            for (int i = 0; i < 9; i++)
                for (int x = 0; x < 5; x++)
                    pixels[i * 5 + x] = (byte)(stored[i] % 4);
            var gif = new GifFile(5, 9, Palette).Frame(0, 0, 5, 9, pixels, interlaced: true).ToStream();

            var bmp = new C1Bitmap(gif);

            for (int y = 0; y < 9; y++)
                for (int x = 0; x < 5; x++)
                    Assert.Equal(Argb(Palette, y % 4), Argb(bmp, x, y));
            Assert.Single(bmp.Frames);
        }

        [Fact]
        public void BadStreamsAreNotImages()
        {
            var unknown = new GifFile(4, 4, Palette).ToStream();
            unknown.Position = unknown.Length - 1;
            unknown.WriteByte(0x99); // an unknown block instead of the trailer
            var e = Assert.Throws<BadImageFormatException>(() => new C1Bitmap(unknown));
            Assert.Equal("GIF image could not be decoded.", e.Message);

            e = Assert.Throws<BadImageFormatException>(() => new C1Bitmap(new MemoryStream(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 })));
            Assert.Equal("Image format not recognized.", e.Message);
        }

        [Fact]
        public void ABoxFilterResizeRepeatsEachPixel()
        {
            var small = new C1Bitmap(2, 1);
            small.SetPixel(0, 0, 255, 0, 0, 255);
            small.SetPixel(1, 0, 0, 0, 255, 255);
            var large = new C1Bitmap(4, 2) { InterpolationMode = InterpolationMode.Fast };

            large.Copy(small, true);

            for (int y = 0; y < 2; y++)
                for (int x = 0; x < 4; x++)
                    Assert.Equal(x < 2 ? Color(255, 255, 0, 0) : Color(255, 0, 0, 255), Argb(large, x, y));
        }

        static int Color(int a, int r, int g, int b) { return (a << 24) | (r << 16) | (g << 8) | b; }

        static int Argb(C1Bitmap bmp, int x, int y)
        {
            var c = bmp.GetPixel(x, y);
            return Color(c.A, c.R, c.G, c.B);
        }

        static int Argb(byte[] palette, int index)
        {
            return Color(255, palette[index * 3], palette[index * 3 + 1], palette[index * 3 + 2]);
        }
    }
}
