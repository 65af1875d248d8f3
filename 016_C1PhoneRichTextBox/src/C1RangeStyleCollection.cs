namespace C1.Phone.RichTextBox
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Linq;
  using C1.Phone.RichTextBox.Documents;

  /// <summary>
  /// A collection that holds overriden styles in C1RichTextBox.
  /// </summary>
  public class C1RangeStyleCollection : Collection<C1RangeStyle>, IStyleOverride
  {
    /// <summary>
    /// Event handler.
    /// </summary>
    public event EventHandler<StyleOverrideChangeEventArgs> StylesChanged;

    /// <summary>
    /// The set of edges, the edges are used to boost performance of the retrieval of styles.
    /// </summary>
    private List<RangeStyleEdge> _edges = new List<RangeStyleEdge>();

    /// <summary>
    /// Removes the style from the specified range.
    /// </summary>
    /// <param name="range"></param>
    public void RemoveRange(C1TextRange range)
    {
      // A style is removed when its start edge is at or before range.End and its end edge, seen
      // later in the sorted list, is at or after range.Start, which means the ranges touch or
      // overlap.
      Dictionary<C1RangeStyle, bool> overlappingStyles = new Dictionary<C1RangeStyle, bool>();
      // The edges are copied because removing a style also removes its edges from the list.
      foreach (var edge in _edges.ToList())
      {
        if (edge.IsStart)
        {
          if (edge.Position <= range.End)
          {
            overlappingStyles[edge.RangeStyle] = true;
          }
        }
        else if (edge.Position >= range.Start)
        {
          if (overlappingStyles.ContainsKey(edge.RangeStyle))
          {
            this.Remove(edge.RangeStyle);
          }
        }
      }
    }

    /// <summary>
    /// Gets any styles that are overriding the styles in C1RichTextBox for the specified range.
    /// </summary>
    /// <param name="range">The range to get style information from.</param>
    public IEnumerable<C1RangeStyle> GetStyles(C1TextRange range)
    {

      var overrides = new List<C1RangeStyle>();
      if (_edges.Count == 0)
        yield break;

      C1RangeStyle nextOverride;
      overrides = new List<C1RangeStyle>();
      var start = _edges[0].Position;
      int edgeIndex = 0;
      // Walks the sorted edges; each gap between two edge positions is a segment whose active
      // overrides are the styles started but not yet ended.
      while (edgeIndex < _edges.Count && (start < range.End))
      {
        var end = _edges[edgeIndex].Position;
        // Only segments that are not empty, end after range.Start and have active overrides are
        // returned; segments are not trimmed to the range, so the first one may begin before
        // range.Start.
        if (overrides.Count > 0 && start != end && end > range.Start)
        {
          var elementStyle = new C1TextElementStyle();
          overrides.ForEach((s) => elementStyle.Add(s.Style));
          if (elementStyle.Count > 0)
          {
            nextOverride = new C1RangeStyle(new C1TextRange(start, end), elementStyle);
            yield return nextOverride;
          }
        }
        if (_edges[edgeIndex].IsStart)
        {
          overrides.Add(_edges[edgeIndex].RangeStyle);
        }
        else
        {
          overrides.Remove(_edges[edgeIndex].RangeStyle);
        }
        start = end;
        edgeIndex++;
      }
    }

    /// <summary>
    /// Removes all items from the collection.
    /// </summary>
    protected override void ClearItems()
    {
      // The old span is taken from the first and last sorted edges before they are cleared, so the
      // event can cover all text that lost overrides.
      base.ClearItems();
      C1TextRange range = null;
      if (_edges.Count > 0)
      {
        range = new C1TextRange(_edges.First().Position, _edges.Last().Position);
      }

      _edges.Clear();
      if (range != null)
      {
        OnStylesChanged(range);
      }
    }

    /// <summary>
    /// Inserts an item in the collection.
    /// </summary>
    protected override void InsertItem(int index, C1RangeStyle item)
    {
      base.InsertItem(index, item);
      // AddEdges already raises StylesChanged for this range, so an insert raises it twice.
      this.AddEdges(item);
      OnStylesChanged(item.Range);
    }

    /// <summary>
    /// Removes an item at the specified index.
    /// </summary>
    protected override void RemoveItem(int index)
    {
      var item = this[index];
      base.RemoveItem(index);
      this.RemoveEdges(item);
    }

    /// <summary>
    /// Replaces the item at index.
    /// </summary>
    /// <param name="index"></param>
    /// <param name="item"></param>
    protected override void SetItem(int index, C1RangeStyle item)
    {
      var previousItem = this[index];
      base.SetItem(index, item);
      // Old edges go first so the replacement's edges are placed among the remaining ones only.
      this.RemoveEdges(previousItem);
      this.AddEdges(item);
    }

    /// <summary>
    /// Adds edges for the specified item.
    /// </summary>
    /// <param name="item"></param>
    private void AddEdges(C1RangeStyle item)
    {
      // The start edge is inserted before the end edge; if both positions are equal, FindEdge puts
      // the end edge after the start edge.
      AddEdge(this.FindEdge(item.Range.Start), new RangeStyleEdge(item, true));
      AddEdge(this.FindEdge(item.Range.End), new RangeStyleEdge(item, false));
      OnStylesChanged(item.Range);
    }

    /// <summary>
    /// Adds an edge at the sepcified index to the sorted list of edges.
    /// </summary>
    /// <param name="index">The index in the sorted list to add the edge.</param>
    /// <param name="edge">The edge to add.</param>
    private void AddEdge(int index, RangeStyleEdge edge) 
    {
      if (index < _edges.Count)
      {
        // Next links each edge to the following one so FindEdge can read the upper bound of an
        // edge's interval.
        edge.Next = _edges[index];
      }
      if (index > 0)
      {
        _edges[index-1].Next = edge;
      }
      _edges.Insert(index, edge);
    }

    /// <summary>
    /// Removes edges for the specified item.
    /// </summary>
    /// <param name="item"></param>
    private void RemoveEdges(C1RangeStyle item)
    {
      C1TextPointer startPointer = null;
      C1TextPointer endPointer = null;
      var i = 0;
      while (i < _edges.Count)
      {
        if (_edges[i].RangeStyle == item)
        {
          if (_edges[i].IsStart)
          {
            startPointer = _edges[i].Position;
          }
          else
          {
            endPointer = _edges[i].Position;
          }
          // The index is not advanced after a removal because the next edge has moved down to i.
          this.RemoveEdge(i);
        }
        else
        {
          i++;
        }
      }
      // The event is raised only when both edges of the style were found.
      if (startPointer != null && endPointer != null)
      {
        OnStylesChanged(new C1TextRange(startPointer, endPointer));
      }
    }

    /// <summary>
    /// Removes the edge at the specified index from the sorted list of edges.
    /// </summary>
    /// <param name="index">The index of the edge to remove.</param>
    private void RemoveEdge(int index) 
    {
      if (index > 0)
      {
        // The previous edge is relinked to the one after the removed edge, or to null when the
        // removed edge was last.
        _edges[index-1].Next = (index + 1) < _edges.Count ? _edges[index + 1] : null;
      }
      _edges.RemoveAt(index);
    }

    /// <summary>
    /// Finds the index just after the last edge at or before the start position.
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    private int FindEdge(C1TextPointer position) 
    {
      if (_edges.Count == 0)
      {
        return 0;
      }
      // Each edge covers the interval from its position to the next edge's position; the last edge
      // covers only its own position.
      var index = Algorithms.FindValue(_edges, x => x.Position, x => x.Next != null ? x.Next.Position : x.Position, position);
      if (index < 0)
      {
        return 0;
      }
      if (index == _edges.Count)
      {
        return _edges.Count;
      }
      // The found edge lies at or before the position, so the insertion point is right after it.
      return index + 1;
    }

    /// <summary>
    /// An edge used as a placeholder for style information. This edge is used for performance purposes when 
    /// finding an overriden range.
    /// </summary>
    private class RangeStyleEdge
    {
      /// <summary>
      /// The style used for the edge.
      /// </summary>
      public C1RangeStyle RangeStyle;

      /// <summary>
      /// True if it's a start edge, otherwise false.
      /// </summary>
      public bool IsStart;

      /// <summary>
      /// The position of the edge.
      /// </summary>
      public C1TextPointer Position { get; set; }

      /// <summary>
      /// The next edge or null.
      /// </summary>
      public RangeStyleEdge Next { get; set; }

      public RangeStyleEdge(C1RangeStyle rangeStyle, bool isStart)
      {
        this.RangeStyle = rangeStyle;
        this.IsStart = isStart;
        this.Position = this.IsStart ? this.RangeStyle.Range.Start : this.RangeStyle.Range.End;
      }
    }

    /// <summary>
    /// Called when one or more styles in the collection has changed.
    /// </summary>
    /// <param name="range"></param>
    private void OnStylesChanged(C1TextRange range)
    {
      if (this.StylesChanged != null)
      {
        this.StylesChanged(this, new StyleOverrideChangeEventArgs(range));
      }
    }
  }
}
