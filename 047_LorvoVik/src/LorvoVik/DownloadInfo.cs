/*
 * Per-download state: a 1024-byte read buffer, the request and its response stream, a progress
 * callback, and received data held in either a byte array or a list.
 */
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Collections;
using System.Windows.Forms;

namespace LorvoVik
{
	public class DownloadInfo
	{
		const int BufferSize = 1024;
		public byte[] BufferRead;
		public bool useFastBuffers;
		public byte[] dataBufferFast;
		public ArrayList dataBufferSlow;
		public int dataLength;
		public int bytesProcessed;
		public WebRequest Request;
		public Stream ResponseStream;
		public DownloadProgressHandler ProgressCallback;
		public DownloadInfo()
		{
			BufferRead = new byte[BufferSize];
			Request = null;
			// -1 marks the total length as not yet known.
			dataLength = -1;
			bytesProcessed = 0;
			useFastBuffers = true;
		}
	}
}
