/*
 * baseChartPropBag converts chart settings to and from XML text through Serializer. Subclasses
 * choose serializer options in adjustSerializer and apply a loaded copy in initChart. Save
 * serializes this object into memory and returns the text. Load deserializes a new object of the
 * same runtime type and passes it to initChart.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Drawing.Text;
using System.Resources;


namespace C1.Win.C1ChartBase
{
	[Serializable]
	internal class baseChartPropBag
	{
		/// <summary>
		/// Setting the value loads it at once. Load() then empties m_data, so reading right after a
		/// set returns an empty string.
		/// </summary>
		public string Data
		{
			get{return(this.m_data);}
			set
			{
				m_data = value;
				Load();
			}
		}
		private string m_data = string.Empty;

		public baseChartPropBag(){}

		public virtual void adjustSerializer(Serializer sz)
		{
		}

		/// <summary>
		/// With withFormat set, the XML is indented two spaces per level. The stream is rewound
		/// before reading, or the reader would start at the end and return nothing.
		/// </summary>
		public  virtual string Save(bool withFormat)
		{
			MemoryStream stream = new MemoryStream();
			Serializer ss = new Serializer();
			if (withFormat)
			{
				ss.Formatting = Formatting.Indented;
				ss.Indentation = 2;
			}
			adjustSerializer(ss);
			XmlTextWriter outwr;
			string s = "";
			ss.Serialize(stream, this, null, out outwr);

			stream.Seek(0, SeekOrigin.Begin);
			StreamReader sr = new StreamReader(stream);
			s = sr.ReadToEnd();
			sr.Close();
			outwr.Close();
			return(s);
		}

		public virtual string Save()
		{
			return( Save(false));
		}

		/// <summary>
		/// Null or empty text does nothing. initChart runs only if deserialization returns an
		/// object.
		/// </summary>
		public virtual void Load(string s, bool reset)
		{

			if (s == null || s.Length == 0)
				return;

			MemoryStream stream=null;
			StreamWriter sw=null;
			baseChartPropBag temp = null;
			stream = new MemoryStream();
			sw = new StreamWriter(stream);
			sw.Write(s);
			sw.Flush();
			stream.Seek(0, SeekOrigin.Begin);

			Serializer ss = new Serializer();
			this.adjustSerializer(ss);
			temp = (baseChartPropBag)ss.Deserialize(stream, this.GetType());

			if(sw != null)
				sw.Close();
			if(stream != null)
				stream.Close();

			if(temp != null)
				initChart(temp, reset);

		}

		public virtual void Load()
		{
			this.Load(m_data, false);
			m_data = string.Empty;
		}

		protected virtual void initChart(baseChartPropBag bag, bool reset)
		{}

		/// <summary>
		/// Loads with reset true, unlike Load() and Data, which pass false.
		/// </summary>
		public virtual void LoadFromFile(string filename)
		{
			StreamReader sr = File.OpenText(filename);
			string s;
			s =  sr.ReadToEnd();
			sr.Close();
			this.Load(s, true);
		}

		public virtual void SaveToFile(string filename)
		{
			StreamWriter sr = File.CreateText(filename);
			sr.Write(this.Save(true));
			sr.Close();
		}
	}
}
