/*
 * Evaluates parsed expressions as a tree of nodes, each holding a Token and computing its value in
 * Evaluate after evaluating its children. Leaf nodes return literals, unary and binary nodes apply
 * operators, parameter nodes run built-in functions such as Substring or Iif, and user nodes hand
 * their evaluation to an ExpressionEngine. Truth values follow a numeric convention where true
 * converts to -1 and logical tests look for a negative number. Token supplies two lazily built
 * static lookup tables: one for operator symbols, and one for keywords, literal constants and
 * function names with their allowed argument counts.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

namespace FennoRa.Data
{
    #region Expression

    // Expressions are parsed into an Expression tree and then evaluated.
    //
    // The token class represents a single lexical unit which is one of the
    // following:
    // o Arithmetic or logical operator.
    // o Open or close parenthesis
    // o Numeric, string, date or boolean literal.
    // o Field/column name
    // o Function name.

    /// <summary>
    /// Represents expressions.
    /// </summary>
    internal class Expression
    {
        /// <summary>
        /// The token that decides how Evaluate treats this node; each subclass constructor assigns
        /// it.
        /// </summary>
        internal Token _token;
       
        /// <summary>
        /// Leaves _token unset; reached through ParmExpression's parameterless constructor, after
        /// which UserExpression assigns the token itself.
        /// </summary>
        internal Expression()
        {
        }

        internal Expression(Token tk)
        {
            _token = tk;
        }

        /// <summary>
        /// Converts an object into a double.
        /// </summary>
        /// <param name="o">Value object to convert to a double.</param>
        /// <returns>The double that results from class conversion.</returns>
        internal static double CDbl(object o)
        {
            // The strings "true" and "false" are matched ignoring case before any numeric parse,
            // so CDbl("TRUE") gives -1 and CDbl("False") gives 0.
            if (o is string)
            {
                string s = (string)o;
                if (String.Compare(s, "true", StringComparison.OrdinalIgnoreCase) == 0) return -1;
                if (String.Compare(s, "false", StringComparison.OrdinalIgnoreCase) == 0) return 0;
            }
            if (o is double) return (double)o;
            if (o is int) return (int)o;
            if (o is bool) return (bool)o ? -1 : 0;
            // Both null and DBNull count as 0.
            if (o == null || o == DBNull.Value) return 0;
            // Any other type goes through its string form, parsed with the invariant culture and
            // NumberStyles.Any, so "1e3" gives 1000 and unparsable text throws FormatException.
            return double.Parse(o.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Retrieves the value stored in the column (constant).
        /// </summary>
        /// <returns>The literal value stored in the column.</returns>
        public virtual object Evaluate()
        {
            // The base class can only evaluate literal tokens, such as True, False or Null from
            // the keyword table; any other token type reaching here is rejected.
            if (_token._type != TKTYPE.LIT)
                throw new ArgumentException("Bad expression.");
            return _token._literal;
        }
    }

    /// <summary>
    /// Represents unary expression.
    /// </summary>
    internal class UnaryExpression : Expression
    {
        /// <summary>
        /// The single operand, evaluated before the operator is applied.
        /// </summary>
        internal Expression _expr;

        internal UnaryExpression(Token tk, Expression expr)
        {
            _token = tk;
            _expr = expr;
        }

        public override object Evaluate()
        {
            object operand = _expr.Evaluate();
            switch (_token._id)
            {
                case TKID.ADD:
                    // Unary plus only converts the operand to double.
                    return System.Convert.ToDouble(operand);
                case TKID.SUB:
                    return -(System.Convert.ToDouble(operand));
                // NOT is logical on a bool and a bitwise complement on anything else, so NOT 0
                // gives -1 and NOT -1 gives 0, matching the -1-as-true convention of CDbl.
                case TKID.NOT:
                    if (operand is bool)
                        return !((bool)operand);
                    return ~System.Convert.ToInt32(operand);
                default:
                    throw new ArgumentException("Bad expression.");
            }
        }
    }

    /// <summary>
    /// Represents binary expression.
    /// </summary>
    internal class BinaryExpression : Expression
    {
        internal Expression _left;
        internal Expression _right;

        internal BinaryExpression(Token tk, Expression exprLeft, Expression exprRight)
        {
            _token = tk;
            _left = exprLeft;
            _right = exprRight;
        }

        public override object Evaluate()
        {
            
            // Every Like and Compare call in this method gets a case-insensitive comparison.
            bool caseInsensitive = true;

            // Both sides are evaluated up front, even for AND and OR, so there is no
            // short-circuiting.
            object xLeft = _left.Evaluate();
            object xRight = _right.Evaluate();
            // Numeric promotion is skipped when either side is text; otherwise both operands are
            // replaced only if both cast to double, and a mixed result keeps the original values.
            if (!(xLeft is string) && !(xRight is string) &&
                !(xLeft is char) && !(xRight is char))
            {
                object l = ExpressionEngine.CastNumber(xLeft);
                object r = ExpressionEngine.CastNumber(xRight);
                if (l is double && r is double)
                {
                    xLeft = l;
                    xRight = r;
                }
            }

     
            switch (_token._id)
            {
                // A negative number counts as true, so a true operand that became -1 passes; the
                // unboxing casts need both operands to be boxed doubles at this point.
                case TKID.AND:
                    return (int)(double)xLeft < 0 && (int)(double)xRight < 0;
                case TKID.OR:
                    return (int)(double)xLeft < 0 || (int)(double)xRight < 0;
                case TKID.LIKE:
                    return ExpressionEngine.Like(xLeft, xRight, caseInsensitive);
                case TKID.NOTLIKE:
                    return !ExpressionEngine.Like(xLeft, xRight, caseInsensitive);
                // IN needs a UserExpression on the right whose parameters form the list; each item
                // is evaluated if needed and matched with Like, and any other right side falls out
                // of the switch to the Bad expression error.
                case TKID.IN:
                    UserExpression userExpr = _right as UserExpression;  // parameter list defined by user.
                    if (userExpr != null)
                    {
                        foreach (object item in userExpr._parms)
                        {
                            object xItem = item;
                            if (item is Expression)
                                xItem = ((Expression)item).Evaluate();
                            if (ExpressionEngine.Like(xLeft, xItem, caseInsensitive))
                                return true;
                        }
                        return false;
                    }
                    break;
                // Same scan as IN with the result inverted: the first match returns false, and an
                // empty or unmatched list returns true.
                case TKID.NOTIN:
                    UserExpression exprList = _right as UserExpression;  // parameter list defined by user.
                    if (exprList != null)
                    {
                        foreach (object item in exprList._parms)
                        {
                            object xItem = item;
                            if (item is Expression)
                                xItem = ((Expression)item).Evaluate();
                            if (ExpressionEngine.Like(xLeft, xItem, caseInsensitive))
                                return false;
                        }
                        return true;
                    }
                    break;
                case TKID.GT:
                case TKID.LT:
                case TKID.GE:
                case TKID.LE:
                case TKID.EQ:
                case TKID.NE:
                    // All six comparison operators share ExpressionEngine.Compare, which receives
                    // the operator id.
                    return ExpressionEngine.Compare(_token._id, xLeft, xRight, caseInsensitive);
                case TKID.ADD:
                    // Text on either side turns + into concatenation with null read as empty, so
                    // "2" + 3 gives "23" while 2 + 3 gives 5.0.
                    if (xLeft is string || xRight is string)        // handle string concatenation
                    {
                        if (xLeft == null) xLeft = string.Empty;
                        if (xRight == null) xRight = string.Empty;
                        return ConcatString(xLeft) + ConcatString(xRight);
                    }
                    return CDbl(xLeft) + CDbl(xRight);
                case TKID.SUB:
                    return CDbl(xLeft) - CDbl(xRight);
                // CONCAT always concatenates, whatever the operand types, with the same null and
                // date handling as string ADD.
                case TKID.CONCAT:
                    if (xLeft == null) xLeft = string.Empty;
                    if (xRight == null) xRight = string.Empty;
                    return ConcatString(xLeft) + ConcatString(xRight);
                case TKID.MUL:
                    return CDbl(xLeft) * CDbl(xRight);
                // Division is floating point, so a zero divisor yields infinity or NaN instead of
                // an exception.
                case TKID.DIV:
                    return CDbl(xLeft) / CDbl(xRight);
                   
                // The remainder is taken in double and then truncated toward zero, so 7.5 % 2
                // gives 1.5 and then 1.0.
                case TKID.MOD:
                    return (double)(int)(CDbl(xLeft) % CDbl(xRight));
            }
            // Reached by operators with no case above and by IN or NOT IN without a list on the
            // right.
            throw new ArgumentException("Bad expression.");
        }

        /// <summary>
        /// Dates become short date strings in the current culture and everything else uses
        /// ToString; null is replaced with an empty string before each call above.
        /// </summary>
        private string ConcatString(object o)
        {
            if (o is DateTime)
            {
                return ((DateTime)o).ToShortDateString();
            }
            return o.ToString();
        }
    }

    /// <summary>
    /// Represents parameter expression.
    /// </summary>
    internal class ParmExpression : Expression
    {
        /// <summary>
        /// Each entry is either an Expression, evaluated every time it is read, or a raw value
        /// returned as is.
        /// </summary>
        internal IList<object> _parms;

        internal ParmExpression(Token tk, IList<object> parms)
        {
            _token = tk;
            _parms = parms;
        }

        /// <summary>
        /// Leaves _parms null, so ParmCnt reports 0 until a subclass assigns it.
        /// </summary>
        internal ParmExpression()
        {
        }

        public int ParmCnt
        {
            get { return _parms != null ? _parms.Count : 0; }
        }

        // get the nth parameter value:
        public object Parm(int i)
        {
            return Parm(i, true);
        }

        /// <summary>
        /// Only values that come from evaluating an Expression go through CastNumber, and only when
        /// castNumber is true; raw entries are returned unchanged.
        /// </summary>
        public object Parm(int i, bool castNumber)
        {
            object parm = _parms[i];    // get parm as object.
            if (parm is Expression)
            {
                Expression expr = (Expression)parm;
                parm = expr.Evaluate();
                if (castNumber)
                    parm = ExpressionEngine.CastNumber(parm);
            }
            return parm;
        }

        /// <summary>
        /// Reads the parameter as text: null and DBNull become an empty string, and other values
        /// use ToString with no number casting.
        /// </summary>
        public string ParmStr(int i)
        {
            object parm = _parms[i];    // get parm as object.
            if (parm is Expression)
            {
                Expression expr = (Expression)parm;
                parm = expr.Evaluate();
            }
            if (parm == null || parm == DBNull.Value)
                return string.Empty;   // empty string
            if (parm is string)
                return (string)parm;
            return parm.ToString();

        }

        /// <summary>
        /// Retrieve the value of the date parameter.
        /// </summary>
        public DateTime ParmDate(int i)
        {
            // A DateTime passes through; anything else is parsed from its string form with the
            // invariant culture, which throws on text that is not a date.
            object parm = Parm(i);

            if (parm is DateTime)
            {
                return (DateTime)parm;
            }
            return DateTime.Parse(parm.ToString(), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Retrieve the value of the double parameter.
        /// </summary>
        public double ParmDbl(int i)
        {
            object parm = Parm(i);
            if (parm is double)
                return (double)parm;
            if (parm is int)
                return (int)parm;
            if (parm is bool)
                return (bool)parm ? -1 : 0;

            // Parsing tries the invariant culture first and falls back to the current culture; if
            // both fail, the second parse's exception reaches the caller.
            try
            {
                return double.Parse(parm.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture);
            }
            catch { }

            return double.Parse(parm.ToString(), NumberStyles.Any);
        }

        public int ParmInt(int i)
        {
            // Doubles are truncated toward zero, so 2.9 gives 2, and true gives -1 as in CDbl.
            object parm = Parm(i);
            if (parm is double)
                return (int)(double)parm;
            if (parm is int)
                return (int)parm;
            if (parm is bool)
                return (bool)parm ? -1 : 0;
            return int.Parse(parm.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture);
        }

        public override object Evaluate()
        {
            switch (_token._id)
            {
                case TKID.TRIM:
                    string s = ParmStr(0);
                    return s.Trim();
                case TKID.LEN:
                    s = ParmStr(0);
                    return s.Length;
                case TKID.ISNULL:
                    // The first argument is returned unless it evaluates to null and a second
                    // argument exists; Parm(0) is evaluated again for the return.
                    if (Parm(0) == null && ParmCnt > 1)
                        return Parm(1);
                    return Parm(0);
                case TKID.CONVERT:
                    // The second argument names a type as text, resolved by Type.GetType; a name
                    // that does not resolve gives null, and ChangeType then throws.
                    return System.Convert.ChangeType(Parm(0), Type.GetType(ParmStr(1)), CultureInfo.InvariantCulture);
                case TKID.IIF:
                    // The condition is read as an int, so any nonzero value, including -1 for
                    // true, picks the second argument; only the chosen branch is evaluated, and it
                    // skips CastNumber so it keeps its type.
                    return ParmInt(0) != 0 ? Parm(1, false) : Parm(2, false);
                case TKID.SUBSTRING:
                    s = ParmStr(0);
                    // The start position is 1-based, so Substring("Hello", 2, 3) gives start 1 and
                    // length min(3, 4) = 3, returning "ell"; a start past the end returns null.
                    int start = ParmInt(1) - 1;
                    if (start >= s.Length)
                        return null;
                    int length = Math.Min(ParmInt(2), s.Length - start);
                    return s.Substring(start, length);
                default:
                    throw new ArgumentException("Bad expression.");
            }
        }
    }

    /// <summary>
    /// Represents user expression.
    /// </summary>
    internal class UserExpression : ParmExpression
    {
        /// <summary>
        /// The engine that resolves this node's value; Evaluate delegates entirely to it.
        /// </summary>
        private ExpressionEngine _engine;

        public UserExpression(ExpressionEngine s, Token tk, IList<object> parms)
        {
            _engine = s;
            _token = tk;
            _parms = parms;
        }

        public override object Evaluate()
        {
            return _engine.GetObjectValue(this);
        }

        /// <summary>
        /// The token's literal holds the object this node stands for; GetObjectValue reads it.
        /// </summary>
        public object UserObject
        {
            get { return _token._literal; }
        }

        // get the contents of the user object.
        internal object GetObjectValue()
        {
            object o = UserObject;
            // A "(" literal with a single Expression parameter marks a parenthesized group, and
            // the inner expression gives the value.
            if (("(").Equals(o) && ParmCnt == 1 && _parms[0] is Expression)
                return ((Expression)_parms[0]).Evaluate();
            // Strings and value types are already plain values and are returned unchanged.
            if (o is string || o.GetType().IsValueType)
                return o;
            if (ParmCnt == 0)
            {
                // look for column/property in object.
                const BindingFlags args = BindingFlags.IgnoreCase | 
                                          BindingFlags.Public |
                                          BindingFlags.Instance |
                                          BindingFlags.Static;
                // With no parameters, a public property named Value, matched ignoring case and
                // either instance or static, supplies the value; objects without one are returned
                // as they are.
                var pinfo = o.GetType().GetProperty("Value", args);
                if (pinfo != null)
                    return pinfo.GetValue(o, null);
            }
            return o;
        }
    }

    /// <summary>
    /// Wraps a value so that expressions can work over user data sources.
    /// </summary>
    internal class ExpressionValueWrapper
    {
        /// <summary>
        /// Exposed only through the read-only Value property, the name that
        /// UserExpression.GetObjectValue looks up.
        /// </summary>
        object _value;

        internal ExpressionValueWrapper(object value)
        {
            _value = value;
        }

        public object Value
        {
            get { return _value; }
        }
    }
    #endregion Expression

    // represents a token in an Expression.
    #region Token

    internal enum TKID
    {
        NOT, AND, OR, GT, LT, GE, LE, EQ, NE, ADD, SUB, CONCAT, MUL, DIV, MOD,
        MEMBER, OPEN, CLOSE, END, COMMA, NUMBER, STRING, DATE, BOOL, NULL,
        IN, LIKE, NOTLIKE, NOTIN,
        CONVERT, LEN, ISNULL, IIF, TRIM, SUBSTRING, USER
    }

    /// <summary>
    /// LIT marks the literals the base Evaluate accepts, BUILTIN marks function keywords that carry
    /// argument counts, and the other categories group operators as the tables below assign them.
    /// </summary>
    internal enum TKTYPE
    {
        LOGICAL, COMPARE, ADDSUB, MULDIV, GROUP, LIT, BUILTIN, USER
    }

    /// <summary>
    /// Represents a token in a lexical expression.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    internal struct Token
    {
        /// <summary>
        /// Both tables are created on first request and cached in these static fields, so later
        /// calls return the same dictionaries.
        /// </summary>
        private static Dictionary<string, Token> _symbolTbl;
        private static Dictionary<string, Token> _keywordTbl;

        internal TKID _id;
        internal TKTYPE _type;
        internal object _literal;

        //Function-related
        internal int _parmMin;
        /// <summary>
        /// Together with _parmMin, the inclusive range of arguments a function keyword takes;
        /// non-function tokens keep 0 and 0.
        /// </summary>
        internal int _parmMax;

        private Token(object lit, TKID id, TKTYPE type, int parmMin, int parmMax)
        {
            this._id = id;
            this._type = type;
            this._literal = lit;
            this._parmMin = parmMin;
            this._parmMax = parmMax;
        }

        /// <summary>
        /// The token type is fixed to LIT, which the base Evaluate requires.
        /// </summary>
        private Token(object lit, TKID id)
            : this(lit, id, TKTYPE.LIT, 0, 0)
        { }

        private Token(object lit, TKID id, TKTYPE type)
            : this(lit, id, type, 0, 0)
        { }

        /// <summary>
        /// Functions with a fixed argument count set the minimum and maximum to the same number.
        /// </summary>
        private Token(object lit, TKID id, TKTYPE type, int parmCnt)
            : this(lit, id, type, parmCnt, parmCnt)
        { }

        public static Dictionary<string, Token> GetSymbolTable()
        {
            if (_symbolTbl == null)
            {
                // Symbols are matched ignoring case; two-character operators such as <> and >= are
                // entries separate from their one-character prefixes.
                _symbolTbl = new Dictionary<string, Token>(StringComparer.InvariantCultureIgnoreCase);
                AddSymbol("+", TKID.ADD, TKTYPE.ADDSUB);
                AddSymbol("-", TKID.SUB, TKTYPE.ADDSUB);
                AddSymbol("(", TKID.OPEN, TKTYPE.GROUP);
                AddSymbol(")", TKID.CLOSE, TKTYPE.GROUP);
                AddSymbol(",", TKID.COMMA, TKTYPE.GROUP);
                AddSymbol("*", TKID.MUL, TKTYPE.MULDIV);
                AddSymbol("/", TKID.DIV, TKTYPE.MULDIV);
                AddSymbol("%", TKID.MOD, TKTYPE.MULDIV);
                AddSymbol("=", TKID.EQ, TKTYPE.COMPARE);
                AddSymbol(">", TKID.GT, TKTYPE.COMPARE);
                AddSymbol("<", TKID.LT, TKTYPE.COMPARE);
                AddSymbol("<>", TKID.NE, TKTYPE.COMPARE);
                AddSymbol(">=", TKID.GE, TKTYPE.COMPARE);
                AddSymbol("<=", TKID.LE, TKTYPE.COMPARE);
            }
            return _symbolTbl;
        }

        private static void AddSymbol(string lit, TKID id, TKTYPE type)
        {
            _symbolTbl.Add(lit, new Token(lit, id, type));
        }

        public static Dictionary<string, Token> GetKeywordTable()
        {
            if (_keywordTbl == null)
            {
                // Keywords are matched ordinally ignoring case, so AND, and and And find the same
                // token.
                _keywordTbl =new Dictionary<string, Token>(StringComparer.OrdinalIgnoreCase);
                AddKeyword("And", TKID.AND, TKTYPE.LOGICAL);
                AddKeyword("Or", TKID.OR, TKTYPE.LOGICAL);
                AddKeyword("Not", TKID.NOT, TKTYPE.LOGICAL);
                AddKeyword("In", TKID.IN, TKTYPE.COMPARE);
                AddKeyword("Like", TKID.LIKE, TKTYPE.COMPARE);
                // bool.TrueString and bool.FalseString key the boolean literals, whose token
                // values are the actual bools.
                AddKeyword(bool.TrueString, new Token(true, TKID.BOOL));
                AddKeyword(bool.FalseString, new Token(false, TKID.BOOL));
                // The Null keyword is a literal whose value is null.
                AddKeyword("Null", new Token(null, TKID.NULL));
                // function keywords
                AddKeyword("Convert", TKID.CONVERT, TKTYPE.BUILTIN, 2);
                AddKeyword("Len", TKID.LEN, TKTYPE.BUILTIN, 1);
                // IsNull accepts one or two arguments; Evaluate reads Parm(1) only when it is
                // given and the first value is null.
                AddKeyword("IsNull", TKID.ISNULL, TKTYPE.BUILTIN, 1, 2);
                AddKeyword("Iif", TKID.IIF, TKTYPE.BUILTIN, 3);
                AddKeyword("Trim", TKID.TRIM, TKTYPE.BUILTIN, 1);
                AddKeyword("Substring", TKID.SUBSTRING, TKTYPE.BUILTIN, 3);
            }
            return _keywordTbl;
        }

        private static void AddKeyword(string key, Token token)
        {
            _keywordTbl.Add(key, token);
        }

        private static void AddKeyword(string lit, TKID id, TKTYPE type)
        {
            _keywordTbl.Add(lit, new Token(lit, id, type));
        }

        private static void AddKeyword(string lit, TKID id, TKTYPE type, int parmCnt)
        {
            _keywordTbl.Add(lit, new Token(lit, id, type, parmCnt));
        }

        private static void AddKeyword(string lit, TKID id, TKTYPE type,
                                       int parmMin, int parmMax)
        {
            _keywordTbl.Add(lit, new Token(lit, id, type, parmMin, parmMax));
        }
    }
    #endregion Token
}
