using System;
using System.Windows;
using System.Windows.Markup;

namespace FennoRa.RichTextBox.Documents
{
    /// <summary>
    /// 表示一个<see cref="C1Paragraph"/>文本块<see cref="C1Block"/>的类。 
    /// </summary>
    [ContentProperty("Inlines")]
    public class C1Paragraph : C1Block
    {
        /// <summary>
        /// 初始化<see cref="C1Paragraph"/>类的一个新实例。
        /// </summary>
        public C1Paragraph()
        {
            // A paragraph starts with 10 pixels of space below it.
            this.InternalSetValue<Thickness>(C1TextElement.MarginProperty, new Thickness(0,0,0,10));
            // Marked as not explicitly set, so a document attached to an editor replaces it with
            // the editor's default paragraph margin.
            this.HasSetMargin = false;
        }

        #region ** public properties

        /// <summary>
        ///  获取<see cref="C1Paragraph"/>的<see cref="C1Inline"/>元素集合<see cref="ProxyCollection{T}"/>。
        /// </summary>
        /// <value>
        /// 返回<see cref="C1Paragraph"/>的<see cref="C1Inline"/>元素集合<see cref="ProxyCollection{T}"/>。
        /// </value>
        public ProxyCollection<C1Inline> Inlines
        {
            get
            {
                // This is a view over Children; only inline elements pass IsValidChild.
                return new ProxyCollection<C1Inline>(this.Children);
            }
        }

        /// <summary>
        /// 返回一个值，指定该<see cref="C1TextElement"/>元素对象是否是一个<see cref="C1Inline"/>的类型。
        /// </summary>
        /// <param name="type">类型实例。</param>
        /// <returns>
        /// 对应的<see cref="C1TextElement"/>元素对象是一个表示<see cref="C1Inline"/>类型的实例时，返回<see cref="T:System.Boolean"></see> 的值 true；否则，返回 false。
        /// </returns>
        public override bool IsValidChild(Type type)
        {
            // Paragraphs accept inline content only; blocks cannot nest inside them.
            return typeof(C1Inline).IsAssignableFrom(type);
        }

        #endregion

        internal void Add(C1Inline inline)
        {
            Children.Add(inline);
        }
    }

    
}
