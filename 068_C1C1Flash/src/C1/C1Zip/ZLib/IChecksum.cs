/*
 * Declares a checksum call that takes a prior value and a byte range and returns a long.
 */
namespace C1.C1Zip.ZLib
{
    internal interface IChecksum
    {
        long checkSum(long value, byte[] buf, int index, int len);
    }
}
