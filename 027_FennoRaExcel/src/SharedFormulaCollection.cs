using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

#if PHONE
namespace C1.Phone.Excel
#else
namespace FennoRa.Excel
#endif
{
    internal class SharedFormulaCollection : Collection<BiffFormula>
    {
        internal XLSheet _sheet;
        internal SharedFormulaCollection(XLSheet sheet)
        {
            _sheet = sheet;
        }

        public XLSheet Sheet
        {
            get { return _sheet; }
        }

        public C1XLBook Book
        {
            get {
                if (_sheet == null) return null;
                return _sheet.Book;
            }
        }

        /// <summary>
        /// Returns the index of the formula whose SharedArea contains the cell and reports the
        /// smallest adv. For example, matches with adv 5 and adv 2 return the second one. Returns
        /// -1 when no area contains the cell.
        /// </summary>
        public int IndexOf(int row, int col)
        {
            Dictionary<int, int> list = new Dictionary<int, int>();
            for (int i = 0; i < this.Count; i++)
            {
                AreaReference area = this[i].SharedArea;
                int adv;
                if (area.Contains(row, col, out adv) && !list.ContainsKey(adv))
                    list.Add(adv, i);
            }
            // int.MaxValue marks that nothing matched.
            int res = int.MaxValue;
            foreach (int k in list.Keys)
                res = Math.Min(res, k);
            if (res != int.MaxValue)
                return list[res];
            return -1;
        }
    }
}
