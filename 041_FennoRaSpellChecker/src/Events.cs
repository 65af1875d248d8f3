using System;
using System.ComponentModel;
using System.Windows.Controls;

namespace FennoRa.SpellChecker
{
    /// <summary>
    /// Provides data for the <see cref="C1SpellChecker.BadWord"/> event.
    /// </summary>
    public class BadWordEventArgs : EventArgs
    {
        /// <summary>
        /// Cancel starts false, so a handler that leaves it alone lets the check go on.
        /// </summary>
        private Control _dialog, _control;
        private CharRange _error;
        private CharRangeList _errors;
        private bool _cancel;

        /// <summary>
        /// Initializes a new instance of the <see cref="BadWordEventArgs"/> class.
        /// </summary>
        /// <param name="dialog">The spell check dialog.</param>
        /// <param name="control">The editor that contains the text.</param>
        /// <param name="error">An object that defines a range of characters within a 
        /// string containing the word that was not found in the master dictionary.</param>
        /// <param name="errors">An object that defines a range of characters within a 
        /// string, containing the grammatical error that was found.</param>
        public BadWordEventArgs(Control dialog, Control control, CharRange error, CharRangeList errors)
        {
            // The arguments are stored as given; none is checked for null.
            _dialog = dialog;
            _control = control;
            _error = error;
            _errors = errors;
        }
        /// <summary>
        /// Gets the spell check dialog.
        /// </summary>
        public Control Dialog
        {
            get { return _dialog; }
        }
        /// <summary>
        /// Gets the editor that contains the text.
        /// </summary>
        public Control Control
        {
            get { return _control; }
        }
        /// <summary>
        /// Gets an object that defines a range of characters within a 
        /// string containing the word that was not found in the master dictionary.
        /// </summary>
        /// <value>The error.</value>
        public CharRange BadWord
        {
            get { return _error; }
        }
        /// <summary>
        /// Gets an object that defines a range of characters within a 
        /// string, containing the grammatical error that was found.
        /// </summary>
        /// <value>The error.</value>
        public CharRangeList BadWordList
        {
            get { return _errors; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to continue the spelling and grammar check.
        /// </summary>
        /// <value>
        ///   <see langword="true"/> if the check should be cancelled; otherwise, <see langword="false"/>.
        /// </value>
        public bool Cancel
        {
            // A handler sets this to true to stop the spelling and grammar check.
            get { return _cancel; }
            set { _cancel = value; }
        }
    }

    /// <summary>
    /// Provides data for the <see cref="C1SpellChecker.AutoReplace"/> event.
    /// </summary>
    public class AutoReplaceEventArgs : EventArgs
    {
        private Control _control;
        private string _found;
        private string _replace;
        /// <summary>
        /// Index is the position of the found text, kept with the word so a handler can locate it.
        /// </summary>
        private int _index;
        private bool _cancel;

        /// <summary>
        /// Initializes a new instance of the <see cref="AutoReplaceEventArgs"/> class.
        /// </summary>
        /// <param name="control">The editor that contains the text.</param>
        /// <param name="found">The bad word.</param>
        /// <param name="replace">The suggested replacement.</param>
        /// <param name="index">Index of the bad text.</param>
        public AutoReplaceEventArgs(Control control, string found, string replace, int index)
        {
            _control = control;
            _found = found;
            _replace = replace;
            _index = index;
        }
        /// <summary>
        /// Gets the editor that contains the text.
        /// </summary>
        public Control Control
        {
            get { return _control; }
        }
        /// <summary>
        /// Gets the bad word.
        /// </summary>
        public string Found
        {
            get { return _found; }
        }
        /// <summary>
        /// Gets or sets the suggested replacement.
        /// </summary>
        public string Replace
        {
            // A handler may change the replacement text before it is applied.
            get { return _replace; }
            set { _replace = value; }
        }
        /// <summary>
        /// Gets or sets a value indicating whether to cancel the replacement.
        /// </summary>
        /// <value>
        ///   <see langword="true"/> if the replacement should be cancelled; otherwise, <see langword="false"/>.
        /// </value>
        public bool Cancel
        {
            // Setting this to true stops this one replacement.
            get { return _cancel; }
            set { _cancel = value; }
        }
    }

    /// <summary>
    /// Provides the data for the <see cref="C1SpellChecker.SetupContextMenu"/> event.
    /// </summary>
    public class ContextMenuEventArgs : EventArgs
    {
        private C1ContextMenu _menu;
        /// <summary>
        /// Initializes a new instance of the <see cref="ContextMenuEventArgs"/> class.
        /// </summary>
        /// <param name="menu">The context menu.</param>
        public ContextMenuEventArgs(C1ContextMenu menu)
        {
            // The menu is handed to handlers to set up the suggestions shown.
            _menu = menu;
        }
        /// <summary>
        /// Gets the context menu showing the current suggestions.
        /// </summary>
        public C1ContextMenu Menu
        {
            get { return _menu; }
        }
    }

    /// <summary>
    /// Provides the data for the <see cref="C1SpellChecker.AsyncCheckControlCompleted"/> event.
    /// </summary>
    public class CheckControlCompletedEventArgs : AsyncCompletedEventArgs
    {
        private ISpellCheckableEditor _editor;
        private ISpellDialog _dialog;

        /// <summary>
        /// Initializes a new instance of the <see cref="CheckControlCompletedEventArgs"/> class.
        /// </summary>
        /// <param name="dialog">The dialog.</param>
        /// <param name="editor">The editor.</param>
        /// <param name="cancelled">if set to <c>true</c> the operation was cancelled.</param>
        public CheckControlCompletedEventArgs(ISpellDialog dialog, ISpellCheckableEditor editor, bool cancelled)
            : base(null, cancelled, null)
        {
            // The base call passes no exception and no user state, so Error and UserState are
            // always null. Only Cancelled carries data.
            _dialog = dialog;
            _editor = editor;
        }
        /// <summary>
        /// Gets the number of errors.
        /// </summary>
        public int ErrorCount
        {
            // This is zero when no dialog took part in the check.
            get { return (_dialog != null) ? _dialog.ErrorCount : 0; }
        }
        /// <summary>
        /// Gets the editor.
        /// </summary>
        public ISpellCheckableEditor Editor
        {
            get { return _editor; }
        }
        /// <summary>
        /// Gets the dialog.
        /// </summary>
        public ISpellDialog Dialog
        {
            get { return _dialog; }
        }
    }
}
