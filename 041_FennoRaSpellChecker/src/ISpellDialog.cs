using System.Windows;

namespace FennoRa.SpellChecker
{
    /// <summary>
    /// Provides an interface for the spell-checking dialog that you can use to customize the built-in dialog.
    /// </summary>
    public interface ISpellDialog
    {
        /// <summary>
        /// Initializes the dialog.
        /// </summary>
        /// <param name="spell">The <see cref="C1SpellChecker"/> that the dialog was requested for.</param>
        /// <param name="editor">The <see cref="ISpellCheckableEditor"/> being validated.</param>
        /// <param name="errors">The <see cref="CharRangeList"/> of errors to be checked.</param>
        void Initialize(C1SpellChecker spell, ISpellCheckableEditor editor, CharRangeList errors);
        /// <summary>
        /// Gets the number of spelling errors in the spell-checked object(s).
        /// </summary>
        int ErrorCount { get; }
        /// <summary>
        /// Gets the object being spell-checked.
        /// If you add properties to your dialog, override this method to make to return
        /// the actual <see cref="ISpellCheckableEditor"/> passed to the <see cref="ISpellDialog.Initialize"/> method; that way, the
        /// dialogs can return control to their editors after spell-checking operations are complete.
        /// </summary>
        ISpellCheckableEditor Editor { get; }
    }
}
