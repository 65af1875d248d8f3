using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace FennoRa.FlexGrid
{
    /// <summary>
    /// Provides a customizable UI for grouping, sorting and filtering data in a <see cref="C1FlexGrid"/>.
    /// </summary>
    public class C1FlexGridGroupPanel : Grid
    {
        #region ** fields

        // constants
        const int SCROLL_DELAY = 150;

        // fields
        TextBlock _tbWatermark;
        /// <summary>
        /// Holds one GroupMarker per group description, in the same order as the view's
        /// GroupDescriptions; drop indexes count into this list.
        /// </summary>
        StackPanel _spMarkers;
        ICollectionView _view;
        /// <summary>
        /// The grid's own AllowDragging value saved before the panel forces column dragging on; it
        /// decides whether drops back onto the grid are allowed.
        /// </summary>
        AllowDragging _allowDragging;
        DragDropManager _ddm;
        /// <summary>
        /// Set on every drag move to the marker panel, the grid, or null; Dropped acts only on the
        /// first two.
        /// </summary>
        object _dropTarget;
        object _dragSource;
        /// <summary>
        /// Insertion index in the target list, counted before the dragged item is taken out; the
        /// move methods shift it down by one when it lies past the source.
        /// </summary>
        int _dropIndex;
        PropertyTracker _propTracker;
        /// <summary>
        /// Time of the last automatic scroll, so that scrolling while dragging steps at most one
        /// column per SCROLL_DELAY.
        /// </summary>
        DateTime _lastScroll;

        #endregion

        #region ** ctors

        /// <summary>
        /// Initializes a new instance of the <see cref="C1FlexGridGroupPanel"/> class.
        /// </summary>
        public C1FlexGridGroupPanel()
        {
            // create watermark
            _tbWatermark = new TextBlock();
            _tbWatermark.Text = "Drag a column here to group by that column.";
            _tbWatermark.Margin = new Thickness(8);
            this.Children.Add(_tbWatermark);

            // add marker panel
            _spMarkers = new StackPanel();
            _spMarkers.Orientation = Orientation.Horizontal;
            // Shares the watermark margin so the markers line up where the watermark text was.
            _spMarkers.Margin = _tbWatermark.Margin;
            this.Children.Add(_spMarkers);

            // drag/drop
            _ddm = new DragDropManager(this);
            _ddm.Dragging += DragDropManager_Dragging;
            _ddm.Dropped += DragDropManager_Dropped;

            // propery tracker
            _propTracker = new PropertyTracker(
                "FontFamily", "FontSize",
                "HeaderFontWeight", "HeaderGridLinesBrush",
                "Foreground", "ColumnHeaderForeground", "ColumnHeaderBackground");

            // track layout updates (refresh when properties change)
            LayoutUpdated += delegate
            {
                // LayoutUpdated fires often, so the markers are rebuilt only when one of the
                // tracked grid font or brush values has changed since the last check.
                if (_propTracker.CheckProperties(FlexGrid))
                {
                    RefreshGroupMarkers();
                }
            };
        }

        #endregion

        #region ** object model

        /// <summary>
        /// Gets or sets the <see cref="C1FlexGrid"/> this <see cref="C1FlexGridGroupPanel"/> is attached to.
        /// </summary>
        public C1FlexGrid FlexGrid
        {
            get { return (C1FlexGrid)GetValue(FlexGridProperty); }
            set { SetValue(FlexGridProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="FlexGrid"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FlexGridProperty =
            DependencyProperty.Register("FlexGrid", typeof(C1FlexGrid), typeof(C1FlexGridGroupPanel),
            new PropertyMetadata(OnFlexGridPropertyChanged));

        /// <summary>
        /// Gets or sets a value that determines whether grouped columns should be hidden.
        /// </summary>
        public bool HideGroupedColumns
        {
            get { return (bool)GetValue(HideGroupedColumnsProperty); }
            set { SetValue(HideGroupedColumnsProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="HideGroupedColumns"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HideGroupedColumnsProperty =
            DependencyProperty.Register("HideGroupedColumns", typeof(bool), typeof(C1FlexGridGroupPanel),
            new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets the maximum number of groups that may be created.
        /// </summary>
        public int MaxGroups
        {
            get { return (int)GetValue(MaxGroupsProperty); }
            set { SetValue(MaxGroupsProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="MaxGroups"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxGroupsProperty =
            DependencyProperty.Register("MaxGroups", typeof(int), typeof(C1FlexGridGroupPanel),
            new PropertyMetadata(12));

        /// <summary>
        /// Gets or sets the semi transparent color used to drag group markers.
        /// </summary>
        /// <remarks>
        /// This property can be set in XAML to change the apparence of dragged elements.
        /// For example:
        /// <code>
        ///     DragMarkerColor = "#80FFD78C"
        /// </code>
        /// </remarks>
        public Color DragMarkerColor
        {
            get { return (Color)GetValue(DragMarkerColorProperty); }
            set { SetValue(DragMarkerColorProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="DragMarkerColor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DragMarkerColorProperty =
            DependencyProperty.Register("DragMarkerColor", typeof(Color), typeof(C1FlexGridGroupPanel),
            new PropertyMetadata(Color.FromArgb(0x80, 0xFF, 0xD7, 0x8C)));
        #endregion

        #region ** events

        /// <summary>
        /// Occurs when a new <see cref="PropertyGroupDescription"/> object needs to be created.
        /// </summary>
        /// <remarks>
        /// Use this event to customize the <see cref="PropertyGroupDescription"/> object 
        /// to use when a new group needs to be created.
        /// </remarks>
        public event EventHandler<PropertyGroupCreatedEventArgs> PropertyGroupCreated;
        /// <summary>
        /// Raises the <see cref="PropertyGroupCreated"/> event.
        /// </summary>
        /// <param name="e"><see cref="EventArgs"/> that contains the event data.</param>
        protected virtual void OnPropertyGroupCreated(PropertyGroupCreatedEventArgs e)
        {
            if (PropertyGroupCreated != null)
            {
                PropertyGroupCreated(this, e);
            }
        }

        #endregion

        #region ** public properties

        /// <summary>
        /// Gets or sets the text displayed when the group panel has no groups.
        /// </summary>
        public string WatermarkText
        {
            get { return _tbWatermark.Text; }
            set { _tbWatermark.Text = value; }
        }

        /// <summary>
        /// Gets a reference to the <see cref="Watermark"/> <see cref="TextBlock"/> for additional customization. 
        /// </summary>
        public TextBlock Watermark
        {
            get { return _tbWatermark; }
        }
        #endregion

        #region ** implementation

        static Rect _rcEmpty = new Rect(0, 0, 0, 0);
        
        // property changed
        static void OnFlexGridPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = d as C1FlexGridGroupPanel;
            // Unhooks the old grid before hooking the new one so a replaced grid no longer raises
            // events into this panel.
            panel.ConnectEvents(e.OldValue as C1FlexGrid, false);
            panel.ConnectEvents(e.NewValue as C1FlexGrid, true);

        }

        // grid changced
        void ConnectEvents(C1FlexGrid flex, bool connect)
        {
            if (flex != null)
            {
                if (connect)
                {
                    _allowDragging = flex.AllowDragging;
                    // Column dragging is forced on so the grid raises DraggingColumn, which the
                    // panel takes over; the old setting is kept in _allowDragging.
                    flex.AllowDragging = AllowDragging.Columns;
                    flex.DraggingColumn += new EventHandler<CellRangeEventArgs>(_flex_DraggingColumn);
                    flex.ItemsSourceChanged += new EventHandler(flex_ItemsSourceChanged);
                    // Called once right away so a grid that already has an items source gets its
                    // view hooked and its markers built.
                    flex_ItemsSourceChanged(flex, EventArgs.Empty);
                }
                else
                {
                    // Removing a new delegate for the same method works because delegates with the
                    // same target and method compare equal.
                    flex.DraggingColumn -= new EventHandler<CellRangeEventArgs>(_flex_DraggingColumn);
                    flex.ItemsSourceChanged -= new EventHandler(flex_ItemsSourceChanged);
                }
            }
        }

        // items source changed
        void flex_ItemsSourceChanged(object sender, EventArgs e)
        {
            if (_view != null)
            {
                // Detaches from the previous view so an old data source doesn't keep refreshing
                // the markers.
                _view.CollectionChanged -= CollectionView_CollectionChanged;
                _view.GroupDescriptions.CollectionChanged -= GroupDescriptions_CollectionChanged;
            }
            _view = this.FlexGrid != null ? this.FlexGrid.CollectionView : null;
            if (_view != null)
            {
                _view.CollectionChanged += CollectionView_CollectionChanged;
                _view.GroupDescriptions.CollectionChanged += GroupDescriptions_CollectionChanged;
            }
            RefreshGroupMarkers();
        }

        // start dragging a column header
        void _flex_DraggingColumn(object sender, CellRangeEventArgs e)
        {
            // stop dragging in grid
            this.FlexGrid.ReleaseMouseCapture();
            // Cancels the grid's own column drag; the panel runs the drag itself so a header can
            // be dropped on either the panel or the grid.
            e.Cancel = true;

            // get column being dragged
            var col = this.FlexGrid.Columns[e.Column];

            // start dragging the column in the panel (copies column to new position)
            StartDraggingColumn(col);
        }

        // update groups when description collection changes
        void GroupDescriptions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshGroupMarkers();
        }

        // update groups when collection changes
        void CollectionView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only a Reset can change the grouping wholesale; item adds and removes leave the
            // markers as they are.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                RefreshGroupMarkers();
            }
        }

        //--------------------------------------------------------------------
        #region ** markers

        // refresh all group markers
        internal void RefreshGroupMarkers()
        {
            var gd = _view != null ? _view.GroupDescriptions : null;
            int count = gd == null ? 0 : gd.Count;

            // update watermark
            BindProperty(_tbWatermark, TextBlock.ForegroundProperty, "ColumnHeaderForeground", "Foreground");
            // The watermark shows only when there are no groups; the marker panel is cleared
            // either way.
            _tbWatermark.Visibility = count == 0 ? Visibility.Visible : Visibility.Collapsed;
            _spMarkers.Children.Clear();
            if (count > 0)
            {
                int pos = 0;
                // The cast means every group description must be a PropertyGroupDescription, or
                // the loop throws.
                foreach (PropertyGroupDescription pgd in gd)
                {
                    // add marker element to panel
                    var marker = new GroupMarker(this, pgd);
                    var m = marker.Margin;
                    // Each marker sits 6 pixels lower than the one before it, making a staircase:
                    // the third marker's top margin grows by 12.
                    marker.Margin = new Thickness(m.Left, m.Top + pos, m.Right, m.Bottom);
                    _spMarkers.Children.Add(marker);
                    pos += 6;
                }
            }
        }

        // sort the grid when clicking on a group marker
        internal void SortGroup(PropertyGroupDescription pgd)
        {
            if (_view != null && _view.CanSort)
            {
                var flex = this.FlexGrid;
                if (flex != null &&
                    flex.AllowSorting &&
                    flex.Columns.Contains(pgd.PropertyName))
                {
                    var col = flex.Columns[pgd.PropertyName];
                    if (col != null && col.AllowSorting)
                    {
                        bool inserted = false;

                        // get sort descriptions
                        var sd = _view.SortDescriptions;

                        // toggle direction for this column on the list
                        foreach (var old in sd)
                        {
                            if (old.PropertyName == pgd.PropertyName)
                            {
                                sd.Remove(old);
                                // Clicking again flips the direction and moves the column to the
                                // front of the sort list; with Control held the sort on that
                                // column is removed instead.
                                if ((Keyboard.Modifiers & ModifierKeys.Control) == 0)
                                {
                                    var newSD = new SortDescription(
                                        old.PropertyName,
                                        old.Direction == ListSortDirection.Ascending
                                            ? ListSortDirection.Descending
                                            : ListSortDirection.Ascending);
                                    // Inserting at 0 makes this column the primary sort key.
                                    sd.Insert(0, newSD);
                                }
                                inserted = true;
                                // The loop must stop here because the collection was just changed,
                                // and going on enumerating it would throw.
                                break;
                            }
                        }

                        // add new column to sort list
                        if (!inserted)
                        {
                            var newSD = new SortDescription(pgd.PropertyName, ListSortDirection.Ascending);
                            sd.Insert(0, newSD);
                        }
                    }
                }
            }
        }

        // get the sort direction for a column
        internal ListSortDirection? GetSortDirection(PropertyGroupDescription pgd)
        {
            if (_view != null)
            {
                foreach (var sd in _view.SortDescriptions)
                {
                    if (sd.PropertyName == pgd.PropertyName)
                    {
                        return sd.Direction;
                    }
                }
            }
            // Null means the group's property isn't sorted at all.
            return null;
        }

        // remove a group from the list
        internal void RemoveGroup(PropertyGroupDescription pgd)
        {
            var groups = _view != null ? _view.GroupDescriptions : null;
            var flex = this.FlexGrid;
            if (groups != null &&
                flex != null &&
                FinishEditing())
            {
                // make sure we're not adding or editing
                var iev = _view as IEditableCollectionView;
                if (iev != null)
                {
                    // Pending adds and edits are committed before changing the groups, since
                    // regrouping the view while a transaction is open can throw.
                    if (iev.IsAddingNew) iev.CommitNew();
                    if (iev.IsEditingItem) iev.CommitEdit();
                }

                // remove the group
                groups.Remove(pgd);

                // show the column that was hidden when the group was created
                if (this.FlexGrid.Columns.Contains(pgd.PropertyName))
                {
                    var col = this.FlexGrid.Columns[pgd.PropertyName];
                    // The column is shown again only when the panel hides grouped columns, so a
                    // column hidden for some other reason is left alone.
                    if (col != null && HideGroupedColumns)
                    {
                        col.Visible = true;
                    }
                }
            }
        }
        #endregion

        //--------------------------------------------------------------------
        #region ** dragging
        internal void StartDraggingGroup(GroupMarker gm)
        {
            var flex = this.FlexGrid;
            if (flex != null && FinishEditing())
            {
                _dragSource = gm;
                // Remembers the source so Dropped can tell a marker move from a column drop.
                _ddm.DoDragDrop(gm, this.DragMarkerColor);
            }
        }
        internal void StartDraggingColumn(Column col)
        {
            var flex = this.FlexGrid;
            if (flex != null && FinishEditing())
            {
                _dragSource = col;
                // Row 0 of the column headers is the visible header cell that is dragged as the
                // visual.
                var elem = flex.ColumnHeaders.GetCellElement(new CellRange(0, col.Index));
                _ddm.DoDragDrop(elem, this.DragMarkerColor);
            }
        }

        // dragging
        void DragDropManager_Dragging(object sender, MouseEventArgs e)
        {
            // no target yet
            _dropTarget = null;
            _dropIndex = 0;
            var rcTarget = _rcEmpty;

            // find drop index over the group panel
            var pt = e.GetPosition(this);
            // Any point inside the panel's height makes the marker panel the target, even left or
            // right of the markers.
            if (pt.Y >= 0 && pt.Y <= this.RenderSize.Height)
            {
                _dropTarget = _spMarkers;

                // use transformed coordinates
                var root = _ddm.GetRootPanel();
                // Marker positions come from GetRect in the drag manager's root panel coordinates,
                // so the mouse point has to be in the same space.
                pt = e.GetPosition(root);

                // calculate index of drop point
                foreach (var child in _spMarkers.Children)
                {
                    var gm = child as GroupMarker;
                    if (gm != null)
                    {
                        // Index = number of markers whose centre lies left of the pointer; e.g.
                        // pointer past the centres of the first two markers gives index 2.
                        if (pt.X <= GetCenter(gm).X)
                        {
                            break;
                        }
                        _dropIndex++;
                    }
                }

                // get elements to left and right of drop element
                UIElement eLeft = _dropIndex > 0 ? _spMarkers.Children[_dropIndex - 1] : null;
                UIElement eRight = _dropIndex < _spMarkers.Children.Count ? _spMarkers.Children[_dropIndex] : null;

                // build rectangle that marks the drop target
                rcTarget = GetTargetRect(eLeft, eRight);
            }

            // find drop index over the flex grid
            var allowed = (_allowDragging == AllowDragging.Both || _allowDragging == AllowDragging.Columns);
            var flex = this.FlexGrid != null ? this.FlexGrid.ColumnHeaders : null;
            if (flex != null && allowed)
            {
                pt = e.GetPosition(flex);
                // Adds 6 pixels of slack below the header row so a drop just under the headers
                // still counts.
                var yh = flex.RenderSize.Height + 6;
                if (pt.Y >= 0 && pt.Y <= yh)
                {
                    // This check comes after the panel check, so when both match the grid wins;
                    // _dropIndex is not reset and keeps counting on from any panel value.
                    _dropTarget = this.FlexGrid;

                    // calculate index of drop point
                    foreach (Column col in flex.Columns)
                    {
                        // Uses the column's Left and half its ActualWidth, so a drop right of a
                        // column's midpoint lands after it.
                        if (pt.X <= col.Left + col.ActualWidth / 2)
                        {
                            break;
                        }
                        _dropIndex++;
                    }

                    // update scrolling
                    UpdateScrollPosition(e);

                    // get elements to left and right of drop element
                    UIElement eLeft = _dropIndex > 0 ? flex.GetCellElement(new CellRange(0, _dropIndex - 1)) : null;
                    UIElement eRight = _dropIndex < flex.Columns.Count ? flex.GetCellElement(new CellRange(0, _dropIndex)) : null;

                    // build rectangle that marks the drop target
                    rcTarget = GetTargetRect(eLeft, eRight);
                }
            }

            // show drop element
            _ddm.UpdateTargetRect(rcTarget);
        }

        // update scrolling of hosting grid (when dragging columns) to make sure dragged column is visible
        void UpdateScrollPosition(MouseEventArgs e)
        {
            // limit frequency of scroll requests
            DateTime now = DateTime.Now;
            var elapsed = now.Subtract(_lastScroll);
            // Skips the scroll if less than SCROLL_DELAY (150 ms) has passed, which keeps
            // auto-scroll at a steady rate.
            if (elapsed.TotalMilliseconds < SCROLL_DELAY)
            {
                return;
            }

            // check if we need to scroll the flex
            int newCol = -1;
            var rng = this.FlexGrid.ViewRange;
            var ptf = e.GetPosition(this.FlexGrid.Cells);
            // The pointer is left of the cell area and columns are hidden to the left, so step one
            // column left.
            if (ptf.X < 0 && rng.LeftColumn > 0)
            {
                // scroll to the left
                newCol = rng.LeftColumn - 1;
            }
            else if (
                    e.GetPosition(this.FlexGrid).X > this.FlexGrid.RenderSize.Width &&
                    rng.RightColumn < this.FlexGrid.Columns.Count - 1)
            {
                // scroll to the right
                newCol = rng.RightColumn + 1;
            }

            // perform scroll
            if (newCol > -1)
            {
                // perform scroll
                this.FlexGrid.ScrollIntoView(-1, newCol);
                // Forces layout right away so the moved header cell has its new position before
                // the source rectangle is read.
                this.FlexGrid.UpdateLayout();

                // update drag source position
                var col = _dragSource as Column;
                if (col != null)
                {
                    var elem = this.FlexGrid.ColumnHeaders.GetCellElement(new CellRange(0, col.Index));
                    // The dragged header moved with the scroll, so the drag visual's source
                    // rectangle is taken again.
                    _ddm.UpdateSourceRect(elem);
                }

                // save time of last scroll
                _lastScroll = now;
            }
        }

        // get rectangle representing target position
        Rect GetTargetRect(UIElement eLeft, UIElement eRight)
        {
            // Half the marker right margin, so an end bar sits in the gap beside the outer marker.
            double bold = GroupMarker.MARGIN.Right / 2;
            int wbar = 2;
            if (eLeft != null && eRight != null)
            {
                //          |             
                //  eLeft   |  eRight
                //          |             
                var rcLeft = GetRect(eLeft);
                var rcRight = GetRect(eRight);
                // Between two elements: a 4-pixel bar (wbar 2 on each side) centred in the gap,
                // spanning from the left top to the right bottom.
                return new Rect(
                    (rcLeft.Right + rcRight.Left) / 2 - wbar, 
                    rcLeft.Top, 
                    wbar * 2, 
                    rcRight.Bottom - rcLeft.Top);
            }
            else if (eLeft == null && eRight != null)
            {
                //   |              
                //   |  eRight
                //   |              
                var rcRight = GetRect(eRight);
                return new Rect(
                    rcRight.Left - bold - wbar, 
                    rcRight.Top - wbar, 
                    wbar * 2,
                    rcRight.Height + wbar * 2);
            }
            else if (eLeft != null && eRight == null)
            {
                //         |              
                //  eLeft  |
                //         |              
                var rcLeft = GetRect(eLeft);
                return new Rect(
                    rcLeft.Right + bold - wbar, 
                    rcLeft.Top - wbar, 
                    wbar * 2,
                    rcLeft.Height + wbar * 2);
            }
            else if (eLeft == null && eRight == null)
            {
                //         |              
                //   No groups           
                //         |              
                var rcText = GetRect(_tbWatermark);
                // With no groups the bar sits just left of the watermark text, 4 pixels wide.
                rcText.X -= wbar * 2;
                rcText.Width = wbar * 2;
                return rcText;
            }
            // Unreachable in practice, since the four cases above cover every null combination.
            return new Rect();
        }

        // get the center of an element
        Point GetCenter(UIElement e)
        {
            Rect rc = GetRect(e);
            return new Point(
                rc.Left + rc.Width / 2,
                rc.Top + rc.Height / 2);
        }

        // get location of an element
        Rect GetRect(UIElement e)
        {
            return _ddm.GetRect(e);
        }
        #endregion

        //--------------------------------------------------------------------
        #region ** drop actions
        // dropped
        void DragDropManager_Dropped(object sender, MouseEventArgs e)
        {
            var flex = this.FlexGrid;
            if (flex != null && FinishEditing())
            {
                flex.Focus(); // give the grid the focus
                // The drop action depends on both the source type and the target; a drop anywhere
                // else does nothing.
                if (_dragSource is GroupMarker)
                {
                    if (_dropTarget == _spMarkers)
                    {
                        try
                        {
                            MoveGroup();
                        }
                        catch
                        {
                            // When the view rejects the regrouping, the markers are rebuilt so
                            // they match the real group list again.
                            RefreshGroupMarkers();
                        }
                    }
                    else if (_dropTarget == this.FlexGrid)
                    {
                        RemoveGroup();
                    }
                }
                else if (_dragSource is Column)
                {
                    if (_dropTarget == _spMarkers)
                    {
                        try
                        {
                            CreateGroup();
                        }
                        catch
                        {
                            RefreshGroupMarkers();
                        }
                    }
                    else if (_dropTarget == FlexGrid)
                    {
                        MoveColumn();
                    }
                }
            }
        }

        // move a group
        void MoveGroup()
        {
            var groups = _view.GroupDescriptions;
            var pgd = ((GroupMarker)_dragSource).PropertyGroupDescription;
            int index = groups.IndexOf(pgd);

            // abort if appropriate
            if (_dropIndex > index) _dropIndex--;
            // Dropping a marker back in its own place is a no-op.
            if (_dropIndex == index) return;

            // update list of groups
            groups.RemoveAt(index);
            groups.Insert(_dropIndex, pgd);
        }

        // create a group
        void CreateGroup()
        {
            // start with something
            var col = _dragSource as Column;
            // Columns with no bound property can't be grouped and are ignored.
            var propName = col.BoundPropertyName;

            // don't allow auto-generated and invalid columns
            if (!string.IsNullOrEmpty(propName))
            {
                // get groups
                var groups = _view.GroupDescriptions;

                // look for existing group
                int pos = GetGroupIndex(propName);

                // get group description
                var pgd = pos < 0 
                    ? CreateGroupDescription(propName, col.DataType) 
                    : groups[pos];

                // we will insert a new one, so remove any previous
                if (pos > -1)
                {
                    // Grouping an already grouped column moves its existing description instead of
                    // adding a duplicate.
                    groups.RemoveAt(pos);
                    if (_dropIndex > pos)
                    {
                        _dropIndex--;
                    }
                }

                // insert the new group at the designated position
                groups.Insert(_dropIndex, pgd);

                // hide the column that became a group
                if (HideGroupedColumns)
                    col.Visible = false;

                // remove any extra groups
                var flex = this.FlexGrid;
                // Removes groups from the end until the count is within MaxGroups, skipping the
                // one just added unless it is the only group.
                for (int i = groups.Count - 1; i >= 0 && groups.Count > this.MaxGroups; i--)
                {
                    var old = groups[i] as PropertyGroupDescription;
                    if (old != null && 
                        (old != pgd || groups.Count == 1))
                    {
                        // unhide column
                        var oldCol = flex.Columns[old.PropertyName];
                        if (oldCol != null)
                        {
                            // show newly ungrouped column
                            // (if the old group had been set to invisible)
                            oldCol.Visible = true;

                            // remove old group
                            groups.RemoveAt(i);
                            // Increments to balance the loop's decrement after RemoveAt, so the
                            // same index is checked again next.
                            i++;
                        }
                    }
                }
            }
        }

        // finish editing
        bool FinishEditing()
        {
            // stop edits
            var flex = this.FlexGrid;
            // A grid edit that can't finish, such as a failed validation, aborts the whole drag or
            // drop.
            if (flex != null && !flex.FinishEditing())
            {
                return false;
            }

            // commit edits at the grid
            var iev = _view as IEditableCollectionView;
            if (iev == null)
            {
                return true;
            }
            if (iev.IsEditingItem)
            {
                iev.CommitEdit();
            }
            if (iev.IsAddingNew)
            {
                iev.CommitNew();
            }

            // done
            return !iev.IsEditingItem && !iev.IsAddingNew;
        }

        // remove a group (dragged out)
        void RemoveGroup()
        {
            var groups = _view.GroupDescriptions;

            // kill the group
            var pgd = ((GroupMarker)_dragSource).PropertyGroupDescription;
            // Dragging a marker onto the grid ungroups it and puts its column at the drop
            // position.
            groups.Remove(pgd);

            // insert a new column
            using (this.FlexGrid.Columns.DeferNotifications()) // optimize updates
            {
                var flex = this.FlexGrid;
                var propName = pgd.PropertyName;
                var col = flex.Columns[propName];
                if (col != null)
                {
                    col.Visible = true;
                    int pos = col.Index;
                    if (col.Index != _dropIndex)
                    {
                        if (_dropIndex > pos)
                        {
                            // Same rule as MoveGroup: the index was counted with the column still
                            // in place.
                            _dropIndex--;
                        }
                        flex.Columns.RemoveAt(pos);
                        flex.Columns.Insert(_dropIndex, col);
                    }
                }
            }
        }

        // move a column
        void MoveColumn()
        {
            // move column
            var col = _dragSource as Column;
            int index = col.Index;
            // A drop to the right of the source shifts down by one, since removing the column
            // moves later columns left.
            if (_dropIndex > index)
                _dropIndex--;
            var flex = this.FlexGrid;
            using (flex.Columns.DeferNotifications())
            {
                flex.Columns.RemoveAt(index);
                flex.Columns.Insert(_dropIndex, col);
            }
        }

        // get the index of a group by property name
        int GetGroupIndex(string propName)
        {
            var groups = _view.GroupDescriptions;
            for (int i = 0; i < groups.Count; i++)
            {
                var pgd = groups[i] as PropertyGroupDescription;
                if (pgd != null && pgd.PropertyName == propName)
                {
                    return i;
                }
            }
            // -1 means no group on this property.
            return -1;
        }

        // create a PropertyGroupDescription object to add to the 
        // collection view's grouping descriptions
        PropertyGroupDescription CreateGroupDescription(
            string propName, Type dataType)
        {
            var e = new PropertyGroupCreatedEventArgs(propName, dataType);
            OnPropertyGroupCreated(e);
            return e.PropertyGroupDescription;
        }
        #endregion

        //--------------------------------------------------------------------
        #region ** utilities

        // binds a group element to a property in the grid
        internal void BindProperty(FrameworkElement e, DependencyProperty dp, params string[] propNames)
        {
            var flex = this.FlexGrid;
            if (flex != null)
            {
                // Property names are tried in order and the first non-null value wins, giving a
                // fallback chain such as ColumnHeaderForeground, then Foreground.
                foreach (var propName in propNames)
                {
                    // Read by reflection so a property the grid type doesn't have is simply
                    // skipped.
                    var pi = flex.GetType().GetProperty(propName);
                    if (pi != null)
                    {
                        var value = pi.GetValue(flex, null);
                        if (value != null)
                        {
                            e.SetValue(dp, value);
                            break;
                        }
                    }
                }
            }
        }
        #endregion

        #region ** _PropertyTracker
        // used to find out when a reference to some set of objects changes (used to update grouping markers)
        class PropertyTracker
        {
            string[] _props;
            Dictionary<string, object> _dct;

            // ctor
            public PropertyTracker(params string[] props)
            {
                _props = props;
                _dct = new Dictionary<string, object>();
            }

            // returns true if the specified object has new values compared to the last call
            public bool CheckProperties(object obj)
            {
                bool diff = false;
                if (obj != null)
                {
                    var type = obj.GetType();
                    foreach (var name in _props)
                    {
                        var pi = type.GetProperty(name);
                        // Every tracked name must exist on the object's type, or GetProperty
                        // returns null and this throws.
                        var v = pi.GetValue(obj, null);
                        object clone;
                        // Values are compared with object.Equals, so only a new or changed value
                        // counts; the first call always reports a change.
                        if (!_dct.TryGetValue(name, out clone) || !object.Equals(v, clone))
                        {
                            _dct[name] = v;
                            diff = true;
                        }
                    }
                }
                return diff;
            }
        }
        #endregion

        #endregion
    }
}
