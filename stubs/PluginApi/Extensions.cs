// Stand-in for members of the browser plug-in's types that WPF's types of the same name lack, as
// extension methods (and static helpers where the plug-in's member is static). Where the plug-in
// member is a property, the call site reads it as a method: bitmap.Pixels(), e.PlatformKeyCode(),
// Application.Current.Host(), Application.Current.RootVisual(), Application.Current.IsRunningOutOfBrowser().
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace System.Windows.Media.Imaging
{
	/// <summary>The plug-in's bitmap members: loading from a stream, the pixel buffer, rendering elements.</summary>
	public static class BitmapExtensions
	{
		private static readonly ConditionalWeakTable<WriteableBitmap, int[]> Buffers = new ConditionalWeakTable<WriteableBitmap, int[]>();

		/// <summary>Loads the image from a stream (read at once, so the stream may be closed after).</summary>
		public static void SetSource(this BitmapImage image, Stream stream)
		{
			image.BeginInit();
			image.CacheOption = BitmapCacheOption.OnLoad;
			image.StreamSource = stream;
			image.EndInit();
		}

		/// <summary>
		/// The bitmap's pixels as premultiplied ARGB, one int each, row by row (the bitmap is 32 bits a
		/// pixel). Changes show once <see cref="Invalidate"/> is called.
		/// </summary>
		public static int[] Pixels(this WriteableBitmap bitmap)
		{
			return Buffers.GetValue(bitmap, b =>
			{
				var pixels = new int[b.PixelWidth * b.PixelHeight];
				b.CopyPixels(pixels, b.PixelWidth * 4, 0);
				return pixels;
			});
		}

		/// <summary>Shows the changes made to <see cref="Pixels"/> and by <see cref="Render"/>.</summary>
		public static void Invalidate(this WriteableBitmap bitmap)
		{
			int[] pixels;
			if (Buffers.TryGetValue(bitmap, out pixels))
				bitmap.WritePixels(new Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight), pixels, bitmap.PixelWidth * 4, 0);
		}

		/// <summary>Draws an element (through the transform, if any) over the bitmap's pixels.</summary>
		public static void Render(this WriteableBitmap bitmap, UIElement element, Transform transform)
		{
			bitmap.Invalidate();
			var target = new RenderTargetBitmap(bitmap.PixelWidth, bitmap.PixelHeight, 96, 96, PixelFormats.Pbgra32);
			var visual = new DrawingVisual();
			using (DrawingContext dc = visual.RenderOpen())
			{
				dc.DrawImage(bitmap, new Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight));
				if (transform != null)
					dc.PushTransform(transform);
				dc.DrawRectangle(new VisualBrush(element), null, new Rect(element.RenderSize));
			}
			target.Render(visual);
			target.CopyPixels(bitmap.Pixels(), bitmap.PixelWidth * 4, 0);
		}
	}
}

namespace System.Windows.Media
{
	/// <summary>The plug-in's hit test in host coordinates (a static member of its VisualTreeHelper).</summary>
	public static class VisualTreeHelperExtensions
	{
		/// <summary>The elements of the subtree under a point of the root visual, topmost first, their ancestors included.</summary>
		public static IEnumerable<UIElement> FindElementsInHostCoordinates(Point intersectingPoint, UIElement subtree)
		{
			subtree = subtree ?? Application.Current.RootVisual();
			Point point = Root(subtree).TransformToDescendant(subtree).Transform(intersectingPoint);
			return FindElements(subtree, new PointHitTestParameters(point));
		}

		/// <summary>The elements of the subtree that meet a rectangle of the root visual, topmost first, their ancestors included.</summary>
		public static IEnumerable<UIElement> FindElementsInHostCoordinates(Rect intersectingRect, UIElement subtree)
		{
			subtree = subtree ?? Application.Current.RootVisual();
			Rect rect = Root(subtree).TransformToDescendant(subtree).TransformBounds(intersectingRect);
			return FindElements(subtree, new GeometryHitTestParameters(new RectangleGeometry(rect)));
		}

		private static Visual Root(Visual visual)
		{
			for (DependencyObject parent = VisualTreeHelper.GetParent(visual); parent is Visual; parent = VisualTreeHelper.GetParent(parent))
				visual = (Visual)parent;
			return visual;
		}

