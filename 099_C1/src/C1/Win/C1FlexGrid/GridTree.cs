using System;
using System.Drawing;

namespace C1.Win.C1FlexGrid
{
	/// <summary>
	/// C1.Win.C1FlexGrid.GridTree: utility class that manages the Node Tree on the grid's left column. 
	/// </summary>
	public class GridTree
	{
		// fields
		internal GridModel _grid;
		internal bool _cancel;
		internal int _indent;
		internal int _column;
		internal Size _imgSize;
		internal Image _imgCollapsed;
		internal Image _imgExpanded;
		internal Image _imgCollapsedUser; // user-defined images optional
		internal Image _imgExpandedUser;
		internal Brush _brush;
		internal Color _lineColor;
		internal TreeStyleFlags _style;

		// Tree Creator
		internal GridTree(GridModel grid)
		{
			_grid = grid;
			_indent = 13;
			_column = -1;
			_lineColor = Color.DarkGray;
			_imgSize = new Size(0, 0);
			_style = TreeStyleFlags.Simple;

			// Builds the images, indent and brush at construction without notifying views.
			Update(false);
		}

		// line color attribute
		/// <summary>
		/// Gets or sets a <see cref="Color"/> that specifies the color of the lines drawn on the tree panel.
		/// </summary>
		public Color LineColor
		{
			get { return _lineColor; }
			set
			{
				// An unchanged value returns early, so there is no repaint.
				if (_lineColor == value) return;
				_lineColor = value;
				Update(true);
			}
		}
		/// <summary>
		/// Gets a value indicating whether the <see cref="LineColor"/> property value should be persisted in code.
		/// </summary>
		/// <returns></returns>
		public bool ShouldSerializeLineColor()
		{
			return LineColor != Color.DarkGray;
		}

		/// <summary>
		/// Gets or sets a <see cref="TreeStyleFlags"/> that specifies the drawing style to use for tree in the grid's tree column. 
		/// </summary>
		[System.ComponentModel.DefaultValue(TreeStyleFlags.Simple)]
		public TreeStyleFlags Style
		{
			get { return _style; }
			set
			{
				if (_style == value) return;
				_style = value;
				Update(true);
			}
		}
		/// <summary>
		/// Gets a value indicating whether the <see cref="Style"/> property value should be persisted in code.
		/// </summary>
		/// <returns></returns>
		public bool ShouldSerializeStyle()
		{
			return Style != TreeStyleFlags.Simple;
		}


		/// <summary>
		/// Gets or sets the index of the column to use as the grid's tree column.
		/// </summary>
		/// <remarks>
		/// By default, the tree uses column 0.
		/// You can set this property to -1 to disable the tree, or to any valid column index to reposition the tree to a different column.
		/// </remarks>
		[System.ComponentModel.DefaultValue(-1)]
		public int Column
		{
			get { return _column; }
			set
			{
				if (_column == value) return;
				_column = value;
				Update(true);
			}
		}

		/// <summary>
		/// Gets or sets the display indent of the tree.
		/// </summary>
		[System.ComponentModel.DefaultValue(13)]
		public int Indent
		{
			get { return _indent; }
			set
			{
				// There is no equality check here. Update may raise the indent to the image width,
				// so the value read back can be larger than the value set.
				_indent = value;
				Update(true);
			}
		}

		/// <summary>
		/// Gets or sets the tree button Image when nodes are collapsed.
		/// </summary>
		[System.ComponentModel.DefaultValue(null)]
		public Image NodeImageCollapsed
		{
			get { return _imgCollapsedUser; }
			set
			{
				_imgCollapsedUser = value;
				Update(true);
			}
		}
		/// <summary>
		/// Gets a value indicating whether the <see cref="NodeImageCollapsed"/> property value should be persisted in code.
		/// </summary>
		/// <returns></returns>
		public bool ShouldSerializeNodeImageCollapsed()
		{
			return NodeImageCollapsed != null;
		}

