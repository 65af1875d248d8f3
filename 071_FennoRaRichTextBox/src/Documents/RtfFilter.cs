/*
 * Converts RTF text into a C1Document tree and back. On import, ParseDocument pulls tokens from
 * one RtfParser and dispatches them to PushState/PopState, AddText, HandleControl and
 * HandleKeyword; helper readers for the color table, font table, fields, pictures and cell borders
 * consume further tokens from the same parser. Table keywords share cell lists, per-level counters
 * and flags, and move finished paragraphs into cells. On export, GetRtf collects fonts and colors
 * into the same tables, then RenderContent walks the tree and writes only formatting that differs
 * from _currentStyle.
 */
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.IO;

namespace FennoRa.RichTextBox.Documents
{
	/// <summary>
	/// Converts a RTF text into a <see cref="C1Document"/> format and vice versa.
	/// </summary>
	/// <remarks>
	/// This class uses the following conversion rules to convert rtf content to <see cref="C1Document"/> content.
	/// <list type="table">
	///     <listheader>
	///         <term>RichTextBox content</term>
	///         <description>C1Document content</description>
	///     </listheader>
	///     <item>
	///         <term><see cref="C1Document"/>: root element of content.</term>
	///         <description><see cref="C1Document"/>: root element of content.</description>
	///     </item>
	///     <item>
	///         <term><see cref="C1Paragraph"/>: used to divide text into paragraphs.</term>
	///         <description><see cref="C1Paragraph"/>: used to divide text into paragraphs.</description>
	///     </item>
	///     <item>
	///         <term><see cref="C1Run"/>: a block of text.</term>
	///         <description><see cref="C1Run"/>: a block of text.</description>
	///     </item>
	///     <item>
	///         <term><see cref="C1Span"/>: used to group text.</term>
	///         <description><see cref="C1Span"/>: used to group text.</description>
	///     </item>
	///     <item>
	///         <term><see cref="C1Hyperlink"/>: a link.</term>
	///         <description><see cref="C1Hyperlink"/>: a link.</description>
	///     </item>
	/// </list>
	/// </remarks>
	public class RtfFilter
	{
		/// <summary>
		/// Pixels to twips: 1440 twips per inch divided by 96 pixels per inch gives 15.
		/// </summary>
		private const float PIXEL_TO_TWIP = 15f;
		/// <summary>
		/// Inverse of PIXEL_TO_TWIP (1/15), so 1440 twips * 0.0666… ≈ 96 pixels.
		/// </summary>
		private const float TWIP_TO_PIXEL = 0.06666667f;

		#region Constructor/Destructor

		/// <summary>
		/// Initializes a new instance of the RtfFilter class.
		/// </summary>
		public RtfFilter()
{
}

		#endregion constructor

		#region Parsing data

        #region Embedded lists

        /// <summary>
        /// Position in this list is the RTF color number used by \cf, \cbpat, \highlight and
        /// \brdrcf. Import fills it in table order; export fills it with the distinct solid colors
        /// that FillTables finds.
        /// </summary>
        readonly List<Color> _colorTable = new List<Color>();
        /// <summary>
        /// Maps an RTF font number to a font name. Import fills it from \fonttbl; export assigns
        /// keys 0, 1, 2… in the order FillTables discovers font families.
        /// </summary>
        readonly Dictionary<int, string> _fontTable = new Dictionary<int, string>();
        /// <summary>
        /// Holds one snapshot paragraph per open RTF group, carrying the paragraph and run style in
        /// force when the group opened. PopState restores from it, and the main loop stops when a
        /// closing brace empties it.
        /// </summary>
        readonly Stack<C1Paragraph> _stateStack = new Stack<C1Paragraph>();
        /// <summary>
        /// Maps bytes of 128 and above from \'hh escapes to characters. It starts as code page 1252
        /// and is replaced when \ansicpg appears; HandleControl tolerates a null table by casting
        /// the byte directly.
        /// </summary>
        Dictionary<int, char> _codePage = CodePage.GetCodePage("1252");
        /// <summary>
        /// One counter per table nesting level, index 0 being the outer table. A counter holds how
        /// many of the most recent paragraphs belong to the cell being filled; 0 at the current
        /// level means text is outside any table.
        /// </summary>
        List<int> _blocksInCell = new List<int> { 0 };

        // contain all cells include nested cells according to top level row
        List<C1TableCell> _cells = new List<C1TableCell>();
        // collect all cells that merged in row including nested cells ( that cells removed from _cells )
        List<C1TableCell> _mergedRowCells = new List<C1TableCell>();
        // collect cells placed inside cell
        List<C1TableCell> _nestedCells = new List<C1TableCell>();
        // collect nested cells that merged in rows
        List<C1TableCell> _nestedMergedCells = new List<C1TableCell>();
        #endregion

		#endregion

        #region Parsing fields

        /// <summary>
        /// The document being built on import, or the document being written on export.
        /// </summary>
        C1Document _doc;
		RtfParser _parser;
		/// <summary>
		/// Export only: records the formatting already written, so each Set* method emits a control
		/// word only when a value changes.
		/// </summary>
		C1Paragraph _currentStyle;
		/// <summary>
		/// Value of the last \sl keyword, kept until \slmult says how to interpret it.
		/// </summary>
		int _lineSpacingParameter;
		/// <summary>
		/// Hyperlink created at \fldrslt. While it is pending, PopState moves the inlines that
		/// follow it into the link once the parser level falls below _pendingLinkLevel.
		/// </summary>
		C1Hyperlink _pendingLink;
		int _pendingLinkLevel;
        C1PageLayout _printPageLayout;
        /// <summary>
        /// Index of the cell in the current row that cell-definition and \cell keywords apply to.
        /// </summary>
        int _cellIndex;
        /// <summary>
        /// Right edge, in twips, of the previous \cellx in the current row; the next cell starts
        /// here.
        /// </summary>
        int _preColsWidth;
        /// <summary>
        /// True once a table has been created and paragraphs still belong to it; \par and newline
        /// controls then add unstyled paragraphs.
        /// </summary>
        bool _isTableStart;
        /// <summary>
        /// Set by \cellx and cleared by the first \cell, so that cell content is assigned starting
        /// again from cell 0.
        /// </summary>
        bool _isCellDefStart;
        /// <summary>
        /// True between the creation of a row by \trowd and its end at \row, so a repeated \trowd
        /// in the same row adds nothing.
        /// </summary>
        bool _isRowStart;
        /// <summary>
        /// True between \nesttableprops and \row, selecting the nested cell and merge lists.
        /// </summary>
        bool _isNestedTable;
        int _unicodeSkipCount;
        #endregion fields

		#region Document to rtf members

		/// <summary>
        /// Converts the specified RTF string to <see cref="C1Document"/>.
		/// </summary>
		/// <param name="rtf">The rtf string to convert.</param>
		/// <returns>A <see cref="C1Document"/>.</returns>
		public C1Document ConvertToDocument(string rtf)
		{
			// Each call builds a new document, but it reuses this instance's color, font and state
			// tables.
			return ParseDocument(rtf);
		}

		/// <summary>
        /// Converts the specified <see cref="C1Document"/> to RTF string.
		/// </summary>
        /// <param name="doc"><see cref="C1Document"/> to convert.</param>
		/// <returns>A string which represents RTF.</returns>
		public string ConvertFromDocument(C1Document doc)
		{
			// Overwrites _doc and the font and color tables with values taken from the given
			// document.
			return GetRtf(doc);
		}
        #endregion

        #region Public parse method

        private C1Document ParseDocument(string rtf)
		{
            _unicodeSkipCount = 0;
            _printPageLayout = new C1PageLayout();
            // letter - 8.5 x 11(in), 612 × 792pt, 816 × 1056px
            _printPageLayout.Height = 1056;
            // Default page in pixels (8.5 x 11 in at 96 px/in). \paperw, \paperh and the \marg
            // keywords overwrite these values.
            _printPageLayout.Width = 816;
            _printPageLayout.Padding = new Thickness(120, 96, 120, 96);
            _printPageLayout.Background = new SolidColorBrush(Colors.White);
            _printPageLayout.Margin = new Thickness(4);

			// The document starts with one paragraph holding one empty run, so GetLastParagraph
			// and GetLastInline have a target before any text arrives.
			_doc = new C1Document();
			_doc.FontSize = 11f;

			C1Paragraph p = new C1Paragraph();
			p.Margin = new Thickness(10f);
			_doc.Blocks.Add(p);

			C1Run r = new C1Run();
			p.Inlines.Add(r);
			// Clears values left by any earlier conversion, including an export, since the same
			// tables serve both directions.
			_colorTable.Clear();
			_fontTable.Clear();
			_stateStack.Clear();

			_parser = new RtfParser(rtf);
			RtfToken token = _parser.GetToken();
            // Each token type is routed to its handler. Handlers such as HandleColorTable,
            // HandleField and SkipGroup read more tokens themselves, so the next token read here
            // may lie well after the current one.
            while (null != token && token.Type != RtfTokenType.Eof)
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

                // After the brace that closes the outermost group, anything left in the input is
                // ignored.
                if (token.Type == RtfTokenType.GroupEnd && _stateStack.Count == 0)
                {
                    break;
                }

                token = _parser.GetToken();
			}

            // A final \par or group end leaves a trailing paragraph that holds only an empty run;
            // it is dropped. If the last block is a table, p is null and nothing is removed.
            int lastParIndex = _doc.Blocks.Count - 1;
            p = _doc.Blocks[lastParIndex] as C1Paragraph;
            if (p != null && p.Inlines.Count == 1)
            {
                r = p.Inlines[0] as C1Run;
                if (r != null && string.IsNullOrEmpty(r.Text))
                {
                    _doc.Blocks.RemoveAt(lastParIndex);
                }
            }

