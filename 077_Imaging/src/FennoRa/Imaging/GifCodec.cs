using System;
using System.IO;

namespace FennoRa.Imaging
{
    /// <summary>
    /// What the GIF decoder reads about one frame: its place on the logical screen, the size of the
    /// screen, how long it shows and what becomes of it after.
    /// </summary>
    internal class GifInfo
    {
        public int ScreenWidth;
        public int ScreenHeight;
        public int Left;
        public int Top;
        public int Width;
        public int Height;
        /// <summary>Milliseconds the frame shows.</summary>
        public int Delay;
        public FrameDisposal FrameDisposal;
        /// <summary>The colour index that is not drawn, or -1.</summary>
        public int Transparent = -1;
    }

    /// <summary>
    /// Decodes GIF images (87a and 89a): the bitmap gets the first frame on the logical screen, and
    /// every frame goes to its animation frames with its delay and disposal; the loop count comes
    /// from the NETSCAPE2.0 extension.
    /// </summary>
    internal static class GifCodec
    {
        internal static readonly byte[] Signature = { (byte)'G', (byte)'I', (byte)'F', (byte)'8' };

        public static void Decode(C1Bitmap bmp, Stream stream)
        {
            var reader = new BinaryReader(stream);
            byte[] header = reader.ReadBytes(6);
            if (!C1Bitmap.Match(header, Signature) || header.Length < 6)
                throw new BadImageFormatException("Not a GIF image.");

            // logical screen descriptor and global colour table
            int screenWidth = reader.ReadUInt16();
            int screenHeight = reader.ReadUInt16();
            int flags = reader.ReadByte();
            reader.ReadByte(); // background colour index
            reader.ReadByte(); // pixel aspect ratio
            byte[] globalColors = (flags & 0x80) != 0 ? reader.ReadBytes(3 << ((flags & 7) + 1)) : null;

            bmp.SetSize(screenWidth, screenHeight);
            bmp.BeginUpdate();
            // a file without the looping extension still plays its frames through
            int loopCount = 1;
            var info = new GifInfo();
            for (;;)
            {
                int block = stream.ReadByte();
                if (block == 0x3B || block < 0) // trailer (or a truncated file)
                    break;
                if (block == 0x21)
                {
                    int label = reader.ReadByte();
                    byte[] data = ReadSubBlock(reader);
                    byte[] sub = data;
                    if (label == 0xF9 && data.Length >= 4)
                    {
                        // graphic control: disposal, delay in hundredths of a second, transparency
                        info.FrameDisposal = (FrameDisposal)((data[0] >> 2) & 7);
                        info.Delay = (data[1] | (data[2] << 8)) * 10;
                        info.Transparent = (data[0] & 1) != 0 ? data[3] : -1;
                    }
                    else if (label == 0xFF && data.Length == 11 && System.Text.Encoding.ASCII.GetString(data) == "NETSCAPE2.0")
                    {
                        sub = ReadSubBlock(reader);
                        if (sub.Length >= 3 && sub[0] == 1)
                        {
                            int count = sub[1] | (sub[2] << 8);
                            loopCount = count == 0 ? int.MaxValue : count;
                        }
                    }
                    // the rest of the extension, up to its empty terminating block
                    while (sub.Length > 0)
                        sub = ReadSubBlock(reader);
                }
                else if (block == 0x2C)
                {
                    info.ScreenWidth = screenWidth;
                    info.ScreenHeight = screenHeight;
                    C1Bitmap frame = DecodeFrame(reader, info, globalColors);
                    if (bmp.Frames.Count == 0)
                        bmp.DrawBitmap(frame, info.Left, info.Top);
                    bmp.Frames.Add(new AnimationFrame(info, frame));
                    info = new GifInfo();
                }
                else
                {
                    throw new BadImageFormatException("Unknown GIF block.");
                }
            }
            bmp.Frames.LoopCount = loopCount;
            bmp.EndUpdate();
        }

