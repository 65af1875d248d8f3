using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Reflection;
using C1.Win.C1ChartBase;
using C1.Util.Licensing;

namespace C1.Win.C1Chart
{
	//============================================================================
	// C1 chart
	//============================================================================
	/// <summary>
	/// C1Chart class
	/// </summary>
	[Designer(typeof(C1.Win.C1Chart.Designer.ChartDesigner))]
	public class C1Chart : baseChart
	{
		private System.ComponentModel.Container components = null;
		private ChartLabels m_labels;
		private ChartGroups m_groups;
		
		public override Assembly GetCallingAssembly()
		{
			return m_callingAssembly;
		}

		#region initialization
		private void initChart2D()
		{
			// These will be reinitialized later, after copying from styleContext
			l_style = null;
			l_header = null;
			l_footer = null;
			l_area = null;
			l_legend = null;
			//------------------------------------------------

			m_groups = new ChartGroups(this);
			m_chartarea = new ChartArea( m_areaStyle, this);
			m_legend = new ChartLegend( m_legendStyle, this);
			m_labels = new ChartLabels( this);
			// The property bag is created last because it refers to the groups, area, legend and
			// labels built above.
			m_bag = new Chart2DPropBag( this);
		}

		//--------------------------------------------------------------------------
		public override void Reset()
		{
			// The batch update keeps Reset from repainting in the middle. The single repaint comes
			// from EndBatchUpdate.
			StartBatchUpdate();
			base.Reset();
			initChart2D();
			this.m_unique=0;
			EndBatchUpdate();
		}
		#endregion

		#region private fields

		/// <summary>
		/// The assembly that created this control. It has to be captured here,
		/// because Assembly.GetCallingAssembly called in a base class
		/// returns the calling assembly of the base class instead.
		/// </summary>
		private Assembly m_callingAssembly = Assembly.GetCallingAssembly();

		private int m_unique;

		// the wizard form open on this chart, while the designer runs it
		internal C1.Win.C1Chart.Designer.ChartWizardForm m_wizForm;

		private Style l_style;
		private Title l_header;
		private Title l_footer;
		private Area l_area;
		private Legend l_legend;
		#endregion

		#region constructor/dispose

