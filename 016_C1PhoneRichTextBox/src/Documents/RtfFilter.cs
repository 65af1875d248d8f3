/*
 * Converts RTF text into a C1Document tree and writes a C1Document back out as RTF. Parsing pulls
 * tokens from RtfParser in one loop and hands each to a handler that changes the document being
 * built; most handlers act on the last paragraph and its last inline, so the tail of the document
 * serves as the current formatting state, and each brace pushes or pops a saved copy of that
 * state. Tables are assembled a row at a time from lists of pending cells, and their column and
 * row spans are adjusted after the loop ends. Writing first gathers font and color tables from the
 * whole tree, then walks it recursively and emits only formatting that differs from a running
 * _currentStyle. Both directions keep their state in the same instance fields, so calls on one
 * instance must not overlap.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Text;
using System.Linq;
using System.Windows.Controls;

namespace C1.Phone.RichTextBox.Documents
{
	/// <summary>
	/// Converts between RTF and <see cref="C1Document"/> objects.
	/// You can use the instance of this class to convert an RTF string 
	/// to a <see cref="C1.Phone.RichTextBox.Documents.C1Document"/> object.
	/// </summary>
	public class RtfFilter
	{
		/// <summary>
		/// Twips per pixel: 1440 twips per inch divided by 96 pixels per inch gives 15, so 1440
		/// twips convert to 96 pixels.
		/// </summary>
		private const float PIXEL_TO_TWIP = 15;
		private const float TWIP_TO_PIXEL = 1 / PIXEL_TO_TWIP;

		/// <summary>
		/// While parsing, this is the document being built; while writing, it is the document
		/// passed to GetRtf.
		/// </summary>
		private C1Document _doc;
		private RtfParser _parser;
		/// <summary>
		/// Used only when writing: a detached paragraph whose properties record the formatting last
		/// emitted, so the Set* methods write a keyword only when a value changes.
		/// </summary>
		private C1Paragraph _currentStyle;
		/// <summary>
		/// While parsing, holds the \colortbl entries in file order, so a \cf or \cbpat parameter
		/// indexes it directly. While writing, holds the distinct colors collected by FillTables,
		/// and each color's position is the number written to the output.
		/// </summary>
		private List<Color> _colorTable = new List<Color>();
		/// <summary>
		/// Maps RTF font numbers to family names; filled from \fonttbl when parsing and by
		/// FillTables when writing.
		/// </summary>
		private Dictionary<int, string> _fontTable = new Dictionary<int, string>();
		/// <summary>
		/// One entry per open RTF group. Each entry is a paragraph holding one run, which store the
		/// paragraph and run style that were in effect when the group opened; PopState uses them to
		/// restore formatting at the closing brace.
		/// </summary>
		private Stack<C1Paragraph> _stateStack = new Stack<C1Paragraph>();
		/// <summary>
		/// Maps byte values of \'hh escapes to characters. It starts as the Windows-1252 table and
		/// is replaced when \ansicpg names a known code page.
		/// </summary>
		private Dictionary<int, char> _codePage = CodePage.GetCodePage("1252"); // windows-1252
		/// <summary>
		/// Holds the last \sl value until a \slmult keyword says how to read it.
		/// </summary>
		private int _lineSpacingParameter;

		// hyperlinks
		private C1Hyperlink _pendingLink = null;
		/// <summary>
		/// Parser nesting level at the hyperlink's \fldrslt. When a group closes below this level,
		/// PopState moves the inlines that follow the link into it.
		/// </summary>
		private int _pendingLinkLevel;

		// tables
		private List<int> _blocksInCell = new List<int>() { 0 };
		/// <summary>
		/// Cells of the current top-level row in column order, indexed by _cellIndex. Cleared at
		/// \row once they have been added to the row.
		/// </summary>
		private List<C1TableCell> _cells = new List<C1TableCell>();
		/// <summary>
		/// Position of the cell being defined (by \cellx) or filled (by \cell). It returns to 0 at
		/// \trowd, at the first \cell after the definitions, before the next \trowd and at \row.
		/// </summary>
		private int _cellIndex;
		/// <summary>
		/// Right edge in twips of the previous \cellx, so each cell's width is the difference
		/// between two edges. Example: \cellx1500 then \cellx4500 give cells with Left 0 and 1500
		/// (twips) and widths of 100 and 200 pixels.
		/// </summary>
		private int _preColsWidth;
		/// <summary>
		/// Set once a table has been created, so later \trowd keywords add rows to that table
		/// instead of starting a new one. A \par outside any cell clears it.
		/// </summary>
		private bool _isTableStart;
		/// <summary>
		/// Set by \cellx. The first \cell after the definitions clears it and moves _cellIndex back
		/// to 0, so content fills cells from the first column.
		/// </summary>
		private bool _isCellDefStart;
		/// <summary>
		/// True from the creation of a row until its \row. A \trowd that arrives while it is set
		/// adds no further row.
		/// </summary>
		private bool _isRowStart;

		/// <summary>
		/// Cells that began a vertical merge with \clvmgf and are still open; each \trowd adds 1 to
		/// their RowSpan.
		/// </summary>
		private List<C1TableCell> _mergedRowCells = new List<C1TableCell>();

		// nested tables
		private List<C1TableCell> _nestedCells = new List<C1TableCell>();
		/// <summary>
		/// Merge list that \trowd and \row use in place of _mergedRowCells while _isNestedTable is
		/// set.
		/// </summary>
		private List<C1TableCell> _nestedMergedCells = new List<C1TableCell>();
		/// <summary>
		/// Set by \nesttableprops and cleared by \row, so it covers the stretch between a nested
		/// row's properties and the end of the enclosing top-level row.
		/// </summary>
		private bool _isNestedTable;

		/// <summary>
		/// Page size and margins gathered from \paperw, \paperh and \marg* keywords; assigned to
		/// the document once parsing ends.
		/// </summary>
		private C1PageLayout _printPageLayout;

		/// <summary>
		/// Converts string with RTF markup to C1Document object.
		/// </summary>
		/// <param name="rtf">The string with RTF markup to be converted.</param>
		/// <returns>The converted rtf as a <see cref="C1Document"/> object.</returns>
		public C1Document ConvertToDocument(string rtf)
		{
			// Each call replaces _doc and clears the color, font and state tables before it reads
			// any tokens.
			return ParseDocument(rtf);
		}

		/// <summary>
		/// Converts <see cref="C1.Phone.RichTextBox.Documents.C1Document"/> object to string with RTF markup.
		/// </summary>
		/// <param name="doc">The <see cref="C1.Phone.RichTextBox.Documents.C1Document"/> to be converted.</param>
		/// <returns>The converted rtf as a string.</returns>
		public string ConvertFromDocument(C1Document doc)
		{
			// Rebuilds the font and color tables from this document, replacing any tables left
			// over from an earlier parse.
			return GetRtf(doc);
		}

		// parse document tokens
		private C1Document ParseDocument(string rtf)
		{
			#region Default Page Layout
			// Default page of 816 by 1056 pixels, which is 8.5 by 11 inches at 96 pixels per inch,
			// with 120-pixel side padding and 96-pixel top and bottom padding (1.25 and 1 inch).
			// Page-layout keywords in the RTF override these values.
			_printPageLayout = new C1PageLayout();
			_printPageLayout.Height = 1056;
			_printPageLayout.Width = 816;
			_printPageLayout.Padding = new Thickness(20 * 6, 16 * 6, 20 * 6, 16 * 6);
			_printPageLayout.Background = new SolidColorBrush(Colors.White);
			_printPageLayout.Margin = new Thickness(4);
			#endregion

			// new document
			_doc = new C1Document();
			// Base size used until the first \fs keyword.
			_doc.FontSize = 11;

			// remove old stuff
			C1Paragraph p = new C1Paragraph();
			// Starting paragraph with one empty run, so GetLastParagraph and GetLastInline have a
			// target before the first token arrives. It is removed at the end if it is still
			// empty.
			p.Margin = new Thickness(10);
			_doc.Blocks.Add(p);
			{
				C1Run run = new C1Run();
				p.Inlines.Add(run);
			}
			_colorTable.Clear();
			_fontTable.Clear();
			_stateStack.Clear();

			// continue parsing
			_parser = new RtfParser(rtf);
			// Main dispatch loop: braces push and pop formatting state, and text, control symbols
			// and keywords go to their handlers. Handlers such as HandleFontTable, HandleField and
			// SkipGroup read further tokens themselves, so the loop resumes after whatever they
			// consumed.
			RtfToken token = _parser.GetToken();
			while (token != null && token.Type != RtfTokenType.Eof)
			{
				switch (token.Type)
				{
					case RtfTokenType.GroupStart:
						PushState();
						break;
					case RtfTokenType.GroupEnd:
						PopState();
						break;
					case RtfTokenType.Text:
						HandleText(token);
						break;
					case RtfTokenType.Control:
						HandleControl(token);
						break;
					case RtfTokenType.Keyword:
						HandleKeyword(token);
						break;
				}
				// Stops once the outermost group closes and no saved state remains, so anything
				// after the final brace is ignored.
				if (token.Type == RtfTokenType.GroupEnd && _stateStack.Count == 0)
				{
					break;
				}
				token = _parser.GetToken();
			}

			//remove unused empty paragraph
			int lastIndex = _doc.Blocks.Count - 1;
			p = _doc.Blocks[lastIndex] as C1Paragraph;
			if (p != null && p.Inlines.Count == 1)
			{
				C1Run run = p.Inlines[0] as C1Run;
				if (run != null && string.IsNullOrEmpty(run.Text))
					_doc.Blocks.RemoveAt(lastIndex);
			}

			//fix merged cells when there is colspan exist.
			foreach (C1Block block in _doc.Blocks.Where(e => e is C1Table))
			{
				// Column-span repair for each table. The first row with the most cells is the
				// reference, and every shorter row is compared with it position by position. A
				// cell that starts at the same Left as the reference cell but has a different
				// width gets one more column of span.
				var table = (block as C1Table);
				var rows = table.RowGroups[0].Rows;
				var colCount = rows.Max(e => e.Cells.Count);
				// First() cannot fail, because colCount is taken from these same rows.
				var tableFirstRow = rows.Where(e => e.Cells.Count == colCount).First();
				var secondRows = rows.Where(e => e.Cells.Count != colCount);
				if (secondRows.Count() > 0)
				{
					foreach (var tr in secondRows)
					{
						var trIndex = 0;

						for (int i = 0; i < tableFirstRow.Cells.Count; i++)
						{
							if (trIndex == tr.Cells.Count)
								break;

							var tdCell = tr.Cells[trIndex];
							var tfrCell = tableFirstRow.Cells[i];

							// Example: the reference row has cells at Left 0 and 1500, each 100
							// pixels wide; a shorter row has one cell at Left 0 that is 200 pixels
							// wide, so its ColumnSpan goes up by 1.
							if (tdCell.Left == tfrCell.Left && tdCell.Width != tfrCell.Width)
							{
								tdCell.ColumnSpan += 1;
							}

							trIndex++;
						}
					}
				}

				// Column widths come from the reference row. Every cell width is then reset to
				// Auto so the columns alone decide the layout.
				foreach (C1TableCell c in tableFirstRow.Cells)
				{
					table.Columns.Add(new C1TableColumn() { Width = c.Width });
				}

				foreach (C1TableRow tr in rows)
				{
					foreach (C1TableCell c in tr.Cells)
					{
						c.Width = C1Length.Auto;
					}
				}
			}

			_doc.PrintPageLayout = _printPageLayout;
			return _doc;
		}

		// handle {...} group
		private void HandleText(RtfToken token)
		{
			// add text
			AddText(token.Value);
		}

		// handle control \* \~ \_ \- () chars
		private void HandleControl(RtfToken token)
		{
			// A \'hh escape with a value below 128 becomes that character directly. Higher values
			// are looked up in the active code page, and the raw value is used if the table has no
			// entry for it; for example, \'e9 looks up 233.
			switch (token.Value)
			{
				case "'": // hex value
					char ch;
					if (token.Parameter < 128 || _codePage == null || !_codePage.TryGetValue(token.Parameter, out ch))
					{
						ch = (char)token.Parameter;
					}
					AddText(ch.ToString());
					break;
				default:
					// Any other control symbol adds no text and is only echoed to the console.
					System.Console.WriteLine(token.Value);
					break;
			}
		}

		// handle keyword
		private void HandleKeyword(RtfToken token)
		{
			switch (token.Value)
			{
				#region Document

				// A code page that CodePage does not know leaves the previous mapping in place.
				case "ansicpg":
					// code page specified: needed to decode text above 0x80
					var codePage = CodePage.GetCodePage(token.Parameter.ToString());
					if (codePage != null)
					{
						_codePage = codePage;
					}
					break;

				// HandleColorTable reads up to and including the table's closing brace.
				case "colortbl":
					// read color table
					HandleColorTable(token);
					break;

				case "fonttbl":
					// read font table
					HandleFontTable(token);

					// set base font (seems to work best...?)
					if (_fontTable.ContainsKey(0))
					{
						// Font 0 becomes the document's default family, so text that has no \f
						// keyword still gets a font.
						_doc.FontFamily = new FontFamily(_fontTable[0]);
					}
					break;

				case "field":
					HandleField(token);
					break;

				case "pict":
					HandlePicture(token);
					break;

				case "par":
					// A nonzero count at the innermost nesting level means the paragraph lies
					// inside a cell, so it becomes one more block for \cell to move into that
					// cell. A zero count means the paragraph lies outside any table, so the next
					// \trowd starts a new table.
					if (_blocksInCell[_blocksInCell.Count - 1] != 0)
					{
						_blocksInCell[_blocksInCell.Count - 1]++;
					}
					else
					{
						_isTableStart = false;
					}

					// Paragraphs inside a table start without inheriting the previous paragraph's
					// or run's style.
					if (_isTableStart)
					{
						GetNewParagraph(false);
					}
					else
					{
						GetNewParagraph();
					}
					break;

				// The parameter indexes the color table; GetColor falls back to entry 0 when it is
				// out of range.
				case "cbpat":
					GetLastParagraph().Background = new SolidColorBrush(GetColor(token.Parameter));
					break;

				#endregion

				#region Paragraph

				case "ql":
					GetLastParagraph().TextAlignment = C1TextAlignment.Left;
					break;
				case "qc":
					GetLastParagraph().TextAlignment = C1TextAlignment.Center;
					break;
				case "qr":
					GetLastParagraph().TextAlignment = C1TextAlignment.Right;
					break;
				case "qj":
					GetLastParagraph().TextAlignment = C1TextAlignment.Justify;
					break;
				// Paragraph spacing and indents arrive in twips and become pixel margins, changing
				// only one side each time. Example: \sb240 gives a top margin of 16 pixels.
				case "sb":
					{
						Thickness thicknessSb = GetLastParagraph().Margin;
						var sbTwip = token.Parameter * TWIP_TO_PIXEL;
						GetLastParagraph().Margin = new Thickness(thicknessSb.Left, sbTwip, thicknessSb.Right, thicknessSb.Bottom);
						break;
					}
				case "sa":
					{
						Thickness thicknessSa = GetLastParagraph().Margin;
						var saTwip = token.Parameter * TWIP_TO_PIXEL;
						GetLastParagraph().Margin = new Thickness(thicknessSa.Left, thicknessSa.Top, thicknessSa.Right, saTwip);
						break;
					}
				case "li":
					{
						Thickness thicknessLi = GetLastParagraph().Margin;
						var liTwip = token.Parameter * TWIP_TO_PIXEL;
						GetLastParagraph().Margin = new Thickness(liTwip, thicknessLi.Top, thicknessLi.Right, thicknessLi.Bottom);
						break;
					}
				case "ri":
					{
						Thickness thicknessRi = GetLastParagraph().Margin;
						var riTwip = token.Parameter * TWIP_TO_PIXEL;
						GetLastParagraph().Margin = new Thickness(thicknessRi.Left, thicknessRi.Top, riTwip, thicknessRi.Bottom);
						break;
					}
				// Stored rather than applied, because \slmult decides whether the value is a
				// multiple of single spacing or an exact distance.
				case "sl":
					_lineSpacingParameter = token.Parameter;
					break;

				// A zero or missing \sl leaves the line height unchanged.
				case "slmult":
					if (_lineSpacingParameter != 0)
					{
						var p = GetLastParagraph();
						if (token.Parameter == 1)
						{
							// Multiple spacing: 240 means single spacing, so \sl360\slmult1 gives
							// LineHeight 1.5.
							p.LineHeight = Math.Abs(_lineSpacingParameter / 240.0f);
						}
						else
						{
							// Exact spacing: twips divided by 20 give points, and points times
							// 96/72 give pixels; dividing by the current run's font size turns
							// this into a multiplier. Example: \sl360 with a 16-pixel font gives
							// 18 pt, which is 24 pixels, and 24 / 16 = 1.5.
							var lht = ((Math.Abs(_lineSpacingParameter) / 20f) / 72f) * 96f;
							p.LineHeight = lht / GetLastInline().FontSize;
						}
					}
					break;

				#endregion

				#region Character

				// Each character keyword goes through GetNewRun, which reuses a trailing empty run
				// or adds a new run with the previous run's style, then changes one property.
				case "f":
					GetNewRun().FontFamily = new FontFamily(GetFont(token.Parameter));
					break;
				case "fs":
					// \fs is in half-points: \fs24 is 12 pt, which is 16 pixels.
					GetNewRun().FontSize = (token.Parameter / 2.0f / 72.0f) * 96;
					break;
				case "cf":
					GetNewRun().Foreground = new SolidColorBrush(GetColor(token.Parameter));
					break;
				case "highlight":
					C1Run highlightRun = GetNewRun();
					// \highlight0 removes the run background instead of looking up color 0.
					highlightRun.Background = token.Parameter > 0 ? new SolidColorBrush(GetColor(token.Parameter)) : (SolidColorBrush)null;
					break;
				case "b":
					// \b and \b1 turn bold on and \b0 turns it off; \i follows the same rule
					// below.
					GetNewRun().FontWeight = (token.HasParameter && token.Parameter == 0) ? FontWeights.Normal : FontWeights.Bold;
					break;
				case "i":
					GetNewRun().FontStyle = (token.HasParameter && token.Parameter == 0) ? FontStyles.Normal : FontStyles.Italic;
					break;
				// Every underline variant becomes a plain single underline.
				case "ul":
				case "uld":
				case "uldash":
				case "uldashd":
				case "uldashdd":
				case "uldb":
					GetNewRun().TextDecorations = (token.HasParameter && token.Parameter == 0) ? null : C1TextDecorations.Underline;
					break;
				case "ulnone":
					GetNewRun().TextDecorations = null;
					break;

				// Resets paragraph formatting and gives the paragraph the same 10-pixel bottom
				// margin that GetNewParagraph uses.
				case "pard":
					GetLastParagraph().Style.Clear();
					GetLastParagraph().Margin = new Thickness(0, 0, 0, 10);
					break;
				// Clears the style of the last inline only; paragraph properties are not touched.
				case "plain":
					GetLastInline().Style.Clear();
					break;
				#endregion

				#region Text

				// The cast through short makes negative parameters wrap to 16-bit code units: -4
				// becomes U+FFFC.
				case "u": // unicode text?
					AddText(new string((char)(short)token.Parameter, 1));
					break;
				case "tab":
					AddText("\t");
					break;
				// Line and page breaks both become a newline inside the current run.
				case "line":
				case "page":
					AddText("\n");
					break;
				case "emdash":
					AddText("\u2014");
					break;
				case "endash":
				case "_":
					AddText("-");
					break;
				case "emspace":
				case "enspace":
				case "~":
					AddText(" ");
					break;
				case "bullet":
					AddText("\u25CF");
					break;

				/* regular smart quotes */
				case "lquote":
					AddText("\u2018");
					break;
				case "rquote":
					AddText("\u2019");
					break;
				case "ldblquote":
					AddText("\u201C");
					break;
				case "rdblquote":
					AddText("\u201D");
					break;
				// Date and time keywords insert the value at parse time as plain text.
				case "chdate":
				case "chdpa":
					DateTime date = DateTime.Today;
					AddText(date.ToShortDateString());
					break;
				case "chdpl":
					DateTime date2 = DateTime.Today;
					AddText(date2.ToLongDateString());
					break;
				case "chtime":
					DateTime date3 = DateTime.Now;
					AddText(date3.ToShortTimeString());
					break;
				#endregion

				#region special

				// \* groups are skipped unless the next token is shppict; in that case the \pict
				// group inside is parsed normally.
				case "*":
					var nextToken = _parser.PeekToken();
					if (nextToken == null || nextToken.Value != "shppict")
					{
						// ignore this group
						SkipGroup();
					}
					break;
				// These groups have no counterpart in the document model, so their content is
				// discarded.
				case "nonshppict":
				case "stylesheet":
				case "info":
				case "header":
				case "footer":
				case "headerl":
				case "headerr":
				case "headerf":
				case "footerl":
				case "footerr":
				case "footerf":
					// ignore this group
					SkipGroup();
					break;

				#endregion

				#region Page layout

				// Paper size in twips becomes pixels: \paperw12240 gives 816.
				case "paperw":
					_printPageLayout.Width = (int)(token.Parameter * TWIP_TO_PIXEL);
					break;
				case "paperh":
					_printPageLayout.Height = (int)(token.Parameter * TWIP_TO_PIXEL);
					break;
				// Page margins are stored as the print layout's padding, with one side changed per
				// keyword.
				case "margl":
					Thickness thicknessMargL = _printPageLayout.Padding;
					var marglTwip = (int)(token.Parameter * TWIP_TO_PIXEL);
					_printPageLayout.Padding = new Thickness(marglTwip, thicknessMargL.Top, thicknessMargL.Right, thicknessMargL.Bottom);
					break;
				case "margt":
					Thickness thicknessMargT = _printPageLayout.Padding;
					var margtTwip = (int)(token.Parameter * TWIP_TO_PIXEL);
					_printPageLayout.Padding = new Thickness(thicknessMargT.Left, margtTwip, thicknessMargT.Right, thicknessMargT.Bottom);
					break;
				case "margr":
					Thickness thicknessMargR = _printPageLayout.Padding;
					var margrTwip = (int)(token.Parameter * TWIP_TO_PIXEL);
					_printPageLayout.Padding = new Thickness(thicknessMargR.Left, thicknessMargR.Top, margrTwip, thicknessMargR.Bottom);
					break;
				case "margb":
					Thickness thicknessMargB = _printPageLayout.Padding;
					var margbTwip = (int)(token.Parameter * TWIP_TO_PIXEL);
					_printPageLayout.Padding = new Thickness(thicknessMargB.Left, thicknessMargB.Top, thicknessMargB.Right, margbTwip);
					break;
				#endregion

				#region Table

				case "trowd":
					// Row start. The index always returns to 0, but a nested \trowd that arrives
					// while a row is still open adds no row of its own.
					_cellIndex = 0;

					//for nested table, rows are allowed to start before the end of the last row.
					if (_isRowStart)
						break;

					// Only a top-level row restarts the running cell edge; inside a nested table,
					// edges continue from the outer row.
					if (!_isNestedTable)
					{
						_preColsWidth = 0;
					}

					// The first row creates the table, and later rows are appended to the last
					// table.
					if (!_isTableStart)
					{
						GetNewTable();
					}
					else
					{
						GetNewRow();
					}

					var mergeCells = _isNestedTable ? _nestedMergedCells : _mergedRowCells;

					// extend the open vertical merges into this row
					if (mergeCells.Count > 0)
					{
						foreach (var c in mergeCells)
						{
							// A cell whose IsEndMerged is unset counts as closed, so only explicit
							// open merges gain a row.
							if (!(c.IsEndMerged ?? true))
							{
								c.RowSpan += 1;
							}
						}
					}

					break;

				case "trql":
					GetLastRow().TextAlignment = C1TextAlignment.Left;
					break;
				case "trqc":
					GetLastRow().TextAlignment = C1TextAlignment.Center;
					break;
				case "trqr":
					GetLastRow().TextAlignment = C1TextAlignment.Right;
					break;
				case "trqj":
					GetLastRow().TextAlignment = C1TextAlignment.Justify;
					break;

				// Row height arrives in twips and becomes pixels.
				case "trrh":
					GetLastRow().Height = new C1Length(token.Parameter * TWIP_TO_PIXEL);
					break;

				// HandleCellBorder also consumes the \brdr* keywords that follow.
				case "clbrdrt":
				case "clbrdrr":
				case "clbrdrb":
				case "clbrdrl":
					HandleCellBorder(token);
					break;

				case "clvertalc":
					GetCurrentCell().VerticalAlignment = C1VerticalAlignment.Middle;
					break;
				case "clvertalb":
					GetCurrentCell().VerticalAlignment = C1VerticalAlignment.Bottom;
					break;
				case "clvertalt":
					GetCurrentCell().VerticalAlignment = C1VerticalAlignment.Top;
					break;

				// \cellx gives the right edge of the current cell. The width is set only while the
				// cell's width is still Auto, and then a fresh cell is added and the index moves
				// on. Example: with _preColsWidth 0, \cellx2880 gives Left 0, Width 192 pixels and
				// a new _preColsWidth of 2880.
				case "cellx":
					_isCellDefStart = true;

					if (GetCurrentCell().Width.IsAuto)
					{
						GetCurrentCell().Left = _preColsWidth;
						GetCurrentCell().Width = new C1Length((int)((token.Parameter - _preColsWidth) * TWIP_TO_PIXEL));
						_preColsWidth = token.Parameter;
					}
					GetNewCell();

					_cellIndex++;
					break;

				// Marks a top-level paragraph as cell content so that \par counts it as a block.
				case "intbl":
					if (_isNestedTable) break;
					_blocksInCell[0] = 1;
					break;
				// \itapN gives the nesting depth N. The counter list grows by one level when N
				// exceeds its length; otherwise the count at level N goes up by one.
				case "itap":
					if (token.Parameter <= 0) break;
					if (_blocksInCell.Count < token.Parameter)
					{
						_blocksInCell.Add(1);
					}
					else
					{
						_blocksInCell[token.Parameter - 1]++;
					}

					break;

				// First cell of a vertical merge: marked as open, tagged with its column and
				// registered so later rows can extend it. The Contains check stops a cell from
				// being registered twice.
				case "clvmgf":
					if (_mergedRowCells.Contains(GetCurrentCell())) break;

					GetCurrentCell().IsEndMerged = false;
					GetCurrentCell().BeginIndexOfColSpan = _cellIndex;
					_mergedRowCells.Add(GetCurrentCell());
					break;
				// Continuation cell: marked as ended so \row leaves it out of the row, and any
				// start cell registered for the same column is taken off the open list.
				case "clvmrg":
					if (_mergedRowCells.Contains(GetCurrentCell())) break;

					GetCurrentCell().IsEndMerged = true;
					var cell = _mergedRowCells.Where(e => e.BeginIndexOfColSpan == _cellIndex && e.BeginIndexOfColSpan != null).FirstOrDefault();
					if (cell != null)
						_mergedRowCells.Remove(cell);

					break;
				// End of a cell's content. After the blocks move, a new unstyled paragraph takes
				// the next content and the block count returns to 1.
				case "cell":
				case "nestcell":
					if (_isCellDefStart)
					{
						_isCellDefStart = false;
						_cellIndex = 0;
					}

					// \nestcell always adds a new nested cell, while \cell adds a top-level cell
					// only when the index has run past the existing ones.
					if (token.Value == "nestcell")
					{
						GetNewCell(true);
					}
					else if (_cells.Count < _cellIndex + 1)
					{
						GetNewCell();
					}

					if (_blocksInCell[_blocksInCell.Count - 1] == 0)
						_blocksInCell[_blocksInCell.Count - 1] = 1;
					// Moves the last N blocks out of the document into the current cell. Each
					// block is inserted at the front, so moving them from last to first keeps
					// their order: with paragraphs A then B, B moves first and A is then inserted
					// before it.
					for (int i = 0; i < _blocksInCell[_blocksInCell.Count - 1]; i++)
					{
						C1Block blockForCell = null;
						if (_isNestedTable)
						{
							blockForCell = GetLastBlock();
						}
						else
						{
							blockForCell = GetLastParagraph();
						}

						_doc.Children.Remove(blockForCell);

						GetCurrentCell().Children.Insert(0, blockForCell);
					}
					GetNewParagraph(false);

					_blocksInCell[_blocksInCell.Count - 1] = 1;

					// A following \trowd starts a new row definition, so numbering restarts at 0;
					// otherwise the next \cell fills the next cell.
					if (_parser.PeekToken().Value == "trowd")
					{
						_cellIndex = 0;
					}
					else
					{
						_cellIndex++;
					}
					break;

				// \row closes any nested table. A top-level row also resets the running edge and
				// the in-cell counter.
				case "row":
				case "nestrow":
					if (token.Value == "row")
						_isNestedTable = false;

					if (!_isNestedTable)
					{
						_preColsWidth = 0;
						_blocksInCell[0] = 0;
					}

					_isRowStart = false;

					var cells = _isNestedTable ? _nestedCells : _cells;

					// Adds the cells filled so far to the last row, except merge continuations.
					// When a plain cell (IsEndMerged unset) sits in a column that has a registered
					// merge start, that merge is closed: its RowSpan drops by 1 and it leaves the
					// open list.
					for (int i = 0; i < _cellIndex && i < cells.Count; i++)
					{
						if (!(cells[i].IsEndMerged ?? false))
						{
							GetLastRow().Children.Add(cells[i]);

							var c = _mergedRowCells.Where(e => e.BeginIndexOfColSpan == i).FirstOrDefault();
							if (c != null)
							{
								if (cells[i].IsEndMerged == null)
								{
									c.RowSpan -= 1;

									if(_isNestedTable)
										_nestedMergedCells.Remove(c);
									else
										_mergedRowCells.Remove(c);
								}
							}
						}
					}
					_cellIndex = 0;

					cells.Clear();
					break;

				// Marks the start of nested-table properties.
				case "nesttableprops":
					//Giving the next block an Index means to insert into the block directly instead of added into the cell.
					if (_blocksInCell.Count > 1)
					{
						_blocksInCell[_blocksInCell.Count - 2]++;
					}
					_isNestedTable = true;
					break;

				// Consumes the rest of the group but leaves its closing brace for the main loop,
				// which pops the matching state.
				case "nonesttables":
					while (_parser.PeekToken().Type != RtfTokenType.GroupEnd)
						_parser.GetToken();
					break;

				#endregion // Table
			}
		}

		// handle colors
		private void HandleColorTable(RtfToken token)
		{
			// Each ';' text token stores the current RGB and resets it to 0, so an entry without
			// components, such as the usual leading ';', becomes opaque black. Example:
			// \red255\green0\blue0; adds pure red. Components are cast to byte.
			byte r = 0, g = 0, b = 0;
			bool end = false;
			while (!end)
			{
				token = _parser.GetToken();
				switch (token.Type)
				{
					case RtfTokenType.Eof:
					case RtfTokenType.GroupEnd:
						end = true;
						// This closing brace ends the \colortbl group and never reaches the main
						// loop, so the state pushed for that group is popped here.
						PopState();
						break;
					case RtfTokenType.Text:
						_colorTable.Add(Color.FromArgb(255, r, g, b));
						r = g = b = 0;
						break;
					case RtfTokenType.Keyword:
						switch (token.Value)
						{
							case "red":
								r = (byte)token.Parameter;
								break;
							case "green":
								g = (byte)token.Parameter;
								break;
							case "blue":
								b = (byte)token.Parameter;
								break;
						}
						break;
				}
			}
		}

		// handle font table
		private void HandleFontTable(RtfToken token)
		{
			// Reads the font table. Each entry is a subgroup one level below the \fonttbl group,
			// so text at that level is a font name. Example: {\f0\fnil Name;} maps 0 to "Name".
			// Deeper groups are skipped, and the loop ends when the level drops below the table's
			// own level.
			int level = _parser.Level;
			int fontIndex = 0;
			bool done = false;
			while (!done)
			{
				token = _parser.GetToken();
				switch (token.Type)
				{
					case RtfTokenType.Keyword:
						if (token.Value == "f")
						{
							fontIndex = token.Parameter;
						}
						break;
					case RtfTokenType.Text:
						// Text at other levels is ignored, and an empty name leaves any earlier
						// mapping unchanged.
						if (_parser.Level == level + 1)
						{
							// get font name and remove trailing ';'
							string fontName = token.Value.TrimEnd(';');
							if (!string.IsNullOrEmpty(fontName))
							{
								// add map font number to font name
								_fontTable[fontIndex] = fontName;
							}
						}
						break;
					case RtfTokenType.GroupEnd:
						if (_parser.Level < level)
						{
							done = true;
							// The table's closing brace is consumed here, so its saved state is
							// popped here instead of in the main loop.
							PopState();
						}
						break;
					case RtfTokenType.GroupStart:
						// Groups inside an entry are skipped whole; the entry groups themselves
						// push no state, and their closing braces pop none.
						if (_parser.Level > level + 1)
							SkipGroup();
						break;
					case RtfTokenType.Eof:
						done = true;
						break;
				}
			}
		}

		// handle fields
		private void HandleField(RtfToken token)
		{
			// Reads a field up to its \fldrslt keyword. The first nonblank text after \fldinst is
			// taken as the instruction. The result group is then left to the main loop, so its
			// text is parsed as ordinary runs.
			bool inFldinst = false;
			string field = string.Empty;
			bool done = false;
			while (!done)
			{
				token = _parser.GetToken();
				switch (token.Type)
				{
					case RtfTokenType.Text:
						if (inFldinst)
						{
							string text = token.Value.Trim();
							if (text.Length > 0)
							{
								field = text;
								inFldinst = false;
							}
						}
						break;
					case RtfTokenType.Keyword:
						switch (token.Value)
						{
							case "fldinst":
								inFldinst = true;
								break;
							case "fldrslt":
								// Only HYPERLINK fields become links; the result text of any other
								// field stays as plain runs.
								if (field.StartsWith("HYPERLINK", StringComparison.OrdinalIgnoreCase))
								{
									// create hyperlink
									var link = new C1Hyperlink();
									// Skips the nine letters of HYPERLINK and strips spaces and
									// quotes, so `HYPERLINK "target"` yields target. A colon makes
									// the URI absolute; otherwise it is relative, and a URI that
									// fails to parse leaves NavigateUri unset.
									string target = field.Substring(9).Trim(' ', '"');
									link.TargetName = target;
									if (target.Length > 0)
									{
										try
										{
											link.NavigateUri = new Uri(target, target.IndexOf(':') > -1 ? UriKind.Absolute : UriKind.Relative);
										}
										catch { }
									}
									CopyStyle(link, GetLastInline());

									// save link, move runs to it when we reach outer closing brace
									_pendingLink = link;
									_pendingLinkLevel = _parser.Level;

									// and add hyperlink to document (before current field)
									var inlines = GetLastParagraph().Inlines;
									// The link goes just before the paragraph's last inline, so
									// that run and every run the field result adds after it follow
									// the link and are moved into it when the result group closes.
									inlines.Insert(inlines.Count - 1, link);
								}
								done = true;
								break;
						}
						break;
					case RtfTokenType.GroupStart:
						// Groups inside the field push and pop state as the main loop would, which
						// keeps the state stack balanced.
						PushState();
						break;
					case RtfTokenType.GroupEnd:
						PopState();
						break;
					case RtfTokenType.Eof:
						done = true;
						break;
				}
			}
		}

		// handle pictures
		private void HandlePicture(RtfToken token)
		{
			// The container uses the shared image template and takes the style of the current
			// inline. Its size comes from \picwgoal and \pichgoal in twips.
			C1InlineUIContainer wuc = new C1InlineUIContainer() { ContentTemplate = ImageAttach.ImageTemplate };
			CopyStyle(wuc, GetLastInline());

			bool done = false;
			while (!done)
			{
				token = _parser.GetToken();
				switch (token.Type)
				{
					case RtfTokenType.Keyword:
						switch (token.Value)
						{
							case "picwgoal":
								wuc.Width = new C1Length(token.Parameter * TWIP_TO_PIXEL);
								break;
							case "pichgoal":
								wuc.Height = new C1Length(token.Parameter * TWIP_TO_PIXEL);
								break;
						}
						break;
					case RtfTokenType.Text:
						// Only the first text token is read for picture data, whether or not an
						// image is found in it.
						string s = token.Value;
						bool isPng = true;
						// Searches for the PNG signature first and falls back to a JPEG header;
						// data that matches neither leaves the container empty.
						int index = s.IndexOf("89504e470d0a1a0a", StringComparison.OrdinalIgnoreCase);
						if (index < 0)
						{
							isPng = false;
							index = s.IndexOf("ffd8ffe000104a464946", StringComparison.OrdinalIgnoreCase);
						}
						if (index > -1)
						{
							// prepare image
							s = s.Substring(index);
							// Two hex characters make one byte, starting at the signature; an odd
							// trailing character is dropped by the integer division. Example:
							// "89504e47" gives 4 bytes.
							var bytes = new byte[s.Length / 2];
							for (int i = 0; i < bytes.Length; i++)
							{
								bytes[i] = GetByte(s, i << 1);
							}
							// Data that BitmapImage cannot load leaves the container without
							// content, and the container is still added to the paragraph.
							try
							{
								BitmapImage image = new BitmapImage();
								image.SetSource(new MemoryStream(bytes));

								// The raw bytes and MIME type are stored on the image so
								// RenderUIContainer can write them out again.
								ImageAttach.SetStream(image, bytes);
								ImageAttach.SetFormat(image, isPng ? "image/png" : "image/jpeg");

								wuc.Content = image;
							}
							catch
							{
								// ignore images that fail to load
							}
						}
						done = true;
						break;
					// Nested groups inside \pict are skipped, and a closing brace before any data
					// pops the picture group's state.
					case RtfTokenType.GroupStart:
						SkipGroup();
						break;
					case RtfTokenType.GroupEnd:
						PopState();
						done = true;
						break;
				}
			}

			// add image to current paragraph
			var p = GetLastParagraph();
			p.Inlines.Add(wuc);
		}

		// handle cell border
		private void HandleCellBorder(RtfToken token)
		{
			// The last letter of the keyword names the side: \clbrdrt gives "t".
			var border = token.Value.Substring(token.Value.Length - 1);
			// Consumes the \brdr* keywords that follow. Only width and color are applied; others
			// such as \brdrs are read and ignored.
			while (_parser.PeekToken().Value == null || _parser.PeekToken().Value.StartsWith("brd"))
			{
				var cell = GetCurrentCell();
				token = _parser.GetToken();

				// Width is set on the one side named by the keyword: \clbrdrl\brdrw15 gives a left
				// border 1 pixel wide.
				if (token.Value == "brdrw")
				{
					var thickness = cell.BorderThickness;
					var width = token.Parameter * TWIP_TO_PIXEL;

					switch (border)
					{
						case "t": cell.BorderThickness = new Thickness(thickness.Left, width, thickness.Right, thickness.Bottom); break;
						case "r": cell.BorderThickness = new Thickness(thickness.Left, thickness.Top, width, thickness.Bottom); break;
						case "b": cell.BorderThickness = new Thickness(thickness.Left, thickness.Top, thickness.Right, width); break;
						case "l": cell.BorderThickness = new Thickness(width, thickness.Top, thickness.Right, thickness.Bottom); break;
					}
				}
				else if (token.Value == "brdrcf")
				{
					cell.BorderBrush = new SolidColorBrush(GetColor(token.Parameter));
				}
			}
		}

		// get byte decoded from hex encoded string
		private static byte GetByte(string s, int i)
		{
			// Combines two hex characters into one byte: "4f" gives 4 * 16 + 15 = 79.
			return (byte)((GetByte(s[i]) << 4) | GetByte(s[i + 1]));
		}
		/// <summary>
		/// Letters are matched without regard to case; anything that is not a digit is treated as a
		/// letter.
		/// </summary>
		private static byte GetByte(char c)
		{
			return (byte)(char.IsDigit(c)
				? c - '0'
				: char.ToLower(c) - 'a' + 10);
		}

		// handle text tokens
		private void AddText(string text)
		{
			// add text to current run
			var run = GetLastInline() as C1Run;
			// Text joins the last run. When the last inline is not a run, such as a link or an
			// image container, a new run copies that inline's style.
			if (run != null)
			{
				run.Text += text;
			}
			else
			{
				GetNewRun().Text = text;
			}
		}

		// build document

		// add a new run to the current paragraph
		private C1Run GetNewRun(bool copyStyle = true)
		{
			// reuse last run if it is empty
			var last = GetLastInline();
			// Reusing an empty trailing run means consecutive formatting keywords change one run
			// instead of piling up empty ones.
			var run = last as C1Run;
			if (run != null && string.IsNullOrEmpty(run.Text))
			{
				return run;
			}

			// not empty, create and add new run
			var newRun = new C1Run();
			var p = GetLastParagraph();
			p.Inlines.Add(newRun);
			// PopState passes false because it copies its own saved style right afterwards.
			if (copyStyle)
			{
				CopyStyle(newRun, last);
			}

			return newRun;
		}

		// add a new paragraph to the document
		private C1Paragraph GetNewParagraph(bool copyStyle = true)
		{
			// set new run
			C1Run run = new C1Run();
			// With copyStyle false, used for table content, both the paragraph and its run start
			// without style.
			if (copyStyle)
			{
				CopyStyle(run, GetLastInline());
			}

			// create and add new paragraph
			var result = new C1Paragraph();
			// The 10-pixel bottom margin is set before CopyStyle, which clears the destination's
			// style before copying the last paragraph's style.
			if (copyStyle)
			{
				result.Margin = new Thickness(0, 0, 0, 10);
				CopyStyle(result, GetLastParagraph());
			}
			// Every paragraph created here starts with one run, which GetLastInline depends on.
			_doc.Blocks.Add(result);
			result.Inlines.Add(run);
			return result;
		}

		//Add new table
		private C1Table GetNewTable()
		{
			// Makes sure a cell exists at the current index before the row is built.
			if (_cells.Count < _cellIndex + 1)
			{
				GetNewCell();
			}

			var newRowGroup = new C1TableRow();

			var tableRowGroup = new C1TableRowGroup();

			tableRowGroup.Children.Add(newRowGroup);

			// A table holds one row group, which starts with one row; rows added later go into
			// that same group.
			var tableResult = new C1Table() { BorderCollapse = true };
			tableResult.Children.Add(tableRowGroup);
			_doc.Blocks.Add(tableResult);

			_isTableStart = true;
			_isRowStart = true;

			return tableResult;
		}

		//Add new row
		private C1TableRow GetNewRow()
		{
			var result = new C1TableRow();
			if (_cells.Count < _cellIndex + 1)
			{
				GetNewCell();
			}
			// Appends to the first child, the row group, of the last table in the document.
			GetLastTable().Children[0].Children.Add(result);
			_isRowStart = true;

			return result;
		}

		//Add new cell
		private C1TableCell GetNewCell(bool isNested = false)
		{
			// Each new cell gets 7 pixels of horizontal padding. Nested cells go to a separate
			// list so they do not take slots in the top-level row.
			var result = new C1TableCell() { Padding = new Thickness(7d, 0, 7d, 0) };
			if (isNested)
				_nestedCells.Add(result);
			else
				_cells.Add(result);

			return result;
		}

		// get the cell at the current cell index, adding cells as needed
		private C1TableCell GetCurrentCell()
		{
			// Grows the top-level list until the index is valid, so cell keywords may refer to a
			// cell before \cellx creates it.
			while (_cells.Count < _cellIndex + 1)
			{
				GetNewCell();
			}
			return _cells[_cellIndex];
		}

		// helper function

		// get last inline from last paragraph
		private C1Inline GetLastInline()
		{
			var p = GetLastParagraph();
			// Takes the last inline of the last paragraph; this relies on that paragraph holding
			// at least one inline.
			return p.Inlines[p.Inlines.Count - 1];
		}

		// get last paragraph from document
		private C1Paragraph GetLastParagraph()
		{
			// Skips tables and other blocks and returns null when no paragraph is left.
			return _doc.Blocks.LastOrDefault(e => e is C1Paragraph) as C1Paragraph;
		}

		// get the last block from document
		private C1Block GetLastBlock()
		{
			return _doc.Blocks.LastOrDefault();
		}

		// get last table from document
		private C1Table GetLastTable()
		{
			// Searches the document's direct children, so a table placed inside a cell is not
			// found here.
			return _doc.Children.LastOrDefault(e => e is C1Table) as C1Table;
		}

		//get last row from current table
		private C1TableRow GetLastRow()
		{
			var table = GetLastTable();
			// The row group is always the table's first child, as GetNewTable builds it.
			return ((C1TableRowGroup)(table.Children[0])).Rows.Last();
		}

		// get color from color table
		private Color GetColor(int index)
		{
			// An out-of-range index falls back to color 0, or to opaque black when the table is
			// empty. Example: \cf7 with three colors gives color 0.
			if (index < 0 || index >= _colorTable.Count)
			{
				return _colorTable.Count > 0 ? _colorTable[0] : Color.FromArgb(255, 0, 0, 0);
			}
			return _colorTable[index];
		}

		// get font from font table
		private string GetFont(int index)
		{
			string result;
			// An unknown font number falls back to font 0, then to an empty name.
			if (!_fontTable.TryGetValue(index, out result) && !_fontTable.TryGetValue(0, out result))
			{
				result = "";
			}

			return result;
		}

		// handle groups
		private void PushState()
		{
			// Saves the formatting in effect when a group opens. The saved paragraph and run get
			// copies of the current paragraph's and run's style and stay out of the document,
			// except when no paragraph exists yet; then the new paragraph itself is added as the
			// first block.
			C1Paragraph newParagraph = new C1Paragraph();
			newParagraph.Margin = new Thickness(0, 0, 0, 10);
			C1Run newRun = new C1Run();
			newParagraph.Inlines.Add(newRun);
			// single {} group
			if (GetLastParagraph() == null)
			{
				_doc.Blocks.Add(newParagraph);
			}
			else
			{
				// nested {} group
				CopyStyle(newParagraph, GetLastParagraph());
				CopyStyle(newRun, GetLastInline());
			}

			_stateStack.Push(newParagraph);
		}
		/// <summary>
		/// Restores the formatting saved by PushState when a group closes; with an empty stack it
		/// does nothing.
		/// </summary>
		private void PopState()
		{
			if (_stateStack.Count > 0)
			{
				// get current group
				C1Paragraph oldParagraph = _stateStack.Pop();
				// The saved run is always the first inline of its saved paragraph.
				C1Run oldRun = (C1Run)oldParagraph.Inlines[0];

				// get new run
				C1Run newRun = GetNewRun(false);
				// The run that follows the group gets the style saved when the group opened, which
				// undoes any formatting changed inside the group.
				CopyStyle(newRun, oldRun);

				// get new paragraph
				C1Paragraph p = (C1Paragraph)oldRun.Parent;
				// Copies the saved paragraph style only when the saved run has been moved to
				// another paragraph.
				if (p != oldParagraph)
					CopyStyle(p, oldParagraph);

				// move runs into hyperlink
				if (_pendingLink != null && _parser.Level < _pendingLinkLevel)
				{
					// When the field's result group closes, every inline after the link in its
					// paragraph moves into the link. Empty runs are dropped instead of moved, and
					// the pending link is then cleared.
					p = (C1Paragraph)_pendingLink.Parent;
					var inlines = p.Inlines;
					int i = inlines.IndexOf(_pendingLink) + 1;
					while (i < inlines.Count)
					{
						var inline = inlines[i];
						inlines.RemoveAt(i);
						var run = inline as C1Run;
						if (run == null || run.Text.Length > 0)
						{
							_pendingLink.Inlines.Add(inline);
						}
					}
					_pendingLink = null;
				}
			}
		}

		//  copy style from one object to another
		private void CopyStyle(C1TextElement dest, C1TextElement source)
		{
			// The destination's style is replaced, not merged; a null source just clears it.
			dest.Style.Clear();
			if (source != null && source.Style.Keys.Count > 0)
			{
				foreach (var key in source.Style.Keys)
				{
					dest.Style[key] = source.Style[key];
				}
			}
		}

		// skip current group
		private void SkipGroup()
		{
			// Reads tokens until the group that was open at the call has closed, or until input
			// ends.
			int level = _parser.Level;
			int stateCount = _stateStack.Count;
			bool done = false;
			while (!done)
			{
				RtfToken token = _parser.GetToken();
				if (token.Type == RtfTokenType.Eof || token == null)
					done = true;

				if (token.Type == RtfTokenType.GroupEnd && _parser.Level < level)
				{
					done = true;
				}
			}
			while (_stateStack.Count < stateCount)
			{
				PopState();
			}
		}

		// generate RTF from _document
		private string GetRtf(C1Document doc)
		{
			// _doc is the source here; RenderTable reads its RichTextBox to find column widths.
			_doc = doc;

			// build font and color tables
			BuildFontAndColorTables();

			// generate rtf content
			StringBuilder sb = new StringBuilder();

			// header
			sb.AppendLine(@"{\rtf1\ansi\ansicpg1252\deff0\deflang1033\deflangfe1033");

			// 1. font table
			sb.AppendLine(@"{\fonttbl");
			// Writes one entry per font, such as {\f0 Name;}, using the numbers GetFontKey returns
			// later.
			foreach (int key in _fontTable.Keys)
			{
				// \f0 Arial;
				sb.AppendFormat("{{\\f{0} {1};}}\r\n", key, _fontTable[key]);
			}
			sb.AppendLine(@"}");

			// 2. color table
			sb.AppendLine(@"{\colortbl");
			// Unlike many RTF writers this adds no empty leading entry, so index 0 is the first
			// collected color, matching GetColorKey.
			for (int i = 0; i < _colorTable.Count; i++)
			{
				Color clr = _colorTable[i];
				sb.AppendFormat("\\red{0}\\green{1}\\blue{2};\r\n", clr.R, clr.G, clr.B);
			}
			sb.AppendLine(@"}");

			// 3. document content
			_currentStyle = new C1Paragraph();
			// A fresh _currentStyle means the first element writes whatever differs from a new
			// paragraph's defaults.
			RenderContent(doc, sb);
			sb.AppendLine(@"}");
			return sb.ToString();
		}

		// build font and color tables 
		void BuildFontAndColorTables()
		{
			// clear tables
			_colorTable.Clear();
			// Both tables are rebuilt from this document alone, so numbering restarts at 0 on
			// every call.
			_fontTable.Clear();

			// include child attributes
			FillTables(_doc);
		}
		/// <summary>
		/// Recursive walk over the whole tree that collects fonts and colors in the order first
		/// seen.
		/// </summary>
		void FillTables(C1TextElement e)
		{
			// update font table
			var ff = e.FontFamily;
			// Fonts are compared by Source string; the first family seen gets number 0.
			if (ff != null && !_fontTable.ContainsValue(ff.Source))
			{
				_fontTable.Add(_fontTable.Count, ff.Source);
			}

			// update color table
			var b = e.Background as SolidColorBrush;
			// Background, foreground and border colors all share one table, and each distinct
			// color is added once.
			if (b != null && !_colorTable.Contains(b.Color))
			{
				_colorTable.Add(b.Color);
			}

			var f = e.Foreground as SolidColorBrush;
			if (f != null && !_colorTable.Contains(f.Color))
			{
				_colorTable.Add(f.Color);
			}

			var s = e.BorderBrush as SolidColorBrush;
			if (s != null && !_colorTable.Contains(s.Color))
			{
				_colorTable.Add(s.Color);
			}

			// update children
			foreach (C1TextElement child in e)
			{
				FillTables(child);
			}
		}

		// render document content recursively
		private void RenderContent(C1TextElement e, StringBuilder sb, bool isTableRow = false)
		{
			// The type checks run from most to least specific: list items and tables are blocks
			// too, so they must be handled before the generic block case.
			var doc = e as C1Document;
			if (doc != null)
			{
				foreach (C1TextElement child in e)
				{
					RenderContent(child, sb);
				}
				return;
			}

			var listItem = e as C1ListItem;
			if (listItem != null)
			{
				RenderListItem(listItem, sb);
				return;
			}

			var table = e as C1Table;
			if (table != null)
			{
				RenderTable(table, sb);
				return;
			}

			var blk = e as C1Block;
			if (blk != null)
			{
				// Outside a table, each block is its own {\pard ... \par} group, and clearing
				// _currentStyle makes its formatting be written again in full. Inside a cell,
				// RenderCell writes the paragraph markers instead.
				if (!isTableRow)
				{
					_currentStyle.Style.Clear();
					sb.AppendLine(@"{\pard");
					RenderFormat(e, sb);
				}
				foreach (C1TextElement child in e)
				{
					RenderContent(child, sb);
				}
				if (!isTableRow)
				{
					sb.AppendLine(@"\par}");
				}
				return;
			}

			var hlk = e as C1Hyperlink;
			if (hlk != null)
			{
				RenderHyperlink(hlk, sb);
				return;
			}

			var span = e as C1Span;
			if (span != null)
			{
				RenderFormat(e, sb);
				foreach (C1TextElement child in e)
				{
					RenderContent(child, sb);
				}
				return;
			}

			var run = e as C1Run;
			if (run != null)
			{
				RenderFormat(e, sb);
				RenderText(run.Text, sb);

				// background run 
				var runBg = run.Background as SolidColorBrush;
				// SetBackground does not record a run's background in _currentStyle, so this test
				// repeats the exact comparison it made.
				var curBg = _currentStyle.Background as SolidColorBrush;
				if (runBg != null && runBg.Color != (curBg != null ? curBg.Color : Colors.Transparent))
				{
					// Closes the '{' that SetBackground opened before \highlight. It is written
					// only when SetBackground opened it.
					sb.Append("}");
				}
				return;
			}

			var ui = e as C1InlineUIContainer;
			if (ui != null)
			{
				RenderUIContainer(ui, sb);
				return;
			}
		}

		// render hyperlinks
		private void RenderHyperlink(C1Hyperlink link, StringBuilder sb)
		{
			// Writes {\field{\*\fldinst{HYPERLINK "uri"}}{\fldrslt{...}}}. The doubled braces in
			// the format string are literal braces, and a null NavigateUri leaves the quotes
			// empty.
			RenderFormat(link, sb);
			sb.Append(@"{\field");
			sb.AppendFormat(@"{{\*\fldinst{{HYPERLINK ""{0}""}}}}", link.NavigateUri);
			sb.Append(@"{\fldrslt{");
			foreach (C1TextElement child in link)
			{
				RenderContent(child, sb);
			}
			sb.Append(@"}}}");
		}

		// render pictures
		private void RenderUIContainer(C1InlineUIContainer container, StringBuilder sb)
		{
			// get image source
			BitmapImage bmp = container.Content as BitmapImage;
			// The bitmap is taken either directly from the content or from an Image control's
			// source.
			if (bmp == null)
			{
				Image img = container.Content as Image;
				if (img != null)
				{
					bmp = img.Source as BitmapImage;
				}
			}

			// image attach as picture
			if (bmp != null && ImageAttach.GetStream(bmp) != null)
			{
				sb.Append(@"{\pict");
				var format = ImageAttach.GetFormat(bmp);
				switch (format)
				{
					case "image/png":
						sb.Append(@"\pngblip");
						break;
					case "image/jpeg":
						sb.Append(@"\jpegblip");
						break;
				}
				// \picw and \pich are the bitmap's pixel size, while the goal sizes are the
				// display size in twips: 100 pixels gives \picwgoal1500.
				sb.Append(@"\picw");
				sb.Append(bmp.PixelWidth);
				if (container.Width.IsAbsolute)
				{
					sb.Append(@"\picwgoal");
					sb.Append((int)(container.Width.Value * PIXEL_TO_TWIP));
				}
				sb.Append(@"\pich");
				sb.Append(bmp.PixelHeight);
				if (container.Height.IsAbsolute)
				{
					sb.Append(@"\pichgoal");
					sb.Append((int)(container.Height.Value * PIXEL_TO_TWIP));
				}
				sb.Append(" ");

				// write byte array
				byte[] pixels = ImageAttach.GetStream(bmp);
				// Each byte is written as two lowercase hex digits, the form HandlePicture reads
				// back.
				foreach (var b in pixels)
				{
					sb.Append(string.Format("{0:x2}", b));
				}

				sb.Append("}");
				return;
			}

			// other images: build metafile
			sb.Append(@"{\pict\wmetafile8");
			if (container.Width.IsAbsolute)
			{
				sb.AppendFormat(@"\picwgoal{0}", (int)(container.Width.Value * PIXEL_TO_TWIP));
			}
			if (container.Height.IsAbsolute)
			{
				sb.AppendFormat(@"\pichgoal{0}", (int)(container.Height.Value * PIXEL_TO_TWIP));
			}
			sb.AppendLine(@"}");
		}

		// render ListItem
		private void RenderListItem(C1ListItem item, StringBuilder sb)
		{
			// Items outside a C1List write nothing. Bullet styles write a bullet and tab; numbered
			// styles write the item's position plus one, so Roman and letter styles also come out
			// as decimal numbers.
			var list = item.Parent as C1List;
			if (list != null)
			{
				RenderFormat(item, sb);
				switch (list.MarkerStyle)
				{
					case TextMarkerStyle.Disc:
					case TextMarkerStyle.Circle:
					case TextMarkerStyle.Square:
					case TextMarkerStyle.Box:
						sb.Append(@"\bullet\tab ");
						break;
					case TextMarkerStyle.LowerRoman:
					case TextMarkerStyle.UpperRoman:
					case TextMarkerStyle.LowerLatin:
					case TextMarkerStyle.UpperLatin:
					case TextMarkerStyle.Decimal:
						int i = list.ListItems.IndexOf(item);
						sb.AppendFormat(@"{0}.\tab ", i + 1);
						break;
				}
				foreach (C1TextElement child in item)
				{
					RenderContent(child, sb);
				}
				sb.AppendLine(@"\par");
			}
		}

		// render Table
		private void RenderTable(C1Table table, StringBuilder sb)
		{
			// Column widths come from the live table view when the document is attached to a
			// RichTextBox. Otherwise the code looks for a table in the box's document with the
			// same style, id and name, and without any view each column counts as 100 pixels.
			var helper = new C1TableHelper(table, false);
			List<C1TableView.Column> columns = null;
			if (_doc.RichTextBox != null && _doc.RichTextBox.ViewManager != null)
			{
				C1TableView tview = null;
				var bview = _doc.RichTextBox.ViewManager.GetView(table);
				if (bview != null && bview.Content != null)
				{
					tview = bview.Content as C1TableView;
				}
				if (tview == null)
				{
					var tBlock = _doc.RichTextBox.Document.Blocks.Where(e => e is C1Table && e.Style == table.Style && e.Id == table.Id && e.Name == table.Name).FirstOrDefault();
					bview = _doc.RichTextBox.ViewManager.GetView(tBlock);
					if (bview != null && bview.Content != null)
					{
						tview = bview.Content as C1TableView;
					}
				}
				if (tview != null)
				{
					columns = tview.Columns.ToList();
				}
			}

			var rowGroup = ((C1TableRowGroup)table.Children[0]);

			int left = 0;
			for (int row = 0; row < rowGroup.Rows.Count; row++)
			{
				left = 0;
				var trow = rowGroup.Rows[row];
				// Each row opens a group that \row} closes after its cells. \trgaph is written
				// without a value.
				sb.Append(@"{\trowd");
				sb.Append(@"\irow");
				sb.Append(row);
				sb.Append(@"\irowband");
				sb.Append(row);
				sb.Append(@"\trgaph");

				SetTextAlignment(rowGroup, sb, true);

				if (trow.Height.IsAbsolute)
				{
					sb.Append(@"\trrh" + (int)(trow.Height.Value * PIXEL_TO_TWIP));
				}

				sb.AppendLine();

				// First pass: cell definitions, with borders, merge flags and vertical alignment,
				// each ending with \cellx at the running right edge.
				for (int col = 0; col < helper.ColumnCount; col++)
				{
					var cell = helper[row, col];

					if (cell != null)
					{
						// The first time a merged cell is met, its row and column are recorded on
						// the cell itself. At other columns of the same row it is skipped, so a
						// span produces one \cellx.
						if (cell.IsMerged)
						{
							if (!cell.BeginIndexOfRowSpan.HasValue)
							{
								cell.BeginIndexOfRowSpan = row;
								cell.BeginIndexOfColSpan = col;
							}
							if (cell.BeginIndexOfColSpan != col)
							{
								continue;
							}
						}

						// The right edge adds the width of every spanned column. Example: a cell
						// spanning two 100-pixel columns gives left 200 and \cellx3000.
						for (int colspan = 0; colspan < cell.ColumnSpan; colspan++)
						{
							if (columns != null)
							{
								left += columns[col + colspan].CalcWidth;
							}
							else
							{
								left += 100;
							}
							
						}

						// RowSpan
						if (cell.IsMerged && cell.RowSpan > 1)
						{
							// The top row of a vertical merge gets \clvmgf and the rows below it
							// get \clvmrg.
							if (cell.BeginIndexOfRowSpan == row)
							{
								sb.Append(@"\clvmgf");
							}
							else
							{
								sb.Append(@"\clvmrg");
							}
						}

						// cell properties
						var cellBorderThickness = cell.BorderThickness;
						// Each side with a positive width is written in twips (1 pixel gives
						// \brdrw15) as a single line. A brush that is not solid is written as
						// color 0.
						for (int i = 0; i < 4; i++)
						{
							double w = 0;
							string b = null;
							switch (i)
							{
								case 0: w = cellBorderThickness.Top; b = "t"; break;
								case 1: w = cellBorderThickness.Right; b = "r"; break;
								case 2: w = cellBorderThickness.Bottom; b = "b"; break;
								case 3: w = cellBorderThickness.Left; b = "l"; break;
							}

							if (w > 0)
							{
								sb.Append(@"\clbrdr");
								sb.Append(b);
								sb.Append(@"\brdrw");
								sb.Append((int)(w * PIXEL_TO_TWIP));
								sb.Append(@"\brdrs");

								sb.Append(@"\brdrcf");
								var borderBrush = cell.BorderBrush as SolidColorBrush;
								if (borderBrush == null)
								{
									sb.Append("0");
								}
								else
								{
									sb.Append(GetColorKey(borderBrush.Color));
								}
							}
						}

						// VerticalAlignment
						switch (cell.VerticalAlignment)
						{
							// Any alignment other than middle or bottom is written as top.
							case C1VerticalAlignment.Middle:
								sb.Append(@"\clvertalc");
								break;
							case C1VerticalAlignment.Bottom:
								sb.Append(@"\clvertalb");
								break;
							default:
								sb.Append(@"\clvertalt");
								break;
						}

						// The running edge in pixels becomes twips here.
						sb.Append(@"\cellx" + (int)(left * PIXEL_TO_TWIP));

						sb.AppendLine();
					}
				}

				// Second pass: cell contents, in the same column order as the definitions.
				for (int col = 0; col < helper.ColumnCount; col++)
				{
					var cell = helper[row, col];

					if (cell != null)
					{
						// Positions covered by a merge but not at its origin write only an empty
						// \cell, and only at the merge's starting column, so the number of \cell
						// marks matches the number of \cellx definitions.
						if (cell.IsMerged
							&& (cell.BeginIndexOfRowSpan != row
							|| cell.BeginIndexOfColSpan != col))
						{
							if (cell.BeginIndexOfColSpan == col)
							{
								sb.Append(@"\cell");
							}

							continue;
						}

						RenderCell(cell, sb);
					}
				}

				// end of row
				sb.AppendLine(@"\row}");
				sb.AppendLine();
			}
		}

		/// <summary>
		/// Writes a cell's blocks as cell paragraphs: \pard\intbl before the first block, \par
		/// between blocks, and \cell in place of the last paragraph mark. An empty cell writes only
		/// \cell.
		/// </summary>
		private void RenderCell(C1TableCell e, StringBuilder sb)
		{
			for (int i = 0; i < e.Children.Count; i++)
			{
				if (i == 0)
				{
					sb.Append(@"\pard\intbl");
				}
				else
				{
					sb.Append(@"\par");
				}
				// Alignment is written before each block only when it differs from the last one
				// written.
				SetTextAlignment(e, sb);
				sb.AppendLine();

				RenderContent(e.Children[i], sb, true);
			}

			// end of cell
			sb.Append(@"\cell");
			sb.AppendLine();
		}

		// update RTF as needed by current element
		private void RenderFormat(C1TextElement e, StringBuilder sb)
		{
			// apply changes
			var len = sb.Length;
			// Each setter compares with _currentStyle, writes keywords only for changes and
			// records the new value. A line break follows only when something was written.
			SetFontFamily(e, sb);
			SetFontSize(e, sb);
			SetFontWeight(e, sb);
			SetFontStyle(e, sb);
			SetTextDecorations(e, sb);
			SetForeground(e, sb);
			SetBackground(e, sb);
			// Alignment, margins and line spacing apply only to blocks.
			var block = e as C1Block;
			if (block != null)
			{
				SetTextAlignment(block, sb);
				SetMargin(block, sb);
				SetLineSpacing(block, sb);
			}
			if (sb.Length != len)
			{
				sb.AppendLine();
			}
		}
		private void SetFontFamily(C1TextElement e, StringBuilder sb)
		{
			var ff = e.FontFamily;
			if (ff != null && ff != _currentStyle.FontFamily)
			{
				_currentStyle.FontFamily = ff;
				sb.AppendFormat(@"\f{0}", GetFontKey(ff));
			}
		}
		private void SetFontSize(C1TextElement e, StringBuilder sb)
		{
			var s = e.FontSize;
			if (s != _currentStyle.FontSize)
			{
				_currentStyle.FontSize = s;
				// Pixels become half-points, rounded: 16 pixels is 12 pt, which gives \fs24.
				sb.AppendFormat(@"\fs{0}", (int)(2 * ((s / 96d) * 72d) + 0.5));
			}
		}
		private void SetFontWeight(C1TextElement e, StringBuilder sb)
		{
			var fw = e.FontWeight;
			if (fw != _currentStyle.FontWeight)
			{
				_currentStyle.FontWeight = fw;
				// Only Bold, ExtraBold and ExtraBlack count as bold; any other weight, including
				// SemiBold, is written as \b0.
				var bold = fw == FontWeights.Bold || fw == FontWeights.ExtraBold || fw == FontWeights.ExtraBlack;
				sb.Append(bold ? @"\b" : @"\b0");
			}
		}
		private void SetFontStyle(C1TextElement e, StringBuilder sb)
		{
			var fs = e.FontStyle;
			if (fs != _currentStyle.FontStyle)
			{
				_currentStyle.FontStyle = fs;
				// Only Italic writes \i, so an oblique style is written as \i0.
				sb.Append(e.FontStyle == FontStyles.Italic ? @"\i" : @"\i0");
			}
		}

		private void SetTextDecorations(C1TextElement e, StringBuilder sb)
		{
			var td = e.TextDecorations;
			if (td != _currentStyle.TextDecorations)
			{
				_currentStyle.TextDecorations = td;
				// Any non-null decoration set is written as a plain underline.
				sb.Append(e.TextDecorations != null ? @"\ul" : @"\ul0");
			}
		}
		private void SetForeground(C1TextElement e, StringBuilder sb)
		{
			// Brushes that are not solid are ignored. With no current foreground the comparison
			// uses Transparent, so a transparent foreground is never written.
			var fb = e.Foreground as SolidColorBrush;
			if (fb != null)
			{
				var fc = fb.Color;
				var curFc = _currentStyle.Foreground as SolidColorBrush;
				var curColor = curFc != null ? curFc.Color : Colors.Transparent;
				if (fc != curColor)
				{
					_currentStyle.Foreground = e.Foreground;
					sb.AppendFormat(@"\cf{0}", GetColorKey(fc));
				}
			}
		}
		private void SetBackground(C1TextElement e, StringBuilder sb)
		{
			var b = e.Background as SolidColorBrush;
			if (b != null)
			{
				var c = b.Color;
				var curBrush = _currentStyle.Background as SolidColorBrush;
				var curColor = curBrush != null ? curBrush.Color : Colors.Transparent;
				if (c != curColor)
				{
					// paragraph background
					var paragraph = e as C1Paragraph;
					// A paragraph background becomes \cbpat and is recorded as current.
					if (paragraph != null)
					{
						_currentStyle.Background = e.Background;
						sb.AppendFormat(@"\cbpat{0}", GetColorKey(c));
						return;
					}

					// run background
					if (e is C1Run)
					{
						// A run background opens a group with \highlight and is not recorded, so
						// RenderContent closes that group after the run's text. Other element
						// types write no background.
						sb.Append("{");
						sb.AppendFormat(@"\highlight{0}", GetColorKey(c));
					}
				}
			}
		}

		/// <summary>
		/// Row and paragraph alignment share one recorded value, and isTableRow picks the \trq* row
		/// keywords instead of \q*.
		/// </summary>
		private void SetTextAlignment(C1Block block, StringBuilder sb, bool isTableRow = false)
		{
			var ta = block.TextAlignment;
			if (ta != _currentStyle.TextAlignment)
			{
				_currentStyle.TextAlignment = ta;
				switch (ta)
				{
					case C1TextAlignment.Left:
						sb.Append(isTableRow ? @"\trql" : @"\ql");
						break;
					case C1TextAlignment.Right:
						sb.Append(isTableRow ? @"\trqr" : @"\qr");
						break;
					case C1TextAlignment.Center:
						sb.Append(isTableRow ? @"\trqc" : @"\qc");
						break;
					case C1TextAlignment.Justify:
						sb.Append(isTableRow ? @"\trqj" : @"\qj");
						break;
				}
			}
		}
		private void SetMargin(C1Block block, StringBuilder sb)
		{
			// Compares margin plus padding side by side and writes only changed sides in twips: a
			// 10-pixel bottom gives \sa150.
			var m = GetBlockMargin(block);
			var pm = _currentStyle.Margin;
			if (m.Left != pm.Left)
			{
				sb.AppendFormat(@"\li{0}", (int)(m.Left * PIXEL_TO_TWIP));
			}
			if (m.Top != pm.Top)
			{
				sb.AppendFormat(@"\sb{0}", (int)(m.Top * PIXEL_TO_TWIP));
			}
			if (m.Right != pm.Right)
			{
				sb.AppendFormat(@"\ri{0}", (int)(m.Right * PIXEL_TO_TWIP));
			}
			if (m.Bottom != pm.Bottom)
			{
				sb.AppendFormat(@"\sa{0}", (int)(m.Bottom * PIXEL_TO_TWIP));
			}
			_currentStyle.Margin = m;
		}
		private void SetLineSpacing(C1Block block, StringBuilder sb)
		{
			var lh = block.LineHeight;
			if (lh != _currentStyle.LineHeight)
			{
				_currentStyle.LineHeight = lh;

				// The inverse of the \slmult1 parsing: a LineHeight of 1.5 gives \sl360\slmult1.
				sb.AppendFormat(@"\sl{0}\slmult1", (int)(lh * 240));
			}
		}
		private static Thickness GetBlockMargin(C1Block block)
		{
			var m = block.Margin;
			var p = block.Padding;
			// Margin and padding are added on each side; only the left side also gains the
			// parent's total left, applied recursively, so nested blocks indent further.
			var result = new Thickness(m.Left + p.Left, m.Top + p.Top, m.Right + p.Right, m.Bottom + p.Bottom);

			// add parent margin
			var parent = block.Parent as C1Block;
			if (parent != null)
			{
				result.Left += GetBlockMargin(parent).Left;
			}
			return result;
		}

		// get font key
		private int GetFontKey(FontFamily ff)
		{
			// Reverse lookup by Source; a family missing from the table maps to font 0.
			var source = ff.Source;
			foreach (var key in _fontTable.Keys)
			{
				if (_fontTable[key] == source)
				{
					return key;
				}
			}
			return 0;
		}

		// get color key
		private int GetColorKey(Color clr)
		{
			// A color missing from the table maps to index 0.
			int index = _colorTable.IndexOf(clr);
			if (index >= 0)
			{
				return index;
			}

			return 0;
		}

		// get text ready to write as RTF
		private void RenderText(string text, StringBuilder sb)
		{
			// Escapes text for RTF: braces and backslashes get a backslash, tabs and typographic
			// quotes become keywords, and each CR or LF becomes \line, so CRLF yields two breaks.
			for (int i = 0; i < text.Length; i++)
			{
				var c = text[i];
				switch (c)
				{
					case '\t':
						sb.Append(@"\tab ");
						break;
					case '\n':
					case '\r':
						sb.Append(@"\line ");
						break;
					case '\\':
					case '{':
					case '}':
						sb.AppendFormat(@"\{0}", c);
						break;
					case '•':
						sb.Append(@"\bullet ");
						break;
					case '‘':
						sb.Append(@"\lquote ");
						break;
					case '’':
						sb.Append(@"\rquote ");
						break;
					case '“':
						sb.Append(@"\ldblquote ");
						break;
					case '”':
						sb.Append(@"\rdblquote ");
						break;
					default:
						// Characters below 256 are written as they are and read through the
						// \ansicpg1252 declared in the header.
						if (c < 0x100)
						{
							sb.Append(c);
						}
						else
						{
							sb.AppendFormat(@"\u{0}{1}", (int)c, '?');
						}
						break;
				}
			}
		}
	}
}
