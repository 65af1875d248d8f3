/*
 * Holds user-added words as case-sensitive string keys, read from and written to a stream as UTF-8
 * text with one word per line.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace FennoRa.SpellChecker
{
    internal class UserDictionaryEntries : Dictionary<string, bool>
    {
        public bool Add(string word)
        {
            if (!string.IsNullOrEmpty(word)) // empty words are not added!
            {
                word = word.Trim();
                if (word.Length > 0 && !ContainsKey(word))
                {
                    Add(word, true);
                    return true;
                }
            }
            return false;
        }

        // determine whether a word is in the dictionary, considering case-sensitivity
        public bool Contains(string word)
        {
            // An exact match or its lowercase form counts, so a stored "hello" accepts "Hello" and
            // "HELLO", while a stored "Hello" rejects "hello".
            return ContainsKey(word) || ContainsKey(word.ToLower());
        }

        public DictionaryState Load(UserDictionary dictionary, Stream stream)
        {
            StreamReader sr = new StreamReader(stream, Encoding.UTF8);
            while (!sr.EndOfStream)
            {
                // Add drops blank and duplicate lines.
                Add(sr.ReadLine());
            }
            return DictionaryState.Loaded;
        }

        public void Save(Stream stream)
        {
            // save sorted entries, to keep diff small
            List<string> list = new List<string>();
            foreach (string word in Keys)
            {
                list.Add(word);
            }
            list.Sort();

            // write to stream
            StreamWriter sw = new StreamWriter(stream, Encoding.UTF8);
            foreach (string word in list)
            {
                sw.WriteLine(word);
            }
            // The writer is flushed but not disposed, so buffered text reaches the stream and the
            // caller's stream is left open.
            sw.Flush();
        }
    }
}
