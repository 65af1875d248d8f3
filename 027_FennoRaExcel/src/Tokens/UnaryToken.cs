using System.Text;

#if PHONE
namespace C1.Phone.Excel.Tokens
#else
namespace FennoRa.Excel.Tokens
#endif
{
    /// <summary>
    /// Base class for operators with one operand; by default the operator text is written in front
    /// of the operand, so "-" and "A1" give "-A1".
    /// </summary>
    internal abstract class  UnaryToken : OperationToken
    {
        #region ** ctor
        public UnaryToken(C1XLBook book)
            : base(book)
        {
        }
		#endregion

		#region ** overrides
		public override int  OperandCount
        {
            get { return 1; }
        }
        public override bool IsBaseToken
        {
            get { return true; }
        }
        /// <summary>
        /// Every operand is appended in order, so an empty array gives back only the operator text.
        /// </summary>
        public override string ToFormula(string[] operands)
        {
            var ret = new StringBuilder(ToString());
            for (int i = 0; i < operands.Length; i++)
            {
                ret.Append(operands[i]);
            }
            return ret.ToString();
        }
		#endregion
	}

    /// <summary>
    /// A token with no effect; its empty text means ToFormula just joins the operands.
    /// </summary>
    internal class NoneToken : UnaryToken
    {
        #region ** ctor
        public NoneToken(C1XLBook book)
            : base(book)
        {
        }
        #endregion

        #region ** object model
        #endregion

        #region ** base members over-ride
        public override TokenType Identifier
        {
            get { return TokenType.No; }
        }
        public override string ToString()
        {
            return string.Empty;
        }
        #endregion
    }

    internal class UnaryPlusToken :  UnaryToken
    {
        #region ** ctor
        public UnaryPlusToken(C1XLBook book)
            : base(book)
        {
        }
        #endregion

        #region ** object model
        #endregion

        #region ** base members over-ride
        public override TokenType Identifier
        {
            get { return TokenType.Uplus; }
        }
        public override string ToString()
        {
            return "+";
        }
        #endregion
    }

     internal class UnaryMinusToken :  UnaryToken
    {
        #region ** ctor
        public UnaryMinusToken(C1XLBook book)
            : base(book)
        {
        }
        #endregion

        #region ** object model
        #endregion

        #region ** base members over-ride
        public override TokenType Identifier
        {
            get { return TokenType.Uminus; }
        }
        public override string ToString()
        {
            return "-";
        }
		#endregion
	}

    internal class PercentToken : UnaryToken
    {
        #region ** ctor
        public PercentToken(C1XLBook book)
            : base(book)
        {
        }
        #endregion

        #region ** object model
        #endregion

        #region ** base members over-ride
        public override TokenType Identifier
        {
            get { return TokenType.Percent; }
        }
        /// <summary>
        /// Percent is a postfix operator, so the sign goes after the operand; "A1" gives "A1%".
        /// </summary>
        public override string ToFormula(string[] operands)
        {
            return operands[0] + "%";
        }
        public override string ToString()
        {
            return "%";
        }
        #endregion
    }

    internal class ParenthesesToken : UnaryToken
    {
        #region ** ctor
        public ParenthesesToken(C1XLBook book)
            : base(book)
        {
        }
        #endregion

        #region ** object model
        #endregion

        #region ** base members over-ride
        public override TokenType Identifier
        {
            get { return TokenType.Paren; }
        }
        /// <summary>
        /// Wraps the single operand in brackets; ToString's "()" is used only as a label.
        /// </summary>
        public override string ToFormula(string[] operands)
        {
            return "(" + operands[0] + ")";
        }
        public override string ToString()
        {
            return "()";
        }
        #endregion
    }
}
