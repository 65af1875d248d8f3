using System.Collections;

namespace C1.C1Flash.Base
{
	/// <summary>
	/// Font of glyph shapes preceded by an offset table.
	/// </summary>
	internal class DTDefineFont : DefTag
	{
		ArrayList _shapeGlyphs = new ArrayList();

		public DTDefineFont() : base()
		{
		
		}

		
		public void AddShapeGlyph(Shape shape)
		{
			// Glyphs are forced to one fill bit and no line bits, and this changes the caller's
			// shape.
			shape.nFillBits = 1;
			shape.nLineBits = 0;
			_shapeGlyphs.Add(shape);
		}

		public int NumberOfGlyphs
		{
			get{return _shapeGlyphs.Count;}
		}

		public override void WriteToSWFStream(FSWFStream stream)
		{
			// Offsets are measured from the table start, so the first glyph sits right after one
			// word per glyph: 3 glyphs start at 6.
			uint startOffset = (uint)_shapeGlyphs.Count * 2;
			
			FSWFStream fs = new FSWFStream();

			FSWFStream fSsub = new FSWFStream();

			ArrayList offsetTable = new ArrayList();

			//start with first shape offset
			offsetTable.Add(startOffset);

			foreach(Shape shape in _shapeGlyphs)
			{
				//export shape data to substream
				shape.WriteToSWFStream(fSsub);

				//add up next offset
				offsetTable.Add(startOffset + fSsub.Size);
			}

			//remove the last entry of offsetTable
			if(offsetTable.Count>0)
				offsetTable.RemoveAt(offsetTable.Count-1);

			//write defineshape tag id
			fs.WriteWord(ID);

			// export the offset table to fs stream
			foreach(uint offset in offsetTable)
			{
				fs.WriteWord(offset);
			}

			//combine in the shape data
			fs.Append(fSsub);

			stream.AppendTag(SWFTags.DefineFont,fs.Size,fs);
		}
	}
}
