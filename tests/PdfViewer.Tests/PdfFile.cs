/*
 * Collects each PDF object as a byte array whose number is its list position plus one, and writes
 * them after the header while recording each object's offset. Those offsets then form the
 * cross-reference table, and the trailer points at the table. With a password, the owner and user
 * entries and a 5-byte file key come from MD5 and RC4. Each content stream is then encrypted with
 * a key derived from its object number. The damaged-file tests rely on this fixed numbering and on
 * objects being written one after another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using C1.C1Zip;

namespace FennoRa.PdfViewer.Tests
{
    /// <summary>
    /// Writes small PDF files for the parser tests: one text line a page, the first page's content
    /// Flate-compressed (or hex-encoded), optionally encrypted with the standard security handler
    /// (revision 2, 40-bit RC4) under a user password, optionally with a document information
    /// dictionary (not encrypted).
    /// </summary>
    static class PdfFile
    {
        /// <summary>
        /// Fills passwords to 32 bytes in Pad and is the plaintext of the user entry.
        /// </summary>
        static readonly byte[] Padding = {
            0x28, 0xBF, 0x4E, 0x5E, 0x4E, 0x75, 0x8A, 0x41, 0x64, 0x00, 0x4E, 0x56, 0xFF, 0xFA, 0x01, 0x08,
            0x2E, 0x2E, 0x00, 0xB6, 0xD0, 0x68, 0x3E, 0x80, 0x2F, 0x0C, 0xA9, 0xFE, 0x64, 0x53, 0x69, 0x7A };
        /// <summary>
        /// Written as /P and hashed into the key, so both must come from this one value.
        /// </summary>
        const int Permissions = -44;

        public static byte[] Write(string[] pageTexts, string userPassword = null, string firstFilter = "/FlateDecode", string info = null)
        {
            // A fixed 16-byte file ID, written twice in /ID and hashed into the key.
            var id = Encoding.ASCII.GetBytes("0123456789abcdef");
            byte[] owner = null, user = null, key = null;
            if (userPassword != null)
            {
                // keyLength 5 uses only the first 5 of the 16 MD5 bytes as the RC4 key.
                owner = Rc4(Md5(Pad("owner")), 5, Pad(userPassword));
                key = new byte[5];
                // The file key is the first 5 bytes of MD5 over the padded password, the owner
                // entry, the four bytes of P and the ID.
                Array.Copy(Md5(Concat(Pad(userPassword), owner, BitConverter.GetBytes(Permissions), id)), key, 5);
                user = Rc4(key, 5, Padding);
            }

            // With two pages, the page objects are 3 and 4, the font is 5, and the contents are 6
            // and 7.
            int pages = pageTexts.Length, fontId = 3 + pages, firstContent = fontId + 1;
            var objects = new List<byte[]>();
            var kids = new StringBuilder();
            for (int i = 0; i < pages; i++)
                kids.Append(3 + i).Append(" 0 R ");
            objects.Add(Ascii("<< /Type /Catalog /Pages 2 0 R >>"));
            objects.Add(Ascii("<< /Type /Pages /Kids [" + kids + "] /Count " + pages + " /MediaBox [0 0 612 792] >>"));
            for (int i = 0; i < pages; i++)
                objects.Add(Ascii("<< /Type /Page /Parent 2 0 R /Resources << /Font << /F1 " + fontId + " 0 R >> >> /Contents " + (firstContent + i) + " 0 R >>"));
            objects.Add(Ascii("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>"));
            for (int i = 0; i < pages; i++)
            {
                var content = Ascii("BT /F1 12 Tf 72 700 Td (" + pageTexts[i] + ") Tj ET");
                string filter = "";
                if (i == 0)
                {
                    // The hex text ends with ">", the end-of-data mark of ASCIIHexDecode. Any
                    // other filter name gets Flate data.
                    content = firstFilter == "/ASCIIHexDecode" ? Ascii(Hex(content) + ">") : Deflate(content);
                    filter = " /Filter " + firstFilter;
                }
                if (key != null)
                    content = Rc4(ObjectKey(key, firstContent + i), 10, content);
                // /Length is taken after filtering and encryption, so it matches the bytes in the
                // stream.
                objects.Add(Concat(Ascii("<< /Length " + content.Length + filter + " >>\nstream\n"), content, Ascii("\nendstream")));
            }
            string trailerExtra = "";
            if (key != null)
            {
                objects.Add(Ascii("<< /Filter /Standard /V 1 /R 2 /O <" + Hex(owner) + "> /U <" + Hex(user) + "> /P " + Permissions + " >>"));
                // The dictionary was just added, so its object number equals the list's new count.
                trailerExtra = " /Encrypt " + objects.Count + " 0 R /ID [<" + Hex(id) + "> <" + Hex(id) + ">]";
            }
            if (info != null)
            {
                objects.Add(Ascii("<< " + info + " >>"));
                trailerExtra += " /Info " + objects.Count + " 0 R";
            }

            var pdf = new MemoryStream();
            Append(pdf, Ascii("%PDF-1.4\n"));
            var offsets = new List<long>();
            for (int i = 0; i < objects.Count; i++)
            {
                // The offset is taken before the "n 0 obj" line, which is where a reader expects
                // the object to start.
                offsets.Add(pdf.Position);
                Append(pdf, Ascii((i + 1) + " 0 obj\n"));
                Append(pdf, objects[i]);
                Append(pdf, Ascii("\nendobj\n"));
            }
            long xref = pdf.Position;
            // The size is one more than the object count, for entry 0, the free head with
            // generation 65535.
            var table = new StringBuilder("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
            foreach (var offset in offsets)
                table.Append(offset.ToString("D10")).Append(" 00000 n \n");
            // startxref holds the position of the "xref" keyword itself.
            table.Append("trailer\n<< /Size " + (objects.Count + 1) + " /Root 1 0 R" + trailerExtra + " >>\nstartxref\n" + xref + "\n%%EOF\n");
            Append(pdf, Ascii(table.ToString()));
            return pdf.ToArray();
        }

        static byte[] ObjectKey(byte[] key, int objectNumber)
        {
            // Appends the object number's three low bytes, least significant first, and a zero
            // generation. Object 6 adds 06 00 00 00 00.
            return Md5(Concat(key, new[] { (byte)objectNumber, (byte)(objectNumber >> 8), (byte)(objectNumber >> 16), (byte)0, (byte)0 }));
        }

        static byte[] Pad(string password)
        {
            var result = new byte[32];
            var bytes = Encoding.ASCII.GetBytes(password);
            // The password must fit in 32 ASCII bytes; Padding fills the rest of the buffer.
            Array.Copy(bytes, result, bytes.Length);
            Array.Copy(Padding, 0, result, bytes.Length, 32 - bytes.Length);
            return result;
        }

        /// <summary>
        /// Builds the RC4 state from the first keyLength key bytes, then XORs the data with the
        /// keystream. The same call decrypts.
        /// </summary>
        static byte[] Rc4(byte[] key, int keyLength, byte[] data)
        {
            var s = new byte[256];
            for (int i = 0; i < 256; i++) s[i] = (byte)i;
            for (int i = 0, j = 0; i < 256; i++)
            {
                j = (j + s[i] + key[i % keyLength]) & 255;
                var t = s[i]; s[i] = s[j]; s[j] = t;
            }
            var result = new byte[data.Length];
            for (int n = 0, i = 0, j = 0; n < data.Length; n++)
            {
                i = (i + 1) & 255;
                j = (j + s[i]) & 255;
                var t = s[i]; s[i] = s[j]; s[j] = t;
                result[n] = (byte)(data[n] ^ s[(s[i] + s[j]) & 255]);
            }
            return result;
        }

        static byte[] Md5(byte[] data)
        {
            using (var md5 = MD5.Create())
                return md5.ComputeHash(data);
        }

        internal static byte[] Deflate(byte[] data)
        {
            var ms = new MemoryStream();
            var zip = new C1ZStreamWriter(ms);
            zip.Write(data, 0, data.Length);
            // Flushes so that the compressed bytes buffered in the writer reach ms before ToArray.
            zip.Flush();
            return ms.ToArray();
        }

        static byte[] Concat(params byte[][] parts)
        {
            var ms = new MemoryStream();
            foreach (var part in parts)
                ms.Write(part, 0, part.Length);
            return ms.ToArray();
        }

        static void Append(Stream stream, byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
        }

        static byte[] Ascii(string text)
        {
            return Encoding.ASCII.GetBytes(text);
        }

        static string Hex(byte[] bytes)
        {
            // Gives uppercase hex digits, two per byte, with BitConverter's dashes removed.
            return BitConverter.ToString(bytes).Replace("-", "");
        }
    }
}
