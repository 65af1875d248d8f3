/*
 * Keeps, for each source row, the list of result rows the XML operator produced from it, plus a
 * running total of result rows across all lists. RebuildCore refills the dictionary from scratch
 * by running the operator on every source item. RowsOf creates an empty list the first time a
 * source row is seen. RemoveNode and RemoveAll delete rows and then raise a Remove change for each
 * one. The total goes up in OnNodeAdded and down on every removal, so GetCount returns it without
 * walking the lists.
 */
using System.Xml.Linq;
using C1.LiveLinq.Details;
using System.Collections.Generic;

namespace C1.LiveLinq.LiveViews.Xml
{
  internal class XmlSetView<TSource, TResult> : XmlView<TSource, TResult>
    where TSource : XContainer
    where TResult : XObject
  {
    private int _count;
    private Dictionary<ViewRow<TSource>, List<XmlRow<TSource, TResult>>> _rows;
    public override ViewType Type { get { return ViewType.Set; } }

    public XmlSetView(UnaryViewArguments<TSource> args, XmlOperator<TSource, TResult> op)
      : base(args, op)
    {
    }

    protected override void Initialize()
    {
      // The capacity is sized to the current source count. The dictionary is created before
      // base.Initialize runs, so it already exists when base initialization proceeds.
      _rows = new Dictionary<ViewRow<TSource>, List<XmlRow<TSource, TResult>>>(Source.View.Count);
      base.Initialize();
    }

    protected override UnaryView<TSource, TResult> Clone(UnaryViewArguments<TSource> args)
    {
      return new XmlSetView<TSource, TResult>(args, _op.Clone());
    }

    protected override void OnNodeAdded()
    {
      base.OnNodeAdded();
      ++_count;
    }

    internal override IList<XmlRow<TSource, TResult>> RowsOf(ViewRow<TSource> sourceRow)
    {
      List<XmlRow<TSource, TResult>> result;
      if (!_rows.TryGetValue(sourceRow, out result))
      {
        _rows[sourceRow] = result = new List<XmlRow<TSource, TResult>>();
      }
      return result;
    }

    public override bool RemoveNode(ViewRow<TSource> sourceRow, TResult node)
    {
      // The indexer throws KeyNotFoundException if the source row has no entry. Item is compared
      // by reference, and only the first matching row is removed.
      var rows = _rows[sourceRow];
      for(int i = 0; i < rows.Count; i++)
      {
        var row = rows[i];
        if(row.Item == node)
        {
          rows.RemoveAt(i);
          --_count;
          OnChanged(row, RowChangeType.Remove);
          return true;
        }
      }
      return false;
    }

    internal override void RemoveAll(ViewRow<TSource> sourceRow, System.Predicate<XmlRow<TSource, TResult>> predicate)
    {
      var removedRows = new List<XmlRow<TSource, TResult>>();
      // List.RemoveAll returns how many rows it removed, which keeps _count in step. Notifications
      // are collected here and raised only after the list has been updated.
      _count -= _rows[sourceRow].RemoveAll(row => {
        if(predicate(row))
        {
          removedRows.Add(row);
          return true;
        }
        return false;
      });
      foreach (var row in removedRows)
      {
        OnChanged(row, RowChangeType.Remove);
      }
    }

    protected override void RebuildCore()
    {
      _rows.Clear();
      _count = 0;
      foreach (var source in Source.View)
      {
        var rows = new List<XmlRow<TSource, TResult>>();
        foreach (var result in _op.Select(source.Item))
        {
          rows.Add(CreateRow(source, result));
          ++_count;
        }
        // Source rows that produce no results still get an empty list. A duplicate source row
        // would make Add throw.
        _rows.Add(source, rows);
      }
    }

    protected override IEnumerator<ViewRow<TResult>> GetEnumeratorCore()
    {
      EnsureInitialized(true);
      foreach (var rows in _rows.Values)
      {
        foreach (var row in rows)
        {
          yield return row;
        }
      }
    }

    protected override int GetCount()
    {
      return _count;
    }
  }
}
