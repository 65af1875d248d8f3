using System;
using System.Collections.Generic;
using System.Globalization;

namespace FennoRa.Data
{
	/// <summary>
	/// Recursive-descent parser: logical operators bind loosest, then comparisons, then add/sub,
	/// then mul/div, then unary operators and atoms.
	/// </summary>
	internal class ExpressionEngine
	{
		string _expr;	// expression
		int _len;		// expression length
		int _ptr;		// current position
		Token _token;	// current token

		/// <summary>
		/// Returns null when no name matches, which the tokenizer turns into a syntax error;
		/// subclasses map names to objects.
		/// </summary>
		internal virtual object GetObjectByName(string name)
		{
			return null;
		}

		internal virtual object GetObjectValue(UserExpression expr)
		{
			return expr.GetObjectValue();
		}

		public Expression ParseExpression(string strExpression)
		{
			// store string being parsed
			_expr = strExpression;
			_len = _expr.Length;
			_ptr = 0;

			// parse the expression
			var expr = ParseExpression();

			// check that we're done
			if (_token._id != TKID.END)
			{
				// Text left after a complete expression is a syntax error.
				Throw();
			}

			// done
			return expr;
		}

		public virtual object Evaluate(string strExpression)
		{
			Expression expr = ParseExpression(strExpression);
			return expr.Evaluate();
		}

        Expression ParseExpression()
        {
            GetToken();
            return ParseLogical();
        }

		/// <summary>
		/// Parse and create logical expression trees consisting of
		/// conditional expression joined by logical operators.
		/// </summary>
		/// <returns>the node at the root of the expression tree.</returns>
		Expression ParseLogical()
		{
			// conditional
			Expression expr = ParseCompare();

			// look for logical operators
			while (_token._type == TKTYPE.LOGICAL)
			{
				Token token = _token;

				// get the next token
				GetToken();

				// combine "Not Like" and "Not In" into single compare tokens
				if (token._id == TKID.NOT)
				{
					// "x Not Like y" becomes "x NotLike y"
					if (_token._id == TKID.LIKE)
					{
						// The NOT token is replaced by one COMPARE token, so "x Not Like y" builds
						// a single binary node rather than NOT applied to a LIKE.
						_token = new Token();
						_token._id = TKID.NOTLIKE;
						_token._literal = "NotLike";
						_token._type = TKTYPE.COMPARE;
						token = _token;
						GetToken();
					}
					// "x Not In (...)" becomes "x NotIn (...)"
					if (_token._id == TKID.IN)
					{
						_token = new Token();
						_token._id = TKID.NOTIN;
						_token._literal = "NotIn";
						_token._type = TKTYPE.COMPARE;
						token = _token;
						GetToken();
					}
				}


				// build expression
				Expression rhs = ParseCompare();
				expr = new BinaryExpression(token, expr, rhs);
			}

			// done
			return expr;
		}

		/// <summary>
		/// Parse and create conditional expression trees consisting of
		/// arithmetic expressions joined by conditional operators.
		/// </summary>
		/// <returns>the node at the root of the expression tree.</returns>
		Expression ParseCompare()
		{
			// arithmetic
			Expression expr = ParseAddSub();

			// look for conditional operators
			while (_token._type == TKTYPE.COMPARE)
			{
				Token token = _token;

				// get the next token
				GetToken();

				// build expression
				Expression rhs = ParseAddSub();
				expr = new BinaryExpression(token, expr, rhs);
			}

			// done
			return expr;
		}

		/// <summary>
		/// Parse and create arithmetic expressions involving addition and subtraction.
		/// </summary>
		/// <returns></returns>
		Expression ParseAddSub()
		{
			// multiplication/division
			Expression expr = ParseMulDiv();

			// look for adition/subtraction operations
			while (_token._type == TKTYPE.ADDSUB)
			{
				Token token = _token;

				// get the next token
				GetToken();

				// build expression
				Expression rhs = ParseMulDiv();
				expr = new BinaryExpression(token, expr, rhs);
			}

			// done
			return expr;
		}

