/*
 * Holds a 2D affine transform as six integers, composes two transforms with Multiply and writes
 * the bit-packed SWF form, in which the scale and rotate parts are optional and each part uses the
 * narrowest bit width that holds its values.
 */
namespace C1.C1Flash.Base
{
	/// <summary>
	/// The SWF MATRIX record: scale and rotate/skew terms in 16.16 fixed point, translation in
	/// twips. A point maps to (x * scaleX + y * rotateSkew1 + translateX,
	/// x * rotateSkew0 + y * scaleY + translateY).
	/// </summary>
	internal class FMatrix : IFSerialize
	{
		/// <summary>
		/// 0x10000 is 1.0 in 16.16 fixed point, so the parameterless constructor gives the identity
		/// matrix that IsIdentity tests for.
		/// </summary>
		internal int _scaleX = 0x10000;
		internal int _scaleY = 0x10000;
		internal int _rotateSkew0;
		internal int _rotateSkew1;
		internal int _translateX;
		internal int _translateY;

		public FMatrix()
		{
		}

		public FMatrix(int scaleX, int scaleY, int rotateSkew0, int rotateSkew1, int translateX, int translateY)
		{
			_scaleX = scaleX;
			_scaleY = scaleY;
			_rotateSkew0 = rotateSkew0;
			_rotateSkew1 = rotateSkew1;
			_translateX = translateX;
			_translateY = translateY;
		}

		public bool IsIdentity
		{
			get
			{
				return _scaleX == 0x10000 && _scaleY == 0x10000 && _rotateSkew0 == 0 && _rotateSkew1 == 0
					&& _translateX == 0 && _translateY == 0;
			}
		}

		/// <summary>
		/// Appends the given matrix: the result maps a point through this matrix, then through
		/// the given one.
		/// </summary>
		public void Multiply(FMatrix m)
		{
			// Each term is one Mul; the translation is mapped through the given matrix's linear
			// part and then offset by its own translation, so two pure translations simply add.
			int a = Mul(_scaleX, m._scaleX) + Mul(_rotateSkew0, m._rotateSkew1);
			int b = Mul(_scaleX, m._rotateSkew0) + Mul(_rotateSkew0, m._scaleY);
			int c = Mul(_rotateSkew1, m._scaleX) + Mul(_scaleY, m._rotateSkew1);
			int d = Mul(_rotateSkew1, m._rotateSkew0) + Mul(_scaleY, m._scaleY);
			int tx = Mul(_translateX, m._scaleX) + Mul(_translateY, m._rotateSkew1) + m._translateX;
			int ty = Mul(_translateX, m._rotateSkew0) + Mul(_translateY, m._scaleY) + m._translateY;
			_scaleX = a;
			_rotateSkew0 = b;
			_rotateSkew1 = c;
			_scaleY = d;
			_translateX = tx;
			_translateY = ty;
		}

		private static int Mul(int value, int fixedValue)
		{
			// The 64-bit product keeps two 16.16 values from overflowing before the shift:
			// Mul(0x18000, 0x20000), 1.5 times 2.0, gives 0x30000, which is 3.0. With a twip value
			// on the left the result stays in twips.
			return (int)(((long)value * fixedValue) >> 16);
		}

		public void WriteToSWFStream(FSWFStream stream)
		{
			// Scale is flagged only when it differs from 1.0; an unflagged scale reads back as
			// 1.0, and an unflagged rotate part reads back as 0.
			bool hasScale = _scaleX != 0x10000 || _scaleY != 0x10000;
			stream.WriteBits(hasScale ? 1u : 0u, 1);
			if (hasScale)
			{
				uint bits = FSWFStream.MinBits(FSWFStream.MaxNum(_scaleX, _scaleY, 0, 0), 1);
				stream.WriteBits(bits, 5);
				stream.WriteBits((uint)_scaleX, bits);
				stream.WriteBits((uint)_scaleY, bits);
			}
			bool hasRotate = _rotateSkew0 != 0 || _rotateSkew1 != 0;
			stream.WriteBits(hasRotate ? 1u : 0u, 1);
			if (hasRotate)
			{
				uint bits = FSWFStream.MinBits(FSWFStream.MaxNum(_rotateSkew0, _rotateSkew1, 0, 0), 1);
				stream.WriteBits(bits, 5);
				stream.WriteBits((uint)_rotateSkew0, bits);
				stream.WriteBits((uint)_rotateSkew1, bits);
			}
			uint translateBits = _translateX == 0 && _translateY == 0
				? 0 : FSWFStream.MinBits(FSWFStream.MaxNum(_translateX, _translateY, 0, 0), 1);
			stream.WriteBits(translateBits, 5);
			stream.WriteBits((uint)_translateX, translateBits);
			stream.WriteBits((uint)_translateY, translateBits);
			stream.FlushBits();
		}
	}
}
