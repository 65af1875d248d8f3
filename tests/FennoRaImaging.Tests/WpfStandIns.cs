// Test helper, a stand-in for WPF's PresentationCore/PresentationFramework, which Mono lacks: only
// the members the bitmap's sources (part 077) use, so that its plain logic runs under Mono. The
// storyboard's duration passes at once (Begin raises Completed), so an animation runs through.
using System.Collections.Generic;
using System.IO;

namespace System.Windows
{
    public struct Duration
    {
        public Duration(TimeSpan time) { TimeSpan = time; }
        public TimeSpan TimeSpan { get; private set; }
    }

    public class Application
    {
        public static Application Current { get { return null; } }
        public static Resources.StreamResourceInfo GetResourceStream(Uri uri) { return null; }
    }

    public static class ApplicationExtensions
    {
        public static bool IsRunningOutOfBrowser(this Application application) { return false; }
        public static bool HasElevatedPermissions(this Application application) { return false; }
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public Stream Stream { get; set; }
    }
}

namespace System.Windows.Media
{
    public abstract class ImageSource { }
}

namespace System.Windows.Media.Animation
{
    public enum ClockState { Active, Filling, Stopped }

    public class Storyboard
    {
        ClockState _state = ClockState.Stopped;
        public event EventHandler Completed;
        public Duration Duration { get; set; }
        public ClockState GetCurrentState() { return _state; }
        public void Begin()
        {
            _state = ClockState.Active;
            Completed?.Invoke(this, EventArgs.Empty);
        }
        public void Stop() { _state = ClockState.Stopped; }
        public void Pause() { }
        public void Resume() { }
    }
}

namespace System.Windows.Media.Imaging
{
    public class WriteableBitmap
    {
        public int PixelWidth { get; set; }
        public int PixelHeight { get; set; }
        public int[] Buffer;
    }

    public static class BitmapExtensions
    {
        public static int[] Pixels(this WriteableBitmap bitmap) { return bitmap.Buffer; }
    }

    public abstract class BitmapEncoder { }

    public class JpegBitmapEncoder : BitmapEncoder { }
}

namespace FennoRa.Imaging
{
    // the framework's PNG and JPEG codecs are not under Mono
    internal static class FrameworkCodec
    {
        public static void Decode(C1Bitmap bmp, Stream stream) { throw new System.NotSupportedException(); }
        public static Stream Encode(C1Bitmap bmp, System.Windows.Media.Imaging.BitmapEncoder encoder) { throw new System.NotSupportedException(); }
    }

    // the image that the bitmap shows: keeps the PNG streams handed to it, so a test reads what is shown
    internal sealed class DisplayImage
    {
        public readonly List<byte[]> Shown = new List<byte[]>();

        public void SetSource(Stream stream)
        {
            Shown.Add(((MemoryStream)stream).ToArray());
        }

        public static implicit operator System.Windows.Media.ImageSource(DisplayImage image) { return null; }
    }
}
