using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
#if FENNORA
using ClickEventArgs = System.Windows.Input.MouseButtonEventArgs;
using ClickEventHandler = System.Windows.Input.MouseButtonEventHandler;
#else
// the phone's taps come with the pointer event that made them
using ClickEventArgs = System.Windows.RoutedEventArgs;
using ClickEventHandler = System.Windows.RoutedEventHandler;
#endif

#if FENNORA
namespace FennoRa.FlexGrid
#else
namespace C1.Phone.FlexGrid
#endif
{
    // selection, editing, pointer and keyboard input, clipboard
    public partial class C1FlexGrid
    {
        #region ** selection

        /// <summary>Occurs before the selection changes (the change can be cancelled).</summary>
        public event EventHandler<CellRangeEventArgs> SelectionChanging;
        /// <summary>Occurs after the selection changed.</summary>
        public event EventHandler<CellRangeEventArgs> SelectionChanged;
        /// <summary>Raises <see cref="SelectionChanging"/>.</summary>
        protected internal virtual void OnSelectionChanging(CellRangeEventArgs e) { if (SelectionChanging != null) SelectionChanging(this, e); }
        /// <summary>Raises <see cref="SelectionChanged"/>.</summary>
        protected internal virtual void OnSelectionChanged(CellRangeEventArgs e) { if (SelectionChanged != null) SelectionChanged(this, e); }

        /// <summary>
        /// Gets or sets the selected range: the current cell is (<see cref="CellRange.Row"/>,
        /// <see cref="CellRange.Column"/>), the other corner stays where an extended selection began.
        /// </summary>
        public CellRange Selection
        {
            get { return _selHandler.Selection; }
            set { _selHandler.Selection = value; }
        }

        /// <summary>Selects a range of cells.</summary>
        public void Select(CellRange rng, bool scrollIntoView)
        {
            Select(rng.Row, rng.Column, rng.Row2, rng.Column2, scrollIntoView);
        }

        /// <summary>Selects a cell.</summary>
        public void Select(int row, int col, bool scrollIntoView)
        {
            Select(row, col, row, col, scrollIntoView);
        }

        /// <summary>Selects a cell and scrolls it into view.</summary>
        public void Select(int row, int col)
        {
            Select(row, col, true);
        }

        /// <summary>Selects a range from the current cell (<paramref name="row"/>, <paramref name="col"/>) to another corner.</summary>
        public void Select(int row, int col, int row2, int col2, bool scrollIntoView)
        {
            _selHandler.Select(row, col, row2, col2, scrollIntoView);
        }

        /// <summary>Selects every cell.</summary>
        public void SelectAll()
        {
            if (Rows.Count > 0 && Columns.Count > 0)
            {
                Select(0, 0, Rows.Count - 1, Columns.Count - 1, false);
            }
        }

        /// <summary>Gets whether a range is selected, holds the current cell, or neither.</summary>
        public SelectedState GetSelectedState(CellRange rng)
        {
            return _selHandler.GetSelectedState(rng);
        }

        internal SelectionHandler SelectionHandler
        {
            get { return _selHandler; }
        }

        #endregion

        #region ** editing

        /// <summary>Occurs before a cell is edited (the edit can be cancelled).</summary>
        public event EventHandler<CellEditEventArgs> BeginningEdit;
        /// <summary>Occurs when the editor of a cell was created, before it is shown.</summary>
        public event EventHandler<CellEditEventArgs> PrepareCellForEdit;
        /// <summary>Occurs before an edit is committed or cancelled.</summary>
        public event EventHandler<CellEditEventArgs> CellEditEnding;
        /// <summary>Occurs after an edit was committed or cancelled.</summary>
        public event EventHandler<CellEditEventArgs> CellEditEnded;
        /// <summary>Occurs before the edits of a row are committed to its data item.</summary>
        public event EventHandler<CellEditEventArgs> RowEditEnding;
        /// <summary>Occurs after the edits of a row were committed to its data item.</summary>
        public event EventHandler<CellEditEventArgs> RowEditEnded;
        /// <summary>Occurs when a binding of a cell editor reports a validation error, or drops one.</summary>
        public event EventHandler<ValidationErrorEventArgs> BindingValidationError;

        /// <summary>Raises <see cref="BeginningEdit"/>.</summary>
        protected internal virtual void OnBeginningEdit(CellEditEventArgs e) { if (BeginningEdit != null) BeginningEdit(this, e); }
        /// <summary>Raises <see cref="PrepareCellForEdit"/>.</summary>
        protected internal virtual void OnPrepareCellForEdit(CellEditEventArgs e) { if (PrepareCellForEdit != null) PrepareCellForEdit(this, e); }
        /// <summary>Raises <see cref="CellEditEnding"/>.</summary>
        protected internal virtual void OnCellEditEnding(CellEditEventArgs e) { if (CellEditEnding != null) CellEditEnding(this, e); }
        /// <summary>Raises <see cref="CellEditEnded"/>.</summary>
        protected internal virtual void OnCellEditEnded(CellEditEventArgs e) { if (CellEditEnded != null) CellEditEnded(this, e); }
        /// <summary>Raises <see cref="RowEditEnding"/>.</summary>
        protected internal virtual void OnRowEditEnding(CellEditEventArgs e) { if (RowEditEnding != null) RowEditEnding(this, e); }
        /// <summary>Raises <see cref="RowEditEnded"/>.</summary>
        protected internal virtual void OnRowEditEnded(CellEditEventArgs e) { if (RowEditEnded != null) RowEditEnded(this, e); }

        // the presentation framework reports binding errors as a routed event
        void OnValidationError(object sender, ValidationErrorEventArgs e)
        {
            if (BindingValidationError != null)
            {
                BindingValidationError(this, e);
            }
        }

        /// <summary>Gets the element that edits a cell, or null when no cell is edited.</summary>
        public FrameworkElement ActiveEditor
        {
            get { return _editHandler.ActiveEditor; }
        }

        /// <summary>Gets the cells that the editor covers (<see cref="CellRange.Empty"/> when no cell is edited).</summary>
        public CellRange EditorRange
        {
            get { return _editHandler.EditorRange; }
        }

        /// <summary>Starts editing the current cell.</summary>
        /// <param name="fullEdit">True for a full edit (F2, double click; arrow keys move the caret), false for typing over the cell.</param>
        public bool StartEditing(bool fullEdit)
        {
            var sel = Selection;
            return StartEditing(fullEdit, sel.Row, sel.Column);
        }

        /// <summary>Starts editing a cell.</summary>
        public bool StartEditing(bool fullEdit, int row, int col)
        {
            return _editHandler.StartEditing(fullEdit, row, col);
        }

        /// <summary>Commits (or cancels) the edit of the cell being edited (false when it is not valid).</summary>
        public bool FinishEditing(bool cancel = false)
        {
            return _editHandler.FinishEditing(cancel);
        }

        /// <summary>Gets whether a cell can be edited.</summary>
        public bool AllowEditing(int row, int col)
        {
            return _editHandler.AllowEditing(row, col);
        }

        /// <summary>Gets or sets whether a BeginningEdit handler cancelled the last edit.</summary>
        internal bool EditCanceled { get; set; }

        /// <summary>Gets or sets whether text input already took the Enter key.</summary>
        internal bool EnterKeyHandled { get; set; }

        #endregion

        #region ** pointer

        /// <summary>Occurs when a cell is clicked or tapped.</summary>
        public event ClickEventHandler Click;
        /// <summary>Occurs when a cell is double-clicked or double-tapped.</summary>
        public event ClickEventHandler DoubleClick;
        /// <summary>Raises <see cref="Click"/>.</summary>
        protected internal virtual void OnClick(ClickEventArgs e) { if (Click != null) Click(this, e); }
        /// <summary>Raises <see cref="DoubleClick"/>.</summary>
        protected internal virtual void OnDoubleClick(ClickEventArgs e) { if (DoubleClick != null) DoubleClick(this, e); }

        /// <summary>Occurs while a column is resized.</summary>
        public event EventHandler<CellRangeEventArgs> ResizingColumn;
        /// <summary>Occurs after a column was resized.</summary>
        public event EventHandler<CellRangeEventArgs> ResizedColumn;
        /// <summary>Occurs while a row is resized.</summary>
        public event EventHandler<CellRangeEventArgs> ResizingRow;
        /// <summary>Occurs after a row was resized.</summary>
        public event EventHandler<CellRangeEventArgs> ResizedRow;
        /// <summary>Occurs when the user starts dragging a column header (the drag can be cancelled).</summary>
        public event EventHandler<CellRangeEventArgs> DraggingColumn;
        /// <summary>Occurs after a column was dropped in a new place.</summary>
        public event EventHandler<CellRangeEventArgs> DraggedColumn;
        /// <summary>Occurs when the user starts dragging a row header (the drag can be cancelled).</summary>
        public event EventHandler<CellRangeEventArgs> DraggingRow;
        /// <summary>Occurs after a row was dropped in a new place.</summary>
        public event EventHandler<CellRangeEventArgs> DraggedRow;
        /// <summary>Raises <see cref="ResizingColumn"/>.</summary>
        protected internal virtual void OnResizingColumn(CellRangeEventArgs e) { if (ResizingColumn != null) ResizingColumn(this, e); }
        /// <summary>Raises <see cref="ResizedColumn"/>.</summary>
        protected internal virtual void OnResizedColumn(CellRangeEventArgs e) { if (ResizedColumn != null) ResizedColumn(this, e); }
        /// <summary>Raises <see cref="ResizingRow"/>.</summary>
        protected internal virtual void OnResizingRow(CellRangeEventArgs e) { if (ResizingRow != null) ResizingRow(this, e); }
        /// <summary>Raises <see cref="ResizedRow"/>.</summary>
        protected internal virtual void OnResizedRow(CellRangeEventArgs e) { if (ResizedRow != null) ResizedRow(this, e); }
        /// <summary>Raises <see cref="DraggingColumn"/>.</summary>
        protected internal virtual void OnDraggingColumn(CellRangeEventArgs e) { if (DraggingColumn != null) DraggingColumn(this, e); }
        /// <summary>Raises <see cref="DraggedColumn"/>.</summary>
        protected internal virtual void OnDraggedColumn(CellRangeEventArgs e) { if (DraggedColumn != null) DraggedColumn(this, e); }
        /// <summary>Raises <see cref="DraggingRow"/>.</summary>
        protected internal virtual void OnDraggingRow(CellRangeEventArgs e) { if (DraggingRow != null) DraggingRow(this, e); }
        /// <summary>Raises <see cref="DraggedRow"/>.</summary>
        protected internal virtual void OnDraggedRow(CellRangeEventArgs e) { if (DraggedRow != null) DraggedRow(this, e); }

        /// <summary>Gets the part of the grid where a pointer event happened.</summary>
        public HitTestInfo HitTest(RoutedEventArgs e)
        {
            return new HitTestInfo(this, e);
        }

        /// <summary>Gets the part of the grid at a point (in the grid's coordinates).</summary>
        public HitTestInfo HitTest(Point pt)
        {
            return new HitTestInfo(this, pt);
        }

        internal bool IsMouseDown
        {
            get { return _mouseHandler.IsMouseDown; }
        }

        #endregion

        #region ** keyboard

        /// <summary>
        /// Moves the selection, collapses groups, selects all, copies and pastes on key presses.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            HandleKeyDown(e);
        }

        internal void HandleKeyDown(KeyEventArgs e)
        {
            _keyHandler.HandleKeyDown(e);
        }

        #endregion

        #region ** clipboard

        /// <summary>
        /// Copies the selected cells to the clipboard as text: cells separated by tabs, rows by
        /// new lines, with the headers that <see cref="ClipboardCopyMode"/> asks for.
        /// </summary>
        public void Copy()
        {
            var sel = Selection;
            if (!IsRangeValid(sel) || ClipboardCopyMode == ClipboardCopyMode.None)
            {
                return;
            }
            var mode = ClipboardCopyMode;
            bool colHeaders = mode == ClipboardCopyMode.IncludeAllHeaders || mode == ClipboardCopyMode.IncludeColumnHeaders;
            bool rowHeaders = mode == ClipboardCopyMode.IncludeAllHeaders || mode == ClipboardCopyMode.IncludeRowHeaders;
            var sb = new StringBuilder();
            var cells = new List<string>();
            if (colHeaders)
            {
                if (rowHeaders) cells.Add(string.Empty);
                for (int c = sel.LeftColumn; c <= sel.RightColumn; c++)
                {
                    cells.Add(Columns[c].GetHeader());
                }
                sb.AppendLine(string.Join("\t", cells));
            }
            for (int r = sel.TopRow; r <= sel.BottomRow; r++)
            {
                cells.Clear();
                if (rowHeaders) cells.Add(Convert.ToString(_rowHdrs[r, 0]));
                for (int c = sel.LeftColumn; c <= sel.RightColumn; c++)
                {
                    cells.Add(Rows[r].GetDataFormatted(Columns[c]));
                }
                sb.AppendLine(string.Join("\t", cells));
            }
            Clipboard.SetText(sb.ToString());
        }

        /// <summary>
        /// Pastes text from the clipboard into the cells, from the top left selected cell (cells
        /// that can't be edited keep their values).
        /// </summary>
        public void Paste()
        {
            var sel = Selection;
            if (!IsRangeValid(sel) || ClipboardPasteMode == ClipboardPasteMode.None || !Clipboard.ContainsText() || !FinishEditing())
            {
                return;
            }
            var lines = Clipboard.GetText().TrimEnd('\r', '\n').Split('\n');
            for (int i = 0; i < lines.Length && sel.TopRow + i < Rows.Count; i++)
            {
                var values = lines[i].TrimEnd('\r').Split('\t');
                for (int j = 0; j < values.Length && sel.LeftColumn + j < Columns.Count; j++)
                {
                    int r = sel.TopRow + i, c = sel.LeftColumn + j;
                    if (AllowEditing(r, c))
                    {
                        this[r, c] = StringToNumber(values[j], c);
                    }
                }
            }
            UpdateAggregates(null, true);
        }

        #endregion
    }
}
