using System.Collections;
using System.IO;
using C1.C1Zip;

namespace C1.C1Flash.Base
{
	/// <summary>
	/// The tags of a movie in play order, and the writer of the SWF file: a compressed (CWS)
	/// movie of version 6, the first version whose strings are UTF-8 and whose files are
	/// compressed with zlib.
	/// </summary>
	internal class FObjCollection
	{
		internal const byte Version = 6;

		/// <summary>
		/// The last character ID given out; IDs start at 1. The count is shared by every movie and
		/// not reset, so movies built at the same time never give one ID twice.
		/// </summary>
		internal static ushort _characterID;
		private static readonly object _idLock = new object();

		private ArrayList _objs = new ArrayList();

		internal static ushort CreateID()
		{
			lock (_idLock)
				return ++_characterID;
		}

		public void AddFObj(FObj obj)
		{
			_objs.Add(obj);
		}

		public void CreateMovie(string fileName, int width, int height, float frameRate)
		{
			using (FileStream fs = File.Open(fileName, FileMode.Create, FileAccess.Write, FileShare.Read))
				WriteMovie(fs, width, height, frameRate);
		}

		public void CreateMovie(MemoryStream stream, int width, int height, float frameRate)
		{
			WriteMovie(stream, width, height, frameRate);
		}

		private void WriteMovie(Stream output, int width, int height, float frameRate)
		{
			ushort frameCount = 0;
			foreach (FObj obj in _objs)
			{
				CtrlTag tag = obj as CtrlTag;
				if (tag != null && tag.IsShowFrame())
					frameCount++;
			}

			FSWFStream body = new FSWFStream();
			new FRect(0, 0, width, height).WriteToSWFStream(body);
			body.WriteWord((uint)(frameRate * 256)); // 8.8 fixed point
			body.WriteWord(frameCount);
			foreach (FObj obj in _objs)
				obj.WriteToSWFStream(body);
			body.AppendTag(SWFTags.End, 0, null);
			MemoryStream raw = new MemoryStream();
			body.DumpToMemory(raw);

			// the header, then the rest of the file compressed; the length is that of the
			// uncompressed file
			BinaryWriter bw = new BinaryWriter(output);
			bw.Write(new byte[] { (byte)'C', (byte)'W', (byte)'S', Version });
			bw.Write((uint)(8 + raw.Length));
			bw.Flush();
			C1ZStreamWriter zip = new C1ZStreamWriter(output);
			raw.WriteTo(zip);
			zip.Flush();
		}
	}
}
