using SmartAssembly.Attributes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using C1.LiveLinq;
using C1.LiveLinq.DataStructures;
using C1.LiveLinq.Utils.DataBinding;
using System.Collections.ObjectModel;
using C1.LiveLinq.Tracking.MetaData;
using C1.LiveLinq.Linq.Implementation;
using System.Linq.Expressions;
using C1.LiveLinq.Tracking.Expressions;
using C1.LiveLinq.Utils;
using System.Globalization;

namespace C1.LiveLinq.LiveViews
{
  class ViewRowEqualityComparer : IEqualityComparer<ViewRow>
  {
    private ViewRowEqualityComparer() { }
    public static readonly ViewRowEqualityComparer Instance = new ViewRowEqualityComparer();
    private ViewRow Extract(ViewRow row)
    {
      var proxy = row as IProxyViewRow;
      return proxy == null ? row : Extract(proxy.Real);
    }
    public bool Equals(ViewRow x, ViewRow y)
    {
      return object.Equals(Extract(x), Extract(y));
    }
    public int GetHashCode(ViewRow obj)
    {
      return Extract(obj).GetHashCode();
    }
  }

  [DoNotObfuscate]
  class ViewRowCollection<T> : ViewRowCollection
  {
    RowCollectionView<T> _collectionView;
    internal readonly ViewFrontEnd<T> FrontEnd;
    DynamicRowClass _dynamicRowClass;
    RowCollectionView<T> CollectionView
    {
      get { return _collectionView ?? (_collectionView = CreateCollectionView()); }
    }
    void Construct()
    {
    }
    [DoNotObfuscate]
    internal virtual RowCollectionView<T> CreateCollectionView()
    {
      return new RowCollectionView<T>(this);
    }
    internal override C1CollectionView<ViewRow> _rows
    {
      get
      {
        return CollectionView;
      }
    }
    internal override void Rebuild()
    {
      CollectionView.Rebuild(false);
    }

    ViewImpl<T> RootOp
    {
      get
      {
        return FrontEnd.RootOp;
      }
    }
    internal ViewRowCollection(ViewFrontEnd<T> frontEnd)
      : base(frontEnd.RootOp)
    {
      FrontEnd = frontEnd;
      Construct();
    }
    internal override ViewRow GenerateDynamic(ViewRow row)
    {
      if (_dynamicRowClass == null)
      {
        _dynamicRowClass = ClassFactory.GetDynamicRowClass(ItemView);
      }
      return _dynamicRowClass.CreateRow(row);
    }
    internal override ViewRow ExtractReal(ViewRow row)
    {
      return ((ProxyViewRow<T>)row).Real;
    }
    WeakDictionary<ViewRow<T>, ViewRow<T>> _tmpGeneratedRows = new WeakDictionary<ViewRow<T>, ViewRow<T>>();
    void ReplaceWithDynamic(ref RowChange<T> change, bool changeOccured)
    {
      var row = change.Row;
      var ordinal = change.Ordinal;
      switch (change.Type)
      {
        case RowChangeType.Add:
          if (!changeOccured)
          {
            row = _tmpGeneratedRows[change.Row] = (ViewRow<T>)GenerateDynamic(change.Row);
          }
          else
          {
            ViewRow<T> tmp;
            if (_tmpGeneratedRows.TryGetValue(change.Row, out tmp))
            {
              _tmpGeneratedRows.Remove(change.Row);
            }
            else
            {
              row = (ViewRow<T>)GenerateDynamic(change.Row);
            }
          }
          break;
        case RowChangeType.Modify:
        case RowChangeType.Replace:
        case RowChangeType.Remove:
          if (ordinal < 0 || ordinal >= _rows.Count || ExtractReal(_rows[ordinal]) != row)
          {
            var real = change.Row;
            ordinal = _rows.IndexOf(r => ExtractReal(r) == real);
          }

          row = (ViewRow<T>)_rows[ordinal];
          break;
        default:
          break;
      }
      if (row != change.Row || ordinal != change.Ordinal)
      {
        change = new RowChange<T>(row, change.Type, ordinal, change.AdditonalInfo);
      }
    }
  }
  [DoNotObfuscate]
  class RowCollectionView<T> : C1CollectionView<ViewRow>
  {
    ViewRowCollection<T> _rows;

