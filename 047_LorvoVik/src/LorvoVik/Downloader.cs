/*
 * Downloads a URL into memory through WebRequest, calling the progress handler after each chunk.
 * The bytes go into an array of the announced size when the response gives its length, and into a
 * growing list otherwise. Stop, called from another thread, sets a volatile flag that the read
 * loop checks and aborts the pending request, so a blocked read ends in an exception that Download
 * reports as Aborted.
 */
using System;
using System.Collections;
using System.Net;

namespace LorvoVik
{
	/// <summary>
	/// Reports the bytes read so far and the total (-1 when the server does not tell it).
	/// </summary>
	public delegate void DownloadProgressHandler(long bytesRead, long totalBytes, object userData);

	/// <summary>
	/// Downloads a file (http, or a local path) into memory, reporting the progress; Stop ends
	/// the download from another thread.
	/// </summary>
	public class Downloader
	{
		/// <summary>
		/// Set only by Stop and not cleared, so a stopped instance reports Aborted from then on.
		/// </summary>
		private volatile bool _stopped;
		private DownloadInfo _info;

		public UpdateEngine.Result Download(string url, DownloadProgressHandler progress, object userData, out byte[] data)
		{
			data = null;
			DownloadInfo info = new DownloadInfo();
			info.ProgressCallback = progress;
			_info = info;
			try
			{
				info.Request = WebRequest.Create(url);
				if (_stopped)
					return UpdateEngine.Result.Aborted;
				using (WebResponse response = info.Request.GetResponse())
				using (info.ResponseStream = response.GetResponseStream())
				{
					// ContentLength is -1 when the server gives no length, which selects the list
					// buffer.
					info.dataLength = (int)response.ContentLength;
					info.useFastBuffers = info.dataLength >= 0;
					if (info.useFastBuffers)
						info.dataBufferFast = new byte[info.dataLength];
					else
						info.dataBufferSlow = new ArrayList();

					int read;
					while ((read = info.ResponseStream.Read(info.BufferRead, 0, info.BufferRead.Length)) > 0)
					{
						if (_stopped)
							return UpdateEngine.Result.Aborted;
						if (info.useFastBuffers)
							Array.Copy(info.BufferRead, 0, info.dataBufferFast, info.bytesProcessed, read);
						else
							for (int i = 0; i < read; i++)
								info.dataBufferSlow.Add(info.BufferRead[i]);
						info.bytesProcessed += read;
						if (info.ProgressCallback != null)
							info.ProgressCallback(info.bytesProcessed, info.dataLength, userData);
					}
				}
				// A stream that ends before the announced length is reported as an unexpected
				// error and no data is returned.
				if (info.useFastBuffers && info.bytesProcessed != info.dataLength)
					return new UpdateEngine.Result(UpdateEngine.Result.Unexpected.Message);
				data = info.useFastBuffers ? info.dataBufferFast : (byte[])info.dataBufferSlow.ToArray(typeof(byte));
				return UpdateEngine.Result.Success;
			}
			catch (Exception ex)
			{
				// An exception after Stop, such as one from the aborted request, counts as Aborted
				// rather than as an error.
				return _stopped ? UpdateEngine.Result.Aborted : new UpdateEngine.Result(ex.Message);
			}
		}

		public void Stop()
		{
			_stopped = true;
			DownloadInfo info = _info;
			if (info != null && info.Request != null)
				info.Request.Abort();
		}
	}
}
