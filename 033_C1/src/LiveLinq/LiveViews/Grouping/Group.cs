/*
 * Base for one group inside a grouping view: it holds the group's key and its list of rows, each
 * built from a source row by a subclass. Most view behaviour is delegated to the owning grouping
 * view: maintenance, rebuilding, initialization, property descriptors and listener tracking. Edits
 * made through the group are sent to the source view (UpdateTarget), and changes to the row list
 * are reported through OnChanged. Deletes and clears are wrapped so that the owner is maintained
 * afterwards, and AddNew stamps the group's key onto the new source rows so they land in this
 * group.
 */
#region ================================================================================ USING

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

using C1.LiveLinq.Transactions;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.LiveViews.Projecting;
using C1.LiveLinq.LiveViews.Grouping;
using C1.LiveLinq.LiveViews.Transformation;
using C1.LiveLinq.LiveViews.Joining;
using C1.LiveLinq.Optimization.LogicalOperators;
using System.ComponentModel.DataAnnotations;

#endregion

namespace C1.LiveLinq.LiveViews.Grouping
{
	#region ClassDoc

	/// <summary>
	/// The base class for group.
	/// </summary>
	/// <typeparam name="TSource">The type of the source.</typeparam>
	/// <typeparam name="TKey">The type of the key.</typeparam>
	/// <typeparam name="TElement">The type of the element.</typeparam>
	/// <typeparam name="TRow">The type of the row.</typeparam>
	#endregion
	internal abstract class Group<TSource, TKey, TElement, TRow> : ViewImpl<TElement>, IGroupImpl<TSource, TKey, TElement>, IGroupImpl where TRow : ViewRow<TElement>
	{
		#region Fields

		/// <summary>
		/// Built with OnChanged as its callback, so changes to the list are reported as changes of
		/// this view.
		/// </summary>
		protected readonly RowListWithEvents<TRow, TElement> _rows;
		protected int _listenerCount;
		internal readonly IGroupingView<TSource, TKey, TElement> _owner;
		/// <summary>
		/// Read and written by the owner through IGroupImpl.Removed.
		/// </summary>
		internal bool _removed;
		private readonly TKey _key;

		# endregion

		#region ObjectModel

		public ViewRow<GroupView<TKey, TElement>> Row { get; set; }

    protected override ViewFrontEnd<TElement> CreateFrontEnd() {
      return new GroupViewFrontEnd<TSource, TKey, TElement>(this);
    }

    internal override View<TElement> CreateWrapper() {
      return new GroupView<TKey, TElement>(this);
    }

		public new GroupView<TKey, TElement> Wrapper
		{
			get
			{
				return (GroupView<TKey, TElement>)base.Wrapper;
			}
		}

		#region ClassDoc
		/// <summary>
		/// Gets or sets a value indicating whether this instance is removing.
		/// </summary>
		/// <value><c>true</c> if this instance is removing; otherwise, <c>false</c>.</value>
		#endregion
		public bool IsRemoving { get; set; }

		public override ViewType Type
		{
			get { return ViewType.List; }
		}

		public override bool SupportsItemOrdinals
		{
			get { return true; }
		}

		#region ClassDoc
		/// <summary>
		/// Gets a value indicating whether this instance is deleted state available.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is deleted state available; otherwise, <c>false</c>.
		/// </value>
		#endregion
		public override bool IsDeletedStateAvailable
		{
			get { return _owner.IsDeletedStateAvailable; }
		}
		#endregion

		#region NonPublic
		bool IGroupImpl<TSource, TKey, TElement>.Removed { get { return _removed; } set { _removed = value; } }

		internal override ViewImpl<TElement> Clone(bool isUpdateTarget)
		{
			return null;
		}

		#endregion

		public TKey Key
		{
			get { return _key; }
		}

		protected ViewImpl<TSource> SourceView
		{
			get { return _owner.Source.View; }
		}

