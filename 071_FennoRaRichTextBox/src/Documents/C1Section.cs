using System;
using System.Windows.Markup;

namespace FennoRa.RichTextBox.Documents
{
    /// <summary>
    /// 表示一个<see cref="C1Section"/>文本块<see cref="C1Block"/>的类。 
    /// </summary>
    [ContentProperty("Blocks")]
    public class C1Section : C1Block
    {
        /// <summary>
        ///  获取<see cref="C1Section"/>的<see cref="C1Block"/>元素集合<see cref="ProxyCollection{T}"/>。
        /// </summary>
        /// <value>
        /// 返回<see cref="C1Section"/>的<see cref="C1Block"/>元素集合<see cref="ProxyCollection{T}"/>。
        /// </value>
        public ProxyCollection<C1Block> Blocks
        {
            get
            {
                // A section only groups blocks and adds no layout defaults of its own.
                return new ProxyCollection<C1Block>(this.Children);
            }
        }

        /// <summary>
        /// 返回一个值，指定该<see cref="C1TextElement"/>元素对象是否是一个<see cref="C1Block"/>的类型。
        /// </summary>
        /// <param name="type">类型实例。</param>
        /// <returns>
        /// 对应的<see cref="C1TextElement"/>元素对象是一个表示<see cref="C1Block"/>类型的实例时，返回<see cref="T:System.Boolean"></see> 的值 true；否则，返回 false。
        /// </returns>
        public override bool IsValidChild(Type type)
        {
            // Any block, including another section, is a valid child.
            return typeof(C1Block).IsAssignableFrom(type);
        }

        internal void Add(C1Block block)
        {
            this.Children.Add(block);
        }
    }
}
