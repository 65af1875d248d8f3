using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using C1.C1Zip.ZLib;

namespace C1.C1Zip
{
    /// <summary>
    /// A zip archive in a file or a stream. The entries are read from the central directory when
    /// the archive is opened. An entry that is added is written at once, followed by the central
    /// directory, so the archive is complete after each addition.
    /// </summary>
    public class C1ZipFile : IDisposable
    {
        internal static readonly Encoding OemEncoding = Encoding.GetEncoding(437);

        Stream _stream;
        bool _ownsStream;
        long _directoryOffset;
        C1ZipEntryCollection _entries;

        public C1ZipFile()
        {
            _entries = new C1ZipEntryCollection(this);
        }

        public C1ZipFile(string fileName) : this(fileName, false)
        {
        }

        /// <param name="create">True to create a new archive (an existing file is replaced), false to open one.</param>
        public C1ZipFile(string fileName, bool create) : this()
        {
            if (create)
                Create(new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite), true);
            else
                Open(fileName);
        }

        public C1ZipFile(Stream stream) : this(stream, false)
        {
        }

        /// <param name="create">True to write a new archive into the stream, false to read the one it holds.</param>
        public C1ZipFile(Stream stream, bool create) : this()
        {
            if (create)
                Create(stream, false);
            else
                Open(stream, false);
        }

        /// <summary>
        /// Gets or sets the password that encrypted entries are read with.
        /// </summary>
        public string Password { get; set; }

        public C1ZipEntryCollection Entries
        {
            get { return _entries; }
        }

