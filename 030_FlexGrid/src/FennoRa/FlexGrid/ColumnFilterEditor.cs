/*
 * Provides a templated popup control that edits a column's filter, either as a checklist of
 * distinct column values or as two operator and parameter conditions joined by And or Or. Setting
 * Filter and applying the template both call InitializeUI, which copies filter state into the UI
 * only once both have happened, so they can occur in either order. Distinct values come from the
 * bound source by reflection or binding evaluation, or else from grid cells, and are then sorted,
 * formatted and merged into check boxes marked from the current value filter. Apply writes the UI
 * back into both sub-filters and then clears the one whose pane is hidden, while Clear resets the
 * whole filter. Apply, Clear, Cancel and Escape all end by raising CloseEditor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using FennoRa.FlexGrid.Resources;

namespace FennoRa.FlexGrid
{
    /// <summary>
    /// Represents the popup that allows users to edit the filters applied to a column.
    /// </summary>
    public partial class ColumnFilterEditor : Control
    {
        #region Object Model

        /// <summary>
        /// Distinct raw values found in the column, with null stored under the NullValue.Value
        /// marker; the bool is only ever set to true. Rebuilt on each value-list refresh and read
        /// by UpdateFilterFromUI to map checked display text back to raw values.
        /// </summary>
        private Dictionary<object, bool> _allValues = new Dictionary<object, bool>();

        /// <summary>
        /// Gets or sets the <see cref="ColumnFilter"/> being edited.
        /// </summary>
        public ColumnFilter Filter
        {
            get { return _filter; }
            set
            {
                _filter = value;
                InitializeUI();
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the editor should show the filter values or conditions.
        /// </summary>
        public bool ValueFilterVisible
        {
            // The shown pane is tracked through MaxHeight rather than Visibility: the value pane
            // counts as shown whenever its MaxHeight is above zero.
            get { return _edtValue.MaxHeight > 0; }
            set
            {
                // Showing one pane shrinks the other to zero height and captions the toggle button
                // with the pane it will switch to; for example, showing values labels the button
                // with the conditions text.
                if (value)
                {
                    _edtCondition.MaxHeight = 0;
                    _edtValue.MaxHeight = double.PositiveInfinity;
                    _edtValue.Visibility = Visibility.Visible;
                    _btnToggleFilter.Content = Strings.Conditions;
                }
                else
                {
                    _edtValue.MaxHeight = 0;
                    _edtCondition.MaxHeight = double.PositiveInfinity;
                    _edtCondition.Visibility = Visibility.Visible;
                    _btnToggleFilter.Content = Strings.Values;
                }
            }
        }
        /// <summary>
        /// Occurs when the editor is closed. This can happen as a result of clicking
        /// the Apply, Clear, or Cancel buttons, or as a result of pressing Escape. 
        /// </summary>
        public event EventHandler<CancelEventArgs> CloseEditor;
        /// <summary>
        /// Raises the <see cref="CloseEditor"/> event.
        /// </summary>
        /// <param name="applyEdits">Whether the <see cref="Filter"/> property should be updated with the UI values.</param>
        protected virtual void OnCloseEditor(bool applyEdits)
        {
            // Cancel is the inverse of applyEdits, so handlers see Cancel true after Cancel or
            // Escape and false after Apply or Clear.
            if (CloseEditor != null)
            {
                CloseEditor(this, new CancelEventArgs(!applyEdits));
            }
        }
        #endregion

        #region Construction and Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnFilterEditor"/> class.
        /// </summary>
        public ColumnFilterEditor()
        {
            // The default style, and with it the template whose named parts OnApplyTemplate looks
            // up, is found by this control's own type.
            DefaultStyleKey = typeof(ColumnFilterEditor);
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call  <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Parts are found by name, and the as-casts give null for a missing or differently
            // typed part; later code uses these fields without null checks.
            _edtValue = GetTemplateChild("_edtValue") as Grid;
            _chkSelectAll = GetTemplateChild("_chkSelectAll") as CheckBox;
            _lbValues = GetTemplateChild("_lbValues") as ListBox;
            _edtCondition = GetTemplateChild("_edtCondition") as Grid;
            _cmbCond1 = GetTemplateChild("_cmbCond1") as ComboBox;
            _txtCond1 = GetTemplateChild("_txtCond1") as TextBox;
            _cmbCond2 = GetTemplateChild("_cmbCond2") as ComboBox;
            _txtCond2 = GetTemplateChild("_txtCond2") as TextBox;
            _btnAnd = GetTemplateChild("_btnAnd") as RadioButton;
            _btnToggleFilter = GetTemplateChild("_btnToggleFilter") as ContentControl;

            ConnectButton("_btnToggleFilter", _btnToggleFilter_Click);
            ConnectButton("_btnApply", _btnApply_Click);
            ConnectButton("_btnClear", _btnClear_Click);
            ConnectButton("_btnCancel", _btnCancel_Click);

            // The captions are built once and shared by every editor. Their order must match the
            // ConditionOperator values, because combo indices are cast straight to and from
            // ConditionOperator, with index 0 being None.
            if (_operators == null)
            {
                _operators = new string[]
                {
                    Strings.OpNone,
                    Strings.OpEquals,
                    Strings.OpDoesNotEqual,
                    Strings.OpIsGreaterThan,
                    Strings.OpIsLessThan,
                    Strings.OpIsGreaterThanOrEqualTo,
                    Strings.OpIsLessThanOrEqualTo,
                    Strings.OpContains,
                    Strings.OpDoesNotContain,
                    Strings.OpBeginsWith,
                    Strings.OpEndsWith
                };
            }
            _cmbCond1.ItemsSource = _operators;
            _cmbCond2.ItemsSource = _operators;
            // Both conditions start on the first entry, the none operator.
            _cmbCond1.SelectedIndex = 0;
            _cmbCond2.SelectedIndex = 0;

            // These handlers are attached after the initial selection above, so that selection
            // does not run the condition handlers or move focus.
            _chkSelectAll.Click += _chkSelectAll_Click;
            _lbValues.KeyDown += _lbValues_KeyDown;
            _lbValues.TextInput += _lbValues_TextInput;
            _cmbCond1.SelectionChanged += _cmbCond1_SelectionChanged;
            _cmbCond2.SelectionChanged += _cmbCond2_SelectionChanged;

            // If Filter was set before the template arrived, its state is copied into the UI now.
            _templateApplied = true;
            if (_filter != null)
            {
                InitializeUI();
            }
        }

        /// <summary>
        /// Invoked whenever an unhandled <see cref="E:System.Windows.UIElement.KeyDown" /> event reaches this <see cref="T:System.Windows.FrameworkElement" /> in its route.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Escape and Enter act as Cancel and Apply. The handlers are called with null sender
            // and arguments, which they never read. Other keys are left unhandled.
            switch (e.Key)
            {
                case Key.Escape:
                    _btnCancel_Click(null, null);
                    e.Handled = true;
                    break;
                case Key.Enter:
                    _btnApply_Click(null, null);
                    e.Handled = true;
                    break;
            }
        }
        // initialize UI when we have a filter and the template's been applied
        private ColumnFilter _filter;
        /// <summary>
        /// Culture used to format values and convert condition text, created on first use by
        /// GetCultureInfo.
        /// </summary>
        private CultureInfo _ci;
        /// <summary>
        /// Operator captions shared by every instance; their index order doubles as the
        /// ConditionOperator value.
        /// </summary>
        private static string[] _operators;
        /// <summary>
        /// Set once the named template parts have been looked up; InitializeUI waits for it.
        /// </summary>
        private bool _templateApplied;
        private Grid _edtValue;
        private CheckBox _chkSelectAll;
        private ListBox _lbValues;
        private Grid _edtCondition;
        private ComboBox _cmbCond1;
        private TextBox _txtCond1;
        private ComboBox _cmbCond2;
        private TextBox _txtCond2;
        private RadioButton _btnAnd;
        private ContentControl _btnToggleFilter;
        // this gets called by the user, too
        /// <summary>
        /// Updates the editor's user interface to match the values currently in the <see cref="Filter"/> property.
        /// </summary>
        protected virtual void InitializeUI()
        {
            // Both a filter and the template parts are required before the UI can be filled.
            if (_filter != null && _templateApplied)
            {
                UpdateUIFromFilter();
            }
        }
        /// <summary>
        /// Updates the value list with the values in the data source.
        /// </summary>
        protected void UpdateValueList()
        {
            // Rebuilds only the check box list from the current value filter, leaving the
            // condition controls as they are; Filter must be set.
            UpdateUIFromFilter(this.Filter.ValueFilter);
        }
        /// <summary>
        /// Adds a check box in the list of filter values.
        /// </summary>
        protected virtual void AddValueCheckBox(object content, bool isChecked)
        {
            // Tag keeps the item exactly as passed in (formatted text, raw value or the null
            // marker) so that UpdateFilterFromUI can match it, while Content may be replaced by a
            // null caption.
            var cb = new CheckBox();
            cb.Tag = content;
            cb.Content = content;
            if (NullValue.IsNull(content))
            {
                // The null caption is the owner's NullValueString when one is set and non-empty,
                // and otherwise the literal (null).
                var nullString = _filter.Owner != null && !string.IsNullOrEmpty(_filter.Owner.NullValueString) ? 
                    _filter.Owner.NullValueString : 
                    @"(null)";
                cb.Content = nullString;
            }
            cb.IsChecked = isChecked;
            cb.VerticalAlignment = VerticalAlignment.Center;
            // Every click on a value box refreshes the three-state select-all box.
            cb.Click += cb_Click;
            _lbValues.Items.Add(cb);
        }
        void _btnApply_Click(object sender, RoutedEventArgs e)
        {
            // Both sub-filters are written from the UI, and then the one behind the hidden pane is
            // cleared, so only the pane shown at Apply time stays in effect. For example, applying
            // while conditions are shown discards any value selections.
            UpdateFilterFromUI();
            if (this.ValueFilterVisible)
            {
                this.Filter.ConditionFilter.Clear();
            }
            else
            {
                this.Filter.ValueFilter.Clear();
            }
            OnCloseEditor(true);
        }
        void _btnClear_Click(object sender, RoutedEventArgs e)
        {
            // Clears both the value and condition parts and still closes with applyEdits true, so
            // listeners see an accepted change.
            Filter.Clear();
            OnCloseEditor(true);
        }
        void _btnCancel_Click(object sender, RoutedEventArgs e)
        {
            OnCloseEditor(false);
        }
        void _btnToggleFilter_Click(object sender, RoutedEventArgs e)
        {
            ValueFilterVisible = !ValueFilterVisible;
        }
        void _chkSelectAll_Click(object sender, RoutedEventArgs e)
        {
            // An indeterminate state leaves the items unchanged. Setting IsChecked in code raises
            // no Click, so cb_Click does not run for each item.
            if (_chkSelectAll.IsChecked != null)
            {
                bool check = _chkSelectAll.IsChecked.Value;
                foreach (CheckBox cb in _lbValues.Items)
                {
                    cb.IsChecked = check;
                }
            }
        }
        void cb_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The select-all state is recomputed, and then the list takes focus and selects the
            // clicked box, so that Space, Enter and typed letters act on it next.
            UpdateSelectAll();
            var cb = sender as CheckBox;
            var lbValues = cb.Parent as ListBox;
            lbValues.Focus();
            lbValues.SelectedItem = cb;
        }
        void _lbValues_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter or Space flips the selected box. The event is marked handled only when a check
            // box is selected.
            if (e.Key == Key.Enter || e.Key == Key.Space)
            {
                var cb = _lbValues.SelectedItem as CheckBox;
                if (cb != null)
                {
                    cb.IsChecked = !cb.IsChecked.Value;
                    e.Handled = true;
                }
            }
        }
        void _lbValues_TextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            var lbValues = sender as ListBox;
            // Type-ahead search starts at the current selection, or at 0, and wraps modulo the
            // item count. For example, with 5 items and item 3 selected, indices 3, 4, 0, 1 and 2
            // are tried. The first caption that starts with the typed text, ignoring case, is
            // selected. Boxes whose Content is not a string, such as unformatted numbers, never
            // match.
            var idxStart = lbValues.SelectedIndex > -1 ? lbValues.SelectedIndex : 0;
            for (int i = 0; i < lbValues.Items.Count; i++)
            {
                var idx = (idxStart + i) % lbValues.Items.Count;
                var cb = lbValues.Items[idx] as CheckBox;
                var text = cb.Content as string;
                if (text != null && text.StartsWith(e.Text, StringComparison.OrdinalIgnoreCase))
                {
                    lbValues.SelectedIndex = idx;
                    break;
                }
            }
        }
        void _cmbCond1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The parameter box is enabled only for a real operator, which relies on index 0
            // matching ConditionOperator.None.
            _txtCond1.IsEnabled = _cmbCond1.SelectedIndex != (int)ConditionOperator.None;
            if (_txtCond1.IsEnabled)
            {
                _txtCond1.Focus();
            }
        }
        void _cmbCond2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _txtCond2.IsEnabled = _cmbCond2.SelectedIndex != (int)ConditionOperator.None;
            if (_txtCond2.IsEnabled)
            {
                _txtCond2.Focus();
            }
        }
        // make sure we have a culture info we can use
        CultureInfo GetCultureInfo()
        {
            if (_ci == null)
            {
                // The culture comes from the element's Language tag and is cached, so later
                // changes to Language are not picked up.
                _ci = new CultureInfo(Language.IetfLanguageTag);
            }
            return _ci;
        }
        void UpdateUIFromFilter()
        {
            if (Filter != null)
            {
                var column = Filter.Column;
                var grid = column.Grid;

                // Header brushes, font and border are copied from the grid onto the editor and
                // onto every check box and radio button beneath it, but only where no local value
                // exists.
                SetDefaultProperties(grid, this);
                foreach (var dobj in C1.Util.Util.GetChildrenOfType<DependencyObject>(this))
                {
                    if (dobj is CheckBox || dobj is RadioButton)
                        SetDefaultProperties(grid, dobj);
                }

                var filterType = Filter.FilterType;
                // Automatic resolves to values only for bool, bool? and enum columns, and to both
                // kinds otherwise. For example, an int column gets ValueAndCondition and a visible
                // toggle button.
                if (filterType == FilterType.Automatic)
                {
                    var type = Filter.DataType;
                    filterType = (type != null && (type == typeof(bool) || type == typeof(bool?) || type.IsEnum))
                        ? FilterType.Value
                        : FilterType.ValueAndCondition;
                }

                _btnToggleFilter.Visibility = filterType == FilterType.ValueAndCondition
                    ? Visibility.Visible
                    : Visibility.Collapsed;

                switch (filterType)
                {
                    case FilterType.Condition:
                        UpdateUIFromFilter(Filter.ConditionFilter);
                        ValueFilterVisible = false;
                        break;
                    case FilterType.Value:
                        UpdateUIFromFilter(Filter.ValueFilter);
                        ValueFilterVisible = true;
                        break;
                    case FilterType.ValueAndCondition:
                        UpdateUIFromFilter(Filter.ValueFilter);
                        UpdateUIFromFilter(Filter.ConditionFilter);
                        // When both kinds are offered, the conditions pane opens if the condition
                        // filter is active, and the value list opens otherwise.
                        ValueFilterVisible = !Filter.ConditionFilter.IsActive;
                        break;
                }
            }
        }
        void SetDefaultProperties(C1FlexGrid flex, DependencyObject obj)
        {
            // A null header foreground falls back to the grid's Foreground. The border uses
            // thickness 1, 1, 2, 2.
            SetDefaultProperty(obj, Control.ForegroundProperty, flex.ColumnHeaderForeground ?? flex.Foreground);
            SetDefaultProperty(obj, Control.FontFamilyProperty, flex.FontFamily);
            SetDefaultProperty(obj, Control.BackgroundProperty, flex.ColumnHeaderBackground);
            SetDefaultProperty(obj, Control.BorderBrushProperty, flex.HeaderGridLinesBrush);
            SetDefaultProperty(obj, Control.BorderThicknessProperty, new Thickness(1, 1, 2, 2));
        }
        void SetDefaultProperty(DependencyObject obj, DependencyProperty dp, object value)
        {
            // A value set locally on the editor overrides the grid's value. The target is written
            // only when it has no local value of its own, so explicit settings survive repeated
            // calls. Because the editor itself is processed first, its newly set values then flow
            // on to its children.
            var dpValue = ReadLocalValue(dp);
            if (dpValue != DependencyProperty.UnsetValue)
                value = dpValue;
            if (obj.ReadLocalValue(dp) == DependencyProperty.UnsetValue)
                obj.SetValue(dp, value);
        }
        void UpdateUIFromFilter(ValueFilter f)
        {
            // Values are gathered and check states computed right away, while rebuilding the list
            // items is queued on the dispatcher to run later.
            _allValues = GetPossibleValues();
            var cbValues = GetCheckValues(f);
            Dispatcher.BeginInvoke(() =>
            {
                _lbValues.Items.Clear();
                foreach (var item in cbValues)
                {
                    AddValueCheckBox(item.Key, item.Value);
                }
                if (_lbValues.Items.Count > 0)
                {
                    // Layout is brought up to date first so that ScrollIntoView can bring the
                    // first item into view.
                    _lbValues.UpdateLayout();
                    _lbValues.ScrollIntoView(_lbValues.Items[0]);
                }
                UpdateSelectAll();
            });
        }
        void UpdateUIFromFilter(ConditionFilter f)
        {
            // The operator index is taken from the enum value. string.Format turns a null
            // parameter into empty text.
            _cmbCond1.SelectedIndex = (int)f.Condition1.Operator;
            _txtCond1.Text = string.Format("{0}", f.Condition1.Parameter);
            _cmbCond2.SelectedIndex = (int)f.Condition2.Operator;
            _txtCond2.Text = string.Format("{0}", f.Condition2.Parameter);

            // The And button and its alternative must be the first two children of the same panel:
            // index 0 selects And and index 1 selects the other, and checking one radio button in
            // a group unchecks the rest.
            var panel = _btnAnd.Parent as Panel;
            var index = f.AndConditions ? 0 : 1;
            var rb = panel.Children[index] as RadioButton;
            rb.IsChecked = true;
        }
        void UpdateFilterFromUI()
        {
            if (Filter != null)
            {
                UpdateFilterFromUI(Filter.ValueFilter);
                UpdateFilterFromUI(Filter.ConditionFilter);
            }
        }
        void UpdateFilterFromUI(ValueFilter f)
        {
            // Collects every raw value whose display form equals the Tag of a checked box. With a
            // format, several raw values can map to one box; for example, 1.001 and 1.004 under F2
            // both give 1.00, and both are selected. Without a format, the display form is the raw
            // value itself. The ContainsKey test skips values that were already matched.
            var list = new Dictionary<object, bool>();
            var fmt = GetColumnFormat(Filter.Column);
            foreach (CheckBox cb in _lbValues.Items)
            {
                if (cb.IsChecked.Value)
                {
                    var tag = cb.Tag;
                    foreach (var value in _allValues.Keys)
                    {
                        if (!list.ContainsKey(value))
                        {
                            var display = GetDisplayValue(value, fmt);
                            if (object.Equals(display, tag))
                            {
                                list[value] = true;
                            }
                        }
                    }
                }
            }
            // When nothing or everything is checked, Values is set to null rather than a list; for
            // example, 3 of 3 checked gives null.
            if (list.Count == 0 || list.Count == _allValues.Count)
            {
                f.Values = null;
            }
            else
            {
                f.Values = list.Keys;
            }
        }
        void UpdateFilterFromUI(ConditionFilter f)
        {
            // The combo index is cast to an operator. The parameter is converted to the filter's
            // data type only when an operator is chosen, and is null otherwise.
            f.Condition1.Operator = (ConditionOperator)_cmbCond1.SelectedIndex;
            f.Condition1.Parameter = f.Condition1.Operator != ConditionOperator.None
                ? ConvertType(_txtCond1.Text, f.DataType)
                : null;
            f.Condition2.Operator = (ConditionOperator)_cmbCond2.SelectedIndex;
            f.Condition2.Parameter = f.Condition2.Operator != ConditionOperator.None
                ? ConvertType(_txtCond2.Text, f.DataType)
                : null;
            // The And button's checked state alone decides how the two conditions combine.
            f.AndConditions = _btnAnd.IsChecked.Value;
        }
        void UpdateSelectAll()
        {
            // All boxes checked gives true, none gives false, and a mix gives indeterminate. An
            // empty list has 0 checked out of 0, so it shows as checked.
            var total = _lbValues.Items.Count;
            var checkedItems = 0;
            foreach (CheckBox cb in _lbValues.Items)
            {
                if (cb.IsChecked.Value)
                {
                    checkedItems++;
                }
            }
            if (checkedItems == total)
            {
                _chkSelectAll.IsChecked = true;
            }
            else if (checkedItems == 0)
            {
                _chkSelectAll.IsChecked = false;
            }
            else
            {
                _chkSelectAll.IsChecked = null; // indeterminate
            }
        }

        Dictionary<object, bool> GetCheckValues(ValueFilter f)
        {
            var column = Filter.Column;

            // sort Column.DataSource items and apply format
            var dataType = column.DataType;
            // Only non-null values are copied here; the null marker is added later so that it
            // always sits first.
            List<object> sortedItems = new List<object>();
            foreach (object item in _allValues.Keys)
                if (!NullValue.IsNull(item))
                    sortedItems.Add(item);
            // Bool columns keep their gathered order. Other types are sorted with the default
            // comparer, and if that throws, for example on mixed or non-comparable types, whatever
            // order the list has is kept.
            if (dataType != typeof(bool) && dataType != typeof(bool?))
            {
                try { sortedItems.Sort(); }
                catch { /* ignore sorting failures */ }
            }
            // Formatted text replaces each raw value, and equal neighbours are then merged,
            // stepping i back after each removal. For example, 1.001, 1.004 and 2 under F2 give
            // 1.00, 1.00 and 2.00, which collapse to 1.00 and 2.00.
            string fmt = GetColumnFormat(column);
            if (!string.IsNullOrEmpty(fmt))
            {
                for (int i = 0; i < sortedItems.Count; i++)
                {
                    sortedItems[i] = GetDisplayValue(sortedItems[i], fmt);
                }
                for (int i = 0; i < sortedItems.Count - 1; i++)
                {
                    if (object.Equals(sortedItems[i], sortedItems[i + 1]))
                    {
                        sortedItems.RemoveAt(i);
                        i--;
                    }
                }
            }

            // add the NullString if null is possible
            if (_allValues.ContainsKey(NullValue.Value))
            {
                // The null entry goes first so that its caption heads the list.
                sortedItems.Insert(0, NullValue.Value); // at start of list
            }

            // build dictionary of checked values for check boxes
            var cbValues = new Dictionary<object, bool>();
            // A box stays checked unless the filter lists values and none of them, in display
            // form, equals the item. An empty value list leaves every box checked.
            foreach (var item in sortedItems)
            {
                // Some items, and the filter values alike, are compared by their ToString text
                // rather than as objects.
                var item2 = item.IsLightSwitchEntity() ? item.ToString() : item;
                bool check = true;
                foreach (var value in f.Values)
                {
                    check = false;
                    var value2 = GetDisplayValue(value, fmt);
                    if (value2.IsLightSwitchEntity()) value2 = value2.ToString();
                    if (object.Equals(value2, item2))
                    {
                        check = true;
                        break;
                    }
                }
                // Keys are the items as displayed (formatted text when a format exists), and they
                // become the check boxes' Tags.
                cbValues[item] = check;
            }
            return cbValues;
        }

        Dictionary<object, bool> GetPossibleValues()
        {
            // Reading the property directly is tried first. Any exception falls back to the
            // binding or cell path with usePropertyInfo false.
            try
            {
                // try to get possible values based on PropertyInfo - surely faster, preferred method
                return GetPossibleValues(true);
            }
            catch
            {
                // in case above fails, get possible values by enumerating the collection - slower
                return GetPossibleValues(false);
            }
        }

        Dictionary<object, bool> GetPossibleValues(bool usePropertyInfo)
        {
            // Dictionary keys collapse duplicate values. Nulls are stored under NullValue.Value
            // because a Dictionary cannot key on null.
            var values = new Dictionary<object, bool>();
            var column = Filter.Column;
            var type = column.DataType;
            var pi = column.PropertyInfo;
            var binding = column.Binding;
            var grid = column.Grid;
            var itemSource = grid.CollectionView != null;

            // The view's SourceCollection is preferred over the view, so values from items the
            // view currently hides are still offered.
            if (itemSource && (pi != null || binding != null))
            {
                // Binding or source property, get source values using reflection
                IEnumerable source;
                if(grid.CollectionView.SourceCollection != null)
                    source = grid.CollectionView.SourceCollection;
                else
                    source = grid.CollectionView;

                if (source != null)
                {
                    // The PropertyInfo path is used only when it is allowed and no binding
                    // converter exists. Otherwise the binding is evaluated per item, so any
                    // converter output is what gets collected. With reflection ruled out and no
                    // binding, nothing is collected.
                    if (pi != null && usePropertyInfo && (binding == null || binding.Converter == null))
                    {
                        foreach (var item in source)
                        {
                            var v = pi.GetValue(item, null);
                            if (NullValue.IsNull(v))
                            {
                                v = NullValue.Value;
                            }
                            values[v] = true;
                        }
                    }
                    else if (binding != null)
                    {
                        foreach (var item in source)
                        {
                            var v = BindingEvaluator.Evaluate(binding, item);
                            if (NullValue.IsNull(v))
                            {
                                v = NullValue.Value;
                            }
                            values[v] = true;
                        }
                    }
                }
            }
            else
            {
                // Data in a row, get values from cells
                foreach (Row row in grid.Rows)
                {
                    // Without a collection view every row is read. With one, which happens here
                    // when the column has neither a property nor a binding, only rows carrying a
                    // DataItem are read.
                    if (!itemSource || row.DataItem != null)
                    {
                        var v = row[column];
                        if (NullValue.IsNull(v))
                        {
                            v = NullValue.Value;
                        }
                        values[v] = true;
                    }
                }
            }

            return values;
        }
        static string GetColumnFormat(Column col)
        {
            // The column's Format is used, falling back to the binding's StringFormat; the result
            // may be null or empty.
            var fmt = col.Format;
            if (string.IsNullOrEmpty(fmt) && col.Binding != null)
            {
                fmt = col.Binding.StringFormat;
            }
            return fmt;
        }
        object GetDisplayValue(object value, string fmt)
        {
            // Null, the null marker, and any value when there is no format are returned unchanged.
            // Non-formattable values use plain ToString and ignore the format. Others are
            // formatted with the editor's culture; for example, a DateTime under d gives the
            // culture's short date.
            if (!string.IsNullOrEmpty(fmt) && value != null && value != NullValue.Value)
            {
                var fmtabl = value as IFormattable;
                return fmtabl == null ? value.ToString() : fmtabl.ToString(fmt, GetCultureInfo());
            }
            return value;
        }
        object ConvertType(string text, Type dataType)
        {
            try
            {
                // Nullable types are unwrapped so that, for example, 12 typed into an int? column
                // becomes the int 12. Any exception, including one from a null type, returns the
                // raw text as the parameter.
                if (Nullable.GetUnderlyingType(dataType) != null)
                {
                    dataType = Nullable.GetUnderlyingType(dataType);
                }
                return Convert.ChangeType(text, dataType, GetCultureInfo());
            }
            catch
            {
                return text;
            }
        }
        static T GetFirstChildOfType<T>(FrameworkElement e) where T : DependencyObject
        {
            // Returns the first match in depth-first order, or null when there is none.
            foreach (var child in GetChildrenOfType<T>(e))
            {
                return child;
            }
            return default(T);
        }
        static IEnumerable<T> GetChildrenOfType<T>(DependencyObject e) where T : DependencyObject
        {
            if (e != null)
            {
                // Depth-first pre-order: each matching child is yielded before its descendants,
                // and the recursion visits every child whatever its type.
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(e); i++)
                {
                    var child = VisualTreeHelper.GetChild(e, i);
                    if (child != null && child is T)
                    {
                        yield return child as T;
                    }
                    foreach (var subChild in GetChildrenOfType<T>(child))
                    {
                        yield return subChild;
                    }
                }
            }
        }
        #endregion
    }
}