            // we have to normalize tables, 
            // because in case of merged columns we can't get complete columns info from RTF
            // selecting the row with the magimum of columns as template
            foreach (var item in _doc.Blocks.Where(e => e is C1Table))
            {
                // RTF gives widths only per cell, so merged cells hide column boundaries; the row
                // with the most cells serves as the column template.
                var table = item as C1Table;
                var tableRows = table.RowGroups[0].Rows;

                // Example: rows with 3, 2 and 3 cells give colCount 3, and the first 3-cell row
                // becomes the template.
                int colCount = tableRows.Max(e => e.Cells.Count);
                // template row
                var templateRow = tableRows.Where(e => e.Cells.Count == colCount).First();
                var skipableRows = tableRows.Where(e => e.Cells.Count != colCount);
                if (skipableRows.Count() > 0)
                {
                    foreach (var row in skipableRows)
                    {
                        // Row cells and template cells are compared by position. A row cell that
                        // starts at the same Left as the template cell in its slot but has a
                        // different width covers several columns, so its ColumnSpan grows by one.
                        int skippedColsCount = 0;
                        for (int i = 0; i < templateRow.Cells.Count; i++)
                        {
                            if (skippedColsCount == row.Cells.Count)
                            {
                                break;
                            }

                            // Trace: template cells at Left 0/1440/2880, each 96 px wide; a row
                            // has cells at Left 0 (192 px) and Left 2880. The first matches Left
                            // with another width, so its span grows; the second is compared with
                            // template slot 1 (Left 1440) and stays as is; the loop then stops
                            // because both row cells are used.
                            var currentCell = row.Cells[skippedColsCount];
                            var templateCell = templateRow.Cells[i];
                            if (currentCell.Left == templateCell.Left
                                && currentCell.Width != templateCell.Width)
                            {
                                currentCell.ColumnSpan++;
                            }
                            skippedColsCount++;
                        }
                    }
                }
                // The table's columns take the template row's cell widths, which come from \cellx.
                foreach (var cell in templateRow.Cells)
                {
                    table.Columns.Add(new C1TableColumn() { Width = cell.Width });
                }

                // clearing cell width for consistency
                foreach (var row in tableRows)
                {
                    foreach (var cell in row.Cells)
                    {
                        // Once the columns hold the widths, each cell is set to auto so that only
                        // the columns define sizes.
                        cell.Width = C1Length.Auto;
                    }
                }
            }

            // Carries the page size and margins read from \paperw, \paperh and the \marg keywords.
            _doc.PrintPageLayout = _printPageLayout;

			return _doc;
		}

		private void HandleText(RtfToken token)
		{
			AddText(token.Value);
		}

		private void HandleControl(RtfToken token)
		{
			switch (token.Value)
			{
				// \'hh gives a byte value. Bytes of 128 and above go through the active code page,
				// and fall back to the raw value when the table is missing or has no entry. Lower
				// bytes are used as ASCII directly.
				case @"'":
					if (token.Parameter >= 128)
					{
						char c;
						if (_codePage == null || !_codePage.TryGetValue(token.Parameter, out c))
						{
							c = (char)token.Parameter;
						}
						AddText(c.ToString());
					}
					else
					{
						AddText(((char)token.Parameter).ToString());
					}
					break;

				// A backslash followed by a line break is handled exactly like the \par keyword in
				// HandleKeyword.
				case "\n":
                    // While the current nesting level counts cell paragraphs, the new paragraph is
                    // counted for the cell. A zero counter means the text has left the table, so
                    // _isTableStart is cleared.
                    if (_blocksInCell[_blocksInCell.Count - 1] != 0)
                    {
                        _blocksInCell[_blocksInCell.Count - 1]++;
                    }
                    else
                    {
                        _isTableStart = false;
                    }
					// Paragraphs created inside a table do not copy the previous paragraph's
					// style.
					if (_isTableStart)
					{
						GetNewParagraph(false);
					}
					else
					{
						GetNewParagraph();
					}
					break;
				default:
					// Any other control symbol is echoed to the console and adds nothing to the
					// document.
					Console.WriteLine(token.Value);
					break;
			}

			return;
		}

