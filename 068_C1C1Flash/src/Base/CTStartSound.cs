/*
 * Builds a StartSound tag: the sound's ID as a word, then the bytes the sound info object writes
 * for itself.
 */
namespace C1.C1Flash.Base
{
	internal class CTStartSound : CtrlTag
	{
		private ushort _soundID;
		private FSoundInfo _soundInfo;

		public CTStartSound(ushort id,FSoundInfo si)
		{
			_soundID = id;
			_soundInfo = si;
		}

		public override void WriteToSWFStream(FSWFStream stream)
		{
			FSWFStream dataStream = new FSWFStream();

			dataStream.WriteWord(_soundID);
			_soundInfo.WriteToSWFStream(dataStream);

			stream.AppendTag(SWFTags.StartSound,dataStream.Size,dataStream);
		}
	}
}
