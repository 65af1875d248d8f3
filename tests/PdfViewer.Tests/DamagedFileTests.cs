using System.IO;
using System.Text;
using Xunit;
using PhoneParser = C1.Phone.PdfViewer.PdfParser;

namespace FennoRa.PdfViewer.Tests
{
    // damaged files still open in both viewers: the damaged part is left out, the rest is read
    public class DamagedFileTests
    {
        // the same bytes with one piece of text overwritten by another of the same length, so
        // that the cross-reference offsets stay right
        static byte[] Overwrite(byte[] pdf, string text, string with)
        {
            var s = Encoding.ASCII.GetString(pdf);
            int at = s.IndexOf(text);
            Assert.True(at >= 0 && text.Length == with.Length);
            Encoding.ASCII.GetBytes(with).CopyTo(pdf, at);
            return pdf;
        }

        // a page tree without any /MediaBox: the page is read, at the default size
        [Fact]
        public void PageWithoutMediaBoxIsRead()
        {
            var pdf = Overwrite(PdfFile.Write(new[] { "No box" }), "/MediaBox [0 0 612 792]", new string(' ', 23));

            var parser = new PdfParser(null);
            parser.Parse(new MemoryStream(pdf));
            Assert.Equal("No box", parser.Pages[0].PageText);

            var phone = new PhoneParser(null);
            phone.Parse(new MemoryStream(pdf));
            Assert.Equal("No box", phone.Pages[0].PageText.Trim());
        }

        // the second page's object does not start with its number: that page is left out and the
        // first page is read
        [Fact]
        public void ObjectWithBrokenHeaderIsLeftOut()
        {
            var pdf = PdfFile.Write(new[] { "First page", "Second page" });
            pdf = Overwrite(pdf, "\n4 0 obj", "\nX 0 obj");

            var parser = new PdfParser(null);
            parser.Parse(new MemoryStream(pdf));
            Assert.Equal(1, parser.Pages.Count);
            Assert.Equal("First page", parser.Pages[0].PageText);

            var phone = new PhoneParser(null);
            phone.Parse(new MemoryStream(pdf));
            Assert.Equal(1, phone.Pages.Count);
            Assert.Equal("First page", phone.Pages[0].PageText.Trim());
        }
    }
}
