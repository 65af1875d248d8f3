using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.ComponentModel;

namespace FennoRa.Excel
{
	/// <summary>
	/// Represents an Excel workbook.
	/// </summary>
	public class C1XLBook : ICloneable
	{

		static C1XLBook()
		{
			// Any exception from registering providers is ignored so that type initialization
			// cannot fail.
			try
			{
				AddProviders();
			}
			catch
			{
			}
		}

		static void AddProviders()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1XLBook"/> class.
		/// </summary>
		public C1XLBook()
		{
			// Clear runs Reset and adds the first sheet before the format and formula options are
			// set.
			Clear();
			_keepFormulas = true;
			this.FileFormat = FileFormat.OpenXml;
		}

		internal int MaxRows
		{
			get { return GetMaxRows(this.CompatibilityMode); }
		}

		internal int MaxColumns
		{
			get { return GetMaxColumns(this.CompatibilityMode); }
		}

		internal int MaxStyles
		{
			get { return GetMaxStyles(this.CompatibilityMode); }
		}

		internal static int GetMaxRows(CompatibilityMode mode)
		{
			switch (mode)
			{
				case CompatibilityMode.NoLimits:
					return 1073741824;
				case CompatibilityMode.Excel2003:
					return 65536;
				case CompatibilityMode.Excel2007:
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
				case CompatibilityMode.Excel2007:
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
					return 4050;
				case CompatibilityMode.Excel2007:
				default:
					return 65536;
			}
		}

		private bool CheckLimits(CompatibilityMode mode)
		{
			return CheckLimits(GetMaxRows(mode), GetMaxColumns(mode), GetMaxStyles(mode));
		}

		/// <summary>
		/// Throws ArgumentException on the first limit exceeded, so a true result only means every
		/// check passed; callers never see false.
		/// </summary>
		private bool CheckLimits(int maxRows, int maxCols, int maxStyles)
		{
			// The style count is checked before any sheet, so a book over both limits reports the
			// style error.
			if (_styles.Count > maxStyles)
			{
				throw new ArgumentException(Strings.CannotSaveBookTooManyStyles);
			}
			foreach (XLSheet s in Sheets)
			{
				if (s.Rows.Count > maxRows)
				{
					throw new ArgumentException(Strings.CannotSaveBookTooManyRows);
				}
				if (s.Columns.Count > maxCols)
				{
					throw new ArgumentException(Strings.CannotSaveBookTooManyCols);
				}
			}
			return true;
		}

		private bool CheckLimits(FileFormat format)
		{
			var cm = this.CompatibilityMode;
			if (cm != CompatibilityMode.NoLimits)
			{
				// Any mode other than NoLimits is replaced by the limit set the target format
				// implies: formats ordered before OpenXml are checked against Excel2003 limits,
				// OpenXml and later against Excel2007 limits.
				cm = (int)format < (int)FileFormat.OpenXml ? CompatibilityMode.Excel2003 : CompatibilityMode.Excel2007;
			}
			return CheckLimits(cm);
		}

		#region Load/save Excel files (full size Xaml only)
		/// <summary>
		/// Loads an Excel book.
		/// </summary>
		/// <param name="fileName">Name of file to open.</param>
		public void Load(string fileName)
		{
			Load(fileName, GetFileFormat(fileName), true);
		}

		/// <summary>
		/// Loads an Excel book.
		/// </summary>
		/// <param name="fileName">Name of file to open.</param>
		/// <param name="fillSheets">
		/// Indicates whether to fill <see cref="Sheets"/> collection.
		/// If it's true, LazyLoadSheet property of loaded sheets will be set to false.
		/// </param>
		public void Load(string fileName, bool fillSheets)
		{
			Load(fileName, GetFileFormat(fileName), fillSheets);
		}

		/// <summary>
		/// Loads an Excel book.
		/// </summary>
		/// <param name="fileName">Name of file to open.</param>
		/// <param name="format">File format.</param>
		public void Load(string fileName, FileFormat format)
		{
			Load(fileName, format, true);
		}

