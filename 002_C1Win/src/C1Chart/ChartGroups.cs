using System;
using System.Drawing;

using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;

#if (WINFX)
using System.Windows.Forms.Design;
#else
using System.Drawing.Design;
using System.Windows.Forms.Design;

#endif

using C1.Util.Licensing;
using C1.Util.Localization;
using C1.Util;

namespace C1.Win.C1Chart {
  [TypeConverter(typeof(ChartGroupTypeConverter))]
  /// <summary>
  /// A Chart Group is a collection of Charted Data and chart settings.  
  /// </summary>
  /// <remarks>
  /// Charts may have 1 or 2 ChartGroups.  Charts with 2 groups will get overlayed with the second 
  /// group used as the background to the first group.
  /// </remarks>
  public class ChartGroup
  {
    #region members
    private ChartGroups m_groups = null;
    private string m_name = "";
    private ChartData m_data = null;
    private Pie m_pie = null;
    private Bar m_bar = null;
    private HiLoData m_hiLoData = null;
    private Bubble m_bubble = null;
    private Polar m_polar = null;
    private Radar m_radar = null;
    internal bool m_stacked;
    protected Chart2DTypeEnum m_chartType;
    private bool m_use3d = true;
    internal bool m_outline = true;

    internal iPlotCache m_plotCache;

    /// <summary>
    /// So serialization can work
    /// </summary>
    internal ChartDataSerializer m_cds = null;

    #endregion
    #region constructors
    public ChartGroup()
    {
      //this constructor is here only to support serialization
    }

    public ChartGroup(ChartGroups groups, string name)
    {
      m_groups = groups;
      m_data = new ChartData(this);
      m_name = name;
      m_pie = new Pie(this);
      m_bar = new Bar(this);
      m_hiLoData = new HiLoData(this);
      m_bubble = new Bubble(this);
      m_polar = new Polar(this);
      m_radar = new Radar(this);
    }

    internal void fromOther(ChartGroup other)
    {
      this.m_name = other.m_name;
      this.m_outline = other.m_outline;
      this.m_stacked = other.m_stacked;
      this.m_chartType = other.m_chartType;
      if (other.m_pie != null)
      {
        this.m_pie = (Pie)other.m_pie.setOwner(this);
      }
      if (other.m_bar != null)
      {
        this.m_bar = (Bar)other.m_bar.setOwner(this);
      }
      if (other.m_hiLoData != null)
      {
        this.m_hiLoData = (HiLoData)other.m_hiLoData.setOwner(this);
      }
      if (other.m_bubble != null)
      {
        this.m_bubble = (Bubble)other.m_bubble.setOwner(this);
      }
      if (other.m_polar != null)
      {
        this.m_polar = (Polar)other.m_polar.setOwner(this);
      }
      if (other.m_radar != null)
      {
        this.m_radar = (Radar)other.m_radar.setOwner(this);
      }
      if (this.m_data == null)
      {
        this.m_data = new ChartData(this);
      }
      if (other.m_cds != null)
      {
        other.m_cds.SetChartData(this.m_data);
        other.m_cds = null;
      }
      this.m_use3d = other.Use3D;
    }
    #endregion
    #region serialization

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    internal ChartDataSerializer DataSerializer
    {
      get
      {
        // clear out the old serializer data:
        if (m_cds != null)
        {
          m_cds = null;
        }
        // create a new serializer object
        if (m_data != null)
        {
          m_cds = new ChartDataSerializer(m_data);
        }
        // return the serializer object:
        return m_cds;
      }
      set
      {
        m_cds = value;
      }
    }

    #endregion
    #region "internal methods"

    // called when chart values change
    internal void NotifyChanges()
    {
      if (m_groups != null)
      {
        _chart.Invalidate();
      }
    }

    internal C1Chart _chart
    {
      get
      {
        if (m_groups == null)
        {
          return null;
        }
        return m_groups._chart;
      }
    }

    internal void _setDefaultData()
    {
      m_data._setDefaultData();
    }

