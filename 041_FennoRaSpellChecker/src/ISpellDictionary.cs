namespace FennoRa.SpellChecker
{
    /// <summary>
    /// Provides an interface for dictionaries that can validate individual words.
    /// </summary>
    public interface ISpellDictionary
    {
        /// <summary>
        /// Determines whether a word is contained in the dictionary.
        /// </summary>
        /// <param name="word">The word to be validated.</param>
        /// <returns>True if the dictionary contains the word, false otherwise.</returns>
        bool Contains(string word);
    }
}
