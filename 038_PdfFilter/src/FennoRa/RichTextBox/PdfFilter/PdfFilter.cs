/*
 * Lays out a rich-text document as page visuals and draws each visual onto a PDF, one page at a
 * time. PrintDocument shrinks the PDF page by the margins, asks the view manager to paint the
 * pages at that size in pixels, and then calls Walk on each page, starting at the top-left margin.
 * Walk recurses through Canvas children, adding up their offsets in points, and turns text blocks,
 * lines, borders, rectangles and images into PDF drawing calls. Remote images are downloaded
 * through a shared WebClientManager. Its Count holds the number of pending downloads, and the
 * completion handler runs once that count is zero.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Windows.Shapes;
using FennoRa.Pdf;
using Pen = FennoRa.Pdf.Pen;
using DashStyle = FennoRa.Pdf.DashStyle;
using FennoRa.RichTextBox.Documents;
using System.Text.RegularExpressions;

namespace FennoRa.RichTextBox.PdfFilter
{
	public static class PdfFilter
	{
		/// <summary>
		/// Print document as PDF
		/// </summary>
		/// <param name="document">C1Document content to be exported</param>
		/// <param name="pdf">C1PDF instance</param>
		/// <param name="marginInPoints">Page margins in PDF points</param>
		/// <param name="handler">Event handler when export is complete</param>
		/// <returns>True if PDF document was created. False otherwise.</returns>
		public static bool PrintDocument(C1Document document, C1PdfDocument pdf, Thickness marginInPoints, Action<object, EventArgs> handler = null)
		{
			// Count starts at zero and goes up with each remote image download that Walk starts.
			// The handler runs only when Count is back at zero.
			var wcm = new WebClientManager() {Count = 0};
			wcm.AllRequestsCompleted += (s, e) =>
			{
				if (handler != null) handler(s, e);
			};
			var vm = new C1RichTextViewManager() { Document = document };
			var size = pdf.PageSize;
			// Example: a 612 by 792 point page with 72 point margins on every side leaves a 468 by
			// 648 point area for layout.
			size.Width -= marginInPoints.Left + marginInPoints.Right;
			size.Height -= marginInPoints.Top + marginInPoints.Bottom;
			// The view manager measures in pixels, so the point size is converted before painting;
			// each item of the result is one page.
			var pages = vm.OfflinePaint(C1PdfDocumentBase.ToPixels(size));
			var pageEnumerator = pages.GetEnumerator();
			// An empty page sequence returns false, and the handler is never called.
			if (!pageEnumerator.MoveNext()) return false;
			while (true)
			{
				var page = pageEnumerator.Current;
				Walk(page, pdf, new Point(marginInPoints.Left, marginInPoints.Top), wcm);
				if (!pageEnumerator.MoveNext()) break;
				// NewPage is called only between pages, so no blank page follows the last one.
				pdf.NewPage();
			}
			// If no download was started, the handler runs here, synchronously; otherwise the last
			// download callback raises it.
			if (wcm.Count == 0) wcm.OnAllRequestsCompleted(null, EventArgs.Empty);
			return true;
		}

		/// <summary>
		/// point is the element's top-left corner in PDF points and already includes the margin and
		/// every enclosing Canvas offset. An element of any type not matched below is skipped,
		/// along with its children.
		/// </summary>
		private static void Walk(UIElement element, C1PdfDocument pdf, Point point, WebClientManager wcm)
		{
			if (element is TextBlock)
			{
				var tb = (TextBlock)element;
				pdf.DrawString(tb, new Rect(point, C1PdfDocumentBase.ToPoints(new Size(tb.ActualWidth, tb.ActualHeight))));
				return;
			}

			if (element is Canvas)
			{
				var panel = (Canvas)element;
				foreach (UIElement child in panel.Children)
				{
					// Canvas offsets are in pixels and are converted to points before they are
					// added to the parent's position, so offsets accumulate through nested
					// canvases.
					var relpoint = new Point(point.X + C1PdfDocumentBase.ToPoints(Canvas.GetLeft(child)), point.Y + C1PdfDocumentBase.ToPoints(Canvas.GetTop(child)));
					Walk(child, pdf, relpoint, wcm);
				}
				return;
			}

			if (element is Line)
			{
				var line = (Line)element;
				var pen = new Pen(GetColor(line.Stroke), C1PdfDocumentBase.ToPoints(line.StrokeThickness));
				if (line.StrokeDashArray.Count > 0)
				{
					// The dash offset is converted to points, but the dash array entries are
					// copied as they are.
					pen.DashOffset = C1PdfDocumentBase.ToPoints(line.StrokeDashOffset);
					pen.DashStyle = DashStyle.Custom;
					pen.DashPattern = line.StrokeDashArray.ToArray();
				}
				pdf.DrawLine(pen, point.X + C1PdfDocumentBase.ToPoints(line.X1), point.Y + C1PdfDocumentBase.ToPoints(line.Y1), point.X + C1PdfDocumentBase.ToPoints(line.X2), point.Y + C1PdfDocumentBase.ToPoints(line.Y2));
				return;
			}

			if (element is Border)
			{
				var b = (Border)element;
				var rect = new Rect(point, C1PdfDocumentBase.ToPoints(new Size(b.Width, b.Height)));
				// Only the top-left corner radius is read, and it is used for both dimensions of
				// every rounded corner.
				var size = C1PdfDocumentBase.ToPoints(new Size(b.CornerRadius.TopLeft, b.CornerRadius.TopLeft));
				// The rectangle is moved in by half the left and top border thickness, and its
				// size shrinks by half of left plus right and of top plus bottom. Example: 2 pixel
				// borders move X by 1 pixel's worth of points and reduce the width by 2 pixels'
				// worth.
				rect.X += C1PdfDocumentBase.ToPoints(b.BorderThickness.Left) / 2;
				rect.Y += C1PdfDocumentBase.ToPoints(b.BorderThickness.Top) / 2;
				rect.Width -= C1PdfDocumentBase.ToPoints(b.BorderThickness.Left + b.BorderThickness.Right) / 2;
				rect.Height -= C1PdfDocumentBase.ToPoints(b.BorderThickness.Top + b.BorderThickness.Bottom) / 2;
				pdf.FillRectangle(GetColor(b.Background), rect, size);
				// The outline pen uses only the top thickness, and the outline is drawn only when
				// that thickness is above zero.
				if (b.BorderThickness.Top > 0)
				{
					var pen = new Pen(GetColor(b.BorderBrush), C1PdfDocumentBase.ToPoints(b.BorderThickness.Top));
					pdf.DrawRectangle(pen, rect, size);
				}
				return;
			}

			if (element is Rectangle)
			{
				var rect = (Rectangle)element;
				var rectf = new Rect(point, C1PdfDocumentBase.ToPoints(new Size(rect.Width, rect.Height)));
				// default(Size) passes zero corner radii, which gives square corners.
				pdf.FillRectangle(GetColor(rect.Fill), rectf, default(Size));
				return;
			}

			if (element is ContentPresenter)
			{
				var cp = (ContentPresenter)element;
				// The content may be a bitmap itself or an Image whose Source is a bitmap; any
				// other content draws nothing.
				var bs = cp.Content as BitmapSource;
				if (bs == null)
				{
					var img = cp.Content as Image;
					if (img != null) bs = img.Source as BitmapSource;
				}
				if (bs != null)
				{
					try
					{
						// A bitmap whose width and height are both zero has not loaded yet, so its
						// source is loaded here before drawing.
						if (bs.PixelHeight == 0 && bs.PixelWidth == 0)
						{
							var bi = bs as BitmapImage;
							if (bi != null)
							{
								var uri = bi.UriSource;
								// A local file is read directly only when the application runs out
								// of browser with elevated permissions.
								if (uri.IsAbsoluteUri && uri.Scheme == "file" && Application.Current != null && Application.Current.IsRunningOutOfBrowser() && Application.Current.HasElevatedPermissions())
									using (var teFile = File.OpenRead(uri.LocalPath))
										bi.SetSource(teFile);
								else if (!uri.IsAbsoluteUri)
								{
									// A relative URI without a ";component/" prefix is rewritten
									// to point into the running application's assembly by its
									// short name. Example: "img/a.png" becomes
									// "/Name;component/img/a.png".
									if (!Regex.Match(uri.ToString(), @"^/.*?;component/").Success)
										uri = new Uri(string.Format("/{0};component/{1}", Application.Current.GetType().Assembly.FullName.Split(',')[0], uri), UriKind.Relative);
									var sri = Application.GetResourceStream(uri);
									if (sri != null) bi.SetSource(sri.Stream);
								}
								else
								{
									// A remote image is drawn later, when its download completes,
									// on the page that it was laid out on.
									var pageIndex = pdf.CurrentPageIndex;
									// The callback switches CurrentPageIndex to the page captured
									// above, draws at the saved point and then restores the page.
									// Count is decremented whether or not the download succeeded,
									// and completion is checked after that.
									wcm.GenerateWebClient(uri, (s, e) =>
									{
										if (!e.Cancelled && e.Error == null)
										{
											bi.SetSource(e.Result);
											var current = pdf.CurrentPageIndex;
											pdf.CurrentPageIndex = pageIndex;
											DrawImage(bs, pdf, point);
											pdf.CurrentPageIndex = current;
										}
										wcm.Count--;
										wcm.OnAllRequestsCompleted(null, EventArgs.Empty);
									});
									// Returning here skips the DrawImage call below, which would
									// otherwise draw the bitmap before its data arrives.
									return;
								}
							}
						}
						DrawImage(bs, pdf, point);
					}
					catch
					{
						//Catch any image drawing errors.
					}
				}
				return;
			}
		}

		/// <summary>
		/// A gradient brush is reduced to one averaged colour; any other brush, null included,
		/// gives Transparent.
		/// </summary>
		private static Color GetColor(Brush br)
		{
			var solid = br as SolidColorBrush;
			if (solid != null) return solid.Color;
			var linear = br as LinearGradientBrush;
			if (linear != null) return GetColor(linear.GradientStops);
			var radial = br as RadialGradientBrush;
			if (radial != null) return GetColor(radial.GradientStops);
			return Colors.Transparent;
		}

		/// <summary>
		/// Each channel is the integer mean over all stops, and alpha is fixed at 255. Example:
		/// stops (255,0,0) and (0,0,255) give (127,0,127).
		/// </summary>
		private static Color GetColor(GradientStopCollection gsc)
		{
			int r = 0, g = 0, b = 0;
			foreach (var gs in gsc)
			{
				var c = gs.Color;
				r += c.R;
				g += c.G;
				b += c.B;
			}
			return Color.FromArgb(255, (byte)(r / gsc.Count), (byte)(g / gsc.Count), (byte)(b / gsc.Count));
		}

		private static void DrawImage(BitmapSource source, C1PdfDocument pdf, Point point)
		{
			var bmp = new WriteableBitmap(source);
			// If the attached width equals the metadata default, the bitmap's pixel width is used
			// instead; height follows the same rule. Both are converted to points for the target
			// rectangle.
			var width = source.GetValue(ImageAttach.WidthProperty) == ImageAttach.WidthProperty.GetMetadata(typeof(double)).DefaultValue ? bmp.PixelWidth : (double)source.GetValue(ImageAttach.WidthProperty);
			var height = source.GetValue(ImageAttach.HeightProperty) == ImageAttach.HeightProperty.GetMetadata(typeof(double)).DefaultValue ? bmp.PixelHeight : (double)source.GetValue(ImageAttach.HeightProperty);
			pdf.DrawImage(bmp, new Rect(point, C1PdfDocumentBase.ToPoints(new Size(width, height))));
		}
	}
}
