using System.Windows.Controls;

namespace FennoRa.SpellChecker
{
    /// <summary>
    /// abstraction layer that allows wrapping any <see cref="System.Windows.Controls"/> object to make it spell-checked capable.
    /// </summary>
    public interface ISpellCheckableEditor
    {
        /// <summary>
        /// Gets or sets the text associated with the editor.
        /// </summary>
        string Text { get; set; }

        /// <summary>
        /// Gets or sets the selected text within the editor.
        /// </summary>
        string SelectedText { get; set; }

        /// <summary>
        /// Gets or sets the starting position of selected text in the editor. 
        /// </summary>
        int SelectionStart { get; set; }

        /// <summary>
        /// Gets or sets the number of characters in the selected text.
        /// </summary>
        int SelectionLength { get; set; }

        /// <summary>
        /// Selects a range of text in the editor.
        /// </summary>
        /// <param name="start">The position of the first character in the current text selection.</param>
        /// <param name="length">The number of characters in the current text selection.</param>
        void Select(int start, int length);

        /// <summary>
        /// Gets the underlying editor control.
        /// </summary>
        Control Control { get;}

        /// <summary>
        /// Gets a value whether the editor has more text to proceed possible spell-checking errors. This method is called for every empty text position
        /// from the editor's main <see cref="SpellCheckableEditor.Text"/> property.
        /// </summary>
        bool HasMoreText();

        /// <summary>
        /// BeginSpell and EndSpell carry no contract in the code shown. They are presumably called
        /// in pairs around a spell-check pass.
        /// </summary>
        void BeginSpell();

        void EndSpell();
    }
}
