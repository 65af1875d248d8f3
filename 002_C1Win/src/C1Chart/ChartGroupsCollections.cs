/*
 * Keeps a chart's chart groups and lets the designer reorder them. ChartGroups wraps a
 * ChartGroupsCollection whose constructor fills it with two groups named "Group1" and "Group2",
 * and several members read indexes 0 and 1 directly. A group's drawing order is its position in
 * the collection's inner list. _setDrawingOrder moves a group and then asks the parent ChartGroups
 * to invalidate the chart. The nested editor saves the whole chart as a string before editing, so
 * that Cancel can undo reorders that were already applied to the live chart.
 */
using System;
using System.Collections;
using System.Drawing.Design;
using System.ComponentModel;
using C1.Util.Licensing;
using C1.Util.Localization;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace C1.Win.C1Chart
{
  [TypeConverter(typeof(C1.Win.C1ChartBase.c1ChartTypeConverter))]
  /// <summary>
  ///   Contains groups of charted data for the chart to display
  /// </summary>
  public class ChartGroups
  {
		private C1Chart m_chart = null;
    #region members
    internal ChartGroupsCollection m_groups = null;

    #endregion
    #region constructors
    /// <summary>
    /// With no chart attached, NotifyChanges does nothing until _chart is set.
    /// </summary>
    public ChartGroups()
    {
      m_groups = new ChartGroupsCollection(this);
    }
    public ChartGroups(C1Chart chart)
    {
      m_chart = chart;
      m_groups = new ChartGroupsCollection(this);
    }
    #endregion
    #region internal members
    internal C1Chart _chart
    {
      get
      {
        return m_chart;
      }
      set
      {
        m_chart = value;
      }
    }

    /// <summary>
    /// A null chart means no repaint is requested; the state change itself still stands.
    /// </summary>
    internal void NotifyChanges()
    {
      if (m_chart != null)
        m_chart.Invalidate();
    }

    /// <summary>
    /// Only the first group gets default data; group 1 is left as it is.
    /// </summary>
    internal void _setDefaultData()
    {
      this[0]._setDefaultData();
    }

    /// <summary>
    /// Collects the hash codes of every non-null series label in all groups, then tries "series 0",
    /// "series 1", ... and returns the first candidate whose hash is not among them. For example,
    /// with labels "series 0" and "series 1" it returns "series 2". Because hashes are compared
    /// rather than strings, any label whose hash equals a candidate's hash also makes that
    /// candidate be skipped. It returns "series 0" when there is no collection.
    /// </summary>
    internal string GetUniqueSeriesName()
    {
      string result = "series 0";

      if (m_groups != null)
      {
        ArrayList labels = new ArrayList();
        foreach (ChartGroup g in m_groups)
        {
          if (g.ChartData != null && g.ChartData.SeriesList != null)
          {
            foreach (ChartDataSeries s in g.ChartData.SeriesList)
            {
              if (s.Label != null)
              {
                labels.Add(s.Label.GetHashCode());
              }
            }
          }
        }
        // The loop has no end condition and stops only at the break, once a free name is found.
        for (int i = 0; ; ++i)
        {
          result = "series " + i.ToString();
          if (!(labels.Contains(result.GetHashCode())))
          {
            break;
          }
        }
      }

      return result;
    }

    #endregion
    #region public properties

    [C1Description("Gets the ChartGroupsCollection object")]
    [RefreshProperties(RefreshProperties.All)]
    public ChartGroupsCollection ChartGroupsCollection
    {
      get
      {
        return m_groups;
      }
    }

    [C1Description("Gets the specified ChartGroup by numeric index")]
    [RefreshProperties(RefreshProperties.Repaint)]
    public ChartGroup this[int index]
    {
      get { return m_groups[index]; }
    }

    [C1Description("Gets the number of ChartGroups")]
    [RefreshProperties(RefreshProperties.Repaint)]
    public int Count
    {
      get
      {
        return m_groups.Count;
      }
    }


    [C1Description("Gets the foreground ChartGroup")]
    [RefreshProperties(RefreshProperties.Repaint)]
    public ChartGroup Group0
    {
      get { return m_groups[0]; }
    }

    [C1Description("Gets the background ChartGroup")]
    [RefreshProperties(RefreshProperties.Repaint)]
    public ChartGroup Group1
    {
      get { return m_groups[1]; }
    }

    /// <summary>
    /// Scans the groups in index order and stops at the first match. Returns false when no group
    /// has the type.
    /// </summary>
    internal bool _hasType(Chart2DTypeEnum ct)
    {
      bool isMatch = false;
      // for each chart group
      foreach (ChartGroup cg in m_groups)
      {
        if (cg.ChartType == ct)
        {
          isMatch = true;
          break;
        }
      }
      return isMatch;
    }

    /// <summary>
    /// Clearing the caches makes each group's coordinate-conversion methods return false until a
    /// later drawing sets a new cache.
    /// </summary>
    internal void clearCache()
    {
      foreach (ChartGroup cg in m_groups)
      {
        cg._plotCache = null;
      }
    }

    /// <summary>
    /// A Polar or Radar type in group 0 turns 3D off for the whole chart, whatever group 1 holds.
    /// Otherwise the chart is 3D if either group qualifies, which requires both indexes to exist.
    /// </summary>
    internal bool Is3DPlot
    {
      get
      {
        if (m_groups[0].ChartType == Chart2DTypeEnum.Polar || m_groups[0].ChartType == Chart2DTypeEnum.Radar)
        {
          return false;
        }
        return m_groups[0].Is3DPlot || m_groups[1].Is3DPlot;
      }
    }
    #endregion
  }

  /// <summary>
  /// A separate list that holds the same group references in the same order. Reordering the source
  /// later does not change it, but changes made inside the groups are visible through it.
  /// </summary>
  internal class ChartGroupsCollectionForSerialization : System.Collections.CollectionBase
  {
    internal ChartGroupsCollectionForSerialization()
    {
    }

    internal ChartGroupsCollectionForSerialization(ChartGroupsCollection groups)
    {
      foreach (ChartGroup cg in groups)
      {
        this.InnerList.Add(cg);
      }
    }

    public ChartGroup this[int index]
    {
      get
      {
        return (ChartGroup)this.InnerList[index];
      }
    }
  }

  /// <summary>
  ///   Defines a type-specific read-only collection of ChartGroup objects
  /// </summary>
  [Editor(typeof(ChartGroupsCollection.ReadOnlyCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
  public class ChartGroupsCollection : System.Collections.CollectionBase
  {
    /// <summary>
    /// Defines a user interface type editor
    /// </summary>
    public class ReadOnlyCollectionEditor : C1.Win.C1Chart.Designer.C1ReadOnlyCollectionEditor
    {
      /// <summary>
      /// Set in EditValue from the collection's parent. When it is null, Cancel does nothing.
      /// </summary>
      protected C1Chart m_chart = null;
      public ReadOnlyCollectionEditor(Type type) 
        : base(type)
      {
      }

      /// <summary>
      /// Moves the selected group one step earlier in drawing order. A group already at index 0 is
      /// left in place.
      /// </summary>
      protected override void DoUp()
      {
        ChartGroup c = (ChartGroup)this.GetCurrentObject();
        if (c != null)
        {
          int i = c.DrawingOrder;
          if (i > 0)
          {
            c.DrawingOrder = i - 1;
          }
        }
      }

      /// <summary>
      /// The i &lt; 1 test only moves the group at index 0, which matches a collection of two
      /// groups.
      /// </summary>
      protected override void DoDown()
      {
        ChartGroup c = (ChartGroup)this.GetCurrentObject();
        if (c != null)
        {
          int i = c.DrawingOrder;
          if (i < 1)
          {
            c.DrawingOrder = i + 1;
          }
        }
      }

      /// <summary>
      /// The snapshot is taken before the base editor opens, because reordering changes the chart
      /// immediately while the dialog is open.
      /// </summary>
      public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
      {
        if (value is ChartGroupsCollection)
        {
          //save the config so it can be restored if cancel is clicked
          ChartGroupsCollection cgc = (ChartGroupsCollection)value;
          this.m_chart = cgc.m_parent._chart;
          if (this.m_chart != null)
          {
            this.m_savedChart = this.m_chart.SaveChartToString();
          }
        }
        return base.EditValue(context, provider, value);
      }

      /// <summary>
      /// Reloads the snapshot and then clears it, so the same snapshot is not loaded a second time.
      /// </summary>
      protected override void OnCancelButtonClick(object sender, EventArgs e)
      {
        //load the saved chart
        if (this.m_chart != null && this.m_savedChart.Length > 0)
        {
          this.m_chart.LoadChartFromString(this.m_savedChart);
          this.m_savedChart = String.Empty;
        }
      }
    }



    #region members
    internal ChartGroups m_parent = null;

    /// <summary>
    /// TrimToSize sets the list's capacity to the two groups just added.
    /// </summary>
    private void initGroups(ChartGroups parent)
    {
      m_parent = parent;
      this.InnerList.AddRange(new ChartGroup[] { 
        new ChartGroup(m_parent, "Group1"),
        new ChartGroup(m_parent, "Group2")
      });
      this.InnerList.TrimToSize();
    }

    #endregion
    #region constructors
    public ChartGroupsCollection(ChartGroups parent)
    {
      initGroups(parent);
    }
    #endregion
    #region serialization
    internal ChartGroupsCollectionForSerialization serialGroups()
    {
      return new ChartGroupsCollectionForSerialization(this);
    }
    #endregion
    #region public properties

    [C1Description("Gets the specified ChartGroup by numeric index")]
    [RefreshProperties(RefreshProperties.Repaint)]
    public ChartGroup this[int index]
    {
      get { return (ChartGroup)(InnerList[index]); }
    }

    #endregion
    #region internal methods
    /// <summary>
    /// The drawing order is the list index, so it is -1 for an object that is not in the list.
    /// </summary>
    internal int _getDrawingOrder(object obj)
    {
      return this.InnerList.IndexOf(obj);
    }

    /// <summary>
    /// Clamps the index to the range 0 to Count-1, so with two groups a request for 5 becomes 1.
    /// The group is removed and then reinserted at that index, and the chart is invalidated through
    /// the parent.
    /// </summary>
    internal void _setDrawingOrder(object obj, int index)
    {
      if (index < 0)
      {
        index = 0;
      }
      else if (index >= this.Count)
      {
        index = Count-1;
      }
      object joe = obj;
      this.InnerList.Remove(obj);
      this.InnerList.Insert(index, joe);
      joe = null;
      this.m_parent.NotifyChanges();
    }

    #endregion
  }
}
