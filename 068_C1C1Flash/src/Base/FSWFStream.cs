/*
 * Builds a byte stream bit by bit, highest bit first, with multi-byte integers stored low byte
 * first. Large byte arrays are not copied in; each is recorded at the byte offset reached when it
 * was added and spliced in only when the stream is dumped or appended to another one. Bits not yet
 * flushed are not part of the buffer, Size or any copy.
 */
using System;
using System.IO;
using System.Collections;

namespace C1.C1Flash.Base
{
	/// <summary>
	/// A block held outside the main stream; position is the byte offset where it is inserted on
	/// output.
	/// </summary>
	internal class LargeData
	{
		public uint position;
		public uint size;
		public byte[] data;

		public LargeData()
		{
		}
	}

	public class FSWFStream
	{

		/// <summary>
		/// Count of whole bytes written to _stream, large blocks excluded.
		/// </summary>
		internal uint _streamPos;
		internal MemoryStream _stream = new MemoryStream();
		/// <summary>
		/// Bits still free in _currentByte, filled from the high bit down; 8 means nothing is
		/// pending.
		/// </summary>
		internal int _bytePos = 8;                       //Byte Position	
		private byte _currentByte = 0;                     //Current Byte

		/// <summary>
		/// Entries stay in the order added, so their positions never decrease.
		/// </summary>
		internal ArrayList _largeDataList = new ArrayList();   //Large Data 

		public FSWFStream()
		{
		}

		/// <summary>
		/// Writes the low size bits of data, highest first, emitting a byte each time 8 bits are
		/// filled. Example from an empty byte: WriteBits(5, 3) gives 0xA0 with _bytePos 5.
		/// </summary>
		public void WriteBits(uint data, uint size)
		{
			int count = (int)size;
			while (count != 0)
			{
				if (count > _bytePos)
				{
					// Fill the rest of this byte with the top _bytePos of the remaining bits, then
					// continue with what is left.
					_currentByte |= (byte)(data << (32 - count) >> (32 - _bytePos));
					_stream.WriteByte(_currentByte);
					_streamPos++;
					count -= _bytePos;
					_currentByte = 0;
					_bytePos = 8;
				}
				else if (count <= _bytePos)
				{
					_currentByte |= (byte)(data << (32 - count) >> (32 - _bytePos));
					_bytePos -= count;
					count = 0;
					if (_bytePos == 0)
					{
						_stream.WriteByte(_currentByte);
						_streamPos++;
						_currentByte = 0;
						_bytePos = 8;
					}
				}
			}
		}

		/// <summary>
		/// Records the block at the current whole-byte offset, so Size grows but _stream does not.
		/// </summary>
		public void WriteLargeData(byte[] data, uint size)
		{
			LargeData ld = new LargeData();
			ld.position = _streamPos;
			ld.size = size;
			ld.data = data;
			_largeDataList.Add(ld);
		}

		//Write Left the bit in buffer out
		public void FlushBits()
		{
			if (_bytePos != 8)
			{
				_stream.WriteByte(_currentByte);
				_streamPos++;
				_currentByte = 0;
				_bytePos = 8;
			}
		}

		/// <summary>
		/// Goes through WriteBits, so the bytes need not be byte-aligned.
		/// </summary>
		public void WriteDWord(uint data)
		{
			uint nByteWrite = (data << 24)>>24;
			WriteBits(nByteWrite, 8);
			nByteWrite = (data << 16)>>24;
			WriteBits(nByteWrite, 8);
			nByteWrite = (data << 8)>>24;
			WriteBits(nByteWrite, 8);
			nByteWrite = data >> 24;
			WriteBits(nByteWrite, 8);
		}

		public void WriteWord(uint data)
		{
			uint nByteWrite = (data << 24)>>24;
			WriteBits(nByteWrite, 8);
			nByteWrite = (data << 16)>>24;
			WriteBits(nByteWrite, 8);
		}

		public void WriteByte(uint data)
		{
			uint nByteWrite = 0;
			nByteWrite = (data << 24)>>24;
			WriteBits(nByteWrite, 8);
		}

		public uint Size
		{
			get
			{
				uint ret = _streamPos;
				foreach (LargeData ld in _largeDataList)
				{
					ret += ld.size;
				}
				return ret;
			}
		}

		/// <summary>
		/// The buffer can be longer than the data, so readers stop at _streamPos.
		/// </summary>
		public byte[] GetBuffer()
		{
			return _stream.GetBuffer();
		}

