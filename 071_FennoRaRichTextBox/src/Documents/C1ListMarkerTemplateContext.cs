using System;
using System.Windows;

namespace FennoRa.RichTextBox.Documents
{
    /// <summary>
    /// 描述<see cref="C1List"/>项的显示内容的序号。
    /// </summary>
    /// <remarks>
    /// <see cref="C1List"/>的数值取决于<see cref="C1List"/>的起始值<see cref="C1List.StartIndex"/>。
    /// </remarks>
    public class C1ListMarkerTemplateContext
    {
        internal C1ListMarkerTemplateContext(int index, C1ListItem listItem)
        {
            // The index is the number to display, which depends on the list's StartIndex, not the
            // item's position counted from 0.
            Index = index;
            ListItem = listItem;
        }

        /// <summary>
        /// 用于<see cref="C1List"/>文本的内容编号。
        /// </summary>
        public int Index
        {
            get;
            private set;
        }

        /// <summary>
        /// 标示<see cref="C1ListItem"/>的引用。
        /// </summary>
        public C1ListItem ListItem
        {
            get;
            private set;
        }
    }
}
