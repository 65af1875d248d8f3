using System.ComponentModel;
using System.ComponentModel.Design;
using System.Xml;
using System.Xml.Serialization;

using C1.Win.C1ChartBase;

namespace C1.Win.C1Chart
{
	/// <summary>
	/// This class is responsible for serializing and deserializing
	/// the ChartData object.
	/// </summary>
	internal class ChartDataSerializer
	{
		private Chart2DLayoutEnum		m_layout;
		private double					m_hole = float.MaxValue;
		private bool					m_defaultSet;
		private DataSeriesCollectionSerializer	m_dscs;

		/// <summary>
		/// Default constructor required for deserialization.
		/// </summary>
		public ChartDataSerializer( )
		{
			this.m_dscs = new DataSeriesCollectionSerializer( );
		}

		private void _initChartDataSerializer( ChartData cd )
		{
			if ( cd == null )
				return;
			this.m_hole = cd.m_hole;
			this.m_layout = cd.m_layout;
			this.m_defaultSet = cd.m_defaultSet;
			// Takes a snapshot of the current series. Later changes to the ChartData are not seen
			// by this serializer.
			this.m_dscs = new DataSeriesCollectionSerializer( cd.SeriesList );
		}

		/// <summary>
		/// This constructor requires a ChartData object whose series
		/// are serialized down to their data.
		/// </summary>
		/// <param name="cd"></param>
		public ChartDataSerializer( ChartData cd )
		{
			_initChartDataSerializer( cd );
		}

		/// <summary>
		/// Overwrites the fields directly, bypassing the property setters, so the only change
		/// notification comes from rebuilding the series list.
		/// </summary>
		internal void SetChartData( ChartData cd )
		{
			if ( cd == null )
				return;
			cd.m_hole = this.m_hole;
			cd.m_layout = this.m_layout;
			// Restoring DefaultSet stops sample data from being added to a chart loaded with an
			// empty series list.
			cd.m_defaultSet = this.m_defaultSet;
			this.m_dscs.SetChartDataSeriesCollection( cd.SeriesList );
		}
	
		/// <summary>
		/// See ChartData.Layout.
		/// </summary>
		[
		XmlAttribute( ),
		DefaultValue( Chart2DLayoutEnum.ArrayLayout )
		]
		public Chart2DLayoutEnum Layout
		{
			get
			{
				return this.m_layout;
			}
			set
			{
				this.m_layout = value;
			}
		}

		/// <summary>
		/// See ChartData.Hole.
		/// </summary>
		[
		XmlAttribute,
		DefaultValue( float.MaxValue )
		]
		public double Hole
		{
			get
			{
				return this.m_hole;
			}
			set
			{
				this.m_hole = value;
			}
		}

		/// <summary>
		/// This indicates whether data is set into the ChartData already, either by
		/// the VS designer Editor, or by specifying data.
		/// </summary>
		[
		XmlAttribute,
		DefaultValue( false )
		]
		public bool DefaultSet
		{
			get
			{
				return this.m_defaultSet;
			}
			set
			{
				this.m_defaultSet = value;
			}
		}

		/// <summary>
		/// See ChartData.SeriesList.
		/// </summary>
		[
		DesignerSerializationVisibility( DesignerSerializationVisibility.Content ),
		CollectionElementType( typeof( DataSeriesSerializer ) )
		]
		public DataSeriesCollectionSerializer DataSeriesCollection
		{
			get
			{
				return this.m_dscs;
			}
		}
	} // class ChartDataSerializer

	internal class DataSeriesCollectionSerializer : System.Collections.CollectionBase
	{
		/// <summary>
		///  For XML Serialization only.
		/// </summary>
		public DataSeriesCollectionSerializer( )
		{
		}

		/// <summary>
		/// Constructor that sets its contents to that of a ChartDataSeriesCollection.
		/// </summary>
		/// <param name="cdsc"></param>
		public DataSeriesCollectionSerializer( ChartDataSeriesCollection cdsc )
		{
			foreach  ( ChartDataSeries cds in cdsc )
			{
				DataSeriesSerializer dss = new DataSeriesSerializer( cds );
				this.InnerList.Add( dss );
			}
		}

		/// <summary>
		/// This function takes its contents and adds them to the specified
		/// ChartDataSeriesCollectiion.
		/// </summary>
		/// <param name="cdsc"></param>
		public void SetChartDataSeriesCollection( ChartDataSeriesCollection cdsc )
		{
			// Replaces the whole collection. Each series is created through AddNewSeries, so it
			// gets an automatic name, symbol and colours before the saved values are applied.
			cdsc.Clear( );
			foreach ( DataSeriesSerializer dss in this )
			{
				ChartDataSeries cds = cdsc.AddNewSeries( );
				dss.SetChartDataSeries( cds );
			}
		}

		public DataSeriesSerializer this[int index]
		{
			get
			{
				return (DataSeriesSerializer)this.InnerList[index];
			}
			set
			{
				this.InnerList[index] = value;
			}
		}
	} // class DataSeriesCollectionSerializer
} // namespace C1.Win.C1Chart