		/// <summary>
		/// Parse and create multiplicative expressions involving 
		/// multiplication and division.
		/// </summary>
		/// <returns>The node at the root of the expression tree.</returns>
		Expression ParseMulDiv()
		{
			// unary plus/minus
			Expression expr = ParseUnary();

			// look for multiplication/division operations
			while (_token._type == TKTYPE.MULDIV)
			{
				Token token = _token;

				// get the next token
				GetToken();

				// build expression
				Expression rhs = ParseUnary();
				expr = new BinaryExpression(token, expr, rhs);
			}

			// done
			return expr;
		}
		
		/// <summary>
		/// Parse and create a unary '-','+',or '!' expression.
		/// Because of the way we handle binary expressions, we can only have one unary 
		/// expression as an operand. Therefore, we need to handle this case right here 
		/// (grammar-wise so we can handle -2+x or -x+2, but -x*y really means -(x*y).
		/// </summary>
		/// <returns>The node at the root of the expression tree.</returns>
		Expression ParseUnary()
		{
			// scan unary operators ('-','+','!')
			if (_token._id == TKID.ADD || _token._id == TKID.SUB || _token._id == TKID.NOT)
			{
				Token token = _token;
				GetToken();
				// The operand is an atom, not a unary expression, so "--x" is rejected.
				return new UnaryExpression(token, ParseAtom());
			}

			// no unary operators found
			return ParseAtom();
		}

		/// <summary>
		/// Parse an atomic expression. An atomic expression represents
		/// the smallest evaluatable entity: literals, or parenthesized expressions.
		/// </summary>
		Expression ParseAtom()
		{
			// create the atom
			Expression expr;
			switch (_token._type)
			{
				// literals
				case TKTYPE.LIT:
					expr = new Expression(_token);
					break;

				// built-in functions
				case TKTYPE.BUILTIN:
					Token token = _token;

                    IList<object> argList = GetParameters();
                    int argCnt = (argList == null) ? 0 : argList.Count;

					// A limit of -1 means no bound on that side.
					if (token._parmMin != -1 && argCnt < token._parmMin)
					{
						Throw("Missing parameters in call to '{0}'.", token._literal);
					}
					if (token._parmMax != -1 && argCnt > token._parmMax)
					{
						Throw("Too many parameters in call to '{0}'.", token._literal);
					}
					expr = new ParmExpression(token, argList);
					break;

				// external objects
				case TKTYPE.USER:
					token = _token;

                    // A user name may carry a member chain; failing that, an argument list is
                    // stored as a single member entry.
                    IList<object> members = GetMembers();
                    if (members == null)
                    {
                        IList<object> pars = GetParameters();
                        if (pars != null)
                        {
                            members = new List<object>();
                            members.Add(pars);
                        }
                    }

                    expr = new UserExpression(this, token, members);
					break;

				// sub-expressions
				case TKTYPE.GROUP:
					// Reached when the token is END or CLOSE, which cannot start an operand.
					if (_token._id == TKID.CLOSE)
					{
						Throw("Unbalanced parenthesis.");
					}
					if (_token._id != TKID.OPEN)
					{
						Throw("Expression expected.");
					}

					// see whether this is a group or an argument list
					token = _token;
					// An open paren followed by ".name" or by a parameter list becomes a user
					// expression instead of a sub-expression.
					IList<object> list = GetMembers();
					if (list == null) list = GetParameters();
					if (list != null)
					{
						// ** can't be group: this is a member or argument list
						expr = new UserExpression(this, token, list);
					}
					else
					{
						// ** looks like a sub-expression, get it as an expression
						GetToken();
						expr = ParseLogical();
					}

					// look for close paren
					if (_token._id != TKID.CLOSE)
					{
						Throw("Unbalanced parenthesis.");
					}
					break;
				default:
					Throw();
					return null;
			}

			// move to next token
			GetToken();

			// done
			return expr;
		}