		/// <summary>
		/// Copies the bytes between the source's blocks and re-registers each block at this
		/// stream's offset, keeping its place among the copied bytes.
		/// </summary>
		public void Append(FSWFStream srcStream)
		{
			int lastPos = 0;
			byte[] srcBuffer = srcStream.GetBuffer();
			int cnt = 0;
			foreach (LargeData ld in srcStream._largeDataList)
			{
				cnt = (int)(ld.position - lastPos);
				_stream.Write(srcBuffer, lastPos, cnt);
				_streamPos += (uint)cnt;
				WriteLargeData(ld.data, ld.size);
				lastPos = (int)ld.position;
			}
			cnt = (int)(srcStream._streamPos - lastPos);
			_stream.Write(srcBuffer, lastPos, cnt);
			_streamPos += (uint)cnt;
		}

		/// <summary>
		/// Interleaves bytes and blocks by position and returns the total, or -1 on any exception.
		/// Example: 10 bytes with a 100-byte block at 4 gives bytes 0 to 3, the block, bytes 4 to
		/// 9, returning 110.
		/// </summary>
		private int DoumpToStream(Stream stream)
		{
			int size = 0;
			try
			{
				int lastPos = 0;
				byte[] wrBuffer = _stream.GetBuffer();
				foreach (LargeData ld in _largeDataList)
				{
					if (ld.position > 0)
					{
						stream.Write(wrBuffer, lastPos, (int)ld.position - lastPos);
						size += ((int)ld.position - lastPos);
					}
					stream.Write(ld.data, 0, (int)ld.size);
					lastPos = (int)ld.position;
					size += (int)ld.size;
				}
				if (_streamPos > lastPos)
				{
					stream.Write(wrBuffer, lastPos, (int)_streamPos - lastPos);
					size += ((int)_streamPos - lastPos);
				}
			}
			catch(Exception)
			{
				return -1;
			}

			return size;
		}

		public int DumpToFile(string swfFile)
		{
			int size = 0;
			try
			{
				// FileMode.Create replaces any existing file.
				FileStream fs = File.Open(swfFile, FileMode.Create, FileAccess.Write, FileShare.Read);
				size = DoumpToStream(fs);			
				fs.Flush();
				fs.Close();
			}
			catch(Exception)
			{
				return -1;
			}
			return size;
		}

		public int DumpToMemory(MemoryStream stream)
		{
			return DoumpToStream(stream);
		}

		//Depended by FSWFTag
		//Construct a tag "Tag + Buffer"
		//and copy the data to stream
		internal void AppendTag(SWFTags tag, uint length, FSWFStream buffer)
		{
			// The tag code takes the upper 10 bits and the length the low 6; tag 9 with length 3
			// gives 0x243. Lengths above 62 store 0x3F and follow with a 32-bit length.
			ushort rc = (ushort)tag;
			uint lengthExtended = 0;
			bool bExtended = false;
			if (length > 62)
			{
				bExtended = true;
				lengthExtended = length;
				length = 0x3F;
			}
			else
			{
				bExtended = false;
			}

			ushort TagBuffer = (ushort)((rc << 6) | (ushort)length);
			WriteWord(TagBuffer);
			if (bExtended) WriteDWord(lengthExtended);
			if (buffer != null) Append(buffer);
		}

		//Spilt MatRect and ColorTransform Common codes
		public static uint MinBits(uint number, ushort sign)
		{
			// Zero needs only the sign bits. Example: 5 stops at i 3 because 8 > 5, giving 3 +
			// sign.
			if (number == 0) return sign;

			//Other case
			uint nTry = 1;
			uint i = 1;
			for(; i <= 32; i++)
			{
				nTry *= 2;
				if(nTry > number) break;
			}
			return i + sign;
		}
		//Spilt MatRect and ColorTransform Common codes
		public static uint MaxNum(int a, int b, int c, int d)
		{
			int i = Math.Abs(a);
			int j = Math.Abs(b);
			int k = Math.Abs(c);
			int l = Math.Abs(d);
			if (i > j)
			{
				if (i > k)
				{
					if (i > l)
						return (uint)i;
					else
						return (uint)l;
				}
				else
				{
					if (k > l)
						return (uint)k;
					else
						return (uint)l;
				}
			}
			else
			{
				if (j > k)
				{
					if (j > l)
						return (uint)j;
					else
						return (uint)l;
				}
				else
				{
					if (k > l)
						return (uint)k;
					else
						return (uint)l;
				}
			}
		}
	}
}
