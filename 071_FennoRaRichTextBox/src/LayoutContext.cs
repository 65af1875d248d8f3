/*
 * Tracks the view manager's style overrides along the document during layout. NextStyleOverride is
 * called with successive positions and returns where the current run ends and which override
 * style, if any, covers it. Overrides are read lazily from one enumerator started at the first
 * position asked for. Consumed overrides are cached in _previousStyles, so a later call may step
 * back to an earlier position.
 */
using System.Collections.Generic;

namespace FennoRa.RichTextBox
{
  using System;
  using System.Collections;
  using System.Windows.Documents;

  using FennoRa.RichTextBox.Documents;

  internal class LayoutContext
  {
    private int _previousIndex;
    private List<C1RangeStyle> _previousStyles = new List<C1RangeStyle>();
    private IEnumerator<C1RangeStyle> _styles;
    private bool _stylesHasValue;

    internal LayoutContext(C1RichTextViewManager viewManager)
    {
      ViewManager = viewManager;
    }

    public C1RichTextViewManager ViewManager { get; private set; }

    /// <summary>
    /// Without a StyleOverride, the whole rest of the document is one run with no style. A position
    /// before the next override's start gives a plain run ending at that start.
    /// </summary>
    internal void NextStyleOverride(C1TextPointer position, out C1TextPointer end, out C1TextElementStyle style)
    {
      end = position.Element.Root.ContentEnd;
      style = null;
      if (this.ViewManager.StyleOverride == null)
      {
        return;
      }
      if (_styles == null)
      {
        this.InitStyles(position);
      }

      RollBack(position);

      while (this.Current != null && position >= this.Current.Range.End)
      {
        MoveNext();
      }

      if (this.Current != null)
      {
        if (position < this.Current.Range.Start)
        {
          end = this.Current.Range.Start;
          return;
        }

        end = this.Current.Range.End;
        style = this.Current.Style;
      }
    }

    private void InitStyles(C1TextPointer position)
    {
      C1TextRange range = new C1TextRange(position, this.ViewManager.Document.ContentEnd);
      _styles = this.ViewManager.StyleOverride.GetStyles(range).GetEnumerator();
      _stylesHasValue = _styles.MoveNext();
    }

    private C1RangeStyle Current
    {
      get
      {
        if (_previousIndex >= _previousStyles.Count)
        {
          return !_stylesHasValue
                   ? null
                   : _styles.Current;
        }

        return _previousStyles[_previousIndex];
        
      }
    }

    /// <summary>
    /// Leaves _previousIndex just after the last cached style, scanning back from the end, whose
    /// range ends at or before position.
    /// </summary>
    private void RollBack(C1TextPointer position)
    {
      _previousIndex = _previousStyles.Count - 1;
      while (_previousIndex >= 0
             && position < Current.Range.End)
      {
        _previousIndex--;
      }
      _previousIndex++;
    }

    private void MoveNext()
    {
      if (_previousIndex < _previousStyles.Count)
      {
        _previousIndex++;
        return;
      }

      if (_stylesHasValue)
      {
        _previousStyles.Add(_styles.Current);
        _stylesHasValue = _styles.MoveNext();
      }
    }
  }
}
