/*
 * Checks the desktop PdfParser and its stream decoders. ParserTests pass documents written by
 * PdfFile through Parse, which wraps the bytes in a MemoryStream. They read back page counts and
 * text through Flate and ASCIIHex filters and under a user password, and check that non-PDF bytes
 * raise PdfParserException. DecoderTests call the LZW and CCITT fax decoders directly on small
 * byte sequences, and run the phone viewer's predictor decoding on a two-row table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;

namespace FennoRa.PdfViewer.Tests
{
    public class ParserTests
    {
        /// <summary>
        /// password defaults to null, the case the encryption test expects to throw on a protected
        /// file.
        /// </summary>
        static PdfParser Parse(byte[] pdf, string password = null)
        {
            var parser = new PdfParser(password);
            parser.Parse(new MemoryStream(pdf));
            return parser;
        }

        [Fact]
        public void PagesAndTheirTextAreReadThroughAFlateStream()
        {
            var parser = Parse(PdfFile.Write(new[] { "Hello Flate", "Second page" }));

            Assert.Equal(2, parser.Pages.Count);
            Assert.Equal("Hello Flate", parser.Pages[0].PageText);
            Assert.Equal("Second page", parser.Pages[1].PageText);
        }

        [Fact]
        public void PageTextIsReadThroughAnAsciiHexStream()
        {
            var parser = Parse(PdfFile.Write(new[] { "Hello Hex" }, null, "/ASCIIHexDecode"));

            Assert.Equal("Hello Hex", parser.Pages[0].PageText);
        }

        [Fact]
        public void EncryptedDocumentOpensOnlyWithItsUserPassword()
        {
            var pdf = PdfFile.Write(new[] { "Secret text", "More secrets" }, "user");

            var parser = Parse(pdf, "user");
            Assert.Equal("Secret text", parser.Pages[0].PageText);
            Assert.Equal("More secrets", parser.Pages[1].PageText);

            // A missing password and a wrong one must both end in PdfPasswordException rather than
            // in a parser with unreadable pages.
            Assert.Throws<PdfPasswordException>(() => Parse(pdf));
            Assert.Throws<PdfPasswordException>(() => Parse(pdf, "wrong"));
        }

        [Fact]
        public void FileWithoutHeaderIsRejected()
        {
            Assert.Throws<PdfParserException>(() => Parse(Encoding.ASCII.GetBytes("not a pdf file at all")));
        }
    }

    public class DecoderTests
    {
        [Fact]
        public void LzwDecodesTheReferenceExample()
        {
            // the LZWDecode example of the PDF reference: codes 256 45 258 258 65 259 66 257
            var data = new byte[] { 0x80, 0x0B, 0x60, 0x50, 0x22, 0x0C, 0x0C, 0x85, 0x01 };
            var output = new MemoryStream();
            // A null error handler is passed because this well-formed input needs nothing
            // reported.
            new LZWDecoder(null).Decode(data, output);
            Assert.Equal("-----A---B", Encoding.ASCII.GetString(output.ToArray()));
        }

        [Fact]
        public void LzwReportsACodeNotYetDefined()
        {
            // 9-bit codes 65 then 300, which the table does not hold yet
            var data = new byte[] { 0x20, 0xCB, 0x00 };
            var errors = new List<ParsingErrorEventArgs>();
            var output = new MemoryStream();
            // Errors are collected instead of thrown. The output keeps the one character decoded
            // before the bad code, and exactly one error is reported.
            new LZWDecoder((s, e) => errors.Add(e)).Decode(data, output);
            Assert.Equal("A", Encoding.ASCII.GetString(output.ToArray()));
            Assert.Single(errors);
        }

        [Fact]
        public void FaxRowsDecodeOneAndTwoDimensionally()
        {
            // one row of 8 pixels, 2 white, 4 black, 2 white: runs 0111 011 0111 (Group 3, 1-D)
            var row = new byte[1];
            new CCITTFaxDecoder(1, 8, 1).decodeT41D(row, new byte[] { 0x76, 0xE0 }, 0, 1);
            // 0x3C is 00111100: bits 2 to 5, counted from the most significant, are set, so set
            // bits are the black pixels.
            Assert.Equal(0x3C, row[0]);

            // the same row twice in Group 4: horizontal mode against the white line above, then
            // three vertical V0 codes against the first row
            var rows = new byte[2];
            new CCITTFaxDecoder(1, 8, 2).decodeT6(rows, new byte[] { 0x2E, 0xFC }, 0, 2);
            Assert.Equal(new byte[] { 0x3C, 0x3C }, rows);
        }

        [Fact]
        public void PhoneViewerUndoesTiffPredictor()
        {
            // two rows of three one-byte pixels, each pixel after the first stored as the
            // difference to the pixel before it
            var parms = new Dictionary<string, object> { { "/Predictor", "2" }, { "/Columns", "3" } };
            var data = C1.Phone.PdfViewer.PdfObject.DecodePredictor(new byte[] { 10, 5, 5, 20, 1, 255 }, parms);
            // Each byte is added to the one before it in its row, modulo 256. The first row gives
            // 10, 10 + 5 = 15 and 15 + 5 = 20. The second gives 20, 20 + 1 = 21 and 21 + 255 = 276
            // - 256 = 20.
            Assert.Equal(new byte[] { 10, 15, 20, 20, 21, 20 }, data);
        }
    }
}