    internal override System.Type ItemType
    {
      get
      {
        return typeof(T);
      }
    }
    bool _isAddingNew;
    #region refresh defer

    protected override bool ShouldProcessSourceChanges
    {
      get
      {
        return !IsRefreshDeferred;
      }
    }

    #endregion

    #region ctors
    public RowCollectionView(ViewRowCollection<T> rows)
      : base(rows.FrontEnd.UntypedObservableRootOp, rows)
    {
      _rows = rows;
      if (rows.RootOp.Wrapper.MoveToFirstOnReset)
      {
        MoveCurrentToFirst();
      }
    }
    #endregion ctors

    #region ICollectionView members

    Dictionary<ViewRow, ViewRow> _dynamicMap = new Dictionary<ViewRow, ViewRow>();
    internal override SourceChangeEventArgs<ViewRow> CreateModificationEventArgs(ViewRow item, int ordinal, SourceChangeEventArgs<ViewRow> sourceArgs)
    {
      if (sourceArgs == null)
      {
        return base.CreateModificationEventArgs(item, ordinal, sourceArgs);
      }
      RowChange<T>.RowChangeEventArgs<ViewRow> args = (RowChange<T>.RowChangeEventArgs<ViewRow>)sourceArgs;
      return new RowChange<T>.RowChangeEventArgs<ViewRow>(item, SourceChangeType.Modify, ordinal, args.OriginalChange);
    }
    internal override void OnSourceChanged(object sender, SourceChangeEventArgs<ViewRow> e)
    {
      var originalItem = e.Item;
      e = ConvertEventArg(e);
      if (e.ChangeType == SourceChangeType.Add && _isAddingNew && CurrentAddItem == null)
      {
        CurrentAddItem = e.Item;
        _items.Add(e.Item);
      }
      else
      {
        if (e.ChangeType == SourceChangeType.Remove && CurrentAddItem == (object)e.Item)
        {
          CurrentAddItem = null;
        }
        base.OnSourceChanged(sender, e);
      }
      if (e.ChangeType == SourceChangeType.Remove)
      {
        _dynamicMap.Remove(originalItem);
      }
      else if (e.ChangeType == SourceChangeType.Reset)
      {
        var keys = _dynamicMap.Keys.ToList();
        var contained = new HashSet<ViewRow>(_rows.RootOp.AsRowSequence());
        foreach (var c in keys)
        {
          if (!contained.Contains(c))
          {
            _dynamicMap.Remove(c);
          }
        }
      }
    }
    public override IEnumerable SourceCollection
    {
      get
      {
        foreach (var srcRow in _rows.RootOp.AsRowSequence())
        {
          ViewRow dynamicRow;
          if (!_dynamicMap.TryGetValue(srcRow, out dynamicRow))
          {
            dynamicRow = _dynamicMap[srcRow] = _rows.GenerateDynamic(srcRow);
          }
          yield return dynamicRow;
        }
      }
    }

    private SourceChangeEventArgs<ViewRow> ConvertEventArg(SourceChangeEventArgs<ViewRow> e)
    {
      ViewRow realRow = null;
      switch (e.ChangeType)
      {
        case SourceChangeType.Add:
          realRow = _dynamicMap[e.Item] = _rows.GenerateDynamic(e.Item);
          break;
        case SourceChangeType.Modify:
        case SourceChangeType.Remove:
          realRow = _dynamicMap[e.Item];
          break;
        case SourceChangeType.Reset:
          return e;
        default:
          break;
      }
      var originalRowChange = (RowChange<T>.RowChangeEventArgs<ViewRow>)e;
      return new RowChange<T>.RowChangeEventArgs<ViewRow>(realRow, e.ChangeType, e.Ordinal, originalRowChange.OriginalChange);
    }
    #endregion ICollectionView members

