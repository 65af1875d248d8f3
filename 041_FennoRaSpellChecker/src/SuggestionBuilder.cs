using System.Collections.Generic;

namespace FennoRa.SpellChecker
{
    /// <summary>
    /// Builds lists of suggestions for misspelled words.
    /// </summary>
    internal class SuggestionBuilder
    {
        // members
        private const string COMMON_CHARS   = "'abcdefghijklmnopqrstuvwxyz";                            // en-US
        /// <summary>
        /// These characters are tried only when the common set yields fewer than the maximum number
        /// of suggestions. They cover accented Latin letters and Cyrillic letters.
        /// </summary>
        private const string SPECIAL_CHARS  = "åàáâäçèéêëíîïñóôöõùúûüœæлидерыкпфгаютвянйзоьсмбучхцжшщёэ"; // for foreign words

        C1SpellChecker  _spell;
        string          _word;              // the original bad word, as a lower case string
        int             _len;               // its length
        int             _maxCount;          // max suggestions to return
        char[]          _buffer;            // character buffer used by the methods below...
        WordCasing      _casing;
        char[]          _validChars;
        List<string>    _list;
        static char[]   _commonChars;
        static char[]   _specialChars;

        // ** ctor
        internal SuggestionBuilder(C1SpellChecker spell)
        {
            _spell = spell;
            _list = new List<string>();
        }

        // ** public interface

        public string[] GetSuggestions(string word, int maxCount)
        {
            // save state
            _casing = GetWordCasing(word);
            _len = word.Length;
            _maxCount = maxCount;
            // The buffer has one spare slot because AddChar builds candidates of length _len + 1.
            _buffer = new char[word.Length + 1]; // room for one added char
            _list.Clear();

            // normalize case
            _word = _casing == WordCasing.Lower ? word : word.ToLower();

            // build suggestion list, up to maxCount items
            _validChars = GetCommonChars();
            // The order sets priority: earlier edits fill the list first, and every step stops
            // once maxCount is reached.
            CapitalizeChar();
            SwapChar();
            AddChar();
            DropChar();
            ChangeChar();
            SplitWord();

            // add accents and marks only if needed
            if (_list.Count < _maxCount)
            {
                _validChars = GetSpecialChars();
                AddChar();
                ChangeChar();
            }

            // build result
            string[] result = _list.ToArray();
            // The list is reused between calls, so it is emptied here so it doesn't keep strings
            // from this word.
            _list.Clear();
            return result;
        }

        // ** implementation

        void CapitalizeChar()
        {
            // Only all-lower-case input is tried with a capital first letter, which can match a
            // dictionary entry flagged as a proper noun. The candidate keeps its case instead of
            // passing through FixSuggestionCasing.
            if (_casing == WordCasing.Lower) // fix case when user forgets to capitalize
            {
                _word.CopyTo(0, _buffer, 0, _len);
                _buffer[0] = char.ToUpper(_buffer[0]);
                TryWord(_buffer, _len, true);
            }
        }

        // swap each pair of chars
        void SwapChar()
        {
            for (int i = 0; i < _len - 1; i++)
            {
                _word.CopyTo(0, _buffer, 0, _len);
                // The swap happens only when both characters have the same case, since swapping
                // across cases would move a capital letter.
                if (char.IsUpper(_buffer[i]) == char.IsUpper(_buffer[i+1]))
                {
                    char tmp = _buffer[i];
                    _buffer[i] = _buffer[i+1];
                    _buffer[i+1] = tmp;
                    TryWord(_buffer, _len, false);
                    if (_list.Count >= _maxCount) return;
                }
            }
        }

        // drop one char
        void DropChar()
        {
            // Words of two characters or fewer are never shortened, because dropping one would
            // leave a single letter.
            if (_len > 2)
            {
                for (int i = _len - 1; i >= 0; i--) // start from end to maximize
                {
                    _word.CopyTo(0, _buffer, 0, i);
                    _word.CopyTo(i + 1, _buffer, i, _len - i - 1);
                    TryWord(_buffer, _len - 1, false);
                    if (_list.Count >= _maxCount) return;
                }
            }
        }

