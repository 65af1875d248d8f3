using System;
using System.Collections.Generic;

#if PHONE
namespace C1.Phone.Excel
#else
namespace FennoRa.Excel
#endif
{
    #region ** XLCell

    /// <summary>
    /// Represents a cell within an <see cref="XLSheet"/>.
    /// </summary>
    public class XLCell : ICloneable
    {
        #region ** fields

        internal object _value;
        internal XLStyle _style;
        internal int _ixfe;
        internal string _link;
        internal BiffFormula _formula;

        #endregion

        #region ** object model
        internal XLCell()
        {
        }


        object ICloneable.Clone()
        {
            return this.Clone();
        }
        public XLCell Clone()
        {
            return this.Clone(null);
        }
        internal XLCell Clone(XLSheet sheet)
        {
            // A memberwise copy shares the style and hyperlink with the source; only a cloneable
            // value is copied.
            XLCell cell = (XLCell)this.MemberwiseClone();
            if (_value is ICloneable)
                cell._value = ((ICloneable)_value).Clone();
            // The formula is kept only when a sheet with a book is given; Clone() with no sheet
            // always drops it.
            cell._formula = null;
            if (_formula != null && sheet != null)
                if (sheet._book != null)
                {
                    cell._formula = _formula.Clone(sheet);
                    // The copied formula is tied to the target sheet, not the source.
                    cell._formula._owner = sheet;
                }
            return cell;
        }

        /// <summary>
        /// Gets or sets the value stored in this cell.
        /// </summary>
        /// <remarks>
        /// If the value is double and the cell has a valid built-in number format, 
        /// then it is converted into date time using 
        /// <see cref="XLCell.FromExcelDate(double, bool)"/> method. 
        /// The date value is wrote using <see cref="XLCell.ToExcelDate"/> method.
        /// </remarks>
        public object Value
        {
            get { return _value; }
            set
            {
                _value = value;
                // A cell that belongs to a shared formula detaches every other cell in the shared
                // area, and the shared formula is unregistered, before its own formula is dropped.
                if (_formula != null && _formula.SharedIndex != -1)
                {
                    CellReference[] area = _formula.SharedArea.CellReferences;
                    for (int r = area[0].Row; r <= area[1].Row; r++)
                    {
                        for (int c = area[0].Column; c <= area[1].Column; c++)
                        {
                            XLCell cell = _formula.Sheet[r, c];
                            if ((cell != null) && (!object.ReferenceEquals(cell, this)))
                            {
                                cell._formula = null;
                            }
                        }
                    }
                    _formula.Sheet._sharedFormulas.Remove(_formula);
                }
                // Setting a value always discards the formula, even a value of null.
                _formula = null;
            }
        }
        /// <summary>
        /// Gets or sets the cell style.
        /// </summary>
        public XLStyle Style
        {
            get { return _style; }
            set { _style = value; }
        }
        /// <summary>
        /// Gets or sets the hyperlink stored in this cell.
        /// </summary>
        /// <remarks>
        /// Excel automatically creates a hyperlink if the content of the cell is a valid URL or email address.
        /// </remarks>
        public string Hyperlink
        {
            get { return _link; }
            // A hyperlink set on an empty cell also becomes its displayed value; an existing value
            // is left alone.
            set { _link = value; if (_value == null) _value = value; }
        }
        /// <summary>
        /// Gets or sets the formula stored in this cell as a text, 
        /// in English, without the equal sign (=).
        /// </summary>
        public string Formula
        {
            get
            {
                if (_formula == null)
                    return string.Empty;
                else
                    return _formula.Text;
            }
            set
            {
                // Null or empty removes the formula; any other text is stored without the cell
                // value being recomputed.
                if (string.IsNullOrEmpty(value))
                    _formula = null;
                else
                    _formula = new BiffFormula(value);
            }
        }

        /// <summary>
        /// Sets the value and the style for this cell.
        /// </summary>
        public void SetValue(object value, XLStyle style)
        {
            // Goes through Value, so setting a value this way also clears any formula.
            Value = value;
            Style = style;
        }

        /// <summary>
        /// Gets the text representation of the value stored in this cell.
        /// </summary>
        public string Text
        {
            get
            {
                if (_value is string)
                {
                    // Text that starts with an RTF header is parsed in a throwaway book so only
                    // its plain text is returned.
                    if ((_value as string).StartsWith(@"{\rtf"))
                    {
                        //rtf format
                        C1XLBook book = new C1XLBook();
                        XLRichText richText = new XLRichText(book);
                        richText.Rtf = _value as string;
                        return richText.Text;
                    }
                    else
                    {
                        return (string)_value;
                    }
                }
                else if (_value is Exception)
                    return ((Exception)_value).Message;
                else if (_value == null)
                    return string.Empty;
                else if (_value is DateTime)
                    return ((DateTime)_value).ToShortDateString();
                else
                    return Convert.ToDouble(_value).ToString();
            }
        }

        #endregion


        #region ** utilities

        private static int GetMulBlankCount(XLSheet sheet, int rowIndex, int colIndex)
        {
            int c = colIndex;
            for (; c < sheet.Columns.Count; c++)
            {
                XLCell mc = sheet.GetCell(rowIndex, c);
                if (mc != null && (mc == null || mc._formula != null || mc.Value != null || mc.Hyperlink != null))
                    break;
            }
            // Counts columns from colIndex up to the first cell that has content, or to the column
            // count.
            return c - colIndex;
        }
        private static int GetMulRKCount(XLSheet sheet, int rowIndex, int colIndex)
        {
            int c = colIndex;
            for (; c < sheet.Columns.Count; c++)
            {
                XLCell mc = sheet.GetCell(rowIndex, c);
                if (mc == null || !mc.IsRKValue || mc.Hyperlink != null)
                    break;
            }
            // Counts consecutive cells from colIndex that hold RK-storable numbers without
            // hyperlinks; a missing cell ends the run.
            return c - colIndex;
        }

        private bool IsRKValue
        {
            get
            {
                if (_formula != null)
                {
                    return false;
                }
                if (_value is byte || _value is sbyte
                    || _value is short || _value is ushort
                    || _value is int || _value is uint
                    || _value is long || _value is ulong
                    || _value is float || _value is double
                    || _value is decimal)
                {
                    double val = Convert.ToDouble(_value);
                    return IsValidRK(val);
                }
                return false;
            }
        }

        /// <summary>
        /// True only when the value is a whole number that survives a two-bit left shift, e.g. 5 is
        /// valid but 2.5 and 2^30 are not.
        /// </summary>
        private static bool IsValidRK(double number)
        {
            int tmp = (((int)number) << 2) | 0x02;
            return (number == (tmp >> 2));
        }

        private static void StoreCell(XLSheet sheet, int row, int col, int ixfe, object value, BiffFormula formula)
        {
            // The ixfe index must be in range of the book styles.
            XLStyle style = sheet.Book._styles[ixfe];
            if (value is double && style != null && style.Format != null)
            {
                string format = XLStyle.FormatXLToDotNet(style.Format);
                format = format.ToLower();
                // Only doubles with a date style become DateTime; other numbers stay doubles.
                if (style._isDateFormat)
                {
                    // this is a "date" value - convert from Excel double format
                    value = XLCell.FromExcelDate((double)value, sheet.Book._use1904DateSystem);
                }
            }

            // save in cell
            XLCell cell = sheet[row, col];
            cell._value = value;
            cell._style = style;
            // Formulas are dropped on load unless the book keeps them.
            cell._formula = sheet.Book.KeepFormulas ? formula : null;
        }

        // get the error value given the error code
        internal static Exception GetErrorValue(byte errorCode)
        {
            // Unknown codes fall back to #N/A!.
            switch (errorCode)
            {
                case 0x00: return new Exception("#NULL!");
                case 0x07: return new Exception("#DIV/0!");
                case 0x0F: return new Exception("#VALUE!");
                case 0x17: return new Exception("#REF!");
                case 0x1D: return new Exception("#NAME?");
                case 0x24: return new Exception("#NUM!");
                case 0x2A: return new Exception("#N/A!");
                default:
                    return new Exception("#N/A!");
            }
        }
        // get the error code given the error value
        internal static byte GetErrorCode(Exception x)
        {
            // Matching is by substring in this order, so a message holding both "NULL" and "NUM"
            // maps to the NULL code.
            string smsg = x.Message.ToUpper();
            if (smsg.IndexOf("NULL") >= 0) return /*0x00*/ 0;
            if (smsg.IndexOf("DIV") >= 0) return /*0x07*/ 7;
            if (smsg.IndexOf("VALUE") >= 0) return /*0x0F*/ 15;
            if (smsg.IndexOf("REF") >= 0) return /*0x17*/ 23;
            if (smsg.IndexOf("NAME") >= 0) return /*0x1D*/ 29;
            if (smsg.IndexOf("NUM") >= 0) return /*0x24*/ 36;
            if (smsg.IndexOf("N/A") >= 0) return /*0x2A*/ 42;
            return /*0x2A*/ 42;
        }

        // Dates are stored as double values.

        // Between the two date systems there is a difference of exactly 1,462 days, 4 years. The 1900 date system has a faulty leap year implementation, 
        // which defines 1.1.1900 as day 1. That means that it evaluates 1900 as leap year (with 29 days in February), when actually it is not. Therefore, 
        // this date system works for all dates after 28.2.1900, but not for earlier dates. Because of the backwards compatibility, this bug 
        // is not corrected.
        // 
        // "It is possible to mix both date systems in one document, because dates are always defined relative to the zero point for that system. 
        // Only when a document is used outside Microsoft Excel, this leads to date misunderstanding, when the correct date system is not known."

        internal static DateTime FromExcelDate(double value, bool use1904DateSystem)
        {
            // convert from Excel day count to .NET DateTime
            DateTime date = DateTime.FromOADate(value);
            // The 1904 system counts from 1904, so the 1900-based result is shifted by four years
            // and one day, the 1,462-day gap.
            if (use1904DateSystem)
            {
                date = date.AddYears(4);
                date = date.AddDays(+1);
            }
            // this fixes problems reading old XLS files:
            // because DateTime zero-date is 31/Dec/1899, not 1/Jan/1900
            if (date < _checkDate)
                date = date.AddDays(+1);
            return date;
        }
        /// <summary>
        /// Always writes the 1900 system; the 1904 flag is not applied here.
        /// </summary>
        internal static double ToExcelDate(DateTime date)
        {
            // convert .NET DateTime to Excel day count
            double value = date.ToOADate();
            // Mirrors FromExcelDate's early-date shift; the "value > 1" test keeps serials at or
            // below 1 from going to zero or below.
            if (date < _checkDate && value > 1)
                value = value - 1;
            return value;
        }

        // .NET dates fit the excel serial system (except for dates before 1/Mar/1900)
        static DateTime _checkDate = new DateTime(1900, 3, 1);

        #endregion
    }

    #endregion
}
