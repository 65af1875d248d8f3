using System;
using System.Collections.Generic;
using System.IO;

#if PHONE
namespace C1.Phone.Excel.Tokens
#else
namespace FennoRa.Excel.Tokens
#endif
{
    /// <summary>
    /// One token of a parsed formula in its binary (BIFF8) form. Tokens from 0x20 up carry their
    /// operand class in bits 5 and 6 of the identifier byte; <see cref="Identifier"/> is the
    /// reference-class code and <see cref="RealIdentifier"/> the byte that is written.
    /// </summary>
    internal abstract class Token
    {
        #region ** fields
        C1XLBook _book;
        ParamClassType _paramClass;
        List<Token> _children;
        #endregion

        #region ** ctor
        protected Token(C1XLBook book)
        {
            _book = book;
        }
        #endregion

        #region ** object model
        public C1XLBook Book
        {
            get { return _book; }
        }
        public abstract TokenType Identifier { get; }
        /// <summary>
        /// Size of the token in the formula stream, the identifier byte included.
        /// </summary>
        public virtual int Length
        {
            get { return 1; }
        }
        public ParamClassType ParamClass
        {
            get { return _paramClass; }
            set { _paramClass = value; }
        }
        /// <summary>
        /// The operands of an operator or function, linked while the text is parsed.
        /// </summary>
        public List<Token> Children
        {
            get
            {
                if (_children == null) _children = new List<Token>();
                return _children;
            }
        }
        /// <summary>
        /// Number of tokens below this one in the stream that belong to its operands.
        /// </summary>
        public int NumTokens
        {
            get
            {
                int count = 0;
                if (_children != null)
                {
                    foreach (Token child in _children)
                        count += 1 + child.NumTokens;
                }
                return count;
            }
        }
        /// <summary>
        /// True for tokens whose operand class is never changed by the parser.
        /// </summary>
        public virtual bool IsBaseToken
        {
            get { return false; }
        }
        /// <summary>
        /// The class a classified token gets when the parser gave it none.
        /// </summary>
        protected virtual ParamClassType DefaultParamClass
        {
            get { return ParamClassType.Ref; }
        }
        public byte RealIdentifier
        {
            get
            {
                int id = (int)Identifier;
                if (id < 0x20) return (byte)id;
                return (byte)((id & 0x1F) | ((int)_paramClass << 5));
            }
        }
        #endregion

        #region ** read, write
        protected void ReadIdentifier(byte id)
        {
            if (id >= 0x20)
                _paramClass = (ParamClassType)((id >> 5) & 3);
        }
        protected void SetParamClass()
        {
            if (_paramClass == ParamClassType.None && (int)Identifier >= 0x20)
                _paramClass = DefaultParamClass;
        }
        public virtual void Read(BinaryReader br)
        {
            ReadIdentifier(br.ReadByte());
        }
        public virtual void Write(BinaryWriter bw)
        {
            SetParamClass();
            bw.Write(RealIdentifier);
        }
        /// <summary>
        /// Reads the next token of a formula stream.
        /// </summary>
        public static Token Create(BinaryReader br, C1XLBook book)
        {
            int id = br.ReadByte();
            br.BaseStream.Seek(-1, SeekOrigin.Current);
            Token token = New((TokenType)(id < 0x20 ? id : (id & 0x1F) | 0x20), book);
            if (token == null)
                C1XLBook.Throw(Strings.InvalidFileFormat);
            token.Read(br);
            return token;
        }
        static Token New(TokenType type, C1XLBook book)
        {
            switch (type)
            {
                case TokenType.Exp: return new ExpressionToken(book);
                case TokenType.Tbl: return new TableToken(book);
                case TokenType.Add: return new AdditionToken(book);
                case TokenType.Sub: return new SubtractionToken(book);
                case TokenType.Mul: return new MultiplicationToken(book);
                case TokenType.Div: return new DivisionToken(book);
                case TokenType.Power: return new ExponentiationToken(book);
                case TokenType.Concat: return new ConcatenationToken(book);
                case TokenType.LT: return new LessToken(book);
                case TokenType.LE: return new LessEqualToken(book);
                case TokenType.EQ: return new EqualToken(book);
                case TokenType.GE: return new GreaterEqualToken(book);
                case TokenType.GT: return new GreaterToken(book);
                case TokenType.NE: return new NotEqualToken(book);
                case TokenType.Isect: return new IntersectionToken(book);
                case TokenType.Union: return new UnionToken(book);
                case TokenType.Range: return new RangeToken(book);
                case TokenType.Uplus: return new UnaryPlusToken(book);
                case TokenType.Uminus: return new UnaryMinusToken(book);
                case TokenType.Percent: return new PercentToken(book);
                case TokenType.Paren: return new ParenthesesToken(book);
                case TokenType.MissArg: return new MissingArgumentToken(book);
                case TokenType.Str: return new StringToken(book, string.Empty);
                case TokenType.Attr: return new AttributeToken(book);
                case TokenType.Err: return new ErrorToken(book, 0);
                case TokenType.Bool: return new BooleanToken(book, false);
                case TokenType.Int: return new IntergerToken(book, 0);
                case TokenType.Num: return new NumberToken(book, 0);
                case TokenType.Array: return new ArrayToken(book);
                case TokenType.Func: return new FunctionFixedToken(book);
                case TokenType.FuncVar: return new FunctionVariableToken(book);
                case TokenType.Name: return new NameToken(book, 0);
                case TokenType.Ref: return new ReferenceToken(book);
                case TokenType.Area: return new AreaToken(book);
                case TokenType.RefErr: return new ReferenceErrorToken(book);
                case TokenType.AreaErr: return new AreaErrorToken(book);
                case TokenType.RefN: return new ReferenceNToken(book);
                case TokenType.AreaN: return new AreaNToken(book);
                case TokenType.MemArea:
                case TokenType.MemErr:
                case TokenType.MemNoMem:
                    return new MemoryAreaToken(book, type);
                case TokenType.MemFunc:
                case TokenType.MemAreaN:
                case TokenType.MemNoMemN:
                    return new MemoryFunctionToken(book, type);
                case TokenType.NameX: return new ExternalNameToken(book, 0, 0);
                case TokenType.Ref3d: return new Reference3DToken(book);
                case TokenType.Area3d: return new Area3DToken(book);
                case TokenType.RefErr3d: return new ReferenceError3DToken(book);
                case TokenType.AreaErr3d: return new AreaError3DToken(book);
            }
            return null;
        }
        #endregion

        #region ** clone, corrections
        /// <summary>
        /// Copies the token for another book; the parser's operand links are not copied.
        /// </summary>
        public virtual Token Clone(C1XLBook book)
        {
            Token token = (Token)MemberwiseClone();
            token._book = book;
            token._children = null;
            return token;
        }
        /// <summary>
        /// Called when a sheet is inserted (delta 1) or removed (delta -1) at the index of sheet.
        /// </summary>
        internal virtual void SheetCorrect(XLSheet sheet, int delta)
        {
        }
        /// <summary>
        /// Called when delta rows are inserted (or removed, delta negative) at row of sheet.
        /// </summary>
        internal virtual void RowCorrect(XLSheet sheet, int row, int delta)
        {
        }
        internal virtual void ColumnCorrect(XLSheet sheet, int col, int delta)
        {
        }
        #endregion
    }

    /// <summary>
    /// Tokens that take operands from the stack: operators, functions and attributes.
    /// </summary>
    internal abstract class OperationToken : Token
    {
        protected OperationToken(C1XLBook book)
            : base(book)
        {
        }
        public abstract int OperandCount { get; }
        public abstract string ToFormula(string[] operands);
    }

    /// <summary>
    /// Base class for operators with two operands, written between them: "A1" and "2" give
    /// "A1+2".
    /// </summary>
    internal abstract class BinaryToken : OperationToken
    {
        protected BinaryToken(C1XLBook book)
            : base(book)
        {
        }
        public override int OperandCount
        {
            get { return 2; }
        }
        public override string ToFormula(string[] operands)
        {
            if (operands.Length < 2)
                return ToString() + string.Join(string.Empty, operands);
            return operands[0] + ToString() + operands[1];
        }
    }

    /// <summary>
    /// Constant operands: numbers, strings, booleans, errors, arrays, missing arguments.
    /// </summary>
    internal abstract class ConstantToken : Token
    {
        protected ConstantToken(C1XLBook book)
            : base(book)
        {
        }
        protected override ParamClassType DefaultParamClass
        {
            get { return ParamClassType.Array; }
        }
    }

    /// <summary>
    /// Tokens that stand for a whole formula kept elsewhere: a shared or array formula (Exp) or
    /// a data table (Tbl); they hold the cell of that formula.
    /// </summary>
    internal abstract class ControlToken : Token
    {
        protected ControlToken(C1XLBook book)
            : base(book)
        {
        }
        public int Row { get; set; }
        public int Column { get; set; }
        public override int Length
        {
            get { return 5; }
        }
        public override void Read(BinaryReader br)
        {
            base.Read(br);
            Row = br.ReadUInt16();
            Column = br.ReadUInt16();
        }
        public override void Write(BinaryWriter bw)
        {
            base.Write(bw);
            bw.Write((ushort)Row);
            bw.Write((ushort)Column);
        }
        public override string ToString()
        {
            return new CellReference(Row, Column).ToString();
        }
    }

    internal class ExpressionToken : ControlToken
    {
        public ExpressionToken(C1XLBook book)
            : base(book)
        {
        }
        public override TokenType Identifier
        {
            get { return TokenType.Exp; }
        }
    }

    internal class TableToken : ControlToken
    {
        public TableToken(C1XLBook book)
            : base(book)
        {
        }
        public override TokenType Identifier
        {
            get { return TokenType.Tbl; }
        }
    }
}
