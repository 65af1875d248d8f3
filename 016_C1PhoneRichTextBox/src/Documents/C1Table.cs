using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Linq;
using System.Windows.Markup;

namespace C1.Phone.RichTextBox.Documents
{
    /// <summary>
    /// Represents a <see cref="C1Block" /> element that can contain rows of content organized into columns.
    /// </summary>
    [ContentProperty("RowGroups")]
    public class C1Table : C1Block
    {
        /// <summary>
        /// Initializes a new instance of <see cref="C1Table" />.
        /// </summary>
        public C1Table()
        {
            {
                // Each table gets its own column collection; the declared default of
                // ColumnsProperty is null.
                var columns = new C1ObservableCollection<C1TableColumn>();
                InternalSetValue(ColumnsProperty, columns);
                // Shared by the Changing and Changed handlers, so the args built before a change
                // are the ones raised after it.
                C1TextChangedEventArgs textChangedArgs = null;
                columns.CollectionChanging += (s, e) =>
                {
                    // Both lists start as snapshots taken before the change. oldColumns is what
                    // undo restores. currentColumns is refreshed when undo runs, so redo returns
                    // to the layout that undo replaced.
                    var oldColumns = columns.ToList();
                    var currentColumns = columns.ToList();
                    // Widths saved with each snapshot, so undo and redo put back the widths each
                    // column had.
                    var oldWidths = oldColumns.Select(c => c.Width).ToList();
                    var currentWidths = currentColumns.Select(c => c.Width).ToList();
                    textChangedArgs = new C1TextChangedEventArgs(this, ColumnsProperty,
                        p =>
                        {
                            // Captured before the reset, so redo can restore the columns that undo
                            // is removing.
                            currentColumns = columns.ToList();
                            currentWidths = currentColumns.Select(c => c.Width).ToList();
                            // Undo gives every column back the width it had before the change.
                            for (int i = 0; i < oldColumns.Count; i++)
                                oldColumns[i].Width = oldWidths[i];
                            columns.ResetItems(oldColumns);
                        },
                        p =>
                        {
                            // Redo puts back the widths the post-change columns had.
                            for (int i = 0; i < currentColumns.Count; i++)
                                currentColumns[i].Width = currentWidths[i];
                            columns.ResetItems(currentColumns);
                        });
                    // Raised while the collection still holds the old columns.
                    OnTextChanging(textChangedArgs);
                };
                columns.CollectionChanged += (s, e) =>
                {
                    // Raises the same args that were created in CollectionChanging.
                    OnTextChanged(textChangedArgs);
                };
            }
        }

        /// <summary>
        /// Gets a collection of <see cref="C1TableRowGroup"/> instances that are the sub-elements of this instance.
        /// </summary>
        public ProxyCollection<C1TableRowGroup> RowGroups
        {
            get { return new ProxyCollection<C1TableRowGroup>(Children); }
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
            // Rows and cells are accepted directly, as well as row groups.
            return typeof(C1TableRowGroup).IsAssignableFrom(type)
                || typeof(C1TableRow).IsAssignableFrom(type)
                || typeof(C1TableCell).IsAssignableFrom(type);
        }

        internal void Add(C1TableRowGroup rowGroup)
        {
            base.Children.Add(rowGroup);
        }

        /// <summary>
        /// Identifies the Columns dependency property.
        /// </summary>
        public static readonly StyleProperty ColumnsProperty = new StyleProperty(null, false);
        /// <summary>
        /// Gets the columns collection.
        /// </summary>
        public Collection<C1TableColumn> Columns
        {
            // There is no public setter; the columns are edited in place through the collection.
            get { return GetValue<Collection<C1TableColumn>>(ColumnsProperty); }
        }

        /// <summary>
        /// Identifies the BorderSpacing dependency property.
        /// </summary>
        public static readonly StyleProperty BorderSpacingProperty =
            new StyleProperty(new Size(2, 2), true);
        /// <summary>
        /// This is the dependency property. Always use this when you apply styling.
        /// </summary>
        public Size BorderSpacing
        {
            get
            {
                return GetValue<Size>(C1Table.BorderSpacingProperty);
            }
            set
            {
                SetValue<Size>(C1Table.BorderSpacingProperty, value);
            }
        }
        /// <summary>
        /// Identifies the BorderCollapse dependency property.
        /// </summary>
        public static readonly StyleProperty BorderCollapseProperty =
            new StyleProperty(false, true);
        /// <summary>
        /// This is the dependency property. Always use this when you apply styling.
        /// </summary>
        public bool BorderCollapse
        {
            get
            {
                return GetValue<bool>(C1Table.BorderCollapseProperty);
            }
            set
            {
                SetValue<bool>(C1Table.BorderCollapseProperty, value);
            }
        }
    }
}
