/*
 * Column kinds for the grid, each deciding how one cell element shows and edits a value of the
 * row's item. The grid gets a cell element from CreateCellContent, points it at a row with
 * BindCellContent and releases it with UnbindCellContent before reuse. Since reused elements carry
 * settings from their last row, each bind sets alignment and other options again. Bound columns
 * build a new Binding per cell in CreateBinding from the column's Binding, culture and format.
 * Editing elements are bound TwoWay with an Explicit trigger, so the item changes only when
 * EndEdit pushes the value named by EditingProperty. The converters here turn values into
 * formatted text and typed text back into values.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;

namespace FennoRa.DataGrid
{
    /// <summary>Shows values as text through a format ("N2", "d") of the culture.</summary>
    public class DataGridBoundConverter : IValueConverter
    {
        /// <summary>
        /// Null and DBNull become an empty string when text is asked for, else null. A format is
        /// applied only when the parameter is a non-empty string and the value is IFormattable:
        /// 1234.5 with "N2" in en-US gives "1,234.50". Anything else goes through Convert.ToString
        /// in the culture.
        /// </summary>
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value == DBNull.Value)
                return targetType == typeof(string) ? string.Empty : null;
            var format = parameter as string;
            if (!string.IsNullOrEmpty(format) && value is IFormattable)
                return ((IFormattable)value).ToString(format, culture);
            return System.Convert.ToString(value, culture);
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The underlying type is non-null only for Nullable<T>. It serves to tell whether the
            // target can hold null, and as the type ChangeType converts to, because ChangeType
            // cannot target Nullable<T> itself.
            var underlying = Nullable.GetUnderlyingType(targetType);
            var text = value as string;
            // Empty text becomes null only when the target can hold null (a nullable or a
            // reference type). For int, "" goes on to ChangeType, fails with FormatException and
            // yields UnsetValue, so the item keeps its value.
            if (text != null && text.Length == 0 && (underlying != null || !targetType.IsValueType))
                return null;
            // Null, or a value already of the target type, passes through unchanged.
            if (value == null || targetType.IsInstanceOfType(value))
                return value;
            try
            {
                // Converts in the given culture, e.g. "42" to int? gives 42. Only a
                // FormatException is caught here; other exceptions from ChangeType reach the
                // caller.
                return System.Convert.ChangeType(value, underlying ?? targetType, culture);
            }
            catch (FormatException)
            {
                return DependencyProperty.UnsetValue;
            }
        }
    }

    /// <summary>Shows numbers through their format and reads typed text back as a number.</summary>
    public class DataGridNumericConverter : DataGridBoundConverter
    {
        /// <summary>
        /// Text is first parsed as a double with NumberStyles.Any, which also accepts currency
        /// signs, group separators and parentheses, so "(1,234.50)" in en-US becomes -1234.5. The
        /// base then changes that double to the target type, e.g. "2.5" for an int property gives 2
        /// through Convert's rounding to even. Text that does not parse reaches the base unchanged.
        /// </summary>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double number;
            var text = value as string;
            if (text != null && double.TryParse(text, NumberStyles.Any, culture, out number))
                value = number;
            return base.ConvertBack(value, targetType, parameter, culture);
        }
    }

    /// <summary>A column whose cells show one property of the items (its Binding's path).</summary>
    public abstract class DataGridBoundColumn : DataGridColumn
    {
        /// <summary>
        /// All four are registered through the base Register. Format, TextWrapping and TextTrimming
        /// pass refreshCells true, so a change makes the grid lay out its parts again; AllowNull
        /// passes false.
        /// </summary>
        public static readonly DependencyProperty FormatProperty = Register("Format", typeof(string), typeof(DataGridBoundColumn), null, true);
        public static readonly DependencyProperty TextWrappingProperty = Register("TextWrapping", typeof(TextWrapping), typeof(DataGridBoundColumn), TextWrapping.NoWrap, true);
        public static readonly DependencyProperty TextTrimmingProperty = Register("TextTrimming", typeof(TextTrimming), typeof(DataGridBoundColumn), TextTrimming.None, true);
        public static readonly DependencyProperty AllowNullProperty = Register("AllowNull", typeof(bool), typeof(DataGridBoundColumn), true, false);

        /// <summary>
        /// Serves as the template for the cells' bindings: CreateBinding copies its path, converter
        /// and culture into a new binding per cell, and never binds this instance itself.
        /// </summary>
        private Binding _binding;
        /// <summary>
        /// Cached after the first read of DefaultConverter.
        /// </summary>
        private IValueConverter _defaultConverter;

        /// <summary>The binding of the cells to the items' property (its path, converter and culture).</summary>
        public Binding Binding
        {
            get { return _binding; }
            set
            {
                // There is no equality check here, so every set, even of the same binding, raises
                // the change and asks the grid to lay out its parts again.
                _binding = value;
                RaisePropertyChanged("Binding");
                if (DataGrid != null)
                    DataGrid.InvalidateLayoutOfParts();
            }
        }

        /// <summary>The format of the values ("N2", "d"...).</summary>
        public string Format { get { return (string)GetValue(FormatProperty); } set { SetValue(FormatProperty, value); } }
        public TextWrapping TextWrapping { get { return (TextWrapping)GetValue(TextWrappingProperty); } set { SetValue(TextWrappingProperty, value); } }
        public TextTrimming TextTrimming { get { return (TextTrimming)GetValue(TextTrimmingProperty); } set { SetValue(TextTrimmingProperty, value); } }
        /// <summary>Whether an empty cell (null) is a value the column accepts.</summary>
        public bool AllowNull { get { return (bool)GetValue(AllowNullProperty); } set { SetValue(AllowNullProperty, value); } }

        /// <summary>The converter of the values to text when the binding has none.</summary>
        public IValueConverter DefaultConverter
        {
            // Created on first use through the virtual CreateDefaultConverter, so a subclass
            // chooses the type; the numeric column gives a DataGridNumericConverter.
            get { return _defaultConverter ?? (_defaultConverter = CreateDefaultConverter()); }
        }

        protected virtual IValueConverter CreateDefaultConverter()
        {
            return new DataGridBoundConverter();
        }

        protected override string DefaultMemberPath
        {
            // Null without a binding or a path. The base falls back to this path for
            // ActualSortMemberPath and ActualFilterMemberPath when SortMemberPath or
            // FilterMemberPath is empty.
            get { return _binding != null && _binding.Path != null ? _binding.Path.Path : null; }
        }

        /// <summary>The format the values are shown in.</summary>
        public virtual string GetActualFormat()
        {
            // Null becomes empty, which makes DataGridBoundConverter skip formatting.
            return Format ?? string.Empty;
        }

        public override CultureInfo GetActualCulture()
        {
            // The binding's ConverterCulture takes precedence over the grid's language.
            return _binding != null && _binding.ConverterCulture != null ? _binding.ConverterCulture : base.GetActualCulture();
        }

        protected internal override object GetItemValue(object dataItem)
        {
            // Reads through the binding's path, not ActualSortMemberPath, so a SortMemberPath
            // changes what sorts but not the value shown.
            return C1DataGridFilterHelper.GetPropertyValue<object>(dataItem, DefaultMemberPath);
        }

        protected internal override string GetItemText(object dataItem)
        {
            // The binding's converter runs first, asked for a string with its own parameter. Its
            // result then still passes through the default converter with the column's format,
            // unlike CreateBinding, where the binding's converter replaces the default one.
            var value = GetItemValue(dataItem);
            if (_binding != null && _binding.Converter != null)
                value = _binding.Converter.Convert(value, typeof(string), _binding.ConverterParameter, GetActualCulture());
            return DefaultConverter.Convert(value, typeof(string), GetActualFormat(), GetActualCulture()) as string;
        }

        /// <summary>Cells show their value as text in the column's format and alignment.</summary>
        public override FrameworkElement CreateCellContent(DataGridRow row)
        {
            // Each call makes a new element. The margin is the only setting made here, because the
            // others are set on every bind.
            return new TextBlock { Margin = new Thickness(4, 2, 4, 2) };
        }

        public override void BindCellContent(FrameworkElement cellContent, DataGridRow row)
        {
            var text = (TextBlock)cellContent;
            text.HorizontalAlignment = HorizontalAlignment;
            text.VerticalAlignment = VerticalAlignment;
            // forText true and editing false give a OneWay binding through the binding's
            // converter, or else the default converter with the format.
            text.SetBinding(TextBlock.TextProperty, CreateBinding(row, true, false));
        }

        public override void UnbindCellContent(FrameworkElement cellContent, DataGridRow row)
        {
            base.UnbindCellContent(cellContent, row);
            // The base clears DataContext; the Text binding is cleared too, so a kept element no
            // longer follows the old item.
            BindingOperations.ClearBinding(cellContent, TextBlock.TextProperty);
        }

        /// <summary>
        /// A binding of a cell element to the row's item: the column's path and converter (the
        /// text converter with the format when the column's binding has none).
        /// </summary>
        protected Binding CreateBinding(DataGridRow row, bool forText, bool editing)
        {
            // A new Binding for each cell, since the source is that row's item. Without a column
            // binding the empty path binds the item itself. For editing, TwoWay with an Explicit
            // trigger writes only when EndEdit calls UpdateSource, and ValidatesOnExceptions turns
            // a setter's exception into HasError, which makes the base EndEdit return false.
            var binding = new Binding
            {
                Source = row.DataItem,
                Path = _binding != null ? _binding.Path : new PropertyPath(string.Empty),
                ConverterCulture = GetActualCulture(),
                Mode = editing ? BindingMode.TwoWay : BindingMode.OneWay,
                UpdateSourceTrigger = editing ? UpdateSourceTrigger.Explicit : UpdateSourceTrigger.Default,
                ValidatesOnExceptions = editing,
            };
            // A converter on the column's binding replaces the default converter, and its
            // parameter replaces the format. With no converter and forText false (check boxes,
            // images, links, combo and numeric editors), the raw value is bound.
            if (_binding != null && _binding.Converter != null)
            {
                binding.Converter = _binding.Converter;
                binding.ConverterParameter = _binding.ConverterParameter;
            }
            else if (forText)
            {
                binding.Converter = DefaultConverter;
                binding.ConverterParameter = GetActualFormat();
            }
            if (row.DataItem == null)
                binding.Source = DependencyProperty.UnsetValue;
            return binding;
        }
    }

    /// <summary>A column of text.</summary>
    public class DataGridTextColumn : DataGridBoundColumn
    {
        /// <summary>
        /// The default 0 is passed to TextBox.MaxLength, where 0 means no limit.
        /// </summary>
        public static readonly DependencyProperty MaxLengthProperty = Register("MaxLength", typeof(int), typeof(DataGridTextColumn), 0, false);

        public int MaxLength { get { return (int)GetValue(MaxLengthProperty); } set { SetValue(MaxLengthProperty, value); } }

        public override void BindCellContent(FrameworkElement cellContent, DataGridRow row)
        {
            // Wrapping and trimming are set on every bind, since a reused element keeps the last
            // column settings it was given.
            var text = (TextBlock)cellContent;
            text.TextWrapping = TextWrapping;
            text.TextTrimming = TextTrimming;
            base.BindCellContent(cellContent, row);
        }

        public override void UnbindCellContent(FrameworkElement cellContent, DataGridRow row)
        {
            base.UnbindCellContent(cellContent, row);
            ((TextBlock)cellContent).Text = string.Empty;
        }

        public override FrameworkElement CreateCellEditingContent(DataGridRow row)
        {
            // The editing box shows the same formatted text as the cell, e.g. "1,234.50". On
            // commit the converter's ConvertBack reads the text back into the property's type.
            var box = new TextBox { MaxLength = MaxLength, TextWrapping = TextWrapping, BorderThickness = new Thickness(0), VerticalContentAlignment = VerticalAlignment };
            box.SetBinding(TextBox.TextProperty, CreateBinding(row, true, true));
            return box;
        }

        protected override DependencyProperty EditingProperty
        {
            // Names the binding the base EndEdit pushes to the item on commit.
            get { return TextBox.TextProperty; }
        }
    }

    /// <summary>A column of numbers, edited in a numeric box.</summary>
    public class DataGridNumericColumn : DataGridBoundColumn
    {
        /// <summary>
        /// Defaults span the whole double range. They are copied to the numeric box only when its
        /// editing content is created, so a later change reaches the next edit only.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty = Register("Minimum", typeof(double), typeof(DataGridNumericColumn), double.MinValue, false);
        public static readonly DependencyProperty MaximumProperty = Register("Maximum", typeof(double), typeof(DataGridNumericColumn), double.MaxValue, false);
        public static readonly DependencyProperty ShowButtonsProperty = Register("ShowButtons", typeof(bool), typeof(DataGridNumericColumn), true, false);
        public static readonly DependencyProperty HandleUpDownKeysProperty = Register("HandleUpDownKeys", typeof(bool), typeof(DataGridNumericColumn), true, false);

        public DataGridNumericColumn()
        {
            // Right alignment is set as a local value in the constructor, so a value given later
            // replaces it.
            HorizontalAlignment = HorizontalAlignment.Right;
        }

        public double Minimum { get { return (double)GetValue(MinimumProperty); } set { SetValue(MinimumProperty, value); } }
        public double Maximum { get { return (double)GetValue(MaximumProperty); } set { SetValue(MaximumProperty, value); } }
        public bool ShowButtons { get { return (bool)GetValue(ShowButtonsProperty); } set { SetValue(ShowButtonsProperty, value); } }
        public bool HandleUpDownKeys { get { return (bool)GetValue(HandleUpDownKeysProperty); } set { SetValue(HandleUpDownKeysProperty, value); } }

        /// <summary>
        /// Display text is unchanged, since Convert is inherited; only reading typed text back
        /// differs.
        /// </summary>
        protected override IValueConverter CreateDefaultConverter()
        {
            return new DataGridNumericConverter();
        }

        public override FrameworkElement CreateCellEditingContent(DataGridRow row)
        {
            var box = new C1NumericBox { Minimum = Minimum, Maximum = Maximum, Format = GetActualFormat(), AllowNull = AllowNull, BorderThickness = new Thickness(0) };
            // forText false leaves the default converter out. The next line then sets a new
            // DataGridNumericConverter even when the column's binding has its own converter, while
            // that binding's ConverterParameter stays.
            var binding = CreateBinding(row, false, true);
            binding.Converter = new DataGridNumericConverter();
            box.SetBinding(C1NumericBox.ValueProperty, binding);
            return box;
        }

        protected override DependencyProperty EditingProperty
        {
            get { return C1NumericBox.ValueProperty; }
        }

        public override IDataGridFilter CreateFilter()
        {
            // The filter shows its numbers in the column's format.
            return new DataGridFilter { Content = new DataGridNumericFilter { Format = GetActualFormat() } };
        }
    }

    /// <summary>A column of true/false values shown as check boxes (three-state when nulls are allowed).</summary>
    public class DataGridCheckBoxColumn : DataGridBoundColumn
    {
        public DataGridCheckBoxColumn()
        {
            // Nulls are off by default, so cells show two-state boxes. AllowNull also decides
            // IsThreeState in the cells, the editor and the filter.
            AllowNull = false;
            HorizontalAlignment = HorizontalAlignment.Center;
        }

        public override FrameworkElement CreateCellContent(DataGridRow row)
        {
            // The shown box takes no clicks or focus, so a click reaches the cell instead of
            // toggling the value; changes go only through the editing content.
            return new CheckBox { IsHitTestVisible = false, Focusable = false };
        }

        public override void BindCellContent(FrameworkElement cellContent, DataGridRow row)
        {
            var box = (CheckBox)cellContent;
            // IsThreeState follows AllowNull on every bind, and IsChecked gets the raw value
            // because forText is false.
            box.IsThreeState = AllowNull;
            box.HorizontalAlignment = HorizontalAlignment;
            box.VerticalAlignment = VerticalAlignment;
            box.SetBinding(CheckBox.IsCheckedProperty, CreateBinding(row, false, false));
        }

        public override void UnbindCellContent(FrameworkElement cellContent, DataGridRow row)
        {
            BindingOperations.ClearBinding(cellContent, CheckBox.IsCheckedProperty);
        }

        public override FrameworkElement CreateCellEditingContent(DataGridRow row)
        {
            var box = new CheckBox { IsThreeState = AllowNull, HorizontalAlignment = HorizontalAlignment, VerticalAlignment = VerticalAlignment };
            // The toggled state reaches the item only when EndEdit commits.
            box.SetBinding(CheckBox.IsCheckedProperty, CreateBinding(row, false, true));
            return box;
        }

        protected override DependencyProperty EditingProperty
        {
            get { return CheckBox.IsCheckedProperty; }
        }

        public override IDataGridFilter CreateFilter()
        {
            return new DataGridFilter { Content = new DataGridCheckBoxFilter { IsThreeState = AllowNull } };
        }
    }

    /// <summary>
    /// A column whose values are keys of a list (ItemsSource): the cells show the display member
    /// of the list's item whose SelectedValuePath member is the value, and edit it in a combo box.
    /// </summary>
    public class DataGridComboBoxColumn : DataGridBoundColumn
    {
        /// <summary>
        /// The list and both paths pass refreshCells true, since they change what the cells show.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = Register("ItemsSource", typeof(IEnumerable), typeof(DataGridComboBoxColumn), null, true);
        public static readonly DependencyProperty DisplayMemberPathProperty = Register("DisplayMemberPath", typeof(string), typeof(DataGridComboBoxColumn), null, true);
        public static readonly DependencyProperty SelectedValuePathProperty = Register("SelectedValuePath", typeof(string), typeof(DataGridComboBoxColumn), null, true);
        public static readonly DependencyProperty ItemTemplateProperty = Register("ItemTemplate", typeof(DataTemplate), typeof(DataGridComboBoxColumn), null, false);
        public static readonly DependencyProperty ItemConverterProperty = Register("ItemConverter", typeof(System.ComponentModel.TypeConverter), typeof(DataGridComboBoxColumn), null, false);
        public static readonly DependencyProperty ItemNotFoundTextProperty = Register("ItemNotFoundText", typeof(string), typeof(DataGridComboBoxColumn), string.Empty, true);
        public static readonly DependencyProperty DropDownWidthProperty = Register("DropDownWidth", typeof(double), typeof(DataGridComboBoxColumn), double.NaN, false);
        public static readonly DependencyProperty DropDownHeightProperty = Register("DropDownHeight", typeof(double), typeof(DataGridComboBoxColumn), double.NaN, false);
        public static readonly DependencyProperty MaxDropDownWidthProperty = Register("MaxDropDownWidth", typeof(double), typeof(DataGridComboBoxColumn), double.PositiveInfinity, false);
        public static readonly DependencyProperty MaxDropDownHeightProperty = Register("MaxDropDownHeight", typeof(double), typeof(DataGridComboBoxColumn), double.PositiveInfinity, false);

        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public string DisplayMemberPath { get { return (string)GetValue(DisplayMemberPathProperty); } set { SetValue(DisplayMemberPathProperty, value); } }
        public string SelectedValuePath { get { return (string)GetValue(SelectedValuePathProperty); } set { SetValue(SelectedValuePathProperty, value); } }
        public DataTemplate ItemTemplate { get { return (DataTemplate)GetValue(ItemTemplateProperty); } set { SetValue(ItemTemplateProperty, value); } }
        public System.ComponentModel.TypeConverter ItemConverter { get { return (System.ComponentModel.TypeConverter)GetValue(ItemConverterProperty); } set { SetValue(ItemConverterProperty, value); } }
        /// <summary>What a cell shows when its value is no key of the list.</summary>
        public string ItemNotFoundText { get { return (string)GetValue(ItemNotFoundTextProperty); } set { SetValue(ItemNotFoundTextProperty, value); } }
        public double DropDownWidth { get { return (double)GetValue(DropDownWidthProperty); } set { SetValue(DropDownWidthProperty, value); } }
        public double DropDownHeight { get { return (double)GetValue(DropDownHeightProperty); } set { SetValue(DropDownHeightProperty, value); } }
        public double MaxDropDownWidth { get { return (double)GetValue(MaxDropDownWidthProperty); } set { SetValue(MaxDropDownWidthProperty, value); } }
        public double MaxDropDownHeight { get { return (double)GetValue(MaxDropDownHeightProperty); } set { SetValue(MaxDropDownHeightProperty, value); } }

        /// <summary>The list item whose key is a value, or null.</summary>
        internal object FindItem(object value)
        {
            if (ItemsSource == null)
                return null;
            // A linear scan, where the first item whose key Equals the value wins. Boxed types
            // must match: an int key 3 does not equal a long value 3, so nothing is found.
            return ItemsSource.Cast<object>().FirstOrDefault(item => Equals(C1DataGridFilterHelper.GetPropertyValue<object>(item, SelectedValuePath), value));
        }

        protected internal override string GetItemText(object dataItem)
        {
            // With a list of {Id=1, Name="A"} and {Id=2, Name="B"}, SelectedValuePath "Id",
            // DisplayMemberPath "Name" and value 2, the result is "B". A null value with no match
            // gives empty text, and any other unmatched value gives ItemNotFoundText. Format and
            // the binding's converter are not used here.
            var value = GetItemValue(dataItem);
            var item = FindItem(value);
            if (item == null)
                return value == null ? string.Empty : ItemNotFoundText;
            return System.Convert.ToString(C1DataGridFilterHelper.GetPropertyValue<object>(item, DisplayMemberPath), GetActualCulture());
        }

        public override void BindCellContent(FrameworkElement cellContent, DataGridRow row)
        {
            var text = (TextBlock)cellContent;
            text.HorizontalAlignment = HorizontalAlignment;
            text.VerticalAlignment = VerticalAlignment;
            // The text is set once, not bound, so a later change of the item's value shows only
            // after the cell is bound again.
            text.Text = row.DataItem != null ? GetItemText(row.DataItem) : string.Empty;
        }

        public override FrameworkElement CreateCellEditingContent(DataGridRow row)
        {
            // The editor looks up the same list by the same paths as the cells.
            var box = new C1ComboBox
            {
                ItemsSource = ItemsSource,
                DisplayMemberPath = DisplayMemberPath,
                SelectedValuePath = SelectedValuePath,
                DropDownWidth = DropDownWidth,
                DropDownHeight = DropDownHeight,
                MaxDropDownWidth = MaxDropDownWidth,
                MaxDropDownHeight = MaxDropDownHeight,
            };
            // Template and converter are set only when given, leaving the box's own defaults
            // otherwise.
            if (ItemTemplate != null)
                box.ItemTemplate = ItemTemplate;
            if (ItemConverter != null)
                box.ItemConverter = ItemConverter;
            // SelectedValue is bound to the raw key, so a commit writes the chosen item's
            // SelectedValuePath member to the item.
            box.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedValueProperty, CreateBinding(row, false, true));
            return box;
        }

        protected override DependencyProperty EditingProperty
        {
            get { return System.Windows.Controls.Primitives.Selector.SelectedValueProperty; }
        }

        public override IDataGridFilter CreateFilter()
        {
            var filter = new DataGridComboBoxFilter();
            // The filter's list and paths are bound to this column, so later changes of them reach
            // the filter as well.
            filter.SetBinding(DataGridMultiValueFilter.ItemsSourceProperty, new Binding("ItemsSource") { Source = this });
            filter.SetBinding(DataGridMultiValueFilter.DisplayMemberPathProperty, new Binding("DisplayMemberPath") { Source = this });
            filter.SetBinding(DataGridMultiValueFilter.ValueMemberPathProperty, new Binding("SelectedValuePath") { Source = this });
            return new DataGridFilter { Content = filter };
        }
    }

    /// <summary>A column of images (image sources or their URIs).</summary>
    public class DataGridImageColumn : DataGridBoundColumn
    {
        public static readonly DependencyProperty ImageNotFoundSourceProperty = Register("ImageNotFoundSource", typeof(ImageSource), typeof(DataGridImageColumn), null, true);
        public static readonly DependencyProperty StretchProperty = Register("Stretch", typeof(Stretch), typeof(DataGridImageColumn), Stretch.Uniform, true);

        /// <summary>What a cell shows when its value is no image.</summary>
        public ImageSource ImageNotFoundSource { get { return (ImageSource)GetValue(ImageNotFoundSourceProperty); } set { SetValue(ImageNotFoundSourceProperty, value); } }
        public Stretch Stretch { get { return (Stretch)GetValue(StretchProperty); } set { SetValue(StretchProperty, value); } }

        public override FrameworkElement CreateCellContent(DataGridRow row)
        {
            return new Image();
        }

        public override void BindCellContent(FrameworkElement cellContent, DataGridRow row)
        {
            var image = (Image)cellContent;
            image.Stretch = Stretch;
            image.HorizontalAlignment = HorizontalAlignment;
            image.VerticalAlignment = VerticalAlignment;
            var binding = CreateBinding(row, false, false);
            // TargetNullValue covers a null value, and FallbackValue covers a binding that cannot
            // produce an image; both show ImageNotFoundSource.
            binding.TargetNullValue = ImageNotFoundSource;
            binding.FallbackValue = ImageNotFoundSource;
            image.SetBinding(Image.SourceProperty, binding);
        }

        public override void UnbindCellContent(FrameworkElement cellContent, DataGridRow row)
        {
            BindingOperations.ClearBinding(cellContent, Image.SourceProperty);
        }

        public override IDataGridFilter CreateFilter()
        {
            // Image columns offer no filter.
            return null;
        }
    }

    /// <summary>A column of links: the value is the link's target URI, the content its text.</summary>
    public class DataGridHyperlinkColumn : DataGridBoundColumn
    {
        public static readonly DependencyProperty ContentProperty = Register("Content", typeof(object), typeof(DataGridHyperlinkColumn), null, true);
        public static readonly DependencyProperty ContentTemplateProperty = Register("ContentTemplate", typeof(DataTemplate), typeof(DataGridHyperlinkColumn), null, true);
        public static readonly DependencyProperty TargetNameProperty = Register("TargetName", typeof(string), typeof(DataGridHyperlinkColumn), null, false);

        /// <summary>The text of the links (the URI when not set).</summary>
        public object Content { get { return GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }
        public DataTemplate ContentTemplate { get { return (DataTemplate)GetValue(ContentTemplateProperty); } set { SetValue(ContentTemplateProperty, value); } }
        /// <summary>The window or frame the links open in.</summary>
        public string TargetName { get { return (string)GetValue(TargetNameProperty); } set { SetValue(TargetNameProperty, value); } }

        public override FrameworkElement CreateCellContent(DataGridRow row)
        {
            var link = new Hyperlink();
            // The handler is attached once when the element is made, so reuse does not stack
            // handlers. UseShellExecute opens the URI with the system's default handler.
            link.RequestNavigate += (s, e) => System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            // The link's text is a ContentPresenter inside the link, so Content can be any object
            // or template. BindCellContent depends on this exact nesting.
            link.Inlines.Add(new InlineUIContainer(new ContentPresenter()));
            return new TextBlock(link) { Margin = new Thickness(4, 2, 4, 2) };
        }

        public override void BindCellContent(FrameworkElement cellContent, DataGridRow row)
        {
            var text = (TextBlock)cellContent;
            text.HorizontalAlignment = HorizontalAlignment;
            text.VerticalAlignment = VerticalAlignment;
            // The casts rely on the structure built in CreateCellContent: the first inline is the
            // link, and its first inline holds the presenter.
            var link = (Hyperlink)text.Inlines.FirstInline;
            link.TargetName = TargetName;
            // The target URI comes from the raw value, since forText is false.
            link.SetBinding(Hyperlink.NavigateUriProperty, CreateBinding(row, false, false));
            var presenter = (ContentPresenter)((InlineUIContainer)link.Inlines.FirstInline).Child;
            presenter.ContentTemplate = ContentTemplate;
            // A fixed Content gives every link the same text; otherwise the value itself is shown
            // as formatted text.
            if (Content != null)
                presenter.Content = Content;
            else
                presenter.SetBinding(ContentPresenter.ContentProperty, CreateBinding(row, true, false));
        }
    }

    /// <summary>A column whose cells are made from templates (CellTemplate, and CellEditingTemplate to edit).</summary>
    public class DataGridTemplateColumn : DataGridColumn
    {
        /// <summary>
        /// Only CellTemplate asks the grid to lay out again, since the editing template is read
        /// only when an edit starts.
        /// </summary>
        public static readonly DependencyProperty CellTemplateProperty = Register("CellTemplate", typeof(DataTemplate), typeof(DataGridTemplateColumn), null, true);
        public static readonly DependencyProperty CellEditingTemplateProperty = Register("CellEditingTemplate", typeof(DataTemplate), typeof(DataGridTemplateColumn), null, false);

        public DataTemplate CellTemplate { get { return (DataTemplate)GetValue(CellTemplateProperty); } set { SetValue(CellTemplateProperty, value); } }
        public DataTemplate CellEditingTemplate { get { return (DataTemplate)GetValue(CellEditingTemplateProperty); } set { SetValue(CellEditingTemplateProperty, value); } }

        public override FrameworkElement CreateCellContent(DataGridRow row)
        {
            return new ContentPresenter();
        }

        public override void BindCellContent(FrameworkElement cellContent, DataGridRow row)
        {
            var presenter = (ContentPresenter)cellContent;
            presenter.ContentTemplate = CellTemplate;
            // The template gets the whole item and binds paths of its own. DefaultMemberPath stays
            // null here, so sorting and filtering rely on SortMemberPath and FilterMemberPath.
            presenter.Content = row.DataItem;
            presenter.HorizontalAlignment = HorizontalAlignment;
            presenter.VerticalAlignment = VerticalAlignment;
        }

        public override void UnbindCellContent(FrameworkElement cellContent, DataGridRow row)
        {
            ((ContentPresenter)cellContent).Content = null;
        }

        public override FrameworkElement CreateCellEditingContent(DataGridRow row)
        {
            // Null means the column cannot edit, as the base describes.
            if (CellEditingTemplate == null)
                return null;
            return new ContentPresenter { ContentTemplate = CellEditingTemplate, Content = row.DataItem };
        }

        /// <summary>The template's own bindings write to the item; a commit updates those of its elements.</summary>
        public override bool EndEdit(FrameworkElement editingElement, bool commit)
        {
            // On commit every binding returned by GetSourceUpdatingBindings for the editing
            // element gets UpdateSource, which matters for bindings with an Explicit trigger. The
            // result is always true, so unlike the base, a binding error does not keep the edit
            // open.
            if (commit)
            {
                foreach (var expression in BindingOperations.GetSourceUpdatingBindings(editingElement))
                    expression.UpdateSource();
            }
            return true;
        }
    }
}