		#region ClassDoc
		/// <summary>
		/// Initializes a new instance of the <see cref="Group&lt;TSource, TKey, TElement, TRow&gt;"/> class.
		/// </summary>
		/// <param name="owner">The owner.</param>
		/// <param name="key">The key.</param>
		#endregion
		protected Group(IGroupingView<TSource, TKey, TElement> owner, TKey key) : base(false)
		{
			_owner = owner;
			_key = key;
			// Rows are only filled through AddInternal, RemoveInternal and ClearInternal;
			// RebuildCore does nothing.
			_rows = new RowListWithEvents<TRow, TElement>(OnChanged);
		}

      public override C1.LiveLinq.Optimization.LogicalOperators.OperatorType OpType {
			get { return OperatorType.Relation; }
		}

		internal override bool CanMaintainView(ViewImpl view, ViewImpl attachedOwner) {
			// A group maintains only itself or views attached to it.
			return view == this || attachedOwner == this;
    }
		ViewImpl IGroupImpl.Owner { get { return _owner as ViewImpl; } }

		public virtual IEnumerable<ViewRow<TSource>> SourceRows
		{
			// Yields lazily, so rows changed while the sequence is being enumerated affect what it
			// returns.
			get { foreach (TRow row in (IEnumerable<TRow>)_rows) yield return GetSource(row); }
		}


		#region Abstract
		#region ClassDoc
		/// <summary>
		/// Gets index from source row. Should return -1 if not found.
		/// </summary>
		///
		/// <param name="row">
		/// Row
		/// </param>
		#endregion
		public abstract int IndexOf(ViewRow<TSource> row);

		public abstract void OnSourceRowEdited(ViewRow<TSource> sourceRow, bool itemReplaced, TSource oldItem);

		protected abstract TRow CreateRow(ViewRow<TSource> sourceRow);

		#region ClassDoc
		/// <summary>
		/// Gets source row from row.
		/// </summary>
		///
		/// <param name="arg">
		/// Row
		/// </param>
		#endregion
		protected abstract ViewRow<TSource> GetSource(TRow arg);

		protected abstract TElement CreateNewElement();
		#endregion

		protected override ViewRowPropertyDescriptorCollection CreateRowPropertyCollection()
		{
			return _owner.ElementRowProperties;
		}

		protected override PropertyDescriptorCollection CreateItemPropertyCollection()
		{
			return _owner.ElementProperties;
		}

    protected override Tuple<ListenerTracker, IDisposable> CreateListenerTracker() {
      var tracker = new ListenerTracker();
      // The tracker is registered as a dependency of the owner's listeners; the returned
      // IDisposable is kept alongside it in the tuple.
      return Tuple.Create(tracker, _owner.Listeners.AddDependency(tracker));
    }

    public override bool Maintain(bool force = false) {
      return _owner.Maintain(force);
    }

    internal override bool MaintainFromLogs() {
      // Groups keep no logs of their own; changes reach them through the owner.
      return false;
    }

    protected override void RebuildCore() {
    }

    public override void RebuildRecursive() {
      _owner.RebuildRecursive();
    }
    public override void Rebuild() {
      _owner.Rebuild();
    }

		public override bool EnsureInitialized(bool build)
		{
			// The owner is initialized first with the caller's build flag; the group itself is
			// then initialized with build false, since the owner fills its rows.
			_owner.EnsureInitialized(build);
			return base.EnsureInitialized(false);
		}

		protected override int GetCount()
		{
			return _rows.Count;
		}

		public override ViewRow<TElement> this[int ordinal]
		{
			get { return _rows[ordinal]; }
		}

		protected TElement SelectElement(ViewRow<TSource> sourceRow) {
			return SelectElement(sourceRow.Item);
		}

		protected TElement SelectElement(TSource item) {
			return _owner.ElementTransformation.Transform(item);
		}

    internal bool CanGetItemFromElement {
      get { 
        // True only when the transformation can map an element back to a source item;
        // GetItemFromElement calls InvertedFunc without checking.
        return _owner.ElementTransformation.InvertedFunc != null;
      }
    }

    protected TSource GetItemFromElement(TElement element) {
      return _owner.ElementTransformation.InvertedFunc(element);
    }