		private static List<UIElement> FindElements(UIElement subtree, HitTestParameters parameters)
		{
			var elements = new List<UIElement>();
			VisualTreeHelper.HitTest(subtree, null, result =>
			{
				for (DependencyObject d = result.VisualHit; d != null; d = VisualTreeHelper.GetParent(d))
				{
					var element = d as UIElement;
					if (element != null && !elements.Contains(element))
						elements.Add(element);
					if (d == subtree)
						break;
				}
				return HitTestResultBehavior.Continue;
			}, parameters);
			return elements;
		}
	}
}

namespace System.Windows.Controls
{
	/// <summary>The plug-in's MediaElement.SetSource.</summary>
	public static partial class MediaElementExtensions
	{
		/// <summary>Plays media given as a stream: WPF's media element plays files, so the stream is saved to one.</summary>
		public static void SetSource(this MediaElement media, Stream stream)
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".media");
			using (FileStream file = File.Create(path))
				stream.CopyTo(file);
			media.Source = new Uri(path);
		}
	}
}

namespace System.Windows.Input
{
	/// <summary>The plug-in's KeyEventArgs.PlatformKeyCode.</summary>
	public static class KeyEventArgsExtensions
	{
		/// <summary>The key's virtual-key code.</summary>
		public static int PlatformKeyCode(this KeyEventArgs e)
		{
			return KeyInterop.VirtualKeyFromKey(e.Key == Key.System ? e.SystemKey : e.Key);
		}
	}
}

namespace System.Windows
{
	/// <summary>The plug-in's Application.RootVisual, Host, IsRunningOutOfBrowser and HasElevatedPermissions.</summary>
	public static class ApplicationExtensions
	{
		private static readonly ConditionalWeakTable<Application, SilverlightHost> Hosts = new ConditionalWeakTable<Application, SilverlightHost>();

		/// <summary>The root element of the application's user interface: the main window's content.</summary>
		public static UIElement RootVisual(this Application application)
		{
			Window window = application.MainWindow;
			return window == null ? null : window.Content as UIElement ?? window;
		}

		/// <summary>Whether the application runs outside a browser: a WPF application always does.</summary>
		public static bool IsRunningOutOfBrowser(this Application application)
		{
			return true;
		}

		/// <summary>Whether the application may use the machine beyond the plug-in's sandbox: a WPF application runs with the user's rights.</summary>
		public static bool HasElevatedPermissions(this Application application)
		{
			return true;
		}

		/// <summary>The host of the application's user interface: its main window.</summary>
		public static SilverlightHost Host(this Application application)
		{
			return Hosts.GetValue(application, a => new SilverlightHost(a));
		}
	}
}

namespace System.Windows.Interop
{
	/// <summary>The host that shows the application: its content area and its settings.</summary>
	public sealed class SilverlightHost
	{
		internal SilverlightHost(Application application)
		{
			Content = new Content(application);
			Settings = new Settings();
		}

		public Content Content { get; private set; }

		public Settings Settings { get; private set; }
	}

	/// <summary>The area of the main window that shows the application.</summary>
	public sealed class Content
	{
		private readonly Application _application;

		internal Content(Application application)
		{
			_application = application;
		}

		private FrameworkElement Root
		{
			get { return _application.RootVisual() as FrameworkElement; }
		}

		public double ActualWidth
		{
			get { return Root == null ? 0 : Root.ActualWidth; }
		}

		public double ActualHeight
		{
			get { return Root == null ? 0 : Root.ActualHeight; }
		}

		/// <summary>Whether the main window fills the screen without a frame; setting it raises <see cref="FullScreenChanged"/>.</summary>
		public bool IsFullScreen
		{
			get
			{
				Window window = _application.MainWindow;
				return window != null && window.WindowStyle == WindowStyle.None && window.WindowState == WindowState.Maximized;
			}
			set
			{
				Window window = _application.MainWindow;
				if (window == null || value == IsFullScreen)
					return;
				window.WindowState = WindowState.Normal;
				window.WindowStyle = value ? WindowStyle.None : WindowStyle.SingleBorderWindow;
				window.WindowState = value ? WindowState.Maximized : WindowState.Normal;
				if (FullScreenChanged != null)
					FullScreenChanged(this, EventArgs.Empty);
			}
		}

		public event EventHandler FullScreenChanged;
	}

	/// <summary>How the host draws the application.</summary>
	public sealed class Settings
	{
		/// <summary>Whether the application draws into the page without a window of its own: never in a WPF window.</summary>
		public bool Windowless
		{
			get { return false; }
		}

		/// <summary>Whether the graphics card draws (render tier above 0).</summary>
		public bool EnableGPUAcceleration
		{
			get { return (RenderCapability.Tier >> 16) > 0; }
		}
	}
}