		/// <summary>
		/// Gets or sets the tree button Image when nodes are expanded.
		/// </summary>
		[System.ComponentModel.DefaultValue(null)]
		public Image NodeImageExpanded
		{
			get { return _imgExpandedUser; }
			set
			{
				_imgExpandedUser = value;
				Update(true);
			}
		}
		/// <summary>
		/// Gets a value indicating whether the <see cref="NodeImageExpanded"/> property value should be persisted in code.
		/// </summary>
		/// <returns></returns>
		public bool ShouldSerializeNodeImageExpanded()
		{
			return NodeImageExpanded != null;
		}

		// show grid expanded or collapsed at at level
		/// <summary>
		/// Expands or collapses all nodes in the tree down to a given level.
		/// </summary>
		/// <remarks>
		/// For example, <c>Tree.Show(1)</c> will expand all first-level nodes and collapse all second-or-higher level nodes.
		/// <para>
		/// Passing a large number (<c>Tree.Show(99)</c>) leaves the tree fully expanded.
		/// </para>
		/// <para>
		/// Passing a negative number (<c>Tree.Show(-1)</c>) also leaves the tree fully expanded.
		/// </para>
		/// </remarks>
		/// <param name="Level">Tree display level (0=top level, negative=fully expanded).</param>
		public void Show(int Level)
		{
			// A negative level becomes int.MaxValue, so no row's level can equal it. Every node at
			// level 0 or deeper is then expanded and none is collapsed.
			if (Level < 0) Level = int.MaxValue;

			// when expanding many nodes, this speeds things up
			bool redraw = _grid.Redraw;
			// Redraw is turned off while many Collapsed values change. The finally block puts back
			// the caller's setting, even if a change throws.
			_grid.Redraw = false;
			try 
			{
				RowCollection rows = _grid._rows;
				for (int r = rows.Fixed; r < rows.Count; r++)
				{
					if (rows[r].IsNode)
					{
						int rowLevel = rows[r]._nodeLevel;
						// Nodes at exactly Level are collapsed and shallower nodes are expanded.
						// Deeper nodes keep their state. Example: Show(1) expands level 0,
						// collapses level 1 and leaves level 2 as it was.
						if (rowLevel >= 0 && rowLevel <= Level)
						{
							Node node = rows[r].Node;
							node.Collapsed = (rowLevel == Level);
						}
					}
				}
			} 
			finally
			{
				_grid.Redraw = redraw;
			}
		}

		// sort grid tree levels
		/// <summary>
		/// Gets or sets how grid tree nodes are sorted at a given level.
		/// </summary>
		/// <param name="level">Tree sort level (-1 for none)</param>
		/// <param name="order">An <see cref="SortFlags"/> that specifies how the tree is sorted at the specified level.</param>
		  /// <param name="col1">Index of primary grid column to sort at the specified level.</param>
		/// <param name="col2">Index of secondary grid column to sort at the specified level.</param>
		public void Sort(int level, SortFlags order, int col1, int col2)
		{
			// same optimization as in Show.
			bool redraw = _grid.Redraw;
			_grid.Redraw = false;
			try 
			{
				RowCollection rows = _grid._rows;
				for (int r = rows.Fixed; r < rows.Count; r++)
				{
					if (rows[r].IsNode && rows[r]._nodeLevel == level)
					{
						Node nd = rows[r].Node;
						// The first node found at this level stands for its whole sibling group,
						// which is sorted in one call.
						Node.SortSiblings(nd, order, col1, col2);
						
						// continue at the last sibling:
						nd = nd.GetNode(NodeTypeEnum.LastSibling);
						// The loop jumps to the last row covered by the last sibling, and r++ then
						// moves past the group. Without this, the same group would be sorted again
						// for each of its siblings.
						r = nd.GetCellRange().r2;
					}
				}
			} 
			finally
			{
				_grid.Redraw = redraw;
			}
		}

		// utility
		// check the Node flags
		internal bool IsFlagSet(TreeStyleFlags f)
		{
			return (_style & f) != 0;
		}

