/*
 * Splits the document into runs with or without a style override, returning one run per
 * NextStyleOverride call. Override ranges are read lazily from one enumerator that starts at the
 * first position asked for. Ranges already passed are cached so that an earlier position can roll
 * back to them.
 */
using System.Collections.Generic;
using C1.Phone.RichTextBox.Documents;

namespace C1.Phone.RichTextBox
{
    internal class LayoutContext
    {
        private int _previousIndex;
        private IEnumerator<C1RangeStyle> _styles;
        private bool _stylesHasValue;
        private List<C1RangeStyle> _previousStyles = new List<C1RangeStyle>();

        internal LayoutContext(C1RichTextViewManager viewManager)
        {
            ViewManager = viewManager;
        }

        public C1RichTextViewManager ViewManager { get; private set; }

        internal void NextStyleOverride(C1TextPointer position, out C1TextPointer end, out C1TextElementStyle style)
        {
            end = position.Element.Root.ContentEnd;
            style = null;
            if (ViewManager.StyleOverride == null)
            {
                return;
            }
            if (_styles == null)
            {
                InitStyles(position);
            }

            RollBack(position);
            // A range taken from the live enumerator is first copied into the cache, where Current
            // still finds it. The loop therefore steps past it on the next pass.
            while (Current != null && position >= Current.Range.End)
            {
                MoveNext();
            }
            // Take a range from 10 to 20. Position 5 gives end 10 and no style, while position 12
            // gives end 20 and the range's style.
            if (Current != null)
            {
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
            _styles = ViewManager.StyleOverride.GetStyles(new C1TextRange(position, ViewManager.Document.ContentEnd)).GetEnumerator();
            _stylesHasValue = _styles.MoveNext();
        }

        private C1RangeStyle Current
        {
            get
            {
                if (_previousIndex >= _previousStyles.Count)
                {
                    return _stylesHasValue ? _styles.Current : null;
                }

                return _previousStyles[_previousIndex];
            }
        }

        /// <summary>
        /// Steps back while position lies before the cached range's end, then forward by one. With
        /// cached ends 10, 20 and 30 and position 15, the index lands on the range ending at 20.
        /// </summary>
        private void RollBack(C1TextPointer position)
        {
            _previousIndex = _previousStyles.Count - 1;
            while (_previousIndex >= 0 && position < Current.Range.End)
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
