/*
 * Saves workbooks to xlsx files or streams, loads them into a new book and checks that values,
 * styles, formulas, hyperlinks and print settings come back. Formulas are also tested through
 * their binary token form: text to bytes, then back to the same text. A package is built by hand
 * from raw XML parts to test shared strings with rich text and shared formulas. WithPart rewrites
 * one part of that package so it is encoded the way Excel writes it. Temp files are deleted in
 * finally blocks, and saved streams are reloaded from a fresh stream over their bytes.
 */
using System;
using System.IO;
using System.Text;
using C1.C1Zip;
using FennoRa.Excel.Tokens;
using Xunit;

namespace FennoRa.Excel.Tests
{
    public class ExcelTests
    {
        /// <summary>
        /// The path is built from a GUID without hyphens in the temp folder, so tests running at
        /// the same time do not write to the same file.
        /// </summary>
        static string TempFile(string extension)
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
        }

        [Fact]
        public void BookRoundTripsThroughXlsx()
        {
            var book = new C1XLBook();
            // A new book already holds one sheet, and this test renames it. The second sheet is
            // added by name, and both names are used to find the sheets after loading.
            XLSheet data = book.Sheets[0];
            data.Name = "Data";
            XLSheet notes = book.Sheets.Add("Notes");
            // Cells are indexed as [row, column] from zero, so data[0, 1] is B1 and data[3, 0] is
            // A4, which is just below the summed range A1:A3.
            data[0, 0].Value = 1.5;
            data[1, 0].Value = 2.0;
            data[2, 0].Value = 3.25;
            data[0, 1].Value = "Label";
            // The third XLFont argument is the one checked later as Bold. Together with the size
            // of 12 and the "0.00" format, it is read back from A1 after loading.
            var style = new XLStyle(book);
            style.Font = new XLFont("Arial", 12, true, false);
            style.Format = "0.00";
            data[0, 0].Style = style;
            data[3, 0].Formula = "SUM(A1:A3)";
            notes[0, 0].Value = "Second sheet";
            notes[1, 1].Value = 42.0;
            // This formula refers to another sheet by name and must come back exactly as written.
            notes[2, 0].Formula = "Data!A1*2";

            string path = TempFile(".xlsx");
            try
            {
                book.Save(path);
                var back = new C1XLBook();
                // The file is loaded into a fresh book, so every value read back has passed
                // through the saved xlsx.
                back.Load(path);

                Assert.Equal(2, back.Sheets.Count);
                XLSheet d = back.Sheets["Data"], n = back.Sheets["Notes"];
                Assert.Equal(1.5, d[0, 0].Value);
                Assert.Equal(2.0, d[1, 0].Value);
                Assert.Equal(3.25, d[2, 0].Value);
                Assert.Equal("Label", d[0, 1].Value);
                Assert.True(d[0, 0].Style.Font.Bold);
                Assert.Equal(12f, d[0, 0].Style.Font.FontSize);
                Assert.Equal("0.00", d[0, 0].Style.Format);
                Assert.Equal("SUM(A1:A3)", d[3, 0].Formula);
                Assert.Equal("Second sheet", n[0, 0].Value);
                Assert.Equal(42.0, n[1, 1].Value);
                Assert.Equal("Data!A1*2", n[2, 0].Formula);

                // inserting a row reparses the loaded formulas and moves their references
                d.Rows.Insert(0);
                // Inserting row 0 moves the formula cell from row 3 to row 4 and shifts its range
                // down one row: A1:A3 becomes A2:A4.
                Assert.Equal("SUM(A2:A4)", d[4, 0].Formula);
                d.Columns.Insert(0);
                // Inserting column 0 moves the cell to column 1 and shifts the range right: A2:A4
                // becomes B2:B4.
                Assert.Equal("SUM(B2:B4)", d[4, 1].Formula);
                d.Rows.RemoveAt(0);
                // Removing row 0 brings the cell back to row 3 and moves the references up: B2:B4
                // becomes B1:B3.
                Assert.Equal("SUM(B1:B3)", d[3, 1].Formula);
            }
            finally
            {
                // The file is deleted in finally, so it goes even when an assert fails.
                File.Delete(path);
            }
        }

