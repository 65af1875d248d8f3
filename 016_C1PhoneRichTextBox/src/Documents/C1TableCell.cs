using System;
using System.Windows;
using System.Windows.Markup;

namespace C1.Phone.RichTextBox.Documents
{
    /// <summary>
    /// Represents a single cell in a C1TableRow element.
    /// </summary>
    [ContentProperty("Blocks")]
    public class C1TableCell : C1Block
    {
        /// <summary>
        /// Identifies the ColumnSpan dependency property.
        /// </summary>
        public static readonly StyleProperty ColumnSpanProperty =
            new StyleProperty(1, (v) => Math.Max((int)v, 1), null, false);
        /// <summary>
        /// This is the dependency property. Always use this when you apply styling.
        /// </summary>
        public int ColumnSpan
        {
            // ColumnSpanProperty passes values through Math.Max(v, 1), so 0 or -3 become 1.
            get { return GetValue<int>(ColumnSpanProperty); }
            set { SetValue<int>(ColumnSpanProperty, value); }
        }
        /// <summary>
        /// Identifies the RowSpan dependency property.
        /// </summary>
        public static readonly StyleProperty RowSpanProperty =
            new StyleProperty(1, (v) => Math.Max((int)v, 1), null, false);
        /// <summary>
        /// This is the dependency property. Always use this when you apply styling.
        /// </summary>
        public int RowSpan
        {
            // Same Math.Max(v, 1) rule as ColumnSpan, so a cell spans at least one row.
            get { return GetValue<int>(RowSpanProperty); }
            set { SetValue<int>(RowSpanProperty, value); }
        }

        internal bool IsMerged
        {
            // A cell counts as merged when it spans more than one row or more than one column.
            get { return RowSpan > 1 || ColumnSpan > 1; }
        }
        internal int? BeginIndexOfRowSpan { get; set; }
        internal int? BeginIndexOfColSpan { get; set; }
        internal bool? IsEndMerged { get; set; }
        internal int Left { get; set; }

        /// <summary>
        /// Gets a collection of <see cref="C1Block"/> instances that are the sub-elements of this instance.
        /// </summary>
        public ProxyCollection<C1Block> Blocks
        {
            get { return new ProxyCollection<C1Block>(Children); }
        }

        /// <summary>
        /// Determines whether the specified type is a valid child.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>
        ///   <c>true</c> if the specified type is valid child; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsValidChild(System.Type type)
        {
            // Cells hold blocks, so a cell can contain paragraphs, lists or nested tables.
            return typeof(C1Block).IsAssignableFrom(type);
        }

        internal void Add(C1Block block)
        {
            Children.Add(block);
        }
    }
}
