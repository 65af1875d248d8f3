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
    /// Decodes the LZWDecode filter: variable-length codes of 9 to 12 bits, most significant bit
    /// first, 256 clears the table and 257 ends the data. The code length grows one code early
    /// (the filter's default EarlyChange of 1). A code that the table cannot hold yet is reported
    /// through the error action and ends the decoding; what was decoded so far stays written.
    /// </summary>
    internal class LZWDecoder
    {
        private const int ClearTable = 256;
        private const int EndOfData = 257;
        private readonly Action<object, ParsingErrorEventArgs> _errorAction;
        private readonly List<byte[]> _table = new List<byte[]>(4096);

        public LZWDecoder(Action<object, ParsingErrorEventArgs> errorAction)
        {
            _errorAction = errorAction;
        }

        public void Decode(byte[] data, Stream output)
        {
            long bitPos = 0;
            int codeLength = 9;
            byte[] previous = null;
            ResetTable();
            while (bitPos + codeLength <= (long)data.Length * 8)
            {
                int code = ReadCode(data, bitPos, codeLength);
                bitPos += codeLength;
                if (code == EndOfData)
                {
                    break;
                }
                if (code == ClearTable)
                {
                    ResetTable();
                    codeLength = 9;
                    previous = null;
                    continue;
                }

                byte[] entry;
                if (code < _table.Count && _table[code] != null)
                {
                    entry = _table[code];
                }
                else if (code == _table.Count && previous != null)
                {
                    // the code being defined by this very step: the previous string plus its
                    // own first byte
                    entry = Append(previous, previous[0]);
                }
                else
                {
                    if (_errorAction != null)
                    {
                        _errorAction(this, new ParsingErrorEventArgs(new InvalidDataException("invalid LZW code " + code)));
                    }
                    break;
                }
                output.Write(entry, 0, entry.Length);

                if (previous != null && _table.Count < 4096)
                {
                    _table.Add(Append(previous, entry[0]));
                }
                previous = entry;

                int next = _table.Count + 1;
                codeLength = next >= 2048 ? 12 : next >= 1024 ? 11 : next >= 512 ? 10 : 9;
            }
        }

        private void ResetTable()
        {
            _table.Clear();
            for (int i = 0; i < 256; i++)
            {
                _table.Add(new byte[] { (byte)i });
            }
            // 256 and 257 are the clear and end codes
            _table.Add(null);
            _table.Add(null);
        }

        private static int ReadCode(byte[] data, long bitPos, int codeLength)
        {
            int code = 0;
            for (int i = 0; i < codeLength; i++, bitPos++)
            {
                int bit = (data[bitPos >> 3] >> (7 - (int)(bitPos & 7))) & 1;
                code = (code << 1) | bit;
            }
            return code;
        }

        private static byte[] Append(byte[] head, byte last)
        {
            var result = new byte[head.Length + 1];
            Array.Copy(head, result, head.Length);
            result[head.Length] = last;
            return result;
        }
    }
}
