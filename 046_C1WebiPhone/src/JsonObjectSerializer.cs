/*
 * Writes objects as JSON through JsonWriter and reads JSON text back into Hashtables, ArrayLists,
 * ints or doubles, strings, DateTimes, booleans and null. The deserializer parses by recursive
 * descent: ReadValue peeks one character and hands off to ReadObject, ReadArray, ReadString,
 * ReadNumber or ReadWord, and the container readers call ReadValue again for each nested value.
 * Every character is consumed through Next, so _position counts what has been read, and Fail
 * reports that count with the unread rest of the input.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Web.UI;

namespace C1.Web.iPhone
{
	/// <summary>
	/// Writes an object as JSON: its [Json] properties, collections and values (see JsonWriter).
	/// </summary>
	public class JsonObjectSerializer
	{
		private readonly JsonWriter _writer;

		public JsonObjectSerializer(TextWriter writer, IUrlResolutionService urlResolutionService)
		{
			_writer = new JsonWriter(writer, urlResolutionService);
		}

		public void Serialize(object obj)
		{
			_writer.WriteValue(obj);
		}
	}

	/// <summary>
	/// Reads JSON: objects become Hashtables, arrays ArrayLists, numbers ints (or doubles),
	/// strings in JsonWriter's date form DateTimes, and true, false, null and other strings
	/// what they are.
	/// </summary>
	public class JsonObjectDeserializer
	{
		private readonly TextReader _reader;
		private int _position;

		public JsonObjectDeserializer(TextReader reader)
		{
			_reader = reader;
		}

		public object Deserialize()
		{
			object value = ReadValue();
			SkipWhite();
			// Only whitespace may follow the value, so "1 2" fails here.
			if (_reader.Peek() != -1)
			{
				throw Fail("Unexpected text after the JSON value.");
			}
			return value;
		}

		private object ReadValue()
		{
			SkipWhite();
			int c = _reader.Peek();
			switch (c)
			{
				case '{':
					return ReadObject();
				case '[':
					return ReadArray();
				case '"':
				// Single-quoted strings are accepted as well as double-quoted ones.
				case '\'':
					string text = ReadString();
					DateTime date;
					// The date needs a colon before the milliseconds: "2010-05-01T12:30:45:123Z"
					// becomes a DateTime, while "2010-05-01T12:30:45.123Z" stays a string.
					return DateTime.TryParseExact(text, "yyyy-MM-dd'T'HH:mm:ss:fff'Z'", CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? (object)date : text;
				case -1:
					throw Fail("Unexpected end of the JSON text.");
			}
			if (c == '-' || char.IsDigit((char)c))
			{
				return ReadNumber();
			}
			// ReadWord stops at the first character outside its set, so an unexpected '}' gives an
			// empty word and the message shows ''.
			string word = ReadWord();
			switch (word)
			{
				case "true": return true;
				case "false": return false;
				case "null": return null;
			}
			throw Fail("Unexpected '" + word + "' in the JSON text.");
		}

		private Hashtable ReadObject()
		{
			Hashtable result = new Hashtable();
			// Consumes the '{' that ReadValue peeked.
			Next();
			SkipWhite();
			if (_reader.Peek() == '}')
			{
				Next();
				return result;
			}
			while (true)
			{
				SkipWhite();
				// Keys may be quoted or bare words and never become DateTimes; a repeated key
				// keeps its last value.
				string name = _reader.Peek() == '"' || _reader.Peek() == '\'' ? ReadString() : ReadWord();
				Expect(':');
				result[name] = ReadValue();
				if (Expect(',', '}') == '}')
				{
					return result;
				}
			}
		}

		private ArrayList ReadArray()
		{
			ArrayList result = new ArrayList();
			Next();
			SkipWhite();
			if (_reader.Peek() == ']')
			{
				Next();
				return result;
			}
			while (true)
			{
				result.Add(ReadValue());
				if (Expect(',', ']') == ']')
				{
					return result;
				}
			}
		}

		private string ReadString()
		{
			// The opening quote is remembered so only the same kind of quote ends the string.
			int quote = Next();
			StringBuilder sb = new StringBuilder();
			while (true)
			{
				int c = Next();
				if (c == -1)
				{
					throw Fail("Unterminated string in the JSON text.");
				}
				if (c == quote)
				{
					return sb.ToString();
				}
				if (c != '\\')
				{
					sb.Append((char)c);
					continue;
				}
				c = Next();
				switch (c)
				{
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'u':
						char[] hex = new char[4];
						for (int i = 0; i < 4; i++)
						{
							int h = Next();
							if (h == -1)
							{
								throw Fail("Bad \\u escape in the JSON text.");
							}
							hex[i] = (char)h;
						}
						sb.Append((char)int.Parse(new string(hex), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
						break;
					case -1:
						throw Fail("Unterminated string in the JSON text.");
					// Any other escaped character, such as a quote, backslash or slash, is
					// appended as it is.
					default: sb.Append((char)c); break;
				}
			}
		}

		private object ReadNumber()
		{
			string text = ReadWord();
			int i;
			// An int is tried first: "42" gives int 42, "3000000000" overflows int and gives
			// double 3E9, and "1.5e2" gives 150.0.
			if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
			{
				return i;
			}
			double d;
			if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
			{
				return d;
			}
			throw Fail("Bad number '" + text + "' in the JSON text.");
		}

		private string ReadWord()
		{
			StringBuilder sb = new StringBuilder();
			int c;
			while ((c = _reader.Peek()) != -1 && (char.IsLetterOrDigit((char)c) || c == '-' || c == '+' || c == '.' || c == '_' || c == '$'))
			{
				sb.Append((char)Next());
			}
			return sb.ToString();
		}

		private int Expect(params char[] chars)
		{
			SkipWhite();
			// At the end of input Next returns -1, which matches none of the expected characters
			// and so fails.
			int c = Next();
			if (Array.IndexOf(chars, (char)c) < 0)
			{
				throw Fail("Expected '" + new string(chars) + "' in the JSON text.");
			}
			return c;
		}

		private int Next()
		{
			_position++;
			return _reader.Read();
		}

		private JsonParsingException Fail(string message)
		{
			// The exception takes the rest of the reader, leaving it at its end.
			return new JsonParsingException(message, _reader.ReadToEnd(), _position);
		}

		private void SkipWhite()
		{
			while (_reader.Peek() != -1 && char.IsWhiteSpace((char)_reader.Peek()))
			{
				Next();
			}
		}
	}
}
