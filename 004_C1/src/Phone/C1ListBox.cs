using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
  /// <summary>
  /// The <see cref="C1ListBox" /> control represents a selectable collection of items.
  /// </summary>
  [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(C1ListBoxItem))]
  public class C1ListBox : C1ListViewer
  {
    internal const double GESTURE_THRESHOLD = 10;
    internal const double HINTING_THRESHOLD = 20;
    private C1RangeSelectionManager _selectionManager;
    private List<object> _selectedItems;
    private bool _updatingSelectionDP;
    private bool _updatingSelectionManager;
    private C1DragDirection _dragDirection;
    private C1ListBoxItem _draggedItem;
    private int _draggedItemIndex;
    private bool _draggedItemIsSelected;
    private C1DragHelper _dragHelper;
    internal bool _isLoaded;

    #region Initialize new instance
    /// <summary>
    /// Initializes a new instance of the <see cref="C1ListBox" /> class.
    /// </summary>
    public C1ListBox()
    {
      this.DefaultStyleKey = typeof(C1ListBox);
      this.SetCustomDefaultValues();
    }

    private void SetCustomDefaultValues()
    {
      this._selectedItems = new List<object>();
      this._selectionManager = new C1RangeSelectionManager();
      this._selectionManager.SelectionMode = C1SelectionMode.Multiple;
      this._selectionManager.SelectionChanged += new System.EventHandler<SelectionChangedEventArgs<int>>(OnSelectionChanged);
    }
    #endregion Initialize new instance


    #region Panel handling
    /// <summary>
    /// Called after the control's panel has been initialized.
    /// </summary>
    protected override void InitializePanel()
    {
      base.InitializePanel();
      if (_dragHelper != null)
      {
        _dragHelper.FinalizeDrag();
      }
      // Any earlier helper is finalized first so the old panel's handlers do not keep firing after
      // the template is replaced.
      _dragHelper = new C1DragHelper(Panel, C1DragHelperMode.Manipulation | C1DragHelperMode.Touch | C1DragHelperMode.MouseWithButtonPressed | C1DragHelperMode.Stylus, GESTURE_THRESHOLD, true, true, true, false);
      _dragHelper.DragStarted += new System.EventHandler<C1DragStartedEventArgs>(OnDragStarted);
      _dragHelper.DragDelta += new System.EventHandler<C1DragDeltaEventArgs>(OnDragDelta);
      _dragHelper.DragCompleted += new System.EventHandler<C1DragCompletedEventArgs>(OnDragCompleted);

      C1TapHelper tapHelper = new C1TapHelper(Panel, false);
      tapHelper.RightTapped += (s, e) => OnRightClick(s, e);

      UpdatePanelInteraction();
    }
    #endregion Panel handling


    #region Implementation of abstract members
    /// <summary>
    /// Determines whether the specified item is (or is eligible to be) its own container.
    /// </summary>
    /// <param name="item">The item to check.</param>
    /// <returns>True if the item is (or is eligible to be) its own container; otherwise, false.</returns>
    protected override bool IsItemItsOwnContainerOverride(object item)
    {
      return item is C1ListBoxItem;
    }

    /// <summary>
    /// Creates or identifies the element that is used to display the specified item.
    /// </summary>
    /// <returns>The element that is used to display the specified item.</returns>
    protected override DependencyObject GetContainerForItemOverride()
    {
      C1ListBoxItem item = new C1ListBoxItem();
      item.SetBinding(FrameworkElement.StyleProperty, new Binding().From(this, x => x.ItemStyle));
      return item;
    }

    /// <summary>
    /// Prepares the specified element to display the specified item.
    /// </summary>
    /// <param name="element">The element that's used to display the specified item.</param>
    /// <param name="item">The item to display.</param>
    protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
    {
      base.PrepareContainerForItemOverride(element, item);

      C1ListBoxItem listBoxItem = element as C1ListBoxItem;
      // A container can be recycled or created late, so its selected state is always read back
      // from the selection manager and never kept on the container.
      int index = this.ItemContainerGenerator.IndexFromContainer(element);
      listBoxItem.IsSelected = this._selectionManager.Contains(index);

      listBoxItem.SetBinding(C1ListBoxItem.MouseOverBrushProperty, this, x => x.MouseOverBrush);
      listBoxItem.SetBinding(C1ListBoxItem.SelectedBackgroundProperty, this, x => x.SelectedBackground);
    }
    #endregion Implementation of abstract members


    #region Collection Changed Handling
    protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
    {
      base.OnItemsChanged(e);

      switch (e.Action)
      {
        case NotifyCollectionChangedAction.Add:
          // A single Add event moves every selected index at or after the insertion point up, so
          // the selection stays on the same items.
          this._selectionManager.Shift(e.NewStartingIndex);
          break;
        case NotifyCollectionChangedAction.Remove:
          // A single Remove event drops the removed index from the selection and moves every later
          // selected index down by one.
          this._selectionManager.Shrink(e.OldStartingIndex);
          break;
        case NotifyCollectionChangedAction.Reset:
          // Reset gives no indexes to map, so the whole selection is cleared rather than risk it
          // pointing at the wrong items.
          this._selectionManager.ClearSelection();
          break;
      }
      // The selected-item list is rebuilt from the index set after every change, because the same
      // index may now hold a different item.
      this.SyncSelectedItems();
    }
    #endregion Collection Changed Handling


    #region Drag Handling
    private void OnDragStarted(object sender, C1DragStartedEventArgs e)
    {
      // Swipe selection is only for touch input; mouse and stylus drags go to normal scrolling.
      if (e.PointerDeviceType == C1PointerDeviceType.Touch && this.CrossSlideEnabled)
      {
        this._dragDirection = e.Direction;

        // Only a drag across the scroll direction toggles selection. A drag along it is left
        // unhandled so the list can scroll.
        if (this.IsCrossSlide)
        {
          this._draggedItem = this.Panel.HitTest(e.Origin).FirstOrDefault(elem => elem is C1ListBoxItem) as C1ListBoxItem;
          if (this._draggedItem != null)
          {
            this._draggedItemIndex = this.ItemContainerGenerator.IndexFromContainer(this._draggedItem);
            // The state at the start of the drag is kept so the toggle is always measured from it,
            // not from a state already flipped during this drag.
            this._draggedItemIsSelected = this._selectionManager.Contains(this._draggedItemIndex);
          }
          e.Handled = true;
        }
      }
    }

    private void OnDragDelta(object sender, C1DragDeltaEventArgs e)
    {
      if (   e.PointerDeviceType == C1PointerDeviceType.Touch 
          && this.CrossSlideEnabled 
          && this.IsCrossSlide 
          && this._draggedItem != null)
      {
        bool newSelection = this._draggedItemIsSelected;

        // An inertial delta means the finger has been lifted with a flick. The drag ends at once
        // and the item is toggled no matter how far it moved.
        if (e.IsInertial)
        {
          e.Complete();

          newSelection = !this._draggedItemIsSelected;
          if (this._draggedItem.IsSelected != newSelection)
          {
            this._selectionManager.HandleSelectionChange(this._draggedItemIndex, newSelection);
          }
        }
        else
        {
          // The dragged item is lifted above its neighbours so its shifted visual is not drawn
          // under them.
          this.BringToFront(this._draggedItem);

          // The offset is taken on the axis across the list: X for a vertical list, Y for a
          // horizontal one.
          double offset = (this.Orientation != System.Windows.Controls.Orientation.Vertical)
                              ? e.CumulativeTranslation.Y
                              : e.CumulativeTranslation.X;

          // Crossing the threshold in either direction flips the selection, and moving back inside
          // it restores the start state. For example, with a threshold of 20, an offset of -25
          // toggles and an offset of 12 does not.
          if (Math.Abs(offset) >= HINTING_THRESHOLD)
          {
            newSelection = !this._draggedItemIsSelected;
          }

          this._draggedItem.Hinting(this.Orientation == Orientation.Vertical ? Orientation.Horizontal : Orientation.Vertical, offset);

          // Selection changes only when the target state differs, so repeated deltas past the
          // threshold do not fire repeated selection events.
          if (this._draggedItem.IsSelected != newSelection)
          {
            this._selectionManager.HandleSelectionChange(this._draggedItemIndex, newSelection);
          }
        }
        e.Handled = true;
      }
    }

    private bool IsCrossSlide { get { return this.Orientation == System.Windows.Controls.Orientation.Vertical && this._dragDirection == C1DragDirection.Horizontal || this.Orientation == System.Windows.Controls.Orientation.Horizontal && this._dragDirection == C1DragDirection.Vertical; } }

    private void OnDragCompleted(object sender, C1DragCompletedEventArgs e)
    {
      if (e.PointerDeviceType == C1PointerDeviceType.Touch && this.CrossSlideEnabled && this._draggedItem != null)
      {
        this._draggedItem.StopHinting();
      }
    }

    private void OnRightClick(object sender, C1TappedEventArgs e)
    {
      if (!e.Handled && this.Panel != null)
      {
        C1ListBoxItem listBoxItem = this.Panel.HitTest(e.GetPosition(null))
                                                       .FirstOrDefault(elem => elem is C1ListBoxItem)
                                                      as C1ListBoxItem;
        if (listBoxItem != null)
        {
          int index = this.ItemContainerGenerator.IndexFromContainer(listBoxItem);
          // A right-tap always flips the item under the pointer, whatever the selection mode on
          // the control.
          this._selectionManager.HandleSelectionChange(index, !listBoxItem.IsSelected);
          e.Handled = true;
        }
      }
    }
    private void BringToFront(C1ListBoxItem listBoxItem)
    {
      foreach (UIElement item in this.Panel.Children)
      {
        Canvas.SetZIndex(item, item == listBoxItem ? 1 : 0);
      }
    }
    #endregion Drag Handling


    #region Custom implementation of DP: SelectionMode
    /// <summary>
    /// Identifies the <see cref="C1ListBox.SelectionMode" /> dependency property.
    /// </summary>
    public static readonly DependencyProperty SelectionModeProperty =
        DependencyProperty.Register("SelectionMode", typeof(C1SelectionMode), typeof(C1ListBox), new PropertyMetadata(C1SelectionMode.Multiple, OnSelectionModePropertyChanged));

    /// <summary>
    /// Gets or sets a value that indicates whether the selection of child items is enabled and what selection options are available.
    /// The value is from the <see cref="C1SelectionMode" /> enumeration. The default value is C1SelectionMode.Multiple.
    /// </summary>
    public C1SelectionMode SelectionMode
    {
      get { return (C1SelectionMode)this.GetValue(SelectionModeProperty); }
      set { this.SetValue(SelectionModeProperty, value); }
    }

    private static void OnSelectionModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      C1ListBox ctrl = d as C1ListBox;
      C1SelectionMode oldValue = (C1SelectionMode)e.OldValue;
      ctrl.OnSelectionModeChanged(oldValue);
    }

    private void OnSelectionModeChanged(C1SelectionMode oldValue)
    {
      this.UpdatePanelInteraction();
      this._selectionManager.SelectionMode = this.SelectionMode;
    }
    private void UpdatePanelInteraction()
    {
    }

    /// <summary>
    /// Swiping is turned off when the selection mode is None, even if IsSwipeEnabled is set.
    /// </summary>
    private bool CrossSlideEnabled { get { return this.IsSwipeEnabled && !(this.SelectionMode == C1SelectionMode.None); } }
    #endregion Custom implementation of DP: SelectionMode


    #region Custom implementation of DP: SelectedItem
    /// <summary>
    /// Identifies the <see cref="C1ListBox.SelectedItem" /> dependency property.
    /// </summary>
    public static readonly DependencyProperty SelectedItemProperty =
        DependencyProperty.Register("SelectedItem", typeof(object), typeof(C1ListBox), new PropertyMetadata(OnSelectedItemPropertyChanged));

    /// <summary>
    /// Gets or sets the first selected, top-most visible item in the <see cref="C1ListBox" /> control.
    /// The value is null if no item is selected.
    /// </summary>
    public object SelectedItem
    {
      get { return this.GetValue(SelectedItemProperty); }
      set { this.SetValue(SelectedItemProperty, value); }
    }

    private static void OnSelectedItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      C1ListBox ctrl = d as C1ListBox;
      object oldValue = e.OldValue;
      ctrl.OnSelectedItemChanged(oldValue);
    }

    /// <summary>
    /// This method is called when the value of the SelectedItem property is changed.
    /// </summary>
    /// <param name="oldValue">The old value.</param>
    private void OnSelectedItemChanged(object oldValue)
    {
      // This guard stops the change from looping back when SyncSelectedItems writes this property.
      if (!this._updatingSelectionDP)
      {
        // Setting SelectedItem replaces the whole selection with that one item.
        List<object> newSelection = new List<object> { this.SelectedItem };

        // The manager's events are told not to sync during the clear-and-add steps, so a single
        // sync runs at the end.
        this._updatingSelectionManager = true;
        this._selectionManager.ClearSelection();
        // When the item is not in Items, IndexOf returns -1 and that index goes to the manager.
        this._selectionManager.HandleSelectionChange(this.Items.IndexOf(newSelection[0]), true);
        this._updatingSelectionManager = false;

        this.SyncSelectedItems();
      }
    }
    #endregion Custom implementation of DP: SelectedItem


    #region Custom implementation of DP: SelectedItems
    /// <summary>
    /// Identifies the <see cref="C1ListBox.SelectedItems" /> dependency property.
    /// </summary>
    public static readonly DependencyProperty SelectedItemsProperty =
        DependencyProperty.Register("SelectedItems", typeof(System.Collections.IEnumerable), typeof(C1ListBox), new PropertyMetadata(OnSelectedItemsPropertyChanged));

    /// <summary>
    /// Gets selected items. 
    /// </summary>
    public System.Collections.IEnumerable SelectedItems
    {
      get { return (System.Collections.IEnumerable)this.GetValue(SelectedItemsProperty); }
      set { this.SetValue(SelectedItemsProperty, value); }
    }

    private static void OnSelectedItemsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      C1ListBox ctrl = d as C1ListBox;
      System.Collections.IEnumerable oldValue = e.OldValue as System.Collections.IEnumerable;
      ctrl.OnSelectedItemsChanged(oldValue);
    }

    private void OnSelectedItemsChanged(System.Collections.IEnumerable oldValue)
    {
      if (!this._updatingSelectionDP)
      {
        // A null value means an empty selection. Items not found in Items are skipped.
        List<object> newSelection = this.SelectedItems == null ? new List<object>() : this.SelectedItems.Cast<object>().ToList();

        this._updatingSelectionManager = true;
        _selectionManager.ClearSelection();
        int index;
        foreach (var item in newSelection)
        {
          index = this.Items.IndexOf(item);
          if (index != -1)
          {
            _selectionManager.HandleSelectionChange(index, true);
          }
        }
        this._updatingSelectionManager = false;
        this.SyncSelectedItems();        
      }
    }
    #endregion Custom implementation of DP: SelectedItems


    #region Custom implementation of DP: SelectedBackground
    /// <summary>
    /// Identifies the <see cref="C1ListBox.SelectedBackground"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty SelectedBackgroundProperty =
        DependencyProperty.Register("SelectedBackground", typeof(Brush), typeof(C1ListBox), null);

    /// <summary>
    /// Gets or sets the background color of items.
    /// </summary>
    public Brush SelectedBackground
    {
      get { return (Brush)this.GetValue(SelectedBackgroundProperty); }
      set { this.SetValue(SelectedBackgroundProperty, value); }
    }
    #endregion Custom implementation of DP: SelectedBackground


    #region Custom implementation of DP: MouseOverBrush
    /// <summary>
    /// Identifies the <see cref="C1ListBox.MouseOverBrush"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty MouseOverBrushProperty =
            DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(C1ListBox), null);

    /// <summary>
    /// Gets or sets color of items on mouse hover.
    /// </summary>
    public Brush MouseOverBrush
    {
      get { return (Brush)this.GetValue(MouseOverBrushProperty); }
      set { this.SetValue(MouseOverBrushProperty, value); }
    }
    #endregion Custom implementation of DP: MouseOverBrush


    #region Custom Events
    /// <summary>
    /// Occurs when the <see cref="C1ListBox.SelectedItem" /> property changes.
    /// </summary>
    public event System.EventHandler SelectionChanged;

    private void OnSelectionChanged(object sender, SelectionChangedEventArgs<int> e)
    {
      foreach (int index in e.RemovedItems)
      {
        C1ListBoxItem listBoxItem = this.ItemContainerGenerator.ContainerFromIndex(index) as C1ListBoxItem;
        if (listBoxItem != null)
        {
          listBoxItem.IsSelected = false;
        }
      }
      foreach (int index in e.AddedItems)
      {
        C1ListBoxItem listBoxItem = this.ItemContainerGenerator.ContainerFromIndex(index) as C1ListBoxItem;
        if (listBoxItem != null)
        {
          listBoxItem.IsSelected = true;
        }
      }
      // While a batch update runs, containers are still updated here, but syncing is left to the
      // caller, who does it once.
      if (!this._updatingSelectionManager)
      {
        this.SyncSelectedItems();
      }
    }

    private void SyncSelectedItems()
    {
      object[] oldSelection = this._selectedItems.ToArray();
      this._selectedItems.Clear();
      foreach (int index in this._selectionManager.SelectedItems)
      {
        // Index order from the set is ascending, so SelectedItem becomes the selected item with
        // the lowest index.
        this._selectedItems.Add(this.Items[index]);
      }

      // The properties are written and the event raised only when the item sequence really
      // changed, or the first time, when SelectedItems is still null.
      if (this.SelectedItems == null || !this._selectedItems.SequenceEqual(oldSelection))
      {
        // This guard keeps the property-changed callbacks from treating these writes as user
        // input.
        this._updatingSelectionDP = true;
        this.SelectedItem = this._selectedItems.FirstOrDefault();
        this.SelectedItems = this._selectedItems.ToArray();
        this.OnSelectionChanged(this, new System.EventArgs());
        this._updatingSelectionDP = false;
      }
    }

    protected virtual void OnSelectionChanged(object sender, System.EventArgs e)
    {
      if (this.SelectionChanged != null)
      {
        this.SelectionChanged(this, e);
      }
    }
    #endregion Custom Events

    #region Legacy

    /// <exclude />
    /// <summary>
    /// Clears the selected items from this list 
    /// and restores the Head and Tail of selection to -1.
    /// </summary>
    public void ClearSelection()
    {
      // The manager's events are muted so containers update but a single sync follows.
      this._updatingSelectionManager = true;
      this._selectionManager.ClearSelection();
      this._updatingSelectionManager = false;
      this.SyncSelectedItems();
    }
    #endregion Legacy
  }
}
