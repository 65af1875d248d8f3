/*
 * Holds a rectangle as its minimum and maximum coordinates, converts to and from
 * System.Drawing.Rectangle, and writes the bit-packed SWF form.
 */
using System.Drawing;

namespace C1.C1Flash.Base
{
	/// <summary>
	/// The SWF RECT record, in twips.
	/// </summary>
	internal class FRect : IFSerialize
	{
		private int _xMin, _yMin, _xMax, _yMax;

		public FRect(int xMin, int yMin, int xMax, int yMax)
		{
			_xMin = xMin;
			_yMin = yMin;
			_xMax = xMax;
			_yMax = yMax;
		}

		public FRect(Rectangle rect) : this(rect.Left, rect.Top, rect.Right, rect.Bottom)
		{
		}

		public int XMin { get { return _xMin; } }
		public int YMin { get { return _yMin; } }
		public int XMax { get { return _xMax; } }
		public int YMax { get { return _yMax; } }
		public int Width { get { return _xMax - _xMin; } }
		public int Height { get { return _yMax - _yMin; } }

		public Rectangle ToRectangle()
		{
			return Rectangle.FromLTRB(_xMin, _yMin, _xMax, _yMax);
		}

		public void WriteToSWFStream(FSWFStream stream)
		{
			// One bit width serves all four values and is taken from the largest of them by
			// magnitude; they go out as x-min, x-max, y-min, y-max, not in the constructor's
			// order.
			uint bits = FSWFStream.MinBits(FSWFStream.MaxNum(_xMin, _xMax, _yMin, _yMax), 1);
			stream.WriteBits(bits, 5);
			stream.WriteBits((uint)_xMin, bits);
			stream.WriteBits((uint)_xMax, bits);
			stream.WriteBits((uint)_yMin, bits);
			stream.WriteBits((uint)_yMax, bits);
			stream.FlushBits();
		}
	}
}
