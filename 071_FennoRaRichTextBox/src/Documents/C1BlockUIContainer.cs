/*
 * Block element that hosts one arbitrary UI object, optionally shown through a DataTemplate, as a
 * single non-editable unit of the document. Its pointer space holds at most one content position:
 * ContentEnd is offset 1 when Content or ContentTemplate is set, and 0 otherwise. GetContent and
 * SetContent translate between the stored Content/ContentTemplate pair and the object handed to
 * the rest of the editor. They wrap the pair in a ContentPresenter when a template exists and
 * unwrap a presenter when one is set back. Joining is refused, and splitting never splits edges.
 */
using System.Windows;
using System.Windows.Controls;
using System;
using System.Windows.Markup;


namespace FennoRa.RichTextBox.Documents
{
    /// <summary>
    /// 容纳一个<see cref="System.Windows.Controls"/>控件的块元素。
    /// </summary>  
    [ContentProperty("Child")]
    public class C1BlockUIContainer : C1Block
    {
        /// <summary>
        /// 进行创建<see cref="C1BlockUIContainer"/>类的新实例。
        /// </summary>
        public C1BlockUIContainer()
        {
            // The container starts out non-editable, written through InternalSetValue, the same
            // internal path other block constructors use for their defaults.
            InternalSetValue<bool>(C1TextElement.IsEditableProperty, false);
        }

        /// <summary>
        /// 获取或设置子<see cref="System.Windows.Controls"/>控件。
        /// </summary>
        [Obsolete("Use Content instead.")]
        public FrameworkElement Child
        {
            get
            {
                // This returns null when Content holds something that is not a FrameworkElement,
                // even though Content itself is set.
                return Content as FrameworkElement;
            }
            set
            {
                Content = value;
            }
        }

        /// <summary>
        /// 获取或设置子<see cref="System.Windows.Controls"/>控件。
        /// </summary>
        public Object Content
        {
            get;
            set;
        }

        /// <summary>
        /// 获取或设置用于显示此控件内容的数据模板。
        /// </summary>
        /// <value>当你设置此属性后，内容元素会被作为参数传到模板用以显示视图。</value>
        public DataTemplate ContentTemplate
        {
            get;
            set;
        }

        /// <summary>
        /// 获取一个表示此<see cref="C1BlockUIContainer"/>内容开始的指针。
        /// </summary>
        /// <value>
        /// 一个<see cref="C1TextPointer"/>表示<see cref="C1BlockUIContainer"/>的内容开始。
        /// </value>
        public override C1TextPointer ContentStart
        {
            get
            {
                return new C1TextPointer(this, 0);
            }
        }

        /// <summary>
        /// 返回一个表示此<see cref="C1BlockUIContainer"/>内容结束的指针。
        /// </summary>
        /// <value>
        /// 一个<see cref="C1TextPointer"/>表示<see cref="C1BlockUIContainer"/>的内容结束。
        /// </value>
        public override C1TextPointer ContentEnd
        {
            get
            {
                // Example: with Content and ContentTemplate both null, the end is offset 0, equal
                // to ContentStart, so the container spans no content; setting either one makes it
                // span exactly one position.
                return new C1TextPointer(this, Content == null && ContentTemplate == null ? 0 : 1);
            }
        }

        /// <summary>
        /// 返回<see cref="C1BlockUIContainer"/>的深拷贝。
        /// </summary>
        /// <returns>
        /// 系统生成的<see cref="C1BlockUIContainer"/>克隆。
        /// </returns>
        public override C1TextElement Clone()
        {
            // ShallowClone makes the copy; Content and ContentTemplate are then assigned directly
            // from this instance, so the clone refers to the same objects, and HasSetMargin is
            // carried over as well.
            C1BlockUIContainer clone = ShallowClone() as C1BlockUIContainer;
            clone.Content = this.Content;
            clone.ContentTemplate = this.ContentTemplate;
            clone.HasSetMargin = this.HasSetMargin;
            return clone;
        }

        /// <summary>
        /// 这个元素不能合并，调用此方法会引发异常。
        /// </summary>
        public override void JoinSibling()
        {
            throw new InvalidOperationException("Invalid join: BlockUIContainer cannot be joined");
        }

        /// <summary>
        /// 在指定位置拆分此元素，不拆分边缘。
        /// </summary>
        /// <param name="offset">子元素在<see cref="C1TextPointer.Parent"/>的偏移量。</param>
        /// <returns>返回拆分后的位置</returns>
        public override C1TextPointer Split(int offset,bool splitEdges)
        {
            // The splitEdges argument is ignored; the base split is always asked not to split
            // edges.
            return base.Split(offset, false);
        }

        /// <summary>
        /// 返回<see cref="C1BlockUIContainer"/>的元素在索引处的内容对象。
        /// </summary>
        /// <param name="index">指定要获取的内容对象的索引。</param>
        /// <returns>在index处的内容对象。</returns>
        internal override object GetContent(int index)
        {
            if (this.ContentTemplate != null)
            {
                // With a template set, a new ContentPresenter pairing Content with the template is
                // built on every call; SetContent recognizes such a presenter and unpacks it back
                // into both properties.
                var present = new ContentPresenter();
                present.Content = this.Content;
                present.ContentTemplate = this.ContentTemplate;
                return present;
            }
            return this.Content;
        }

        internal override object GetContent(int start, int count)
        {
            // The container holds a single content object, so count is ignored and the request is
            // served as GetContent(start).
            return GetContent(start);
        }

        /// <summary>
        /// 在<see cref="C1BlockUIContainer"/>元素中设置index处的内容对象。
        /// </summary>
        /// <param name="index">索引内包含的内容应取代位置。</param>
        /// <param name="content">设置内容。</param>
        internal override void SetContent(int index, object content)
        {
            // Only index 0 is stored; any other index is ignored without error.
            if (index == 0)
            {
                var present = content as ContentPresenter;
                if (present != null)
                {
                    // A presenter, such as one produced by GetContent, is split back into Content
                    // and ContentTemplate, which restores the templated pair instead of nesting
                    // the presenter as content.
                    this.Content = present.Content;
                    this.ContentTemplate = present.ContentTemplate;
                }
                else
                {
                    // Any other object becomes Content, while ContentTemplate is left as it was.
                    this.Content = content;
                }
            }
        }
    }
}
