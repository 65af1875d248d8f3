/*
 * Builds Flash movies and canvases through the library, renders them to a file or a stream, and
 * reads the result back with SwfFile, whose signature, version, frame count, tag codes and tag
 * bodies the assertions compare. The first movie or canvas that a test makes goes through
 * DismissingNag, so a timer closes the evaluation form that creation may open. Further movies in
 * the same test are made directly. Some tests create internal types by reflection and write single
 * records into an FSWFStream to check their exact bytes. The last two load the design assembly and
 * open its forms and designers.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using C1.C1Flash;
using Xunit;

namespace C1.Tests
{
	public class FlashTests
	{
		/// <summary>
		/// SWF tag codes, compared with the codes that SwfFile lists in file order; End is the zero
		/// tag that closes the file.
		/// </summary>
		const int ShowFrame = 1, SetBackgroundColor = 9, PlaceObject2 = 26, DefineShape3 = 32,
			DefineBitsLossless = 20, DefineBitsLossless2 = 36, DefineEditText = 37, DefineFont2 = 48, End = 0;

		/// <summary>
		/// Nothing here holds a licence, so the first movie or canvas of a run shows the
		/// evaluation message; a timer closes it.
		/// </summary>
		static T DismissingNag<T>(Func<T> create)
		{
			// A Windows Forms timer raises Tick on this thread's message loop, so it fires only
			// while something pumps messages, such as a form shown during create.
			using (Timer timer = new Timer())
			{
				timer.Interval = 200;
				timer.Tick += delegate
				{
					// The list is copied first because closing a form removes it from
					// Application.OpenForms, and enumerating that live collection while it changes
					// would throw.
					foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
						form.Close();
				};
				timer.Start();
				// The timer keeps closing every open form each 200 ms until create returns;
				// returning from inside the using still disposes it.
				return create();
			}
		}

		/// <summary>
		/// Frame 0 holds a rectangle at depth 1 and edit text at depth 2, and frame 1 holds an
		/// image at depth 3; the tests expect each frame's objects to be defined and placed in that
		/// order.
		/// </summary>
		static C1FlashMovie TwoFrameMovie()
		{
			C1FlashMovie movie = DismissingNag(() => new C1FlashMovie(11000, 8000));
			movie.BackgroundColor = Color.LightYellow;
			FRectangle rect = new FRectangle(1000, 1000, 4000, 2000);
			rect.FillSolidColor(Color.SteelBlue);
			rect.Depth = 1;
			movie.Frames(0).AddObject(rect);
			FEditText text = new FEditText(new Rectangle(1000, 3500, 6000, 800), "Hello");
			text.Depth = 2;
			movie.Frames(0).AddObject(text);
			// new Bitmap(8, 8) has the 32-bit ARGB format, and the first test expects it to come
			// out as DefineBitsLossless2 rather than DefineBitsLossless.
			using (Bitmap bmp = new Bitmap(8, 8))
			{
				FImage image = new FImage(new Rectangle(1000, 5000, 160, 160), bmp);
				image.Depth = 3;
				movie.Frames(1).AddObject(image);
			}
			return movie;
		}

		[Fact]
		public void AMovieOfTwoFramesIsWrittenToASwfFile()
		{
			// GetTempFileName creates an empty file that RenderToFile writes over; the finally
			// removes it even when an assertion fails.
			string path = Path.GetTempFileName();
			try
			{
				TwoFrameMovie().RenderToFile(path);
				SwfFile swf = new SwfFile(File.ReadAllBytes(path));

				Assert.Equal("CWS", swf.Signature);
				Assert.Equal(6, swf.Version);
				Assert.Equal(2, swf.FrameCount);
				// Each character is defined just before the PlaceObject2 that places it, and the
				// font comes before the edit text that uses it. The image becomes a bitmap
				// definition, then a shape and one placement, and ShowFrame closes each frame.
				Assert.Equal(new[] {
					SetBackgroundColor,
					DefineShape3, PlaceObject2, DefineFont2, DefineEditText, PlaceObject2, ShowFrame,
					DefineBitsLossless2, DefineShape3, PlaceObject2, ShowFrame,
					End }, swf.TagCodes);
				// Color.LightYellow is (255, 255, 224); the background record holds RGB without
				// alpha.
				Assert.Equal(new byte[] { 255, 255, 224 }, swf.Tags[0].Value); // light yellow
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void TheCompressedMovieInflatesToTheLengthItsHeaderGivesAndItsChecksum()
		{
			C1FlashMovie movie = TwoFrameMovie();
			MemoryStream ms = new MemoryStream();
			movie.RenderToStream(ms);
			byte[] file = ms.ToArray();
			SwfFile swf = new SwfFile(file);

			// After the 8 header bytes (signature, version, length), the compressed part starts
			// with zlib's CMF byte 0x78, which means deflate with a 32K window.
			Assert.Equal(0x78, file[8]);
			// The length in the header counts the whole uncompressed file, header included, so it
			// equals 8 plus the inflated body.
			Assert.Equal(swf.Length, (uint)(8 + swf.Body.Length));
			// the zlib stream ends with the Adler-32 of the inflated data
			uint a = 1, b = 0;
			// 65521 is the largest prime below 65536. For a body of bytes {1, 2}, a goes 1→2→4 and
			// b goes 0→2→6, giving 0x00060004.
			foreach (byte x in swf.Body)
			{
				a = (a + x) % 65521;
				b = (b + a) % 65521;
			}
			byte[] tail = file.Skip(file.Length - 4).ToArray();
			// zlib stores the checksum big-endian, so the last four bytes are put together most
			// significant first.
			Assert.Equal((b << 16) | a, (uint)(tail[0] << 24 | tail[1] << 16 | tail[2] << 8 | tail[3]));

			// the file and the stream hold the same movie
			string path = Path.GetTempFileName();
			movie.RenderToFile(path);
			// Rendering the same movie a second time, to a file, must give exactly the bytes of
			// the stream render.
			Assert.Equal(file, File.ReadAllBytes(path));
			File.Delete(path);
		}

		[Fact]
		public void TheCanvasDrawsALineAndAFilledRectangleIntoAFrame()
		{
			C1FlashCanvas canvas = DismissingNag(() => new C1FlashCanvas(200, 100));
			canvas.DrawLine(Pens.Black, 10, 10, 100, 10);
			canvas.FillRectangle(Brushes.Red, 20, 20, 50, 30);
			canvas.TranslateTransform(5, 0);
			canvas.FillRectangle(Brushes.Red, 20, 20, 50, 30);
			MemoryStream ms = new MemoryStream();
			canvas.RenderToStream(ms);
			SwfFile swf = new SwfFile(ms.ToArray());

			Assert.Equal(1, swf.FrameCount);
			// One shape is defined and placed for the line and one for each of the two rectangles,
			// all in a single frame.
			Assert.Equal(new[] { DefineShape3, PlaceObject2, DefineShape3, PlaceObject2, DefineShape3, PlaceObject2, ShowFrame, End }, swf.TagCodes);

			int[] bounds;
			// the line: no fill style, one line style of one pixel (20 twips), black
			byte[] line = SwfFile.ShapeStyles(swf.Tags[0].Value, out bounds);
			// Bounds are xmin, xmax, ymin, ymax in twips: the line from (10, 10) to (100, 10)
			// gives 10×20=200, 100×20=2000, and 200 twice for y.
			Assert.Equal(new[] { 200, 2000, 200, 200 }, bounds);
			// The bytes are fill style count 0, line style count 1, width 20 as a little-endian
			// UInt16, then RGBA black.
			Assert.Equal(new byte[] { 0, 1, 20, 0, 0, 0, 0, 255 }, line.Take(8).ToArray());
			// the rectangle: one solid red fill, no line style
			byte[] rect = SwfFile.ShapeStyles(swf.Tags[2].Value, out bounds);
			// The first rectangle, at (20, 20) with size 50x30, spans x 400 to (20+50)×20=1400 and
			// y 400 to (20+30)×20=1000.
			Assert.Equal(new[] { 400, 1400, 400, 1000 }, bounds);
			// The bytes are fill count 1, fill type 0 (solid), RGBA red, then line style count 0.
			Assert.Equal(new byte[] { 1, 0, 255, 0, 0, 255, 0 }, rect.Take(7).ToArray());
			// placed without a matrix, then with the page's translation of 5 pixels
			Assert.Equal(0x02, swf.Tags[3].Value[0]);
			Assert.Equal(0x06, swf.Tags[5].Value[0]);
		}

		[Fact]
		public void BitmapsAreStoredAsPixelsOfPadOrAlphaThenRedGreenBlue()
		{
			C1FlashMovie movie = DismissingNag(() => new C1FlashMovie(2000, 2000));
			using (Bitmap opaque = new Bitmap(2, 1, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
			using (Bitmap alpha = new Bitmap(2, 1, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
			{
				opaque.SetPixel(0, 0, Color.FromArgb(10, 20, 30));
				opaque.SetPixel(1, 0, Color.FromArgb(40, 50, 60));
				alpha.SetPixel(0, 0, Color.FromArgb(255, 1, 2, 3));
				alpha.SetPixel(1, 0, Color.FromArgb(128, 4, 5, 6));
				FImage image = new FImage(new Rectangle(0, 0, 40, 20), opaque);
				image.Depth = 1;
				movie.Frames(0).AddObject(image);
				image = new FImage(new Rectangle(0, 40, 40, 20), alpha);
				image.Depth = 2;
				movie.Frames(0).AddObject(image);
			}
			MemoryStream ms = new MemoryStream();
			movie.RenderToStream(ms);
			SwfFile swf = new SwfFile(ms.ToArray());

			// DefineBitsLossless(2): id, format 5 (32 bit), width, height, then the zlib data
			Func<int, byte[]> pixels = code =>
			{
				byte[] tag = swf.Tags.First(t => t.Key == code).Value;
				// A DefineBitsLossless body holds a 2-byte id, then the format byte at index 2,
				// then width and height of 2 bytes each, so the zlib data starts at index 7.
				Assert.Equal(5, tag[2]);
				return SwfFile.Inflate(tag, 7);
			};
			// Each 24-bit pixel becomes a zero pad byte followed by R, G, B; in the ARGB bitmap
			// the alpha takes the pad's place.
			Assert.Equal(new byte[] { 0, 10, 20, 30, 0, 40, 50, 60 }, pixels(DefineBitsLossless));
			Assert.Equal(new byte[] { 255, 1, 2, 3, 128, 4, 5, 6 }, pixels(DefineBitsLossless2));
		}

		[Fact]
		public void APlacementWithANameAndAClipDepthWritesTheNameFirst()
		{
			Assembly flash = typeof(C1FlashMovie).Assembly;
			object name = Activator.CreateInstance(flash.GetType("C1.C1Flash.Base.FString"), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { "a", true }, null);
			object place = Activator.CreateInstance(flash.GetType("C1.C1Flash.Base.CTPlaceObject2"), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
				new object[] { true, false, true, false, (ushort)1, (ushort)2, null, null, (ushort)0, name, (ushort)5 }, null);
			C1.C1Flash.Base.FSWFStream stream = new C1.C1Flash.Base.FSWFStream();
			place.GetType().GetMethod("WriteToSWFStream").Invoke(place, new object[] { stream });
			// The expected header 0x89 0x06 is the little-endian word 0x0689, that is code 26
			// shifted left 6, OR length 9. The flags 0x62 are clip depth 0x40, name 0x20 and
			// character 0x02, and the length counts 1 flag byte, 2 for depth, 2 for character, 2
			// for "a" and its terminator, and 2 for clip depth.
			byte[] bytes = stream.GetBuffer().Take((int)stream.Size).ToArray();

			// the tag header (code 26, length 9), flags (clip depth, name, character), depth,
			// character, name, then clip depth
			Assert.Equal(new byte[] { 0x89, 0x06, 0x62, 1, 0, 2, 0, (byte)'a', 0, 5, 0 }, bytes);
		}

		[Fact]
		public void AMovieStillBeingBuiltKeepsItsCharacterIdsWhenASecondMovieIsMade()
		{
			C1FlashMovie first = DismissingNag(() => new C1FlashMovie(2000, 2000));
			FRectangle rect = new FRectangle(0, 0, 100, 100);
			rect.Depth = 1;
			first.Frames(0).AddObject(rect);
			// Making a second movie between the two AddObject calls must not restart the id
			// sequence that the first movie is still handing out.
			new C1FlashMovie(2000, 2000);
			FRectangle other = new FRectangle(200, 0, 100, 100);
			other.Depth = 2;
			first.Frames(0).AddObject(other);

			Assert.NotEqual(rect.ID, other.ID);
		}

		[Fact]
		public void AnObjectPlacedInASecondMovieIsDefinedThereToo()
		{
			FRectangle rect = new FRectangle(0, 0, 100, 100);
			rect.Depth = 1;
			C1FlashMovie first = DismissingNag(() => new C1FlashMovie(2000, 2000));
			first.Frames(0).AddObject(rect);
			C1FlashMovie second = new C1FlashMovie(2000, 2000);
			// rect was already added to another movie, yet the second movie's output must still
			// hold its DefineShape3, not only a placement.
			second.Frames(0).AddObject(rect);
			MemoryStream ms = new MemoryStream();
			second.RenderToStream(ms);

			Assert.Equal(new[] { DefineShape3, PlaceObject2, ShowFrame, End }, new SwfFile(ms.ToArray()).TagCodes);
		}

		[Fact]
		public void EachActionOfCode0x80OrMoreGivesTheLengthOfWhatFollows()
		{
			C1.C1Flash.Base.FSWFStream stream = new C1.C1Flash.Base.FSWFStream();
			new C1.C1Flash.Base.FActionGetURL2(C1.C1Flash.Base.FActionGetURL2.SendMethod.POST, true, false).WriteToSWFStream(stream);
			// The non-ASCII label makes the length word count encoded bytes rather than
			// characters; if these differ, the walk below lands in the wrong place.
			new C1.C1Flash.Base.FActionGotoLabel("Gr\u00f6\u00dfe").WriteToSWFStream(stream);
			new C1.C1Flash.Base.FActionSetTarget("clip").WriteToSWFStream(stream);
			new C1.C1Flash.Base.FActionPush("ab").WriteToSWFStream(stream);
			new C1.C1Flash.Base.FActionPush(1.5f).WriteToSWFStream(stream);
			new C1.C1Flash.Base.FActionPush(true).WriteToSWFStream(stream);
			new C1.C1Flash.Base.FActionPush(7u).WriteToSWFStream(stream);
			new C1.C1Flash.Base.FActionWaitForFrame2(3).WriteToSWFStream(stream);
			new C1.C1Flash.Base.FActionStop().WriteToSWFStream(stream);
			byte[] bytes = stream.GetBuffer().Take((int)stream.Size).ToArray();

			// a reader skips each action by its length word
			var starts = new System.Collections.Generic.List<int>();
			int pos = 0;
			while (pos < bytes.Length)
			{
				starts.Add(pos);
				// An action code of 0x80 or more is followed by a little-endian UInt16 length, so
				// the walk skips 3 bytes plus that length; lower codes are one byte.
				pos += bytes[pos] >= 0x80 ? 3 + BitConverter.ToUInt16(bytes, pos + 1) : 1;
			}
			Assert.Equal(new[] { 0x9a, 0x8c, 0x8b, 0x96, 0x96, 0x96, 0x96, 0x8d, 0x07 }, starts.Select(i => (int)bytes[i]));
			// The walk must end exactly at the last byte, so no length word can overcount or
			// undercount.
			Assert.Equal(bytes.Length, pos);
			// the float is pushed (type 1) as its IEEE bits
			Assert.Equal(1, bytes[starts[4] + 3]);
			Assert.Equal(1.5f, BitConverter.ToSingle(bytes, starts[4] + 4));
		}

		[Fact]
		public void TextIsDrawnInARectangleWithoutAStringFormat()
		{
			C1FlashCanvas canvas = DismissingNag(() => new C1FlashCanvas(200, 100));
			using (Font font = new Font(FontFamily.GenericSansSerif, 10))
				canvas.DrawString("Hello", font, Brushes.Black, new RectangleF(10, 10, 150, 40), null);
			MemoryStream ms = new MemoryStream();
			canvas.RenderToStream(ms);
			Assert.Contains(DefineEditText, new SwfFile(ms.ToArray()).TagCodes);
		}

		[Fact]
		public void TheSlideDesignerOpensWithTheHeaderFooterAndPageNumber()
		{
			Assembly design = Assembly.Load("C1.C1Flash.4.Design");
			Type type = design.GetType("C1.C1Flash.SlideDesigner.SlideDesigner");
			// The designer's constructor is found by reflection, with nonpublic members included,
			// and receives a new slide.
			using (Form form = (Form)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { new C1FlashSlide() }, null))
			{
				form.Show();
				// DoEvents runs the messages queued by Show before the checks.
				Application.DoEvents();
				Assert.True(form.Visible);
				Assert.Equal("C1FlashSlide Designer", form.Text);

				Control panel = form.Controls.Cast<Control>().First(c => c.GetType().Name == "DesignPanel");
				Func<int> elementCount = () => ((System.Collections.ICollection)panel.GetType().GetProperty("Elements").GetValue(panel)).Count;
				Assert.Equal(3, elementCount());

				// the Header & Footer dialog turns the footer off
				object footer = type.GetField("_footer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
				footer.GetType().GetProperty("Visible").SetValue(footer, false);
				// After _footer.Visible is cleared, AddHeaderFooter rebuilds the panel's elements,
				// which then number one fewer.
				type.GetMethod("AddHeaderFooter", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { false });
				Assert.Equal(2, elementCount());
				form.Close();
			}
		}

		[Fact]
		public void AMovieGetsTheFlashDesignerThatItNamesWithItsAboutVerb()
		{
			C1FlashMovie movie = DismissingNag(() => new C1FlashMovie());
			// TypeDescriptor.CreateDesigner finds the designer that the movie's type names; the
			// full-name check shows which one it was.
			var designer = (System.ComponentModel.Design.ComponentDesigner)System.ComponentModel.TypeDescriptor.CreateDesigner(movie, typeof(System.ComponentModel.Design.IDesigner));
			designer.Initialize(movie);
			Assert.Equal("C1.C1Flash.Design.C1FlashDesigner", designer.GetType().FullName);
			Assert.Contains(designer.Verbs.Cast<System.ComponentModel.Design.DesignerVerb>(), v => v.Text == "About C1FlashMovie...");
		}
	}
}
