using System;
using System.Drawing;
using C1.C1Flash;

namespace FlashExample
{
	/// <summary>
	/// Writes a movie of two frames: a rectangle and a text, then a circle and an image.
	/// Usage: FlashExample [out.swf]
	/// </summary>
	static class Program
	{
		[STAThread]
		static int Main(string[] args)
		{
			// With no argument the movie is written to example.swf in the working directory.
			string fileName = args.Length > 0 ? args[0] : "example.swf";

			C1FlashMovie movie = new C1FlashMovie(11000, 8000);
			movie.BackgroundColor = Color.LightYellow;

			FRectangle rect = new FRectangle(new Rectangle(1000, 1000, 4000, 2000), new Size(300, 300));
			rect.FillSolidColor(Color.SteelBlue);
			// Each object gets its own depth, 1 to 4 across both frames, which sets its stacking
			// order.
			rect.Depth = 1;
			movie.Frames(0).AddObject(rect);
			FEditText text = new FEditText(new Rectangle(1000, 3500, 6000, 800), "Hello from C1Flash");
			text.Depth = 2;
			movie.Frames(0).AddObject(text);

			FCircle circle = new FCircle(7000, 5000, 1200);
			circle.FillGradientColor(Color.White, Color.DarkRed, false);
			circle.Depth = 3;
			movie.Frames(1).AddObject(circle);
			using (Bitmap bmp = new Bitmap(32, 32))
			{
				using (Graphics g = Graphics.FromImage(bmp))
					g.Clear(Color.Orange);
				FImage image = new FImage(new Rectangle(1000, 5000, 640, 640), bmp);
				image.Depth = 4;
				movie.Frames(1).AddObject(image);
			}

			// Errors from writing the file are not caught, so they end the program instead of
			// returning 0.
			movie.RenderToFile(fileName);
			Console.WriteLine("wrote " + fileName);
			return 0;
		}
	}
}