		#region ClassDoc
		/// <summary>
		/// Gets a value indicating whether this instance is identity transformation.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is identity transformation; otherwise, <c>false</c>.
		/// </value>
		#endregion
		protected bool IsIdentityTransformation
		{
			get { return _owner.ElementTransformation.IsIdentityTransformation; }
		}

		ViewRow<TSource> IGroupImpl<TSource, TKey, TElement>.GetSource(ViewRow<TElement> element) {
			return GetSource((TRow)element);
		}

		public void AddInternal(ViewRow<TSource> source, bool raiseEvents)
		{
			// Adding is refused while the group is being removed, with the key included in the
			// message.
			if (IsRemoving) throw new InvalidOperationException(StringExtensions.InvariantFormat(EMLiveViews.GroupingView_GroupIsRemoving, Key));
			_rows.Add(CreateRow(source), raiseEvents);
		}

		public bool RemoveInternal(ViewRow<TSource> source, TSource oldItem)
		{
			var ordinal = IndexOf(source);
			// Returns false when the source row is not in this group, leaving the list untouched.
			if (ordinal == -1) return false;
			RemoveAtInternal(ordinal, oldItem);
			return true;
		}

		#region Virtual
		#region ClassDoc
		/// <summary>
		/// Removes the element at the specified index from the collection
		/// </summary>
		#endregion
		protected virtual void RemoveAtInternal(int ordinal, TSource oldItem)
		{
			_rows.RemoveAt(ordinal);
		}
		#endregion

		public void ClearInternal()
		{
			_rows.Clear(false);
		}

		public void RaiseReset() {
			// A Reset change with no row tells listeners to reread the whole group, for example
			// after ClearInternal.
			OnChanged(null, RowChangeType.Reset);
		}

    public override Func<TElement> CreateNewItem {
      get { 
        // Returns null rather than a delegate that would throw, so callers can test for add
        // support.
        if (SourceView.CreateNewItem == null) {
          return null;
        }
        return this.CreateNewElement;
      }
    }

    public bool ContainsInternal(ViewRow<TSource> row)
    {
      return IndexOf(row) != -1;
    }

    private void WrapUpdate(Action update) {
      var groups = _owner as GroupingView<TSource, TKey, TElement>;
      // Without a GroupingView owner there is no counter to raise and no maintenance to run, so
      // the update runs directly.
      if (groups == null) {
        update();
        return;
      }
      // The counter stays raised through both the update and Maintain(false), and is decremented
      // in finally even when either throws.
      groups._dontRemoveEmptyGroups++;
      try {

        update();

        groups.Maintain(false);
      } finally {
        groups._dontRemoveEmptyGroups--;
      }
    }

    internal override ViewImpl UpdateTarget {
      get { return SourceView; }
    }

    public override bool CanAddNew {
      // Adding needs a writable key property on the source, because AddNewOpInternal assigns the
      // group key through it.
      get { return _owner.SourceKeyProperty != null && !_owner.SourceKeyProperty.IsReadOnly;}
    }

    internal override ViewRow[] AddNewOpInternal(ItemAddingOutput output) {
      ViewRow[] added;
      using (TransactionScope()) {
        // The source creates the rows inside this view's transaction scope.
        added = SourceView.AddNewOpInternal(output);
      }
      foreach (var a in added)
        a[_owner.SourceKeyProperty] = this.Key;
      if (_transaction != null)
        output.AddTransaction(_transaction);
      return added;
    }

    public override void Delete(ViewRow row) {
      WrapUpdate(() => base.Delete(row));
    }

    public override bool CanClear {
      get { return CanDelete; }
    }

    public override void Clear() {
      WrapUpdate(() => {
        // Iterates a snapshot, since deleting source rows may change _rows while the loop runs.
        foreach (var row in _rows.ToList()) {
          base.Delete(GetSource(row));
        }
      });
    }

    protected override List<KeyValuePair<int?, LambdaExpression>> GetUsedExpressions() {
      return new List<KeyValuePair<int?, LambdaExpression>>();
    }

    public override void OnExpectedToBeLoaded() {
      // The owner is notified before the group's own handling.
      _owner.OnExpectedToBeLoaded();
      base.OnExpectedToBeLoaded();
    }
  }
}
