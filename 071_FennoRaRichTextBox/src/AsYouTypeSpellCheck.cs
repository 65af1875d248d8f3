/*
 * Keeps a rich text box's misspellings underlined as the user types. It adds an error-underline
 * style override to the box and listens for text, selection, document and dictionary changes,
 * re-checking only the words around each edit. After a typing edit, the word holding the caret is
 * remembered and left unmarked. Once the selection moves off that word, it is checked. The first
 * check covers the whole document. Right-clicking an underlined word opens the checker's
 * suggestion menu, and Detach removes every subscription and the override.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using FennoRa.RichTextBox.Documents;

namespace FennoRa.RichTextBox
{
  internal class AsYouTypeSpellCheck
  {
    /// <summary>
    /// Number of times ExpandToContext widens a changed range outward to word boundaries, so nearby
    /// words are re-checked along with the edited text.
    /// </summary>
    private const int _wordContextSize = 3;

    private ISpellChecker _spellChecker;
    private C1RichTextBox _rtb;
    private SeparateRangeStyleOverride _errors;
    /// <summary>
    /// Word around the caret after the last typing edit; errors exactly matching it are not marked
    /// until the selection leaves it.
    /// </summary>
    private C1TextRange _editWord;
    /// <summary>
    /// Makes the first SpellCheck call scan the whole document whatever range it was given.
    /// </summary>
    private bool _firstSpellCheck = true;

    private bool _isEnabledSpellChecker = true;
    internal bool IsEnabledSpellChecker
    {
      get { return _isEnabledSpellChecker; }
      set
      {
        // Enabling re-checks the whole document; disabling strips every underline.
        _isEnabledSpellChecker = value;
        if (value)
          SpellCheck(_rtb.Document.ContentRange, null);
        else
          _errors.Remove(_rtb.Document.ContentRange);
      }
    }
    
    public AsYouTypeSpellCheck(C1RichTextBox rtb, ISpellChecker spellChecker)
    {
      _rtb = rtb;
      _spellChecker = spellChecker;
      
      // init style overrides
      _errors = new SeparateRangeStyleOverride(new C1TextElementStyle()
      { { C1TextElement.TextDecorationsProperty, C1TextDecorations.ErrorUnderline } });
      _rtb.StyleOverrides.Add(_errors);

      _rtb.TextChanged += OnTextChanged;
      _rtb.SelectionChanged += OnSelectionChanged;
      _rtb.DocumentChanged += OnDocumentChanged;
      _rtb.MouseRightButtonDown += ShowContextMenu;

      SpellCheck(_rtb.Document.ContentRange, null);
      _spellChecker.DictionaryChanged += DictionaryChanged;
    }

    private void DictionaryChanged(object sender, EventArgs e)
    {
      SpellCheck(_rtb.Document.ContentRange, null);
    }

    public void Detach()
    {
      _rtb.StyleOverrides.Remove(_errors);
      _rtb.MouseRightButtonDown -= ShowContextMenu;
      _rtb.TextChanged -= OnTextChanged;
      _rtb.SelectionChanged -= OnSelectionChanged;
      _rtb.DocumentChanged -= OnDocumentChanged;
      _spellChecker.DictionaryChanged -= DictionaryChanged;
    }

    public ISpellChecker SpellChecker
    {
      get { return _spellChecker; }
    }

    private void OnDocumentChanged(object sender, EventArgs e)
    {
      _errors.Clear();
      SpellCheck(_rtb.Document.ContentRange, null);
    }

    private void OnSelectionChanged(object sender, EventArgs e)
    {
      // Queued on the dispatcher so the test runs after the selection change has been processed.
      _rtb.Dispatcher.BeginInvoke(() =>
      {
        // After a document replacement the remembered word points into the old tree, so it is
        // dropped instead of checked.
        if (_editWord != null && _editWord.Start.Element.Root != _rtb.Document.Root) _editWord = null;
        if (_editWord != null && !(_rtb.Selection.IsEmpty && _rtb.Selection.Intersects(_editWord)))
        {
          SpellCheck(_editWord, null);
          _editWord = null;
        }
      });
    }

    private void OnTextChanged(object sender, C1TextChangedEventArgs e)
    {
      // Style-only changes leave the text as it was, so they trigger no check.
      if (e.Action != TextChangedAction.StyleChange)
      {
        // we must not check edited word.
        _editWord = _rtb.Selection.IsEmpty ? ExpandToWords(_rtb.Selection) : null;
        SpellCheck(e.Range, _editWord);
      }
    }

    private void SpellCheck(C1TextRange range, C1TextRange ignoreWord)
    {
      if (!_spellChecker.Enabled || !_isEnabledSpellChecker)
        return;

      if (_firstSpellCheck)
      {
        range = _rtb.Document.ContentRange;
        _firstSpellCheck = false;
      }
      else range = ExpandToContext(range);


      // Errors inside the range are cleared before re-adding, so words that are now correct lose
      // their underline.
      _errors.Remove(range);
      foreach (var mistake in _spellChecker.CheckText(range.Text))
      {
        // Mistake offsets count symbols of range.Text; TextTagFilter maps them back to pointers so
        // tags between characters are skipped.
        var start = range.Start.GetPositionAtOffset(mistake.Start, C1TextRange.TextTagFilter);
        var end = start.GetPositionAtOffset(mistake.Length, C1TextRange.TextTagFilter);

        // try to shrink range (remove tags, non-text positions, etc)
        var startVariants = (new[] { start }).Concat(start.Enumerate());
        // Start moves forward and end backward past text tags, so the underline covers only
        // characters.
        start = startVariants.FirstOrDefault(p => !(p.Symbol is Tag && C1TextRange.TextTagFilter(p.Symbol as Tag))) ?? start;

        var endVariants = (new[] { end }).Concat(end.Enumerate(LogicalDirection.Backward));
        end = endVariants.FirstOrDefault(p => !(p.PreviousSymbol is Tag && C1TextRange.TextTagFilter(p.PreviousSymbol as Tag))) ?? end;

        // A mistake whose bounds equal the edited word is skipped, so while typing "helo" it stays
        // plain until the caret leaves.
        if (ignoreWord == null || start.DistanceTo(ignoreWord.Start) != 0 || end.DistanceTo(ignoreWord.End) != 0)
          _errors.Add(new C1TextRange(start, end));
      }
    }

    private C1TextRange ExpandToWords(C1TextRange range)
    {
      var start = range.Start.Enumerate(LogicalDirection.Backward).FirstOrDefault(IsWordSeparator);
      // Steps past the separator so the word begins after the space or block tag; with no
      // separator the range falls back to document bounds.
      if (start != null) start = start.GetPositionAtOffset(1);
      var end = (new[] { range.End }).Concat(range.End.Enumerate(LogicalDirection.Forward)).FirstOrDefault(IsWordSeparator);
      return new C1TextRange(start ?? _rtb.Document.ContentStart, end ?? _rtb.Document.ContentEnd);
    }

    private C1TextRange ExpandToContext(C1TextRange range)
    {
      for (int i = 0; i < _wordContextSize; i++)
      {
        // Only positions inside runs count as word boundaries.
        var start = range.Start.Enumerate(LogicalDirection.Backward).Where(p => p.Element is C1Run && !(p.Symbol is EndTag)).FirstOrDefault(p => p.IsWordStart);
        var end = range.End.Enumerate(LogicalDirection.Forward).Where(p => p.Element is C1Run && !(p.Symbol is StartTag) && p.Offset > 0).FirstOrDefault(p => p.IsWordEnd);
        range = new C1TextRange(start ?? _rtb.Document.ContentStart, end ?? _rtb.Document.ContentEnd);
      }

      return range;
    }

    private void ShowContextMenu(object sender, MouseButtonEventArgs args)
    {
      var pos = _rtb.GetPositionFromPoint(args.GetPosition(_rtb));
      var errorRange = _errors.FindContaining(pos);
      if (errorRange == null) return;

      // The click is consumed and the caret placed at it; the menu callback overwrites the error
      // range's text with the chosen suggestion.
      args.Handled = true;
      _rtb.Selection = new C1TextRange(pos);
      _spellChecker.ShowSuggestionsMenu(_rtb, args.GetPosition(null), errorRange.Text, s => { errorRange.Text = s; });
    }

    private static bool IsWordSeparator(C1TextPointer pos)
    {
      object symbol = pos.Symbol;
      // Whitespace or a tag of a block element ends a word, so paragraph boundaries split words
      // too.
      return (symbol is Tag && (symbol as Tag).Element is C1Block) || (symbol is char && Char.IsWhiteSpace((char)symbol));
    }
  }
}
