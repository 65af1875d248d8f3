namespace C1.C1Flash.Base
{
	/// <summary>
	/// Announces the streaming sound of the timeline: the playback format (rate, size and type
	/// bits as <see cref="DTDefineSound.Format"/> packs them), the stream's compression and its
	/// sample count.
	/// </summary>
	internal class DTSoundStreamHead : CtrlTag
	{
		private byte _format;
		private SNDType _type;
		private ushort _sampleCount;

		public DTSoundStreamHead(byte format, SNDType type, ushort sampleCount)
		{
			_format = format;
			_type = type;
			_sampleCount = sampleCount;
		}

		public override void WriteToSWFStream(FSWFStream stream)
		{
			FSWFStream dataStream = new FSWFStream();
			uint format = (uint)((_format & 0x0E) | (int)_type);
			dataStream.WriteByte(format);
			dataStream.WriteBits((uint)SNDFormat.NoComp, 4);
			dataStream.WriteBits(format, 4);
			dataStream.WriteWord(_sampleCount);
			stream.AppendTag(SWFTags.SoundStreamHead, dataStream.Size, dataStream);
		}
	}
}
