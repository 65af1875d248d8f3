/*
 * Reads and writes typed XML attributes for gauge settings. Each Read method returns a default
 * when the attribute is absent, and the matching Write method omits the attribute when the value
 * equals that default, so both sides must use the same default. Numbers are written in invariant
 * culture and read with invariant culture first. SelectNodeOrDummy lets loaders always pass a
 * node, because a missing child element becomes an empty shared element whose reads all yield
 * defaults. Images are read from a file path or from a Base64 attribute but written only as
 * Base64, and view tags round-trip as hexadecimal.
 */
using System;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using C1.Util.Localization;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace C1.Shared.Design.C1Gauge
{
	internal static class XmlAttributeHelper
	{
		/// <summary>
		/// Resolves only types assignable to Image; any other type name throws
		/// SerializationException, which ReadImageAttribute turns into a null result.
		/// </summary>
		private sealed class ImageBinder : SerializationBinder
		{
			public override Type BindToType(string assemblyName, string typeName)
			{
				Type type = Type.GetType(typeName + ", " + assemblyName, false);
				if (type == null || !typeof(Image).IsAssignableFrom(type))
				{
					throw new SerializationException(typeName);
				}
				return type;
			}
		}

		/// <summary>
		/// Created once and shared by every caller. It has no attributes or children, so any
		/// attribute added to it would show up in all later loads.
		/// </summary>
		private static XmlElement dummyElement;

		static XmlAttributeHelper()
		{
			XmlDocument document = new XmlDocument();
			dummyElement = document.CreateElement("dummy");
		}

		internal static XmlElement DummyElement()
		{
			return dummyElement;
		}

		internal static XmlNode SelectNodeOrDummy(XmlNode node, string path)
		{
			// For example, a gauge saved without a border element yields the dummy node here, and
			// BorderSettings.LoadFrom then resets every border value to its default.
			XmlNode result = node.SelectSingleNode(path);
			if (result == null)
			{
				result = dummyElement;
			}
			return result;
		}

		internal static bool ReadBoolAttribute(XmlNode node, string name, bool defaultValue)
		{
			XmlAttribute attribute = node.Attributes[name];
			if (attribute != null)
			{
				// bool.Parse ignores case, so the "True" and "False" written by WriteBoolAttribute
				// read back; any other text throws FormatException.
				return bool.Parse(attribute.Value);
			}
			return defaultValue;
		}

		internal static double ReadDoubleAttribute(XmlNode node, string name, double defaultValue)
		{
			XmlAttribute attribute = node.Attributes[name];
			if (attribute != null)
			{
				double result;
				// Invariant culture is tried first. If that fails, double.Parse retries with the
				// current culture and throws when that also fails. For example, "1.5" parses
				// invariantly, while "1,5" fails there and parses as 1.5 only under a
				// comma-decimal culture.
				if (double.TryParse(attribute.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
				{
					return result;
				}
				return double.Parse(attribute.Value);
			}
			return defaultValue;
		}

		internal static float ReadFloatAttribute(XmlNode node, string name, float defaultValue)
		{
			XmlAttribute attribute = node.Attributes[name];
			if (attribute != null)
			{
				float result;
				// Uses the same invariant-then-current-culture order as ReadDoubleAttribute.
				if (float.TryParse(attribute.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
				{
					return result;
				}
				return float.Parse(attribute.Value);
			}
			return defaultValue;
		}

		internal static int ReadIntAttribute(XmlNode node, string name, int defaultValue)
		{
			XmlAttribute attribute = node.Attributes[name];
			if (attribute != null)
			{
				return int.Parse(attribute.Value);
			}
			return defaultValue;
		}

		internal static string ReadStringAttribute(XmlNode node, string name, string defaultValue)
		{
			XmlAttribute attribute = node.Attributes[name];
			if (attribute != null)
			{
				return attribute.Value;
			}
			return defaultValue;
		}

		internal static Image ReadImageAttribute(XmlNode node, string name)
		{
			XmlAttribute attribute = node.Attributes[name + "File"];
			if (attribute != null)
			{
				string fileName = attribute.Value;
				// Relative paths are resolved against the directory of the document's BaseURI.
				// Absolute paths, and documents without a BaseURI, use the name as given.
				if (!Path.IsPathRooted(fileName) && node.BaseURI.Length > 0)
				{
					string directory = Path.GetDirectoryName(node.BaseURI);
					// Strips the six-character "file:\" prefix left when the directory is taken
					// from a file URI, leaving a plain local directory.
					if (directory.StartsWith("file:\\"))
					{
						directory = directory.Substring(6);
					}
					fileName = Path.Combine(directory, fileName);
				}

				// When the file doesn't exist, the method falls through to the Base64 attribute
				// instead of failing.
				if (File.Exists(fileName)) return Image.FromFile(fileName);
			}
			
			// Checked only when no existing file was found; the method returns null when neither
			// form is present.
			attribute = node.Attributes[name + "Base64"];
			if (attribute != null)
			{
				byte[] data = Convert.FromBase64String(attribute.Value);
				MemoryStream stream = new MemoryStream(data);
				BinaryFormatter formatter = new BinaryFormatter();
				formatter.Binder = new ImageBinder();
				try
				{
					return formatter.Deserialize(stream) as Image;
				}
				catch (SerializationException)
				{
					return null;
				}
			}
			
			return null;
		}

		internal static long ReadViewTag(XmlNode node)
		{
			XmlAttribute attribute = node.Attributes["viewTag"];
			if (attribute != null && attribute.Value.Length > 0)
			{
				// The tag is hexadecimal, matching WriteViewTag, so "1F" reads as 31. A missing or
				// empty tag gets a new id from GaugeHelper.NextId.
				return long.Parse(attribute.Value, NumberStyles.HexNumber);
			}

			return GaugeHelper.NextId();
		}

		internal static void WriteBoolAttribute(XmlWriter writer, string name, bool value, bool defaultValue)
		{
			if (value != defaultValue)
			{
				writer.WriteAttributeString(name, value.ToString());
			}
		}

		internal static void WriteDoubleAttribute(XmlWriter writer, string name, double value, double defaultValue)
		{
			// Uses Equals rather than != so that a NaN value compares equal to a NaN default and
			// is omitted.
			if (!value.Equals(defaultValue))
			{
				writer.WriteAttributeString(name, value.ToString(CultureInfo.InvariantCulture));
			}
		}

		internal static void WriteFloatAttribute(XmlWriter writer, string name, float value, float defaultValue)
		{
			if (!value.Equals(defaultValue))
			{
				writer.WriteAttributeString(name, value.ToString(CultureInfo.InvariantCulture));
			}
		}

		internal static void WriteIntAttribute(XmlWriter writer, string name, int value, int defaultValue)
		{
			if (value != defaultValue)
			{
				writer.WriteAttributeString(name, value.ToString());
			}
		}

		internal static void WriteStringAttribute(XmlWriter writer, string name, string value, string defaultValue)
		{
			// Null is treated as empty, so a null value with an empty default writes no attribute.
			if (value == null) value = string.Empty;
			if (value != defaultValue)
			{
				writer.WriteAttributeString(name, value);
			}
		}

		internal static void WriteImageAttribute(XmlWriter writer, string name, Image image)
		{
			if (image != null)
			{
				MemoryStream stream = new MemoryStream();
				BinaryFormatter formatter = new BinaryFormatter();
				formatter.Serialize(stream, image);
				// The buffer returned by GetBuffer can be longer than the data, so only the first
				// Length bytes are encoded.
				string text = Convert.ToBase64String(stream.GetBuffer(), 0, (int)stream.Length);
				writer.WriteAttributeString(name + "Base64", text);
			}
		}

		internal static void WriteViewTag(XmlWriter writer, long viewTag)
		{
			// Writes uppercase hex without a prefix (31 becomes "1F"), which ReadViewTag parses
			// with NumberStyles.HexNumber.
			writer.WriteAttributeString("viewTag", viewTag.ToString("X"));
		}
	}
}
