/*
 * Hosts a column's filter editor in a drop-down and turns its edits into applied filter states.
 * Each editor derives from DataGridFilterUnity: a change to one of its editing dependency
 * properties runs OnEdited, then UpdateFilter, then the editor's GetFilter, which builds a new
 * DataGridFilterState with one DataGridFilterInfo, or null when there is nothing to filter.
 * Setting an editor's Filter goes the other way: SetFilter writes the state into the editor's
 * properties, and the _setting guard stops those writes from rebuilding the state. DataGridFilter
 * reads the editor's current Filter when its Filter button is clicked and reports the old and new
 * states through FilterChanged. Its Clear button empties both the editor and the applied state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using FennoRa.DataGrid.Resources;

namespace FennoRa.DataGrid
{
    /// <summary>
    /// The drop-down of a column's filter: the filter editor it holds (an IDataGridFilterUnity as
    /// its content) with the buttons that apply it (FilterButton part) and clear it (ClearButton part).
    /// </summary>
    [TemplatePart(Name = "FilterButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "ClearButton", Type = typeof(ButtonBase))]
    public class DataGridFilter : ContentControl, IDataGridFilter
    {
        private ButtonBase _filterButton;
        private ButtonBase _clearButton;
        /// <summary>
        /// The state last applied by Create, emptied by Clear or set by Load; Raise reports it as
        /// the old value.
        /// </summary>
        private DataGridFilterState _applied;

        public DataGridFilter()
        {
            // The default template is found by this type, so a template for the drop-down must
            // supply the FilterButton and ClearButton parts.
            DefaultStyleKey = typeof(DataGridFilter);
        }

        /// <summary>
        /// Raised by Create and Clear, even when the new state is the same as the old one; Load
        /// never raises it.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<DataGridFilterState>> FilterChanged;

        /// <summary>
        /// Null when Content is not an editor; Create then applies null, and Clear and Load leave
        /// the editor alone.
        /// </summary>
        private IDataGridFilterUnity Unity
        {
            get { return Content as IDataGridFilterUnity; }
        }

        public override void OnApplyTemplate()
        {
            // Handlers are removed from the previous buttons first, so applying a template again
            // neither leaves them on old buttons nor adds them twice.
            if (_filterButton != null)
                _filterButton.Click -= OnFilterClick;
            if (_clearButton != null)
                _clearButton.Click -= OnClearClick;
            base.OnApplyTemplate();
            // Either part may be missing: the as-cast yields null and that button is simply not
            // wired.
            _filterButton = GetTemplateChild("FilterButton") as ButtonBase;
            _clearButton = GetTemplateChild("ClearButton") as ButtonBase;
            if (_filterButton != null)
                _filterButton.Click += OnFilterClick;
            if (_clearButton != null)
                _clearButton.Click += OnClearClick;
        }

        private void OnFilterClick(object sender, RoutedEventArgs e)
        {
            Create();
        }

        private void OnClearClick(object sender, RoutedEventArgs e)
        {
            Clear();
        }

        /// <summary>Applies the editor's state.</summary>
        public void Create()
        {
            // Nothing is rebuilt here: the editor's Filter is already current, because
            // UpdateFilter rebuilds it after every edit.
            var old = _applied;
            _applied = Unity != null ? Unity.Filter : null;
            Raise(old, _applied);
        }

        /// <summary>Clears the editor and the applied state.</summary>
        public void Clear()
        {
            // The applied state is dropped first, then the editor is emptied through its Filter
            // setter, which runs SetFilter(null) and resets the editor's inputs.
            var old = _applied;
            _applied = null;
            if (Unity != null)
                Unity.Filter = null;
            Raise(old, null);
        }

        /// <summary>
        /// Sets the applied state and shows it in the editor without raising FilterChanged. If the
        /// editor already holds this same state, its Filter setter returns without doing anything.
        /// </summary>
        public void Load(DataGridFilterState filterState)
        {
            _applied = filterState;
            if (Unity != null)
                Unity.Filter = filterState;
        }

        private void Raise(DataGridFilterState oldValue, DataGridFilterState newValue)
        {
            // Does nothing when no handler is attached.
            if (FilterChanged != null)
                FilterChanged(this, new PropertyChangedEventArgs<DataGridFilterState> { OldValue = oldValue, NewValue = newValue });
        }
    }

    /// <summary>
    /// Base of the grid's filter editors: the state they show and build, and the brushes their
    /// templates use.
    /// </summary>
    public abstract class DataGridFilterUnity : Control, IDataGridFilterUnity
    {
        /// <summary>
        /// These brushes have no default value and no callback; only the template uses them, and
        /// changing one never rebuilds the state.
        /// </summary>
        public static readonly DependencyProperty MouseOverBrushProperty = DependencyProperty.Register("MouseOverBrush", typeof(System.Windows.Media.Brush), typeof(DataGridFilterUnity), null);
        public static readonly DependencyProperty PressedBrushProperty = DependencyProperty.Register("PressedBrush", typeof(System.Windows.Media.Brush), typeof(DataGridFilterUnity), null);
        public static readonly DependencyProperty SelectedBackgroundProperty = DependencyProperty.Register("SelectedBackground", typeof(System.Windows.Media.Brush), typeof(DataGridFilterUnity), null);
        public static readonly DependencyProperty FocusBrushProperty = DependencyProperty.Register("FocusBrush", typeof(System.Windows.Media.Brush), typeof(DataGridFilterUnity), null);
        public static readonly DependencyProperty InputBackgroundProperty = DependencyProperty.Register("InputBackground", typeof(System.Windows.Media.Brush), typeof(DataGridFilterUnity), null);
        public static readonly DependencyProperty InputForegroundProperty = DependencyProperty.Register("InputForeground", typeof(System.Windows.Media.Brush), typeof(DataGridFilterUnity), null);

        /// <summary>
        /// The current state: the one last given to Filter, or the one last built by UpdateFilter.
        /// </summary>
        private DataGridFilterState _filter;
        /// <summary>
        /// True only while SetFilter runs; UpdateFilter checks it to ignore the property changes
        /// that SetFilter itself causes.
        /// </summary>
        private bool _setting;

        public System.Windows.Media.Brush MouseOverBrush { get { return (System.Windows.Media.Brush)GetValue(MouseOverBrushProperty); } set { SetValue(MouseOverBrushProperty, value); } }
        public System.Windows.Media.Brush PressedBrush { get { return (System.Windows.Media.Brush)GetValue(PressedBrushProperty); } set { SetValue(PressedBrushProperty, value); } }
        public System.Windows.Media.Brush SelectedBackground { get { return (System.Windows.Media.Brush)GetValue(SelectedBackgroundProperty); } set { SetValue(SelectedBackgroundProperty, value); } }
        public System.Windows.Media.Brush FocusBrush { get { return (System.Windows.Media.Brush)GetValue(FocusBrushProperty); } set { SetValue(FocusBrushProperty, value); } }
        public System.Windows.Media.Brush InputBackground { get { return (System.Windows.Media.Brush)GetValue(InputBackgroundProperty); } set { SetValue(InputBackgroundProperty, value); } }
        public System.Windows.Media.Brush InputForeground { get { return (System.Windows.Media.Brush)GetValue(InputForegroundProperty); } set { SetValue(InputForegroundProperty, value); } }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The state the editor shows; editing builds a new one.</summary>
        public DataGridFilterState Filter
        {
            get { return _filter; }
            set
            {
                // Assigning the state already held does nothing: SetFilter is not called and
                // PropertyChanged is not raised.
                if (_filter == value)
                    return;
                // The given state is stored as it is, not rebuilt from the editor, so any parts of
                // it the editor cannot show are kept.
                _filter = value;
                // SetFilter writes several dependency properties, and each write reaches
                // UpdateFilter through OnEdited. For example, the text editor writes FilterText
                // before SelectedOperation; without this guard, the first write would replace the
                // state with one that still has the old operation.
                _setting = true;
                try
                {
                    SetFilter(value);
                }
                finally
                {
                    // Cleared in finally so that if SetFilter throws, later edits are not ignored
                    // forever.
                    _setting = false;
                }
                // Raised once, after the guard is cleared, rather than once for each property
                // SetFilter wrote.
                RaisePropertyChanged("Filter");
            }
        }

        /// <summary>The state of what the editor holds (null: no filter).</summary>
        protected abstract DataGridFilterState GetFilter();

        /// <summary>Shows a state in the editor (null: an empty editor).</summary>
        protected abstract void SetFilter(DataGridFilterState filterState);

        /// <summary>The editor changed: its state is built again (not while a state is being shown).</summary>
        protected void UpdateFilter()
        {
            // Returns early while SetFilter is running; see the Filter setter.
            if (_setting)
                return;
            // GetFilter may return null, meaning no filter; PropertyChanged is raised in that case
            // too.
            _filter = GetFilter();
            RaisePropertyChanged("Filter");
        }

        protected void RaisePropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// The property-changed callback that the concrete editors register on their editing
        /// properties.
        /// </summary>
        internal static void OnEdited(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DataGridFilterUnity)d).UpdateFilter();
        }

        /// <summary>The first condition of a state, when it is of a type.</summary>
        internal static DataGridFilterInfo FirstOf(DataGridFilterState state, DataGridFilterType type)
        {
            // Returns null for a null state, a null list or no match. Only the first condition of
            // the given type is used, and conditions of other types are ignored.
            return state != null && state.FilterInfo != null ? state.FilterInfo.FirstOrDefault(f => f.FilterType == type) : null;
        }
    }

    /// <summary>An operation of the text filter with its label.</summary>
    public class DataGridTextFilterEntry
    {
        public DataGridFilterOperation Operation { get; set; }

        public string Label { get; set; }
    }

    /// <summary>A comparison of the numeric and date filters with its label.</summary>
    public class NumericComparator
    {
        public NumericComparator(DataGridFilterOperation comparison, string comparisonSymbol)
        {
            Comparison = comparison;
            ComparisonSymbol = comparisonSymbol;
        }

        public DataGridFilterOperation Comparison { get; private set; }

        public string ComparisonSymbol { get; private set; }
    }

    /// <summary>An entry of a list of values: its text and its value.</summary>
    public class ComboValueInfo
    {
        public string Text { get; set; }

        public object Value { get; set; }

        /// <summary>
        /// Controls that show this object without a template display its Text.
        /// </summary>
        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>Filters text: an operation (contains, starts with...) and a text.</summary>
    public class DataGridTextFilter : DataGridFilterUnity
    {
        /// <summary>
        /// Defaults to an empty string, which GetFilter treats as no filter; each change rebuilds
        /// the state.
        /// </summary>
        public static readonly DependencyProperty FilterTextProperty = DependencyProperty.Register("FilterText", typeof(string), typeof(DataGridTextFilter), new PropertyMetadata(string.Empty, OnEdited));
        /// <summary>
        /// Defaults to Contains, the same operation SetFilter restores for an empty state.
        /// </summary>
        public static readonly DependencyProperty SelectedOperationProperty = DependencyProperty.Register("SelectedOperation", typeof(DataGridFilterOperation), typeof(DataGridTextFilter), new PropertyMetadata(DataGridFilterOperation.Contains, OnEdited));

        public DataGridTextFilter()
        {
            DefaultStyleKey = typeof(DataGridTextFilter);
        }

        public string FilterText { get { return (string)GetValue(FilterTextProperty); } set { SetValue(FilterTextProperty, value); } }
        public DataGridFilterOperation SelectedOperation { get { return (DataGridFilterOperation)GetValue(SelectedOperationProperty); } set { SetValue(SelectedOperationProperty, value); } }

        /// <summary>The operations offered, with their labels.</summary>
        public List<DataGridTextFilterEntry> Operations
        {
            get
            {
                // A new list with labels from the resources is built on every read.
                return new List<DataGridTextFilterEntry>
                {
                    new DataGridTextFilterEntry { Operation = DataGridFilterOperation.Contains, Label = FennoRa_DataGrid.TextFilter_Contains },
                    new DataGridTextFilterEntry { Operation = DataGridFilterOperation.StartsWith, Label = FennoRa_DataGrid.TextFilter_StartsWith },
                    new DataGridTextFilterEntry { Operation = DataGridFilterOperation.EndsWith, Label = FennoRa_DataGrid.TextFilter_EndsWith },
                    new DataGridTextFilterEntry { Operation = DataGridFilterOperation.Equals, Label = FennoRa_DataGrid.TextFilter_Equals },
                    new DataGridTextFilterEntry { Operation = DataGridFilterOperation.NotEquals, Label = FennoRa_DataGrid.TextFilter_NotEquals },
                };
            }
        }

        protected override DataGridFilterState GetFilter()
        {
            // Empty or null text gives no filter, whatever operation is selected.
            if (string.IsNullOrEmpty(FilterText))
                return null;
            // Undefined is treated as Contains: Undefined with the text "ab" builds Contains "ab".
            var operation = SelectedOperation == DataGridFilterOperation.Undefined ? DataGridFilterOperation.Contains : SelectedOperation;
            return new DataGridFilterState { FilterInfo = new List<DataGridFilterInfo> { new DataGridFilterInfo { FilterType = DataGridFilterType.Text, FilterOperation = operation, Value = FilterText } } };
        }

        protected override void SetFilter(DataGridFilterState filterState)
        {
            // A null state, or one without a Text condition, resets the editor to an empty text
            // and Contains.
            var info = FirstOf(filterState, DataGridFilterType.Text);
            // The condition's value is shown as text, so a stored number 5 shows as "5".
            FilterText = info != null ? Convert.ToString(info.Value) : string.Empty;
            SelectedOperation = info != null ? info.FilterOperation : DataGridFilterOperation.Contains;
        }
    }

    /// <summary>Filters numbers: a comparison and a number.</summary>
    public class DataGridNumericFilter : DataGridFilterUnity
    {
        /// <summary>
        /// Null means no number has been entered yet; each change rebuilds the state.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double?), typeof(DataGridNumericFilter), new PropertyMetadata(null, OnEdited));
        public static readonly DependencyProperty SelectedOperationProperty = DependencyProperty.Register("SelectedOperation", typeof(DataGridFilterOperation), typeof(DataGridNumericFilter), new PropertyMetadata(DataGridFilterOperation.Equals, OnEdited));
        /// <summary>
        /// Has no callback: changing the format does not change the state.
        /// </summary>
        public static readonly DependencyProperty FormatProperty = DependencyProperty.Register("Format", typeof(string), typeof(DataGridNumericFilter), new PropertyMetadata(string.Empty));

        public DataGridNumericFilter()
        {
            DefaultStyleKey = typeof(DataGridNumericFilter);
        }

        public double? Value { get { return (double?)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        public DataGridFilterOperation SelectedOperation { get { return (DataGridFilterOperation)GetValue(SelectedOperationProperty); } set { SetValue(SelectedOperationProperty, value); } }
        public string Format { get { return (string)GetValue(FormatProperty); } set { SetValue(FormatProperty, value); } }

        public List<NumericComparator> Operations
        {
            get { return Comparators(); }
        }

        /// <summary>
        /// The comparisons are shared with the date editor; a new list is built on each call.
        /// </summary>
        internal static List<NumericComparator> Comparators()
        {
            return new List<NumericComparator>
            {
                new NumericComparator(DataGridFilterOperation.Equals, FennoRa_DataGrid.NumericFilter_Equals),
                new NumericComparator(DataGridFilterOperation.More, FennoRa_DataGrid.NumericFilter_Greater),
                new NumericComparator(DataGridFilterOperation.MoreOrEquals, FennoRa_DataGrid.NumericFilter_GraterOrEquals),
                new NumericComparator(DataGridFilterOperation.Less, FennoRa_DataGrid.NumericFilter_Less),
                new NumericComparator(DataGridFilterOperation.LessOrEquals, FennoRa_DataGrid.NumericFilter_LessOrEquals),
                new NumericComparator(DataGridFilterOperation.NotEquals, FennoRa_DataGrid.NumericFilter_NotEquals),
            };
        }

        protected override DataGridFilterState GetFilter()
        {
            // Only null means no filter; 0 is a real value, so 0 with More builds "greater than
            // 0".
            if (Value == null)
                return null;
            // The selected operation is stored unchanged; unlike the text editor, Undefined is not
            // replaced here.
            return new DataGridFilterState { FilterInfo = new List<DataGridFilterInfo> { new DataGridFilterInfo { FilterType = DataGridFilterType.Number, FilterOperation = SelectedOperation, Value = Value.Value } } };
        }

        protected override void SetFilter(DataGridFilterState filterState)
        {
            var info = FirstOf(filterState, DataGridFilterType.Number);
            Value = info != null && info.Value != null ? Convert.ToDouble(info.Value) : (double?)null;
            SelectedOperation = info != null ? info.FilterOperation : DataGridFilterOperation.Equals;
        }
    }

    /// <summary>Filters dates and times: a comparison and a date.</summary>
    public class DataGridDateTimeFilter : DataGridFilterUnity
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(DateTime?), typeof(DataGridDateTimeFilter), new PropertyMetadata(null, OnEdited));
        public static readonly DependencyProperty SelectedOperationProperty = DependencyProperty.Register("SelectedOperation", typeof(DataGridFilterOperation), typeof(DataGridDateTimeFilter), new PropertyMetadata(DataGridFilterOperation.Equals, OnEdited));

        public DataGridDateTimeFilter()
        {
            DefaultStyleKey = typeof(DataGridDateTimeFilter);
        }

        public DateTime? Value { get { return (DateTime?)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        public DataGridFilterOperation SelectedOperation { get { return (DataGridFilterOperation)GetValue(SelectedOperationProperty); } set { SetValue(SelectedOperationProperty, value); } }

        public List<NumericComparator> Operations
        {
            get { return DataGridNumericFilter.Comparators(); }
        }

        /// <summary>
        /// Applied only when a state is built, not when one is shown; the base returns the date and
        /// time unchanged.
        /// </summary>
        protected virtual DateTime ToFilterValue(DateTime value)
        {
            return value;
        }

        protected override DataGridFilterState GetFilter()
        {
            if (Value == null)
                return null;
            // A null date gives no filter; otherwise the stored value is whatever ToFilterValue
            // returns.
            return new DataGridFilterState { FilterInfo = new List<DataGridFilterInfo> { new DataGridFilterInfo { FilterType = DataGridFilterType.DateTime, FilterOperation = SelectedOperation, Value = ToFilterValue(Value.Value) } } };
        }

        protected override void SetFilter(DataGridFilterState filterState)
        {
            var info = FirstOf(filterState, DataGridFilterType.DateTime);
            // Convert.ToDateTime also reads a stored string as a date.
            Value = info != null && info.Value != null ? Convert.ToDateTime(info.Value) : (DateTime?)null;
            SelectedOperation = info != null ? info.FilterOperation : DataGridFilterOperation.Equals;
        }
    }

    /// <summary>The date filter of a column that edits dates only: the time of the date is left out.</summary>
    public class DataGridDateFilter : DataGridDateTimeFilter
    {
        public DataGridDateFilter()
        {
            DefaultStyleKey = typeof(DataGridDateFilter);
        }

        protected override DateTime ToFilterValue(DateTime value)
        {
            // Keeps the day and drops the time, so 15:30 on some day is stored as 00:00 of that
            // day.
            return value.Date;
        }
    }

    /// <summary>Filters true/false values: the check box's state (null too, when three-state).</summary>
    public class DataGridCheckBoxFilter : DataGridFilterUnity
    {
        /// <summary>
        /// Defaults to false, not null, so a new editor starts out filtering for unchecked values.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool?), typeof(DataGridCheckBoxFilter), new PropertyMetadata(false, OnEdited));
        /// <summary>
        /// Has no callback: switching three-state mode does not rebuild the state.
        /// </summary>
        public static readonly DependencyProperty IsThreeStateProperty = DependencyProperty.Register("IsThreeState", typeof(bool), typeof(DataGridCheckBoxFilter), new PropertyMetadata(false));

        public DataGridCheckBoxFilter()
        {
            DefaultStyleKey = typeof(DataGridCheckBoxFilter);
        }

        public bool? IsChecked { get { return (bool?)GetValue(IsCheckedProperty); } set { SetValue(IsCheckedProperty, value); } }
        public bool IsThreeState { get { return (bool)GetValue(IsThreeStateProperty); } set { SetValue(IsThreeStateProperty, value); } }

        protected override DataGridFilterState GetFilter()
        {
            // Unlike the other editors, this one never returns null: false builds Equals false,
            // true builds Equals true, and null builds the Null operation with a null value.
            var info = new DataGridFilterInfo { FilterType = DataGridFilterType.Attributes, FilterOperation = IsChecked == null ? DataGridFilterOperation.Null : DataGridFilterOperation.Equals, Value = IsChecked };
            return new DataGridFilterState { FilterInfo = new List<DataGridFilterInfo> { info } };
        }

        protected override void SetFilter(DataGridFilterState filterState)
        {
            var info = FirstOf(filterState, DataGridFilterType.Attributes);
            // The stored value must be a bool or null for this cast to work; a null state, or one
            // without an Attributes condition, shows as unchecked.
            IsChecked = info != null ? (bool?)info.Value : false;
        }
    }

    /// <summary>
    /// Filters by a list of values: each value of ItemsSource (its ValueMemberPath member, shown by
    /// its DisplayMemberPath member) with a check box; the rows whose value is checked pass.
    /// </summary>
    [TemplatePart(Name = "Values", Type = typeof(ItemsControl))]
    public class DataGridMultiValueFilter : DataGridFilterUnity
    {
        /// <summary>
        /// A change to any of the three item properties rebuilds all the entries.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(DataGridMultiValueFilter), new PropertyMetadata(null, OnItemsChanged));
        public static readonly DependencyProperty DisplayMemberPathProperty = DependencyProperty.Register("DisplayMemberPath", typeof(string), typeof(DataGridMultiValueFilter), new PropertyMetadata(null, OnItemsChanged));
        public static readonly DependencyProperty ValueMemberPathProperty = DependencyProperty.Register("ValueMemberPath", typeof(string), typeof(DataGridMultiValueFilter), new PropertyMetadata(null, OnItemsChanged));
        /// <summary>
        /// Has no callback; it is set only by LoadEntries, and checking an entry goes through
        /// Entry.IsChecked.
        /// </summary>
        public static readonly DependencyProperty EntriesProperty = DependencyProperty.Register("Entries", typeof(List<Entry>), typeof(DataGridMultiValueFilter), new PropertyMetadata(null));

        private ItemsControl _values;
        /// <summary>
        /// Kept so a setting made before the template is applied still reaches the Values part.
        /// </summary>
        private bool _isVirtualizing;

        public DataGridMultiValueFilter()
        {
            DefaultStyleKey = typeof(DataGridMultiValueFilter);
        }

        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public string DisplayMemberPath { get { return (string)GetValue(DisplayMemberPathProperty); } set { SetValue(DisplayMemberPathProperty, value); } }
        public string ValueMemberPath { get { return (string)GetValue(ValueMemberPathProperty); } set { SetValue(ValueMemberPathProperty, value); } }

        /// <summary>The values with their texts and check boxes.</summary>
        public List<Entry> Entries { get { return (List<Entry>)GetValue(EntriesProperty); } private set { SetValue(EntriesProperty, value); } }

        /// <summary>Whether the list of values makes only the elements of the values in view.</summary>
        public void SetIsVirtualizing(bool isVirtualizing)
        {
            // May run before the template is applied; OnApplyTemplate calls it again once the part
            // exists.
            _isVirtualizing = isVirtualizing;
            if (_values != null)
                VirtualizingStackPanel.SetIsVirtualizing(_values, isVirtualizing);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The Values part is optional; without it, virtualization is only stored.
            _values = GetTemplateChild("Values") as ItemsControl;
            SetIsVirtualizing(_isVirtualizing);
        }

        private static void OnItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DataGridMultiValueFilter)d).LoadEntries();
        }

        /// <summary>Makes the entries of the items, checking those of the values in the current state.</summary>
        private void LoadEntries()
        {
            // The checks come from the current state, so a state set before the items arrive, or
            // the user's own checks (UpdateFilter keeps Filter current), carry over to the new
            // entries.
            var checkedValues = CheckedValues(Filter);
            var entries = new List<Entry>();
            if (ItemsSource != null)
            {
                foreach (var item in ItemsSource)
                {
                    // The value is read by ValueMemberPath and the text by DisplayMemberPath, for
                    // each item.
                    var value = C1DataGridFilterHelper.GetPropertyValue<object>(item, ValueMemberPath);
                    var text = Convert.ToString(C1DataGridFilterHelper.GetPropertyValue<object>(item, DisplayMemberPath));
                    var entry = new Entry(this) { Text = text, Value = value };
                    // Contains compares with Equals, so a boxed int 5 matches a stored int 5 but
                    // not a stored long 5. SetChecked is used so that building the list does not
                    // call UpdateFilter.
                    entry.SetChecked(checkedValues != null && checkedValues.Contains(value));
                    entries.Add(entry);
                }
            }
            // The whole list is replaced; rebuilding it does not change Filter.
            Entries = entries;
        }

        private static List<object> CheckedValues(DataGridFilterState state)
        {
            // Null when there is no Values condition or its value is not a sequence.
            var info = FirstOf(state, DataGridFilterType.Values);
            var list = info != null ? info.Value as IEnumerable : null;
            return list != null ? list.Cast<object>().ToList() : null;
        }

        protected override DataGridFilterState GetFilter()
        {
            // Entries stays null until an item property has changed.
            var entries = Entries ?? new List<Entry>();
            var values = entries.Where(e => e.IsChecked).Select(e => e.Value).ToList();
            // No checked value gives no filter (null), not a filter with an empty list.
            if (values.Count == 0)
                return null;
            // The values appear in the order of the entries.
            return new DataGridFilterState { FilterInfo = new List<DataGridFilterInfo> { new DataGridFilterInfo { FilterType = DataGridFilterType.Values, FilterOperation = DataGridFilterOperation.ContainsDistinct, Value = values } } };
        }

        protected override void SetFilter(DataGridFilterState filterState)
        {
            var values = CheckedValues(filterState);
            // Only the checks of existing entries change. A value in the state that has no entry
            // is not shown, but it stays in Filter, because the setter stores the given state as
            // it is.
            foreach (var entry in Entries ?? new List<Entry>())
                entry.SetChecked(values != null && values.Contains(entry.Value));
        }

        /// <summary>A value of the list, its text and whether it is checked.</summary>
        public class Entry : INotifyPropertyChanged
        {
            /// <summary>
            /// The editor whose state is rebuilt when the user checks this entry.
            /// </summary>
            private readonly DataGridMultiValueFilter _owner;
            private bool _isChecked;

            internal Entry(DataGridMultiValueFilter owner)
            {
                _owner = owner;
            }

            public string Text { get; set; }

            public object Value { get; set; }

            /// <summary>
            /// The setter rebuilds the owner's state even when the value does not change.
            /// </summary>
            public bool IsChecked
            {
                get { return _isChecked; }
                set
                {
                    SetChecked(value);
                    _owner.UpdateFilter();
                }
            }

            /// <summary>
            /// Changes the check without rebuilding the owner's state; LoadEntries relies on this,
            /// since it runs outside the _setting guard while the new list is not yet in Entries.
            /// </summary>
            internal void SetChecked(bool value)
            {
                // Setting the same value raises no PropertyChanged.
                if (_isChecked == value)
                    return;
                _isChecked = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("IsChecked"));
            }

            public event PropertyChangedEventHandler PropertyChanged;
        }
    }

    /// <summary>The values filter of a combo box column: the entries of the column's list.</summary>
    public class DataGridComboBoxFilter : DataGridMultiValueFilter
    {
        /// <summary>
        /// Differs from its base only in the key of its default template.
        /// </summary>
        public DataGridComboBoxFilter()
        {
            DefaultStyleKey = typeof(DataGridComboBoxFilter);
        }
    }
}
