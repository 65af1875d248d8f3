using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace C1.LiveLinq.LiveViews.Xml
{
	internal sealed partial class DescendantsOp<TSource, TResult>
	{
		/// <summary>
		/// Every result node among the ancestors of the changed node has changed content, so each
		/// one that has a row gets a modification relative to itself. The source node counts only
		/// when it is selected with itself.
		/// </summary>
		private void RaiseResultAncestorsModification(ViewRow<TSource> sourceRow, XObject changedNode, NodeChange change)
		{
			var ancestors = change.Ancestors;
			int count = _withSelf ? ancestors.Length : ancestors.Length - 1;
			for (int i = 0; i < count; i++)
			{
				var node = ancestors[i] as TResult;
				if (node != null && ValidateResult(node))
					RaiseIfRowExists(sourceRow, node, change, ancestors.Length - 1 - i);
			}
		}

		/// <summary>
		/// A changed value is a change of the node itself when the node is a result.
		/// </summary>
		private void ProcessResultNodeValueChanged(ViewRow<TSource> sourceRow, NodeChange change)
		{
			var node = change.ChangedNode as TResult;
			if (node != null && ValidateResult(node))
				RaiseIfRowExists(sourceRow, node, change, change.Ancestors.Length);
		}

		/// <summary>
		/// A renamed node enters or leaves the results when the name filter says so; otherwise
		/// its row is modified, with ancestorsToKeep ancestors left in the change.
		/// </summary>
		private void ProcessResultNodeNameChanged(ViewRow<TSource> sourceRow, NodeChange change, int ancestorsToKeep)
		{
			var node = change.ChangedNode as TResult;
			var nameChange = change as NameChange;
			if (node == null || nameChange == null)
				return;
			bool was = ValidateResult(node, nameChange.OldName);
			bool isNow = ValidateResult(node, nameChange.NewName);
			if (was && !isNow)
				RemoveNode(sourceRow, node);
			else if (!was && isNow)
				Owner.AddNode(sourceRow, node);
			else if (isNow)
				RaiseIfRowExists(sourceRow, node, change, change.Ancestors.Length - ancestorsToKeep);
		}

		/// <summary>
		/// The results that a node brings when it is added: the node itself when withSelf, and the
		/// nodes beneath it, in document order.
		/// </summary>
		private IEnumerable<TResult> SelectResults(XObject node, bool withSelf)
		{
			var results = new List<TResult>();
			var self = node as TResult;
			if (withSelf && self != null && ValidateResult(self))
				results.Add(self);
			var container = node as XContainer;
			if (container != null)
			{
				IEnumerable<XObject> descendants = ElementsOnly ? container.Descendants().Cast<XObject>() : container.DescendantNodes().Cast<XObject>();
				foreach (var descendant in descendants)
				{
					var result = descendant as TResult;
					if (result != null && ValidateResult(result))
						results.Add(result);
				}
			}
			return results;
		}

		private void RaiseIfRowExists(ViewRow<TSource> sourceRow, TResult node, NodeChange change, int ancestorsToCut)
		{
			int index;
			if (Owner.FindRow(sourceRow, node, out index) != null)
				RaiseModification(sourceRow, node, change, ancestorsToCut);
		}
	}
}
