/*
 * Root element of the document tree, whose children must be blocks, and the link between that tree
 * and its hosting C1RichTextBox. Paragraphs without an explicitly set margin receive the box's
 * DefaultParagraphMargin at two moments: when the RichTextBox property is assigned, for all
 * current top-level blocks, and whenever paragraphs are added as children. Both paths write the
 * margin through InternalSetValue and then force HasSetMargin back to false, so the margin still
 * counts as a default and can be replaced again later. Both paths also refresh the box's watermark
 * from its text focus state.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Printing;

namespace FennoRa.RichTextBox.Documents
{
    /// <summary>
    /// 一个文本元素<see cref="C1Document"/>是包含一个可见的文本的<see cref="C1TextElement"/>。
    /// </summary>
    [ContentProperty("Blocks")]
    public class C1Document : C1TextElement
    {
        #region Construction

        /// <summary>
        /// 初始化<see cref="C1Document"/>类的新实例。
        /// </summary>
        public C1Document()
        {
            // The handler is attached in the constructor, so it also runs for children added
            // before a RichTextBox is assigned; in that case it skips both margins and the
            // watermark, because each needs the box.
            ChildrenChanged += new NotifyCollectionChangedEventHandler(C1Document_ChildrenChanged);
            IsEditable = true;
            PrintPageLayout = null;
        }
        #endregion

        #region ** event handlers.

        private void C1Document_ChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Remove notifications are skipped, while adds, replacements and other actions
            // carrying new items are scanned; only C1Paragraph items are touched, and only when a
            // box is attached.
            if (e.Action != NotifyCollectionChangedAction.Remove && e.NewItems != null && e.NewItems.Count > 0)
            {
                foreach (var obj in e.NewItems)
                {
                    if (obj is C1Paragraph && this.RichTextBox != null)
                    {
                        var block = obj as C1Block;
                        // Paragraphs already at the default margin are left alone, avoiding a
                        // needless style write.
                        if (block.Margin != this.RichTextBox.DefaultParagraphMargin)
                        {
                            if (!block.HasSetMargin)
                            {
                                block.InternalSetValue<Thickness>(MarginProperty, this.RichTextBox.DefaultParagraphMargin);
                                // HasSetMargin is forced back to false after the write, so the
                                // paragraph still counts as having no explicit margin and a later
                                // default can replace this one.
                                block.HasSetMargin = false;
                            }
                        }
                    }
                }
            }
            if (_richTextBox != null)
            {
                // The watermark is refreshed on every children change, including removals, passing
                // true when the box's text is not focused.
                _richTextBox.SetWatermark(!_richTextBox.IsTextFocused);
            }
        }
        #endregion

        #region ** public properties

        private C1RichTextBox _richTextBox;

        /// <summary>
        /// 获取或设置一个值，它指示在打印机上范围将呈现的文本。
        /// </summary>
        public C1TextRange FragmentRange
        {
            get;
            set;
        }

        /// <summary>
        /// 获取<see cref="C1Document"/>的<see cref="C1Block"/>元素集合<see cref="ProxyCollection{T}"/>。
        /// </summary>
        /// <value>
        /// 返回<see cref="C1Document"/>的<see cref="C1Block"/>元素集合<see cref="ProxyCollection{T}"/>。
        /// </value>
        public ProxyCollection<C1Block> Blocks
        {
            get
            {
                // A new wrapper over Children is returned on each access, so two reads give
                // different wrapper objects over the same children.
                return new ProxyCollection<C1Block>(this.Children);
            }
        }

        /// <summary>
        /// 获取或设置一个值，它指示对象是否可编辑。
        /// </summary>
        /// <remarks>
        /// SL中不支持不可编辑的文本。在WPF设置为只读RichTextBox的对象，该属性的值为false。
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool IsEditable { get; set; }

        /// <summary>
        /// 返回一个值，指定该<see cref="C1TextElement"/>元素对象是否是一个<see cref="C1Block"/>的类型。
        /// </summary>
        /// <param name="type">类型实例。</param>
        /// <returns>
        /// 对应的<see cref="C1TextElement"/>元素对象是一个表示<see cref="C1Block"/>类型的实例时，返回<see cref="T:System.Boolean"></see> 的值 true；否则，返回 false。
        /// </returns>
        public override bool IsValidChild(Type type)
        {
            // Any C1Block subclass is accepted, including C1List, C1Table and C1BlockUIContainer.
            return typeof(C1Block).IsAssignableFrom(type);
        }

        internal void Add(C1Block block)
        {
            Children.Add(block);
        }

        internal C1RichTextBox RichTextBox
        {
            get
            {
                return _richTextBox;
            }
            set
            {
                _richTextBox = value;
                // Setting RichTextBox to null only clears the link; margins already applied stay
                // as they are.
                if (_richTextBox != null)
                {
                    // Unlike the ChildrenChanged handler, this loop does not compare with the
                    // current margin first, and it walks only the top-level blocks, so paragraphs
                    // nested in lists, sections or tables are not visited here.
                    foreach (var block in Blocks)
                    {
                        if (block is C1Paragraph)
                        {
                            if (!block.HasSetMargin)
                            {
                                block.InternalSetValue<Thickness>(MarginProperty, this.RichTextBox.DefaultParagraphMargin);
                                block.HasSetMargin = false;
                            }
                        }
                    }
                    _richTextBox.SetWatermark(!_richTextBox.IsTextFocused);
                }
            }
        }

        internal C1PageLayout PrintPageLayout { get; set; }
        #endregion
    }
}
