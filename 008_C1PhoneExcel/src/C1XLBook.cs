/*
 * Holds a spreadsheet workbook in memory and moves it to and from XLSX or CSV files and streams.
 * The public Load and Save overloads resolve a file format, then either hand the first sheet to
 * CSV code or drive the OpenXml reader and writer. Loading and saving share the temporary font,
 * style, format and shared-string tables held here: StartLoad or StartSave fills them, and
 * FinishLoad or FinishSave empties them again. StartSave also applies outline collapsing, assigns
 * style indexes and gathers per-sheet extents for the writer. The class also holds the book's
 * colour palette and unit conversions, which map between palette indexes, colours, twips, pixels
 * and character widths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using System.IO;
using System.Globalization;
using System.Windows.Resources;
using C1.Phone.Excel.Tokens;

namespace C1.Phone.Excel
{
    /// <summary>
    /// Provides file loading and saving functionality for Excel files.
    /// </summary>
    public class C1XLBook : ICloneable
    {
        
        internal const int FIRSTUSERFORMAT = 176; // http://msdn.microsoft.com/en-us/library/dd922181.aspx
        internal const int MAXBIFFLEN = 8224;
        internal const bool SAVESST = true;
        /// <summary>
        /// Replaced by Reset, so it belongs to one book; Clear guarantees it holds at least one
        /// sheet.
        /// </summary>
        internal XLSheetCollection _sheets;
        /// <summary>
        /// Number format id to format code, refilled from BuiltInFormats by Reset and StartSave and
        /// emptied by FinishLoad and FinishSave.
        /// </summary>
        internal Dictionary<short, string> _formats;
        /// <summary>
        /// Shared string table; StartSave adds every non-empty string cell value, and it is cleared
        /// after each load and save.
        /// </summary>
        internal SharedStringTable _sst;
        /// <summary>
        /// Temporary style table for load and save: StartSave seeds 21 built-in entries and
        /// GetStyleIndex appends new distinct styles, so a style's position is its saved index.
        /// </summary>
        internal List<XLStyle> _styles;
        internal List<BiffExtSheet> _extSheets;
        internal List<BiffExtName> _extNames;
        /// <summary>
        /// Temporary font table; Reset and StartSave put the default font first, and FinishLoad and
        /// FinishSave clear it.
        /// </summary>
        internal List<XLFont> _fonts;
        internal XLFont _defaultFont;
        /// <summary>
        /// Character width in twips derived from the default font size; the DefaultFont setter and
        /// CharsToTwips/TwipsToChars depend on it.
        /// </summary>
        internal int _twipsPerChar;
        internal string _author;
        internal CalculationMode _calcMode;
        internal bool _use1904DateSystem;
        internal CompatibilityMode _compatibilityMode;
        internal bool _keepFormulas;
        /// <summary>
        /// True between StartLoad and FinishLoad; exposed as IsLoading.
        /// </summary>
        internal bool _loading;
        internal XLNamedRangeCollection _namedRanges; // Name
        internal FormulaCollection _formulas;
        /// <summary>
        /// Starts as (0,0); GetDpi replaces it with 96x96 on first use, so the conversions never
        /// divide by zero.
        /// </summary>
        private static Point _dpi = new Point();

        static C1XLBook() 
        {
            // Any exception from AddProviders is swallowed so that type initialization of the
            // class cannot fail.
            try
            {
                AddProviders();
            }
            catch
            {
                //nothing happens
            }
        }

        private static void AddProviders()
        {
        }

        /// <summary>
        /// Custom palette; empty means ColorFromIndex falls back to XLStyle's built-in colours.
        /// When ApplyPalette fills it, it starts with eight fixed colours unless the supplied array
        /// already began with them.
        /// </summary>
        private List<Color> _palette = new List<Color>();

        /// <summary>
        /// Initializes a new instance of the <see cref="C1XLBook"/> class.
        /// </summary>
        public C1XLBook()
        {
            // Clear runs Reset, which builds all tables and the default font, then adds one empty
            // sheet, so a new book is immediately usable.
            Clear();
            _keepFormulas = true;
            FileFormat = FileFormat.OpenXml;
        }

        /// <summary>
        /// Gets a <see cref="XLSheetCollection"/> that contains the cell
        /// data for the workbook.
        /// </summary>
        [Browsable(false)]
        public XLSheetCollection Sheets
        {
            get { return _sheets; }
        }

        /// <summary>
        /// Gets or sets the workbook's default font and size.
        /// </summary>
        public XLFont DefaultFont
        {
            get
            {
                return _defaultFont;
            }
            set
            {
                // A null assignment falls back to Arial 10, so the book always has a default font.
                if (value == null) 
                {
                    value = new XLFont("Arial", 10);
                }

                XLFont oldFont = _defaultFont;
                _defaultFont = value;

                int oldTpc = _twipsPerChar;
                // 20 twips per point times an average-character factor: Arial 10 gives
                // round(10*20*0.556)=round(111.2)=111, and a 12 pt font gives round(133.44)=133.
                _twipsPerChar = (int)Math.Round((double)(value.SizeInPoints * 20 * 0.556f));
                //If we had default font and new font has another size - need to recalculate column widths
                if (oldTpc > 0 && oldTpc != _twipsPerChar)
                {
                    foreach (XLSheet sheet in this.Sheets)
                    {
                        for (int col = 0; col < sheet.Columns.Count; col++)
                        {
                            int width = sheet.Columns[col]._width;
                            if (width > 0)
                            {
                                // Stored widths scale inversely with the new character width. From
                                // 10 pt to 12 pt, a width of 1000 becomes 1000*111/133 = 834 with
                                // integer division.
                                sheet.Columns[col]._width = width * oldTpc / _twipsPerChar;
                            }
                        }
                        for (int row = 0; row < sheet.Rows.Count; row++ )
                        {
                            // Only cells inside the sheet's column count are visited; styles still
                            // pointing at the replaced font are repointed to the new default font.
                            for (int col = 0; col < sheet.Columns.Count; col++ )
                            {
                                XLCell cell = sheet[row, col];
                                if (cell!=null)
                                {
                                    XLStyle style = cell.Style;
                                    if (style != null && style.Font == oldFont)
                                    {
                                        style.Font = _defaultFont;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }


        #region Object Model

        /// <summary>
        /// Gets or sets a value that indicates whether the component should preserve
        /// formulas when loading and saving XLS/XLSX files.
        /// </summary>
        [DefaultValue(true)]
        [Description("Specifies whether the component should preserve formulas when loading and saving XLS/XLSX files.")]
        public bool KeepFormulas
        {
            get { return _keepFormulas; }
            set { _keepFormulas = value; }
        }

        /// <summary>
        /// Clears contents of the book and creates an empty Worksheets collection.
        /// </summary>
        public void Clear()
        {
            Reset();
            // Reset leaves the sheet collection empty, so a sheet is added to keep at least one.
            Sheets.Add();
        }

        /// <summary>
        /// Gets or sets the Author field of the Excel file.
        /// </summary>
        [Browsable(false)]
        public string Author
        {
            get { return _author; }
            set { _author = value; }
        }

        /// <summary>
        /// Gets or sets the calculation mode option.
        /// </summary>
        [Browsable(false)]
        public CalculationMode CalculationMode
        {
            get { return _calcMode; }
            set { _calcMode = value; }
        }

        /// <summary>
        /// Gets the book-level defined names.
        /// </summary>
        [Browsable(false)]
        public XLNamedRangeCollection NamedRanges
        {
            get { return _namedRanges; }
        }

        

        /// <summary>
        /// Gets or sets the color palette of the book.
        /// </summary>
        [Browsable(false)]
        public Color[] Palette
        {
            // Returns a copy, so changing the array does not change the book; assign Palette to
            // apply changes.
            get { return _palette.ToArray(); }
            // Passes exist=true, so a supplied array that already starts with the eight fixed
            // colours is used as is rather than prefixed again.
            set { ApplyPalette(value, true); }
        }


        #endregion

        #region Internal
        /// <summary>
        /// Gets whether component is in the middle of loading process and protection mechanism couldn't be checked
        /// </summary>
        [Browsable(false)]
        public bool IsLoading
        {
            get { return _loading; }
        }

        /// <summary>
        /// Gets or sets what type of file does the component save XLS/XLSX files.
        /// </summary>
        [DefaultValue(CompatibilityMode.Excel2007)]
        public CompatibilityMode CompatibilityMode
        {
            get { return _compatibilityMode; }
            set { _compatibilityMode = value; }
        }


        /// <summary>
        /// Gets the XLSX storage format.
        /// </summary>
        internal FileFormat FileFormat { get; set; }

        internal int MaxRows
        {
            get { return GetMaxRows(CompatibilityMode); }
        }

        internal int MaxColumns
        {
            get { return GetMaxColumns(CompatibilityMode); }
        }

        internal int MaxStyles
        {
            get { return GetMaxStyles(CompatibilityMode); }
        }

        internal static int GetMaxRows(CompatibilityMode mode)
        {
            switch (mode)
            {
                case CompatibilityMode.NoLimits:
                    // These per-mode limits are what CheckLimits enforces before any save;
                    // NoLimits effectively removes the check.
                    return 1073741824;
                case CompatibilityMode.Excel2003:
                    return 65536;
                default:
                    return 1048576;
            }
        }

        internal static int GetMaxColumns(CompatibilityMode mode)
        {
            switch (mode)
            {
                case CompatibilityMode.NoLimits:
                    return 1073741824;
                case CompatibilityMode.Excel2003:
                    return 256;
                default:
                    return 18278;
            }
        }

        private static int GetMaxStyles(CompatibilityMode mode)
        {
            switch (mode)
            {
                case CompatibilityMode.NoLimits:
                    return 1073741824;
                case CompatibilityMode.Excel2003:
                    return 4050; //http://office.microsoft.com/en-us/excel-help/excel-specifications-and-limits-HP010342495.aspx
                default:
                    return 65536; //http://office.microsoft.com/en-us/excel-help/excel-specifications-and-limits-HP010342495.aspx
            }
        }

        private bool CheckLimits(CompatibilityMode mode)
        {
            return CheckLimits(GetMaxRows(mode), GetMaxColumns(mode), GetMaxStyles(mode));
        }

        /// <summary>
        /// Either throws ArgumentException naming the first exceeded limit or returns true, so
        /// callers' if-tests pass whenever this returns. Styles are checked first, then each
        /// sheet's rows and then columns.
        /// </summary>
        private bool CheckLimits(int maxRows, int maxCols, int maxStyles)
        {
            if (_styles.Count > maxStyles)
            {
                throw new ArgumentException(Strings.CannotSaveBookTooManyStyles);
            }
            foreach (XLSheet sheet in Sheets)
            {
                if (sheet.Rows.Count > maxRows)
                {
                    throw new ArgumentException(Strings.CannotSaveBookTooManyRows);
                }
                if (sheet.Columns.Count > maxCols)
                {
                    throw new ArgumentException(Strings.CannotSaveBookTooManyCols);
                }
            }
            return true;
        }

        private bool CheckLimits(FileFormat format)
        {
            // NoLimits on the book overrides the format; otherwise a negative format value is
            // checked against the Excel2003 limits and any other against the Excel2007 limits.
            return CheckLimits(CompatibilityMode == CompatibilityMode.NoLimits ? CompatibilityMode.NoLimits :
                (format < 0 ? CompatibilityMode.Excel2003 : CompatibilityMode.Excel2007));
        }

        #endregion

        #region File

        /// <summary>
        /// Loads an XLSX or CSV document. 
        /// </summary>
        /// <param name="fileName">Uri to the file for loading.</param>
        public void Load(string fileName)
        {
            // The format comes from the file extension via GetFileFormat.
            Load(fileName, GetFileFormat(fileName));
        }

        /// <summary>
        /// Loads an XLSX or CSV document. 
        /// </summary>
        /// <param name="fileName">Uri to the file for loading.</param>
        /// <param name="fillSheets">Indicates whether the component should fill the sheets spreadsheet or load the data in the workbook only. Allows the user to lazy load the workbook. </param>
        public void Load(string fileName, bool fillSheets)
        {
            Load(fileName, GetFileFormat(fileName), fillSheets);
        }


        /// <summary>
        /// Loads an XLSX or CSV document. 
        /// </summary>
        /// <param name="fileName">Uri to the file for loading.</param>
        /// <param name="format">Format of the stored data.</param>
        public void Load(string fileName, FileFormat format)
        {
            Load(fileName, format, true);
        }

        /// <summary>
        /// Loads an XLSX or CSV document. 
        /// </summary>
        /// <param name="fileName">Uri to the file for loading.</param>
        /// <param name="format">Format of the stored data.</param>
        /// <param name="fillSheets">Indicates whether the component should fill the sheets spreadsheet or load the data in the workbook only. Allows the user to lazy load the workbook. </param>
        public void Load(string fileName, FileFormat format, bool fillSheets)
        {
            // CSV loads only into the first sheet and does not reset the book; formats other than
            // CSV, OpenXml and OpenXmlTemplate do nothing.
            switch (format)
            {
                case FileFormat.Csv:
                    if (Sheets.Count > 0)
                    {
                        Sheets[0].LoadCsv(fileName);
                    }
                    break;
                case FileFormat.OpenXml:
                case FileFormat.OpenXmlTemplate:
                    LoadInternalOpenXml(fileName, fillSheets);
                    break;
            }
        }


        /// <summary>
        /// Saves an XLSX or CSV document.
        /// </summary>
        /// <param name="fileName">Uri to the file for saving.</param>
        public void Save(string fileName)
        {
            Save(fileName, GetFileFormat(fileName));
        }

        /// <summary>
        /// Saves an XLSX or CSV document.
        /// </summary>
        /// <param name="fileName">Uri to the file for saving.</param>
        /// <param name="format">Format of the stored data.</param>
        public void Save(string fileName, FileFormat format)
        {
            // CheckLimits throws when the book exceeds the target limits, so nothing is written in
            // that case.
            if (CheckLimits(format))
            {
                // The chosen format is recorded on the book before writing starts.
                FileFormat = format;

                switch (format)
                {
                    case FileFormat.Csv:
                        if (Sheets.Count > 0)
                        {
                            // CSV saving writes only the first sheet, visible or not.
                            Sheets[0].SaveCsv(fileName);
                        }
                        break;
                    case FileFormat.OpenXml:
                    case FileFormat.OpenXmlTemplate:
                        SaveInternalOpenXml(fileName);
                        break;
                }
            }
        }

        /// <summary>
        /// Loads an XLSX or CSV document. 
        /// </summary>
        /// <param name="stream">Stream for loading.</param>
        public void Load(Stream stream)
        {
            // Stream overloads have no extension to inspect, so they default to OpenXml.
            Load(stream, FileFormat.OpenXml, true);
        }

        /// <summary>
        /// Loads an XLSX or CSV document. 
        /// </summary>
        /// <param name="stream">Stream for loading.</param>
        /// <param name="fillSheets">Indicates whether the component should fill the sheets spreadsheet or load the data in the workbook only. Allows the user to lazy load the workbook. </param>
        public void Load(Stream stream, bool fillSheets)
        {
            Load(stream, FileFormat.OpenXml, fillSheets);
        }

        /// <summary>
        /// Loads an XLSX or CSV document. 
        /// </summary>
        /// <param name="stream">Stream for loading.</param>
        /// <param name="format">Format of the stored data.</param>
        public void Load(Stream stream, FileFormat format)
        {
            Load(stream, format, true);
        }

        /// <summary>
        /// Loads an XLSX or CSV document. 
        /// </summary>
        /// <param name="stream">Stream for loading.</param>
        /// <param name="format">Format of the stored data.</param>
        /// <param name="fillSheets">Indicates whether the component should fill the sheets spreadsheet or load the data in the workbook only. Allows the user to lazy load the workbook. </param>
        public void Load(Stream stream, FileFormat format, bool fillSheets)
        {
            switch (format)
            {
                case FileFormat.Csv:
                    if (Sheets.Count > 0)
                    {
                        Sheets[0].LoadCsv(stream);
                    }
                    break;
                case FileFormat.OpenXml:
                case FileFormat.OpenXmlTemplate:
                    LoadInternalOpenXml(stream, fillSheets);
                    break;
            }
        }



        /// <summary>
        /// Saves an XLSX or CSV document.
        /// </summary>
        /// <param name="stream">Stream for saving.</param>
        public void Save(Stream stream)
        {
            Save(stream, FileFormat.OpenXml);
        }

        /// <summary>
        /// Saves an XLSX or CSV document.
        /// </summary>
        /// <param name="stream">Stream for saving.</param>
        /// <param name="format">Format of the stored data.</param>
        public void Save(Stream stream, FileFormat format)
        {
            if (CheckLimits(format))
            {
                FileFormat = format;

                switch (format)
                {
                    case FileFormat.Csv:
                        if (Sheets.Count > 0)
                        {
                            Sheets[0].SaveCsv(stream);
                        }
                        break;
                    case FileFormat.OpenXml:
                    case FileFormat.OpenXmlTemplate:
                        SaveInternalOpenXml(stream);
                        break;
                }
            }
        }
        #endregion

        #region unit conversion
        /// <summary>
        /// Converts pixels to twips.
        /// </summary>
        /// <param name="pix">The pixel number.</param>
        /// <returns>The twips number.</returns>
        public static int PixelsToTwips(double pix)
        {
            Point dpi = GetDpi();
            // 1440 twips per inch at 96 DPI gives 15 twips per pixel, so 10 pixels become 150
            // twips; the result is truncated toward zero.
            return (int)(pix * 1440 / dpi.X);
        }

        /// <summary>
        /// Converts twips to pixels.
        /// </summary>
        /// <param name="twip">The twips number.</param>
        /// <returns>The pixel number.</returns>
        public static int TwipsToPixels(double twip)
        {
            Point dpi = GetDpi();
            // The inverse of PixelsToTwips: 150 twips at 96 DPI gives 10 pixels, truncated.
            return (int)(twip / 1440 * dpi.X);
        }

        private static Point GetDpi()
        {
            if (_dpi.X == 0)
            {
                _dpi = new Point(96, 96);
            }
            return _dpi;
        }

        #endregion

        #region ICloneable members

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Clones a book.
        /// </summary>
        /// <returns>Returns a clone of the book.</returns>
        public C1XLBook Clone()
        {
            // MemberwiseClone copies field values, so the copy and the source refer to the same
            // collections until a field is replaced. Sheets and named ranges are replaced below
            // with clones bound to the new book.
            C1XLBook wb = (C1XLBook)MemberwiseClone();

            wb._styles.Clear();
            foreach (XLStyle xfs in _styles)
            {
                wb._styles.Add(xfs.Clone(wb));
            }

            _fonts.Clear();

            wb._sheets = Sheets.Clone(wb);
            wb._namedRanges = NamedRanges.Clone(wb);
            return wb;
        }
        #endregion

        // resets all internal fields.
        internal void Reset()
        {
            // Creates every table afresh and restores the defaults. _sheets is replaced before
            // DefaultFont is set, so the setter's width rescaling runs over no sheets.
            _sst = new SharedStringTable(this);

            _styles = new List<XLStyle>();
            _extSheets = new List<BiffExtSheet>();
            _extNames = new List<BiffExtName>();

            _sheets = new XLSheetCollection(this);
            _namedRanges = new XLNamedRangeCollection(this);
            _formulas = new FormulaCollection(this);

            _calcMode = CalculationMode.Auto;
            _use1904DateSystem = false;

            // Goes through the DefaultFont setter so that _twipsPerChar is recomputed together
            // with the font.
            DefaultFont = new XLFont("Arial", 10);

            _formats = new Dictionary<short, string>();
            IDictionary listFormats = BuiltInFormats.GetFormats();
            foreach (short key in listFormats.Keys)
            {
                _formats[key] = listFormats[key].ToString();
            }

            _fonts = new List<XLFont>();
            // The default font always takes the first slot of the font table.
            _fonts.Add(_defaultFont);
        }

        internal int TwipsPerChar
        {
            get { return _twipsPerChar; }
        }

        /// <summary>
        /// Converts a character count to twips, rounded down to a multiple of 15 twips, which is
        /// one pixel at 96 DPI. With TwipsPerChar 111 and value 10:
        /// ch=(2560-9216/111)/256=(2560-83)/256=9, dig=111/72≈1.5417, and trunc(9*1.5417)=13, so
        /// the result is 13*15=195.
        /// </summary>
        internal int CharsToTwips(int value)
        {
            decimal dig = (decimal)TwipsPerChar / 72;
            int ch = (256 * value - 9216 / TwipsPerChar) / 256;
            int tw = (int)Math.Truncate(ch * dig) * 15;

            return tw;
        }

        internal int TwipsToChars(int value)
        {
            decimal dig = (decimal)TwipsPerChar / 72;
            // The inverse estimate of CharsToTwips: for 1440 twips with TwipsPerChar 111,
            // 138240/1.5417/1440≈62.27, plus 3*dig/4≈1.156, truncates to 63.
            return (int)Math.Truncate(value * 96 / dig / 1440 + 3 * dig / 4);
        }

        internal static void Throw(string msg)
        {
            Throw(msg, false);
        }

        /// <summary>
        /// badArgument selects ArgumentException; otherwise FormatException is thrown, which marks
        /// bad file content.
        /// </summary>
        internal static void Throw(string msg, bool badArgument)
        {
            if (badArgument == true)
            {
                throw new ArgumentException(msg);
            }
            else
            {
                throw new FormatException(msg);
            }
        }

        internal static int GetCodePage(CultureInfo ci)
        {
            // Maps a culture name to a Windows code page. Exact names come first, then any other
            // "zh" culture maps to 950 and any "ar" culture to 1256; for example "zh-Hans" gives
            // 936 but "zh-TW" gives 950, and unlisted cultures get 1250.
            switch (ci.Name)
            {
                case "th-TH":
                    return 874;
                case "ja-JP":
                    return 932;
                case "zh-Hans":
                    return 936;
                case "ko-KR":
                    return 949;
                case "ru-RU":
                    return 1251;
                case "el-GR":
                    return 1253;
                case "tr-TR":
                    return 1254;
                case "he-IL":
                    return 1255;
                case "vi-VN":
                    return 1258;
                default:
                    if (ci.Name.StartsWith("zh"))
                    {
                        return 950;
                    }
                    if (ci.Name.StartsWith("ar"))
                    {
                        return 1256;
                    }

                    return 1250;
            }
        }

        internal Color ColorFromIndex(int index)
        {
            // Indexes 64, 65, 80 and 32767 are system colours and are resolved before the palette,
            // and IndexFromColor returns the same indexes.
            if (index == 64)
            {//WindowColor
                return XLStyle.GetSysColor(SystemColors.WindowColor);
            }
            if (index == 65)
            {//WindowFrameColor
                return XLStyle.GetSysColor(SystemColors.WindowFrameColor);
            }
            if (index == 32767)
            {//WindowTextColor
                return XLStyle.GetSysColor(SystemColors.WindowTextColor);
            }
            if (index == 80)
            {//InfoColor
                return XLStyle.GetSysColor(SystemColors.InfoColor);
            }

            // Index 0 is checked before the palette, so it always yields transparent white and
            // palette entry 0 is never returned here.
            if (index == 0)
            {//Transparent
                return Color.FromArgb(0, 255, 255, 255);
            }

            // The palette entry's RGB is returned fully opaque, since the fixed entries are stored
            // with alpha 0. With the eight fixed colours followed by user colours, index 10
            // returns the third user colour.
            if (Palette != null && index < Palette.Length)
            {//apply palette
                return Color.FromArgb(255, Palette[index].R, Palette[index].G, Palette[index].B);
            }

            return XLStyle.ColorFromIndex(index);
        }

        internal short IndexFromColor(Color color)
        {
            if (XLStyle.IsSysColor(color,SystemColors.WindowColor)) 
            {//WindowColor
                return 64;
            }
            if (XLStyle.IsSysColor(color, SystemColors.WindowFrameColor)) 
            {//WindowFrameColor
                return 65;
            }
            if (XLStyle.IsSysColor(color, SystemColors.WindowTextColor)) 
            {//WindowTextColor
                return 32767;
            }
            if (XLStyle.IsSysColor(color, SystemColors.InfoColor)) 
            {//InfoColor
                return 80;
            }

            // Transparent colours map to 64, the same index as the window colour.
            if (XLStyle.IsTransparent(color))
            {
                return 64;
            }

            if (Palette != null)
            {
                // Searching from the end makes later entries win when several share the same RGB;
                // alpha is ignored in the comparison.
                for (int i = Palette.Length - 1; i >= 0; i--)
                {
                    if (color.R == Palette[i].R && color.G == Palette[i].G && color.B == Palette[i].B)
                    {
                        return (short)i;
                    }
                }
            }
            // Colours not in the custom palette, or any colour when the palette is empty, use
            // XLStyle's built-in mapping.
            return XLStyle.IndexFromColor(color);

        }

        //Changes style palette
        internal void ApplyPalette(Color[] palette, bool exist)
        {
            _palette.Clear();
            // A null or empty array leaves the palette empty, which sends all lookups to XLStyle's
            // built-in colours, and the reapply step below is skipped.
            if (palette == null || palette.Length == 0)
            {
                return;
            }

            //First 8 colors always exist 
            List<Color> fixedcolors = new List<Color>();
            fixedcolors.Add(Color.FromArgb(0, 0, 0, 0));//black
            fixedcolors.Add(Color.FromArgb(0, 255, 255, 255));//white
            fixedcolors.Add(Color.FromArgb(0, 255, 0, 0));//red
            fixedcolors.Add(Color.FromArgb(0, 0, 255, 0));//green
            fixedcolors.Add(Color.FromArgb(0, 0, 0, 255));//blue
            fixedcolors.Add(Color.FromArgb(0, 255, 255, 0));//yellow
            fixedcolors.Add(Color.FromArgb(0, 255, 0, 255));//magenta
            fixedcolors.Add(Color.FromArgb(0, 0, 255, 255));//cyan

            int i;
            if (exist == true)
            {
                // Color equality includes alpha, so a supplied array counts as already starting
                // with the fixed colours only if its first eight entries match them including
                // alpha 0. A shorter array always gets the prefix.
                for (i = 0; i < fixedcolors.Count; i++)
                {
                    if (i >= palette.Length || fixedcolors[i] != palette[i])
                    {
                        exist = false;
                        break;
                    }
                }
            }

            if (exist == false)
            {
                _palette.AddRange(fixedcolors);
            }

            _palette.AddRange(palette);

            //Reapply colors: for fonts
            foreach (XLFont font in _fonts)
            {
                // A colour is remapped only when it exactly equals XLStyle's built-in colour for
                // its own index, so colours set as indexed colours follow the new palette and
                // other custom colours are kept.
                if (!XLStyle.IsTransparent(font.Color))
                {
                    short index = XLStyle.IndexFromColor(font.Color);
                    if (font.Color == XLStyle.ColorFromIndex(index))
                    {
                        font.Color = ColorFromIndex(index);
                    }
                }
            }

            //Reapply colors: for cell styles
            foreach (XLStyle style in _styles)
            {
                if (!XLStyle.IsTransparent(style.ForeColor))
                {
                    short index = XLStyle.IndexFromColor(style.ForeColor);
                    if (style.ForeColor == XLStyle.ColorFromIndex(index))
                    {
                        style.ForeColor = ColorFromIndex(index);
                    }
                }
                if (!XLStyle.IsTransparent(style.BackColor))
                {
                    short index = XLStyle.IndexFromColor(style.BackColor);
                    if (style.BackColor == XLStyle.ColorFromIndex(index))
                    {
                        style.BackColor = ColorFromIndex(index);
                    }
                }
                if (!XLStyle.IsTransparent(style.PatternColor))
                {
                    short index = XLStyle.IndexFromColor(style.PatternColor);
                    if (style.PatternColor == XLStyle.ColorFromIndex(index))
                    {
                        style.PatternColor = ColorFromIndex(index);
                    }
                }
            }
        }

        private static FileFormat GetFileFormat(string fileName)
        {
            // Matching is case-insensitive; ".zip" and unknown or missing extensions are treated
            // as OpenXml.
            switch (Path.GetExtension(fileName).ToLower())
            {
                case ".csv":
                    return FileFormat.Csv;
                case ".xlsx":
                case ".zip":
                    return FileFormat.OpenXml;
                case ".xltx":
                    return FileFormat.OpenXmlTemplate;
            }

            return FileFormat.OpenXml;
        }

        private void LoadInternalOpenXml(String fileName, bool fillSheets)
        {
            // Loading OpenXml resets the compatibility mode, so a NoLimits setting does not
            // survive a load.
            _compatibilityMode = CompatibilityMode.Excel2007;
            var reader = new OpenXmlReader(this);
            reader.Load(fileName, fillSheets);
        }

        private void LoadInternalOpenXml(Stream stream, bool fillSheets)
        {
            _compatibilityMode = CompatibilityMode.Excel2007;
            var reader = new OpenXmlReader(this);
            reader.Load(stream, fillSheets);
        }

        internal void StartLoad()
        {
            _loading = true;
            // Reset rebuilds the book, and the temporary tables are then emptied, including the
            // default font slot and built-in formats filled by Reset, so they hold only what the
            // file supplies.
            Reset();

            _fonts.Clear();
            _sst.Clear();
            _styles.Clear();
        }

        internal void FinishLoad()
        {
            // Requires at least one style from the load; the first style's font becomes the book
            // default, which also rescales column widths if the size changed.
            XLStyle defaultStyle = _styles[0];
            DefaultFont = defaultStyle.Font;

            // The temporary tables are dropped once loading is done; _formulas.Fill runs with null
            // here and after every save.
            _fonts.Clear();
            _formats.Clear();
            _sst.Clear();
            _styles.Clear();
            _formulas.Fill(null);

            _loading = false;
        }

        private void SaveInternalOpenXml(string fileName)
        {
            var writer = new OpenXmlWriter(this);
            // StartSave must run before writer.Save, because it fills writer.Prepares and the
            // style, font and string tables the writer uses.
            StartSave(writer.Prepares);
            writer.Save(fileName);
            FinishSave();
        }

        private void SaveInternalOpenXml(Stream stream)
        {
            var writer = new OpenXmlWriter(this);
            StartSave(writer.Prepares);
            writer.Save(stream);
            FinishSave();
        }

        private void StartSave(List<OpenXmlWriter.Prepare> prepares)
        {
            // The checks require at least one sheet and at least one visible sheet; both failures
            // throw ArgumentException through Throw.
            if (Sheets.Count == 0)
            {
                Throw(Strings.CannotSaveEmptyBook, true);
            }
            bool hasSheets = false;
            foreach (XLSheet sheet in Sheets)
            {
                if (sheet.Visible)
                {
                    hasSheets = true;
                    break;
                }
            }
            if (!hasSheets)
            {
                Throw(Strings.CannotSaveWithoutSheets, true);
            }
            IDictionary formats = BuiltInFormats.GetFormats();
            _formats.Clear();
            foreach (short key in formats.Keys)
            {
                _formats[key] = formats[key].ToString();
            }

            // Five copies of the default font fill the leading font slots before other fonts are
            // added.
            _fonts.Clear();
            _fonts.Add(_defaultFont);
            _fonts.Add(_defaultFont);
            _fonts.Add(_defaultFont);
            _fonts.Add(_defaultFont);
            _fonts.Add(_defaultFont);

            _styles.Clear();
            // Seeds 21 fixed style entries (5 + 10 + 6), so styles that GetStyleIndex adds for
            // columns, rows and cells get indexes from 21 upward.
            _styles.Add(new XLStyle(this, 0, 0, -11, 252));//Default
            _styles.Add(new XLStyle(this, 1, 0, -11, 8));//= vs Comma
            _styles.Add(new XLStyle(this, 1, 0, -11, 8));//= vs Comma
            _styles.Add(new XLStyle(this, 2, 0, -11, 8));//= vs Currency
            _styles.Add(new XLStyle(this, 2, 0, -11, 8));//= vs Currency

            for (int s = 5; s <= 14; s++)
                _styles.Add(new XLStyle(this, 0, 0, -11, 8));
            _styles.Add(new XLStyle(this, 0, 0, 1, 0));//Hyperlink
            _styles.Add(new XLStyle(this, 1, 43, -11, 4));//= vs Comma 43
            _styles.Add(new XLStyle(this, 1, 41, -11, 4));//= vs Comma 41
            _styles.Add(new XLStyle(this, 1, 44, -11, 4));//= vs Comma 44
            _styles.Add(new XLStyle(this, 1, 42, -11, 4));//= vs Comma 42
            _styles.Add(new XLStyle(this, 1, 9, -11, 4));//Percent

            _sst.Clear();
            List<Token> ref3Ds = new List<Token>();
            short sheetSave = 0;
            _extSheets.Clear();
            // Registers one external-sheet entry per visible sheet, numbered 0, 1, 2 and so on
            // over visible sheets only, so hidden sheets take no number.
            for (int i = 0; i < Sheets.Count; i++)
            {
                if (Sheets[i].Visible)
                {
                    BiffExtSheet.Add(this, sheetSave);
                    sheetSave++;
                }
            }

            int selectIndex = Sheets.SelectedIndex;
            // A hidden selected sheet is moved to the first visible one, which the earlier check
            // guarantees exists.
            if (selectIndex > -1 && selectIndex < Sheets.Count && Sheets[selectIndex].Visible == false)
            {
                for (int i = 0; i < Sheets.Count; i++)
                {
                    if (Sheets[i].Visible)
                    {
                        Sheets.SelectedIndex = i;
                        break;
                    }
                }
            }

            foreach (XLSheet sheet in _sheets)
            {
                if (prepares != null)
                {
                    prepares.Add(new OpenXmlWriter.Prepare(sheet));
                }
                // -1 means the scan is not inside a collapsed group; otherwise it holds the level
                // of the collapsed column that opened the group.
                int outlineLevel = -1;
                for (int colIndex = 0; colIndex < sheet.Columns.Count; colIndex++)
                {
                    XLColumn column = sheet.Columns[colIndex];
                    if (column != null)
                    {
                        // A column at or above the recorded level ends the group; deeper columns
                        // while a group is open are hidden.
                        if (column.OutlineLevel <= outlineLevel)
                        {
                            outlineLevel = -1;
                        }
                        else if (outlineLevel >= 0)
                        {
                            column.Visible = false;
                        }
                        if (outlineLevel == -1 && column.Collapsed)
                        {
                            outlineLevel = column.OutlineLevel;
                            // With summary columns on the right, the collapsed column closes its
                            // group. For levels 0,1,1,0 with column 3 collapsed, the walk back
                            // hides columns 2 and 1 and stops at column 0. Without OutlinesRight,
                            // the group lies after the collapsed column and is hidden by the
                            // forward scan instead.
                            if (sheet.OutlinesRight)
                            {
                                int index = colIndex;
                                while (true)
                                {
                                    index--;
                                    if (index < 0)
                                    {
                                        break;
                                    }
                                    XLColumn item = sheet.Columns[index];
                                    if (item == null || item.OutlineLevel <= outlineLevel)
                                    {
                                        break;
                                    }
                                    item.Visible = false;
                                }
                                outlineLevel = -1;
                            }
                        }
                        // Every non-null column gets a style index, and a null style maps to 0.
                        column._ixfe = GetStyleIndex(column.Style);
                        if (prepares != null && column.PageBreak)
                        {
                            prepares[prepares.Count - 1].ColBreaks.Add(colIndex);
                        }
                    }
                }
                outlineLevel = -1;
                // Rows use the same group-hiding logic as columns, with OutlinesBelow deciding
                // whether the group lies above the collapsed row.
                for (int row = 0; row < sheet.Rows.Count; row++)
                {
                    XLRow xlrow = sheet.Rows[row];
                    if (xlrow != null)
                    {
                        if (xlrow.OutlineLevel <= outlineLevel)
                        {
                            outlineLevel = -1;
                        }
                        else if (outlineLevel >= 0)
                        {
                            xlrow.Visible = false;
                        }
                        if (outlineLevel == -1 && xlrow.Collapsed)
                        {
                            outlineLevel = xlrow.OutlineLevel;
                            if (sheet.OutlinesBelow)
                            {
                                int index = row;
                                while (true)
                                {
                                    index--;
                                    if (index < 0)
                                    {
                                        break;
                                    }
                                    XLRow item = sheet.Rows[index];
                                    if (item == null || item.OutlineLevel <= outlineLevel)
                                    {
                                        break;
                                    }
                                    item.Visible = false;
                                }
                                outlineLevel = -1;
                            }
                        }
                        if (prepares != null && xlrow.PageBreak)
                        {
                            prepares[prepares.Count - 1].RowBreaks.Add(row);
                        }

                        int rowcount = xlrow._cells != null ? xlrow._cells.Count : 0;

                        // Rows with no cells, no own style, default height -1 and visible are
                        // skipped entirely, so they get no style index and no extent entry.
                        if (rowcount != 0 || xlrow._style != null || xlrow.Height != -1 || !xlrow.Visible)
                        {//skip rows without styles
                            if (xlrow._style != null)
                            {
                                xlrow._ixfe = GetStyleIndex(xlrow.Style);
                            }

                            // firstCol starts past the last cell and colsWithData at 0; they
                            // become the lowest and highest column that hold content.
                            int firstCol = rowcount, colsWithData = 0;
                            for (int col = 0; col < rowcount; col++)
                            {
                                XLCell cell = sheet.GetCell(row, col);

                                if (cell != null)
                                {
                                    // Every non-null cell gets a style index, even one without a
                                    // value.
                                    cell._ixfe = GetStyleIndex(cell.Style);
                                    if (cell.Value != null)
                                    {
                                        if (cell.Value is string && ((string)cell.Value).Length > 0)
                                        {
                                            string s = (string)cell.Value;
                                            if (s.StartsWith("{\\rtf1"))//it's rtf
                                            {
                                                var rtf = new XLRichText(this);
                                                rtf.Rtf = s;
                                            }
                                            _sst.Add(s);
                                        }
                                    }
                                    // Formulas are processed only when no prepare list is passed.
                                    if (prepares == null && cell._formula != null)
                                    {
                                        // A formula without a sheet is bound to this sheet and
                                        // parsed from its stored value; if parsing throws, the
                                        // formula is dropped and the rest of this cell's
                                        // processing is skipped.
                                        if (cell._formula.Sheet == null)
                                        {
                                            cell._formula.Sheet = sheet;
                                            try
                                            {
                                                cell._formula.Text = (string)cell._formula.Value;
                                            }
                                            catch (Exception)
                                            {
                                                cell._formula = null;
                                                continue;
                                            }
                                        }
                                        // 3D references are collected so that their external-sheet
                                        // indexes can be assigned after all sheets are scanned.
                                        foreach (Token token in cell._formula.Tokens)
                                        {
                                            if (token is Reference3DToken) 
                                                ref3Ds.Add(token);
                                        }
                                    }
                                    if (prepares != null)
                                    {
                                        var prepare = prepares[prepares.Count - 1];//do not allocate memory
                                        // A cell counts toward the sheet extent if it has a value
                                        // other than a WriteableBitmap, a hyperlink, a formula, or
                                        // a style that is not a style XF.
                                        if (cell.Value != null && !(cell.Value is System.Windows.Media.Imaging.WriteableBitmap)
                                            || cell.Hyperlink != null || cell._formula != null || (cell.Style != null && !cell.Style.IsStyleXF))
                                        {
                                            if (row < prepare.MinRow) prepare.MinRow = row;
                                            if (col < prepare.MinCol) prepare.MinCol = col;
                                            if (row > prepare.MaxRow) prepare.MaxRow = row;
                                            if (col > prepare.MaxCol) prepare.MaxCol = col;

                                            if (col < firstCol) firstCol = col;
                                            if (col > colsWithData) colsWithData = col;
                                        }
                                    }
                                }
                            }

                            // If the row has no content cells, firstCol is still the cell count
                            // and exceeds colsWithData, so both become 0. colsWithData is the last
                            // data column's index, not a count.
                            if (firstCol > colsWithData) firstCol = colsWithData;
                            if (prepares != null)
                            {
                                prepares[prepares.Count - 1].Extrimes.Add(new OpenXmlWriter.Extreme(row, firstCol, colsWithData));
                            }
                        }
                    }
                }

                if (prepares != null)
                {
                    prepares[prepares.Count - 1].Done();
                }
            }

            foreach (Token eval in ref3Ds)
            {
                // Area tokens register a span of sheets and other 3D references register a single
                // sheet, and each stores the index that BiffExtSheet.Add returns.
                if(eval is Area3DToken)
                {
                    Area3DToken ap = (Area3DToken)eval;
                    ap.ExtSheetIndex = BiffExtSheet.Add(this, ap.SheetIndex, ap.SheetIndexLast);
                }
                else if (eval is Reference3DToken)
                {
                    Reference3DToken rp = (Reference3DToken)eval;
                    rp.ExtSheetIndex = BiffExtSheet.Add(this, rp.SheetIndex);
                }
            }

            foreach (XLNamedRange namedRange in NamedRanges)
            {
                foreach (XLCellRange item in namedRange.CellRanges)
                {
                    // Every cell range of a named range gets the index for the named range's own
                    // CellRange sheet span, not for its own sheets.
                    item.ExtSheetIndex = BiffExtSheet.Add(this, namedRange.CellRange.SheetFrom, namedRange.CellRange.SheetTo);
                }   
            }



        }

        private void FinishSave()
        {
            // Clears the same temporary tables as FinishLoad, but keeps the default font.
            _fonts.Clear();
            _formats.Clear();
            _sst.Clear();
            _styles.Clear();
            _formulas.Fill(null);
        }

        private int GetStyleIndex(XLStyle style)
        {
            // Deduplicates by Equals, so equal styles share one saved index; a null style always
            // maps to index 0.
            int index = GetExistingStyleIndex(style);
            if (index >= 0)
            {
                return index;
            }

            _styles.Add(style);
            return (_styles.Count - 1);
        }

        private int GetExistingStyleIndex(XLStyle style)
        {
            if (style == null)
            {
                return 0;
            }
            // UpdateBiff runs on the style before it is compared, so the comparison uses its
            // current state for this book.
            style.UpdateBiff(this);
            for (int i = 0; i < _styles.Count; i++)
            {
                if (style.Equals(_styles[i]))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
