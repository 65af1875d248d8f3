using System;
using System.IO;
using System.IO.Compression;
using C1.C1Zip.ZLib;

namespace C1.C1Zip
{
    /// <summary>
    /// Writes a zlib stream (RFC 1950): a two-byte header, the deflated data and the Adler-32 of
    /// the data. The callers flush once they have written everything and do not always close
    /// the writer, so a flush ends the zlib stream.
    /// </summary>
    public class C1ZStreamWriter : Stream
    {
        Stream _baseStream;
        MemoryStream _packed;
        DeflateStream _deflate;
        long _adler = 1;
        bool _ended;
        readonly Adler32 _checksum = new Adler32();

        public C1ZStreamWriter(Stream baseStream)
        {
            _baseStream = baseStream;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (_deflate == null)
            {
                _packed = new MemoryStream();
                _deflate = new DeflateStream(_packed, CompressionMode.Compress, true);
                _adler = 1;
            }
            _adler = _checksum.checkSum(_adler, buffer, offset, count);
            _deflate.Write(buffer, offset, count);
        }

        public override void Flush()
        {
            if (_deflate != null)
                End();
            _baseStream.Flush();
        }

        // writes the header, the deflated data and the checksum
        void End()
        {
            if (_deflate != null)
                _deflate.Dispose();
            _baseStream.WriteByte(0x78);
            _baseStream.WriteByte(0x9C);
            if (_packed == null || _packed.Length == 0)
            {
                // no data: one empty final block
                _baseStream.WriteByte(0x03);
                _baseStream.WriteByte(0x00);
            }
            else
                _packed.WriteTo(_baseStream);
            for (int shift = 24; shift >= 0; shift -= 8)
                _baseStream.WriteByte((byte)(_adler >> shift));
            _deflate = null;
            _packed = null;
            _ended = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _baseStream != null)
            {
                if (_deflate != null || !_ended)
                    End();
                _baseStream.Close();
                _baseStream = null;
            }
            base.Dispose(disposing);
        }

        public override bool CanRead { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return _baseStream != null; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }
        public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }
    }
}
