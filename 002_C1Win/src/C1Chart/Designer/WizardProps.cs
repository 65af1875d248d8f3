/*
 * Holds the options one chart-wizard choice stands for and turns them into a localized one-line
 * description. The options are a chart type and flags for stacking, lines, symbols, curve fit,
 * slicing, fill, inversion and 3D. Instances come from constructors that set the type plus a few
 * leading flags, or from static create methods that preset a type and the flags that matter for
 * it. getInfo reads only the flags relevant to the current type and ignores the rest.
 */
using System.ComponentModel;

namespace C1.Win.C1Chart.Designer
{
	/// <summary>
	/// These two attributes hide the class from IntelliSense and from property grids.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Browsable(false)]
	public class WizardProps
	{
		/// <summary>
		/// Each of the four constructors assigns m_type, so this initializer never decides the
		/// final type.
		/// </summary>
		private ChartType m_type = ChartType.XYPlot;

		public ChartType ChartType
		{
			get
			{
				return m_type;
			}
			set
			{
				m_type = value;
			}
		}

		private bool m_stacked;

		public bool Stacked
		{
			get
			{
				return m_stacked;
			}
			set
			{
				m_stacked = value;
			}
		}

		/// <summary>
		/// Lines and symbols default to on, so constructors that do not take them yield charts with
		/// both. getInfo then appends ", lines" and ", symbols" for the X-Y, polar and radar types,
		/// and ", lines" for bubble.
		/// </summary>
		private bool m_lines = true;

		public bool Lines
		{
			get
			{
				return m_lines;
			}
			set
			{
				m_lines = value;
			}
		}

		private bool m_symbols = true;

		public bool Symbols
		{
			get
			{
				return m_symbols;
			}
			set
			{
				m_symbols = value;
			}
		}

		/// <summary>
		/// This stays at the enum's default value unless the five-argument constructor sets it.
		/// getInfo only compares it against Spline.
		/// </summary>
		private FitType m_fit;

		public FitType Fit
		{
			get
			{
				return m_fit;
			}
			set
			{
				m_fit = value;
			}
		}

		private bool m_sliced;

		public bool Sliced
		{
			get
			{
				return m_sliced;
			}
			set
			{
				m_sliced = value;
			}
		}

		private bool m_filled;

		public bool Filled
		{
			get
			{
				return m_filled;
			}
			set
			{
				m_filled = value;
			}
		}

		private bool m_inverted;

		public bool Inverted
		{
			get
			{
				return m_inverted;
			}
			set
			{
				m_inverted = value;
			}
		}


		private bool m_is3d;

		public bool Is3D
		{
			get
			{
				return m_is3d;
			}
			set
			{
				m_is3d = value;
			}
		}


		/// <summary>
		/// The other flags keep their defaults, so Lines and Symbols stay true, but getInfo ignores
		/// them for a pie.
		/// </summary>
		public static WizardProps createPie(bool sliced, bool is3d)
		{
			WizardProps wp = new WizardProps(ChartType.Pie);
			wp.m_sliced = sliced;
			wp.m_is3d = is3d;
			return wp;
		}

		/// <summary>
		/// In getInfo, filled takes precedence: a filled radar is described without lines or
		/// symbols, even if those flags are set.
		/// </summary>
		public static WizardProps createRadar(bool lines, bool symbols, bool filled)
		{
			WizardProps wp = new WizardProps(ChartType.Radar);
			wp.m_lines = lines;
			wp.m_symbols = symbols;
			wp.m_filled = filled;
			return wp;
		}

		/// <summary>
		/// The caller picks the type, and only Inverted is forced on. getInfo never reports
		/// inversion, so the description matches the non-inverted chart.
		/// </summary>
		public static WizardProps createInverted(ChartType type, bool stacked)
		{
			WizardProps wp = new WizardProps(type, stacked);
			wp.m_inverted = true;
			return wp;
		}

		public static WizardProps createBar3D(bool stacked, bool inverted)
		{
			WizardProps wp = new WizardProps(ChartType.Bar, stacked);
			wp.m_inverted = inverted;
			wp.m_is3d = true;
			return wp;
		}
        public static WizardProps createArea3D(bool stacked)
        {
            WizardProps wp = new WizardProps(ChartType.Area, stacked);
            wp.m_is3d = true;
            return wp;
        }
		/// <summary>
		/// Symbols are switched off, so getInfo gives "X-Y chart, lines, 3D", with ", stacked"
		/// inserted before ", 3D" when stacked is true.
		/// </summary>
		public static WizardProps createLine3D(bool stacked)
        {
            WizardProps wp = new WizardProps(ChartType.XYPlot, stacked);
			wp.m_symbols = false;
            wp.m_is3d = true;
            return wp;
        }

