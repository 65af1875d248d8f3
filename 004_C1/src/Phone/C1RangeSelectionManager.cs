using System;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    /// <summary>
    /// Used to manage selected items in the C1ListBox.
    /// </summary>
    internal class C1RangeSelectionManager
    {
        private bool _isProcessing;
        private int _rangeSelectedItem;

        /// <summary>
        /// Occurs when the selection has changed.
        /// </summary>
        public event EventHandler<SelectionChangedEventArgs<int>> SelectionChanged;

        /// <summary>
        /// Occurs when the selection is about to change.
        /// </summary>
        public event EventHandler<SelectionChangedEventArgs<int>> SelectionChanging;

        /// <summary>
        /// Gets or sets the selection mode. One of the <see cref="C1SelectionMode"/> values.
        /// </summary>
        public C1SelectionMode SelectionMode { get; set; }

        /// <summary>
        /// Gets the selected items.
        /// </summary>
        public C1OrderedSet SelectedItems { get; private set; }

        /// <summary>
        /// Gets the selected item.
        /// </summary>
        public int? SelectedItem { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1RangeSelectionManager"/> class.
        /// </summary>
        public C1RangeSelectionManager()
        {
            SelectionMode = C1SelectionMode.Single;
            SelectedItems = new C1OrderedSet();
        }

        /// <summary>
        /// Handle selection for target item.
        /// </summary>
        public void HandleSelectionChange(int index, bool isSelected)
        {
            // Re-entrancy guard: a handler of SelectionChanging or SelectionChanged that changes
            // the selection again is ignored until this call finishes. An exception thrown by a
            // handler leaves the flag set, so later calls return here without doing anything.
            if (_isProcessing)
            {
                return;
            }

            _isProcessing = true;
            switch(this.SelectionMode)
            {
                case C1SelectionMode.Single:
                    HandleSingleSelection(index, isSelected);
                    break;
                case C1SelectionMode.Multiple:
                    // Multiple mode toggles the tapped index regardless of isSelected, so the same
                    // index tapped twice ends up unselected.
                    HandleNonConsecutiveSelection(index);
                    break;
                case C1SelectionMode.Extended:
                    HandleExtendedSelection(index, isSelected);
					break;
            }
            _isProcessing = false;
        }

        /// <summary>
        /// Clears the selection.
        /// </summary>
        public void ClearSelection()
        {
            var addedItems = new C1OrderedSet();
            var removedItems = new C1OrderedSet(this.SelectedItems);
            SelectedItem = null;
            // SelectedItem is cleared before the events are raised, so handlers already see no
            // current item. With an empty selection both sets are empty and no event fires.
            this.OnSelectionChanging(addedItems, removedItems);
            this.PerformSelection(addedItems, removedItems);
        }

        #region Handle Selection Mode

        private void HandleExtendedSelection(int index, bool isSelected)
        {
            // Ctrl and Shift together are checked first; otherwise the single-key branches below
            // would take the combination.
            if (KeyboardUtil.Ctrl && KeyboardUtil.Shift)
            {
                this.HandleMultipleRangeSelection(index);
                return;
            }

            if (KeyboardUtil.Ctrl)
            {
                this.HandleNonConsecutiveSelection(index);
                return;
            }

            if (KeyboardUtil.Shift)
            {
                this.HandleConsecutiveSelection(index);
                return;
            }

            this.HandleSingleSelection(index, isSelected);
        }

        private void HandleMultipleRangeSelection(int index)
        {
            var removedItems = new C1OrderedSet();
            var addedItems = new C1OrderedSet();

            var range = new Range<int>(index, index);
            if (this.SelectedItem != null)
            {
                // The range runs from the lower to the higher of SelectedItem and index, both ends
                // included. For example, SelectedItem 7 and index 3 give the range 3 to 7.
                range = this.SelectedItem < index && this.SelectedItem != null ? new Range<int>(this.SelectedItem.Value, index) : new Range<int>(index, this.SelectedItem.Value);
            }

            if (this.SelectedItem != null)
            {
                if (this.SelectedItem.Value != index)
                {
                    addedItems.Add(range);
                    // Only the anchor moves to index, while SelectedItem stays where it was. A
                    // later Shift range then starts from this index.
                    _rangeSelectedItem = index;
                }
            }

            // Nothing is removed, so the range is added to the existing selection. With no current
            // item, or a tap on the current item, both sets are empty and no event fires.
            this.OnSelectionChanging(addedItems, removedItems);
            this.PerformSelection(addedItems, removedItems);
        }


        private void HandleNonConsecutiveSelection(int index)
        {
            var removedItems = new C1OrderedSet();
            var addedItems = new C1OrderedSet();

            Range<int> range = new Range<int>(index, index);
            // The index is toggled. Removing it leaves SelectedItem and the anchor unchanged, even
            // when they point at the removed index.
            if (this.SelectedItems.Contains(index))
            {
                removedItems.Add(range);
            }
            else
            {
                addedItems.Add(range);
                this.SelectedItem = index;
                _rangeSelectedItem = this.SelectedItem.Value;
            }

            this.OnSelectionChanging(addedItems, removedItems);
            this.PerformSelection(addedItems, removedItems);
        }

        private void HandleConsecutiveSelection(int index)
        {
            // The range spans from the anchor to index, both ends included, with the lower bound
            // first. For example, anchor 2 and index 5 give the range 2 to 5.
            var range = _rangeSelectedItem < index ? new Range<int>(_rangeSelectedItem, index) : new Range<int>(index, _rangeSelectedItem);

            // When the only selected item is already index, nothing changes and no event fires.
            // Otherwise the whole previous selection is replaced by the range.
            if (!(this.SelectedItems.Count == 1 && this.SelectedItems[0].Equals(index)))
            {
                var removedItems = new C1OrderedSet(this.SelectedItems);
                var addedItems = new C1OrderedSet { range };
                // The anchor is left unchanged, so repeated Shift taps all extend from the same
                // start point.
                this.SelectedItem = index;
                this.OnSelectionChanging(addedItems, removedItems);

                this.PerformSelection(addedItems, removedItems);
            }
        }

        private void HandleMultipleSelection(int index, bool isSelected)
        {
            if (isSelected)
            {
                if (!this.SelectedItems.Contains(index))
                {
                    var removedItems = new C1OrderedSet();
                    var addedItems = new C1OrderedSet { new Range<int>(index, index) };
                    this.SelectedItem = _rangeSelectedItem = index;
                    this.OnSelectionChanging(addedItems, removedItems);
                    this.PerformSelection(addedItems, removedItems);
                }
            }
            else
            {
                if (this.SelectedItems.Contains(index))
                {
                    var removedItems = new C1OrderedSet { new Range<int>(index, index) };
                    var addedItems = new C1OrderedSet();
                    this.SelectedItem = null;
                    this.OnSelectionChanging(addedItems, removedItems);
                    this.PerformSelection(addedItems, removedItems);
                }
            }
        }

        /// <summary>
        /// When selecting, index replaces any previous selection and becomes both the current item
        /// and the range anchor.
        /// </summary>
        private void HandleSingleSelection(int index, bool isSelected)
        {
            if (isSelected)
            {
                // Reselecting the only selected item is a no-op, so no event is raised.
                if (!(this.SelectedItems.Count == 1 && this.SelectedItems[0].Equals(index)))
                {
                    var removedItems = new C1OrderedSet(this.SelectedItems);
                    var addedItems = new C1OrderedSet { new Range<int>(index, index) };
                    this.SelectedItem = _rangeSelectedItem = index;
                    this.OnSelectionChanging(addedItems, removedItems);

                    this.PerformSelection(addedItems, removedItems);
                }
            }
            else if (this.SelectedItems.Contains(index))
            {
                var removedItems = new C1OrderedSet(this.SelectedItems);
                var addedItems = new C1OrderedSet();
                this.SelectedItem = null;
                this.OnSelectionChanging(addedItems, removedItems);
                this.PerformSelection(addedItems, removedItems);
            }
        }

        internal void Shift(int index)
        {
            // Passes index as both bounds of a single-item range to the set's Shift; how stored
            // indices move is decided by C1OrderedSet.
            this.SelectedItems.Shift(index, index);
        }
        internal void Shrink(int index)
        {
            this.SelectedItems.Shrink(index, index);
        }

        /// <summary>
        /// Same flow as HandleSelectionChange, but the Ctrl and Shift state is passed in rather
        /// than read from KeyboardUtil. Only Multiple mode acts here.
        /// </summary>
        internal void HandleSelectionChangeTest(int index, bool ctl, bool shift)
        {
            if (this._isProcessing)
            {
                return;
            }

            this._isProcessing = true;
            switch (this.SelectionMode) 
            {
                case C1SelectionMode.Multiple:
                    this.HandleMultipleSelectionTest(index, ctl, shift);
                    break;
                case C1SelectionMode.Single:
                    break;
            }
            this._isProcessing = false;
        }


        private void HandleMultipleSelectionTest(int index, bool ctl, bool shift)
        {
            if (ctl && shift)
            {
                this.HandleMultipleRangeSelection( index );
                return;
            }

            if (ctl)
            {
                this.HandleNonConsecutiveSelection(index);
                return;
            }

            if (shift)
            {
                this.HandleConsecutiveSelection(index);
                return;
            }

        }
        #endregion

        #region Perform Selection Handling 

        private void PerformSelection(C1OrderedSet addedItems, C1OrderedSet removedItems)
        {
            // Skipping empty changes keeps SelectionChanged from firing when nothing changed.
            if (addedItems.Count <= 0 && removedItems.Count <= 0)
            {
                return;
            }

            // Removal runs before addition, so an index that is in both sets ends up selected.
            this.SelectedItems.Remove(removedItems);
            this.SelectedItems.Add(addedItems);

            if (this.SelectedItems.Count == 0)
            {
                // Keeps SelectedItem null whenever the set is empty, for example after the last
                // item is toggled off.
                this.SelectedItem = null;
            }

            this.OnSelectionChanged(addedItems, removedItems);
        }

        private void OnSelectionChanging(C1OrderedSet addedItems, C1OrderedSet removedItems)
        {
            if (addedItems.Count <= 0 && removedItems.Count <= 0)
            {
                return;
            }

            if (this.SelectionChanging != null)
            {
                var eventArgs = new SelectionChangedEventArgs<int>(addedItems, removedItems);
                this.SelectionChanging(this, eventArgs);
            }
        }

        private void OnSelectionChanged(C1OrderedSet addedItems, C1OrderedSet removedItems)
        {
            if (addedItems.Count <= 0 && removedItems.Count <= 0)
            {
                return;
            }

            if (this.SelectionChanged != null)
            {
                var eventArgs = new SelectionChangedEventArgs<int>(addedItems, removedItems);
                this.SelectionChanged(this, eventArgs);
            }
        }
        #endregion

        internal bool Contains(int index)
        {
            return this.SelectedItems.Contains(index);
        }
    }
}
