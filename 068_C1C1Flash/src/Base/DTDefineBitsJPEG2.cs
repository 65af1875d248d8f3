/*
 * Holds JPEG bytes taken from an array, a JPEG-format Image or a file. It writes them as a
 * DefineBitsJPEG2 tag, wrapped in fixed bytes.
 */
using System;
using System.Drawing.Imaging;
using System.Text;
using System.IO;

namespace C1.C1Flash.Base
{
	internal class DTDefineBitsJPEG2 : DefTag
	{
		byte[] _JPEGStream;

		public DTDefineBitsJPEG2(byte[] jpegStream)
		{
			_JPEGStream = jpegStream;
		}

		public DTDefineBitsJPEG2(System.Drawing.Image img)
		{
			// Only images whose raw format is JPEG are accepted. The stored bytes come from
			// Image.Save in that format, not from the image's source data.
			if(!img.RawFormat.Equals(ImageFormat.Jpeg))
				throw new ArgumentException(C1.Util.Localization.C1Localizer.GetString("Not a JPEG image."));

			MemoryStream memStream = new MemoryStream();

			img.Save(memStream,img.RawFormat);

			byte[] stream = memStream.ToArray();

			_JPEGStream = stream;

			memStream.Close();
		}

		public DTDefineBitsJPEG2(string jpegFileName)
		{
			FileStream fs = File.Open(jpegFileName,FileMode.Open,FileAccess.Read,FileShare.Read);

			// Seeking to the end returns the file length, which sizes the buffer for one read of
			// the whole file.
			int length = (int)fs.Seek(0,SeekOrigin.End);

			fs.Seek(0,SeekOrigin.Begin);

			byte[] jpg = new byte[length];

			fs.Read(jpg,0,length);

			_JPEGStream = jpg;

			fs.Close();
		}

		public override void WriteToSWFStream(FSWFStream stream)
		{
			FSWFStream dataStream = new FSWFStream();

			//write id
			dataStream.WriteWord(ID);

			// The body is the ID, four fixed bytes, the JPEG data, then the first two of those
			// bytes again; DTDefineBitsJPEG3 uses the same wrapping.
			dataStream.WriteByte(0xFF);
			dataStream.WriteByte(0xD9);
			dataStream.WriteByte(0xFF);
			dataStream.WriteByte(0xD8);

			dataStream.WriteLargeData(_JPEGStream,(uint)_JPEGStream.Length);
			dataStream.WriteByte(0xFF);
			dataStream.WriteByte(0xD9);

			//append to tag
			stream.AppendTag(SWFTags.DefineBitsJPEG2,dataStream.Size,dataStream);
		}
	}
}
