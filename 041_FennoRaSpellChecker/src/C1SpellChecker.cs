using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using FennoRa;

namespace FennoRa.SpellChecker
{
	/// <summary>
	/// Component that spell-checks text and text editing controls.
	/// </summary>
    public class C1SpellChecker : ISpellChecker
	{
        /// <summary>
        /// Main language dictionary; checking is disabled until it reports the Loaded state.
        /// </summary>
        private SpellDictionary _mainDict;
        private UserDictionary _userDict;
        private ISpellDictionary _customDict;
        private ISpellParser _customParser;
        private SpellOptions _spellOptions;
        private SuggestionBuilder _suggestionBuilder;
        private WordList _ignoreList;
        private WordDictionary _autoReplaceList;

		/// <summary>
		/// Initializes a new instance of the <see cref="C1SpellChecker"/> class.
		/// </summary>
        public C1SpellChecker()
		{
            //Files
			if (_urlFileChars == null)
				_urlFileChars = @":\/.?=@".ToCharArray();

            //Lists
            this._ignoreList = new WordList(this);
            this._autoReplaceList = new WordDictionary();

            // The options, suggestion builder and dictionaries all receive this instance, so they
            // are created last, after the word lists they may consult.
            this._spellOptions = new SpellOptions(this);
            this._suggestionBuilder = new SuggestionBuilder(this);
            this._mainDict = new SpellDictionary(this);
            this._userDict = new UserDictionary(this);
        }
        
        /// <summary>
        /// Gets a value indicating whether the Main dictionary is enabled for checking.
        /// </summary>
        public bool Enabled
        {
            get {
                // Checking runs only once the main dictionary is both loaded and enabled; until
                // then CheckText returns an empty list.
                return this._mainDict.EnsureLoaded();
            }
        }

        /// <summary>
        /// Gets the spell checker options.
        /// </summary>
		public SpellOptions Options
        {
            get
            {
                return this._spellOptions;
            }
        }

        /// <summary>
        /// Gets the <see cref="SpellDictionary"/> object that stores standard language specific words.
        /// </summary>
		public SpellDictionary MainDictionary
        {
            get
            {
                return this._mainDict;
            }
        }

        /// <summary>
        /// Gets the <see cref="UserDictionary"/> object that stores user-defined words.
        /// </summary>
        public UserDictionary UserDictionary
        {
            get
            {
                return this._userDict;
            }
        }

        /// <summary>
        /// Gets or sets an application-defined dictionary of words.
        /// </summary>
        /// <remarks>
        /// You can use a custom dictionary to store application specific words.
        /// </remarks>
        public ISpellDictionary CustomDictionary
        {
            get
            {
                return this._customDict;
            }
            set
            {
                // Changing the dictionary raises DictionaryChanged so listeners can recheck text.
                // Assigning the same instance again raises nothing.
                if (this._customDict != value)
                {
                    this._customDict = value;
                    this.RefreshAllMonitors(true);
                }
            }
        }

        /// <summary>
        /// Gets or sets an application-defined spell parser object.
        /// </summary>
		public ISpellParser CustomParser
        {
            get
            {
                return this._customParser;
            }
            set
            {
                // A new parser changes how words are split and filtered, so listeners are told to
                // recheck. Assigning the same parser raises nothing.
                if (this._customParser != value)
                {
                    this._customParser = value;
                    this.RefreshAllMonitors(true);
                }
            }
        }

        /// <summary>
        /// Gets a collection with the list of words to ignore in the text being spell-checked.
        /// </summary>
        public WordList IgnoreList
        {
            get
            {
                return this._ignoreList;
            }
        }

        /// <summary>
        /// Gets a collection with the list of words to be automatically replaced in the text being spell-checked.
        /// </summary>
        public WordDictionary AutoReplaceList
        {
            get
            {
                return this._autoReplaceList;
            }
        }

