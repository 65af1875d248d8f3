using System;
using System.Collections.ObjectModel;
using System.Linq;

#if PHONE
namespace C1.Phone.Excel
#else
namespace FennoRa.Excel
#endif
{
    internal class FormulaCollection : Collection<BiffFormula>
    {
        internal C1XLBook _book;
        internal FormulaCollection(C1XLBook book)
        {
            _book = book;
        }

        public C1XLBook Book
        {
            get { return _book; }
        }
        /// <summary>
        /// Rebuilds the list from scratch with every cell formula in the book, skipping
        /// excludeSheet and null rows or cells. A null excludeSheet skips no sheet.
        /// </summary>
        internal void Fill(XLSheet excludeSheet)
        {
            Clear();
            for (int i = 0; i < _book.Sheets.Count; i++)
            {
                XLSheet sheet = _book.Sheets[i];
                if (sheet == excludeSheet) continue;
                for (int r = 0; r < sheet.Rows.Count; r++)
                {
                    XLRow row = sheet.Rows[r];
                    if (row == null) continue;
                    // A row with no cell list counts as having zero cells, so it adds nothing.
                    int cellCount = row._cells == null ? 0 : row._cells.Count;
                    if (cellCount == 0) continue;
                    for (int c = 0; c < cellCount; c++)
                    {
                        XLCell cell = row._cells[c];
                        if (cell == null || cell._formula == null) continue;
                        Add(cell._formula);
                    }
                }
            }
        }

        /// <summary>
        /// Passes sheet and delta to every token of every collected formula, including shared
        /// tokens, whatever sheet the formula is on.
        /// </summary>
        internal void SheetCorrect(XLSheet sheet, int delta)
        {
            int i = _book.Sheets.IndexOf(sheet);
            if (i >= _book.Sheets.Count) return;
            for (i = 0; i < this.Count; i++)
            {
                foreach (Tokens.Token t in this[i].Tokens)
                    t.SheetCorrect(sheet, delta);
                foreach (Tokens.Token t in this[i].SharedTokens)
                    t.SheetCorrect(sheet, delta);
                // Once its tokens have changed, each formula is marked RecalcAlways and its Data
                // is cleared.
                this[i].Options |= FormulaFlags.RecalcAlways;
                this[i].Data = null;
            }
        }

        /// <summary>
        /// Only formulas on the given sheet, or with no Sheet, get their tokens shifted. A row
        /// index at or past the sheet's row count changes nothing.
        /// </summary>
        internal void RowCorrect(XLSheet sheet, int row, int delta)
        {
            if (row >= sheet.Rows.Count) return;
            for (int i = 0; i < this.Count; i++)
            {
                // A formula with a null Sheet is treated as if it belongs to every sheet.
                if (this[i].Sheet == null || sheet == this[i].Sheet)
                {
                    foreach (Tokens.Token t in this[i].Tokens)
                        t.RowCorrect(sheet, row, delta);
                    foreach (Tokens.Token t in this[i].SharedTokens)
                        t.RowCorrect(sheet, row, delta);
                    this[i].Options |= FormulaFlags.RecalcAlways;
                    this[i].Data = null;
                }
            }
        }

        /// <summary>
        /// Same as RowCorrect, but for columns. A column index at or past the sheet's column count
        /// changes nothing.
        /// </summary>
        internal void ColumnCorrect(XLSheet sheet, int col, int delta)
        {
            if (col >= sheet.Columns.Count) return;
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].Sheet == null || sheet == this[i].Sheet)
                {
                    foreach (Tokens.Token t in this[i].Tokens)
                        t.ColumnCorrect(sheet, col, delta);
                    foreach (Tokens.Token t in this[i].SharedTokens)
                        t.ColumnCorrect(sheet, col, delta);
                    this[i].Options |= FormulaFlags.RecalcAlways;
                    this[i].Data = null;
                }
            }
        }
    }
}
