// Stand-in for browser plug-in media and font types that WPF lacks: the media element's states and
// marker event (System.Windows.Media) and a font given as a stream (System.Windows.Documents).
using System.IO;

namespace System.Windows.Media
{
	/// <summary>The states of a media element (those that the parts ask about).</summary>
	public enum MediaElementState
	{
		Buffering,
		Playing,
		Paused,
		Stopped,
	}

	/// <summary>The reaching of a named point in time of a media file.</summary>
	public class TimelineMarkerRoutedEventArgs : RoutedEventArgs
	{
	}

	/// <summary>Handles the reaching of a media marker.</summary>
	public delegate void TimelineMarkerRoutedEventHandler(object sender, TimelineMarkerRoutedEventArgs e);
}

namespace System.Windows.Documents
{
	/// <summary>A font file given as a stream, for text elements that draw with an embedded font.</summary>
	public class FontSource
	{
		public FontSource(Stream stream)
		{
			if (stream == null) throw new ArgumentNullException("stream");
			Stream = stream;
		}

		public Stream Stream { get; private set; }
	}
}
