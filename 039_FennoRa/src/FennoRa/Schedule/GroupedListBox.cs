using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Collections.Specialized;

namespace FennoRa.Schedule
{
    /// <summary>
    /// A list box that supports grouping, template selectors and extended selection.
    /// </summary>
    public class GroupedListBox : ListBox, ICollectionChangedListener
    {
        /// <summary>
        /// Identifies the HasItems dependency property.
        /// </summary>
        public static readonly DependencyProperty HasItemsProperty = DependencyProperty.Register("HasItems", typeof(bool), typeof(GroupedListBox), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="ItemTemplateSelector"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemTemplateSelectorProperty = DependencyProperty.Register("ItemTemplateSelector", typeof(C1DataTemplateSelector), typeof(GroupedListBox), new PropertyMetadata(null, new PropertyChangedCallback(OnItemTemplateSelectorChanged)));

        /// <summary>
        /// Identifies the <see cref="ItemContainerStyleSelector"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemContainerStyleSelectorProperty = DependencyProperty.Register("ItemContainerStyleSelector", typeof(C1StyleSelector), typeof(GroupedListBox), new PropertyMetadata(null, new PropertyChangedCallback(OnItemContainerStyleSelectorChanged)));

        /// <summary>
        /// Identifies the <see cref="IsGrouping"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsGroupingProperty = DependencyProperty.Register("IsGrouping", typeof(bool), typeof(GroupedListBox), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="GroupStyleSelector"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GroupStyleSelectorProperty = DependencyProperty.Register("GroupStyleSelector", typeof(GroupStyleSelector), typeof(GroupedListBox), new PropertyMetadata(null, new PropertyChangedCallback(OnGroupStyleSelectorChanged)));

        /// <summary>
        /// Identifies the <see cref="PanelTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PanelTemplateProperty = DependencyProperty.Register("PanelTemplate", typeof(DataTemplate), typeof(GroupedListBox), null);

        /// <summary>
        /// Identifies the <see cref="PageSize"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PageSizeProperty = DependencyProperty.Register("PageSize", typeof(int), typeof(GroupedListBox), new PropertyMetadata(10));

        /// <summary>
        /// Identifies the <see cref="PanningDirection"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PanningDirectionProperty = DependencyProperty.Register("PanningDirection", typeof(Orientation?), typeof(GroupedListBox), new PropertyMetadata(null));

        private ObservableCollection<GroupStyle> _groupStyle;
        private ItemContainerGenerator _itemContainerGenerator;
        private PagedCollectionView _view;
        [CLSCompliant(false)]
        protected ObservableCollection<object> _selectedItems;
        [CLSCompliant(false)]
        protected ListBoxItem _anchor;
        private WeakCollectionChangedListener _weakCollectionChangedListener;
        private WeakCollectionChangedListener _viewCollChangedListener;
        private bool _isDisposed;
        private bool _isLoaded;

        [CLSCompliant(false)]
        protected bool _updatingSelection;
        [CLSCompliant(false)]
        protected bool _leftButtonDown;
        private Point _leftButtonDownPoint;
        private bool _touchDown;

        public bool HasItems
        {
            get
            {
                return (bool)GetValue(HasItemsProperty);
            }
        }

        /// <summary>
        /// Gets or sets the template selector to use for <see cref="ItemTemplate"/>.
        /// </summary>
        public C1DataTemplateSelector ItemTemplateSelector
        {
            get
            {
                return (C1DataTemplateSelector)GetValue(ItemTemplateSelectorProperty);
            }
            set
            {
                SetValue(ItemTemplateSelectorProperty, value);
            }
        }

        private static void OnItemTemplateSelectorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GroupedListBox)d).OnItemTemplateSelectorChanged();
        }

        private void OnItemTemplateSelectorChanged()
        {
            // A selector is consulted only when no ItemTemplate is set, so refresh is needed only
            // then.
            if (_itemContainerGenerator != null && ItemTemplate == null)
            {
                _itemContainerGenerator.Refresh();
            }
        }

        /// <summary>
        /// Gets or sets the template selector to use for <see cref="ItemContainerStyle"/>.
        /// </summary>
        public C1StyleSelector ItemContainerStyleSelector
        {
            get
            {
                return (C1StyleSelector)GetValue(ItemContainerStyleSelectorProperty);
            }
            set
            {
                SetValue(ItemContainerStyleSelectorProperty, value);
            }
        }

        private static void OnItemContainerStyleSelectorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GroupedListBox)d).OnItemContainerStyleSelectorChanged();
        }

        private void OnItemContainerStyleSelectorChanged()
        {
            // As with templates, a style selector applies only when ItemContainerStyle is unset.
            if (_itemContainerGenerator != null && ItemContainerStyle == null)
            {
                _itemContainerGenerator.Refresh();
            }
        }

        /// <summary>
        /// Gets a value indicating whether grouping is enabled for the <see cref="GroupedListBox"/> or not.
        /// </summary>
        public bool IsGrouping
        {
            get
            {
                return (bool)GetValue(IsGroupingProperty);
            }
        }

        internal void SetIsGrouping(bool isGrouping)
        {
            SetValue(IsGroupingProperty, isGrouping);
        }

        /// <summary>
        /// Gets or sets a GroupStyleSelector
        /// </summary>
        public GroupStyleSelector GroupStyleSelector
        {
            get
            {
                return (GroupStyleSelector)GetValue(GroupStyleSelectorProperty);
            }
            set
            {
                SetValue(GroupStyleSelectorProperty, value);
            }
        }

        private static void OnGroupStyleSelectorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GroupedListBox)d).OnGroupStyleSelectorChanged();
        }

        private void OnGroupStyleSelectorChanged()
        {
            if (_itemContainerGenerator != null)
            {
                _itemContainerGenerator.Refresh();
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="DataTemplate"/> that defines the panel that controls the layout of items.
        /// </summary>
        public DataTemplate PanelTemplate
        {
            get
            {
                return (DataTemplate)GetValue(PanelTemplateProperty);
            }
            set
            {
                SetValue(PanelTemplateProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the number of items to move by when paging with the keyboard.
        /// </summary>
        /// <remarks>The default value is 10</remarks>
        public int PageSize
        {
            get
            {
                return (int)GetValue(PageSizeProperty);
            }
            set
            {
                SetValue(PageSizeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the directions on which galleries panning is active.
        /// </summary>
        /// <remarks><b>Null</b> means that galleries panning is disabled.</remarks>
        public Orientation? PanningDirection
        {
            get
            {
                return (Orientation?)GetValue(PanningDirectionProperty);
            }
            set
            {
                SetValue(PanningDirectionProperty, value);
            }
        }

        List<ScrollViewer> _scrollViewers = new List<ScrollViewer>();
        List<Object> _oldSelection = new List<Object>();

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupedListBox"/> class.
        /// </summary>
        public GroupedListBox()
            : base()
        {
            DefaultStyleKey = typeof(GroupedListBox);

            _groupStyle = new ObservableCollection<GroupStyle>();
            _anchor = null;

            // SelectedItems is observed only when it is an ObservableCollection; otherwise
            // _selectedItems is null and the selection methods would fail.
            _selectedItems = SelectedItems as ObservableCollection<object>;

            if (_selectedItems != null)
            {
                _weakCollectionChangedListener = WeakCollectionChangedListener.CreateIfNecessary(_selectedItems, this);
            }

            SelectionChanged += new SelectionChangedEventHandler(GroupedListBox_SelectionChanged);
            // Registered with handledEventsToo so presses already handled by item content still
            // start selection.
            AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnMouseLeftButtonDown), true);
        }

        /// <summary>
        /// Gets the collection of <see cref="GroupStyle"/> objects that describe how the group items are to be displayed.
        /// </summary>
        public ObservableCollection<GroupStyle> GroupStyle
        {
            get
            {
                return _groupStyle;
            }
        }

        /// <summary>
        /// Determines whether the collection of <see cref="GroupStyle"/> objects should be serialized.
        /// </summary>
        /// <returns><c>true</c> if the value of the <see cref="GroupStyle"/> property should be serialized; otherwise, <c>false</c>.</returns>
        public bool ShouldSerializeGroupStyle()
        {
            return _groupStyle.Count > 0;
        }
        /// <summary>
        /// Gets an <see cref="ItemContainerGenerator"></see> object that generates the container elements that host the <see cref="GroupedListBox.Items">Items </see>
        /// on behalf of this <see cref="GroupedListBox"/> instance.
        /// </summary>
        /// <returns>An <see cref="ItemContainerGenerator"></see> object to use for generating container elements.</returns>
        public ItemContainerGenerator ItemContainerGenerator
        {
            get
            {
                // Created on first access; after disposal this returns null, so callers reached
                // after disposal must tolerate that.
                if (!_isDisposed && _itemContainerGenerator == null)
                {
                    CreateItemCollectionAndGenerator();
                }

                return _itemContainerGenerator;
            }
        }

        internal PagedCollectionView View
        {
            get
            {
                // The view is created once from ItemsSource and cached, so a later ItemsSource
                // change is not picked up here. An existing PagedCollectionView is used as is
                // rather than wrapped.
                if (!_isDisposed && _view == null && ItemsSource != null)
                {
                    if (ItemsSource is PagedCollectionView)
                    {
                        _view = ItemsSource as PagedCollectionView;
                    }
                    else if (ItemsSource != null)
                    {
                        _view = new PagedCollectionView(ItemsSource);
                    }

                    _viewCollChangedListener = WeakCollectionChangedListener.CreateIfNecessary(_view, this);
                }

                return _view;
            }
        }

        List<ScrollViewer> ScrollViewers
        {
            get
            {
                // Filled once and cached; scroll viewers inside the template are preferred,
                // otherwise every ancestor scroll viewer up the tree is used. The list is never
                // reset.
                if (_scrollViewers.Count == 0)
                {
                    IList<DependencyObject> svObjects = new List<DependencyObject>();
                    VTreeHelper.GetChildrenOfType(this, typeof(ScrollViewer), ref svObjects);
                    foreach (ScrollViewer sv in svObjects)
                    {
                        _scrollViewers.Add(sv);
                    }
                    if (_scrollViewers.Count == 0)
                    {
                        //Try to get inherited scrollviewer
                        ScrollViewer parent = VTreeHelper.GetParentOfType(this, typeof(ScrollViewer)) as ScrollViewer;
                        while (parent != null)
                        {
                            _scrollViewers.Add(parent);
                            parent = (ScrollViewer)VTreeHelper.GetParentOfType(parent, typeof(ScrollViewer));
                        }
                    }
                }
                return _scrollViewers;
            }
        }

        private void SetFocusedItem(ListBoxItem item, bool scrollIntoView)
        {
            //Clear focus to avoid wrong scrolling when item appears for first
            if (item == null || Items.Count == 0)
            {
                // Focus is moved only when this control already has focus and a button does not
                // hold it, so clicking a button inside an item keeps its focus.
                if (!(Keyboard.FocusedElement is ButtonBase) && Extensions.HasFocus(this))
                {
                    Focus();
                }
            }
            else
            {
                if (scrollIntoView)
                {
                    foreach (ScrollViewer scrollViewer in ScrollViewers)
                    {
                        // Only scroll viewers that are actually showing a scroll bar are asked to
                        // scroll.
                        if (scrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible || scrollViewer.ComputedHorizontalScrollBarVisibility == Visibility.Visible)
                        {
                            scrollViewer.ScrollIntoView(item);
                        }
                    }
                }

                if (!(Keyboard.FocusedElement is ButtonBase) && Extensions.HasFocus(this))
                {
                    ((Control)item).Focus();
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="GroupedListBox.SelectionChanged"/> event. 
        /// </summary>
        /// <param name="e">Arguments of the event being raised.</param>
        protected virtual void OnSelectionChanged(SelectionChangedEventArgs e)
        {
        }

        private void RaiseOnSelectionChanged()
        {
            //check if there are selection-changed
            bool changed = _oldSelection.Count != _selectedItems.Count;
            if (!changed)
            {
                // Equal counts make the index loop valid for both lists. Duplicate entries could
                // make two different multisets compare equal.
                for (int i = 0; i < _oldSelection.Count; i++)
                {
                    if (!_oldSelection.Contains(_selectedItems[i]) || !_selectedItems.Contains(_oldSelection[i]))
                    {
                        changed = true;
                        break;
                    }
                }
            }
            if (changed)
            {
                var e = new SelectionChangedEventArgs(Selector.SelectionChangedEvent, new List<Object>(_oldSelection), new List<Object>(_selectedItems));
                OnSelectionChanged(e);
            }
            _oldSelection.Clear();
        }

        private void GroupedListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsDisposed)
            {
                return;
            }

            // Only Single mode relies on the base SelectionChanged event; the other modes raise
            // OnSelectionChanged through RaiseOnSelectionChanged.
            if (SelectionMode == SelectionMode.Single)
            {
                OnSelectionChanged(e);
            }
        }

        /// <summary>
        /// Handles the collection changed event. Collection with selected items is changed 
        /// (selection has changed).
        /// </summary>
        /// <param name="sender">Sender of event.</param>
        /// <param name="e">Arguments of the event being handled.</param>
        public void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Changes made by this class while _updatingSelection is set are synced by the caller,
            // so they are ignored here.
            if (IsDisposed || _updatingSelection)
            {
                return;
            }

            // The same handler is registered for both the selected-items collection and the view;
            // view events are routed away from selection handling.
            if (sender == _view)
            {
                _view_CollectionChanged(sender, e);
                return;
            }

            //raise SelectionChanged
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                    foreach (object oldItem in e.OldItems)
                    {
                        _oldSelection.Add(oldItem);
                        SetDataItemIsSelected(oldItem, false);
                    }
                    break;

                // A reset carries no old items, so every item's container is deselected and the
                // loop below is skipped.
                case NotifyCollectionChangedAction.Reset:
                    foreach (object item in Items)
                    {
                        SetDataItemIsSelected(item, false);
                    }
                    return;
            }

            // After any other change all currently selected items are reasserted on their
            // containers, covering Add without reading NewItems.
            foreach (object newItem in _selectedItems)
            {
                SetDataItemIsSelected(newItem, true);
            }
        }

        /// <summary>
        /// Sets whether the indicated ListBoxItem is selected.
        /// </summary>
        /// <param name="item">The item to set the value for.</param>
        /// <param name="isSelected">If true, the item will be selected, else it will be unselected.</param>
        protected virtual void SetItemIsSelected(ListBoxItem item, bool isSelected)
        {
            item.IsSelected = isSelected;
        }

        private void SetDataItemIsSelected(object dataItem, bool isSelected)
        {
            ListBoxItem item = this.ItemContainerGenerator.ContainerFromItem(dataItem) as ListBoxItem;
            if (item != null && item.IsSelected != isSelected)
            {
                SetItemIsSelected(item, isSelected);
            }
        }

        /// <summary>
        /// Clear highlights from preview selection.
        /// </summary>
        protected virtual void ClearSelection()
        {
            if (_selectedItems.Count > 0)
            {
                // When a caller has already set _updatingSelection, that caller owns the change
                // notification and the flag is left set here.
                bool raiseSelectionChanged = !_updatingSelection;

                _updatingSelection = true;
                _oldSelection.AddRange(_selectedItems);
                //set preview selection item's IsSelected to be false
                for (int i = _selectedItems.Count - 1; i >= 0; i--)
                {
                    object item = _selectedItems[i];
                    _selectedItems.RemoveAt(i);
                    SetDataItemIsSelected(item, false);
                }

                if (raiseSelectionChanged)
                {
                    _updatingSelection = false;
                    RaiseOnSelectionChanged();
                }
            }
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FinishMouseSelection();

            if (!_isDisposed)
            {
                GroupedListBoxItem item = VTreeHelper.GetParentOfType(e.OriginalSource as DependencyObject, typeof(GroupedListBoxItem)) as GroupedListBoxItem;
                if (item != null)
                {
                    _leftButtonDown = true;
                    _leftButtonDownPoint = e.GetPosition(Application.Current.RootVisual());

                    // A touch press with panning enabled and no Ctrl or Shift only records the
                    // anchor; selection is postponed until release or until the move is known not
                    // to be a pan.
                    if (C1InputEventArgs.GetPointerType(e) != C1PointerDeviceType.Touch || PanningDirection == null || KeyboardUtil.Ctrl || KeyboardUtil.Shift)
                    {
                        HandleItemSelection(item, true);
                    }
                    else
                    {
                        // The touched item becomes the anchor so a later drag-select in Extended
                        // mode ranges from it.
                        _anchor = item;
                        _touchDown = true;
                    }
                }
            }
        }

        private void FinishMouseSelection()
        {
            _leftButtonDown = false;
            _touchDown = false;
        }

        /// <summary>
        /// Occurs when the <see cref="T:System.Windows.UIElement.MouseLeftButtonUp"/> event occurs outside of this <see cref="GroupedListBox"/>.
        /// </summary>
        /// <param name="e">The event data for the <see cref="E:System.Windows.UIElement.MouseLeftButtonUp"/> event.</param>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            FinishMouseSelection();
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Occurs when the left mouse button is released outside or inside this <see cref="GroupedListBox"/>.
        /// </summary>
        /// <param name="e">The event data for the <see cref="MouseButtonEventArgs"/> event.</param>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // A touch tap selects only if the item under the finger on release is the same one
            // that was under the press point, so a pan that ends on another item selects nothing.
            if (C1InputEventArgs.GetPointerType(e) == C1PointerDeviceType.Touch && !KeyboardUtil.Shift)
            {
                GroupedListBoxItem item = VTreeHelper.GetParentOfType(e.OriginalSource as DependencyObject, typeof(GroupedListBoxItem)) as GroupedListBoxItem;
                if (item != null)
                {
                    IEnumerable<UIElement> hitTestResult = FennoRa.Extensions.HitTest(this, _leftButtonDownPoint);
                    foreach (UIElement tappedElement in hitTestResult)
                    {
                        ListBoxItem listBoxItem = tappedElement as ListBoxItem;
                        if (listBoxItem != null && listBoxItem == item)
                        {
                            HandleItemSelection(listBoxItem, false);
                            break;
                        }
                    }
                }
            }

            FinishMouseSelection();
            base.OnMouseLeftButtonUp(e);
        }

        /// <summary>
        /// Occurs when this <see cref="GroupedListBox"/> detects that the mouse pointer has moved while it had the focus.
        /// </summary>
        /// <param name="e">The event data for the <see cref="MouseEventArgs"/> event.</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Holding Ctrl suspends drag selection, so Ctrl-click toggling is not undone by small
            // mouse moves.
            if (!KeyboardUtil.Ctrl && _leftButtonDown)
            {
                Point p = e.GetPosition(Application.Current.RootVisual());

                if (_touchDown)
                {
                    if (PanningDirection != null)
                    {
                        // A non-touch move during a touch-down sequence ends the sequence instead
                        // of mixing pointer types.
                        if (C1InputEventArgs.GetPointerType(e) != C1PointerDeviceType.Touch)
                        {
                            FinishMouseSelection();
                            base.OnMouseMove(e);
                            return;
                        }

                        // Moves within 20 pixels on both axes, or mostly along the panning
                        // direction, are treated as panning and do not select. For example, with
                        // horizontal panning a move of 30 right and 5 down pans, while 5 right and
                        // 30 down starts drag selection.
                        double diffX = Math.Abs(p.X - _leftButtonDownPoint.X);
                        double diffY = Math.Abs(p.Y - _leftButtonDownPoint.Y);
                        if (diffX < 20 && diffY < 20
                            || (diffX > diffY && PanningDirection.Value == Orientation.Horizontal)
                            || (diffY > diffX && PanningDirection.Value == Orientation.Vertical))
                        {
                            base.OnMouseMove(e);
                            return;
                        }
                    }
                }

                // The first ListBoxItem under the pointer becomes the range end; with the button
                // held, HandleItemSelection treats a non-mouse-down call as a drag and ranges from
                // the anchor.
                IEnumerable<UIElement> hitTestResult = FennoRa.Extensions.HitTest(this, p);
                foreach (UIElement item in hitTestResult)
                {
                    ListBoxItem listBoxItem = item as ListBoxItem;
                    if (listBoxItem != null)
                    {
                        HandleItemSelection(listBoxItem, false);
                        break;
                    }
                }
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Occurs when a key is pressed while the focus is on this <see cref="GroupedListBox"/>.
        /// </summary>
        /// <param name="e">The event data for the <see cref="KeyEventArgs"/> event.</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            if (!e.Handled)
            {
                // Get index for item that should be selected
                int index = -1;
                bool rightToLeft = this.FlowDirection == FlowDirection.RightToLeft;
                ListBoxItem focusedItem = Keyboard.FocusedElement as ListBoxItem;

                switch (e.Key)
                {
                    case Key.Enter:
                    case Key.Space:
                        // Only Space selects the focused item; Enter and Space with Alt alone held
                        // leave the index at -1.
                        if (focusedItem != null && Key.Enter != e.Key && (Keyboard.Modifiers & (ModifierKeys.Alt | ModifierKeys.Control)) != ModifierKeys.Alt)
                        {
                            index = GetIndexForListBoxItem(focusedItem);
                        }
                        break;

                    case Key.Home:
                        index = 0;
                        break;

                    case Key.End:
                        index = Items.Count - 1;
                        break;

                    case Key.PageUp:
                        if (focusedItem != null)
                        {
                            index = GetIndexForListBoxItem(focusedItem) - PageSize;
                        }
                        break;

                    case Key.PageDown:
                        if (focusedItem != null)
                        {
                            index = GetIndexForListBoxItem(focusedItem) + PageSize;
                        }
                        break;

                    case Key.Left:
                        if (focusedItem != null)
                        {
                            index = GetIndexForListBoxItem(focusedItem) + (rightToLeft ? 1 : -1);
                        }
                        break;

                    case Key.Up:
                        if (focusedItem != null)
                        {
                            index = GetIndexForListBoxItem(focusedItem) - 1;
                        }
                        break;

                    case Key.Right:
                        if (focusedItem != null)
                        {
                            index = GetIndexForListBoxItem(focusedItem) + (rightToLeft ? -1 : 1);
                        }
                        break;

                    case Key.Down:
                        if (focusedItem != null)
                        {
                            index = GetIndexForListBoxItem(focusedItem) + 1;
                        }
                        break;

                    case Key.A:
                        if (KeyboardUtil.Ctrl && SelectionMode == SelectionMode.Extended)
                        {
                            // Ctrl+A anchors at the first container and ranges to the last without
                            // clearing; containers that are not generated give a null range end
                            // and nothing is selected.
                            _anchor = (ListBoxItem)this.ItemContainerGenerator.ContainerFromIndex(0);
                            MakeRangeSelection((ListBoxItem)this.ItemContainerGenerator.ContainerFromIndex(Items.Count - 1), false);
                            e.Handled = true;
                        }
                        break;
                }

                // Set index range
                index = Math.Min(index, Items.Count - 1);
                index = Math.Max(index, -1);

                if (index >= 0)
                {
                    ListBoxItem item = this.ItemContainerGenerator.ContainerFromIndex(index) as ListBoxItem;
                    HandleItemSelection(item, false);
                    e.Handled = true;
                }
            }

            base.OnKeyDown(e);
        }

        /// <summary>
        /// Handles the selection of a ListBoxItem.
        /// </summary>
        protected virtual void HandleItemSelection(ListBoxItem item, bool isMouseSelection)
        {
            switch (SelectionMode)
            {
                case SelectionMode.Single:
                    SetFocusedItem(item, true);
                    // In Single mode Ctrl-clicking an already selected item clears the selection
                    // instead of reselecting it.
                    if (!KeyboardUtil.Ctrl || !item.IsSelected)
                    {
                        SelectedItem = this.ItemContainerGenerator.ItemFromContainer(item);
                    }
                    else
                    {
                        SelectedItem = null;
                    }
                    break;

                case SelectionMode.Multiple:
                    MakeToggleSelection(item);
                    break;

                case SelectionMode.Extended:
                    // While dragging, the range is rebuilt from the anchor on every move,
                    // replacing the old selection.
                    if (_leftButtonDown && !isMouseSelection)
                    {
                        MakeRangeSelection(item, true);
                    }
                    else if (KeyboardUtil.Shift && KeyboardUtil.Ctrl)
                    {
                        // Ctrl+Shift extends the range without clearing the prior selection, and
                        // only on click; keyboard navigation with both keys held selects nothing.
                        if (isMouseSelection)
                        {
                            MakeRangeSelection(item, false);
                        }
                    }
                    else if (KeyboardUtil.Shift)
                    {
                        MakeRangeSelection(item, true);
                    }
                    else if (KeyboardUtil.Ctrl)
                    {
                        MakeToggleSelection(item);
                    }
                    else
                    {
                        MakeSingleSelection(item);
                    }
                    break;
            }
        }

        private void MakeToggleSelection(ListBoxItem item)
        {
            if (SelectionMode == SelectionMode.Extended)
            {
                _anchor = item;
            }
            SetFocusedItem(item, true);

            object itemToSelect = this.ItemContainerGenerator.ItemFromContainer(item);
            if (item.IsSelected)
            {
                if (_selectedItems.Contains(itemToSelect))
                {
                    _selectedItems.Remove(itemToSelect);
                }
            }
            else
            {
                if (!_selectedItems.Contains(itemToSelect))
                {
                    _selectedItems.Add(itemToSelect);
                }
            }
            RaiseOnSelectionChanged();
        }

        /// <summary>
        /// Selects a single ListBoxItem.
        /// </summary>
        protected void MakeSingleSelection(ListBoxItem item)
        {
            SetFocusedItem(item, true);

            if (SelectionMode == SelectionMode.Extended)
            {
                _anchor = item;
            }

            // Select the new item
            object itemToSelect = this.ItemContainerGenerator.ItemFromContainer(item);
            // Skipped when the item is already the only selected one, so no clear/re-add cycle or
            // change notification is raised.
            if (_selectedItems.Count != 1 || _selectedItems[0] != itemToSelect)
            {
                // Suppresses OnCollectionChanged so the clear and add below do not each re-sync
                // containers, and stops ClearSelection from raising its own change; one
                // notification is raised at the end.
                _updatingSelection = true;
                ClearSelection();

                if (item != null)
                {
                    // The SelectedItems.Add(itemToSelect) call may end up calling item.ApplyTemplate
                    // if VT has been set (and thus deferred selection). We want to make sure to add 
                    // selected items by item rather than by index, so that we can be sure we don't 
                    // add/remove items whose containers aren't in the tree.
                    // If I try to call SetDataItemIsSelected here (before SelectedItems.Add) there is
                    // a subtle failure. In the sequence of calls to managed code triggered by ApplyTemplate,
                    // at some point while previously-removed items are being placed in the containers pool,
                    // we call OnContainerUnprepared on newly-added item. This removes its item from SelectedItems,
                    // which is a lousy state to be in - it stops this code from ever being able to finish setting SelectedItems.Count==1.
                    _selectedItems.Add(itemToSelect);

                    // Highlight the new one.
                    // Note: we do this after we add the item to SelectedItems since a handler of
                    // the ItemSelected event may do something such as change the Vt.
                    // Typically, hooking SelectionChanged is more appropriate, but we 
                    // have to handle user-feedback now for legacy reason
                    SetDataItemIsSelected(itemToSelect, true);
                }

                // Must be reset before RaiseOnSelectionChanged, which compares _oldSelection
                // (filled by ClearSelection) with the new selected items.
                _updatingSelection = false;
                RaiseOnSelectionChanged();
            }
        }

        /// <summary>
        /// Makes range selection from anchor (that needs to be set before) to the indicated item if supported.
        /// </summary>
        /// <param name="rangeEnd">Range end.</param>
        /// <param name="clearOldSelection">If true, the previous selection is cleared first.</param>
        protected void MakeRangeSelection(ListBoxItem rangeEnd, bool clearOldSelection)
        {
            //search anchor's index and rangeEnd's index
            int rangeStartIndex = _anchor == null ? 0 : GetIndexForListBoxItem(_anchor);
            int rangeEndIndex = rangeEnd == null ? -1 : GetIndexForListBoxItem(rangeEnd);

            if (rangeEndIndex != -1)
            {
                // Indices are swapped so the loop always runs upward whichever side the anchor is
                // on.
                if (rangeStartIndex > rangeEndIndex)
                {
                    int temp = rangeStartIndex;
                    rangeStartIndex = rangeEndIndex;
                    rangeEndIndex = temp;
                }

                _updatingSelection = true;
                if (clearOldSelection)
                {
                    ClearSelection();
                }

                // Guards against an anchor whose container no longer maps to an index.
                if (rangeStartIndex < 0)
                {
                    rangeStartIndex = 0;
                }
                //add item in [rangeStartIndex, rangeEndIndex] to be selected
                for (; rangeStartIndex <= rangeEndIndex; rangeStartIndex++)
                {
                    object item = Items[rangeStartIndex];
                    if (item != null)
                    {
                        // Items already selected are kept and not added twice, so extending a
                        // range without clearing adds only new items.
                        if (!_selectedItems.Contains(item))
                        {
                            //Add item to selected items collection
                            _selectedItems.Add(item);
                            SetDataItemIsSelected(item, true);
                        }
                    }
                }
                _updatingSelection = false;
                RaiseOnSelectionChanged();
                // The range end is focused after the notification so it is scrolled into view.
                SetFocusedItem(rangeEnd, true); // ensure item visible
            }
        }

        /// <summary>
        /// Returns the ItemsControl that owns the specified container, if any.
        /// </summary>
        /// <param name="container">The container to find the owner of.</param>
        /// <returns>The owning <see cref="GroupedListBox"/>, or null.</returns>
        public static GroupedListBox ItemsControlFromItemContainer(DependencyObject container)
        {
            GroupedListBox box = null;

            UIElement uiElement = container as UIElement;

            if (uiElement != null)
            {
                box = VisualTreeHelper.GetParent(uiElement) as GroupedListBox;
                
                if (box != null)
                {
                    // Item is already in the tree - make sure the parent ItemsControl is the owner
                    if (box.IsItemItsOwnContainer(uiElement))
                    {
                        return box;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    // Not in the tree - walk presenter chain, if any
                    uiElement = VisualTreeHelper.GetParent(uiElement) as UIElement;
                    return GetItemsOwner(uiElement);
                }
            }

            return box;
        }

        /// <summary>
        /// Returns the ItemsControl that owns the specified element.  The element
        /// could be an items host, an items presenter, a generate header, or an
        /// intermediate element that is part of one of these host's subtree.
        /// </summary>
        /// <param name="element">The element to find the owner of.</param>
        /// <returns>The owning <see cref="GroupedListBox"/>, or null.</returns>
        public static GroupedListBox GetItemsOwner(DependencyObject element)
        {
            GroupedListBox box = null;

            // check for an items host
            Panel panel = element as Panel;
            if (panel == null || !(bool)panel.GetValue(C1ItemsPresenter.IsItemsHostProperty))
            {
                return box;
            }

            // get its owner
            C1ItemsPresenter presenter = C1ItemsPresenter.FromPanel(panel);
            if (presenter != null)
            {
                return presenter.Owner;
            }

            // if not presenter, must be ItemsControl
            return VTreeHelper.GetParentOfType(panel, typeof(GroupedListBox)) as GroupedListBox;
        }

        /// <summary>
        /// Return index for the ListBoxItem
        /// </summary>
        /// <param name="item">Item index to get.</param>
        /// <returns>ListBoxItem index.</returns>
        protected int GetIndexForListBoxItem(ListBoxItem item)
        {
            ItemContainerGenerator generator = this.ItemContainerGenerator;
            return generator.IndexFromContainer(item);
        }

        internal void ClearContainerForItem(DependencyObject container, Object item)
        {
            if (!(container is GroupItem))
            {
                base.ClearContainerForItemOverride(container, item);
            }
            else
            {
                ((GroupItem)container).ClearContainerForItem(item);
            }
        }

        internal GroupStyle GetGroupStyle(CollectionViewGroup group, int level)
        {
            GroupStyle gstyle = null;

            if (this.GroupStyleSelector != null)
            {
                gstyle = this.GroupStyleSelector(group, level);
            }

            if (gstyle == null)
            {
                // Get the next level style
                if (level >= _groupStyle.Count)
                {
                    level = _groupStyle.Count - 1;
                }
                if (level >= 0)
                {
                    gstyle = _groupStyle[level];
                }
            }
            return gstyle;
        }
        internal void PrepareItemContainer(DependencyObject container, Object item)
        {
            GroupItem groupItem = container as GroupItem;

            if (groupItem != null)
            {
                groupItem.PrepareItemContainer(item);
            }
            else
            {
                base.PrepareContainerForItemOverride(container, item);
            }
        }
        internal bool IsItemItsOwnContainer(object item)
        {
            return base.IsItemItsOwnContainerOverride(item);
        }

        internal DependencyObject GetContainerForItem(object item)
        {
            UIElement container = null;
            if (base.IsItemItsOwnContainerOverride(item))
            {
                container = item as UIElement;
            }
            else
            {
                ListBoxItem generatedContainer = base.GetContainerForItemOverride() as ListBoxItem;
                // An explicit ItemContainerStyle wins over the selector.
                generatedContainer.Style = this.ItemContainerStyle ?? ((this.ItemContainerStyleSelector != null) ? this.ItemContainerStyleSelector.SelectStyle(item, generatedContainer) : null);

                container = generatedContainer;
            }

            // remove the container from its old parent
            if (container != null)
            {
                Panel p = VisualTreeHelper.GetParent(container) as Panel;

                if (p != null)
                {
                    p.Children.Remove(container);
                }
            }
            return container;

        }

        internal bool IsHostForItemContainer(DependencyObject container)
        {
            // see if the container has a parent
            ItemsControl parent = ItemsControlFromItemContainer(container);
            if (parent != null)
            {
                return (parent == this);
            }

            // maybe the container isn't in the tree - double-check by looking at
            // the underlying item
            if (VisualTreeHelper.GetParent(container) != null)
            {
                return false;
            }
            // An element outside the tree is treated as hosted here only if it is its own
            // container and is among this control's items.
            return (base.IsItemItsOwnContainerOverride(container) && HasItems && Items.Contains(container));
        }

        internal void PrepareItemsControl(object item, GroupedListBox parentItemsControl)
        {
            if (item != this)
            {
                DataTemplate itemTemplate = parentItemsControl.ItemTemplate;
                C1DataTemplateSelector itemTemplateSelector = parentItemsControl.ItemTemplateSelector;
                Style itemContainerStyle = parentItemsControl.ItemContainerStyle;
                C1StyleSelector itemContainerStyleSelector = parentItemsControl.ItemContainerStyleSelector;

                if ((itemTemplate != null))
                {
                    SetValue(ItemTemplateProperty, itemTemplate);
                }

                if ((itemTemplateSelector != null))
                {
                    SetValue(ItemTemplateSelectorProperty, itemTemplateSelector);
                }

                // Parent styles are copied only onto properties with no local value, so a nested
                // list keeps its own settings.
                if ((itemContainerStyle != null) && HasDefaultValue(ListBox.ItemContainerStyleProperty, this))
                {
                    SetValue(ListBox.ItemContainerStyleProperty, itemContainerStyle);
                }

                if ((itemContainerStyleSelector != null) && HasDefaultValue(ItemContainerStyleSelectorProperty, this))
                {
                    SetValue(ItemContainerStyleSelectorProperty, itemContainerStyleSelector);
                }
            }
        }

        internal static void PrepareItemsControl(ItemsControl control, object item, GroupedListBox parentItemsControl)
        {
            if (item != control)
            {
                DataTemplate itemTemplate = parentItemsControl.ItemTemplate;

                if ((itemTemplate != null))
                {
                    control.SetValue(ItemTemplateProperty, itemTemplate);
                }
            }
        }

        private static void PrepareContentPresenter(ContentPresenter presenter, Object item, System.Windows.DataTemplate itemTemplate, C1DataTemplateSelector itemTemplateSelector)
        {
            if ((itemTemplate == null) && (item != presenter) && (itemTemplateSelector != null))
            {
                presenter.SetValue(ContentPresenter.ContentTemplateProperty, itemTemplateSelector.SelectTemplate(item, presenter));
            }
        }

        // Create CollectionView and ItemContainerGenerator
        private void CreateItemCollectionAndGenerator()
        {
            _itemContainerGenerator = new ItemContainerGenerator(this);
            _groupStyle.CollectionChanged += new NotifyCollectionChangedEventHandler(OnGroupStyleChanged);
        }

        private void _view_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A reset on a grouped view rebuilds the containers so group items are regenerated.
            if (_view != null && _view.Groups != null && e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Call because grouping hasn't been initialized yet.
                this.ItemContainerGenerator.Refresh();
            }
        }

        private void OnGroupStyleChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (!_isDisposed && _itemContainerGenerator != null)
            {
                _itemContainerGenerator.Refresh();
            }
        }

        /// <summary>
        /// Creates the element that is used to display an item.
        /// </summary>
        /// <returns>
        /// A new <see cref="GroupedListBoxItem"/> owned by this list box.
        /// </returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new GroupedListBoxItem { Owner = this };
        }

        /// <summary>
        /// Prepares the specified element to display the specified item.
        /// </summary>
        /// <param name="item">The item to prepare the container for.</param>
        /// <param name="element">The container to prepare.</param>
        protected override void PrepareContainerForItemOverride(DependencyObject element, Object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            ContentControl contentControl = element as ContentControl;
            // The selector sets the content template only when no ItemTemplate exists and the item
            // is not its own container.
            if (contentControl != null && base.ItemTemplate == null && !object.ReferenceEquals(element, item))
            {
                var itemTemplateSelector = ItemTemplateSelector;
                if (itemTemplateSelector != null)
                {
                    contentControl.SetValue(ContentControl.ContentTemplateProperty, itemTemplateSelector.SelectTemplate(item, contentControl));
                }
            }
            else
            {
                ContentPresenter presenter = element as ContentPresenter;
                if (presenter != null)
                {
                    PrepareContentPresenter(presenter, item, base.ItemTemplate, ItemTemplateSelector);
                }
                else
                {
                    GroupedListBox control = element as GroupedListBox;
                    if (control != null)
                    {
                        control.PrepareItemsControl(item, this);
                    }
                    else
                    {
                        ItemsControl itemsControl = element as ItemsControl;
                        if ((itemsControl != null) && (itemsControl != this))
                        {
                            PrepareItemsControl(itemsControl, item, this);
                        }
                    }
                }
            }

            // Every container here is expected to be a ListBoxItem; the cast throws otherwise.
            // Containers created for already selected items are highlighted on preparation.
            ListBoxItem box = (ListBoxItem)element;
            if (_selectedItems.Contains(item))
            {
                SetItemIsSelected(box, true);
            }
        }

        internal bool IsLoaded
        {
            get
            {
                return _isLoaded;
            }
            set
            {
                _isLoaded = value;
            }
        }

        /// <summary>
        /// Returns whether the control is no longer used and should free its resources.
        /// </summary>
        protected virtual bool IsAboutToDispose()
        {
            // Both conditions must hold; a control that has left the visual tree but still belongs
            // to a live page is kept alive.
            return !this.IsInVisualTree() && !this.IsInAlivePage();
        }

        internal bool IsDisposed
        {
            get
            {
                // Disposal is lazy: reading IsDisposed on a loaded control that is out of the
                // visual tree and not in a live page detaches events as a side effect, so this
                // getter can change state.
                if (!_isDisposed)
                {
                    if (_isLoaded)
                    {
                        if (IsAboutToDispose())
                        {
                            DetachEvents();
                        }
                    }
                }

                return _isDisposed;
            }
        }


        /// <summary>
        /// Frees resources allocated by events.
        /// </summary>
        protected virtual void DetachEvents()
        {
            if (!_isDisposed)
            {
                // Set first so a reentrant call or a concurrent IsDisposed read cannot run the
                // detach twice.
                _isDisposed = true;

                _groupStyle.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnGroupStyleChanged);
                SelectionChanged -= new SelectionChangedEventHandler(GroupedListBox_SelectionChanged);

                // Cleanup of collections, listeners and the generator is deferred to the
                // dispatcher; _isDisposed is already true, so every guarded entry point bails out
                // before the deferred block runs.
                this.C1BeginInvoke(() =>
                {
                    _groupStyle.Clear();

                    if (_selectedItems != null)
                    {
                        for (int i = _selectedItems.Count - 1; i >= 0; i--)
                        {
                            _selectedItems.RemoveAt(i);
                        }
                        _selectedItems = null;
                    }

                    _anchor = null;
                    this.SelectedItem = null;

                    if (_weakCollectionChangedListener != null)
                    {
                        _weakCollectionChangedListener.Disconnect();
                        _weakCollectionChangedListener = null;
                    }

                    if (_viewCollChangedListener != null)
                    {
                        _viewCollChangedListener.Disconnect();
                        _viewCollChangedListener = null;
                    }

                    _view = null;

                    if (_itemContainerGenerator != null)
                    {
                        _itemContainerGenerator.Release();
                        _itemContainerGenerator = null;
                    }
                });
            }
        }

        /// <summary>
        /// True when no local value is set; styled or inherited values still count as default.
        /// </summary>
        static bool HasDefaultValue(DependencyProperty property, Control control)
        {
            return control.ReadLocalValue(property) == DependencyProperty.UnsetValue;
        }
    }
}
