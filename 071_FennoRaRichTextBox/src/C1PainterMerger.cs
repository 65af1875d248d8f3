using System;
using System.Collections.Specialized;
using System.Linq;

namespace FennoRa.RichTextBox
{
    /// <summary>
    /// A IRichTextPainter that merges other painters.
    /// </summary>
    public class C1PainterMerger : IRichTextPainter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="C1PainterMerger"/> class.
        /// </summary>
        public C1PainterMerger()
        {
            // A reset raises no old items, so detach from every painter before the collection is
            // cleared while the items are still reachable.
            _painters.CollectionChanging += (object s, NotifyCollectionChangedEventArgs e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    foreach (IRichTextPainter painter in _painters)
                    {
                        painter.PainterChanged -= OnPainterChanged;
                    }
                }
            };
            _painters.CollectionChanged += (object s, NotifyCollectionChangedEventArgs e) =>
            {
                // Removed and replaced painters must stop forwarding their change events to this
                // merger.
                if (e.OldItems != null)
                {
                    foreach (IRichTextPainter painter in e.OldItems.OfType<IRichTextPainter>())
                    {
                        painter.PainterChanged -= OnPainterChanged;
                    }
                }
                foreach (IRichTextPainter painter in _painters)
                {
                    // Removing first keeps each painter subscribed exactly once, since every
                    // change walks the whole collection again.
                    painter.PainterChanged -= OnPainterChanged;
                    painter.PainterChanged += OnPainterChanged;
                }
            };
        }

        private C1ObservableCollection<IRichTextPainter> _painters = new C1ObservableCollection<IRichTextPainter>();

        /// <summary>
        /// The collection of painters.
        /// </summary>
        public System.Collections.ObjectModel.Collection<IRichTextPainter> Painters
        {
            get { return _painters; }
        }

        /// <summary>
        /// Paint the document model.
        /// </summary>
        /// <param name="context">The painting context.</param>
        public void Paint(C1PaintingContext context)
        {
            // Painters run in collection order, so later painters draw over earlier ones where
            // their elements overlap.
            foreach (IRichTextPainter painter in _painters)
            {
                painter.Paint(context);
            }
        }

        /// <summary>
        /// Paint the inlines of a line.
        /// </summary>
        /// <remarks>The context is used to give access to information like the view manager, the current view, etc.</remarks>
        /// <param name="context">The painting context.</param>
        /// <param name="line">The line to paint.</param>
        public void PaintInline(C1PaintingContext context, C1Line line)
        {
            foreach (IRichTextPainter painter in _painters)
            {
                painter.PaintInline(context, line);
            }
        }

        /// <summary>
        /// Triggered when a painter changed.
        /// </summary>
        public event EventHandler<RichTextPainterChangeEventArgs> PainterChanged;

        private void OnPainterChanged(object sender, RichTextPainterChangeEventArgs args)
        {
            // Copy to a local so a handler detaching between the null check and the call cannot
            // cause a null invocation.
            EventHandler<RichTextPainterChangeEventArgs> painterChanged = PainterChanged;

            if (painterChanged != null)
            {
                // The merger is reported as sender, so listeners see one painter regardless of
                // which member changed.
                painterChanged(this, args);
            }
        }
    }
}
