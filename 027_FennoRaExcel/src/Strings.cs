using System.Resources;

#if PHONE
namespace C1.Phone.Excel
#else
namespace FennoRa.Excel
#endif
{
	/// <summary>
	/// These are the user-facing exception messages. Sheet name validation and sheet construction
	/// throw InvalidSheetName, SheetNameInUse and BadParamInSheetCtor, so their texts must agree
	/// with those rules.
	/// </summary>
	static class Strings
	{
		public static string CannotSaveWithoutSheets { get { return "Cannot save book without any visible sheets."; } }
		public static string CannotSaveEmptyBook { get { return "Cannot save empty book (need at least one sheet)."; } }
		public static string CannotSeekToEndOfStream { get { return "Cannot seek to end of stream."; } }
		public static string CannotSetStreamLength { get { return "Cannot set stream length."; } }
		public static string ColumnFromOtherSheet { get { return "Column belongs to another sheet."; } }
		public static string ColumnAlreadyInSheet { get { return "Column is already a member of this sheet."; } }
		public static string RowFromOtherSheet { get { return "Row belongs to another sheet."; } }
		public static string RowAlreadyInSheet { get { return "Row is already a member of this sheet."; } }
		public static string SheetFromOtherBook { get { return "Sheet belongs to another book."; } }
		public static string SheetAlreadyInBook { get { return "Sheet is already a member of this book."; } }
		public static string DuplicateSheetName { get { return "Sheet names must be unique."; } }
		public static string SheetNameInUse { get { return "This sheet name is already in use."; } }
		public static string CannotCreateStorageFile { get { return "Failed to create storage file."; } }
		public static string CannotCreateStream { get { return "Failed to create stream."; } }
		public static string CannotOpenStorageFile { get { return "Failed to open storage file."; } }
		public static string CannotCreateStorageStream { get { return "Failed to create storage stream."; } }
		public static string CannotOpenStream { get { return "Failed to open stream."; } }
		public static string InvalidFileFormat { get { return "Invalid file format."; } }
		public static string BadParamInSheetCtor { get { return "Invalid parameter in XLSheet ctor ('book' must be non-null)."; } }
		public static string BadParamInStyleCtor { get { return "Invalid parameter in XLStyle ctor ('book' must be non-null)."; } }
		/// <summary>
		/// This text must list the same 31-character limit and the same characters as the sheet
		/// name check.
		/// </summary>
		public static string InvalidSheetName { get { return "This sheet name is invalid (must be between 1 and 31 characters and not contain any of the following characters: : * [ ] / \\ or ?."; } }
		public static string TooManyColsFmt { get { return "Maximum number of columns exceeded ({0:N0})."; } }
		public static string TooManyRowsFmt { get { return "Maximum number of rows exceeded ({0:N0})."; } }
		public static string FilePasswordProtected { get { return "This file cannot be read because it is password-protected."; } }
		public static string SheetNotFoundFmt { get { return "Sheet '{0}' not found."; } }
		public static string ShapeAlreadyInSheet { get { return "Graphic canvas shape is already a member of this sheet."; } }
		public static string BadOpenXmlFile { get { return "Invalid Excel OpenXml file (*.xlsx)."; } }
		public static string CannotSaveBookTooManyStyles { get { return "Cannot save this book using this format, it has too many styles."; } }
		public static string CannotSaveBookTooManyRows { get { return "Cannot save this book using this format, at least one sheet has too many rows."; } }
		public static string CannotSaveBookTooManyCols { get { return "Cannot save this book using this format, at least one sheet has too many columns."; } }
		public static string NegativeStartIndexOfCellRange { get { return "Negative starting index of cell range."; } }
		/// <summary>
		/// The sheet limit appears only in this text; any code that enforces it must use the same
		/// number.
		/// </summary>
		public static string MaxNoOfSheetsExceeded { get { return "Maximum number of sheets exceeded (32767)."; } }
		public static string NamedRangeAlreadyInBook { get { return "This named range is already a member of this workbook."; } }
		public static string WorkbookMustBeLoaded { get { return "The workbook must be loaded prior to loading the workseets using the C1XLBook.Load() method."; } }
		public static string BadFormatRunDataLenFmt { get { return "Bad format run data length ({0})."; } }
	}
}
