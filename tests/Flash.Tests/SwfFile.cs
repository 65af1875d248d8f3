using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace C1.Tests
{
	/// <summary>
	/// Reads back a SWF file as a player does: the header, the inflated body, the frame count
	/// and the tags.
	/// </summary>
	class SwfFile
	{
		public string Signature;
		public int Version;
		public uint Length;
		public byte[] Body; // the file after its 8 byte header, inflated
		public int FrameCount;
		public List<KeyValuePair<int, byte[]>> Tags = new List<KeyValuePair<int, byte[]>>();

		public SwfFile(byte[] file)
		{
			Signature = System.Text.Encoding.ASCII.GetString(file, 0, 3);
			Version = file[3];
			Length = BitConverter.ToUInt32(file, 4);
			Body = file;
			if (Signature == "CWS")
				Body = Inflate(file, 8);
			else
				Body = new ArraySegment<byte>(file, 8, file.Length - 8).ToArray();

			int rectBits = Body[0] >> 3;
			int pos = (5 + 4 * rectBits + 7) / 8 + 2; // frame size, frame rate
			FrameCount = BitConverter.ToUInt16(Body, pos);
			pos += 2;
			while (pos < Body.Length)
			{
				int header = BitConverter.ToUInt16(Body, pos);
				pos += 2;
				int length = header & 0x3F;
				if (length == 0x3F)
				{
					length = BitConverter.ToInt32(Body, pos);
					pos += 4;
				}
				Tags.Add(new KeyValuePair<int, byte[]>(header >> 6, new ArraySegment<byte>(Body, pos, length).ToArray()));
				pos += length;
			}
		}

		public int[] TagCodes
		{
			get { return Tags.ConvertAll(t => t.Key).ToArray(); }
		}

		/// <summary>
		/// The data of a zlib stream that starts at the given offset of a file or tag: the two byte
		/// zlib header is skipped, the framework inflates the rest.
		/// </summary>
		public static byte[] Inflate(byte[] bytes, int offset)
		{
			using (DeflateStream inflate = new DeflateStream(new MemoryStream(bytes, offset + 2, bytes.Length - offset - 2), CompressionMode.Decompress))
			using (MemoryStream data = new MemoryStream())
			{
				inflate.CopyTo(data);
				return data.ToArray();
			}
		}

		/// <summary>
		/// The tag body of a DefineShape3 after its character ID and bounds, where the fill
		/// styles begin, with the bounds (xmin, xmax, ymin, ymax).
		/// </summary>
		public static byte[] ShapeStyles(byte[] tag, out int[] bounds)
		{
			int bits = tag[2] >> 3;
			bounds = new int[4];
			int bit = 2 * 8 + 5;
			for (int i = 0; i < 4; i++)
			{
				int v = 0;
				for (int j = 0; j < bits; j++, bit++)
					v = (v << 1) | ((tag[bit >> 3] >> (7 - (bit & 7))) & 1);
				bounds[i] = v >= 1 << (bits - 1) ? v - (1 << bits) : v;
			}
			int start = (bit + 7) / 8;
			return new ArraySegment<byte>(tag, start, tag.Length - start).ToArray();
		}
	}
}
