/*
 * A column filter control lets the user pick an operator, equals or not equals, and one value from
 * the owning combo box column's items, and reports the result through FilterChanged. The
 * constructor binds its brushes to the owning grid. OnApplyTemplate then finds the two template
 * combo boxes, fills them, applies any state passed earlier to Load, and marks the control loaded.
 * Before that point, Load only stores the state and Clear does nothing. Create builds a state from
 * the current selections, and its FilterInfo is null when either selection is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Data;
using FennoRa.DataGrid.Resources;

namespace FennoRa.DataGrid.Ria
{
    /// <summary>
    /// The template must supply combo boxes named Operator and Value, because LoadOperators,
    /// LoadValues and ApplyState set their properties directly once OnApplyTemplate has looked them
    /// up.
    /// </summary>
    [TemplatePart(Name = "Value", Type = typeof(FennoRa.C1ComboBox))]
    [TemplatePart(Name = "Operator", Type = typeof(FennoRa.C1ComboBox))]
    public class DataGridRiaComboBoxFilter : Control, IDataGridFilter
    {
        #region Fields

        /// <summary>
        /// Column whose ItemsSource, DisplayMemberPath and SelectedValuePath build the value list,
        /// and whose DataGrid supplies the brushes bound in the constructor.
        /// </summary>
        private DataGridComboBoxColumn _owner;
        private C1ComboBox _elementOperator;
        private C1ComboBox _elementValue;

        /// <summary>
        /// State last raised as NewValue, sent as OldValue on the next change; Clear sets it to
        /// null, and so does ApplyState when it is given no filter info.
        /// </summary>
        private DataGridFilterState _filter;
        /// <summary>
        /// State handed to Load, kept so OnApplyTemplate can apply it when Load ran before the
        /// template existed.
        /// </summary>
        private DataGridFilterState _filterState;
        /// <summary>
        /// Set only at the end of OnApplyTemplate; until then Load just stores its state and Clear
        /// returns without raising FilterChanged.
        /// </summary>
        private bool _isLoaded;
        public static readonly DependencyProperty MouseOverBrushProperty
            = DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(DataGridRiaComboBoxFilter), null);
        public static readonly DependencyProperty PressedBrushProperty
            = DependencyProperty.Register("PressedBrush", typeof(Brush), typeof(DataGridRiaComboBoxFilter), null);
        public static readonly DependencyProperty InputBackgroundProperty
            = DependencyProperty.Register("InputBackground", typeof(Brush), typeof(DataGridRiaComboBoxFilter), null);
        public static readonly DependencyProperty InputForegroundProperty
            = DependencyProperty.Register("InputForeground", typeof(Brush), typeof(DataGridRiaComboBoxFilter), null);
        public static readonly DependencyProperty SelectedBackgroundProperty
            = DependencyProperty.Register("SelectedBackground", typeof(Brush), typeof(DataGridRiaComboBoxFilter), null);
        public static readonly DependencyProperty FocusBrushProperty
            = DependencyProperty.Register("FocusBrush", typeof(Brush), typeof(DataGridRiaComboBoxFilter), null);
        /// <summary>
        /// NaN default width and positive-infinity maximum are forwarded to the value combo box by
        /// the bindings made in InitializeComboBox.
        /// </summary>
        public static readonly DependencyProperty DropDownWidthProperty
            = DependencyProperty.Register("DropDownWidth", typeof(double), typeof(DataGridRiaComboBoxFilter), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty MaxDropDownWidthProperty
            = DependencyProperty.Register("MaxDropDownWidth", typeof(double), typeof(DataGridRiaComboBoxFilter), new PropertyMetadata(double.PositiveInfinity));
        #endregion

        #region ctor.

        /// <summary>
        /// Owner must not be null, since its DataGrid is read for every binding; FocusBrush and
        /// SelectedBackground both follow the grid's SelectedBackground, and the input brushes
        /// follow the row brushes.
        /// </summary>
        public DataGridRiaComboBoxFilter(DataGridComboBoxColumn owner)
        {
            // Makes the framework look up the default template keyed by this type, which must
            // contain the two named parts.
            DefaultStyleKey = typeof(DataGridRiaComboBoxFilter);
            _owner = owner;

            //bind the style
            SetBinding(Control.BackgroundProperty, 
                new Binding().From(_owner.DataGrid, x => x.HeaderBackground, null));
            SetBinding(Control.ForegroundProperty, 
                new Binding().From(_owner.DataGrid, x => x.HeaderForeground, null));
            SetBinding(Control.BorderBrushProperty,
                new Binding().From(_owner.DataGrid, x => x.BorderBrush, null));
            SetBinding(DataGridRiaComboBoxFilter.MouseOverBrushProperty,
                new Binding().From(_owner.DataGrid, x => x.MouseOverBrush, null));
            SetBinding(DataGridRiaComboBoxFilter.PressedBrushProperty,
                new Binding().From(_owner.DataGrid, x => x.PressedBrush, null));
            SetBinding(DataGridRiaComboBoxFilter.SelectedBackgroundProperty,
                new Binding().From(_owner.DataGrid, x => x.SelectedBackground, null));
            SetBinding(DataGridRiaComboBoxFilter.FocusBrushProperty,
                new Binding().From(_owner.DataGrid, x => x.SelectedBackground, null));
            SetBinding(DataGridRiaComboBoxFilter.InputBackgroundProperty,
                new Binding().From(_owner.DataGrid, x => x.RowBackground, null));
            SetBinding(DataGridRiaComboBoxFilter.InputForegroundProperty,
                new Binding().From(_owner.DataGrid, x => x.RowForeground, null));
        }

        #endregion

        #region Overrides

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _elementOperator = GetTemplateChild("Operator") as C1ComboBox;
            _elementValue = GetTemplateChild("Value") as C1ComboBox;

            // Both lists must be filled before ApplyState, because its index lookups search the
            // combo boxes' ItemsSource lists.
            LoadOperators();
            LoadValues();

            ApplyState(_filterState);
            // Runs after the template is applied, since only then does the value combo box exist
            // to receive the width bindings.
            InitializeComboBox();
            _isLoaded = true;
        }

        private void InitializeComboBox()
        {
            if (_elementValue != null)
            {
                _elementValue.SetBinding(C1ComboBox.DropDownWidthProperty, 
                    new Binding().From(this, x => x.DropDownWidth, null));
                _elementValue.SetBinding(C1ComboBox.MaxDropDownWidthProperty,
                    new Binding().From(this, x => x.MaxDropDownWidth, null));
            }
        }
        #endregion

        #region IDataGridFilter Members

        public event EventHandler<PropertyChangedEventArgs<DataGridFilterState>> FilterChanged;

        /// <summary>
        /// Empties both selections, then raises FilterChanged with the previous state as OldValue
        /// and null as NewValue.
        /// </summary>
        public void Clear()
        {
            if (_isLoaded)
            {
                _elementOperator.SelectedItem = null;
                _elementValue.SelectedItem = null;
                DataGridFilterState prevFilter = _filter;
                _filter = null;
                DataGridFilterState currentFilter = _filter;

                if (FilterChanged != null)
                    FilterChanged(this, new PropertyChangedEventArgs<DataGridFilterState>()
                    {
                        OldValue = prevFilter,
                        NewValue = currentFilter
                    });
            }
        }

        /// <summary>
        /// Always raises a non-null NewValue; when the operator or value is unselected, that state
        /// carries null FilterInfo.
        /// </summary>
        public void Create()
        {
            DataGridFilterState prevFilter = _filter;
            DataGridFilterState currentFilter = new DataGridFilterState();
            currentFilter.FilterInfo = GetFilterInfo();
            _filter = currentFilter;

            if (FilterChanged != null)
                FilterChanged(this, new PropertyChangedEventArgs<DataGridFilterState>()
                {
                    OldValue = prevFilter,
                    NewValue = currentFilter
                });
        }

        /// <summary>
        /// Applies the state at once only when the template is loaded; the stored copy is reused by
        /// OnApplyTemplate otherwise.
        /// </summary>
        public void Load(DataGridFilterState filterState)
        {
            _filterState = filterState;
            if (_isLoaded)
                ApplyState(filterState);
        }

        #endregion

        #region Implementation

        private void LoadOperators()
        {
            // Equals is added first, so index 0, chosen by ApplyState when there is no state, is
            // the equals operator.
            List<ComboBoxFilterOperator> operators = new List<ComboBoxFilterOperator>(2);
            operators.Add(new ComboBoxFilterOperator { Comparison = DataGridFilterOperation.Equals, ComparisonSymbol = FennoRa_DataGrid.NumericFilter_Equals });
            operators.Add(new ComboBoxFilterOperator { Comparison = DataGridFilterOperation.NotEquals, ComparisonSymbol = FennoRa_DataGrid.NumericFilter_NotEquals });

            _elementOperator.DisplayMemberPath = "ComparisonSymbol";
            _elementOperator.ItemsSource = operators;
        }

        private void LoadValues()
        {
            var items = new List<ComboValueInfo>();
            if (_owner.ItemsSource != null)
                foreach (var item in _owner.ItemsSource)
                {
                    var v = new ComboValueInfo();
                    // Without a DisplayMemberPath the item's ToString is shown; with one, that
                    // property's string value is shown.
                    v.Text = string.IsNullOrEmpty(_owner.DisplayMemberPath) ? item.ToString() : item.GetPropertyValue<string>(_owner.DisplayMemberPath);
                    // Without a SelectedValuePath the whole item is the value; for example, with
                    // path "Id" an item whose Id is 5 gives Value 5.
                    v.Value = string.IsNullOrEmpty(_owner.SelectedValuePath) ? item : item.GetPropertyValue<object>(_owner.SelectedValuePath);
                    items.Add(v);
                }
            _elementValue.DisplayMemberPath = "Text";
            // SelectedValuePath "Value" makes the combo box's SelectedValue the
            // ComboValueInfo.Value that GetFilterInfo puts into the filter.
            _elementValue.SelectedValuePath = "Value";
            _elementValue.ItemsSource = items;
        }

        private void ApplyState(DataGridFilterState filterState)
        {
            // Only the first FilterInfo entry is read, so a non-null FilterInfo must hold at least
            // one entry.
            if (filterState != null && filterState.FilterInfo != null)
            {
                _elementOperator.SelectedIndex = FindOperatorIndex(filterState.FilterInfo[0].FilterOperation);
                _elementValue.SelectedIndex = FindValueIndex(filterState.FilterInfo[0].Value);
            }
            else
            {
                // No state means the first value and the equals operator are preselected, and
                // _filter is reset without raising FilterChanged.
                _elementValue.SelectedIndex = 0;
                _elementOperator.SelectedIndex = 0;
                _filter = null;
            }
        }

        private int FindOperatorIndex(object value)
        {
            var operators = _elementOperator.ItemsSource as List<ComboBoxFilterOperator>;
            // The stored operation is cast to DataGridFilterOperation, so the value must be that
            // enum type or the cast throws.
            var find = operators.FirstOrDefault(o => o.Comparison == (DataGridFilterOperation)value);
            if (find != null)
                return operators.IndexOf(find);
            return -1;
        }

        private int FindValueIndex(object value)
        {
            var values = _elementValue.ItemsSource as List<ComboValueInfo>;
            // object.Equals compares boxed values by value and handles nulls, so a stored boxed 3
            // matches an item whose Value is a boxed 3.
            var find = values.FirstOrDefault(v => object.Equals(v.Value, value));
            // When nothing matches, -1 is returned and handed to SelectedIndex as is.
            if (find != null)
                return values.IndexOf(find);
            return -1;
        }

        private List<DataGridFilterInfo> GetFilterInfo()
        {
            // Both selections are required; a missing one yields null rather than a partial
            // filter.
            if (_elementOperator.SelectedItem != null && _elementValue.SelectedItem != null)
            {
                DataGridFilterInfo filter = new DataGridFilterInfo();
                filter.Value = _elementValue.SelectedValue;
                // Marked Custom, with the column's selected value and the chosen operator's
                // Comparison as the only entry.
                filter.FilterType = DataGridFilterType.Custom;
                filter.FilterOperation = ((ComboBoxFilterOperator)_elementOperator.SelectedItem).Comparison;
                return new List<DataGridFilterInfo>(1) { filter };
            }
            else
                return null;
        }

        #endregion

        #region Brushes

        public Brush MouseOverBrush
        {
            get { return (Brush)GetValue(MouseOverBrushProperty); }
            set { SetValue(MouseOverBrushProperty, value); }
        }
        public Brush PressedBrush
        {
            get { return (Brush)GetValue(PressedBrushProperty); }
            set { SetValue(PressedBrushProperty, value); }
         }
        public Brush InputBackground
        {
            get { return (Brush)GetValue(InputBackgroundProperty); }
            set { SetValue(InputBackgroundProperty, value); }
        }
        public Brush InputForeground
        {
            get { return (Brush)GetValue(InputForegroundProperty); }
            set { SetValue(InputForegroundProperty, value); }
        }
        public Brush SelectedBackground
        {
            get { return (Brush)GetValue(SelectedBackgroundProperty); }
            set { SetValue(SelectedBackgroundProperty, value); }
        }
        public Brush FocusBrush
        {
            get { return (Brush)GetValue(FocusBrushProperty); }
            set { SetValue(FocusBrushProperty, value); }
        }
        public double DropDownWidth
        {
            get { return (double)GetValue(DropDownWidthProperty); }
            set { SetValue(DropDownWidthProperty, value); }
        }

        public double MaxDropDownWidth
        {
            get { return (double)GetValue(MaxDropDownWidthProperty); }
            set { SetValue(MaxDropDownWidthProperty, value); }
        }

        #endregion
    }

    /// <summary>
    /// Item type for the operator combo box; ComparisonSymbol is the displayed text, set from
    /// resources in LoadOperators.
    /// </summary>
    public class ComboBoxFilterOperator
    {
        public DataGridFilterOperation Comparison { get; set; }
        public string ComparisonSymbol { get; set; }
    }
}