    internal bool isAxisType
    {
      get
      {
        bool retVal = false;
        if (ChartData.SeriesList.Count > 0)
        {
          switch (m_chartType)
          {
            case (Chart2DTypeEnum.XYPlot):
            case (Chart2DTypeEnum.Bar):
            case (Chart2DTypeEnum.Area):
            case (Chart2DTypeEnum.Polar):
            case (Chart2DTypeEnum.Radar):
            case (Chart2DTypeEnum.Bubble):
            case (Chart2DTypeEnum.HiLo):
            case (Chart2DTypeEnum.HiLoOpenClose):
            case (Chart2DTypeEnum.Candle):
              retVal = true;
              break;
            default:
              break;
          }
        }
        return retVal;
      }
    }
    internal void RefreshData()
    {
      if (_chart != null)
      {
        ChartArea area = _chart.ChartArea._area;
        area.AxisX.calculateParameters(null);
        area.AxisY.calculateParameters(null);
        area.AxisY2.calculateParameters(null);
      }
    }
    #endregion
    #region properties
    [RefreshProperties(RefreshProperties.Repaint)]
    [C1Description("Gets or sets the name of the ChartGroup.  Used for indexing and identification.")]
    public string Name
    {
      get
      {
        return m_name;
      }
      set
      {
        if (!Object.Equals(m_name, value))
        {
          if (m_groups != null)
          {
            foreach (ChartGroup g in m_groups.ChartGroupsCollection)
            {
              if (Object.Equals(g.Name, value))
              {
                throw new ArgumentException(C1Localizer.GetString("Groups must have unique names."));
              }
            }
          }
          m_name = value;
        }
      }
    }

    [DefaultValue(false)]
    [C1Description("Gets or sets whether the chart should stack the data (for appropriate chart types)")]
    [RefreshProperties(RefreshProperties.Repaint)]
    public bool Stacked
    {
      get
      {
        return m_stacked;
      }
      set
      {
        if (m_stacked != value)
        {
          m_stacked = value;
          NotifyChanges();
        }
      }
    }

    internal bool _isStacked
    {
      get
      {
        if (m_stacked)
        {
          switch (m_chartType)
          {
            case (Chart2DTypeEnum.XYPlot):
            case (Chart2DTypeEnum.Bar):
            case (Chart2DTypeEnum.Area):
            case (Chart2DTypeEnum.Polar):
            case (Chart2DTypeEnum.Radar):
              return true;
          }
        }
        return false;
      }
    }

