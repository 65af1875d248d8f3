/*
 * Edits a filter as a list of condition lines joined by And/Or choices, shown as an ItemsControl
 * over one ObservableCollection. The collection alternates lines made by a subclass with
 * DataGridMultiLineCombinationsItem objects, whose bool? Value means And (true), Or (false) or
 * None (null). While fewer than MaxLines lines exist, it ends with a None combination that acts as
 * the slot for adding a line. Assigning Filter rebuilds the list through SetFilter. Choosing And
 * or Or in the last slot appends a line, choosing None near the end removes the last line, and
 * each change rebuilds the DataGridFilterState through GetFilter and raises Filter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Linq;
using System.ComponentModel;

namespace FennoRa.DataGrid.Filters
{
    /// <summary>
    /// Provides ability edit rows structure filter information
    /// </summary>
    public abstract class DataGridMultiLineFilter : ItemsControl, IDataGridFilterUnity, INotifyPropertyChanged
    {
        #region ctor

        /// <summary>
        /// SetCustomDefaultValues calls the abstract CreateNewItem, so subclass overrides run
        /// before the subclass constructor body and can rely only on field initializers.
        /// </summary>
        public DataGridMultiLineFilter()
        {
            // Subclasses that set no key of their own share the default style of this base type.
            DefaultStyleKey = typeof(DataGridMultiLineFilter);
            SetCustomDefaultValues();
        }

        /// <summary>
        /// Initializes internal state
        /// </summary>
        public void SetCustomDefaultValues()
        {
            // The control is bound to the same collection that every method edits, so it follows
            // each add and remove.
            ItemsSource = (System.Collections.IEnumerable)_items;
            // Starts with one empty line plus a trailing None slot when MaxLines exceeds 1, and
            // _filter stays null.
            SetFilter(null);
        }

        #endregion

        #region Public properties
        /// <summary>
        /// Gets or sets the state of filter
        /// </summary>
        public DataGridFilterState Filter
        {
            get
            {
                return _filter;
            }
            set
            {
                // Assigning the state already held does nothing, so writing back the value just
                // read does not rebuild the lines.
                if (_filter != value)
                {
                    _filter = value;
                    // _filter keeps the assigned object even when SetFilter rejects it and shows
                    // one empty line instead. Only UpdateFilter replaces it with a state read from
                    // the lines.
                    SetFilter(value);
                    RaisePropertyChanged("Filter");
                }
            }
        }
        #endregion

        #region Virtual methods

        /// <summary>
        /// Creates new item
        /// </summary>
        protected abstract Object CreateNewItem(DataGridFilterInfo filterInfo = null);

        /// <summary>
        /// Creates filter state object
        /// </summary>
        protected virtual DataGridFilterState GetFilter()
        {
            // Walks the list in order, remembers the last combination seen and stamps it on the
            // next line, so the first line gets None and the trailing slot affects no entry. For
            // example, [L1, And, L2, Or, L3, None] yields L1 None, L2 And, L3 Or.
            bool combineType = true;
            List<DataGridFilterInfo> filterInfoList = new List<DataGridFilterInfo>();
            DataGridFilterCombination filterType = DataGridFilterCombination.None;
            foreach (object item in _items)
            {
                if (item is DataGridMultiLineCombinationsItem)
                {
                    // combineType is never changed, so here true picks And and false picks Or.
                    if ((item as DataGridMultiLineCombinationsItem).Value == true && combineType == true)
                    {
                        filterType = DataGridFilterCombination.And;
                    }

                    else if ((item as DataGridMultiLineCombinationsItem).Value == false && combineType == true)
                    {
                        filterType = DataGridFilterCombination.Or;
                    }

                    else if (!(item as DataGridMultiLineCombinationsItem).Value.HasValue)
                    {
                        filterType = DataGridFilterCombination.None;
                    }
                }
                else
                {
                    DataGridFilterInfo info = GetFilterInfoFromItem(item);
                    info.FilterCombination = filterType;
                    filterInfoList.Add(info);
                }
            }
            return new DataGridFilterState() { FilterInfo = filterInfoList };
        }

        /// <summary>
        /// Release filter item
        /// </summary>
        protected virtual void ReleaseItem(Object item)
        {
        }

        /// <summary>
        /// Sets the filter information
        /// </summary>
        protected virtual void SetFilter(DataGridFilterState filterState)
        {
            RemoveAllItems();
            // A state is loaded only when it has between one and MaxLines entries and CanSetFilter
            // accepts it. Otherwise the list falls back to one empty line.
            if (filterState != null && filterState.FilterInfo != null &&
                filterState.FilterInfo.Count > 0 &&
                filterState.FilterInfo.Count <= MaxLines &&
                CanSetFilter(filterState))
            {
                int lineCount = 0;
                foreach (DataGridFilterInfo info in filterState.FilterInfo)
                {
                    // The combination placed before a line comes from that line's own
                    // FilterCombination, which matches how GetFilter reads it back. The first
                    // entry's combination is dropped.
                    if (lineCount > 0)
                    {
                        _items.Add(CreateCombinationsItem(info.FilterCombination));
                    }
                    _items.Add(CreateNewItem(info));
                    lineCount++;
                }
                // At MaxLines no slot is added, so no more lines can be chosen. With MaxLines 3,
                // three entries give L, C, L, C, L, and two entries give L, C, L, None.
                if (lineCount < MaxLines)
                {
                    _items.Add(CreateCombinationsItem(DataGridFilterCombination.None));
                }
                UpdateIsNoneEnabled();
                return;
            }
            _items.Add(CreateNewItem());
            // With MaxLines 1 the single line gets no slot.
            if (MaxLines > 1)
            {
                _items.Add(CreateCombinationsItem(DataGridFilterCombination.None));
            }
            UpdateIsNoneEnabled();
        }

        /// <summary>
        /// Creates filter item info from item in edit rows
        /// </summary>
        protected abstract DataGridFilterInfo GetFilterInfoFromItem(object item);

        protected virtual bool CanSetFilter(DataGridFilterState filterState)
        {
            return true;
        }
        #endregion

        #region Internal methods

        /// <summary>
        /// Creates new combinations item
        /// </summary>
        private object CreateCombinationsItem(DataGridFilterCombination dataGridFilterCombination = DataGridFilterCombination.None)
        {
            DataGridMultiLineCombinationsItem combinationsItem = new DataGridMultiLineCombinationsItem();
            combinationsItem.SetBinding<DataGridMultiLineFilter>(ForegroundProperty, this, x => x.Foreground);
            // Maps None to null, And to true and any other value to false, the reverse of the
            // reading in GetFilter.
            combinationsItem.Value = dataGridFilterCombination == DataGridFilterCombination.None ? (bool?)null : dataGridFilterCombination == DataGridFilterCombination.And;
            combinationsItem.PropertyChanged += combinationsItem_PropertyChanged;
            return combinationsItem;
        }

        /// <summary>
        /// Releases combinations item resources
        /// </summary>
        private void ReleaseCombinationsItem(DataGridMultiLineCombinationsItem combinationsItem)
        {
            combinationsItem.PropertyChanged -= combinationsItem_PropertyChanged;
        }

        /// <summary>
        /// Handles property changed events in combinations items
        /// </summary>
        private void combinationsItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
            {
                DataGridMultiLineCombinationsItem combinationsItem = (sender as DataGridMultiLineCombinationsItem);
                // Choosing And or Or in the trailing slot appends an empty line and, while fewer
                // than MaxLines lines exist, a new trailing slot. Setting that slot back to None
                // changes no items.
                if (_items.IndexOf(combinationsItem) == _items.Count - 1)
                {
                    if (combinationsItem.Value.HasValue)
                    {
                        _items.Add(CreateNewItem());
                        // Counts lines only, skipping combination items, after the new line has
                        // been added.
                        if (_items.Count(line => !(line is DataGridMultiLineCombinationsItem)) < MaxLines)
                        {
                            _items.Add(CreateCombinationsItem(DataGridFilterCombination.None));
                        }
                    }
                    UpdateIsNoneEnabled();
                }
                else
                {
                    // An index above Count-4 selects the combination just before the last line: it
                    // sits at Count-3 when a trailing slot follows that line, and at Count-2 when
                    // MaxLines left no slot. Switching it between And and Or only refreshes the
                    // flags and the filter.
                    if (_items.IndexOf(combinationsItem) > _items.Count - 4)
                    {
                        if (!combinationsItem.Value.HasValue)
                        {
                            // Setting it to None first drops the trailing slot if there is one,
                            // then the last line, so the chosen combination becomes the new
                            // trailing slot. For example, [L1, C1, L2, None] becomes [L1, C1].
                            DataGridMultiLineCombinationsItem itemToDelete = _items[_items.Count - 1] as DataGridMultiLineCombinationsItem;
                            if (itemToDelete != null)
                            {
                                ReleaseCombinationsItem(itemToDelete);
                                _items.RemoveAt(_items.Count - 1);
                            }

                            ReleaseItem(_items[_items.Count - 1]);
                            _items.RemoveAt(_items.Count - 1);
                        }
                        UpdateIsNoneEnabled();
                    }
                }
                // Runs for every Value change, including those that changed no items, so a new
                // And/Or choice shows in Filter at once.
                UpdateFilter();
            }

        }

        /// <summary>
        /// Updates IsNoneEnable property
        /// </summary>
        private void UpdateIsNoneEnabled()
        {
            // Sets IsNoneEnabled to true only for combinations in the last three positions, which
            // are the slot before the last line and the trailing slot, the range the handler can
            // shrink from. In [L1, C1, L2, C2, L3, None] only C2 and the trailing slot get true.
            foreach (object item in _items)
            {
                if (item is DataGridMultiLineCombinationsItem)
                {
                    (item as DataGridMultiLineCombinationsItem).IsNoneEnabled = _items.IndexOf(item) > _items.Count - 4;
                }
            }
        }

        /// <summary>
        /// Removes all items from control items
        /// </summary>
        private void RemoveAllItems()
        {
            // Each item's handler is detached before Clear, so discarded lines and slots no longer
            // call back into this control.
            foreach (object item in _items)
            {
                if (item is DataGridMultiLineCombinationsItem)
                {
                    ReleaseCombinationsItem(item as DataGridMultiLineCombinationsItem);
                }
                else
                {
                    ReleaseItem(item);
                }
            }
            _items.Clear();
        }

        /// <summary>
        /// Updates filter information
        /// </summary>
        protected void UpdateFilter()
        {
            // Writes the field instead of going through the Filter setter, because the setter
            // would call SetFilter and rebuild the very lines being edited.
            _filter = GetFilter();
            RaisePropertyChanged("Filter");
        }
        #endregion

        #region INotifyPropertyChanged

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifies listeners that a property value has been changed.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Data members

        /// <summary>
        /// Defaults to Int32.MaxValue, so the number of lines is unbounded unless set. It has no
        /// change callback, so a new value takes effect only on the next SetFilter or slot change.
        /// </summary>
        public static readonly DependencyProperty MaxLinesProperty = DependencyProperty.Register("MaxLines", typeof(int), typeof(DataGridMultiLineFilter), new PropertyMetadata(Int32.MaxValue));
        public static readonly DependencyProperty FormatProperty = DependencyProperty.Register("Format", typeof(String), typeof(DataGridMultiLineFilter), new PropertyMetadata(String.Empty));
        public static readonly DependencyProperty MouseOverBrushProperty = DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(DataGridMultiLineFilter), null);
        public static readonly DependencyProperty PressedBrushProperty = DependencyProperty.Register("PressedBrush", typeof(Brush), typeof(DataGridMultiLineFilter), null);
        public static readonly DependencyProperty InputBackgroundProperty = DependencyProperty.Register("InputBackground", typeof(Brush), typeof(DataGridMultiLineFilter), null);
        public static readonly DependencyProperty InputForegroundProperty = DependencyProperty.Register("InputForeground", typeof(Brush), typeof(DataGridMultiLineFilter), null);
        public static readonly DependencyProperty FocusBrushProperty = DependencyProperty.Register("FocusBrush", typeof(Brush), typeof(DataGridMultiLineFilter), null);
        public static readonly DependencyProperty SelectedBackgroundProperty = DependencyProperty.Register("SelectedBackground", typeof(Brush), typeof(DataGridMultiLineFilter), null);

        /// <summary>
        /// Shared by ItemsSource and every editing method, and holds lines and combination items in
        /// alternating order.
        /// </summary>
        ObservableCollection<object> _items = new ObservableCollection<object>();
        /// <summary>
        /// Null until Filter is assigned or a line or slot changes.
        /// </summary>
        DataGridFilterState _filter = null;
        #endregion

        #region Public properties
        /// <summary>
        /// Gets or sets the maximum amount of lines.
        /// </summary>
        public int MaxLines
        {
            get { return (int)GetValue(MaxLinesProperty); }
            set { SetValue(MaxLinesProperty, value); }
        }

        /// <summary>
        /// Gets or sets format string.
        /// </summary>
        public String Format
        {
            get { return (String)GetValue(FormatProperty); }
            set { SetValue(FormatProperty, value); }
        }

        /// <summary>
        /// Gets or sets brush for mouse over state.
        /// </summary>
        public Brush MouseOverBrush
        {
            get { return (Brush)GetValue(MouseOverBrushProperty); }
            set { SetValue(MouseOverBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets brush for pressed state.
        /// </summary>
        public Brush PressedBrush
        {
            get { return (Brush)GetValue(PressedBrushProperty); }
            set { SetValue(PressedBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets brush for input background.
        /// </summary>
        public Brush InputBackground
        {
            get { return (Brush)GetValue(InputBackgroundProperty); }
            set { SetValue(InputBackgroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets brush for input foreground.
        /// </summary>
        public Brush InputForeground
        {
            get { return (Brush)GetValue(InputForegroundProperty); }
            set { SetValue(InputForegroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets brush for focus state.
        /// </summary>
        public Brush FocusBrush
        {
            get { return (Brush)GetValue(FocusBrushProperty); }
            set { SetValue(FocusBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets brush for selected state.
        /// </summary>
        public Brush SelectedBackground
        {
            get { return (Brush)GetValue(SelectedBackgroundProperty); }
            set { SetValue(SelectedBackgroundProperty, value); }
        }
        #endregion

    }

}