		// update internal rep after changing properties
		internal void Update(bool notify)
		{
			// update images
			_imgCollapsed = _imgCollapsedUser;
			_imgExpanded = _imgExpandedUser;
			// Falls back to the built-in glyphs, so the images are never null after Update.
			if (_imgCollapsed == null) _imgCollapsed = C1FlexGridBase._glyphs[(int)GlyphEnum.Collapsed];
			if (_imgExpanded == null) _imgExpanded = C1FlexGridBase._glyphs[(int)GlyphEnum.Expanded];
			_imgSize.Width = Math.Max(_imgCollapsed.Width, _imgExpanded.Width);
			_imgSize.Height = Math.Max(_imgCollapsed.Height, _imgExpanded.Height);
			// The indent grows to fit the widest button image. It never shrinks back when smaller
			// images are set later.
			if (_indent < _imgSize.Width) _indent = _imgSize.Width;

			// update brush for drawing tree
			if (_brush != null) _brush.Dispose();
			_brush = new SolidBrush(_lineColor);

			if (notify)
				_grid.NotifyViews(GridChangedTypeEnum.RepaintGrid);
		}

		// set Row node flags without moving the row
		internal void SetIsNode(Row row, bool newVal)
		{
			// just set the flag, don't let all of the node logic get to work now
			// (fixes incorrect tree display when changing from DMGroup several times)
			if (row.IsNode == newVal) return;
			// Only the flag is set here. The collection is marked dirty and updated so that node
			// levels are recomputed before the repaint.
			row.SetFlags(RowColFlags.IsNode, newVal);
			row._coll.SetDirty();
			row._coll.Update();
			_grid.NotifyViews(GridChangedTypeEnum.RepaintGrid);
		}

		// indent width for cell at given level
		internal int GetCellIndent(int row, int col)
		{
			// Only the tree column and non-fixed rows are indented.
			if (Column != col || row < _grid._rows.Fixed) return 0;
			Node nd = _grid._rows[row].Node;
			if (nd == null || nd.Level < 0) return 0;
			// Level 0 gets one indent. Example: level 2 with indent 13 gives 39 pixels.
			return (nd.Level + 1) * Indent;
		}

		// get the node associated with a row
		internal Node GetNode(Row row)
		{
			if (row.IsNode)
				return new Node(row);
			RowCollection rows = _grid._rows;
			// A data row belongs to the node above it when subtotals are above the data, and
			// otherwise to the node below it. The result is null when there is no such node.
			if (_grid.SubtotalPosition == SubtotalPositionEnum.AboveData)
			{
				// find last Region node
				for (int r = row.Index; r >= 0; r--)
				{
					if (rows[r].IsNode)
						return new Node(rows[r]);
				}
			}
			else
			{
				// find next Region node
				for (int r = row.Index; r < rows.Count; r++)
				{
					if (rows[r].IsNode)
						return new Node(rows[r]);
				}
			}
			return null;
		}

		// get the image to display on the given row
		internal Image GetButtonImage(int row)
		{
			// check if this is a node
			Row r = _grid._rows[row];
			if (!r.IsNode)
				return null;

			// find the next row (allowing for subtotals)
			Row rNext = null;
			// When subtotals are above the data, children follow the node; otherwise they come
			// before it. The neighbour on that side is checked.
			bool above = _grid._subtotPos == SubtotalPositionEnum.AboveData;
			if (above && row < _grid._rows.Count - 1)
			{
				rNext = _grid._rows[row + 1];
			}
			if (!above && row > _grid._rows.Fixed)
			{
				rNext = _grid._rows[row - 1];
			}
			// With no neighbouring row there are no children, so no button is drawn.
			if (rNext == null)
				return null;

			// check children
			if (rNext.IsNode && rNext._nodeLevel <= r._nodeLevel)
				return null;

			// done, return node image
			return ((_grid._rows[row]._flags & RowColFlags.Collapsed) == 0) ? _imgExpanded : _imgCollapsed;
		}

		// get rectangle containing a button
		internal Rectangle GetButtonRect(Rectangle rc, int level)
		{
			Rectangle rcRes = new Rectangle(0, 0, 0, 0);
			if (level < 0)
				return rcRes;

			rcRes = rc;
			rcRes.X += level * _indent;
			rcRes.Width = _indent;
			return rcRes;
		}

