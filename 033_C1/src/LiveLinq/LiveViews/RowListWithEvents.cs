/*
 * Specializes the event-raising row list for lists whose elements are already view rows. The base
 * gets an identity selector, so each stored row is reported as-is in its RowChange events; the
 * non-generic-row class fixes the element type to ViewRow<T>.
 */
namespace C1.LiveLinq.LiveViews {
  using System;
  using System.Collections.Generic;

  internal class RowListWithEvents<TRow, T> : RowListWithEventsBase<TRow, T> where TRow : ViewRow<T> {
    public RowListWithEvents(Action<RowChange<T>> onChanged, int count) : base(r => r, onChanged, count) { }
    public RowListWithEvents(Action<RowChange<T>> onChanged) : base(r => r, onChanged) { }

    internal IEnumerator<ViewRow<T>> GetRowEnumerator() {
      foreach (var row in this) {
        yield return row;
      }
    }
  }

  internal class RowListWithEvents<T> : RowListWithEvents<ViewRow<T>, T> {
    public RowListWithEvents(Action<RowChange<T>> onChanged, int count) : base(onChanged, count) { }
    public RowListWithEvents(Action<RowChange<T>> onChanged) : base(onChanged) { }
  }
}