        // add a char at every possible location
        void AddChar()
        {
            // Insert positions run from _len down to 0, so the end of the word is tried first. For
            // "cat", positions 3, 2, 1 and 0 are each tried with every valid character.
            for (int i = _len; i >= 0; i--) // do ends first (most common errors)
            {
                foreach (char c in _validChars)
                {
                    _word.CopyTo(0, _buffer, 0, i);
                    _buffer[i] = c;
                    _word.CopyTo(i, _buffer, i + 1, _len - i);
                    TryWord(_buffer, _len + 1, false);
                    if (_list.Count >= _maxCount) return;
                }
            }
        }

        // replace every char with all other chars from the valid char set
        void ChangeChar()
        {
            for (int i = _len - 1; i >= 0; i--)
            {
                foreach (char c in _validChars)
                {
                    if (c != _word[i])
                    {
                        _word.CopyTo(0, _buffer, 0, _len);
                        _buffer[i] = c;
                        TryWord(_buffer, _len, false);
                        if (_list.Count >= _maxCount) return;
                    }
                }
            }
        }

        // split words into two parts
        void SplitWord()
        {
            // Both halves must be at least 2 characters long. For example, "alot" can only split
            // as "al ot", with i = 2.
            if (_len >= 4 && _list.Count < _maxCount)
            {
                for (int i = 2; i < _len - 1; i++)
                {
                    string word1 = _word.Substring(0, i);
                    if (_spell.CheckWord(word1))
                    {
                        string word2 = _word.Substring(i);
                        if (_spell.CheckWord(word2))
                        {
                            var suggestion = string.Format("{0} {1}", FixSuggestionCasing(word1), FixSuggestionCasing(word2));
                            _list.Add(suggestion);
                            if (_list.Count >= _maxCount) return;
                        }
                    }
                }
            }
        }

        // try a character buffer as a suggested word
        void TryWord(char[] buffer, int length, bool keepCasing)
        {
            if (_list.Count < _maxCount)
            {
                string word = new string(buffer, 0, length);
                // The comparison is against the lower-cased original. For Upper or Proper words it
                // runs before casing is restored, so the unchanged word is skipped.
                if (word != _word)
                {
                    if (!keepCasing)
                        word = FixSuggestionCasing(word);
                    // Duplicates are filtered because different edits can produce the same string.
                    // For example, dropping either "l" in "hello" gives "helo".
                    if (!_list.Contains(word) && _spell.CheckWord(word))
                        _list.Add(word); // add to list
                }
            }
        }

        // determine input word casing, convert to normalized
        enum WordCasing { Upper, Lower, Proper, Mixed }
        static WordCasing GetWordCasing(string word)
        {
            int cntLetters = 0;
            int cntUpper = 0;
            bool firstIsUpper = false;
            foreach (char c in word)
            {
                if (char.IsLetter(c))
                {
                    cntLetters++;
                    if (char.IsUpper(c))
                    {
                        cntUpper++;
                        if (cntLetters == 1)
                            firstIsUpper = true;
                    }
                }
            }

            // detect case (uppercase words are boring)
            WordCasing result = WordCasing.Mixed;
            if (cntLetters > 0)
            {
                if (cntUpper == cntLetters)
                {
                    result = WordCasing.Upper;
                }
                else if (cntUpper == 0)
                {
                    result = WordCasing.Lower;
                }
                else if (cntUpper == 1)
                {
                    if (firstIsUpper)
                    {
                        result = WordCasing.Proper;
                    }
                }
            }
            return result;
        }

        // add suggestion capitalization back in
        string FixSuggestionCasing(string word)
        {
            switch (_casing)
            {
                case WordCasing.Upper:
                    word = word.ToUpper();
                    break;
                case WordCasing.Proper:
                    // word[0] throws on an empty string. The callers always pass at least one
                    // character.
                    word = char.ToUpper(word[0]) + word.Substring(1);
                    break;
            }
            return word;
        }

        // build common character set (en-US only for now)
        static char[] GetCommonChars()
        {
            if (_commonChars == null)
            {
                _commonChars = COMMON_CHARS.ToCharArray();
            }
            return _commonChars;
        }

        // build special character list
        static char[] GetSpecialChars()
        {
            if (_specialChars == null)
            {
                _specialChars = SPECIAL_CHARS.ToCharArray();
            }
            return _specialChars;
        }
    }
}