		/// <summary>
		/// Throw a syntax error exception at the current parse position.
		/// </summary>
		void Throw()
		{
			Throw("Syntax Error.", null);
		}

		/// <summary>
		/// Throw a syntax error exception at the current parse position.
		/// </summary>
		void Throw(string msg)
		{
			Throw(msg, null);
			// Never reached, because the two-argument overload always throws.
			throw new ArgumentException(msg);
		}

		/// <summary>
		/// Throw a syntax error exception at the current parse position.
		/// </summary>
		/// <param name="fmt">Message to be shown formatted with arg.</param>
		/// <param name="argument">message parameter</param>
		void Throw(string fmt, object argument)
		{
			// The message is used as a format string, so braces in it must be escaped.
			throw new ArgumentException(string.Format(fmt, argument));
		}

		/// <summary>
		/// Advance to the next token updating the _token, _type and _value properties.
		/// This function can be called in balanced expressions to update the token and 
		/// type values.
		/// </summary>
		void GetToken()
		{
			// skip white space
			while (_ptr < _len && _expr[_ptr] <= ' ')
			{
				_ptr++;
			}

			// check for end of string
			if (_ptr >= _len)
			{
				_token._type = TKTYPE.GROUP;
				_token._id = TKID.END;
				_token._literal = null;
				return;
			}

			char ch = _expr[_ptr];

			// if it's not a letter or a digit, it's gotta be an operator or special character.
			// Put special handing on the dot('.') character as symbol or decimal point.
			if (!char.IsLetterOrDigit(ch) 
				&& 
				// Check if the char after the dot char is a digit to determine AS symbol or decimal.
				!(ch == '.' && (_ptr + 1 < _len && char.IsDigit(_expr[_ptr + 1]))))
			{
				if (_symbolTbl.ContainsKey(ch.ToString()))
				{
					_token = _symbolTbl[ch.ToString()];

					_ptr++;
					if (_ptr < _len)
					{
						// look for two-character operators starting with '>' or '<'
						if (ch == '>' || ch == '<')
						{
							// Joins '<' or '>' with the next char to match "<=", ">=" or "<>";
							// otherwise the one-char token stands.
							string substr = _expr.Substring(_ptr - 1, 2).Trim();

							if (_symbolTbl.ContainsKey(substr))
							{
								_token = _symbolTbl[substr];
								_ptr++;
							}
						}
					}

					return;
				}
			}

			// numeric constants
			if (char.IsDigit(ch) 
				|| 
				(ch == '+' || ch == '-' || ch == '.'))
			{
				// parse integer or real
				bool isReal = false, hasE = false;
				int len = 0;
				for (; len + _ptr < _len; len++)
				{
					ch = _expr[_ptr + len];
					if (char.IsDigit(ch))
					{
						continue;
					}
					if (ch == '.' && !isReal)
					{
						isReal = true;
						continue;
					}
					if ((ch != 'E' && ch != 'e') || hasE)
					{
						break;
					}
					// The exponent sign is absorbed only straight after 'e', so "1e-3" is one
					// literal.
					hasE = isReal = true; // allow real numbers in the form 1e3
					// Reads the char after 'e' with no bounds check.
					ch = _expr[_ptr + len + 1];
					if (ch == '+' || ch == '-') len++;
				}

				string str = _expr.Substring(_ptr, len);
				_ptr += len;
				_token._type = TKTYPE.LIT;
				_token._id = TKID.NUMBER;
				// Always a double under the invariant culture, so "1.5" parses whatever the
				// machine locale.
				_token._literal = double.Parse(str, NumberStyles.Any, CultureInfo.InvariantCulture);
				return;
			}

			// string constants: 'string'
			if (ch == '\'')
			{
				int len = 1;
				for (; len + _ptr < _len; len++)
				{
					ch = _expr[_ptr + len];
					// A doubled quote inside text is an escaped quote; it is kept here and
					// collapsed to one quote below.
					if (ch == '\'')
					{
						char nxt = (len + _ptr < _len - 1) ? _expr[_ptr + len + 1] : ' ';
						if (nxt != '\'') break;
						len++;
					}
				}

				if (ch != '\'')
				{
					Throw("Can't find matching quote.");
				}
				else
				{
					string str = _expr.Substring(_ptr + 1, len - 1);
					_ptr += len +
							1;
					_token._type = TKTYPE.LIT;
					_token._id = TKID.STRING;
					_token._literal = str.Replace("''", "'");
					return;
				}
			}

			// date constants: #mm/dd/yyyy#
			if (ch == '#')
			{
				// Date text between '#' marks is parsed with the invariant culture, so month comes
				// before day.
				int len = 1;
				for (; len + _ptr < _len; len++)
				{
					ch = _expr[_ptr + len];
					if (ch == '#') break;
				}

				if (ch != '#')
				{
					Throw("Can't find matching date delimiter ('#').");
				}
				else
				{
					string str = _expr.Substring(_ptr + 1, len - 1);
					_ptr += len + 1;
					_token._type = TKTYPE.LIT;
					_token._id = TKID.DATE;
					_token._literal = DateTime.Parse(str, CultureInfo.InvariantCulture);
					return;
				}
			}

			// identifiers (built-in or user-defined).

			// get identifier
            string ident = GetIdentifier();
            if (ident == null)
            {
                Throw();
            }

			// hash to see whether it's a built-in function
            if (_keywordTbl.TryGetValue(ident, out _token))
            {
				return;
			}

			// assume it's user-defined
			_token._type = TKTYPE.USER;
			_token._id = TKID.USER;
			_token._literal = GetObjectByName(ident);

			// not found
            if (_token._literal == null)
            {
				Throw();
			}
		}

