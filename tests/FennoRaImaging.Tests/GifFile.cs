/*
 * Writes a GIF89a byte stream in memory for the decoding tests. The constructor writes the header,
 * the logical screen and the global palette. Loop then optionally adds the NETSCAPE looping
 * extension, and each Frame adds a graphic control extension, an image descriptor and LZW data in
 * sub-blocks. ToStream writes the trailer and returns a separate copy, so it is called once, after
 * the frames.
 */
using System.Collections.Generic;
using System.IO;

namespace FennoRaImaging.Tests
{
    /// <summary>
    /// Test helper: writes small GIF files (89a) with a global palette, the looping extension and
    /// frames with their graphic control, compressed with LZW as GIF encoders do (table codes, code
    /// sizes that grow).
    /// </summary>
    internal class GifFile
    {
        /// <summary>
        /// ToStream copies these bytes into a new stream at position 0, so a test can seek in or
        /// change its copy.
        /// </summary>
        readonly MemoryStream _stream = new MemoryStream();
        readonly BinaryWriter _writer;

        public GifFile(int width, int height, byte[] palette)
        {
            _writer = new BinaryWriter(_stream);
            _writer.Write(new[] { (byte)'G', (byte)'I', (byte)'F', (byte)'8', (byte)'9', (byte)'a' });
            _writer.Write((ushort)width);
            _writer.Write((ushort)height);
            // Bit 0x80 marks a global colour table, whose size is 2^(n+1) entries: a 12-byte
            // palette gives Bits = 2, so n = 1 and 4 entries. The palette must therefore hold 3 ×
            // 2^bits bytes.
            _writer.Write((byte)(0x80 | (Bits(palette) - 1)));
            // These are the background colour index and the pixel aspect ratio, both 0.
            _writer.Write((byte)0);
            _writer.Write((byte)0);
            _writer.Write(palette);
        }

        public GifFile Loop(int count)
        {
            // An extension introducer with the application label and a block size of 11.
            _writer.Write(new byte[] { 0x21, 0xFF, 11 });
            _writer.Write(System.Text.Encoding.ASCII.GetBytes("NETSCAPE2.0"));
            // A 3-byte sub-block holding 1 and the little-endian loop count, then the zero
            // terminator.
            _writer.Write(new byte[] { 3, 1, (byte)count, (byte)(count >> 8), 0 });
            return this;
        }

        // delay in hundredths of a second; transparent -1 for none; pixels in stored order
        public GifFile Frame(int left, int top, int width, int height, byte[] pixels, int disposal = 0, int delay = 0, int transparent = -1, bool interlaced = false)
        {
            // The packed byte puts the disposal in bits 2–4 and the transparency flag in bit 0, so
            // disposal 1 with transparent index 0 gives 0x05. The delay follows little-endian,
            // then the transparent index and the terminator.
            _writer.Write(new byte[] { 0x21, 0xF9, 4, (byte)((disposal << 2) | (transparent >= 0 ? 1 : 0)), (byte)delay, (byte)(delay >> 8), (byte)(transparent >= 0 ? transparent : 0), 0 });
            // The image separator is followed by position and size, little-endian. The flags byte
            // sets only the interlace bit, with no local colour table.
            _writer.Write((byte)0x2C);
            _writer.Write((ushort)left);
            _writer.Write((ushort)top);
            _writer.Write((ushort)width);
            _writer.Write((ushort)height);
            _writer.Write((byte)(interlaced ? 0x40 : 0));
            // A minimum code size of 2 covers the four palette indices, so every pixel must be
            // below 4.
            const int minCodeSize = 2;
            _writer.Write((byte)minCodeSize);
            byte[] data = Lzw(pixels, minCodeSize);
            // The data goes out as sub-blocks of at most 255 bytes, each preceded by its length,
            // and a zero-length block ends the image.
            for (int i = 0; i < data.Length; i += 255)
            {
                int n = System.Math.Min(255, data.Length - i);
                _writer.Write((byte)n);
                _writer.Write(data, i, n);
            }
            _writer.Write((byte)0);
            return this;
        }

        public MemoryStream ToStream()
        {
            _writer.Write((byte)0x3B);
            return new MemoryStream(_stream.ToArray());
        }

        static int Bits(byte[] palette)
        {
            // This finds the smallest bits, at least 1, for which 3 × 2^bits reaches the palette
            // length.
            int bits = 1;
            while ((3 << bits) < palette.Length)
                bits++;
            return bits;
        }

        static byte[] Lzw(byte[] pixels, int minCodeSize)
        {
            var output = new List<byte>();
            // With a minimum code size of 2, the clear code is 4, the end code 5, the first free
            // code 6, and codes start 3 bits wide.
            int clear = 1 << minCodeSize, next = clear + 2, codeSize = minCodeSize + 1;
            int buffer = 0, count = 0;
            var table = new Dictionary<int, int>();
            // Codes are packed least significant bit first: each is ORed above the pending bits,
            // and whole bytes are flushed out.
            System.Action<int> emit = code =>
            {
                buffer |= code << count;
                for (count += codeSize; count >= 8; count -= 8, buffer >>= 8)
                    output.Add((byte)buffer);
            };
            emit(clear);
            // pixels must not be empty.
            int prefix = pixels[0];
            for (int i = 1; i < pixels.Length; i++)
            {
                // The key joins the current prefix code with the next pixel, and a known key
                // extends the run without output.
                int key = (prefix << 8) | pixels[i], code;
                if (table.TryGetValue(key, out code))
                {
                    prefix = code;
                    continue;
                }
                emit(prefix);
                table[key] = next++;
                // The width grows once next passes 2^codeSize, up to 12 bits: at 3 bits, reaching
                // next = 9 switches to 4.
                if (next > (1 << codeSize) && codeSize < 12)
                    codeSize++;
                prefix = pixels[i];
            }
            // The last prefix is written, then the end code, and any partial byte is flushed.
            emit(prefix);
            emit(clear + 1);
            if (count > 0)
                output.Add((byte)buffer);
            return output.ToArray();
        }
    }
}