    protected override object GetPropertyValue(object item, string propertyName)
    {
      _rows.Maintain();
      var vr = item as ViewRow;
      if (vr != null)
      {
        var property = vr.PublicProperties[propertyName];
        if (property == null)
        {
          return null;
        }
        return vr[property];
      }
      return base.GetPropertyValue(item, propertyName);
    }
    public Func<SortDescription, IComparer<ViewRow>> ComparerFactory { get; set; }
    protected override IComparer<ViewRow> CreateComparer(SortDescription sortDescription)
    {
      if (ComparerFactory != null)
      {
        var comparer = ComparerFactory(sortDescription);
        if (comparer != null)
        {
          return comparer;
        }
      }
      return base.CreateComparer(sortDescription);
    }

    public override bool CanAddNew
    {
      get
      {
        return _rows.AllowNew;
      }
    }
    public override object AddNew()
    {
      var result = (ViewRow)base.AddNew();
      return result;
    }

    bool _addedListener;
    protected override void AddNewCore()
    {
      _isAddingNew = true;
      try
      {
        CurrentAddItem = null;
        _rows.CreateRow();
      }
      finally
      {
        _isAddingNew = false;
      }
    }
    public override void CancelNew()
    {
      var item = (ViewRow)CurrentAddItem;
      if (item != null && item.RowStateInternal != ViewRowState.Detached)
      {
        item.Delete();
      }
      CurrentAddItem = null;
    }
    public override void CommitNew()
    {
      var item = (ViewRow)CurrentAddItem;
      if (item != null)
      {
        item.EndEdit();
      }
      CurrentAddItem = null;
    }
    public override bool CanRemove
    {
      get
      {
        return _rows.AllowRemove;
      }
    }
    public override void RemoveAt(int index)
    {
      VerifyRefreshNotDeferred();
      _items[index].Delete();
    }
    protected override CurrencyManager<ViewRow> CreateCurrencyManager()
    {
      return new CurrencyManagerImpl(_items);
    }
    class CurrencyManagerImpl : CurrencyManager<ViewRow>
    {
      public CurrencyManagerImpl(IList<ViewRow> list)
        : base(list)
      {
      }
      public override bool MoveCurrentTo(object item)
      {
        var row = item as ViewRow;
        if (row == null)
        {
          return MoveCurrentToPosition(-1);
        }

        var index = _list.IndexOf(row);
        if (index < 0)
        {
          // try to figure out whether actual element with the expected primary key and
          // value present
          index = _list.IndexOf(r => object.Equals(r.ValueInternal, row.ValueInternal));
        }
        return MoveCurrentToPosition(index);
      }
    }
#if !CLIENTPROFILE
    public override System.Collections.ObjectModel.ReadOnlyObservableCollection<object> Groups
    {
      get
      {
        if (!_addedListener)
        {
          _rows.RootOp.Listeners.Add("ICollectionView.Groups");
          _addedListener = true;
        }
        return base.Groups;
      }
    }
#endif
    public override void Clear()
    {
      VerifyRefreshNotDeferred();
      if (IsAddingNew || IsEditingItem)
      {
        throw new InvalidOperationException();
      }
      _rows.RootOp.Clear();
    }
  }
  class PropertyDescriptorGroupDescription : GroupDescription
  {
    public PropertyDescriptor Property { get; private set; }
    public PropertyDescriptorGroupDescription(PropertyDescriptor property)
    {
      Argument.NotNull(property, "property");
      Property = property;
    }
    public override object GroupNameFromItem(object item, int level, CultureInfo culture)
    {
      if (item == null)
      {
        return null;
      }
      return Property.GetValue(item);
    }
  }
}