        /// <summary>
        /// Scan and return the next identifier.
        /// </summary>
        /// <returns>The requested identifier.</returns>
        string GetIdentifier()
        {
            char ch = _expr[_ptr];

            // [ word with blanks ]
            if (ch == '[')
            {
                // A bracketed name may hold blanks; a control char or no closing ']' gives null.
                for (int len = 1; len + _ptr < _len; len++)
                {
                    ch = _expr[_ptr + len];
                    if (ch < ' ')
                    {
                        return null;
                    }
                    if (ch == ']')
                    {
                        string str = _expr.Substring(_ptr + 1, len - 1);
                        _ptr += len + 1;
                        return str;
                    }
                }
                return null;
            }

            // a normal word, starting with a letter
            if (!char.IsLetter(ch) && ch != '_') 
            {
                return null;
            }
            int wordLen = 1;
            for (; wordLen + _ptr < _len; wordLen++)
            {
                ch = _expr[_ptr + wordLen];
                if (!char.IsLetterOrDigit(ch) && ch != '_')
                {
                    break;
                }
            }
            string word = _expr.Substring(_ptr, wordLen);
            _ptr += wordLen;
            return word;
        }

        /// <summary>
        /// Scan for a list of function parameters (e.g. "(x,12*y, cos(3.14*45/180))").
        /// </summary>
        /// <returns>The list of expressions defined in the argument list.</returns>
        IList<object> GetParameters()
        {
            // Either the current token or the next one may be the open paren; otherwise position
            // and token are put back.
            int pos = _ptr;
            Token tkSave = _token;
            if (_token._id != TKID.OPEN)
            {
                GetToken();
                if (_token._id != TKID.OPEN)
                {
                    _ptr = pos;
                    _token = tkSave;
                    return null;
                }
            }

            // we've found an open paren, skip it
            pos = _ptr;
            GetToken();
            if (_token._id == TKID.CLOSE)
            {
                // Empty parens give null, the same as no parens at all, so callers see "f()" with
                // no arguments.
                return null; // ()
            }

            // there are some arguments, go back one token and start the parsing machine
            _ptr = pos;
            var list = new List<object>();
            var argExpr = ParseExpression();
            list.Add(argExpr);
            while (_token._id == TKID.COMMA)
            {
                argExpr = ParseExpression();
                list.Add(argExpr);
            }

            // make sure the sublist ended with a close paren
            if (_token._id != TKID.CLOSE)
            {
                Throw();
            }

            // return expression list
            return list;
        }

