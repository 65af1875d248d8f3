using System.IO;
using Xunit;
using PhoneParser = C1.Phone.PdfViewer.PdfParser;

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
    }
}
