/*
 * Builds a RemoveObject tag: the character ID, then the depth, each as a word. Both values can be
 * changed through properties until the tag is written.
 */
namespace C1.C1Flash.Base
{
	internal class CTRemoveObject : CtrlTag
	{
		private ushort _characterID;
		private ushort _depth;

		public CTRemoveObject(ushort id,ushort depth)
		{
			_characterID = id;
			_depth = depth;
		}

		public ushort Depth
		{
			get{return _depth;}
			set{_depth = value;}
		}

		public ushort CharacterID
		{
			get{return _characterID;}
			set{_characterID = value;}
		}

		public override void WriteToSWFStream(FSWFStream stream)
		{
			FSWFStream dataStream = new FSWFStream();

			dataStream.WriteWord(_characterID);
			dataStream.WriteWord(_depth);

			stream.AppendTag(SWFTags.RemoveObject,dataStream.Size,dataStream);
		}
	}
}