		/// <summary>
		/// Scan for a list of properties.
		/// This method is used when we find a yet undefined identifier, it could 
		/// be a member ("one.two.three") or a method call("one.two(a,b,c)").
		/// </summary>
		/// <returns>The list of identifiers defined in the group.</returns>
		IList<object> GetMembers()
		{
			// get current pointer
			int pos = _ptr;
			Token tkSave = _token;
			
			// must have at least one .<identifier>
			GetToken();
			if (_token._id != TKID.MEMBER)
			{
				_ptr = pos;
				_token = tkSave;
				return null;
			}

			// we've found a member, parse it
			IList<object> group = new List<object>();
			while (_token._id == TKID.MEMBER)
			{
				string ident = GetIdentifier();
				if (ident == null)
				{
                    Throw();
                }
                group.Add(ident);

				// look for parms (indexes or arg list)
				var parms = GetParameters();
				if (parms != null)
				{
					group.Add(parms);
				}

				// if we were parsing a group, we're done
				pos = _ptr;
				GetToken();
			}

			// update pointer
			_ptr = pos;

			// done
			return group;
		}

		/// <summary>
		/// '*' or '%' is a wildcard only as the first or last char; "*ab*" is a contains test,
		/// "ab*" a prefix test. A lone "*" leaves empty text, which matches any value.
		/// </summary>
		internal static bool Like(object o1, object o2, bool ignoreCase)
		{
			// represent both values as strings, treat null as empty
			string str1 = o1 == null ? string.Empty : o1.ToString();
			string str2 = o2 == null ? string.Empty : o2.ToString();

			// check for start/end wildcards
			bool startWild = str2.StartsWith("*") || str2.StartsWith("%");
			bool endWild = str2.EndsWith("*") || str2.EndsWith("%");
			if (startWild)
			{
				str2 = str2.Substring(1);
			}
			if (endWild && str2.Length > 0)
			{
				str2 = str2.Substring(0, str2.Length - 1);
			}

			// look for desired string in first string
			StringComparison sc = ignoreCase ? StringComparison.InvariantCultureIgnoreCase : StringComparison.InvariantCulture;
			if (startWild != endWild)
			{
				if (startWild) return str1.EndsWith(str2, sc);
				if (endWild) return str1.StartsWith(str2, sc);
			}
			if (startWild && endWild)
			{
				return str1.IndexOf(str2, sc) > -1;
			}
			return str1.Equals(str2, sc);
		}

		internal static bool Compare(TKID id, object o1, object o2, bool ignoreCase)
		{
			int cmp = Compare(o1, o2, ignoreCase);
			switch (id)
			{
				case TKID.GT: return cmp > 0;
				case TKID.LT: return cmp < 0;
				case TKID.GE: return cmp >= 0;
				case TKID.LE: return cmp <= 0;
				case TKID.EQ: return cmp == 0;
				case TKID.NE: return cmp != 0;
				default: return false;
			}
		}

