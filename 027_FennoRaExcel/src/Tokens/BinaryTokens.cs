#if PHONE
namespace C1.Phone.Excel.Tokens
#else
namespace FennoRa.Excel.Tokens
#endif
{
    // the binary operators, each with its code and the text written between its operands
    internal class AdditionToken : BinaryToken
    {
        public AdditionToken(C1XLBook book)
            : base(book)
        {
        }
        public override TokenType Identifier
        {
            get { return TokenType.Add; }
        }
        public override string ToString()
        {
            return "+";
        }
    }

    internal class SubtractionToken : BinaryToken
    {
        public SubtractionToken(C1XLBook book)
            : base(book)
        {
        }
        public override TokenType Identifier
        {
            get { return TokenType.Sub; }
        }
        public override string ToString()
        {
            return "-";
        }
    }

    internal class MultiplicationToken : BinaryToken
    {
        public MultiplicationToken(C1XLBook book)
            : base(book)
        {
        }
        public override TokenType Identifier
        {
            get { return TokenType.Mul; }
        }
        public override string ToString()
        {
            return "*";
        }
    }

    internal class DivisionToken : BinaryToken
    {
        public DivisionToken(C1XLBook book)
            : base(book)
        {
        }
        public override TokenType Identifier
        {
            get { return TokenType.Div; }
        }
        public override string ToString()
        {
            return "/";
        }
    }

    internal class ExponentiationToken : BinaryToken
    {
        public ExponentiationToken(C1XLBook book)
            : base(book)
        {
        }
        public override TokenType Identifier
        {
            get { return TokenType.Power; }
        }
        public override string ToString()
        {
            return "^";
        }
    }

    internal class ConcatenationToken : BinaryToken
    {
        public ConcatenationToken(C1XLBook book)
            : base(book)
        {
        }
        public override TokenType Identifier
        {
            get { return TokenType.Concat; }
        }
        public override string ToString()
        {
            return "&";
        }
    }

    internal class LessToken : BinaryToken
    {
        public LessToken(C1XLBook book)
            : base(book)
        {
        }
        public override TokenType Identifier
        {
            get { return TokenType.LT; }
        }
        public override string ToString()
        {
            return "<";
        }
    }

    internal class LessEqualToken : BinaryToken
    {
        public LessEqualToken(C1XLBook book)
            : base(book)
        {
        }
        public override TokenType Identifier
        {
            get { return TokenType.LE; }
        }
        public override string ToString()
        {
            return "<=";
        }
    }

    internal class EqualToken : BinaryToken
    {
        public EqualToken(C1XLBook book)
            : base(book)
        {
        }
        public override TokenType Identifier
        {
            get { return TokenType.EQ; }
        }
        public override string ToString()
        {
            return "=";
        }
    }

    internal class GreaterEqualToken : BinaryToken
    {
        public GreaterEqualToken(C1XLBook book)
            : base(book)
        {
        }
        public override TokenType Identifier
        {
            get { return TokenType.GE; }
        }
        public override string ToString()
        {
            return ">=";
        }
    }

    internal class GreaterToken : BinaryToken
    {
        public GreaterToken(C1XLBook book)
            : base(book)
        {
        }
        public override TokenType Identifier
        {
            get { return TokenType.GT; }
        }
        public override string ToString()
        {
            return ">";
        }
    }

    internal class NotEqualToken : BinaryToken
    {
        public NotEqualToken(C1XLBook book)
            : base(book)
        {
        }
        public override TokenType Identifier
        {
            get { return TokenType.NE; }
        }
        public override string ToString()
        {
            return "<>";
        }
    }

    internal class IntersectionToken : BinaryToken
    {
        public IntersectionToken(C1XLBook book)
            : base(book)
        {
        }
        public override TokenType Identifier
        {
            get { return TokenType.Isect; }
        }
        public override string ToString()
        {
            return " ";
        }
    }

    internal class UnionToken : BinaryToken
    {
        public UnionToken(C1XLBook book)
            : base(book)
        {
        }
        public override TokenType Identifier
        {
            get { return TokenType.Union; }
        }
        public override string ToString()
        {
            return ",";
        }
    }

    internal class RangeToken : BinaryToken
    {
        public RangeToken(C1XLBook book)
            : base(book)
        {
        }
        public override TokenType Identifier
        {
            get { return TokenType.Range; }
        }
        public override string ToString()
        {
            return ":";
        }
    }
}
