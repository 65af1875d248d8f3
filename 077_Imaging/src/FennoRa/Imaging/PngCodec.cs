using System;
using System.IO;
using System.IO.Compression;

namespace FennoRa.Imaging
{
    /// <summary>
    /// Writes a <see cref="C1Bitmap"/> as a PNG image (8-bit RGBA) and reads PNG images into one.
    /// </summary>
    /// <remarks>
    /// Each row of the bitmap's buffer starts with the header of an uncompressed deflate block and
    /// the PNG filter byte, and the buffer ends with room for the zlib checksum, so that an
    /// uncompressed image is the buffer itself behind the zlib header.
    /// </remarks>
    public static class PngCodec
    {
        internal static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        static uint[] _crcTable;

        /// <summary>The bitmap as a compressed PNG image, read from its start.</summary>
        public static Stream Encode(C1Bitmap bmp)
        {
            return Encode(bmp, true);
        }

        /// <summary>The bitmap as a PNG image, compressed or stored, read from its start.</summary>
        public static Stream Encode(C1Bitmap bmp, bool compress)
        {
            return Encode(bmp, compress, true);
        }

        /// <summary>
        /// The bitmap as a PNG image; with <paramref name="copyBuffer"/> false an uncompressed image
        /// is written from the bitmap's own buffer (its last block flag and checksum set in place).
        /// </summary>
        public static Stream Encode(C1Bitmap bmp, bool compress, bool copyBuffer)
        {
            byte[] data = bmp.GetImageData();
            int rowLength = (bmp.Width << 2) + bmp.RowExtra;
            int rows = bmp.Height;
            int extra = bmp.RowExtra - 1; // the deflate block header before the filter byte

            // the zlib stream: header, the scan lines (filter byte and pixels), Adler-32
            uint adler = Adler32(data, rowLength, rows, extra);
            byte[] zlib;
            if (compress)
            {
                var ms = new MemoryStream();
                ms.WriteByte(0x78);
                ms.WriteByte(0x9C);
                using (var deflate = new DeflateStream(ms, CompressionLevel.Optimal, true))
                {
                    for (int row = 0; row < rows; row++)
                        deflate.Write(data, row * rowLength + extra, rowLength - extra);
                }
                WriteUInt32(ms, adler);
                zlib = ms.ToArray();
            }
            else
            {
                byte[] buffer = copyBuffer ? (byte[])data.Clone() : data;
                int length = rows * rowLength;
                // the last row's block is the final one
                for (int row = 0; row < rows; row++)
                    buffer[row * rowLength] = (byte)(row == rows - 1 ? 1 : 0);
                buffer[length] = (byte)(adler >> 24);
                buffer[length + 1] = (byte)(adler >> 16);
                buffer[length + 2] = (byte)(adler >> 8);
                buffer[length + 3] = (byte)adler;
                zlib = new byte[length + 6];
                zlib[0] = 0x78;
                zlib[1] = 0x01;
                Buffer.BlockCopy(buffer, 0, zlib, 2, length + 4);
            }

            var png = new MemoryStream();
            png.Write(Signature, 0, Signature.Length);
            var header = new MemoryStream();
            WriteUInt32(header, (uint)bmp.Width);
            WriteUInt32(header, (uint)bmp.Height);
            header.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5); // 8 bits, RGBA, deflate, no filter method, not interlaced
            WriteChunk(png, "IHDR", header.ToArray());
            WriteChunk(png, "IDAT", zlib);
            WriteChunk(png, "IEND", new byte[0]);
            png.Position = 0;
            return png;
        }

        /// <summary>Reads a PNG image into the bitmap.</summary>
        public static void Decode(C1Bitmap bmp, Stream stream)
        {
            FrameworkCodec.Decode(bmp, stream);
        }

        static uint Adler32(byte[] data, int rowLength, int rows, int extra)
        {
            uint a = 1, b = 0;
            for (int row = 0; row < rows; row++)
            {
                for (int i = row * rowLength + extra, end = (row + 1) * rowLength; i < end; i++)
                {
                    a = (a + data[i]) % 65521;
                    b = (b + a) % 65521;
                }
            }
            return (b << 16) | a;
        }

        static void WriteChunk(Stream stream, string type, byte[] data)
        {
            WriteUInt32(stream, (uint)data.Length);
            var chunk = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++)
                chunk[i] = (byte)type[i];
            Buffer.BlockCopy(data, 0, chunk, 4, data.Length);
            stream.Write(chunk, 0, chunk.Length);
            WriteUInt32(stream, Crc32(chunk));
        }

        static uint Crc32(byte[] data)
        {
            if (_crcTable == null)
            {
                var table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                        c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                    table[n] = c;
                }
                _crcTable = table;
            }
            uint crc = 0xFFFFFFFF;
            foreach (byte d in data)
                crc = _crcTable[(crc ^ d) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFF;
        }

        static void WriteUInt32(Stream stream, uint value)
        {
            stream.WriteByte((byte)(value >> 24));
            stream.WriteByte((byte)(value >> 16));
            stream.WriteByte((byte)(value >> 8));
            stream.WriteByte((byte)value);
        }
    }
}