        /// <summary>
        /// Finds the first word in the specified text with a spelling error and returns 
        /// the start position and length of the word.
        /// </summary>
        /// <param name="text">Any text.</param>
        /// <param name="start">The character index in the text to start searching for bad words.</param>
        /// <param name="length">The number of characters from the start position to search.</param>
        /// <returns>A CharRangeList object that contains an object that represents the character range of the first misspelled word in the text.</returns>
		public CharRangeList CheckText(string text, int start, int length)
        {
            CharRangeList result = new CharRangeList();
            int firstStart = start;
            // Scanning always restarts at index 0, whatever start was given. This lets lastWord
            // hold the word just before the requested range, so a duplicate straddling the range
            // start is still found. Words ending before firstStart are skipped below.
            start = 0;
            if (this.Enabled)
            {
                string lastWord = null;
                // The scan limit is the end of the requested range. For example,
                // CheckText(text, 10, 5) scans words that start at index 15 or earlier and reports
                // only those ending at or after index 10.
                int maxStart = firstStart + length;
                while (start <= maxStart)
                {
                    CharRange range = (this._customParser != null) ?
                        this._customParser.GetNextWord(text, start, this.Options.Ignore, lastWord) :
                        CharRange.GetNextWord(text, start, this.Options.Ignore, lastWord);

                    // A word starting past the limit ends the scan, even if it would overlap the
                    // range.
                    if (range == null || range.Start > maxStart)
                        break;

                    if (range.End >= firstStart)
                    {
                        // A repeated word is reported without a dictionary lookup, even if it is
                        // spelled correctly.
                        if (range.Duplicate)
                        {
                            result.Add(range);
                        }
                        else if (!this.CheckWord(range.Text))
                        {
                            bool ignore = false;
                            int index = range.Start + range.Text.Length;
                            if (index < text.Length)
                            {
                                // Abbreviations are accepted when the word plus its trailing
                                // period is registered, e.g. "etc" followed by "." when "etc." is
                                // in a dictionary.
                                if ((text[index] == '.') && (this.CheckWord(range.Text + '.')))
                                    ignore = true;
                            }
                            // A lowercase "i" followed by "." or ")" is taken as a list marker
                            // such as "i." or "i)" and is not reported.
                            if (!ignore && (range.Text == "i"))
                            {
                                if (index < text.Length)
                                {
                                    if ((text[index] == '.') || (text[index] == ')'))
                                        ignore = true;
                                }
                            }
                            if (!ignore)
                                result.Add(range);
                        }
                    }

                    // Advance past the word just examined so the parser always makes progress.
                    // lastWord feeds duplicate detection on the next call.
                    start = range.Start + range.Text.Length;
                    lastWord = range.Text;
                }
            }
            return result;
        }

        /// <summary>
        /// Finds the first word in the specified text with a spelling error and returns 
        /// the start position and length of the word.
        /// </summary>
        /// <param name="text">Any text.</param>
        /// <param name="start">The character index in the text to start searching for bad words.</param>
        /// <returns>A <see cref="CharRangeList"/> object that represents the character range of the first misspelled word in the text.</returns>
        public CharRangeList CheckText(string text, int start)
        {
            return this.CheckText(text, start, text.Length);
        }

        /// <summary>
        /// Finds the first word in the specified text with a spelling error and returns 
        /// the start position and length of the word.
        /// </summary>
        /// <param name="text">Any text.</param>
        /// <returns>A CharRangeList object that contains an object that represents the character range of the first misspelled word in the text.</returns>
        public CharRangeList CheckText(string text)
        {
            return this.CheckText(text, 0, text.Length);
        }

	    /// <summary>
        /// Indicates whether a specified word is a registered word.
        /// </summary>
        /// <param name="word">The word to check.</param>
        /// <returns>Returns true if the specified word is a registered word, false otherwise.</returns>
        public virtual bool CheckWord(string word)
        {
            // The custom parser may strip or normalize characters before lookup. If it filters the
            // word down to nothing, the word counts as correct.
            if (this.CustomParser != null)
                word = this.CustomParser.FilterWord(word);

            // just to be safe
            if (string.IsNullOrEmpty(word))
                return true;

            // Sources are tried in order: main, user, custom, ignore list, then the rule-based
            // ignores. The first match wins, so the order only affects cost, not the result.
            if (this._mainDict.Contains(word))
                return true;

            if (this._userDict.Contains(word))
                return true;

            if ((this._customDict != null) && (this._customDict.Contains(word)))
                return true;
            if (this._ignoreList.Contains(word))
                return true;

            // IgnoreWord indexes word[0], so it must stay behind the empty-string guard above.
            bool ignore = this.IgnoreWord(word);
            if (ignore)
                return true;

            return false;
        }

        /// <summary>
        /// Retrieves a specified number of possible suggestions for a single misspelled word.
        /// </summary>
        /// <param name="word">The misspelled word.</param>
        /// <param name="maxCount">The number of maximum suggestions to retrieve.</param>
        /// <returns>A collection of strings that represent suggestions for the word.</returns>
        public string[] GetSuggestions(string word, int maxCount)
        {
            return this._suggestionBuilder.GetSuggestions(word, maxCount);
        }

