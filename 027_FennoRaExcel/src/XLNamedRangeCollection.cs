using System;
using System.Collections.Generic;
using System.Collections;

#if PHONE
namespace C1.Phone.Excel
#else
namespace FennoRa.Excel
#endif
{
    /// <summary>
    /// Ordered list of a workbook's defined names. Position matters: formula name tokens refer to a
    /// name by its 1-based position in this list, so removals renumber those tokens.
    /// </summary>
    public class XLNamedRangeCollection : IEnumerable
    {
        #region ** fields

        internal C1XLBook _book;
        private List<XLNamedRange> _list;

        #endregion

        #region ** ctor & IEnumerable

        internal XLNamedRangeCollection(C1XLBook book)
        {
            _list = new List<XLNamedRange>();
            _book = book;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return (IEnumerator)_list.GetEnumerator();
        }
        #endregion

        #region ** object model
        public int Count
        {
            get
            {
                return _list.Count;
            }
        }
        public C1XLBook Book
        {
            get
            {
                return _book;
            }
        }
        public void Clear()
        {
            // For an empty list this is called with end -1, which UpdateBeforeRemove ignores
            // because begin exceeds end.
            UpdateBeforeRemove(0, _list.Count - 1);
            _list.Clear();
        }
        public bool Contains(XLNamedRange namedRange)
        {
            return _list.Contains(namedRange);
        }
        public bool Contains(string name)
        {
            return IndexOf(name) != -1;
        }
        public int IndexOf(XLNamedRange nr)
        {
            return _list.IndexOf(nr);
        }
        /// <summary>
        /// Case-insensitive match on Name, which for built-in names is the generated text, e.g.
        /// "Print_Area" plus a sheet index. A null name throws on ToUpper.
        /// </summary>
        public int IndexOf(string name)
        {
            for (int i = 0; i < _list.Count; i++)
            {
                // Returns the first match only. Names that differ only by TabSheet share a name,
                // so later duplicates are never found here.
                if (_list[i].Name.ToUpper().Equals(name.ToUpper()))
                {
                    return i;
                }
            }
            return -1;
        }
        public bool Remove(XLNamedRange nr)
        {
            int index = _list.IndexOf(nr);
            if (index != -1)
            {
                RemoveAt(index);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Unlike Remove(XLNamedRange), which returns false, a missing name throws here.
        /// </summary>
        public void Remove(string name)
        {
            int index = IndexOf(name);
            if (index < 0)
            {
                throw new IndexOutOfRangeException(string.Format("Named range '{0}' not found.", name));
            }
            RemoveAt(index);
        }
        public void RemoveAt(int index)
        {
            // Formulas must be fixed while the list still holds the name being removed, because
            // the indices in UpdateBeforeRemove refer to the list before removal.
            UpdateBeforeRemove(index, index);
            _list.RemoveAt(index);
        }
        public XLNamedRange Add(XLNamedRange namedRange)
        {
            return Insert(Count, namedRange);
        }
        public XLNamedRange Add(string name, XLCellRange cellRange)
        {
            return Add(name, new XLCellRange[] { cellRange });
        }
        public XLNamedRange Add(string name, XLCellRange[] cellRanges)
        {
            // Invalid input yields null rather than an exception. Callers must check the result.
            if (string.IsNullOrEmpty(name) || cellRanges == null || cellRanges.Length == 0)
            {
                return null;
            }
            foreach (XLCellRange cr in cellRanges)
            {
                // A range that is empty but not "zero" rejects the whole call. Ranges checked
                // before it have already had Book and sheets assigned.
                if (cr == null || (cr.IsEmpty && !cr.IsZero))
                {
                    return null;
                }
                cr.Book = _book;
                // A range with no sheet (-1) is widened to span every sheet in the book. For
                // example, with 3 sheets it becomes sheets 0..2.
                if (_book != null && cr.SheetFrom == -1 && !cr.IsZero)
                {
                    cr.SheetFrom = 0;
                    cr.SheetTo = _book.Sheets.Count - 1;
                }
            }
            // The XLNamedRange constructor forces all row and column references to Absolute, so
            // the Relative types passed by the overloads below do not survive.
            return this.Add(new XLNamedRange(_book, name, cellRanges));
        }
        public XLNamedRange Add(string name, XLSheet sheet, int rowIndex, int colIndex)
        {
            return Add(name, new XLCellRange(sheet, rowIndex, rowIndex, colIndex, colIndex, XLReferenceType.Relative, XLReferenceType.Relative, XLReferenceType.Relative, XLReferenceType.Relative));
        }
        public XLNamedRange Add(string name, int firstSheetIndex, int lastSheetIndex, int rowIndex, int colIndex)
        {
            return Add(name, new XLCellRange(firstSheetIndex, lastSheetIndex, rowIndex, rowIndex, colIndex, colIndex, XLReferenceType.Relative, XLReferenceType.Relative, XLReferenceType.Relative, XLReferenceType.Relative));
        }
        public XLNamedRange Add(string name, XLSheet sheet, int rowIndex, int colIndex, int rowCount, int colCount)
        {
            // Counts are converted to inclusive last indices. For example, row 2 with a count of 3
            // covers rows 2..4. A count of 0 makes the last index smaller than the first.
            return Add(name, new XLCellRange(sheet, rowIndex, rowIndex + rowCount - 1, colIndex, colIndex + colCount - 1, XLReferenceType.Relative, XLReferenceType.Relative, XLReferenceType.Relative, XLReferenceType.Relative));
        }
        public XLNamedRange Insert(int index, XLNamedRange namedRange)
        {
            // Empty names are rejected with null unless they are built-in or name-only, meaning
            // every range is a zero range.
            if (namedRange.IsEmpty && !namedRange.IsBuiltInName && !namedRange.IsNameOnly)
            {
                return null;
            }
            // Duplicate check runs only when the name already has a book. The same name is allowed
            // if its TabSheet scope differs, and built-in names are never checked.
            if (namedRange.Book != null && !namedRange.IsBuiltInName)
            {
                int i = IndexOf(namedRange.Name);
                if (i != -1)
                {
                    if (_list[i].TabSheet == namedRange.TabSheet)
                    {
                        throw new ArgumentException(Strings.NamedRangeAlreadyInBook);
                    }
                }
            }
            // The name is re-parented to this collection's book even if it came from another one.
            // Its cell ranges are re-parented only when CellRanges is read.
            namedRange._book = _book;
            UpdateBeforeInsert(index);
            _list.Insert(index, namedRange);
            return namedRange;
        }
        public XLNamedRange this[int index]
        {
            get
            {
                return (index < 0 || index >= Count) ? null : _list[index];
            }
        }
        public XLNamedRange this[string name]
        {
            get
            {
                int index = IndexOf(name);
                if (index != -1)
                {
                    return _list[index];
                }
                return null;
            }
        }
        #endregion

        #region ** internal members
        /// <summary>
        /// Deep copy bound to another book. Items go straight into the list, bypassing Insert's
        /// empty and duplicate checks.
        /// </summary>
        internal XLNamedRangeCollection Clone(C1XLBook book)
        {
            XLNamedRangeCollection c = new XLNamedRangeCollection(book);
            foreach (XLNamedRange nr in this)
            {
                c._list.Add(nr.Clone(book));
            }
            return c;
        }
        internal void RemoveUncorrected()
        {
            // Removes names that fail Corrected. The index steps back after each removal so the
            // next item, which shifts into slot i, is still examined.
            for (int i = 0; i < Count; i++)
            {
                if (this[i] == null || !this[i].Corrected)
                {
                    this.RemoveAt(i);
                    i--;
                }
            }
        }
        /// <summary>
        /// Keeps cell formulas consistent before names begin..end (inclusive) are removed. Formulas
        /// that use a removed name are dropped. Name tokens pointing past the range are shifted
        /// down by the number of names removed, e.g. removing 2..3 turns index 5 into 3. Nothing is
        /// done unless the book keeps formulas.
        /// </summary>
        private void UpdateBeforeRemove(int begin, int end)
        {
            if (_book == null || begin > end || begin < 0 || end >= _list.Count)
            {
                return;
            }
            if (_book.KeepFormulas)
            {
                foreach (XLSheet sheet in _book.Sheets)
                {
                    SharedFormulaCollection list = new SharedFormulaCollection(sheet);
                    for (int r = 0; r < sheet.Rows.Count; r++)
                    {
                        // get row
                        XLRow row = sheet.Rows[r];
                        if (row._cells == null)
                        {
                            continue;
                        }

                        // enumerate row's cells
                        for (int c = 0; c < row._cells.Count; c++)
                        {
                            // get cell
                            XLCell cell = row._cells[c];
                            if (cell == null || cell._formula == null)
                            {
                                continue;
                            }

                            // check this
                            if (cell._formula.IsShared)
                            {
                                // A shared child whose parent formula was already dropped in this
                                // sheet loses its formula as well.
                                foreach (BiffFormula f in list)
                                {
                                    if (cell._formula.IsSharedFormula(f))
                                    {
                                        cell._formula = null;
                                        break;
                                    }
                                }
                            }
                            if (cell._formula == null)
                            {
                                continue;
                            }
                            bool isParentShared = cell._formula.IsParentShared;
                            var list2 = isParentShared ? cell._formula.SharedTokens : cell._formula.Tokens;
                            foreach (Tokens.Token token in list2)
                            {
                                if (!(token is Tokens.NameToken))
                                {
                                    continue;
                                }
                                // NameToken indices are 1-based, so they are converted to list
                                // positions for comparison.
                                int index = ((Tokens.NameToken)token).Index - 1;
                                if (begin <= index && end >= index)
                                {
                                    if (isParentShared)
                                    {
                                        // The parent is recorded so that later cells sharing it
                                        // are dropped too. This works only for cells visited after
                                        // the parent in this row-major scan.
                                        list.Add(cell._formula);
                                    }
                                    cell._formula = null;
                                    break;
                                }
                                else if (index > end)
                                {
                                    ((Tokens.NameToken)token).Index -= (end - begin + 1);
                                    // Clearing the cached binary forces the formula to be
                                    // re-encoded with the renumbered index.
                                    cell._formula.Data = cell._formula.SharedData = null;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Shifts name tokens that point at position index or later up by one before a name is
        /// inserted at index. Nothing is done unless the book keeps formulas.
        /// </summary>
        private void UpdateBeforeInsert(int index)
        {
            if (_book == null || index < 0 || index >= _list.Count || !_book.KeepFormulas)
            {
                return;
            }
            FormulaCollection formulas = new FormulaCollection(_book);
            formulas.Fill(null);
            foreach (BiffFormula formula in formulas)
            {
                var tokens = formula.IsParentShared ? formula.SharedTokens : formula.Tokens;
                foreach (Tokens.Token token in tokens)
                {
                    Tokens.NameToken nt = token as Tokens.NameToken;
                    if (nt != null && nt.Index - 1 >= index)
                    {
                        nt.Index++;
                        formula.Data = formula.SharedData = null;
                    }
                }
            }
        }
        internal void SheetCorrect(XLSheet sheet, int delta)
        {
            // Only the cached raw definition is cleared. The sheet indices of the cell ranges are
            // not changed here.
            for (int r = 0; r < Count; r++)
            {
                if (this[r].Book.Sheets.Contains(sheet))
                {
                    this[r]._rawDefinition = null;
                }
            }
        }
        internal void RowCorrect(XLSheet sheet, int row, int delta)
        {
            for (int r = 0; r < Count; r++)
            {
                if (this[r].Book.Sheets.Contains(sheet))
                {
                    foreach (XLCellRange cr in this[r].CellRanges)
                    {
                        // Each range shifts its own rows. The raw definition is then cleared so it
                        // is rebuilt from the updated ranges.
                        cr.RowCorrect(sheet, row, delta);
                    }
                    this[r]._rawDefinition = null;
                }
            }
        }
        internal void ColumnCorrect(XLSheet sheet, int col, int delta)
        {
            for (int r = 0; r < Count; r++)
            {
                if (this[r].Book.Sheets.Contains(sheet))
                {
                    foreach (XLCellRange cr in this[r].CellRanges)
                    {
                        cr.ColumnCorrect(sheet, col, delta);
                    }
                    this[r]._rawDefinition = null;
                }
            }
        }

        #endregion
    }
}
