/*
 * Writes a GetURL action. The URL and window strings go into a scratch stream first, so that their
 * combined byte size can come before them as the length word.
 */
namespace C1.C1Flash.Base
{
	public class FActionGetURL : FActionRecord
	{
		private FString _url;

		private FString _window;

		public FActionGetURL(string url) : this(url, null) {}

		public FActionGetURL(string url, string window) : base()
		{
			// A null URL or window becomes empty, so both strings are always written.
			if (url == null) {
				url = "";
			}
			if (window == null) {
				window = "";
			}
			this._url = new FString(url, true);
			this._window = new FString(window, true);
		}

		public override void WriteToSWFStream(FSWFStream stream)
		{
			FSWFStream fSWFStreams = new FSWFStream();
			this._url.WriteToSWFStream(fSWFStreams);
			this._window.WriteToSWFStream(fSWFStreams);
			stream.WriteByte((uint)FActions.GetURL);
			stream.WriteWord(fSWFStreams.Size);
			stream.Append(fSWFStreams);
		}
	}
}
