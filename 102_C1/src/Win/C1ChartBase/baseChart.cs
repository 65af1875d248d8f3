/*
 * Provides the abstract Windows Forms control that the charts derive from. It builds a style
 * context whose "Control" style is the parent of the Header, Footer, Legend and Area styles, and
 * it creates the header and footer titles from them. Changes go through Invalidate, which is
 * suppressed while a batch-update counter is above zero and otherwise marks the off-screen bitmap
 * dirty. OnPaint renders into that bitmap only when it is dirty and then copies it to the screen.
 * Draw lays out the title, legend and area elements by shrinking a rectangle, and
 * getRegionFromCoord hit-tests the same elements in a fixed order.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using C1.Util.Licensing;
using C1.Util.Styles;

namespace C1.Win.C1ChartBase

{
	public abstract class baseChart : Control, iChartRect
	{
		// prototypes for protected functions
		public abstract string SaveChartToString();
		public abstract void LoadChartFromString( string str);

		// customization functions
		internal void StartBatchUpdate()
		{
			// Calls nest: each one must be matched by an EndBatchUpdate, and the chart repaints
			// only when the outermost call ends.
			this.m_batchUpdateCount++;
		}

		internal void EndBatchUpdate()
		{
			this.EndBatchUpdate( true);
		}

		internal void EndBatchUpdate( bool invalidate)
		{
		    // The counter never goes below zero. With a count of 2, the first End leaves it at 1
		    // and does not invalidate; the second brings it to 0 and invalidates. A call made
		    // while the count is already 0 still invalidates.
		    if (m_batchUpdateCount > 0)
		    {
			    m_batchUpdateCount--;
		    }
			if ( m_batchUpdateCount == 0)
			{
				if (invalidate)
					this.Invalidate();
			}
		}

		private void initChart()
		{
			// initStyles must run before the titles are built, because they take m_headerStyle and
			// m_footerStyle, which it creates. The region codes 2 and 3 set here are distinct from
			// the 1 that getRegionFromCoord gives to the bare control area.
			_licProvider = new C1.Util.Licensing.ProviderInfo(this.GetType(), this);
			initStyles();
			this.m_header = new baseChartTitle(m_headerStyle, this, CompassEnum.North);
			this.m_header.m_regionCode = 2;
			this.m_footer = new baseChartTitle(m_footerStyle, this, CompassEnum.South);
			this.m_footer.m_regionCode = 3;
		}

		/// <summary>
		/// Represents licensing information for current control instance
		/// </summary>
		public ProviderInfo LicensingInformation
		{
			get { return _licProvider; }
		}

		#region common to C1Chart and C1Chart3D

		public string SupportInfo
		{
			get
			{
				return  string.Empty;
			}
			set {}
		}


		public bool ShouldSerializeSupportInfo()
		{
			return false;
		}

		#endregion

		protected internal baseChartStyle m_ctrlStyle;
		protected internal baseChartStyle m_headerStyle;
		protected internal baseChartStyle m_footerStyle;
		protected internal baseChartStyle m_legendStyle;
		protected internal baseChartStyle m_areaStyle;

		protected internal baseChartTitle m_header;
		protected internal baseChartTitle m_footer;
		internal baseChartLegend m_legend;
		protected internal baseChartArea m_chartarea;
		internal baseChartPropBag m_bag;
		internal bool m_anti_aliasing;
		/// <summary>
		/// While this is above zero, both Invalidate overloads return without marking the bitmap
		/// dirty or raising ChartChanged.
		/// </summary>
		internal int m_batchUpdateCount;

		protected internal baseStyleContext m_styles = new baseStyleContext();

		/// <summary>
		/// Information regarding licensing
		/// </summary>
		private C1.Util.Licensing.ProviderInfo _licProvider;

		/// <summary>
		/// Off screen bitmap and graphic
		/// </summary>
		internal Bitmap m_osBmp;
		internal Graphics m_osGraph;

		/// <summary>
		/// When false, Invalidate still raises ChartChanged, but it neither marks the bitmap dirty
		/// nor asks Windows to repaint.
		/// </summary>
		internal bool m_allowInvalidate = true;
		protected bool m_dirty = true;			// true if we need to render offscreen bitmap
		/// <summary>
		/// Set by the first Draw, which uses it to force one more full invalidation.
		/// </summary>
		private bool validated;
		/// <summary>
		/// Set while OnStyleChanged runs, so that the BackColor, ForeColor and Font setters ignore
		/// assignments and do not write the style back into itself.
		/// </summary>
		private bool m_inStyleChange;

		public baseChart() 
		{
			initChart();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected baseChart( string info )
		{
			initChart();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual Assembly GetCallingAssembly()
		{
			// Derived classes must override this; calling the base version always throws.
			throw new Exception( "GetCallingAssembly() must be overriden by the derived class");
		}

		protected override void Dispose( bool disposing)
		{
			// The off-screen graphics and bitmap are released only on explicit disposal, and the
			// fields are nulled so that OnPaint would recreate them.
			if (disposing)
			{
				if ( m_osGraph != null)
				{
					m_osGraph.Dispose();
					m_osGraph = null;
				}
				if ( m_osBmp != null)
				{
					m_osBmp.Dispose();
					m_osBmp = null;
				}
			}
			base.Dispose( disposing);
		}

		public new void Dispose()
		{
			base.Dispose();
			if ( m_osGraph != null)
				m_osGraph.Dispose();
			if ( m_osBmp != null)
				m_osBmp.Dispose();
		}

		public virtual void Reset()
		{
			// Discards all styles and both titles, then initChart rebuilds the styles, the titles
			// and the licensing information in the same order as construction.
			m_styles.Clear();
			m_header = null;
			m_footer = null;
			initChart();
		}

		//------------------------------------------------------------------------------
		internal Style AddStyle( string s)
		{
			return m_styles.AddStyle(s);
		}
		//------------------------------------------------------------------------------
		internal Style AddStyle( string s, string parent)
		{
			return m_styles.AddStyle( s, parent);
		}
		//------------------------------------------------------------------------------
		internal Style AddStyle( string s, baseChartStyle parent)
		{
			return m_styles.AddStyle(s, parent.utilStyle());
		}

		internal baseChartStyle makeCtrlStyle( string name)
		{
			Style thisStyle = AddStyle( name, m_ctrlStyle);
			return new baseChartStyle( thisStyle);
		}
		//------------------------------------------------------------------------------
		internal static string controlStyleName()
		{
			return "Control";
		} 

		//------------------------------------------------------------------------------
		new public void Invalidate()
		{
			// Marking the chart dirty is what makes the next OnPaint redraw into the bitmap
			// instead of reusing the cached image.
			if (this.m_batchUpdateCount == 0)
			{
				if ( m_allowInvalidate)
				{
					m_dirty = true;
					base.Invalidate();
				}
				OnChartChanged();
			}
		}
		//------------------------------------------------------------------------------
		new public void Invalidate( Rectangle r)
		{
			if (this.m_batchUpdateCount == 0)
			{
				if ( m_allowInvalidate)
				{
					m_dirty = true;
					base.Invalidate( r);
				}
				OnChartChanged();

			}
		}

		//------------------------------------------------------------------------------
		new public Point Location
		{
			get { return base.Location; }
			set { base.Location = value; }
		}
		new public Size Size
		{
			get { return base.Size; }
			set { base.Size = value; }
		}

		public override string Text
		{
			get { return base.Text; }
			set { base.Text = value ; }
		}

		new public bool Visible
		{
			get { return base.Visible; }
			set { base.Visible = value ; }
		}
		//------------------------------------------------------------------------------
		private void initStyles()
		{
			// Every style created afterwards inherits centered vertical, horizontal and image
			// alignment from the base style.
			Style baseStyle = m_styles.GetBaseStyle();
			baseStyle.SetAttribute(StyleAttributesEnum.AlignVert, AlignVertEnum.Center);
			baseStyle.SetAttribute(StyleAttributesEnum.AlignHorz, AlignHorzEnum.Center);
			baseStyle.SetAttribute(StyleAttributesEnum.AlignImage, AlignImageEnum.Center);

			// The Control style is the default style and the parent of the four element styles.
			// Its StyleChanged event feeds OnStyleChanged, which copies colors and font to the
			// control and repaints.
			m_ctrlStyle = new baseChartStyle(AddStyle(controlStyleName()));
      		m_ctrlStyle.setAsDefaultStyle();
			m_ctrlStyle.StyleChanged += new baseChartStyleEventHandler( OnStyleChanged);

			m_headerStyle = makeCtrlStyle( "Header");
			m_footerStyle = makeCtrlStyle( "Footer"); 
			m_legendStyle = makeCtrlStyle( "Legend"); 
			// Only the legend overrides the inherited centered vertical alignment, and it is then
			// made a default style as well.
			m_legendStyle.VerticalAlignment = AlignVertEnum.Top;
			m_legendStyle.setAsDefaultStyle();
			m_areaStyle = makeCtrlStyle( "Area"); 

		}	

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// OnPaint covers the whole client rectangle with the bitmap, so the background is
			// never erased first.
			return;// don't draw background, otherwise flicker
		}

		//------------------------------------------------------------------------------
		protected override void OnResize(EventArgs e)
		{
			base.OnResize( e);
			Invalidate();
		}
		//------------------------------------------------------------------------------

		//------------------------------------------------------------------------------
		protected override void OnParentChanged( EventArgs e)
		{
			base.OnParentChanged( e);
			
			if (m_bag != null)
				m_bag.Load();
		}

		//------------------------------------------------------------------------------
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			/* new draw with off screen bitmap */
			Graphics g = e.Graphics;
			Rectangle r = this.ClientRectangle;
			// Any pending property-bag data is applied before painting, and also when the parent
			// changes.
			if ( m_bag != null)
				m_bag.Load();

			if (!r.IsEmpty)
			{
				// create an off screen bitmap to draw onto
				if (m_osBmp == null || m_osBmp.Size != r.Size)
				{
					if ( m_osGraph != null)
						m_osGraph.Dispose();
					if (m_osBmp != null)
						m_osBmp.Dispose();
					m_osBmp = new Bitmap(r.Width, r.Height );
					m_dirty = true;
					m_osGraph = Graphics.FromImage( m_osBmp);
				}
				if ( m_osGraph != null)
				{
					// When the chart is not dirty, the cached image is copied without calling
					// Draw.
					if (m_dirty)
					{
						m_osGraph.ResetClip();
						Draw( m_osGraph, r);
						m_dirty = false;
					}
					
					// copy the off screen bitmap to the screen
					g.DrawImage( m_osBmp, r.X, r.Y);
				}

				// The base OnPaint runs after the chart image is on screen, so Paint handlers draw
				// on top of it.
				base.OnPaint( e);
			}
		}

		//----------------------------------------------------------------
		protected event baseChartStyleEventHandler ChartStyleChanged;

		protected virtual void OnStyleChanged( object sender, baseChartStyleEventArgs e)
		{
			m_inStyleChange = true;
			// Subscribers get the changed style as the sender; then only the attribute that
			// changed is copied onto the matching control property.
			if (ChartStyleChanged != null)
				ChartStyleChanged( e.style, e);
			if ( e.attributeName == "BackColor")
				BackColor = m_ctrlStyle.BackColor;
			else if ( e.attributeName == "ForeColor")
				ForeColor = m_ctrlStyle.ForeColor;
			else if ( e.attributeName == "Font")
				Font = m_ctrlStyle.Font;

			// The flag is cleared before Invalidate, so later assignments to the properties reach
			// the style again.
			m_inStyleChange = false;
			Invalidate();
		}

		//------------------------------------------------------------------------
		/// <summary>
		/// The style to be applied to the control as a whole.
		/// Its height and width are determined by the control's size
		/// </summary>
		public baseChartStyle Style
		{
			get
			{
				return m_ctrlStyle;
			}
		}

		/// <summary>
		/// These three standard properties are overridden so that they are
		/// stored in the control's style and are not serialized when they
		/// hold their default values.
		/// </summary>
		public override Color BackColor
		{
			get
			{
				return m_ctrlStyle.BackColor;
			}
			set
			{
				// Reads and writes go to the Control style, so the control property and the style
				// always show the same color.
				if (!m_inStyleChange)
					m_ctrlStyle.BackColor = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeBackColor()
		{
			// The color is serialized only when it differs from SystemColors.Control;
			// ResetBackColor restores exactly that value.
			return !m_ctrlStyle.BackColor.Equals(System.Drawing.SystemColors.Control);
                
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetBackColor()
		{
			this.BackColor = System.Drawing.SystemColors.Control;
		}

		public override Color ForeColor
		{
			get
			{
				return m_ctrlStyle.ForeColor;
			}
			set
			{
				if (!m_inStyleChange)
					m_ctrlStyle.ForeColor = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeForeColor()
		{
			return !m_ctrlStyle.ForeColor.Equals(System.Drawing.SystemColors.ControlText);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetForeColor()
		{
			this.ForeColor = System.Drawing.SystemColors.ControlText;
		}

		public override Font Font
		{
			get
			{
				return m_ctrlStyle.Font;
			}
			set
			{
				if (!m_inStyleChange)
					m_ctrlStyle.Font = value;
			}
		}

		//------------------------------------------------------------------------
		/// <summary>
		/// The Header Title, displayed at the top of the control
		/// </summary>
		public baseChartTitle Header
		{
			get { return m_header; }
		}

		//------------------------------------------------------------------------
		/// <summary>
		/// The Footer Title, displayed at the bottom of the control
		/// </summary>
		public baseChartTitle Footer
		{
			get { return m_footer; }
		}

		//------------------------------------------------------------------------
		/// <summary>
		/// The Legend explains the plot legend, if necessary
		/// </summary>
		public baseChartLegend Legend
		{
			get { return m_legend; }
		}
		//------------------------------------------------------------------------
		/// <summary>
		/// The Chart is the center part of the control with
		/// two axes, tick marks, and a series of plot values
		/// </summary>
		public baseChartArea ChartArea
		{
			get { return m_chartarea; }
		}

		[EditorBrowsable(EditorBrowsableState.Never),
		PropBag]
		public virtual string PropBag
		{
			// Returns an empty string when there is no bag; the setter stores raw data, which Load
			// applies later, during OnParentChanged or OnPaint.
			get { if ( m_bag != null) return m_bag.Save(); else return "";}
			set { if ( m_bag != null) m_bag.Data = value;}
		}

		//------------------------------------------------------------------------
		private void DrawWithPaint( Graphics g, Rectangle r)
		{
			// Draws the chart first and then raises Paint on the same graphics, so that handler
			// drawing is included, as GetImage needs.
			Draw( g, r);

			PaintEventArgs e = new PaintEventArgs( g, r);
			base.OnPaint( e);
		}

		//---------------------------------------------------------
		public Image GetImage( Size sz)
		{
			// Returns null when either dimension is zero.
			if (sz.Width == 0 || sz.Height == 0)
				return null;

			Bitmap b = new Bitmap( sz.Width, sz.Height);
			if (b != null)
			{
				// m_osBmp is replaced with the new bitmap while drawing and restored in finally,
				// even if Draw throws. The returned image belongs to the caller.
				Bitmap tmpBmp = m_osBmp;
				m_osBmp = b;

				Rectangle r = new Rectangle( 0, 0, sz.Width, sz.Height);
				Graphics g = null;
				try{
					g = Graphics.FromImage( b);
					DrawWithPaint( g, r);
				}
				finally
				{
					if (g != null)
						g.Dispose();

					m_osBmp = tmpBmp;
				}				
			}

			return b;
		}

		//---------------------------------------------------------
		public Image GetImage()
		{
			return GetImage( this.Size);
		}

		//------------------------------------------------------------------------
		internal string getAssemblyFileVersionString()
		{
			// This is the executing assembly's full display name, not a file-version attribute.
			Assembly a = Assembly.GetExecutingAssembly();

			return a.ToString();
		}

		//------------------------------------------------------------------------
		internal string getAssemblyVersionString()
		{
			Assembly a = Assembly.GetExecutingAssembly();

			Version v = a.GetName().Version;
			return v.ToString();
		}


		internal int getRegionFromCoord( int XCoord, int YCoord)
		{
			// Elements are tried in order: area, legend, footer, then header; the first nonzero
			// code wins. Otherwise a point inside the control's bounds, edges included, gets 1. On
			// a 248x128 control, an unclaimed point (248,128) gives 1, while (-1,5) gives 0.
			int iRegionCode = m_chartarea.getRegionCode( XCoord, YCoord);
			if ( iRegionCode == 0)
			{
				iRegionCode = m_legend.getRegionCode( XCoord, YCoord);
				if ( iRegionCode == 0)
				{
					iRegionCode = m_footer.getRegionCode( XCoord, YCoord);
					if ( iRegionCode == 0)
					{
						iRegionCode = m_header.getRegionCode( XCoord, YCoord);
						if ( iRegionCode == 0)
						{
							if (XCoord >= 0 && XCoord <= this.Width 
								&& YCoord >= 0 && YCoord <= this.Height)
								iRegionCode = 1;	// PlotRegion
						}
					}
				}
			}
				
			return iRegionCode;
		}

		//----------------------------------------------------------------
		public virtual void Draw( Graphics g, Rectangle r)
		{
			// the first draw forces a full repaint
			if (!validated)
			{
					// The first Draw marks the chart dirty and invalidates, so one further paint
					// follows.
					validated = true;
					m_dirty = true;					
					Invalidate();
			}
			Color backColor;
			// For a non-opaque style or a fully transparent back color, the parent's back color is
			// painted first, or SystemColors.Control when there is no parent.
			if ( m_ctrlStyle.Opaque == false || m_ctrlStyle.BackColor.A == 0)
			{
				backColor = (Parent != null)
					? Parent.BackColor : SystemColors.Control;
				Brush b = new SolidBrush( backColor);
				g.FillRectangle( b, r);
				b.Dispose();
			}
			
			m_ctrlStyle.DrawNoBorder( g, r, null, null);

			// r2 starts as the space inside the control style. Each visible header, footer and
			// legend positions itself in r2 and then shrinks it, so the chart area gets what
			// remains. Changing this order changes the layout. Elements draw against the full
			// rectangle r.
			Rectangle r2 = m_ctrlStyle.GetInnermostRect( r);
		
			if (m_header.Visible)
			{
				m_header.AutoPosition( g, r2);
				m_header.Draw( g, r);
				m_header.AdjustContainingRect( ref r2);
			}
			
			if (m_footer.Visible)
			{
				m_footer.AutoPosition( g, r2);
				m_footer.Draw( g, r);
				m_footer.AdjustContainingRect( ref r2);
			}
			
			if (m_legend != null && m_legend.Visible)
			{
				m_legend.AutoPosition( g, r2);
				m_legend.Draw( g, r);
				m_legend.AdjustContainingRect( ref r2);
			}

			if (m_chartarea != null && m_chartarea.Visible)
			{
				m_chartarea.AutoPosition( g, r2);
				m_chartarea.Draw( g, r);
			}

			// The border is drawn last so that it stays on top of every element.
			m_ctrlStyle.DrawBorder( g, r);
		}

		//----------------------------------------------------------------

		public event EventHandler ChartChanged;
		bool changing;

		internal virtual void OnChartChanged()
		{
			// Stops re-entry when a ChartChanged handler causes another change. The event is also
			// skipped while the bag still holds data waiting to be loaded.
			if (changing)
				return;

			if (m_bag != null && m_bag.Data.Length > 0)
				return; // don't set Changed when loading...

			changing = true;
			if (ChartChanged != null)
				ChartChanged(this, new EventArgs());
			changing = false;
		}
	}
}
