namespace C1.C1Zip.ZLib
{
    /// <summary>
    /// The Adler-32 checksum that ends a zlib stream (RFC 1950). Start with a value of 1.
    /// </summary>
    internal class Adler32 : IChecksum
    {
        const int BASE = 65521;

        public long checkSum(long value, byte[] buf, int index, int len)
        {
            long a = value & 0xFFFF;
            long b = (value >> 16) & 0xFFFF;
            for (int i = index; i < index + len; i++)
            {
                a = (a + buf[i]) % BASE;
                b = (b + a) % BASE;
            }
            return (b << 16) | a;
        }
    }
}
