/*
 * Holds an RGBA color transform with optional add and multiply terms and serializes it as a
 * bit-packed record. It works like the RGB-only transform, with alpha as a fourth channel. It can
 * fold in either another RGBA transform or an RGB-only one. A static factory builds an alpha-only
 * transform from an opacity.
 */
using System;

namespace C1.C1Flash.Base
{
	internal class FCXFormWithAlpha : FACXForm
	{
		/// <summary>
		/// Multiply terms are fixed-point values where 256 means 1.0; _nBits is the single width
		/// shared by all eight terms.
		/// </summary>
		private bool _hasAdd, _hasMult;
		private uint _nBits;
		private int _redMultTerm, _greenMultTerm, _blueMultTerm, _alphaMultTerm;
		private int _redAddTerm, _greenAddTerm, _blueAddTerm, _alphaAddTerm;

		#region ctor & properties
		public FCXFormWithAlpha(
			bool hasAdd, bool hasMult,
			int redAddTerm, int greenAddTerm, int blueAddTerm, int alphaAddTerm,
			int redMultTerm, int greenMultTerm, int blueMultTerm, int alphaMultTerm)
		{
			_hasAdd = hasAdd;
			_hasMult = hasMult;
			// Only multiply terms are clamped to 0..256; add terms are kept as passed.
			if (redMultTerm < 0) redMultTerm = 0;
			if (redMultTerm > 256) redMultTerm = 256;
			if (greenMultTerm < 0) greenMultTerm = 0;
			if (greenMultTerm > 256) greenMultTerm = 256;
			if (blueMultTerm < 0) blueMultTerm = 0;
			if (blueMultTerm > 256) blueMultTerm = 256;
			if (alphaMultTerm < 0) alphaMultTerm = 0;
			if (alphaMultTerm > 256) alphaMultTerm = 256;
			_redMultTerm = redMultTerm;
			_greenMultTerm = greenMultTerm;
			_blueMultTerm = blueMultTerm;
			_alphaMultTerm = alphaMultTerm;
			_redAddTerm = redAddTerm;
			_greenAddTerm = greenAddTerm;
			_blueAddTerm = blueAddTerm;
			_alphaAddTerm = alphaAddTerm;
			_nBits = MinBits();
		}
		private uint MinBits()
		{
			// Combines the largest multiply value and the largest add value through MaxNum, so one
			// width is derived for all eight fields.
			uint m1 = FSWFStream.MaxNum(_redMultTerm, _greenMultTerm, _blueMultTerm, _alphaMultTerm);
			uint m2 = FSWFStream.MaxNum(_redAddTerm, _greenAddTerm, _blueAddTerm, _alphaAddTerm);
			uint m = FSWFStream.MaxNum((int)m1, (int)m2, 0, 0);
			return FSWFStream.MinBits(m, 1);
		}
		/// <summary>
		/// True when every enabled group holds neutral values: 0 for add terms and 256 for multiply
		/// terms.
		/// </summary>
		public bool IsIdentity
		{
			get
			{
				if (_hasAdd)
				{
					if (_redAddTerm != 0 ||
						_greenAddTerm != 0 ||
						_blueAddTerm != 0 ||
						_alphaAddTerm != 0) return false;
				}
				if (_hasMult)
				{
					if (_redMultTerm != 256 ||
						_greenMultTerm != 256 ||
						_blueMultTerm != 256 ||
						_alphaMultTerm != 256) return false;
				}
				return true;
			}
		}
		#endregion ctor & properties

		public void Multiply(FCXFormWithAlpha xform)
		{
			if (xform == null) return;
			// multiply alpha terms
			if (xform._hasAdd)
			{
				// Adding turns the add group on even if this transform had it off, so its zero
				// terms take on the other transform's values.
				_hasAdd = true;
				_redAddTerm += xform._redAddTerm;
				_greenAddTerm += xform._greenAddTerm;
				_blueAddTerm += xform._blueAddTerm;
				_alphaAddTerm += xform._alphaAddTerm;
			}
			if (xform._hasMult)
			{
				_hasMult = true;
				// Fixed-point product: for example 256 * 128 / 256 = 128, which keeps a 50% factor
				// unchanged.
				_redMultTerm = _redMultTerm * xform._redMultTerm / 256;
				_greenMultTerm = _greenMultTerm * xform._greenMultTerm / 256;
				_blueMultTerm = _blueMultTerm * xform._blueMultTerm / 256;
				_alphaMultTerm = _alphaMultTerm * xform._alphaMultTerm / 256;
			}
			_nBits = MinBits();
		}
		/// <summary>
		/// Composes only the red, green and blue terms; the alpha add and multiply terms keep their
		/// current values.
		/// </summary>
		public void Multiply(FCXForm xform)
		{
			if (xform == null) return;
			if (xform._hasAdd)
			{
				_hasAdd = true;
				_redAddTerm += xform._redAddTerm;
				_greenAddTerm += xform._greenAddTerm;
				_blueAddTerm += xform._blueAddTerm;
			}
			if (xform._hasMult)
			{
				_hasMult = true;
				_redMultTerm = _redMultTerm * xform._redMultTerm / 256;
				_greenMultTerm = _greenMultTerm * xform._greenMultTerm / 256;
				_blueMultTerm = _blueMultTerm * xform._blueMultTerm / 256;
			}
			// The width is recomputed because the add terms may have grown.
			_nBits = MinBits();
		}
		public override void WriteToSWFStream(FSWFStream stream)
		{
			stream.WriteBits((_hasAdd ? 1u : 0u), 1);
			stream.WriteBits((_hasMult ? 1u : 0u), 1);
			// Layout: add flag, multiply flag, 4-bit width, multiply terms (R, G, B, A) when
			// enabled, then add terms (R, G, B, A) when enabled.
			stream.WriteBits(_nBits, 4);
			if (_hasMult)
			{
				stream.WriteBits((uint)_redMultTerm, _nBits);
				stream.WriteBits((uint)_greenMultTerm, _nBits);
				stream.WriteBits((uint)_blueMultTerm, _nBits);
				stream.WriteBits((uint)_alphaMultTerm, _nBits);
			}

			if (_hasAdd)
			{
				stream.WriteBits((uint)_redAddTerm, _nBits);
				stream.WriteBits((uint)_greenAddTerm, _nBits);
				stream.WriteBits((uint)_blueAddTerm, _nBits);
				stream.WriteBits((uint)_alphaAddTerm, _nBits);
			}
			stream.FlushBits();
		}

		/// <summary>
		/// Builds a transform that scales only alpha. Opacity 0.5 gives v256 = 128, and 0.001 gives
		/// 0, which is raised to 1.
		/// </summary>
		internal static FCXFormWithAlpha CreateTransparentMatrix(double opacity)
		{
            if (opacity < 0 || opacity > 1.0)
            {
                throw new ArgumentOutOfRangeException("Opacity", C1.Util.Localization.C1Localizer.GetString("Value should between 0.00 and 1.00."));
            }
			// Full opacity needs no transform and returns null; the Multiply overloads ignore a
			// null argument.
			if (opacity == 1d) return null;
			int v256 = (int)(256 * opacity);
			// Even opacity 0 keeps a multiply of 1, not 0.
			if (v256 < 1) v256 = 1;
			FCXFormWithAlpha xForm = new FCXFormWithAlpha(
				false, true,
				0, 0, 0, 0,
				256, 256, 256, v256);

			return xForm;
		}
	}
}
