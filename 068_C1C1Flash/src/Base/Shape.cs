/*
 * Builds SWF shapes from style arrays and a list of shape records. ShapeWithStyle writes its fill
 * and line styles, sets the index bit widths from their counts and then writes the records. Each
 * record reads those widths from the shape it is written into. A style change record that brings
 * new style arrays overwrites the widths on the shape, so every record after it uses the new
 * widths, and the order of records matters.
 */
using System;
using System.Collections;

namespace C1.C1Flash.Base
{
	/// <summary>
	/// The SWF SHAPE record: the bit widths of the style indices, then the shape records. Font
	/// glyphs are written this way.
	/// </summary>
	internal class Shape : IFSerialize
	{
		/// <summary>
		/// These are the bit widths of fill and line style indices. They are set by the caller for
		/// a plain Shape, from the style counts in ShapeWithStyle, and again by any ShapeRecChange
		/// that carries new styles.
		/// </summary>
		internal uint nFillBits;
		internal uint nLineBits;
		private ArrayList _shapeRecs = new ArrayList();

		public void AddShapeRec(ShapeRec rec)
		{
			_shapeRecs.Add(rec);
		}

		public virtual void WriteToSWFStream(FSWFStream stream)
		{
			WriteRecords(stream);
		}

		/// <summary>
		/// Writes the two 4-bit widths, then every record in the order added. No end record is
		/// appended here; a ShapeRecEnd in the list supplies it.
		/// </summary>
		protected void WriteRecords(FSWFStream stream)
		{
			stream.WriteBits(nFillBits, 4);
			stream.WriteBits(nLineBits, 4);
			foreach (ShapeRec rec in _shapeRecs)
				rec.WriteToSWFStream(stream, this);
			stream.FlushBits();
		}

		/// <summary>
		/// Bits of a signed field that holds each of the values.
		/// </summary>
		internal static uint SignedBits(int a, int b, int c, int d)
		{
			return FSWFStream.MinBits(FSWFStream.MaxNum(a, b, c, d), 1);
		}

		/// <summary>
		/// Counts below 255 take one byte. From 255 up, 0xFF is written as an escape followed by a
		/// 16-bit count, so 300 becomes 0xFF and then the word 300, and 255 itself takes the
		/// escaped form.
		/// </summary>
		internal static void WriteStyleCount(FSWFStream stream, int count)
		{
			if (count < 0xFF)
				stream.WriteByte((uint)count);
			else
			{
				stream.WriteByte(0xFF);
				stream.WriteWord((uint)count);
			}
		}
	}

	/// <summary>
	/// The SWF SHAPEWITHSTYLE record: the fill and line style arrays, then the shape records.
	/// Colors carry alpha when the shape tag supports it (DefineShape3).
	/// </summary>
	internal class ShapeWithStyle : Shape
	{
		internal bool _supportAlpha;
		private ArrayList _fillStyles = new ArrayList();
		private ArrayList _lineStyles = new ArrayList();

		/// <summary>
		/// Adds a fill style and returns its index, counted from 1 (0 means no fill).
		/// </summary>
		public int AddFillStyle(FillStyle fillStyle)
		{
			// ArrayList.Add returns the zero-based position, so the first style added gets index
			// 1.
			return _fillStyles.Add(fillStyle) + 1;
		}

		/// <summary>
		/// Adds a line style and returns its index, counted from 1 (0 means no line).
		/// </summary>
		public int AddLineStyle(int width, FColor color)
		{
			return _lineStyles.Add(new LineStyle(width, color)) + 1;
		}

		public override void WriteToSWFStream(FSWFStream stream)
		{
			// The style arrays go out before the widths are computed. Since indices start at 1,
			// the largest index equals the count, and that count sizes each width.
			WriteStyles(stream, _fillStyles, _lineStyles, _supportAlpha);
			nFillBits = FSWFStream.MinBits((uint)_fillStyles.Count, 0);
			nLineBits = FSWFStream.MinBits((uint)_lineStyles.Count, 0);
			WriteRecords(stream);
		}

		/// <summary>
		/// This is shared with ShapeRecChange, which writes new style arrays in the same layout
		/// partway through the records.
		/// </summary>
		internal static void WriteStyles(FSWFStream stream, ICollection fillStyles, ICollection lineStyles, bool alpha)
		{
			WriteStyleCount(stream, fillStyles.Count);
			foreach (FillStyle fill in fillStyles)
				fill.WriteToSWFStream(stream, alpha);
			WriteStyleCount(stream, lineStyles.Count);
			foreach (LineStyle line in lineStyles)
				line.WriteToSWFStream(stream, alpha);
		}
	}

	internal abstract class FillStyle
	{
		internal abstract void WriteToSWFStream(FSWFStream stream, bool alpha);
	}

	internal class FillStyleSolid : FillStyle
	{
		private FColor _color;