        [Fact]
        public void PaperSizeAndLinksSurviveSave()
        {
            var book = new C1XLBook();
            XLSheet sheet = book.Sheets[0];
            // The paper kind is set as a plain number, and the test checks only that the same
            // number survives the save.
            sheet.PrintSettings.PaperKind = 9;
            // one link in A1, B1 and A2, none in B2
            sheet[0, 0].Hyperlink = sheet[0, 1].Hyperlink = sheet[1, 0].Hyperlink = "http://127.0.0.1/";
            sheet[1, 1].Value = "no link";

            var saved = new MemoryStream();
            // Save leaves the stream at its end. ToArray copies every byte anyway, and the new
            // MemoryStream starts at zero for Load.
            book.Save(saved);
            var back = new C1XLBook();
            back.Load(new MemoryStream(saved.ToArray()));
            sheet = back.Sheets[0];
            Assert.Equal(9, sheet.PrintSettings.PaperKind);
            // B1 and A2 are read back to show that the link shared by several cells survives. B2's
            // null shows that a cell without a link does not pick one up from its neighbours.
            Assert.Equal("http://127.0.0.1/", sheet[0, 1].Hyperlink);
            Assert.Equal("http://127.0.0.1/", sheet[1, 0].Hyperlink);
            Assert.Null(sheet[1, 1].Hyperlink);
        }
    
        /// <summary>
        /// Formulas are parsed into tokens, written in their binary form and read back.
        /// </summary>
        [Theory]
        [InlineData("SUM(A1:AB2)*2")]
        [InlineData("IF(A1>0,\"pos\",\"neg\")")]
        [InlineData("ROUND(Notes!B3/4,2)")]
        [InlineData("CONCATENATE(\"say \"\"hi\"\"\",TRUE,-$C$5)")]
        [InlineData("SUM({1,2;3,4})-Total")]
        [InlineData("AVERAGE(A1,B2:C3,7.5)^2<>MYFUNC(1)")]
        [InlineData("#DIV/0!+1")]
        [InlineData("-ABS(40000)")]
        public void FormulaSurvivesItsBinaryForm(string text)
        {
            var book = new C1XLBook();
            book.Sheets.Add("Notes");
            // The Notes sheet and the name Total give "Notes!B3" and "-Total" in the cases above a
            // sheet and a defined name to resolve to.
            book.NamedRanges.Add("Total", new XLCellRange(book.Sheets[0], 0, 1, 0, 0));
            var formula = new BiffFormula(book.Sheets[0]);
            formula.Text = text;
            // The first two bytes of Data hold a length. The assert checks that this length equals
            // GetLength of the token stack built straight from the same text.
            byte[] data = formula.Data;
            Assert.Equal(BitConverter.ToUInt16(data, 0), BiffFormula.GetLength(BiffFormula.ToStack(book.Sheets[0], text, FormulaType.Cell)));

            // The two length bytes are dropped, and Parse receives the remaining bytes and the
            // length as separate arguments.
            byte[] tokens = new byte[data.Length - 2];
            Array.Copy(data, 2, tokens, 0, tokens.Length);
            var read = BiffFormula.Parse(tokens, book, BitConverter.ToUInt16(data, 0));
            // The text made from the parsed tokens must match the input exactly, including doubled
            // quotes, $ signs, the array constant's separators and the error literal.
            Assert.Equal(text, BiffFormula.ToString(read));
        }
    
        const string Main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
        const string Rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        const string PackageRel = "http://schemas.openxmlformats.org/package/2006/relationships";

