/*
 * Holds an RGB color transform made of optional add terms and optional multiply terms, and
 * serializes it as a bit-packed record. The constructor clamps the multiply terms and computes one
 * shared bit width. Multiply folds another transform into this one and recomputes that width.
 * WriteToSWFStream writes the two flags, then the width, then the enabled term groups.
 */
namespace C1.C1Flash.Base
{
	internal class FCXForm : FACXForm
	{
		// if have multiply term, 0 ~ 256.
		// 0 ~ 256 => 0.0 ~ 1.0 => 0.0 ~ 100.0%.
		internal bool _hasAdd, _hasMult;
		/// <summary>
		/// Bit width used for every term written; it must be recomputed whenever a term changes, as
		/// the constructor and Multiply both do.
		/// </summary>
		private uint _nBits;
		internal int _redMultTerm, _greenMultTerm, _blueMultTerm;
		internal int _redAddTerm, _greenAddTerm, _blueAddTerm;

		public FCXForm(
			bool hasAdd, bool hasMult,
			int redAddTerm, int greenAddTerm, int blueAddTerm,
			int redMultTerm, int greenMultTerm, int blueMultTerm)
		{
			_hasAdd = hasAdd;
			_hasMult = hasMult;
			// Only multiply terms are clamped to 0..256; add terms are stored as given, negative
			// values included.
			if (redMultTerm < 0) redMultTerm = 0;
			if (redMultTerm > 256) redMultTerm = 256;
			if (greenMultTerm < 0) greenMultTerm = 0;
			if (greenMultTerm > 256) greenMultTerm = 256;
			if (blueMultTerm < 0) blueMultTerm = 0;
			if (blueMultTerm > 256) blueMultTerm = 256;
			_redMultTerm = redMultTerm;
			_greenMultTerm = greenMultTerm;
			_blueMultTerm = blueMultTerm;
			_redAddTerm = redAddTerm;
			_greenAddTerm = greenAddTerm;
			_blueAddTerm = blueAddTerm;
			_nBits = MinBits();
		}
		private uint MinBits()
		{
			// Folds all six terms through two MaxNum calls, the first result feeding the second,
			// so one width is derived for every field written.
			uint n = FSWFStream.MaxNum(
				_redMultTerm, _greenMultTerm, _blueMultTerm,
				_redAddTerm);
			n = FSWFStream.MaxNum(
				_greenAddTerm, _blueAddTerm, (int)n, 0);
			return FSWFStream.MinBits(n, 1);
		}

		/// <summary>
		/// True when each enabled group holds its neutral values: 0 for add terms and 256 (1.0) for
		/// multiply terms; a disabled group never breaks identity.
		/// </summary>
		public bool IsIdentity
		{
			get
			{
				if (_hasAdd)
				{
					if (_redAddTerm != 0 ||
						_greenAddTerm != 0 ||
						_blueAddTerm != 0) return false;
				}
				if (_hasMult)
				{
					if (_redMultTerm != 256 ||
						_greenMultTerm != 256 ||
						_blueMultTerm != 256) return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Adds the add terms and multiplies the multiply terms in place; _nBits is recomputed
		/// afterwards.
		/// </summary>
		public void Multiply(FCXForm xform)
		{
			// A null argument leaves this transform unchanged.
			if (xform == null) return;
			if (xform._hasAdd)
			{
				_hasAdd = true;
				// Add terms simply sum and stay unclamped, so they can grow past what the width
				// allowed before MinBits runs again.
				_redAddTerm += xform._redAddTerm;
				_greenAddTerm += xform._greenAddTerm;
				_blueAddTerm += xform._blueAddTerm;
			}
			if (xform._hasMult)
			{
				_hasMult = true;
				// Multiply terms compose as fixed-point products scaled by 256; for example 128 *
				// 128 / 256 = 64, so 50% of 50% gives 25%. Integer division truncates.
				_redMultTerm = _redMultTerm * xform._redMultTerm / 256;
				_greenMultTerm = _greenMultTerm * xform._greenMultTerm / 256;
				_blueMultTerm = _blueMultTerm * xform._blueMultTerm / 256;
			}
			_nBits = MinBits();
		}

		public override void WriteToSWFStream(FSWFStream stream)
		{
			stream.WriteBits((_hasAdd ? 1u : 0u), 1);
			stream.WriteBits((_hasMult ? 1u : 0u), 1);
			// The width itself takes four bits, written before any term.
			stream.WriteBits(_nBits, 4);
			// Multiply terms go before add terms, even though the add flag is written first.
			if (_hasMult)
			{
				stream.WriteBits((uint)_redMultTerm, _nBits);
				stream.WriteBits((uint)_greenMultTerm, _nBits);
				stream.WriteBits((uint)_blueMultTerm, _nBits);
			}

			if (_hasAdd)
			{
				stream.WriteBits((uint)_redAddTerm, _nBits);
				stream.WriteBits((uint)_greenAddTerm, _nBits);
				stream.WriteBits((uint)_blueAddTerm, _nBits);
			}
			stream.FlushBits();
		}
	}
}