		private void HandleKeyword(RtfToken token)
		{
			switch (token.Value)
			{
				case "ansicpg":
					// Replaces the byte-to-character table used by later \'hh escapes.
					_codePage = CodePage.GetCodePage(token.Parameter.ToString());
					break;
				case "colortbl":
					HandleColorTable(token);
                    break;
				case "fonttbl":
					// Font 0 also becomes the document's own font family.
					HandleFontTable(token);

					string fontName;
					if (_fontTable.TryGetValue(0, out fontName))
					{
						_doc.FontFamily = new FontFamily(fontName);
					}
					break;
				case "field":
					HandleField(token);
					break;
				case "pict":
					HandlePicture(token);
                    break;
                case "par":
                    if (_blocksInCell[_blocksInCell.Count - 1] != 0)
                    {
                        _blocksInCell[_blocksInCell.Count - 1]++;
                    }
                    else
                    {
                        _isTableStart = false;
                    }
					if (_isTableStart)
					{
						GetNewParagraph(false);
					}
					else
					{
						GetNewParagraph();
					}
                    break;
				case "cbpat":
					// Paragraph shading uses the color table index; an out-of-range index falls
					// back through GetColor.
					GetLastParagraph().Background = new SolidColorBrush(GetColor(token.Parameter));
					break;
                case "super":
                    // GetNewRun reuses the trailing run while it is still empty, otherwise appends
                    // a run with copied style, so the setting affects only the text that follows.
                    GetNewRun().VerticalAlignment = C1VerticalAlignment.Super;
                    break;
                case "sub":
                    GetNewRun().VerticalAlignment = C1VerticalAlignment.Sub;
                    break;
                case "nosupersub":
                    GetNewRun().VerticalAlignment = C1VerticalAlignment.Baseline;
                    break;
				case "ql":
					// Alignment keywords change the last paragraph, whatever run is current.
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
				case "sb":
					{
						var thickness = GetLastParagraph().Margin;
						// Spacing is in twips; \sb240 gives 240 * 1/15 = 16 px as the top margin,
						// with the other sides kept.
						var spaceBefore = (token.Parameter * TWIP_TO_PIXEL);
						GetLastParagraph().Margin = new Thickness(thickness.Left, spaceBefore, thickness.Right, thickness.Bottom);
						break;
					}
				case "sa":
					{
						var thickness = GetLastParagraph().Margin;
						var spaceAfter = (token.Parameter * TWIP_TO_PIXEL);
						GetLastParagraph().Margin = new Thickness(thickness.Left, thickness.Top, thickness.Right, spaceAfter);
                        break;
                    }
                case "li":
                    {
                        var thickness = GetLastParagraph().Margin;
                        var marginLeft = (token.Parameter * TWIP_TO_PIXEL);
                        GetLastParagraph().Margin = new Thickness(marginLeft, thickness.Top, thickness.Right, thickness.Bottom);
                        break;
                    }
                case "ri":
                    {
                        var thickness = GetLastParagraph().Margin;
                        var marginRight = (token.Parameter * TWIP_TO_PIXEL);
                        GetLastParagraph().Margin = new Thickness(thickness.Left, thickness.Top, marginRight, thickness.Bottom);
                        break;
                    }
				case "sl":
					// Only stored here; \slmult decides whether the value is a multiple or an
					// absolute height.
					_lineSpacingParameter = token.Parameter;
					break;
				case "slmult":
					// With \slmult1 the value is in 240ths of a line: \sl360 gives 1.5. Otherwise
					// it is in twips, turned into pixels and divided by the last inline's font
					// size: \sl360 → 18 pt → 24 px, and a 16 px font gives 1.5. The sign is
					// dropped, and a zero \sl leaves line height unchanged.
					if (_lineSpacingParameter != 0)
					{
						var p = GetLastParagraph();
						if (token.Parameter == 1)
						{
							p.LineHeight = Math.Abs(_lineSpacingParameter / 240f);
						}
						else
						{
							double lineHeight = Math.Abs(_lineSpacingParameter) / 20f / 72f * 96f;
							p.LineHeight = lineHeight / GetLastInline().FontSize;
						}
					}
					break;
				case "f":
					// GetFont falls back to font 0, then to an empty name, when the number is not
					// in the table.
					GetNewRun().FontFamily = new FontFamily(GetFont(token.Parameter));
					break;
				case "fs":
					// Calculate font size in points.
					GetNewRun().FontSize = token.Parameter / 2f / 72f * 96f;
					break;
				case "cf":
					GetNewRun().Foreground = new SolidColorBrush(GetColor(token.Parameter));
					break;
				case "highlight":
					var run = GetNewRun();
                    // \highlight0 or a negative value removes the run background instead of
                    // looking up a color.
                    run.Background = token.Parameter <= 0 ? null : new SolidColorBrush(GetColor(token.Parameter));
					break;
				case "b":
					// \b and \b1 turn bold on; only an explicit zero parameter (\b0) turns it off.
					// \i below follows the same rule.
					GetNewRun().FontWeight = (token.HasParameter && token.Parameter == 0) ? FontWeights.Normal : FontWeights.Bold;
					break;
				case "i":
					GetNewRun().FontStyle = (token.HasParameter && token.Parameter == 0) ? FontStyles.Normal : FontStyles.Italic;
					break;
				case "ul":
				case "uld":
				case "uldash":
				case "uldashd":
				case "uldashdd":
				case "uldb":
				case "strike":
					var decoration = (token.Value != "strike") ? C1TextDecorations.Underline : C1TextDecorations.Strikethrough;
					ChangeTextDecorations(decoration, (token.HasParameter && token.Parameter == 0));
					break;

				case "ulnone":
					ChangeTextDecorations(C1TextDecorations.Underline, true);
					break;
				case "pard":
                    // a new paragraph : not keep style of the old one.
					GetLastParagraph().Style.Clear();
                    GetLastParagraph().Margin = new Thickness(0d, 0d, 0d, 10d);
					break;
				case "plain":
					// Clears the last inline's style; text later appended to that run by AddText
					// uses the defaults.
					GetLastInline().Style.Clear();
                    break;
                case "uc":
                    // Control word \ucN specifies how many bytes the reader MUST skip following a Unicode \'UXXXX escape sequence
                    _unicodeSkipCount = token.Parameter - 1;
                    break;
                case "u":
					// The parameter is cast unchecked, so a negative value such as -4064 wraps to
					// 61472 (0xF020). The following loop then discards _unicodeSkipCount tokens of
					// any type.
					AddText(new string((char)token.Parameter, 1));
                    // Unicode escape handling
                    for (int i = 0; i < _unicodeSkipCount; i++)
                    {
                        token = _parser.GetToken();
                    }
                    break;
				case "tab":
					AddText("\t");
					break;
				case "line":
				case "page":
					// Line and page breaks both become a newline inside the current run, not a new
					// paragraph.
					AddText("\n");
					break;
                //Special characters
				case "emdash":
					AddText("—");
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
                    AddText("●");
					break;
                case "lquote":
                    AddText("‘");
					break;
                case "rquote": 
                    AddText("’");
					break;
                case "ldblquote":
                    AddText("“");
					break;
                case "rdblquote":
                    AddText("”");
					break;
                case "chdate":
                case "chdpa":
                    // Date and time fields are filled with the values at parse time.
                    AddText(DateTime.Today.ToShortDateString());
					break;
                case "chdpl":
                   AddText(DateTime.Today.ToLongDateString());
					break;
				case "chtime":
                    AddText(DateTime.Now.ToShortTimeString());
					break;

				case "*":
					// A \* destination is skipped unless it introduces \shppict, whose \pict is
					// then read normally.
					var nextToken = _parser.PeekToken();
					if (nextToken == null || nextToken.Value != "shppict")
					{
						SkipGroup();
					}
					break;
				case "nonshppict":
				case "stylesheet":
				case "info":
				case "header": case "footer":
				case "headerl": case "headerr": case "headerf":
				case "footerl": case "footerr": case "footerf":
					// These destinations, including \nonshppict (the alternative picture group),
					// are skipped together with their nested groups.
					SkipGroup();
					break;
                case "paperw":
                    // Twips to whole pixels: \paperw12240 gives 816.
                    _printPageLayout.Width = (int)(token.Parameter * TWIP_TO_PIXEL);
                    break;
                case "paperh":
                    _printPageLayout.Height = (int)(token.Parameter * TWIP_TO_PIXEL);
                    break;
                case "margl":
                    var margin = _printPageLayout.Padding;
                    // Example: \margl1800 gives a left padding of 120 px; the other sides keep
                    // their values.
                    _printPageLayout.Padding = new Thickness((int)(token.Parameter * TWIP_TO_PIXEL), margin.Top, margin.Right, margin.Bottom);
                    break;
                case "margt":
                    margin = _printPageLayout.Padding;
                    _printPageLayout.Padding = new Thickness(margin.Left, (int)(token.Parameter * TWIP_TO_PIXEL), margin.Right, margin.Bottom);
                    break;
                case "margr":
                    margin = _printPageLayout.Padding;
                    _printPageLayout.Padding = new Thickness(margin.Left, margin.Top, (int)(token.Parameter * TWIP_TO_PIXEL), margin.Bottom);
                    break;
                case "margb":
                    margin = _printPageLayout.Padding;
                    _printPageLayout.Padding = new Thickness(margin.Left, margin.Top, margin.Right, (int)(token.Parameter * TWIP_TO_PIXEL));
                    break;
                // Each row definition restarts the cell index. The outer table also restarts the
                // running cell edge, so \cellx values are measured from 0 again.
                case "trowd":
                    _cellIndex = 0;
                    // if row already was started, skip
                    if (_isRowStart)
                    {
                        break;
                    }

                    if (!_isNestedTable)
                    {
                        _preColsWidth = 0;
                    }

                    // The first row definition creates a table, which already contains its first
                    // row; later ones append a row to the last table.
                    if (!_isTableStart)
                    {
                        GetNewTable();
                    }
                    else
                    {
                        GetNewRow();
                    }

                    // prepare merged cells last state for current row
                    List<C1TableCell> mergedRowCells = _isNestedTable ? _nestedMergedCells : _mergedRowCells;
                    // Each vertical merge still open (IsEndMerged false) spans one more row; cells
                    // marked true or null are left alone.
                    if (mergedRowCells.Count > 0)
                    {
                        foreach (var mergedCell in mergedRowCells)
                        {
                            if (mergedCell.IsEndMerged != true
                                && mergedCell.IsEndMerged != null)
                            {
                                mergedCell.RowSpan++;
                            }
                        }
                    }
                    break;
                case "trql":
                    // Row alignment and height apply to the last row of the last table.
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
                case "trrh":
                    // \trrh is in twips; \trrh300 gives a 20 px row height.
                    GetLastRow().Height = new C1Length(token.Parameter * TWIP_TO_PIXEL);
                    break;
                case "clbrdrt":
                case "clbrdrr":
                case "clbrdrb":
                case "clbrdrl":
                    HandleCellBorder(token);
                    break;
                case "clvertalc":
                    // Vertical alignment applies to the cell currently being defined and is
                    // ignored when no such cell exists.
                    if (_cellIndex < _cells.Count)
                    {
                        _cells[_cellIndex].VerticalAlignment = C1VerticalAlignment.Middle;
                    }
                    break;
                case "clvertalb":
                    if (_cellIndex < _cells.Count)
                    {
                        _cells[_cellIndex].VerticalAlignment = C1VerticalAlignment.Bottom;
                    }
                    break;
                case "clvertalt":
                    if (_cellIndex < _cells.Count)
                    {
                        _cells[_cellIndex].VerticalAlignment = C1VerticalAlignment.Top;
                    }
                    break;
                case "cellx":
                    // Cells are created up to the current index. Only a cell whose width is still
                    // auto takes Left and Width. Left stays in twips while Width is in pixels:
                    // \cellx1440 then \cellx4320 give cell 0 Left 0 and 96 px, and cell 1 Left
                    // 1440 and 192 px. Another cell is appended after each definition.
                    _isCellDefStart = true;
                    while (_cells.Count < _cellIndex + 1)
                    {
                        GetNewCell();
                    }
                    var cell = _cells[_cellIndex];
                    if (cell.Width.IsAuto)
                    {
                        cell.Left = _preColsWidth;
                        cell.Width = new C1Length(((int)((token.Parameter - _preColsWidth) * TWIP_TO_PIXEL)));
                        _preColsWidth = token.Parameter;
                    }

                    GetNewCell();
                    _cellIndex++;
                    break;
                case "intbl":
                    if (_isNestedTable)
                    {
                        break;
                    }
                    // Marks the outer level as inside a cell, so the following paragraphs are
                    // counted for it.
                    _blocksInCell[0] = 1;
                    break;
                case "itap":
                    // \itapN gives a nesting depth. When fewer counters exist than N, one counter
                    // is appended; otherwise the counter for depth N grows by one.
                    if (token.Parameter <= 0)
                    {
                        break;
                    }
                    if (_blocksInCell.Count < token.Parameter)
                    {
                        _blocksInCell.Add(1);
                    }
                    else
                    {
                        _blocksInCell[token.Parameter - 1]++;
                    }
                    break;
                case "clvmgf":
                    // Start of a vertical merge: the cell is flagged as open, remembers its column
                    // and is added to the open-merge list once.
                    if (_cellIndex >= _cells.Count)
                    {
                        break;
                    }
                    if (_mergedRowCells.Contains(_cells[_cellIndex]))
                    {
                        break;
                    }

                    _cells[_cellIndex].IsEndMerged = false;
                    _cells[_cellIndex].BeginIndexOfColSpan = _cellIndex;
                    _mergedRowCells.Add(_cells[_cellIndex]);
                    break;
                case "clvmrg":
                    // Continuation of a vertical merge: the cell is flagged as merged into the one
                    // above, and the open merge start for the same column, if any, is removed from
                    // the list.
                    if (_cellIndex >= _cells.Count)
                    {
                        break;
                    }
                    if (_mergedRowCells.Contains(_cells[_cellIndex]))
                    {
                        break;
                    }
                    _cells[_cellIndex].IsEndMerged = true;
                    var firstMergedCell = _mergedRowCells.Where(e => e.BeginIndexOfColSpan == _cellIndex).FirstOrDefault();
                    if (firstMergedCell == null)
                    {
                       break;
                    }
                    _mergedRowCells.Remove(firstMergedCell);
                    break;
                case "cell":
                case "nestcell":
                    // The first \cell after the definitions restarts content assignment at cell 0.
                    // \nestcell also creates a cell in the nested list.
                    if (_isCellDefStart)
                    {
                        _isCellDefStart = false;
                        _cellIndex = 0;
                    }
                    if (token.Value == "nestcell")
                    {
                        GetNewCell(true);
                    }
                    while (_cells.Count < _cellIndex + 1)
                    {
                        GetNewCell();
                    }

                    // A counter of 0 is raised to 1, so each \cell moves at least one block.
                    if (_blocksInCell[_blocksInCell.Count - 1] == 0)
                    {
                        _blocksInCell[_blocksInCell.Count - 1] = 1;
                    }
                    // Moves the last N paragraphs (or last blocks of any kind in a nested table)
                    // from the document into the cell, each inserted at position 0. With N = 2 the
                    // last paragraph goes in first and the earlier one is put before it, so
                    // document order is kept.
                    for (int i = 0; i < _blocksInCell[_blocksInCell.Count - 1]; i++)
                    {
                        C1Block block = null;
                        if (_isNestedTable)
                        {
                            block = GetLastBlock();
                        }
                        else
                        {
                            block = GetLastParagraph();
                        }
                        _doc.Children.Remove(block);
                        _cells[_cellIndex].Children.Insert(0, block);
                    }

                    // Gives the next cell's content an unstyled paragraph to collect into and
                    // resets the counter to one block.
                    GetNewParagraph(false);
                    _blocksInCell[_blocksInCell.Count - 1] = 1;

                    // Assuming that missing cell definition appeared in the end of the row
                    if (_parser.PeekToken().Value == "trowd")
                    {
                        _cellIndex = 0;
                    }
                    else
                    {
                        _cellIndex++;
                    }
                    break;
                case "row":
                case "nestrow":
                    // \row always leaves nested mode. At the outer level the running cell edge and
                    // the outer counter are reset.
                    if (token.Value == "row")
                        _isNestedTable = false;
                    if (!_isNestedTable)
                    {
                        _preColsWidth = 0;
                        _blocksInCell[0] = 0;
                    }
                    _isRowStart = false;

                    // Adds to the last row, in order, each cell up to the current index whose
                    // IsEndMerged is not true, so merge continuations do not appear. For an added
                    // cell, an open merge starting in the same column loses one row of span and is
                    // closed when the cell's IsEndMerged is null.
                    List<C1TableCell> cells = _isNestedTable ? _nestedCells : _cells;
                    for (int i = 0; i < _cellIndex && i < cells.Count; i++)
                    {
                        if (cells[i].IsEndMerged != true
                            || cells[i].IsEndMerged == null)
                        {
                            // so row filled C1Table/.Rows, C1TableCell/.Children and clear _cells
                            GetLastRow().Children.Add(cells[i]);
                            var cellsInRow = _mergedRowCells.Where(e => e.BeginIndexOfColSpan == i).FirstOrDefault();

                            if (cellsInRow != null)
                            {
                                if (cells[i].IsEndMerged == null)
                                {
                                    cellsInRow.RowSpan--;
                                    if (_isNestedTable)
                                    {
                                        _nestedMergedCells.Remove(cellsInRow);
                                    }
                                    else
                                    {
                                        _mergedRowCells.Remove(cellsInRow);
                                    }
                                }
                            }
                        }
                    }

                    _cellIndex = 0;
                    // The cell list is emptied after each row, including any extra cells appended
                    // by \cellx.
                    cells.Clear();
                    break;
                case "nesttableprops":
                    // The nested table counts as one more block of the enclosing cell, so it is
                    // moved along with that cell's paragraphs.
                    if (_blocksInCell.Count > 1)
                    {
                        _blocksInCell[_blocksInCell.Count - 2]++;
                    }
                    _isNestedTable = true;
                    break;
                case "nonesttables":
                    // Tokens are read up to, but not including, the closing brace, which the main
                    // loop then handles with PopState.
                    while(_parser.PeekToken().Type != RtfTokenType.GroupEnd)
                    {
                        _parser.GetToken();
                    }
                    break;
				default:
					break;
			}
		}

