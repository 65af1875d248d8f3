/*
 * Writes a DefineFontInfo tag for an existing font. The tag holds the font ID passed in, the name
 * after its length byte, one flag byte, then the character codes in the order they were added.
 */
using System.Collections;

namespace C1.C1Flash.Base
{
	internal class DTDefineFontInfo : DefTag
	{
		FString _fontName;
		EncodeType _encodeType;
		private bool _italic;
		private bool _bold;
		ArrayList _codeTable;
		private ushort _fontID;

		public DTDefineFontInfo(string fontName,ushort fontID ,EncodeType encodeType, bool italic,
			bool bold)
		{
			_fontName = new FString(fontName,false);
			_fontID = fontID;
			_encodeType = encodeType;
			_italic = italic;
			_bold = bold;
			_codeTable = new ArrayList();
		}

		public void AddCode(ushort charCode)
		{
			_codeTable.Add(charCode);
		}

		public override void WriteToSWFStream(FSWFStream stream)
		{
			ushort wideCodes = 0;

			FSWFStream fStream = new FSWFStream();

			foreach(ushort code in _codeTable)
			{
				// Codes above 255 switch the whole table to 16-bit entries.
				if(code > 255)
					wideCodes = 1;
			}

			// The stored font ID is written here, not this tag's own ID from DefTag.
			fStream.WriteWord(_fontID);
			fStream.WriteByte((uint)_fontName.Length);
			_fontName.WriteToSWFStream(fStream);
			// The flag byte holds two zero bits, three encoding bits, then italic, bold and wide
			// codes. The encoding bits are ordered differently from DTDefineFont2: here Unicode
			// sets the first of the three.
			fStream.WriteBits(0,2);
            
			switch( _encodeType )
			{
				case EncodeType.ShiftJIS:
					fStream.WriteBits(0,1);
					fStream.WriteBits(1,1);
					fStream.WriteBits(0,1);
					break;
				case EncodeType.Unicode:
					fStream.WriteBits(1,1);
					fStream.WriteBits(0,1);
					fStream.WriteBits(0,1);
					break;
				case EncodeType.ANSI:
					fStream.WriteBits(0,1);
					fStream.WriteBits(0,1);
					fStream.WriteBits(1,1);
					break;
			}

			//write italic and bold flags
			fStream.WriteBits((uint)(_italic?1:0),1);
			fStream.WriteBits((uint)(_bold?1:0),1);
			fStream.WriteBits(wideCodes,1);

			//write the code table
			foreach(ushort code in _codeTable)
			{
				// All entries share one width; for example, codes 65 and 300 are both written as
				// words.
				if(wideCodes == 1)
					fStream.WriteWord(code);
				else
					fStream.WriteByte(code);
			}

			stream.AppendTag(SWFTags.DefineFontInfo,fStream.Size,fStream);
		}
	}
}
