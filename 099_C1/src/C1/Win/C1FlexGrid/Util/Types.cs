using System;
using System.Drawing;
using System.Collections;
using System.Globalization;
using System.Reflection;

namespace C1.Win.C1FlexGrid.Util
{
	/// <summary>
	/// Static class providing utility routines for working with types.
	/// </summary>
	internal class Types
	{
		/// <summary>
		/// Hand-written scanner that checks the text's shape against the current culture's currency
		/// symbols. Examples that pass: "1,234.5", "(12)", "-3e+4", "50%", "$ 12".
		/// </summary>
		static public bool IsNumeric(string s)
		{
			// simple cases
			if (s == null || s.Length == 0) return false;

			// get number style and symbols
			NumberFormatInfo nfi = NumberFormatInfo.CurrentInfo;

			// get number format information
			string currencySymbol      = nfi.CurrencySymbol;
			// Only the first character of each separator is compared, so a separator longer than
			// one character is matched only by its first character.
			char   decimalSeparator    = nfi.CurrencyDecimalSeparator[0];
			char   thousandsSeparator  = nfi.CurrencyGroupSeparator[0];

			// no digit or decimal separator yet
			bool first = true;

			// need at least one digit
			bool hasDigits = false;

			// no sign yet
			bool sign = false;

			// no percent yet
			bool percent = false;

			// no brackets (negative indicator) yet
			bool brackets = false;

			// no closing bracket yet
			bool closing = false;

			// no exponential yet
			bool exp = false;

			// no currency yet
			bool currency = false;

			// no decimal separator yet
			bool fp = false;

			// exponential with digits?
			bool expDigits = false;
			
			// The flags record what has been seen so far: first stays true until a digit or
			// decimal separator appears, and percent also marks that the number has ended (after
			// ')' or a trailing currency symbol).
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				
				if (char.IsDigit(c))
				{
					// digits must come before percent/closing brackets
					if (percent || closing) return false;
					
					first    = false;
					hasDigits= expDigits = true;
				}
				else if (c == thousandsSeparator)
				{
					// a thousands separator can't come first or after percent/closing brackets
					if (first || percent) return false;
				}
				else if (c == decimalSeparator)
				{
					// decimal separator can't come after percent/closing brackets/another separator/exp
					if (percent || fp || exp) return false;
					
					fp     = true;
					first  = false;
				}
				else if (c == '+' || c == '-')
				{
					// sign must come first (except for brackets)
					if (percent || !first || sign) return false;
					
					sign = true;
				}
				else if (c == '(')
				{
					// brackets must come first (except for sign)
					if (percent || !first || sign) return false;
					
					sign = brackets = true;
				}
				else if (c == ')')
				{
					// must have already seen opening brackets
					if (!brackets || closing) return false;
					
					// A closing bracket ends the number, so no more digits or signs may follow.
					closing = percent = true;
				}
				else if (c == ' ' || c == '\t')
				{
					// after the number starts, whitespace must be followed by the currency symbol
					if (!first && (i >= s.Length - 1 || s[i+1] != currencySymbol[0])) return false;
				}
				else if (c == 'E' || c == 'e')
				{
					// exponent can't come before digits or after percent/closing brackets
					if (first || percent) return false;
					
					// or after exponent
					if (exp) return false;

					// exponent needs digits after it
					exp = true;
					// The exponent restarts the digit requirement, so "1e" fails at the end while
					// "1e5" passes.
					expDigits = false;
					
					// exponent may be preceded by + or - sign
					if (i < s.Length - 1)
					{
						// A sign straight after the exponent marker is skipped here, so the sign
						// rules above do not see it.
						if (s[i+1] == '+' || s[i+1] == '-') 
						{
							// go past sign
							i++;
						}
					}
				}
				else if (c == '%' && i == s.Length - 1)
				{
					// if we're at the end of the string and see the
					// percent sign, just accept it. Example 0%.
					percent = true;
				}
				else if (string.Compare(s, i, currencySymbol, 0, currencySymbol.Length) == 0)
				{
					// currency must appear after other characters (except for
					// whitespace after currency), signs
					if (currency) return false;
					
					currency = true;
					// A currency symbol after the digits ends the number in the same way a closing
					// bracket does.
					if (!first) percent = true; // currency = percent
					
					// The loop's i++ moves past the last symbol character.
					i += (currencySymbol.Length - 1);
				}
				else 
					return false;
			}
			
			// number or digits expected
			if (!hasDigits) return false;

			// need either closing brackets or not
			if (closing != brackets) return false;

			// exponent needs digits
			if (exp && !expDigits) return false;

			// string is numeric
			return true;
		}

