/*
 * Block element holding list items and nested lists, with numbering start, marker style, marker
 * image and marker template kept as style properties whose initial values are 1, Disc, null and
 * null. A list starts with a left indent of 40 and bottom spacing of 10. That margin is written
 * through InternalSetValue and also remembered in _oldMargin. The Margin override keeps _oldMargin
 * equal to the last margin passed to the public setter. ResetMargin writes that remembered margin
 * back whenever the stored margin no longer matches it.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Reflection;

namespace FennoRa.RichTextBox.Documents
{
    /// <summary>
    /// 表示一个<see cref="C1List"/>文本块<see cref="C1Block"/>的类。
    /// </summary>
    /// <remarks>
    /// 一组子元素的<see cref="C1ListItem"/>，这个集合类型的属性称为<see cref="C1List.ListItems"/>
    /// </remarks>
    [ContentProperty("ListItems")]
    public class C1List : C1Block
    {
        #region Static members

        /// <summary>
        /// List类StartIndex属性的标识。
        /// </summary>
        public static readonly StyleProperty StartIndexProperty = new StyleProperty(
            1, false);

        /// <summary>
        /// List类MarkerStyle属性的标识。
        /// </summary>
        public static readonly StyleProperty MarkerStyleProperty = new StyleProperty(
            TextMarkerStyle.Disc, true);

        /// <summary>
        /// List类MarkerImage属性的标识。
        /// </summary>
        public static readonly StyleProperty MarkerImageProperty = new StyleProperty(
            null, true);

        /// <summary>
        /// List类MarkerTemplate属性的标识。
        /// </summary>
        public static readonly StyleProperty MarkerTemplateProperty = new StyleProperty(
            null, true);
        #endregion

        #region Construction

        /// <summary>
        /// 初始化<see cref="C1List"/>类的新实例。你可以说明一个标记风格，开始一个列表的索引。<see cref="C1List"/>的<see cref="ListItems"/>元素
        /// </summary>
        public C1List()
        {
            // The remembered margin and the stored margin start out equal, so ResetMargin does
            // nothing until the stored margin is changed by a route other than the Margin setter.
            _oldMargin = new Thickness(40, 0, 0, 10);
            this.InternalSetValue<Thickness>(C1TextElement.MarginProperty, _oldMargin);
        }

        #endregion

        #region ** public properties

        /// <summary>
        /// 获取<see cref="C1List"/>的<see cref="C1ListItem"/>元素集合<see cref="ProxyCollection{T}"/>。
        /// </summary>
        /// <value>
        /// 返回<see cref="C1List"/>的<see cref="C1ListItem"/>元素集合<see cref="ProxyCollection{T}"/>。
        /// </value>
        public ProxyCollection<C1ListItem> ListItems
        {
            get
            {
                // A fresh wrapper over Children is made on every read.
                return new ProxyCollection<C1ListItem>(Children);
            }
        }

        /// <summary>
        /// 返回一个值，指定该<see cref="C1TextElement"/>元素对象是否是一个<see cref="C1ListItem"/>或<see cref="C1List"/>的类型。
        /// </summary>
        /// <param name="type">类型实例。</param>
        /// <returns>
        /// 对应的<see cref="C1TextElement"/>元素对象是一个表示<see cref="C1ListItem"/>或<see cref="C1List"/>类型的实例时，返回<see cref="T:System.Boolean"></see> 的值 true；否则，返回 false。
        /// </returns>
        public override bool IsValidChild(Type type)
        {
            // Nested C1List children are accepted directly besides C1ListItem, so a list may
            // contain another list without an enclosing item.
            return typeof(C1ListItem).IsAssignableFrom(type) || typeof(C1List).IsAssignableFrom(type);
        }

        internal void Add(C1ListItem item)
        {
            this.Children.Add(item);
        }
        /// <summary>
        /// 获取或设置列表的基本标记。
        /// </summary>
        /// <value>有效值包括Box、Check、Circle、Decimal、Diamond、Disc、None、Square、DashCircle、Upperalpha和Upperroman。</value>
        public TextMarkerStyle MarkerStyle
        {
            get
            {
                // MarkerStyleProperty is declared with TextMarkerStyle.Disc as its initial value.
                return GetValue<TextMarkerStyle>(MarkerStyleProperty);
            }
            set
            {
                SetValue<TextMarkerStyle>(MarkerStyleProperty, value);
            }
        }

        /// <summary>
        ///  获取或设置列表的基本标记图像。
        /// </summary>
        /// <value>
        ///  一个图像<see cref="BitmapSource"/>来表示该列表。
        /// </value>
        public BitmapSource MarkerImage
        {
            get
            {
                // MarkerImageProperty and MarkerTemplateProperty are both declared with null as
                // their initial value, so a new list has neither a marker image nor a template.
                return GetValue<BitmapSource>(MarkerImageProperty);
            }
            set
            {
                SetValue<BitmapSource>(MarkerImageProperty, value);
            }
        }

        /// <summary>
        /// 获取或设置定制一个<see cref="C1List"/>的元素外观模板。
        /// </summary>
        /// <value>
        ///  一个<see cref="DataTemplate"/>类型的实例。
        /// </value>
        public DataTemplate MarkerTemplate
        {
            get
            {
                return GetValue<DataTemplate>(MarkerTemplateProperty);
            }
            set
            {
                SetValue<DataTemplate>(MarkerTemplateProperty, value);
            }
        }

        /// <summary>
        /// 获取或设置一个值，该值指示列表的第一个<see cref="C1ListItem"/>在显示文本时将使用的编号。
        /// </summary>
        /// <value>
        ///  一个包含起始序号的整型值。
        /// </value>
        public int StartIndex
        {
            get
            {
                // StartIndexProperty starts at 1 and is declared without a coercion, so, unlike
                // the span properties of table cells, zero or negative start numbers are kept as
                // given.
                return GetValue<int>(StartIndexProperty);
            }
            set
            {
                SetValue<int>(StartIndexProperty, value);
            }
        }

        /// <summary>
        /// Holds the last margin passed through the Margin setter, or the constructor's initial
        /// margin if the setter has not been used.
        /// </summary>
        private Thickness _oldMargin;

        public override Thickness Margin
        {
            get
            {
                return base.Margin;
            }
            set
            {
                // The base setter runs first; the remembered margin is then updated only when it
                // differs, so setting the same value again leaves it untouched.
                base.Margin = value;
                if (!_oldMargin.Equals(value))
                {
                    _oldMargin = value;
                }
            }
        }

        internal void ResetMargin()
        {
            // Example: a list created with 40,0,0,10 whose margin is later stored as 0,0,0,10 by
            // another path still reads 0,0,0,10 here. That differs from _oldMargin, so the setter
            // writes 40,0,0,10 back, which also reassigns _oldMargin to the same value.
            if(!Margin.Equals(_oldMargin))
            {
                Margin = _oldMargin;
            }
        }
        #endregion
    }
}
