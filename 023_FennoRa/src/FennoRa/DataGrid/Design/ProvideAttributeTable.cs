/*
 * Builds the design-time metadata table for the grid control, its visual part types, its column
 * classes, rows and row errors, all inside the AttributeTableHook override. The method is one
 * straight sequence of registrations with no branching and no state of its own. It first passes
 * the grid and each part type to base-class helpers. It then gives grid and column properties
 * property-window categories and hides runtime-only members from browsing. After that it marks
 * members whose values the designer should not serialize, and it finishes with row, row-error and
 * grid feature registrations. Most calls name a property through a lambda, so the compiler checks
 * that each named member exists.
 */
using FennoRa.DataGrid;
using FennoRa.DataGrid.Design;
using FennoRa.Design;
using Microsoft.Windows.Design.PropertyEditing;
using System.ComponentModel;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Model;
using System.Windows.Markup;

namespace FennoRa.DataGrid.Design
{
    /// <summary>
    /// Adds design time metadata to Visual Studio.
    /// </summary>
    public class ProvideAttributeTable : ProvideAttributeTableBase
    {
        /// <summary>
        /// Adds the design time metadata to Visual Studio.
        /// </summary>
        protected override void AttributeTableHook()
        {
            // only main control
            Main<C1DataGrid>();

            // parts
            Part<DataGridCellPresenter>();
            // Each part type is passed to exactly one of Part, NoBrowsable or BasicBlendOnly, and
            // only the grid goes through Main. The base class decides what each helper registers,
            // so moving a type from one helper to another changes its design-time treatment. A
            // part type missing from this list gets no registration from this method.
            NoBrowsable<DataGridCellsPanel>();
            Part<DataGridColumnHeaderPresenter>();
            NoBrowsable<DataGridColumnsHeaderPanel>();
            NoBrowsable<DataGridFilter>();
            NoBrowsable<DataGridComboBoxFilter>();
            // The filter types are split between two helpers. DataGridFilter,
            // DataGridComboBoxFilter and DataGridDateFilter go through NoBrowsable, while the
            // multi-value, check box, date-time, numeric and text filters go through
            // BasicBlendOnly. A new filter class gets neither treatment unless a line is added for
            // it here.
            BasicBlendOnly<DataGridMultiValueFilter>();
            BasicBlendOnly<DataGridCheckBoxFilter>();
            NoBrowsable<DataGridDateFilter>();
            BasicBlendOnly<DataGridDateTimeFilter>();
            BasicBlendOnly<DataGridNumericFilter>();
            BasicBlendOnly<DataGridTextFilter>();
            NoBrowsable<DataGridDetailsPresenter>();
            Part<DataGridFocusPresenter>();
            NoBrowsable<DataGridGroupingPanel>();
            NoBrowsable<DataGridGroupingPresenter>();
            Part<DataGridGroupRowPresenter>();
            NoBrowsable<DataGridRowsPanel>();
            Part<DataGridNewRowPresenter>();
            Part<DataGridRowHeaderPresenter>();
            Part<DataGridRowPresenter>();
            NoBrowsable<DataGridRowsHeaderPanel>();
            NoBrowsable<DataGridToggleGroupButton>();
            NoBrowsable<DataGridVerticalFreezingSeparatorPresenter>();

            // Grid
            AddCustomAttributes<C1DataGrid>(
                new DefaultBindingPropertyAttribute(GetMemberName<C1DataGrid>(dg => dg.ItemsSource)));
            // "Common Properties" is a literal category name rather than one of the predefined
            // CategoryAttribute instances. Properties are grouped together in the property window
            // only when the strings match exactly, so every use of this text in the method must
            // keep the same spelling and casing.
            AddCustomAttributes<C1DataGrid>(x => x.AutoGenerateColumns, new CategoryAttribute("Common Properties"));
            // BrowsableAttribute.No only removes BodyRect from the designer's property listing.
            // Code can still read the property at runtime.
            AddCustomAttributes<C1DataGrid>(x => x.BodyRect, BrowsableAttribute.No);
            AddCustomAttributes<C1DataGrid>(x => x.BottomRows, new CategoryAttribute("Common Properties"));
            // The predefined CategoryAttribute.Behavior, Layout and Appearance instances carry the
            // framework's standard category names. This keeps the CanUser* switches in the same
            // Behavior group as the built-in properties, unlike the literal "Common Properties"
            // and "Text" strings.
            AddCustomAttributes<C1DataGrid>(x => x.CanUserAddRows, CategoryAttribute.Behavior);
            AddCustomAttributes<C1DataGrid>(x => x.CanUserEditRows, CategoryAttribute.Behavior);
            AddCustomAttributes<C1DataGrid>(x => x.CanUserFilter, CategoryAttribute.Behavior);
            AddCustomAttributes<C1DataGrid>(x => x.CanUserFreezeColumns, CategoryAttribute.Behavior);
            AddCustomAttributes<C1DataGrid>(x => x.CanUserGroup, CategoryAttribute.Behavior);
            AddCustomAttributes<C1DataGrid>(x => x.CanUserRemoveRows, CategoryAttribute.Behavior);
            AddCustomAttributes<C1DataGrid>(x => x.CanUserReorderColumns, CategoryAttribute.Behavior);
            AddCustomAttributes<C1DataGrid>(x => x.CanUserResizeColumns, CategoryAttribute.Behavior);
            AddCustomAttributes<C1DataGrid>(x => x.CanUserResizeRows, CategoryAttribute.Behavior);
            AddCustomAttributes<C1DataGrid>(x => x.CanUserSort, CategoryAttribute.Behavior);
            AddCustomAttributes<C1DataGrid>(x => x.CanUserToggleDetails, CategoryAttribute.Behavior);
            AddCustomAttributes<C1DataGrid>(x => x.ColumnHeaderClickAction, CategoryAttribute.Behavior);
            AddCustomAttributes<C1DataGrid>(x => x.ColumnHeaderHeight, CategoryAttribute.Layout);
            // Columns is registered twice. This call gives it a category, and the next call adds
            // the list of item types for its collection editor.
            AddCustomAttributes<C1DataGrid>(x => x.Columns, new CategoryAttribute("Common Properties"));
            // NewItemTypesAttribute lists the nine column classes that the collection editor
            // offers when a column is added to Columns. A new column class is not offered there
            // unless its type is added to this argument list.
            AddCustomAttributes<C1DataGrid>(x => x.Columns,
                new NewItemTypesAttribute(
                    typeof(DataGridTextColumn), typeof(DataGridNumericColumn), typeof(DataGridTemplateColumn),
                    typeof(DataGridCheckBoxColumn), typeof(DataGridDateTimeColumn), typeof(DataGridComboBoxColumn),
                    typeof(DataGridBoundColumn), typeof(DataGridHyperlinkColumn), typeof(DataGridImageColumn)));
            // CanUserFreezeColumns was already placed in Behavior above. This second call attaches
            // DataGridColumnFreezingTypeConverter, and the property window uses that converter to
            // turn text into the property's value and back.
            AddCustomAttributes<C1DataGrid>(x => x.CanUserFreezeColumns,
                new TypeConverterAttribute(typeof(DataGridColumnFreezingTypeConverter)));
            AddCustomAttributes<C1DataGrid>(x => x.ColumnWidth, CategoryAttribute.Layout);
            // CurrentCell, CurrentColumn and CurrentRow are hidden from browsing. They are
            // registered the same way as the other selection- and state-related members below,
            // such as SelectedItem and Focused.
            AddCustomAttributes<C1DataGrid>(
                dg => dg.CurrentCell, BrowsableAttribute.No);
            AddCustomAttributes<C1DataGrid>(
                dg => dg.CurrentColumn, BrowsableAttribute.No);
            AddCustomAttributes<C1DataGrid>(x => x.CurrentRow, BrowsableAttribute.No);
            // DataSourceView and FilteredColumns are hidden, and GroupedColumns and SortedColumns
            // are hidden further down. That keeps the grid's view and its grouped, filtered and
            // sorted column collections out of the property window.
            AddCustomAttributes<C1DataGrid>(
                dg => dg.DataSourceView,
                BrowsableAttribute.No);
            AddCustomAttributes<C1DataGrid>(
                dg => dg.FilteredColumns,
                BrowsableAttribute.No);
            // This uses the builder's string overload, not a lambda. The compiler does not check
            // the name "FluidMouseOverBrush", so if the property is renamed this registration no
            // longer matches anything and no error is reported.
            Builder.AddCustomAttributes(typeof(C1DataGrid),
                "FluidMouseOverBrush",
                BrowsableAttribute.No);
            AddCustomAttributes<C1DataGrid>(
                dg => dg.Focused,
                BrowsableAttribute.No);
            // The three frozen-row and frozen-column counts all go into Layout, next to the other
            // size and visibility settings.
            AddCustomAttributes<C1DataGrid>(
                dg => dg.FrozenBottomRowsCount,
                CategoryAttribute.Layout);
            AddCustomAttributes<C1DataGrid>(
                dg => dg.FrozenColumnCount,
                CategoryAttribute.Layout);
            AddCustomAttributes<C1DataGrid>(
                dg => dg.FrozenTopRowsCount,
                CategoryAttribute.Layout);
            AddCustomAttributes<C1DataGrid>(
                dg => dg.GridLinesVisibility,
                CategoryAttribute.Layout);
            AddCustomAttributes<C1DataGrid>(
                dg => dg.GroupedColumns,
                BrowsableAttribute.No);
            AddCustomAttributes<C1DataGrid>(
                dg => dg.GroupRowHeight,
                CategoryAttribute.Layout);
            AddCustomAttributes<C1DataGrid>(
                dg => dg.HeadersVisibility,
                CategoryAttribute.Layout);
            AddCustomAttributes<C1DataGrid>(
                dg => dg.HorizontalScrollBarVisibility,
                CategoryAttribute.Layout);
            AddCustomAttributes<C1DataGrid>(
                dg => dg.IndentWidth,
                CategoryAttribute.Layout);
            // Each IsXxxAllowed member is hidden: adding, details toggling, editing, filtering,
            // removing and sorting. The matching CanUserAddRows, CanUserToggleDetails,
            // CanUserEditRows, CanUserFilter, CanUserRemoveRows and CanUserSort properties were
            // placed in Behavior above, so only the CanUser* form stays visible for each.
            AddCustomAttributes<C1DataGrid>(
                dg => dg.IsAddingNewRowsAllowed,
                BrowsableAttribute.No);
            AddCustomAttributes<C1DataGrid>(
                dg => dg.IsDetailsTogglingAllowed,
                BrowsableAttribute.No);
            AddCustomAttributes<C1DataGrid>(
                dg => dg.IsEditingRowsAllowed,
                BrowsableAttribute.No);
            AddCustomAttributes<C1DataGrid>(
                dg => dg.IsFilteringRowsAllowed,
                BrowsableAttribute.No);
            // IsLoading is placed in Appearance rather than hidden, so unlike IsMouseOver and
            // Focused it stays visible in the property window.
            AddCustomAttributes<C1DataGrid>(
                dg => dg.IsLoading,
                CategoryAttribute.Appearance);
            AddCustomAttributes<C1DataGrid>(
                dg => dg.IsMouseOver,
                BrowsableAttribute.No);
            // On the grid, IsReadOnly is hidden. The column-level IsReadOnly further down is
            // instead shown in Behavior.
            AddCustomAttributes<C1DataGrid>(
                dg => dg.IsReadOnly,
                BrowsableAttribute.No);
            AddCustomAttributes<C1DataGrid>(
                dg => dg.IsRemovingRowsAllowed,
                BrowsableAttribute.No);
            AddCustomAttributes<C1DataGrid>(
                dg => dg.IsSortingRowsAllowed,
                BrowsableAttribute.No);
            // ItemsSource goes into Common Properties. It is also the member named by the
            // DefaultBindingPropertyAttribute that GetMemberName builds from a lambda at the start
            // of this section.
            AddCustomAttributes<C1DataGrid>(
                dg => dg.ItemsSource,
                new CategoryAttribute("Common Properties"));
            // The maximum and minimum column-width and row-height limits all share the Layout
            // category with ColumnWidth and RowHeight.
            AddCustomAttributes<C1DataGrid>(
                dg => dg.MaxColumnWidth,
                CategoryAttribute.Layout);
            AddCustomAttributes<C1DataGrid>(
                dg => dg.MaxRowHeight,
                CategoryAttribute.Layout);
            AddCustomAttributes<C1DataGrid>(
                dg => dg.MinColumnWidth,
                CategoryAttribute.Layout);
            AddCustomAttributes<C1DataGrid>(
                dg => dg.MinRowHeight,
                CategoryAttribute.Layout);
            AddCustomAttributes<C1DataGrid>(
                dg => dg.NewRowVisibility,
                CategoryAttribute.Layout);
            AddCustomAttributes<C1DataGrid>(
                dg => dg.RowDetailsVisibilityMode,
                CategoryAttribute.Behavior);
            AddCustomAttributes<C1DataGrid>(x => x.RowHeaderWidth, CategoryAttribute.Layout);
            AddCustomAttributes<C1DataGrid>(x => x.RowHeight, CategoryAttribute.Layout);
            // Rows is hidden from browsing, while Columns above stays visible and editable through
            // its collection editor.
            AddCustomAttributes<C1DataGrid>(x => x.Rows, BrowsableAttribute.No);
            AddCustomAttributes<C1DataGrid>(
                dg => dg.ScrollMode,
                CategoryAttribute.Behavior);
            // As with FluidMouseOverBrush, the property here is named by a string. The compiler
            // does not check "SelectedBrush" against the grid's members.
            Builder.AddCustomAttributes(typeof(C1DataGrid),
                "SelectedBrush",
                BrowsableAttribute.No);
            // SelectedIndex stays visible under Common Properties. SelectedItem, SelectedItems and
            // Selection below are hidden.
            AddCustomAttributes<C1DataGrid>(
                dg => dg.SelectedIndex,
                new CategoryAttribute("Common Properties"));
            AddCustomAttributes<C1DataGrid>(
                dg => dg.SelectedItem,
                BrowsableAttribute.No);
            AddCustomAttributes<C1DataGrid>(
                dg => dg.SelectedItems,
                BrowsableAttribute.No);
            AddCustomAttributes<C1DataGrid>(
               dg => dg.Selection,
               BrowsableAttribute.No);
            AddCustomAttributes<C1DataGrid>(
                dg => dg.SelectionMode,
                CategoryAttribute.Behavior);
            // ShowFluidMouseOver is shown in Appearance, while its brush was hidden through the
            // string-named registration above.
            AddCustomAttributes<C1DataGrid>(
                dg => dg.ShowFluidMouseOver,
                CategoryAttribute.Appearance);
            AddCustomAttributes<C1DataGrid>(
                dg => dg.ShowGroupingPanel,
                CategoryAttribute.Layout);
            AddCustomAttributes<C1DataGrid>(
                dg => dg.ShowValidationIndicators,
                CategoryAttribute.Appearance);
            AddCustomAttributes<C1DataGrid>(
                dg => dg.ShowVerticalFreezingSeparator,
                CategoryAttribute.Layout);
            AddCustomAttributes<C1DataGrid>(
                dg => dg.SortedColumns,
                BrowsableAttribute.No);
            AddCustomAttributes<C1DataGrid>(
                dg => dg.TopRows,
                new CategoryAttribute("Common Properties"));
            AddCustomAttributes<C1DataGrid>(
                dg => dg.VerticalFreezingSeparatorWidth,
                CategoryAttribute.Layout);
            AddCustomAttributes<C1DataGrid>(
                dg => dg.VerticalScrollBarVisibility,
                CategoryAttribute.Layout);
            // VerticalScrollStep goes into Behavior together with ScrollMode, not into Layout with
            // the scroll bar visibility settings.
            AddCustomAttributes<C1DataGrid>(
                dg => dg.VerticalScrollStep,
                CategoryAttribute.Behavior);

            // Columns (columns)
            AddCustomAttributes<DataGridColumn>(x => x.CanUserFilter, CategoryAttribute.Behavior);
            // The following registrations target DataGridColumn itself. The per-class sections
            // further down add attributes only for members registered against a specific column
            // class.
            AddCustomAttributes<DataGridColumn>(x => x.CanUserMove, CategoryAttribute.Behavior);
            AddCustomAttributes<DataGridColumn>(x => x.CanUserResize, CategoryAttribute.Behavior);
            AddCustomAttributes<DataGridColumn>(x => x.CanUserSort, CategoryAttribute.Behavior);
            AddCustomAttributes<DataGridColumn>(x => x.CanUserGroup, CategoryAttribute.Behavior);
            AddCustomAttributes<DataGridColumn>(x => x.CanUserResizeRows, CategoryAttribute.Behavior);
            // DisplayIndex is shown under Common Properties here. The serialization section also
            // marks it Hidden: one attribute controls how it is listed in the property window, and
            // the other controls whether the designer writes its value out.
            AddCustomAttributes<DataGridColumn>(
                dc => dc.DisplayIndex, new CategoryAttribute("Common Properties"));
            AddCustomAttributes<DataGridColumn>(x => x.EditOnSelection, CategoryAttribute.Behavior);
            AddCustomAttributes<DataGridColumn>(
                dc => dc.FilterMemberPath, new CategoryAttribute("Common Properties"));
            AddCustomAttributes<DataGridColumn>(
                dc => dc.FilterState, new CategoryAttribute("Common Properties"));
            // StringConverter lets the property window convert typed text to GroupHeader's value
            // and back. This call does not assign a category to GroupHeader.
            AddCustomAttributes<DataGridColumn>(
                dc => dc.GroupHeader, new TypeConverterAttribute(typeof(StringConverter)));
            // GroupState is hidden from browsing here and also marked Hidden for serialization
            // below. SortState gets the same pair of attributes.
            AddCustomAttributes<DataGridColumn>(dc => dc.GroupState, BrowsableAttribute.No);
            AddCustomAttributes<DataGridColumn>(
                dc => dc.Header, new CategoryAttribute("Common Properties"));
            AddCustomAttributes<DataGridColumn>(
                dc => dc.HorizontalAlignment, CategoryAttribute.Layout);
            // At column level, IsReadOnly is a visible Behavior setting, unlike the hidden
            // grid-level property.
            AddCustomAttributes<DataGridColumn>(dc => dc.IsReadOnly, CategoryAttribute.Behavior);
            AddCustomAttributes<DataGridColumn>(dc => dc.MaxWidth, CategoryAttribute.Layout);
            AddCustomAttributes<DataGridColumn>(dc => dc.MinWidth, CategoryAttribute.Layout);
            AddCustomAttributes<DataGridColumn>(
                dc => dc.Name, new CategoryAttribute("Common Properties"));
            AddCustomAttributes<DataGridColumn>(
                dc => dc.SortMemberPath, new CategoryAttribute("Common Properties"));
            AddCustomAttributes<DataGridColumn>(dc => dc.SortState, BrowsableAttribute.No);
            AddCustomAttributes<DataGridColumn>(
                dc => dc.Tag, new CategoryAttribute("Common Properties"));
            AddCustomAttributes<DataGridColumn>(
                dc => dc.VerticalAlignment, CategoryAttribute.Layout);
            AddCustomAttributes<DataGridColumn>(dc => dc.Visibility, CategoryAttribute.Appearance);
            AddCustomAttributes<DataGridColumn>(dc => dc.Width, CategoryAttribute.Layout);

            // Columns (bound column)
            AddCustomAttributes<DataGridBoundColumn>(x => x.AllowNull, CategoryAttribute.Behavior);
            // Binding and Format are shown under Common Properties. The bound-column serialization
            // section also marks both as Hidden for serialization.
            AddCustomAttributes<DataGridBoundColumn>(
                dbc => dbc.Binding, new CategoryAttribute("Common Properties"));
            AddCustomAttributes<DataGridBoundColumn>(
                dbc => dbc.Format, new CategoryAttribute("Common Properties"));
            // "Text" is another literal category, shared by TextWrapping and TextTrimming only.
            AddCustomAttributes<DataGridBoundColumn>(
                dbc => dbc.TextWrapping, new CategoryAttribute("Text"));
            AddCustomAttributes<DataGridBoundColumn>(
                dbc => dbc.TextTrimming, new CategoryAttribute("Text"));

            // Columns (combobox column)
            AddCustomAttributes<DataGridComboBoxColumn>(
                dcbc => dcbc.DisplayMemberPath,
                new CategoryAttribute("Common Properties"));
            // The combo box column's four drop-down size limits go into Layout. All four are also
            // hidden from serialization further down.
            AddCustomAttributes<DataGridComboBoxColumn>(x => x.DropDownHeight, CategoryAttribute.Layout);
            AddCustomAttributes<DataGridComboBoxColumn>(x => x.DropDownWidth, CategoryAttribute.Layout);
            AddCustomAttributes<DataGridComboBoxColumn>(
                dcbc => dcbc.ItemsSource,
                new CategoryAttribute("Common Properties"));
            AddCustomAttributes<DataGridComboBoxColumn>(x => x.MaxDropDownHeight, CategoryAttribute.Layout);
            AddCustomAttributes<DataGridComboBoxColumn>(x => x.MaxDropDownWidth, CategoryAttribute.Layout);
            AddCustomAttributes<DataGridComboBoxColumn>(
                dcbc => dcbc.SelectedValuePath,
                new CategoryAttribute("Common Properties"));

            // Columns (datetime)
            AddCustomAttributes<DataGridDateTimeColumn>(
                dtc => dtc.DateFormat, new CategoryAttribute("Common Properties"));
            // The date-time column's members are all listed under Common Properties. Only EditMode
            // and FirstDayOfWeek are later hidden from serialization.
            AddCustomAttributes<DataGridDateTimeColumn>(
                dtc => dtc.EditMode, new CategoryAttribute("Common Properties"));
            AddCustomAttributes<DataGridDateTimeColumn>(
                dtc => dtc.FirstDayOfWeek, new CategoryAttribute("Common Properties"));
            AddCustomAttributes<DataGridDateTimeColumn>(
                dtc => dtc.MaxDate, new CategoryAttribute("Common Properties"));
            AddCustomAttributes<DataGridDateTimeColumn>(
                dtc => dtc.MinDate, new CategoryAttribute("Common Properties"));
            AddCustomAttributes<DataGridDateTimeColumn>(
                dtc => dtc.TimeFormat, new CategoryAttribute("Common Properties"));

            // Columns (hyperlink)
            AddCustomAttributes<DataGridHyperlinkColumn>(
                dhc => dhc.ContentTemplate, new CategoryAttribute("Common Properties"));
            // The hyperlink column's ContentTemplate and TargetName are both visible here and both
            // hidden from serialization in the hyperlink serialization section.
            AddCustomAttributes<DataGridHyperlinkColumn>(
                dhc => dhc.TargetName, new CategoryAttribute("Common Properties"));

            // Columns (image)
            AddCustomAttributes<DataGridImageColumn>(
                dic => dic.ImageNotFoundSource, new CategoryAttribute("Common Properties"));
            // Stretch and ImageNotFoundSource are shown in Common Properties and are also hidden
            // from serialization further down.
            AddCustomAttributes<DataGridImageColumn>(
                dic => dic.Stretch, new CategoryAttribute("Common Properties"));

            // Columns (numeric)
            AddCustomAttributes<DataGridNumericColumn>(x => x.HandleUpDownKeys, CategoryAttribute.Behavior);
            // Maximum and Minimum go into Common Properties. HandleUpDownKeys and ShowButtons go
            // into Behavior.
            AddCustomAttributes<DataGridNumericColumn>(
                dnc => dnc.Maximum, new CategoryAttribute("Common Properties"));
            AddCustomAttributes<DataGridNumericColumn>(
                dnc => dnc.Minimum, new CategoryAttribute("Common Properties"));
            AddCustomAttributes<DataGridNumericColumn>(x => x.ShowButtons, CategoryAttribute.Behavior);

            //// Serialization
            // Serialization (columns)
            AddCustomAttributes<DataGridColumn>(
                dc => dc.DisplayIndex, new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));
            // EditOnSelection is marked Hidden for serialization on DataGridColumn. The same
            // attribute is registered again against DataGridCheckBoxColumn in its own section.
            AddCustomAttributes<DataGridColumn>(x => x.EditOnSelection,
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));
            // Filter, GroupContentConverter and GroupConverter receive only the serialization
            // attribute. No category or browsability is set for them in this method.
            AddCustomAttributes<DataGridColumn>(
                dc => dc.Filter, new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));
            AddCustomAttributes<DataGridColumn>(
                dc => dc.GroupContentConverter, new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));
            AddCustomAttributes<DataGridColumn>(
                dc => dc.GroupConverter, new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));
            AddCustomAttributes<DataGridColumn>(
                dc => dc.GroupState, new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));
            // This call applies BrowsableAttribute, not a serialization attribute. It hides
            // IsSelectable from the property window and leaves its serialization unchanged.
            AddCustomAttributes<DataGridColumn>(dc => dc.IsSelectable, BrowsableAttribute.No);
            // Name is visible in Common Properties and is also marked Hidden for serialization.
            AddCustomAttributes<DataGridColumn>(
                dc => dc.Name, new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));
            AddCustomAttributes<DataGridColumn>(
                dc => dc.SortState, new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));

            // HorizontalAlignment and VerticalAlignment stay in Layout for browsing but are marked
            // Hidden for serialization.
            AddCustomAttributes<DataGridColumn>(
                dc => dc.HorizontalAlignment, new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));
            AddCustomAttributes<DataGridColumn>(
                dc => dc.VerticalAlignment, new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));

            // Serialization (bound columns)
            AddCustomAttributes<DataGridBoundColumn>(
                dbc => dbc.Format, new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));
            // Of the two members in the Text category, only TextTrimming is listed in this
            // section. TextWrapping gets no serialization attribute from this method.
            AddCustomAttributes<DataGridBoundColumn>(
                dbc => dbc.Binding, new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));
            AddCustomAttributes<DataGridBoundColumn>(
                dbc => dbc.TextTrimming, new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));

            // Serialization (checkbox columns)
            AddCustomAttributes<DataGridCheckBoxColumn>(x => x.EditOnSelection,
                 new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));

            // Serialization (combobox columns)
            AddCustomAttributes<DataGridComboBoxColumn>(
                dcbc => dcbc.DisplayMemberPath,
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));
            AddCustomAttributes<DataGridComboBoxColumn>(
                dcbc => dcbc.DropDownHeight,
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));
            AddCustomAttributes<DataGridComboBoxColumn>(
                dcbc => dcbc.DropDownWidth,
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));
            // ItemNotFoundText, ItemTemplate and ItemConverter receive only serialization
            // attributes. Unlike the other combo box members listed here, they get no category.
            AddCustomAttributes<DataGridComboBoxColumn>(
                dcbc => dcbc.ItemNotFoundText,
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));
            AddCustomAttributes<DataGridComboBoxColumn>(
                dcbc => dcbc.ItemTemplate,
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));
            AddCustomAttributes<DataGridComboBoxColumn>(
                dcbc => dcbc.ItemConverter,
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));
            AddCustomAttributes<DataGridComboBoxColumn>(
                dcbc => dcbc.MaxDropDownHeight,
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));
            AddCustomAttributes<DataGridComboBoxColumn>(
                dcbc => dcbc.MaxDropDownWidth,
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));
            AddCustomAttributes<DataGridComboBoxColumn>(
                dcbc => dcbc.SelectedValuePath,
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));

            // Serialization (datetime columns)
            AddCustomAttributes<DataGridDateTimeColumn>(
                dtc => dtc.FirstDayOfWeek,
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));
            // EditMode and FirstDayOfWeek are the only date-time members hidden from
            // serialization. DateFormat, TimeFormat, MinDate and MaxDate keep their default
            // serialization.
            AddCustomAttributes<DataGridDateTimeColumn>(
                dtc => dtc.EditMode,
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));

            // Serialization (hyperlink columns)
            AddCustomAttributes<DataGridHyperlinkColumn>(
                dhc => dhc.ContentTemplate,
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));
            // Both hyperlink members that were categorized above are hidden from serialization
            // here.
            AddCustomAttributes<DataGridHyperlinkColumn>(
                dhc => dhc.TargetName,
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));

            // Serialization (image columns)
            AddCustomAttributes<DataGridImageColumn>(
                dic => dic.ImageNotFoundSource,
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));
            // Both image members that were categorized above are hidden from serialization here.
            AddCustomAttributes<DataGridImageColumn>(
                dic => dic.Stretch,
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));

            // Serialization (template columns)
            AddCustomAttributes<DataGridTemplateColumn>(
                dtc => dtc.CellTemplate,
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));
            // CellTemplate and CellEditingTemplate receive only the serialization attribute. The
            // template column gets no category registrations in this method.
            AddCustomAttributes<DataGridTemplateColumn>(
                dtc => dtc.CellEditingTemplate,
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));

            // Serialization (text columns)
            AddCustomAttributes<DataGridTextColumn>(
                dtc => dtc.MaxLength,
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden),
                new CategoryAttribute("Common Properties"));



            // Serialization (row)
            AddCustomAttributes<DataGridRow>(dr => dr.Errors,
                new NewItemTypesAttribute(typeof(DataGridRowError)));
            // CanUserResize, CanUserToggleDetails, DetailsVisibility and IsSelectable on the row
            // are marked Hidden for serialization. The Errors call just before offers
            // DataGridRowError as the only item type for that collection.
            AddCustomAttributes<DataGridRow>(
                dr => dr.CanUserResize, new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));
            AddCustomAttributes<DataGridRow>(
                dr => dr.CanUserToggleDetails, new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));
            AddCustomAttributes<DataGridRow>(
                dr => dr.DetailsVisibility, new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));
            AddCustomAttributes<DataGridRow>(
                dr => dr.IsSelectable, new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));
            // IsSelectable on the row is also hidden from browsing. It therefore receives both
            // attributes, the same as GroupState and SortState on columns.
            AddCustomAttributes<DataGridRow>(
                x => x.IsSelectable, BrowsableAttribute.No);

            // Serialization (row error)
            AddCustomAttributes<DataGridRowError>(x => x.Message,
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));
            // SerializeAsAttribute asks the XAML serializer to write ColumnNames as an attribute
            // value instead of element content. The EditorAttribute registers the named editor
            // class as the property window's inline PropertyValueEditor for this member.
            AddCustomAttributes<DataGridRowError>(x => x.ColumnNames,
                new DesignerSerializationOptionsAttribute(DesignerSerializationOptions.SerializeAsAttribute),
                new EditorAttribute(typeof(C1.Design.UntypedStringEditor), typeof(PropertyValueEditor)));

            // FeatureAttribute attaches GenerateInlineColumnsContextMenuProvider to the grid type
            // through the builder directly, and the designer's feature system creates that
            // provider for grid instances. What the provider does is defined in that type.
            Builder.AddCustomAttributes(typeof(C1DataGrid),
               new FeatureAttribute(typeof(GenerateInlineColumnsContextMenuProvider)));

        }
    }
}
