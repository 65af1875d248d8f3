using System;

namespace C1.Phone.PdfViewer
{
    /// <summary>
    /// Group 4 (T.6) fax decoding under the name the phone viewer calls; the decoding is the
    /// shared <see cref="CCITTFaxDecoder"/>.
    /// </summary>
    internal class TIFFFaxDecoder
    {
        private readonly CCITTFaxDecoder _decoder;

        public TIFFFaxDecoder(int fillOrder, int w, int h)
        {
            _decoder = new CCITTFaxDecoder(fillOrder, w, h);
        }

        /// <param name="tiffT6Options">T6Options of TIFF; no option changes the decoding.</param>
        public void DecodeT6(byte[] buffer, byte[] compData, int startX, int height, long tiffT6Options)
        {
            _decoder.DecodeTolerant(buffer, compData, startX, height, false, true);
        }
    }

    /// <summary>
    /// Group 3 fax decoding with TIFF's options, counting the rows it could not decode in
    /// <see cref="fails"/> instead of throwing; the decoding is the shared <see cref="CCITTFaxDecoder"/>.
    /// </summary>
    internal class TIFFFaxDecompressor
    {
        private readonly Action<object, ParsingErrorEventArgs> _errorAction;
        private int _fillOrder = 1, _compression = 3;
        private long _t4Options;

        /// <summary>
        /// Rows that failed in the last <see cref="DecodeRaw"/>.
        /// </summary>
        public int fails;

        public TIFFFaxDecompressor(Action<object, ParsingErrorEventArgs> errorAction)
        {
            _errorAction = errorAction;
        }

        /// <param name="compression">2: modified Huffman rows without EOLs, each starting on a byte; 3: T.4; 4: T.6.</param>
        /// <param name="t4Options">bit 0: two-dimensional coding; bit 2: EOLs padded to end on a byte.</param>
        public void SetOptions(int fillOrder, int compression, long t4Options, long t6Options)
        {
            _fillOrder = fillOrder;
            _compression = compression;
            _t4Options = t4Options;
        }

        public void DecodeRaw(byte[] buffer, byte[] compData, int w, int h)
        {
            var decoder = new CCITTFaxDecoder(_fillOrder, w, h);
            decoder.setAlign(_compression == 2 || (_t4Options & 4) != 0);
            decoder.DecodeTolerant(buffer, compData, 0, h, _compression == 3 && (_t4Options & 1) != 0, _compression == 4);
            fails = decoder.Fails;
            if (fails > 0 && _errorAction != null)
            {
                _errorAction(this, new ParsingErrorEventArgs(new InvalidOperationException(fails + " fax rows could not be decoded")));
            }
        }
    }
}