        // an image descriptor, its colour table and its LZW data
        static C1Bitmap DecodeFrame(BinaryReader reader, GifInfo info, byte[] globalColors)
        {
            info.Left = reader.ReadUInt16();
            info.Top = reader.ReadUInt16();
            info.Width = reader.ReadUInt16();
            info.Height = reader.ReadUInt16();
            int flags = reader.ReadByte();
            byte[] colors = (flags & 0x80) != 0 ? reader.ReadBytes(3 << ((flags & 7) + 1)) : globalColors;
            if (colors == null)
                throw new BadImageFormatException("GIF frame without colour table.");
            int minCodeSize = reader.ReadByte();
            var data = new MemoryStream();
            for (byte[] sub = ReadSubBlock(reader); sub.Length > 0; sub = ReadSubBlock(reader))
                data.Write(sub, 0, sub.Length);

            byte[] indices = DecodeLzw(data.ToArray(), minCodeSize, info.Width * info.Height);
            var frame = new C1Bitmap(info.Width, info.Height);
            frame.BeginUpdate();
            bool interlaced = (flags & 0x40) != 0;
            for (int i = 0, row = 0; row < info.Height; row++)
            {
                int y = interlaced ? InterlacedRow(row, info.Height) : row;
                for (int col = 0; col < info.Width; col++, i++)
                {
                    int index = indices[i];
                    if (index != info.Transparent && index * 3 + 2 < colors.Length)
                        frame.SetPixel(col, y, colors[index * 3], colors[index * 3 + 1], colors[index * 3 + 2], 255);
                }
            }
            frame.EndUpdate();
            return frame;
        }

        // the row that the n-th stored row of an interlaced image fills: every 8th row from 0, every
        // 8th from 4, every 4th from 2, then every 2nd from 1
        static int InterlacedRow(int n, int height)
        {
            int pass1 = (height + 7) / 8;
            if (n < pass1)
                return n * 8;
            n -= pass1;
            int pass2 = (height + 3) / 8;
            if (n < pass2)
                return n * 8 + 4;
            n -= pass2;
            int pass3 = (height + 1) / 4;
            if (n < pass3)
                return n * 4 + 2;
            return (n - pass3) * 2 + 1;
        }

        static byte[] ReadSubBlock(BinaryReader reader)
        {
            int length = reader.ReadByte();
            return reader.ReadBytes(length);
        }

        // variable-length LZW codes, least significant bit first, with clear and end codes
        internal static byte[] DecodeLzw(byte[] data, int minCodeSize, int pixelCount)
        {
            var pixels = new byte[pixelCount];
            int clear = 1 << minCodeSize;
            int end = clear + 1;
            int codeSize = minCodeSize + 1;
            int next = clear + 2;
            var prefix = new int[4096];
            var suffix = new byte[4096];
            var stack = new byte[4097];
            for (int i = 0; i < clear; i++)
                suffix[i] = (byte)i;

            int previous = -1, bits = 0, datum = 0, pos = 0, count = 0;
            byte first = 0;
            while (count < pixelCount)
            {
                while (bits < codeSize)
                {
                    if (pos >= data.Length)
                        return pixels;
                    datum |= data[pos++] << bits;
                    bits += 8;
                }
                int code = datum & ((1 << codeSize) - 1);
                datum >>= codeSize;
                bits -= codeSize;

                if (code == clear)
                {
                    codeSize = minCodeSize + 1;
                    next = clear + 2;
                    previous = -1;
                    continue;
                }
                if (code == end)
                    break;
                if (previous == -1)
                {
                    first = suffix[code];
                    pixels[count++] = first;
                    previous = code;
                    continue;
                }

                // the string of the code, last byte first; a code not yet in the table is the
                // previous string and its own first byte
                int sp = 0, c = code;
                if (code >= next)
                {
                    stack[sp++] = first;
                    c = previous;
                }
                while (c >= clear)
                {
                    stack[sp++] = suffix[c];
                    c = prefix[c];
                }
                first = suffix[c];
                stack[sp++] = first;

                if (next < 4096)
                {
                    prefix[next] = previous;
                    suffix[next] = first;
                    next++;
                    if (next == (1 << codeSize) && codeSize < 12)
                        codeSize++;
                }
                previous = code;
                while (sp > 0 && count < pixelCount)
                    pixels[count++] = stack[--sp];
            }
            return pixels;
        }
    }
}
