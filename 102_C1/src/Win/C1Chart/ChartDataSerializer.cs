/*
 * Converts a ChartData and its series into plain objects that XmlSerializer can read and write,
 * and copies such objects back into the chart. ChartDataSerializer holds the chart-level layout,
 * hole value and default flag plus a DataSeriesCollectionSerializer, which holds one
 * DataSeriesSerializer per series. The constructors that take chart objects capture their state,
 * and SetChartData, SetChartDataSeriesCollection and SetChartDataSeries write it back in the same
 * nesting. Each series keeps its five double arrays as semicolon-separated text, and its data
 * types as a semicolon-separated list of type names with a leading "System." removed. axisCache
 * holds x, y and y2 minimum and maximum fields.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

using C1.Win.C1ChartBase;

namespace C1.Win.C1Chart
{
	/// <summary>
	/// This class is for internal use only.
	/// It is used with XmlSerializer during C1Chart serialization.
	/// </summary>
	internal class ChartDataSerializer
	{
		private Chart2DLayoutEnum m_layout;
		/// <summary>
		/// Starts at float.MaxValue, the same value the Hole property declares as its default.
		/// </summary>
		private double m_hole = float.MaxValue;
		private bool m_defaultSet = false;
		private DataSeriesCollectionSerializer m_dscs;


		public ChartDataSerializer()
		{
			// XmlSerializer uses this constructor when reading; DataSeriesCollection has no
			// setter, so the collection must exist here for the serializer to add entries to it.
			m_dscs = new DataSeriesCollectionSerializer();
		}

		private void _initChartDataSerializer(ChartData cd)
		{
			// A null chart leaves every field at its initial value.
			if(cd == null)
				return;
			m_hole = cd.m_hole;
			m_layout = cd.m_layout;
			m_defaultSet = cd.m_defaultSet;
			// Builds a new serializer entry for each current series rather than keeping the
			// chart's own list.
			m_dscs = new DataSeriesCollectionSerializer(cd.SeriesList);
		}

		public ChartDataSerializer(ChartData cd)
		{
			_initChartDataSerializer(cd);
		}

		internal void SetChartData(ChartData cd)
		{
			if(cd == null)
				return;
			cd.m_hole = m_hole;
			cd.m_layout = m_layout;
			cd.m_defaultSet = m_defaultSet;
			// The target series list is rebuilt from the stored entries, not merged with the
			// series already there.
			m_dscs.SetChartDataSeriesCollection(cd.SeriesList);
		}

		#region properties

		[XmlAttribute]
		[DefaultValue(Chart2DLayoutEnum.ArrayLayout)]
		public Chart2DLayoutEnum Layout
		{
			get { return m_layout; }
			set {m_layout = value;}
		}

		[XmlAttribute]
		[DefaultValue(float.MaxValue)]
		public double Hole
		{
			get { return m_hole; }
			set {m_hole = value;}
		}

		[XmlAttribute]
		[DefaultValue(false)]
		public bool DefaultSet
		{
			get { return m_defaultSet; }
			set {m_defaultSet = value;}
		}

		/// <summary>
		/// A getter-only collection marked for content serialization, so its items are written and
		/// read instead of the property itself being replaced.
		/// </summary>
		[C1.Win.C1ChartBase.DesignerSerializationVisibilityAttribute(C1.Win.C1ChartBase.DesignerSerializationVisibility.Content)]
		[CollectionElementType(typeof(DataSeriesSerializer))]
		public DataSeriesCollectionSerializer DataSeriesCollection
		{
			get { return m_dscs; }
		}

		#endregion properties
	}

	#region DataSeriesCollectionSerializer

	/// <summary>
	/// This class is for internal use only.
	/// It is used with XmlSerializer during C1Chart serialization.
	/// </summary>
	internal class DataSeriesCollectionSerializer : System.Collections.CollectionBase
	{
		public DataSeriesCollectionSerializer() : base()
		{
		}
		
		public DataSeriesCollectionSerializer(ChartDataSeriesCollection cdsc) : base()
		{
			DataSeriesSerializer dss;
			// Entries are added in enumeration order, which SetChartDataSeriesCollection keeps
			// when it rebuilds the series.
			foreach(ChartDataSeries cds in cdsc)
			{
				dss = new DataSeriesSerializer(cds);
				InnerList.Add(dss);
			}
		}

		public void SetChartDataSeriesCollection(ChartDataSeriesCollection cdsc)
		{
			// Clearing first makes the series count equal the number of stored entries; each entry
			// then fills a fresh series from AddNewSeries.
			cdsc.Clear();
			foreach(DataSeriesSerializer dss in this)
			{
				ChartDataSeries cds = cdsc.AddNewSeries();
				dss.SetChartDataSeries(cds);
			}
		}

		#region stuff

		public DataSeriesSerializer this[int index]
		{
			get { return (DataSeriesSerializer)InnerList[index]; }
			set { InnerList[index] = value; }
		}

		#endregion stuff

	}
	#endregion DataSeriesCollectionSerializer

	#region DataSeriesSerializer

	/// <summary>
	/// This class is for internal use only.
	/// It is used with XmlSerializer during C1Chart serialization.
	/// </summary>
	internal class DataSeriesSerializer
	{
		private const string sysPrefix = "System.";

		private FitTypeEnum m_fitType;
		private ChartLineStyle m_lineStyle;
		private ChartSymbolStyle m_symStyle;
		private bool m_legendEntry = true;
		private string m_seriesName;
		private int m_offset;
		private SeriesDisplayEnum m_seriesDisplay;

		private string m_x = String.Empty;
		private string m_y = String.Empty;
		private string m_y1 = String.Empty;
		private string m_y2 = String.Empty;
		private string m_y3 = String.Empty;

		/// <summary>
		/// Holds the five data type names joined by ';', written by getTypes and read by setTypes.
		/// </summary>
		private string m_types = String.Empty;

		#region ctors

		public DataSeriesSerializer()
		{
		}

		public DataSeriesSerializer(ChartDataSeries cds)
		{
			if(cds == null)
				return;

			m_seriesName = cds.m_label;
			m_fitType = cds.m_fitType;
			m_lineStyle = cds.m_lstyle;
			m_symStyle = cds.m_sstyle;
			m_offset = cds.m_offset;
			m_legendEntry = cds.m_legendEntry;
			m_seriesDisplay = cds.m_seriesDisplay;

			// A series without point data keeps empty strings for X through Y3 and for DataTypes.
			ChartPointData cpd = cds.m_cpdata;
			if(cpd != null)
			{
				// These internal setters turn each double array into its semicolon-separated
				// string form.
				_x = cpd.m_xData;
				_y = cpd.m_yData;
				_y1 = cpd.m_y1Data;
				_y2 = cpd.m_y2Data;
				_y3 = cpd.m_y3Data;
				getTypes(cpd);
			}
		}
		
		#endregion ctors

		public void SetChartDataSeries(ChartDataSeries cds)
		{
			if(cds == null)
				return;
			cds.m_label = m_seriesName;
			cds.m_fitType = m_fitType;
			cds.m_lstyle = m_lineStyle;
			// Styles read from XML are linked back to the receiving series through m_notify.
			cds.m_lstyle.m_notify = cds;
			cds.m_sstyle = m_symStyle;
			cds.m_sstyle.m_notify = cds;
			cds.m_offset = m_offset;
			cds.m_seriesDisplay = m_seriesDisplay;
			cds.m_legendEntry = m_legendEntry;
			ChartPointData cpd = cds.m_cpdata;
			// When the target series has no point data, the stored values and types are not
			// applied.
			if(cpd != null)
			{
				cpd.m_xData = _x;
				cpd.m_yData = _y;
				cpd.m_y1Data = _y1;
				cpd.m_y2Data = _y2;
				cpd.m_y3Data = _y3;
				setTypes(cpd);
			}
		}

		#region hack for converting Types

		// this code strips off System. from the front of the text type names
		// so they are more easily editable.
		// this code replaces those prefixes before getting the type.

		private string typeToString(Type t)
		{
			// For example, typeof(double) gives "System.Double", which is stored as "Double".
			string temp = t.ToString();
			if(temp.StartsWith(sysPrefix))
				temp = temp.Substring(sysPrefix.Length);
			return temp;
		}

		private Type stringToType(string ts)
		{
			string temp = ts;
			// A name without a dot gets the prefix back, so "Double" becomes "System.Double";
			// Type.GetType returns null for a name it cannot resolve.
			if(temp.IndexOf('.') < 0)
				temp = sysPrefix + ts;
			return Type.GetType(temp);
		}

		private void setTypes(ChartPointData cpd)
		{
			// A null or empty list leaves the existing data types unchanged.
			if(m_types != null && !m_types.Equals(String.Empty))
			{
				string[] ta = m_types.Split(';');
				for(int i=0; i<ta.Length; i++)
				{
					// Entries beyond the length of m_dataTypes are ignored, and slots with no
					// entry keep their current type.
					if(i<cpd.m_dataTypes.Length)
						cpd.m_dataTypes[i] = stringToType(ta[i]);
				}
			}
		}

		private void getTypes(ChartPointData cpd)
		{
			Type[] ta = cpd.m_dataTypes;
			// Reads exactly five entries, so five double types give
			// "Double;Double;Double;Double;Double".
			m_types = typeToString(ta[0]) + ";"
					+ typeToString(ta[1]) + ";"
					+ typeToString(ta[2]) + ";"
					+ typeToString(ta[3]) + ";"
					+ typeToString(ta[4]);
		}

		#endregion hack for converting Types
		#region properties

		#region real properties


		[XmlAttribute]
		[DefaultValue(FitTypeEnum.Line)]
		public FitTypeEnum FitType
		{
			get { return m_fitType; }
			set {m_fitType = value;}
		}

		public ChartLineStyle LineStyle
		{
			get { return m_lineStyle; }
			set {m_lineStyle = value;}
		}

		public ChartSymbolStyle SymbolStyle
		{
			get { return m_symStyle; }
			set {m_symStyle = value;}
		}

		/// <summary>
		/// Has no declared default, so the label is written whenever it is not null.
		/// </summary>
		[XmlAttribute]
		public string SeriesLabel
		{
			get { return m_seriesName; }
			set {m_seriesName = value;}
		}

		[XmlAttribute]
		[DefaultValue(0)]
		public int Offset
		{
			get { return m_offset; }
			set {m_offset = value;}
		}

		[DefaultValue(SeriesDisplayEnum.Show)]
		public SeriesDisplayEnum Display
		{
			get { return m_seriesDisplay; }
			set {m_seriesDisplay = value;}
		}

		[DefaultValue(true)]
		public bool LegendEntry
		{
			get { return m_legendEntry; }
			set {m_legendEntry = value;}
		}

		/// <summary>
		/// X through Y3 hold the values as text; the internal _x through _y3 properties convert
		/// between this text and double arrays.
		/// </summary>
		public string X
		{
			get { return m_x; }
			set {m_x = value;}
		}

		public string Y
		{
			get { return m_y; }
			set {m_y = value;}
		}

		public string Y1
		{
			get { return m_y1; }
			set {m_y1 = value;}
		}

		public string Y2
		{
			get { return m_y2; }
			set {m_y2 = value;}
		}

		public string Y3
		{
			get { return m_y3; }
			set {m_y3 = value;}
		}

		public string DataTypes
		{
			get { return m_types; }
			set {m_types = value;}
		}

		#endregion

		#region conversion functions
		private string daToString(double[] da)
		{
			// Both directions use baseChartUtils with ';' as the separator, so the text written
			// here parses back with stringToDA.
			return C1.Win.C1ChartBase.baseChartUtils.DoubleArrayToString(da, ';');
		}

		private double[] stringToDA(string ds)
		{
			return C1.Win.C1ChartBase.baseChartUtils.StringToDoubleArray(ds, ';');
		}

		/// <summary>
		/// Being internal, these properties are not serialized; each get parses the string again
		/// and returns a new array.
		/// </summary>
		internal double[] _x
		{
			get { return stringToDA(m_x); }
			set { m_x = daToString(value); }
		}

		internal double[] _y
		{
			get { return stringToDA(m_y); }
			set { m_y = daToString(value); }
		}

		internal double[] _y1
		{
			get { return stringToDA(m_y1); }
			set { m_y1 = daToString(value); }
		}

		internal double[] _y2
		{
			get { return stringToDA(m_y2); }
			set { m_y2 = daToString(value); }
		}

		internal double[] _y3
		{
			get { return stringToDA(m_y3); }
			set { m_y3 = daToString(value); }
		}

		#endregion conversion functions
		#endregion properties
	}
	#endregion DataSeriesSerializer
}
namespace C1.Win.C1Chart
{
	#region axisCache
	internal class axisCache
	{
		/// <summary>
		/// Each minimum starts at Double.MaxValue and each maximum at Double.MinValue, so a new
		/// cache holds an empty range.
		/// </summary>
		internal double m_xMin = Double.MaxValue;
		internal double m_xMax = Double.MinValue;
		internal double m_yMin = Double.MaxValue;
		internal double m_yMax = Double.MinValue;
		internal double m_y2Min = Double.MaxValue;
		internal double m_y2Max = Double.MinValue;
	}
	#endregion axisCache
}
