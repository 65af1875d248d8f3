/*
 * Builds a DefineBits tag from this definition's ID followed by the image bytes exactly as passed
 * in.
 */
namespace C1.C1Flash.Base
{
	internal class DTDefineBits : DefTag
	{
		byte[] _image;

		public DTDefineBits(byte[] image)
		{
			_image = image;
		}

		public override void WriteToSWFStream(FSWFStream stream)
		{
			FSWFStream dataStream = new FSWFStream();

			dataStream.WriteWord(this.ID);
			dataStream.WriteLargeData(_image,(uint)_image.Length);

			stream.AppendTag(SWFTags.DefineBits,dataStream.Size,dataStream);
		}
	}
}
