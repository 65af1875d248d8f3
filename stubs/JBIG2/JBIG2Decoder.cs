// Stand-in for the JBIG2 decoder of org.jpedal.jbig2, which no registry serves: the members that the
// PDF viewer calls. The decoding is the JBig2Decoder.NETStandard package's.
using JBig2Decoder.NETStandard;

namespace org.jpedal.jbig2
{
    public class JBIG2Decoder
    {
        /// <summary>
        /// The segments shared by several images (a PDF's JBIG2Globals stream), or null.
        /// </summary>
        public byte[] GlobalData { get; set; }

        /// <summary>
        /// Decodes the embedded JBIG2 stream of a PDF image into its first page: rows of one bit a
        /// pixel, each starting on a byte boundary, 0 for black as the image's default decode
        /// expects (JBIG2 itself codes black as 1).
        /// </summary>
        public byte[] decodeJBIG2(byte[] data)
        {
            var decoder = new JBIG2StreamDecoder();
            if (GlobalData != null)
            {
                decoder.SetGlobalData(GlobalData);
            }
            int width, height;
            decoder.DecodeJBIG2(data, out width, out height);
            return decoder.GetPageAsJBIG2Bitmap(0).GetData(true);
        }
    }
}
