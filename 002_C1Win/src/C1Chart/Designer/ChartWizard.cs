/*
 * Adapts a C1Chart to the IChartWizard interface so wizard UI can read and write the settings of
 * the chart's first chart group. Apply pushes a WizardProps onto the chart, and Test reports
 * whether the chart already matches one. The other members fill PropertyGrid or MemoryStream
 * objects passed in as plain objects, edit the series list, and set titles. m_state holds a
 * serialized snapshot from SaveState that RestoreState reloads; the constructor takes the first
 * snapshot, so the chart can be rolled back to how it was when the wizard opened.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using C1.Win.C2.Chart;
using C1.Win.C1Chart;


namespace C1.Win.C1Chart.Designer
{
	// accessor to the standalone designer
	internal class ChartWizard : IChartWizard
	{
        private C1Chart m_chart;
		/// <summary>
		/// Becomes true on any SaveState call after construction; Apply and the series edits do not
		/// set it.
		/// </summary>
		private bool m_changed = false;
		/// <summary>
		/// Serialized chart; empty means no snapshot, and RestoreState then does nothing.
		/// </summary>
		private string m_state = string.Empty;

		internal ChartWizard(C1Chart chart)
		{
			m_chart = chart;
			
			// initialize state
			SaveState(false);
			// SaveState sets m_changed to true, so it is reset here and Changed only reports saves
			// made after the wizard started.
			m_changed = false;
		}

        #region IChartWizard

        // apply wizard properties to the chart
        public void Apply(WizardProps wp)
        {
            // chart type
			m_chart.ChartGroups[0].ChartType = (Chart2DTypeEnum)wp.ChartType;
			m_chart.ChartGroups[0].Stacked = wp.Stacked;
            m_chart.ChartArea.Inverted = wp.Inverted;

			// setup series type(s)
			int sym = 1;
			// A value of -1 means undetermined; it becomes 0 when some series already has a shape,
			// so existing shapes are kept and none are assigned, or the number of defined
			// SymbolShapeEnum values when no series has one.
			int symCount = -1;
			if (wp.Symbols)
			{
				foreach (ChartDataSeries s in m_chart.ChartGroups[0].ChartData.SeriesList)
				{
					if (s.SymbolStyle.Shape != SymbolShapeEnum.None)
					{
						symCount = 0;
						break;
					}
				}
				if (symCount == -1)
				{

                    symCount = Enum.GetValues(typeof(SymbolShapeEnum)).Length;
				}
			}
			// Stays true only when no series has a nonzero offset; all series then get 20 below,
			// otherwise existing offsets are kept.
			bool offset = true;
			if (wp.Sliced)
			{
				foreach (ChartDataSeries grpSeries in m_chart.ChartGroups[0].ChartData.SeriesList)
				{
					if (grpSeries.Offset != 0)
					{
						offset = false;
						break;
					}
				}
			}
			foreach (ChartDataSeries s in m_chart.ChartGroups[0].ChartData.SeriesList)
			{
				if (wp.Lines)
				{
					if (s.LineStyle.Pattern == LinePatternEnum.None)
						s.LineStyle.Pattern = LinePatternEnum.Solid;
				}
				else
					s.LineStyle.Pattern = LinePatternEnum.None;

				if (wp.Symbols)
				{
					if (s.SymbolStyle.Shape == SymbolShapeEnum.None && symCount > 0)
					{

                        s.SymbolStyle.Shape = (SymbolShapeEnum)sym;
						// Cycles sym over 1 to symCount-1; with symCount 5 it gives 1, 2, 3, 4, 1,
						// so each series without a shape gets the next one.
						sym = (sym % (symCount - 1)) + 1;
					}
				}
				else
					s.SymbolStyle.Shape = SymbolShapeEnum.None;

				// The fit type is applied to every series whatever the chart type.
				s.FitType = (FitTypeEnum)wp.Fit;
				if (wp.Sliced)
				{
					if (offset)
					{
						s.Offset = 20;
					}
				}
				else
				{
					s.Offset = 0;
				}
			}
			m_chart.ChartGroups[0].Radar.Filled = wp.Filled;

			// 3D transforms
			if (wp.Is3D)
			{
				// Defaults of 45 and 45 are used only when both angles are zero, so an existing
				// view is kept; depth likewise defaults to 20 only when it is zero.
				if (m_chart.ChartArea.PlotArea.View3D.Rotation == 0 && m_chart.ChartArea.PlotArea.View3D.Elevation == 0)
				{
					m_chart.ChartArea.PlotArea.View3D.Elevation = 45;
					m_chart.ChartArea.PlotArea.View3D.Rotation = 45;
				}
				if (m_chart.ChartArea.PlotArea.View3D.Depth == 0)
				{
					m_chart.ChartArea.PlotArea.View3D.Depth = 20;
				}
				m_chart.ChartGroups.Group0.Use3D = true;
			}
			else
			{
				m_chart.ChartGroups.Group0.Use3D = false;
			}
		}

		// test wizard properties against the chart state
        public bool Test(WizardProps wp)
        {
			// Only properties that matter for the chosen type are compared: stacking for Area,
			// Bar, Line and Radar; inversion for Area, Bar and Line; lines and symbols for Bubble,
			// Polar, Radar and Line; fit only for Line with lines on; slicing for Pie.
			Chart2DTypeEnum type = (Chart2DTypeEnum)wp.ChartType;

			// check chart type
			if (m_chart.ChartGroups[0].ChartType != type)
				return false;
			if (type == Chart2DTypeEnum.Area || type == Chart2DTypeEnum.Bar || type == Chart2DTypeEnum.Line || type == Chart2DTypeEnum.Radar)
			{
				if (m_chart.ChartGroups[0].Stacked != wp.Stacked)
					return false;
			}
			if (type == Chart2DTypeEnum.Area || type == Chart2DTypeEnum.Bar || type == Chart2DTypeEnum.Line)
			{
                if (m_chart.ChartArea.Inverted != wp.Inverted)
                    return false;
			}

			// check series properties
			foreach (ChartDataSeries s in m_chart.ChartGroups[0].ChartData.SeriesList)
			{
				if (type == Chart2DTypeEnum.Bubble || type == Chart2DTypeEnum.Polar || type == Chart2DTypeEnum.Radar || type == Chart2DTypeEnum.Line)
				{
					if (wp.Lines)
					{
						if (type == Chart2DTypeEnum.Line)
						{
							if (s.FitType != (FitTypeEnum)wp.Fit)
							{
								return false;
							}
						}
						// With lines requested, every series must have a visible pattern.
						if (s.LineStyle.Pattern == LinePatternEnum.None)
							return false;
					}
					else
					{
						if (s.LineStyle.Pattern != LinePatternEnum.None)
							return false;
					}
				}
				if (type == Chart2DTypeEnum.Bubble || type == Chart2DTypeEnum.Polar || type == Chart2DTypeEnum.Radar || type == Chart2DTypeEnum.Line)
				{
					if (wp.Symbols)
					{
						if (s.SymbolStyle.Shape == SymbolShapeEnum.None)
							return false;
					}
					else
					{
						if (s.SymbolStyle.Shape != SymbolShapeEnum.None)
							return false;
					}
				}
				if (type == Chart2DTypeEnum.Pie)
				{
					if (wp.Sliced)
					{
						// With slicing requested, every series needs a nonzero offset, not
						// necessarily 20.
						if (s.Offset == 0)
							return false;
					}
					else
					{
						if (s.Offset != 0)
							return false;
					}
				}
			}

			// check radar properties
			if (type == Chart2DTypeEnum.Radar && m_chart.ChartGroups[0].Radar.Filled != wp.Filled)
				return false;

			// check 3D transforms
			if (wp.Is3D)
			{
				if (!m_chart.ChartGroups.Group0.Use3D)
					return false;
				if (m_chart.ChartArea.PlotArea.View3D.Depth == 0)
					return false;
				if (m_chart.ChartArea.PlotArea.View3D.Rotation == 0 && m_chart.ChartArea.PlotArea.View3D.Elevation == 0)
					return false;
			}
			else
			{
				// A non-3D request fails only when the chart is fully 3D, meaning depth, some
				// angle and Use3D are all set; for example depth 20, rotation 45 and Use3D false
				// still passes.
				if (m_chart.ChartArea.PlotArea.View3D.Depth != 0)
				{
					if (m_chart.ChartArea.PlotArea.View3D.Rotation != 0 || m_chart.ChartArea.PlotArea.View3D.Elevation != 0)
					{
						if (m_chart.ChartGroups.Group0.Use3D)
							return false;
					}
				}
			}
			return true;
		}

		// get chart type
		public ChartType GetChartType()
		{
            // Converts by numeric value between the two enums.
            return (ChartType)m_chart.ChartGroups[0].ChartType;
		}

		// set data object to app. object
		public void SetDataObject(object obj)
		{
			// The grid receives the type-specific settings object of group 0; HiLo, HiLoOpenClose
			// and Candle share HiLoData, and other types clear the selection.
			PropertyGrid propGrid = obj as PropertyGrid;
			switch (m_chart.ChartGroups[0].ChartType)
			{
				case Chart2DTypeEnum.Bubble:
					propGrid.SelectedObject = m_chart.ChartGroups[0].Bubble;
					break;
				case Chart2DTypeEnum.Bar:
					propGrid.SelectedObject = m_chart.ChartGroups[0].Bar;
					break;
				case Chart2DTypeEnum.Pie:
					propGrid.SelectedObject = m_chart.ChartGroups[0].Pie;
					break;
				case Chart2DTypeEnum.Polar:
					propGrid.SelectedObject = m_chart.ChartGroups[0].Polar;
					break;
				case Chart2DTypeEnum.Radar:
					propGrid.SelectedObject = m_chart.ChartGroups[0].Radar;
					break;
				case Chart2DTypeEnum.HiLo:
					propGrid.SelectedObject = m_chart.ChartGroups[0].HiLoData;
					break;
				case Chart2DTypeEnum.HiLoOpenClose:
					propGrid.SelectedObject = m_chart.ChartGroups[0].HiLoData;
					break;
				case Chart2DTypeEnum.Candle:
					propGrid.SelectedObject = m_chart.ChartGroups[0].HiLoData;
					break;
				default:
					propGrid.SelectedObject = null;
					break;
			}
		}

		// setup list of series labels
		public string[] SetupSeries()
		{
			// Labels are in series order, so index i matches the indices taken by RemoveSeries,
			// MoveSeries and SetSeriesObject.
			string[] labels = (string[])Array.CreateInstance(typeof(string), m_chart.ChartGroups[0].ChartData.SeriesList.Count);
			for (int i = 0; i < labels.Length; i++)
			{
				labels[i] = m_chart.ChartGroups[0].ChartData.SeriesList[i].Label;
			}
			return labels;
		}

        // add a new series
        public void AddSeries(WizardProps wp)
        {
			// The new series starts with collection defaults, and then the wizard flags override
			// them; a null wp leaves the defaults.
			ChartDataSeries s = m_chart.ChartGroups[0].ChartData.SeriesList.AddNewSeries();
			if (wp != null)
			{
				if (wp.Sliced)
				{
					s.Offset = 20;
				}
				if (!wp.Lines)
				{
					s.LineStyle.Pattern = LinePatternEnum.None;
				}
				if (!wp.Symbols)
				{
					s.SymbolStyle.Shape = SymbolShapeEnum.None;
				}
			}
        }

        // remove the specified series
        public void RemoveSeries(int index)
        {
			m_chart.ChartGroups[0].ChartData.SeriesList.RemoveAt(index);
        }

		// move the specified series up (or down)
		public void MoveSeries(int index, bool moveUp)
		{
			ChartDataSeriesCollection list = m_chart.ChartGroups[0].ChartData.SeriesList;
			ChartDataSeries s = list[index];
			list.RemoveAt(index);
			// After the removal, index-1 or index+1 places the series one slot over; for example
			// index 2 moving down is inserted at 3, after the series that shifted from 3 to 2. The
			// caller keeps the target within the list.
			list.Insert(index + (moveUp ? -1 : 1), s);
		}

        // set the specified series
        public void SetSeriesObject(object obj, int index)
        {
			PropertyGrid propGrid = obj as PropertyGrid;
			propGrid.SelectedObject = m_chart.ChartGroups[0].ChartData.SeriesList[index];
        }

        // copy current chart to bitmap object
        public void DrawImage(object obj, int w, int h)
        {
			// The caller's MemoryStream receives a BMP whose size comes from the chart's GetImage.
			MemoryStream ms = (MemoryStream)obj;
			Image image = m_chart.GetImage();
			image.Save(ms, ImageFormat.Bmp);
        }

        // update title content
		public void UpdateTitle(string header, string text, bool visible, int compass)
		{
            // The name selects Header, Footer or Legend, and any other name changes nothing;
            // compass is cast to CompassEnum by numeric value.
            switch (header)
            {
                case "Header":
                    {
                        m_chart.Header.Text = text;
                        m_chart.Header.Visible = visible;
                        m_chart.Header.Compass = (CompassEnum)compass;
                        break;
                    }
                case "Footer":
                    {
                        m_chart.Footer.Text = text;
                        m_chart.Footer.Visible = visible;
                        m_chart.Footer.Compass = (CompassEnum)compass;
                        break;
                    }
                case "Legend":
                    {
                        m_chart.Legend.Text = text;
                        m_chart.Legend.Visible = visible;
                        m_chart.Legend.Compass = (CompassEnum)compass;
                        break;
                    }
            }
		}
		
		// retrieve parameters for wizard UI
        public void GetTitleParameters(string header, object obj, out string text, out bool visible, out int compass)
        {
			PropertyGrid propGrid = obj as PropertyGrid;
			// These defaults come back for an unrecognized name, and the grid is then left
			// untouched.
			text = string.Empty;
			visible = true;
            compass = 0;
            switch (header)
			{
				case "Header":
				{
					text = m_chart.Header.Text;
					visible = m_chart.Header.Visible;
					propGrid.SelectedObject = m_chart.Header.Style;
					compass = (int)m_chart.Header.Compass;
					break;
				}
				case "Footer":
				{
					text = m_chart.Footer.Text;
					visible = m_chart.Footer.Visible;
					propGrid.SelectedObject = m_chart.Footer.Style;
					compass = (int)m_chart.Footer.Compass;
					break;
				}
				case "Legend":
				{
					text = m_chart.Legend.Text;
					visible = m_chart.Legend.Visible;
					propGrid.SelectedObject = m_chart.Legend.Style;
					compass = (int)m_chart.Legend.Compass;
					break;
				}
			}
        }

		#endregion
		
		// restore the chart to its initial state
		public void RestoreState()
		{
			// Replaces the whole chart from the snapshot, discarding every change made since the
			// last SaveState.
			if (m_state.Length > 0)
			{
				m_chart.LoadChartFromString(m_state);
			}
		}
		// save the chart to its initial state
		public void SaveState()
		{
			// The parameterless overload always redraws before saving.
			SaveState(true);
		}
		// save the chart to its initial state
		public void SaveState(bool redraw)
		{
			if (redraw)
			{
				// Repaint is left false after the call, whatever it was before.
				m_chart.Repaint = true;
				m_chart.Repaint = false;
			}
			m_state = m_chart.SaveChartToString();
			// Marks a change even when the snapshot matches the previous one.
			m_changed = true;
		}
		// flag indicating whether the state of the chart has changed
		public bool Changed
		{
			get { return m_changed; }
		}
	}
}
