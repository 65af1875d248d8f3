/*
 * Merges a batch of node changes so each node reports only its net effect. Changes that cancel
 * out, or that fall inside subtrees added or removed in the same batch, are dropped. Collapse
 * feeds changes into one set until a Reset appears, flushes what it has merged, passes the Reset
 * on and carries on. Each node's entry holds up to two changes: a remove plus a re-add forms a
 * move, and a name change pairs with a value change. Entries are sorted so that removals nested
 * under another removal come after the rest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace C1.LiveLinq.LiveViews.Xml
{
	internal class NodeChangeSet
	{
		/// <summary>
		/// Maps a single change type to its merged type. Reset has no counterpart and throws, so
		/// Collapse must handle Reset before calling AddChange.
		/// </summary>
		private static ChangeTypeEx Extend(NodeChangeType changeType)
		{
			switch (changeType)
			{
				case NodeChangeType.Add: return ChangeTypeEx.Add;
				case NodeChangeType.Name: return ChangeTypeEx.Name;
				case NodeChangeType.Value:  return ChangeTypeEx.Value;
				case NodeChangeType.Remove: return ChangeTypeEx.Remove;
				default: throw new ArgumentOutOfRangeException("changeType");
			}
		}

		private readonly Dictionary<XObject, ChangeEntry> _changes = new Dictionary<XObject, ChangeEntry>();

		/// <summary>
		/// Merged state for one node. Change is always emitted, followed by SecondChange when set.
		/// AncestorRemoveChange points to the removal of an enclosing node and is used only for
		/// ordering.
		/// </summary>
		private class ChangeEntry : IComparable<ChangeEntry>
		{
			public NodeChange Change, SecondChange;
			public ChangeTypeEx Type;
			public ChangeEntry AncestorRemoveChange;

			public bool NodeIsNew
			{
				get { return Type == ChangeTypeEx.Add || Type == ChangeTypeEx.Move; }
			}

			/// <summary>
			/// Entries not under a removed ancestor sort first. Entries under one come after them,
			/// ordered by that ancestor's own entry.
			/// </summary>
			public int CompareTo(ChangeEntry other)
			{
				if (AncestorRemoveChange == null) return other.AncestorRemoveChange == null ? 0 : 1;
				if (other.AncestorRemoveChange == null) return -1;
				return AncestorRemoveChange.CompareTo(other.AncestorRemoveChange);
			}
		}
		
		public void AddChange(NodeChange change)
		{
            // A change inside a node that was added or moved in this batch is dropped, because
            // that node's add already brings its content.
            if (_changes.Count > 0)
            {
                ChangeEntry newNodeAncestor;
                foreach (var ancestor in change.Ancestors)
                    if (_changes.TryGetValue(ancestor, out newNodeAncestor) && newNodeAncestor.NodeIsNew)
                        return;
            }
			ChangeEntry entry;
			// On the first change for a node the change is stored as is. A removal also folds away
			// any changes already recorded inside the removed subtree.
			if (!_changes.TryGetValue(change.ChangedNode, out entry))
			{
				entry = new ChangeEntry() {Change = change, Type = Extend(change.Type)};
				if (change.Type == NodeChangeType.Remove)
					RemoveSubchanges(change.ChangedNode, entry);
				_changes.Add(change.ChangedNode, entry);
				return;
			}

			switch (change.Type)
			{
				case NodeChangeType.Add:
					AddAddition(entry, change);
					break;
				case NodeChangeType.Value:
					AddValueChange(entry, change);
					break;
				case NodeChangeType.Name:
                    AddNameChange(entry, change as NameChange);
					break;
				case NodeChangeType.Remove:
					AddRemove(entry, change);
					break;
			}
		}

		/// <summary>
		/// A remove followed by an add becomes a move, emitted as the remove and then the add. An
		/// add on any other kind of entry is ignored.
		/// </summary>
		private static void AddAddition(ChangeEntry entry, NodeChange change)
		{
			switch (entry.Type)
			{
				case ChangeTypeEx.Remove:
					entry.SecondChange = change;
					entry.Type = ChangeTypeEx.Move;
					break;
			}
		}

		/// <summary>
		/// A value change joins a name-only entry as NameAndValue. On any other kind of entry it is
		/// ignored.
		/// </summary>
		private static void AddValueChange(ChangeEntry entry, NodeChange change)
		{
			switch (entry.Type)
			{
				case ChangeTypeEx.Name:
					entry.SecondChange = change;
					entry.Type = ChangeTypeEx.NameAndValue;
					break;
			}
		}

        /// <summary>
        /// Successive renames collapse into one rename from the first old name to the latest new
        /// name, kept ahead of any value change. If the node returns to its first name, the rename
        /// cancels. For example, a to b and then b to a leaves nothing for a name-only entry, and
        /// only the value change for a NameAndValue entry.
        /// </summary>
        private void AddNameChange(ChangeEntry entry, NameChange change)
		{
			switch (entry.Type)
			{
				case ChangeTypeEx.Value:
					entry.SecondChange = entry.Change;
					entry.Change = change;
					entry.Type = ChangeTypeEx.NameAndValue;
					break;
				case ChangeTypeEx.Name:
				case ChangeTypeEx.NameAndValue:
					{
                        var prev = entry.Change as NameChange;
						if (prev.OldName == change.NewName)
						{
							if (entry.Type == ChangeTypeEx.Name)
								_changes.Remove(change.ChangedNode);
							else
							{
								entry.Change = entry.SecondChange;
								entry.SecondChange = null;
								entry.Type = ChangeTypeEx.Value;
							}
						}
						else
						{
                            entry.Change = new NameChange(change.ChangedNode) { OldName = prev.OldName, NewName = change.NewName, Ancestors = change.Ancestors };
						}
					}
					break;
			}
		}

		private static bool IsDescendantOf(NodeChange changedNodeInfo, XObject ancestor)
		{
			return Array.IndexOf(changedNodeInfo.Ancestors, ancestor) != -1;
		}
		
		/// <summary>
		/// Removing a node added or moved in this batch deletes its entry outright. Removing one
		/// that only changed name or value turns the entry into a plain remove. In both cases,
		/// changes recorded inside it are then merged away. A repeated remove is ignored.
		/// </summary>
		private void AddRemove(ChangeEntry entry, NodeChange change)
		{
			switch (entry.Type)
			{
				case ChangeTypeEx.Add:
				case ChangeTypeEx.Move:
					_changes.Remove(change.ChangedNode);
					break;
				case ChangeTypeEx.Value:
				case ChangeTypeEx.Name:
				case ChangeTypeEx.NameAndValue:
					entry.Change = change;
					entry.SecondChange = null;
					entry.Type = ChangeTypeEx.Remove;
					break;
				default:
					return;
			}
			RemoveSubchanges(change.ChangedNode, entry);
		}

		/// <summary>
		/// Nested removals are kept but tagged to sort after this one, and other nested changes are
		/// dropped. A move wholly inside the subtree is dropped. A move into it becomes a remove
		/// from its old place. A move out of it is kept and tagged. Keys are gathered first because
		/// the dictionary cannot change while it is being enumerated.
		/// </summary>
		private void RemoveSubchanges(XObject ancestor, ChangeEntry entry)
		{
			List<XObject> pendingDispose = new List<XObject>();
			foreach (var keyValue in _changes)
			{
				var ch = keyValue.Value;
				bool changeIsDescendant = IsDescendantOf(ch.Change, ancestor);
				switch (ch.Type)
				{
					case ChangeTypeEx.Remove:
						if (changeIsDescendant)
							ch.AncestorRemoveChange = entry;
						break;
					case ChangeTypeEx.Move:
						var rc = changeIsDescendant;
						var aiwInTarget = IsDescendantOf(ch.SecondChange, ancestor);
						if (aiwInTarget && changeIsDescendant != false)
							pendingDispose.Add(keyValue.Key);
						else if (aiwInTarget)
						{
							ch.SecondChange = null;
							ch.Type = ChangeTypeEx.Remove;
						}
						else if (rc)
							ch.AncestorRemoveChange = entry;
						break;
					default:
						if (changeIsDescendant)
							pendingDispose.Add(keyValue.Key);
						break;
				}
			}
			foreach (XObject xn in pendingDispose)
				_changes.Remove(xn);
		}

		// Merging changes is necessary to avoid redundant events.
		// Example changes: Add a; Add Ab; Remove Abc; Add Abd; Remove a; Remove Abd <= Don't fire add events for Abd!
		private enum ChangeTypeEx { Add, Remove, Move, Value, Name, NameAndValue }
		
		/// <summary>
		/// Snapshots and clears the set before yielding, so the same set keeps collecting the
		/// changes that follow a Reset.
		/// </summary>
		private static IEnumerable<NodeChange> Flush(NodeChangeSet set)
		{
			var pending = set._changes.Values.ToArray();
			set._changes.Clear();
			Array.Sort(pending);
			foreach (var item in pending)
			{
				yield return item.Change;
				if (item.SecondChange != null) yield return item.SecondChange;
			}
		}

		/// <summary>
		/// Lazily merges a sequence of changes. A Reset splits the sequence into runs that are
		/// merged separately. For example, Value x, Reset, Remove x yields all three, because
		/// nothing merges across the Reset.
		/// </summary>
		public static IEnumerable<NodeChange> Collapse(IEnumerable changes)
		{
			var xn = new NodeChangeSet();
			foreach (NodeChange change in changes)
			{
				if (change.Type == NodeChangeType.Reset)
				{
					foreach (var merged in Flush(xn))
						yield return merged;
					yield return change;
					continue;
				}
				xn.AddChange(change);
			}
			// The final run is emitted in the same sorted order as Flush.
			var items = xn._changes.Values.ToArray();
			Array.Sort(items);
			foreach (var item in items)
			{
				yield return item.Change;
				if (item.SecondChange != null) yield return item.SecondChange;
			}
		}
	}
}
