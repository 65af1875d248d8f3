using System;
using System.IO;
using Xunit;
using PhoneParser = C1.Phone.PdfViewer.PdfParser;
using PhoneDocumentInfo = C1.Phone.PdfViewer.DocumentInfo;

namespace FennoRa.PdfViewer.Tests
{
    public class PhoneParserTests
    {
        [Fact]
        public void PhoneViewerReadsPagesAndTheirText()
        {
            var parser = new PhoneParser(null);
            parser.Parse(new MemoryStream(PdfFile.Write(new[] { "Hello phone", "Page two" })));

            Assert.Equal(2, parser.Pages.Count);
            // the phone viewer ends each shown string with a space
            Assert.Equal("Hello phone", parser.Pages[0].PageText.Trim());
            Assert.Equal("Page two", parser.Pages[1].PageText.Trim());
        }

        // spaces between the digit pairs of a hex string are skipped; a date may stop after the
        // year or the day, the fields left out taking their first value
        [Fact]
        public void PhoneViewerReadsDocumentInfo()
        {
            var parser = new PhoneParser(null);
            parser.Parse(new MemoryStream(PdfFile.Write(new[] { "Info" }, info: "/Title <48 65 6C 6C 6F> /CreationDate (D:2012) /ModDate (D:20120315)")));

            var info = new PhoneDocumentInfo(parser.Info);
            Assert.Equal("Hello", info.Title);
            Assert.Equal(new DateTime(2012, 1, 1), info.CreationDate);
            Assert.Equal(new DateTime(2012, 3, 15), info.ModDate);
        }
    }
}
