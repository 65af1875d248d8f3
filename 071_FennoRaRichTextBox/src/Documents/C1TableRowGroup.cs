using System;
using System.Windows.Markup;

namespace FennoRa.RichTextBox.Documents
{
    /// <summary>
    /// 表示一个<see cref="C1TableRowGroup"/>文本块<see cref="C1Block"/>的类。
    /// </summary>
    [ContentProperty("Rows")]
    public class C1TableRowGroup : C1Block
    {
        #region Construction

        /// <summary>
        /// 初始化<see cref="C1TableRowGroup"/>类的一个新实例。
        /// </summary>
        public C1TableRowGroup ()
	    {
            // Rows in a group are centred vertically by default, set here as the group's own
            // value.
            this.InternalSetValue<C1VerticalAlignment>(C1TextElement.VerticalAlignmentProperty, C1VerticalAlignment.Middle);
	    }

        #endregion

        #region ** public properties

        /// <summary>
        /// 获取<see cref="C1TableRowGroup"/>的<see cref="C1TableRow"/>元素集合<see cref="ProxyCollection{T}"/>。
        /// </summary>
        /// <value>
        /// 返回<see cref="C1TableRowGroup"/>的<see cref="C1TableRow"/>元素集合<see cref="ProxyCollection{T}"/>。
        /// </value>
        public ProxyCollection<C1TableRow> Rows
        {
            get
            {
                // Row order in this view is the same as the order of Children.
                return new ProxyCollection<C1TableRow>(this.Children);
            }
        }

        /// <summary>
        /// 返回一个值，指定该<see cref="C1TextElement"/>元素对象是否是一个<see cref="C1TableRow"/>或<see cref="C1TableCell"/>的类型。
        /// </summary>
        /// <param name="type">类型实例。</param>
        /// <returns>
        /// 对应的<see cref="C1TextElement"/>元素对象是一个表示<see cref="C1TableRow"/>或<see cref="C1TableCell"/>类型的实例时，返回<see cref="T:System.Boolean"></see> 的值 true；否则，返回 false。
        /// </returns>
        public override bool IsValidChild(Type type)
        {
            // Cells are accepted directly, as well as rows.
            return typeof(C1TableRow).IsAssignableFrom(type)
                || typeof(C1TableCell).IsAssignableFrom(type);
        }

        internal void Add(C1TableRow row)
        {
            Children.Add(row);
        }

        #endregion
    }
}