        /// <summary>
        /// Retrieves a specified number of possible suggestions for a single misspelled word.
        /// </summary>
        /// <param name="word">The misspelled word.</param>
        /// <returns>A collection of strings that represent suggestions for the word.</returns>
        public string[] GetSuggestions(string word)
        {
            // Default cap of 15 suggestions when no count is given.
            return this.GetSuggestions(word, 15);
        }

        /// <summary>
        /// Launches the spell checking dialog for a text editing control.
        /// </summary>
        /// <param name="editor">A control that provides text editing functions.</param>
        /// <exception cref="ArgumentException"><i>editor</i> is null or does not implement the ISpellCheckableEditor interface.</exception>
        public void CheckControlAsync(object editor, bool fromCursor, ISpellDialog dlg)
        {
            // Accepts either an ISpellCheckableEditor or a plain Control, which is wrapped.
            // Anything else, including null, throws.
            ISpellCheckableEditor sctb = GetSpellCheckableEditor(editor);
            if (sctb == null)
                throw new ArgumentException("This control does not implement the ISpellCheckableEditor interface.");

            // BeginSpell is paired with EndSpell, either on the no-error path below or in
            // dialog_Closed.
            sctb.BeginSpell();
            int start = 0;
            if (fromCursor)
                start = sctb.SelectionStart;
            // The checked text starts at the cursor only when fromCursor is set; otherwise at 0.
            CharRangeList range = this.CheckText(sctb.Text, start);
            if (range.Count == 0)
            {
                // For editors that supply text in pieces, keep fetching until an error is found or
                // the editor runs out of text. Each piece is checked from its beginning.
                while ((range.Count == 0) && (sctb.HasMoreText()))
                {
                    range = this.CheckText(sctb.Text);
                }
            }

            // No errors: finish right away and report completion with no dialog and no cancel.
            if (range.Count == 0)
            {
                sctb.EndSpell();
                CheckControlCompletedEventArgs args = new CheckControlCompletedEventArgs(null, sctb, false);
                this.OnCheckControlCompleted(args);
                return;
            }

            if (dlg == null)
                dlg = new C1SpellDialog();

            // Focus goes back to the editor before the dialog initializes, so the editor selection
            // can show the first bad word.
            sctb.Control.Focus();
            dlg.Initialize(this, sctb, range);

            // The dialog must derive from C1Window, or this cast throws. Initialize may already
            // set Cancel, in which case the dialog is never shown and no completion event fires
            // from here.
            C1Window win = (C1Window)dlg;
            if (win.DialogResult == MessageBoxResult.Cancel)
                return;

            // The Closed handler ends the spell session and raises CheckControlCompleted, because
            // ShowModal does not block.
            win.Closed += dialog_Closed;
            win.ShowModal();
        }

        ISpellCheckableEditor GetSpellCheckableEditor(object editor)
        {
            var sc = editor as ISpellCheckableEditor;
            if(sc == null)
            {
                // Controls that do not implement the interface get a wrapper. A null result makes
                // the caller throw.
                var ctl = editor as Control;
                if (ctl != null)
                    sc = SpellCheckableWrapper.CreateWrapper(ctl);
            }
            return sc; 
        }

        void dialog_Closed(object sender, EventArgs e)
        {
            ISpellDialog dlg = sender as ISpellDialog;
            if ((dlg != null) && (dlg.Editor != null))
            {
                dlg.Editor.EndSpell();
                if (dlg.Editor.Control != null)
                    dlg.Editor.Control.Focus();
            }
            // Only a Cancel result counts as cancelled; any other close reports a completed check.
            bool cancel = ((C1Window)sender).DialogResult == MessageBoxResult.Cancel;
            CheckControlCompletedEventArgs args = new CheckControlCompletedEventArgs(dlg, dlg.Editor, cancel);
            this.OnCheckControlCompleted(args);
        }

        /// <summary>
        /// Launches the spell checking dialog for a text editing control.
        /// </summary>
        /// <param name="editor">A control that provides text editing functions.</param>
        /// <exception cref="ArgumentException"><i>editor</i> is null or does not implement the ISpellCheckableEditor interface.</exception>
        public void CheckControlAsync(object editor)
        {
            this.CheckControlAsync(editor, false, null);
        }