        /// <summary>
        /// A workbook whose parts are written here by hand: shared strings with a rich text
        /// string, a style sheet, and a sheet with a shared formula over B1:B3.
        /// </summary>
        static byte[] HandWrittenXlsx()
        {
            // The array holds pairs of part name and XML text, and the loop below takes them two
            // at a time.
            var parts = new[]
            {
                "[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">" +
                    "<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/>" +
                    "<Default Extension=\"xml\" ContentType=\"application/xml\"/>" +
                    "<Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/>" +
                    "<Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/>" +
                    "<Override PartName=\"/xl/styles.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.styles+xml\"/>" +
                    "<Override PartName=\"/xl/sharedStrings.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sharedStrings+xml\"/></Types>",
                "_rels/.rels", "<Relationships xmlns=\"" + PackageRel + "\">" +
                    "<Relationship Id=\"rId1\" Type=\"" + Rel + "/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>",
                "xl/_rels/workbook.xml.rels", "<Relationships xmlns=\"" + PackageRel + "\">" +
                    "<Relationship Id=\"rId1\" Type=\"" + Rel + "/worksheet\" Target=\"worksheets/sheet1.xml\"/>" +
                    "<Relationship Id=\"rId2\" Type=\"" + Rel + "/styles\" Target=\"styles.xml\"/>" +
                    "<Relationship Id=\"rId3\" Type=\"" + Rel + "/sharedStrings\" Target=\"sharedStrings.xml\"/></Relationships>",
                "xl/workbook.xml", "<workbook xmlns=\"" + Main + "\" xmlns:r=\"" + Rel + "\">" +
                    "<sheets><sheet name=\"Calc\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>",
                "xl/styles.xml", "<styleSheet xmlns=\"" + Main + "\">" +
                    "<fonts count=\"1\"><font><sz val=\"11\"/><name val=\"Calibri\"/></font></fonts>" +
                    "<fills count=\"1\"><fill><patternFill patternType=\"none\"/></fill></fills>" +
                    "<borders count=\"1\"><border><left/><right/><top/><bottom/><diagonal/></border></borders>" +
                    "<cellStyleXfs count=\"1\"><xf numFmtId=\"0\" fontId=\"0\" fillId=\"0\" borderId=\"0\"/></cellStyleXfs>" +
                    "<cellXfs count=\"1\"><xf numFmtId=\"0\" fontId=\"0\" fillId=\"0\" borderId=\"0\" xfId=\"0\"/></cellXfs></styleSheet>",
                "xl/sharedStrings.xml", "<sst xmlns=\"" + Main + "\" count=\"2\" uniqueCount=\"2\"><si><t>plain</t></si>" +
                    "<si><r><rPr><b/><sz val=\"11\"/><rFont val=\"Calibri\"/></rPr><t>Bold</t></r>" +
                    "<r><rPr><i/><sz val=\"11\"/><rFont val=\"Calibri\"/></rPr><t xml:space=\"preserve\"> italic</t></r></si></sst>",
                "xl/worksheets/sheet1.xml", "<worksheet xmlns=\"" + Main + "\" xmlns:r=\"" + Rel + "\"><sheetData>" +
                    "<row r=\"1\"><c r=\"A1\"><v>1</v></c><c r=\"B1\"><f t=\"shared\" ref=\"B1:B3\" si=\"0\">A1*2+$A$1</f><v>3</v></c><c r=\"C1\" t=\"s\"><v>0</v></c></row>" +
                    "<row r=\"2\"><c r=\"A2\"><v>2</v></c><c r=\"B2\"><f t=\"shared\" si=\"0\"/><v>5</v></c><c r=\"C2\" t=\"s\"><v>1</v></c></row>" +
                    "<row r=\"3\"><c r=\"A3\"><v>3</v></c><c r=\"B3\"><f t=\"shared\" si=\"0\"/><v>7</v></c></row>" +
                    "</sheetData></worksheet>",
            };
            var ms = new MemoryStream();
            // leaveOpen is true, so disposing the archive writes its directory into ms without
            // closing it. ToArray runs only after the using block, when the package is complete.
            using (var zip = new System.IO.Compression.ZipArchive(ms, System.IO.Compression.ZipArchiveMode.Create, true))
            {
                for (int i = 0; i < parts.Length; i += 2)
                {
                    // UTF8Encoding(false) writes each part's XML without a byte-order mark.
                    using (var w = new StreamWriter(zip.CreateEntry(parts[i]).Open(), new UTF8Encoding(false)))
                        w.Write(parts[i + 1]);
                }
            }
            return ms.ToArray();
        }

