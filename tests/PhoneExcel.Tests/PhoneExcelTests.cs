/*
 * Round-trips workbooks through memory. Each test builds a C1XLBook, saves it to a MemoryStream,
 * loads the bytes into a second book and checks what came back. The first test covers numbers,
 * text, an italic 14-point font, a formula and a second named sheet. It then inserts a row to show
 * that a loaded formula's references move with its cells. The second test checks how a collapsed
 * column group and an expanded row group come back as column and row visibility.
 */
using System.IO;
using C1.Phone.Excel;
using Xunit;

namespace C1.Phone.Excel.Tests
{
    public class PhoneExcelTests
    {
        [Fact]
        public void BookRoundTripsThroughXlsx()
        {
            var book = new C1XLBook();
            XLSheet data = book.Sheets[0];
            XLSheet notes = book.Sheets.Add("Notes");
            data[0, 0].Value = 1.5;
            data[1, 0].Value = 2.0;
            data[2, 0].Value = "text";
            var style = new XLStyle(book);
            // The loaded cell must report Italic true and FontSize 14, so the fourth argument is
            // the one that sets italic.
            style.Font = new XLFont("Arial", 14, false, true);
            data[0, 0].Style = style;
            // The formula is given without a leading "=" and comes back in the same form.
            data[3, 0].Formula = "SUM(A1:A2)";
            notes[1, 1].Value = 42.0;

            var stream = new MemoryStream();
            book.Save(stream);
            var back = new C1XLBook();
            // ToArray copies the saved bytes into a new stream positioned at 0, so Load reads from
            // the start without the first stream being rewound.
            back.Load(new MemoryStream(stream.ToArray()));

            Assert.Equal(2, back.Sheets.Count);
            XLSheet d = back.Sheets[0];
            Assert.Equal(1.5, d[0, 0].Value);
            Assert.Equal(2.0, d[1, 0].Value);
            Assert.Equal("text", d[2, 0].Value);
            Assert.True(d[0, 0].Style.Font.Italic);
            Assert.Equal(14f, d[0, 0].Style.Font.FontSize);
            Assert.Equal("SUM(A1:A2)", d[3, 0].Formula);
            Assert.Equal(42.0, back.Sheets["Notes"][1, 1].Value);

            // the loaded formula is parsed into tokens when a row is inserted above it
            d.Rows.Insert(0);
            // The inserted row pushes the formula cell from row 3 to row 4, and its range shifts
            // by one: A1:A2 becomes A2:A3.
            Assert.Equal("SUM(A2:A3)", d[4, 0].Formula);
        }

        [Fact]
        public void CollapsedColumnGroupLeavesTheRowGroupVisible()
        {
            var book = new C1XLBook();
            XLSheet sheet = book.Sheets[0];
            // summary column A left of its collapsed detail columns B and C
            sheet.OutlinesRight = false;
            sheet.Columns[0].Collapsed = true;
            sheet.Columns[1].OutlineLevel = 1;
            sheet.Columns[2].OutlineLevel = 1;
            // an expanded group of rows 1 and 2 above its summary row 3
            sheet.Rows[0].OutlineLevel = 1;
            sheet.Rows[1].OutlineLevel = 1;
            for (int row = 0; row < 3; row++)
                sheet[row, 0].Value = row + 1.0;

            var stream = new MemoryStream();
            book.Save(stream);
            var back = new C1XLBook();
            back.Load(new MemoryStream(stream.ToArray()));

            XLSheet s = back.Sheets[0];
            // After loading, the collapsed group's detail columns are hidden. The row group has no
            // Collapsed flag, so its rows stay visible.
            Assert.False(s.Columns[1].Visible);
            Assert.False(s.Columns[2].Visible);
            Assert.True(s.Rows[0].Visible);
            Assert.True(s.Rows[1].Visible);
        }
    }
}