        /// <summary>
        /// Launches the spell checking dialog for a text editing control.
        /// </summary>
        /// <param name="editor">A control that provides text editing functions.</param>
        /// <exception cref="ArgumentException"><i>editor</i> is null or does not implement the ISpellCheckableEditor interface.</exception>
        public void CheckControlAsync(object editor, bool fromCursor)
        {
            this.CheckControlAsync(editor, fromCursor, null);
        }
        #region Suggestion operations

        /// <summary>
        /// The strategies run in this order and all share one list and cap, so earlier ones
        /// (capitalization, dropped letters) fill the list first once maxCount is reached.
        /// </summary>
        void GetSuggestions(string word, List<string> list, int maxCount)
        {
            this.CapitalizeChar(word, list, maxCount);
            this.DropChar(word, list, maxCount);
            this.AddChar(word, list, maxCount);
            this.ChangeChar(word, list, maxCount);
            this.SwapChar(word, list, maxCount);
            this.SplitWord(word, list, maxCount);
        }

        void CapitalizeChar(string word, List<string> list, int maxCount)
        {
            // Proposes the capitalized form, e.g. "london" becomes "London". A word starting with
            // an uppercase letter or a non-letter is skipped. The word must be non-empty.
            if (char.IsLower(word, 0))
            {
                string test = char.ToUpper(word[0]) + word.Substring(1);
                this.TryWord(test, list, maxCount);
            }
        }

        void SwapChar(string word, List<string> list, int maxCount)
        {
            int count = word.Length;
            char[] chars = new char[count];
            word.CopyTo(0, chars, 0, count);
            for (int index = 0; index < (count - 1); index++)
            {
                // Only neighbours of the same case are swapped, so "teh" gives "the" but "Teh"
                // never swaps T and e. The swap is undone right after each try so that later
                // positions start from the original word.
                if (char.IsLower(chars[index]) == char.IsLower(chars[index + 1]))
                {
                    char ch = chars[index];
                    chars[index] = chars[index + 1];
                    chars[index + 1] = ch;
                    string test = new string(chars);
                    this.TryWord(test, list, maxCount);
                    ch = chars[index];
                    chars[index] = chars[index + 1];
                    chars[index + 1] = ch;
                }
            }
        }

        void DropChar(string word, List<string> list, int maxCount)
        {
            int count = word.Length;
            // Words of 1 or 2 letters get no dropped-letter candidates, which would produce mostly
            // 1-letter words. For "thhe", each of the 4 positions is removed in turn, giving
            // "hhe", "the", "the", "thh".
            if (count > 2)
            {
                for (int index = 0; index < count; index++)
                {
                    StringBuilder sb = new StringBuilder(count);
                    sb.Append(word.Substring(0, index));
                    sb.Append(word.Substring(index + 1));
                    this.TryWord(sb.ToString(), list, maxCount);
                }
            }
        }

        void AddChar(string word, List<string> list, int maxCount)
        {
            int count = word.Length;
            // Inserts at every gap, including both ends (index 0 to Length), first an apostrophe
            // and then each letter a to z. For "dont" the apostrophe pass gives "don't". A word of
            // n letters yields (n+1)*27 candidates.
            for (int index = 0; index <= count; index++)
            {
                StringBuilder sb = new StringBuilder(count + 1);
                sb.Append(word.Substring(0, index));
                sb.Append('\'');
                sb.Append(word.Substring(index));
                this.TryWord(sb.ToString(), list, maxCount);
                for (char ch = 'a'; ch <= 'z'; ch++)
                {
                    sb = new StringBuilder(count + 1);
                    sb.Append(word.Substring(0, index));
                    sb.Append(ch);
                    sb.Append(word.Substring(index));
                    this.TryWord(sb.ToString(), list, maxCount);
                }
            }
        }

        void ChangeChar(string word, List<string> list, int maxCount)
        {
            int count = word.Length;
            char[] chars = new char[count];
            word.CopyTo(0, chars, 0, count);
            for (int i = 0; i < count; i++)
            {
                char ch = chars[i];
                // Keeps case when replacing an uppercase letter: 'a' - 32 is 'A', so every ASCII
                // letter maps to its uppercase form.
                int caseOffset = ((char.IsLetter(ch)) && (char.IsUpper(ch))) ? -32 : 0;
                for (char ch2 = 'a'; ch2 <= 'z'; ch2++)
                {
                    if (ch2 != ch)
                    {
                        chars[i] = (char)(ch2 + caseOffset);
                        this.TryWord(new string(chars), list, maxCount);
                    }
                }
                // Restore the original character before moving on, so each candidate differs from
                // the word in exactly one position.
                chars[i] = ch;
            }
        }