		// utility functions
		internal Rectangle GetSymbolRect(Rectangle rc, int level)
		{
			Rectangle rcRes = new Rectangle(0, 0, 0, 0);
			if (level < 0)
				return rcRes;
			// Centres the image in its level's slot. Example: indent 13, image width 9 and level 1
			// give X = rc.X + 13 + 2.
			rcRes.X = rc.X + level * _indent + (_indent - _imgSize.Width) / 2;
			rcRes.Y = rc.Y + (rc.Height - _imgSize.Height) / 2;
			rcRes.Width = _imgSize.Width;
			rcRes.Height = _imgSize.Height;
			return rcRes;
		}
		internal int TreeWidth(int col)
		{
			// Only the tree column with a visible style takes tree width.
			if (Column != col || Style == TreeStyleFlags.None) return 0;

			// get width of tree
			int levels = _grid._rows._maxNodeLevel;
			// A negative maximum level means there are no nodes.
			if (levels < 0) return 0;

			// tree width accounts for all levels plus the 'grand total' and icon for root level
			return Indent * (levels + 1);
		}

		// draw the button bar
		internal void DrawButtonBar(Graphics g, C1.Win.C1FlexGrid.Util.Styles.Style s, Rectangle rc, 
			string str, Image img)
		{
			// collapse/expand all buttons
			Rectangle rcB;
			int levels = _grid._rows._maxNodeLevel;
			for (int i = 0; i <= levels; i++)
			{
				rcB = GetButtonRect(rc, i);
				string lbl = string.Format("{0}", i+1);
				s.Render(g, rcB, lbl);
			}

			// center button column
			rcB = GetButtonRect(rc, levels + 1);
			s.Render(g, rcB, "*");

			// adjust remaining button rectangle
			int cw = rcB.Right - rc.X;
			// At least one pixel of the cell is left for the caption and image.
			if (cw >= rc.Width)
				cw = rc.Width - 1;
			rc.X += cw;
			rc.Width -= cw;
			s.Render(g, rc, str, img);
		}

