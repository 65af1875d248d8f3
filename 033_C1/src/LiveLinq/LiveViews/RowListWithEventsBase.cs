namespace C1.LiveLinq.LiveViews {
  using System;
  using C1.LiveLinq.DataStructures;
  using System.Collections.Generic;
  using System.Linq;

  /// <summary>
  /// Turns source notifications of TData into row-level RowChange events, tagging each with
  /// whatever extra info is on top of the stack.
  /// </summary>
  internal class RowListWithEventsBase<TData, T> : ListWithEventsBase<TData, RowChange<T>> {
    readonly Func<TData, ViewRow<T>> _rowSelector;

    /// <summary>
    /// A stack so nested pushes restore the outer value when popped; FirstOrDefault on it yields
    /// the most recent push, or null when empty.
    /// </summary>
    Stack<object> _additionalInfos = new Stack<object>();

    /// <summary>
    /// Provides additional information for calls of <see cref="CreateEventData"/> until a call to <see cref="PopAdditionalInfo"/>.
    /// This is used in <see cref="RemoveAt(int, T)"/> to provide the old item for deleted rows in an ordered table.
    /// </summary>
    /// <param name="info">Additional information.</param>
    internal void PushAdditionalInfo(object info) {
      _additionalInfos.Push(info);
    }

    /// <summary>
    /// Must pair with a prior PushAdditionalInfo; popping an empty stack throws.
    /// </summary>
    internal void PopAdditionalInfo() {
      _additionalInfos.Pop();
    }

    internal override RowChange<T> CreateEventData(TData data, SourceChangeType changeType, int ordinal) {
      // Only the innermost pushed info is attached; with nothing pushed the change carries null.
      return new RowChange<T>(_rowSelector(data), changeType.ToRowChangeType(), ordinal, _additionalInfos.FirstOrDefault());
    }

    public RowListWithEventsBase(Func<TData, ViewRow<T>> rowSelector, Action<RowChange<T>> onChanged, int count) : base(onChanged, count) {
      _rowSelector = rowSelector;
    }

    /// <summary>
    /// Defaults the initial capacity to 4.
    /// </summary>
    public RowListWithEventsBase(Func<TData, ViewRow<T>> rowSelector, Action<RowChange<T>> onChanged) : this(rowSelector, onChanged, 4) {
    }

    /// <summary>
    /// The old item is pushed around the removal so the raised Remove change carries it, and the
    /// finally pops it even if the removal throws.
    /// </summary>
    internal void RemoveAt(int ordinal, T oldItem) {
      PushAdditionalInfo(oldItem);
      try {
        RemoveAt(ordinal, true);
      } finally {
        PopAdditionalInfo();
      }
    }
  }
}
