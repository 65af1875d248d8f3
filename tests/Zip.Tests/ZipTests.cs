/*
 * Checks C1ZipFile archives and C1ZStreamWriter/C1ZStreamReader zlib streams. The archive tests
 * write entries from streams into a file or a MemoryStream and read them back by name and by
 * index. They also check a file from another zip tool and confirm that System.IO.Compression can
 * read the output. The stream tests check the header and trailer bytes of the zlib output and read
 * data both from the writer and from files in the output's data folder.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using C1.C1Zip;
using Xunit;

namespace C1.Tests
{
    public class ZipTests
    {
        static string Data(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name);
        }

        /// <summary>
        /// Disposing the StreamReader closes the stream it reads, so each entry reader or zlib
        /// reader passed in is used up.
        /// </summary>
        static string ReadText(Stream stream)
        {
            using (StreamReader sr = new StreamReader(stream))
                return sr.ReadToEnd();
        }

        [Fact]
        public void SeveralEntriesAreZippedAndReadBack()
        {
            string path = Path.GetTempFileName();
            try
            {
                // Disposing the archive opened for writing is what finishes the file before it is
                // reopened for reading.
                using (C1ZipFile zip = new C1ZipFile(path, true))
                {
                    MemoryStream bom = new MemoryStream(Encoding.UTF8.GetPreamble().Concat(Encoding.UTF8.GetBytes("<a/>")).ToArray());
                    bom.Position = 3; // the workbook writer skips the byte-order mark this way
                    zip.Entries.Add(bom, "xl/workbook.xml");
                    // The name uses a backslash, but the expected names below show it is stored as
                    // docs/big.txt.
                    zip.Entries.Add(new MemoryStream(Encoding.UTF8.GetBytes(new string('x', 5000))), @"docs\big.txt");
                    zip.Entries.Add(new MemoryStream(), "empty.txt");
                    zip.Entries.Add(new MemoryStream(Encoding.UTF8.GetBytes("ü")), "überall.txt");
                }

                C1ZipFile read = new C1ZipFile();
                read.Open(path);
                // The expected order shows entries keep the order they were added, and the
                // expected content <a/> shows the first entry holds only the bytes after the
                // stream's position.
                Assert.Equal(new[] { "xl/workbook.xml", "docs/big.txt", "empty.txt", "überall.txt" }, read.Entries.Select(e => e.FileName));
                Assert.Equal("<a/>", ReadText(read.Entries["xl/workbook.xml"].OpenReader()));
                Assert.Equal(5000, read.Entries[1].SizeUncompressed);
                Assert.Equal("", ReadText(read.Entries["empty.txt"].OpenReader()));
                // The indexer gives null for a name that is not in the archive instead of
                // throwing.
                Assert.Null(read.Entries["missing.xml"]);
                string extracted = path + ".txt";
                // Index 3 is überall.txt, so both a non-ASCII name and its UTF-8 content are
                // checked.
                read.Entries.Extract(3, extracted);
                Assert.Equal("ü", File.ReadAllText(extracted));
                File.Delete(extracted);
                read.Close();

                // the framework reads the archive too
                using (ZipArchive archive = ZipFile.OpenRead(path))
                {
                    Assert.Equal(4, archive.Entries.Count);
                    // Lookup uses the forward-slash name, which shows the stored path is the one
                    // other readers expect.
                    Assert.Equal(new string('x', 5000), ReadText(archive.GetEntry("docs/big.txt").Open()));
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void AnArchiveInAStreamIsCompleteWithoutClose()
        {
            MemoryStream ms = new MemoryStream();
            // Neither Close nor Dispose is called, yet the copy taken below must already hold both
            // entries. This means each Add must leave a readable archive in the stream.
            C1ZipFile zip = new C1ZipFile(ms, true);
            zip.Entries.Add(new MemoryStream(new byte[] { 1, 2, 3 }), "a.bin");
            zip.Entries.Add(new MemoryStream(new byte[] { 4 }), "b.bin");

            // ToArray copies the bytes written so far into a separate stream, so the reader never
            // shares the writer's stream.
            C1ZipFile read = new C1ZipFile(new MemoryStream(ms.ToArray()));
            Assert.Equal(2, read.Entries.Count);
            Assert.Equal(4, read.Entries["b.bin"].OpenReader().ReadByte());
        }

        [Fact]
        public void AnInfoZipArchiveGivesFoldersAndPasswordProtectedEntries()
        {
            using (C1ZipFile zip = new C1ZipFile(File.OpenRead(Data("infozip.zip"))))
            {
                // The docs/ entry carries the Directory attribute, while the file entry below does
                // not.
                Assert.NotEqual((FileAttributes)0, zip.Entries["docs/"].Attributes & FileAttributes.Directory);
                C1ZipEntry words = zip.Entries["docs/en.words"];
                Assert.Equal((FileAttributes)0, words.Attributes & FileAttributes.Directory);

                // A wrong password makes CheckPassword return false without throwing. The correct
                // one then lets the entry be read.
                zip.Password = "wrong";
                Assert.False(words.CheckPassword());
                zip.Password = "secret";
                Assert.True(words.CheckPassword());
                Assert.Equal("first words\nsecond words\n", ReadText(words.OpenReader()));
            }
        }

        [Fact]
        public void AFlushedZStreamWriterGivesAZlibStreamThatReadsBack()
        {
            byte[] text = Encoding.UTF8.GetBytes("spell checker user words\n");
            MemoryStream ms = new MemoryStream();
            C1ZStreamWriter writer = new C1ZStreamWriter(ms);
            BinaryWriter bw = new BinaryWriter(writer);
            // Writing in two chunks, 10 bytes and then the rest, checks that separate writes make
            // a single stream.
            bw.Write(text, 0, 10);
            bw.Write(text, 10, text.Length - 10);
            bw.Flush(); // the bitmap tags and the user dictionary flush and never close the writer
            byte[] packed = ms.ToArray();

            // 0x78 is the zlib CMF byte for deflate with a 32K window.
            Assert.Equal(0x78, packed[0]);
            // zlib requires the first two bytes, read as a big-endian number, to be a multiple of
            // 31.
            Assert.Equal(0, ((packed[0] << 8) | packed[1]) % 31);
            // the Adler-32 of the text, as Python's zlib.adler32 gives it
            Assert.Equal(new byte[] { 0x7c, 0x89, 0x09, 0x4e }, packed.Skip(packed.Length - 4).ToArray());
            Assert.Equal(text, Encoding.UTF8.GetBytes(ReadText(new C1ZStreamReader(new MemoryStream(packed)))));

            // a PDF reader skips the header itself
            Assert.Equal(text, Encoding.UTF8.GetBytes(ReadText(new C1ZStreamReader(new MemoryStream(packed, 2, packed.Length - 2), false, false))));
        }

        [Fact]
        public void AZlibStreamFromPythonIsReadAndOtherDataIsRefused()
        {
            using (C1ZStreamReader reader = new C1ZStreamReader(File.OpenRead(Data("python.zlib"))))
                Assert.Equal("Hello from zlib, hello from zlib, hello!\n", ReadText(reader));

            // The exception is thrown by the constructor, so the header is checked before anything
            // is read.
            Assert.Throws<InvalidDataException>(() => new C1ZStreamReader(new MemoryStream(Encoding.ASCII.GetBytes("plain text"))));
        }
    }
}
