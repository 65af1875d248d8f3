/*
 * Stores a spelling dictionary as 64-bit hash keys instead of strings. Add and Contains key each
 * word by GetCrc of its lowercase form, and a one-byte flag per key marks words seen only in
 * capitalized form. Load opens a password-protected zip, and LoadFromZip feeds every line of each
 * .words entry through Add and copies prefix and suffix lists from a rules entry into the owning
 * SpellDictionary. The CRC table is built once and shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using C1.C1Zip;

namespace FennoRa.SpellChecker
{
    internal class DictionaryEntries : Dictionary<long, byte>
    {
        public DictionaryEntries(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Flag 0 means a lowercase-initial form was added, and 1 means only capitalized forms
        /// were. Returns false for blank input or a key already at 0; otherwise it writes the flag
        /// and returns true. Adding "Paris" stores 1, a later "paris" lowers it to 0, and from then
        /// on no form changes it.
        /// </summary>
        public bool Add(string word)
        {
            word = word.Trim();
            if (word.Length > 0)
            {
                long crc = GetCrc(word.ToLower());
                byte value;
                if (TryGetValue(crc, out value))
                {
                    if (value == 0)
                        return false; // already in the dictionary...
                }
                this[crc] = (byte)(char.IsUpper(word, 0) ? 1 : 0);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The word must not be null. With flag 1, "Paris" and "PARIS" pass but "paris" fails,
        /// because only the first character is tested.
        /// </summary>
        public bool Contains(string word)
        {
            long crc = GetCrc(word.ToLower());
            byte value;
            if (TryGetValue(crc, out value))
            {
                if (value == 1 && word.Length > 0 && char.IsLower(word, 0))
                    return false; // proper noun is not a word...
                return true;
            }
            return false;
        }

        public DictionaryState Load(SpellDictionary dictionary, string password, Stream stream)
        {
            C1ZipFile zip = new C1ZipFile(stream);
            zip.Password = password;
            return LoadFromZip(dictionary, zip);
        }

        private DictionaryState LoadFromZip(SpellDictionary dictionary, C1ZipFile zip)
        {
            foreach (C1ZipEntry entry in zip.Entries)
            {
                // Any entry failing its password check ends the load with InvalidPassword, and
                // words added from earlier entries stay in place.
                if (!entry.CheckPassword())
                    return DictionaryState.InvalidPassword;

                if (entry.FileName.EndsWith(".words", StringComparison.InvariantCultureIgnoreCase))
                {
                    using (Stream wordsStream = entry.OpenReader())
                    using (StreamReader reader = new StreamReader(wordsStream, Encoding.UTF8))
                    {
                        string line = reader.ReadLine();
                        while (line != null)
                        {
                            // The first token is a stem and each later token a suffix, so the line
                            // "walk ed s" adds walk, walked and walks; doubled separators give
                            // empty tokens, which just re-add the stem.
                            string[] tokens = line.Split(new char[]{'\t', ' '});
                            Add(tokens[0]);
                            for (int n = 1; n < tokens.Length; n++)
                                Add(tokens[0] + tokens[n]);
                            line = reader.ReadLine();
                        }
                    }
                    continue;
                }

                if (string.Compare(entry.FileName, "rules", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    using (Stream wordsStream = entry.OpenReader())
                    using (StreamReader reader = new StreamReader(wordsStream, Encoding.UTF8))
                    {
                        string line = reader.ReadLine();
                        while (line != null)
                        {
                            string[] tokens = line.Split(new char[] { ' ' });
                            if (tokens.Length > 0)
                            {
                                if (tokens[0].StartsWith("IgnorePrefix", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    // Each matching line replaces the whole list, so the last
                                    // IgnorePrefix line wins; IgnoreSuffix below works the same
                                    // way.
                                    dictionary._ignorePrefixes.Clear();
                                    for (int n = 1; n < tokens.Length; n++)
                                        dictionary._ignorePrefixes.Add(tokens[n]);
                                }
                                else if (tokens[0].StartsWith("IgnoreSuffix", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    dictionary._ignoreSuffixes.Clear();
                                    for (int n = 1; n < tokens.Length; n++)
                                        dictionary._ignoreSuffixes.Add(tokens[n]);
                                }
                            }
                            line = reader.ReadLine();
                        }
                    }
                }
            }
            return DictionaryState.Loaded;
        }

        /// <summary>
        /// Puts the CRC-32 in the low 32 bits and GetHashCode in the high 32, so distinct words
        /// share a key only if both values match. Shifting after the cast leaves the low half zero
        /// whatever the sign of the hash.
        /// </summary>
        static long GetCrc(string word)
        {
            uint crc = 0xFFFFFFFF;
            uint[] table = GetCrc32Table();

            for (int pos = 0; pos < word.Length; pos++)
            {
                char c = word[pos];
                // A char is 16 bits, so cz and ca are always 0, but each still runs one table
                // step, so every character advances the CRC four times.
                byte cx = (byte)(c & 0xFF);
                byte cy = (byte)((c >> 8) & 0xFF);
                byte cz = (byte)((c >> 16) & 0xFF);
                byte ca = (byte)((c >> 24) & 0xFF);
                crc = table[(int)((crc ^ cx) & 0xFF)] ^ (crc >> 8);
                crc = table[(int)((crc ^ cy) & 0xFF)] ^ (crc >> 8);
                crc = table[(int)((crc ^ cz) & 0xFF)] ^ (crc >> 8);
                crc = table[(int)((crc ^ ca) & 0xFF)] ^ (crc >> 8);
            }
            crc ^= 0xFFFFFFFF;

            // add hash to be more secure...
            return crc | ((long)word.GetHashCode() << 32);
        }

        // static members

        static volatile uint[] _crcTbl;
        static uint[] GetCrc32Table()
        {
            // The null test is repeated inside the lock, and the table is published only once it
            // is filled, so no thread sees a partly filled array.
            if (_crcTbl == null) lock (typeof(SpellDictionary))
            if (_crcTbl == null)
            {
                uint[] tbl = new uint[256];
                // Start CRC lookup table.  For any byte value, lookup table
                // contains corresponding CRC.
                for (int i = 0; i < 256; i++)
                {
                    uint r = (uint)i;
                    for (int j = 0; j < 8; j++)
                    {
                        r = ((r & 1) > 0) ? (0xEDB88320 ^ (r >> 1)) : (r >> 1);
                    }
                    tbl[i] = r;
                }
                // End CRC lookup table
                _crcTbl = tbl;
            }
            return _crcTbl;
        }
    }
}
