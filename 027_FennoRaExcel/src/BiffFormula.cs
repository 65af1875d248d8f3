using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
#if PHONE
using C1.Phone.Excel.Tokens;
#else
using FennoRa.Excel.Tokens;
#endif

#if PHONE
namespace C1.Phone.Excel
#else
namespace FennoRa.Excel
#endif
{
	internal class BiffFormula
	{
		#region Fields
		private byte[] _data;
		private byte[] _sharedData;
		internal object _owner;
		private FormulaFlags _options;
		private Stack<Token> _tokens;
		private Stack<Token> _sharedTokens;
		private AreaReference _sharedArea;
		private object _value;
		#endregion

		#region BiffFormula
		internal BiffFormula(object owner)
		{
			_owner = owner;
		}

		internal BiffFormula(string formula)
		{
			_value = formula;
		}
		#endregion

		#region Properties
		internal byte[] Data
		{
			get
			{
				if (_tokens == null)
					return _data;
				return ToArray(_tokens);
			}
			set { _data = value; }
		}

		internal byte[] SharedData
		{
			get
			{
				if (_sharedTokens == null)
					return _sharedData;
				return GetSharedData();
			}
			set { _sharedData = value; }
		}

		internal FormulaFlags Options
		{
			get { return _options; }
			set { _options = value; }
		}

		public object Value
		{
			get { return _value; }
			set { _value = value; }
		}

		/// <summary>
		/// Builds a shared or array record body: the row range and column range of the shared area,
		/// an options word, then the token bytes. For array formulas, the options word is followed
		/// by the anchor row, anchor column and a trailing 255 byte.
		/// </summary>
		private byte[] GetSharedData()
		{
			byte[] data;
			// Array-shared tokens are held in relative form and are turned back into absolute
			// references before they are written.
			if ((_options & FormulaFlags.ArrayShared) != 0)
			{
				data = ToArray(SharedToReal(_sharedTokens));
			}
			else
			{
				data = ToArray(_sharedTokens);
			}
			CellReference[] refs = _sharedArea.CellReferences;
			using (MemoryStream ms = new MemoryStream())
			{
				using (BinaryWriter bw = new BinaryWriter(ms))
				{
					bw.Write((ushort)refs[0].Row);
					// A one-cell area has a single reference, so the first and last row and column
					// are the same.
					bw.Write((ushort)(refs.Length > 1 ? refs[1].Row : refs[0].Row));
					bw.Write((byte)refs[0].Column);
					bw.Write((byte)(refs.Length > 1 ? refs[1].Column : refs[0].Column));
					if (IsArray)
					{
						// Only the two low flag bits are written as the array options.
						bw.Write((ushort)((int)_options & 3));
						bw.Write((ushort)refs[0].Row);
						bw.Write((byte)refs[0].Column);
						bw.Write((byte)255);
					}
					else
					{
						bw.Write((ushort)0);
					}
					bw.Write(data);
					bw.Flush();
					return ms.ToArray();
				}
			}
		}

		public string Text
		{
			get
			{
				if (Book != null && _tokens != null)
				{
					try
					{
						if (_sharedTokens != null)
						{
							// Stored shared tokens are relative to SharedRow and SharedColumn, so
							// they are resolved before being shown as text.
							return ToString(SharedToReal(_sharedTokens));
						}
						// A cell that only points at a shared formula gets its text from the
						// sheet's shared formula whose anchor matches the cell's expression token.
						if (IsShared && Sheet != null)
						{
							foreach (BiffFormula formula in Sheet._sharedFormulas)
							{
								if (IsSharedFormula(formula))
								{
									return ToString(SharedToReal(formula._sharedTokens));
								}
							}
							// If no anchor formula matches, the result is empty text rather than
							// an exception.
							return string.Empty;
						}
						if (IsTable)
						{
							// The anchor cell of a data table shows TABLE with its input cells. In
							// the one-input case both arguments are the same input reference.
							if (IsMainTable)
							{
								CellReference cellRef = new CellReference(InputRow, InputColumn);
								string input1, input2;
								input1 = input2 = cellRef.ToString();
								if ((Options & FormulaFlags.DT2D) != 0)
								{
									cellRef = new CellReference(SharedRow, SharedColumn);
									input2 = cellRef.ToString();
								}
								return string.Format("TABLE({0};{1})", input1, input2);
							}
							// The other cells of a table hold one table token that names the
							// anchor. Their text is taken from the sheet's table formula at that
							// position.
							TableToken table = (TableToken)_tokens.Peek();
							int index = Sheet._tableFormulas.IndexOf(table.Row, table.Column);
							if (index >= 0)
							{
								return Sheet._tableFormulas[index].Text;
							}
							return string.Empty;
						}
						return ToString(_tokens);
					}
					catch (Exception)
					{
						return string.Empty;
					}
				}
				return GetText();
			}
			// Setting the text reparses it as a plain cell formula and drops cached shared bytes,
			// so SharedData is rebuilt from tokens.
			set
			{
				_tokens = ToStack(_owner, value, FormulaType.Cell);
				_sharedData = null;
			}
		}

		private string GetText()
		{
			if (!(_value is string))
				return string.Empty;
			return (string)_value;
		}

		internal bool IsShared
		{
			get
			{
				// Text starting with "shared" is parsed on demand, and only when a book is
				// reachable. After that, a single expression token marks a cell that refers to a
				// shared formula.
				if (Book != null && _tokens == null && GetText().ToLower().StartsWith("shared"))
				{
					_tokens = ToStack(_owner, GetText(), FormulaType.Shared);
				}
				if (_tokens != null && _tokens.Count == 1 && _tokens.Peek() is ExpressionToken)
				{
					return true;
				}
				return false;
			}
		}

		internal bool IsArray
		{
			get
			{
				// This counts as an array only when there are shared tokens, the array flag is set
				// and the part-shared flag is not.
				if (_sharedTokens != null && (_options & FormulaFlags.PartShared) == 0 && (_options & FormulaFlags.ArrayShared) != 0)
				{
					return true;
				}
				return false;
			}
		}

		internal bool IsTable
		{
			get
			{
				// Text starting with "table" is tokenized lazily, in the same way as shared text.
				if (Book != null && _tokens == null && GetText().ToLower().StartsWith("table"))
				{
					_tokens = ToStack(_owner, GetText(), FormulaType.Table);
				}
				if (_tokens != null && _tokens.Count == 1 && _tokens.Peek() is TableToken)
				{
					return true;
				}
				return false;
			}
		}

		internal bool IsMainTable
		{
			get { return IsTable && SharedArea != null; }
		}

		internal bool IsParentShared
		{
			get { return IsShared && _sharedTokens != null && _sharedTokens.Count > 0; }
		}

		internal C1XLBook Book
		{
			get
			{
				if (_owner is C1XLBook)
					return (C1XLBook)_owner;
				if (_owner is XLSheet)
					return ((XLSheet)_owner).Book;
				return null;
			}
			set { _owner = value; }
		}

		internal XLSheet Sheet
		{
			get { return _owner as XLSheet; }
			set { _owner = value; }
		}

		internal bool HasTokens
		{
			get { return _owner != null && _tokens != null; }
		}

		internal Token[] Tokens
		{
			get
			{
				// Tokenizes the stored text on first access. An owner is needed, because parsing
				// resolves names through the book.
				if (_owner != null && _tokens == null && GetText().Length > 0)
				{
					Text = GetText();
				}
				if (_tokens == null)
				{
					return new Token[0];
				}
				return _tokens.ToArray();
			}
			set
			{
				// Building a Stack from an array pushes the elements in order, so the last element
				// ends up on top. This is the reverse of what the getter returns.
				_tokens = value != null ? new Stack<Token>(value) : null;
			}
		}

		internal Token[] SharedTokens
		{
			get
			{
				if (_sharedTokens == null)
				{
					return new Token[0];
				}
				// The getter returns relative-form tokens, based on SharedRow and SharedColumn.
				return RealToShared(_sharedTokens);
			}
			set
			{
				_sharedTokens = value != null ? new Stack<Token>(value) : null;
			}
		}

		internal AreaReference SharedArea
		{
			get { return _sharedArea; }
			set { _sharedArea = value; }
		}

		internal int InputRow { get; set; }

		internal int InputColumn { get; set; }

		internal int SharedRow { get; set; }

		internal int SharedColumn { get; set; }

		internal int SharedIndex
		{
			get
			{
				if (Sheet != null)
				{
					return Sheet._sharedFormulas.IndexOf(SharedRow, SharedColumn);
				}
				return -1;
			}
		}

		internal string SharedText
		{
			get
			{
				if (Book != null && _sharedTokens != null)
				{
					return ToString(SharedToReal(_sharedTokens));
				}
				return string.Empty;
			}
		}
		#endregion

		#region Shared
		internal void SetSharedText(string formula, FormulaType type)
		{
			// The formula is parsed as absolute references and then made relative to SharedRow and
			// SharedColumn. SharedRow and SharedColumn must be set before this call.
			Token[] tokens = RealToShared(ToStack(_owner, formula, type));
			_sharedTokens = new Stack<Token>(tokens.Length);
			if (type == FormulaType.Array || type == FormulaType.ReArray)
			{
				_options |= FormulaFlags.ArrayShared;
			}
			// Pushing from the end keeps tokens[0] on top, so the stack matches the order ToArray
			// returned.
			for (int i = tokens.Length - 1; i >= 0; i--)
			{
				_sharedTokens.Push(tokens[i]);
			}
			_sharedData = null;
		}

		internal bool IsSharedFormula(BiffFormula bf)
		{
			// Formulas from different books never match. Comparison is by reference.
			if (bf.Book != Book)
			{
				return false;
			}
			if (_tokens == null || _tokens.Count != 1)
			{
				return false;
			}
			Token[] tokens = bf.Tokens;
			if (tokens == null || tokens.Length != 1)
			{
				return false;
			}
			ExpressionToken expression = _tokens.Peek() as ExpressionToken;
			ExpressionToken other = tokens[0] as ExpressionToken;
			// A cell belongs to a shared formula when both hold one expression token pointing at
			// the same anchor row and column.
			return expression != null && other != null &&
				expression.Row == other.Row && expression.Column == other.Column;
		}

		private Token[] SharedToReal(Stack<Token> tokens)
		{
			return SharedToReal(tokens.ToArray());
		}

		/// <summary>
		/// Relative area and reference tokens become absolute ones at SharedRow and SharedColumn.
		/// Other tokens are reused, not copied.
		/// </summary>
		private Token[] SharedToReal(Token[] tkns)
		{
			Token[] result = new Token[tkns.Length];
			for (int i = 0; i < result.Length; i++)
			{
				if (tkns[i] is AreaNToken)
				{
					result[i] = ((AreaNToken)tkns[i]).GetRealArea(SharedRow, SharedColumn);
				}
				else if (tkns[i] is ReferenceNToken)
				{
					result[i] = ((ReferenceNToken)tkns[i]).GetRealReference(SharedRow, SharedColumn);
				}
				else
				{
					result[i] = tkns[i];
				}
			}
			return result;
		}

		private Token[] RealToShared(Stack<Token> tokens)
		{
			return RealToShared(tokens.ToArray());
		}

		/// <summary>
		/// This is the inverse of SharedToReal, so both must use the same anchor to round-trip.
		/// </summary>
		private Token[] RealToShared(Token[] tkns)
		{
			Token[] result = new Token[tkns.Length];
			for (int i = 0; i < result.Length; i++)
			{
				if (tkns[i] is AreaToken)
				{
					result[i] = ((AreaToken)tkns[i]).GetSharedArea(SharedRow, SharedColumn);
				}
				else if (tkns[i] is ReferenceToken)
				{
					result[i] = ((ReferenceToken)tkns[i]).GetSharedReference(SharedRow, SharedColumn);
				}
				else
				{
					result[i] = tkns[i];
				}
			}
			return result;
		}
		#endregion

		#region Clone
		/// <summary>
		/// Deep-copies the token stacks for a new owner. The owner must be a sheet or a book, or
		/// ArgumentException is thrown.
		/// </summary>
		public BiffFormula Clone(object owner)
		{
			C1XLBook book = null;
			if (owner is XLSheet)
			{
				book = ((XLSheet)owner).Book;
			}
			else if (owner is C1XLBook)
			{
				book = (C1XLBook)owner;
			}
			if (book == null)
			{
				throw new ArgumentException("owner");
			}
			BiffFormula clone = (BiffFormula)MemberwiseClone();
			clone._owner = owner;
			if (_tokens != null)
			{
				List<Token> list = new List<Token>();
				clone._tokens = new Stack<Token>();
				// Enumerating a stack goes from top to bottom. Inserting each token at the front
				// gives bottom-to-top order, so pushing the clones rebuilds the same order.
				foreach (Token token in _tokens)
				{
					list.Insert(0, token);
				}
				foreach (Token token in list)
				{
					clone._tokens.Push(token.Clone(book));
				}
			}
			if (_sharedTokens != null)
			{
				List<Token> list = new List<Token>();
				clone._sharedTokens = new Stack<Token>();
				foreach (Token token in _sharedTokens)
				{
					list.Insert(0, token);
				}
				foreach (Token token in list)
				{
					clone._sharedTokens.Push(token.Clone(book));
				}
			}
			return clone;
		}
		#endregion

		#region Static
		/// <summary>
		/// Reads tokens until parseLength bytes are consumed, then reads trailing array constants.
		/// The returned stack has the last token on top, so ToArray yields reverse file order.
		/// </summary>
		internal static Stack<Token> Parse(BinaryReader br, C1XLBook book, int parseLength)
		{
			int position = 0;
			int caseIndex = -1;
			int caseStart = -1;
			AttributeToken choose = null;
			Stack<Token> tokens = new Stack<Token>();
			// Bytes past parseLength are trailing constant-array data; any surplus means array
			// values follow the token stream and are read after all tokens.
			int extra = (int)(br.BaseStream.Length - parseLength);
			while (position < parseLength)
			{
				Token token = Token.Create(br, book);
				if (token != null)
				{
					// A choose attribute carries a jump table; later tokens whose offset from the
					// table end matches the next entry are recorded as its cases.
					if (token is AttributeToken && ((AttributeToken)token).Offsets != null)
					{
						choose = token as AttributeToken;
						// The case offsets are measured from just past the attribute's 4-byte
						// header.
						caseStart = position + 4;
						caseIndex = 0;
					}
					else if (caseIndex >= 0 && position - caseStart == choose.Offsets[caseIndex])
					{
						choose.Cases.Add(token);
						// Stops collecting cases once the index passes the attribute's Value, so
						// at most Value + 1 tokens are attached.
						if (caseIndex < choose.Value)
						{
							caseIndex++;
						}
						else
						{
							caseIndex = -1;
						}
					}
					position += token.Length;
					tokens.Push(token);
				}
			}
			if (extra > 0)
			{
				List<ArrayToken> arrays = new List<ArrayToken>();
				foreach (Token token in tokens.ToArray())
				{
					if (token is ArrayToken)
					{
						// Insertion at the front turns the stack's top-first order back into file
						// order, matching the order the values were written in.
						arrays.Insert(0, (ArrayToken)token);
					}
				}
				foreach (ArrayToken array in arrays)
				{
					array.ReadValues(br);
				}
			}
			return tokens;
		}

		internal static Stack<Token> Parse(byte[] buffer, C1XLBook book, int parseLength)
		{
			using (MemoryStream ms = new MemoryStream(buffer, 0, buffer.Length))
			{
				using (BinaryReader br = new BinaryReader(ms))
				{
					return Parse(br, book, parseLength);
				}
			}
		}

		/// <summary>
		/// Wraps every token above level in a memory-function token whose length is the byte size
		/// of the wrapped tokens. Nothing changes when there is at most one operand, when the top
		/// token already consumes all the others, or when the top is a parenthesis.
		/// </summary>
		internal static int ToMemoryToken(C1XLBook book, Stack<Token> tokens, int level, ParamClassType paramClass)
		{
			if (tokens.Count - level <= 1 || tokens.Peek().NumTokens >= tokens.Count - level - 1)
			{
				return tokens.Count;
			}
			if (tokens.Peek() is ParenthesesToken)
			{
				return tokens.Count;
			}
			int length = 0;
			Stack<Token> stack = new Stack<Token>();
			while (tokens.Count > level)
			{
				Token token = tokens.Pop();
				length += token.Length;
				stack.Push(token);
			}
			// The memory token has to sit below the expression it covers, so the popped tokens are
			// pushed back on top of it in their original order.
			tokens.Push(new MemoryFunctionToken(book, length));
			tokens.Peek().ParamClass = paramClass;
			while (stack.Count > 0)
			{
				tokens.Push(stack.Pop());
			}
			return tokens.Count;
		}

		internal static byte[] ToArray(Stack<Token> tokens)
		{
			return ToArray(tokens.ToArray());
		}

		/// <summary>
		/// Writes a 2-byte length prefix, then the tokens, then patches the prefix. For example, 9
		/// bytes of tokens give a stream of 11 bytes and a prefix of 9. Trailing array data comes
		/// after the prefix-counted part and is not included in the length.
		/// </summary>
		internal static byte[] ToArray(Token[] tokens)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				using (BinaryWriter bw = new BinaryWriter(ms))
				{
					bw.Write((ushort)0);
					Write(bw, tokens);
					bw.Flush();
					// The length is patched only after the token bytes are known. ms.Length - 2
					// leaves out the prefix itself.
					bw.Seek(0, SeekOrigin.Begin);
					bw.Write((ushort)(ms.Length - 2));
					List<ArrayToken> arrays = new List<ArrayToken>();
					foreach (Token token in tokens)
					{
						if (token is ArrayToken)
						{
							arrays.Insert(0, (ArrayToken)token);
						}
					}
					if (arrays.Count > 0)
					{
						// Array constant values go after the whole token stream, in the same order
						// Parse reads them back.
						bw.Seek(0, SeekOrigin.End);
						foreach (ArrayToken array in arrays)
						{
							array.WriteValues(bw);
						}
					}
					bw.Flush();
					return ms.ToArray();
				}
			}
		}

		internal static void Write(BinaryWriter bw, Stack<Token> tokens)
		{
			if (tokens != null)
			{
				Write(bw, tokens.ToArray());
			}
		}

		internal static void Write(BinaryWriter bw, Token[] tokens)
		{
			if (tokens != null)
			{
				// The array is in stack order, top first, so walking it backwards writes tokens in
				// the order they were pushed.
				for (int i = tokens.Length; i > 0; i--)
				{
					Token token = tokens[i - 1];
					token.Write(bw);
				}
			}
		}

		internal static Stack<Token> ToStack(object owner, string formula, FormulaType type)
		{
			return new Parser(owner, formula, type).Parse();
		}

		internal static int GetLength(Stack<Token> tokens)
		{
			int length = 0;
			if (tokens != null)
			{
				Token[] items = tokens.ToArray();
				for (int i = 0; i < items.Length; i++)
				{
					length += items[i].Length;
				}
			}
			return length;
		}

		internal static string ExcludeQuoted(string text)
		{
			bool quoted = false;
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] == '"')
				{
					quoted = !quoted;
				}
				else if (!quoted)
				{
					sb.Append(text[i]);
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// An empty or null token list renders as "#NAME".
		/// </summary>
		internal static string ToString(Stack<Token> tokens)
		{
			if (tokens == null || tokens.Count == 0)
			{
				return "#NAME";
			}
			return ToString(tokens.ToArray());
		}

		/// <summary>
		/// Rebuilds text by walking tokens in file order on an operand stack. Space and IF
		/// attributes change how the next operand or operator is rendered.
		/// </summary>
		internal static string ToString(Token[] tkns)
		{
			if (tkns == null || tkns.Length == 0)
			{
				return "#NAME";
			}
			int spaces = 0;
			SpacesType spacesType = SpacesType.Before;
			Stack<string> operands = new Stack<string>();
			Stack<AttributeToken> ifs = new Stack<AttributeToken>();
			for (int i = tkns.Length; i > 0; i--)
			{
				string text = null;
				Token token = tkns[i - 1];
				if (token is OperationToken && i > 0)
				{
					AttributeToken attr = token as AttributeToken;
					if (attr != null && attr.Options == TokenAttributes.OptimizedIf)
					{
						ifs.Push(attr);
					}
					else if (attr != null && attr.Options == TokenAttributes.Space)
					{
						spacesType = attr.SpacesType;
						spaces = attr.Spaces;
					}
					else
					{
						int operandCount = ((OperationToken)token).OperandCount;
						// A negative operand count means variadic, so all pending operands are
						// taken. Otherwise the count is capped at what is on the stack.
						int count = operandCount < 0 ? operands.Count : Math.Min(operandCount, operands.Count);
						// For functions of nine or more operands, the count is cut back when an
						// enclosing IF or a following binary operator owns some operands. It is
						// also cut at the first operand whose text has an unquoted '=' or starts
						// with GOTO.
						if (operandCount >= 9 && count > 0)
						{
							string[] items = operands.ToArray();
							if (ifs.Count > 0)
							{
								count = Math.Max(1, count - ifs.Peek().OperandCount);
							}
							if (i - 1 > 0 && tkns[i - 2] is BinaryToken)
							{
								count--;
							}
							for (int j = 0; j < count; j++)
							{
								string unquoted = ExcludeQuoted(items[j]);
								if (unquoted.IndexOf('=') != -1 || unquoted.StartsWith("GOTO"))
								{
									count = Math.Max(1, j);
									break;
								}
							}
						}
						string[] args = new string[count];
						for (int k = 0; k < count; k++)
						{
							string arg = operands.Pop();
							// A pending space is attached to the last operand popped, which is the
							// first argument in text order.
							if (spaces > 0 && k == count - 1)
							{
								switch (spacesType)
								{
									case SpacesType.AfterEquality:
										arg += new string(' ', spaces);
										spaces = 0;
										break;
									case SpacesType.Before:
										// For binary operators the space follows the left operand,
										// so it shows up before the operator symbol.
										if (token is BinaryToken)
										{
											arg += new string(' ', spaces);
										}
										else
										{
											arg = new string(' ', spaces) + arg;
										}
										spaces = 0;
										break;
									case SpacesType.CrBefore:
										arg = Environment.NewLine + arg;
										spaces = 0;
										break;
								}
							}
							args[count - k - 1] = arg;
						}
						// A special function under an optimized IF is rendered through that IF
						// attribute, which consumes it.
						if (token is FunctionToken && ((FunctionToken)token).IsSpecial && ifs.Count > 0)
						{
							AttributeToken ifAttr = ifs.Peek();
							text = ifAttr.ToFormula(new string[] { ((OperationToken)token).ToFormula(args) });
							ifs.Pop();
						}
						else if (token is ParenthesesToken && spaces > 0)
						{
							ParenthesesToken parentheses = (ParenthesesToken)token;
							switch (spacesType)
							{
								case SpacesType.BeforeCloseParen:
									if (args.Length > 0)
									{
										args[0] = args[0] + new string(' ', spaces);
									}
									text = parentheses.ToFormula(args);
									break;
								case SpacesType.BeforeOpenParen:
									text = new string(' ', spaces) + parentheses.ToFormula(args);
									break;
								case SpacesType.CrBeforeCloseParen:
									if (args.Length > 0)
									{
										args[0] = args[0] + Environment.NewLine;
									}
									text = parentheses.ToFormula(args);
									break;
								case SpacesType.CrBeforeOpenParen:
									text = Environment.NewLine + parentheses.ToFormula(args);
									break;
							}
							spaces = 0;
						}
						else
						{
							text = ((OperationToken)token).ToFormula(args);
						}
						if (!string.IsNullOrEmpty(text))
						{
							operands.Push(text);
						}
					}
				}
				else
				{
					string value;
					if (token is MemoryFunctionToken)
					{
						// A memory function covers the following bytes of tokens. Those tokens are
						// consumed here and rendered as one sub-expression, stopping at the start
						// of the array.
						int length = ((MemoryFunctionToken)token).ExpressionLength;
						List<Token> list = new List<Token>();
						while (length > 0)
						{
							i--;
							if (i <= 0)
							{
								break;
							}
							length -= tkns[i - 1].Length;
							list.Insert(0, tkns[i - 1]);
						}
						value = ToString(list.ToArray());
					}
					else
					{
						value = token.ToString();
					}
					if (spaces > 0)
					{
						switch (spacesType)
						{
							case SpacesType.Before:
								value = new string(' ', spaces) + value;
								break;
							case SpacesType.CrBefore:
								value = Environment.NewLine + value;
								break;
							case SpacesType.AfterEquality:
								value += new string(' ', spaces);
								break;
							default:
								value = new string(' ', spaces) + value;
								break;
						}
						spaces = 0;
					}
					// An empty value is not pushed as the first operand, so an empty-text token
					// cannot be the result on its own.
					if (operands.Count > 0 || value != string.Empty)
					{
						operands.Push(value);
					}
				}
			}
			return operands.Pop();
		}
		#endregion

		#region Private
		/// <summary>
		/// Recursive-descent parser from formula text to a token stack in file order, with the last
		/// token on top. It also records child links used for operand-class fixing.
		/// </summary>
		private class Parser
		{
			#region Private
			private object _owner;
			private Stack<Token> _tokens;
			private Stack<Token> _outsides;
			private Stack<List<int>> _args;
			private Stack<ParamClassType> _params;
			private Stack<int> _levels;

			private string _text;
			private int _position;
			private SpacesType _space;
			private NameToken _arrayToken;
			private FormulaType _type;
			private bool _expression;

			#region Parser
			public Parser(object owner, string formula, FormulaType type)
			{
				_params = new Stack<ParamClassType>();
				_args = new Stack<List<int>>();
				_outsides = new Stack<Token>();
				_tokens = new Stack<Token>();
				_levels = new Stack<int>();

				// Leading and trailing spaces and '=' signs are stripped, so "=A1" and "A1" parse
				// the same.
				_text = formula.Trim(' ', '=');

				// 255 means no pending space. It is used throughout as the empty marker for
				// _space.
				_space = (SpacesType)255;

				_owner = owner;
				_type = type;
			}
			#endregion

			#region Private
			private char Char
			{
				get
				{
					if (_position < _text.Length)
						return _text[_position];
					else
						return '\0';
				}
			}

			private char NextChar
			{
				get
				{
					if (_position + 1 < _text.Length)
						return _text[_position + 1];
					else
						return '\0';
				}
			}

			private char PreviousChar
			{
				get
				{
					if (_position > 0 && _position <= _text.Length)
						return _text[_position - 1];
					else
						return '\0';
				}
			}

			/// <summary>
			/// A comma is read as the union operator only in these contexts, and always in
			/// named-range formulas. Elsewhere a comma separates function arguments.
			/// </summary>
			private bool IsUnion
			{
				get
				{
					if (_tokens.Count == 0 &&
						_outsides.Count > 0 &&
						_outsides.Peek() is UnaryMinusToken)
					{
						return true;
					}
					if (_tokens.Count > 0 &&
						_tokens.Peek() is IntersectionToken &&
						_outsides.Count > 0 &&
						_outsides.Peek() is UnaryMinusToken)
					{
						return true;
					}
					if (_tokens.Count > 0 &&
						_tokens.Peek() is UnaryMinusToken)
					{
						return true;
					}
					if (_tokens.Count > 0 &&
						_tokens.Peek() is UnionToken)
					{
						return true;
					}
					if (_type == FormulaType.NamedRange)
					{
						return true;
					}
					return false;
				}
			}
			#endregion

			#region Parser
			public string Text
			{
				get { return _text; }
			}

			public C1XLBook Book
			{
				get
				{
					if (_owner is XLSheet)
						return (_owner as XLSheet).Book;
					else
						return _owner as C1XLBook;
				}
			}

			public XLSheet Sheet
			{
				get { return _owner as XLSheet; }
			}

			/// <summary>
			/// The parser parses, then fixes operand classes starting from the root token. The
			/// stack is empty if the text holds nothing parseable, and Transform then throws on
			/// Peek.
			/// </summary>
			public Stack<Token> Parse()
			{
				_tokens.Clear();
				SkipWhite();
				Expression();
				Transform();
				return _tokens;
			}
			#endregion

			#region ParamClassType

			private static bool IsSingleSum(Token token)
			{
				if (token is AttributeToken)
				{
					AttributeToken b = (AttributeToken)token;
					return (b.Options & TokenAttributes.Sum) == TokenAttributes.Sum;
				}
				return false;
			}

			private static bool IsSimpleValueFunction(Token token)
			{
				if (token is FunctionToken)
				{
					FunctionToken a = (FunctionToken)token;
					FuncItem item = a.Item;
					ParamClassType type = item.ReturnClass;
					if (type != ParamClassType.Value)
					{
						return false;
					}
					// A function with no fixed arguments still has its first parameter class
					// checked.
					int count = Math.Max(1, item.ArgumentCount);
					for (int i = 0; i < count; i++)
					{
						if (item.ParamClasses != null && item.ParamClasses[i] != ParamClassType.Value)
						{
							return false;
						}
					}
					return true;
				}
				return false;
			}

			/// <summary>
			/// Picks the operand class for a leaf token. Under forced-array mode, values become
			/// arrays and references keep their class.
			/// </summary>
			private ParamClassType Transform(ParamClassType currentOperandClass, ParamClassType desiredOperandClass, bool callerForceArrayFlag)
			{
				ParamClassType ptg, paramClass;
				ptg = currentOperandClass;
				paramClass = desiredOperandClass;
				switch (paramClass)
				{
					case ParamClassType.Value:
						{
							if (!callerForceArrayFlag)
							{
								return currentOperandClass;
							}
							return ParamClassType.Array;
						}
					case ParamClassType.Array:
						{
							return ParamClassType.Array;
						}
					case ParamClassType.Ref:
						{
							if (callerForceArrayFlag)
							{
								return currentOperandClass;
							}
							return ParamClassType.Ref;
						}
				}
				return ptg;
			}

			/// <summary>
			/// The starting class depends on the formula kind. Cells use value, arrays use array,
			/// and names and validation use reference.
			/// </summary>
			private void Transform()
			{
				ParamClassType desiredOperandClass = ParamClassType.None;
				switch (_type)
				{
					case FormulaType.Cell:
					case FormulaType.Shared:
					case FormulaType.Table:
						desiredOperandClass = ParamClassType.Value;
						break;
					case FormulaType.Array:
					case FormulaType.ReArray:
						desiredOperandClass = ParamClassType.Array;
						break;
					case FormulaType.NamedRange:
					case FormulaType.DataValidation:
						desiredOperandClass = ParamClassType.Ref;
						break;
				}
				Token token = _tokens.Peek();
				Transform(token, desiredOperandClass, false);
				// For re-entered arrays the root and its direct reference children are forced back
				// to value class after the general pass.
				if (_type == FormulaType.ReArray)
				{
					token.ParamClass = ParamClassType.Value;
					for (int j = 0; j < token.Children.Count; j++)
					{
						if (token.Children[j] is ReferenceToken)
						{
							token.Children[j].ParamClass = ParamClassType.Value;
						}
					}
				}
			}

			private void Transform(Token token, ParamClassType desiredOperandClass, bool callerForceArrayFlag)
			{
				List<Token> operands = token.Children;
				if (IsSimpleValueFunction(token))
				{
					// A value-only function inside an array context makes its operands array class
					// as well.
					bool dodgeyFlag = desiredOperandClass == ParamClassType.Array;
					for (int i = 0; i < operands.Count; i++)
					{
						Transform(operands[i], desiredOperandClass, dodgeyFlag);
					}
					if (callerForceArrayFlag || desiredOperandClass == ParamClassType.Array)
					{
						token.ParamClass = ParamClassType.Array;
					}
					else
					{
						token.ParamClass = ParamClassType.Value;
					}
				}
				else if (token is BinaryToken || token is ControlToken || token is MemoryFunctionToken || token is MemoryAreaToken)
				{
					// Operators never pass reference class down. Once one operand turns out to be
					// an array, the later operands are forced to array too.
					ParamClassType a = desiredOperandClass == ParamClassType.Ref ? ParamClassType.Value : desiredOperandClass;
					for (int j = 0; j < operands.Count; j++)
					{
						Transform(operands[j], a, callerForceArrayFlag);
						if (operands[j].ParamClass == ParamClassType.Array)
						{
							callerForceArrayFlag = true;
						}
					}
				}
				else if (token is FunctionToken && !((FunctionToken)token).IsExternal && !((FunctionToken)token).IsIndirect)
				{
					// OFFSET whose last operand is INDIRECT is left untouched, including its
					// operands.
					if (((FunctionToken)token).IsOffset && operands.Count > 0 && operands[operands.Count - 1] is FunctionToken && ((FunctionToken)operands[operands.Count - 1]).IsIndirect)
					{
						return;
					}
					Transform((FunctionToken)token, operands, desiredOperandClass, callerForceArrayFlag);
				}
				else if (token.IsBaseToken)
				{
				}
				else
				{
					token.ParamClass = Transform(token.ParamClass, desiredOperandClass, callerForceArrayFlag);
				}
			}

			/// <summary>
			/// Sets a function token's class from its return class and the class wanted by its
			/// caller. It then visits each argument with the function's formal class, where any
			/// argument past the formal list reuses the first formal class.
			/// </summary>
			private void Transform(FunctionToken afp, List<Token> children, ParamClassType desiredOperandClass, bool callerForceArrayFlag)
			{
				bool dodgyFlag = false;
				ParamClassType fcell = afp.Item.ReturnClass;
				if (callerForceArrayFlag)
				{
					switch (fcell)
					{
						case ParamClassType.Ref:
							{
								if (desiredOperandClass == ParamClassType.Ref)
								{
									afp.ParamClass = ParamClassType.Ref;
								}
								else if (!afp.IsSpecial && !afp.IsIndirect && !afp.IsOffset)
								{
									afp.ParamClass = ParamClassType.Array;
								}
								dodgyFlag = afp.IsSpecial || afp.IsIndirect || afp.IsOffset;
								break;
							}
						case ParamClassType.Value:
						case ParamClassType.Array:
							{
								afp.ParamClass = ParamClassType.Array;
								dodgyFlag = true;
								break;
							}
					}
				}
				else if (fcell == desiredOperandClass)
				{
					dodgyFlag = false;
					afp.ParamClass = fcell;
				}
				else
				{
					ParamClassType ptg = desiredOperandClass;
					switch (ptg)
					{
						case ParamClassType.Value:
							{
								afp.ParamClass = ParamClassType.Value;
								dodgyFlag = false;
								break;
							}
						case ParamClassType.Array:
							{
								ParamClassType a = fcell;
								switch (a)
								{
									case ParamClassType.Ref:
										afp.ParamClass = ParamClassType.Ref;
										break;
									case ParamClassType.Value:
										afp.ParamClass = ParamClassType.Array;
										break;
								}
								dodgyFlag = afp.IsSpecial || afp.IsIndirect || afp.IsOffset || fcell == ParamClassType.Value;
								break;
							}
						case ParamClassType.Ref:
							{
								ParamClassType item = fcell;
								switch (item)
								{
									case ParamClassType.Value:
									case ParamClassType.Array:
										afp.ParamClass = fcell;
										break;
								}
								dodgyFlag = false;
								break;
							}
					}
				}
				int j;
				for (j = 0; j < children.Count; j++)
				{
					Token operand = children[j];
					ParamClassType[] formalOperandClasses = afp.Item.ParamClasses;
					// This assumes ParamClasses is non-empty whenever the function has arguments.
					ParamClassType desiredFormula = j < formalOperandClasses.Length ? formalOperandClasses[j] : formalOperandClasses[0];
					Transform(operand, desiredFormula, dodgyFlag);
				}
			}
			#endregion

			#region Children
			/// <summary>
			/// Searches the whole subtree, so a token already nested under a sibling is not linked
			/// twice.
			/// </summary>
			private static bool ContainsChild(List<Token> list, Token child)
			{
				if (list.Contains(child))
				{
					return true;
				}
				foreach (Token item in list)
				{
					if (ContainsChild(item.Children, child))
					{
						return true;
					}
				}
				return false;
			}

			private static bool AddChild(List<Token> list, Token child)
			{
				if (ContainsChild(list, child))
				{
					return false;
				}
				list.Add(child);
				return true;
			}

			private void PushWithChildren(Token token)
			{
				int level = _levels.Peek();
				PushWithChildren(token, level);
			}

			/// <summary>
			/// Every token pushed above level becomes a child of the new operator before the
			/// operator is pushed.
			/// </summary>
			private void PushWithChildren(Token token, int level)
			{
				List<Token> operands = new List<Token>(_tokens.ToArray());
				int length = operands.Count - level;
				for (int i = 0; i < length; i++)
				{
					AddChild(token.Children, operands[i]);
				}
				_tokens.Push(token);
			}
			#endregion

			#region Spaces
			private void PushSpaceIfNeed()
			{
				if (_space != (SpacesType)255)
				{
					PushSpace(_space);
					_space = (SpacesType)255;
				}
			}

			private void PushSpace(SpacesType spacesType)
			{
				PushSpace(spacesType, 1);
			}

			/// <summary>
			/// Neighbouring spaces of the same kind merge into one attribute by raising its count
			/// instead of pushing another token.
			/// </summary>
			private void PushSpace(SpacesType spacesType, int count)
			{
				AttributeToken attr = _tokens.Count > 0 ? _tokens.Peek() as AttributeToken : null;
				if (attr != null && attr.Options == TokenAttributes.Space && attr.SpacesType == spacesType)
				{
					attr.Spaces += count;
				}
				else
				{
					_tokens.Push(new AttributeToken(Book, spacesType, count));
				}
			}
			#endregion

			#region Next
			private void SkipWhite()
			{
				while (Char == ' ' || Char == '\t')
				{
					_position++;
				}
			}

			private void Next()
			{
				_position++;
			}

			private void Next(bool skipWhite)
			{
				_position++;
				if (skipWhite)
				{
					SkipWhite();
				}
			}

			private void Next(params char[] chs)
			{
				Next(true, chs);
			}

			/// <summary>
			/// The expected characters are not checked. This only advances one position.
			/// </summary>
			private void Next(bool skipWhite, params char[] chs)
			{
				Next(skipWhite);
			}
			#endregion

			#region Get
			private string GetName()
			{
				return GetName(true);
			}

			private string GetName(bool skipWhite)
			{
				StringBuilder sb = new StringBuilder();
				while (IsExNameChar(Char))
				{
					sb.Append(Char);
					Next();
				}
				if (skipWhite)
				{
					SkipWhite();
				}
				return sb.ToString();
			}

			private static bool IsNameChar(char ch)
			{
				if (char.IsLetter(ch))
					return true;
				if (ch > 127)
					return true;
				switch (ch)
				{
					case '$':
						return true;
					case '_':
						return true;
				}
				return false;
			}

			private static bool IsExNameChar(char ch)
			{
				if (IsNameChar(ch))
					return true;
				if (char.IsDigit(ch))
					return true;
				if (ch > 255)
					return true;
				switch (ch)
				{
					case '.':
						return true;
					case '_':
						return true;
				}
				return false;
			}

			private static bool IsTextChar(char ch)
			{
				if (IsNameChar(ch))
					return true;
				switch (ch)
				{
					case ' ':
						return true;
					case ',':
						return true;
					case ':':
						return true;
					case ';':
						return true;
					case '/':
						return true;
					case '\\':
						return true;
				}
				return false;
			}

			private string GetText()
			{
				StringBuilder sb = new StringBuilder();
				while (IsTextChar(Char))
				{
					sb.Append(Char);
					Next();
				}
				SkipWhite();
				return sb.ToString();
			}

			/// <summary>
			/// Reads up to the first end character that is not doubled. A doubled end character,
			/// such as '' inside a quoted name, is kept as part of the text.
			/// </summary>
			private string GetText(params char[] ends)
			{
				StringBuilder sb = new StringBuilder();
				while (Char != '\0')
				{
					bool atEnd = false;
					foreach (char ch in ends)
					{
						if (Char == ch)
						{
							// a doubled end character is kept whole, so "a""" ends after its
							// third quote
							if (ch == NextChar)
							{
								sb.Append(Char);
								Next();
							}
							else
							{
								atEnd = true;
							}
							break;
						}
					}
					if (atEnd)
					{
						break;
					}
					sb.Append(Char);
					Next();
				}
				SkipWhite();
				return sb.ToString();
			}

			private string GetNumber()
			{
				StringBuilder sb = new StringBuilder();
				while (char.IsDigit(Char))
				{
					sb.Append(Char);
					Next();
				}
				SkipWhite();
				return sb.ToString();
			}

			/// <summary>
			/// Returns the number of arguments parsed and records each argument's starting stack
			/// depth in _args. A missing argument between separators pushes a missing-argument
			/// token.
			/// </summary>
			private int GetArguments()
			{
				int count = 0;
				_levels.Push(_tokens.Count);
				if (Char != ')')
				{
					_args.Peek().Add(_tokens.Count);
					Expression();
					count++;
				}
				while (Char == ',' || Char == ';')
				{
					_args.Peek().Add(_tokens.Count);
					Next(true);
					_levels.Push(_tokens.Count);
					if (Char == ',' || Char == ';')
					{
						_tokens.Push(new MissingArgumentToken(Book));
						_levels.Pop();
						count++;
					}
					else
					{
						Expression();
						_levels.Pop();
						count++;
					}
				}
				_levels.Pop();
				return count;
			}

			private void Function(string name)
			{
				ParamClassType cls = ParamClassType.None;
				// The first formal class is pushed onto _params while the arguments are parsed.
				FuncItemType indes = FunctionToken.LookupIndex(name);
				if (indes != FuncItemType.UNKNOWN)
				{
					FuncItem p = FunctionToken.GetItem(indes);
					if (p.ParamClasses != null && p.ParamClasses.Length > 0)
					{
						cls = p.ParamClasses[0];
					}
				}
				SpacesType spc = (SpacesType)255;
				if (_space != (SpacesType)255)
				{
					spc = _space;
					_space = (SpacesType)255;
				}
				_args.Push(new List<int>());
				_params.Push(cls);
				int level = _tokens.Count;
				Next('(');
				int count = GetArguments();
				Next(')');
				Token token = GetFunction(name, count, level);
				// A space seen before the function name is emitted just ahead of the function
				// token.
				if (spc != (SpacesType)255)
				{
					PushSpace(spc);
				}
				_tokens.Push(token);
				_params.Pop();
				_args.Pop();
			}

			private Token GetFunction(String name, int count, int level)
			{
				int length = _tokens.Count - level;
				int sumCount = 0;

				switch (name.ToUpper())
				{
					case "IF":
						return GetOptimizedIf(count);
					case "CHOOSE":
						return GetOptimizedChoose(count);
					case "GOTO":
						return new AttributeToken(Book, TokenAttributes.Goto, 0);
					case "SUM":
						// SUM with one real argument is written as a single sum attribute instead
						// of a function call.
						if (count <= 2)
						{
							Token[] tkns = _tokens.ToArray();
							AttributeToken sumAttr = new AttributeToken(Book, TokenAttributes.Sum, 0);
							// The step skips each operand's own sub-tokens, so only top-level
							// operands are counted.
							for (int i = 0; i < length; i += tkns[i].NumTokens, i++)
							{
								AddChild(sumAttr.Children, tkns[i]);
								sumCount++;
							}
							if (sumCount == 1)
							{
								return sumAttr;
							}
						}
						break;
					case " ":
						return new AttributeToken(Book, SpacesType.Before, 1);
				}

				FuncItemType index = FunctionToken.LookupIndex(name);
				FunctionToken token;
				FuncItem item;

				if (index != FuncItemType.UNKNOWN)
				{
					item = FunctionToken.GetItem(index);
					if (item.Fixed)
					{
						token = new FunctionFixedToken(Book, name);
					}
					else
					{
						token = new FunctionVariableToken(Book, name, count);
					}
				}
				else
				{
					index = FuncItemType.EXTERNAL;
					item = FunctionToken.GetItem(index);
					token = new FunctionVariableToken(Book, "EXTERNAL", count + 1);
					int i = Book._extNames.Count;
					Book._extNames.Add(new BiffExtName(Book, name, "#REF!"));
					int idx = Sheet != null ? Book.Sheets.IndexOf(Sheet) : 0;
					InsertToken(level, new ExternalNameToken(Book, idx, i));
				}

				Token[] tokens = _tokens.ToArray();
				ParamClassType cls = item.ReturnClass;

				int areaCount = 0;
				for (int i = 0; i < length; i += tokens[i].NumTokens, i++)
				{
					token.Children.Add(tokens[i]);
					if (tokens[i] is AreaToken)
					{
						areaCount++;
					}
					count++;
				}
				token.ParamClass = cls;
				// A value-returning function with more than one area operand treats those areas as
				// references.
				if (areaCount > 1 && token.ParamClass == ParamClassType.Value)
				{
					foreach (var tkn in token.Children)
					{
						if (tkn is AreaToken)
						{
							tkn.ParamClass = ParamClassType.Ref;
						}
					}
				}

				if (_tokens.Count > 0 && _arrayToken != null && _tokens.Peek() is NameToken && _arrayToken.Index == ((NameToken)_tokens.Peek()).Index)
				{
					token.ParamClass = ParamClassType.Array;
				}
				return token;
			}

			/// <summary>
			/// Rebuilds CHOOSE with a skip attribute whose offset table lets the evaluator jump to
			/// the chosen case. Each case is preceded by a 4-byte GOTO except at the index
			/// argument.
			/// </summary>
			private Token GetOptimizedChoose(int count)
			{
				List<int> args = _args.Peek();
				Stack<Token> stack = new Stack<Token>();
				int length = _tokens.Count - args[0];
				int idxLast = (length - args[1]) + args[0];
				List<int> refs = new List<int>();
				int tPosn = 0;
				FunctionVariableToken chooseFunction = new FunctionVariableToken(Book, "CHOOSE", count);
				AttributeToken skipAttr = new AttributeToken(Book, TokenAttributes.Skip, count - 1);

				for (int i = 0; i < length; i++)
				{
					Token child = _tokens.Pop();
					AddChild(chooseFunction.Children, child);
					if (i < idxLast)
					{
						stack.Push(new AttributeToken(Book, TokenAttributes.Goto, tPosn + 3));
						tPosn += 4;
					}
					else
					{
						stack.Push(skipAttr);
						tPosn += skipAttr.Length;
					}
					refs.Add(tPosn);
					tPosn += child.Length;
					stack.Push(child);

					foreach (var item in child.Children)
					{
						tPosn += item.Length;
						stack.Push(child);
					}
				}
				if (refs.Count > 0)
				{
					int size = refs.Count;
					int lastRef = refs[size - 1];
					// The first table entry covers the table itself, 2 bytes per case. The later
					// entries are distances measured back from the last case.
					skipAttr.Offsets.Add(2 * size);
					for (int n = size - 1; n > 0; n--)
					{
						skipAttr.Offsets.Add(lastRef - refs[n - 1]);
					}
				}
				while (stack.Count > 0)
				{
					Token token = stack.Pop();
					_tokens.Push(token);
				}
				return chooseFunction;
			}

			/// <summary>
			/// Rebuilds IF as condition, a conditional jump over the true branch, the true branch,
			/// an optional GOTO over the false branch, the false branch and a final GOTO. The jump
			/// distances are in token bytes.
			/// </summary>
			private Token GetOptimizedIf(int count)
			{
				List<int> args = _args.Peek();
				List<Token> operands = new List<Token>();
				Stack<Token> stack = new Stack<Token>();
				int length = _tokens.Count - args[0];
				int posn1 = 0;
				FunctionVariableToken special = new FunctionVariableToken(Book, "SPECIAL", count);

				for (int i = 0; i < length - (args.Count > 1 ? args[1] : 0) + args[0]; i++)
				{
					Token child = _tokens.Pop();
					AddChild(special.Children, child);
					posn1 += child.Length;
					stack.Push(child);
				}
				AttributeToken attr1 = new AttributeToken(Book, TokenAttributes.OptimizedIf, posn1 + 4);
				attr1.Children.Add(_tokens.Peek());
				AddChild(special.Children, attr1);

				_tokens.Push(attr1);
				operands.Add(attr1);

				if (args.Count > 2)
				{
					for (int j = 0; j < args[2] - args[1]; j++)
					{
						Token child = stack.Pop();
						AddChild(special.Children, child);
						posn1 -= child.Length;
						_tokens.Push(child);
					}
					// The conditional jump is shortened by the false-branch bytes still on the
					// stack, so it lands at the start of the false branch.
					attr1.Value -= posn1;
					_tokens.Push(new AttributeToken(Book, TokenAttributes.Goto, posn1 + 7));
					AddChild(special.Children, _tokens.Peek());
					operands.Add(_tokens.Peek());
				}

				for (int k = 0; k < length - (args.Count > 2 ? args[2] : args[1]) + args[0]; k++)
				{
					Token child = stack.Pop();
					AddChild(special.Children, child);
					posn1 -= child.Length;
					_tokens.Push(child);
				}
				_tokens.Push(new AttributeToken(Book, TokenAttributes.Goto, 3));
				AddChild(special.Children, _tokens.Peek());
				operands.Add(_tokens.Peek());
				// In array formulas the resulting IF is given reference class.
				if (_arrayToken != null || _type == FormulaType.Array || _type == FormulaType.ReArray)
				{
					special.ParamClass = ParamClassType.Ref;
					_arrayToken = null;
				}
				return special;
			}

			private void Identifier(bool union)
			{
				string name;

				if (Char == '\'')
				{
					Next(false, '\'');
					name = GetText('\'');
					Next('\'');
				}
				else
				{
					name = GetName(false);
				}

				// An empty name means the character cannot start a name, so parsing falls back to
				// a full expression.
				if (name == string.Empty)
				{
					Expression();
					return;
				}
				else if (Char == '(')
				{
					Function(name.ToUpper());
				}
				else if (Char == ':')
				{
					Next(':');
					string posn1 = GetName();
					int index1 = Book.NamedRanges.IndexOf(name);
					int index2 = Book.NamedRanges.IndexOf(posn1);

					// A range with a named end is built as two operands plus a range operator,
					// wrapped in a reference-class memory token.
					if (index1 >= 0 || index2 >= 0)
					{
						_levels.Push(_tokens.Count);
						if (index1 >= 0)
						{
							_tokens.Push(new NameToken(Book, index1 + 1, GetParamClass(Book.NamedRanges[index1])));
						}
						else
						{
							_tokens.Push(new ReferenceToken(Book, name.ToUpper()));
						}
						if (index2 >= 0)
						{
							_tokens.Push(new NameToken(Book, index2 + 1, GetParamClass(Book.NamedRanges[index2])));
						}
						else
						{
							_tokens.Push(new ReferenceToken(Book, posn1.ToUpper()));
						}
						_tokens.Push(new RangeToken(Book));
						ToMemoryToken(_levels.Peek(), ParamClassType.Ref);
						_levels.Pop();
					}
					else
					{
						_tokens.Push(new AreaToken(Book, name.ToUpper() + ":" + posn1.ToUpper()));
					}
				}
				else if (Char == '!')
				{
					Next('!');
					string posn1 = name, ref1 = GetName(false);
					if (Char == ':')
					{
						Next(':');
						string ref2 = GetName(false).ToUpper();
						_tokens.Push(new Area3DToken(Book, posn1, ref1.ToUpper() + ":" + ref2));
					}
					else
					{
						int range = Book.NamedRanges.IndexOf(ref1);
						if (range != -1)
						{
							ParamClassType g = GetParamClass(Book.NamedRanges[range]);
							_tokens.Push(new NameToken(Book, range + 1, g));
						}
						else
						{
							_tokens.Push(new Reference3DToken(Book, posn1, ref1.ToUpper()));
						}
					}
				}
				else
				{
					int index1 = Book.NamedRanges.IndexOf(name);
					if (index1 != -1)
					{
						ParamClassType gType = GetParamClass(Book.NamedRanges[index1]);
						_tokens.Push(new NameToken(Book, index1 + 1, gType));
					}
					else if (name.ToUpper().Equals("TRUE"))
					{
						_tokens.Push(new BooleanToken(Book, true));
					}
					else if (name.ToUpper().Equals("FALSE"))
					{
						_tokens.Push(new BooleanToken(Book, false));
					}
					else
					{
						if (IsReference(name))
						{
							_tokens.Push(new ReferenceToken(Book, name));
						}
						else
						{
							// An unknown name that does not look like a cell reference is added as
							// an empty named range. Parsing can therefore change the book's name
							// list.
							Book.NamedRanges.Add(name, new XLCellRange());
							_tokens.Push(new NameToken(Book, Book.NamedRanges.Count));
						}
					}
				}
			}

			/// <summary>
			/// Named ranges default to reference class. Single cells become value class, and
			/// multi-cell ranges in array formulas become array class.
			/// </summary>
			private ParamClassType GetParamClass(XLNamedRange range)
			{
				ParamClassType type = ParamClassType.Ref;
				XLCellRange cellRange = range.CellRange;
				if (cellRange != null && !cellRange.IsZero)
				{
					switch (_type)
					{
						case FormulaType.Shared:
							// In shared formulas a single row or single column already counts as
							// value class.
							if (cellRange.RowCount <= 1 || cellRange.ColumnCount <= 1)
							{
								type = ParamClassType.Value;
							}
							break;
						case FormulaType.Array:
							if (cellRange.RowCount <= 1 && cellRange.ColumnCount <= 1)
							{
								type = ParamClassType.Value;
							}
							else
							{
								type = ParamClassType.Array;
							}
							break;
						default:
							if (cellRange.RowCount <= 1 && cellRange.ColumnCount <= 1)
							{
								type = ParamClassType.Value;
							}
							break;
					}
				}
				return type;
			}

			/// <summary>
			/// Accepts upper-case letters followed by digits with no leading zero. For example,
			/// "B12" is a reference, while "b12", "B0" and "12B" are not.
			/// </summary>
			internal static bool IsReference(string text)
			{
				bool digited = false;
				foreach (var c in text)
				{
					if (char.IsDigit(c))
					{
						if (!digited && c == '0') return false;
						digited = true;
					}
					else if (char.IsLower(c))
					{
						return false;
					}
					else if (char.IsPunctuation(c) || char.IsWhiteSpace(c))
					{
						return false;
					}
					else if (char.IsLetter(c))
					{
						if (digited) return false;
					}
				}
				return digited;
			}

			private void Multiply()
			{
				Next('*');
				Factor(false);
				PushWithChildren(new MultiplicationToken(Book));
			}

			private void Divide()
			{
				Next('/');
				Factor(false);
				PushWithChildren(new DivisionToken(Book));
			}

			private void Factor(bool union)
			{
				if (Char == ' ')
				{
					Next(' ');
					_space = SpacesType.Before;
				}

				if (Char == '(')
				{
					Next('(');
					SpacesType spc = _space;
					_space = (SpacesType)255;
					_expression = true;
					Expression();
					_expression = false;
					_space = spc;
					bool skipWhite = false;
					Next(skipWhite, ')');
					_tokens.Push(new ParenthesesToken(Book));
					return;
				}

				if (Char == '\'' || IsNameChar(Char))
				{
					Identifier(union);
					return;
				}

				if (Char == '"')
				{
					bool skipWhite = false;
					Next(skipWhite, '"');
					string text = GetText('"');
					Next('"');
					PushSpaceIfNeed();
					_tokens.Push(new StringToken(Book, text));
					return;
				}

				if (Char == '+')
				{
					_outsides.Push(new UnaryPlusToken(Book));
					bool skipWhite = false;
					Next(skipWhite, '+');
					Expression();
					return;
				}

				if (Char == '-')
				{
					_outsides.Push(new UnaryMinusToken(Book));
					bool skipWhite = false;
					Next(skipWhite, '-');
					Expression();
					return;
				}

				if (Char == '#')
				{
					bool skipWhite = false;
					Next(skipWhite, '#');
					StringBuilder sb = new StringBuilder();
					while (char.IsLetterOrDigit(Char) || Char == '/')
					{
						sb.Append(Char);
						Next();
					}
					string text = sb.ToString();
					bool skipWhite1 = false;
					if (Char == '!' || Char == '?')
					{
						Next(skipWhite1, '!');
					}
					Byte code = XLCell.GetErrorCode(new Exception(text));
					_tokens.Push(new ErrorToken(Book, code));
					return;
				}

				if (Char == '.')
				{
					Next('.');
					if (char.IsDigit(Char))
					{
						string text = string.Format("0.{0}", GetNumber());
						_tokens.Push(new NumberToken(Book, Convert.ToDouble(text, CultureInfo.InvariantCulture)));
						return;
					}
				}
				else if (char.IsDigit(Char))
				{
					char prevChar = PreviousChar;
					string text = GetNumber();
					if (Char == '.')
					{
						Next('.');
						if (char.IsDigit(Char))
						{
							text = text + "." + GetNumber();
						}
						_tokens.Push(new NumberToken(Book, Convert.ToDouble(text, CultureInfo.InvariantCulture)));
						return;
					}
					else if (Char == '_' || Char == '\'' || IsNameChar(Char))
					{
						// Digits followed by name characters, such as "1A" or "2_x", are re-read
						// as an identifier.
						_position -= text.Length;
						Identifier(false);
						return;
					}
					else
					{
						try
						{
							// Whole numbers up to 32767 become integer tokens. A directly
							// preceding unary minus is folded into the number.
							Int16 n = Convert.ToInt16(text);
							if (prevChar == '-' && _outsides.Count > 0 && _outsides.Peek() is UnaryMinusToken)
							{
								_outsides.Pop();
								_tokens.Push(new NumberToken(Book, -n));
							}
							else
							{
								_tokens.Push(new IntergerToken(Book, n));
							}
						}
						catch (OverflowException)
						{
							// Larger whole numbers become floating-point number tokens instead.
							double d = Convert.ToDouble(text);
							if (prevChar == '-' && _outsides.Count > 0 && _outsides.Peek() is UnaryMinusToken)
							{
								_outsides.Pop();
								d = -d;
							}
							_tokens.Push(new NumberToken(Book, d));
						}
						return;
					}
				}
				else if (Char == '{')
				{
					Next('{');
					ArrayToken array = new ArrayToken(Book);
					bool firstRow = true;

					while (true)
					{
						array.Add(GetText(',', ';', '}'));
						if (Char == ',')
						{
							Next(',');
							if (firstRow)
							{
								array.Columns += 1;
							}
						}
						else if (Char == ';')
						{
							Next(';');
							array.Rows += 1;
							firstRow = false;
						}
						else
						{
							break;
						}
					}

					Next('}');
					_tokens.Push(array);
					return;
				}
				else if (Char == '[')
				{
					// External reference
					throw new NotSupportedException();
				}
			}
			#endregion

			#region InsertToken
			private void InsertToken(int level, Token insertedToken)
			{
				Stack<Token> stack = new Stack<Token>();
				while (_tokens.Count > level)
				{
					Token child = _tokens.Pop();
					stack.Push(child);
				}
				_tokens.Push(insertedToken);
				while (stack.Count > 0)
				{
					_tokens.Push(stack.Pop());
				}
			}
			#endregion

			#region OutsideTokens
			private void OutsideTokens()
			{
				ToMemoryToken(_levels.Peek());
				PushSpaceIfNeed();
				while (_outsides.Count > 0)
				{
					_tokens.Push(_outsides.Pop());
				}
			}
			#endregion

			#region MemoryToken
			private int ToMemoryToken(int level)
			{
				return ToMemoryToken(level, ParamClassType.Value);
			}

			private int ToMemoryToken(int level, ParamClassType pct)
			{
				return BiffFormula.ToMemoryToken(Book, _tokens, level, pct);
			}
			#endregion

			#region Expression
			private void Add()
			{
				bool skipWhite = false;
				Next(skipWhite, '+');
				Factor(false);
				NextExpression();
				PushWithChildren(new AdditionToken(Book));
			}

			private void Subtract()
			{
				bool skipWhite = false;
				Next(skipWhite, '-');
				Factor(false);
				NextExpression();
				PushWithChildren(new SubtractionToken(Book));
			}

			/// <summary>
			/// The left side is wrapped and the pending unary operators are flushed before the
			/// first '&amp;' in a chain. Later '&amp;' operators reuse the same level.
			/// </summary>
			private void Concat()
			{
				char previousChar = PreviousChar;
				bool skipWhite = false;
				Next(skipWhite, '&');
				if (!(_tokens.Peek() is ConcatenationToken))
				{
					ToMemoryToken(_levels.Peek());
					OutsideTokens();
				}
				_levels.Push(_tokens.Count);
				bool isUnion = IsUnion;
				if (isUnion && Char == ' ')
				{
					Next(' ');
					PushSpace(SpacesType.Before);
				}
				FactorWithTerm(isUnion);
				ToMemoryToken(_levels.Peek());
				NextExpression();
				_levels.Pop();
				if (previousChar == ' ' && !(_tokens.Peek() is AttributeToken))
				{
					PushSpace(SpacesType.Before);
				}
				PushWithChildren(new ConcatenationToken(Book));
			}

			private void Power()
			{
				Next('^');
				Factor(false);
				PushWithChildren(new ExponentiationToken(Book));
			}

			private void Equal()
			{
				Next('=');
				Factor(false);
				PushWithChildren(new EqualToken(Book));
			}

			/// <summary>
			/// The percent operator is inserted just above the nearest constant. Any tokens above
			/// that constant are pushed back on top of it.
			/// </summary>
			private void Percent()
			{
				Next('%');
				List<Token> operands = new List<Token>();
				while (!(_tokens.Peek() is ConstantToken))
				{
					if (_tokens.Count <= 1)
					{
						for (int i = operands.Count - 1; i >= 0; i--)
						{
							_tokens.Push(operands[i]);
						}
						return;
					}
					operands.Add(_tokens.Pop());
				}
				_tokens.Push(new PercentToken(Book));
				for (int i = operands.Count - 1; i >= 0; i--)
				{
					_tokens.Push(operands[i]);
				}
			}

			private void Less()
			{
				Next('<');
				Factor(false);
				PushWithChildren(new LessToken(Book));
			}

			private void LessEqual()
			{
				Next('<');
				Next('=');
				Factor(false);
				PushWithChildren(new LessEqualToken(Book));
			}

			private void Greater()
			{
				Next('>');
				Factor(false);
				PushWithChildren(new GreaterToken(Book));
			}

			private void GreaterEqual()
			{
				Next('>');
				Next('=');
				Factor(false);
				PushWithChildren(new GreaterEqualToken(Book));
			}

			private void NotEqual()
			{
				Next('!', '<');
				Next('=', '>');
				Factor(false);
				PushWithChildren(new NotEqualToken(Book));
			}

			private void FactorWithTerm(bool run)
			{
				FactorWithTerm(run, IsUnion);
			}

			private void FactorWithTerm(bool run, bool union)
			{
				Factor(union);
				if (run)
				{
					if (!union && _expression)
					{
						union = true;
					}
					Term(true, union);
				}
			}

			private void Term(bool run, bool union)
			{
				for (; ; )
				{
					switch (Char)
					{
						case '*':
							OutsideTokens();
							Multiply();
							union = false;
							break;
						case '/':
							OutsideTokens();
							Divide();
							union = false;
							break;
						case '+':
							OutsideTokens();
							Add();
							union = false;
							break;
						case '-':
							OutsideTokens();
							Subtract();
							union = false;
							break;
						case '^':
							OutsideTokens();
							Power();
							union = false;
							break;
						case '&':
							Concat();
							break;
						case '=':
							Equal();
							break;
						case '%':
							Percent();
							break;
						case '<':
							if (NextChar == '=')
							{
								LessEqual();
							}
							else if (NextChar == '>')
							{
								NotEqual();
							}
							else
							{
								Less();
							}
							break;
						case '>':
							if (NextChar == '=')
							{
								GreaterEqual();
							}
							else
							{
								Greater();
							}
							break;
						case '!':
							if (NextChar == '=')
							{
								NotEqual();
							}
							else
							{
								run = false;
							}
							break;
						case ',':
							if (union)
							{
								bool skipWhite = false;
								Next(skipWhite, ',');
								if (Char == ' ')
								{
									Next(' ');
									PushSpace(SpacesType.Before);
								}
								int level = _tokens.Count;
								Factor(true);
								do
								{
									Term(false, false);
								} while (Char == ' ');
								PushWithChildren(new UnionToken(Book), level);
							}
							else
							{
								run = false;
							}
							break;
						case ' ':
							{
								bool skipWhite = false;
								Next(skipWhite, ' ');
								Token previous = _tokens.Count > 0 ? _tokens.Peek() : null;
								if (Char == ' ')
								{
									Next(' ');
									if (previous is AttributeToken && ((AttributeToken)previous).Options == TokenAttributes.Space)
									{
										PushSpace(SpacesType.Before);
									}
									else
									{
										if (_space != (SpacesType)255)
										{
											PushSpace(_space);
										}
										_space = SpacesType.Before;
									}
								}
								// Spaces directly before an operator are kept as space attributes.
								// After a name, or after an intersection, the space is itself the
								// intersection operator.
								if (Char == '*' || Char == '/' || Char == '^' || Char == '&' || Char == '=' || Char == '%' || Char == '<' || Char == '>')
								{
									if (previous is AttributeToken && ((AttributeToken)previous).Options == TokenAttributes.Space)
									{
										PushSpace(SpacesType.Before);
										_space = (SpacesType)255;
									}
									else if (previous is NameToken)
									{
										PushSpace(SpacesType.Before);
										_tokens.Push(new IntersectionToken(Book));
									}
									else if (previous is IntersectionToken)
									{
										previous = _tokens.Pop();
										PushSpace(SpacesType.Before);
										_tokens.Push(previous);
									}
								}
								else
								{
									// A space followed by '(' means intersection with a
									// parenthesised operand, unless it opens the formula.
									if (Char == '(')
									{
										if (_tokens.Count == 0)
										{
											_space = SpacesType.BeforeOpenParen;
											Factor(union);
										}
										else
										{
											Factor(union);
											_tokens.Push(new IntersectionToken(Book));
										}
										continue;
									}
									else if (Char == ')')
									{
										_space = SpacesType.BeforeCloseParen;
									}
									else if (Char == ',' || Char == '+' || Char == '-')
									{
										_space = SpacesType.Before;
									}
									else
									{
										if (_tokens.Count == 0)
										{
											PushSpace(SpacesType.Before);
										}
										else if (_space != (SpacesType)255 && _tokens.Count == 1)
										{
											// A space pending before the very first operand goes
											// underneath that operand.
											InsertToken(0, new AttributeToken(Book, _space, 1));
											_space = (SpacesType)255;
										}
										bool isIntersection = previous is NameToken || previous is IntersectionToken || previous is ParenthesesToken;
										Factor(true);
										if (isIntersection)
										{
											_tokens.Push(new IntersectionToken(Book));
										}
									}
								}
								break;
							}
						case ':':
							Next(':');
							Factor(false);
							_tokens.Push(new RangeToken(Book));
							break;
						default:
							run = false;
							break;
					}
					if (!run)
					{
						break;
					}
				}
			}

			private void Expression()
			{
				_levels.Push(_tokens.Count);
				char outside = Char;
				if (outside == '+')
				{
					bool skipWhite = false;
					Next(skipWhite, '+');
					_outsides.Push(new UnaryPlusToken(Book));
				}
				else if (outside == '-')
				{
					bool skipWhite = false;
					Next(skipWhite, '-');
					_outsides.Push(new UnaryMinusToken(Book));
				}
				FactorWithTerm(true);
				// Leading unary operators are emitted after their operand, as postfix order needs.
				if (outside == '+' || outside == '-')
				{
					if (_outsides.Count > 0)
					{
						OutsideTokens();
					}
				}
				NextExpression();
				_levels.Pop();
			}

			private void NextExpression()
			{
				if (_space != (SpacesType)255)
				{
					PushSpace(_space);
					_space = (SpacesType)255;
				}
				while (Char == '+' || Char == '-' || Char == '*' || Char == '/')
				{
					if (Char == '+') Add();
					if (Char == '-') Subtract();
					if (Char == '*') Multiply();
					if (Char == '/') Divide();
				}
			}
			#endregion
			#endregion
		}
		#endregion
	}
}
