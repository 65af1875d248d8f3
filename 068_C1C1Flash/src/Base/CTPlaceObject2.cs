/*
 * Builds a PlaceObject2 tag. The body starts with a byte of eight one-bit flags, then the depth,
 * then only the optional fields whose flags are set, in a fixed order. The name, matrix and color
 * transform flags come from whether those fields are null. The other four flags come from the
 * constructor's booleans, so each of those booleans must match the value it guards.
 */
namespace C1.C1Flash.Base
{
	internal class CTPlaceObject2 : CtrlTag
	{
		private bool _hasClipDepth;
		private bool _hasRatio;
		private bool _hasCharID;
		private bool _hasMove;
		private ushort _depth;
		private ushort _characterID;
		private FMatrix _matrix;
		private FCXFormWithAlpha _colorTransform;
		private ushort _ratio;
		private FString _name;
		private ushort _clipDepth;

		public CTPlaceObject2(bool hasClipDepth,bool hasRatio,bool hasChar,bool hasMove,
			ushort depth,ushort characterID,FMatrix matrix,
			FCXFormWithAlpha colorTransform,ushort ratio,FString name,ushort clipDepth)
		{
			_hasClipDepth = hasClipDepth;
			_hasRatio = hasRatio;
			_hasCharID = hasChar;
			_hasMove = hasMove;
			_depth = depth;
			_characterID = characterID;
			_matrix = matrix;
			_colorTransform = colorTransform;
			_ratio = ratio;
			_name = name;
			_clipDepth = clipDepth;
		}

		public ushort ID
		{
			get{return _characterID;} 
		}

		public ushort Depth
		{
			get{return _depth;}
			set{_depth = value;}
		}

		/// <summary>
		/// Only fills an empty slot; a transform given at construction or by an earlier call is
		/// kept.
		/// </summary>
		internal void ApplyColorTransform(FCXFormWithAlpha cform)
		{
			if(_colorTransform == null)
				_colorTransform = cform;
		}

		public override void WriteToSWFStream(FSWFStream stream)
		{
			FSWFStream dataStream = new FSWFStream();

			// The first bit is always zero, so no clip actions are ever encoded.
			dataStream.WriteBits(0,1);
			dataStream.WriteBits((uint)(_hasClipDepth?1:0),1);
			dataStream.WriteBits((uint)(_name == null?0:1),1);
			dataStream.WriteBits((uint)(_hasRatio?1:0),1);
			dataStream.WriteBits((uint)(_colorTransform == null?0:1),1);
			dataStream.WriteBits((uint)(_matrix == null?0:1),1);
			dataStream.WriteBits((uint)(_hasCharID?1:0),1);
			dataStream.WriteBits((uint)(_hasMove?1:0),1);

			dataStream.WriteWord(_depth);
			// The optional fields follow in the reverse of the flag order, from character ID to
			// clip depth. Both orders must stay in step.
			if(_hasCharID)
				dataStream.WriteWord(_characterID);

			// The matrix flag is set whenever a matrix is given, so an identity matrix is written too.
			if(_matrix != null)
				_matrix.WriteToSWFStream(dataStream);

			if(_colorTransform != null)
				_colorTransform.WriteToSWFStream(dataStream);

			if(_hasRatio)
				dataStream.WriteWord(_ratio);
			
			if(_name != null)
				_name.WriteToSWFStream(dataStream);

			if(_hasClipDepth)
				dataStream.WriteWord(_clipDepth);

			stream.AppendTag(SWFTags.PlaceObject2,dataStream.Size,dataStream);
		}
	}
}
