/*
 * Tracks pending asynchronous downloads. GenerateWebClient raises Count before starting a read,
 * the caller's handler lowers it, and OnAllRequestsCompleted raises the event only at zero.
 */
using System;
using System.Net;

namespace FennoRa.RichTextBox.PdfFilter
{
	internal class WebClientManager
	{
		internal event EventHandler AllRequestsCompleted;
		internal int Count { get; set; }

		internal void GenerateWebClient(Uri uri, Action<object, OpenReadCompletedEventArgs> handler)
		{
			WebClient wc = new WebClient();
			Count++;
			wc.OpenReadCompleted += (s, e) =>
			{
				if (handler != null) handler(s, e);
			};
			wc.OpenReadAsync(uri);
		}

		internal virtual void OnAllRequestsCompleted(object sender, EventArgs e)
		{
			if (Count == 0 && AllRequestsCompleted != null)
				AllRequestsCompleted(this, e);
		}
	}
}