    [C1Description("Gets or sets the type of chart to display")]
    [RefreshProperties(RefreshProperties.All)]
    public Chart2DTypeEnum ChartType
    {
      get { return m_chartType; }
      set
      {
        if (m_chartType != value)
        {
          m_chartType = value;
          NotifyChanges();
        }
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [C1Description("Gets the ChartData object.  The ChartData object contains the numerical series to be charted and display information for each series")]
    [RefreshProperties(RefreshProperties.Repaint)]
    public ChartData ChartData
    {
      get { return m_data; }
    }

    [C1Description("Get or sets the Pie object.  The Pie object contains properties specific to Pie charts")]
    [RefreshProperties(RefreshProperties.Repaint)]
    public Pie Pie
    {
      get { return m_pie; }
      set
      {
        if (value._group == null)
        // if the value, assigned to us, doesn't have a group, it must belong to us
        {
          value._group = this;
        }
        m_pie = value;
        NotifyChanges();
      }
    }

    [C1Description("Get or sets the Bar object.  The Bar object contains properties specific to Bar charts")]
    [RefreshProperties(RefreshProperties.Repaint)]
    public Bar Bar
    {
      get { return m_bar; }
      set
      {
        if (value._group == null)
        // if the value, assigned to us, doesn't have a group, it must belong to us
        {
          value._group = this;
        }
        m_bar = value;
        NotifyChanges();
      }
    }

    [C1Description("Get or sets the HiLoData object.  The HiLoData object contains properties specific to Hi-Lo chart types, including Hi-Lo, Hi-Lo-Open-Close and Candle charts")]
    [RefreshProperties(RefreshProperties.Repaint)]
    public HiLoData HiLoData
    {
      get { return m_hiLoData; }
      set
      {
        if (value._group == null)
        // if the value, assigned to us, doesn't have a group, it must belong to us
        {
          value._group = this;
        }
        m_hiLoData = value;
        NotifyChanges();
      }
    }

    [C1Description("Get or sets the Bubble object.  The Bubble object contains properties specific to Bubble charts")]
    [RefreshProperties(RefreshProperties.Repaint)]
    public Bubble Bubble
    {
      get { return m_bubble; }
      set
      {
        if (value._group == null)
        // if the value, assigned to us, doesn't have a group, it must belong to us
        {
          value._group = this;
        }
        m_bubble = value;
        NotifyChanges();
      }
    }

    [C1Description("Get or sets the Polar object.  The Polar object contains properties specific to Polar charts")]
    [RefreshProperties(RefreshProperties.Repaint)]
    public Polar Polar
    {
      get { return m_polar; }
      set
      {
        if (value._group == null)
        // if the value, assigned to us, doesn't have a group, it must belong to us
        {
          value._group = this;
        }
        m_polar = value;
        NotifyChanges();
      }
    }

    [C1Description("Get or sets the Radar object.  The Radar object contains properties specific to Radar charts")]
    [RefreshProperties(RefreshProperties.Repaint)]
    public Radar Radar
    {
      get { return m_radar; }
      set
      {
        if (value._group == null)
        // if the value, assigned to us, doesn't have a group, it must belong to us
        {
          value._group = this;
        }
        m_radar = value;
        NotifyChanges();
      }
    }

    [C1Description("Use 3D effects for the group.")]
    [RefreshProperties(RefreshProperties.Repaint)]
    [DefaultValue(true)]
    public bool Use3D
    {
      get { return m_use3d; }
      set
      {
        if (m_use3d != value)
        {
          m_use3d = value;
          NotifyChanges();
        }
      }
    }

    // coordinate functions
    public bool CoordToDataCoord(int XCoord, int YCoord, ref float XDataCoord, ref float YDataCoord)
    {
      double XDataCoordD = XDataCoord;
      double YDataCoordD = YDataCoord;
      if (CoordToDataCoord(XCoord, YCoord, ref XDataCoordD, ref YDataCoordD))
      {
        XDataCoord = (float)XDataCoordD;
        YDataCoord = (float)YDataCoordD;
        return true;
      }
      return false;
    }

    public bool CoordToDataCoord(int XCoord, int YCoord, ref double XDataCoord, ref double YDataCoord)
    {
      if (this._plotCache == null)
      {
        XDataCoord = double.MinValue;
        YDataCoord = double.MinValue;
        return false;
      }
      PointD dPointF = (this._plotCache.getDataCoordFromCoord(XCoord, YCoord));
      XDataCoord = dPointF.X;
      YDataCoord = dPointF.Y;
      return true;
    }

    public bool DataCoordToCoord(double XDataCoord, double YDataCoord, ref int XCoord, ref int YCoord)
    {
      if (this._plotCache == null)
      {
        XCoord = -1;
        YCoord = -1;
        return false;
      }
      Point p = (this._plotCache.getCoordFromDataCoord(XDataCoord, YDataCoord));
      XCoord = p.X;
      YCoord = p.Y;
      return true;
    }

    public bool CoordToDataIndex(int XCoord, int YCoord,
      CoordinateFocusEnum focus, ref int SeriesIndex, ref int PointIndex, ref int Distance)
    {
      if (this._plotCache == null)
      {
        SeriesIndex = -1;
        PointIndex = -1;
        Distance = -1;
        return false;
      }
      int lSeries;
      int lPoint;
      int lDistance;
      bool returnable = this._plotCache.getNearestDataPoint(XCoord, YCoord, focus,
        out lSeries, out lPoint, out lDistance);
      SeriesIndex = lSeries;
      PointIndex = lPoint;
      Distance = lDistance;
      return returnable;
    }

    public bool DataIndexToCoord(int SeriesIndex, int PointIndex, ref int XCoord, ref int YCoord)
    {
      if (this._plotCache == null)
      {
        XCoord = -1;
        YCoord = -1;
        return false;
      }
      Point p = this._plotCache.getChartDataPointPosition(SeriesIndex, PointIndex);
      XCoord = p.X;
      YCoord = p.Y;
      return true;
    }

    public Rectangle DataIndexToRect(int SeriesIndex, int PointIndex)
    {
      return this._plotCache.getRectFromDataIndex(SeriesIndex, PointIndex);
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [RefreshProperties(RefreshProperties.Repaint)]
    public int DrawingOrder
    {
      get { return this.m_groups.ChartGroupsCollection._getDrawingOrder(this); }
      set
      {
        if (value != DrawingOrder)
        {
          this.m_groups.ChartGroupsCollection._setDrawingOrder(this, value);
        }
      }
    }

    [DefaultValue(true)]
    [C1Description("Gets or sets whether figures drawn should be outlined in the PlotArea ForeColor."+
      "  Such figures include Bars, Pies, Areas, etc.")]
    [RefreshProperties(RefreshProperties.Repaint)]
    public bool ShowOutline
    {
      get { return m_outline; }
      set
      {
        if (m_outline != value)
        {
          m_outline = value;
          NotifyChanges();
        }
      }
    }


    //properties start with _ are not exposed through properties
    internal iPlotCache _plotCache
    {
      get { return m_plotCache; }
      set { m_plotCache = value; }
    }

    // the 3D faces of the last drawing, for hit testing
    internal IndexedPolyList _polyList;

    // a drawing starts from an empty cache and leaves its own for hit testing and labels
    internal void clearPlotCache()
    {
      m_plotCache = null;
      _polyList = null;
    }
    internal void setPlotCache(iPlotCache cache)
    {
      m_plotCache = cache;
    }
    internal bool Is3DPlot
    {
      get
      {
        if (m_chartType == Chart2DTypeEnum.XYPlot ||
          m_chartType == Chart2DTypeEnum.Bar ||
          m_chartType == Chart2DTypeEnum.Area)
        {
          if (ChartData.SeriesList.Count != 0)
          {
            return m_use3d;
          }
        }
        return false;
      }
    }
    #endregion
  }

  #region NonPublic structs

  internal struct SizeD
  {
    private double wd, hd;

    public SizeD(int w, int h)
    {
      wd = w;
      hd = h;
    }

    public SizeD(float w, float h)
    {
      wd = w;
      hd = h;
    }

    public SizeD(double w, double h)
    {
      wd = w;
      hd = h;
    }

    public SizeD(Size s)
    {
      wd = s.Width;
      hd = s.Height;
    }

    public SizeD(SizeF s)
    {
      wd = s.Width;
      hd = s.Height;
    }

    public SizeD(SizeD s)
    {
      wd = s.wd;
      hd = s.hd;
    }

    static public SizeD Empty 
    { 
      get 
      { 
        return new SizeD(0, 0); 
      } 
    }

    public double Width 
    { 
      get 
      { 
        return wd; 
      } 
      set 
      { 
        wd=value; 
      } 
    }

    public double Height
    {
      get
      {
        return hd;
      }
      set
      {
        hd = value; 
      }
    }

    public bool IsEmpty
    {
      get
      {
        return wd == 0 && hd == 0;
      }
    }

    public Size ToSize()
    {
      return new Size((int)(wd + 0.5), (int)(hd + 0.5));
    }

    public SizeF ToSizeF()
    {
      return new SizeF((float)wd, (float)hd);
    }

    public PointD ToPointD()
    {
      return new PointD(wd, hd);
    }

    public bool Equals(SizeD s)
    {
      return wd == s.wd && hd == s.hd;
    }

    public override bool Equals(object o)
    {
      if (o is SizeD)
      {
        return Equals((SizeD)o);
      }
      else
      {
        return false;
      }
    }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }
  }



  internal struct PointD
  {
    private double xd, yd;

    public static bool isPoint(Point p)
    {
      return p.X != int.MinValue || p.Y != int.MinValue;
    }
    public static bool isPoint(PointF p)
    {
      return !(float.IsNaN(p.X) && float.IsNaN(p.Y));
    }
    public static bool isPoint(PointD p)
    {
      return !(double.IsNaN(p.xd) && double.IsNaN(p.yd));
    }
    private bool _isPointD
    {
      get
      {
        return !(double.IsNaN(xd) && double.IsNaN(yd));
      }
    }

    public static PointD nopointd {get { return new PointD(double.NaN, double.NaN); }}
    public static PointF nopointf { get { return new PointF(float.NaN, float.NaN); } }
    public static Point nopoint {get { 
      return new Point(int.MinValue, int.MinValue); } } 

    static public PointD Empty { get { return new PointD(0, 0); } }

    // PointD constructors
    public PointD( int x, int y )
    {
      xd = x;
      yd = y;
    }

    public PointD( float x, float y )
    {
      xd = x;
      yd = y;
    }

    public PointD( double x, double y )
    {
      xd = x;
      yd = y;
    }

    public PointD(PointD p)
    {
      xd = p.xd;
      yd = p.yd;
    }

    // PointD conversions to and from other types
    public PointD(Point p)
    {
      if (isPoint(p))
      {
        xd = p.X;
        yd = p.Y;
      }
      else
      {
        xd = double.NaN;
        yd = double.NaN;
      }
    }

    public PointD( PointF p )
    {
      if(isPoint(p))
      {
        xd = p.X;
        yd = p.Y;
      }
      else
      {
        xd = double.NaN;
        yd = double.NaN;
      }
    }

    public double X
    {
      get
      {
        return xd;
      }
      set
      {
        xd = value;
      }
    }

    public double Y
    {
      get
      {
        return yd;
      }
      set
      {
        yd = value;
      }
    }

    public bool IsEmpty
    {
      get
      {
        return xd == 0 && yd == 0;
      }
    }

    public void Offset( double x, double y )
    {
      xd += x;
      yd += y;
    }

    public bool Equals(PointD p)
    {
      return xd == p.xd && yd == p.yd;
    }

    public override bool Equals(object o)
    {
      if( o is PointD )
      {
        return Equals( (PointD)o );
      }
      else
      {
        return false;
      }
    }

    public Point ToPoint()
    {
      if (_isPointD)
      {
        return new Point((int)(xd+0.5), (int)(yd + 0.5));
      }
      else
      {
        return new Point(int.MinValue, int.MinValue);
      }

    }

    public PointF ToPointF()
    {
      if (_isPointD)
      {
        return new PointF((float)(xd), (float)(yd));
      }
      else
      {
        return new PointF(float.NaN, float.NaN);
      }
    }


    public double distance(PointD p)
    {
      double dx = p.xd - xd;
      double dy = p.yd - yd;
      return Math.Sqrt(dx * dx + dy * dy);
    }

    // these functions affect this instance - must be separate
    public void Add(PointD p)
    {
      xd += p.xd;
      yd += p.yd;
    }

    public void Add(PointF p)
    {
      xd += p.X;
      yd += p.Y;
    }

    public void Add(Point p)
    {
      xd += p.X;
      yd += p.Y;
    }

    public void Add(SizeD s)
    {
      xd += s.Width;
      yd += s.Height;
    }

    public void Add(SizeF s)
    {
      xd += s.Width;
      yd += s.Height;
    }

    public void Add(Size s)
    {
      xd += s.Width;
      yd += s.Height;
    }

    public static PointF[] ToPointFArray(PointD[] pda)
    {
      PointF[] pfa = null;
      int count = pda.Length;
      if (count > 0)
      {
        pfa = (PointF[])Array.CreateInstance(typeof(PointF), count);
        for (int i = 0; i < count; ++i)
        {
          pfa[i] = pda[i].ToPointF();
        }
      }
      return pfa;
    }

    public static PointD[] FromPointFArray(PointF[] pfa)
    {
      PointD[] pda = null;
      int count = pfa.Length;
      if (count > 0)
      {
        pda = (PointD[])Array.CreateInstance(typeof(PointD), count);
        for (int i = 0; i < count; ++i)
        {
          pda[i] = new PointD(pfa[i]);
        }
      }
      return pda;
    }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }
  }
  #endregion

}