		// draw + symbol for a button
		internal void DrawNode(C1FlexGridBase view, Graphics g, Rectangle rc, Node nd, int row)
		{
			// get node level
			int nodeLevel = nd != null ? nd.Level : -1;
			Rectangle rcSym = GetSymbolRect(rc, nodeLevel);

			// draw line?
			if (IsFlagSet(TreeStyleFlags.Lines))
			{
				// get row info
				RowCollection rows = _grid._rows;
				bool rowNode = rows[row].IsNode;
				bool rowCollapsed = rowNode && rows[row].Node.Collapsed;
				// Level 0 and data rows outside any node have no parent connector.
				bool top = nodeLevel <= 0;
				bool leaf = IsFlagSet(TreeStyleFlags.Leaf);
				bool above = _grid.SubtotalPosition == SubtotalPositionEnum.AboveData;
				int ck = view.CheckNodeChildren(row, Column, nodeLevel);
				// Bit 2 of the check result counts child nodes. Bit 1 counts data rows, and only
				// when the Leaf style is on.
				bool children = (ck & 2) != 0 || (leaf && (ck & 1) != 0);

				// draw horizontal lines
				Point ptc = new Point(rcSym.X + rcSym.Width / 2, 
					rcSym.Y + rcSym.Height / 2);
				Point pt1 = ptc;
				Point pt2 = new Point(ptc.X + _indent / 2, ptc.Y);
				// A horizontal line runs to the parent's column, plus a vertical stub toward the
				// parent's side.
				if (rowNode && !top)
				{
					pt1.X -= _indent;
					g.FillRectangle(_brush, pt1.X, pt1.Y, ptc.X - pt1.X, 1);
					if (above)
					{
						g.FillRectangle(_brush, pt1.X, rc.Y, 1, pt1.Y - rc.Y);
					}
					else
					{
						g.FillRectangle(_brush, pt1.X, pt1.Y, 1, rc.Bottom - pt1.Y);
					}
				}
				else if (!rowNode)
				{
					if (leaf)
					{
						g.FillRectangle(_brush, pt1.X, pt1.Y, pt2.X - pt1.X, 1);
					}
				}

				// draw vertical lines
				if (rowNode || leaf)
				{
					pt1 = pt2 = ptc;
					if (above)
					{
						if (!rowNode) pt1.Y = rc.Y;
						if (!rowCollapsed)
						{
							if (children) pt2.Y = rc.Bottom;
						}
					}
					else
					{
						if (!rowNode) pt2.Y = rc.Bottom;
						if (!rowCollapsed)
						{
							if (children) pt1.Y = rc.Y;
						}
					}
					g.FillRectangle(_brush, pt1.X, pt1.Y, 1, pt2.Y - pt1.Y);
				}

				// vertical lines continuing from above
				int levelMin = 10000;
				if (above)
				{
					for (int r = row + 1; r < rows.Count; r++)
					{
						if (!rows[r].IsNode)
							continue;
						int rowLevel = rows[r]._nodeLevel;
						// Reaching a top-level node ends the run of lines continuing from above.
						if (rowLevel <= 0)
							break;
						if (rowLevel < levelMin && rowLevel <= nodeLevel + 1)
						{
							if (!rowNode || rowLevel <= nodeLevel)
							{
								// Lines up with the centre of that level's parent slot. Example:
								// level 2 with indent 13 gives x = rc.X + 26 - 6 - 1 = rc.X + 19.
								int x = rc.X + rowLevel * _indent - _indent / 2 - 1;
								g.FillRectangle(_brush, x, rc.Y, 1, rc.Height);
								levelMin = rowLevel;
							}
						}
					}
				}
				else // below
				{
					for (int r = row - 1; r >= rows.Fixed; r--)
					{
						if (!rows[r].IsNode)
							continue;
						int rowLevel = rows[r]._nodeLevel;
						if (rowLevel <= 0)
							break;
						if (rowLevel < levelMin && rowLevel <= nodeLevel + 1)
						{
							if (!rowNode || rowLevel <= nodeLevel)
							{
								int x = rc.X + rowLevel * _indent - _indent / 2 - 1;
								g.FillRectangle(_brush, x, rc.Y, 1, rc.Height);
								levelMin = rowLevel;
							}
						}
					}
				}
			}

			// draw symbol?
			if (IsFlagSet(TreeStyleFlags.Symbols))
			{
				Image img = GetButtonImage(row);
				if (img != null) 
					C1FlexGridBase._glyphStyle.Render(g, rcSym, img);
			}
		}

		// moving through rows in tree by keys:
		// tab moves to top row for next level;
		// left/right arrow keys go to parent and expand/collapse node.
		// Note: do not commit edit on valid tree cell.
		internal int HandleKey(int row, MoveCursorEnum key)
		{
			// check that symbol is supposed to exist
			if (_grid.IsBadCol(Column) || !IsFlagSet(TreeStyleFlags.Symbols))
				return row;
			if (!_grid._rows[row].IsNode)
				return row;
			Node nd = _grid._rows[row].Node;
			if (nd.Level < 0)
				return row;

			// react to left/right keys
			if (key == MoveCursorEnum.CellLeft)
			{
				// collapse node
				if (!nd.Collapsed)
				{
					// The collapse can be refused. If Collapsed did not change, the key moves to
					// the parent instead.
					nd.Collapsed = true;
					// check if we can really collapse this node
					if (nd.Collapsed)
						return row;
				}

				// go to parent node
				nd = nd.GetNode(NodeTypeEnum.Parent);
				if (nd != null) row = nd.Row.Index;
				return row;
			}

			// react to right key
			if (key == MoveCursorEnum.CellRight)
			{
				// expand node
				if (nd.Collapsed)
				{
					// If the expand is refused, the key moves to the first child instead.
					nd.Collapsed = false;
					// check if we can really expand this node
					if (!nd.Collapsed)
						return row;
				}

				// go to FirstChild 
				nd = nd.GetNode(NodeTypeEnum.FirstChild);
				if (nd != null) row = nd.Row.Index;
				return row;
			}

			// don't handle key
			return row;
		}
	}
}
