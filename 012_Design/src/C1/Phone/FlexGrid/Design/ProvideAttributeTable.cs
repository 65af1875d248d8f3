/*
 * Builds the design-time metadata for the grid in its single override, AttributeTableHook. It
 * passes C1FlexGrid to Main and GridPanel to NoBrowsable, then attaches a color-scheme menu
 * feature to C1FlexGrid. It then assigns property-browser categories to properties of C1FlexGrid,
 * RowCol and Column, and hides a few runtime-only properties with BrowsableAttribute.No. Each
 * AddCustomAttributes call pairs one property with one attribute. The property is chosen by a
 * lambda rather than a string, so renaming a property fails the build instead of silently missing
 * the entry.
 */
using System.ComponentModel;
using C1.Phone.FlexGrid;
using C1.Phone.FlexGrid.Design;
using Microsoft.Windows.Design.Features;

namespace C1.Phone.FlexGrid.Design
{
    /// <summary>
    /// Provide the attribute table for the specified control and its children.
    /// </summary>
    public class ProvideAttributeTable : ProvideAttributeTableBase
    {
        /// <summary>
        /// Hook the attribute
        /// </summary>
        protected override void AttributeTableHook()
        {
            this.Main<C1FlexGrid>();
            this.NoBrowsable<GridPanel>();
            // add feature(such as the color menu feature)
            AddCustomAttributes<C1FlexGrid>(new FeatureAttribute(typeof(ColorSchemeMenuProvider)));

            // add category
            CategoryAttribute behavior = CategoryAttribute.Behavior;
            // The standard categories are read once into locals and reused by every call below, so
            // each property's group is chosen by naming one of these variables.
            CategoryAttribute layout = CategoryAttribute.Layout;
            CategoryAttribute data = CategoryAttribute.Data;
            CategoryAttribute appearance = CategoryAttribute.Appearance;
            // Brushes is not a standard category, so a new CategoryAttribute is built from
            // StringResources.BRUSHES. Every brush property below, such as
            // AlternatingRowBackground or GridLinesBrush, is grouped under a "Brushes" heading
            // apart from the four standard ones.
            CategoryAttribute brushes = new CategoryAttribute(StringResources.BRUSHES);
            // The generic argument decides which type's property receives the attribute. A name
            // used on several types, such as AllowMerging on both C1FlexGrid and RowCol, is
            // therefore categorized separately for each type.
            AddCustomAttributes<C1FlexGrid>(x => x.AllowMerging, behavior);
            AddCustomAttributes<C1FlexGrid>(x => x.AlternatingRowBackground, brushes);
            AddCustomAttributes<C1FlexGrid>(x => x.AreRowGroupHeadersFrozen, layout);
            AddCustomAttributes<C1FlexGrid>(x => x.AutoGenerateColumns, behavior);
            AddCustomAttributes<C1FlexGrid>(x => x.Background, brushes);
            AddCustomAttributes<C1FlexGrid>(x => x.BottomRightCellBackground, brushes);
            AddCustomAttributes<C1FlexGrid>(x => x.CellFactory, layout);
            AddCustomAttributes<C1FlexGrid>(x => x.ColumnHeaderBackground, brushes);
            AddCustomAttributes<C1FlexGrid>(x => x.ColumnHeaderSelectedBackground, brushes);
            AddCustomAttributes<C1FlexGrid>(x => x.Columns, layout);
            AddCustomAttributes<C1FlexGrid>(x => x.CursorBackground, brushes);
            AddCustomAttributes<C1FlexGrid>(x => x.EditorBackground, brushes);
            AddCustomAttributes<C1FlexGrid>(x => x.GridLinesBrush, brushes);
            AddCustomAttributes<C1FlexGrid>(x => x.GridLinesVisibility, appearance);
            AddCustomAttributes<C1FlexGrid>(x => x.GroupRowBackground, brushes);
            AddCustomAttributes<C1FlexGrid>(x => x.HeaderGridLinesBrush, brushes);
            AddCustomAttributes<C1FlexGrid>(x => x.HeadersVisibility, layout);
            AddCustomAttributes<C1FlexGrid>(x => x.HorizontalScrollBarVisibility, layout);
            // ItemsSource is the only C1FlexGrid property placed in the Data category.
            AddCustomAttributes<C1FlexGrid>(x => x.ItemsSource, data);
            AddCustomAttributes<C1FlexGrid>(x => x.KeepCurrentVisible, behavior);
            AddCustomAttributes<C1FlexGrid>(x => x.Marquee, appearance);
            AddCustomAttributes<C1FlexGrid>(x => x.MaxColumnWidth, behavior);
            AddCustomAttributes<C1FlexGrid>(x => x.MaxRowHeight, behavior);
            AddCustomAttributes<C1FlexGrid>(x => x.MinColumnWidth, behavior);
            AddCustomAttributes<C1FlexGrid>(x => x.MinRowHeight, behavior);
            AddCustomAttributes<C1FlexGrid>(x => x.RowBackground, brushes);
            AddCustomAttributes<C1FlexGrid>(x => x.RowHeaderBackground, brushes);
            AddCustomAttributes<C1FlexGrid>(x => x.RowHeaderSelectedBackground, brushes);
            AddCustomAttributes<C1FlexGrid>(x => x.Rows, layout);
            // BrowsableAttribute.No hides ScrollPosition from the property browser. It and
            // Selection get no category because they are not listed at all.
            AddCustomAttributes<C1FlexGrid>(x => x.ScrollPosition, BrowsableAttribute.No);
            AddCustomAttributes<C1FlexGrid>(x => x.Selection, BrowsableAttribute.No);
            AddCustomAttributes<C1FlexGrid>(x => x.SelectionBackground, brushes);
            AddCustomAttributes<C1FlexGrid>(x => x.SelectionMode, behavior);
            AddCustomAttributes<C1FlexGrid>(x => x.GroupRowPosition, behavior);
            AddCustomAttributes<C1FlexGrid>(x => x.ShowMarquee, behavior);
            AddCustomAttributes<C1FlexGrid>(x => x.ShowSort, behavior);
            AddCustomAttributes<C1FlexGrid>(x => x.TopLeftCellBackground, brushes);
            AddCustomAttributes<C1FlexGrid>(x => x.TreeIndent, layout);
            AddCustomAttributes<C1FlexGrid>(x => x.VerticalScrollBarVisibility, layout);

            // RowCol properties follow the same scheme as the grid: brush values go to Brushes,
            // font settings to Appearance, and alignment, trimming and wrapping to Layout.
            AddCustomAttributes<RowCol>(x => x.AllowMerging, behavior);
            AddCustomAttributes<RowCol>(x => x.Background, brushes);
            AddCustomAttributes<RowCol>(x => x.FontFamily, appearance);
            AddCustomAttributes<RowCol>(x => x.FontSize, appearance);
            AddCustomAttributes<RowCol>(x => x.FontStyle, appearance);
            AddCustomAttributes<RowCol>(x => x.FontWeight, appearance);
            AddCustomAttributes<RowCol>(x => x.Foreground, brushes);
            AddCustomAttributes<RowCol>(x => x.HeaderBackground, brushes);
            AddCustomAttributes<RowCol>(x => x.HeaderFontFamily, appearance);
            AddCustomAttributes<RowCol>(x => x.HeaderFontSize, appearance);
            AddCustomAttributes<RowCol>(x => x.HeaderFontStyle, appearance);
            AddCustomAttributes<RowCol>(x => x.HeaderFontWeight, appearance);
            AddCustomAttributes<RowCol>(x => x.HeaderForeground, brushes);
            AddCustomAttributes<RowCol>(x => x.HeaderHorizontalAlignment, layout);
            AddCustomAttributes<RowCol>(x => x.HeaderTextTrimming, layout);
            AddCustomAttributes<RowCol>(x => x.HeaderTextWrapping, layout);
            AddCustomAttributes<RowCol>(x => x.HeaderVerticalAlignment, layout);
            AddCustomAttributes<RowCol>(x => x.HorizontalAlignment, layout);
            AddCustomAttributes<RowCol>(x => x.IsReadOnly, behavior);
            // Selected is hidden rather than categorized, like the grid's Selection.
            AddCustomAttributes<RowCol>(x => x.Selected, BrowsableAttribute.No);
            AddCustomAttributes<RowCol>(x => x.TextTrimming, layout);
            AddCustomAttributes<RowCol>(x => x.TextWrapping, layout);
            AddCustomAttributes<RowCol>(x => x.VerticalAlignment, layout);
            AddCustomAttributes<RowCol>(x => x.Visible, appearance);

            AddCustomAttributes<Column>(x => x.AllowSorting, behavior);
            AddCustomAttributes<Column>(x => x.AutoGenerated, BrowsableAttribute.No);
            AddCustomAttributes<Column>(x => x.Binding, data);
            AddCustomAttributes<Column>(x => x.CellTemplate, layout);
            AddCustomAttributes<Column>(x => x.ColumnName, data);
            AddCustomAttributes<Column>(x => x.Header, data);
            AddCustomAttributes<Column>(x => x.PropertyInfo, BrowsableAttribute.No);
            AddCustomAttributes<Column>(x => x.ValueConverter, data);
            AddCustomAttributes<Column>(x => x.Width, layout);
        }
    }
}
