using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Diagnostics.CodeAnalysis;
using U = FennoRa.RichTextBox.Documents;

namespace FennoRa.RichTextBox.Documents
{
    /// <summary>
    /// 表示一个<see cref="C1Table"/>文本块<see cref="C1Block"/>的类。
    /// </summary>
    [ContentProperty("RowGroups")]
    public class C1Table : C1Block
    {
        #region Static members

        /// <summary>
        ///  标识<see cref="Columns"/>属性。
        /// </summary>
        public static readonly StyleProperty ColumnsProperty = new StyleProperty(
            null, false);

        /// <summary>
        /// 标识 <see cref="BorderSpacing"/> 元素属性。
        /// </summary>
        public static readonly StyleProperty BorderSpacingProperty = new StyleProperty(
            new Size(2, 2), true);

        /// <summary>
        /// 标识  <see cref="BorderCollapse"/> 元素属性。
        /// </summary>
        public static readonly StyleProperty BorderCollapseProperty = new StyleProperty(
            false, true);
        #endregion

        #region Construction

        /// <summary>
        ///  初始化一个<see cref="C1Table"/>类的新实例。
        /// </summary>
        public C1Table()
        {
            // Every table owns one observable column collection from the start, so Columns is
            // never null.
            var columns = new C1ObservableCollection<C1TableColumn>();
           this.InternalSetValue<C1ObservableCollection<C1TableColumn>>(ColumnsProperty, columns);
           // Assigned when the collection is about to change and read when the change is done,
           // which pairs each Changing event with its Changed event.
           C1TextChangedEventArgs textChangedArgs = null;
           columns.CollectionChanging += (_, e) =>
           {
               // Takes a snapshot before the change; undo restores this order of columns.
               var oldColumns = columns.ToList();
               // Replaced after undo runs with the post-change columns, so redo can put them back.
               var currentColumns = columns.ToList();
               // Widths saved with each snapshot, so undo and redo put back the widths each column had.
               var oldWidths = oldColumns.Select(c => c.Width).ToList();
               var currentWidths = currentColumns.Select(c => c.Width).ToList();
               textChangedArgs = new C1TextChangedEventArgs(this, ColumnsProperty,
                   p =>
                   {
                       // Capture the post-change columns before rolling back, so redo has
                       // something to reapply.
                       currentColumns = columns.ToList();
                       currentWidths = currentColumns.Select(c => c.Width).ToList();
                       // On undo, every column gets back the width it had before the change.
                       for (int i = 0; i < oldColumns.Count; i++)
                       {
                           oldColumns[i].Width = oldWidths[i];
                       }
                       columns.ResetItems(oldColumns);
                   },
                   p =>
                   {
                       // Redo puts back the widths the post-change columns had.
                       for (int i = 0; i < currentColumns.Count; i++)
                       {
                           currentColumns[i].Width = currentWidths[i];
                       }
                       columns.ResetItems(currentColumns);
                   });
               // Raised before the change so that listeners see the state before the columns
               // change.
               OnTextChanging(textChangedArgs);
           };
           columns.CollectionChanged += (_, e) =>
           {
               // Reuses the arguments built in CollectionChanging, so that event must always fire
               // before this one.
               OnTextChanged(textChangedArgs);
           };
        }

        #endregion

        #region ** public properties

        /// <summary>
        /// 获取<see cref="C1Table"/>的<see cref="C1TableRowGroup"/>元素集合<see cref="ProxyCollection{T}"/>。
        /// </summary>
        /// <value>
        /// 返回<see cref="C1Table"/>的<see cref="C1TableRowGroup"/>元素集合<see cref="ProxyCollection{T}"/>。
        /// </value>
        public ProxyCollection<C1TableRowGroup> RowGroups
        {
            get
            {
                return new ProxyCollection<C1TableRowGroup>(this.Children);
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
            // Rows and cells are also accepted directly, not only row groups.
            return typeof(C1TableRowGroup).IsAssignableFrom(type)
                || typeof(C1TableRow).IsAssignableFrom(type)
                || typeof(C1TableCell).IsAssignableFrom(type);
        }

        internal void Add(C1TableRowGroup rowGroup)
        {
            Children.Add(rowGroup);
        }

        /// <summary>
        /// 获取<see cref="C1Table"/>的表格列的一个有序集合。
        /// </summary>
        /// <value>
        /// 返回一个<see cref="C1Table"/>的表格列的一个有序集合。
        /// </value>
        public Collection<C1TableColumn> Columns
        {
            get
            {
                // The value set in the constructor is returned as a plain Collection, so its
                // change events still fire for edits made through this property.
                return GetValue<Collection<C1TableColumn>>(ColumnsProperty);
            }
        }

        /// <summary>
        /// 获取或设置一个值，它表示如何确定单元格之间的间距。
        /// </summary>
        public Size BorderSpacing
        {
            get
            {
                return GetValue<Size>(BorderSpacingProperty);
            }
            // Spacing between cells is given in pixels as width and height and is inherited; the
            // default is 2 by 2.
            set
            {
                SetValue<Size>(BorderSpacingProperty, value);
            }
        }

        /// <summary>
        /// 获取或设置一个值，该值指示是否合并相邻的表格边框或者是将他们分开。
        /// </summary>
        public bool BorderCollapse
        {
            get
            {
                return GetValue<bool>(BorderCollapseProperty);
            }
            set
            {
                SetValue<bool>(BorderCollapseProperty, value);
            }
        }
        #endregion
    }
}
