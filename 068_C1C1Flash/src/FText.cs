using System;
using System.Drawing;
using C1.C1Flash.Base;

namespace C1.C1Flash
{
	/// <summary>
	/// Represents a text which is rendered by the font specified by the Font property.
	/// </summary>
	public class FText : FShape
	{
		private string _text;
		private FFont _font;

		/// <summary>
		/// Initializes a new instance of the <see cref="FText"/> class.
		/// </summary>
		public FText(string text, FFont font) : base(0, 0, 0, 0) // bounds are calculated later
		{
			// Null text is kept as empty so the loops over characters never see null.
			if (text == null) text = string.Empty;
			if (font == null) throw new ArgumentNullException();

			_text = text;
			_font = font;
			CalculateAndSetBounds();
		}

		/// <summary>
		/// Gets or sets the text to be drew.
		/// </summary>
		public string Text
		{
			get { return _text; }
			set
			{
				if (value == null) value = string.Empty;
				if (value != _text)
				{
					_text = value;
					CalculateAndSetBounds();
					// Changing the text invalidates the written definition so it is rebuilt with
					// the new glyphs and bounds.
					_defineWritten = false;
				}
			}
		}

		/// <summary>
		/// Gets or sets the font to be used to drew.
		/// </summary>
		public FFont Font
		{
			get { return _font; }
			set
			{
				if (value == null) throw new ArgumentNullException();
				_font = value;
				CalculateAndSetBounds();
				_defineWritten = false;
			}
		}

		/// <summary>
		/// Width is the sum of glyph advances; characters without a glyph add nothing. Height is
		/// fixed at 1024, the font size used for the text record.
		/// </summary>
		private void CalculateAndSetBounds()
		{
			int left, top, right, glyphIndex;

			left = top = right = 0;
			for (int i = 0; i < _text.Length; i++)
			{
				char ch = _text[i];
				glyphIndex = _font.GetGlyphIndexFromAscii(ch);
				if (glyphIndex < 0) continue;
				right += _font.GetAdvance(glyphIndex);
			}
			_bounds = new FRect(left, top, right, top + 1024);
		}
		internal override void AddToObjectList(ObjList objList, C1FlashMovie movie)
		{
			// The font definition is added first, since the text record refers to the font by ID.
			_font.AddToObjectList(objList, movie);
			if (!IsDefineWritten(movie))
			{
				DTDefineText2 textTag = new DTDefineText2(_bounds, new FMatrix());
				this.SetID(textTag.ID);

				// Uses the same 1024 height as the bounds and the solid fill color as the text
				// color.
				textTag.AddTextRecord(new FTextChangeRecord(
					true, true, false, false,
					_font.ID, 1024, new FColor(_solidFillColor), 0, 0));

				FTextGlyphRecord record = new FTextGlyphRecord();
				for (int i = 0; i < _text.Length; i++)
				{
					char ch = _text[i];
					int glyphIndex = _font.GetGlyphIndexFromAscii(ch);
					if (glyphIndex < 0) continue;
					// Advances are cast to ushort, so they must fit in 0 to 65535.
					record.AddGlyphEntry((ushort)glyphIndex, (ushort)_font.GetAdvance(glyphIndex));
				}
				textTag.AddTextRecord(record);

				objList.Add(textTag);
				_defineWritten = true;
			}
			if (!_embedded)
			{
				AddPlaceObject2(objList, movie);
			}
		}
	}
}
