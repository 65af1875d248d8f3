using System.Windows.Markup;
using System;


namespace FennoRa.RichTextBox.Documents
{
    /// <summary>
    /// 表示一个<see cref="C1ListItem"/>文本块<see cref="C1Block"/>的类。 
    /// </summary>
    [ContentProperty("Blocks")]
    public class C1ListItem : C1Block
    {
        /// <summary>
        /// 初始化<see cref="C1ListItem"/>类的一个新实例。
        /// </summary>
        public C1ListItem()
        {
        }

        #region ** public properties

        /// <summary>
        ///  获取<see cref="C1ListItem"/>的<see cref="C1Block"/>元素集合<see cref="ProxyCollection{T}"/>。
        /// </summary>
        /// <value>
        /// 返回<see cref="C1ListItem"/>的<see cref="C1Block"/>元素集合<see cref="ProxyCollection{T}"/>。
        /// </value>
        public ProxyCollection<C1Block> Blocks
        {
            get
            {
                // Any block type, including nested lists, can be added to a list item.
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
            // Any class derived from C1Block is accepted, so list items can nest tables, lists and
            // sections.
            return typeof(C1Block).IsAssignableFrom(type);
        }

        internal void Add(C1Block block)
        {
            Children.Add(block);
        }

        #endregion

    }
}
