using System.Collections.Generic;
using System.Linq;

#if FENNORA
namespace FennoRa.RichTextBox.Documents
#else
namespace C1.Phone.RichTextBox.Documents
#endif
{
	internal abstract class TextTransform
	{
		public TextGeneration Next;
		protected bool Merged;

		public abstract void Transform(ref int elementId, ref int offset, bool insertBefore);
	}

	internal sealed class InsertTransform : TextTransform
	{
		private int _elementId;
		private int _index;
		private int _count;

		public InsertTransform(C1TextElement el, int index, int count)
		{
			_elementId = el.UniqueId;
			_index = index;
			_count = count;
		}

		public override void Transform(ref int elementId, ref int offset, bool insertBefore)
		{
			// Adjacent inserts into the same element are folded into this one, once, the first
			// time a position is mapped. A later insert merges only if it starts inside or right
			// at the end of this range, e.g. index 4, count 3 absorbs an insert at 4 to 7.
			while (!Merged && Next.Transform != null)
			{
				var child = Next.Transform as InsertTransform;
				if (child != null && child._elementId == this._elementId &&
					child._index >= this._index && child._index <= this._index + this._count)
				{
					this._count += child._count;
					// Skipping the absorbed step keeps its count from being applied twice as the
					// chain is walked.
					this.Next = child.Next;
				}
				else
				{
					// Merging stops at the first step that cannot be folded, and is never retried
					// for this instance.
					this.Merged = true;
				}
			}

			if (elementId == _elementId)
			{
				// A position exactly at the insert point moves past the new text only when
				// insertBefore is set. With index 5 and count 3, offset 5 becomes 8 if
				// insertBefore is set and stays 5 otherwise.
				offset = insertBefore
					? offset + (offset >= _index ? _count : 0)
					: offset + (offset > _index ? _count : 0);
			}
		}
	}

	internal sealed class RunRemoveTransform : TextTransform
	{
		private int _elementId;
		private int _index;
		private int _count;

		public RunRemoveTransform(C1TextElement el, int index, int count)
		{
			_elementId = el.UniqueId;
			_index = index;
			_count = count;
		}

		public override void Transform(ref int elementId, ref int offset, bool insertBefore)
		{
			if (elementId == _elementId)
			{
				// Positions before the removed range stay put, positions inside it collapse to its
				// start, and positions after it shift back by count. With index 2 and count 3,
				// offset 4 becomes 2 and offset 7 becomes 4.
				offset -= System.Math.Max(System.Math.Min(offset - _index, _count), 0);
			}
		}
	}

	internal sealed class RemoveTransform : TextTransform
	{
		private int _elementId;
		private int _index;
		private int _count;
		private List<int> _childrenIds;

		public RemoveTransform(C1TextElement el, int index, int count, IEnumerable<C1TextElement> removedEls)
		{
			_elementId = el.UniqueId;
			_index = index;
			_count = count;
			_childrenIds = removedEls.Select(e => e.UniqueId).ToList();
		}

		public override void Transform(ref int elementId, ref int offset, bool insertBefore)
		{
			if (elementId == _elementId)
			{
				offset -= System.Math.Max(System.Math.Min(offset - _index, _count), 0);
				return;
			}

			// A position inside a removed child element is moved to the removal point in this
			// element.
			foreach (int childrenId in _childrenIds)
			{
				if (childrenId == elementId)
				{
					elementId = _elementId;
					offset = _index;
					break;
				}
			}
		}
	}

	internal sealed class RunResetTransform : TextTransform
	{
		private int _elementId;
		private int _count;

		public RunResetTransform(C1TextElement el, int count)
		{
			_elementId = el.UniqueId;
			_count = count;
		}

		public override void Transform(ref int elementId, ref int offset, bool insertBefore)
		{
			if (elementId == _elementId)
			{
				// After a reset the position snaps to one end of the run: the new end when
				// insertBefore is set, else the start.
				offset = insertBefore ? _count : 0;
			}
		}
	}

	internal sealed class UngroupTransform : TextTransform
	{
		private int _elementId;
		private int _parentId;
		private int _index;
		private int _count;

		public UngroupTransform(C1TextElement el, C1TextElement parent, int index, int count)
		{
			_elementId = el.UniqueId;
			_parentId = parent.UniqueId;
			_index = index;
			_count = count;
		}

		public override void Transform(ref int elementId, ref int offset, bool insertBefore)
		{
			// A position in the ungrouped element becomes a position in the parent, offset by
			// where its children now begin.
			if (elementId == _elementId)
			{
				elementId = _parentId;
				offset += _index;
			}
			else if (elementId == _parentId)
			{
				// The element took one slot in the parent and is replaced by count children, so
				// later slots shift by count - 1.
				offset = offset > _index ? offset + _count - 1 : offset;
			}
		}
	}

	internal sealed class ReplaceTransform : TextTransform
	{
		private int _elementId;
		private int _index;
		private List<int> _childrenIds;

		public ReplaceTransform(C1TextElement el, int index, IEnumerable<C1TextElement> els)
		{
			_elementId = el.UniqueId;
			_index = index;
			_childrenIds = els.Select(e => e.UniqueId).ToList();
		}

		public override void Transform(ref int elementId, ref int offset, bool insertBefore)
		{
			if (elementId == _elementId)
			{
				// Both edges of the replaced slot map to one side of it, chosen by insertBefore.
				offset = offset == _index || offset == _index + 1
					? insertBefore ? _index + 1 : _index
					: offset;
				return;
			}

			foreach (int childrenId in _childrenIds)
			{
				if (childrenId == elementId)
				{
					elementId = _elementId;
					// A position in a child of the replacement lands at the slot edge in this
					// element, chosen like the edge case above.
					offset = insertBefore ? _index + 1 : _index;
					break;
				}
			}
		}
	}

	internal sealed class SplitTransform : TextTransform
	{
		private int _elementId;
		private int _parentId;
		private int _newElementId;
		private int _index;
		private int _elementIndex;

		public SplitTransform(C1TextElement el, C1TextElement newElement, C1TextElement parent, int index, int elementIndex)
		{
			_elementId = el.UniqueId;
			_newElementId = newElement.UniqueId;
			_parentId = parent.UniqueId;
			_index = index;
			_elementIndex = elementIndex;
		}

		public override void Transform(ref int elementId, ref int offset, bool insertBefore)
		{
			if (elementId == _elementId)
			{
				// A position exactly at the split point moves into the new element only when
				// insertBefore is set. Otherwise it stays at the end of the original element.
				if (offset > _index || (offset == _index && insertBefore != false))
				{
					elementId = _newElementId;
					offset -= _index;
				}
			}
			else if (elementId == _parentId && offset > _elementIndex)
			{
				// The new element occupies the slot after the split element, so later slots in the
				// parent move up by one.
				offset += 1;
			}
		}
	}

	internal sealed class GroupTransform : TextTransform
	{
		private int _elementId;
		private int _parentId;
		private int _index;
		private int _count;

		public GroupTransform(C1TextElement el, C1TextElement parent, int index, int count)
		{
			_elementId = el.UniqueId;
			_parentId = parent.UniqueId;
			_index = index;
			_count = count;
		}

		public override void Transform(ref int elementId, ref int offset, bool insertBefore)
		{
			if (elementId == _elementId)
			{
				int indexEnd = _index + _count;
				// The edges of the grouped range are inclusive on one side only, chosen by
				// insertBefore. This matches how InsertTransform treats a position at the insert
				// point.
				if ((insertBefore && offset >= _index && offset < indexEnd) || 
					(!insertBefore && offset > _index && offset <= indexEnd))
				{
					// The position moves into the new group, relative to the first grouped child.
					elementId = _parentId;
					offset -= _index;
				}
				else
				{
					// Positions after the range shift back because count slots collapse into a
					// single slot.
					offset = offset >= _index + _count ? offset - _count + 1 : offset;
				}
			}
		}
	}

	internal sealed class JoinTransform : TextTransform
	{
		private int _elementId;
		private int _parentId;
		private int _siblingId;
		private int _oldEnd;
		private int _elementIndex;

		public JoinTransform(C1TextElement el, C1TextElement parent, C1TextElement sibling, int oldEnd, int elementIndex)
		{
			_elementId = el.UniqueId;
			_parentId = parent.UniqueId;
			_siblingId = sibling.UniqueId;
			_oldEnd = oldEnd;
			_elementIndex = elementIndex;
		}

		public override void Transform(ref int elementId, ref int offset, bool insertBefore)
		{
			// The sibling's content is appended after the element's former end, so sibling offsets
			// are shifted by oldEnd.
			if (elementId == _siblingId)
			{
				elementId = _elementId;
				offset += _oldEnd;
			}
			else if (elementId == _parentId)
			{
				// The sibling's slot in the parent disappears. A position at that slot maps to the
				// join point, and later slots shift back by one.
				if (offset == _elementIndex + 1)
				{
					elementId = _elementId;
					offset = _oldEnd;
				}
				else if (offset > _elementIndex + 1)
				{
					offset -= 1;
				}
			}
		}
	}
}
