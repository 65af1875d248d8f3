using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace C1.LiveLinq.LiveViews.Xml
{
	/// <summary>
	/// Marks this view as a producer of node-level changes, so a chained XmlView reads them from it
	/// instead of installing its own listener.
	/// </summary>
	[ProvidesNodeChanges]
	internal abstract class XmlView<TSource, TResult> : UnaryView<TSource, TResult> 
		where TSource : XContainer
		where TResult : XObject
	{
		private const bool Tracing = false;

		protected readonly XmlOperator<TSource, TResult> _op;
		private NodeRowListener<TSource> _sourceNodeListener;

		internal abstract IList<XmlRow<TSource, TResult>> RowsOf(ViewRow<TSource> sourceRow);

		public abstract bool RemoveNode(ViewRow<TSource> sourceRow, TResult node);

		internal abstract void RemoveAll(ViewRow<TSource> sourceRow, Predicate<XmlRow<TSource, TResult>> predicate);

		/// <summary>
		/// Picks the last non-null source row as the parent for new nodes; null when the source
		/// view has none.
		/// </summary>
		private TSource FindExistingAdditionTarget()
		{
			// The last row of the Source view is the most likely candidate.
			ViewRow<TSource> existingSourceRow = Source.View.LastOrDefault(x => x != null);
			return existingSourceRow != null ? existingSourceRow.Item : null;
		}

		public override bool CanAddNew
		{
			get
			{
				// Adding needs both an operator that can create nodes and a parent, either an
				// existing one or one the source can create.
				return _op.CanAdd && (FindExistingAdditionTarget() != null || Source.View.CanAddNew);
			}
		}

		/// <summary>
		/// When no parent exists, the source view creates one first; a null item there throws.
		/// </summary>
		protected override void AddNewCore(ItemAddingOutput output)
		{
			TSource addTarget = FindExistingAdditionTarget();
			if (addTarget == null)
			{
				// NOTE: Because we're the creator of the target item, primary listening lock is
				// not acquired yet - so it's perfect timing.
				addTarget = Source.AddNewTakePrimary(output).Item;
				if (addTarget == null) throw new InvalidOperationException(EMLiveViews.Xml_AdditionTargetIsNull);
			}

			TResult result = _op.CreateNew();
			addTarget.Add(result);

			// Cancel
			output.Cancel += () => result.RemoveNode();
		}

		public override bool CanDelete
		{
			get { return true; }
		}

		public override void Delete(ViewRow row)
		{
			ViewRow<TResult> viewRow = (ViewRow<TResult>)row;
			viewRow.Item.RemoveNode();
		}

		public override bool CanClear
		{
			get { return true; }
		}

		/// <summary>
		/// Deletes through the XML itself; the view learns of the removals through its normal
		/// change handling.
		/// </summary>
		public override void Clear()
		{
			using (DeferMaintenance())
			{
				// Don't use DescendantsAndSelf()! 
				// If we're clearing the top node's descendants, then we better leave the
				// top node itself intact.
				foreach (ViewRow<TSource> row in Source.View)
				{
					_op.RemoveNodes(row.Item);
				}
			}

			// We're using deferred maintenance mode, but Rebuild will deal with clearing
			// everything for us - so there's no need to synch all rows with strange
			// Reset events...
			if (DeferredMaintenance)
			{
				Rebuild(); // Won't fire any Reset events. Instead, it will report
				// all rows were removed/added individually.
			}
		}

		internal override void OnRowUnpinning(ViewRow row)
		{
			XmlRow<TSource, TResult> xmlRow = row as XmlRow<TSource, TResult>;
			NodeChange change = new NodeChange(xmlRow.Item, NodeChangeType.Reset);

			RaiseModificationEvent(xmlRow, change);
		}

		/// <summary>
		/// True only when the source view provides node changes itself, i.e. no private listener
		/// was installed.
		/// </summary>
		private bool SourceProvideNodeChanges
		{
			get
			{
				// _sourceNodeListener can be null after the initialization.
				EnsureInitialized(false);
				return _sourceNodeListener == null;
			}
		}

		/// <summary>
		/// Returns the type of operator.
		/// </summary>
		public override Optimization.LogicalOperators.OperatorType OpType {
			get { return Optimization.LogicalOperators.OperatorType.Other; }
		}


		protected XmlView(UnaryViewArguments<TSource> args, XmlOperator<TSource, TResult> op)
			: base(args.DestroyOrder())
		{
			_op = op;
			op.Owner = this;
		}

		protected override void Initialize()
		{
			// A source without node change notifications gets a listener, so this view can still
			// see edits inside each source node.
			if (!Source.View.GetType().IsDefined(typeof(ProvidesNodeChangesAttribute), true))
				_sourceNodeListener = new NodeRowListener<TSource>(OnSourceNodeChanged);

			base.Initialize();
		}

		public override bool IsDeletedStateAvailable
		{
			get {
				return true;
			}
		}

		protected override PropertyDescriptorCollection CreateItemPropertyCollection()
		{
			return PropertyDescriptorCollection.Empty;
		}

		internal XmlRow<TSource, TResult> CreateRow(ViewRow<TSource> row, TResult result)
		{
			return new XmlRow<TSource, TResult>(row, result, this);
		}

		public void AddSubnodesOf(ViewRow<TSource> sourceRow)
		{
			AddNodes(sourceRow, _op.Select(sourceRow.Item));
		}

		public void AddNodes(ViewRow<TSource> sourceRow, IEnumerable<TResult> results)
		{
			IList<XmlRow<TSource, TResult>> rows = RowsOf(sourceRow);

			Trace.WriteLineIf(Tracing, "Adding nodes to {0}", sourceRow);
			Trace.IncrementIndent();
			foreach (TResult result in results)
			{
				Trace.WriteLineIf(Tracing, "{0}", result);
				AddNode(rows, sourceRow, result);
			}
			Trace.DecrementIndent();
		}

		public void AddNode(ViewRow<TSource> sourceRow, TResult result)
		{
			Trace.WriteLineIf(Tracing, "Adding node to {0}: {1}", sourceRow, result);
			AddNode(RowsOf(sourceRow), sourceRow, result);
		}

		/// <summary>
		/// New rows are appended, so the ordinal is the list's count before the add; e.g. three
		/// existing rows give ordinal 3.
		/// </summary>
		private void AddNode(ICollection<XmlRow<TSource, TResult>> rows, ViewRow<TSource> sourceRow, TResult result)
		{
			XmlRow<TSource, TResult> row = CreateRow(sourceRow, result);
			int ordinal = rows.Count;
			rows.Add(row);
			OnChanged(row, RowChangeType.Add, ordinal);

			OnNodeAdded();
		}

		protected virtual void OnNodeAdded()
		{
		}

		private void RemoveRelatedTo(ViewRow<TSource> row)
		{
			RemoveAll(row, r => r.Source == row);
		}

		internal XmlRow<TSource, TResult> FindRow(ViewRow<TSource> sourceRow, TResult node, out int ordinal)
		{
			IList<XmlRow<TSource, TResult>> rows = RowsOf(sourceRow);
			for (int i = 0; i < rows.Count; i++)
			{
				if (rows[i].Item == node)
				{
					ordinal = i;
					return rows[i];
				}
			}

			ordinal = -1;
			return null;
		}

		protected void ResetNodeListeners()
		{
			if (_sourceNodeListener != null)
				_sourceNodeListener.Clear();
		}

		/// <summary>
		/// A Reset means the node's content is unknown, so its subnodes are rebuilt in full; other
		/// changes go to the operator.
		/// </summary>
		private void OnSourceNodeChanged(ViewRow<TSource> sourceRow, NodeChange change)
		{
			if (change.Type == NodeChangeType.Reset) {
				OnSourceNodeContentChanged(sourceRow);
			}
			else {
				_op.OnSourceNodeChanged(sourceRow, change);
			}
		}

		protected void OnSourceNodeContentChanged(ViewRow<TSource> sourceRow)
		{
			RemoveRelatedTo(sourceRow);
			AddSubnodesOf(sourceRow);
		}

		/// <summary>
		/// Add and Remove also start and stop the private listener for that source row, keeping it
		/// in step with the source rows.
		/// </summary>
		private void ProcessChange(RowChange<TSource> rowChange, NodeChange nodeChange)
		{
			switch (rowChange.Type)
			{
				case RowChangeType.Add:
					AddSubnodesOf(rowChange.Row);

					// RowChangeType.Add should be followed by RowChangeType.Remove anyway
					if (_sourceNodeListener != null)
						_sourceNodeListener.StartListening(rowChange.Row);

					break;
				case RowChangeType.Modify:
					if (SourceProvideNodeChanges)
					{
						// If the source node provide node / attribute changes - we will try to 
						// make smart deal about the nodes / attribute nodes as possible.
						// That's why we only care about the source node change notification.
						OnSourceNodeChanged(rowChange.Row, nodeChange);
					}
					break;
				case RowChangeType.Replace:
					// This behavior is a valid fallback behavior, but it will be a bit
					// silly in some aspect...
					// For example, if the node for this view was replaced with another node
					// who is the descendant of the old node, it will duplicate its subnodes.
					// But, the above case usually won't happen, since it becomes broken view
					// by some design - so I'm gonna leave this fallback behavior as valid.

					RemoveRelatedTo(rowChange.Row);
					AddSubnodesOf(rowChange.Row);
					break;
				case RowChangeType.Remove:
					RemoveRelatedTo(rowChange.Row);

					if (_sourceNodeListener != null)
						_sourceNodeListener.StopListening(rowChange.Row);

					break;
				case RowChangeType.Reset:
					Rebuild();
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		protected virtual void FixOrdinal(ViewRow<TResult> row, ref int ordinal)
		{
		}

		private RowChange<TResult> CreateResultModificationChange(ViewRow<TResult> row, NodeChange change, int? possibleOrdinal)
		{
			int ordinal = possibleOrdinal ?? (-1);

			// Ordinals are corrected only when this view reports item ordinals; otherwise -1
			// stands for unknown.
			if (_provideItemOrdinals)
				FixOrdinal(row, ref ordinal);

			return new RowChange<TResult>(row, RowChangeType.Modify, ordinal, change);
		}

		internal void RaiseModificationEvent(ViewRow<TResult> row, NodeChange change, int? ordinal = null)
		{
			RowChange<TResult> rowChange = CreateResultModificationChange(row, change, ordinal);
			OnChanged(rowChange);
		}

		protected override void ProcessLog(SourceChanges<TSource> changes)
		{
			Trace.WriteLineIf(Tracing, "Change log size: {0}", changes.Count);

			Trace.IncrementIndent();

			foreach (PastRowChange<TSource> rowChange in changes)
			{
				Trace.WriteLineIf(Tracing, "Row change: " + rowChange);

				InfoList nodeChanges = rowChange.AdditonalInfo as InfoList;
				// Without a node change list, or with a source that gives no node changes, the row
				// change is handled as a whole.
				if (nodeChanges == null || !SourceProvideNodeChanges)
				{
					ProcessChange(rowChange, rowChange.AdditonalInfo as NodeChange);
				}
				else
				{
					// Collapse redundant changes
					IEnumerable<NodeChange> collapsedChanges = NodeChangeSet.Collapse(nodeChanges);

					Trace.WriteAllIf(Tracing, "Change log", nodeChanges);
					Trace.WriteAllIf(Tracing, "Collapsed change log", collapsedChanges);

					foreach (NodeChange nodeChange in collapsedChanges)
						ProcessChange(rowChange, nodeChange);
				}
			}

			Trace.DecrementIndent();
		}
	}
}