		/// <summary>
		/// Compares two objects of the same type.
		/// </summary>
		/// <param name="o1">The first object to compare.</param>
		/// <param name="o2">The second object to compare.</param>
		/// <param name="ignoreCase">whether we're doing a case-insensitive comparison.</param>
		/// <returns>0 if the object are the same, a negative value if the first object is less, a positive value if it is greater.</returns>
		internal static int Compare(object o1, object o2, bool ignoreCase)
		{
			// treat null like DBNull
			if (o1 == null) o1 = DBNull.Value;
			if (o2 == null) o2 = DBNull.Value;

			// handle DBNull
			if (o1 == DBNull.Value)
			{
				if (o2 != DBNull.Value)
				{
					return -1;
				}
				return 0;
			}
			else if (o2 == DBNull.Value)
			{
				if (o1 != DBNull.Value)
				{
					return +1;
				}
				return 0;
			}

			// get the types
			var type1 = o1.GetType();
			var type2 = o2.GetType();

			// if types are different, convert the parameters to compare
			if (type1 != type2)
			{
				// treat the DateTime's specially
				if (type1 == typeof(DateTime))
				{
					try
					{
						o2 = DateTime.Parse(o2.ToString(), CultureInfo.InvariantCulture);
					}
					catch
					{
						o1 = o1.ToString();
					}
				}
				else if (type2 == typeof(DateTime))
				{
					try
					{
						o1 = DateTime.Parse(o1.ToString(), CultureInfo.InvariantCulture);
					}
					catch
					{
						o2 = o2.ToString();
					}
				}

				// if one of the objects is a string, treat both as strings
				else if (type1 == typeof(string))
				{
					o2 = o2.ToString();
				}
				else if (type2 == typeof(string))
				{
					o1 = o1.ToString();
				}

				// Convert enum type to double number.
				else if (type1.IsEnum)
				{
					// An enum meeting another non-string type is compared as a double, so that
					// type must compare with double.
					o1 = Convert.ToDouble(o1);
				}
				else if (type2.IsEnum)
				{
					o2 = Convert.ToDouble(o2);
				}
			}

			// compare strings
			if (o1 is string && o2 is string)
			{
                return string.Compare((string)o1, (string)o2, ignoreCase ? StringComparison.InvariantCultureIgnoreCase : StringComparison.InvariantCulture);
			}

			// do a regular compare (implements IComparable)
			return ((IComparable)o1).CompareTo(o2);
		}

        static Dictionary<string, Token> _symbolTbl = Token.GetSymbolTable();
        static Dictionary<string, Token> _keywordTbl = Token.GetKeywordTable();

		/// <summary>
		/// Brings numeric-like values to double; null and DBNull give null, and text that is not a
		/// signed integer is returned unchanged.
		/// </summary>
		internal static object CastNumber(object o)
		{
			// handle DBNull, nulls
			if (o == DBNull.Value || o == null) return null;

			// check most common types first
			if (o is int) return (double)(int)o;
			if (o is short) return (double)(short)o;

			// keep decimals as doubles
			if (o is decimal) return (double)(decimal)o;

			// doubles don't need to change
			if (o is double) return (double)o;

			// floats are cast to strings first to prevent loss of precision
			if (o is float)
			{
				string str = o.ToString();
				double val = double.NaN;
				if (double.TryParse(str, out val)) return val;
				return (double)(float)o;
			}

			// other numeric types
			if (o is byte) return (double)(byte)o;
			if (o is char) return (double)(char)o;
			// true becomes -1 and false 0.
			if (o is bool) return (bool)o ? -1.0 : 0.0;
			
			// try parsing string
			var strVal = o.ToString().Trim();
			var isNum = true;
			for (int i = 0; i < strVal.Length && isNum != false; i++)
			{
				char ch = strVal[i];
				if (!char.IsDigit(ch))
				{
					// A sign is allowed only as the first char; a dot or exponent makes the text
					// non-numeric.
					if ((ch != '+') && (ch != '-') || i!=0)
						isNum = false;
				}
			}
			if (isNum)
			{
				try
				{
                    return double.Parse(strVal, NumberStyles.Any, CultureInfo.InvariantCulture);
				}
				catch
				{
					// fail silently...
				}
			}
			return o;
		}
	}
}
