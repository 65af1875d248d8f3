using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

#if PHONE
namespace C1.Phone.Excel.Tokens
#else
namespace FennoRa.Excel.Tokens
#endif
{
    /// <summary>
    /// An argument left out of a function call, as in IF(A1,,2); it prints as nothing.
    /// </summary>
    internal class MissingArgumentToken : ConstantToken
    {
        public MissingArgumentToken(C1XLBook book)
            : base(book)
        {
        }
        public override TokenType Identifier
        {
            get { return TokenType.MissArg; }
        }
        public override string ToString()
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// A string constant. The text is kept unquoted; doubled quotes of the formula text are
    /// undone here and doubled again when printed.
    /// </summary>
    internal class StringToken : ConstantToken
    {
        string _text;

        public StringToken(C1XLBook book, string text)
            : base(book)
        {
            _text = text.Replace("\"\"", "\"");
        }
        public string Text
        {
            get { return _text; }
        }
        public override TokenType Identifier
        {
            get { return TokenType.Str; }
        }
        /// <summary>
        /// Identifier, character count, option byte, then one byte per character when all of them
        /// fit in a byte and two otherwise.
        /// </summary>
        public override int Length
        {
            get { return 3 + _text.Length * (IsCompressed(_text) ? 1 : 2); }
        }
        public override void Read(BinaryReader br)
        {
            base.Read(br);
            _text = ReadString(br, br.ReadByte());
        }
        public override void Write(BinaryWriter bw)
        {
            base.Write(bw);
            bw.Write((byte)_text.Length);
            WriteString(bw, _text);
        }
        public override string ToString()
        {
            return "\"" + _text.Replace("\"", "\"\"") + "\"";
        }

        internal static bool IsCompressed(string text)
        {
            foreach (char c in text)
            {
                if (c > 0xFF) return false;
            }
            return true;
        }
        /// <summary>
        /// Reads the option byte and count characters.
        /// </summary>
        internal static string ReadString(BinaryReader br, int count)
        {
            bool wide = (br.ReadByte() & 1) != 0;
            var sb = new StringBuilder(count);
            for (int i = 0; i < count; i++)
            {
                sb.Append(wide ? (char)br.ReadUInt16() : (char)br.ReadByte());
            }
            return sb.ToString();
        }
        /// <summary>
        /// Writes the option byte and the characters (the count is written by the caller).
        /// </summary>
        internal static void WriteString(BinaryWriter bw, string text)
        {
            bool compressed = IsCompressed(text);
            bw.Write((byte)(compressed ? 0 : 1));
            foreach (char c in text)
            {
                if (compressed) bw.Write((byte)c);
                else bw.Write((ushort)c);
            }
        }
    }

    /// <summary>
    /// An error constant such as #DIV/0!, held by its code.
    /// </summary>
    internal class ErrorToken : ConstantToken
    {
        byte _code;

        public ErrorToken(C1XLBook book, byte code)
            : base(book)
        {
            _code = code;
        }
        public byte Code
        {
            get { return _code; }
        }
        public override TokenType Identifier
        {
            get { return TokenType.Err; }
        }
        public override int Length
        {
            get { return 2; }
        }
        public override void Read(BinaryReader br)
        {
            base.Read(br);
            _code = br.ReadByte();
        }
        public override void Write(BinaryWriter bw)
        {
            base.Write(bw);
            bw.Write(_code);
        }
        public override string ToString()
        {
            return XLCell.GetErrorValue(_code).Message;
        }
    }

    internal class BooleanToken : ConstantToken
    {
        bool _value;

        public BooleanToken(C1XLBook book, bool value)
            : base(book)
        {
            _value = value;
        }
        public bool Value
        {
            get { return _value; }
        }
        public override TokenType Identifier
        {
            get { return TokenType.Bool; }
        }
        public override int Length
        {
            get { return 2; }
        }
        public override void Read(BinaryReader br)
        {
            base.Read(br);
            _value = br.ReadByte() != 0;
        }
        public override void Write(BinaryWriter bw)
        {
            base.Write(bw);
            bw.Write((byte)(_value ? 1 : 0));
        }
        public override string ToString()
        {
            return _value ? "TRUE" : "FALSE";
        }
    }

    /// <summary>
    /// A whole number from 0 to 65535, stored in two bytes.
    /// </summary>
    internal class IntergerToken : ConstantToken
    {
        int _value;

        public IntergerToken(C1XLBook book, int value)
            : base(book)
        {
            _value = value;
        }
        public int Value
        {
            get { return _value; }
        }
        public override TokenType Identifier
        {
            get { return TokenType.Int; }
        }
        public override int Length
        {
            get { return 3; }
        }
        public override void Read(BinaryReader br)
        {
            base.Read(br);
            _value = br.ReadUInt16();
        }
        public override void Write(BinaryWriter bw)
        {
            base.Write(bw);
            bw.Write((ushort)_value);
        }
        public override string ToString()
        {
            return _value.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// A floating-point number, stored as an 8-byte double.
    /// </summary>
    internal class NumberToken : ConstantToken
    {
        double _value;

        public NumberToken(C1XLBook book, double value)
            : base(book)
        {
            _value = value;
        }
        public double Value
        {
            get { return _value; }
        }
        public override TokenType Identifier
        {
            get { return TokenType.Num; }
        }
        public override int Length
        {
            get { return 9; }
        }
        public override void Read(BinaryReader br)
        {
            base.Read(br);
            _value = br.ReadDouble();
        }
        public override void Write(BinaryWriter bw)
        {
            base.Write(bw);
            bw.Write(_value);
        }
        public override string ToString()
        {
            return _value.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// An array constant such as {1,2;3,4}. The token itself has seven unused bytes; its values
    /// follow the whole formula stream (see BiffFormula.Parse and ToArray).
    /// </summary>
    internal class ArrayToken : ConstantToken
    {
        List<object> _values = new List<object>();

        public ArrayToken(C1XLBook book)
            : base(book)
        {
            Rows = 1;
            Columns = 1;
        }
        /// <summary>
        /// Rows of the array; the parser counts one more for each ';'.
        /// </summary>
        public int Rows { get; set; }
        /// <summary>
        /// The parser counts one more for each ',' of the first row; the values are laid out by Rows.
        /// </summary>
        public int Columns { get; set; }
        int ColumnCount
        {
            get { return Math.Max(1, _values.Count / Math.Max(1, Rows)); }
        }
        public override TokenType Identifier
        {
            get { return TokenType.Array; }
        }
        public override int Length
        {
            get { return 8; }
        }
        public override Token Clone(C1XLBook book)
        {
            ArrayToken token = (ArrayToken)base.Clone(book);
            token._values = new List<object>(_values);
            return token;
        }
        /// <summary>
        /// Adds one value given as formula text: a number, a quoted string, TRUE, FALSE or an
        /// error such as #N/A.
        /// </summary>
        public void Add(string text)
        {
            text = text.Trim();
            double d;
            if (text.StartsWith("\"") && text.EndsWith("\"") && text.Length > 1)
                _values.Add(text.Substring(1, text.Length - 2).Replace("\"\"", "\""));
            else if (text.Equals("TRUE", StringComparison.OrdinalIgnoreCase))
                _values.Add(true);
            else if (text.Equals("FALSE", StringComparison.OrdinalIgnoreCase))
                _values.Add(false);
            else if (text.StartsWith("#"))
                _values.Add(XLCell.GetErrorValue(XLCell.GetErrorCode(new Exception(text))));
            else if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                _values.Add(d);
            else
                _values.Add(null);
        }
        public override void Read(BinaryReader br)
        {
            base.Read(br);
            br.ReadBytes(7);
        }
        public override void Write(BinaryWriter bw)
        {
            base.Write(bw);
            bw.Write(new byte[7]);
        }
        /// <summary>
        /// Reads the values: column count - 1, row count - 1, then a type byte and data per value.
        /// </summary>
        public void ReadValues(BinaryReader br)
        {
            Columns = br.ReadByte() + 1;
            Rows = br.ReadUInt16() + 1;
            _values.Clear();
            for (int i = 0; i < Rows * Columns; i++)
            {
                switch ((ArrayValuesType)br.ReadByte())
                {
                    case ArrayValuesType.Floating:
                        _values.Add(br.ReadDouble());
                        break;
                    case ArrayValuesType.String:
                        _values.Add(StringToken.ReadString(br, br.ReadUInt16()));
                        break;
                    case ArrayValuesType.Boolean:
                        _values.Add(br.ReadByte() != 0);
                        br.ReadBytes(7);
                        break;
                    case ArrayValuesType.Error:
                        _values.Add(XLCell.GetErrorValue(br.ReadByte()));
                        br.ReadBytes(7);
                        break;
                    default:
                        _values.Add(null);
                        br.ReadBytes(8);
                        break;
                }
            }
        }
        public void WriteValues(BinaryWriter bw)
        {
            bw.Write((byte)(ColumnCount - 1));
            bw.Write((ushort)(Rows - 1));
            foreach (object value in _values)
            {
                if (value is double)
                {
                    bw.Write((byte)ArrayValuesType.Floating);
                    bw.Write((double)value);
                }
                else if (value is string)
                {
                    bw.Write((byte)ArrayValuesType.String);
                    bw.Write((ushort)((string)value).Length);
                    StringToken.WriteString(bw, (string)value);
                }
                else if (value is bool || value is Exception)
                {
                    bool b = value is bool;
                    bw.Write((byte)(b ? ArrayValuesType.Boolean : ArrayValuesType.Error));
                    bw.Write(b ? (byte)((bool)value ? 1 : 0) : XLCell.GetErrorCode((Exception)value));
                    bw.Write(new byte[7]);
                }
                else
                {
                    bw.Write((byte)ArrayValuesType.Empty);
                    bw.Write(new byte[8]);
                }
            }
        }
        public override string ToString()
        {
            var sb = new StringBuilder("{");
            int cols = ColumnCount;
            for (int i = 0; i < _values.Count; i++)
            {
                if (i > 0) sb.Append(i % cols == 0 ? ';' : ',');
                object value = _values[i];
                if (value is string) sb.Append('"').Append(((string)value).Replace("\"", "\"\"")).Append('"');
                else if (value is bool) sb.Append((bool)value ? "TRUE" : "FALSE");
                else if (value is Exception) sb.Append(((Exception)value).Message);
                else if (value is double) sb.Append(((double)value).ToString(CultureInfo.InvariantCulture));
            }
            return sb.Append('}').ToString();
        }
    }
}
