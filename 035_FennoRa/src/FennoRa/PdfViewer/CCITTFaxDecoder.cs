using System;
using System.Collections.Generic;
using System.IO;

#if FENNORA
namespace FennoRa.PdfViewer
#else
namespace C1.Phone.PdfViewer
#endif
{
    /// <summary>
    /// Decodes CCITT Group 3 and Group 4 fax data (ITU-T T.4 and T.6) into rows of one bit a
    /// pixel, a set bit standing for black, each row starting on a byte boundary of the output.
    /// Group 3 rows may be preceded by EOL codes (zero fill allowed before them); Group 4 rows
    /// follow each other without any.
    /// </summary>
    internal class CCITTFaxDecoder
    {
        private const int Mode1D = 0, Mode2D = 1, ModeT6 = -1;

        private static readonly Dictionary<int, int> WhiteCodes = new Dictionary<int, int>();
        private static readonly Dictionary<int, int> BlackCodes = new Dictionary<int, int>();

        private readonly int _fillOrder;
        private readonly int _width;
        private readonly int _height;
        private bool _align;
        private byte[] _data;
        private long _bitPos;
        private List<int> _refLine = new List<int>();
        private List<int> _curLine = new List<int>();

        /// <summary>
        /// Rows that could not be decoded in the last call.
        /// </summary>
        internal int Fails;

        static CCITTFaxDecoder()
        {
            // terminating codes for runs 0..63, then the make-up codes for 64..1728 (T.4 tables 2 and 3)
            AddCodes(WhiteCodes, 0, 1,
                "00110101 000111 0111 1000 1011 1100 1110 1111 10011 10100 00111 01000 001000 000011 110100 110101 " +
                "101010 101011 0100111 0001100 0001000 0010111 0000011 0000100 0101000 0101011 0010011 0100100 0011000 00000010 00000011 00011010 " +
                "00011011 00010010 00010011 00010100 00010101 00010110 00010111 00101000 00101001 00101010 00101011 00101100 00101101 00000100 00000101 00001010 " +
                "00001011 01010010 01010011 01010100 01010101 00100100 00100101 01011000 01011001 01011010 01011011 01001010 01001011 00110010 00110011 00110100");
            AddCodes(WhiteCodes, 64, 64,
                "11011 10010 010111 0110111 00110110 00110111 01100100 01100101 01101000 01100111 011001100 011001101 011010010 011010011 " +
                "011010100 011010101 011010110 011010111 011011000 011011001 011011010 011011011 010011000 010011001 010011010 011000 010011011");
            AddCodes(BlackCodes, 0, 1,
                "0000110111 010 11 10 011 0011 0010 00011 000101 000100 0000100 0000101 0000111 00000100 00000111 000011000 " +
                "0000010111 0000011000 0000001000 00001100111 00001101000 00001101100 00000110111 00000101000 00000010111 00000011000 000011001010 000011001011 000011001100 000011001101 000001101000 000001101001 " +
                "000001101010 000001101011 000011010010 000011010011 000011010100 000011010101 000011010110 000011010111 000001101100 000001101101 000011011010 000011011011 000001010100 000001010101 000001010110 000001010111 " +
                "000001100100 000001100101 000001010010 000001010011 000000100100 000000110111 000000111000 000000100111 000000101000 000001011000 000001011001 000000101011 000000101100 000001011010 000001100110 000001100111");
            AddCodes(BlackCodes, 64, 64,
                "0000001111 000011001000 000011001001 000001011011 000000110011 000000110100 000000110101 0000001101100 0000001101101 0000001001010 0000001001011 0000001001100 0000001001101 0000001110010 " +
                "0000001110011 0000001110100 0000001110101 0000001110110 0000001110111 0000001010010 0000001010011 0000001010100 0000001010101 0000001011010 0000001011011 0000001100100 0000001100101");
            // make-up codes 1792..2560, the same for both colours
            const string extended = "00000001000 00000001100 00000001101 000000010010 000000010011 000000010100 000000010101 000000010110 000000010111 000000011100 000000011101 000000011110 000000011111";
            AddCodes(WhiteCodes, 1792, 64, extended);
            AddCodes(BlackCodes, 1792, 64, extended);
        }

        private static void AddCodes(Dictionary<int, int> table, int first, int step, string codes)
        {
            int run = first;
            foreach (var code in codes.Split(' '))
            {
                table[Key(code.Length, Convert.ToInt32(code, 2))] = run;
                run += step;
            }
        }

        private static int Key(int length, int code)
        {
            return (length << 16) | code;
        }

        /// <param name="fillOrder">1: the first pixel is the most significant bit of a byte; 2: the least significant.</param>
        public CCITTFaxDecoder(int fillOrder, int w, int h)
        {
            _fillOrder = fillOrder;
            _width = w;
            _height = h;
        }

        /// <summary>
        /// Whether each encoded row begins on a byte boundary (the EncodedByteAlign parameter).
        /// </summary>
        public void setAlign(bool align)
        {
            _align = align;
        }

        /// <summary>Group 3, one-dimensional (K = 0).</summary>
        public void decodeT41D(byte[] buffer, byte[] compData, int startX, int height)
        {
            Decode(buffer, compData, startX, height, Mode1D, true);
        }

        /// <summary>Group 3, two-dimensional (K &gt; 0): a tag bit before each row says how it is coded.</summary>
        public void decodeT42D(byte[] buffer, byte[] compData, int startX, int height)
        {
            Decode(buffer, compData, startX, height, Mode2D, true);
        }

        /// <summary>Group 4 (K &lt; 0).</summary>
        public void decodeT6(byte[] buffer, byte[] compData, int startX, int height)
        {
            Decode(buffer, compData, startX, height, ModeT6, true);
        }

        /// <summary>
        /// Decodes without throwing: a row that fails is counted in <see cref="Fails"/>, left
        /// white, and decoding goes on after the next EOL (Group 3) or stops (Group 4).
        /// </summary>
        internal void DecodeTolerant(byte[] buffer, byte[] compData, int startX, int height, bool twoDimensional, bool group4)
        {
            Decode(buffer, compData, startX, height, group4 ? ModeT6 : twoDimensional ? Mode2D : Mode1D, false);
        }

        private void Decode(byte[] buffer, byte[] compData, int startX, int height, int mode, bool throwOnError)
        {
            _data = compData;
            _bitPos = 0;
            Fails = 0;
            int stride = (startX + _width + 7) / 8;
            // the row above the first is white: its only changing element lies past the end
            _refLine.Clear();
            for (int row = 0; row < height && row < _height; row++)
            {
                if (_bitPos >= (long)_data.Length * 8)
                {
                    break;
                }
                try
                {
                    if (_align)
                    {
                        _bitPos = (_bitPos + 7) & ~7L;
                    }
                    bool twoD = mode == ModeT6;
                    if (mode != ModeT6)
                    {
                        SkipEols();
                        if (mode == Mode2D)
                        {
                            twoD = ReadBit() == 0;
                        }
                    }
                    _curLine.Clear();
                    if (twoD)
                    {
                        DecodeRow2D();
                    }
                    else
                    {
                        DecodeRow1D();
                    }
                }
                catch (InvalidDataException)
                {
                    Fails++;
                    if (throwOnError)
                    {
                        throw;
                    }
                    if (mode == ModeT6 || !SkipToEol())
                    {
                        break;
                    }
                    _curLine.Clear();
                }
                WriteRow(buffer, row * stride, startX);
                var swap = _refLine;
                _refLine = _curLine;
                _curLine = swap;
            }
        }

        private void DecodeRow1D()
        {
            int a0 = 0;
            bool white = true;
            while (a0 < _width)
            {
                a0 += ReadRun(white);
                if (a0 > _width)
                {
                    throw new InvalidDataException("run past the end of the row");
                }
                _curLine.Add(a0);
                white = !white;
            }
        }

        private void DecodeRow2D()
        {
            int a0 = -1;
            bool white = true;
            while (a0 < _width)
            {
                int b1, b2;
                FindB1B2(a0, white, out b1, out b2);
                int mode = ReadMode();
                if (mode == 'P')
                {
                    a0 = b2;
                }
                else if (mode == 'H')
                {
                    int start = Math.Max(a0, 0);
                    int a1 = start + ReadRun(white);
                    int a2 = a1 + ReadRun(!white);
                    if (a2 > _width)
                    {
                        throw new InvalidDataException("run past the end of the row");
                    }
                    _curLine.Add(a1);
                    _curLine.Add(a2);
                    a0 = a2;
                }
                else
                {
                    // vertical modes: a1 lies 'mode' pixels from b1
                    int a1 = b1 + mode;
                    if (a1 < Math.Max(a0, 0) || a1 > _width)
                    {
                        throw new InvalidDataException("vertical mode out of the row");
                    }
                    _curLine.Add(a1);
                    a0 = a1;
                    white = !white;
                }
            }
        }

        /// <summary>
        /// b1: the first changing element of the reference row right of a0 whose colour is the
        /// opposite of a0's; b2: the next one. Even entries turn to black, odd ones to white.
        /// </summary>
        private void FindB1B2(int a0, bool white, out int b1, out int b2)
        {
            int i = 0;
            while (i < _refLine.Count && (_refLine[i] <= a0 || (i % 2 == 0) != white))
            {
                i++;
            }
            b1 = i < _refLine.Count ? _refLine[i] : _width;
            b2 = i + 1 < _refLine.Count ? _refLine[i + 1] : _width;
        }

        /// <summary>
        /// Returns 'P' (pass), 'H' (horizontal) or the vertical offset -3..3.
        /// </summary>
        private int ReadMode()
        {
            if (ReadBit() == 1) return 0;                       // 1
            if (ReadBit() == 1) return ReadBit() == 1 ? 1 : -1; // 011, 010
            if (ReadBit() == 1) return 'H';                     // 001
            if (ReadBit() == 1) return 'P';                     // 0001
            if (ReadBit() == 1) return ReadBit() == 1 ? 2 : -2; // 000011, 000010
            if (ReadBit() == 1) return ReadBit() == 1 ? 3 : -3; // 0000011, 0000010
            throw new InvalidDataException("unsupported two-dimensional code");
        }

        private int ReadRun(bool white)
        {
            var table = white ? WhiteCodes : BlackCodes;
            int total = 0;
            while (true)
            {
                int code = 0, run = -1;
                for (int length = 1; length <= 13; length++)
                {
                    code = (code << 1) | ReadBit();
                    if (table.TryGetValue(Key(length, code), out run))
                    {
                        break;
                    }
                    run = -1;
                }
                if (run < 0)
                {
                    throw new InvalidDataException("invalid run-length code");
                }
                total += run;
                if (run < 64)
                {
                    return total;
                }
            }
        }

        private void SkipEols()
        {
            // an EOL is eleven or more zero bits (zero fill included) followed by a one
            while (true)
            {
                int zeros = 0;
                while (zeros < 64 && PeekBit(zeros) == 0)
                {
                    zeros++;
                }
                if (zeros < 11 || PeekBit(zeros) != 1)
                {
                    return;
                }
                _bitPos += zeros + 1;
            }
        }

        private bool SkipToEol()
        {
            long end = (long)_data.Length * 8;
            int zeros = 0;
            while (_bitPos < end)
            {
                int bit = ReadBit();
                if (bit == 0)
                {
                    zeros++;
                }
                else if (zeros >= 11)
                {
                    _bitPos -= zeros + 1;
                    return true;
                }
                else
                {
                    zeros = 0;
                }
            }
            return false;
        }

        private int PeekBit(int offset)
        {
            long pos = _bitPos + offset;
            if (pos >= (long)_data.Length * 8)
            {
                return -1;
            }
            int b = _data[pos >> 3];
            int shift = (int)(pos & 7);
            return _fillOrder == 2 ? (b >> shift) & 1 : (b >> (7 - shift)) & 1;
        }

        private int ReadBit()
        {
            int bit = PeekBit(0);
            if (bit < 0)
            {
                throw new InvalidDataException("unexpected end of data");
            }
            _bitPos++;
            return bit;
        }

        private void WriteRow(byte[] buffer, int offset, int startX)
        {
            int stride = (startX + _width + 7) / 8;
            if (offset + stride > buffer.Length)
            {
                return;
            }
            Array.Clear(buffer, offset, stride);
            // pixels between an even entry and the next odd one are black
            for (int i = 0; i < _curLine.Count; i += 2)
            {
                int from = _curLine[i];
                int to = i + 1 < _curLine.Count ? _curLine[i + 1] : _width;
                for (int x = from; x < to && x < _width; x++)
                {
                    int bit = startX + x;
                    buffer[offset + (bit >> 3)] |= (byte)(0x80 >> (bit & 7));
                }
            }
        }
    }
}
