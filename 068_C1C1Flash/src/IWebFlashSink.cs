/*
 * Declares a renderer that writes either to a named file or into a caller's MemoryStream.
 */
using System.IO;

namespace C1.C1Flash
{
    public interface IWebFlashSink
    {
        void RenderToFile(string fileName);
        void RenderToStream(MemoryStream memStream);
    }
}
