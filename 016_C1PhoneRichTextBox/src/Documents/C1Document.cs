using System;
using System.Collections.Specialized;
using System.Windows.Documents;
using C1.Phone.RichTextBox.Documents;
using System.Windows.Markup;
using System.Windows;
using System.ComponentModel;

namespace C1.Phone.RichTextBox.Documents
{
    /// <summary>
    /// Represents the content of a rich text document.
    /// </summary>
    [ContentProperty("Blocks")]
    public class C1Document : C1TextElement
    {
        C1RichTextBox _richTextBox;
        /// <summary>
        /// Use to get or set the Paragraph Range. This is useful for incremental loading.
        /// </summary>
        public C1TextRange FragmentRange { get; set; }

        /// <summary>
        /// Initializes a new instance of <see cref="C1Document" />.
        /// </summary>
        public C1Document()
        {
            // Newly added paragraphs get the control's default margin through this handler.
            this.ChildrenChanged += C1Document_ChildrenChanged;
            IsEditable = true;
            // Reset printing layout (allow re-measurement)
            PrintPageLayout = null;
        }

        private void C1Document_ChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Removals are skipped; any other action that carries new items is processed.
            if (e.Action != NotifyCollectionChangedAction.Remove && e.NewItems != null && e.NewItems.Count > 0)
            {
                foreach (object item in e.NewItems)
                {
                    // Applies only to paragraphs whose margin differs from the default, and only
                    // while the document is attached to a rich text box.
                    if (item is C1Paragraph && RichTextBox != null && (item as C1Block).Margin != RichTextBox.DefaultParagraphMargin)
                    {
                        C1Block newBlock = (item as C1Block);
                        // A margin that was set explicitly is kept.
                        if (!newBlock.HasSetMargin)
                        {
                            newBlock.InternalSetValue(C1Block.MarginProperty, RichTextBox.DefaultParagraphMargin);
                            // As in the C1Paragraph constructor, the flag is cleared after
                            // InternalSetValue, so the margin still counts as a default and can be
                            // replaced again.
                            newBlock.HasSetMargin = false;
                        }
                    }
                }
            }
            // Watermark state is refreshed on every child change, removals included.
            if (_richTextBox != null)
                _richTextBox.SetWatermark(!_richTextBox.IsTextFocused);
        }

        /// <summary>
        /// Gets a collection of <see cref="C1Block"/> instances that are the sub-elements of this instance.
        /// </summary>
        public ProxyCollection<C1Block> Blocks
        {
            get { return new ProxyCollection<C1Block>(Children); }
        }

        /// <summary>
        /// Determines whether the specified type is a valid child.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>
        ///   <c>true</c> if the specified type is valid child; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsValidChild(Type type)
        {
            return typeof(C1Block).IsAssignableFrom(type);
        }

        internal void Add(C1Block block) { Children.Add(block); }

        /// <summary>
        /// Gets or sets the <see cref="C1RichTextBox"/>.
        /// </summary>
        internal C1RichTextBox RichTextBox
        {
            get
            {
                return this._richTextBox;
            }
            set
            {
                // Attaching applies the default margin to existing paragraphs that have no
                // explicit margin. Setting null leaves margins as they are.
                this._richTextBox = value;
                if (_richTextBox != null)
                {
                    foreach (var block in this.Blocks)
                    {
                        if (block is C1Paragraph && !block.HasSetMargin)
                        {
                            block.InternalSetValue(C1Block.MarginProperty, RichTextBox.DefaultParagraphMargin);
                            block.HasSetMargin = false;
                        }
                    }
                    // The argument is true only while the text is not focused.
                    _richTextBox.SetWatermark(!_richTextBox.IsTextFocused);
                }
            }
        }

        internal C1PageLayout PrintPageLayout { get; set; }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool IsEditable { get; set; }
    }
}