        public void Open(string fileName)
        {
            Open(new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read), true);
        }

        /// <summary>
        /// Closes the file that the archive was opened from; a stream handed in stays open.
        /// </summary>
        public void Close()
        {
            if (_ownsStream && _stream != null)
                _stream.Close();
            _stream = null;
            _entries.Clear();
        }

        public void Dispose()
        {
            Close();
        }

        void Create(Stream stream, bool ownsStream)
        {
            Close();
            _stream = stream;
            _ownsStream = ownsStream;
            _stream.SetLength(0);
            _directoryOffset = 0;
            WriteDirectory();
        }

        void Open(Stream stream, bool ownsStream)
        {
            Close();
            _stream = stream;
            _ownsStream = ownsStream;

            // the end record is the last 22 bytes, followed by the archive comment if there is one
            int tail = (int)Math.Min(_stream.Length, 22 + 0xFFFF);
            byte[] buf = new byte[tail];
            _stream.Position = _stream.Length - tail;
            ReadFully(buf);
            int pos = tail - 22;
            while (pos >= 0 && BitConverter.ToUInt32(buf, pos) != 0x06054b50)
                pos--;
            if (pos < 0)
                throw new InvalidDataException("The data is not a zip archive.");
            int count = BitConverter.ToUInt16(buf, pos + 10);
            _directoryOffset = BitConverter.ToUInt32(buf, pos + 16);

            _stream.Position = _directoryOffset;
            BinaryReader br = new BinaryReader(_stream);
            for (int i = 0; i < count; i++)
            {
                if (br.ReadUInt32() != 0x02014b50)
                    throw new InvalidDataException("The zip archive's directory is damaged.");
                C1ZipEntry e = new C1ZipEntry(this);
                e._versionMadeBy = br.ReadUInt16();
                br.ReadUInt16(); // version needed
                e._flags = br.ReadUInt16();
                e._method = br.ReadUInt16();
                e._dosTime = br.ReadUInt32();
                e._crc = br.ReadUInt32();
                e._sizeCompressed = br.ReadInt32();
                e._sizeUncompressed = br.ReadInt32();
                int nameLength = br.ReadUInt16();
                int skip = br.ReadUInt16() + br.ReadUInt16(); // extra field and comment
                br.ReadUInt32(); // disk number and internal attributes
                e._externalAttributes = br.ReadUInt32();
                e._offset = br.ReadUInt32();
                e._nameBytes = br.ReadBytes(nameLength);
                br.ReadBytes(skip);
                _entries.List.Add(e);
            }
        }

        /// <summary>
        /// Writes an entry with the rest of the source stream (from its current position) at the
        /// place of the central directory, then the directory after it.
        /// </summary>
        internal void Add(Stream source, string entryName)
        {
            MemoryStream packed = new MemoryStream();
            Crc32 crc = new Crc32();
            long crcValue = 0;
            int size = 0;
            using (DeflateStream deflate = new DeflateStream(packed, CompressionMode.Compress, true))
            {
                byte[] buf = new byte[8192];
                int n;
                while ((n = source.Read(buf, 0, buf.Length)) > 0)
                {
                    crcValue = crc.checkSum(crcValue, buf, 0, n);
                    size += n;
                    deflate.Write(buf, 0, n);
                }
            }

            entryName = entryName.Replace('\\', '/');
            bool ascii = Encoding.UTF8.GetByteCount(entryName) == entryName.Length;
            C1ZipEntry e = new C1ZipEntry(this);
            e._versionMadeBy = 20;
            e._flags = ascii ? 0 : 0x800;
            e._method = size == 0 ? 0 : 8; // an empty entry is stored
            e._dosTime = ToDosTime(DateTime.Now);
            e._crc = (uint)crcValue;
            e._sizeCompressed = size == 0 ? 0 : (int)packed.Length;
            e._sizeUncompressed = size;
            e._externalAttributes = (uint)FileAttributes.Archive;
            e._offset = (uint)_directoryOffset;
            e._nameBytes = Encoding.UTF8.GetBytes(entryName);

            _stream.Position = _directoryOffset;
            BinaryWriter bw = new BinaryWriter(_stream);
            WriteHeader(bw, e, false);
            if (size > 0)
                packed.WriteTo(_stream);
            _directoryOffset = _stream.Position;
            _entries.List.Add(e);
            WriteDirectory();
        }

        void WriteDirectory()
        {
            _stream.Position = _directoryOffset;
            BinaryWriter bw = new BinaryWriter(_stream);
            foreach (C1ZipEntry e in _entries.List)
                WriteHeader(bw, e, true);
            long size = _stream.Position - _directoryOffset;
            bw.Write(0x06054b50);
            bw.Write(0); // disk numbers
            bw.Write((ushort)_entries.Count);
            bw.Write((ushort)_entries.Count);
            bw.Write((uint)size);
            bw.Write((uint)_directoryOffset);
            bw.Write((ushort)0); // comment length
            bw.Flush();
            _stream.SetLength(_stream.Position);
            _stream.Flush();
        }

        static void WriteHeader(BinaryWriter bw, C1ZipEntry e, bool central)
        {
            bw.Write(central ? 0x02014b50 : 0x04034b50);
            if (central)
                bw.Write((ushort)e._versionMadeBy);
            bw.Write((ushort)20); // version needed
            bw.Write((ushort)e._flags);
            bw.Write((ushort)e._method);
            bw.Write(e._dosTime);
            bw.Write(e._crc);
            bw.Write(e._sizeCompressed);
            bw.Write(e._sizeUncompressed);
            bw.Write((ushort)e._nameBytes.Length);
            bw.Write((ushort)0); // extra field
            if (central)
            {
                bw.Write((ushort)0); // comment
                bw.Write(0); // disk number and internal attributes
                bw.Write(e._externalAttributes);
                bw.Write(e._offset);
            }
            bw.Write(e._nameBytes);
        }

        static uint ToDosTime(DateTime t)
        {
            uint date = (uint)(((t.Year - 1980) << 9) | (t.Month << 5) | t.Day);
            uint time = (uint)((t.Hour << 11) | (t.Minute << 5) | (t.Second / 2));
            return (date << 16) | time;
        }

        /// <summary>
        /// Returns the first <paramref name="count"/> bytes of an entry's data (all of it when
        /// count is negative), as stored: compressed, and encrypted if the entry is.
        /// </summary>
        internal byte[] ReadData(C1ZipEntry e, int count)
        {
            _stream.Position = e._offset + 26;
            BinaryReader br = new BinaryReader(_stream);
            int skip = br.ReadUInt16() + br.ReadUInt16(); // name and extra field
            _stream.Position += skip;
            byte[] data = new byte[count < 0 ? e._sizeCompressed : Math.Min(count, e._sizeCompressed)];
            ReadFully(data);
            return data;
        }

        void ReadFully(byte[] buf)
        {
            int read = 0;
            while (read < buf.Length)
            {
                int n = _stream.Read(buf, read, buf.Length - read);
                if (n <= 0)
                    throw new EndOfStreamException();
                read += n;
            }
        }
    }
}
