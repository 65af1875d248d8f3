/*
 * Builds a DefineFont2 tag from glyph shapes with their character codes, advances and bounds, plus
 * kerning records. Glyphs and kerning records are added one by one, and all layout is decided in
 * WriteToSWFStream. That method first serializes the shapes to learn their offsets, then picks 16-
 * or 32-bit offsets and 8- or 16-bit codes. It writes the header, offset table, shapes, code table
 * and layout block, in that order.
 */
using System;
using System.Collections;

namespace C1.C1Flash.Base
{
	/// <summary>
	/// One kerning pair: two character codes, as bytes or as words when WideCodes is set, then a
	/// word adjustment.
	/// </summary>
	internal class KerningRec : FObj
	{
		private bool _wideCodes;
		private ushort _code1;
		private ushort _code2;
		private short _kerningAdjust;

		public KerningRec(ushort cd1, ushort cd2, short krnAdj)
		{
			_wideCodes = false;
			_code1 = cd1;
			_code2 = cd2;
			_kerningAdjust = krnAdj;
		}

		public bool WideCodes
		{
			get
			{
				return _wideCodes;
			}
			set
			{
				_wideCodes = value;
			}
		}
		
		public override void WriteToSWFStream(FSWFStream stream)
		{
			if(_wideCodes)
			{
				stream.WriteWord(_code1);
				stream.WriteWord(_code2);
			}
			else
			{
				stream.WriteByte(_code1);
				stream.WriteByte(_code2);
			}

			// The signed adjustment is cast to uint, so a negative value reaches WriteWord in
			// two's-complement form.
			stream.WriteWord((uint)_kerningAdjust);
		}
	}

	/// <summary>
	/// Plain holder that pairs one glyph's shape with its code, advance and bounds until the font
	/// is written.
	/// </summary>
	internal class Glyph
	{
		public Shape shape;
		public ushort code;
		public short advance;
		public FRect bounds;

		public Glyph()
		{
		
		}
	}

	internal class DTDefineFont2 : DefTag
	{
		EncodeType _encodeType;
		bool _italic;
		bool _bold;
		FString _fontName;
		ArrayList _glyphs = new ArrayList();
		ArrayList _kerningTable = new ArrayList();
		short _ascenderHeight;
		short _descenderHeight;
		short _leadingHeight;
		/// <summary>
		/// Always true and never changed, so the layout block is always written.
		/// </summary>
		bool _hasLayout = true;

		public DTDefineFont2(string fontName)
			: this(fontName,EncodeType.ANSI,false,false)
		{
		}

		public DTDefineFont2(string fontName,EncodeType encodeType,bool italic,bool bold) : base()
		{
			_encodeType = encodeType;
			_italic = italic;
			_bold = bold;
			_fontName = new FString(fontName,false);
		}

		public DTDefineFont2(string fontName,EncodeType encodeType,
			bool italic,bool bold,short ascenderHeight,short descenderHeight,short leadingHeight) : base()
		{
			_encodeType = encodeType;
			_italic = italic;
			_bold = bold;
			_fontName = new FString(fontName);
			_ascenderHeight = ascenderHeight;
			_descenderHeight = descenderHeight;
			_leadingHeight = leadingHeight;
		}

		public string Name
		{
			get{return _fontName.InternalText;}
			set{_fontName = new FString(value,false);}
		}

		public bool Italic
		{
			get{return _italic;}
			set{_italic = value;}
		}

		public bool Bold
		{
			get{return _bold;}
			set{_bold = value;}
		}

		public short AsenderHeight
		{
			get{return _ascenderHeight;}
			set{_ascenderHeight = value;}
		}

		public short DesenderHeight
		{
			get{return _descenderHeight;}
			set{_descenderHeight = value;}
		}

		public short LeadingHeight
		{
			get{return _leadingHeight;}
			set{_leadingHeight = value;}
		}

		private ushort IndexBits
		{
			get{
				// Zero when there are no glyphs; otherwise FSWFStream.MinBits of the highest glyph
				// index.
				if(_glyphs.Count>0)
					return (ushort)FSWFStream.MinBits(((uint)_glyphs.Count - 1),0);
				else
				   return (ushort)0;
			}
		}

		public void AddKerningRec(KerningRec kerningRecord)
		{
			_kerningTable.Add(kerningRecord);
		}

		public void AddShapeGlyph(Shape shape,ushort shapeCode,short shapeAdvance, FRect shapeBounds)
		{
			// Glyph shapes are forced to one fill bit and no line bits before they are stored, as
			// DTDefineFont also does.
			shape.nFillBits = 1;
			shape.nLineBits = 0;

			Glyph glyph = new Glyph();
			glyph.advance = shapeAdvance;
			glyph.bounds = shapeBounds;

			glyph.code = shapeCode;
			glyph.shape = shape;

			_glyphs.Add(glyph);
		}
		
