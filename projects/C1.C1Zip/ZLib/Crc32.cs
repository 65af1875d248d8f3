namespace C1.C1Zip.ZLib
{
    /// <summary>
    /// The CRC-32 of zip entries (start with a value of 0); <see cref="Update"/> is the bare
    /// table step that the zip password keys use.
    /// </summary>
    internal class Crc32 : IChecksum
    {
        static readonly uint[] _table = MakeTable();

        static uint[] MakeTable()
        {
            uint[] table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                table[n] = c;
            }
            return table;
        }

        internal static uint Update(uint crc, byte b)
        {
            return _table[(crc ^ b) & 0xFF] ^ (crc >> 8);
        }

        public long checkSum(long value, byte[] buf, int index, int len)
        {
            uint c = ~(uint)value;
            for (int i = index; i < index + len; i++)
                c = Update(c, buf[i]);
            return ~c;
        }
    }
}
