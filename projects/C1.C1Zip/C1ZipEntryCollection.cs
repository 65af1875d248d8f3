using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace C1.C1Zip
{
    /// <summary>
    /// The entries of a <see cref="C1ZipFile"/>, in archive order.
    /// </summary>
    public class C1ZipEntryCollection : IEnumerable<C1ZipEntry>
    {
        C1ZipFile _owner;
        internal List<C1ZipEntry> List = new List<C1ZipEntry>();

        internal C1ZipEntryCollection(C1ZipFile owner)
        {
            _owner = owner;
        }

        public int Count
        {
            get { return List.Count; }
        }

        public C1ZipEntry this[int index]
        {
            get { return List[index]; }
        }

        /// <summary>
        /// Gets the entry of that name, or null when the archive has none.
        /// </summary>
        public C1ZipEntry this[string fileName]
        {
            get { return List.Find(e => e.FileName == fileName); }
        }

        /// <summary>
        /// Compresses the rest of the stream, from its current position, into a new entry.
        /// </summary>
        public void Add(Stream stream, string entryName)
        {
            _owner.Add(stream, entryName);
        }

        /// <summary>
        /// Writes the uncompressed data of an entry to a file.
        /// </summary>
        public void Extract(int index, string destFileName)
        {
            using (Stream source = List[index].OpenReader())
            using (FileStream target = new FileStream(destFileName, FileMode.Create, FileAccess.Write))
            {
                byte[] buf = new byte[8192];
                int n;
                while ((n = source.Read(buf, 0, buf.Length)) > 0)
                    target.Write(buf, 0, n);
            }
        }

        internal void Clear()
        {
            List.Clear();
        }

        public IEnumerator<C1ZipEntry> GetEnumerator()
        {
            return List.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return List.GetEnumerator();
        }
    }
}
