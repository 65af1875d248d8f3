/*
 * Extends the WPF combo box so that an optional TypeConverter in ItemConverter maps between items
 * and text in both directions. A generated item template shows each item through it, and a new
 * selection writes its string into Text. Pressing Enter, or the editable text box losing focus,
 * parses Text back into an item and selects it, adding it to Items when no ItemsSource is set. The
 * template's popup and text box are fetched in OnApplyTemplate. Popup placement and height are
 * pushed from the direction and item-count properties there and from their change callbacks, which
 * do nothing until a template has supplied the popup.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace FennoRa
{
    /// <summary>
    /// A combo box with a watermark, a drop-down whose size and side can be set, and an optional
    /// converter between the items and the text that shows and edits them.
    /// </summary>
    [TemplatePart(Name = "PART_Popup", Type = typeof(Popup))]
    [TemplatePart(Name = "PART_EditableTextBox", Type = typeof(TextBox))]
    public class C1ComboBox : ComboBox
    {
        /// <summary>
        /// Watermark is registered without a change callback, so setting it runs no code in this
        /// class.
        /// </summary>
        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register("Watermark", typeof(object), typeof(C1ComboBox), new PropertyMetadata(null));
        /// <summary>
        /// Changing the direction re-runs UpdatePopup, which maps it onto the popup's Placement.
        /// </summary>
        public static readonly DependencyProperty DropDownDirectionProperty = DependencyProperty.Register("DropDownDirection", typeof(DropDownDirection), typeof(C1ComboBox), new PropertyMetadata(DropDownDirection.BelowOrAbove, (s, e) => ((C1ComboBox)s).UpdatePopup()));
        /// <summary>
        /// DropDownWidth and DropDownHeight default to NaN and MaxDropDownWidth to positive
        /// infinity. Like Watermark and TextAlignment they have no change callback, and this class
        /// reads none of them itself.
        /// </summary>
        public static readonly DependencyProperty DropDownWidthProperty = DependencyProperty.Register("DropDownWidth", typeof(double), typeof(C1ComboBox), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty DropDownHeightProperty = DependencyProperty.Register("DropDownHeight", typeof(double), typeof(C1ComboBox), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty MaxDropDownWidthProperty = DependencyProperty.Register("MaxDropDownWidth", typeof(double), typeof(C1ComboBox), new PropertyMetadata(double.PositiveInfinity));
        /// <summary>
        /// With 0 or less, UpdatePopup leaves ComboBox's MaxDropDownHeight as it is. A positive
        /// count recomputes that height, as does a change of DefaultItemHeight.
        /// </summary>
        public static readonly DependencyProperty MaxDropDownItemsProperty = DependencyProperty.Register("MaxDropDownItems", typeof(int), typeof(C1ComboBox), new PropertyMetadata(0, (s, e) => ((C1ComboBox)s).UpdatePopup()));
        public static readonly DependencyProperty DefaultItemHeightProperty = DependencyProperty.Register("DefaultItemHeight", typeof(double), typeof(C1ComboBox), new PropertyMetadata(20.0, (s, e) => ((C1ComboBox)s).UpdatePopup()));
        /// <summary>
        /// The callback copies the value into ComboBox.IsTextSearchEnabled. It runs only on a
        /// change, so until AutoComplete is first set, IsTextSearchEnabled keeps the value the base
        /// class gives it.
        /// </summary>
        public static readonly DependencyProperty AutoCompleteProperty = DependencyProperty.Register("AutoComplete", typeof(bool), typeof(C1ComboBox), new PropertyMetadata(true, (s, e) => ((C1ComboBox)s).IsTextSearchEnabled = (bool)e.NewValue));
        public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(C1ComboBox), new PropertyMetadata(TextAlignment.Left));
        /// <summary>
        /// A new converter may install a generated item template (see OnItemConverterChanged).
        /// Setting the converter back to null leaves an installed template in place, and that
        /// template then passes items through unchanged.
        /// </summary>
        public static readonly DependencyProperty ItemConverterProperty = DependencyProperty.Register("ItemConverter", typeof(TypeConverter), typeof(C1ComboBox), new PropertyMetadata(null, (s, e) => ((C1ComboBox)s).OnItemConverterChanged()));

        /// <summary>
        /// Template parts stay null until OnApplyTemplate runs, or when the template lacks them;
        /// UpdatePopup and the LostFocus hook depend on the null checks.
        /// </summary>
        private Popup _popup;
        private TextBox _editableTextBox;

        public C1ComboBox()
        {
            // Makes the control look up the style keyed by C1ComboBox instead of ComboBox's.
            DefaultStyleKey = typeof(C1ComboBox);
        }

        /// <summary>
        /// Occurs when the selected item has changed.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<object>> SelectedItemChanged;

        #region properties

        /// <summary>
        /// Gets or sets what shows while nothing is selected or typed.
        /// </summary>
        public object Watermark
        {
            get { return GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        public DropDownDirection DropDownDirection
        {
            get { return (DropDownDirection)GetValue(DropDownDirectionProperty); }
            set { SetValue(DropDownDirectionProperty, value); }
        }

        public double DropDownWidth
        {
            get { return (double)GetValue(DropDownWidthProperty); }
            set { SetValue(DropDownWidthProperty, value); }
        }

        public double DropDownHeight
        {
            get { return (double)GetValue(DropDownHeightProperty); }
            set { SetValue(DropDownHeightProperty, value); }
        }

        public double MaxDropDownWidth
        {
            get { return (double)GetValue(MaxDropDownWidthProperty); }
            set { SetValue(MaxDropDownWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets how many items the drop-down shows at most (0 for no limit).
        /// </summary>
        public int MaxDropDownItems
        {
            get { return (int)GetValue(MaxDropDownItemsProperty); }
            set { SetValue(MaxDropDownItemsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the height of an item, that <see cref="MaxDropDownItems"/> counts with.
        /// </summary>
        public double DefaultItemHeight
        {
            get { return (double)GetValue(DefaultItemHeightProperty); }
            set { SetValue(DefaultItemHeightProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether typing completes the text with the first item that starts with it.
        /// </summary>
        public bool AutoComplete
        {
            get { return (bool)GetValue(AutoCompleteProperty); }
            set { SetValue(AutoCompleteProperty, value); }
        }

        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }

        /// <summary>
        /// Gets or sets the converter between the items and their text.
        /// </summary>
        public TypeConverter ItemConverter
        {
            get { return (TypeConverter)GetValue(ItemConverterProperty); }
            set { SetValue(ItemConverterProperty, value); }
        }

        #endregion

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Items that are not C1ComboBoxItem are each wrapped in a new C1ComboBoxItem. A plain
            // ComboBoxItem is wrapped too, since the check below accepts only C1ComboBoxItem.
            return new C1ComboBoxItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is C1ComboBoxItem;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _popup = GetTemplateChild("PART_Popup") as Popup;
            _editableTextBox = GetTemplateChild("PART_EditableTextBox") as TextBox;
            if (_editableTextBox != null)
            {
                // Leaving the text box commits the typed text. A handler is added each time a
                // template is applied, to that template's text box.
                _editableTextBox.LostFocus += (s, e) => CommitText();
            }
            // Callbacks that fired before the popup existed returned early, so the current
            // direction and item limit are applied here.
            UpdatePopup();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (SelectedItemChanged != null)
            {
                // OldValue is only the first removed item, or null when none was removed. NewValue
                // is the current SelectedItem, not taken from AddedItems.
                SelectedItemChanged(this, new PropertyChangedEventArgs<object>
                {
                    OldValue = e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null,
                    NewValue = SelectedItem,
                });
            }
            // Shows the new selection as the converter's string. This is skipped when the
            // selection is cleared, so Text then keeps its last value.
            if (ItemConverter != null && IsEditable && SelectedItem != null)
            {
                Text = ItemConverter.ConvertToString(null, CultureInfo.CurrentCulture, SelectedItem);
            }
            // Selection changes made while the drop-down is closed and focus is elsewhere, such as
            // from code or a binding, do not count as a completed edit.
            if (IsDropDownOpen || IsKeyboardFocusWithin)
            {
                OnEditCompleted();
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter && IsEditable)
            {
                // Commits before base handling, so the parsed item is already selected when
                // ComboBox processes Enter.
                CommitText();
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Called when the user has chosen an item or typed a text.
        /// </summary>
        protected virtual void OnEditCompleted()
        {
        }

        // the text typed in an editable box selects the item that the converter makes of it
        private void CommitText()
        {
            // The converter must accept strings, since Text is what gets parsed.
            if (ItemConverter == null || !IsEditable || !ItemConverter.CanConvertFrom(typeof(string)))
            {
                return;
            }
            object item;
            try
            {
                // Example: with an Int32Converter, Text "12" yields the boxed int 12.
                item = ItemConverter.ConvertFrom(null, CultureInfo.CurrentCulture, Text);
            }
            catch (Exception)
            {
                // Text the converter rejects is ignored: the selection does not change and Text
                // stays as typed.
                return;
            }
            // Equals compares by value. In the example above, retyping "12" while 12 is selected
            // returns here without calling OnEditCompleted.
            if (item == null || Equals(item, SelectedItem))
            {
                return;
            }
            // WPF does not allow Items to be modified while ItemsSource is set. So a new item is
            // added only to a locally filled list; with ItemsSource it is just assigned to
            // SelectedItem.
            if (!Items.Contains(item) && ItemsSource == null)
            {
                Items.Add(item);
            }
            // This re-enters OnSelectionChanged, which raises SelectedItemChanged and rewrites
            // Text from the item. If focus is within, it also calls OnEditCompleted, so that
            // method may run twice for one commit.
            SelectedItem = item;
            OnEditCompleted();
        }

        private void OnItemConverterChanged()
        {
            // A template is generated only when neither an ItemTemplate nor a DisplayMemberPath
            // was given, so explicit display settings win.
            if (ItemConverter != null && ItemTemplate == null && DisplayMemberPath.Length == 0)
            {
                var text = new FrameworkElementFactory(typeof(TextBlock));
                // A Binding without a Path binds to the DataContext, which in an item container is
                // the item itself.
                text.SetBinding(TextBlock.TextProperty, new Binding { Converter = new ItemTextConverter(this) });
                ItemTemplate = new DataTemplate { VisualTree = text };
            }
        }

        private void UpdatePopup()
        {
            if (_popup == null)
            {
                return;
            }
            var direction = DropDownDirection;
            // AboveOrBelow and ForceAbove open upward (Top); every other value opens downward
            // (Bottom).
            _popup.Placement = direction == DropDownDirection.AboveOrBelow || direction == DropDownDirection.ForceAbove ? PlacementMode.Top : PlacementMode.Bottom;
            if (MaxDropDownItems > 0)
            {
                // Example: 5 items at the default height of 20 give 5 × 20 + 2 = 102 as ComboBox's
                // MaxDropDownHeight.
                MaxDropDownHeight = MaxDropDownItems * DefaultItemHeight + 2;
            }
        }

        // shows an item as the text that the item converter gives
        private class ItemTextConverter : IValueConverter
        {
            /// <summary>
            /// The converter is read from the owner at each conversion, so a later ItemConverter
            /// change applies to a template already installed.
            /// </summary>
            private C1ComboBox _owner;

            public ItemTextConverter(C1ComboBox owner)
            {
                _owner = owner;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var converter = _owner.ItemConverter;
                // Null items, and every item when no converter is set, pass through unchanged, so
                // the TextBlock shows the item's own text.
                return converter == null || value == null ? value : converter.ConvertToString(null, culture, value);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var converter = _owner.ItemConverter;
                // Mirrors Convert: without a converter the value comes back unchanged.
                return converter == null ? value : converter.ConvertFrom(null, culture, value);
            }
        }
    }

    /// <summary>
    /// An item of a <see cref="C1ComboBox"/>.
    /// </summary>
    public class C1ComboBoxItem : ComboBoxItem
    {
    }
}