		public WizardProps(ChartType type)
		{
			m_type = type;
		}

		public WizardProps(ChartType type, bool stacked)
		{
			m_type = type;
			m_stacked = stacked;
		}

		public WizardProps(ChartType type, bool stacked, bool lines, bool symbols)
		{
			m_type = type;
			m_stacked = stacked;
			m_lines = lines;
			m_symbols = symbols;
		}

		public WizardProps(ChartType type, bool stacked, bool lines, bool symbols, FitType fit)
		{
			m_type = type;
			m_stacked = stacked;
			m_lines = lines;
			m_symbols = symbols;
			m_fit = fit;
		}

		/// <summary>
		/// The text is built by appending localized fragments in a fixed order. For example, XYPlot
		/// with stacked, lines on, symbols off and Spline fit yields the fragments for "X-Y chart",
		/// ", smooth lines" and ", stacked".
		/// </summary>
		public string getInfo()
		{
			// Chart types not handled by the switch return this empty string.
			string info = "";
			switch (m_type)
			{
				case ChartType.XYPlot:
					info = C1.Util.Localization.C1Localizer.GetString("X-Y chart");
					if (m_lines)
					{ 
						// The Spline fit only changes the wording when lines are shown; with lines
						// off the fit is not mentioned.
						if (m_fit == FitType.Spline)
							info += C1.Util.Localization.C1Localizer.GetString(", smooth lines");
						else
							info += C1.Util.Localization.C1Localizer.GetString(", lines");
					}
					if (m_symbols)
						info += C1.Util.Localization.C1Localizer.GetString(", symbols");
					if (m_stacked)
						info += C1.Util.Localization.C1Localizer.GetString(", stacked");
					if (m_is3d)
						info += C1.Util.Localization.C1Localizer.GetString(", 3D");
					break;
				case ChartType.Area:
					info = C1.Util.Localization.C1Localizer.GetString("Area chart");
					if (m_stacked)
						info += C1.Util.Localization.C1Localizer.GetString(", stacked");
					if (m_is3d)
						info += C1.Util.Localization.C1Localizer.GetString(", 3D");
					break;
				case ChartType.Bar:
					info = C1.Util.Localization.C1Localizer.GetString("Bar chart");
					if (m_stacked)
						info += C1.Util.Localization.C1Localizer.GetString(", stacked");
					if (m_is3d)
						info += C1.Util.Localization.C1Localizer.GetString(", 3D");
					break;
				case ChartType.Bubble:
					info = C1.Util.Localization.C1Localizer.GetString("Bubble chart");
					if (m_lines)
						info += C1.Util.Localization.C1Localizer.GetString(", lines");
					break;
				case ChartType.Candle:
					info = C1.Util.Localization.C1Localizer.GetString("Candle chart");
					break;
				case ChartType.HiLo:
					info = C1.Util.Localization.C1Localizer.GetString("Hi-low chart");
					break;
				case ChartType.HiLoOpenClose:
					info = C1.Util.Localization.C1Localizer.GetString("Hi-low-open-close chart");
					break;
				case ChartType.Pie:
					info = C1.Util.Localization.C1Localizer.GetString("Pie chart");
					break;
				case ChartType.Polar:
					info = C1.Util.Localization.C1Localizer.GetString("Polar chart");
					if (m_lines)
						info += C1.Util.Localization.C1Localizer.GetString(", lines");
					if (m_symbols)
						info += C1.Util.Localization.C1Localizer.GetString(", symbols");
					break;
				case ChartType.Radar:
					info = C1.Util.Localization.C1Localizer.GetString("Radar chart");
					// A filled radar skips the lines and symbols fragments entirely.
					if (m_filled)
						info += C1.Util.Localization.C1Localizer.GetString(", filled");
					else
					{
						if (m_lines)
							info += C1.Util.Localization.C1Localizer.GetString(", lines");
						if (m_symbols)
							info += C1.Util.Localization.C1Localizer.GetString(", symbols");
					}
					break;
			}
			return info;
		}
	}
}
