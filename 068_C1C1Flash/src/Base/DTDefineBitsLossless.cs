/*
 * Compresses an optional color table and the image data once, at construction, through
 * C1ZStreamWriter. It then writes them in a DefineBitsLossless tag, or a DefineBitsLossless2 tag
 * when alpha is on. The two subclasses only fix that alpha choice.
 */
using System.IO;
using C1.C1Zip;

namespace C1.C1Flash.Base
{
	internal class DTDefineBitsLosslessBase : DefTag
	{
		private BMPFormat _format;
		private ushort _width;
		private ushort _height;
		private int _colorTableCount;
		private bool _alpha;
		private byte[] _compressed;

		public DTDefineBitsLosslessBase(BMPFormat format,ushort width,ushort height,byte[] colorTableData,byte[] imageData, bool alpha)
		{
			_format = format;
			_width = width;
			_height = height;
			_alpha = alpha;
			_colorTableCount = 0;
			// Table entries are 4 bytes with alpha and 3 without; 768 table bytes without alpha
			// give 256 entries, later written as 255.
			int colorTableSize = alpha?(4):(3);

			if(colorTableData!= null)
				_colorTableCount = colorTableData.Length/colorTableSize;
           
			MemoryStream ms = new MemoryStream();
			C1ZStreamWriter zs = new C1ZStreamWriter(ms);
			BinaryWriter bw = new BinaryWriter(zs);
			if(_colorTableCount>0)
				bw.Write(colorTableData);
			bw.Write(imageData);
			// Closing the writer also closes the compressing stream before the bytes are taken.
			// MemoryStream.ToArray still works after the stream is closed.
			bw.Flush();
			bw.Close();

			_compressed = ms.ToArray();
		}

		public override void WriteToSWFStream(FSWFStream stream)
		{
			FSWFStream dataStream = new FSWFStream();

			dataStream.WriteWord(ID);
			dataStream.WriteByte((uint)_format);
			dataStream.WriteWord((uint)_width);
			dataStream.WriteWord((uint)_height);
			// The count byte holds the number of entries minus one, and it is left out entirely
			// when there is no table.
			if(_colorTableCount > 0)
				dataStream.WriteByte((uint)(_colorTableCount-1));
			dataStream.WriteLargeData(_compressed,(uint)_compressed.Length);

			if(_alpha)
				stream.AppendTag(SWFTags.DefineBitsLossless2,dataStream.Size,dataStream);
			else
				stream.AppendTag(SWFTags.DefineBitsLossless,dataStream.Size,dataStream);
		}
	}

	internal class DTDefineBitsLossless : DTDefineBitsLosslessBase
	{
		public DTDefineBitsLossless(BMPFormat format,ushort width,ushort height,
			byte[] colorTableData,byte[] imageData) : 
			base(format,width,height,colorTableData,imageData,false)
		{

		}
	}

	internal class DTDefineBitsLossless2 : DTDefineBitsLosslessBase
	{
		public DTDefineBitsLossless2(BMPFormat format,ushort width,ushort height,
			byte[] colorTableData,byte[] imageData) : 
			base(format,width,height,colorTableData,imageData,true)
		{

		}
	}
}
