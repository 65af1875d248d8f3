/*
 * Describes one change to an XML node: which node, what kind of change, and the chain of ancestors
 * from its parent up to the node being listened to. Listeners read Ancestors to tell a direct
 * change from one deeper inside. CutAncestors restates a change relative to a lower node.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace C1.LiveLinq.LiveViews.Xml
{
	internal class NodeChange
	{
		/// <summary>
		/// Reset has no node and no ancestors. ToString returns before touching either.
		/// </summary>
		public static readonly NodeChange Reset = new NodeChange(null, NodeChangeType.Reset);

		public XObject ChangedNode;
		public XObject[] Ancestors;
		public NodeChangeType Type;

		/// <summary>
		/// True when the changed node is the listened node itself, because ObtainAncestors returns
		/// an empty array in that case.
		/// </summary>
		public bool IsRootChange { get { return Ancestors.Length == 0; } }

		public NodeChange(XObject changedNode, NodeChangeType type)
		{
			ChangedNode = changedNode;
			Type = type;
		}

		public override string ToString()
		{
			if (Type == NodeChangeType.Reset) return "Reset";
			StringBuilder r = new StringBuilder();
			r.Append("Type = ").Append(Type);
			r.Append("; Type = ").Append(ChangedNode.NodeType);
			AppendAdditionalInfo(r);
			r.AppendLine().Append("; Node: ").Append(ChangedNode.ToDebugString());
			r.AppendLine().Append("Ancestors {");
			foreach (var anc in Ancestors)
			{
				r.Append('\t').Append(anc.ToDebugString());
				r.AppendLine();
			}
			r.Append("}");
			return r.ToString();
		}

		protected virtual void AppendAdditionalInfo(StringBuilder sb) { }

        /// <summary>
        /// Drops the last count entries, which are the ones nearest the listened node, so the chain
        /// ends lower down. For example, [p, q, root] cut by 1 gives [p, q]. A count of zero
        /// returns this same instance.
        /// </summary>
        public NodeChange CutAncestors(int count)
		{
            if (count == 0)
                return this;
            if (count == Ancestors.Length)
                return Clone(EmptyArray<XObject>.Instance);
            var newAncestors = new XObject[Ancestors.Length - count];
            Array.Copy(Ancestors, newAncestors, newAncestors.Length);
            return Clone(newAncestors);
        }

        protected virtual NodeChange Clone(XObject[] ancestors)
        {
            return new NodeChange(ChangedNode, Type) { Ancestors = ancestors };
        }
	}
}
