/*
 * Writes a DefineBitsJPEG3 tag: the ID, a 32-bit offset to the alpha data, the JPEG bytes wrapped
 * as in DTDefineBitsJPEG2, then the alpha bytes.
 */
namespace C1.C1Flash.Base
{
	internal class DTDefineBitsJPEG3 : DefTag
	{
		byte[] _JPEGStream;
		byte[] _alphaStream;

		public DTDefineBitsJPEG3(byte[] JPEGStream,byte[] alphaStream)
		{
			_JPEGStream = JPEGStream;
			_alphaStream = alphaStream;
		}

		public override void WriteToSWFStream(FSWFStream stream)
		{
			FSWFStream dataStream = new FSWFStream();
			
			//write id
			dataStream.WriteWord(ID);

			// The offset covers the four bytes before and the two after the JPEG data; a 1000-byte
			// stream gives 1006.
			uint alphaOffset = (uint)_JPEGStream.Length + 6;
			dataStream.WriteDWord(alphaOffset);

			dataStream.WriteByte(0xFF);
			dataStream.WriteByte(0xD9);
			dataStream.WriteByte(0xFF);
			dataStream.WriteByte(0xD8);

			dataStream.WriteLargeData(_JPEGStream,(uint)_JPEGStream.Length);
			dataStream.WriteByte(0xFF);
			dataStream.WriteByte(0xD9);
			
			dataStream.WriteLargeData(_alphaStream,(uint)_alphaStream.Length);

			stream.AppendTag(SWFTags.DefineBitsJPEG3,dataStream.Size,dataStream);
		}
	}
}
