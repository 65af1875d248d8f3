using C1.LiveLinq.Debugging;
using System.Xml.Linq;
using System.Collections.Generic;
using C1.LiveLinq.DataStructures;

namespace C1.LiveLinq.LiveViews.Xml
{
	// Annotation providing some common functionality (like event handling for XObject) to all other annotations.
	internal class Annotation
	{
		public readonly XObject Node;
		internal int _loading;

		/// <summary>
		/// Changes captured in Changing are held per node until the matching Changed event pulls
		/// them back, so nested edits on different nodes stay paired.
		/// </summary>
		private Associations<XObject, NodeChange> _upcomingChanges = new Associations<XObject, NodeChange>();
		private WeakChangeEvent<NodeChange> _changeEvents;
		public object View;
		private bool _listening;

		public Annotation(XObject node)
		{
			this.Node = node;
		}

		public void BeginUpdate()
		{
			// Calls nest; only the outermost EndUpdate fires the single Reset.
			_loading++; // no events should by fired for single nodes if they are being updated globally.
		}

		public void EndUpdate()
		{
			// An unmatched EndUpdate is ignored so the counter never goes negative.
			if (_loading == 0) return;
			_loading--;
			if (_loading == 0 && _changeEvents != null)
				_changeEvents.Trigger(NodeChange.Reset);
		}

		[System.Diagnostics.Conditional("DEBUG")]
		private void AssertSingleAnnoitation()
		{
		}

		public WeakChangeEvent<NodeChange> ChangeEvents
		{
			get
			{
				// Reading this property is what first subscribes to the node's events, so nothing
				// is listened to until someone asks for change events.
				if (_changeEvents == null)
				{
					_changeEvents = new WeakChangeEvent<NodeChange>(Node);
					StartListening();
				}
				return _changeEvents;
			}
		}

		private void StartListening()
		{
			if (_listening) return;
			Node.Changing += Node_Changing;
			Node.Changed += Node_Changed;
			_listening = true;
		}

		private void Node_Changing(object sender, XObjectChangeEventArgs e)
		{
			// The change object is built before the edit so the old name and, for an add, the
			// ancestors can still be read.
			if (ChangeEvents.IsEmpty || _loading > 0) return;
			var node = sender as XObject;
			NodeChange change;
			if (e.ObjectChange == XObjectChange.Name)
			{
				change = new NameChange(node) { OldName = node.GetName() };
			}
			else
			{
				change = new NodeChange(node, e.ObjectChange.ToNodeChangeType());
				// A node being removed still has its parent at Changing time, so its ancestors are
				// taken here; for other changes they are taken after the edit.
				if (e.ObjectChange == XObjectChange.Remove) change.Ancestors = ObtainAncestors(node);
			}
			_upcomingChanges.Push(node, change);
		}

		private void Node_Changed(object sender, XObjectChangeEventArgs e)
		{
			if (ChangeEvents.IsEmpty || _loading > 0) return;
			var node = sender as XObject;
			var change = _upcomingChanges.Pull(node);
			if (e.ObjectChange == XObjectChange.Name)
			{
				var nameChange = change as NameChange;
				nameChange.NewName = node.GetName();
				// A rename to the same name raises no event.
				if (nameChange.OldName == nameChange.NewName) return;
			}
			// An added node has its parent only once Changed runs, so its ancestors come from where
			// the sender now sits relative to this node.
			if (e.ObjectChange != XObjectChange.Remove) change.Ancestors = ObtainAncestors(node);
			ChangeEvents.Trigger(change);
		}

		/// <summary>
		/// Returns the path from the node's parent up to and including the annotated node, nearest
		/// first; empty when the node is the annotated node itself.
		/// </summary>
		private XObject[] ObtainAncestors(XObject node)
		{
			if (node == Node) return EmptyArray<XObject>.Instance;
			List<XObject> ancestors = new List<XObject>();
			for (XContainer p = node.GetParent(); p != Node; p = p.GetParent())
				ancestors.Add(p);
			ancestors.Add(Node);
			return ancestors.ToArray();
		}
	}
}
