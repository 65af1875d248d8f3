namespace FennoRa.SpellChecker
{
    /// <summary>
    /// Specifies the state of a spell-checking dictionary.
    /// </summary>
    public enum DictionaryState
    {
        /// <summary>
        /// The dictionary is empty.
        /// </summary>
        Empty               = 0,
        /// <summary>
        /// The dictionary was loaded successfully.
        /// </summary>
        Loaded              = 1,
        /// <summary>
        /// The dictionary file was not found.
        /// </summary>
        FileNotFound        = 2,
        /// <summary>
        /// The dictionary file has an invalid format.
        /// </summary>
        InvalidFileFormat   = 3,
        /// <summary>
        /// The password supplied for the dictionary is invalid.
        /// </summary>
        InvalidPassword     = 4,
    }
}
