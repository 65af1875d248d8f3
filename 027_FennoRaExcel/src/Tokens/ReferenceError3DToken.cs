#if PHONE
namespace C1.Phone.Excel.Tokens
#else
namespace FennoRa.Excel.Tokens
#endif
{
    /// <summary>
    /// Token for a 3-D single-cell reference that has become invalid; it keeps the base layout but
    /// prints as "?".
    /// </summary>
    internal class ReferenceError3DToken : Reference3DToken
    {
        #region ** ctor
        public ReferenceError3DToken(C1XLBook book)
            : base(book)
        {
        }
        public ReferenceError3DToken(C1XLBook book, string sheetName, string cellRef)
            : base(book, sheetName, cellRef)
        {
        }
        #endregion

        #region ** object model
        #endregion

        #region ** base members over-ride
        public override TokenType Identifier
        {
            get { return TokenType.RefErr3d; }
        }
        public override string ToString()
        {
            return "?";
        }
        #endregion
    }
}
