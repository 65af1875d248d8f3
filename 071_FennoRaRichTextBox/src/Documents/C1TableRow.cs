using System;
using System.Windows.Markup;

namespace FennoRa.RichTextBox.Documents
{
    /// <summary>
    /// 表示一个<see cref="C1TableRow"/>文本块<see cref="C1Block"/>的类。
    /// </summary>
    /// <remarks>
    /// 其中一个<see cref="C1TableRow"/>独立的对象是在<see cref="C1TableRowGroup"/>和<see cref="C1Table"/>的对象之中
    /// 需要说明的是<see cref="C1TableRow"/> <see cref="C1TableRowGroup"/>和<see cref="C1Table"/>使用的方式有所区别。
    /// </remarks>
    [ContentProperty("Cells")]
    public class C1TableRow : C1Block
    {
        #region ** public properties

        /// <summary>
        /// 获取<see cref="C1TableRow"/>的<see cref="C1TableCell"/>元素集合<see cref="ProxyCollection{T}"/>。
        /// </summary>
        /// <value>
        /// 返回<see cref="C1TableRow"/>的<see cref="C1TableCell"/>元素集合<see cref="ProxyCollection{T}"/>。
        /// </value>
        public ProxyCollection<C1TableCell> Cells
        {
            get
            {
                // Cells are kept in the row's children in column order.
                return new ProxyCollection<C1TableCell>(this.Children);
            }
        }

        /// <summary>
        /// 返回一个值，指定该<see cref="C1TextElement"/>元素对象是否是一个<see cref="C1TableCell"/>的类型。
        /// </summary>
        /// <param name="type">类型实例。</param>
        /// <returns>
        /// 对应的<see cref="C1TextElement"/>元素对象是一个表示<see cref="C1TableCell"/>类型的实例时，返回<see cref="T:System.Boolean"></see> 的值 true；否则，返回 false。
        /// </returns>
        public override bool IsValidChild(Type type)
        {
            // A row accepts only cells, not blocks of any other kind.
            return typeof(C1TableCell).IsAssignableFrom(type);
        }

        internal void Add(C1TableCell cell)
        {
            Children.Add(cell);
        }

        #endregion
    }
}
