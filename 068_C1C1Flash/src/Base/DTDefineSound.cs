/*
 * Writes a DefineSound tag from an attached SoundData: the ID, one byte of packed format bits, the
 * sample count, then the raw data. _soundData must be set before any member is used.
 */
using System;

namespace C1.C1Flash.Base
{
	internal class DTDefineSound : DefTag
	{
		internal SoundData _soundData;
		internal byte[] _pcmData;

		public DTDefineSound()
		{
		}

		public int SampleCount
		{
			get{return _soundData.SampleCount;}
		}

		public int Format
		{
			// Packs rate, size and type into three bits; rate 3, size 1 and type 1 give 12 | 2 | 1
			// = 15.
			get{return ((int)_soundData.Rate << 2)|((int)_soundData.Size<<1)|((int)_soundData.Type);}
		}

		public SNDType SoundType
		{
			get
			{
				return _soundData.Type;
			}
		}

		public override void WriteToSWFStream(FSWFStream stream)
		{
			FSWFStream s = new FSWFStream();

			//write data
			s.WriteWord(ID);
			s.WriteBits((uint)_soundData.Format,4);
			s.WriteBits((uint)_soundData.Rate,2);
			s.WriteBits((uint)_soundData.Size,1);
			s.WriteBits((uint)_soundData.Type,1);
			s.WriteDWord((uint)_soundData.SampleCount);
			s.WriteLargeData(_soundData.Data,(uint)_soundData.DataSize);

			stream.AppendTag(SWFTags.DefineSound,s.Size,s);
		}
	}
}
