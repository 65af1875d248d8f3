#if PHONE
namespace C1.Phone.Excel.Tokens
#else
namespace FennoRa.Excel.Tokens
#endif
{
    /// <summary>
    /// Token for a 3-D area reference that has become invalid; it keeps the Area3DToken layout but
    /// prints as "?".
    /// </summary>
    internal class AreaError3DToken : Area3DToken
    {
        #region ** ctor
        public AreaError3DToken(C1XLBook book)
            : base(book)
        {
        }
        public AreaError3DToken(C1XLBook book, string sheetName, string areaRef)
            : base(book, sheetName, areaRef)
        {
        }
        #endregion

        #region ** object model
        #endregion

        #region ** base members over-ride
        public override TokenType Identifier
        {
            get { return TokenType.AreaErr3d; }
        }
        public override string ToString()
        {
            return "?";
        }
        #endregion
    }
}
