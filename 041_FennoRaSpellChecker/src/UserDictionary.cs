using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.IO;
using C1.C1Zip;

namespace FennoRa.SpellChecker
{
    /// <summary>
    /// Represents a dictionary of words added explicitly by the user.
    /// </summary>
    public class UserDictionary : SpellDictionaryBase, ICollection<string>
    {
        // ** fields
        UserDictionaryEntries _entries;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserDictionary"/> class.
        /// </summary>
        /// <param name="spell">The <see cref="C1SpellChecker"/> object that owns this dictionary.</param>
        internal UserDictionary(C1SpellChecker spell) : base(spell)
        {
            _entries = new UserDictionaryEntries();
        }

        // ** object model

        /// <summary>
        /// Adds a word to the dictionary.
        /// </summary>
        /// <param name="word">The word to add.</param>
        /// <returns>True if the word was added successfully, false otherwise.</returns>
        public bool AddWord(string word)
        {
            // This redraws even when the word was already present and nothing changed.
            bool result = _entries.Add(word);
            m_spell.RefreshAllMonitors(true);
            return result; 
        }
        
        /// <summary>
        /// Removes a word from the dictionary.
        /// </summary>
        /// <param name="word">The word to remove.</param>
        /// <returns>True if the word was removed successfully, false otherwise.</returns>
        public bool RemoveWord(string word)
        {
            if (_entries.ContainsKey(word))
            {
                _entries.Remove(word);
                m_spell.RefreshAllMonitors(true);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes all words from this dictionary.
        /// </summary>
        public void Clear()
        {
            _entries.Clear();
            m_spell.RefreshAllMonitors(true);
        }

        /// <summary>
        /// Saves the contents of this user dictionary to a stream.
        /// </summary>
        /// <param name="stream">The stream to save to.</param>
        public void Save(Stream stream)
        {
            _entries.Save(stream);
        }

        /// <summary>
        /// Loads the contents of this user dictionary from a file in IsolatedStorage.
        /// </summary>
        /// <param name="fileName">Path to the file (it should be located in your application's IsolatedStorage folder).</param>
        /// <returns>True if the user dictionary was successfully loaded, false otherwise.</returns>
        public bool LoadFromIsolatedStorage(string fileName)
        {
            try
            {
                using (IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForAssembly())
                {
                    // GetFileNames treats the name as a search pattern, so a name containing
                    // wildcards can match other files.
                    if (iso.GetFileNames(fileName).Length == 0)
                        return false;

                    // The file is read through C1ZStreamReader, so it must have been written
                    // compressed by SaveToIsolatedStorage.
                    using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream(fileName, FileMode.Open, iso))
                    {
                        C1ZStreamReader reader = new C1ZStreamReader(stream);
                        Load(reader);
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Saves the contents of this user dictionary to a file in IsolatedStorage.
        /// </summary>
        /// <param name="fileName">Path to the file (it should be located in your application's IsolatedStorage folder).</param>
        public void SaveToIsolatedStorage(string fileName)
        {
            using (IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForAssembly())
            using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream(fileName, FileMode.Create, iso))
            {
                C1ZStreamWriter zip = new C1ZStreamWriter(stream);
                Save(zip);
                zip.Close();
            }
        }

        // ** implementation

        public override bool Contains(string word)
        {
            // An empty or disabled dictionary never claims a word, even an empty one. So empty
            // words count as correct only when this dictionary has entries.
            if (Enabled && _entries.Count > 0)
            {
                if (string.IsNullOrEmpty(word))
                {
                    return true; // an empty word is assumed to be correct...
                }
                if (_entries.Contains(word))
                {
                    return true;
                }
            }
            return false;
        }

        public override bool Load(Stream stream)
        {
            // Loading adds to the existing words rather than replacing them. The return value
            // depends on the State inherited from the base class, not on what this call read.
            _entries.Load(this, stream);
            m_spell.RefreshAllMonitors(true);
            return State == DictionaryState.Loaded;
        }

        // ** ICollection interface

        void ICollection<string>.Add(string item)
        {
            AddWord(item);
        }
        void ICollection<string>.CopyTo(string[] array, int arrayIndex)
        {
            // Keys come out in the dictionary's internal order, not sorted.
            _entries.Keys.CopyTo(array, arrayIndex);
        }
        int ICollection<string>.Count
        {
            get { return _entries.Count; }
        }
        bool ICollection<string>.IsReadOnly
        {
            get { return false; }
        }
        bool ICollection<string>.Remove(string item)
        {
            return RemoveWord(item);
        }
        IEnumerator<string> System.Collections.Generic.IEnumerable<string>.GetEnumerator() // ICollection<string>.GetEnumerator
        {
            return _entries.Keys.GetEnumerator();
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _entries.Keys.GetEnumerator();
        }
    }
}
