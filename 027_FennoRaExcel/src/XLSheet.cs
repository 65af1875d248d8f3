using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Media;
using System.Xml.Linq;

#if PHONE
namespace C1.Phone.Excel
#else
namespace FennoRa.Excel
#endif
{
	/// <summary>
	/// Represents a single worksheet in an <see cref="C1XLBook"/>.
	/// </summary>
	public class XLSheet : ICloneable
	{
		#region object model
		// ** fields
		internal C1XLBook _book;
		internal XLRowCollection _rows;
		internal XLColumnCollection _cols;
		internal XLCellRangeCollection _merged;
		internal XLPrintSettings _printSettings;
		internal XLCellRangeCollection _selected;

		internal byte _hidden;
		internal int _scale;
		internal byte _sheetType;
		internal String _name;
		internal ushort _defRowHeightFlags;
		internal ushort _defRowHeight = 300; // Default height for rows that do not have their height explicitly set (in 1/20 of a point).
		internal ushort _defColWidth;
		internal bool _locked;
		internal bool _hideZeros;
		internal bool _hideHeaders;
		internal bool _hideGridLines;
		internal short _gridColor;
		internal Color _tabColor;
		internal SharedFormulaCollection _sharedFormulas;
		internal TableFormulaCollection _tableFormulas;

		// ** ctors
		internal XLSheet(C1XLBook book)
		{
			if (book == null)
			{
				throw new ArgumentException(Strings.BadParamInSheetCtor);
			}
			_book = book;
			_name = NewSheetName(book);
			Init();
		}
		private void Init()
		{
			// A column is stored in 1/256 of a character, so the default width is 9.2 characters,
			// or 2355 units once rounded.
			_defColWidth = (ushort)Math.Round(CHAR_WIDTH * 9.2f);
			_defRowHeightFlags = 0;
			_scale = 100;
			_sheetType = 0;
			// A nonzero index makes GridColor resolve through the palette; 0 means no explicit
			// grid color.
			_gridColor = 64; // ColorScheme.ctrText (black to respond to theme change)
			// Alpha 0 is the "not set" marker; the TabColor getter returns this same transparent
			// white.
			_tabColor = Color.FromArgb(0, 255, 255, 255);

			_rows = new XLRowCollection(this);
			_cols = new XLColumnCollection(this);
			_merged = new XLCellRangeCollection(this);
			_selected = new XLCellRangeCollection(this);
			_sharedFormulas = new SharedFormulaCollection(this);
			_tableFormulas = new TableFormulaCollection(this);

			// add selection
			XLCellRange cr = new XLCellRange(this, 0, 0, 0, 0);
			_selected.Add(cr);
		}
		object ICloneable.Clone()
		{
			return Clone();
		}
		/// <summary>
		/// Returns a clone of this sheet.
		/// </summary>
		/// <returns></returns>
		public XLSheet Clone()
		{
			XLSheet sheet = this.Clone(_book);
			sheet._book = null;
			return sheet;
		}
		internal XLSheet Clone(C1XLBook book)
		{
			// MemberwiseClone shares every reference field, so each collection bound to a sheet
			// must be rebuilt here. Selection, shared and table formulas stay shared with the
			// source sheet.
			XLSheet sheet = (XLSheet)base.MemberwiseClone();
			sheet._book = book;
			sheet._rows = this.Rows.Clone(sheet);
			sheet._cols = this.Columns.Clone(sheet);
			sheet._merged = this.MergedCells.Clone(sheet);
			if (this.PrintSettings != null)
			{
				sheet._printSettings = this.PrintSettings.Clone();
			}
			return sheet;
		}
		// ** public properties
		/// <summary>
		/// Gets the <see cref="C1XLBook"/> which contains this sheet.
		/// </summary>
		public C1XLBook Book
		{
			get { return _book; }
		}

		/// <summary>
		/// Gets or sets the name of this sheet.
		/// </summary>
		public string Name
		{
			get { return _name; }
			set
			{
				// Reassigning the current name returns early, so it skips validation and the
				// uniqueness check.
				if (_name == value) return;
				if (value == null ||
						value.Length == 0 ||
						value.Length > 31 ||
						value.IndexOfAny(_badSheetNameChars) > -1)
				{
					throw new ArgumentException(Strings.InvalidSheetName);
				}
				// The owning book may already hold this name only when it belongs to this same
				// sheet; a detached sheet has nothing to clash with.
				if (_book != null && _book.Sheets.Contains(value) && _book.Sheets[value] != this)
				{
					throw new ArgumentException(Strings.SheetNameInUse);
				}
				_name = value;
			}
		}

		/// <summary>
		/// Gets the list of rows in this worksheet.
		/// </summary>
		public XLRowCollection Rows
		{
			get { return _rows; }
		}

		/// <summary>
		/// Gets the list of columns in this worksheet.
		/// </summary>
		public XLColumnCollection Columns
		{
			get { return _cols; }
		}

		/// <summary>
		/// Gets the list of merged cell ranges in this worksheet.
		/// </summary>
		public XLCellRangeCollection MergedCells
		{
			get { return _merged; }
		}

		/// <summary>
		/// Gets the list of selected cell ranges in this worksheet.
		/// </summary>
		public XLCellRangeCollection SelectedCells
		{
			get { return _selected; }
		}

		/// <summary>
		/// Gets or sets the default height for rows that do not have their Height property explicitly set (in 1/20 of a point).
		/// </summary>
		public int DefaultRowHeight
		{
			// A stored 0 (the setter clamps negatives to it) reads back as 255 twips rather than
			// 0.
			get { return _defRowHeight <= 0 ? 255 : _defRowHeight; }
			set
			{
				if (value < 0)
				{
					value = 0;
				}
				if (value > ushort.MaxValue)
				{
					value = ushort.MaxValue;
				}
				_defRowHeight = (ushort)value;
			}
		}

		/// <summary>
		/// Gets or sets the default width for columns that do not have their Width property explicitly set (in 1/20 of a point).
		/// </summary>
		public int DefaultColumnWidth
		{
			// The stored width is in 1/256 of a character and is exposed in twips. For example,
			// with 120 twips per character, 2355 units give 2355*120/256, about 1104 twips.
			get { return (int)Math.Round((double)(_defColWidth * Book.TwipsPerChar / (float)CHAR_WIDTH), 0); }
			set
			{
				// This reverses the getter's conversion, so the value round-trips only to within
				// rounding; the result is clamped to the ushort range.
				value = (int)Math.Round((double)(value * (float)CHAR_WIDTH / Book.TwipsPerChar), 0);
				if (value < 0)
				{
					value = 0;
				}
				if (value > ushort.MaxValue)
				{
					value = ushort.MaxValue;
				}
				_defColWidth = (ushort)value;
			}
		}

		/// <summary>
		/// Gets the XLCell object at the specified row and column index.
		/// </summary>
		/// <param name="rowIndex">Zero-based row index of the cell to return.</param>
		/// <param name="colIndex">Zero-based column index of the cell to return.</param>
		/// <returns></returns>
		public XLCell this[int rowIndex, int colIndex]
		{
			get
			{
				// for performance, don't load when reading the workbook this way
				bool old = false;
				if (_book != null)
				{
					old = _book._loading;
					_book._loading = true;
				}
				while (_rows.Count <= rowIndex) _rows.Add();
				while (_cols.Count <= colIndex) _cols.Add();

				XLRow row = _rows[rowIndex];
				if (row._cells == null)
				{
					row._cells = new List<XLCell>();
				}
				List<XLCell> rowCells = row._cells;
				while (rowCells.Count <= colIndex) rowCells.Add(null);
				if (rowCells[colIndex] == null)
				{
					rowCells[colIndex] = new XLCell();
				}
				if (_book != null)
				{
					_book._loading = old;
				}
				return rowCells[colIndex];
			}
		}

		/// <summary>
		/// Returns the specified cell or null for uninitialized cells.
		/// </summary>
		/// <param name="rowIndex">Zero-based row index of the cell to return.</param>
		/// <param name="colIndex">Zero-based column index of the cell to return.</param>
		/// <returns>Cell at the given indices or null if it doesn't exist.</returns>
		public XLCell GetCell(int rowIndex, int colIndex)
		{
			// This never creates anything. Out-of-range indices, a missing cell list or a short
			// cell list all give null.
			if (rowIndex >= _rows.Count || colIndex >= _cols.Count) return null;
			XLRow row = _rows[rowIndex];
			if (row != null && row._cells != null && colIndex < row._cells.Count)
			{
				return row._cells[colIndex];
			}
			return null;
		}

		/// <summary>
		/// This returns the cell's value formatted with its style's number format, translated to
		/// .NET format syntax. A missing cell or a value of another type gives an empty string.
		/// </summary>
		public string GetFormattedText(int rowIndex, int colIndex)
		{
			XLCell cell = this.GetCell(rowIndex, colIndex);
			if (cell == null) return string.Empty;
			XLStyle sty = cell.Style;
			object val = cell.Value;

			// convert value to text
			string txt = string.Empty;
			string fmt = sty != null ? sty.Format : null;
			if (!string.IsNullOrEmpty(fmt))
			{
				// translate Excel format strings (from en-US Excel version 
				// to Microsoft.NET format strings.
				fmt = XLStyle.FormatXLToDotNet(fmt);

				// A date-format cell can hold a serial number; it is turned into a DateTime first,
				// honoring the book's 1904 date system.
				if (sty._isDateFormat)
				{
					if (val is float || val is double)
					{
						val = XLCell.FromExcelDate(Convert.ToDouble(val), _book != null ? _book._use1904DateSystem : false);
					}
				}
			}
			if (val is byte || val is sbyte ||
					val is short || val is ushort ||
					val is int || val is uint ||
					val is long || val is ulong ||
					val is float || val is double || val is decimal)
			{
				// A float goes through decimal before double, so it prints with its short float
				// digits rather than widened binary noise such as 0.1 becoming 0.100000001490116.
				if (val is float)
				{
					val = Convert.ToDecimal(val);
				}
				txt = Convert.ToDouble(val).ToString(fmt);
			}
			else if (val is DateTime)
			{
				txt = ((DateTime)val).ToString(fmt);
			}
			else if (val is bool)
			{
				txt = (bool)val ? "TRUE" : "FALSE";
			}
			else if (val is Exception)
			{
				txt = XLCell.GetErrorValue(XLCell.GetErrorCode((Exception)val)).Message;
			}
			else if (val is string)
			{
				txt = val.ToString();
			}

			return txt;
		}

		/// <summary>
		/// Gets or sets whether the formula at <see cref="XLCell.Formula"/> is protected from being 
		/// viewed after worksheet protection is enabled.
		/// </summary>
		public bool Locked
		{
			get { return _locked; }
			set { _locked = value; }
		}

		/// <summary>
		/// Gets or sets whether the worksheet is visible.
		/// </summary>
		public bool Visible
		{
			get { return _hidden == 0; }
			set { _hidden = value ? (byte)0 : (byte)1; }
		}

		/// <summary>
		/// Gets or sets a value that determines if grid lines are visible in this sheet.
		/// </summary>
		public bool ShowGridLines
		{
			get { return !_hideGridLines; }
			set { _hideGridLines = !value; }
		}

		/// <summary>
		/// Gets or sets a value that determines if the headers are visible in this sheet.
		/// </summary>
		public bool ShowHeaders
		{
			get { return !_hideHeaders; }
			set { _hideHeaders = !value; }
		}

		/// <summary>
		/// Gets or sets a value that determines if zero values are visible in this sheet.
		/// </summary>
		public bool ShowZeros
		{
			get { return !_hideZeros; }
			set { _hideZeros = !value; }
		}

		/// <summary>
		/// Gets or sets the sheet scale factor.
		/// </summary>
		public int Scale
		{
			get { return _scale; }
			set { _scale = Math.Max(10, Math.Min(value, 400)); }
		}

		/// <summary>
		/// Gets or sets sheet grid line color.
		/// </summary>
		public Color GridColor
		{
			get
			{
				// A grid color index of 0 reads as transparent white. The book palette is
				// preferred, with the static palette as a fallback when the sheet is detached.
				return _gridColor != 0 ? Book != null ? Book.ColorFromIndex(_gridColor) : XLStyle.ColorFromIndex(_gridColor) : Color.FromArgb(0, 255, 255, 255);
			}
			set
			{
				// Any color that is not fully opaque is stored as index 0, meaning no explicit
				// grid color.
				_gridColor = value.A != 255
											 ? (short)0
											 : Book != null ? Book.IndexFromColor(value) : XLStyle.IndexFromColor(value);
			}
		}

		/// <summary>
		/// Gets or sets the sheet tab color.
		/// </summary>
		public Color TabColor
		{
			get
			{
				// Fully transparent black and the initial transparent white both read back as
				// transparent white.
				if (_tabColor != Color.FromArgb(0, 0, 0, 0))
				{
					return _tabColor;
				}
				return Color.FromArgb(0, 255, 255, 255);
			}
			set
			{
				_tabColor = value;
			}
		}

		/// <summary>
		/// Gets or sets the worksheet page print options.
		/// </summary>
		public XLPrintSettings PrintSettings
		{
			get
			{
				// Print settings are created on first read, so the outline properties below always
				// have an object behind them.
				if (_printSettings == null) _printSettings = new XLPrintSettings();
				return _printSettings;
			}
			set
			{
				_printSettings = value;
			}
		}

		/// <summary>
		/// This property has been deprecated(Use OutlinesBelow and OutlinesRight instead). This property indicates if 
		/// the total columns are in the outline.
		/// </summary>
		[Obsolete]
		public bool TotalsBelowData
		{
			// This reports only whether any outline exists; it does not look at the summary
			// position.
			get { return this.RowMaxLevel > 0 || this.ColumnMaxLevel > 0; }
		}
		/// <summary>
		/// Gets or sets a value determining if the summary rows are above or below
		/// the detailed data when the worksheet is outlined (grouped).
		/// </summary>
		public bool OutlinesBelow
		{
			get { return PrintSettings.OutlinesBelow; }
			set { PrintSettings.OutlinesBelow = value; }
		}
		/// <summary>
		/// Gets or sets a value determining if the summary columns are left or right
		/// of the detailed data when the worksheet is outlined (grouped).
		/// </summary>
		public bool OutlinesRight
		{
			get { return PrintSettings.OutlinesRight; }
			set { PrintSettings.OutlinesRight = value; }
		}
		/// <summary>
		/// Gets the maximum level of any outline (group) in this worksheet.
		/// </summary>
		public int MaxOutlineLevel
		{
			// The Row and Column level properties scan every row or column on each call.
			get { return Math.Max(this.RowMaxLevel, this.ColumnMaxLevel); }
		}
		/// <summary>
		/// Gets the maximum group level of any rows in this sheet.
		/// </summary>
		public int RowMaxLevel
		{
			get
			{
				int result = 0;
				for (int i = 0; i < _rows.Count; i++)
				{
					result = Math.Max(result, _rows[i].OutlineLevel);
				}
				return result;
			}
		}
		/// <summary>
		/// Gets the maximum group level of any columns in this sheet.
		/// </summary>
		public int ColumnMaxLevel
		{
			get
			{
				int result = 0;
				for (int i = 0; i < _cols.Count; i++)
				{
					result = Math.Max(result, _cols[i].OutlineLevel);
				}
				return result;
			}
		}
		#endregion
		#region formula wrapper methods
		/// <summary>
		/// Copies a formula between cells.
		/// </summary>
		/// <remarks>
		/// If the source cell doesn't contain a formula, this method does nothing.
		/// </remarks>
		/// <param name="rowFrom">Row index of the cell to copy from.</param>
		/// <param name="colFrom">Column index of the cell to copy from.</param>
		/// <param name="rowTo">Row index of the cell to copy to.</param>
		/// <param name="colTo">Column index of the cell to copy to.</param>
		public void CopyFormula(int rowFrom, int colFrom, int rowTo, int colTo)
		{
			// just to make coding easier
			if (rowFrom == rowTo && colFrom == colTo) return;

			XLCell cellFrom = this.GetCell(rowFrom, colFrom);
			if (cellFrom == null || cellFrom._formula == null) return;

			Book.Sheets.IndexOf(this);
			// The formula is copied through its formula text, so the new cell parses it again.
			BiffFormula fla2 = cellFrom._formula.Clone(Book);

			// The indexer creates the target cell, and the sheet, if needed.
			this[rowTo, colTo].Formula = fla2.Text;
		}
		#endregion
		#region loading
		/// <summary>
		/// Loads a workbook sheet from a file.
		/// </summary>
		/// <param name="fileName">Path to a workbook file.</param>
		public void Load(String fileName, bool last)
		{
			// Sheet loading is valid only while the book itself is loading; last=true ends the
			// book's load.
			if (Book == null || !Book._loading)
			{
				string message = Strings.WorkbookMustBeLoaded;
				throw new FormatException(message);
			}
			OpenXmlReader reader = new OpenXmlReader(Book);
			reader.LoadSheet(fileName, Book.Sheets.IndexOf(this));
			if (last == true)
				Book.FinishLoad();
		}

		/// <summary>
		/// Loads a workbook sheet from a stream.
		/// </summary>
		/// <param name="stream">Stream that contains a sheet file.</param>
		public void Load(Stream stream, bool last)
		{
			if (Book == null || !Book._loading)
			{
				string message = Strings.WorkbookMustBeLoaded;
				throw new FormatException(message);
			}
			OpenXmlReader reader = new OpenXmlReader(Book);
			reader.LoadSheet(stream, Book.Sheets.IndexOf(this));
			if (last == true)
				Book.FinishLoad();
		}

		public void LoadCsv(String fileName)
		{
			using (FileStream fs = new FileStream(fileName,FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				this.LoadCsv(fs);
			}
		}
		public void LoadCsv(Stream stream)
		{
			using (StreamReader sr = new StreamReader(stream))
			{
				int row = 0;

				// read the file
				string separator = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;
				while (sr.Peek() >= 0)
				{
					int col = 0;
					bool quote = false;
					string line = sr.ReadLine();
					StringBuilder sb = new StringBuilder();
					// First line.
					if (row == 0 && line.Length > 0)
					{
						int n = 0;
						bool quotation = false;
						Dictionary<Char, int> dic = new Dictionary<Char, int>();
						foreach (char ch in line)
						{
							if (ch == '\"')
								quotation = !quotation;
							if (quotation == false && ch != '\"' && ch != '\'' && Char.IsPunctuation(ch))
							{
								if (!dic.ContainsKey(ch))
									dic.Add(ch, 1);
								else
									dic[ch] = dic[ch] + 1;
							}
						}
						foreach (char ch in dic.Keys)
						{
							if (dic[ch] > n)
							{
								separator = new string(ch, 1);
								n = dic[ch];
							}
						}
					}
					// Quotes are parsed only within one line, so a quoted field cannot span lines.
					for (int i = 0; i < line.Length; i++)
					{
						char ch = line[i];

						// quotes
						if (ch == '"' && !quote)
						{
							quote = true;
							continue;
						}
						// Inside quotes, the character after a quote is consumed. A separator
						// there closes the quoted field and is then handled as a separator; any
						// other character, such as a second quote in "", is added to the text as
						// is. A quote at the end of the line ends the line.
						if (ch == '"')
						{
							if (quote)
							{
								if (i + 1 < line.Length)
								{
									ch = line[i + 1];
									if (ch == separator[0])
									{
										quote = false;
									}
									i++;
								}
								else
								{
									quote = false;
									break;
								}
							}
						}

						// separator
						if (ch == separator[0] && !quote)
						{
							// Empty fields write no cell but still move the column forward, so
							// cells keep their positions.
							if (sb.Length > 0)
							{
								SetCsvValue(row, col, sb.ToString());
								sb.Remove(0, sb.Length);
							}
							col++;
							continue;
						}

						// simple or quoted text
						sb.Append(ch);
					}

					// last cell on the line
					if (sb.Length > 0)
					{
						SetCsvValue(row, col, sb.ToString());
					}

					// next row
					row++;
				}
			}
		}
		private void SetCsvValue(int r, int c, string text)
		{
			// Every value is stored as a string; no number or date is parsed.
			if (string.IsNullOrEmpty(text))
			{
				return;
			}
			this[r, c].Value = text;
		}
		#endregion
		#region saving
		public void SaveCsv(String fileName)
		{
			using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
			{
				this.SaveCsv(fs);
			}
		}
		public void SaveCsv(Stream stream)
		{
			// The text is written with the culture list separator, which LoadCsv may not find
			// again when it guesses the separator from content.
			string separator = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;
			using (StreamWriter sw = new StreamWriter(stream))
			{
				for (int r = 0; r < this.Rows.Count; r++)
				{
					if (r > 0)
						sw.WriteLine();
					for (int c = 0; c < this.Columns.Count; c++)
					{
						if (c > 0)
							sw.Write(separator);
						string val = this.GetFormattedText(r, c);
						// A field is quoted only when it holds the separator or a quote; inner
						// quotes are doubled. Newlines are not quoted.
						if (val.Contains(separator) || val.Contains("\""))
						{
							sw.Write('"');
							sw.Write(val.Replace("\"", "\"\""));
							sw.Write('"');
						}
						else
							sw.Write(val);
					}
				}
			}
		}
		#endregion
		// ** internal and private utilities
		internal static string NewSheetName(C1XLBook book)
		{
			// The name starts from the sheet count plus one and moves up until it is unused. For
			// example, with 2 sheets where "Sheet3" exists, the result is "Sheet4".
			int nSheet = book.Sheets.Count;
			while (true)
			{
				string name = string.Format("Sheet{0}", nSheet + 1);
				if (book.Sheets.Contains(name))
				{
					nSheet++;
				}
				else
				{
					return name;
				}
			}
		}
		internal bool IsWorkSheet { get { return _sheetType == 0; } }

		// Given r, return the height
		internal int GetRowHeight(int row)
		{
			int h = 0;
			for (int i = 0; i < row; i++)
			{
				int hr = i < _rows.Count ? _rows[i].Height : -1;
				if (hr == -1) hr = DefaultRowHeight;
				h += hr;
			}
			return h;
		}
		// Given c, return the cumulative width
		internal int GetColumnWidth(int col)
		{
			int w = 0;
			for (int i = 0; i < col; i++)
			{
				int hr = i < _cols.Count ? _cols[i].Width : -1;
				if (hr == -1) hr = DefaultColumnWidth;
				w += hr;
			}
			return w;
		}
		// Given a height, return the row that would contain it and any extra
		internal int GetRowForHeight(int height)
		{
			return GetRowForHeight(0, height);
		}
		internal int GetRowForHeight(int row, int height)
		{
			int delta;
			return GetRowForHeight(row, height, out delta);
		}
		/// <summary>
		/// This finds the row in which a given offset from the starting row falls, with delta as
		/// the offset into that row. An offset that lands exactly on a boundary returns the next
		/// row with delta 0. The search stops at the last allowed row, which is 0x7fff when the
		/// sheet is detached.
		/// </summary>
		internal int GetRowForHeight(int row, int height, out int delta)
		{
			int accum = 0;
			int maxy = _book != null ? _book.MaxRows - 1 : 0x7fff;
			for (int i = row; ; i++)
			{
				int th = i < _rows.Count ? _rows[i].Height : -1;
				if (th == -1) th = DefaultRowHeight;
				accum += th;
				if (i == maxy)
				{
					delta = 0;
					return i;
				}
				else if (accum >= height)
				{
					if (accum == height)
					{
						delta = 0;
						return i + 1;
					}
					else
					{
						// delta = height - (accum - th), the distance past the top of row i. For
						// example, with rows of 300 and height 450, it returns row 1 with delta
						// 150.
						delta = height - accum + th;
						return i;
					}
				}
			}
		}
		// Given a width, return the column and any extra
		internal int GetColumnForWidth(int width)
		{
			return GetColumnForWidth(0, width);
		}
		internal int GetColumnForWidth(int col, int width)
		{
			int delta;
			return GetColumnForWidth(col, width, out delta);
		}
		internal int GetColumnForWidth(int col, int width, out int delta)
		{
			int accum = 0;
			int maxx = _book != null ? _book.MaxColumns - 1 : 0x7fff;
			for (int i = col; ; i++)
			{
				int tw = i < _cols.Count ? _cols[i].Width : -1;
				if (tw == -1) tw = DefaultColumnWidth;
				accum += tw;
				if (i == maxx)
				{
					delta = 0;
					return i;
				}
				else if (accum >= width)
				{
					if (accum == width)
					{
						delta = 0;
						return i + 1;
					}
					else
					{
						delta = width - accum + tw;
						return i;
					}
				}
			}
		}

		/// <summary>
		/// This scales a twip offset into an anchor offset in 1/1024 of the column width. The +0.5
		/// is added before rounding, so the result rounds upward.
		/// </summary>
		internal ushort GetFromDeltaX(int col, int dx)
		{
			int w = -1;
			if (col < Columns.Count) w = Columns[col].Width;
			if (w == -1) w = DefaultColumnWidth;
			return (ushort)((float)(Math.Round(dx * (float)w / 1024f + 0.5f)));
		}
		/// <summary>
		/// Rows use a 1/256 scale of the row height, not the 1/1024 used for columns.
		/// </summary>
		internal ushort GetFromDeltaY(int row, int dy)
		{
			int h = -1;
			if (row < Rows.Count) h = Rows[row].Height;
			if (h == -1) h = DefaultRowHeight;
			return (ushort)(Math.Round(dy * (float)h / 256f + 0.5f));
		}
		/// <summary>
		/// This is the reverse of GetFromDeltaX, back to twips from 1/1024 units; a column width of
		/// 0 would divide by zero.
		/// </summary>
		internal ushort GetToDeltaX(int col, int dx)
		{
			int w = -1;
			if (col < Columns.Count) w = Columns[col].Width;
			if (w == -1) w = DefaultColumnWidth;
			return (ushort)Math.Round((dx - 0.5f) * 1024f / w);
		}
		internal ushort GetToDeltaY(int row, int dy)
		{
			int h = -1;
			if (row < Rows.Count) h = Rows[row].Height;
			if (h == -1) h = DefaultRowHeight;
			return (ushort)Math.Round((dy - 0.5f) * 256f / h);
		}
		/// <summary>
		/// This is the binary GCD: common factors of two are kept in min, and odd parts are reduced
		/// by subtraction. If either input is 0, the other one's absolute value is returned.
		/// </summary>
		internal static int CalculateGcd(int a, int b)
		{
			int result = 0,
					i, j, min;
			a = Math.Abs(a);
			b = Math.Abs(b);
			if (a == 0 | b == 0)
			{
				result = a + b;
			}
			else
			{
				i = 1;
				j = 1;
				min = 0;
				while (2 * (a / 2) == a)
				{
					a /= 2;
					i *= 2;
				}
				while (2 * (b / 2) == b)
				{
					b /= 2;
					j *= 2;
				}
				min = j;
				if (min > i) min = i;
				while (a != b)
				{
					if (a > b)
					{
						a -= b;
					}
					else
					{
						b -= a;
						result = b;
						b = a;
						a = result;
					}
					while (2 * (a / 2) == a) a /= 2;
				}
				result = a * min;
			}
			return result;
		}
		internal PaneIndexEnum PaneIndex
		{
			get
			{
				var horiz = this.Rows.Frozen;
				var vert = this.Columns.Frozen;
				if (horiz > 0 && vert == 0) return PaneIndexEnum.HorizSplit;
				if (horiz == 0 && vert > 0) return PaneIndexEnum.VertSplit;
				if (horiz > 0 && vert > 0) return PaneIndexEnum.TwoSplit;
				return PaneIndexEnum.NoSplit;
			}
		}
		internal PaneEnum GetPane(int row, int col)
		{
			// When every frozen row (or column) is hidden, TopRow and LeftColumn report one past
			// the frozen count so that the split still lands on a visible line.
			var topRow = this.TopRow;
			var rightCol = this.LeftColumn;
			// Rows above the split map to TopLeft and the rest to BottomLeft; a column split maps
			// to TopLeft or TopRight.
			if (topRow > 0 && rightCol == 0) return row < topRow ? PaneEnum.TopLeft : PaneEnum.BottomLeft;
			if (topRow == 0 && rightCol > 0) return col < rightCol ? PaneEnum.TopLeft : PaneEnum.TopRight;
			if (topRow > 0 && rightCol > 0)
			{
				if (row < topRow && col < rightCol) return PaneEnum.TopLeft;
				if (row < topRow) return PaneEnum.TopRight;
				if (col < rightCol) return PaneEnum.BottomLeft;
				return PaneEnum.BottomRight;
			}
			return PaneEnum.TopLeft;
		}
		internal PaneEnum GetPane(XLCellRange cr)
		{
			// A range is placed by its bottom-right cell.
			return GetPane(cr.RowTo, cr.ColumnTo);
		}
		internal int TopRow
		{
			get
			{
				int hdiff = 0;
				var horiz = this.Rows.Frozen;
				for (int i = 0; i < this.Rows.Frozen; i++)
				{
					if (_rows[i] != null && !_rows[i].Visible) hdiff++;
				}
				if (horiz > 0 && hdiff == horiz) horiz++;
				return horiz;
			}
		}
		internal int LeftColumn
		{
			get
			{
				int vdiff = 0;
				var vert = this.Columns.Frozen;
				for (int i = 0; i < this.Columns.Frozen; i++)
				{
					if (_cols[i] != null && !_cols[i].Visible) vdiff++;
				}
				if (vert > 0 && vdiff == vert) vert++;
				return vert;
			}
		}
		private static char[] _badSheetNameChars = { ':', '*', '?', '\\', '/', '[', ']' };
		internal const int CHAR_WIDTH = 256;
		internal static WindowSheetFlags _defaultSheetFlags =
				WindowSheetFlags.ShowGridLines | WindowSheetFlags.ShowHeaders |
				WindowSheetFlags.ShowZeros | WindowSheetFlags.AutoGridColor | WindowSheetFlags.ShowOutline;

		// ** enums
		[Flags]
		internal enum WindowSheetFlags : short
		{
			/// <summary>
			/// These bit values are stored in the sheet window settings, so they must not be
			/// renumbered.
			/// </summary>
			ShowFormulas = 0x0001,    // Show formulas instead of return value
			ShowGridLines = 0x0002,   // Show outline for each cell
			ShowHeaders = 0x0004,     // Show headers
			FreezePanes = 0x0008,     // Panes are frozen (token 0x043-window2-BIFF8)
			ShowZeros = 0x0010,       // Show zero values in cells
			AutoGridColor = 0x0020,   // Automatic grid line colors
			RightToLeft = 0x0040,     // View with column 'A' at the right
			ShowOutline = 0x0080,     // Outline symbols are displayed
			RemoveSplits = 0x0100,    // The windows is split at row 0 and col 0 (token 0x023-panes-BIFF4/BIFF8)
			Selected = 0x0200,        // Window is selected
			Displayed = 0x0400,        // Window is displayed
			ShowPageBreaks = 0x0800,  // Show pagebreaks
		}
		internal enum PaneIndexEnum : byte
		{
			TwoSplit,
			VertSplit,
			HorizSplit,
			NoSplit,
		}
		internal enum PaneEnum : byte
		{
			TopLeft,
			TopRight,
			BottomLeft,
			BottomRight,
		}
	}
}
