/*
 * Selects descendant elements of each source container, optionally only those with a given name,
 * or all descendant nodes, and can start from the source element itself. It also keeps the owner
 * view current as the tree changes: value and name changes go to dedicated handlers, an added node
 * arrives with its subtree, and a removed node takes every row beneath it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace C1.LiveLinq.LiveViews.Xml
{
	internal sealed partial class DescendantsOp<TSource, TResult> : XmlOperator<TSource, TResult>
		where TSource : XContainer
		where TResult : XNode
	{
		/// <summary>
		/// True when TResult is XElement or derives from it; for XNode results it is false, so
		/// Select returns every descendant node and ignores any name.
		/// </summary>
		private static readonly bool ElementsOnly = typeof(XElement).IsAssignableFrom(typeof(TResult));
		private readonly bool _withSelf;

		public override IEnumerable<TResult> Select(TSource source)
		{
			IEnumerable result;
			if (_withSelf)
			{
				// Only the DescendantsAndSelf extensions pass withSelf as true, and they use
				// XElement sources.
				XElement el = source as XElement;
				if (ElementsOnly)
					result = NameIsSpecified ? el.DescendantsAndSelf(Name) : el.DescendantsAndSelf();
				else
					result = el.DescendantNodesAndSelf();
			}
			else if (ElementsOnly)
			{
				result = NameIsSpecified ? source.Descendants(Name) : source.Descendants();
			}
			else
			{
				result = source.DescendantNodes();
			}

			return result as IEnumerable<TResult>;
		}

		Dictionary<TResult, int> __resultAncestors = new Dictionary<TResult, int>();

		public DescendantsOp(XName elementName, bool withSelf)
			: base(elementName)
		{
			_withSelf = withSelf;
		}

		public DescendantsOp(bool withSelf)
			: base(_nameNotSpecified)
		{
			_withSelf = withSelf;
		}

		public override void OnSourceNodeChanged(ViewRow<TSource> sourceRow, NodeChange change)
		{
			RaiseResultAncestorsModification(sourceRow, change.ChangedNode, change);

			// With no ancestors and no self, the later cases have nothing to act on.
			int ancestorCount = change.Ancestors.Length;
			if (ancestorCount == 0 && !_withSelf)
				return;

			// For these change, we don't consider parents are affected by this changes.
			switch (change.Type)
			{
				case NodeChangeType.Value:
					ProcessResultNodeValueChanged(sourceRow, change);
					break;

				case NodeChangeType.Name:
					ProcessResultNodeNameChanged(sourceRow, change, 0);
					break;

				default:
					if (ancestorCount == 0)
						break;

					switch (change.Type)
					{
						case NodeChangeType.Add:
							// When the child node is a container node, we need to add descendants and itself.
							Owner.AddNodes(sourceRow, SelectResults(change.ChangedNode, true));
							break;

						case NodeChangeType.Remove:
							RemoveNodeRecursively(sourceRow, change.ChangedNode);
							break;
					}
					break;
			}
		}

		private void RemoveNodeRecursively(ViewRow<TSource> sourceRow, XObject node)
		{
			Trace.WriteLineIf(false, "Removing node recursively: " + node.ToDebugString());

			Owner.RemoveAll(sourceRow, r =>
			{
				// A row is dropped when its item is the removed node or has it in its parent
				// chain; for a removed document, any node of that document is dropped.
				bool removed = r.Item == node || r.Item.IsDescendantOf(node);

				if (removed)
					Trace.WriteLineIf(false, "Removing: " + r.Item.ToDebugString());

				return removed;
			});
		}

		public override void RemoveNodes(TSource parent)
		{
			// ToList takes a snapshot first, because removing nodes while lazily walking the
			// descendants would change the tree under the enumerator.
			foreach (TResult descendant in Select(parent).ToList())
				descendant.RemoveNode();
		}

		public override bool CanAdd
		{
			get { return false; }
		}

		internal override XmlOperator<TSource, TResult> Clone()
		{
			// The copy gets its own empty map, so it never shares entries with the original.
			DescendantsOp<TSource, TResult> op = (DescendantsOp<TSource, TResult>)base.Clone();
			op.__resultAncestors = new Dictionary<TResult, int>();
			return op;
		}
	}
}
