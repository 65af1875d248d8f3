/*
 * Builds a PlaceObject tag: the character ID and depth as words, then the matrix, then an optional
 * color transform. All of it goes into a scratch stream whose size becomes the tag length.
 */
using System;

namespace C1.C1Flash.Base
{
	internal class CTPlaceObject : CtrlTag
	{
		private ushort _characterID;
		private ushort _depth;
		FMatrix _matrix;
		FCXForm _colorTransform;

		public CTPlaceObject(ushort characterID,ushort depth,FMatrix matrix,FCXForm colorTransform)
		{
			if(matrix == null)
				throw new ArgumentNullException();

			_characterID = characterID;
			_depth = depth;
			_matrix = matrix;
			_colorTransform = colorTransform;
		}

		public override void WriteToSWFStream(FSWFStream stream)
		{
			FSWFStream dataStream = new FSWFStream();

			dataStream.WriteWord(_characterID);

			dataStream.WriteWord(_depth);

			_matrix.WriteToSWFStream(dataStream);

			// Nothing marks a missing color transform, so only the tag length tells the two forms
			// apart.
			if(_colorTransform != null)
				_colorTransform.WriteToSWFStream(dataStream);
			
			stream.AppendTag(SWFTags.PlaceObject,dataStream.Size,dataStream);
		}

	}
}