        [Fact]
        public void HandWrittenXlsxLoads()
        {
            var book = new C1XLBook();
            book.Load(new MemoryStream(HandWrittenXlsx()));

            XLSheet sheet = book.Sheets["Calc"];
            // The B column's cached values 3, 5 and 7 each equal A*2+1. A3 is read at [2, 0] and
            // comes back as the double 3.0.
            Assert.Equal(3.0, sheet[2, 0].Value);
            Assert.Equal("plain", sheet[0, 2].Value);
            // Text joins the runs "Bold" and " italic", keeping the preserved leading space. Value
            // holds the same string in RTF form.
            Assert.Equal("Bold italic", sheet[1, 2].Text);
            Assert.StartsWith(@"{\rtf1", (string)sheet[1, 2].Value);

            // the cells of a shared formula take their text from the anchor's tokens
            Assert.Equal("A1*2+$A$1", sheet[0, 1].Formula);
            // Only B1 carries formula text. B2 and B3 share it through si 0: the relative A1 moves
            // down one row per row below the anchor, and $A$1 stays fixed.
            Assert.Equal("A2*2+$A$1", sheet[1, 1].Formula);
            Assert.Equal("A3*2+$A$1", sheet[2, 1].Formula);

            // saved again: the rich text keeps its runs and the shared formula its cells
            var saved = new MemoryStream();
            book.Save(saved);
            var back = new C1XLBook();
            back.Load(new MemoryStream(saved.ToArray()));
            sheet = back.Sheets["Calc"];
            Assert.Equal("Bold italic", sheet[1, 2].Text);
            Assert.Equal("A3*2+$A$1", sheet[2, 1].Formula);
            // Setting the RTF on a new XLRichText gives runs keyed by character offset. Offset 0
            // starts "Bold", and offset 4 starts " italic", since "Bold" is four characters long.
            var rich = new XLRichText(back);
            rich.Rtf = (string)sheet[1, 2].Value;
            Assert.Equal(new[] { 0, 4 }, rich.Runs.Keys);
            // Each run's value indexes the book's font list, so the first run's font must be bold
            // and the second run's italic.
            Assert.True(back._fonts[rich.Runs[0]].Bold);
            Assert.True(back._fonts[rich.Runs[4]].Italic);
        }

        /// <summary>
        /// The hand-written workbook with the text of one part changed.
        /// </summary>
        static byte[] WithPart(byte[] xlsx, string name, Func<string, string> change)
        {
            // The bytes are copied into an expandable MemoryStream because Update mode rewrites
            // the archive inside the stream.
            var ms = new MemoryStream();
            ms.Write(xlsx, 0, xlsx.Length);
            using (var zip = new System.IO.Compression.ZipArchive(ms, System.IO.Compression.ZipArchiveMode.Update, true))
            {
                var entry = zip.GetEntry(name);
                string text;
                using (var r = new StreamReader(entry.Open()))
                    text = r.ReadToEnd();
                // The entry is read whole before it is deleted, so change receives the full
                // original text. A new entry of the same name then takes the changed text.
                entry.Delete();
                using (var w = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false)))
                    w.Write(change(text));
            }
            return ms.ToArray();
        }

        [Fact]
        public void ExcelsSharedFormulaNumbersAndEscapesLoad()
        {
            // As Excel writes them: si numbers the shared formulas only, so the array formula in
            // A1 takes none, and a preserved string escapes its carriage return as _x000D_.
            byte[] xlsx = WithPart(HandWrittenXlsx(), "xl/worksheets/sheet1.xml",
                s => s.Replace("<c r=\"A1\"><v>1</v></c>", "<c r=\"A1\"><f t=\"array\" ref=\"A1\">ABS(1)</f><v>1</v></c>"));
            xlsx = WithPart(xlsx, "xl/sharedStrings.xml",
                s => s.Replace("<t>plain</t>", "<t xml:space=\"preserve\">two_x000D_lines</t>"));
            var book = new C1XLBook();
            book.Load(new MemoryStream(xlsx));

            XLSheet sheet = book.Sheets["Calc"];
            Assert.Equal("A2*2+$A$1", sheet[1, 1].Formula);
            Assert.Equal("A3*2+$A$1", sheet[2, 1].Formula);
            // The _x000D_ in the preserved string comes back as a single carriage return.
            Assert.Equal("two\rlines", sheet[0, 2].Value);

            // saved again, the shared formula still finds its cells
            var saved = new MemoryStream();
            book.Save(saved);
            var back = new C1XLBook();
            back.Load(new MemoryStream(saved.ToArray()));
            Assert.Equal("A3*2+$A$1", back.Sheets["Calc"][2, 1].Formula);
            // The array formula in A1 keeps its own text through the save, next to the shared
            // formula below it.
            Assert.Equal("ABS(1)", back.Sheets["Calc"][0, 0].Formula);
        }

        [Fact]
        public void WidthsConvertWithTheFractionOfADigitThatTheDefaultFontGives()
        {
            // Arial 6 gives 67 twips per character, a digit of 67 / 72 pixels
            var book = new C1XLBook();
            book.DefaultFont = new XLFont("Arial", 6);
            // 1440 twips make one inch. The expected 103 matches 96 pixels divided by a digit
            // width of 67/72 pixels: 96 × 72 / 67 ≈ 103.2.
            Assert.Equal(103, book.TwipsToChars(1440));
            Assert.Equal(120, book.CharsToTwips(10));
        }
    }
}