		public FillStyleSolid(FColor color)
		{
			_color = color;
		}

		internal override void WriteToSWFStream(FSWFStream stream, bool alpha)
		{
			stream.WriteByte((uint)FillType.Solid);
			// The stored color is wrapped again with the shape's alpha flag, so the same style is
			// written as RGB or RGBA depending on the shape tag.
			new FColor(_color.Color, alpha).WriteToSWFStream(stream);
		}
	}

	internal class FillStyleGradient : FillStyle
	{
		private bool _linear;
		private FMatrix _matrix;
		private FGradient _gradient;

		public FillStyleGradient(bool linear, FMatrix matrix, FGradient gradient)
		{
			_linear = linear;
			_matrix = matrix;
			_gradient = gradient;
		}

		internal override void WriteToSWFStream(FSWFStream stream, bool alpha)
		{
			// Gradient fills write the fill type, then the matrix, then the gradient; the alpha
			// flag is not passed on to the gradient.
			stream.WriteByte((uint)(_linear ? FillType.LinearGradient : FillType.RadialGradient));
			_matrix.WriteToSWFStream(stream);
			_gradient.WriteToSWFStream(stream);
		}
	}

	/// <summary>
	/// A bitmap fill: tiled or clipped, smoothed or not, of the bitmap character given.
	/// </summary>
	internal class FillStyleBitmap : FillStyle
	{
		private bool _tile;
		private bool _smoothed;
		private ushort _bitmapID;
		private FMatrix _matrix;

		public FillStyleBitmap(bool tile, ushort bitmapID, FMatrix matrix) : this(tile, true, bitmapID, matrix)
		{
		}

		public FillStyleBitmap(bool tile, bool smoothed, ushort bitmapID, FMatrix matrix)
		{
			_tile = tile;
			_smoothed = smoothed;
			_bitmapID = bitmapID;
			_matrix = matrix;
		}

		internal override void WriteToSWFStream(FSWFStream stream, bool alpha)
		{
			// The tile and smoothed flags select one of four bitmap fill types; the shorter
			// constructor always chooses smoothed.
			FillType type = _tile
				? (_smoothed ? FillType.TiledBits : FillType.NSTileBits)
				: (_smoothed ? FillType.ClippedBits : FillType.NSClippedBits);
			stream.WriteByte((uint)type);
			stream.WriteWord(_bitmapID);
			_matrix.WriteToSWFStream(stream);
		}
	}

	internal class LineStyle
	{
		private int _width;
		private FColor _color;

		public LineStyle(int width, FColor color)
		{
			_width = width;
			_color = color;
		}

		internal void WriteToSWFStream(FSWFStream stream, bool alpha)
		{
			// The width is written as a 16-bit word, and the color is written with or without
			// alpha to match the shape.
			stream.WriteWord((uint)_width);
			new FColor(_color.Color, alpha).WriteToSWFStream(stream);
		}
	}

	/// <summary>
	/// A record of a shape; the style indices are written with the widths that the shape holds.
	/// </summary>
	internal abstract class ShapeRec
	{
		internal abstract void WriteToSWFStream(FSWFStream stream, Shape shape);
	}

	/// <summary>
	/// The style change record: moves the pen and selects fill and line styles, or brings new
	/// style arrays.
	/// </summary>
	internal class ShapeRecChange : ShapeRec
	{
		private bool _newStyles, _hasLineStyle, _hasFillStyle0, _hasFillStyle1, _moveTo;
		private int _moveX, _moveY;
		private uint _fillStyle0, _fillStyle1, _lineStyle;
		private FillStyle[] _fillStyles;
		private LineStyle[] _lineStyles;

		public ShapeRecChange(bool newStyles, bool hasLineStyle, bool hasFillStyle0, bool hasFillStyle1, bool moveTo,
			int moveX, int moveY, uint fillStyle0, uint fillStyle1, uint lineStyle,
			FillStyle[] fillStyles, LineStyle[] lineStyles)
		{
			_newStyles = newStyles;
			_hasLineStyle = hasLineStyle;
			_hasFillStyle0 = hasFillStyle0;
			_hasFillStyle1 = hasFillStyle1;
			_moveTo = moveTo;
			_moveX = moveX;
			_moveY = moveY;
			_fillStyle0 = fillStyle0;
			_fillStyle1 = fillStyle1;
			_lineStyle = lineStyle;
			_fillStyles = fillStyles;
			_lineStyles = lineStyles;
		}

