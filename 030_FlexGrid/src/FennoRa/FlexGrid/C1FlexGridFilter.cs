using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace FennoRa.FlexGrid
{
  /// <summary>
  /// Provides filtering for a <see cref="C1FlexGrid" />.
  /// </summary>
  public class C1FlexGridFilter
  {
    C1FlexGrid _flex;
    ICellFactory _oldFactory;
    FilterCellFactory _filterFactory;
    Dictionary<Column, ColumnFilter> _filters;
    string _nullValueString;
    bool _useCollectionView = true;

    /// <summary>
    /// Initializes a new instance of the <see cref="C1FlexGridFilter" /> class.
    /// </summary>
    public C1FlexGridFilter()
    {
      _filters = new Dictionary<Column, ColumnFilter>();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="C1FlexGridFilter" /> class.
    /// </summary>
    /// <param name="flex">The <see cref="C1FlexGrid" /> to enable filtering on.</param>
    public C1FlexGridFilter(C1FlexGrid flex)
      : this()
    {
      Owner = flex;
    }

    /// <summary>
    /// Gets the <see cref="C1FlexGrid" /> that the component is attached to.
    /// </summary>
    public C1FlexGrid Owner
    {
      get
      {
        return _flex;
      }
      set
      {
        // Attaching to a different grid discards every column filter, because the keys are columns
        // of the previous grid.
        if (value != _flex)
        {
          _filters.Clear();
          if (_flex != null)
          {
            // The previous grid gets back the cell factory it had before this filter was attached,
            // and is then refreshed and filtered once more.
            _flex.CellFactory = _oldFactory;
            _flex.LoadedRows -= _flex_LoadedRows;
            _flex.Invalidate();
            // Apply still runs against the old grid here, since _flex is only replaced on the next
            // line.
            Apply();
          }
          _flex = value;
          if (_flex != null)
          {
            // The factory in use is saved before it is replaced, so that detaching can restore it.
            _oldFactory = _flex.GetCellFactory();
            _filterFactory = new FilterCellFactory(this, _flex);
            _flex.CellFactory = _filterFactory;
            _flex.LoadedRows += _flex_LoadedRows;
            Apply();
          }
        }
      }
    }

    /// <summary>
    /// Gets or sets a <see cref="ColumnFilterEditor" /> object to be used instead of the default editor.
    /// </summary>
    /// <remarks>
    /// If not set, the component will create a default editor automatically.
    /// </remarks>
    public ColumnFilterEditor Editor
    {
      get
      {
        return _filterFactory.Editor;
      }
      set
      {
        _filterFactory.Editor = value;
      }
    }

    /// <summary>
    /// Applies the filters.
    /// </summary>
    public void Apply()
    {
      var sel = _flex.Selection;
      // The row under the selection is captured before filtering, because filtering can hide or
      // move rows and change their indices.
      var addCutRow = sel.IsValid && sel.Row < _flex.Rows.Count ? _flex.Rows[sel.Row] : null;
      if (UseCollectionViewFilter())
      {
        var cv = _flex.CollectionView;
        var ecv = cv as IEditableCollectionView;
        if (ecv != null)
        {
          // A pending add or edit is committed first, because setting the Filter or calling
          // Refresh on a view in the middle of a transaction can fail.
          if (ecv.IsAddingNew)
          {
            ecv.CommitNew();
          }
          else if (ecv.IsEditingItem)
          {
            ecv.CommitEdit();
          }
        }
        // now do it!
        if (cv.Filter != CollectionViewFilterPredicate)
        {
          cv.Filter = CollectionViewFilterPredicate;
        }
        else
        {
          cv.Refresh();
        }
      }
      else
      {
        // Notifications are held back so that changing visibility on many rows produces one update
        // rather than one per row.
        using (_flex.Rows.DeferNotifications())
        {
          foreach (var row in _flex.Rows)
          {
            GroupRow gr = row as GroupRow;
            // Group rows are skipped, because a group header has no cell values of its own to
            // test.
            if (gr != null && gr.Level > -1)
            {
              continue;
            }
            if (row is NewRowTemplate)
            {
              continue;
            }
            bool visible = true;
            // A row stays visible only when every active filter accepts its cell value. Columns
            // without a filter, or with an inactive one, never hide a row.
            foreach (Column col in _filters.Keys)
            {
              var filter = _filters[col];
              if (filter.IsActive && !filter.Apply(row[col]))
              {
                visible = false;
                break;
              }
            }
            row.Visible = visible;
          }
        }
      }
      // If the selection was on the new-row template, it is moved to wherever the template now
      // sits, so adding a row can continue.
      if (addCutRow is NewRowTemplate)
      {
        sel.Row = sel.Row2 = addCutRow.Index;
        _flex.Select(sel, true);
      }
      OnFilterApplied(EventArgs.Empty);
    }

    /// <summary>
    /// Occurs after the Apply() method was called to apply filters.
    /// </summary>
    public event EventHandler FilterApplied;

    /// <summary>
    /// Raises the <see cref="FilterApplied" /> event.
    /// </summary>
    /// <param name="e">A <see cref="EventArgs" /> object that contains the event data.</param>
    protected virtual void OnFilterApplied(EventArgs e)
    {
      if (FilterApplied != null)
      {
        FilterApplied(this, e);
      }
    }

    /// <summary>
    /// Occurs after filter editor has been shown.
    /// </summary>
    public event EventHandler EditorOpened;

    /// <summary>
    /// Raises the <see cref="EditorOpened" /> event.
    /// </summary>
    /// <param name="e">A <see cref="EventArgs" /> object that contains the event data.</param>
    protected internal virtual void OnEditorOpened(EventArgs e)
    {
      if (EditorOpened != null)
      {
        EditorOpened(this, e);
      }
    }

    /// <summary>
    /// Occurs after filter editor has been hidden.
    /// </summary>
    public event EventHandler EditorClosed;

    /// <summary>
    /// Raises the <see cref="EditorClosed" /> event.
    /// </summary>
    /// <param name="e">A <see cref="EventArgs" /> object that contains the event data.</param>
    protected internal virtual void OnEditorClosed(EventArgs e)
    {
      if (EditorClosed != null)
      {
        EditorClosed(this, e);
      }
    }

    /// <summary>
    /// Clears all filters.
    /// </summary>
    public void Clear()
    {
      // Only the dictionary is emptied and the headers redrawn. Rows or the view are not
      // refiltered until Apply is called.
      _filters.Clear();
      _flex.ColumnHeaders.Invalidate();
    }

    /// <summary>
    /// Gets a <see cref="ColumnFilter" /> object for the specified column.
    /// </summary>
    /// <param name="column">The column to get the filter for.</param>
    /// <returns>The <see cref="ColumnFilter" /> object for the column.</returns>
    public ColumnFilter GetColumnFilter(Column column)
    {
      // A filter is created lazily on first request and kept, so repeated calls for the same
      // column return the same instance.
      if (!_filters.ContainsKey(column))
      {
        _filters[column] = new ColumnFilter(this, column);
      }
      return _filters[column];
    }

    /// <summary>
    /// Gets or sets a value indicating whether to filter the <see cref="C1FlexGrid.CollectionView" />
    /// or fall back to filtering the rows in the grid.
    /// </summary>
    public bool UseCollectionView
    {
      get
      {
        return _useCollectionView;
      }
      set
      {
        if (value != _useCollectionView)
        {
          _useCollectionView = value;
          if (_flex != null)
          {
            // Switching to the view filter makes every row visible first, so visibility left by
            // row filtering does not hide rows the view accepts.
            if (value)
            {
              foreach (var row in _flex.Rows)
              {
                row.Visible = true;
              }
            }
            else if (_flex.CollectionView != null &&
              _flex.CollectionView.Filter == CollectionViewFilterPredicate)
            {
              // should be unnecessary but just to be sure
              _flex.CollectionView.Filter = null;
            }
            Apply();
          }
        }
      }
    }

    /// <summary>
    /// Invokes the filter editor to edit the filter for the specified column.
    /// </summary>
    /// <param name="col">The column that the filter is to be displayed for.</param>
    public void ShowFilterEditor(Column col)
    {
      _filterFactory.ShowFilterEditor(col);
    }

    /// <summary>
    /// Gets or sets a string that represents Null value.
    /// </summary>
    public string NullValueString
    {
      get
      {
        return _nullValueString;
      }
      set
      {
        _nullValueString = value;
      }
    }

    /// <summary>
    /// Replaces the filter for the column and refilters straight away.
    /// </summary>
    internal void SetFilter(Column column, ColumnFilter filter)
    {
      _filters[column] = filter;
      Apply();
    }

    /// <summary>
    /// When rows are reloaded in row mode, the new rows start out visible, so the filters are
    /// applied again. In view mode the view filters itself.
    /// </summary>
    void _flex_LoadedRows(object sender, EventArgs e)
    {
      if (!UseCollectionViewFilter())
      {
        Apply();
      }
    }

    bool CollectionViewFilterPredicate(object item)
    {
      foreach (Column col in _filters.Keys)
      {
        // Columns without a Binding are ignored here, because there is no way to read their value
        // from the data item.
        if (_filters[col].IsActive && col.Binding != null)
        {
          var value = BindingEvaluator.Evaluate(col.Binding, item);
          if (!_filters[col].Apply(value))
          {
            return false;
          }
        }
      }
      return true;
    }

    /// <summary>
    /// The view filter is used only when it is enabled, a view exists and that view reports
    /// CanFilter. In every other case the grid rows are filtered.
    /// </summary>
    bool UseCollectionViewFilter()
    {
      return _useCollectionView && _flex.CollectionView != null && _flex.CollectionView.CanFilter;
    }

    /// <summary>
    /// Gets or sets a string with XML that describes the filters.
    /// </summary>
    public string FilterDefinition
    {
      get
      {
        return GetFilterDefinition();
      }
      set
      {
        SetFilterDefinition(value);
      }
    }

    /// <summary>
    /// Writes the filter information to the specified <see cref="XmlWriter" />.
    /// </summary>
    /// <param name="xw">The <see cref="XmlWriter" /> used to write to.</param>
    public void SaveFilterDefinition(XmlWriter xw)
    {
      xw.WriteStartElement("ColumnFilters");
      // Filters are written in the grid's column order, and only active filters are written.
      // Inactive filters leave no element at all.
      foreach (Column col in _flex.Columns)
      {
        if (_filters.ContainsKey(col))
        {
          var cf = _filters[col];
          if (cf.IsActive)
          {
            xw.WriteStartElement("ColumnFilter");
            if (!string.IsNullOrEmpty(col.ColumnName))
            {
              xw.WriteAttributeString("ColumnName", col.ColumnName);
            }
            if (!string.IsNullOrEmpty(col.BoundPropertyName))
            {
              xw.WriteAttributeString("BoundPropertyName", col.BoundPropertyName);
            }
            if (cf.ValueFilter.IsActive)
            {
              xw.WriteStartElement("ValueFilter");
              foreach (var val in cf.ValueFilter.Values)
              {
                xw.WriteStartElement("Value");
                // Values are formatted with the invariant culture, so a saved definition reads
                // back the same way under any locale.
                xw.WriteAttributeString("val", string.Format(CultureInfo.InvariantCulture, "{0}", val));
                xw.WriteEndElement();
              }
              xw.WriteEndElement();
            }
            if (cf.ConditionFilter.IsActive)
            {
              xw.WriteStartElement("ConditionFilter");
              xw.WriteAttributeString("AndConditions", cf.ConditionFilter.AndConditions.ToString());
              SaveCondition(xw, "Condition1", cf.ConditionFilter.Condition1);
              SaveCondition(xw, "Condition2", cf.ConditionFilter.Condition2);
              xw.WriteEndElement();
            }
            xw.WriteEndElement();
          }
        }
      }
      xw.WriteEndElement();
      xw.Flush();
    }

    string GetFilterDefinition()
    {
      var sb = new StringBuilder();
      XmlWriterSettings xws = new XmlWriterSettings();
      xws.Indent = true;
      xws.OmitXmlDeclaration = true;
      XmlWriter xw = XmlWriter.Create(sb, xws);
      SaveFilterDefinition(xw);
      return sb.ToString();
    }

    /// <summary>
    /// An inactive condition writes no element, so on load it keeps whatever settings it already
    /// had.
    /// </summary>
    void SaveCondition(XmlWriter xw, string name, Condition c)
    {
      if (c.IsActive)
      {
        xw.WriteStartElement(name);
        xw.WriteAttributeString("op", c.Operator.ToString());
        xw.WriteAttributeString("val", string.Format(CultureInfo.InvariantCulture, "{0}", c.Parameter));
        xw.WriteEndElement();
      }
    }

    /// <summary>
    /// Loads filter definition from the specified <see cref="XmlReader" />.
    /// </summary>
    /// <param name="xr">The <see cref="XmlReader" /> used to read from.</param>
    public void LoadFilterDefinition(XmlReader xr)
    {
      Clear();
      var columns = _flex.Columns;
      Column col = null;
      while (xr.Read())
      {
        if (xr.NodeType != XmlNodeType.Element)
        {
          continue;
        }
        // A column is matched first by ColumnName and then by BoundPropertyName. If neither
        // matches, col stays null and the child filters are skipped.
        if (xr.Name == "ColumnFilter")
        {
          col = null;
          var colName = xr.GetAttribute("ColumnName");
          if (!string.IsNullOrEmpty(colName) && columns.Contains(colName))
          {
            col = columns[colName];
          }
          else
          {
            var bindName = xr.GetAttribute("BoundPropertyName");
            if (!string.IsNullOrEmpty(bindName) && columns.Contains(bindName))
            {
              col = columns[bindName];
            }
          }
        }
        if (xr.Name == "ValueFilter" && col != null)
        {
          var cf = GetColumnFilter(col);
          LoadValueFilter(xr.ReadSubtree(), cf);
        }
        if (xr.Name == "ConditionFilter" && col != null)
        {
          var cf = GetColumnFilter(col);
          LoadConditionFilter(xr.ReadSubtree(), cf);
        }
      }
    }

    void SetFilterDefinition(string filterDef)
    {
      if (string.IsNullOrEmpty(filterDef))
      {
        Clear();
        return;
      }
      var xr = XmlReader.Create(new StringReader(filterDef));
      LoadFilterDefinition(xr);
    }

    void LoadValueFilter(XmlReader xr, ColumnFilter cf)
    {
      var vals = new List<object>();
      while (xr.Read())
      {
        if (xr.NodeType == XmlNodeType.Element && xr.Name == "Value" && xr.MoveToAttribute("val"))
        {
          // The null marker is compared as text, because in the XML it was saved as the string
          // form of NullValue.Value.
          if (Object.Equals(xr.Value, NullValue.Value.ToString()))
          {
            vals.Add(NullValue.Value);
          }
          else
          {
            try
            {
              // Nullable column types are converted to their underlying type, since
              // Convert.ChangeType cannot target a Nullable type.
              var ut = Nullable.GetUnderlyingType(cf.DataType);
              var val = Convert.ChangeType(xr.Value, ut ?? cf.DataType, CultureInfo.InvariantCulture);
              vals.Add(val);
            }
            catch
            {
              // A value that cannot be converted is kept as the raw string, so loading still
              // succeeds, but that value may never match any cell.
              vals.Add(xr.Value);
            }
          }
        }
      }
      cf.ValueFilter.Values = vals;
    }

    void LoadConditionFilter(XmlReader xr, ColumnFilter cf)
    {
      while (xr.Read())
      {
        if (xr.NodeType != XmlNodeType.Element)
        {
          continue;
        }
        if (xr.Name == "ConditionFilter")
        {
          var ac = xr.GetAttribute("AndConditions");
          bool b = true;
          // If the attribute is missing or not a valid bool, the existing AndConditions setting is
          // left as it is.
          if (bool.TryParse(ac, out b))
          {
            cf.ConditionFilter.AndConditions = b;
          }
        }
        if (xr.Name == "Condition1")
        {
          LoadConditionFilter(xr, cf, cf.ConditionFilter.Condition1);
        }
        if (xr.Name == "Condition2")
        {
          LoadConditionFilter(xr, cf, cf.ConditionFilter.Condition2);
        }
      }
    }

    void LoadConditionFilter(XmlReader xr, ColumnFilter cf, Condition cond)
    {
      if (xr.MoveToAttribute("op"))
      {
        // An operator name that is not known makes Enum.Parse throw, and that exception reaches
        // the caller. The name match ignores case.
        cond.Operator = (ConditionOperator)Enum.Parse(typeof(ConditionOperator), xr.Value, true);
      }
      if (xr.MoveToAttribute("val"))
      {
        var ut = Nullable.GetUnderlyingType(cf.DataType);
        cond.Parameter = Convert.ChangeType(xr.Value, ut ?? cf.DataType, CultureInfo.InvariantCulture);
      }
    }
  }
}
