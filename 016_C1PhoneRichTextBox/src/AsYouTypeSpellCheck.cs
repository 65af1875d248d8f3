/*
 * Underlines misspelled words in a C1RichTextBox by keeping their ranges in a
 * SeparateRangeStyleOverride registered on the box. The first check covers the whole document.
 * Later checks rerun the ISpellChecker over the changed range widened by surrounding words,
 * clearing old marks there before adding new ones. The word at the caret is left unmarked while it
 * is typed and is checked once the selection leaves it, while document or dictionary changes
 * trigger a full recheck. Detach removes the override and each handler the constructor added.
 */
using System;
using System.Linq;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows.Threading;
using C1.Phone.RichTextBox.Documents;
using C1.Phone;

namespace C1.Phone.RichTextBox
{
    internal class AsYouTypeSpellCheck
    {
        internal bool IsEnabledSpellChecker
        {
            get
            {
                return _isEnabledSpellChecker;
            }
            set
            {
                _isEnabledSpellChecker = value;

                // Enabling rechecks the whole document, while disabling only clears marks;
                // SpellCheck returns early while the flag is false, so edits made meanwhile get no
                // marks.
                if (value)
                {
                    SpellCheck(_rtb.Document.ContentRange, null);
                }
                else
                {
                    _errors.Remove(_rtb.Document.ContentRange);
                }
            }
        }

        private const int _wordContextSize = 3;

        private ISpellChecker _spellChecker;
        private C1RichTextBox _rtb;
        private SeparateRangeStyleOverride _errors;
        /// <summary>
        /// Word around an empty caret at the last text edit, kept unmarked until the selection
        /// leaves it.
        /// </summary>
        private C1TextRange _editWord;
        private bool _firstSpellCheck = true;
        private bool _isEnabledSpellChecker = true;

        public AsYouTypeSpellCheck(C1RichTextBox rtb, ISpellChecker spellChecker)
        {
            _rtb = rtb;
            _spellChecker = spellChecker;
            _errors = new SeparateRangeStyleOverride(
                new C1TextElementStyle { { C1TextElement.TextDecorationsProperty, C1TextDecorations.ErrorUnderline } }
                );
            _rtb.StyleOverrides.Add(_errors);

            _rtb.TextChanged += new EventHandler<C1TextChangedEventArgs>(OnTextChanged);
            _rtb.SelectionChanged += new EventHandler(OnSelectionChanged);
            _rtb.DocumentChanged += new EventHandler(OnDocumentChanged);

            SpellCheck(_rtb.Document.ContentRange, null);

            _spellChecker.DictionaryChanged += new EventHandler(DictionaryChanged);
        }

        private void DictionaryChanged(object sender, EventArgs e)
        {
            SpellCheck(_rtb.Document.ContentRange, null);
        }

        public void Detach()
        {
            _rtb.StyleOverrides.Remove(_errors);
            _rtb.TextChanged -= new EventHandler<C1TextChangedEventArgs>(OnTextChanged);
            _rtb.SelectionChanged -= new EventHandler(OnSelectionChanged);
            _rtb.DocumentChanged -= new EventHandler(OnDocumentChanged);
            _spellChecker.DictionaryChanged -= new EventHandler(DictionaryChanged);
        }

        public ISpellChecker SpellChecker
        {
            get { return _spellChecker; }
        }

        private void OnDocumentChanged(object sender, EventArgs e)
        {
            // Marks from the old document are dropped before the full recheck.
            _errors.Clear();
            SpellCheck(_rtb.Document.ContentRange, null);
        }

        private void OnSelectionChanged(object sender, EventArgs e)
        {
            // need to delay processing because otherwise
            // orher events like StyleOverrideChanged could handle
            // the event before we could process the states in the wanted order
            _rtb.Dispatcher.BeginInvoke(delegate()
            {
                // A remembered word whose root is no longer the current document's root is
                // forgotten instead of checked.
                if(_editWord!=null && _editWord.Start.Element.Root != _rtb.Document.Root)
                {
                    _editWord = null;
                }

                if (_editWord != null)
                {
                    // A non-empty selection or a caret off the word means typing there has ended,
                    // so the word gets its deferred check.
                    if (!_rtb.Selection.IsEmpty || !_rtb.Selection.Intersects(_editWord))
                    {
                        SpellCheck(_editWord, null);
                        _editWord = null;
                    }
                }
            });
        }

