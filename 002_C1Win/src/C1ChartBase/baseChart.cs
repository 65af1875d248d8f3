namespace C1.Win.C1ChartBase
{
	using C1.Win.C1ChartBase;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using Util;
	using System.Reflection;

#if NETCF_20
	using C1.Win.C1ChartCF.Util;
	using Util = C1.Win.C1ChartCF.Util;
	using C1.Win.C1ChartCF.Styles;
	using Styles = C1.Win.C1ChartCF.Styles;
#else
	using C1.Win.C1Inputs;
	using System.Security;
#endif
	

	
	
	
	internal delegate void InvokeSetPropDel (DynamicPropDesc desc, PropBagEventArgs pba);
	/// <exclude/>
#if NETCF_20
	public abstract class baseChart : UserControl, iChartRect
#else
	public abstract class baseChart : Control, iChartRect
#endif 
	{
		/// <exclude/>
		protected internal baseChartStyle m_ctrlStyle;
		/// <exclude/>
		protected internal baseChartStyle m_headerStyle;
		/// <exclude/>
		protected internal baseChartStyle m_footerStyle;
		/// <exclude/>
		protected internal baseChartStyle m_legendStyle;
		/// <exclude/>
		protected internal baseChartStyle m_areaStyle;

		/// <exclude/>
		protected internal baseChartTitle m_header;
		/// <exclude/>
		protected internal baseChartTitle m_footer;
		internal baseChartLegend m_legend;
		/// <exclude/>
		protected internal baseChartArea m_chartarea;
	
		/// <exclude/>
		protected internal baseStyleContext m_styles = new baseStyleContext();
		internal bool m_allowInvalidate = true;
		/// <exclude/>
		protected bool m_dirty = true;
		internal baseChartPropBag m_bag;
		internal bool m_anti_aliasing = false;
		internal int	m_batchUpdateCount = 0;

		internal Bitmap m_osBmp = null;
		internal Graphics m_osGraph = null;

		private bool m_inStyleChange = false;

		internal void StartBatchUpdate()
		{
			m_batchUpdateCount++;
		}

		internal void EndBatchUpdate()
		{
			this.EndBatchUpdate(true);
		}

		internal void EndBatchUpdate(bool invalidate)
		{
			if (m_batchUpdateCount > 0)
				m_batchUpdateCount--;
			if (m_batchUpdateCount == 0)
			{
				if (invalidate)
					Invalidate();
			}
		}
     
		/// <exclude/>
		public abstract string SaveChartToString ();

		/// <exclude/>
        
		public abstract void LoadChartFromString (string str);
        
		private void initChart()
		{
			initStyles();
			m_header = new baseChartTitle(m_headerStyle, this, CompassEnum.North);
			((RectangleBase) m_header).m_regionCode = 2;
			m_footer = new baseChartTitle(m_footerStyle, this, CompassEnum.South);
			((RectangleBase) m_footer).m_regionCode = 3;
		}

		internal void ShowAboutBox()
		{
			C1.Util.Licensing.ProviderInfo.ShowAboutBox(this);
		}

		/// <exclude/>
		public baseChart()
		{
			initChart();
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected baseChart(string info)
		{
			initChart();
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual Assembly GetCallingAssembly()
		{
			throw new Exception ("GetCallingAssembly() must be overriden by the derived class");
        }


		/// <exclude/>
		public void Dispose ()
		{
			base.Dispose ();
			if (m_osGraph != null)
				m_osGraph.Dispose ();
			if (m_osBmp != null)
				m_osBmp.Dispose ();
		}


		/// <exclude/>
		public virtual void Reset()
		{
			m_styles.Clear();
			m_header = null;
			m_footer = null;
			initChart();
		}


		internal C1.Util.Styles.Style AddStyle(string s)
		{
			return m_styles.AddStyle(s);
		}
		internal C1.Util.Styles.Style AddStyle(string s, string parent)
		{
			return m_styles.AddStyle(s, parent);
		}

		internal C1.Util.Styles.Style AddStyle(string s, baseChartStyle parent)
		{
			return m_styles.AddStyle(s, parent.utilStyle());
		}

		internal baseChartStyle makeCtrlStyle(string name)
		{
			return new baseChartStyle(AddStyle(name, m_ctrlStyle));
		}
		internal static string controlStyleName()
		{
			return "Control";
		}
    
		/// <exclude/>
		public void Invalidate()
		{
			if (m_batchUpdateCount == 0)
			{
                if (m_allowInvalidate)
			    {
				    m_dirty = true;
				    base.Invalidate();
			    }
			    OnChartChanged();
			}
		}

		/// <exclude/>
		public void Invalidate(Rectangle r)
		{
			if (m_batchUpdateCount == 0)
			{
                if (m_allowInvalidate)
                {
                    m_dirty = true;
                    base.Invalidate(r);
                }
			    OnChartChanged();
			}
		}

		/// <exclude/>
		public new Point Location
		{
			get 
			{
				return base.Location;
			}
			set 
			{
				base.Location = value;
			}
		}

		/// <exclude/>
		public new Size Size
		{
			get { return base.Size; }
			set { base.Size = value; }
		}

		/// <exclude/>
		public override string Text
		{
			get { return base.Text; }
			set { base.Text = value; }
		}

		/// <exclude/>
		public new bool Visible
		{
			get { return base.Visible; }
			set { base.Visible = value; }
		}

		private void initStyles ()
		{
			C1.Util.Styles.Style baseStyle = m_styles.GetBaseStyle ();
			baseStyle.SetAttribute (C1.Util.Styles.StyleAttributesEnum.AlignVert, C1.Util.Styles.AlignVertEnum.Center);
            baseStyle.SetAttribute (C1.Util.Styles.StyleAttributesEnum.AlignHorz, C1.Util.Styles.AlignHorzEnum.Center);
			baseStyle.SetAttribute (C1.Util.Styles.StyleAttributesEnum.AlignImage, C1.Util.Styles.AlignImageEnum.Center);
			m_ctrlStyle = new baseChartStyle (AddStyle (controlStyleName ()));
			m_ctrlStyle.setAsDefaultStyle ();
			m_ctrlStyle.StyleChanged += new baseChartStyleEventHandler (OnStyleChanged);


			m_headerStyle = makeCtrlStyle("Header");
			m_footerStyle = makeCtrlStyle("Footer");
			m_legendStyle = makeCtrlStyle("Legend");
			m_legendStyle.VerticalAlignment = C1.Util.Styles.AlignVertEnum.Top;
			m_legendStyle.setAsDefaultStyle ();

			m_areaStyle = makeCtrlStyle ("Area");
		}

		/// <exclude/>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		/// <exclude/>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			Invalidate();
		}

		/// <exclude/>
		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);
			if (m_bag != null)
				m_bag.Load();
		}

		/// <exclude/>
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics gOld = e.Graphics;
			Rectangle clipRect = ClientRectangle;

			if (m_bag != null)
				m_bag.Load();
			if (!clipRect.IsEmpty)
			{
                if (m_osBmp == null || m_osBmp.Size != clipRect.Size)
                {
                    if (m_osGraph != null)
                        m_osGraph.Dispose();
                    if (m_osBmp != null)
                        m_osBmp.Dispose();
                    m_osBmp = new Bitmap(clipRect.Width, clipRect.Height);
					m_dirty = true;
					m_osGraph = Graphics.FromImage(m_osBmp);
                }
                if (m_osGraph != null)
                {
                    if (m_dirty)
                    {
                        m_osGraph.ResetClip();
                        Draw(m_osGraph, clipRect);
                        m_dirty = false;
                    }
                    gOld.DrawImage(m_osBmp, clipRect.X, clipRect.Y);
                }
				base.OnPaint(e);
			}
		}

		protected event baseChartStyleEventHandler ChartStyleChanged;

		protected virtual void OnStyleChanged (object sender, baseChartStyleEventArgs e) 
		{
			this.m_inStyleChange = true;
			if (ChartStyleChanged != null)
				ChartStyleChanged (e.style, e);

			if (e.attributeName == "BackColor")
				this.BackColor = m_ctrlStyle.BackColor;
			else if (e.attributeName == "ForeColor")
				this.ForeColor = m_ctrlStyle.ForeColor;
			else if (e.attributeName == "Font")
			{
				this.Font = m_ctrlStyle.Font;
			}
			this.m_inStyleChange = false;

			this.Invalidate ();
		}

		/// <exclude/>
		public baseChartStyle Style
		{
			get { return this.m_ctrlStyle; }
		}

		/// <exclude/>
		[RefreshProperties (RefreshProperties.Repaint)]
		public override Color BackColor
		{
			get
			{
				return this.m_ctrlStyle.BackColor;
			}
			set
			{
				if (value.IsEmpty) return;


				if (!m_inStyleChange) 
					this.m_ctrlStyle.BackColor = value;
			}
		}

		/// <exclude/>
		[EditorBrowsable (EditorBrowsableState.Never)]
		public bool ShouldSerializeBackColor ()
		{
			return !this.m_ctrlStyle.BackColor.Equals (System.Drawing.SystemColors.Control);
		}

		/// <exclude/>
		[EditorBrowsable (EditorBrowsableState.Never)]
		public void ResetBackColor ()
		{
			this.BackColor = System.Drawing.SystemColors.Control;
		}
		
		/// <exclude/>
		[RefreshProperties (RefreshProperties.Repaint)]
		public override Color ForeColor
		{
			get
			{
				return this.m_ctrlStyle.ForeColor;
			}
			set
			{
				if (value.IsEmpty) return;

				if (!m_inStyleChange) 
					this.m_ctrlStyle.ForeColor = value;
			}
		}

		/// <exclude/>
		[EditorBrowsable (EditorBrowsableState.Never)]
		public bool ShouldSerializeForeColor ()
		{
			return !this.m_ctrlStyle.ForeColor.Equals (System.Drawing.SystemColors.ControlText);
		}

		/// <exclude/>
		[EditorBrowsable (EditorBrowsableState.Never)]
		public void ResetForeColor ()
		{
			this.ForeColor = System.Drawing.SystemColors.ControlText;
		}

		/// <exclude/>
		[RefreshProperties (RefreshProperties.Repaint)]
		public override Font Font
		{
			get
			{
				return this.m_ctrlStyle.Font;
			}
			set
			{
				if (!m_inStyleChange) 
					this.m_ctrlStyle.Font = value;
			}
		}
		/// <exclude/>
		public baseChartTitle Header
		{
			get { return this.m_header; }
		}
		/// <exclude/>
		public baseChartTitle Footer
		{
			get { return this.m_footer; }
		}
		/// <exclude/>
		public baseChartLegend Legend
		{
			get { return this.m_legend; }
		}
		/// <exclude/>
		public baseChartArea ChartArea
		{
			get { return this.m_chartarea; }
		}

		/// <exclude/>
		[PropBag]
		[Browsable (false)]
		[EditorBrowsable (EditorBrowsableState.Never)]
		public virtual string PropBag
		{
			get 
			{
				if (m_bag != null)
					return m_bag.Save ();
				else
					return "";
			}
			set 
			{
				if (m_bag != null)
					m_bag.Data = value;
			}
		}

		private void DrawWithPaint (Graphics g, Rectangle r)
		{
			Draw (g, r);
			PaintEventArgs e = new PaintEventArgs (g, r);
			base.OnPaint (e);
		}

		/// <exclude/>
		public System.Drawing.Image GetImage (System.Drawing.Size sz)
		{
			if (sz.Width == 0 || sz.Height == 0) return null;
			Bitmap newBitmap = new System.Drawing.Bitmap (sz.Width, sz.Height);

			if (newBitmap != null)
			{
				Bitmap oldBitmap;

				oldBitmap = m_osBmp;
				m_osBmp = newBitmap;
				Rectangle clipRect = new Rectangle (0, 0, sz.Width, sz.Height);
				Graphics g = null;
				try
				{
#if NETCF_20
					g = Graphics.FromImage (m_osBmp);
#else
					g = Graphics.FromImage (newBitmap);
#endif
					DrawWithPaint (g, clipRect);
				}
				finally
				{
					if (g != null)
						g.Dispose ();
					m_osBmp = oldBitmap;
				}
			}

			return newBitmap;
		}

		/// <exclude/>
		public System.Drawing.Image GetImage ()
		{
			return GetImage (this.Size);
		}


		internal string getAssemblyFileVersionString()
		{
 
			Assembly assem = Assembly.GetExecutingAssembly();
			return assem.ToString();

		}

		internal string getAssemblyVersionString()
		{
    
			Assembly assem = Assembly.GetExecutingAssembly();
			// The version string for the follwing attribute
			//assembly: AssemblyVersion("1.2.*") is "1.2.nnnn.nn"
			return assem.GetName().Version.ToString();
   
		}



		internal int getRegionFromCoord(int XCoord, int YCoord)
		{
			int regionCode = m_chartarea.getRegionCode(XCoord, YCoord);
			if (regionCode == 0)
			{
				regionCode = m_legend.getRegionCode(XCoord, YCoord);
				if (regionCode == 0)
				{
					regionCode = m_footer.getRegionCode(XCoord, YCoord);
					if (regionCode == 0)
					{
						regionCode = m_header.getRegionCode(XCoord, YCoord);
						if (regionCode == 0)
						{
							if ((XCoord >= 0) && (XCoord <= Width) && (YCoord >= 0) && (YCoord <= Height))
							{
								regionCode = 1;
							}
						}
					}
				}
			}
			return regionCode;
		}

		/// <exclude/>
		public virtual void Draw(Graphics g, Rectangle r)
		{
			if (!m_ctrlStyle.Opaque || m_ctrlStyle.BackColor.A == 0)
			{
				Color colBack = this.Parent != null ? this.Parent.BackColor : System.Drawing.SystemColors.Control;
				// fill background with the parent's color
				SolidBrush br = new SolidBrush(colBack);
				g.FillRectangle(br, r);
				br.Dispose();
			}

			// draw background & border
			m_ctrlStyle.DrawNoBorder(g, r, null, null);
			Rectangle containingRect =
				m_ctrlStyle.GetInnermostRect(r);
			// work with header
			if (m_header.Visible)
			{
				m_header.AutoPosition(g, containingRect);
				m_header.Draw(g, r);
				m_header.AdjustContainingRect(ref containingRect);
			}
			// work with footer
			if (m_footer.Visible)
			{
				m_footer.AutoPosition(g, containingRect);
				m_footer.Draw(g, r);
				m_footer.AdjustContainingRect(ref containingRect);
			}
			// work with legend
			if (m_legend != null && m_legend.Visible)
			{
				m_legend.AutoPosition(g, containingRect);
				m_legend.Draw(g, r);
				m_legend.AdjustContainingRect(ref containingRect);
			}
			if (m_chartarea != null && m_chartarea.Visible)
			{
				m_chartarea.AutoPosition(g, containingRect);
				m_chartarea.Draw(g, r);
			}

			// draw border on top of all
			m_ctrlStyle.DrawBorder(g, r);
		}
		bool changing = false;

		/// <exclude/>
		public event EventHandler ChartChanged;
		internal virtual void OnChartChanged ()
		{
			if (this.changing)
				return;
			if (this.m_bag != null && this.m_bag.Data.Length > 0)
				return;
			this.changing = true;
			if (this.ChartChanged != null)
				this.ChartChanged (this, new EventArgs());
			this.changing = false;
		}
	}
}
