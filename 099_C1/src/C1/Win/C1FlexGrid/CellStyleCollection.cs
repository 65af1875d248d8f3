using System;
using System.Drawing;
using System.Collections;

using C1.Win.C1FlexGrid.Util;
using C1.Win.C1FlexGrid.Util.Styles;

namespace C1.Win.C1FlexGrid
{
	/// <summary>
	/// Represents a collection of named styles.
	/// </summary>
	/// <remarks>
	/// <para>For convenience, the <see cref="C1FlexGridBase"/> class provides
	/// access to built-in styles by name.
	/// The built-in styles are <b>Normal</b>, <b>Alternate</b>, <b>Fixed</b>,
	/// <b>Highlight</b>, <b>Focus</b>, <b>EmptyArea</b>, and <b>Frozen</b>:</para>
	/// <code lang="cs">
	/// // use <b>Normal</b> style for odd rows, <b>Alternate</b> style for even rows
	/// g.Rows.DefaultSize = g.Styles.Normal.Font.Height + 2;
	/// g.Rows.DefaultStyle = (r % 2 == 0) ? g.Styles.Normal : g.Styles.Alternate;
	/// </code>
	/// <code lang="vb">
	/// ' use <b>Normal</b> style for odd rows, <b>Alternate</b> style for even rows
	/// g.Rows.DefaultSize = g.Styles.Normal.Font.Height + 2
	/// g.Rows.DefaultStyle = IIf(r Mod 2 = 0, g.Styles.Normal, g.Styles.Alternate)
	/// </code>
	/// <para>In addition to the built-in styles, you may define custom styles by
	/// using the Add method or by directly assiging cell data to elements of the
	/// collector:</para>
	/// <code lang="cs">
	/// // create custom colGroup style with pink background
	/// CellStyle st = g.Styles.Add("colGroup");
	/// st.BackColor = Color.Pink;
	/// </code>
	/// <code lang="vb">
	/// ' create custom colGroup style with pink background
	/// Dim st As CellStyle = g.Styles.Add("colGroup")
	/// st.BackColor = Color.Pink
	/// </code>
	/// </remarks>
	public class CellStyleCollection : IEnumerable
	{
		/// <summary>
		/// Named styles over a StyleContext; the first 15 entries are built-ins in CellStyleEnum
		/// order, matching CreateStyleContext.
		/// </summary>
		internal GridModel _grid;
		internal StyleContext _styleCtx;
		internal ArrayList _styles;

