using System;

namespace FennoRa.SpellChecker
{
    /// <summary>
    /// Specifies what kind of words the spell-checker should ignore.
    /// </summary>
    [Flags]
    public enum IgnoreOptions
    {
        /// <summary>
        /// Perform checking on every word.
        /// </summary>
        None            = 0,
        /// <summary>
        /// Ignore numbers.
        /// </summary>
        Numbers         = 1 << 0,
        /// <summary>
        /// Ignore uppercase words.
        /// </summary>
        UpperCase       = 1 << 1,
        /// <summary>
        /// Ignore words with mixed case.
        /// </summary>
        MixedCase       = 1 << 2,
        /// <summary>
        /// Ignore URLs.
        /// </summary>
        Urls            = 1 << 3,
        /// <summary>
        /// Ignore HTML tags.
        /// </summary>
        HtmlTags        = 1 << 4,
        /// <summary>
        /// Ignore all of the above.
        /// </summary>
        All             = Numbers | UpperCase | MixedCase | Urls | HtmlTags,
        /// <summary>
        /// Use the default ignore options (all of the above except UpperCase).
        /// </summary>
        Default         = Numbers | MixedCase | Urls | HtmlTags, // use default if not specified
    }
}