		/// <summary>
		/// Loads an Excel book.
		/// </summary>
		/// <param name="fileName">Name of file to open.</param>
		/// <param name="format">File format.</param>
		/// <param name="fillSheets">
		/// Indicates whether to fill <see cref="Sheets"/> collection.
		/// If it's true, LazyLoadSheet property of loaded sheets will be set to false.
		/// </param>
		public void Load(string fileName, FileFormat format, bool fillSheets)
		{
			// CSV loads into the first existing sheet only, and formats with no case here are
			// ignored without error.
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
		/// Saves an Excel file.
		/// </summary>
		/// <param name="fileName">Name of file to open.</param>
		public void Save(string fileName)
		{
			Save(fileName, GetFileFormat(fileName));
		}

		/// <summary>
		/// Saves an Excel file.
		/// </summary>
		/// <param name="fileName">Name of file to open.</param>
		/// <param name="format">File format.</param>
		public void Save(string fileName, FileFormat format)
		{
			// Limits are checked before FileFormat is changed, so a book that is too large keeps
			// its previous format.
			if (CheckLimits(format))
			{
				this.FileFormat = format;
				switch (format)
				{
					case FileFormat.Csv:
						if (Sheets.Count > 0)
						{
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
		/// Loads an Excel book from a stream.
		/// </summary>
		/// <param name="stream">The stream where the book is loaded from.</param>
		public void Load(Stream stream)
		{
			Load(stream, FileFormat.OpenXml, true);
		}

		/// <summary>
		/// Loads an Excel book from a stream.
		/// </summary>
		/// <param name="stream">The stream where the book is loaded from.</param>
		/// <param name="fillSheets">
		/// Indicates whether to fill <see cref="Sheets"/> collection.
		/// If it's true, LazyLoadSheet property of loaded sheets will be set to false.
		/// </param>
		public void Load(Stream stream, bool fillSheets)
		{
			Load(stream, FileFormat.OpenXml, fillSheets);
		}

		/// <summary>
		/// Loads an Excel book from a stream.
		/// </summary>
		/// <param name="stream">The stream where the book is loaded from.</param>
		/// <param name="format">File format.</param>
		public void Load(Stream stream, FileFormat format)
		{
			Load(stream, format, true);
		}

		/// <summary>
		/// Loads an Excel book from a stream.
		/// </summary>
		/// <param name="stream">The stream where the book is loaded from.</param>
		/// <param name="format">File format.</param>
		/// <param name="fillSheets">
		/// Indicates whether to fill <see cref="Sheets"/> collection.
		/// If it's true, LazyLoadSheet property of loaded sheets will be set to false.
		/// </param>
		public void Load(Stream stream, FileFormat format, bool fillSheets)
		{
			// Only OpenXml is read from a stream; OpenXmlTemplate is not handled here, unlike the
			// file overload.
			switch (format)
			{
				case FileFormat.Csv:
					if (Sheets.Count > 0)
					{
						Sheets[0].LoadCsv(stream);
					}
					break;

				case FileFormat.OpenXml:
					LoadInternalOpenXml(stream, fillSheets);
					break;
			}
		}

		/// <summary>
		/// Saves an Excel file to a stream.
		/// </summary>
		/// <param name="stream">The stream where the document is saved to.</param>
		public void Save(Stream stream)
		{
			Save(stream, FileFormat.OpenXml);
		}

		/// <summary>
		/// Saves an Excel file to a stream.
		/// </summary>
		/// <param name="stream">The stream where the document is saved to.</param>
		/// <param name="format">File format.</param>
		public void Save(Stream stream, FileFormat format)
		{
			if (CheckLimits(format))
			{
				this.FileFormat = format;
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

		/// <summary>
		/// Converts pixels to twips.
		/// </summary>
		/// <param name="pix">Size in pixels.</param>
		/// <returns>Size in twips.</returns>
		public static int PixelsToTwips(double pix)
		{
			var dpi = GetDpi();
			// The result is truncated toward zero, not rounded.
			return (int)(pix * 1440.0 / dpi.X);
		}

		/// <summary>
		/// Converts twips to pixels.
		/// </summary>
		/// <param name="twip">Size in twips.</param>
		/// <returns>Size in pixels.</returns>
		public static int TwipsToPixels(double twip)
		{
			var dpi = GetDpi();
			return (int)(twip / 1440.0 * dpi.X);
		}

		private static System.Windows.Point GetDpi()
		{
			// An unset point has X equal to 0, so the DPI defaults to 96; at 96 DPI, 96 pixels
			// give 1440 twips.
			if (_dpi.X == 0.0)
			{
				_dpi = new System.Windows.Point(96.0, 96.0);
			}
			return _dpi;
		}

		private static System.Windows.Point _dpi = new System.Windows.Point();
		#endregion

		object ICloneable.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Clones this book.
		/// </summary>
		/// <returns>The clone book.</returns>
		public C1XLBook Clone()
		{
			// MemberwiseClone shares every reference field, so each collection the clone should
			// own must be replaced here.
			var newBook = (C1XLBook)MemberwiseClone();

			// This clears the list that is still shared with the original before refilling it with
			// clones bound to the new book.
			newBook._styles.Clear();
			foreach (var style in _styles)
			{
				newBook._styles.Add(style.Clone(newBook));
			}

			_fonts.Clear();

			newBook._sheets = this.Sheets.Clone(newBook);
			newBook._namedRanges = this.NamedRanges.Clone(newBook);

			return newBook;
		}

		internal void Reset()
		{
			_sst = new SharedStringTable(this);
			_styles = new List<XLStyle>();
			_extSheets = new List<BiffExtSheet>();
			_extNames = new List<BiffExtName>();

			_sheets = new XLSheetCollection(this);
			_namedRanges = new XLNamedRangeCollection(this);
			_formulas = new FormulaCollection(this);
			_calcMode = CalculationMode.Auto;
			_use1904DateSystem = false;

			DefaultFont = new XLFont("Arial", 10);
			_formats = new Dictionary<short, string>();
			var dict = BuiltInFormats.GetFormats();
			foreach (short key in dict.Keys)
			{
				_formats[key] = dict[key].ToString();
			}

			_fonts = new List<XLFont>();
			_fonts.Add(_defaultFont);

		}

		#region Fields used by internal low-level classes

		internal XLSheetCollection _sheets;
		internal Dictionary<short, string> _formats;
		internal SharedStringTable _sst;
		internal List<XLStyle> _styles;
		internal List<BiffExtSheet> _extSheets;
		internal List<BiffExtName> _extNames;
		internal List<XLFont> _fonts;
		internal XLFont _defaultFont;
		internal int _twipsPerChar;
		internal string _author;
		internal CalculationMode _calcMode;
		internal bool _use1904DateSystem;
		internal const int FIRSTUSERFORMAT = 176;
		internal const int MAXBIFFLEN = 8224;
		internal bool _keepFormulas;
		internal const bool SAVESST = true;
		private List<System.Windows.Media.Color> _palette = new List<System.Windows.Media.Color>();
		internal bool _loading;
		internal XLNamedRangeCollection _namedRanges;
		internal FormulaCollection _formulas;

		// default twips for text
		internal int TwipsPerChar { get { return _twipsPerChar; } }

		// useful conversion methods
		internal int CharsToTwips(int value)
		{
			var adj = (double)TwipsPerChar / 72;
			var n = (int)decimal.Truncate((decimal)((256 * value - 9216 / TwipsPerChar) / 256) * (decimal)adj);
			return n * 15;
		}

		internal int TwipsToChars(int value)
		{
			var adj = (double)TwipsPerChar / 72;
			return (int)decimal.Truncate((decimal)(value * 96) / (decimal)adj / (decimal)1440 + 3 * (decimal)adj / (decimal)4);
		}

		internal static void Throw(string msg)
		{
			Throw(msg, false);
		}

		internal static void Throw(string msg, bool badArgument)
		{
			if (badArgument)
			{
				throw new ArgumentException(msg);
			}
			throw new FormatException(msg);
		}

		internal static int GetCodePage(System.Globalization.CultureInfo ci)
		{
			switch (ci.Name)
			{
				// Cultures not listed fall back to 1250. Any "zh" name other than zh-Hans gives
				// 950, and any "ar" name gives 1256.
				case "th-TH": return 874;
				case "ja-JP": return 932;
				case "zh-Hans": return 936;
				case "ko-KR": return 949;
				case "ru-RU": return 1251;
				case "el-GR": return 1253;
				case "tr-TR": return 1254;
				case "he-IL": return 1255;
				case "vi-VN": return 1258;
				default:
					if (ci.Name.StartsWith("zh"))
						return 950;
					break;
			}
			if (ci.Name.StartsWith("ar"))
				return 1256;
			return 1250;
		}

		internal System.Windows.Media.Color ColorFromIndex(int index)
		{
			if (index == 64) return XLStyle.GetSysColor(System.Windows.SystemColors.WindowColor);
			if (index == 65) return XLStyle.GetSysColor(System.Windows.SystemColors.WindowFrameColor);
			if (index == 32767) return XLStyle.GetSysColor(System.Windows.SystemColors.WindowTextColor);
			if (index == 80) return XLStyle.GetSysColor(System.Windows.SystemColors.InfoColor);

			// Index 0 is treated as transparent white before the palette is consulted.
			if (index == 0)
				return System.Windows.Media.Color.FromArgb(0, 255, 255, 255);

			// Palette colours are returned fully opaque whatever alpha they are stored with.
			if (Palette != null && index < Palette.Length)
				return System.Windows.Media.Color.FromArgb(255, Palette[index].R, Palette[index].G, Palette[index].B);

			return XLStyle.ColorFromIndex(index);
		}

		internal short IndexFromColor(System.Windows.Media.Color color)
		{
			if (XLStyle.IsSysColor(color, System.Windows.SystemColors.WindowColor)) return 64;
			if (XLStyle.IsSysColor(color, System.Windows.SystemColors.WindowFrameColor)) return 65;
			if (XLStyle.IsSysColor(color, System.Windows.SystemColors.WindowTextColor)) return 32767;
			if (XLStyle.IsSysColor(color, System.Windows.SystemColors.InfoColor)) return 80;
			// Transparent colours map to the same index as the window colour.
			if (XLStyle.IsTransparent(color)) return 64;

			if (Palette != null)
			{
				// The search runs from the end, so a colour present more than once returns its
				// highest index.
				for (int i = Palette.Length - 1; i >= 0; i--)
				{
					if (color.R == Palette[i].R &&
							color.G == Palette[i].G &&
							color.B == Palette[i].B)
					{
						return (short)i;
					}
				}
			}

			return XLStyle.IndexFromColor(color);
		}

		internal void ApplyPalette(System.Windows.Media.Color[] palette, bool exist)
		{
			_palette.Clear();

			// The palette is always cleared first; null or empty input leaves it empty, so colour
			// lookups then fall back to XLStyle.
			if (palette == null || palette.Length == 0)
				return;

			var p = new List<System.Windows.Media.Color>();
			p.Add(System.Windows.Media.Color.FromArgb(0, 0, 0, 0));//transparent
			p.Add(System.Windows.Media.Color.FromArgb(0, 255, 255, 255));//white
			p.Add(System.Windows.Media.Color.FromArgb(0, 255, 0, 0));//red
			p.Add(System.Windows.Media.Color.FromArgb(0, 0, 255, 0));//green
			p.Add(System.Windows.Media.Color.FromArgb(0, 0, 0, 255));//blue
			p.Add(System.Windows.Media.Color.FromArgb(0, 255, 255, 0));//yellow
			p.Add(System.Windows.Media.Color.FromArgb(0, 255, 0, 255));//magenta
			p.Add(System.Windows.Media.Color.FromArgb(0, 0, 255, 255));//cyan

			//first 8 entry may just same as default entry,so skip them.
			if (exist)//whether palette does exit in the style table
			{
				for (int i = 0; i < p.Count; i++)
				{
					if (p[i] != palette[i])
					{
						exist = false;//palette does not exit  in the style table
						break;
					}
				}
			}

			//add first 8 entry in palette if palette does not exit in the style table
			if (!exist)
				_palette.AddRange(p.ToArray());

			_palette.AddRange(palette);

			//re-config the font color property
			foreach (XLFont f in _fonts)
			{
				if (!XLStyle.IsTransparent(f.Color))
				{
					short i = XLStyle.IndexFromColor(f.Color);
					if (f.Color == XLStyle.ColorFromIndex(i))
						f.Color = ColorFromIndex(i);
				}
			}

			// Color,BackColor and PatternColor just be set in right way.
			// if the styles are from biff8,the color is not in the palette(indexed is wrong)
			foreach (var style in _styles)
			{
				if (!XLStyle.IsTransparent(style.ForeColor))
				{
					short i = XLStyle.IndexFromColor(style.ForeColor);
					if (style.ForeColor == XLStyle.ColorFromIndex(i))
						style.ForeColor = ColorFromIndex(i);
				}

				if (!XLStyle.IsTransparent(style.BackColor))
				{
					short i = XLStyle.IndexFromColor(style.BackColor);
					if (style.BackColor == XLStyle.ColorFromIndex(i))
						style.BackColor = ColorFromIndex(i);
				}

				if (!XLStyle.IsTransparent(style.PatternColor))
				{
					short i = XLStyle.IndexFromColor(style.PatternColor);
					if (style.PatternColor == XLStyle.ColorFromIndex(i))
						style.PatternColor = ColorFromIndex(i);
				}
			}
		}
		#endregion Fields used by internal low-level classes
		internal CompatibilityMode _compatibilityMode = CompatibilityMode.Excel2007;

		#region Load/save Excel files (full size Xaml only)

		/// <summary>
		/// Unknown or missing extensions fall back to OpenXml; the comparison ignores case.
		/// </summary>
		private static FileFormat GetFileFormat(string fileName)
		{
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

		void LoadInternalOpenXml(string fileName, bool fillSheets)
		{
			// Loading always resets the compatibility mode to Excel2007, overriding any value set
			// before.
			_compatibilityMode = CompatibilityMode.Excel2007;
			var writer = new OpenXmlReader(this);
			writer.Load(fileName, fillSheets);
		}

		void LoadInternalOpenXml(Stream stream, bool fillSheets)
		{
			_compatibilityMode = CompatibilityMode.Excel2007;
			var writer = new OpenXmlReader(this);
			writer.Load(stream, fillSheets);
		}

		internal void StartLoad()
		{
			// Reset is followed by clearing fonts, strings and styles, so loading starts with none
			// of the defaults Reset adds.
			_loading = true;
			Reset();
			_fonts.Clear();
			_sst.Clear();
			_styles.Clear();
		}

		internal void FinishLoad()
		{
			// The first style read from the file supplies the default font; this needs at least
			// one style to have been loaded.
			var xf0 = _styles[0];
			DefaultFont = xf0.Font;
			_fonts.Clear();
			_formats.Clear();
			_sst.Clear();
			_styles.Clear();
			// The working lists built while loading are cleared once the default font has been
			// taken from style 0.
			_formulas.Fill(null);
			_loading = false;
		}

		// save internal .xlsx format
		void SaveInternalOpenXml(string fileName)
		{
			var writer = new OpenXmlWriter(this);
			StartSave(writer.Prepares);
			writer.Save(fileName);
			FinishSave();
		}

		void SaveInternalOpenXml(Stream stream)
		{
			var writer = new OpenXmlWriter(this);
			StartSave(writer.Prepares);
			writer.Save(stream);
			FinishSave();
		}

		/// <summary>
		/// Rebuilds the formats, fonts, styles, shared strings and external sheet lists from
		/// scratch, so everything a save writes is derived from the sheets as they are now.
		/// FinishSave clears them again afterwards.
		/// </summary>
		private void StartSave(List<OpenXmlWriter.Prepare> prepares)
		{
			// An empty book and a book whose sheets are all hidden are both refused with
			// ArgumentException before any state is touched.
			if (Sheets.Count == 0)
				Throw(Strings.CannotSaveEmptyBook, true);
			bool hasVisible = false;
			foreach (XLSheet sheet in Sheets)
			{
				if (sheet.Visible)
				{
					hasVisible = true;
					break;
				}
			}
			if (!hasVisible)
				Throw(Strings.CannotSaveWithoutSheets, true);

			_formats.Clear();
			var dict = BuiltInFormats.GetFormats();
			foreach (short key in dict.Keys)
			{
				_formats[key] = dict[key].ToString();
			}
			_fonts.Clear();
			// Five copies of the default font keep font indexes 0 to 4 occupied before any user
			// font is added.
			_fonts.Add(_defaultFont);//at least five fonts are required by Excel
			_fonts.Add(_defaultFont);
			_fonts.Add(_defaultFont);
			_fonts.Add(_defaultFont);
			_fonts.Add(_defaultFont);

			// These built-in entries occupy the first style indexes, so GetStyleIndex appends user
			// styles after them. A style equal to a built-in one reuses that index.
			_styles.Clear();
			_styles.Add(new XLStyle(this, 0, 0, -11, 0xFC));
			_styles.Add(new XLStyle(this, 1, 0, -11, 8));
			_styles.Add(new XLStyle(this, 1, 0, -11, 8));
			_styles.Add(new XLStyle(this, 2, 0, -11, 8));
			_styles.Add(new XLStyle(this, 2, 0, -11, 8));
			for (int i = 5; i <= 14; i++)
				_styles.Add(new XLStyle(this, 0, 0, -11, 8));
			_styles.Add(new XLStyle(this, 0, 0, 1, 0));
			_styles.Add(new XLStyle(this, 1, 43, -11, 4));
			_styles.Add(new XLStyle(this, 1, 41, -11, 4));
			_styles.Add(new XLStyle(this, 1, 44, -11, 4));
			_styles.Add(new XLStyle(this, 1, 42, -11, 4));
			_styles.Add(new XLStyle(this, 1, 9, -11, 4));

			_sst.Clear();
			var xlsRefList = new List<FennoRa.Excel.Tokens.Token>();
			short extIndex = 0;
			_extSheets.Clear();
			// One external sheet entry is added per visible sheet, numbered 0, 1, 2 in sheet
			// order, skipping hidden sheets.
			for (int i = 0; i < Sheets.Count; i++)
			{
				if (Sheets[i].Visible)
				{
					BiffExtSheet.Add(this, extIndex);
					extIndex++;
				}
			}

			// A hidden selected sheet is replaced by a visible one: the first visible sheet after
			// it, or, if there is none after it, the last visible sheet before it. With sheets
			// visible, hidden, hidden, visible and index 1 selected, index 3 is chosen.
			var selectIndex = Sheets.SelectedIndex;
			if (selectIndex > -1 && selectIndex < Sheets.Count && !Sheets[selectIndex].Visible)
			{
				int firstVisible = -1;
				for (int i = 0; i < Sheets.Count; i++)
				{
					if (Sheets[i].Visible)
					{
						firstVisible = i;
						if (i > selectIndex)
						{
							break;
						}
					}
				}
				Sheets.SelectedIndex = firstVisible;
			}
			// The same replacement rule as for the selected sheet, applied to the first displayed
			// sheet.
			var startIndex = Sheets.FirstIndex;
			if (startIndex > -1 && startIndex < Sheets.Count && !Sheets[startIndex].Visible)
			{
				int firstVisible = -1;
				for (int i = 0; i < Sheets.Count; i++)
				{
					if (Sheets[i].Visible)
					{
						firstVisible = i;
						if (i > startIndex)
						{
							break;
						}
					}
				}
				Sheets.FirstIndex = firstVisible;
			}

			// detect columns' and rows' visibility
			foreach (XLSheet sheet in _sheets)
			{
				if (prepares != null)
				{
					prepares.Add(new OpenXmlWriter.Prepare(sheet));
				}
				// prepare outline info and reindex styles
				int curOL = -1;
				for (int i = 0; i < sheet.Columns.Count; i++)
				{
					XLColumn col = sheet.Columns[i];
					if (col != null)
					{
						if (col.OutlineLevel <= curOL)
							curOL = -1;
						else if (curOL >= 0)
							col.Visible = false;

						// When outline summaries sit on the right, the collapsed column comes
						// after its group, so the columns before it are hidden instead, walking
						// back until a null or a column at the same or a shallower level.
						if (curOL == -1 && col.Collapsed)
						{
							curOL = col.OutlineLevel;
							if (sheet.OutlinesRight)
							{
								for (int j = i - 1; j >= 0; j--)
								{
									XLColumn col2 = sheet.Columns[j];
									if (col2 == null || col2.OutlineLevel <= curOL) break;
									col2.Visible = false;
								}
								curOL = -1;
							}
						}
						col._ixfe = GetStyleIndex(col.Style);
						if (prepares != null)
						{
							if (col.PageBreak)
								prepares[prepares.Count - 1].ColBreaks.Add(i);
						}
					}
				}
				curOL = -1;
				for (int i = 0; i < sheet.Rows.Count; i++)
				{
					XLRow row = sheet.Rows[i];
					if (row != null)
					{
						if (row.OutlineLevel <= curOL)
							curOL = -1;
						else if (curOL >= 0)
							row.Visible = false;

						if (curOL == -1 && row.Collapsed)
						{
							curOL = row.OutlineLevel;
							// Same rule as for columns: with summaries below, the rows above the
							// collapsed row are the hidden group.
							if (sheet.OutlinesBelow)
							{
								for (int j = i - 1; j >= 0; j--)
								{
									XLRow row2 = sheet.Rows[j];
									if (row2 == null || row2.OutlineLevel <= curOL) break;
									row2.Visible = false;
								}
								curOL = -1;
							}
						}
						if (prepares != null)
						{
							if (row.PageBreak)
								prepares[prepares.Count - 1].RowBreaks.Add(i);
						}
						var cc = (row._cells != null) ? row._cells.Count : 0;
						// Only rows with cells, a style, an explicit height or hidden state are
						// processed; other rows get no style index and no extent record.
						if (cc > 0 || row._style != null || row.Height != -1 || !row.Visible)
						{
							if (row._style != null)
							{
								row._ixfe = GetStyleIndex(row.Style);
							}
							// minColPerRow starts above any valid index and maxColPerRow at zero.
							// If no cell counts, the check after the loop collapses both to zero,
							// giving the extent (row, 0, 0).
							int minColPerRow = cc;
							int maxColPerRow = 0;
							// save the Cells regardless of whether the Style is normal or not
							for (int j = 0; j < cc; j++)
							{
								var cel = sheet.GetCell(i, j);
								if (cel != null)
								{
									cel._ixfe = GetStyleIndex(cel.Style);

									if (cel.Value != null && cel.Value is string && ((string)cel.Value).Length > 0)
									{
										string rtfs = (string)cel.Value;
										// Text starting with an RTF header is also parsed as rich
										// text, but the raw string is what goes into the shared
										// string table.
										if (rtfs.StartsWith(@"{\rtf1"))
										{
											var rtf = new XLRichText(this);
											rtf.Rtf = rtfs;
										}
										_sst.Add(rtfs);
									}

									// Formula tokens are collected only when no prepare list is
									// passed; a formula whose text fails to parse is dropped from
									// the cell and the cell is skipped.
									if (prepares == null && cel._formula != null)
									{
										if (cel._formula.Sheet == null)
										{
											cel._formula.Sheet = sheet;
											try
											{
												cel._formula.Text = (string)cel._formula.Value;
											}
											catch (Exception)
											{
												cel._formula = null;
												continue;
											}
										}
										foreach (var token in cel._formula.Tokens)
										{
											if (token is FennoRa.Excel.Tokens.Reference3DToken)
											{
												xlsRefList.Add(token);
											}
										}
									}

									if (prepares != null)
									{
										var prepare = prepares[prepares.Count - 1];
										// A cell counts toward the used range if it has a
										// non-bitmap value, a hyperlink, a formula or a non-XF
										// style. Image-only cells do not widen the range.
										if (((cel.Value != null && !(cel.Value is System.Windows.Media.Imaging.WriteableBitmap)) ||
												cel.Hyperlink != null || cel._formula != null ||
												(cel.Style != null && !cel.Style.IsStyleXF)))
										{
											if (i < prepare.MinRow)
												prepare.MinRow = i;
											if (j < prepare.MinCol)
												prepare.MinCol = j;
											if (i > prepare.MaxRow)
												prepare.MaxRow = i;
											if (j > prepare.MaxCol)
												prepare.MaxCol = j;
											if (j < minColPerRow)
												minColPerRow = j;
											if (j > maxColPerRow)
												maxColPerRow = j;
										}
									}
								}
							}
							if (minColPerRow > maxColPerRow)
								minColPerRow = maxColPerRow;
							if (prepares != null)
							{
								prepares[prepares.Count - 1].Extrimes.Add(new OpenXmlWriter.Extreme(i, minColPerRow, maxColPerRow));
							}
						}
					}
				}
				if (prepares != null)
				{
					prepares[prepares.Count - 1].Done();
				}
			}

			// 3D references get their external sheet indexes only after all sheets are scanned, so
			// the visible-sheet entries added above come first. Area tokens are tested first
			// because they are also Reference3DToken instances.
			foreach (var token in xlsRefList)
			{
				if (token is FennoRa.Excel.Tokens.Area3DToken)
				{
					var rt = (FennoRa.Excel.Tokens.Area3DToken)token;
					rt.ExtSheetIndex = BiffExtSheet.Add(this, rt.SheetIndex, rt.SheetIndexLast);
				}
				else if (token is FennoRa.Excel.Tokens.Reference3DToken)
				{
					var rt = (FennoRa.Excel.Tokens.Reference3DToken)token;
					rt.ExtSheetIndex = BiffExtSheet.Add(this, rt.SheetIndex);
				}
			}

			foreach (XLNamedRange nr in NamedRanges)
			{
				foreach (XLCellRange cr in nr.CellRanges)
				{
					cr.ExtSheetIndex = BiffExtSheet.Add(this, cr.SheetFrom, cr.SheetTo);
				}
			}
		}

		private void FinishSave()
		{
			_fonts.Clear();
			_formats.Clear();
			_sst.Clear();
			_styles.Clear();
			_formulas.Fill(null);
		}

		/// <summary>
		/// Returns the index of an equal style already in the list, or appends the style and
		/// returns its new index. A null style maps to index 0.
		/// </summary>
		private int GetStyleIndex(XLStyle style)
		{
			int ixf;
			ixf = GetExistingStyleIndex(style);
			if (ixf >= 0)
			{
				return ixf;
			}
			_styles.Add(style);
			return _styles.Count - 1;
		}

		private int GetExistingStyleIndex(XLStyle style)
		{
			int ixf;
			if (style == null)
			{
				return 0;
			}
			// UpdateBiff runs before the comparison so Equals sees current values; the search is
			// linear in the style count.
			style.UpdateBiff(this);
			for (ixf = 0; ixf < _styles.Count; ixf++)
			{
				if (style.Equals(_styles[ixf]))
				{
					return ixf;
				}
			}
			return -1;
		}
		#endregion

		/// <summary>
		/// Gets the collection of <see cref="XLSheet"/>s in the workbook.
		/// </summary>
		[Browsable(false)]
		public XLSheetCollection Sheets
		{
			get { return _sheets; }
		}

		/// <summary>
		/// Gets or sets the default font of the workbook.
		/// </summary>
		public XLFont DefaultFont
		{
			get { return _defaultFont; }
			set
			{
				// Null is replaced by Arial 10, so the default font is never null.
				if (value == null)
				{
					value = new XLFont("Arial", 10f);
				}
				XLFont oldFont = _defaultFont;
				_defaultFont = value;
				int oldTwipsPerChar = _twipsPerChar;
				// Twips per character is the point size times 20 times 0.556, rounded. For a 10
				// point font: 10 * 20 * 0.556 = 111.2, giving 111.
				_twipsPerChar = (int)System.Math.Round((double)(value.SizeInPoints * 20.0f * 0.556f));
				// On the first assignment the old value is 0, so no rescaling happens. Later
				// changes rescale positive column widths by old/new twips per char, so a width of
				// 2220 at 111 becomes 2220 * 111 / 122 = 2019 at 122.
				if (oldTwipsPerChar > 0 && oldTwipsPerChar != _twipsPerChar)
				{
					foreach (XLSheet sheet in Sheets)
					{
						for (int i = 0; i < sheet.Columns.Count; i++)
						{
							int width = sheet.Columns[i]._width;
							if (width > 0)
							{
								sheet.Columns[i]._width = width * oldTwipsPerChar / _twipsPerChar;
							}
						}
						// check that cells referenced old font object
						for (int i = 0; i < sheet.Rows.Count; i++)
						{
							for (int j = 0; j < sheet.Columns.Count; j++)
							{
								XLCell c = sheet[i, j];
								if (c != null)
								{
									XLStyle xf = c.Style;
									// Cell styles pointing at the replaced font object are moved
									// to the new default font; the comparison is by reference.
									if (xf != null && xf.Font == oldFont)
									{
										xf.Font = _defaultFont;
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to preserve formulas when saving
		/// this <see cref="C1XLBook"/> to a XLS or XLSX file.
		/// </summary>
		[DefaultValue(true)]
		[Description("Specifies whether the component should preserve formulas when loading and saving XLS/XLSX files.")]
		public bool KeepFormulas
		{
			get { return _keepFormulas; }
			set { _keepFormulas = value; }
		}

		/// <summary>
		/// Clears all sheets and named ranges from this book.
		/// </summary>
		/// <remarks>
		/// Clear method creates a Sheet1 automatically if the workbook is totally empty.
		/// </remarks>
		public void Clear()
		{
			// Reset leaves the book with no sheets, so one sheet is always added afterwards.
			Reset();
			Sheets.Add();
		}

		/// <summary>
		/// Gets or sets the default author's name in comments.
		/// </summary>
		[Browsable(false)]
		public string Author
		{
			get { return _author; }
			set
			{
				_author = value;
			}
		}

		/// <summary>
		/// Gets or sets the calculation mode.
		/// </summary>
		[Browsable(false)]
		public CalculationMode CalculationMode
		{
			get { return _calcMode; }
			set { _calcMode = value; }
		}

		/// <summary>
		/// Gets collection of the named ranges.
		/// </summary>
		[Browsable(false)]
		public XLNamedRangeCollection NamedRanges
		{
			get { return _namedRanges; }
		}

		/// <summary>
		/// Gets or sets the color palette. 
		/// Excel stores 56 RGB color definitions. 
		/// Use an array of Color objects to set or get these values.
		/// </summary>
		[Browsable(false)]
		public System.Windows.Media.Color[] Palette
		{
			// Returns a copy; changing the returned array does not change the palette.
			get { return _palette.ToArray(); }
			set
			{
				// Setting the palette treats the input as possibly already starting with the eight
				// base colours.
				ApplyPalette(value, true);
			}
		}

		/// <summary>
		/// Indicates whether the book is loading information from Excel.
		/// </summary>
		[Browsable(false)]
		public bool IsLoading
		{
			get { return _loading; }
		}

		/// <summary>
		/// Specifies the Excel version compatibility.
		/// </summary>
		[DefaultValue(CompatibilityMode.Excel2007)]
		public CompatibilityMode CompatibilityMode
		{
			get { return _compatibilityMode; }
			set { _compatibilityMode = value; }
		}

		internal FileFormat FileFormat { get; set; }
	}
}
