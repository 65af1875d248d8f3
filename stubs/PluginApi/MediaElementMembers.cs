// Stand-in for the browser plug-in's MediaElement members that WPF's lacks: its state, the marker
// event and the buffering time. The call site reads them as extension methods
// (media.CurrentState(), media.AddMarkerReached(h)) and names the attached property's owner.
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace System.Windows.Controls
{
	public static partial class MediaElementExtensions
	{
		private class Playback
		{
			public TimeSpan Position;
		}

		private static readonly ConditionalWeakTable<MediaElement, Playback> Playbacks = new ConditionalWeakTable<MediaElement, Playback>();
		private static readonly ConditionalWeakTable<TimelineMarkerRoutedEventHandler, EventHandler<MediaScriptCommandRoutedEventArgs>> Markers = new ConditionalWeakTable<TimelineMarkerRoutedEventHandler, EventHandler<MediaScriptCommandRoutedEventArgs>>();

		/// <summary>
		/// The element's state, as the plug-in reports it: WPF's element does not tell it, so it is read
		/// from what the element shows: buffering; playing while its position moves between two
		/// questions; else paused, or stopped at the start.
		/// </summary>
		public static MediaElementState CurrentState(this MediaElement media)
		{
			if (media.IsBuffering)
				return MediaElementState.Buffering;
			Playback playback = Playbacks.GetOrCreateValue(media);
			TimeSpan position = media.Position;
			bool moved = position != playback.Position;
			playback.Position = position;
			if (moved)
				return MediaElementState.Playing;
			return position == TimeSpan.Zero ? MediaElementState.Stopped : MediaElementState.Paused;
		}

		/// <summary>The plug-in's MarkerReached: WPF raises the markers of a media file as script commands.</summary>
		public static void AddMarkerReached(this MediaElement media, TimelineMarkerRoutedEventHandler handler)
		{
			media.ScriptCommand += Markers.GetValue(handler, h => (s, e) => h(s, new TimelineMarkerRoutedEventArgs()));
		}

		public static void RemoveMarkerReached(this MediaElement media, TimelineMarkerRoutedEventHandler handler)
		{
			EventHandler<MediaScriptCommandRoutedEventArgs> forward;
			if (Markers.TryGetValue(handler, out forward))
				media.ScriptCommand -= forward;
		}

		/// <summary>How much media the plug-in buffers before it plays: WPF's element has no such setting, so the time is only kept.</summary>
		public static readonly DependencyProperty BufferingTimeProperty =
			DependencyProperty.RegisterAttached("BufferingTime", typeof(TimeSpan), typeof(MediaElementExtensions), new PropertyMetadata(TimeSpan.FromSeconds(5)));

		public static TimeSpan GetBufferingTime(DependencyObject media)
		{
			return (TimeSpan)media.GetValue(BufferingTimeProperty);
		}

		public static void SetBufferingTime(DependencyObject media, TimeSpan value)
		{
			media.SetValue(BufferingTimeProperty, value);
		}
	}
}
