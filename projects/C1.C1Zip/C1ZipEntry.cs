using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using C1.C1Zip.ZLib;

namespace C1.C1Zip
{
    /// <summary>
    /// An entry of a <see cref="C1ZipFile"/>, as its central directory describes it.
    /// </summary>
    public class C1ZipEntry
    {
        C1ZipFile _owner;
        internal int _versionMadeBy;
        internal int _flags;
        internal int _method;
        internal uint _dosTime;
        internal uint _crc;
        internal int _sizeCompressed;
        internal int _sizeUncompressed;
        internal uint _externalAttributes;
        internal uint _offset;
        internal byte[] _nameBytes;

        internal C1ZipEntry(C1ZipFile owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Gets the entry's name in the archive, folders separated by '/'.
        /// </summary>
        public string FileName
        {
            get { return ((_flags & 0x800) != 0 ? Encoding.UTF8 : C1ZipFile.OemEncoding).GetString(_nameBytes); }
        }

        public int SizeUncompressed
        {
            get { return _sizeUncompressed; }
        }

        /// <summary>
        /// Gets the file attributes kept in the archive; a folder entry has
        /// <see cref="FileAttributes.Directory"/>.
        /// </summary>
        public FileAttributes Attributes
        {
            get
            {
                // the low byte holds the MS-DOS attributes, whatever system wrote the archive
                FileAttributes attributes = (FileAttributes)(_externalAttributes & 0xFF);
                if (FileName.EndsWith("/"))
                    attributes |= FileAttributes.Directory;
                return attributes;
            }
        }

        bool Encrypted
        {
            get { return (_flags & 1) != 0; }
        }

        /// <summary>
        /// Returns whether the archive's password opens this entry (always true for an entry
        /// that is not encrypted).
        /// </summary>
        public bool CheckPassword()
        {
            if (!Encrypted)
                return true;
            byte[] header = _owner.ReadData(this, 12);
            new PasswordKeys(_owner.Password).Decrypt(header);
            // the last byte of the encryption header repeats the high byte of the CRC, or of the
            // time when the CRC follows the data
            byte check = (_flags & 8) != 0 ? (byte)(_dosTime >> 8) : (byte)(_crc >> 24);
            return header[11] == check;
        }

        /// <summary>
        /// Returns a stream with the entry's uncompressed data.
        /// </summary>
        public Stream OpenReader()
        {
            byte[] data = _owner.ReadData(this, -1);
            int start = 0;
            if (Encrypted)
            {
                new PasswordKeys(_owner.Password).Decrypt(data);
                start = 12;
            }
            MemoryStream ms = new MemoryStream(data, start, data.Length - start, false);
            switch (_method)
            {
                case 0:
                    return ms;
                case 8:
                    return new DeflateStream(ms, CompressionMode.Decompress);
                default:
                    throw new NotSupportedException("The entry " + FileName + " uses compression method " + _method + ".");
            }
        }

        /// <summary>
        /// The keys of the zip format's traditional password encryption.
        /// </summary>
        class PasswordKeys
        {
            uint _key0 = 0x12345678, _key1 = 0x23456789, _key2 = 0x34567890;

            public PasswordKeys(string password)
            {
                foreach (byte b in C1ZipFile.OemEncoding.GetBytes(password ?? string.Empty))
                    Update(b);
            }

            void Update(byte b)
            {
                _key0 = Crc32.Update(_key0, b);
                _key1 = (_key1 + (_key0 & 0xFF)) * 134775813 + 1;
                _key2 = Crc32.Update(_key2, (byte)(_key1 >> 24));
            }

            public void Decrypt(byte[] data)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    uint t = _key2 | 2;
                    byte b = (byte)(data[i] ^ (byte)((t * (t ^ 1)) >> 8));
                    data[i] = b;
                    Update(b);
                }
            }
        }
    }
}