		/// <summary>
		/// Throws InvalidCastException for text that IsNumeric rejects. A value with a percent sign
		/// is scaled: "50%" gives 0.5.
		/// </summary>
		static public double ParseDouble(string s)
		{
			if (!IsNumeric(s))
			{
				throw new InvalidCastException("Not a number");
			}
			// indicate % is treated as percent!
			int percent = s.IndexOf('%');
			if (percent < 0)
			{
				// NumberStyles.Any with the current culture accepts the currency, bracket and
				// exponent forms that IsNumeric allows.
				return double.Parse(s, NumberStyles.Any);
			}
			else
			{
				// remove final '%'
				s = s.Substring(0, percent);
				// compute value
				return double.Parse(s, NumberStyles.Any) / 100.0;
			}
		}

		/// <summary>
		/// Returns -1, 0 or 1, with null and DBNull sorting first. Returns -2 when the two values
		/// cannot be ordered, for example when CompareTo throws on mismatched types.
		/// </summary>
		static public int Compare(Object o1, Object o2)
		{
			// treat DBNull as null
			if (o1 == DBNull.Value)
			{
				o1 = null;
			}
			if (o2 == DBNull.Value)
			{
				o2 = null;
			}
			if (o1 == null && o2 != null)
			{
				return -1;
			}
			if (o1 != null && o2 == null)
			{
				return 1;
			}
			// both null: equal
			if (o1 == null && o2 == null)
			{
				return 0;
			}
			if (o1.Equals(o2)) 
				return 0;

			// at this point, both objects are not null, but they are not equal
			if (o1 == null) o1 = string.Empty;
			if (o2 == null) o2 = string.Empty;

			// use the IComparable interface, if it is implemented
			try
			{
				if (o1 is IComparable)
				{
					int cmp = ((IComparable)o1).CompareTo(o2);
					// CompareTo may return any magnitude; it is clamped to -1, 0 or 1 for callers.
					return cmp < 0 ? -1 : cmp > 0 ? 1 : 0;
				}
			}
			catch
			{
			}

			// return not comparable code
			return -2;
		}

		/// <summary>
		/// Returns null when the conversion fails, so callers cannot tell a failed conversion from
		/// null input.
		/// </summary>
		static public object Coerce(object data, System.Type type)
		{
			// simple cases
			if (data == null || type == null || data.GetType() == type) return data;

			// coerce
			try
			{
				// A null format provider makes ChangeType use the current culture.
				return Convert.ChangeType(data, type, null);
			}
			catch{}

			// unable to coerce or convert
			return null;
		}

		/// <summary>
		/// Returns NaN for non-numeric strings and unsupported types. NaN never equals anything, so
		/// callers need double.IsNaN to detect it.
		/// </summary>
		static public double CoerceDouble(Object data)
		{
			// double values in strings
			if (data is string) 
			{
				string s = data.ToString();
				if (!IsNumeric(s)) 
					return double.NaN;

				// parse the double value
				return ParseDouble(s);
			}

			// simple conversion otherwise
			try
			{
				// Each boxed value must first be unboxed to its exact type before widening, which
				// is why every type code needs its own cast.
				switch (Type.GetTypeCode(data.GetType()))
				{
					case TypeCode.Byte    : return (byte)   data;
					case TypeCode.Decimal : return (double) (decimal) data;
					case TypeCode.Double  : return (double) data;
					case TypeCode.Int16   : return (short)  data;
					case TypeCode.Int32   : return (int)    data;
					case TypeCode.Int64   : return (long)   data;
					case TypeCode.SByte   : return (sbyte)  data;
					case TypeCode.Single  : return (float)  data;
					case TypeCode.UInt16  : return (ushort) data;
					case TypeCode.UInt32  : return (uint)   data;
					case TypeCode.UInt64  : return (ulong)  data;
				}
			}
			catch {}

			// unable to coerce value
			return double.NaN;
		}

		//--------------------------------------------------------------
		//--------------------------------------------------------------

		static public object FromString(string data, System.Type type)
		{
			// Any parse failure below ends in null instead of an exception.
			try
			{
				// special types
				if (type == typeof(System.Type))
				{
					return System.Type.GetType(data);
				}

				// special types
				if (type == typeof(System.Drawing.Font))
				{
					// Reverses the "Font(name,size,style)" form from ToString by stripping "Font("
					// and ")". A font name containing a comma splits into extra parts and is read
					// wrongly; a style listing several flags stays together in the last part.
					data = data.Substring(5, data.Length - 6);
					string[] parts = data.Split(new char[] { ',' }, 3);
					System.Drawing.FontStyle s = (System.Drawing.FontStyle)System.Enum.Parse(typeof(System.Drawing.FontStyle), parts[2], true);
					// The size is read with the invariant culture, matching ToString.
					return new System.Drawing.Font(parts[0], float.Parse(parts[1], CultureInfo.InvariantCulture), s);
				}
				if (type == typeof(System.Drawing.Color))
				{
					return ColorConverter.FromString(data);
				}

				if (type == typeof(Margins))
				{
					// Strips "Margins(" and ")". The parts are in Left, Right, Top, Bottom order,
					// matching ToString; this assumes the Margins constructor takes them in that
					// same order.
					data = data.Substring(8, data.Length - 9);
					string[] parts = data.Split(new char[] {','});
					return new Margins( int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]), int.Parse(parts[3]));
				}

