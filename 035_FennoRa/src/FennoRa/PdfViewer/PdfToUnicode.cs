using System.Collections.Generic;
using System.Linq;

#if FENNORA
namespace FennoRa.PdfViewer
#else
namespace C1.Phone.PdfViewer
#endif
{
	internal class CodeRange
	{
		public ushort Start { get; set; }
		public ushort End { get; set; }

		public bool IsInThisRange(ushort code)
		{
			return code >= Start && code <= End;
		}
	}

	internal class CharIndexbase
	{
		public int CharID { get; set; }

		public virtual string UnicodeString
		{
			get { return string.Empty ; }
		}
	}

	internal class CharIndex : CharIndexbase
	{
		public char CharCode { get; set; }

		public override string UnicodeString
		{
			get
			{
				return CharCode.ToString(); 
			}
		}
	}

	internal class DoubleCharsIndex : CharIndexbase
	{
		public DoubleChars DoubleChars { get; set; }

		public override string UnicodeString
		{
			get { return string.Concat(this.DoubleChars.Char1, this.DoubleChars.Char2); }
		}
	}

	internal struct DoubleChars
	{
		public char Char1 { get; set; }
		public char Char2 { get; set; }
	}
	internal class ToUnicode
	{
		public string name;
		public List<CodeRange> listCodeRange = new List<CodeRange>();
		public Dictionary<int, ushort[]> toUnicode = new Dictionary<int, ushort[]>();
		

		public void AddCodeRange(ushort start,ushort end)
		{
			CodeRange codeRange = new CodeRange { Start = start, End = end };
			listCodeRange.Add(codeRange);
		}

		public bool IsInCodeRange(ushort code)
		{
			for (int i = 0; i < listCodeRange.Count; i++)
			{
				if (listCodeRange[i].IsInThisRange(code))
					return true;
			}
			return false;
		}

		public void AddIncreaseUnicodeMap(ushort first, ushort second,ushort val)
		{
			for (int j = first; j <= second; j++)
			{
				toUnicode[val] = new ushort[] { (ushort)j };
				val++;
			}
		}

		public bool FindKeyByValue(out CharIndexbase charIndex,ushort val)
		{
			var pair = toUnicode.LastOrDefault(p => p.Value[0] == val);
			charIndex = null;
			if (pair.Value != null)
			{
				charIndex = CreateCharIndex(pair.Key, new []{val});
				
				return true;
			}
			return false;
		}

		public bool FindValueByKey(out CharIndexbase charIndex, ushort val)
		{
			charIndex = null;
			ushort[] bytes;
			if (toUnicode.TryGetValue(val, out bytes))
			{
				charIndex = CreateCharIndex(val, bytes);

				return true;
			}
			return false;
		}

		private CharIndexbase CreateCharIndex(int charID, ushort[] charCodes)
		{
			CharIndexbase charIndex = null;
			if (charCodes.Length == 1)
			{
				charIndex = new CharIndex() { CharID = charID, CharCode = (char)charCodes[0] };
			}
			else if (charCodes.Length == 2 )
			{
				charIndex = new DoubleCharsIndex()
				{
					CharID = charID,
					DoubleChars = new DoubleChars() { Char1 = (char)charCodes[0], Char2 = (char)charCodes[1] }
				};
			}

			return charIndex;
		}
	}
}
