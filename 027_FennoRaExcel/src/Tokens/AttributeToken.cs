using System.Collections.Generic;
using System.IO;

#if PHONE
namespace C1.Phone.Excel.Tokens
#else
namespace FennoRa.Excel.Tokens
#endif
{
    /// <summary>
    /// Attribute token: the jumps of an optimized IF or CHOOSE, a GOTO, a SUM with one argument,
    /// a volatile mark, or spaces and line breaks kept from the formula text. Only the SUM form
    /// takes an operand when the formula is printed; the others print as nothing.
    /// </summary>
    internal class AttributeToken : OperationToken
    {
        #region ** fields
        TokenAttributes _options;
        int _value;
        SpacesType _spacesType;
        List<int> _offsets;
        List<Token> _cases;
        #endregion

        #region ** ctor
        public AttributeToken(C1XLBook book)
            : base(book)
        {
        }
        /// <summary>
        /// For a CHOOSE (Skip) the value is the number of choices less one, and the jump table
        /// is filled in afterwards.
        /// </summary>
        public AttributeToken(C1XLBook book, TokenAttributes options, int value)
            : base(book)
        {
            _options = options;
            _value = value;
            if (options == TokenAttributes.Skip)
            {
                _offsets = new List<int>();
                _cases = new List<Token>();
            }
        }
        public AttributeToken(C1XLBook book, SpacesType spacesType, int count)
            : base(book)
        {
            _options = TokenAttributes.Space;
            _spacesType = spacesType;
            _value = count;
        }
        #endregion

        #region ** object model
        public TokenAttributes Options
        {
            get { return _options; }
        }
        /// <summary>
        /// The jump distance in bytes, the count of choices or the count of spaces.
        /// </summary>
        public int Value
        {
            get { return _value; }
            set { _value = value; }
        }
        public SpacesType SpacesType
        {
            get { return _spacesType; }
        }
        public int Spaces
        {
            get { return _value; }
            set { _value = value; }
        }
        /// <summary>
        /// The jump table of a CHOOSE, null for the other attributes.
        /// </summary>
        public List<int> Offsets
        {
            get { return _offsets; }
        }
        /// <summary>
        /// The first token of each choice of a CHOOSE, found while the stream is parsed.
        /// </summary>
        public List<Token> Cases
        {
            get { return _cases; }
        }
        #endregion

        #region ** overrides
        public override TokenType Identifier
        {
            get { return TokenType.Attr; }
        }
        public override int Length
        {
            get { return _offsets != null ? 4 + 2 * (_value + 1) : 4; }
        }
        public override int OperandCount
        {
            get { return _options == TokenAttributes.Sum ? 1 : 0; }
        }
        /// <summary>
        /// A SUM prints its operand as SUM(x); an optimized IF hands back the IF it carries.
        /// </summary>
        public override string ToFormula(string[] operands)
        {
            if (_options == TokenAttributes.Sum)
                return "SUM(" + (operands.Length > 0 ? operands[0] : string.Empty) + ")";
            return operands.Length > 0 ? operands[0] : string.Empty;
        }
        public override string ToString()
        {
            return _options == TokenAttributes.Sum ? "SUM" : string.Empty;
        }
        public override Token Clone(C1XLBook book)
        {
            AttributeToken token = (AttributeToken)base.Clone(book);
            if (_offsets != null)
            {
                token._offsets = new List<int>(_offsets);
                token._cases = new List<Token>();
            }
            return token;
        }
        public override void Read(BinaryReader br)
        {
            base.Read(br);
            _options = (TokenAttributes)br.ReadByte();
            if (_options == TokenAttributes.Space)
            {
                _spacesType = (SpacesType)br.ReadByte();
                _value = br.ReadByte();
                return;
            }
            _value = br.ReadUInt16();
            if (_options == TokenAttributes.Skip)
            {
                _offsets = new List<int>();
                _cases = new List<Token>();
                for (int i = 0; i <= _value; i++)
                    _offsets.Add(br.ReadUInt16());
            }
        }
        public override void Write(BinaryWriter bw)
        {
            base.Write(bw);
            bw.Write((byte)_options);
            if (_options == TokenAttributes.Space)
            {
                bw.Write((byte)_spacesType);
                bw.Write((byte)_value);
                return;
            }
            bw.Write((ushort)(_options == TokenAttributes.Sum ? 0 : _value));
            if (_offsets != null)
            {
                for (int i = 0; i <= _value; i++)
                    bw.Write((ushort)(i < _offsets.Count ? _offsets[i] : 0));
            }
        }
        #endregion
    }
}
