/*
 * Supplies, during layout, the style-override run that applies at a text position. Styles come
 * from the view manager's StyleOverride through one enumerator, built on the first call over the
 * range from that position to the document end. Every style taken from it is kept in a list, so a
 * later call at an earlier position steps back through the kept ones instead of restarting. Each
 * call returns where the current run ends and its style, or null where no override applies.
 */
using System.Collections.Generic;
using C1.Phone.RichTextBox.Documents;

namespace C1.Phone.RichTextBox
{
    internal class LayoutContext
    {
        /// <summary>
        /// Index into _previousStyles; when it equals the list's count, Current reads the live
        /// enumerator instead.
        /// </summary>
        private int _previousIndex;
        private IEnumerator<C1RangeStyle> _styles;
        private bool _stylesHasValue;
        private List<C1RangeStyle> _previousStyles = new List<C1RangeStyle>();

        internal LayoutContext(C1RichTextViewManager viewManager)
        {
            this.ViewManager = viewManager;
        }

        public C1RichTextViewManager ViewManager { get; private set; }

        internal void NextStyleOverride(C1TextPointer position, out C1TextPointer end, out C1TextElementStyle style)
        {
            // These defaults stand when there is no override: the run reaches the root's end and
            // carries no style.
            end = position.Element.Root.ContentEnd;
            style = null;

            if (ViewManager.StyleOverride == null) return;

            if (_styles == null)
            {
                InitStyles(position);
            }

            // After rolling back, styles that end at or before the position are skipped. With
            // ranges [0,5) and [8,12) at position 6, the first is skipped and the second becomes
            // current.
            RollBack(position);
            while (Current != null && position >= Current.Range.End) MoveNext();
            if (Current != null)
            {
                // Before the current style starts, the run ends at its start with no style; inside
                // it, the run ends at its end and takes its style. In the example, position 6
                // gives end 8 and no style, and position 9 gives end 12 and that style.
                if (position < Current.Range.Start)
                {
                    end = Current.Range.Start;
                }
                else
                {
                    end = Current.Range.End;
                    style = Current.Style;
                }
            }
        }

        private void InitStyles(C1TextPointer position)
        {
            var range = new C1TextRange(position, ViewManager.Document.ContentEnd);
            _styles = ViewManager.StyleOverride.GetStyles(range).GetEnumerator();
            _stylesHasValue = _styles.MoveNext();
        }

        private C1RangeStyle Current
        {
            get
            {
                if (_previousIndex < _previousStyles.Count)
                {
                    return _previousStyles[_previousIndex];
                }
                return _stylesHasValue ? _styles.Current : null;
            }
        }

        /// <summary>
        /// Walks back from the last kept style while the position lies before that style's end,
        /// then steps forward one. If no kept style qualifies, the index equals Count and Current
        /// falls through to the enumerator.
        /// </summary>
        private void RollBack(C1TextPointer position)
        {
            _previousIndex = _previousStyles.Count - 1;
            while (_previousIndex >= 0 && position < Current.Range.End) --_previousIndex;
            ++_previousIndex;
        }

        /// <summary>
        /// Inside the kept list only the index moves. At its end, the enumerator's current item is
        /// stored before advancing, so RollBack can revisit it.
        /// </summary>
        private void MoveNext()
        {
            if (_previousIndex < _previousStyles.Count)
            {
                ++_previousIndex;
            }
            else if (_stylesHasValue)
            {
                _previousStyles.Add(_styles.Current);
                _stylesHasValue = _styles.MoveNext();
            }
        }
    }
}
