/*
 * Static helpers used by the gauge classes: angle normalization, a check for designer-serializable
 * property values, and drawing raw pixel buffers and faded images with GDI+. They also round-trip
 * images and colors as strings, build unique component names and numeric ids, and look up named
 * shapes across two shape collections. The three XML loaders share one pattern: find a list node
 * by XPath, create an object for each recognized child element name, let that object read its own
 * node, then add it to the target collection.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;

namespace C1.Shared.Design.C1Gauge
{
	/// <summary>
	/// Helper methods shared by the gauge design-time classes.
	/// </summary>
	internal static class GaugeHelper
	{
		private static long s_idCounter;

		internal static void Swap(ref double first, ref double second)
		{
			double temp = first;
			first = second;
			second = temp;
		}

		internal static double NormalizeAngle(double angle)
		{
			// The % operator keeps the sign of the dividend, so a negative result needs one shift.
			// For example, -90 gives 270 and 725 gives 5; the result always lies in [0, 360).
			double result = angle % 360d;
			if (result < 0d)
			{
				result += 360d;
			}
			return result;
		}

		internal static bool ShouldSerializeProperties(object component)
		{
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(component);
			foreach (PropertyDescriptor pd in properties)
			{
				// Returns true at the first visible property that reports a value to serialize;
				// hidden properties never count.
				if (pd.SerializationVisibility != DesignerSerializationVisibility.Hidden && pd.ShouldSerializeValue(component))
				{
					return true;
				}
			}
			return false;
		}

		internal static void DrawPixels(Graphics graphics, int[] pixels, int x, int y, int width, int height)
		{
			// The array is pinned because the bitmap reads straight from its memory. pixels must
			// hold at least width*height premultiplied ARGB values, at four bytes each as the
			// stride states.
			GCHandle handle = GCHandle.Alloc(pixels, GCHandleType.Pinned);
			IntPtr scan0 = Marshal.UnsafeAddrOfPinnedArrayElement(pixels, 0);
			Bitmap bitmap = new Bitmap(width, height, width << 2, PixelFormat.Format32bppPArgb, scan0);
			// Matching the target DPI keeps DrawImage(x, y) from scaling the bitmap because of a
			// resolution mismatch.
			bitmap.SetResolution(graphics.DpiX, graphics.DpiY);
			graphics.DrawImage(bitmap, x, y);
			// The bitmap is disposed before the pin is freed, so it never refers to memory the
			// collector can move.
			bitmap.Dispose();
			handle.Free();
		}

		internal static void DrawWithOpacity(Graphics graphics, GaugeImage image, DoubleRectangle bounds, double opacity)
		{
			ColorMatrix matrix = new ColorMatrix();
			matrix.Matrix00 = 0f;
			matrix.Matrix11 = 0f;
			matrix.Matrix22 = 0f;
			// Matrix33 scales each pixel's alpha by opacity, so 0.5 draws the image half
			// transparent.
			matrix.Matrix33 = (float)opacity;
			ImageAttributes attributes = new ImageAttributes();
			attributes.SetColorMatrix(matrix);
			Image rendered = image.GetRenderedImage();
			int width = rendered.Width;
			int height = rendered.Height;
			// A zero-sized rendered image is skipped rather than drawn.
			if (width > 0 && height > 0)
			{
				graphics.DrawImage(rendered, bounds.ToRectangle(), 0, 0, width, height, GraphicsUnit.Pixel, attributes);
			}
			attributes.Dispose();
		}

		internal static string SerializeImage(Image image)
		{
			string result = string.Empty;
			if (image != null)
			{
				MemoryStream stream = new MemoryStream();
				image.Save(stream, ImageFormat.Png);
				// GetBuffer can be longer than the written data, so only Length bytes are encoded.
				// The result is Base64 PNG broken into lines, or an empty string for a null image.
				result = Convert.ToBase64String(stream.GetBuffer(), 0, (int)stream.Length, Base64FormattingOptions.InsertLineBreaks);
			}
			return result;
		}

		internal static Image DeserializeImage(string data)
		{
			Image image = null;
			if (!string.IsNullOrEmpty(data))
			{
				// Invalid Base64 throws FormatException here; only data that decodes but is not an
				// image is turned into null below.
				byte[] bytes = Convert.FromBase64String(data);
				// The stream stays open because an Image built by Image.FromStream needs its
				// stream for as long as the image lives.
				MemoryStream stream = new MemoryStream(bytes);
				try
				{
					image = Image.FromStream(stream);
				}
				catch (ArgumentException)
				{
					image = null;
				}
			}
			return image;
		}

		internal static string ColorToString(Color color)
		{
			TypeConverter converter = TypeDescriptor.GetConverter(typeof(Color));
			// Invariant culture makes ColorToString and ParseColor round-trip the same text under
			// any machine locale.
			return converter.ConvertToString(null, CultureInfo.InvariantCulture, color);
		}

		internal static Color ParseColor(string text)
		{
			TypeConverter converter = TypeDescriptor.GetConverter(typeof(Color));
			return (Color)converter.ConvertFromString(null, CultureInfo.InvariantCulture, text);
		}

		internal static string CreateUniqueName(IContainer container, string baseName)
		{
			if (string.IsNullOrEmpty(baseName))
			{
				return null;
			}
			StringBuilder sb = new StringBuilder(baseName.Length);
			// Builds an identifier. Leading whitespace is skipped, and the first kept character
			// must be a letter or underscore. After that, letters, digits and underscores are
			// kept, inner whitespace is dropped, and any other character ends the name. For
			// example, " my gauge 1!" becomes "mygauge1", while "2nd" gives null.
			for (int i = 0; i < baseName.Length; i++)
			{
				char c = baseName[i];
				if (sb.Length > 0)
				{
					if (char.IsLetterOrDigit(c) || c == '_')
					{
						sb.Append(c);
						continue;
					}
					if (char.IsWhiteSpace(c))
					{
						continue;
					}
					break;
				}
				if (char.IsLetter(c) || c == '_')
				{
					sb.Append(c);
				}
				else if (!char.IsWhiteSpace(c))
				{
					break;
				}
			}
			if (sb.Length == 0)
			{
				return null;
			}
			baseName = sb.ToString();
			string name = baseName;
			int counter = 0;
			bool found;
			// Rescans every component after each clash, comparing site names case-insensitively.
			// With "Gauge" and "gauge1" taken, the result is "Gauge2". Each component must have a
			// site.
			do
			{
				found = false;
				foreach (IComponent component in container.Components)
				{
					if (string.Compare(component.Site.Name, name, StringComparison.OrdinalIgnoreCase) == 0)
					{
						counter++;
						name = baseName + counter.ToString();
						found = true;
						break;
					}
				}
			}
			while (found);
			return name;
		}

		internal static long NextId()
		{
			s_idCounter++;
			// Adds two things to the current UTC ticks: the low 14 bits of the counter shifted to
			// bit 48, and the remaining counter bits. For example, counter 1 adds 2^48 and counter
			// 16384 adds 1.
			return DateTime.UtcNow.Ticks + ((s_idCounter & 16383L) << 48) + (s_idCounter >> 14);
		}

		internal static void CollectNames(IList names, BaseShapeCollection first, BaseShapeCollection second)
		{
			FillableShape shape;
			// Items that are not FillableShape and empty names are skipped. Names from the first
			// collection come first, and duplicates are kept.
			for (int i = 0; i < first.Count; i++)
			{
				shape = first[i] as FillableShape;
				if (shape != null && shape.Name().Length > 0)
				{
					names.Add(shape.Name());
				}
			}
			for (int i = 0; i < second.Count; i++)
			{
				shape = second[i] as FillableShape;
				if (shape != null && shape.Name().Length > 0)
				{
					names.Add(shape.Name());
				}
			}
		}

		internal static FillableShape FindByName(string name, BaseShapeCollection first, BaseShapeCollection second)
		{
			FillableShape shape;
			// Uses ordinal equality, and a match in the first collection wins over one in the
			// second.
			for (int i = 0; i < first.Count; i++)
			{
				shape = first[i] as FillableShape;
				if (shape != null && shape.Name() == name)
				{
					return shape;
				}
			}
			for (int i = 0; i < second.Count; i++)
			{
				shape = second[i] as FillableShape;
				if (shape != null && shape.Name() == name)
				{
					return shape;
				}
			}
			return null;
		}

		internal static void LoadGauges(XmlNode parent, GaugeBaseCollection gauges, string xpath)
		{
			XmlNode listNode = parent.SelectSingleNode(xpath);
			if (listNode != null)
			{
				foreach (XmlNode node in listNode.ChildNodes)
				{
					// Only element nodes are read, so comments and whitespace are ignored, as are
					// element names with no matching case; a missing list node adds nothing.
					if (node.NodeType == XmlNodeType.Element)
					{
						GaugeBase gauge = null;
						switch (node.Name)
						{
							case "radialGauge":
								gauge = new RadialGauge();
								break;
							case "linearGauge":
								gauge = new LinearGauge();
								break;
						}
						if (gauge != null)
						{
							gauge.DeserializeXml(node);
							// ReadCap runs after DeserializeXml on the same node, and the gauge is
							// added only once both have read it.
							gauge.ReadCap(node);
							gauges.Add(gauge);
						}
					}
				}
			}
		}

		internal static void LoadScaleItems(XmlNode parent, GaugeDecoratorCollection items, string xpath)
		{
			XmlNode listNode = parent.SelectSingleNode(xpath);
			if (listNode != null)
			{
				foreach (XmlNode node in listNode.ChildNodes)
				{
					if (node.NodeType == XmlNodeType.Element)
					{
						GaugeElement2 item = null;
						switch (node.Name)
						{
							case "marks":
								item = new GaugeMark();
								break;
							case "labels":
								item = new GaugeLabels();
								break;
							case "singleMark":
								item = new SingleMark();
								break;
							case "singleLabel":
								item = new SingleLabelPointer();
								break;
							case "range":
								item = new GaugeRange();
								break;
						}
						if (item != null)
						{
							item.ReadElement(node);
							items.Add(item);
						}
					}
				}
			}
		}

		internal static void LoadAnnotations(XmlNode parent, BaseShapeCollection shapes, string xpath)
		{
			XmlNode listNode = parent.SelectSingleNode(xpath);
			if (listNode != null)
			{
				foreach (XmlNode node in listNode.ChildNodes)
				{
					if (node.NodeType == XmlNodeType.Element)
					{
						GaugeShape shape = null;
						switch (node.Name)
						{
							case "caption":
								shape = new CaptionShape();
								break;
							case "ellipse":
								shape = new EllipseShape();
								break;
							case "image":
								shape = new ImageElement();
								break;
							case "rectangle":
								shape = new RectangleElement();
								break;
							case "sector":
								shape = new SectorShape();
								break;
							case "segment":
								shape = new GaugeSegment();
								break;
						}
						if (shape != null)
						{
							shape.ReadXml(node);
							shapes.AddShape(shape);
						}
					}
				}
			}
		}
	}
}
