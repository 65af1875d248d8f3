using System.Collections;

namespace C1.C1Flash.Base
{
	/// <summary>
	/// Static text of glyphs from an embedded font, with RGBA colors. A change record sets the
	/// font, color and position for the glyph record that follows it.
	/// </summary>
	internal class DTDefineText2 : DefTag
	{
		private FRect _bounds;
		private FMatrix _matrix;
		private ArrayList _records = new ArrayList();

		public DTDefineText2(FRect bounds, FMatrix matrix)
		{
			_bounds = bounds;
			_matrix = matrix;
		}

		public void AddTextRecord(FTextRecord record)
		{
			_records.Add(record);
		}

		public override void WriteToSWFStream(FSWFStream stream)
		{
			// index and advance widths that hold every glyph entry
			uint maxIndex = 0;
			int maxAdvance = 0;
			foreach (FTextRecord rec in _records)
			{
				FTextGlyphRecord glyphs = rec as FTextGlyphRecord;
				if (glyphs == null)
					continue;
				foreach (uint[] entry in glyphs._entries)
				{
					maxIndex = System.Math.Max(maxIndex, entry[0]);
					maxAdvance = System.Math.Max(maxAdvance, (int)entry[1]);
				}
			}
			uint indexBits = System.Math.Max(FSWFStream.MinBits(maxIndex, 0), 1);
			uint advanceBits = FSWFStream.MinBits((uint)maxAdvance, 1);

			FSWFStream fs = new FSWFStream();
			fs.WriteWord(ID);
			_bounds.WriteToSWFStream(fs);
			_matrix.WriteToSWFStream(fs);
			fs.WriteByte(indexBits);
			fs.WriteByte(advanceBits);
			foreach (FTextRecord rec in _records)
				rec.WriteToSWFStream(fs, indexBits, advanceBits);
			fs.WriteByte(0); // end of records
			stream.AppendTag(SWFTags.DefineText2, fs.Size, fs);
		}
	}

	internal abstract class FTextRecord
	{
		internal abstract void WriteToSWFStream(FSWFStream stream, uint indexBits, uint advanceBits);
	}

	/// <summary>
	/// The style part of a text record: font and height, color and offsets, each when flagged.
	/// </summary>
	internal class FTextChangeRecord : FTextRecord
	{
		private bool _hasFont, _hasColor, _hasYOffset, _hasXOffset;
		private ushort _fontID;
		private ushort _height;
		private FColor _color;
		private int _xOffset, _yOffset;

		public FTextChangeRecord(bool hasFont, bool hasColor, bool hasYOffset, bool hasXOffset,
			ushort fontID, ushort height, FColor color, int xOffset, int yOffset)
		{
			_hasFont = hasFont;
			_hasColor = hasColor;
			_hasYOffset = hasYOffset;
			_hasXOffset = hasXOffset;
			_fontID = fontID;
			_height = height;
			_color = color;
			_xOffset = xOffset;
			_yOffset = yOffset;
		}

		internal override void WriteToSWFStream(FSWFStream stream, uint indexBits, uint advanceBits)
		{
			stream.WriteBits(1, 1); // text record type
			stream.WriteBits(0, 3);
			stream.WriteBits(_hasFont ? 1u : 0u, 1);
			stream.WriteBits(_hasColor ? 1u : 0u, 1);
			stream.WriteBits(_hasYOffset ? 1u : 0u, 1);
			stream.WriteBits(_hasXOffset ? 1u : 0u, 1);
			if (_hasFont)
				stream.WriteWord(_fontID);
			if (_hasColor)
				new FColor(_color.Color, true).WriteToSWFStream(stream);
			if (_hasXOffset)
				stream.WriteWord((uint)_xOffset);
			if (_hasYOffset)
				stream.WriteWord((uint)_yOffset);
			if (_hasFont)
				stream.WriteWord(_height);
		}
	}

	/// <summary>
	/// The glyph part of a text record: glyph indices into the font with their advances.
	/// </summary>
	internal class FTextGlyphRecord : FTextRecord
	{
		internal ArrayList _entries = new ArrayList();

		public void AddGlyphEntry(ushort index, ushort advance)
		{
			_entries.Add(new uint[] { index, advance });
		}

		internal override void WriteToSWFStream(FSWFStream stream, uint indexBits, uint advanceBits)
		{
			stream.WriteByte((uint)_entries.Count);
			foreach (uint[] entry in _entries)
			{
				stream.WriteBits(entry[0], indexBits);
				stream.WriteBits(entry[1], advanceBits);
			}
			stream.FlushBits();
		}
	}
}