        void SplitWord(string word, List<string> list, int maxCount)
        {
            int count = word.Length;
            // Only words longer than 4 characters are split. Both halves must be at least 1
            // character and each must pass CheckWord, e.g. "alot" is too short but "inspite" can
            // give "in spite".
            if (count > 4)
            {
                for (int index = 1; index < (count - 1); index++)
                {
                    string head = word.Substring(0, index);
                    if (this.CheckWord(head))
                    {
                        string tail = word.Substring(index);
                        if (this.CheckWord(tail))
                        {
                            string test = string.Format("{0} {1}", head, tail);
                            // Same cap and duplicate rule as TryWord. A split phrase is added
                            // without being checked again as a whole.
                            if ((list.Count < maxCount) && (!list.Contains(test)))
                                list.Add(test);
                        }
                    }
                }
            }
        }

        void TryWord(string word, List<string> list, int maxCount)
        {
            // The cheap checks (cap, duplicate) come before the dictionary lookup, so once the
            // list is full no more lookups run.
            if ((list.Count < maxCount) && !list.Contains(word) && this.CheckWord(word))
                list.Add(word);
        }

        #endregion

        /// <summary>
        /// Notifies listeners that a dictionary has changed.
        /// </summary>
        internal void RefreshAllMonitors(bool checkSpelling)
        {
            // checkSpelling is not read; every call raises DictionaryChanged.
            this.OnDictionaryChanged(EventArgs.Empty);
        }

		static char[] _urlFileChars;

		internal bool IgnoreWord(string word)
		{
			IgnoreOptions ignore = this.Options.Ignore;

			// Ignore XML/HTML tags.
			if ((ignore & IgnoreOptions.HtmlTags) != 0 && (word[0] == '<'))
				return true;

			// Ignore urls and files.
			if ((ignore & IgnoreOptions.Urls) != 0)
			{
				// A URL or path character counts only if it is not the last character, so "end."
				// or "why?" is still checked but "a.b" or "c:\x" is ignored.
				int pos = word.IndexOfAny(_urlFileChars);
				if (pos > -1 && pos < word.Length - 1)
					return true;
			}

			int digits = 0;
			int uppers = 0;
			int lowers = 0;
			int symbols = 0;

			int len = word.Length;
			for (int i = 0; i < len; i++)
			{
				// Each character lands in exactly one bucket, so digits + uppers + lowers +
				// symbols == len.
				if (char.IsDigit(word, i))
					digits++;
				else if (char.IsUpper(word, i))
					uppers++;
				else if (char.IsLower(word, i))
					lowers++;
				else
					symbols++;
			}

            // A token with no letters at all, such as "1999" or "--", is always ignored, whatever
            // the options say.
            if (digits + symbols == len)
                return true;

			// Ignore words with digits.
			if ((ignore & IgnoreOptions.Numbers) != 0 && digits > 0)
				return true;

			// Ignore words with all upper case letters.
			if ((ignore & IgnoreOptions.UpperCase) != 0 && (uppers + symbols == len))
				return true;

			// Ignore words with mixed case letters.
			if ((ignore & IgnoreOptions.MixedCase) != 0 && uppers > 0 && lowers > 0)
				if (char.IsLower(word, 0) || uppers > 1)
					return true;

			return false;
		}

        #region Events

        /// <summary>
        /// Occurs when the engine finds a bad word in the text.
        /// </summary>
        public event BadWordEventHandler BadWordFound;

        /// <summary>
        /// Fires the <see cref="BadWordFound"/> event.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        public virtual void OnBadWordFound(BadWordEventArgs e)
        {
			// The handler is read and invoked directly; removing it from another thread between
			// the check and the call is not guarded.
			if (this.BadWordFound != null)
                this.BadWordFound(this, e);
        }

        /// <summary>
        /// Occurs when the engine need do an automatic replacement in a word.
        /// </summary>
        public event AutoReplaceEventHandler AutoReplace;

        /// <summary>
        /// Fires the <see cref="AutoReplace"/> event.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        public virtual void OnAutoReplace(AutoReplaceEventArgs e)
        {
			if (this.AutoReplace != null)
                this.AutoReplace(this, e);
        }

		/// <summary>
		/// Occurs when the engine creates a new ContextMenu object to show suggestions for misspelled words.
		/// </summary>
		public event ContextMenuEventHandler ContextMenuCreated;
 
		/// <summary>
		/// Fires the <see cref="ContextMenuCreated"/> event.
		/// </summary>
		/// <param name="e">The event arguments.</param>
		public virtual void OnContextMenuCreated(ContextMenuEventArgs e)
		{
			if (this.ContextMenuCreated != null)
				this.ContextMenuCreated(this, e);
		}

