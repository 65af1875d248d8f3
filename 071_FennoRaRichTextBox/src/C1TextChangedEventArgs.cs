using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using U = FennoRa.RichTextBox.Documents;

namespace FennoRa.RichTextBox
{
    /// <summary>
    /// 提供文本元素更改时的事件数据。
    /// </summary>
    public class C1TextChangedEventArgs : EventArgs
    {
        private List<U.C1TextElement> _oldRangeElements;
        private U.TextTransform _transform;
        private List<U.C1TextElement> _oldElements;
        /// <summary>
        /// Style changes cover the whole content range of the source element and carry no
        /// transform.
        /// </summary>
        internal C1TextChangedEventArgs(U.C1TextElement source, U.StyleProperty styleProperty, Action<U.C1TextPointer> undo, Action<U.C1TextPointer> redo)
            : this(source, TextChangedAction.StyleChange, source.ContentRange, styleProperty, null, undo, redo)
        {
        }

        internal C1TextChangedEventArgs(U.C1TextElement source, TextChangedAction change, U.C1TextRange range, U.TextTransform transform, Action<U.C1TextPointer> undo, Action<U.C1TextPointer> redo)
            : this(source, change, range, null, transform, undo, redo)
        {
        }

        private C1TextChangedEventArgs(U.C1TextElement source, TextChangedAction change, U.C1TextRange range, U.StyleProperty styleProperty, U.TextTransform transform, Action<U.C1TextPointer> undo, Action<U.C1TextPointer> redo)
        {
            // Records which elements were in the range before the change, because Range shows the
            // state afterwards once the edit is applied.
            _oldRangeElements = range.Symbols
                .Where(sym => sym is U.StartTag)
                .Select(sym => (sym as U.StartTag).Element).ToList();

            Source = source;
            Action = change;
            Range = range;
            StyleProperty = styleProperty;
            _transform = transform;
            Redo = redo;
            Undo = undo;
        }

        /// <summary>
        /// 获取这个文本改变的元素。
        /// </summary>
        public U.C1TextElement Source { get; private set; }

        /// <summary>
        /// 获取所执行的更改操作<see cref="TextChangedAction"/>。
        /// </summary>
        public TextChangedAction Action { get; private set; }

        /// <summary>
        /// 范围。
        /// </summary>
        public U.C1TextRange Range { get; private set; }

        /// <summary>
        /// 样式类型。
        /// </summary>
        public U.StyleProperty StyleProperty { get; private set; }

        #region Undo/Redo support
        internal U.TextTransform TextTransform
        {
            get { return _transform; }
        }

        /// <summary>
        /// Gets the list of elements before a change is performed.
        /// </summary>
        internal IEnumerable<U.C1TextElement> OldElements
        {
            get
            {
                // Computed once on first access and cached, so it reflects the range as it was at
                // that first read.
                if (_oldElements == null)
                {
                    Dictionary<U.C1TextElement, bool> newElements = new Dictionary<U.C1TextElement, bool>();
                    foreach (U.C1TextElement el in Range.Elements)
                    {
                        newElements[el] = true;
                    }

                    // Old elements are those that were in the range before the change and are no
                    // longer in it.
                    _oldElements = _oldRangeElements
                        .Where(el => !newElements.ContainsKey(el))
                        .ToList();
                }
                return _oldElements;
            }
        }

        /// <summary>
        /// Gets the list of elements after a change is performed.
        /// </summary>
        internal IEnumerable<U.C1TextElement> NewElements
        {
            get
            {
                // Evaluated lazily, so each read gives the range's current elements.
                return Range.Symbols
                    .Where(sym => sym is U.StartTag)
                    .Select(sym => (sym as U.StartTag).Element);
            }
        }

        /// <summary>
        /// Ensure that the given action is invoked after <see cref="Source"/> 
        /// is completely re-initialized. This method just takes care of some
        /// book-keeping tasks for you, you'll have to do the actual undo work.
        /// </summary>
        internal void OnChanged(Action a)
        {
            EventHandler<C1TextChangedEventArgs> onChanged = null;
            // The handler detaches itself first, so the action runs once, on the next TextChanged
            // event.
            onChanged = (s, e) =>
            {
                this.Source.TextChanged -= onChanged;
                a();
            };
            this.Source.TextChanged += onChanged;
        }

        /// <summary>
        /// Perform an "undo" operation on <see cref="Range"/>.
        /// </summary>
        internal Action<U.C1TextPointer> Undo { get; private set; }

        /// <summary>
        /// Perform a "redo" operation on <see cref="Range"/>.
        /// </summary>
        internal Action<U.C1TextPointer> Redo { get; private set; }
        #endregion
    }

}
