/*
 * Filters a source view into a hash set of matching rows, with no order and no ordinals, since the
 * arguments lose their order. Each handler updates the set and raises its own change through
 * OnChanged, because a plain HashSet raises no events. Removals report ordinal -1 and carry the
 * old item.
 */
namespace C1.LiveLinq.LiveViews.Selection {
  using C1.LiveLinq.Expressions;
  using System;
  using System.Collections.Generic;
  using System.Diagnostics.CodeAnalysis;

  [SmartAssembly.Attributes.DoNotObfuscate]
  internal sealed class SelectionSetView<T> : SelectionView<T> {
    HashSet<ViewRow<T>> _rows;
    protected override ICollection<ViewRow<T>> Rows {
      get { return _rows; }
    }

    public SelectionSetView(UnaryViewArguments<T> args, Function<T, bool> predicate) : base(args.DestroyOrder(), predicate) { }

    protected override void Initialize() {
      _rows = new HashSet<ViewRow<T>>();
      base.Initialize();
    }

    protected override SelectionView<T> Clone(UnaryViewArguments<T> args, Function<T, bool> predicate) {
      return new SelectionSetView<T>(args, predicate);
    }

    public override ViewType Type {
      get { return ViewType.Set; }
    }

    /// <summary>
    /// A row being added as new is kept even if it fails the predicate.
    /// </summary>
    protected override void ProcessAddition(ViewRow<T> row, int ordinal) {
      if(IsAddingNew || DoesItemSatisfy(row.Item)) {
        _rows.Add(row);
        OnChanged(row, RowChangeType.Add);
      }
    }

    /// <summary>
    /// Membership before the edit is compared with the predicate now. A row that drops out is
    /// reported as a Remove carrying its current item, and only if the set actually removed it.
    /// </summary>
    protected override void ProcessEdit(RowChange<T> change) {
      ViewRow<T> row = change.Row;
      bool existsOld = _rows.Contains(row);
      bool existsNew = DoesItemSatisfy(row.Item);
      if(existsOld) {
        if(existsNew) {
          OnChanged(change);
        } else {
          var removeChange = change.WithType(RowChangeType.Remove, change.Row.Item);
          bool removed = _rows.Remove(row);
          if(removed) {
            OnChanged(removeChange);
          }
        }
      } else if(existsNew) {
        _rows.Add(row);
        OnChanged(row, RowChangeType.Add);
      }
    }

    protected override void ProcessRemove(ViewRow<T> row, T oldItem, int realOrdinal) {
      if(_rows.Remove(row)) {
        var change = new RowChange<T>(row, RowChangeType.Remove, -1, oldItem);
        OnChanged(change);
      }
    }
  }
}
