/*
 * Builds a RemoveObject2 tag whose whole body is one word, the depth; no character ID is written.
 */
namespace C1.C1Flash.Base
{
	internal class CTRemoveObject2 : CtrlTag
	{
		private ushort _depth;

		public CTRemoveObject2(ushort depth)
		{
			_depth = depth;
		}

		public ushort Depth
		{
			get{return _depth;}
			set{_depth = value;}
		}

		public override void WriteToSWFStream(FSWFStream stream)
		{
			FSWFStream dataStream = new FSWFStream();

			dataStream.WriteWord(_depth);

			stream.AppendTag(SWFTags.RemoveObject2,dataStream.Size,dataStream);
		}
	}
}