		/// <summary>
		/// Each keyword sets one component, and each text token (the separator between entries)
		/// adds the color built so far as opaque, then resets to black. An entry with no components
		/// therefore adds black. Values above 255 are truncated by the byte cast.
		/// </summary>
		private void HandleColorTable(RtfToken token)
		{
			byte red = 0;
			byte green = 0;
			byte blue = 0;

			bool done = false;
			while (!done)
			{
				token = _parser.GetToken();
				RtfTokenType type = token.Type;
				switch (type)
				{
					case RtfTokenType.Keyword:
						switch (token.Value)
						{
							case "red":
								red = (byte)token.Parameter;
								break;
							case "green":
								green = (byte)token.Parameter;
								break;
							case "blue":
								blue = (byte)token.Parameter;
								break;
						}
						break;


					case RtfTokenType.Text:
						_colorTable.Add(Color.FromArgb(255, red, green, blue));
						red = green = blue = 0;
						break;


					case RtfTokenType.Eof:
					case RtfTokenType.GroupEnd:
						done = true;
						// Balances the PushState done for the brace that opened the color table
						// group.
						PopState();
						break;



				}
			}
		}

		private void HandleFontTable(RtfToken token)
		{
			// A font table defines the name of the fonts used in the current document. The control word \fonttbl 
			// begins the font table group. The font definition specifies values for character set, font family, and font pitch.
			//
			int startLevel = _parser.Level;

			int fontIndex = 0;

			bool done = false;

			while (!done)
			{
				token = _parser.GetToken();

				switch (token.Type)
				{
					case RtfTokenType.Keyword:
						// Font number (necessary for multiple font name handling).
						if (token.Value == "f")
						{
							// The most recent \fN decides which table entry the following name
							// text belongs to.
							fontIndex = token.Parameter;
						}
						break;

					case RtfTokenType.Text:
						if (_parser.Level == startLevel + 1 || _parser.Level == startLevel)
						{
							// Text at the table's level or one deeper is taken as the font name
							// with trailing ';' removed; a later name for the same number replaces
							// the earlier one.
							string font = token.Value.TrimEnd(new[] { ';' });
							if (!string.IsNullOrEmpty(font))
							{
								_fontTable[fontIndex] = font;
							}
						}
						break;

					case RtfTokenType.GroupEnd:
						// Ends once the group holding \fonttbl closes, popping the state pushed
						// for its opening brace.
						if (_parser.Level < startLevel)
						{
							done = true;
							PopState();
						}
						break;

					case RtfTokenType.GroupStart:
						// Deeper groups inside an entry are skipped whole.
						if (_parser.Level > startLevel + 1)
						{
							SkipGroup();
						}
						break;

					case RtfTokenType.Eof:
						done = true;
						break;
				}

			}
		}

