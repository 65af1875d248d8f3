/*
 * Holds one button state entry (character, layer, transform and color transform) and writes it as
 * a flags byte, then the ids and transforms. The flags byte holds four zero bits followed by the
 * hit, down, over and up bits.
 */
namespace C1.C1Flash.Base
{
	internal class FButtonRecord : IFSerialize
	{
		private bool _hit;

		private bool _down;

		private bool _over;

		private bool _up;

		private ushort _layer;

		private FMatrix _matrix;

		private FACXForm _colorTransform;

		private ushort _characterID;

		public FButtonRecord(bool up, bool over, bool down, bool hit, ushort characterID, ushort layer, FMatrix matrix, FACXForm colorTransform)
		{
			this._up = up;
			this._over = over;
			this._down = down;
			this._hit = hit;
			this._characterID = characterID;
			this._layer = layer;
			this._matrix = matrix;
			this._colorTransform = colorTransform;
		}

		public void WriteToSWFStream(FSWFStream stream)
		{
			stream.WriteBits((uint)0, 4);
			stream.WriteBits((uint)(this._hit ? 1 : 0), 1);
			stream.WriteBits((uint)(this._down ? 1 : 0), 1);
			stream.WriteBits((uint)(this._over ? 1 : 0), 1);
			stream.WriteBits((uint)(this._up ? 1 : 0), 1);
			stream.WriteWord(this._characterID);
			stream.WriteWord(this._layer);
			// The matrix and color transform must not be null, because both are written
			// unconditionally.
			this._matrix.WriteToSWFStream(stream);
			this._colorTransform.WriteToSWFStream(stream);
		}
	}
}
