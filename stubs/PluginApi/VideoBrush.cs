// Stand-in for the browser plug-in's VideoBrush, which paints with the video of a media element. WPF
// paints an element through a VisualBrush, and its brushes cannot be derived from: this one becomes
// a visual brush of its element where a Brush is wanted.
using System.Windows.Controls;

namespace System.Windows.Media
{
	public sealed class VideoBrush
	{
		private MediaElement _source;

		public Stretch Stretch { get; set; } = Stretch.Fill;

		public void SetSource(MediaElement source)
		{
			_source = source;
		}

		public static implicit operator Brush(VideoBrush brush)
		{
			return brush == null ? null : new VisualBrush(brush._source) { Stretch = brush.Stretch };
		}
	}
}
