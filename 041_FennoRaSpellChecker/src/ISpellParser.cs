namespace FennoRa.SpellChecker
{
    /// <summary>
    /// Provides an interface for objects that calculate word boundaries within a string.
    /// </summary>
    public interface ISpellParser
    {
        /// <summary>
        /// Gets the next word from a given string.
        /// </summary>
        /// <param name="text">The string to parse.</param>
        /// <param name="start">The position to start searching from.</param>
        /// <param name="ignore">The filter used to ignore uppercase words, numbers, etc.</param>
        /// <param name="previousWord">The previous word in the string.</param>
        /// <returns>A <see cref="CharRange"/> containing the next word in the string; <c>null</c> if no word was found.</returns>
        CharRange GetNextWord(string text, int start, IgnoreOptions ignore, string previousWord);

        /// <summary>
        /// Does any necessary word filtering.
        /// </summary>
        /// <param name="word">The word query.</param>
        /// <returns>A string containing a filtered word.</returns>
        string FilterWord(string word);
    }
}