		private void HandleField(RtfToken token)
		{
			// Reads tokens until \fldrslt. The first non-blank text after \fldinst becomes the
			// field instruction, and group starts and ends push and pop state so styles stay
			// balanced.
			bool isFieldInstruction = false;
			string fieldInstruction = string.Empty;

			bool done = false;
			while (!done)
			{
				token = _parser.GetToken();
				RtfTokenType type = token.Type;
				switch (type)
				{
					case RtfTokenType.Text:
						if (isFieldInstruction)
						{
							string text = token.Value.Trim();
							if (text.Length > 0)
							{
								fieldInstruction = text;
								isFieldInstruction = false;
							}
						}
						break;
					case RtfTokenType.Keyword:
						switch (token.Value)
						{
							case "fldinst":
								isFieldInstruction = true;
								continue;

							case "fldrslt":
								// Only HYPERLINK fields become links. Other fields keep the
								// \fldrslt text as ordinary runs, since the main loop reads it
								// afterwards.
								if (fieldInstruction.StartsWith("HYPERLINK", StringComparison.OrdinalIgnoreCase))
								{
									var link = new C1Hyperlink();
									string target = fieldInstruction.Substring(9).Trim(' ', '"');
									link.TargetName = target;
									if (target.Length > 0)
									{
										try
										{
											// A target containing ':' is treated as absolute, any
											// other as relative; if Uri construction throws,
											// NavigateUri stays unset and only TargetName holds
											// the target.
											link.NavigateUri = new Uri(target, target.IndexOf(':') > -1 ? UriKind.Absolute : UriKind.Relative);
										}
										catch
										{
										}
									}
									// The link takes the current run style, and it is inserted
									// before the last inline so the trailing run stays after it.
									// PopState later moves the inlines that follow into the link
									// when the parser level drops below the recorded level.
									CopyStyle(link, GetLastInline());
									_pendingLink = link;
									_pendingLinkLevel = _parser.Level;

									var inlines = GetLastParagraph().Inlines;
									inlines.Insert(inlines.Count - 1, link);
								}
								// Returns with the \fldrslt group still open; its content and
								// closing brace go through the main loop.
								done = true;
								break;
							default:
								continue;
						}
						break;
					case RtfTokenType.GroupStart:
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

		/// <summary>
		/// Picture handling.
		/// </summary>
		/// <param name="token"></param>
		private void HandlePicture(RtfToken token)
		{
            // constructing UIContainer to wrap the image
            var imgPresenter = new C1InlineUIContainer() { ContentTemplate = ImageAttach.ImageTemplate };
			// The image container takes the current run style and is not editable.
			CopyStyle(imgPresenter, GetLastInline());
            imgPresenter.IsEditable = false;

            bool done = false;
            while (!done)
            {
				token = _parser.GetToken();
                RtfTokenType type = token.Type;
                switch (type)
                {
                    case RtfTokenType.Keyword:
                        switch (token.Value)
                        {
                            case "picwgoal":
								// Goal sizes are twips: \picwgoal1500 gives 100 px.
								imgPresenter.Width = new C1Length(token.Parameter * TWIP_TO_PIXEL);
                                break;
                            case "pichgoal":
								imgPresenter.Height = new C1Length(token.Parameter * TWIP_TO_PIXEL);
								break;

                            default:
                                continue;
                        }
                        break;
                    case RtfTokenType.Text:
					
						// The first text token carries the hex image data. The data is searched
						// for the PNG signature and, failing that, the JPEG start sequence; digits
						// before the match are discarded, and any other format leaves the
						// container without an image.
						var hexv = token.Value;
						var isPng = true;
						int firstIndex = hexv.IndexOf("89504e470d0a1a0a", StringComparison.OrdinalIgnoreCase);
						if (firstIndex < 0)
						{
							isPng = false;
							firstIndex = hexv.IndexOf("ffd8ffe000104a464946", StringComparison.OrdinalIgnoreCase);
						}
						if (firstIndex > -1)
						{
							hexv = hexv.Substring(firstIndex);

							// Two hex digits per byte; an odd final digit is dropped by the
							// integer division.
							var bytes = new byte[hexv.Length / 2];
							for (int i = 0; i < bytes.Length; i++)
							{
								bytes[i] = GetByte(hexv, i << 1);
							}

							// A decoding failure is swallowed, leaving the container empty. On
							// success, the raw bytes and MIME type are attached to the bitmap so
							// RenderUIContainer can write them out again.
							try
							{
								var imgSource = new BitmapImage();
								imgSource.SetSource(new MemoryStream(bytes));

                                ImageAttach.SetStream(imgSource, bytes);
                                ImageAttach.SetFormat(imgSource, isPng ? "image/png" : "image/jpeg");

                                imgPresenter.Content = imgSource;
							}
							catch
							{
							}
						}

						// The first text token ends the loop whether or not an image was found;
						// the closing brace is then handled by the main loop.
						done = true;
                        break;
                    case RtfTokenType.GroupStart:
                        // Nested groups inside \pict are skipped; a closing brace pops the picture
                        // group's state and ends the loop.
                        SkipGroup();
                        break;
                    case RtfTokenType.GroupEnd:
                        PopState();
                        done = true;
                        break;
                }
            }

            // The container goes to the end of the last paragraph, whatever path ended the loop.
            C1Paragraph paragraph = GetLastParagraph();
            paragraph.Inlines.Add(imgPresenter);
		}

        private void HandleCellBorder(RtfToken token)
        {
            // The last character of the keyword names the side: \clbrdrt → "t", \clbrdrl → "l".
            string borderType = token.Value.Substring(token.Value.Length - 1);
            // Consumes each following token whose value starts with "brd" or has no value. Only
            // width and color change the cell; others, such as the style, are consumed and
            // ignored, as are all of them when no cell exists at the current index.
            while (_parser.PeekToken().Value == null || _parser.PeekToken().Value.StartsWith("brd"))
            {
                token = _parser.GetToken();
                if (_cellIndex >= _cells.Count)
                {
                    continue;
                }
                var cell = _cells[_cellIndex];
                if (token.Value == "brdrw")
                {
                    var previosThickness = cell.BorderThickness;
                    // Width is in twips: \brdrw15 gives a 1 px border on that side, with the other
                    // sides kept.
                    var width = token.Parameter * TWIP_TO_PIXEL;

                    switch (borderType)
                    {
                        case "t":
                            cell.BorderThickness = new Thickness(previosThickness.Left, width, previosThickness.Right, previosThickness.Bottom);
                            break;
                        case "r":
                            cell.BorderThickness = new Thickness(previosThickness.Left, previosThickness.Top, width, previosThickness.Bottom);
                            break;
                        case "b":
                            cell.BorderThickness = new Thickness(previosThickness.Left, previosThickness.Top, previosThickness.Right, width);
                            break;
                        case "l":
                            cell.BorderThickness = new Thickness(width, previosThickness.Top, previosThickness.Right, previosThickness.Bottom);
                            break;
                        default:
                            break;
                    }
                }
                if (token.Value == "brdrcf")
                {
                    cell.BorderBrush = new SolidColorBrush(GetColor(token.Parameter));
                }
            }
        }

		/// <summary>
		/// Works on the run that GetNewRun returns and uses only the first entry of the given
		/// collection. Removing copies the current decorations without that entry and stores null
		/// when none remain; adding copies them and appends the entry only when it is missing.
		/// </summary>
		private void ChangeTextDecorations(C1TextDecorationCollection decorations, bool isRemoved)
		{
			var newDecorations = new C1TextDecorationCollection();

			var run = GetNewRun();
			if (isRemoved)
			{
				if (run.TextDecorations != null && run.TextDecorations.Count > 0)
				{
					foreach (var item in run.TextDecorations)
					{
						newDecorations.Add(item);
					}
					newDecorations.Remove(decorations[0]);
				}
				if (newDecorations.Count == 0)
				{
					newDecorations = null;
				}
			}
			else if (run.TextDecorations == null)
			{
				newDecorations.Add(decorations[0]);
			}
			else if (!run.TextDecorations.Contains(decorations[0]))
			{
				foreach (var item in run.TextDecorations)
				{
					newDecorations.Add(item);
				}
				newDecorations.Add(decorations[0]);
			}

			if (run.TextDecorations != newDecorations)
			{
				run.TextDecorations = newDecorations;
			}
		}

		private static byte GetByte(string s, int i)
		{
			// Combines two hex digits into one byte: "4a" gives 4 << 4 | 10 = 74.
			return (byte)(GetByte(s[i]) << 4 | GetByte(s[i + 1]));
		}

		private static byte GetByte(char c)
		{
			// Digits map to 0–9 and letters, in either case, to 10 upward: 'F' gives 15.
			return (byte)(char.IsDigit(c) ? c - '0' : char.ToLower(c) - 'a' + 10);
		}

		private void AddText(string text)
		{
			// Text joins the last inline when that is a run; after a hyperlink or image a new run
			// with the copied style is started.
			var r = GetLastInline() as C1Run;
			if (null != r)
			{
				r.Text += text;
			}
			else
			{
				r = GetNewRun();
				r.Text = text;
			}
		}

		private C1Run GetNewRun()
		{
			return GetNewRun(true);
		}

		/// <summary>
		/// An empty trailing run is reused, so consecutive keywords such as \b\i\fs24 all format
		/// one run instead of leaving empty runs behind. Otherwise a new run is appended to the
		/// last paragraph and, if requested, copies the previous inline's style.
		/// </summary>
		private C1Run GetNewRun(bool copyStyle)
		{
			C1Inline l = GetLastInline();
			C1Run r = l as C1Run;
            
            if (r != null
                && string.IsNullOrEmpty(r.Text))
            {
				return r;
			}

			r = new C1Run();

			var p = GetLastParagraph();
			p.Inlines.Add(r);

			if (copyStyle)
			{
				CopyStyle(r, l);
			}

			return r;
		}

		private C1Paragraph GetNewParagraph()
		{
			return GetNewParagraph(true);
		}

		private C1Paragraph GetNewParagraph(bool copyStyle)
		{
			// Styles are copied from the last run and paragraph before the new paragraph is added,
			// because afterwards GetLastParagraph would return the new, empty one.
			var r = new C1Run();

            if (copyStyle)
            {
                CopyStyle(r, GetLastInline());
            }

            var p = new C1Paragraph();
            if (copyStyle)
            {
                p.Margin = new Thickness(0d, 0d, 0d, 10d);
                CopyStyle(p, GetLastParagraph());
            }

            _doc.Blocks.Add(p);

            p.Inlines.Add(r);
            return p;
		}

        private C1Table GetNewTable()
        {
            // Ensures a cell exists at the current index before the table and its first row are
            // built.
            if (_cells.Count < _cellIndex + 1)
            {
                GetNewCell();
            }

            C1TableRow tableRow = new C1TableRow();
            C1TableRowGroup tableRowGroup = new C1TableRowGroup();
            tableRowGroup.Children.Add(tableRow);
            C1Table table = new C1Table();
            // The new table holds one row group with one row, is appended to the document, and
            // sets the table and row flags.
            table.BorderCollapse = true;
            table.Children.Add(tableRowGroup);

            _doc.Blocks.Add(table);
            _isTableStart = true;
            _isRowStart = true;
            return table;
        }

        private C1TableRow GetNewRow()
        {
            C1TableRow tableRow = new C1TableRow();
            if (_cells.Count < _cellIndex + 1)
            {
                GetNewCell();
            }
            // Rows go into the first child of the last table, the row group created by
            // GetNewTable.
            GetLastTable().Children[0].Children.Add(tableRow);
            _isRowStart = true;

            return tableRow;
        }

        private C1TableCell GetNewCell(bool isNested = false)
        {
            var cell = new C1TableCell();
            // Every parsed cell gets 7 px of horizontal padding; nested cells go to their own
            // list.
            cell.Padding = new Thickness(7, 0, 7, 0);
            if (isNested)
            {
                _nestedCells.Add(cell);
            }
            else
            {
                _cells.Add(cell);
            }

            return cell;
        }

		private C1Inline GetLastInline()
		{
			var p = GetLastParagraph();
			// Assumes the last paragraph has at least one inline, which holds for paragraphs made
			// by this class since each starts with a run.
			return p.Inlines[p.Inlines.Count - 1];
		}

		private C1Paragraph GetLastParagraph()
        {
            // Tables are skipped, so paragraphs inside the document body are found even when a
            // table was added after them; returns null when no paragraph exists.
            return _doc.Blocks.LastOrDefault(e => e is C1Paragraph) as C1Paragraph;
        }

        private C1Block GetLastBlock()
        {
            return _doc.Blocks.LastOrDefault();
        }

		//           C1Table : C1ContentElement
		//	            RowGroup : C1TableRowGroup ( -> Rows )
		//	                C1TableRow
		//		                C1TableCell
		//			                LastParagraph : C1Paragraph 
		private C1Table GetLastTable()
		{
            return _doc.Children.LastOrDefault(e => e is C1Table) as C1Table;
		}

        private C1TableRow GetLastRow()
        {
            var table = GetLastTable();
            // Assumes the table's first child is a row group with at least one row, as GetNewTable
            // builds it.
            return (table.Children[0] as C1TableRowGroup).Rows.Last();
		}

		private Color GetColor(int index)
		{
			// An out-of-range index uses color 0, or opaque black when the table is empty: \cf5
			// with three colors gives color 0.
			if (index < 0 || index >= _colorTable.Count)
			{
				return _colorTable.Count > 0 ? _colorTable[0] : Color.FromArgb(255, 0, 0, 0);
			}
			return _colorTable[index];
		}

		private string GetFont(int index)
		{
			string font;
			// Unknown numbers fall back to font 0, then to an empty name.
			if (!_fontTable.TryGetValue(index, out font))
			{
				if (!_fontTable.TryGetValue(0, out font))
				{
					font = "";
				}
			}

			return font;
		}

		private void PushState()
		{
			// Takes a snapshot of the current paragraph and run style. Before any paragraph
			// exists, the blank snapshot paragraph is added to the document instead.
			var p = new C1Paragraph();
			p.Margin = new Thickness(0d, 0d, 0d, 10d);
			var r = new C1Run();
			p.Inlines.Add(r);

            if (GetLastParagraph() == null)
            {
				_doc.Blocks.Add(p);
			}
            else
            {
			    CopyStyle(p, GetLastParagraph());
			    CopyStyle(r, GetLastInline());
            }
			_stateStack.Push(p);
		}

		private void PopState()
		{
			if (_stateStack.Count > 0)
			{
				var p = _stateStack.Pop();

				// The snapshot run's style is applied to a fresh, unstyled run, undoing formatting
				// set inside the closed group.
				var lastRun = (C1Run)p.Inlines[0];
				var newRun = GetNewRun(false);
				// MS Word always starts the body of the rtf document with an unclosed group
				// which has the same style as the rest of the document.
				// This can be different from the default styling of the RichTextBox.
				CopyStyle(newRun, lastRun);
				
				var newP = (C1Paragraph)lastRun.Parent;
				if (newP != p)
				{
					CopyStyle(newP, p);
				}

				// Once the hyperlink's result group has closed, each inline after the link in its
				// paragraph moves into the link; empty runs are dropped. The index does not
				// advance because RemoveAt shifts the rest down.
				if (_pendingLink != null && _parser.Level < _pendingLinkLevel)
				{
					newP = _pendingLink.Parent as C1Paragraph;
					var toMove = newP.Inlines;
					int i = toMove.IndexOf(_pendingLink) + 1;
					while (i < toMove.Count)
					{
						var inl = toMove[i];
						toMove.RemoveAt(i);
						newRun = inl as C1Run;
						if (newRun == null || newRun.Text.Length > 0)
						{
							_pendingLink.Inlines.Add(inl);
						}
					}
					_pendingLink = null;
				}
			}
		}

		private void CopyStyle(C1TextElement dest, C1TextElement source)
		{
			// The destination keeps only the source's properties; a null or empty source leaves it
			// with no style.
			dest.Style.Clear();
			if (source != null && source.Style.Keys.Count > 0)
			{
				foreach (StyleProperty p in source.Style.Keys)
				{
					dest.Style[p] = source.Style[p];
				}
			}
		}

		private void SkipGroup()
		{
			// Reads until a closing brace brings the parser below the level at entry, discarding
			// every token in between.
			int startingLevel = _parser.Level;
			int startingSafety = _stateStack.Count;

			bool done = false;
			while (!done)
			{
				RtfToken token = _parser.GetToken();
				if (token.Type == RtfTokenType.Eof || token == null)
				{
					done = true;
				}
				if (token.Type == RtfTokenType.GroupEnd &&
					_parser.Level < startingLevel)
				{
					done = true;
				}
			}
			while (_stateStack.Count < startingSafety)
			{
				PopState();
			}

		}
		#endregion

		#region C1Document to rtf members
		private string GetRtf(C1Document doc)
		{
			_doc = doc;
			// Rebuilds the tables from this document, so font and color numbers in the output
			// match what the Set* methods write.
			BuildFontAndColorTables();
            StringBuilder sb = new StringBuilder();
            // Declares code page 1252 and font 0 as the default; FillTables adds the document's
            // own font first, so it receives key 0.
            sb.AppendLine(@"{\rtf1\ansi\ansicpg1252\deff0\deflang1033\deflangfe1033");
            sb.AppendLine(@"{\fonttbl");
			foreach (var key in _fontTable.Keys)
			{
                sb.AppendFormat("{{\\f{0} {1};}}\r\n", key, _fontTable[key]);
			}
            sb.AppendLine(@"}");

            sb.AppendLine(@"{\colortbl");

			// Colors are written in list order, so GetColorKey's index matches the RTF color
			// number on import.
			for (int i = 0; i < _colorTable.Count; i++)
			{
				var clr = _colorTable[i];
                sb.AppendFormat("\\red{0}\\green{1}\\blue{2};\r\n", clr.R, clr.G, clr.B);
            }
            sb.AppendLine(@"}");

			// Render current container
			_currentStyle = new C1Paragraph();

            RenderContent(doc, sb);

            sb.AppendLine("}");
            return sb.ToString();
		}

		private void BuildFontAndColorTables()
		{
			_colorTable.Clear();
			_fontTable.Clear();

            FillTables(_doc);
		}

		private void FillTables(C1TextElement e)
		{
			// Walks the tree depth first from the document. Fonts get keys equal to the table size
			// at insertion, so keys run 0, 1, 2…; background, foreground and border solid colors
			// are added once each.
			FontFamily ff = e.FontFamily;
			if (ff != null && !_fontTable.ContainsValue(ff.Source))
			{
				_fontTable.Add(_fontTable.Count, ff.Source);
			}

			
			SolidColorBrush brush = e.Background as SolidColorBrush;
			if (brush != null && !_colorTable.Contains(brush.Color))
			{
				_colorTable.Add(brush.Color);
			}

            brush = e.Foreground as SolidColorBrush;
			if (brush != null && !_colorTable.Contains(brush.Color))
			{
				_colorTable.Add(brush.Color);
			}

            brush = e.BorderBrush as SolidColorBrush;
            if (brush != null && !_colorTable.Contains(brush.Color))
            {
                _colorTable.Add(brush.Color);
            }

			foreach (C1TextElement child in e)
			{
				FillTables(child);
			}
		}

		private void RenderContent(C1TextElement e, StringBuilder sb, bool isTableRow = false)
		{
            // The document writes only its children. List items and tables are checked before the
            // general block case, so they get their own writers.
            var doc = e as C1Document;
			if (doc != null)
			{
				foreach (var child in e)
				{
					RenderContent(child as C1TextElement, sb);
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

			var p = e as C1Block;
            if (p != null)
            {
                // Outside table cells each block is its own group opened by \pard; the tracked
                // style is cleared first so the paragraph's full formatting is written. Inside a
                // cell, RenderCell has already written \pard\intbl, so no group or block
                // formatting is added.
                if (!isTableRow)
                {
                    _currentStyle.Style.Clear();
                    sb.AppendLine("{\\pard");
                    RenderFormat(e, sb);
                }

                foreach (var child in e)
                {
                    RenderContent(child as C1TextElement, sb);
                }

                if (!isTableRow)
                {
                    sb.AppendLine(@"\par}");
                }

                return;
            }

			var link = e as C1Hyperlink;
            if (link != null)
            {
                RenderHyperlink(link, sb);
                return;
            }

			var span = e as C1Span;
			if (span != null)
			{
				RenderFormat(e, sb);
				foreach (var child in e)
				{
					RenderContent(child as C1TextElement, sb);
				}
				return;
			}

			var r = e as C1Run;
            if (r != null)
            {
                // A run writes only changed formatting, then its escaped text.
                RenderFormat(e, sb);
                RenderText(r.Text, sb);

                // SetBackground opened a group for \highlight, which is closed here, under the same
                // test that opened it.
                var runBrush = r.Background as SolidColorBrush;
                var currentBrush = _currentStyle.Background as SolidColorBrush;
                if (runBrush != null && runBrush.Color != (currentBrush != null ? currentBrush.Color : Colors.Transparent))
                {
                    sb.Append('}');
                }

                return;
            }

			var uiContainer = e as C1InlineUIContainer;
            if (uiContainer != null)
            {
                RenderUIContainer(uiContainer, sb);
                return;
            }
		}

		private void RenderHyperlink(C1Hyperlink link, StringBuilder sb)
		{
			RenderFormat(link, sb);
			sb.Append(@"{\field");
			sb.AppendFormat(@"{{\*\fldinst{{HYPERLINK ""{0}""}}}}", link.NavigateUri);
			sb.Append(@"{\fldrslt{");
			foreach (var child in link)
			{
				RenderContent(child as C1TextElement, sb);
			}
			sb.Append("}}}");
		}

		private void RenderUIContainer(C1InlineUIContainer container, StringBuilder sb)
		{
            // The bitmap may be the content itself or the source of an Image content.
            var img = container.Content as BitmapImage;
            if (img == null)
            {
                var imgPresenter = container.Content as Image;
                if (imgPresenter != null)
                {
                    img = imgPresenter.Source as BitmapImage;
                }
            }

            // Only bitmaps carrying the bytes attached on import are written with their data, as
            // PNG or JPEG according to the stored MIME type.
            if (img != null
                && ImageAttach.GetStream(img) != null)
            {
                sb.Append(@"{\pict");
                var format = ImageAttach.GetFormat(img);
                switch (format)
                {
                    case "image/png":
                        sb.Append(@"\pngblip");
                        break;
                    case "image/jpeg":
                        sb.Append(@"\jpegblip");
                        break;
                    default:
                        break;
                }
                sb.Append(@"\picw");
                // \picw and \pich carry pixel sizes. The goal values come from the container size,
                // in twips.
                sb.Append(img.PixelWidth);
                if (container.Width.IsAbsolute)
                {
                    sb.Append(@"\picwgoal");
                    // Container sizes are pixels written as twips: 100 px gives \picwgoal1500.
                    sb.Append((int)(container.Width.Value * PIXEL_TO_TWIP));
                }
                sb.Append(@"\pich");
                sb.Append(img.PixelHeight);
                if (container.Height.IsAbsolute)
                {
                    sb.Append(@"\pichgoal");
                    sb.Append((int)(container.Height.Value * PIXEL_TO_TWIP));
                }
                sb.Append(" ");
                var bytes = ImageAttach.GetStream(img);
                // Each byte is written as two lowercase hex digits, the form HandlePicture reads
                // back.
                foreach (var b in bytes)
                {
                    sb.Append(string.Format("{0:x2}", b));
                }
                sb.Append("}");
            }
            else
            {
                // Without image data, only an empty metafile picture with the goal sizes is
                // written.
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
		}

        private void RenderListItem(C1ListItem item, StringBuilder sb)
        {
            // Items whose parent is not a C1List are not written. Items are written as plain
            // paragraphs with a text marker, not as RTF lists.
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
                        sb.Append("\\bullet\\tab ");
                        break;

                    case TextMarkerStyle.LowerRoman:
                    case TextMarkerStyle.UpperRoman:
                    case TextMarkerStyle.LowerLatin:
                    case TextMarkerStyle.UpperLatin:
                    case TextMarkerStyle.Decimal:
                        // All numbered styles, roman and latin included, write decimal numbers:
                        // the third item gives "3.\tab ".
                        var index = list.ListItems.IndexOf(item);
                        sb.AppendFormat("{0}.\\tab ", index + 1);
                        break;
                }

                foreach (var inline in item)
                {
                    RenderContent(inline as C1TextElement, sb);
                }
                sb.AppendLine(@"\par");
            }
        }

        private void RenderTable(C1Table table, StringBuilder sb)
        {
            // Cells are read from this helper as a grid indexed by row x and column y.
            var th = new C1TableHelper(table, false);
            int width = 0;

            // C1TableView.Columns could be offten null, due to table instance operation.
            List<C1TableView.Column> columns = null;

            // Get Columns.
            if (_doc.RichTextBox != null && _doc.RichTextBox.ViewManager != null)
            {
                C1TableView view = null;
                var cellPresenter = _doc.RichTextBox.ViewManager.GetView(table);
                if (cellPresenter != null && cellPresenter.Content != null)
                {
                    view = cellPresenter.Content as C1TableView;
                }

                if (view == null)
                {
                    var findedT = _doc.RichTextBox.Document.ContentRange.Tables
                    .Where(e => e != null && e.Style == table.Style && e.Id == table.Id && e.Name == table.Name).FirstOrDefault();
                    if (findedT != null)
                    {
                        cellPresenter = _doc.RichTextBox.ViewManager.GetView(findedT);
                        if (cellPresenter != null && cellPresenter.Content != null)
                        {
                            view = cellPresenter.Content as C1TableView;
                        }
                    }
                }

                if (view != null)
                {
                    columns = view.Columns.ToList();
                }
            }

            var trgp = table.Children[0] as C1TableRowGroup;
            for (int x = 0; x < trgp.Rows.Count; x++)
            {
                width = 0;
                var tblrow = trgp.Rows[x];
                // Each row is a group starting with its row index; \trgaph is written without a
                // parameter.
                sb.Append("{\\trowd");

                sb.Append("\\irow");
                sb.Append(x);

                sb.Append("\\irowband");
                sb.Append(x);

                sb.Append("\\trgaph");

                // Alignment comes from the row group and is written as a row keyword; it shares
                // the tracked value with paragraph alignment.
                SetTextAlignment(trgp, sb, true);

                if (tblrow.Height.IsAbsolute)
                {
                    // Row height is written in twips, as \trrh on import is read.
                    sb.Append(@"\trrh" + (int)(tblrow.Height.Value * PIXEL_TO_TWIP));
                }
                sb.AppendLine();

                for (int y = 0; y < th.ColumnCount; y++)
                {
                    // Empty grid positions are skipped. A merged cell records its first row and
                    // column the first time it is met, and is defined only in that first column,
                    // so a horizontal merge yields one definition.
                    var cell = th[x, y];
                    if (cell == null)
                    {
                        continue;
                    }

                    if (cell.IsMerged)
                    {
                        if (cell.BeginIndexOfRowSpan == null)
                        {
                            cell.BeginIndexOfRowSpan = x;
                            cell.BeginIndexOfColSpan = y;
                        }

                        if (cell.BeginIndexOfColSpan != y)
                        {
                            continue;
                        }
                    }

                    // width is the row's running right edge in pixels, summing the widths of every
                    // spanned column; without a view each column counts 100 px. Columns of 100 and
                    // 150 px give \cellx1500 and then \cellx3750.
                    for (int c = 0; c < cell.ColumnSpan; c++)
                    {
                        if (null != columns)
                        {
                            width += columns[y + c].CalcWidth;
                        }
                        else
                        {
                            width += 100;
                        }
                    }

                    // Set cell merged property.
                    if (cell.IsMerged && cell.RowSpan > 1)
                    {
                        if (cell.BeginIndexOfRowSpan == x)
                        {
                            sb.Append("\\clvmgf");
                        }
                        else
                        {
                            sb.Append("\\clvmrg");
                        }
                    }

                    // Each side thicker than 0 writes its side letter, width in twips (1 px →
                    // \brdrw15), a single-line style and a color number; a non-solid brush writes
                    // color 0.
                    Thickness b = cell.BorderThickness;
                    // RTF border info: top/right/bottom/left
                    for (int i = 0; i < 4; i++)
                    {
                        double brdThick = 0d;
                        string borderType = null;
                        switch (i)
                        {
                            case 0:
                                brdThick = b.Top;
                                borderType = "t";
                                break;
                            case 1:
                                brdThick = b.Right;
                                borderType = "r";
                                break;
                            case 2:
                                brdThick = b.Bottom;
                                borderType = "b";
                                break;
                            case 3:
                                brdThick = b.Left;
                                borderType = "l";
                                break;
                        }

                        if (brdThick > 0)
                        {
                            sb.Append("\\clbrdr");
                            sb.Append(borderType);

                            sb.Append("\\brdrw");
                            sb.Append((int)(brdThick * PIXEL_TO_TWIP));

                            sb.Append("\\brdrs");

                            sb.Append("\\brdrcf");
                            SolidColorBrush bclr = cell.BorderBrush as SolidColorBrush;
                            if (bclr == null)
                            {
                                sb.Append(0);
                            }
                            else
                            {
                                sb.Append(GetColorKey(bclr.Color));
                            }
                        }
                    }

                    // Any alignment other than middle or bottom is written as top.
                    switch (cell.VerticalAlignment)
                    {
                        case C1VerticalAlignment.Middle:
                            sb.Append("\\clvertalc");
                            break;

                        case C1VerticalAlignment.Bottom:
                            sb.Append("\\clvertalb");
                            break;

                        default:
                        case C1VerticalAlignment.Top:
                            sb.Append("\\clvertalt");
                            break;
                    }

                    sb.Append(string.Concat(@"\cellx", (int)(width * PIXEL_TO_TWIP)));
                    sb.AppendLine();
                }

                // Render each cells.
                for (int y = 0; y < th.ColumnCount; y++)
                {
                    var cell = th[x, y];
                    if (cell == null)
                    {
                        continue;
                    }

                    // A merged cell's content is written only at its first row and column; later
                    // rows of a vertical merge write an empty \cell in its first column, and its
                    // other columns write nothing.
                    if (cell.IsMerged
                        && cell.BeginIndexOfRowSpan == x
                        && cell.BeginIndexOfColSpan == y)
                    {
                        RenderCell(cell, sb);
                    }
                    else if (cell.IsMerged)
                    {
                        if (cell.BeginIndexOfColSpan == y)
                        {
                            sb.Append(@"\cell");
                        }
                        continue;
                    }
                    else
                    {
                        RenderCell(cell, sb);
                    }
                }
                sb.AppendLine(@"\row}");
                sb.AppendLine(); // Just for a legible RTF format doc.
            }
        }

        private void RenderCell(C1TableCell e, StringBuilder sb)
        {
            // The first child opens with \pard\intbl and each later child is separated by \par;
            // every child gets the cell's alignment and is written without its own paragraph
            // group.
            for (int i = 0, paraIndex = 0; i < e.Children.Count; i++)
            {
                if (paraIndex == 0)
                {
                    sb.Append(@"\pard\intbl");
                }
                else
                {
                    sb.Append(@"\par");
                }

                SetTextAlignment(e, sb);

                sb.AppendLine();
                RenderContent(e.Children[i], sb, true);
                ++paraIndex;
            }
            sb.Append(@"\cell");
            sb.AppendLine(); // Just for a legible RTF format doc.
        }

		private void RenderFormat(C1TextElement e, StringBuilder sb)
		{
			// The length is kept so a line break is added only when some control word was written.
			int formatLength = sb.Length;

			SetFontFamily(e, sb);
			SetFontSize(e, sb);
            // Vertical alignment is written only for runs, and block-only settings only for
            // blocks.
            SetVerticalAlignment(e as C1Run, sb);
			SetFontWeight(e, sb);
			SetFontStyle(e, sb);
			SetTextDecorations(e, sb);
			SetForeground(e, sb);
			SetBackground(e, sb);

            var block = e as C1Block;
            if (block != null)
            {
                SetTextAlignment(block, sb);
                SetMargin(block, sb);
                SetLineSpacing(block, sb);
            }


            if (sb.Length != formatLength)
			{
				sb.AppendLine();
			}
		}

		private void SetFontFamily(C1TextElement e, StringBuilder sb)
		{
			var ff = e.FontFamily;
			// Font families are compared with the last one written; the key is the family's
			// position in the font table.
			if (ff != null && ff != _currentStyle.FontFamily)
			{
				_currentStyle.FontFamily = ff;
				sb.AppendFormat(@"\f{0}", GetFontKey(ff));
			}
		}

		private void SetFontSize(C1TextElement e, StringBuilder sb)
		{
			double size = e.FontSize;
			if (size != _currentStyle.FontSize)
			{
				// Size is in pixels, RTF expects half-points.
				_currentStyle.FontSize = size;
				// Pixels to half-points, rounded: 16 px → 16 / 96 * 72 * 2 = 24 → \fs24.
				sb.AppendFormat(@"\fs{0}", (int)(size / 96d * 72d * 2d + .5));
			}
		}

		private void SetFontWeight(C1TextElement e, StringBuilder sb)
		{
			var weight = e.FontWeight;
			if (weight != _currentStyle.FontWeight)
			{
				_currentStyle.FontWeight = weight;
				// Only Bold, ExtraBold and ExtraBlack write \b; every other weight, SemiBold and
				// Black included, writes \b0.
				var bc = (weight == FontWeights.Bold || weight == FontWeights.ExtraBold || weight == FontWeights.ExtraBlack);
				sb.Append(bc ? @"\b" : @"\b0");
			}
		}

		private void SetFontStyle(C1TextElement e, StringBuilder sb)
		{
			var fs = e.FontStyle;
			if (fs != _currentStyle.FontStyle)
			{
				_currentStyle.FontStyle = fs;
				// Only Italic writes \i; Oblique and Normal write \i0.
				sb.Append(e.FontStyle == FontStyles.Italic ? @"\i" : @"\i0");
			}
		}

		private void SetTextDecorations(C1TextElement e, StringBuilder sb)
		{
            var td = e.TextDecorations;
            var currentTd = _currentStyle.TextDecorations;
            var underline = C1TextDecorations.Underline[0];
            var strikeThru = C1TextDecorations.Strikethrough[0];

			// When the collection differs from the tracked one, decorations newly present are
			// turned on and those that disappeared are turned off. Any decoration other than
			// underline is written as strikethrough.
			if (td != currentTd)
            {
                if (td == null || td.Count == 0)
                {
                    if (currentTd != null)
                    {
                        if (currentTd.Contains(underline))
                        {
                            sb.Append(@"\ul0");
                        }
                        if (currentTd.Contains(strikeThru))
                        {
                            sb.Append(@"\strike0");
                        }
                    }
                }
                else
                {
                    foreach (var decoration in td)
                    {
                        if (currentTd == null || !currentTd.Contains(decoration))
                        {
                            sb.Append(decoration == underline ? @"\ul" : @"\strike");
                        }
                    }

                    if (currentTd != null && currentTd.Count > 0)
                    {
                        foreach (var decoration in currentTd)
                        {
                            if (!td.Contains(decoration))
                            {
                                sb.Append(decoration == underline ? @"\ul0" : @"\strike0");
                            }
                        }
                    }
                }
                _currentStyle.TextDecorations = td;
            }			
		}

		private void SetForeground(C1TextElement e, StringBuilder sb)
		{
			var b = e.Foreground as SolidColorBrush;
			if (b != null)
			{
				var clr = b.Color;
                var currentBrush = _currentStyle.Foreground as SolidColorBrush;
                // With nothing tracked yet, the baseline is transparent, so the first opaque color
                // is always written. Non-solid brushes write nothing.
                Color currentClr = currentBrush != null ? currentBrush.Color : Colors.Transparent;
				if (clr != currentClr)
				{
					_currentStyle.Foreground = e.Foreground;
					sb.AppendFormat(@"\cf{0}", GetColorKey(clr));
				}
			}
		}

		private void SetBackground(C1TextElement e, StringBuilder sb)
		{
			var b = e.Background as SolidColorBrush;
			if (b != null)
			{
				var clr = b.Color;
                var currentBrush = _currentStyle.Background as SolidColorBrush;
                Color currentClr = currentBrush != null ? currentBrush.Color : Colors.Transparent;
                if (clr != currentClr)
				{
					// Paragraph shading is tracked and written as \cbpat. A run background opens a
					// group with \highlight and is not tracked, so each run with such a background
					// opens its own group, closed in RenderContent.
					if (e is C1Paragraph)
					{
						_currentStyle.Background = e.Background;
						sb.AppendFormat(@"\cbpat{0}", GetColorKey(clr));
					}
					else if (e is C1Run)
					{
						sb.Append("{");
						sb.AppendFormat(@"\highlight{0}", GetColorKey(clr));
					}
				}
			}
		}

        private void SetVerticalAlignment(C1Run run, StringBuilder sb)
        {
            if (run != null)
            {
                var valign = run.VerticalAlignment;
                if (valign != _currentStyle.VerticalAlignment)
                {
                    _currentStyle.VerticalAlignment = valign;
                    // Baseline and any other value write \nosupersub.
                    switch (valign)
                    {
                        case C1VerticalAlignment.Super:
                            sb.Append(@"\super");
                            break;
                        case C1VerticalAlignment.Sub:
                            sb.Append(@"\sub");
                            break;
                        default:
                            sb.Append(@"\nosupersub");
                            break;
                    }
                }
            }
        }

		private void SetTextAlignment(C1Block block, StringBuilder sb, bool isTableRow=false)
		{
			var alignment = block.TextAlignment;
			if (alignment != _currentStyle.TextAlignment)
			{
				_currentStyle.TextAlignment = alignment;
                switch (alignment)
                {
                    case C1TextAlignment.Left:
                        // The same alignment becomes a row keyword for table rows and a paragraph
                        // keyword otherwise.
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
                    default:
                        break;
                }
			}
		}

        private void SetMargin(C1Block block, StringBuilder sb)
        {
            // Each side is compared with the tracked margin and written in twips when changed: a
            // 10 px bottom gives \sa150.
            var margin = GetBlockMargin(block);
			var oldMargin = _currentStyle.Margin;

            if (margin.Left != oldMargin.Left)
            {
                sb.AppendFormat(@"\li{0}", (int)(margin.Left * PIXEL_TO_TWIP));
            }
            if (margin.Top != oldMargin.Top)
            {
                sb.AppendFormat(@"\sb{0}", (int)(margin.Top * PIXEL_TO_TWIP));
            }
            if (margin.Right != oldMargin.Right)
            {
                sb.AppendFormat(@"\ri{0}", (int)(margin.Right * PIXEL_TO_TWIP));
            }
            if (margin.Bottom != oldMargin.Bottom)
            {
                sb.AppendFormat(@"\sa{0}", (int)(margin.Bottom * PIXEL_TO_TWIP));
            }
            _currentStyle.Margin = margin;
        }

        private void SetLineSpacing(C1Block block, StringBuilder sb)
        {
            var height = block.LineHeight;
			if (height != _currentStyle.LineHeight)
			{
				_currentStyle.LineHeight = height;
				// Inverse of the \slmult1 import: LineHeight 1.5 gives \sl360\slmult1.
				sb.AppendFormat(@"\sl{0}\slmult1", (int)(height * 240));
			}
		}

		private static Thickness GetBlockMargin(C1Block block)
        {
            var margin = block.Margin;
            var panning = block.Padding;
            // Margin plus padding on each side; the left side also adds the full left offset of
            // each enclosing block, so a block with 20 px inside one with 10 px gets 30 px.
            var result = new Thickness(
                margin.Left + panning.Left,
                margin.Top + panning.Top,
                margin.Right + panning.Right,
                margin.Bottom + panning.Bottom);

            var parent = block.Parent as C1Block;
			if (parent != null)
			{
				result.Left = result.Left + GetBlockMargin(parent).Left;
			}

			return result;
		}

		private int GetFontKey(FontFamily ff)
		{
			string name = ff.Source;
			// Linear search by family name; an unknown font gives key 0.
			foreach (var key in _fontTable.Keys)
			{
				if (_fontTable[key] == name)
				{
					return key;
				}
			}
			return 0;
		}

		private int GetColorKey(Color clr)
		{
			int key = _colorTable.IndexOf(clr);
			// An unknown color gives 0, the first collected color.
			return (key < 0) ? 0 : key;
		}

		private void RenderText(string text, StringBuilder sb)
		{
			for (int i = 0; i < text.Length; i++)
			{
                char c = text[i];
                switch (c)
                {
                    // Tabs and line breaks become control words; "\r\n" gives two \line words.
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
                        // Backslash and braces are escaped with a backslash.
                        sb.AppendFormat(@"\{0}", c);
                        break;
                    // Import maps \bullet to '●', so this character does not return unchanged.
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
                        if (c < 256)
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
		#endregion
	}
}
