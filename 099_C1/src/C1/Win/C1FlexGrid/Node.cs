using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid
{
	/// <summary>
	/// Represents a node or leaf in the tree structure associated with a <see cref="C1FlexGrid"/>.
	/// </summary>
	public class Node
	{
		/// <summary>
		/// Node is a view over a Row; it holds no tree state of its own, so all structure is read
		/// from row order and _nodeLevel each time.
		/// </summary>
		Row _row;

		// constructor
		internal Node(Row row)
		{
			// Only rows flagged as nodes may be wrapped, so every member can rely on _row being a
			// node row.
			if(!row.IsNode)
			{
				throw new ArgumentException("Source Row is not a node");
			}
			_row = row;
		}

		/// <summary>
		/// Gets or sets the node's indent level.
		/// </summary>
		/// <remarks>
		/// The indent level should be a number from zero to nine, 
		/// and every indent level should be less than or equal to 
		/// the indent level of the preceding row plus one.
		/// </remarks>
		public int Level
		{
			get
			{
				return _row._nodeLevel;
			}
			set
			{
				if (_row._nodeLevel == (short) value)
					return;

				// The cast truncates to short, so out-of-range values wrap silently; no range
				// check is made here.
				_row._nodeLevel = (short) value;
				// update the rows height if it was auto.
				_row._coll.SetDirty();
				_row._coll.NotifyViews(GridChangedTypeEnum.RepaintGrid);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the subsidiary rows of the node are collapsed.
		/// </summary>
		public bool Collapsed
		{
			get
			{
				return((_row._flags & RowColFlags.Collapsed) != 0);
			}

			set
			{
				if (Collapsed == value)
					return;
				
				int row = _row.SafeIndex;
				GridModel g = _row._coll._grid;
				// The BeforeCollapse notification runs before any flags change, so a handler that
				// sets _tree._cancel leaves the tree untouched.
				g.NotifyViews(GridChangedTypeEnum.BeforeCollapse, row, -1);

				// user can cancel
				if(g._tree._cancel) return;

				// A node with no child rows is never left collapsed: the flag is cleared and the
				// call returns without raising AfterCollapse.
				Point rng = GetRowSpan();
				if(rng.X < 0)
				{
					// no children to collapse
					if(Collapsed)
					{
						_row.SetFlags(RowColFlags.Collapsed, false);
						g.NotifyViews(GridChangedTypeEnum.RepaintGrid);
					}
					return;
				}

				// set collapsed propery for this row.
				_row.SetFlags(RowColFlags.Collapsed, value);

				RowCollection rows = _row._coll._grid._rows;
				// With AboveData the children follow the node, so the walk goes downward;
				// otherwise they precede it and the walk goes upward.
				if(g.SubtotalPosition == SubtotalPositionEnum.AboveData)
				{
					// set visiblity for all child rows
					for (int i = rng.X; i <= rng.Y; i++)
					{
						Row r = rows[i];
						r.SetFlags(RowColFlags.Hidden, value);
						// check if child row is collapsed node, skip its children
						if (!value && r.IsNode && (r._flags & RowColFlags.Collapsed) != 0)
						{
							Point pt = r.Node.GetRowSpan();
							if (pt.Y >= 0)
								i = pt.Y;
						}
					}
				}
				else
				{
					// similar, but countint from the bottom in the BelowData case
					for (int i = rng.Y; i >= rng.X; i--)
					{
						Row r = rows[i];
						r.SetFlags(RowColFlags.Hidden, value);
						if (!value && r.IsNode && (r._flags & RowColFlags.Collapsed) != 0)
						{
							Point pt = r.Node.GetRowSpan();
							if (pt.X >= 0)
								i = pt.X;
						}
					}
				}
				// Hiding rows changes offsets, so the collection is marked dirty before views are
				// told the collapse finished.
				rows.SetDirty();
				g.NotifyViews(GridChangedTypeEnum.AfterCollapse, row, -1);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the node is expanded.
		/// </summary>
		public bool Expanded
		{
			get
			{
				return !Collapsed;
			}

			set
			{
				Collapsed = !value;
			}
		}
		/// <summary>
		/// Gets the number of children of the node.
		/// </summary>
		public int Children
		{
			get
			{
				// empty?
				Point pt = GetRowSpan();
				if (pt.X < 0 || pt.Y < 0)
					return 0;

				int count = 0;
				// Only node rows exactly one level deeper count; plain data rows and deeper
				// grandchildren inside the span are skipped.
				int lv = _row._nodeLevel + 1;
				GridModel g = _row._coll._grid;
				for (int r = pt.X; r <= pt.Y; r++)
				{
					if (g._rows[r].IsNode && g._rows[r]._nodeLevel == lv)
						count++;
				}
				return count;
			}
		}
		/// <summary>
		/// Gets or sets the image associated with the node.
		/// </summary>
		public Image Image
		{
			get
			{
				GridModel g = _row._coll._grid;
				int row = _row.SafeIndex;
				int col = g._tree.Column;
				CellRange rng = new CellRange(g, row, col);
				return rng.Image;
			}
			set
			{
				GridModel g = _row._coll._grid;
				int row = _row.SafeIndex;
				int col = g._tree.Column;
				CellRange rng = new CellRange(g, row, col);
				rng.Image = value;
			}
		}
		/// <summary>
		/// Gets or sets a string that identifies a Node. 
		/// </summary>
		public object Key 
		{
			get 
			{
				return _row._userData;
			}
			set 
			{
				_row._userData = value;
			}
		}
		/// <summary>
		/// Gets or sets data associated with the node.
		/// </summary>
		public object Data
		{
			get
			{
				GridModel g = _row._coll._grid;
				int row = _row.SafeIndex;
				int col = g._tree.Column;
				return g.GetData(row, col);
			}
			set
			{
				GridModel g = _row._coll._grid;
				int row = _row.SafeIndex;
				int col = g._tree.Column;
				g.SetData(row, col, value);
			}
		}		
		
		/// <summary>
		/// Gets the <see cref="Row"/> object for this node.
		/// </summary>
		public Row Row 
		{
			get 
			{
				return _row;
			}
		}

		/// <summary>
		/// Gets a <see cref="CellRange"/> object representing the column containing this node
		/// and all non-fixed columns that follow it.
		/// </summary>
		/// <returns>A CellRange object.</returns>
		public CellRange GetCellRange()
		{
			GridModel g = _row._coll._grid;

			Point rng = GetRowSpan();
			// The range starts at the node row itself rather than its first child, so a childless
			// node yields a one-row range, starting at the tree column (at column 0 without a tree
			// column).
			rng.X = _row.SafeIndex;
			if (rng.Y < 0)
				rng.Y = rng.X;

			return new CellRange(g, rng.X, Math.Max(g._tree.Column, 0), rng.Y, g._cols.Count - 1);
		}

		/// <summary>
		/// Gets the node that has a specified relation to this node,
		/// or null if there is no such node.
		/// </summary>
		/// <remarks>
		/// NodeType.PreviousSibling, NodeType.NextSibling, NodeType.Parent, 
		/// NodeType.FirstChild, NodeType.LastChild, etc... can be requested.
		/// </remarks>
		/// <param name="Position">A <see cref="NodeTypeEnum"/> value that specifies the relation of the node to be searched for,
		/// relative to this node.</param>
		/// <returns>
		///		The node found, or null.
		/// </returns>
		public Node GetNode(NodeTypeEnum Position)
		{
			GridModel g = _row._coll._grid;
			int r = GetNodeRow(Position);
			// A fresh Node wrapper is made for each call, so two results for the same row are
			// distinct objects.
			return (r < 0 ? null : new Node(g._rows[r]));
		}

		/// <summary>
		/// Adds a node in a specified relation to this node.
		/// </summary>
		/// <remarks>
		/// 	<para>
		/// 	NodeTypeEnum.Parent and NodeTypeEnum.Root cannot be used
		/// 	with this method. Use NodeTypeEnum.NextSibling to insert
		/// 	root nodes.
		/// 
		/// 	Nodes can be located above normal rows (when the SubtotalPosition
		/// 	property is set to AboveData), or below.
		/// 
		/// 	The Add methods take options to set the Data, Key, and image fields.
		/// 	To set a node's children, you may use the Data, Key, and image features
		/// 	plus the Level and Collapsed properties.
		/// 	</para>
		/// 
		/// 	<para><b>Examples</b></para>
		/// 	<para>To create a small hierarchy, try:</para>
		/// 	<code>
		/// 	Node n1 = flex.Rows[0].Node.AddNode(NodeTypeEnum.FirstChild, "General");		// General (new)
		/// 	Node n2 = n1.AddNode(NodeTypeEnum.FirstChild, "General Info");				// | General Info (new)
		/// 	Node n3 = n2.AddNode(NodeTypeEnum.FirstChild, "Friendly Fire");				// | | Friendly Fire (new)
		/// 	Node n4 = n1.AddNode(NodeTypeEnum.FirstChild, "Game Effects");				// | Game Effects (new)
		/// 	Node n5 = n4.AddNode(NodeTypeEnum.FirstChild, "Friendly Fire");				// | | Friendly Fire (new)
		/// 	</code>
		/// 	<para>You'll get as a result something like:</para>
		/// 	<code>
		/// 	-General
		/// 	 -General Info
		/// 	  Friendly Fire
		/// 	 -Game Effects
		/// 	  Friendly Fire
		/// 	</code>
		/// </remarks>
		/// <param name="Position">A <see cref="NodeTypeEnum"/> value that specifies the relation of the new node
		/// to this node. It cannot be NodeTypeEnum.Parent or NodeTypeEnum.Root.</param>
		/// <param name="Data">A value to be associated with the Data property of the new node.</param>
		/// <param name="Key">A value to be stored in the Key property of the new node.</param>
		/// <param name="Img">An image to be associated with the new node.</param>
		/// <returns>A node object representing the newly added node.</returns>
		public Node AddNode(NodeTypeEnum Position, object Data, object Key, Image Img)
		{
			// can't use Add methods to create Root/Parent nodes
			if (Position == NodeTypeEnum.Root || Position == NodeTypeEnum.Parent)
				throw new ArgumentException("Cannot add Parent/Root nodes");

			GridModel g = _row._coll._grid;
			int lv = _row._nodeLevel;
			// Child positions place the new node one level below this one; sibling positions keep
			// this node's level.
			if (Position == NodeTypeEnum.LastChild || Position == NodeTypeEnum.FirstChild)
				lv++;

			// find out where to insert the new node
			bool after = false;
			// The "after" flag means the new row goes below the whole subtree of row n rather than
			// at n, for example after the last child's descendants for LastChild.
			int n = GetNodeRow(Position);
			switch (Position)
			{
				case NodeTypeEnum.FirstChild:
					if (n < 0)
						after = true;
					break;
				case NodeTypeEnum.LastChild:
					after = true;
					break;
				case NodeTypeEnum.LastSibling:
					after = true;
					break;
				case NodeTypeEnum.PreviousSibling:
					if (n >= 0)
						after = true;
					break;
				case NodeTypeEnum.NextSibling:
					if (n < 0)
						after = true;
					break;
			}

			// if we couldn't find anything then set n
			// to this node's position
			if (n < 0)
				n = _row.SafeIndex;

			// fail if not inserting nodes in grid (header)
			if (n < 0)
				throw new ArgumentException("Cannot find location for new node.");

			// if inserting after, get to the end of the relevant node
			if (after)
			{
				Point pt = g._rows[n].Node.GetRowSpan();
				// Jumping to pt.Y + 1 keeps the insert outside the target's descendants; for a
				// leaf, pt.Y is -1 and the row goes right after n.
				n = (pt.Y > -1) ? pt.Y + 1 : n + 1;
			}

			Row r = g._rows.InsertInternal(n, false, true);

			Node ni = r.Node;
			ni.Level = lv;
			ni.Data = Data;
			if(Img != null)
			{
				ni.Image = Img;
			}
			if (Key != null)
				ni.Key = Key;
			// A node inserted right after a hidden row is made collapsed, so it does not show its
			// future children under a hidden branch.
			if (n > 0 && !g._rows[n - 1].Visible)
				ni.Collapsed = true;
			return ni;
		}

		/// <summary>
		/// Adds a node in a specified relation to this node.
		/// </summary>
		///<remarks>
		/// For information about this method, see <see cref="AddNode(NodeTypeEnum, object, object, Image)"/>
		///</remarks>
		/// <param name="Position">A <see cref="NodeTypeEnum"/> value that specifies the relation of the new node
		/// to this node. It cannot be NodeTypeEnum.Parent or NodeTypeEnum.Root.</param>
		/// <param name="Data">A value to be associated with the Data property of the new node.</param>
		/// <returns>A Node object representing the newly added node.</returns>
		public Node AddNode(NodeTypeEnum Position, object Data)
		{
			return AddNode(Position, Data, null, null);
		}

		/// <overload>Removes nodes from the grid.</overload>
		/// <summary>
		/// Removes this node from the grid.
		/// </summary>
		/// <remarks>
		/// If the node being removed is not a leaf, it will
		/// delete the subtree hanging from it.
		/// </remarks>
		public void RemoveNode()
		{
			// get the node's span
			Point rng = GetRowSpan();
			rng.X = _row.SafeIndex;
			if (rng.Y < 0)
				rng.Y = rng.X;

			// remove all rows in subtree
			GridModel g = _row._coll._grid;
			bool r = g.Redraw;
			g.Redraw = false;
			try
			{
				// Each removal shifts the following rows up, so rng.X is removed repeatedly; the
				// loop variable only counts rows. Redraw is off during the loop so the grid is
				// repainted once.
				for (int i = rng.X; i <= rng.Y; i++)
					g._rows.RemoveInternal(rng.X, false);
			}
			finally
			{
				// restore redraw
				g.Redraw = r;
			}
		}

		/// <summary>
		/// Moves the node to a different part of the tree structure.
		/// </summary>
		/// <remarks>
		/// The node's children are moved along with it.
		/// </remarks>
		/// <param name="MoveTo">A <see cref="NodeMoveEnum"/> value specifying the direction/position of the move.</param>
		/// <param name="TargetNode">The node that becomes the new parent when <paramref name="MoveTo"/> is NodeMoveEnum.ChildOf.</param>
		/// <returns>A bool value representing if the node was moved successfully.</returns>
		public bool Move(NodeMoveEnum MoveTo, Node TargetNode)
		{
			RowCollection rows = _row._coll._grid._rows;
			int n, count;
			Point rng;

			switch (MoveTo)
			{
				case NodeMoveEnum.In:
					// needs a previous sibling to become its child
					n = GetNodeRow(NodeTypeEnum.PreviousSibling);
					if (n < 0)
						return false;
					rng = GetRowSpan();
					// In and Out shift the levels of every node in the subtree before the node
					// itself, keeping relative depths; Level is then set through the property so
					// views are notified.
					for (n = rng.X; n <= rng.Y && rng.Y > -1; n++)
					{
						if (rows[n].IsNode)
							rows[n]._nodeLevel++;
					}
					Level += 1;
					break;

				case NodeMoveEnum.Out:
					// needs a parent to become its sibling
					n = GetNodeRow(NodeTypeEnum.Parent);
					if (n < 0)
						return false;
					rng = GetRowSpan();
					for (n = rng.X; n <= rng.Y && rng.Y > -1; n++)
					{
						if (rows[n].IsNode)
							rows[n]._nodeLevel--;
					}
					Level -= 1;
					break;

				case NodeMoveEnum.Up:
				case NodeMoveEnum.First:
					n = (MoveTo == NodeMoveEnum.Up)
						? GetNodeRow(NodeTypeEnum.PreviousSibling)
						: GetNodeRow(NodeTypeEnum.FirstSibling);
					if (n < 0)
						return false;
					rng = GetRowSpan();
					rng.X = _row.SafeIndex;
					if (rng.Y < 0)
						rng.Y = rng.X;
					// The block moved is the node plus all descendants; for example a node at row
					// 5 with children 6 through 8 gives count 4.
					count = rng.Y - rng.X + 1;
					rows.MoveRange(rng.X, count, n);
					break;

				case NodeMoveEnum.Down:
				case NodeMoveEnum.Last:
					n = (MoveTo == NodeMoveEnum.Down)
						? GetNodeRow(NodeTypeEnum.NextSibling)
						: GetNodeRow(NodeTypeEnum.LastSibling);
					if (n < 0)
						return false;
					// insert after the end of the target sibling
					rng = rows[n].Node.GetRowSpan();
					n = (rng.Y < 0) ? n + 1 : rng.Y + 1;
					rng = GetRowSpan();
					rng.X = _row.SafeIndex;
					if (rng.Y < 0)
						rng.Y = rng.X;
					count = rng.Y - rng.X + 1;
					// MoveRange takes the destination after the block is removed, so the target
					// index drops by count; for example a 3-row block moving to 10 goes to 7.
					n -= count;
					rows.MoveRange(rng.X, count, n);
					break;

				case NodeMoveEnum.ChildOf:
					if (TargetNode == null)
						throw new ArgumentException("Need target node argument for this type of move.");
					if (TargetNode._row == _row)
						return false;
					Node parent = GetNode(NodeTypeEnum.Parent);
					if (parent != null && parent._row == TargetNode._row)
						return false;
					rng = GetRowSpan();
					rng.X = _row.SafeIndex;
					if (rng.Y < 0)
						rng.Y = rng.X;
					n = TargetNode._row.SafeIndex + 1;
					// A node cannot become a child of its own descendant; the target's next row
					// falling inside the moved span means the target is inside it.
					if (n >= rng.X && n <= rng.Y)
						return false;
					// adjust levels of the node and its subtree
					short delta = (short)(TargetNode.Level + 1 - Level);
					for (int i = rng.X; i <= rng.Y; i++)
					{
						if (rows[i].IsNode)
							rows[i]._nodeLevel += delta;
					}
					count = rng.Y - rng.X + 1;
					// The destination is adjusted only when the block sits above it, because
					// removing the block shifts later rows up.
					if (rng.X < n)
						n -= count;
					rows.MoveRange(rng.X, count, n);
					break;
			}
			return true;
		}

		/// <summary>
		/// Moves the node to a different part of the tree structure.
		/// </summary>
		///<remarks>
		/// The node's children are moved along with it.
		///</remarks>
		/// <param name="MoveTo">
		/// 
		/// A <see cref="NodeMoveEnum"/> value specifying the direction/position
		/// of the move. This parameter can be one of the following move to values:
		/// 
		///		<list type="">
		///			<item>
		///				<description>In: </description>
		///				<description>moves the current node (and any children) one level 
		///				deeper making the node a child of the previous sibling.</description>
		///			</item>
		///			<item>
		///				<description>Out: </description>
		///				<description>moves the current node (and any children) one level
		///				shallow making the node a sibling of the parent.</description>
		///			</item>
		///			<item>
		///				<description>Up: </description>
		///				<description>moves the current node (and any children) one position
		///				up on the same level.</description>
		///			</item>
		///			<item>
		///				<description>Down: </description>
		///				<description>moves the current node (and any children) one position
		///				down on the same level.</description>
		///			</item>
		///			<item>
		///				<description>First: </description>
		///				<description>moves the current node (and any children) to the first
		///				position of the same level.</description>
		///			</item>
		///			<item>
		///				<description>Last: </description>
		///				<description>moves the current node (and any children) to the last
		///				position of the same level.</description>
		///			</item>
		///			<item>
		///				<description>ChildOf: </description>
		///				<description>moves the current node (and any children) one level
		///				deeper making the node a child of the specified node.</description>
		///			</item>
		///		</list>
		/// 
		/// </param>
		/// <returns>A bool value representing if the node was moved successfully.</returns>
		public bool Move(NodeMoveEnum MoveTo)
		{
			return Move(MoveTo, null);
		}

		/// <summary>
		/// This method brings the node into view by expanding parent nodes. 
		/// </summary>
		public void EnsureVisible()
		{
			for (Node n = GetNode(NodeTypeEnum.Parent); n != null; n = n.GetNode(NodeTypeEnum.Parent))
			{
				if (n.Collapsed)
					n.Collapsed = false;
			}
			GridModel g = _row._coll._grid;
			int row = _row.SafeIndex;
			int col = g._tree.Column;
			g.NotifyViews(GridChangedTypeEnum.EnsureVisible, row, col);
		}

		/// <summary>
		/// This method selects the grid's rows that correspond to the node.
		/// </summary>
		/// <remarks>
		/// If the node is not visible (for example, if the parent node is collapsed)
		/// then parent nodes are automatically expanded to allow the method to select
		/// the rows.
		/// </remarks>
		public void Select()
		{
			EnsureVisible();
			GridModel g = _row._coll._grid;
			int row = _row.SafeIndex;
			int col = g._tree.Column;
			g.NotifyViews(GridChangedTypeEnum.Select, row, col);
		}

		/// <summary>
		/// Sorts siblings and all their descendants using the
		/// specified columns and sort order.
		/// </summary>
		/// <param name="order">Sort order(s) to use (see <see cref="SortFlags"/>).</param>
		/// <param name="col1">First index to sort by.</param>
		/// <param name="col2">Second index to sort by if the first one gives a tie.</param>
		public void Sort(SortFlags order, int col1, int col2)
		{
			// select children and sort array
			Node fc = GetNode(NodeTypeEnum.FirstChild);
			if (fc == null)
				return;
			SortSiblings(fc, order, col1, col2);
		}
		/// <summary>
		/// Sorts siblings and all their descendants using the
		/// tree column and the specified sort order.
		/// </summary>
		/// <param name="order">Sort order(s) to use (see <see cref="SortFlags"/>).</param>
		public void Sort(SortFlags order)
		{
			GridModel g = _row._coll._grid;
			int col = g._tree.Column;
			Sort(order, col, col);
		}

		// gets the span of a node's children rows
		// returns a point with X having the first row
		// index and Y having the last one.
		// If the node has no children, then (-1, -1)
		// is returned
		internal Point GetRowSpan()
		{
			return GetRowSpan(_row._coll._grid, _row.SafeIndex);
		}

		// gets the span of the children rows of the node at a given row index
		internal static Point GetRowSpan(GridModel g, int index)
		{
			// (-1, -1) signals no children. X is the first child row and Y is the last, in both
			// layouts.
			Point pt = new Point(-1, -1);
			RowCollection rows = g._rows;
			// get level; fail and return empty span if no node
			if (!rows[index].IsNode)
				return pt;

			// find node children
			int lv, x;
			int flat;
			if (g._subtotPos == SubtotalPositionEnum.AboveData)
			{
				// With AboveData the last row cannot have children, and the next row being a node
				// at the same or a higher level ends the check at once.
				if (index >= rows.Count - 1)
					return pt;
				flat = rows[index + 1]._nodeLevel;
				lv = rows[index]._nodeLevel;
				// if not children, break out quick
				if (rows[index + 1].IsNode && flat <= lv)
					return pt;
				// find our bounds
				pt.X = pt.Y = index + 1;
				x = pt.X;
				do
				{
					// The span ends just before the first node at this level or above; plain data
					// rows and deeper nodes belong to the subtree.
					if (rows[x].IsNode && (rows[x]._nodeLevel <= lv))
						return pt;
					pt.Y = x;
				}
				while (++x < rows.Count);
			}
			else
			{
				// With BelowData children lie above the node, and fixed rows are never part of a
				// span, so the scan stops at rows.Fixed.
				if (index <= rows.Fixed)
					return pt;
				flat = rows[index - 1]._nodeLevel;
				lv = rows[index]._nodeLevel;
				if (rows[index - 1].IsNode && flat <= lv)
					return pt;
				pt.X = pt.Y = index - 1;
				x = pt.X;
				do
				{
					if (rows[x].IsNode && (rows[x]._nodeLevel <= lv))
						return pt;
					pt.X = x;
				}
				while (--x >= rows.Fixed);
			}
			return pt;
		}

		/// <summary>
		/// Gets next/previous parent row, or root if root requested
		/// </summary>
		/// <param name="root">True to get to the top of hierarchy, false for parent.</param>
		/// <returns>The index of the row.</returns>
		internal int GetParentRow(bool root)
		{
			GridModel g = _row._coll._grid;
			RowCollection rows = g._rows;

			int lv = _row._nodeLevel;
			if (g.SubtotalPosition == SubtotalPositionEnum.AboveData)
			{
				// A parent is the nearest node with a smaller level on the side where parents sit.
				// For root, the scan continues until it reaches a node at the collection's minimum
				// level.
				for (int i = _row.SafeIndex - 1; i >= 0; i--)
				{
					if (rows[i].IsNode)
					{
						int lvt = rows[i]._nodeLevel;
						// stops if lesser level
						// if root, go to end (minimum level)
						if (lvt < lv)
						{
							if (!root)
								return i;
							else if (lvt == rows._minNodeLevel)
								return i;
						}
					}
				}
			}
			else
			{
				for (int i = _row.SafeIndex + 1; i < rows.Count; i++)
				{
					if (rows[i].IsNode)
					{
						int lvt = rows[i]._nodeLevel;
						if (lvt < lv)
						{
							if (!root)
								return i;
							else if (lvt == rows._minNodeLevel)
								return i;
						}
					}
				}
			}
			return -1;
		}
		
		/// <summary>
		/// Gets a child's index
		/// </summary>
		/// <param name="child">Child value starting from 0.</param>
		/// <returns>This number (child) counts only direct children, so 0 indicates
		/// the first child, 1 the second, and so on.</returns>
		internal int GetChildRow(int child)
		{
			RowCollection rows = _row._coll._grid._rows;

			int lv = _row._nodeLevel + 1;
			Point pt = GetRowSpan();
			if (pt.X < 0)
				return -1;
			for (int i = pt.X; i <= pt.Y; i++)
			{
				if (rows[i].IsNode)
				{
					int lvt = rows[i]._nodeLevel;
					// The test uses <= rather than ==, yet rows inside the span are deeper than
					// this node, so only direct children match; child is a zero-based count among
					// them.
					if (lvt <= lv)
					{
						if (child == 0)
							return i;
						child--;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// returns next/previous sibling
		/// </summary>
		internal int GetSiblingRow(NodeTypeEnum Position)
		{
			RowCollection rows = _row._coll._grid._rows;

			const int NOTFOUND = -1;

			int lv = _row._nodeLevel;
			int x = _row.SafeIndex;
			int res = NOTFOUND;

			switch (Position)
			{
				case NodeTypeEnum.NextSibling:
					for(x++; x < rows.Count; x++)
					{
						if (rows[x].IsNode)
						{
							int lvt = rows[x]._nodeLevel;
							if (lvt <= lv)
							{
								// fail if ascend to parent come before a sibling
								// of lv
								if (lvt < lv)
									return NOTFOUND;

								// this is either a child or a sibling, return it...
								return x;
							}
						}
					}
					break;
				case NodeTypeEnum.PreviousSibling:
					for (x--; x >= 0; x--)
					{
						if (rows[x].IsNode)
						{
							int lvi = rows[x]._nodeLevel;
							if (lvi <= lv)
							{
								if (lvi < lv)
									return NOTFOUND;
								return x;
							}
						}
					}
					break;
				// FirstSibling and LastSibling keep the furthest matching row until a parent-level
				// node or the end; -1 means no row was found.
				case NodeTypeEnum.FirstSibling:
					// we need to get the first sibling at this level.
					// move up until we find the parent, keeping track
					// of the last sibling found at our level.
					for (x--; x >= 0; x--)
					{
						if (rows[x].IsNode)
						{
							int lvt = rows[x]._nodeLevel;
							if (lvt <= lv)
							{
								if (lvt < lv)
									return (res);
								res = x;
							}
						}
					}
					return (res);
				case NodeTypeEnum.LastSibling:
					// The scan starts at this row itself, so this node counts as a candidate
					// LastSibling; a last node therefore returns its own index.
					for (; x < rows.Count; x++)
					{
						if (rows[x].IsNode)
						{
							int lvt = rows[x]._nodeLevel;
							if (lvt <= lv)
							{
								// fail if ascend to parent come before a sibling
								// of lv
								if (lvt < lv)
									return (res);

								// not going up, so keep track	
								res = x;
							}
						}
					}
					return (res);
			}

			// notfound
			return NOTFOUND;
		}

		/// <summary>
		/// Returns the row for the specified position (Parent, Root, FirstChild, LastChild, etc.)
		/// </summary>
		/// <param name="Position">A <see cref="NodeTypeEnum"/> value that specifies the relation of the
		/// node to try, relative to this node.</param>
		/// <returns>The index of the row found.</returns>
		internal int GetNodeRow(NodeTypeEnum Position)
		{
			int res = -1;
			switch (Position)
			{
				case NodeTypeEnum.Root:
					res = GetParentRow(true);
					break;
				case NodeTypeEnum.Parent:
					res = GetParentRow(false);
					break;
				case NodeTypeEnum.FirstChild:
					res = GetChildRow(0);
					break;
				case NodeTypeEnum.LastChild:
					// When there are no children this passes -1, and GetChildRow then finds
					// nothing and returns -1.
					res = GetChildRow(Children - 1);
					break;
				case NodeTypeEnum.FirstSibling:
					res = GetSiblingRow(Position);
					break;
				case NodeTypeEnum.LastSibling:
					res = GetSiblingRow(Position);
					break;
				case NodeTypeEnum.NextSibling:
					res = GetSiblingRow(Position);
					break;
				case NodeTypeEnum.PreviousSibling:
					res = GetSiblingRow(Position);
					break;
			}
			return res;
		}

		// helper method, sorts siblings (by moving)
		static internal void SortSiblings(Node nd, SortFlags order, int col1, int col2)
		{
			GridModel g = nd.Row._coll._grid;
			// Sorting rearranges rows physically, so it is refused for a grid that is bound to
			// data.
			g.AssertNotBound();

			// Collect rows into array list
			ArrayList sorted = new ArrayList();
			while(nd != null)
			{
				sorted.Add(nd.Row);
				nd = nd.GetNode(NodeTypeEnum.NextSibling);
			}

			// sort rows
			IComparer comp = new GridRowComparer(g, order, col1, col2);
			sorted.Sort(comp);

			// move to new location
			for (int i = sorted.Count - 1; i >= 0; i--)
			{
				nd = ((Row)sorted[i]).Node;
				nd.Move(NodeMoveEnum.First);
			}
		}
	}
}
