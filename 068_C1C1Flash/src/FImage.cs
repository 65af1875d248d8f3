using System.Drawing;
using C1.C1Flash.Base;

namespace C1.C1Flash
{
	/// <summary>
	/// Represents an image.
	/// </summary>
	public class FImage : FRectangle
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FImage"/> class.
		/// </summary>
		/// <param name="rect">The rectangle that contains the image.</param>
		/// <param name="img">The Image to be embedded.</param>
		public FImage(Rectangle rect, Image img) : base(rect)
		{
			// The base rectangle's fill is replaced by the image; the zero line width that follows
			// keeps an outline from being drawn around it.
			FillImage(img);
			LineWidth = 0; // cannot draw line for image filling.
		}
		// internal use.
		internal FImage(Rectangle rect, int width, int height, byte[] jpeg)
			: base(rect)
		{
			FillJpeg(width, height, jpeg);
			LineWidth = 0; // cannot draw line for image filling.
		}
		/// <summary>
		/// Internal overload for raw bitmap data; format, alpha and palette are passed through
		/// unchanged to the fill.
		/// </summary>
		internal FImage(Rectangle rect, BMPFormat format, int width, int height, bool alpha, byte[] bitmap, byte[] palette)
			: base(rect)
		{
			FillBitmap(format, width, height, alpha, bitmap, palette);
			LineWidth = 0; // cannot draw line for image filling.
		}
	}
}