		/// <summary>
		/// default constructor
		/// </summary>
		public C1Chart() 
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			initChart2D();
		}
		/// <summary>
		/// constructor, to be called in derived constructor
		/// </summary>
		/// <param name="info"></param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected C1Chart( string info ) : base( info)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			initChart2D();
		}
		#endregion

		internal string getVersion()
		{
			return "";
		}

		//--------------------------------------------------------------------------
		internal int unique()
		{
			// Returns the current counter value, then increments it. Reset sets it back to 0, so
			// the first call after a reset returns 0.
			int a = m_unique;
			m_unique++;
			return a;
		}

		internal ChartArea _chartarea
		{
			get { return (ChartArea)m_chartarea; }
		}

		internal virtual baseStyleContext StyleContext
		{
			get
			{
				return m_styles;
			}
			set
			{
				m_styles = value;
				// The handler is detached before setStyle and attached again afterwards, so
				// swapping the style context does not raise OnStyleChanged.
				m_ctrlStyle.StyleChanged -= new baseChartStyleEventHandler(OnStyleChanged);
				m_ctrlStyle.setStyle( m_styles.GetStyle( "Control"));
				m_ctrlStyle.StyleChanged += new baseChartStyleEventHandler(OnStyleChanged);

				// Each child element is pointed at the new context through the control style. A
				// child left out would keep styles from the old context.
				m_chartarea.replaceContext( m_ctrlStyle);
				m_footer.replaceContext( m_ctrlStyle);
				m_header.replaceContext( m_ctrlStyle);
				m_legend.replaceContext( m_ctrlStyle);
				m_labels.replaceContext( m_ctrlStyle);

			}
		}

		//----------------------------------------------------------------------
		protected void SetDefaultData()
		{
			m_groups._setDefaultData();
		}

		//------------------------------------------------------------------------------
		public override void Draw( Graphics g, Rectangle r)
		{
            // The groups cache is cleared before every draw so stale computed values are not
            // reused.
            m_groups.clearCache();
            base.Draw( g, r);
            // Labels are drawn after the base drawing so they appear above the chart, including
            // its border.
            m_labels.DrawLabels( g,r);
		}

		//----------------------------------------------------------------
		public ChartRegionEnum ChartRegionFromCoord( int XCoord, int YCoord)
		{
			// Labels are hit-tested first because they are drawn on top of every other region.
			int regionCode = m_labels.getRegionCode( XCoord, YCoord);
			if ( regionCode == 0)
				regionCode = getRegionFromCoord( XCoord, YCoord);
			return (ChartRegionEnum)regionCode;
		}

		#region dll-related stuff
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		public new void Dispose()
		{
			if( components != null)
				components.Dispose();
			
			base.Dispose();
		}
		//----------------------------------------------------------------
		#endregion
		#region designer-generated sorce code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// C1Chart
			// 
			this.Size = new System.Drawing.Size(248, 128);
		}
		#endregion
		//----------------------------------------------------------------
		#region top-level properties

		//--------------------------------------------------------------------
		/// <summary>
		/// If true, the Chart redraws immediately after every update. 
		/// The default is true. If you set this property to false, it is your 
		/// responsibility to redraw the
		/// chart. This reduces time spent updating in response to many changes.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue(true)]
		public bool Repaint
		{
			get
			{
				return m_allowInvalidate;
			}
			set
			{
				// Setting this back to true repaints right away, which picks up changes made while
				// repainting was off.
				m_allowInvalidate = value;
				if (value)
					Invalidate();
			}
		}

		//----------------------------------------------------------------------
		/// <summary>
		/// The style to be applied to the control as a whole.
		/// Its height and width are determined by the control's size
		/// </summary>
		public Style Style
		{
			get
			{
				if ( l_style == null)
					l_style = C1.Win.C1Chart.Style.newStyleFromBaseStyle( m_ctrlStyle);
				return l_style;
			}
		}

		public bool ShouldSerializeStyle()
		{
			return m_ctrlStyle.isSpecialized();
		}

		public void ResetStyle()
		{
			m_ctrlStyle.clearSpecialization();
		}

		//----------------------------------------------------------------------
		/// <summary>
		/// The Header Title, displayed at the top of the control
		/// </summary>
		public new Title Header
		{
			get 
			{
				if ( l_header == null)
					l_header = C1.Win.C1Chart.Title.newTitleFromBaseTitle( base.Header);
				return l_header;
			}
		}

		//----------------------------------------------------------------------
		/// <summary>
		/// The Footer Title, displayed at the bottom of the control
		/// </summary>
		public new Title Footer
		{
			get 
			{
				if ( l_footer == null)
					l_footer = C1.Win.C1Chart.Title.newTitleFromBaseTitle( base.Footer);
				return l_footer;
			}
		}

		//----------------------------------------------------------------------
		/// <summary>
		/// The Chart is the center part of the control with
		/// two axes, tick marks, and a series of plot values
		/// </summary>
		public new Area ChartArea
		{
			get 
			{
				if ( l_area == null)
					l_area = C1.Win.C1Chart.Area.newAreaFromChartArea( (ChartArea)base.ChartArea);
				return l_area;
			}
		}
		//----------------------------------------------------------------------
		/// <summary>
		/// String labels to be shown on the chart at specific coordinates
		/// grows to cover the entire area and covers other elements including the
		/// plot(to a certain extent)
		/// </summary>
		public ChartLabels ChartLabels
		{
			get { return m_labels; }
		}
		//----------------------------------------------------------------------
		/// <summary>
		/// Collection of sets of Y Data to be plotted
		/// </summary>
		public ChartGroups ChartGroups
		{
			get { return m_groups; }
		}
		//----------------------------------------------------------------------
		/// <summary>
		/// The Legend explains the plot legend, if necessary
		/// </summary>
		public new Legend Legend
		{
			get 
			{
				if ( l_legend == null)
					l_legend = C1.Win.C1Chart.Legend.newLegendFromChartLegend( (ChartLegend)base.Legend);
				return l_legend;
			}
		}
		//----------------------------------------------------------------
		#endregion
		//------------------------------------------------------------------------
		public void SaveChartToFile( string Filename)
		{
			m_bag.SaveToFile( Filename);
		}

		//------------------------------------------------------------------------
		public void LoadChartFromFile( string Filename)
		{
			StartBatchUpdate();
			// The batch count is restored in finally, because a failed load that left it raised
			// would block every later repaint.
			try
			{
				m_bag.LoadFromFile( Filename);
			}
			finally
			{
				EndBatchUpdate();
			}
		}

		//------------------------------------------------------------------------
		/// <summary>
		/// Saves the chart settings to a string
		/// </summary>
		/// <returns>
		/// A String containing the chart settings
		/// </returns>
		public override string SaveChartToString()
		{
			
			return m_bag.Save();
		}

		/// <summary>
		/// Saves the chart settings to a string
		/// </summary>
		/// <returns>
		/// A String containing the chart settings
		/// </returns>
		public string SaveChartToString( bool formatting)
		{
			return m_bag.Save(formatting);
		}

		//------------------------------------------------------------------------
		/// <summary>
		/// Loads chart settings from the selected string
		/// </summary>
		/// <param name="str">
		/// A string containing the chart settings
		/// </param>
		public override void LoadChartFromString( string str)
		{
			StartBatchUpdate();
			// As in LoadChartFromFile, the batch count is restored in finally, so an exception
			// does not leave it raised.
			try
			{
				m_bag.Load( str, true);
			}
			finally
			{
				EndBatchUpdate();
			}
		}
		/// <summary>
		/// Loads chart groups from the selected string
		/// </summary>
		/// <param name="str">
		/// A string containing the chart groups
		/// </param>
		internal void LoadChartGroups( string str)
		{
			StartBatchUpdate();
			Chart2DPropBag p = m_bag as Chart2DPropBag;
			if (p != null)
			{
				p.LoadChartGroups( str);
			}
			EndBatchUpdate();
		}

		//------------------------------------------------------------------------
		/// <summary>
		/// Assembly File Version. 
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AssemblyFileVersionString
		{
			get { return getAssemblyFileVersionString(); }
		}

		//------------------------------------------------------------------------
		/// <summary>
		/// Assembly Version.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AssemblyVersionString { get { return getAssemblyVersionString(); } }
		//------------------------------------------------------------------------

		//----------------------------------------------------------------
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event System.EventHandler TextChanged;

		[EditorBrowsable(EditorBrowsableState.Never)]
		new public string Text
		{
			get { return base.Text; }  
			set { base.Text = value; }  
		}
	}
}
