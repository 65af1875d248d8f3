using System.ComponentModel;
using System.Drawing;
using C1.Util.Localization;
using C1.Win.C1ChartBase;
#if NET35
using C1.Win.C1ChartBase.Extended.Win.C1.Win.C1Chart;
#endif
namespace C1.Win.C1Chart
{
	/// <summary>
	/// This is the class that defines the ChartLabels, which represent all of the text that
	/// is displayed on the #C1Chart control. 
	/// </summary>
	[TypeConverter(typeof(c1ChartTypeConverter))]
	public class ChartLabels
	{
		private C1Chart m_chart;
		private baseChartStyle m_defStyle;
		private LabelsCollection m_labelsCollection;
		private int m_unique;
		
		/// <summary>
		/// Constructor for the ChartLabels.
		/// </summary>
		public ChartLabels()
		{
			m_labelsCollection = new LabelsCollection(this);
		}

		/// <summary>
		/// Constructor for the ChartLabels.
		/// </summary>
		/// <param name="chart"># C1Chart that contains chart labels.</param>
		public ChartLabels(C1Chart chart)
		{
			m_chart = chart;
			m_defStyle = new baseChartStyle(m_chart.AddStyle("LabelStyleDefault", m_chart.Style._style));
			m_defStyle.BackColor = Color.Transparent;
			m_defStyle.setAsDefaultStyle();
			m_defStyle.StyleChanged += new C1.Win.C1ChartBase.baseChartStyleEventHandler(onDefStyleChanged);
			m_labelsCollection = new LabelsCollection(this);
		}

		internal int _unique()
		{
			int ret = m_unique;
			++m_unique;
			return ret;
		}

		internal void setChart(C1Chart chart)
		{
			m_chart = chart;
		}
		
		internal void setDefaultStyle(C1.Util.Styles.Style bcStyle)
		{
			m_defStyle.StyleChanged -= new C1.Win.C1ChartBase.baseChartStyleEventHandler(onDefStyleChanged);
			m_defStyle.setStyle(bcStyle);
			m_defStyle.StyleChanged += new C1.Win.C1ChartBase.baseChartStyleEventHandler(onDefStyleChanged);
		}

		// Replaces the default label style with the style taken
		// from the new context.
		internal void replaceContext(baseChartStyle styleInNewContext)
		{
			m_defStyle.replaceStyle(styleInNewContext.utilStyle());
		}

		internal C1Chart _chart
		{
			get
			{
				return m_chart;
			}
		}

		internal int Count
		{
			get
			{
				return m_labelsCollection.Count;
			}
		}

		/// <summary>
		/// Returns a label that hits the given point.
		/// </summary>
		public bool LabelFromCoord(int XCoord, int YCoord, ref int LabelIndex)
		{
			int dummy;
			LabelIndex = getLabelAtCoord(XCoord, YCoord, out dummy);
			return LabelIndex >= 0;
		}
		
		internal int getLabelAtCoord(int XCoord, int YCoord, out int regionCode)
		{
			int count = Count;
			if(count > 0)
			{
				// Start at the top of the labels
				for(int i = count - 1; i >= 0; i--)
				{
					ChartLabel label = this[i]._label;
					if(label != null && label.Visible)
					{
						int ret = label.getRegionCode(XCoord, YCoord);
						if(ret != 0)
						{
							regionCode = ret;
							return i;
						}
					}
				}
			}

			regionCode = 0;
			return -1;
		}

		internal int getRegionCode(int XCoord, int YCoord)
		{
			int regionCode;
			getLabelAtCoord(XCoord, YCoord, out regionCode);
			return regionCode;
		}
		
		internal void setLabelsCollection(LabelsCollection labColl)
		{
			m_labelsCollection = labColl;
		}
	
		internal void DrawLabels(Graphics g,Rectangle r)
		{
			int count = m_labelsCollection.Count;
            
			if(count > 0)
			{
				for(int i = 0; i < count; i++)
				{
					Label label = this[i];
                    ChartLabel cLab = label._label;
					if(cLab.Visible)
					{
						cLab.Draw(g, r);
					}
				}
			}
		}

		internal void NotifyChanges()
		{
			m_chart.Invalidate();
		}
		
		void onDefStyleChanged(object sender, C1.Win.C1ChartBase.baseChartStyleEventArgs e)
		{
			NotifyChanges();
		}

		internal baseChartStyle _defaultLabelStyle
		{
			get 
			{ 
				return m_defStyle; 
			}
			set 
			{ 
				m_defStyle = value;
				NotifyChanges();
			}
		}

		private Style dl_style;

		/// <summary>
		/// Returns the DefaultLabelStyle. All labels are inherited from this Style.
		/// </summary>
		[RefreshProperties(RefreshProperties.Repaint)]
		[C1Description("Gets the DefaultLabelStyle.  All labels inherit from this Style.")]
		public Style DefaultLabelStyle
		{
			get
			{
				if(dl_style == null)
				{
					dl_style = Style.newStyleFromBaseStyle(m_defStyle);
				}
				return dl_style;
			}
		}

		/// <summary>
		/// Gets a LabelsCollection. 
		/// </summary>
		[C1Description("Gets the LabelsCollection")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public LabelsCollection LabelsCollection
		{
			get 
			{ 
				return m_labelsCollection;
			}
		}

		/// <summary>
		/// Gets the specified label from the collection by a numerical index.
		/// </summary>
		[RefreshProperties(RefreshProperties.Repaint)]
		[C1Description("Gets the specified label from the collection by numerical index")]
		public Label this[int index]
		{
			get 
			{
				return m_labelsCollection[index]; 
			}
		}

		/// <summary>
		/// Gets the specified label from the collection by name.
		/// </summary>
		[C1Description("Gets the specified label from the collection by name")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public Label this [string name]
		{
			get 
			{
				return m_labelsCollection[name]; 
			}
		}

	}
}