		public override void WriteToSWFStream(FSWFStream stream)
		{
			//check if any code uses wide chars
			bool wideChar=false;
			foreach(Glyph glyph in _glyphs)
			{
				// Codes above 255 switch the code table to wide codes.
				if(glyph.code > 255)
					wideChar = true;
			}

			FSWFStream fStream = new FSWFStream();

			FSWFStream fSsub = new FSWFStream();

			int index =0;
			bool forceWideOffsets = false;

			uint[] offsetTable = null;

			if(_glyphs.Count > 0)
				offsetTable = new uint[_glyphs.Count];

			foreach(Glyph glyph in _glyphs)
			{
				//calculate offset
				offsetTable[index] = fSsub.Size;

				// Each entry is the glyph's start within the shape data alone; the table size is
				// added when writing.
				if(offsetTable[index] > 0xFFFF)
					forceWideOffsets = true;

				//export shape data
				glyph.shape.WriteToSWFStream(fSsub);

				index++;
			}

			// Offsets count from the start of the offset table, past it and the code table offset.
			uint tableSize = (uint)(_glyphs.Count + 1) * 2;
			// If the shape data plus a 16-bit table passes 0xFFFF, every offset switches to 32
			// bits and the table size doubles. Example: three glyphs of 10, 12 and 8 bytes start
			// at 0, 10 and 22. The table is 8 bytes, so offsets 8, 18 and 30 are written, and the
			// code table offset is 30 + 8 = 38.
			if(fSsub.Size + tableSize > 0xFFFF)
				forceWideOffsets = true;
			if(forceWideOffsets)
				tableSize = (uint)(_glyphs.Count + 1) * 4;

			//write new definefont2 tag
			fStream.WriteWord(ID);

			//write flags
			fStream.WriteBits((uint)(_hasLayout?1:0),1);//hasLayout
			// Writes the three encoding bits. Unicode also forces wide codes, which is why this
			// must run before the wide-codes bit is written.
			switch(_encodeType)
			{
				case EncodeType.ShiftJIS:
					fStream.WriteBits(1,1);
					fStream.WriteBits(0,1);
					fStream.WriteBits(0,1);
					break;
				case EncodeType.Unicode:
					fStream.WriteBits(0,1);
					fStream.WriteBits(1,1);
					fStream.WriteBits(0,1);
					wideChar = true;
					break;
				case EncodeType.ANSI:
					fStream.WriteBits(0,1);
					fStream.WriteBits(0,1);
					fStream.WriteBits(1,1);
					break;
			}
			fStream.WriteBits((uint)(forceWideOffsets?1:0),1);//wideOffsets
			fStream.WriteBits((uint)(wideChar?1:0),1); //wideCodes;
			fStream.WriteBits((uint)(_italic?1:0),1);
			fStream.WriteBits((uint)(_bold?1:0),1);

			//write language code , always
			fStream.WriteByte(0); //langcode

			//write fontname
			fStream.WriteByte((uint)_fontName.Length);
			_fontName.WriteToSWFStream(fStream);

			//write glyph count
			fStream.WriteWord((uint)_glyphs.Count);

			//write offset table
			index =0;
			// With no glyphs the table is null, so neither glyph offsets nor the code table offset
			// are written.
			if(offsetTable != null)
			{
				for(;index<offsetTable.Length;index++)
				{
					// Offsets are written as 32 bits with wide offsets and 16 bits otherwise.
					if(forceWideOffsets)
						fStream.WriteDWord(offsetTable[index] + tableSize);
					else
						fStream.WriteWord(offsetTable[index] + tableSize);
				}

				//write code table offset
				if(forceWideOffsets)
					fStream.WriteDWord(fSsub.Size + tableSize);
				else
					fStream.WriteWord(fSsub.Size + tableSize);
			}


            //write shape data
			fStream.Append(fSsub);

			//write codetable
            foreach(Glyph glyph in _glyphs)
			{
				// Codes are words when any code exceeds 255 or the encoding is Unicode, and bytes
				// otherwise.
				if(wideChar)
					fStream.WriteWord(glyph.code);
				else
					fStream.WriteByte(glyph.code);
			}

			//write new data
			if(_hasLayout)
			{
				// The layout block holds ascent, descent and leading, then one advance per glyph.
				// One bounds rectangle per glyph follows in the same order, then the kerning count
				// and records.
				fStream.WriteWord((uint)_ascenderHeight);
				fStream.WriteWord((uint)_descenderHeight);
				fStream.WriteWord((uint)_leadingHeight);

				foreach(Glyph glyph in _glyphs)
				{
					fStream.WriteWord((uint)glyph.advance);
				}

				foreach(Glyph glyph in _glyphs)
				{
					glyph.bounds.WriteToSWFStream(fStream);
				}

				fStream.WriteWord((uint)_kerningTable.Count);

				foreach(KerningRec rec in _kerningTable)
				{
					// Kerning codes follow the font's wide codes flag.
					rec.WideCodes = wideChar;
					rec.WriteToSWFStream(fStream);
				}
			}

			stream.AppendTag(SWFTags.DefineFont2,fStream.Size,fStream);
		}
	}
}