		// Initializes a new instance of the CellStyleCollection class that is bound to
		// a grid.
		internal CellStyleCollection(GridModel grid)
		{
			CreateStyleContext();
			Attach(grid);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CellStyleCollection"/> class that is
		/// not bound to a grid.
		/// </summary>
		/// <remarks>This method is used internally, you should never have
		/// to create instances of this class in the code.
		/// </remarks>
		public CellStyleCollection(string str)
		{
			CreateStyleContext();
			ParseString(str);
		}

		// IEnumerable methods
		IEnumerator IEnumerable.GetEnumerator()
		{
             return new CellStyleEnumerator(_styles);
		}

		/// <summary>
		/// Gets the normal CellStyle.
		/// </summary>
		/// <remarks>
		/// <para>This CellStyle provides the general upon which the remaining built-in CellStyles are based.
		/// Therefore if you set any attribute of the Normal style, all other styles (except Fixed, Highlight,
		/// Search and Frozen CellStyles) will be affected by this change.
		/// </para>
		/// <para>If you don't set one or more attributes of a CellStyle, they are taken from the Normal CellStyle.</para>
		/// </remarks>
		public CellStyle Normal
		{
			get{ return this[CellStyleEnum.Normal];}
		}
		/// <summary>
		/// Gets the alternate CellStyle.
		/// </summary>
		public CellStyle Alternate
		{
			get{ return this[CellStyleEnum.Alternate];}
		}
		/// <summary>
		/// Gets the fixed CellStyle.
		/// </summary>
		public CellStyle Fixed
		{
			get{ return this[CellStyleEnum.Fixed];}
		}
		/// <summary>
		/// Gets the highlight CellStyle.
		/// </summary>
		public CellStyle Highlight
		{
			get{ return this[CellStyleEnum.Highlight];}
		}
		/// <summary>
		/// Gets the focus CellStyle.
		/// </summary>
		public CellStyle Focus
		{
			get{ return this[CellStyleEnum.Focus];}
		}
		/// <summary>
		/// Gets the search CellStyle.
		/// </summary>
		public CellStyle Search
		{
			get{ return this[CellStyleEnum.Search];}
		}
		/// <summary>
		/// Gets the frozen CellStyle.
		/// </summary>
		public CellStyle Frozen
		{
			get{ return this[CellStyleEnum.Frozen];}
		}
		/// <summary>
		/// Gets the empty area CellStyle.
		/// </summary>
		public CellStyle EmptyArea
		{
			get{ return this[CellStyleEnum.EmptyArea];}
		}

		/// <summary>
		/// Gets the style with the given index.
		/// </summary>
		public CellStyle this[int index] 
		{
			get
			{
				// Each access wraps the stored Style in a new CellStyle, so reference comparison
				// of results does not identify a style.
				return new CellStyle((Style)_styles[index]);
			}
		}

		/// <summary>
		/// Gets the style with the given CellStyleEnum value.
		/// </summary>
		public CellStyle this[CellStyleEnum index] 
		{
			get
			{
				return this[(int)index];
			}
		}

		/// <summary>
		/// Gets the style with the given name.
		/// </summary>
		public CellStyle this[string name] 
		{
			get
			{
				int index = Find(name);
				if (index < 0)
					return null;
				// Found by index, but the style is fetched again from the context by name.
				return new CellStyle(_styleCtx.GetStyle(name));
			}
		}

		/// <summary>
		/// Gets the number of styles in this collection.
		/// </summary>
		public int Count
		{
			get{ return _styles.Count;}
		}

		/// <summary>
		/// Adds a new cell style with the given name to this collection.
		/// </summary>
		public CellStyle Add(string name, CellStyle basedOn)
		{
			// check existing style
			int index = Find(name);
			// An existing name, compared ignoring case, returns the existing style; basedOn is
			// then ignored.
			if (index >= 0)
				return this[index];

			// validate name
			if (!NameIsValid(name))
				throw new ArgumentException("Invalid style name.");

			// create style and layer it on Normal
			Style st = _styleCtx.AddStyle(name, Normal._style);
			_styles.Add(st);

			// copy other style into new style
			if (basedOn != null)
				st._atts = (Hashtable)basedOn._style._atts.Clone();

			// return CellStyle object
			return new CellStyle(st);
		}
		/// <summary>
		/// Adds a new cell style with the given name to this collection.
		/// </summary>
		public CellStyle Add(string name)
		{
			return Add(name, null);
		}

		/// <summary>
		/// Removes the cell style at the given index from this collection.
		/// </summary>
		public void Remove(int index)
		{
            // can't remove built-in styles
			int n = 15;
			// 15 built-ins: Normal through EmptyArea (8), GrandTotal and Subtotal0 to Subtotal5.
			if (index < n)
				throw new IndexOutOfRangeException("Can't remove built-in styles.");

			// get style object
			Style st = (Style)_styles[index];

			// remove it from rows
			for (int r = 0; _grid != null && r < _grid._rows.Count; r++)
			{
				// Row, column and cell references are cleared before removal so nothing keeps
				// using a style no longer in the collection.
				if (_grid._rows[r]._style == st)
					_grid._rows[r]._style = null;
			}

			// remove it from cols
			for (int c = 0; _grid != null && c < _grid._cols.Count; c++)
			{
				if (_grid._cols[c]._style == st)
					_grid._cols[c]._style = null;
			}

			// remove it from cells
			for (int r = 0; _grid != null && r < _grid._rows.Count; r++)
			{
				for (int c = 0; c < _grid._cols.Count; c++)
				{
					if (_grid.GetCellStyle(r, c) == st)
						_grid.SetCellStyle(r, c, null);
				}
			}

			// remove it 
			_styleCtx.RemoveStyle((Style)_styles[index]);
			_styles.RemoveAt(index);
		}
		/// <summary>
		/// Removes the cell style with the given name from this collection.
		/// </summary>
		public void Remove(string name)
		{
			int index = Find(name);
			if (index < 0)
				throw new IndexOutOfRangeException("Style not found in Collection.");
			Remove(index);
		}
		/// <summary>
		/// Removes the given cell style from this collection.
		/// </summary>
		public void Remove(CellStyle style)
		{
			int index = IndexOf(style);
			if (index < 0)
				throw new IndexOutOfRangeException("Style not found in Collection.");
			Remove(index);
		}

		/// <summary>
		/// Removes all cell styles from this collection, restoring built-in ones to their initial state.
		/// </summary>
		public void Clear()
		{
			// remove all styles after pre-defined
			int pre_defined = 15;
			while (Count > pre_defined)
				Remove(pre_defined);

			// remove all styles in context as well
			// that are not in this collection
			bool done = false;
			// Restarts the scan after each removal because the context's list is changed while
			// being enumerated.
			while (!done)
			{
				done = true;
				foreach (Style st in _styleCtx.GetStyles())
				{
					string name = st.GetName();
					if (!Contains(name))
					{
						_styleCtx.RemoveStyle(name);
						done = false;
						break;
					}
				}
			}

			// initialize built-ins
			InitializeBuiltIns();
		}

		/// <summary>
		/// Determines whether a cell style with the given name is in this collection.
		/// </summary>
		public bool Contains(string name)
		{
			return Find(name) >= 0;
		}
		/// <summary>
		/// Gets the index of the given cell style in this collection.
		/// </summary>
		/// <param name="style">Style to get the index of.</param>
		/// <returns>
		/// The index of the style, or -1 if the style is not in the collection.
		/// </returns>
		public int IndexOf(CellStyle style)
		{
			return _styles.IndexOf(style._style);
		}

		/// <summary>
		/// Gets or sets the transparent color used by the styles in this collection.
		/// </summary>
		public Color TransparentColor
		{
			get{ return _styleCtx.TransparentColor; }
			set{ _styleCtx.TransparentColor = value; }
		}

		/// <summary>
		/// Builds string with all styles in this collection.
		/// </summary>
		/// <param name="includeEmpty">If false, do not include empty styles.</param>
		public string BuildString(bool includeEmpty)
		{
			string str = string.Empty;
			for (int i = 0; i < Count; i++)
			{
				string name = this[i].Name;
				if (name != null && name.Length > 0)
				{
					string style = this[i].BuildString();
					if (includeEmpty || style.Length > 0)
						str += name + "{" + style + "}\t";
				}
			}
			return str;
		}

		/// <summary>
		/// Parses a string and initializes this collection accordingly.
		/// </summary>
		/// <param name="str">String containing style descriptions (see <see cref="BuildString(bool)"/>).</param>
		public bool ParseString(string str)
		{
			while (true)
			{
				// find delimiters for each style
				int iNameEnd = str.IndexOf('{');
				// Styles are read as name{desc} pairs in order; a missing brace ends parsing, and
				// a brace inside a name or description breaks the pairing.
				int iStyleEnd = str.IndexOf('}');

				// no more styles if anything is out of place (e.g. empty string, '}' before '{')
				if (iNameEnd < 0 || iStyleEnd < 0)
					break;

				// decode name and description
				string name = str.Substring(0, iNameEnd).Trim();
				string desc = str.Substring(iNameEnd + 1, iStyleEnd - iNameEnd - 1).Trim();

				// get style, create new if not in collection
				CellStyle cs = (_styles.Contains(name)) ? this[name] : Add(name);
				cs.Clear();
				cs.ParseString(desc);

				// move up, get more styles
				str = str.Substring(iStyleEnd + 1);
			}
			return true;
		}

		// ** implementation

		// gets the index of the style with the given name
		internal int Find(string name)
		{
			for (int i = 0; i < _styles.Count; i++)
			{
				Style cs = (Style)_styles[i];
				// Names are matched ignoring case, so "normal" finds the built-in Normal.
				if (string.Compare(name, cs.GetName(), true) == 0)
					return i;
			}
			return -1;
		}

		// returns the base CellStyle
		internal CellStyle Base
		{
			get{ return new CellStyle(_styleCtx.GetBaseStyle()); }
		}

		// called by GridModel to add internal styles
		internal Style AddInternal()
		{
			// Internal styles have no name and are not added to _styles, so they never appear in
			// the collection.
			return _styleCtx.AddStyle(null, Normal._style);
		}

		// creates new built-in styles
		internal void CreateStyleContext()
		{
			// create style context
			_styleCtx = new StyleContext();
			_styles = new ArrayList();

			// initialize default cell style-related-stuff
			Style st = _styleCtx.GetBaseStyle();
			st.SetAttribute("Wrap", false);
			st.SetAttribute("Padding", new Margins(2, 2, 0, 0));
			st.SetAttribute("AlignVert", AlignVertEnum.Center);
			st.SetAttribute("Border", new Border(SystemBrushes.Control, 0, 1, 0, 1));

			// create built-in styles
			Style normal = _styleCtx.AddStyle("Normal");
			// Order of adds must follow CellStyleEnum, since the enum value is used as the list
			// index.
			_styles.Add(normal);

			// built-ins layer on the 'normal' style
			st = _styleCtx.AddStyle("Alternate", normal);
			_styles.Add(st);

			st = _styleCtx.AddStyle("Fixed", normal);
			_styles.Add(st);

			st = _styleCtx.AddStyle("Highlight", normal);
			_styles.Add(st);

			st = _styleCtx.AddStyle("Focus", normal);
			_styles.Add(st);

			st = _styleCtx.AddStyle("Search", normal);
			_styles.Add(st);

			st = _styleCtx.AddStyle("Frozen", normal);
			_styles.Add(st);

			st = _styleCtx.AddStyle("EmptyArea", normal);
			_styles.Add(st);

			st = _styleCtx.AddStyle("GrandTotal", normal);
			_styles.Add(st);

			for (int i = 0; i <= 5; i++)
			{
				st = _styleCtx.AddStyle("Subtotal" + i, normal);
				_styles.Add(st);
			}

			// initialize 'fixed' cell style
			InitializeBuiltIns();
		}

		// initializes built-in styles
		internal void InitializeBuiltIns()
		{
			Fixed.BackColor = SystemColors.Control;
			Fixed.ForeColor = SystemColors.ControlText;
			Fixed.Border.Color = SystemColors.ControlDark;

			Highlight.BackColor = SystemColors.Highlight;
			Highlight.ForeColor = SystemColors.HighlightText;

			Search.BackColor = SystemColors.Highlight;
			Search.ForeColor = SystemColors.HighlightText;

			Frozen.BackColor = Color.Beige;

			EmptyArea.BackColor = SystemColors.AppWorkspace;
			EmptyArea.Border.Color = SystemColors.ControlDarkDark;

			// initialize Subtotal&GrandTotal styles
			CellStyle cs = this[CellStyleEnum.GrandTotal];
			cs.BackColor = Color.Black;
			cs.ForeColor = Color.White;
			for (int i = 0; i <= 5; i++)
			{
				// Subtotal0 to Subtotal5 must be consecutive enum values for this offset.
				cs = this[CellStyleEnum.Subtotal0 + i];
				cs.BackColor = SystemColors.ControlDarkDark;
				cs.ForeColor = Color.White;
			}
		}

		// sets the colors of the header, highlight and empty area styles for a visual style
		internal void ApplyVisualStyle(VisualStyle visualStyle)
		{
			bool silver = visualStyle == VisualStyle.Office2010Silver;
			Fixed.BackColor = silver ? Color.FromArgb(233, 236, 240) : SystemColors.Control;
			Fixed.ForeColor = silver ? Color.FromArgb(59, 59, 59) : SystemColors.ControlText;
			Fixed.Border.Color = silver ? Color.FromArgb(197, 202, 208) : SystemColors.ControlDark;
			Highlight.BackColor = silver ? Color.FromArgb(255, 227, 149) : SystemColors.Highlight;
			Highlight.ForeColor = silver ? Color.Black : SystemColors.HighlightText;
			EmptyArea.BackColor = silver ? Color.White : SystemColors.AppWorkspace;
			EmptyArea.Border.Color = silver ? Color.FromArgb(197, 202, 208) : SystemColors.ControlDarkDark;
		}

		// called when creating a new CellStyleCollection, or when moving to another grid.
		internal void Attach(GridModel grid)
		{
			// deconnect "old" styles
			if (_grid != null && _styleCtx != null)
				_styleCtx.StyleChanged -= new StyleEventHandler(_grid.OnStyleChanged);

			// connect "new" styles
			_grid = grid;
			if (_grid != null && _styleCtx != null)
			{
				_styleCtx.StyleChanged += new StyleEventHandler(_grid.OnStyleChanged);
				_grid.NotifyViews(GridChangedTypeEnum.RepaintGrid);
			}
		}

		// checks whether a style name is valid
		internal static bool NameIsValid(string name)
		{
			char[] bad = { '{', '}' };
			// Braces are rejected since they delimit styles in BuildString and ParseString.
			return name.Length > 0 && name.IndexOfAny(bad) < 0;
		}
	}

	internal class CellStyleEnumerator : IEnumerator
	{
		private ArrayList _styles;
		private int _index;

		internal CellStyleEnumerator(ArrayList styles)
		{
			_styles = styles;
			_index = -1;
		}

		//IEnumerator members
		object IEnumerator.Current
		{
			get
			{
				// Returns a new wrapper each time; calling Current before MoveNext or after the
				// end throws.
				return new CellStyle((Style)_styles[_index]);
			}
		}
		bool IEnumerator.MoveNext()
		{
			_index++;
			return _index < _styles.Count; 
		}
		void IEnumerator.Reset()
		{
			_index = -1;
		}
	}
}