				// enums
				if (type.IsEnum)
				{
					return Enum.Parse(type, data, true);
				}

				// general conversion
				return Convert.ChangeType(data, type, null);
			}
			catch{}

			// none
			return null;
		}

		/// <summary>
		/// Font and Margins are written with the invariant culture so that they can be read back.
		/// Text for other types uses the current culture.
		/// </summary>
		static public string ToString(Object data)
		{
			// formatting with the invariant culture
			CultureInfo ic = CultureInfo.InvariantCulture;

			// formatting based on type
			if (data is System.Drawing.Font)
			{
				System.Drawing.Font f = (System.Drawing.Font)data;
				return string.Format(ic, "Font({0},{1},{2})", f.Name, f.Size, f.Style);
			}
			if (data is System.Drawing.Color)
			{
				System.Drawing.Color c = (System.Drawing.Color)data;
				return ColorConverter.ToString(c);
			}
			if (data is Margins)
			{
				Margins m = (Margins)data;
				// The field order here, Left, Right, Top, Bottom, must match the order FromString
				// reads.
				return string.Format(ic, "Margins({0},{1},{2},{3})", m.Left, m.Right, m.Top, m.Bottom);
			}

			// types by name, as FromString reads them
			if (data is System.Type)
			{
				return ((System.Type)data).FullName;
			}

			// code enums with their names
			if (data is Enum)
			{
				return data.ToString();
			}

			// all other types: just use ToString
			IConvertible convertible = data as IConvertible;
			if (convertible != null)
			{
				try { return convertible.ToString(null); }
				catch { }
			}

			// can't figure out string, return empty
			return string.Empty;
		}

		//--------------------------------------------------------------
		class ColorConverter
		{
			// static lookup table
			static private Hashtable _colorTable;

			static public string ToString(Color color)
			{
				// named color?
				string name = GetColorName(color);
				// A color that matches a named or system color is written by name, so any alpha
				// value is lost.
				if (name != null) return name;

				// unnamed color: code RGB values
				return string.Format("Color({0},{1},{2})", color.R, color.G, color.B);
			}

			static public Color FromString(string colorName)
			{
				// code color value?
				if (colorName.StartsWith("Color("))
				{
					// decode RGB values
					colorName = colorName.Substring(6, colorName.Length - 7);
					string[] parts = colorName.Split(new char[] {','});
					int r = int.Parse(parts[0]);
					int g = int.Parse(parts[1]);
					int b = int.Parse(parts[2]);
					return Color.FromArgb(r, g, b);
				}

				// named color
				return GetColor(colorName);
			}

			static public Color GetColor(string colorName)
			{
				// get color look up table
				Hashtable colorTable = GetColorTable();

				// return color based on name
				if (colorTable.ContainsKey(colorName))
					return (Color)colorTable[colorName];

				// unrecognized color
				return Color.White;
			}

			static public string GetColorName(Color color)
			{
				Hashtable colorTable = GetColorTable();
				
				// search color table for matching color
				if (colorTable.ContainsValue(color))
				{
					// When several names share the same color, whichever the hashtable enumerates
					// first is returned, so the chosen name is not fixed.
					foreach (string name in colorTable.Keys)
							if ((Color)colorTable[name] == color)
							return name;
				}
				return null;
			}

			//--------------------------------------------------------------
			// Support methods:

			// build a color look-up table once(!)
			static Hashtable GetColorTable()
			{
				// Built lazily and without locking, so two threads starting together could each
				// build the table.
				if (_colorTable == null)
				{
					// create table
					_colorTable = new Hashtable();

					// look up color properties using reflection
					object[] obj = new object[0];
					Type t = typeof(Color);
					PropertyInfo[] pi = t.GetProperties(BindingFlags.Static | BindingFlags.Public);
					foreach (PropertyInfo p in pi)
					{
						// Static Color properties come first; SystemColors entries with the same
						// name then replace them.
						_colorTable[p.Name] = p.GetValue(null, obj);
					}
					Type t2 = typeof(SystemColors);
					pi = t2.GetProperties(BindingFlags.Static | BindingFlags.Public);
					foreach (PropertyInfo p2 in pi)
					{
						_colorTable[p2.Name] = p2.GetValue(null, obj);
					}
				}
				return _colorTable;
			}
		}
	}
}
