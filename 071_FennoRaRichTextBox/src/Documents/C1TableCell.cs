using System.Windows;
using System;
using System.Windows.Markup;

namespace FennoRa.RichTextBox.Documents
{
    /// <summary>
    /// 表示一个<see cref="C1TableCell"/>文本块<see cref="C1Block"/>的类。
    /// </summary>
    /// <remarks>
    /// <see cref="C1TableCell"/>作为一个对象是放在<see cref="C1TableRow"/>对象之中的。
    /// <see cref="C1TableCell"/>里面是一个块<see cref="C1Block"/>的集合类用以保存内容。
    /// </remarks>
    [ContentProperty("Blocks")]
    public class C1TableCell : C1Block
    {
        #region Static members

        /// <summary>
        /// 表示一个单元格的跨度<see cref="C1TableColumn"/>Columns属性。
        /// </summary>
        public static readonly StyleProperty ColumnSpanProperty = new StyleProperty(
            1,
            v => Math.Max((int)v, 1),
            null, false);

        /// <summary>
        ///  作用与上面属性一致，用于行跨度。
        /// </summary>
        public static readonly StyleProperty RowSpanProperty = new StyleProperty(
            1,
            v => Math.Max((int)v, 1),
            null, false);
        #endregion

        #region ** public properties 
        /// <summary>
        /// 获取<see cref="C1TableCell"/>的<see cref="C1Block"/>元素集合<see cref="ProxyCollection{T}"/>。
        /// </summary>
        /// <value>
        /// 返回<see cref="C1TableCell"/>的<see cref="C1Block"/>元素集合<see cref="ProxyCollection{T}"/>。
        /// </value>
        public ProxyCollection<C1Block> Blocks
        {
            get
            {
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
            return typeof(C1Block).IsAssignableFrom(type);
        }

        internal void Add(C1Block block)
        {
            this.Children.Add(block);
        }

        /// <summary>
        /// 获取或设置一个值，它指示一个单元格拥有的列的数目。
        /// </summary>
        /// <value>
        /// 一个<see cref="T:System.Int32"></see> 代表单元格的列数目。
        /// </value>
        public int ColumnSpan
        {
            get
            {
                return GetValue<int>(ColumnSpanProperty);
            }
            set
            {
                SetValue<int>(ColumnSpanProperty, value);
            }
        }

        /// <summary>
        /// 获取或设置一个值，它指示一个单元格拥有的行的数目。
        /// </summary>
        /// <value>
        /// 一个<see cref="T:System.Int32"></see> 代表单元格的行数目。
        /// </value>
        public int RowSpan
        {
            get
            {
                return GetValue<int>(RowSpanProperty);
            }
            set
            {
                SetValue<int>(RowSpanProperty, value);
            }
        }

        internal bool IsMerged
        {
            get
            {
                // A cell counts as merged when it spans more than one row or column.
                return RowSpan > 1 || ColumnSpan > 1;
            }
        }

        internal int? BeginIndexOfRowSpan
        {
            get;
            set;
        }

        internal int? BeginIndexOfColSpan
        {
            get;
            set;
        }

        internal bool? IsEndMerged
        {
            get;
            set;
        }

        /// <summary>
        /// Internal layout value that other table code sets; this class only stores it.
        /// </summary>
        internal int Left
        {
            get;
            set;
        }
        #endregion
    }
}