        private void OnTextChanged(object sender, C1TextChangedEventArgs e)
        {
            // Style-only changes cannot alter spelling, so they skip the check.
            if (e.Action != TextChangedAction.StyleChange)
            {
                _editWord = _rtb.Selection.IsEmpty ? ExpandToWords(_rtb.Selection) : null;
                SpellCheck(e.Range, _editWord);
            }
        }

        private void SpellCheck(C1TextRange range, C1TextRange ignoreWord)
        {
            if (!_spellChecker.Enabled || !_isEnabledSpellChecker)
                return;

            // The first check ignores the given range and covers all content, so text present
            // before any edit is checked too.
            if (_firstSpellCheck)
            {
                range = _rtb.Document.ContentRange;
                _firstSpellCheck = false;
            }
            else
            {
                range = ExpandToContext(range);
            }

            // Old marks in the widened range are cleared first, so corrected words lose their
            // underline.
            _errors.Remove(range);

            foreach (var charRange in _spellChecker.CheckText(range.Text))
            {
                // CheckText offsets count characters of range.Text, so both ends are found by
                // stepping with the same TextTagFilter.
                var start = range.Start.GetPositionAtOffset(charRange.Start, new Predicate<Tag>(C1TextRange.TextTagFilter));
                var end = start.GetPositionAtOffset(charRange.Length, new Predicate<Tag>(C1TextRange.TextTagFilter));

                //correct start of range if it is in a middle of run
                start = (new C1TextPointer[] { start }.Concat(start.Enumerate())
                    .FirstOrDefault(p => !(p.Symbol is Tag && C1TextRange.TextTagFilter((Tag)p.Symbol)))) ?? start;

                //correct end of range if it is in a middle of run
                end = (new C1TextPointer[] { end }.Concat(end.Enumerate(LogicalDirection.Backward))
                    .FirstOrDefault(p => !(p.PreviousSymbol is Tag && C1TextRange.TextTagFilter((Tag)p.PreviousSymbol)))) ?? end;

                // Only an error matching the typed word at both ends is skipped; any other error,
                // even one overlapping it, is marked.
                if (ignoreWord == null || (start.DistanceTo(ignoreWord.Start) != 0 || end.DistanceTo(ignoreWord.End) != 0))
                    _errors.Add(new C1TextRange(start, end));
            }
        }

        private C1TextRange ExpandToWords(C1TextRange range)
        {
            // The first separator that Enumerate reaches from Start is passed by one position so
            // the word excludes it; without one, ContentStart is used.
            var start = range.Start.Enumerate().FirstOrDefault(IsWordSeparator);
            if (start != null)
                start = start.GetPositionAtOffset(1);

            // End itself is tested first, so a separator right at End ends the word there; without
            // one, ContentEnd is used.
            var end = new[] { range.End }.Concat(range.End.Enumerate(LogicalDirection.Forward)).FirstOrDefault(IsWordSeparator);

            return new C1TextRange(start ?? _rtb.Document.ContentStart, end ?? _rtb.Document.ContentEnd);
        }

        private C1TextRange ExpandToContext(C1TextRange range)
        {
            for (int i = 0; i < _wordContextSize; i++)
            {
                // Each pass moves the start to the nearest word start and the end to the nearest
                // word end inside runs, ignoring run tags, so three passes widen the range by
                // three boundaries on each side; a missing boundary falls back to the document
                // edge.
                var start = range.Start.Enumerate().Where(p => p.Element is C1Run && !(p.Symbol is EndTag)).FirstOrDefault(p => p.IsWordStart);
                var end = range.End.Enumerate(LogicalDirection.Forward).Where(p => p.Element is C1Run && !(p.Symbol is StartTag) && p.Offset > 0).FirstOrDefault(p => p.IsWordEnd);

                range = new C1TextRange(start ?? _rtb.Document.ContentStart, end ?? _rtb.Document.ContentEnd);
            }
            return range;
        }

        private static bool IsWordSeparator(C1TextPointer pos)
        {
            var sym = pos.Symbol;
            // Whitespace or a block element's tag separates words, so a word never crosses a block
            // boundary.
            return (sym is Tag && (sym as Tag).Element is C1Block) ||
                (sym is char && char.IsWhiteSpace((char)sym));
        }
    }
}