		internal override void WriteToSWFStream(FSWFStream stream, Shape shape)
		{
			// A leading 0 marks a non-edge record. The flags go out with fill style 1 before fill
			// style 0, which is the reverse of the constructor's order.
			stream.WriteBits(0, 1);
			stream.WriteBits(_newStyles ? 1u : 0u, 1);
			stream.WriteBits(_hasLineStyle ? 1u : 0u, 1);
			stream.WriteBits(_hasFillStyle1 ? 1u : 0u, 1);
			stream.WriteBits(_hasFillStyle0 ? 1u : 0u, 1);
			stream.WriteBits(_moveTo ? 1u : 0u, 1);
			if (_moveTo)
			{
				// The move coordinates are signed and share one width, sized by SignedBits.
				uint bits = Shape.SignedBits(_moveX, _moveY, 0, 0);
				stream.WriteBits(bits, 5);
				stream.WriteBits((uint)_moveX, bits);
				stream.WriteBits((uint)_moveY, bits);
			}
			// The indices use the shape's current widths, so each index has to fit the width set
			// by the most recent style arrays.
			if (_hasFillStyle0)
				stream.WriteBits(_fillStyle0, shape.nFillBits);
			if (_hasFillStyle1)
				stream.WriteBits(_fillStyle1, shape.nFillBits);
			if (_hasLineStyle)
				stream.WriteBits(_lineStyle, shape.nLineBits);
			if (_newStyles)
			{
				// Null arrays become empty ones, so a count of 0 is written. The bit stream is
				// flushed before the byte-based style arrays, and alpha applies only when the
				// shape is a ShapeWithStyle that supports it.
				FillStyle[] fills = _fillStyles == null ? new FillStyle[0] : _fillStyles;
				LineStyle[] lines = _lineStyles == null ? new LineStyle[0] : _lineStyles;
				stream.FlushBits();
				ShapeWithStyle.WriteStyles(stream, fills, lines, shape is ShapeWithStyle && ((ShapeWithStyle)shape)._supportAlpha);
				// The new widths are stored on the shape and written into the stream, so the
				// records that follow use them.
				shape.nFillBits = FSWFStream.MinBits((uint)fills.Length, 0);
				shape.nLineBits = FSWFStream.MinBits((uint)lines.Length, 0);
				stream.WriteBits(shape.nFillBits, 4);
				stream.WriteBits(shape.nLineBits, 4);
			}
		}
	}

	internal class ShapeRecEdgeStraight : ShapeRec
	{
		private int _dx, _dy;

		public ShapeRecEdgeStraight(int dx, int dy)
		{
			_dx = dx;
			_dy = dy;
		}

		internal override void WriteToSWFStream(FSWFStream stream, Shape shape)
		{
			// The width is at least 2 because the 4-bit field stores it minus 2. For example, a
			// delta of 1 still gets 2 bits.
			uint bits = Math.Max(Shape.SignedBits(_dx, _dy, 0, 0), 2);
			stream.WriteBits(1, 1);
			stream.WriteBits(1, 1);
			stream.WriteBits(bits - 2, 4);
			// When both deltas are nonzero, a general line writes both of them. Otherwise one
			// delta is written with a vertical flag: dx 0 and dy 40 gives vertical, while dx 5 and
			// dy 0 gives horizontal with dx written.
			if (_dx != 0 && _dy != 0)
			{
				stream.WriteBits(1, 1); // general line
				stream.WriteBits((uint)_dx, bits);
				stream.WriteBits((uint)_dy, bits);
			}
			else
			{
				stream.WriteBits(0, 1);
				stream.WriteBits(_dx == 0 ? 1u : 0u, 1); // vertical
				stream.WriteBits((uint)(_dx == 0 ? _dy : _dx), bits);
			}
		}
	}

	internal class ShapeRecEdgeCurved : ShapeRec
	{
		private int _controlDx, _controlDy, _anchorDx, _anchorDy;

		public ShapeRecEdgeCurved(int controlDx, int controlDy, int anchorDx, int anchorDy)
		{
			_controlDx = controlDx;
			_controlDy = controlDy;
			_anchorDx = anchorDx;
			_anchorDy = anchorDy;
		}

		internal override void WriteToSWFStream(FSWFStream stream, Shape shape)
		{
			// A curve writes 1 for an edge, then 0 for not straight, and all four deltas share one
			// width.
			uint bits = Math.Max(Shape.SignedBits(_controlDx, _controlDy, _anchorDx, _anchorDy), 2);
			stream.WriteBits(1, 1);
			stream.WriteBits(0, 1);
			stream.WriteBits(bits - 2, 4);
			stream.WriteBits((uint)_controlDx, bits);
			stream.WriteBits((uint)_controlDy, bits);
			stream.WriteBits((uint)_anchorDx, bits);
			stream.WriteBits((uint)_anchorDy, bits);
		}
	}

	internal class ShapeRecEnd : ShapeRec
	{
		internal override void WriteToSWFStream(FSWFStream stream, Shape shape)
		{
			// Six zero bits are a non-edge record with every flag clear, which marks the end of
			// the shape.
			stream.WriteBits(0, 6);
		}
	}
}
