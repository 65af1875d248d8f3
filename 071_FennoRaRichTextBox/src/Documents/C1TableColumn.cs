using System.Windows.Media;
using System.Windows;

namespace FennoRa.RichTextBox.Documents
{
    /// <summary>
    /// 描述组成一个<see cref="C1Table"/>的一列的各种属性。
    /// </summary>
    public class C1TableColumn
    {
        /// <summary>
        /// 获取或设置列的宽度。
        /// </summary>
        public C1Length Width
        {
            get;
            set;
        }

        /// <summary>
        /// 获取或设置列的背景。
        /// </summary>
        public Brush Background
        {
            get;
            set;
        }
    }
}
