using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace LorvoVik.Options
{
	/// <summary>
	/// Options kept in an XML file: Load reads them, Save writes them back to the same file.
	/// </summary>
	[Serializable]
	public abstract class Options
	{
		/// <summary>
		/// The file the options are read from and saved to.
		/// </summary>
		[XmlIgnore]
		protected internal string m_FileName;

		/// <summary>
		/// Reads options of the given type; null when the file is missing or cannot be read.
		/// </summary>
		public static Options Load(string fileName, Type type)
		{
			try
			{
				if (!File.Exists(fileName))
					return null;
				using (FileStream fs = File.OpenRead(fileName))
				{
					Options options = (Options)CreateSerializer(type).Deserialize(fs);
					options.m_FileName = fileName;
					return options;
				}
			}
			catch (Exception)
			{
				return null;
			}
		}

		public void Save()
		{
			using (FileStream fs = File.Create(m_FileName))
				CreateSerializer(GetType()).Serialize(fs, this);
		}

		// the form parameters are kept as the types that the forms derive from FormResolutionParams
		private static XmlSerializer CreateSerializer(Type type)
		{
			Type[] extraTypes = type.Assembly.GetTypes()
				.Where(t => t.IsSubclassOf(typeof(FormResolutionParams)) && (t.IsPublic || t.IsNestedPublic))
				.ToArray();
			return new XmlSerializer(type, extraTypes);
		}
	}

	/// <summary>
	/// Options of a Windows application: besides its own settings, where each form was placed,
	/// kept for each screen resolution.
	/// </summary>
	[Serializable]
	public class WindowsApplicationOptions : Options
	{
		private List<FormResolutionParams> _formParams = new List<FormResolutionParams>();

		[XmlElement("Form")]
		public List<FormResolutionParams> FormParams { get { return _formParams; } }

		/// <summary>
		/// Gets the parameters saved for a form at a screen resolution, or null.
		/// </summary>
		public FormResolutionParams FindFormParams(string form, string resolution)
		{
			return _formParams.Find(p => p.Form == form && p.Resolution == resolution);
		}

		/// <summary>
		/// Keeps the parameters of a form, in place of those saved before at the same resolution.
		/// </summary>
		public void SetFormParams(FormResolutionParams frp)
		{
			_formParams.RemoveAll(p => p.Form == frp.Form && p.Resolution == frp.Resolution);
			_formParams.Add(frp);
		}
	}

	/// <summary>
	/// Where a form was placed at a screen resolution; forms derive it to keep more of their state.
	/// </summary>
	[Serializable]
	public class FormResolutionParams
	{
		[XmlAttribute]
		public string Form { get; set; }
		[XmlAttribute]
		public string Resolution { get; set; }
		[XmlAttribute]
		public int Left { get; set; }
		[XmlAttribute]
		public int Top { get; set; }
		[XmlAttribute]
		public int Width { get; set; }
		[XmlAttribute]
		public int Height { get; set; }
		[XmlAttribute]
		public bool Maximized { get; set; }
	}
}
