/*
 * Records a rename of a node with the name before and after it. Annotation sets OldName when the
 * change starts and NewName once it completes.
 */
using System.Text;
using System.Linq;
using System.Xml.Linq;

namespace C1.LiveLinq.LiveViews.Xml
{
    internal class NameChange : NodeChange
    {
        public NameChange(XObject changedNode) : base(changedNode, NodeChangeType.Name) {}

        public XName NewName;
        public XName OldName;

        protected override void AppendAdditionalInfo(StringBuilder sb)
        {
            sb.Append("; New name = ").Append(NewName).Append("; Old name = ").Append(OldName);
        }

        /// <summary>
        /// Copies both names, so CutAncestors keeps them when it trims the ancestor chain.
        /// </summary>
        protected override NodeChange Clone(XObject[] ancestors)
        {
            return new NameChange(ChangedNode) { NewName = NewName, OldName = OldName, Ancestors = ancestors };
        }
    }
}