        /// <summary>
        /// Occurs when the CheckControlAsync has completed spell checking.
        /// </summary>
        public event CheckControlCompletedEventHandler CheckControlCompleted;

        /// <summary>
        /// Fires the <see cref="CheckControlCompleted"/> event.
        /// </summary>
        /// <param name="e">The event arguments.</param>
		public virtual void OnCheckControlCompleted(CheckControlCompletedEventArgs e)
        {
			if (this.CheckControlCompleted != null)
                this.CheckControlCompleted(this, e);
        }

        /// <summary>
        /// Occurs when a dictionary is changed.
        /// </summary>
        public event EventHandler DictionaryChanged;

        /// <summary>
        /// Fires the <see cref="DictionaryChanged"/> event.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected virtual void OnDictionaryChanged(EventArgs e)
        {
			if (this.DictionaryChanged != null)
                this.DictionaryChanged(this, e);
        }

        #endregion


        #region ISpellChecker Members

        IEnumerable<ICharRange> ISpellChecker.CheckText(string text)
        {
            // The interface exposes the same ranges, cast to ICharRange.
            return this.CheckText(text).Cast<ICharRange>();
        }

        IEnumerable<string> ISpellChecker.GetSuggestions(string word, int maxSuggestions)
        {
            return this.GetSuggestions(word, maxSuggestions);
        }

        ICollection<string> ISpellChecker.IgnoreList
        {
            get 
            {
                return this.IgnoreList;
            }
        }

        ICollection<string> ISpellChecker.UserDictionary
        {
            get
            {
                return this.UserDictionary;
            }
        }

        #endregion

		/// <summary>
		/// The menu always focuses the original control again when it closes or an item is clicked,
		/// so typing continues in the editor.
		/// </summary>
		void ISpellChecker.ShowSuggestionsMenu(object editor, Point position, string word, Action<string> correctCallback)
		{
			var ctlEditor = this.GetSpellCheckableEditor(editor);
			var ctxMenu = new C1ContextMenu()
			{
			};
			var ctl = editor as Control;
			ctxMenu.Closed += delegate(object s, EventArgs e)
			{
				if (ctl != null) ctl.Focus();
			};
			Func<string, Action, C1MenuItem> addSuggestion = (header, action) => 
			{
				var mi = new C1MenuItem()
				{
					Header = header
				};
				mi.Click += delegate(object s, SourcedEventArgs e)
				{
					action();
					if (ctl != null) ctl.Focus();
				};
				ctxMenu.Items.Add(mi);
				return mi;
			};
			int maxSuggestions = 10;
			// A word that passes CheckWord here is offered for deletion, since the menu is shown
			// for a flagged word that is spelled correctly, such as a repeated word. The callback
			// receives an empty string.
			if (CheckWord(word))
			{
				var mi = addSuggestion(Resources.FennoRa_SpellChecker.delete, () =>
				{
					correctCallback("");
				});
				mi.FontWeight = FontWeights.Bold;
			}
			else
			{
				var suggestions = this.GetSuggestions(word, maxSuggestions);
				if (suggestions.Count() > 0)
				{
					foreach (var suggestion in suggestions)
					{
						// Each lambda captures its own foreach variable, so every menu item
						// applies its own suggestion.
						var mi = addSuggestion(suggestion, () =>
						{
							correctCallback(suggestion);
						});
						mi.FontWeight = FontWeights.Bold;
					}
				}
				else
				{
					// A plain string item is shown with no click action.
					ctxMenu.Items.Add(Resources.FennoRa_SpellChecker.noSuggestions);
				}
			}
			ctxMenu.Items.Add(new C1Separator());
			addSuggestion(Resources.FennoRa_SpellChecker.ignoreAll, () =>
			{
				this.IgnoreList.Add(word);
			});
			addSuggestion(Resources.FennoRa_SpellChecker.add, () =>
			{
				this.UserDictionary.AddWord(word);
			});
			addSuggestion(Resources.FennoRa_SpellChecker.spelling, () =>
			{
				// Runs the full dialog check from the start of the editor, not from the clicked
				// word.
				this.CheckControlAsync(editor);
			});
			ctxMenu.Show(null, position);
			// The event fires after Show, so handlers change a menu that is already open.
			this.OnContextMenuCreated(new ContextMenuEventArgs(ctxMenu));
		}
    }
}
