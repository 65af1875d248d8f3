namespace C1.Win.C1FlexGrid
{
  using System;
  using System.ComponentModel.Design;
  using System.ComponentModel;
  using System.Drawing;
  using System.Drawing.Design;
  using System.Reflection;
    using System.Resources;
    using System.Windows.Forms;
    using System.Runtime.Serialization.Formatters.Binary;
    using C1.Win.C1FlexGrid.Util.Styles;

  /// <summary>
    /// A grid suitable for Microsoft .NET applications.
    /// Supports merging and lookup list functionality.
  /// </summary>
    [Designer("C1.Win.C1FlexGrid.Design.Designer, C1.Win.C1FlexGrid.2.Design")]
	public class C1FlexGrid
    : C1FlexGridBase, ISupportInitialize
  {
    /// <summary>
    /// Defaults to None, so no merging or spilling happens until it is set.
    /// </summary>
    private AllowMergingEnum _allowMerging;

    /// <summary>
      /// Initializes a new instance of the <see cref="C1FlexGrid"/> class.
    /// </summary>
    public C1FlexGrid() : base()
    {
        _allowMerging = AllowMergingEnum.None;
    }

    /// <summary>
    /// Defers the grid's layout while a form designer's code sets it up (see <see cref="EndInit"/>).
    /// </summary>
    public void BeginInit()
    {
        SuspendLayout();
    }

    /// <summary>
    /// Lays the grid out once it is set up.
    /// </summary>
    public void EndInit()
    {
        ResumeLayout();
    }

    //------------------------------------------------------
    #region ** object model
    //------------------------------------------------------
    #region ** Merge
    /// <summary>
    /// Determines whether cells in the grid can be merged when adjacent cells contain the same data.
    /// </summary>
    public AllowMergingEnum AllowMerging
    {
      get { return _allowMerging; }
      set 
      {
        if (_allowMerging == value)
          return;
        _allowMerging = value;
        // The merge mode changes the layout of every cell, so the whole control is repainted.
        Invalidate();
      }
    }
    /// <summary>
    /// Determines whether <see cref="AllowMerging"/> should be persisted.
    /// </summary>
      /// <returns>True if <see cref="AllowMerging"/> shall be persisted.</returns>
    public bool ShouldSerializeAllowMerging()
    {
        // None is the default, so only other values need to be persisted.
        return (_allowMerging != AllowMergingEnum.None);
    }

    /// <summary>
    /// Gets the range of cells to merged with the specified cell.
    /// </summary>
    /// <param name="row">Row index of the cell.</param> 
    /// <param name="col">Column index of the cell.</param> 
    /// <param name="clip">Determines whether to constraint the merged range to the visible cells.</param> 
    /// <returns>The merged range.  If there is no merge, return a single cell range.</returns>
    public virtual CellRange GetMergedRange(int row, int col, bool clip)
    {
      // single cell range by default
      CellRange rg = new CellRange(_grid, row, col);

      // nothing to do?
      if (!MergeCol(col) && !MergeRow(row))
        return rg;

      // merge->spill?
      if (_allowMerging == AllowMergingEnum.Spill)
        return GetSpillRange(rg, true);

      // merge->nodes?
      if (_allowMerging == AllowMergingEnum.Nodes)
        return GetSpillRange(rg, false);

      // merge->fixed only?
      if (_allowMerging == AllowMergingEnum.FixedOnly)
      {
        // In FixedOnly mode scrollable cells stay single; only fixed cells go on to the default
        // merge.
        if (!_grid.IsCellFixed(row, col))
          return rg;
      }

      // default merge
      return GetDefaultMergedRange(rg, clip, true, true);
    }
    /// <summary>
    /// Gets the range of cells to merged with the specified cell.
    /// </summary>
    /// <param name="row">Row index of the cell.</param> 
    /// <param name="col">Column index of the cell.</param> 
    /// <returns>The merged range.  If there is no merge, return a single cell range.</returns>
    public CellRange GetMergedRange(int row, int col)
    {
        return GetMergedRange(row, col, false);
    }

    /// <summary>
    /// Grows a single-cell range over neighbours holding equal data: first vertically, then
    /// horizontally, but only if the range is still a single row. vert and horz turn each direction
    /// off, which the recursive checks use to avoid looping back.
    /// </summary>
    protected CellRange GetDefaultMergedRange(CellRange rg, bool clip, bool vert, bool horz)
    {
      int r = rg.r1;
      int c = rg.c1;

      // empty cell?
      object data = GetData(r, c);
      // Empty cells never merge, so blank areas stay separate cells.
      if (IsEmpty(data))
        return rg;

      // merge in vertical direction (nodes merge only in this direction)
      RowCollection rows = Rows;
      // Node rows are kept out of vertical merges so that outline rows stay distinct.
      if (vert && MergeCol(c) && !rows[rg.r1].IsNode)
      {
        // merge fixed/non-fixed areas separately
        int fr0 = rows.Fixed;
        int sr0 = fr0 + rows.Frozen;

        // Fixed, frozen and scrollable rows merge only within their own band, so a merge never
        // crosses a band boundary. For example, with 1 fixed and 2 frozen rows, row 2 can merge
        // only within rows 1..2.
        if (r < fr0)
        {
          rg = MergeVert(rg, 0, fr0 - 1, data);
        }
        else if (r < sr0)
        {
          rg = MergeVert(rg, fr0, sr0 - 1, data);
        }
        else
        {
          int r1 = sr0;
          int r2 = Rows.Count - 1;
          // When clipping, the merge is limited to the visible rows; if nothing in the band is
          // visible, the cell stays single.
          if (clip)
          {
            if (r1 < TopRow) r1 = TopRow;
            if (r2 > BottomRow) r2 = BottomRow;
            if (r1 > r2) return rg;
          }
          rg = MergeVert(rg, r1, r2, data);
        }
        
        // need to constrain horizontal resulting range?
        if (rg.r2 > rg.r1 && c > Cols.Fixed && RestrictCols())
        {
          CellRange check = new CellRange(_grid, r, c - 1);
          // In restricted-columns mode a vertical merge may not reach beyond the merge of the
          // column to its left, which produces a stepped layout. Only vertical merging is checked,
          // so the recursion stays one-directional.
          check = GetDefaultMergedRange(check, clip, true, false);
          if (rg.r1 < check.r1) rg.r1 = check.r1;
          if (rg.r2 > check.r2) rg.r2 = check.r2;
        }
      }

      // merge in horizontal direction (only if single row)
      if (rg.r1 == rg.r2 && MergeRow(r))
      {
        if (horz)
        {
          int fc0 = Cols.Fixed;
          int sc0 = fc0 + Cols.Frozen;
          if (c < fc0)
          {
            rg = MergeHorz(rg, 0, fc0 - 1, data);
          }
          else if (c < sc0)
          {
            rg = MergeHorz(rg, fc0, sc0 - 1, data);
          }
          else
          {
            int c1 = sc0;
            int c2 = Cols.Count - 1;
            if (clip)
            {
              if (c1 < LeftCol) c1 = LeftCol;
              if (c2 > RightCol) c2 = RightCol;
              if (c1 > c2) return rg;
            }
            rg = MergeHorz(rg, c1, c2, data);
          }

          // need to constrain vertical resulting range?
          if (rg.c2 > rg.c1 && r > Rows.Fixed && RestrictRows())
          {
            // In restricted-rows mode the horizontal span is trimmed to the merged range of the
            // row above.
            CellRange check = GetMergedRange(r - 1, c, clip);
            if (rg.c1 < check.c1) rg.c1 = check.c1;
            if (rg.c2 > check.c2) rg.c2 = check.c2;
          }
        }
      }
      return rg;
    }
    /// <summary>
    /// Extends the range up and then down while rows are not nodes and hold data equal to data; min
    /// and max are inclusive band limits.
    /// </summary>
    private CellRange MergeVert(CellRange rg, int min, int max, object data)
    {
      // up
      while (rg.r1 > min && !Rows[rg.r1 - 1].IsNode && MergeCell(rg.r1 - 1, rg.c1, data))
        rg.r1--;

      // down
      while (rg.r2 < max && !Rows[rg.r2 + 1].IsNode && MergeCell(rg.r2 + 1, rg.c1, data))
        rg.r2++;
      
      return rg;  
    }
    private CellRange MergeHorz(CellRange rg, int min, int max, object data)
    {
      // left
      while (rg.c1 > min && MergeCell(rg.r1, rg.c1 - 1, data))
      {
        // A column is not taken in if its cell is already part of a vertical merge, because that
        // would produce a non-rectangular range.
        CellRange rgChk = GetCellRange(rg.r1, rg.c1 - 1);
        rgChk = GetDefaultMergedRange(rgChk, true, true, false);
        if (rgChk.r1 != rgChk.r2)
          break;

        rg.c1--;
      }

      // right
      while (rg.c2 < max && MergeCell(rg.r1, rg.c2 + 1, data))
      {
        CellRange rgChk = GetCellRange(rg.r1, rg.c2 + 1);
        rgChk = GetDefaultMergedRange(rgChk, true, true, false);
        if (rgChk.r1 != rgChk.r2)
          break;

        rg.c2++;
      }
      
      return rg;  
    }
    /// <summary>
    /// Spill lets text in a cell extend over empty cells to its right. An empty cell that falls
    /// inside the spill of a cell to its left returns that cell's range. When measure is false, as
    /// in Nodes mode, the content width is treated as unlimited, so the cell spills as far as the
    /// next non-empty cell.
    /// </summary>
    private CellRange GetSpillRange(CellRange rg, bool measure)
    {
      /// Spill range->: marks cells to the right of cell 
      /// without value (conceptually as though they were merged to the right).

      int r = rg.r1;
      int c = rg.c1;

      /// Note: only do this for left-aligned or general cells containing strings
      ColumnCollection cols = Cols;
      if (IsEmpty(r, c))
      {
        // merge left if empty (and cells are string/general)
        if (c == 0 || c == cols.Fixed)
          return rg;

        CellRange rgChk = GetCellRange(rg.r1, rg.c1 - 1);
        // The recursion walks left through a run of empty cells until it finds the cell whose text
        // could spill over them.
        rgChk = GetSpillRange(rgChk, measure); // recursive for consecutive merged columns
        // The empty cell belongs to the left range only if that range actually reaches it.
        if (!rgChk.ContainsCol(c))
          return rg;

        return rgChk;
      }

      // exclude hidden columns first
      if (!cols[c].Visible)
        return rg;

      // exclude cells that are right aligned or general cells with integer data
      Style style = _grid.GetStyleDisplay(r, c);
      // Text that is far-aligned, or general-aligned with data of a type assignable from Int32
      // other than object, would grow leftward, so it does not spill right.
      AlignHorzEnum align = (AlignHorzEnum)style.GetAttribute("AlignHorz");
      if (align == AlignHorzEnum.General)
      {
        object chkData = GetData(r, c);
        if (chkData != null)
        {
          Type chkType = chkData.GetType();
          if (chkType.IsAssignableFrom(typeof(Int32)) && chkType != typeof(Object))
            return rg;
        }
      }
      else if (align == AlignHorzEnum.Far)
      {
        return rg;
      }

      // find index of last column the cell may spill into
      int max = (c < cols.Fixed) ? cols.Fixed - 1 : cols.Count - 1;
      if (max <= c)
        return rg;

      // the next cell must be empty
      if (!IsEmpty(r, c + 1))
        return rg;

      // measure the content of the cell
      int needed = int.MaxValue;
      if (measure)
      {
        using (Graphics g = CreateGraphics())
        {
          Image img;
          CheckEnum chk;
          string txt = GetDataDisplay(r, c, out img, out chk);
          needed = style.GetWidth(g, txt, img);
        }
        // Space taken by the tree glyphs in this column is added to the needed width.
        needed += _grid._tree.TreeWidth(c);
      }

      // spill into empty cells until the content fits
      int width = cols[c].WidthDisplay;
      // Columns are added one at a time until their combined display width fits the content. For
      // example, needed 150 with columns 80 and 60 wide gives 140, so a third column is added; the
      // loop stops at the first non-empty cell.
      while (width < needed && rg.c2 < max)
      {
        if (!IsEmpty(r, rg.c2 + 1))
          return rg;

        rg.c2++;
        width += cols[rg.c2].WidthDisplay;
      }
      return rg;
    }
    #endregion

    //------------------------------------------------------

    #region ** overrides

    /// <summary>
    /// Assigns a specified value to a cell.
    /// </summary>
    /// <returns>True if the specified value has been assigned to the cell; False otherwise.</returns> 
    /// <param name="row">Row index of the cell.</param>
    /// <param name="col">Column index of the cell.</param>
    /// <param name="data">Value to be stored in the cell.</param>
    /// <param name="coerce">Whether to check and convert the type.</param>
    public override bool SetData(int row, int col, object data, bool coerce)
    {
      // merged cell?
      if (!MergeCell(row, col))
        return base.SetData(row, col, data, coerce);

      // check merged range
      CellRange rg = GetMergedRange(row, col, false);
      // A spill or node range shows only its left cell's value, so only that cell is written;
      // other modes write the whole merged range.
      switch (_allowMerging)
      {
        // set left-most cell in range to spill or nodes
        case AllowMergingEnum.Spill:
        case AllowMergingEnum.Nodes:
          rg.c2 = rg.c1;
          break;
      }
      return base.SetData(rg, data, coerce);
    }
    
    /// <summary>
    /// Sets CheckEnum value to a cell.
    /// </summary>
    /// <param name="row">Row index of the cell.</param>
    /// <param name="col">Column index of the cell.</param>
    /// <param name="check">Value to be stored.</param>
    public override void SetCellCheck(int row, int col, CheckEnum check)
    {
      // merged cell?
      if (!MergeCell(row, col))
      {
        base.SetCellCheck(row, col, check);
        return;
      }

      // special case: CheckEdit in DataMap, value represents checkbox
      if (_grid.ShowValueAsCheck(row, col))
      {
        // When the value is shown as a check box, the check state is stored as a boolean value
        // through SetData, which also handles the merge.
        bool value = check == CheckEnum.Checked || check == CheckEnum.TSChecked;	
        SetData(row, col, value);
        return;
      }

      // check merged range
      CellRange rg = GetMergedRange(row, col, false);
      switch (_allowMerging)
      {
        // set left-most cell in range to spill or nodes
        case AllowMergingEnum.Spill:
        case AllowMergingEnum.Nodes:
          rg.c2 = rg.c1;
          break;
      }

      // set check state for all cells in range
      for (row = rg.r1; row <= rg.r2; row++)
      for (col = rg.c1; col <= rg.c2; col++)
        _grid.SetCellCheck(row, col, check);
    }

    /// <summary>
    /// Invalidates the specified cell range.
    /// </summary>
    /// <param name="rg">CellRange to be invalidated.</param>
    public override void Invalidate(CellRange rg)
    {
        // Invalid ranges are ignored.
        if (!rg.IsValid) return;

      // no special treatment for fixed cells, etc
      if (_allowMerging == AllowMergingEnum.None || rg.c1 < 0 || rg.r1 < 0)
      {
        base.Invalidate(rg);
        return;
      }

      // need to invalidate entire grid if any cell in the range is resizable
      rg.Normalize();
      bool resize = false;
      // Only cells on the range's border are tested; if any border cell belongs to a larger merge,
      // the merge extends past rg, so the whole control is invalidated.
      for (int r = rg.r1; r <= rg.r2 && !resize; r++)
      {
        // left or right column might have merged row resize adjusted
        if (!GetMergedRange(r, rg.c1, true).IsSingleCell) resize = true;
        if (rg.c1 != rg.c2 && !resize) // column does not span all cells
        {
          if (!GetMergedRange(r, rg.c2, true).IsSingleCell) resize = true;
        }
      }
      // Same test along the top and bottom rows, for the columns between the two ends.
      for (int c = rg.c1 + 1; c <= rg.c2 - 1 && !resize; c++)
      {
        if (!GetMergedRange(rg.r1, c, true).IsSingleCell) resize = true;
        if (rg.r1 != rg.r2 && !resize) // rows does not span all cells
        {
          if (!GetMergedRange(rg.r2, c, true).IsSingleCell) resize = true;
        }
      }
      if (resize)
      {
        base.Invalidate();
        return;
      }
      base.Invalidate(rg);
    }

    #endregion

    //------------------------------------------------------

    #region ** others

    internal override Rectangle GetCellRectDisplay(int row, int col, bool clipHorz, bool clipVert)
    {
      // invalid cell?
      if (row < 0 || col < 0)
        return base.GetCellRectDisplay(row, col, clipHorz, clipVert);

      // non-merged cell?
      if (!MergeCell(row, col))
        return base.GetCellRectDisplay(row, col, clipHorz, clipVert);
      
      // get merged range
      CellRange rg = GetMergedRange(row, col, true);
      // When the cell has no merge, the base rectangle is used as is.
      if (rg.IsSingleCell)
        return base.GetCellRectDisplay(row, col, clipHorz, clipVert);

      // different corners
      Rectangle top = base.GetCellRectDisplay(rg.r1, rg.c1, clipHorz, clipVert);
      Rectangle bot = base.GetCellRectDisplay(rg.r2, rg.c2, clipHorz, clipVert);
      // The union of the top-left and bottom-right cell rectangles covers the whole merged block.
      return Rectangle.Union(top, bot);
    }
    /// <summary>
    /// Gets a <see cref="System.Drawing.Rectangle"/> representing the area of the editor for a given cell, in pixels.
    /// </summary>
    /// <param name="row">Row index of the cell.</param>
    /// <param name="col">Column index of the cell.</param>
    /// <returns>A <see cref="System.Drawing.Rectangle"/> representing the area of the editor, in pixels.</returns>
    internal override Rectangle GetCellRectEditor(int row, int col)
      {
          if (MergeCell(row, col))
          {
              CellRange rg = GetMergedRange(row, col, true);
              // The editor is positioned at the top-left cell, which holds the value of the merged
              // block.
              row = rg.r1;
              col = rg.c1;
          }
          return base.GetCellRectEditor(row, col);
      }

    internal override bool StartEditing(int row, int col, char key, bool force)
    {
      // merged cell?
      if (MergeCell(row, col))
      {
        // edit top-left merged cell
        CellRange rg = GetMergedRange(row, col, false);
        // Editing always goes to the top-left cell, because that cell holds the shared value.
        row = rg.r1;
        col = rg.c1;
      }
      return base.StartEditing(row, col, key, force);
    }

    internal override bool StartEditing(int row, int col, Point ptMouse, bool dblClick)
    {
      // merged cell?
      if (MergeCell(row, col))
      {
        // edit top-left merged cell
        CellRange rg = GetMergedRange(row, col, false);
        row = rg.r1;
        col = rg.c1;
      }
      return base.StartEditing(row, col, ptMouse, dblClick);
    }

    internal override bool IsCellCursor(int row, int col)
    {
      // non-merged grid?
      if (!MergeCell(row, col))
        return base.IsCellCursor(row, col);

      // check if entire merged range has the focus
      bool unused, result;
      // The cursor counts as here if it is in any cell of the merged range.
      ScanRange(row, col, out unused, out result);
      return result;
    }
    
    internal override int CheckNodeChildren(int row, int col, int level)
    {
      // non-merged grid?
      if (!MergeCell(row, col))
        return base.CheckNodeChildren(row, col, level);

      // look at last child; it should be the only one
      CellRange rg = GetMergedRange(row, col, false);
      // The row computed here is not used afterwards; rg.r2 is passed on directly.
      row = (SubtotalPosition == SubtotalPositionEnum.AboveData) ? rg.r2 : rg.r1;
      return base.CheckNodeChildren(rg.r2, col, level);
    }

    internal override bool IsCellHighlighted(int row, int col)
    {
      // non-merged grid?
      if (!MergeCell(row, col))
        return base.IsCellHighlighted(row, col);

      // exclude these cases:
      if (HighLight == HighLightEnum.Never)
        return false;
      // Highlighting with focus only shows when the grid has focus.
      if (HighLight == HighLightEnum.WithFocus && !Focused)
        return false;
      if (_grid.IsCellFixed(row, col))
        return false;

      // include if merged cell contains current cell
      bool result, cursor;
      // The merged block is highlighted as a whole if any of its cells is selected.
      ScanRange(row, col, out result, out cursor);

      // exclude if [FocusRect] is showing
      // (no way to know if other cells in grid will be highlighted; so we highlight everything)
      if (cursor)
      {
        // A merged block that holds the cursor is not highlighted while a focus rectangle is shown
        // or while an editor is open.
        if (FocusRect != FocusRectEnum.None && Focused)
          return false;
        if (Editor != null)
          return false;
      }
      return result;
    }

    #endregion

    //------------------------------------------------------

    #region ** subclass overrides for painting

    protected override void DrawRow(PaintEventArgs e, int row)
    {
      // nothing to draw?
      if (Cols.Count == 0 || Rows[row].HeightDisplay == 0)
        return;

      // non-merged rows?
      if (!MergeRow(row))
      {
        base.DrawRow(e, row);
        return;
      }

      // merged rows!
      Rectangle rect = _grid.GetCellRect(row, 0);
      // Scrollable rows are shifted by the scroll offset; fixed and frozen rows are not.
      int sr0 = Rows.Fixed + Rows.Frozen;
      if (row >= sr0)
        rect.Y += ScrollPosition.Y;

      // draw fixed cells
      int fc0 = Cols.Fixed + Cols.Frozen;
      // DrawCell returns the last column it covered, so the loop skips over columns a merge has
      // already painted.
      for (int c = 0; c < fc0; c = DrawCell(e, row, c) + 1) ;

      // exclude area covered by fixed cells
      if (fc0 > 0 && fc0 < Cols.Count)
      {
        rect = _grid.GetCellRect(row, 0);
        if (row >= sr0)
          rect.Y += ScrollPosition.Y;
        rect.Width = Cols[fc0].Left;
        // Clipping out the fixed area keeps scrolled merged cells from painting over the fixed
        // columns.
        ExcludeClip(e.Graphics, rect);
      }

      // draw all cells in view
      if (LeftCol > -1 && RightCol > -1)
      {
        for (int c = LeftCol; c <= RightCol; c = DrawCell(e, row, c) + 1) ;
      }
    }

    protected override int DrawCell(PaintEventArgs e, int row, int col)
    {
      // unmerged cells?
      if (!MergeCell(row, col))
        return base.DrawCell(e, row, col);

      // get merged range
      CellRange rg = GetMergedRange(row, col, true);
      if (rg.IsSingleCell)
        return base.DrawCell(e, row, col);

      // already drawn?  remember we're not clipping picture cells
      // and cells in the merged range may not be visible
      if (row > rg.r1 && (row > TopRow || row > 0 && row < Rows.Fixed))
        return rg.c2;
      if (col > rg.c1 && (col > LeftCol || col > 0 && col < Cols.Fixed))
        return rg.c2;

      // exclude if not drawing area
      Rectangle topRect = base.GetCellRectDisplay(rg.r1, rg.c1, true, true);
      Rectangle botRect = base.GetCellRectDisplay(rg.r2, rg.c2, true, true);
      Rectangle rect = Rectangle.Union(topRect, botRect);
      Rectangle outer = ClientRectangle;

      // exclude if not drawing area
      if (rect.Left > outer.Right)
        return rg.c2;
      // Blocks outside the repaint area or with no size are skipped, but rg.c2 is still returned
      // so the row loop keeps advancing.
      if (!rect.IntersectsWith(e.ClipRectangle) || rect.IsEmpty)
        return rg.c2;

      // draw top-left corner
      row = rg.r1;
      col = rg.c1;
      Image img;
      CheckEnum chk;
      string txt = GetDataDisplay(row, col, out img, out chk);
      Style style = GetStyleDisplay(row, col);

      // The whole block is painted with the content and style of its top-left cell.
      DrawCell(e.Graphics, row, col, style, rect, txt, img, chk);
      
      // all done
      return rg.c2;
    }

    #endregion

    //------------------------------------------------------

    #region ** overrides for behavior

    internal override void MoveSelection(MoveCursorEnum move, bool extend)
    {
      // not handling merging?  call base...
      if (_allowMerging == AllowMergingEnum.None)
      {
        base.MoveSelection(move, extend);
        return;
      }

      // get active cursor
      CellRange rg = SelHandler.GetRange();
      // Extending moves the active end of the selection; a plain move starts from the anchor.
      int r = extend ? rg.r2 : rg.r1;
      int c = extend ? rg.c2 : rg.c1;

      // get merged range for active cell
      rg = GetMergedRange(r, c, false);
      switch (move)
      {
        // Movement starts from the edge of the merged block, so one keystroke leaves the whole
        // block.
        case MoveCursorEnum.CellUp:    r = rg.r1; break;
        case MoveCursorEnum.CellDown:  r = rg.r2; break;
        case MoveCursorEnum.CellPrev:  c = rg.c1; break;
        case MoveCursorEnum.CellLeft:  c = rg.c1; break;
        case MoveCursorEnum.CellRight: c = rg.c2; break;
        case MoveCursorEnum.CellNext:  c = rg.c2; break;
      }

      // go do it
      MoveSelection(move, extend, r, c);
    }
    /// <summary>
    /// Resize one column.
    /// </summary>
    /// <param name="g">Graphics object to use.</param>
    /// <param name="row1">First row included.</param>
    /// <param name="col1">First column included.</param>
    /// <param name="row2">Last row included.</param>
    /// <param name="col2">Last column included.</param>
    /// <param name="extra">Extra space added.</param>
    /// <param name="flags">Resizing <see cref="C1.Win.C1FlexGrid.AutoSizeFlags"/>.</param>
    internal override void AutoSizeCols(Graphics g, int row1, int col1, int row2, int col2, int extra, AutoSizeFlags flags)
    {
      // common case: no special handling required
      if (_allowMerging == AllowMergingEnum.None)
      {
        base.AutoSizeCols(g, row1, col1, row2, col2, extra, flags);
        return;
      }

      // read flags
      bool skipHidden = (flags & AutoSizeFlags.IgnoreHidden) != 0;
      // Merged cells count unless IgnoreMerged is set; when they count, their width is shared
      // across the columns they cover.
      bool incMerged = (flags & AutoSizeFlags.IgnoreMerged) == 0;
      bool sameSize = (flags & AutoSizeFlags.SameSize) != 0;

      // loop through columns
      int r, c, max = -1;
      for (c = col1; c <= col2; c++)
      {
        // skip hidden columns
        if (skipHidden && Cols[c].WidthDisplay == 0) continue;

        // add extra width for tree icon
        GridTree tree = _grid._tree;
        int tw = tree.TreeWidth(c);
        // With a button bar, the tree width plus its indent sets a minimum; extra is subtracted
        // because it is added back when the width is applied.
        if (tw > 0 && (tree._style & TreeStyleFlags.ButtonBar) != 0)
          max = tw + tree._indent - extra;

        // loop through rows
        for (r = row1; r <= row2; r++)
        {
          // skip hidden rows
          if (skipHidden && Rows[r].HeightDisplay == 0) continue;

          // skip cells that we don't need to resize
          Image img;
          CheckEnum chk;
          string txt = GetDataDisplay(r, c, out img, out chk);
          if (img == null && txt.Length == 0)
            continue;

          // measure text and image in cell
          Style style = GetStyleDisplay(r, c);
          int width = style.GetWidth(g, txt, img) + tw;

          // scale for merged cells
          if (MergeCell(r, c))
          {
            CellRange rg = GetMergedRange(r, c, false);
            if (!incMerged && !rg.IsSingleCell) continue;
            // The width is split evenly over the merged columns. For example, 300 pixels over 3
            // columns needs 100 in each; integer division rounds down.
            width /= rg.c2 - rg.c1 + 1;
          }

          // bigger than previous cells?
          if (width > max)
            max = width;
        }

        // non-uniform column size:  resize column now
        if (!sameSize && max > -1)
        {
          // In non-uniform mode each column is sized as soon as it is measured, and max is reset
          // for the next column.
          Cols[c].Width = max + extra;
          max = -1;
        }
      }

      // uniform column size: resize all columns
      if (sameSize && max > -1)
      {
        for (c = col1; c <= col2; c++)
          Cols[c].Width = max + extra;
      }
    }
    /// <summary>
    /// Resize one row.
    /// </summary>
    /// <param name="g">Graphics object to use.</param>
    /// <param name="row1">First row included.</param>
    /// <param name="col1">First column included.</param>
    /// <param name="row2">Last row included.</param>
    /// <param name="col2">Last column included.</param>
    /// <param name="extra">Extra space added.</param>
    /// <param name="flags">Resizing <see cref="C1.Win.C1FlexGrid.AutoSizeFlags"/>.</param>
    internal override void AutoSizeRows(Graphics g, int row1, int col1, int row2, int col2, int extra, AutoSizeFlags flags)
    {
      // common case: no special handling required
      if (_allowMerging == AllowMergingEnum.None)
      {
        base.AutoSizeRows(g, row1, col1, row2, col2, extra, flags);
        return;
      }

      // read flags
      bool skipHidden = (flags & AutoSizeFlags.IgnoreHidden) != 0;
      bool incMerged = (flags & AutoSizeFlags.IgnoreMerged) == 0;
      bool sameSize = (flags & AutoSizeFlags.SameSize) != 0;

      // loop through rows
      int c, r, max = -1;
      for (r = row1; r <= row2; r++)
      {
        // skip hidden rows
        if (skipHidden && Rows[r].HeightDisplay == 0) continue;

        // loop through columns
        for (c = col1; c <= col2; c++)
        {
          // skip hidden columns
          if (skipHidden && Cols[c].WidthDisplay == 0) continue;

          // skip cells that we don't need to resize
          Image img;
          CheckEnum chk;
          string txt = GetDataDisplay(r, c, out img, out chk);
          if (img == null && txt.Length == 0)
            continue;

          // measure text and image in cell
          Style style = GetStyleDisplay(r, c);

          //  get rect
          Rectangle rect = GetCellRectDisplay(r, c, false, false);
          // Text is wrapped at the display width of the cell, which for a merged cell spans the
          // whole block.
          int height = style.GetHeight(g, rect.Width, txt, img);

          // scale for merged cells
          if (MergeCell(r, c))
          {
            CellRange rg = GetMergedRange(r, c, false);
            if (!incMerged && !rg.IsSingleCell) continue;
            // The height is split evenly over the merged rows. For example, 60 pixels over 3 rows
            // gives 20 in each.
            height /= rg.r2 - rg.r1 + 1;
          }

          // bigger than previous cells?
          if (height > max)
            max = height;
        }

        // non-uniform row size:  resize row now
        if (!sameSize && max > -1)
        {
          int h = max + extra;
          // A height at or below the default becomes -1, which makes the row use the default size.
          if (h <= Rows.DefaultSize)
            h = -1;
          Rows[r].Height = h;
          max = -1;
        }
      }

      // uniform row size: resize all rows
      if (sameSize && max > -1)
      {
        int h = max + extra;
        if (h <= Rows.DefaultSize)
          h = -1;
        for (r = row1; r <= row2; r++)
          Rows[r].Height = h;
      }
    }
    #endregion

    //------------------------------------------------------

    #region ** helpers

    private bool MergeCol(int col)
    {
      switch (_allowMerging)
      {
        case AllowMergingEnum.Spill:
        case AllowMergingEnum.Nodes:
          // Spill and Nodes never merge columns vertically.
          return false;
      }

      // don't merge this column?
      if (!Cols[col].AllowMerging)
        return false;

      // need to get column in the corner?
      if (col > Cols.Fixed && RestrictCols() && !MergeCol(col - 1))
        return false;

      // merge this column
      return true;
    }
    private bool MergeRow(int row)
    {
      // special case:  spanned rows
      if (_allowMerging == AllowMergingEnum.Spill)
        return true;

      // another special case:  outline nodes
      if (_allowMerging == AllowMergingEnum.Nodes && Rows[row].IsNode)
        return true;

      // don't merge this row?
      if (!Rows[row].AllowMerging)
        return false;

      // need to get column in the corner?
      if (row > Rows.Fixed && RestrictRows() && !MergeRow(row - 1))
        return false;

      // merge this row
      return true;
    }
    private bool MergeCell(int row, int col, object data)
    {
      object cmp = GetData(row, col);
      // Values merge only when they have exactly the same type, so 1 and 1.0 stay separate. The
      // caller has already made sure data is not empty.
      if (IsEmpty(cmp) || data.GetType() != cmp.GetType())
        return false;
      // CompareTo compares values, so decimals such as 1.0m and 1.00m count as equal.
      if (data is IComparable) // handles decimals, etc
        return ((IComparable)data).CompareTo(cmp) == 0;
      return data.Equals(cmp);
    }

    // in: row and col must be valid
    private bool MergeCell(int row, int col)
    {
      switch (_allowMerging)
      {
        case AllowMergingEnum.None:
          return false;
        case AllowMergingEnum.Spill:
          return true;
        case AllowMergingEnum.Nodes:
          return Rows[row].IsNode;
        default:
          // Default modes: a cell can merge when its row or its column allows merging.
          return Rows[row].AllowMerging || Cols[col].AllowMerging;
      }
    }
    private bool RestrictRows()
    {
      return _allowMerging == AllowMergingEnum.RestrictAll || _allowMerging == AllowMergingEnum.RestrictRows;
    }
    private bool RestrictCols()
    {
      return _allowMerging == AllowMergingEnum.RestrictAll || _allowMerging == AllowMergingEnum.RestrictCols;
    }
    private void ScanRange(int row, int col, out bool highlight, out bool cursor)
    {
      highlight = false;
      cursor = false;
      CellRange rg = GetMergedRange(row, col, false);
      for (row = rg.r1; row <= rg.r2; row++)
      for (col = rg.c1; col <= rg.c2; col++)
      {
        if (_grid.IsCellSelected(row, col)) 
          highlight = true;
        if (_grid.IsCellCursor(row, col)) 
          cursor = true;

        // The scan stops once both flags are set; a break leaves only the inner loop, so the outer
        // loop keeps going.
        if (highlight && cursor) 
          break;
      }
    }
    private bool IsEmpty(object o)
    {
      // Null, DBNull and the zero-length string all count as no data.
      if (o == null || o == DBNull.Value)
        return true;
      if (o is string && ((string)o).Length == 0)
        return true;
      return false;
    }
    private bool IsEmpty(int row, int col)
    {
      // empty if data is empty
      object data = GetData(row, col);
      if (!IsEmpty(data))
        return false;

      // not empty if cell has an image
      if (GetCellImage(row, col) != null)
        return false;

      // empty!
      return true;
    }

    #endregion

    //------------------------------------------------------
    #endregion
  }

  #region ** GridChangedEventArgs

  /// <summary>
  /// Provides data for events connected with grid changes. ("AfterColWidthChange", 
  /// "AfterColumnResize", "AfterColumnSort", "AfterScroll", "SelChange")
  /// </summary>
  public class GridChangedEventArgs : System.EventArgs
  {
    /// <summary>
    /// Specifies the type of grid to respond to. 
    /// </summary>
    public readonly GridChangedTypeEnum GridChangedType;
    /// <summary>
    /// The Row index one of the two cells defining a range of cells.
    /// </summary>
    public readonly int r1;
    /// <summary>
    /// The Column index one of the two cells defining a range of cells.
    /// </summary>
    public readonly int c1;
    /// <summary>
    /// The Row index one of the two cells defining a range of cells.
    /// </summary>
    public readonly int r2;
    /// <summary>
    /// The Column index one of the two cells defining a range of cells.
    /// </summary>
    public readonly int c2;

    internal GridChangedEventArgs(GridChangedTypeEnum chnType)
    {
      // -1 marks an event that is not tied to a cell range.
      r1 = r2 = c1 = c2 = -1;
      GridChangedType = chnType;
    }
    internal GridChangedEventArgs(GridChangedTypeEnum chnType, int row1, int col1, int row2, int col2)
    {
      r1 = row1;
      c1 = col1;
      r2 = row2;
      c2 = col2;
      GridChangedType = chnType;
    }
    internal GridChangedEventArgs(GridChangedTypeEnum chnType, int row, int col)
    {
      r1 = row;
      c1 = col;
      // A single-cell event leaves the second corner at -1.
      r2 = c2 = -1;
      GridChangedType = chnType;
    }
  }
  #endregion
}
