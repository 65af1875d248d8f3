/*
 * Copies all remaining bytes of one stream into another through a 16 KB buffer, stopping when Read
 * returns zero.
 */
using System.IO;

namespace C1.C1PreviewClient
{
    internal class StreamCopier
    {
        internal static void CopyStream(Stream source, Stream destination)
        {
            byte[] b = new byte[16 * 1024];
            int read;
            while ((read = source.Read(b, 0, b.Length)) != 0)
                destination.Write(b, 0, read);
        }
    }
}
