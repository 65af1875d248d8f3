#if PHONE
namespace C1.Phone.Excel
#else
namespace FennoRa.Excel
#endif
{
    /// <summary>
    /// An entry of the book's external sheet list: the first and last sheet a 3-D reference spans.
    /// Formula streams name sheets by their index in this list.
    /// </summary>
    internal class BiffExtSheet
    {
        internal BiffExtSheet(int firstIndex, int lastIndex)
        {
            FirstIndex = firstIndex;
            LastIndex = lastIndex;
        }

        public int FirstIndex { get; private set; }
        public int LastIndex { get; private set; }

        internal static short Add(C1XLBook book, int sheetIndex)
        {
            return Add(book, sheetIndex, sheetIndex);
        }
        /// <summary>
        /// Returns the index of the entry for these sheets, adding it when the list lacks one.
        /// </summary>
        internal static short Add(C1XLBook book, int firstIndex, int lastIndex)
        {
            var list = book._extSheets;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].FirstIndex == firstIndex && list[i].LastIndex == lastIndex)
                    return (short)i;
            }
            list.Add(new BiffExtSheet(firstIndex, lastIndex));
            return (short)(list.Count - 1);
        }
        internal static BiffExtSheet GetExtSheet(C1XLBook book, int index)
        {
            if (index < 0 || index >= book._extSheets.Count)
                C1XLBook.Throw(Strings.InvalidFileFormat);
            return book._extSheets[index];
        }
    }

    /// <summary>
    /// A name the book does not define, such as a function the function table lacks, with the
    /// definition it is given ("#REF!" when it has none).
    /// </summary>
    internal class BiffExtName
    {
        internal BiffExtName(C1XLBook book, string name, string definition)
        {
            Book = book;
            Name = name;
            Definition = definition;
        }

        public C1XLBook Book { get; private set; }
        public string Name { get; private set; }
        public string Definition { get; private set; }
    }
}
