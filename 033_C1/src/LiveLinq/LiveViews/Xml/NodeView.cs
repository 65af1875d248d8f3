/*
 * Presents one XML container as a one-row list view. At construction it subscribes to the
 * container's annotation and reports every change inside the container as a Modify of that row,
 * carrying the NodeChange so listeners can see what changed below. Maintenance and rebuild do
 * nothing, because the row set never changes.
 */
using System;
using System.Xml.Linq;
using C1.LiveLinq.Optimization.LogicalOperators;
using System.ComponentModel;
using C1.LiveLinq.LiveViews.Relation;

namespace C1.LiveLinq.LiveViews.Xml
{
	[ProvidesNodeChanges]
	internal sealed class NodeView<T> : ViewImpl<T> where T : XContainer
	{
		internal readonly BaseDataRow<T> _node;
		private readonly Func<T> _createNew;
		private ChangeHandlerRef<NodeChange> _changeHandlers;

		public override OperatorType OpType { get { return OperatorType.Relation; } }

		public NodeView(T node, Func<T> createNew, bool isUpdateTarget) : base(isUpdateTarget)
		{
			_node = new BaseDataRow<T>(node, this);
			_createNew = createNew;
			// Every instance, clones included, subscribes on its own, so each view of the same
			// node receives every change.
			_changeHandlers = node.GetAnnotation().ChangeEvents.Add((s, change) => OnNodeChange(change));
		}

		private void OnNodeChange(NodeChange change)
		{
			// The only row is at ordinal 0, and the NodeChange is attached to the row change.
			var e = new RowChange<T>(_node, RowChangeType.Modify, 0, change);
			EnsureInitialized(false);
			OnChanged(e);
		}

		internal override ViewImpl<T> Clone(bool isUpdateTarget)
		{
			return new NodeView<T>(_node.Item, _createNew, isUpdateTarget);
		}

		public override bool IsDeletedStateAvailable { get { return true; } }

		protected override int GetCount() { return 1; }

		public override ViewType Type { get { return ViewType.List; } }

		public override bool Maintain(bool force)
		{
			return false;
		}

		internal override bool MaintainFromLogs()
		{
			return false;
		}

		protected override void RebuildCore()
		{
		}

		public override void RebuildRecursive()
		{
		}

		protected override System.Collections.Generic.IEnumerator<ViewRow<T>> GetEnumeratorCore()
		{
			// Yields the single row exactly once.
			return new OnceEnumerator<ViewRow<T>>(_node);
		}

		public override ViewOrder Order { get { return ViewOrder.Preserved; } }

		public override int IndexOf(ViewRow<T> row)
		{
			// Matches by reference, so any other row gives -1.
			return ReferenceEquals(row, _node) ? 0 : -1;
		}

		public override int IndexOf(T item)
		{
			// Matches by reference, so an equal but distinct node gives -1.
			return ReferenceEquals(_node.Item, item) ? 0 : -1;
		}

		public override bool SupportsItemOrdinals { get { return true; } }

		public override Func<T> CreateNewItem { get { return _createNew; } }

		public override ViewRow<T> this[int ordinal]
		{
			get
			{
				// Any ordinal other than 0 throws.
				if (ordinal == 0) return _node;
				throw new IndexOutOfRangeException();
			}
		}

		protected override PropertyDescriptorCollection CreateItemPropertyCollection()
		{
			return PropertyDescriptorCollection.Empty;
		}

		internal override void OnRowUnpinning(ViewRow row)
		{
			// Unpinning reaches listeners as a Reset change of the node itself, not as a detailed
			// change.
			OnNodeChange(new NodeChange(_node.Item, NodeChangeType.Reset));
		}
	}
}
