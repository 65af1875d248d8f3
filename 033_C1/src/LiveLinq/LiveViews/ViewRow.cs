/*
 * ViewRow wraps one data item of a live view and gives access to its property values by ordinal,
 * name or descriptor. Every read and write goes through the current State object, and Transition
 * swaps that object among the unmodified, editing, new, detached and pending-primary-new states.
 * An edit starts with UnmodifiedState.BeginEdit creating an EditingState, which builds one value
 * holder per property, begins edits on the editable source items and pins the row; EndEdit or
 * CancelEdit commits or rolls back, then returns the row to its shared unmodified state. Pinning
 * is a counter in RowPinningState that is passed on to the rows from SourcesToPin. Public getters
 * run Owner.Maintain first; the internal accessors do not.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.Listeners;
using C1.LiveLinq.Utils;
using SmartAssembly.Attributes;


namespace C1.LiveLinq.LiveViews
{
    /// <summary>
    /// Abstract base for view rows; a subclass supplies GetUpdateTarget, the row that receives
    /// edits and pinning.
    /// </summary>
    public abstract class ViewRow :
        IEditableObject,
        IWithDeferredMode,
        ISourceProvider,
        INotifyPropertyChanged
    {
        #region ** unpinning
            /// <summary>
            /// Backing delegate for Unpinning, raised at the end of OnUnpinning after the owner has
            /// been notified.
            /// </summary>
            event EventHandler _unpinning;
            internal event EventHandler Unpinning
            {
                add { _unpinning += value; }
                remove { _unpinning -= value; }
            }

            /// <summary>
            /// Counter shared with ChangePinning: above zero means pinned, -1 only while an unpin
            /// is being passed on, zero otherwise.
            /// </summary>
            internal readonly RowPinningState Pinning = new RowPinningState();

            internal bool IsPinned { get { return Pinning.IsPinned; } }

            internal bool IsUnpinning { get { return Pinning.IsUnpinning; } }

            /// <summary>
            /// By default a row pins just its update target, skipping null and the row itself so a
            /// row is never counted toward its own pinning.
            /// </summary>
            internal virtual IEnumerable<ViewRow> SourcesToPin()
            {
                var target = GetUpdateTarget();
                if (target != null && target != this)
                    yield return target;
            }

            /// <summary>
            /// Call before the set of pin sources changes and dispose the result after it. The old
            /// and new lists are compared: for old {A,B} and new {B,C}, A is unpinned, C is pinned
            /// and B is left alone. An unpinned row holds no pins on its sources, so it gets a
            /// no-op disposable.
            /// </summary>
            internal IDisposable BeginChangingSourcesToPin()
            {
                if (!IsPinned)
                    return Disposable.Empty;

                var oldTargets = SourcesToPin().ToList();
                return Disposable.Create(() =>
                {
                    var newTargets = SourcesToPin().ToList();

                    foreach (var t in oldTargets.Except(newTargets))
                        t.ChangePinning(false);

                    foreach (var t in newTargets.Except(oldTargets))
                        t.ChangePinning(true);
                });
            }

            /// <summary>
            /// Only a crossing between pinned and not pinned is passed on to the sources. For
            /// example, level 1 pinned again becomes 2, IsPinned stays true and the method returns.
            /// Level 1 unpinned becomes 0 and drops to unpinned, so the sources are unpinned and
            /// the unpinning callbacks run.
            /// </summary>
            void ChangePinning(bool started)
            {
                var wasPinned = IsPinned;
                if (started)
                    Pinning._level++;
                else
                    Pinning._level--;

                if (IsPinned == wasPinned)
                    return;

                // propagate pinning to source rows
                bool unpinning = !IsPinned;
                if (unpinning)
                    Pinning._level = -1; // reset to -1 to indicate unpinning in progress
                // During an unpin the level is -1, so IsUnpinning is true for the sources and the
                // callbacks until the finally block resets it.
                try
                {
                    foreach (var target in SourcesToPin())
                        target.ChangePinning(started);

                    if (unpinning)
                    {
                        OnUnpinning();
                        // Owner maintenance runs after the unpinning notifications, while this row
                        // still reports IsUnpinning.
                        Owner.Maintain();
                    }
                    else
                        OnPinning();
                }
                finally
                {
                    // Resets to 0 even when a source or a handler throws, so the row is not left
                    // in the unpinning state.
                    if (unpinning)
                        Pinning._level = 0;
                }
            }

            /// <summary>
            /// Raises the pin count by one. The returned disposable lowers it again, so each Pin
            /// must be balanced by disposing its result.
            /// </summary>
            internal IDisposable Pin()
            {
                ChangePinning(true);
                return Disposable.Create(() => ChangePinning(false));
            }
            
            internal virtual void OnPinning()
            { }

            /// <summary>
            /// The owner is told first, then any Unpinning subscribers.
            /// </summary>
            internal virtual void OnUnpinning()
            {
                Owner.OnRowUnpinning(this);

                var handler = _unpinning;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
        #endregion

        #region ** pendingPrimaryNew
            /// <summary>
            /// PendingPrimaryNewState derives from UnmodifiedState, so a flagged row still reports
            /// RowState Unmodified.
            /// </summary>
            internal bool IsPendingPrimaryNew { get { return _state is PendingPrimaryNewState; } }

            internal void MarkAsPendingPrimaryRow()
            {
                // Transition ignores a state of the same runtime type, so marking an already
                // pending row does nothing.
                Transition(new PendingPrimaryNewState(this));
            }
        #endregion

        #region ** behaviour

            internal ViewRowPropertyDescriptorCollection PublicProperties { get { return this.Owner.Properties; } }

            // MSDN docs: "the associated DataView object".
            public View View { get { return Owner.Wrapper; } }

            /// <summary>
            /// The base row has no arguments; subclasses may override these.
            /// </summary>
            internal virtual object ArgItem1 { get { return null; } }
            internal virtual object ArgItem2 { get { return null; } }

            /// <summary>
            /// Two rows share a source when their underlying items are equal by object.Equals.
            /// </summary>
            internal virtual bool HasSameSourceAs(ViewRow other)
            {
                return object.Equals(ValueInternal, other.ValueInternal);
            }

            /// <summary>
            /// Any object that is not a ViewRow, null included, never shares a source.
            /// </summary>
            bool ISourceProvider.HasSameSourceAs(object other)
            {
                var item = other as ViewRow;
                return item != null && HasSameSourceAs(item);
            }

            /// <summary>
            /// The row that edits are written through and that pinning is passed to; PropertyValue
            /// follows it once per source-property level.
            /// </summary>
            internal abstract ViewRow GetUpdateTarget();

            internal readonly ViewImpl Owner;

            object _value;

            /// <summary>
            /// The unmodified state is built once and marked not to be disposed because
            /// TransitionToUnmodifiedStateIfPossible reuses it. The transition comes before
            /// SetValueCore, so _state is set before any item is attached.
            /// </summary>
            internal ViewRow(ViewImpl owner, object value)
            {
                Owner = owner;
                _unmodifiedState = new UnmodifiedState(this) {ShouldBeDisposed = false};
                Transition(_unmodifiedState);
                SetValueCore(value);
            }

            /// <summary>
            /// Detaches the old item only if it points back to this row, and attaches the new item
            /// only if it has no row yet, so an item already owned by another row keeps that owner.
            /// </summary>
            internal virtual void SetValueCore(object value)
            {
                var row = _value as IViewRowItem;
                if (row != null && row.GetRow() == this)
                    row.SetRow(null);

                _value = value;

                row = _value as IViewRowItem;
                if (row != null && row.GetRow() == null)
                    row.SetRow(this);
            }

            /// <summary>
            /// Runs pending view maintenance before returning the item; ValueInternal skips that
            /// step.
            /// </summary>
            public object Value
            {
                get
                {
                    Owner.Maintain();
                    return ValueInternal;
                }
            }

            [DoNotPrune, DoNotObfuscate]
            internal virtual object ValueInternal
            {
                get
                {
                    return _value;
                }
                set
                {
                    // An equal value changes nothing and raises no PropertyChanged.
                    if (object.Equals(_value, value))
                        return;

                    SetValueCore(value);
                    OnPropertyChanged("Value");
                }
            }

            internal object GetValueWithoutMaintenance()
            {
                return _value;
            }

            public object Tag { get; set; }

            /// <summary>
            /// Returns one entry per owner property in ordinal order. Values are read through the
            /// current state, so during an edit the buffered deferred values are returned.
            /// </summary>
            internal object[] GetValueArray()
            {
                Owner.Maintain();

                var r = new object[Owner.Properties.Count];
                for (int i = 0; i < r.Length; i++)
                    r[i] = this[Owner.Properties[i]];
                return r;
            }

            #region ** edit

                internal byte _isUpdating;

                internal State _state { get; private set; }

                /// <summary>
                /// Runs maintenance first; RowStateInternal reads the state type directly.
                /// </summary>
                public ViewRowState RowState
                {
                    get
                    {
                        Owner.Maintain();
                        return RowStateInternal;
                    }
                }

                internal ViewRowState RowStateInternal { get { return _state.StateType; } }

                event EventHandler _stateChanged;

                internal event EventHandler StateChanged
                {
                    add { _stateChanged += value; }
                    remove { _stateChanged -= value; }
                }

                /// <summary>
                /// A state of the same type is ignored through StateEquals. The new state is stored
                /// before the old one's OnExited runs, so exit logic sees the row already moved.
                /// The old state is disposed unless it is the reused unmodified state, then the new
                /// state's OnEntered runs and StateChanged is raised last. For example, leaving
                /// EditingState releases its pin in OnExited.
                /// </summary>
                internal virtual void Transition(State state)
                {
                    var oldState = _state;
                    if (oldState != null && oldState.StateEquals(state))
                        return;
                    _state = state;

                    if (oldState != null)
                    {
                        oldState.OnExited();
                        if (oldState.ShouldBeDisposed)
                            oldState.Dispose();
                    }


                    if (_state != null)
                    {
                        _state.OnEntered();
                    }

                    if (_stateChanged != null)
                        _stateChanged(this, EventArgs.Empty);
                }

                internal void TransitionToDetachedState() { Transition(new DetachedState(this)); }

                /// <summary>
                /// A detached row reports CanBeChanged false, so finishing an edit after a delete
                /// leaves it detached.
                /// </summary>
                internal void TransitionToUnmodifiedStateIfPossible()
                {
                    if (_state == null || _state.CanBeChanged)
                        Transition(_unmodifiedState);
                }

                readonly State _unmodifiedState;

                /// <summary>
                /// Per-state behaviour of a row: value access, edit calls and delete.
                /// </summary>
                internal abstract class State : IDisposable // IDisposable allows "using"
                {
                    public readonly ViewRow Row;

                    /// <summary>
                    /// True for every state except the row's reused unmodified state.
                    /// </summary>
                    public bool ShouldBeDisposed = true;

                    public State(ViewRow row)
                    {
                        Row = row;
                    }

                    protected void Transition(State newState)
                    {
                        Row.Transition(newState);
                    }

                    internal virtual void OnEntered()
                    { }

                    internal virtual void OnExited()
                    { }

                    public abstract ViewRowState StateType { get; }

                    /// <summary>
                    /// Equality is by runtime type. An EditingState replacing another EditingState
                    /// is ignored, while NewState and EditingState count as different.
                    /// </summary>
                    public virtual bool StateEquals(State state)
                    {
                        return state.GetType() == GetType();
                    }

                    // allow to hold resources (e.g. disposables) longer than lifetime of the state itself
                    public virtual void Dispose()
                    { }

                    protected ViewImpl View { get { return Row.Owner; } }
                    protected PropertyDescriptorCollection AllProperties { get { return View.Properties; } }

                    public abstract object this[IViewRowProperty property] { get; set; }

                    /// <summary>
                    /// The row is removed from the view and maintenance runs before the row is
                    /// marked detached.
                    /// </summary>
                    public virtual void Delete()
                    {
                        View.Delete(Row);
                        View.Maintain();
                        Row.TransitionToDetachedState();
                    }

                    public abstract void BeginEdit(bool allowExceptions);
                    public abstract void EndEdit();
                    public abstract void CancelEdit();

                    public abstract State Clone(ViewRow row);

                    /// <summary>
                    /// False only for the detached state, which blocks the return to the unmodified
                    /// state.
                    /// </summary>
                    internal virtual bool CanBeChanged { get { return true; } }
                }

                /// <summary>
                /// Checks Owner.CanEdit first; with allowExceptions false a refusal returns
                /// silently, otherwise it throws.
                /// </summary>
                void BeginEdit(bool allowExceptions)
                {
                    if (UpdateAttempt(Owner.CanEdit, allowExceptions))
                        _state.BeginEdit(allowExceptions);
                }

                /// <summary>
                /// Reads fall back to the item through the unmodified state. Writes throw,
                /// BeginEdit throws only when exceptions are allowed, and Delete always throws.
                /// </summary>
                internal class DetachedState : State
                {
                    public DetachedState(ViewRow row) : base(row) { }
                    public override ViewRowState StateType { get { return ViewRowState.Detached; } }

                    public override void BeginEdit(bool allowExceptions)
                    {
                        if (allowExceptions)
                            throw new InvalidOperationException(EMLiveViews.Row_IsDetached);
                    }

                    public override void EndEdit()
                    { }

                    public override void CancelEdit()
                    { }

                    public override void Delete()
                    {
                        throw new InvalidOperationException(EMLiveViews.Row_IsAlreadyDetached);
                    }

                    public override object this[IViewRowProperty property]
                    {
                        get
                        {
                            return Row._unmodifiedState[property];
                        }
                        set
                        {
                            throw new InvalidOperationException(EMLiveViews.Row_IsDetached);
                        }
                    }

                    public override State Clone(ViewRow row)
                    {
                        return new DetachedState(row);
                    }

                    internal override bool CanBeChanged { get { return false; } }
                }

                internal class EditingState : State
                {
                    /// <summary>
                    /// Holds one property's value while the row is in an editing state.
                    /// </summary>
                    abstract class PropertyValue
                    {
                        ViewRow _row;
                        IViewRowProperty _property;

                        internal readonly object SourceItem;
                        internal readonly PropertyDescriptor SourceProperty;

                        public abstract void Finish(bool rollback);

                        /// <summary>
                        /// For an updatable property, follows UpdaterProperty along its
                        /// SourceProperty chain and moves one update target per level. For example,
                        /// for UpdaterProperty → P1 → P2, where P2 has no source, the source is
                        /// row.GetUpdateTarget().GetUpdateTarget(), SourceItem is that row's item
                        /// and SourceProperty is P2's descriptor.
                        /// </summary>
                        public PropertyValue(ViewRow row, IViewRowProperty property)
                        {
                            _row = row;
                            _property = property;

                            if (IsUpdatable)
                            {
                                var source = row;
                                var prop = property.UpdaterProperty;
                                for (; prop.SourceProperty != null; prop = prop.SourceProperty)
                                    source = source.GetUpdateTarget();

                                SourceItem = source.ValueInternal;
                                SourceProperty = prop.Descriptor;
                            }
                        }

                        /// <summary>
                        /// A read-only property gets no source, so its SourceItem stays null and
                        /// never enters the editable source set.
                        /// </summary>
                        public bool IsUpdatable { get { return !_property.IsReadOnly; } }

                        protected object SourceValue
                        {
                            get { return SourceProperty.GetValue(SourceItem); }
                            set { SourceProperty.SetValue(SourceItem, value); }
                        }

                        /// <summary>
                        /// The base read goes through the row's own item; the base setter discards
                        /// the value.
                        /// </summary>
                        public virtual object Value
                        {
                            get { return _property.ItemProperty.GetValue(_row.ValueInternal); }
                            set { }
                        }
                    }

                    /// <summary>
                    /// Each write goes straight to the source item. The original value is captured
                    /// when the edit begins, and a rollback restores it only if it has changed.
                    /// </summary>
                    class ImmediateUpdatePropertyValue : PropertyValue
                    {
                        object _origValue;

                        public ImmediateUpdatePropertyValue(ViewRow row, IViewRowProperty property) : base(row, property)
                        {
                            if (IsUpdatable)
                                _origValue = SourceValue;
                        }

                        public override object Value
                        {
                            get { return base.Value;  }
                            set { SourceValue = value; }
                        }

                        public override void Finish(bool rollback)
                        {
                            if (rollback && !object.Equals(SourceValue, _origValue))
                                SourceValue = _origValue;
                        }
                    }

                    /// <summary>
                    /// Writes are buffered, and reads return the buffered value once one is set. A
                    /// commit writes to the source only if something was set, and a rollback just
                    /// drops the buffer.
                    /// </summary>
                    class DeferredUpdatePropertyValue : PropertyValue
                    {
                        object _value;
                        bool _hasValue;

                        public DeferredUpdatePropertyValue(ViewRow row, IViewRowProperty property) : base(row, property)
                        { }

                        public override object Value
                        {
                            get { return _hasValue ? _value : base.Value; }
                            set { _value = value; _hasValue = true; }
                        }

                        public override void Finish(bool rollback)
                        {
                            if (!rollback && _hasValue)
                                SourceValue = _value;
                        }
                    }

                    Dictionary<IViewRowProperty, PropertyValue> _values;

                    /// <summary>
                    /// A HashSet keeps each source item once even when several properties share it,
                    /// so each gets exactly one BeginEdit and one EndEdit or CancelEdit.
                    /// </summary>
                    HashSet<IEditableObject> _editableSourceItems;

                    /// <summary>
                    /// Every write in this edit runs inside a scope of this transaction.
                    /// </summary>
                    ITransaction _transaction;

                    public override ViewRowState StateType
                    {
                        get { return ViewRowState.Modified; }
                    }

                    public EditingState(ViewRow row) : base(row)
                    {
                        // The holders are built when the edit begins, one per public property,
                        // each choosing immediate or deferred update from the property.
                        _values = View.PublicProperties.Cast<IViewRowProperty>().ToDictionary(
                            p => p,
                            p => p.ImmediateUpdate ? new ImmediateUpdatePropertyValue(row, p) : (PropertyValue)new DeferredUpdatePropertyValue(row, p));

                        _editableSourceItems = new HashSet<IEditableObject>(
                            _values.Values.Select(v => v.SourceItem).OfType<IEditableObject>());

                        _transaction = Row.Owner.CreateOpTreeTransaction();
                    }

                    public override object this[IViewRowProperty property]
                    {
                        get { return _values[property].Value; }
                        set
                        {
                            // Writing to a row whose item is null throws before any holder is
                            // touched.
                            if (Row.ValueInternal == null)
                                throw new NullReferenceException();

                            using (_transaction.Scope())
                            {
                                _values[property].Value = value;
                            }
                        }
                    }

                    public override void BeginEdit(bool allowExceptions)
                    {    }

                    public override void EndEdit()
                    {
                        FinishEditing(false);
                    }

                    public override void CancelEdit()
                    {
                        FinishEditing(true);
                    }

                    /// <summary>
                    /// Guard that makes a FinishEditing re-entered from a source's EndEdit or
                    /// CancelEdit return at once.
                    /// </summary>
                    bool _finishEditingRecursion;

                    void FinishEditing(bool rollback)
                    {
                        if (_finishEditingRecursion)
                            return;

                        // The holders finish before the source items end their edits, so deferred
                        // values are written, or immediate values restored, inside the open source
                        // edit.
                        foreach (var v in _values.Values)
                            v.Finish(rollback);

                        _finishEditingRecursion = true;
                        try
                        {
                            foreach (var source in _editableSourceItems)
                            {
                                if (rollback)
                                    source.CancelEdit();
                                else
                                    source.EndEdit();
                            }
                        }
                        finally
                        {
                            _finishEditingRecursion = false;
                        }

                        // A null property name tells listeners that all properties may have
                        // changed. The row then goes back to unmodified unless it was detached
                        // meanwhile.
                        Row.OnPropertyChangedInternal(null);
                        Row.TransitionToUnmodifiedStateIfPossible();
                    }

                    // keep source items alive while editing
                    internal IDisposable _pinning;

                    /// <summary>
                    /// The source items begin their edits, and the row is pinned for the life of
                    /// this state; OnExited releases the pin.
                    /// </summary>
                    internal override void OnEntered()
                    {
                        foreach (var editable in _editableSourceItems)
                            editable.BeginEdit();

                        _pinning = Row.Pin();
                    }

                    internal override void OnExited()
                    {
                        _pinning.Dispose();
                    }

                    public override State Clone(ViewRow row)
                    {
                        return new EditingState(row);
                    }
                }

                /// <summary>
                /// A row being added: commit and cancel callbacks are run around the usual editing
                /// behaviour.
                /// </summary>
                internal class NewState : EditingState
                {
                    Action _commit;
                    Action _cancel;

                    public override ViewRowState StateType { get { return ViewRowState.New; } }

                    public NewState(ViewRow row, Action commit, Action cancel) : base(row)
                    {
                        _commit = commit;
                        _cancel = cancel;
                    }

                    /// <summary>
                    /// The commit callback may itself move the row to another state, so the edit is
                    /// finished here only if this state is still current.
                    /// </summary>
                    public override void EndEdit()
                    {
                        if (_commit != null)
                            _commit();
                        var state = Row._state;
                        if (state == this)
                            base.EndEdit();
                    }

                    /// <summary>
                    /// Values are rolled back first, then the cancel callback runs; if the row is
                    /// still in this state it is deleted.
                    /// </summary>
                    public override void CancelEdit()
                    {
                        base.CancelEdit();
                        CancelNewInCollection();
                        var state = Row._state;
                        if (state == this)
                            Delete();
                    }

                    /// <summary>
                    /// The cancel callback runs and the pin is released before the normal delete.
                    /// </summary>
                    public override void Delete()
                    {
                        CancelNewInCollection();
                        _pinning.Dispose();
                        base.Delete();
                    }

                    /// <summary>
                    /// The callback is cleared after running, so it runs at most once even when
                    /// both CancelEdit and Delete call this.
                    /// </summary>
                    void CancelNewInCollection()
                    {
                        if (_cancel != null)
                        {
                            _cancel();
                            _cancel = null;
                        }
                    }
                }

                /// <summary>
                /// Reads come straight from the item through ItemProperty.
                /// </summary>
                class UnmodifiedState : State
                {
                    public override ViewRowState StateType { get { return ViewRowState.Unmodified; } }

                    public UnmodifiedState(ViewRow row) : base(row)
                    { }

                    public override object this[IViewRowProperty property]
                    {
                        get
                        {
                            return property.ItemProperty.GetValue(Row.ValueInternal);
                        }
                        set
                        {
                            // A single write is wrapped in its own edit: BeginEdit moves the row
                            // to EditingState, the write goes through the descriptor indexer,
                            // which skips an equal value, and EndEdit commits even if the write
                            // throws.
                            Row.BeginEdit();
                            try
                            {
                                Row[(PropertyDescriptor)property] = value;
                            }
                            finally
                            {
                                Row.EndEdit();
                            }
                        }
                    }

                    /// <summary>
                    /// Refuses when the view cannot be edited, throwing only if exceptions are
                    /// allowed; otherwise it enters a new EditingState.
                    /// </summary>
                    public override void BeginEdit(bool allowExceptions)
                    {
                        if (!View.CanEdit)
                        {
                            if (allowExceptions)
                                throw new InvalidOperationException(EMLiveViews.Row_IsNotUpdatable);
                            return;
                        }
                        Transition(new EditingState(Row));
                    }

                    public override void EndEdit()
                    { }

                    public override void CancelEdit()
                    { }

                    public override State Clone(ViewRow row)
                    {
                        return new UnmodifiedState(row);
                    }
                }

                class PendingPrimaryNewState : UnmodifiedState
                {
                    public PendingPrimaryNewState(ViewRow row) : base(row)
                    { }
                }

                /// <summary>
                /// Returns true when the update is allowed, false when it is not and throwing is
                /// off, and throws otherwise.
                /// </summary>
                bool UpdateAttempt(bool canUpdate, bool throwException)
                {
                    if (canUpdate)
                        return true;
                    if (throwException)
                        throw new InvalidOperationException(EMLiveViews.Row_IsNotUpdatable);
                    return false;
                }

            #endregion

            #region ** access by name/ordinal

                /// <summary>
                /// Rejects descriptors that are not view-row properties. If the owner's descriptor
                /// at that ordinal is a different instance, the owner's own instance is looked up
                /// by name.
                /// </summary>
                private IViewRowProperty ToViewRowProp(PropertyDescriptor property)
                {
                    var vrp = property as IViewRowProperty;
                    if (vrp == null)
                        throw new ArgumentException(EMLiveViews.Meta_ForeignPropertyDescriptor.InvariantFormat(property));

                    // protect against .Clone() of IViewRowProperty by implementations
                    if (Owner.Properties[vrp.Ordinal] != property)
                        vrp = (IViewRowProperty)Owner.Properties.Find(property.Name, false);
                    return vrp;
                }

                internal object GetValue(PropertyDescriptor property)
                {
                    var r = _state[ToViewRowProp(property)];
                    return r;
                }

                /// <summary>
                /// Read-only properties are rejected here, before the write reaches the current
                /// state.
                /// </summary>
                internal void SetValue(PropertyDescriptor property, object value)
                {
                    var vrp = ToViewRowProp(property);
                    if (vrp.IsReadOnly)
                        throw new InvalidOperationException(EMCommon.Property_IsReadOnly.InvariantFormat(property.Name));
                    _state[vrp] = value;
                }

                /// <summary>
                /// The getter runs maintenance; the setter goes straight to SetValue.
                /// </summary>
                public object this[int propertyOrdinal]
                {
                    get
                    {
                        Owner.Maintain();
                        return GetValue(PublicProperties[propertyOrdinal]);
                    }
                    set { SetValue(PublicProperties[propertyOrdinal], value); }
                }

                /// <summary>
                /// An unknown name throws ArgumentException instead of returning null.
                /// </summary>
                private PropertyDescriptor FindProperty(string name)
                {
                    var r = PublicProperties[name];
                    if (r == null)
                        throw new ArgumentException(EMLiveViews.Meta_PropertyNotFound.InvariantFormat(name, Owner.ItemType));
                    return r;
                }

                public object this[string propertyName]
                {
                    get
                    {
                        Owner.Maintain();
                        return GetValue(FindProperty(propertyName));
                    }
                    set { SetValue(FindProperty(propertyName), value); }
                }

                /// <summary>
                /// The current value is read through the state, so during an edit the comparison
                /// uses the pending value, and an equal write is skipped.
                /// </summary>
                internal object this[PropertyDescriptor propertyDescriptor]
                {
                    get { return GetValue(propertyDescriptor); }
                    set
                    {
                        if (object.Equals(this[propertyDescriptor], value))
                            return;
                        SetValue(propertyDescriptor, value);
                    }
                }

                /// <summary>
                /// struct get from generic code
                /// </summary>
                [EditorBrowsable(EditorBrowsableState.Advanced)]
                protected TProperty? StructGet<TProperty>(int index) where TProperty : struct
                {
                    // Returns null when the value is null or of another type.
                    var value = this[index];
                    if (value is TProperty)
                        return (TProperty) value;
                    if (value is TProperty?)
                        return (TProperty?) value;
                    return null;
                }

                /// <summary>
                /// struct set from generic code
                /// </summary>
                [EditorBrowsable(EditorBrowsableState.Advanced)]
                protected void StructSet<TProperty>(int index, TProperty? value) where TProperty : struct
                {
                    // A null nullable is stored as null, otherwise as the boxed underlying value.
                    this[index] = value == null ? null : (object) value.Value;
                }

            #endregion
            #region ** IEditableObject membeers + delete

                /// <summary>
                /// The public call throws when editing is refused; the IEditableObject call below
                /// passes false and fails silently.
                /// </summary>
                public void BeginEdit()
                {
                    BeginEdit(true);
                }

                public virtual void EndEdit()
                {
                    _state.EndEdit();
                }

                public virtual void CancelEdit()
                {
                    _state.CancelEdit();
                }

                /// <summary>
                /// Throws if the owner does not allow deletes, then lets the state delete the row.
                /// </summary>
                public virtual void Delete()
                { 
                    UpdateAttempt(Owner.CanDelete, true);
                    _state.Delete();
                }

                // explicit implementation of interface methods (don't expose on the "public" class)
                void IEditableObject.BeginEdit() { BeginEdit(false); }
                void IEditableObject.CancelEdit() { EditableObjectCancelEdit(); }
                internal virtual void EditableObjectCancelEdit() { CancelEdit(); }
                void IEditableObject.EndEdit() { EditableObjectEndEdit(); }
                internal virtual void EditableObjectEndEdit() { EndEdit(); }

            #endregion

            /// <summary>
            /// Nested suspends are counted, and each one must be matched by a resume.
            /// </summary>
            void IWithDeferredMode.SuspendListenerTracking() { _dontChangeListeners++; }
            void IWithDeferredMode.ResumeListenerTracking() { _dontChangeListeners--; }

            int _dontChangeListeners;
            /// <summary>
            /// While tracking is suspended, adding or removing a handler is not reported to the
            /// owner.
            /// </summary>
            void OnListenersChanged(Delegate handler, bool addNotRemove)
            {
                if (_dontChangeListeners > 0)
                    return;
                if (addNotRemove)
                    Owner.IncreaseListenerCount(handler);
                else
                    Owner.DecreaseListenerCount(handler);
            }

        #endregion

        #region ** object model

            /// <summary>
            /// Gives the row's 1-based position in the wrapper list: the first item gives
            /// "ViewRow1", and an item that is not found gives -1 + 1, so "ViewRow0". The view's
            /// _allowAnonymousType counter is raised only for the lookup and restored in finally.
            /// </summary>
            public override string ToString()
            {
                View._allowAnonymousType++;
                try
                {
                    return "ViewRow" + (((IList)Owner.Wrapper).IndexOf(Value) + 1);
                }
                finally
                {
                    View._allowAnonymousType--;
                }
            }
            
        #endregion


        #region ** INotifyPropertyChanged

            PropertyChangedEventHandler _propertyChanged;

            public event PropertyChangedEventHandler PropertyChanged
            {
                // Adding and removing handlers are synchronized on the row and reported to the
                // owner as listener changes.
                [MethodImpl(MethodImplOptions.Synchronized)]
                add
                {
                    _propertyChanged += value;
                    OnListenersChanged(value, true);
                }
                [MethodImpl(MethodImplOptions.Synchronized)]
                remove
                {
                    _propertyChanged -= value;
                    OnListenersChanged(value, false);
                }
            }

            /// <summary>
            /// Set while a row-aware item is notified; any OnPropertyChanged in that time returns
            /// at once.
            /// </summary>
            internal bool _skipOnPropertyChanged;
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_skipOnPropertyChanged)
                    return;

                // raise on the row, then also notify the data item if it is row-aware
                var ncc = _propertyChanged;
                if (ncc != null)
                    ncc(this, new PropertyChangedEventArgs(propertyName));

                // The item gets the same property name after the row's own handlers have run.
                var item = ValueInternal as IViewRowItem;
                if (item != null)
                {
                    // do not recurse
                    _skipOnPropertyChanged = true;
                    try
                    {
                        item.OnPropertyChanged(propertyName);
                    }
                    finally
                    {
                        _skipOnPropertyChanged = false;
                    }
                }
            }

            internal void OnPropertyChangedInternal(string propertyName)
            {
                OnPropertyChanged(propertyName);
            }

            /// <summary>
            /// Subscribes without reporting a listener change to the owner, unlike the public
            /// event.
            /// </summary>
            internal void StartListeningInternal(PropertyChangedEventHandler changed)
            {
                _propertyChanged += changed;
            }

            internal void StopListeningInternal(PropertyChangedEventHandler changed)
            {
                _propertyChanged -= changed;
            }

        #endregion
    }

    /// <summary>
    /// Pin counter of a row: positive means pinned, negative means unpinning.
    /// </summary>
    internal class RowPinningState
    {
        internal int _level;

        internal bool IsPinned { get { return _level > 0; } }
        internal bool IsUnpinning { get { return _level < 0; } }

        /// <summary>
        /// Copies the current level into a new instance.
        /// </summary>
        public RowPinningState Clone()
        {
            return new RowPinningState
            {
                _level = _level
            };
        }

        /// <summary>
        /// One static instance shared by every user of Default.
        /// </summary>
        public static RowPinningState Default = new RowPinningState();

    }
}
