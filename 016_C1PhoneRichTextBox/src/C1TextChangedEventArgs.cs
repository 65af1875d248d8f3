/*
 * Describes one change to a rich-text element's content, for handlers of the text-changed event:
 * the source element, the kind of change, the affected range, an optional style property or
 * transform, and undo/redo callbacks. At construction it records which elements start inside the
 * range. Later, OldElements compares that record with the range's current elements to find the
 * ones that were removed, and NewElements lists the elements that start inside the range now.
 * OnChanged runs an action once, on the source's next TextChanged event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using C1.Phone.RichTextBox.Documents;

namespace C1.Phone.RichTextBox
{
    /// <summary>
    /// Provides information about the <see cref="C1RichTextBox.TextChanged" /> event.
    /// </summary>
    public class C1TextChangedEventArgs : EventArgs
    {
        /// <summary>
        /// A style change covers the source's whole content range and carries no transform.
        /// </summary>
        internal C1TextChangedEventArgs(C1TextElement source, StyleProperty styleProperty,
            Action<C1TextPointer> undo, Action<C1TextPointer> redo)
            : this(source, TextChangedAction.StyleChange, source.ContentRange, styleProperty, null, undo, redo)
        {

        }

        internal C1TextChangedEventArgs(C1TextElement source, TextChangedAction change, C1TextRange range,
            TextTransform transform, Action<C1TextPointer> undo, Action<C1TextPointer> redo)
            : this(source, change, range, null, transform, undo, redo)
        {

        }

        private C1TextChangedEventArgs(C1TextElement source, TextChangedAction change, C1TextRange range,
            StyleProperty styleProperty, TextTransform transform, Action<C1TextPointer> undo, Action<C1TextPointer> redo)
        {
            // Taken when the args are built, so it shows the range's elements at that moment. An
            // element counts only if its StartTag symbol lies inside the range.
            _oldRangeElements = range.Symbols.Where(sym => sym is StartTag).Select(sym => (sym as StartTag).Element).ToList();

            this.Source = source;
            this.Action = change;
            this.Range = range;
            this.StyleProperty = styleProperty;
            this._transform = transform;
            this.Redo = redo;
            this.Undo = undo;
        }

        private List<C1TextElement> _oldRangeElements;

        /// <summary>
        /// Gets a C1TextElement that triggered the event.
        /// </summary>
        public C1TextElement Source { get; private set; }

        /// <summary>
        /// Gets a <see cref="TextChangedAction" /> that specifies the action that happened to the text.
        /// </summary>
        public TextChangedAction Action { get; private set; }

        /// <summary>
        /// Gets a <see cref="C1TextRange" /> in which the text was changed.
        /// </summary>
        public C1TextRange Range { get; private set; }

        /// <summary>
        /// Gets a <see cref="StyleProperty" /> that was changed; it is valid only if Action is the StyleChange.
        /// </summary>
        public StyleProperty StyleProperty { get; private set; }

        private TextTransform _transform;
        internal TextTransform TextTransform
        {
            get { return _transform; }
        }

        internal Action<C1TextPointer> Undo { get; private set; }
        internal Action<C1TextPointer> Redo { get; private set; }

        private List<C1TextElement> _oldElements;
        internal IEnumerable<C1TextElement> OldElements
        {
            get
            {
                // Computed on the first read and cached, so later changes to the range are not
                // seen. Example: the snapshot holds {A, B} and Range.Elements now holds {B, C}, so
                // the result is {A}.
                if (_oldElements == null)
                {
                    Dictionary<C1TextElement, bool> newElements = new Dictionary<C1TextElement, bool>();
                    foreach (var el in this.Range.Elements)
                    {
                        newElements[el] = true;
                    }

                    _oldElements = _oldRangeElements.Where(el => !newElements.ContainsKey(el)).ToList();
                }

                return _oldElements;
            }
        }

        internal IEnumerable<C1TextElement> NewElements
        {
            // Built again on every enumeration from the range's current symbols, unlike
            // OldElements.
            get { return this.Range.Symbols.Where(sym => sym is StartTag).Select(sym => (sym as StartTag).Element); }
        }

        internal void OnChanged(Action a)
        {
            // Set to null first so the lambda can refer to itself. The handler unsubscribes before
            // calling a, so a runs only once, on the next TextChanged event.
            EventHandler<C1TextChangedEventArgs> onChanged = null;
            onChanged = (s, e) =>
            {
                Source.TextChanged -= onChanged;
                a();
            };
            Source.TextChanged += onChanged;
        }
    }
}
