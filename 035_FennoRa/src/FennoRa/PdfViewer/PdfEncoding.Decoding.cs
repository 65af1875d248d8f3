/*
 * Builds character-code-to-Unicode tables from a PDF ToUnicode CMap stream and uses them to turn
 * PDF string bytes into text. InitUnicodeMap reads the CMap one line at a time. Flags record which
 * section it is inside, and each entry goes to AddToUnicodeMap or a ToUnicode method; the finished
 * table is appended to _toUnicodes. ToString first picks a base decoding from a byte-order mark, a
 * leading zero byte, _encoding or _differences. It then remaps glyph names from _differences, and
 * finally maps each char through the _toUnicodes tables. SetEncoding sets the _encoding and
 * isIdentity fields that ToString and AddToUnicodeMap later read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace FennoRa.PdfViewer
{
	internal partial class PdfEncoding
	{
		/// <summary>
		/// Parses one CMap stream and appends one ToUnicode table. A line may hold several
		/// keywords, so each begin or end marker is cut out of the current line, and the text left
		/// over is handled as data.
		/// </summary>
		private void InitUnicodeMap(Stream stream)
		{
			// isrange is set in codespacerange and bfrange sections, charmap in codespacerange and
			// bfchar sections, and iscoderange only in codespacerange sections. Codespace entries
			// therefore reach the bfrange block, which handles them and continues.
			bool isrange = false;
			bool charmap = false;
			bool iscoderange = false;
			bool iscid = false;

			string pWholerunString = String.Empty;
			// Holds an end keyword pushed back when data came before it on the same line. The next
			// pass handles it before another line is read, so the loop runs while either source
			// still has text.
			string nextString = String.Empty;
			ToUnicode toUnicode = new ToUnicode();
			using (StreamReader sr = new StreamReader(stream, Encoding.Default))
			{
				while (!String.IsNullOrEmpty(nextString) || sr.Peek() >= 0)
				{
					string wholerunString;
					if (!String.IsNullOrEmpty(nextString))
					{
						wholerunString = nextString;		
					}
					else
					{
						wholerunString = sr.ReadLine().Trim();
					}

					string currowString = wholerunString;
					nextString = string.Empty;
					// A bare closing bracket, left over from a multi-line bfrange array, carries
					// no entry.
					if (currowString.Equals("]"))
						continue;

					int ix = currowString.IndexOf("begincmap");
					if (ix >= 0)
					{
						// 9 is the length of "begincmap". The same skip-by-keyword-length pattern
						// is used for the other begin markers.
						currowString = currowString.Substring(ix + 9).Trim();
						if (currowString.Length == 0) continue;
					}
					ix = currowString.IndexOf("endcmap");
					if (ix >= 0)
					{
						currowString = currowString.Substring(0, ix).Trim();
						if (currowString.Length > 0)
						{
							// The data before "endcmap" is parsed now, and the keyword itself is
							// replayed on the next pass.
							nextString = "endcmap";

						}
						else
							continue;
					}

					ix = currowString.IndexOf("/CMapName");
					if (ix >= 0)
					{
						// Cuts the line at "def", then takes the text after "/CMapName" as the
						// table name.
						int idef = currowString.IndexOf("def");
						currowString = currowString.Remove(idef);
						currowString = currowString.Substring(ix + 9).Trim();
						toUnicode.name = currowString;
					}
					ix = currowString.IndexOf("begincodespacerange");
					if (ix >= 0)
					{
						int entryCount = Convert.ToInt32(currowString.Substring(0, ix));
						currowString = currowString.Substring(ix + 19).Trim();
						isrange = charmap = true;
						iscoderange = true;
						if (currowString.Length == 0) continue;
					}

					ix = currowString.IndexOf("endcodespacerange");
					if (ix >= 0)
					{
						currowString = currowString.Substring(0, ix).Trim();
						if (currowString.Length > 0)
						{
							nextString = "endcodespacerange";
						}
						else
						{
							// Closing a codespace section clears all three flags, because opening
							// it set all three.
							isrange = charmap = iscoderange = false;
							continue;
						}
					}

					ix = currowString.IndexOf("beginbfrange");
					if (ix >= 0)
					{
						int entryCount = Convert.ToInt32(currowString.Substring(0, ix));
						currowString = currowString.Substring(ix + 12).Trim();
						isrange = true;
						if (currowString.Length == 0) continue;
					}

					ix = currowString.IndexOf("endbfrange");
					if (ix >= 0)
					{
						currowString = currowString.Substring(0, ix).Trim();
						if (currowString.Length > 0)
						{
							nextString = "endbfrange";
						}
						else
						{
							isrange = false;
							continue;
						}
					}

					ix = currowString.IndexOf("beginbfchar");
					if (ix >= 0)
					{
						int entryCount = Convert.ToInt32(currowString.Substring(0, ix));
						currowString = currowString.Substring(ix + 11).Trim();
						charmap = true;
						if (currowString.Length == 0) continue;
					}

					ix = currowString.IndexOf("endbfchar");
					if (ix >= 0)
					{
						currowString = currowString.Substring(0, ix).Trim();
						if (currowString.Length > 0)
						{
							nextString = "endbfchar";
						}
						else
						{
							charmap = false;
							continue;
						}
					}

					ix = currowString.IndexOf("begincidrange");
					if (ix >= 0)
					{
						int entryCount = Convert.ToInt32(currowString.Substring(0, ix));
						currowString = currowString.Substring(ix + 13).Trim();
						iscid = true;
						if (currowString.Length == 0) continue;
					}

					ix = currowString.IndexOf("endcidrange");
					if (ix >= 0)
					{
						currowString = currowString.Substring(0, ix).Trim();
						if (currowString.Length > 0)
						{
							nextString = "endcidrange";
						}
						else
						{
							iscid = false;
							continue;
						}
					}

					#region bfrange
					if (isrange)
					{ 
						string[] newrangestrings = currowString.Split(new[] { "[", "]" }, StringSplitOptions.RemoveEmptyEntries);
						// Array form, for example "<0010> <0012> [<0041> <0042> <0043>]".
						// Splitting on the brackets leaves the code pair in the first piece and
						// the values in the second.
						if (currowString.Contains('['))
						{
							string[] charPoints=newrangestrings[0].Split(new string[] {"><","> <"},StringSplitOptions.RemoveEmptyEntries);
							if (charPoints.Length == 2)
							{
							int cid = int.Parse(charPoints[0].Trim(new char[]{' ','<','>'}), System.Globalization.NumberStyles.HexNumber);

							int maxcid = int.Parse(charPoints[1].Trim(new char[] { ' ', '<', '>' }), System.Globalization.NumberStyles.HexNumber);
							if (newrangestrings.Length == 2)
							{
								string[] values = newrangestrings[1].Split(new string[] { "><", "> <" }, StringSplitOptions.RemoveEmptyEntries);
								
								// Stops at whichever runs out first, values or codes. The long
								// cast keeps maxcid - cid from overflowing. In the example,
								// 0x10→0041, 0x11→0042 and 0x12→0043.
								for (int k = 0; k < values.Length && k <= (long)maxcid - cid; k++)
								{
									int j = cid + k;
									AddToUnicodeMap(j, j, values[k].Trim(new char[] { ' ', '<', '>' }), toUnicode);
								}
							}
							else if(!currowString.Contains(']'))
							{
								// The array continues on later lines, and one line is read per
								// code. A line still carrying '[' at its ends, or one that trims
								// to nothing, ends the loop after that line is handled.
								for (int j = cid; j <= maxcid; j++)
								{
									wholerunString = sr.ReadLine();
									currowString = wholerunString.Trim(new char[] { ' ', '<', '>' });
									string value = currowString.Trim(new char[] { '[' });
									if (value.Length > 0)
									AddToUnicodeMap(j, j, value, toUnicode);
									if (value.Length != currowString.Length || currowString.Length==0) break;
								}
							}
							}
						}
						else
						{
							// Plain form "<lo> <hi>" or "<lo> <hi> <dst>". Spaces and tabs also
							// split, so the token count tells the entry type.
							string[] ss = currowString.Split(new string[] { "><", "> <", "\t"," " }, StringSplitOptions.RemoveEmptyEntries);
							if (ss.Length >= 2)
							{
								ushort first = 0;
								ushort second = 0;
								// When the angle brackets stand alone as the first and last
								// tokens, the two codes are the middle tokens.
								if (ss.Length == 4 && ss[0]=="<" && ss[3]==">")
								{
									first = ushort.Parse(ss[1].Trim(new char[] { ' ', '<', '>' }), System.Globalization.NumberStyles.HexNumber);
									second = ushort.Parse(ss[2].Trim(new char[] { ' ', '<', '>' }), System.Globalization.NumberStyles.HexNumber);
								}
								else
								{
									first = ushort.Parse(ss[0].Trim(new char[] { ' ', '<', '>' }), System.Globalization.NumberStyles.HexNumber);

									second = ushort.Parse(ss[1].Trim(new char[] { ' ', '<', '>' }), System.Globalization.NumberStyles.HexNumber);
								}
								if (iscoderange && (ss.Length == 2 || ss.Length==4))
								{
									for (int i = first; i <= second; i++)
									{
										// AddToUnicodeMap raises the value after each stored code.
										// A codespace <00> <02> therefore stores 0x00→0x20,
										// 0x01→0x21 and 0x02→0x22, unless these codes are already
										// mapped. Only a lone-space entry can later be
										// overwritten.
										AddToUnicodeMap(i, i, "0020",toUnicode);

									}
									// Records the range for IsInCodeRange. The continue then skips
									// the bfchar block, which is also enabled in codespace
									// sections.
									toUnicode.AddCodeRange(first, second);
									continue;
								}
								else if (ss.Length == 3)
								{
									// Range to one start value, padded to four hex digits. For
									// example, <0003> <0005> <0041> gives 3→A, 4→B and 5→C.
									AddToUnicodeMap(first, second, ss[2].Trim(new char[] { ' ', '<', '>', '[', ']' }).PadLeft(4, '0'), toUnicode);

								}
							}
						}


					}
					#endregion

					#region  bfchar
					if (charmap)
					{
						// Single mapping "<01> <0041>". A longer destination such as <00660066>
						// becomes two UTF-16 units.
						string[] newcharSinglestrings = currowString.Split(new[] { "><", "> <" }, StringSplitOptions.RemoveEmptyEntries);
						if (newcharSinglestrings.Length == 2)
						{
							int value = int.Parse(newcharSinglestrings[0].Trim(new char[] { ' ', '<', '>' }), System.Globalization.NumberStyles.HexNumber);
							AddToUnicodeMap(value, value, newcharSinglestrings[1].Trim(new char[] { ' ', '<', '>' }), toUnicode);
						}
					}
					#endregion

					#region cidrange
					if (iscid)
					{
						// The third token is decimal. AddIncreaseUnicodeMap keys the table by that
						// value, counting up, and stores each source code as the value. For
						// example, "<20> <22> 1" gives 1→0x20, 2→0x21 and 3→0x22.
						string[] newcidrangestrings = currowString.Split(new[] { "><", "> <", " "}, StringSplitOptions.RemoveEmptyEntries);
						if (newcidrangestrings.Length == 3)
						{
							ushort first = ushort.Parse(newcidrangestrings[0].Trim(new char[] { ' ', '<', '>' }), System.Globalization.NumberStyles.HexNumber);
							ushort second = ushort.Parse(newcidrangestrings[1].Trim(new char[] { ' ', '<', '>' }), System.Globalization.NumberStyles.HexNumber);
							ushort value = ushort.Parse(newcidrangestrings[2]);

							toUnicode.AddIncreaseUnicodeMap(first, second, value);
						}

					}
					#endregion
				}
			}

			// The table is added only after the whole stream is read.
			_toUnicodes.Add(toUnicode);
		}

		/// <summary>
		/// AddToUnicodeMap uses this to turn 0xF0B7 into a bullet (U+2022).
		/// </summary>
		public bool IsSymbol
		{
			get
			{
			return _baseFont.Contains("Symbol");
			}
		}
		/// <summary>
		/// Decodes the bytes to a base string, remaps that string through _differences, and then,
		/// while emptyTounicode stays true, maps it through the ToUnicode tables.
		/// </summary>
		public string ToString(byte[] bytes)
		{
			string str;
			bool emptyTounicode = true;
			//check if String is unicode
			if (bytes.Length > 1 && bytes.Length % 2 == 0 && bytes[0] == 0xfe && bytes[1] == 0xff)
			{
				// A FE FF byte-order mark means UTF-16BE text. Such text skips the ToUnicode pass
				// unless the _differences step sets the flag again.
				str= Encoding.BigEndianUnicode.GetString(bytes, 0, bytes.Length).Trim(new char[] { (char)0 });
				emptyTounicode = false;
			}
			else if (bytes.Length > 1 && bytes.Length % 2 == 0 && bytes[0] == 0 )
			{
				//identity
				if (_toUnicodes == null && isIdentity)
				{
					// An identity encoding with no ToUnicode tables falls back to the static
					// GetString byte mapping.
					str = GetString(bytes);
				}
				else
				{
					str = Encoding.BigEndianUnicode.GetString(bytes, 0, bytes.Length);
					// A one-char result is not trimmed, so a code of zero survives to be looked
					// up.
					if (str.Length > 1) str = str.Trim(new[] { (char)0 });
				}
			}
			else if (_encoding!=null)
			{
				str=_encoding.GetString(bytes, 0, bytes.Length).Trim(new []{(char)0});
				// With this encoding type and no differences, the decoded text is returned at
				// once, without any ToUnicode mapping.
				if (_encoding is Encoding.Windows1252Encoding && _differences == null)
				{
					return str;
				}
			}
			else if (_differences != null)
			{
				StringBuilder sb= new StringBuilder(bytes.Length);
				for (int i = 0; i < bytes.Length; i++)
				{
					// Each byte is widened to a char unchanged, so the string's indexes match the
					// byte indexes.
					sb.Append((char)bytes[i]);

				}

				str = sb.ToString();
			}
			else
				str=Encoding.Default.GetString(bytes, 0, bytes.Length).Trim(new []{(char)0});

			if (_differences != null)
			{
				StringBuilder sb = new StringBuilder(str.Length);
				emptyTounicode = false;
				for (int i=0;i<str.Length;i++)
				{
					char ch = str[i];
					string slot;
					char mapped;
					// The raw byte is the key when string and byte lengths agree; otherwise the
					// decoded char is the key.
					if (_differences.TryGetValue(str.Length == bytes.Length ? bytes[i] : ch, out slot))
					{
						if (slot.Length > 1 && slot.StartsWith("g") && _toUnicodes!=null)
						{
							//在有toUnicode情况下以toUnicode为主
							for (int j = 0; j < _toUnicodes.Count; j++)
							{
								// For "g"-style glyph names, the char is left as is. The ToUnicode
								// pass is re-enabled if any table has at least as many entries as
								// _differences.
								if (_toUnicodes[j].toUnicode.Count >= _differences.Count)
								{
									emptyTounicode = true;
									break;
								}
							}
						}
						else if(_lgtMap.TryGetValue(slot,out mapped))
						{
							ch = mapped;
						}
						else if (slot.Length > 1 && slot.StartsWith("C"))
						{
							//为CID形式
							int charIndex;
							// "C" followed by a decimal number gives the char with that number, so
							// "C65" gives 'A'.
							if (int.TryParse(slot.Substring(1), out charIndex))
							{
								ch = (char)charIndex;
							}
						}
						else if (slot.StartsWith("afii"))
						{
							int afiiValue;
							if (int.TryParse(slot.Substring(4), out afiiValue))
							{
								// Each afii range maps by a fixed offset. For example, afii10017
								// gives 10017 - 8977 = 1040 (U+0410), and afii10065 gives 1072.
								if (afiiValue >= 10017 && afiiValue <= 10022)
								{
									ch=(char)(afiiValue - 8977);
								}
								else if (afiiValue == 10023)
								{
									ch = 'Ё';
								}
								else if (afiiValue >= 10024 && afiiValue <= 10049)
								{
									ch = (char)(afiiValue - 8978);
								}
								else if (afiiValue >= 10065 && afiiValue <= 10070)
								{
									ch = (char)(afiiValue - 8993);
								}
								else if (afiiValue == 10071)
								{
									ch = 'ё';
								}
								else if (afiiValue >= 10072 && afiiValue <= 10097)
								{
									ch = (char)(afiiValue - 8994);
								}
							}
						}
						else if (slot.StartsWith("EX"))
						{
							int value;
							// Reads the three characters after "EX" as a decimal char code.
							if (int.TryParse(slot.Substring(2,3),out value))
							{
								ch = (char) value;
							}
						}
						else if (slot.StartsWith("SF"))
						{
							int symbol;
							// The two digits after "SF" select a box-drawing char. Any other
							// number leaves the char unchanged.
							if (int.TryParse(slot.Substring(2,2), out symbol))
							{
								switch (symbol)
								{
									case 01:
										ch = '┌';
										break;
									case 02:
										ch = '└';
										break;
									case 03:
										ch = '┐';
										break;
									case 04:
										ch = '┘';
										break;
									case 05:
										ch = '┼';
										break;
									case 06:
										ch = '┬';
										break;
									case 07:
										ch = '┴';
										break;
									case 08:
										ch = '├';
										break;
									case 09:
										ch = '┤';
										break;
									case 10:
										ch = '─';
										break;
									case 11:
										ch = '│';
										break;
									default:
										break;

								}
							}
						}
					}
					sb.Append(ch);
				}
				str = sb.ToString();
			}
			if (emptyTounicode && _toUnicodes != null)
			{
				// For these two CMap names the raw bytes are reparsed. 90ms-RKSJ looks codes up by
				// key, and UniJIS-UCS2-HW-H looks them up by value.
				if (IsAdobeEncoding("90ms-RKSJ")|| IsAdobeEncoding("UniJIS-UCS2-HW-H"))
				{
					List<CharIndexbase> charIndices = ParseUnicodefromCID(bytes, !IsAdobeEncoding("UniJIS-UCS2-HW-H"));

					return string.Concat(charIndices.Select(charIndex => charIndex.UnicodeString).ToArray());

				}

				StringBuilder builder = new StringBuilder(str.Length);
				for (int j = 0; j < str.Length; j++)
				{
					ushort[] chars = null;
					// The first table holding the char wins. TryGetValue nulls chars on a miss, so
					// the loop keeps searching. A multi-unit mapping appends every unit, and
					// 0xFFFF is written as a space.
					for (int i = 0; i < _toUnicodes.Count; i++)
					{
						_toUnicodes[i].toUnicode.TryGetValue(str[j], out chars);
						if (chars != null)
							break;
					}
					if (chars != null)
					{
						for (int k = 0; k < chars.Length; k++)
						{
							char ch = (char)chars[k];
							if (ch == (char)0xffff)
							{
								ch = ' ';
							}
							builder.Append(ch);
						}
					}
					else
						builder.Append(str[j]);
				}
				str = builder.ToString();
			}
			return str;
		}

		internal bool IsAdobeEncoding(string adobeEncoding)
		{
			// A substring match, so any encoding name containing the given text counts. It is
			// false when no encoding name is set.
			return _fontEncoding != null && _fontEncoding.Contains(adobeEncoding);
		}

		internal bool HasToUnicode()
		{
			return _toUnicodes != null;

		}

		/// <summary>
		/// Walks the bytes and decides, table by table, whether the code is one byte or two. A byte
		/// outside the table's code range, or any byte when isCID is false, is read together with
		/// the next byte as a big-endian pair. For example, with codespace &lt;00&gt; &lt;80&gt;,
		/// bytes 41 82 A0 give 0x41, then 0x82A0. Codes no table knows add nothing.
		/// </summary>
		internal List<CharIndexbase> ParseUnicodefromCID(byte[] bytes,bool isCID)
		{
			List<CharIndexbase> charIndices = new List<CharIndexbase>();
			for (int ix = 0; ix < bytes.Length; ix++)
			{
				ushort charYes = bytes[ix];
				bool is2Bytes = false;
				for (int i = 0; i < _toUnicodes.Count; i++)
				{
					CharIndexbase charIndex = null;
					if (!isCID || !_toUnicodes[i].IsInCodeRange(charYes))
					{
						// charYes keeps the two-byte value for any later tables. The index skip
						// below follows the last table's decision.
						charYes = GetUshort(bytes, ix);
						is2Bytes = true;
					}
					else
						is2Bytes = false;

					if (isCID)
					{
						if (_toUnicodes[i].FindValueByKey(out charIndex, charYes))
						{
							if (charIndex != null)
							{
								charIndices.Add(charIndex);
							}
							break;
						}
					}
					else
					{
						// Reverse lookup: finds the last entry whose first unit equals the code
						// and returns that entry's key as CharID.
						if (_toUnicodes[i].FindKeyByValue(out charIndex, charYes))
						{
							if (charIndex != null)
							{
								charIndices.Add(charIndex);
							}
							break;
						}
					}
				}
				if (is2Bytes)
					ix++;
			}
			return charIndices;
		}

		private ushort GetUshort(byte[] bytes, int index)
		{
			// Swapping the pair before BitConverter makes bytes[index] the high byte on a
			// little-endian machine, so 82 A0 gives 0x82A0.
			byte[] bs = new []{bytes[index+1],bytes[index]};
			return BitConverter.ToUInt16(bs, 0);
		}

		/// <summary>
		/// Each array lists the start code point of one styled alphabet run: 26 letters, 24 Greek
		/// letters or 10 digits. A code inside a run maps to the plain letter or digit at the same
		/// offset. For example, 119809 gives 65 + 1 = 'B'. Any other code is returned unchanged.
		/// </summary>
		private static int GetMathSymbol(int code)
		{
			int[] boldUpper = new[] { 119808, 119860, 119912, 119964, 120016, 120068, 120120, 120172, 120224, 120276, 120328, 120380, 120432 };
			foreach (int bld in boldUpper)
			{
				if (code >= bld && code - bld < 26)
					return 65 + code - bld;
			}
			int[] boldLower = new[] { 119834, 119886, 119938, 119990, 120042, 120094, 120146, 120198, 120250, 120302, 120354, 120406, 120458 };
			foreach (int bld in boldLower)
			{
				if (code >= bld && code - bld < 26)
					return 97 + code - bld;
			}
			int[] greekUpper = new[] { 120488, 120546, 120604, 120662, 120720 };
			foreach (int bld in greekUpper)
			{
				if (code >= bld && code - bld < 24)
					return 913 + code - bld;
			}
			int[] greekLower = new[] { 120514, 120572, 120630, 120688, 120746 };
			foreach (int bld in greekLower)
			{
				if (code >= bld && code - bld < 24)
					return 945 + code - bld;
			}
			int[] digitBd = new[] { 120782, 120792, 120802, 120812, 120822 };
			foreach (int bld in digitBd)
			{
				if (code >= bld && code - bld < 10)
					return 48 + code - bld;
			}
			return code;
		}
		private void AddToUnicodeMap(int first, int second, string value,ToUnicode toUnicode)
		{
			List<ushort> bytes = new List<ushort>();
			// A five-hex-digit value starting with "1" is beyond 16 bits. It is folded through
			// GetMathSymbol and then cast to one unit.
			if (value.StartsWith("1") && value.Length == 5)
			{
				int tounicodevalue = int.Parse(value, System.Globalization.NumberStyles.HexNumber);
				bytes.Add((ushort)GetMathSymbol(tounicodevalue));
			}
			else
			{
				for (int i = 0; i < value.Length; i += 4)
				{
					// A space at the start of a group is skipped, so groups written as "0041 0042"
					// still align on four digits.
					if (value[i]==' ')
					{
						i++;
					}
					ushort unicodevalue = ushort.Parse(value.Substring(i, 4), System.Globalization.NumberStyles.HexNumber);
					if (unicodevalue == 0xF0B7 && IsSymbol)
						unicodevalue = 0x2022;

					bytes.Add(unicodevalue);
				}
			}
			if (bytes.Count > 0)
			{
				for (int i = first; i <= second; i++)
				{
					// Any code above 0xFF sets two-byte big-endian decoding when no encoding was
					// chosen yet, so ToString reads two-byte codes.
					if (i > 0xff && _encoding==null)
					{
						_encoding = Encoding.BigEndianUnicode;
					}
					// Existing mappings are kept unless they are a lone space, as placed by
					// codespace ranges.
					if (!toUnicode.toUnicode.ContainsKey(i) || (toUnicode.toUnicode[i].Length == 1 && toUnicode.toUnicode[i][0] == 0x20))//0x20 space
					{
						if (toUnicode.toUnicode.ContainsKey(i))
						{
							toUnicode.toUnicode[i] = bytes.ToArray();
						}
						else
							toUnicode.toUnicode.Add(i, bytes.ToArray());


						// Raises the last unit only after a store. For a range 1..3 starting at
						// 0x41 where code 2 already has a mapping, the result is 1→A, 2 unchanged,
						// 3→B.
						bytes[bytes.Count - 1]++;
					}
				}
			}
		}

		private void SetEncoding(string code)
		{
			// Names not listed leave _encoding unchanged unless they contain a UCS2, UTF16 or UTF8
			// marker.
			switch (code)
			{
				case "/Identity-H":
				case "/Identity-V":
					_encoding = Encoding.BigEndianUnicode;
					isIdentity = true;
					break;
				case "/WinAnsiEncoding":
					_encoding = Encoding.Default;
					break;
				case "/MacRomanEncoding":
				case "/MacExpertEncoding":
					_encoding = Encoding.Macintosh;
					break;
				default:
					if (code.Contains("-UCS2") || code.Contains("-UTF16"))
					{
						_encoding = Encoding.BigEndianUnicode;
					}
					else if (code.Contains("-UTF8"))
					{
						_encoding = Encoding.UTF8;
					}
					break;
			}
		}
		public static string GetString(byte[] bytes)
		{
			// Handles a byte-order mark the same way ToString does.
			if (bytes.Length > 1 && bytes[0] == 0xfe && bytes[1] == 0xff)
				return Encoding.BigEndianUnicode.GetString(bytes, 0, bytes.Length).Trim(new char[] { (char)0 });
			if (bytes.Length > 0 && bytes[0] == 0)
			{
				int charIndex = 29;
				List<byte> chars = new List<byte>();

				// Zero bytes are dropped. Each other byte is mapped through _charMap, or else
				// shifted up by 29, with the byte cast wrapping past 255. For example, 0x24 not in
				// the map gives 0x41, which decodes as 'A' in an ASCII-compatible code page.
				foreach (byte b in bytes)
				{
					if (b != 0)
					{
						byte ch = b;
						if (!_charMap.TryGetValue(b, out ch))
							ch = (byte)(b + charIndex);
						chars.Add(ch);
					}


				}

				bytes = chars.ToArray();
				return Encoding.Default.GetString(bytes, 0, bytes.Length).Trim(new[] { (char)0 });
			}
			return Encoding.Default.GetString(bytes, 0, bytes.Length).Trim(new[] { (char)0 });
		}
	}

}
