/*
 * Base for operators that map a source container to result nodes of one kind, optionally filtered
 * by name, on behalf of an owning XmlView. Subclasses supply Select. The base turns node changes
 * under a source row into adds, removes and modifications on the owner, and can create and remove
 * result nodes. A sentinel name means no name filter, and NameIsSpecified compares against it by
 * reference.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using C1.LiveLinq.LiveViews.Relation;

namespace C1.LiveLinq.LiveViews.Xml
{
	internal abstract class XmlOperator<TSource, TResult> : INodeChangeListener<TSource> where TSource : XContainer where TResult : XObject
	{
		protected const bool Tracing = false;
		private XmlView<TSource, TResult> _owner;

		public abstract IEnumerable<TResult> Select(TSource source);

		public XmlView<TSource, TResult> Owner { get { return _owner; } set { _owner = value; } }
		public bool NameIsSpecified { get { return !ReferenceEquals(Name, _nameNotSpecified); } }
		public XName Name { get; private set; }

		internal XmlOperator(XName name) { this.Name = name; }

		internal static readonly XName _nameNotSpecified = "NameNotSpecified";

		/// <summary>
		/// Accepts a non-null node whose name passes the filter. The two-argument form lets a
		/// rename be tested against its old name and its new name.
		/// </summary>
		public bool ValidateResult(TResult node) { return node != null && ValidateResult(node, node.GetName()); }

		public bool ValidateResult(TResult node, XName nodeName) { return node != null && (!NameIsSpecified || nodeName == Name); }

		protected XmlRow<TSource, TResult> CreateRow(ViewRow<TSource> row, TResult result)
		{
			return Owner.CreateRow(row, result);
		}

		protected IEnumerable<XmlRow<TSource, TResult>> RowsOf(ViewRow<TSource> row)
		{
			return Owner.RowsOf(row);
		}

		private void RaiseModification(ViewRow<TSource> sourceRow, TResult modifiedNode, NodeChange change)
		{
			RaiseModification(sourceRow, modifiedNode, change, 1);
		}

		/// <summary>
		/// ancestorsToCut trims the change's ancestor chain so it is relative to the result row.
		/// The shorter overload cuts 1, which drops the source node at the end of the chain.
		/// </summary>
		protected void RaiseModification(ViewRow<TSource> sourceRow, TResult modifiedNode, NodeChange change,
										 int ancestorsToCut)
		{
			int index;
			var row = Owner.FindRow(sourceRow, modifiedNode, out index);
			Owner.RaiseModificationEvent(row, change.CutAncestors(ancestorsToCut), index);
		}

        protected bool RemoveNode(ViewRow<TSource> sourceRow, TResult node)
        {
            return Owner.RemoveNode(sourceRow, node);
        }

		#region Implementation of INodeChangeListener<TParent>

		/// <summary>
		/// Default for operators that select direct children of the source node: a child added,
		/// removed or renamed adds or drops its row, and a change inside a result node is reported
		/// as a modification of that result, relative to it.
		/// </summary>
		public virtual void OnSourceNodeChanged(ViewRow<TSource> sourceRow, NodeChange change)
		{
			// Ancestors run from the changed node's parent up to the source node. An empty array
			// means the source itself changed, which this default ignores.
			int ancestorCount = change.Ancestors.Length;
			if (ancestorCount == 0)
				return;

			// The change is inside a child. The ancestor just below the source, second from last,
			// is the result to report. For example, [p, r, source] reports r.
			if (ancestorCount > 1)
			{
				var resultNode = change.Ancestors[ancestorCount - 2] as TResult;
				if (resultNode != null && ValidateResult(resultNode))
					RaiseModification(sourceRow, resultNode, change);
				return;
			}

			// Exactly one ancestor means the changed node is a direct child of the source.
			var node = change.ChangedNode as TResult;
			if (node == null)
				return;

			switch (change.Type)
			{
				case NodeChangeType.Add:
					if (ValidateResult(node))
						Owner.AddNode(sourceRow, node);
					break;
				case NodeChangeType.Remove:
					RemoveNode(sourceRow, node);
					break;
				// A rename is checked against the filter before and after. Leaving the filter
				// removes the row, entering it adds one, and staying in reports a modification.
				case NodeChangeType.Name:
					var nameChange = (NameChange)change;
					bool was = ValidateResult(node, nameChange.OldName);
					bool isNow = ValidateResult(node, nameChange.NewName);
					if (was && !isNow)
						RemoveNode(sourceRow, node);
					else if (!was && isNow)
						Owner.AddNode(sourceRow, node);
					else if (isNow)
						RaiseModification(sourceRow, node, change);
					break;
				case NodeChangeType.Value:
					if (ValidateResult(node))
						RaiseModification(sourceRow, node, change);
					break;
			}
		}

		internal virtual XmlOperator<TSource, TResult> Clone()
		{
			// Shallow copy detached from its owner, ready to be attached to another view.
			var r = MemberwiseClone() as XmlOperator<TSource, TResult>;
			r._owner = null;
			return r;
		}

		public virtual bool CanAdd { get { return true; } }

		/// <summary>
		/// A new result node with the operator's name: an element or an empty attribute.
		/// </summary>
		internal virtual TResult CreateNew()
		{
			// Creates an XElement when TResult can hold one, such as XElement, XContainer or
			// XObject. Creates an attribute with an empty value when TResult is exactly
			// XAttribute. Any other type throws.
			if (typeof(TResult).IsAssignableFrom(typeof(XElement)))
				return (TResult)(XObject)new XElement(Name);
			if (typeof(TResult) == typeof(XAttribute))
				return (TResult)(XObject)new XAttribute(Name, string.Empty);
			throw new NotSupportedException();
		}
		
	    /// <summary>
	    /// Removes every selected result; AttributeOp overrides this to remove only the named
	    /// attribute or all attributes.
	    /// </summary>
	    public virtual void RemoveNodes(TSource parent)
		{
			foreach (var node in Select(parent))
				node.RemoveNode();
		}

		#endregion
	}
}
