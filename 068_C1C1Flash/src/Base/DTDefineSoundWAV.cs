using System;
using System.IO;
using System.Text;

namespace C1.C1Flash.Base
{
	/// <summary>
	/// An event sound read from a PCM wave file. The samples are kept uncompressed, in the
	/// wave file's little-endian order, so the ADPCM level asked for is not applied.
	/// </summary>
	internal class DTDefineSoundWAV : DTDefineSound
	{
		public DTDefineSoundWAV(Stream stream, SDNCompLevel compLevel)
		{
			BinaryReader br = new BinaryReader(stream);
			if (Encoding.ASCII.GetString(br.ReadBytes(4)) != "RIFF")
				throw new ArgumentException("Not a wave file.");
			br.ReadInt32();
			if (Encoding.ASCII.GetString(br.ReadBytes(4)) != "WAVE")
				throw new ArgumentException("Not a wave file.");

			WaveFormat wf = new WaveFormat();
			while (_pcmData == null)
			{
				string chunk = Encoding.ASCII.GetString(br.ReadBytes(4));
				int size = br.ReadInt32();
				if (chunk == "fmt ")
				{
					wf.wFormatTag = (SNDFormat)br.ReadUInt16();
					wf.nChannels = br.ReadUInt16();
					wf.nSamplesPerSec = br.ReadUInt32();
					wf.nAvgBytesPerSec = br.ReadUInt32();
					wf.nBlockAlign = br.ReadUInt16();
					wf.wBitsPerSample = br.ReadUInt16();
					br.ReadBytes(size - 16 + (size & 1));
				}
				else if (chunk == "data")
					_pcmData = br.ReadBytes(size);
				else
					br.ReadBytes(size + (size & 1));
			}
			// wave format tag 1 is PCM
			if ((int)wf.wFormatTag != 1 || wf.nBlockAlign == 0)
				throw new ArgumentException("Only PCM wave files are supported.");

			_soundData.Format = SNDFormat.NoComp;
			_soundData.Rate = wf.nSamplesPerSec <= 5512 ? SNDRate.Snd5k
				: wf.nSamplesPerSec <= 11025 ? SNDRate.Snd11k
				: wf.nSamplesPerSec <= 22050 ? SNDRate.Snd22k : SNDRate.Snd44k;
			_soundData.Size = wf.wBitsPerSample == 8 ? SNDSize.Snd8Bit : SNDSize.Snd16Bit;
			_soundData.Type = wf.nChannels == 1 ? SNDType.Mono : SNDType.Stereo;
			_soundData.SampleCount = _pcmData.Length / wf.nBlockAlign;
			_soundData.Data = _pcmData;
			_soundData.DataSize = _pcmData.Length;
		}
	}
}
