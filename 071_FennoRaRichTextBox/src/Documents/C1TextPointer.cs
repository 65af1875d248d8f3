using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Documents;

namespace FennoRa.RichTextBox.Documents
{
	/// <summary>
	/// Represents a position in content.
	/// </summary>
	[DebuggerDisplay("{_element}, {_offset}")]
	public class C1TextPointer : System.IComparable<C1TextPointer>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="C1TextPointer"/> class.
		/// </summary>
		/// <param name="element">Rich text box element.</param>
		/// <param name="offset">Offset within the element.</param>
		/// <param name="logicalDirection">Logical direction.</param>
		public C1TextPointer(C1TextElement element, int offset, LogicalDirection logicalDirection)
		{
			// The generation is captured at construction so that Update can later replay every
			// edit transform made after this point.
			_element = element;
			_offset = offset;
			LogicalDirection = logicalDirection;
			_generation = _element.LastGeneration;
		}

		/// <summary>
		///  Initializes a new instance of the <see cref="C1TextPointer"/> class. 
		/// </summary>
		/// <param name="element">Rich text box element.</param>
		/// <param name="offset">Offset within the element.</param>
		public C1TextPointer(C1TextElement element, int offset) : this(element, offset, LogicalDirection.Forward)
		{
		}

		/// <summary>
		///  Initializes a new instance of the <see cref="C1TextPointer"/> class. 
		/// </summary>
		/// <param name="position">An object to copy.</param>
		public C1TextPointer(C1TextPointer position)
			: this(position.Element, position.Offset, position.LogicalDirection)
		{
			IsHyperlinkPosition = position.IsHyperlinkPosition;
		}

		/// <summary>
		/// Compares two <see cref="C1TextPointer"/> objects. 
		/// </summary>
		/// <param name="other">The object to compare with the current instance.</param>
		/// <returns>A value that indicates the relative order of the objects being compared.</returns>
		public int CompareTo(C1TextPointer other)
		{
			// Same element: offsets are directly comparable without walking the tree.
			if (Element == other.Element)
			{
				return Offset.CompareTo(other.Offset);
			}
			// Each list runs from the pointer's own element up to the root, so the last entry is
			// the document root.
			var parentsA = new List<C1TextElement>();
			var parentsB = new List<C1TextElement>();
			parentsA.Add(Element);
			parentsB.Add(other.Element);
			Element.AddParents(parentsA);
			other.Element.AddParents(parentsB);
			// Different roots mean the pointers live in different trees and have no order.
			if (parentsA[parentsA.Count - 1] != parentsB[parentsB.Count - 1])
			{
				throw new System.ArgumentException("Argument not in the same document.", "other");
			}
			// Walk down from the root while both chains agree; i ends at the depth of the deepest
			// common ancestor.
			var i = 0;
			while (i + 1 < parentsA.Count &&
			       i + 1 < parentsB.Count &&
			       parentsA[parentsA.Count - i - 2] == parentsB[parentsB.Count - i - 2])
			{
				i++;
			}
			// Keys live in the common ancestor's coordinates. A child at index k becomes 2k+1 and
			// a plain offset k becomes 2k, so a position inside child k sorts after offset k and
			// before offset k+1. Example: offset 3 gives 6 and child 2 gives 5, so the child sorts
			// first.
			var keyA = i + 1 < parentsA.Count
			           	? (parentsA[parentsA.Count - i - 2].Index << 1) | 1
			           	: Offset << 1;
			var keyB = i + 1 < parentsB.Count
			           	? (parentsB[parentsB.Count - i - 2].Index << 1) | 1
			           	: other.Offset << 1;
			return keyA.CompareTo(keyB);
		}

		/// <summary>
		/// Determines whether the specified <see cref="C1TextPointer"/> is equal to the current <see cref="C1TextPointer"/>. 
		/// </summary>
		/// <param name="obj">The object to compare with the current object. </param>
		/// <returns>True if the specified object is equal to the current object; otherwise false.</returns>
		public override bool Equals(object obj)
		{
			var m = obj as C1TextPointer;
			// The cast to object keeps the null test from calling the overloaded == again.
			return (object)m != null && m == this;
		}

		/// <summary>
		/// Returns the hash code for this instance.
		/// </summary>
		/// <returns>Hash code for this instance.</returns>
		public override int GetHashCode()
		{
			// Built from the same two values that == compares, so equal pointers hash alike.
			return Element.GetHashCode() + Offset.GetHashCode();
		}

		/// <summary>
		/// Equality operator (==) for <see cref="C1TextPointer"/> objects.
		/// </summary>
		/// <param name="pointer1">One <see cref="C1TextPointer"/> object to test.</param>
		/// <param name="pointer2">The other <see cref="C1TextPointer"/> object to test.</param>
		/// <returns>true if the two <see cref="C1TextPointer"/> objects are equal; otherwise, false.</returns>
		public static bool operator ==(C1TextPointer pointer1, C1TextPointer pointer2)
		{
			// Equality ignores LogicalDirection and IsHyperlinkPosition; only element and offset
			// count.
			return ((object)pointer1 == null && (object)pointer2 == null) ||
			       ((object)pointer1 != null
			        && (object)pointer2 != null
			        && pointer1.Element == pointer2.Element
			        && pointer1.Offset == pointer2.Offset);
		}

		/// <summary>
		/// Inequality operator (!=) for <see cref="C1TextPointer"/> objects.
		/// </summary>
		/// <param name="pointer1">One <see cref="C1TextPointer"/> object to test.</param>
		/// <param name="pointer2">The other <see cref="C1TextPointer"/> object to test.</param>
		/// <returns>True if the two <see cref="C1TextPointer"/> objects are not equal; otherwise, false.</returns>
		public static bool operator !=(C1TextPointer pointer1, C1TextPointer pointer2)
		{
			return !(pointer1 == pointer2);
		}

		/// <summary>
		/// "Less than" operator (&lt;) for <see cref="C1TextPointer"/> objects. 
		/// </summary>
		/// <param name="pointer1">One <see cref="C1TextPointer"/> object.</param>
		/// <param name="pointer2">The other <see cref="C1TextPointer"/> object.</param>
		/// <returns>True if the first object is less than the second object; otherwise, false.</returns>
		public static bool operator <(C1TextPointer pointer1, C1TextPointer pointer2)
		{
			// CompareTo dereferences its receiver, so a null left operand throws here.
			return pointer1.CompareTo(pointer2) < 0;
		}

		/// <summary>
		/// "Greater than" operator (&gt;) for <see cref="C1TextPointer"/> objects. 
		/// </summary>
		/// <param name="pointer1">One <see cref="C1TextPointer"/> object.</param>
		/// <param name="pointer2">The other <see cref="C1TextPointer"/> object.</param>
		/// <returns>True if the first object is greater than the second object; otherwise, false.</returns>
		public static bool operator >(C1TextPointer pointer1, C1TextPointer pointer2)
		{
			return pointer1.CompareTo(pointer2) > 0;
		}

		/// <summary>
		/// "Less than or equal to" operator (&lt;=) for <see cref="C1TextPointer"/> objects.
		/// </summary>
		/// <param name="pointer1">One <see cref="C1TextPointer"/> object.</param>
		/// <param name="pointer2">The other <see cref="C1TextPointer"/> object.</param>
		/// <returns>True if the first object is less than or equal to the second object; otherwise, false.</returns>
		public static bool operator <=(C1TextPointer pointer1, C1TextPointer pointer2)
		{
			return pointer1.CompareTo(pointer2) <= 0;
		}

		/// <summary>
		/// "Greater than or equal to" operator (&gt;=) for <see cref="C1TextPointer"/> objects.
		/// </summary>
		/// <param name="pointer1">One <see cref="C1TextPointer"/> object.</param>
		/// <param name="pointer2">The other <see cref="C1TextPointer"/> object.</param>
		/// <returns>True if the first object is greater than or equal to the second object; otherwise, false.</returns>
		public static bool operator >=(C1TextPointer pointer1, C1TextPointer pointer2)
		{
			return pointer1.CompareTo(pointer2) >= 0;
		}

		/// <summary>
		/// Gets the element that contains the position.
		/// </summary>
		public C1TextElement Element
		{
			get
			{
				// Every read goes through Update so the pointer follows edits made since it was
				// created.
				Update();
				return _element;
			}
		}

		/// <summary>
		/// Gets the offset of the pointer within the element.
		/// </summary>
		public int Offset
		{
			get
			{
				Update();
				return _offset;
			}
		}

		/// <summary>
		/// Gets a value describing whether <see cref="C1TextPointer"/> moves forward or backward.
		/// </summary>
		public LogicalDirection LogicalDirection { get; internal set; }

		/// <summary>
		/// Passed to the transform in Update; it decides which side of an insertion at this exact
		/// spot the pointer ends up on.
		/// </summary>
		internal bool InsertBefore { get; set; }

		internal bool IsHyperlinkPosition { get; set; }

		/// <summary>
		/// Gets position at specific offset before or after the current position.
		/// </summary>
		/// <param name="offset">
		/// A positive or negative integer that tells how far from the current position a new position should be.
		/// </param>
		/// <param name="tagFilter">A callback with filter for tags.</param>
		/// <returns>A new position that represents the moved position.</returns>
		public C1TextPointer GetPositionAtOffset(int offset, System.Predicate<Tag> tagFilter)
		{
			// Position of the result
			var result = new C1TextPointer(Element, Offset);

			// Handling forwards movement
			while (offset > 0)
			{
				// At an element end, leaving it costs one step unless the filter hides the end
				// tag.
				if (result == result.Element.ContentEnd) // for element end - we need to move to parent
				{
					if (result.Element.Parent != null)
					{
						if (tagFilter == null || !tagFilter(result.Element.EndTag))
						{
							offset--;
						}
						// Why "result.Element.Index + 1"?:
						// moving between element boundary is like using invisible characters,
						// so we need to go to prefectly deterministic position
						result = new C1TextPointer(result.Element.Parent, result.Element.Index + 1);
					}
					else
					{
						// Moving past the root's end returns null, not a clamped pointer.
						return null;
					}
				}
				else if (result.Element.Children.Count > result.Offset)
				{
					// An offset that indexes a child means the next symbol is that child's start
					// tag, so step into it.
					result = result.Element.Children[result.Offset].ContentStart;
					if (tagFilter == null || !tagFilter(result.Element.StartTag))
					{
						offset--;
					}
				}
				else
				{
					// Leaf text is skipped in bulk, capped both by the remaining count and by the
					// element's end.
					var partialOffset = System.Math.Min(result.Element.ContentEnd.Offset - result.Offset, offset);
					result._offset += partialOffset;
					offset -= partialOffset;
				}
			}

			// Handling backwards movement
			while (offset < 0)
			{
				// Mirror of the forward case: leaving through the start tag lands just before this
				// element in its parent.
				if (result == result.Element.ContentStart) // for element start - we need to move to parent
				{
					if (result.Element.Parent != null)
					{
						if (tagFilter == null || !tagFilter(result.Element.StartTag))
						{
							offset++;
						}
						// Why "result.Element.Index"?:
						// moving between element boundary is like using invisible characters,
						// so we need to go to prefectly deterministic position
						result = new C1TextPointer(result.Element.Parent, result.Element.Index);
					}
					else
					{
						// Moving before the root's start returns null.
						return null;
					}
				}
				else if (result.Element.Children.Count > result.Offset - 1)
				{
					result = result.Element.Children[result.Offset - 1].ContentEnd;
					if (tagFilter == null || !tagFilter(result.Element.EndTag))
					{
						offset++;
					}
				}
				else
				{
					// Move back over leaf content in one jump, stopping at ContentStart or when
					// the count runs out.
					var partialOffset = System.Math.Min(result.Offset - result.Element.ContentStart.Offset, -offset);
					result._offset -= partialOffset;
					offset += partialOffset;
				}
			}

			return result;
		}

		/// <summary>
		/// Advances this position the specified number of characters, as measured by the text content it encapsulates.
		/// </summary>
		/// <param name="offset">
		/// A positive or negative integer that tells how far from the current position a new position should be.
		/// This offset is interpreted according to the text content.
		/// </param>
		/// <returns>A new position that represents the moved position.</returns>
		public C1TextPointer GetPositionAtOffset(int offset)
		{
			return GetPositionAtOffset(offset, null);
		}

		/// <summary>
		/// Gets the count of text positions that separate the two specified pointer object positions and
		/// that are of the <see cref="System.Windows.Documents.LogicalDirection"/> either before or after a character.
		/// </summary>
		/// <param name="position">A second text pointer position.</param>
		/// <param name="tagFilter">A callback with filter for tags.</param>
		/// <returns>The offset count of positions in arithmetical form.</returns>
		public int GetOffsetToPosition(C1TextPointer position, System.Predicate<Tag> tagFilter)
		{
			// The walk below always runs forward from the smaller pointer; sign restores the
			// direction.
			var compareResult = CompareTo(position);
			C1TextPointer first, last;
			var sign = 1;
			if (compareResult < 0)
			{
				first = this;
				last = position;
			}
			else if (compareResult > 0)
			{
				first = position;
				last = this;
				sign = -1;
			}
			else
			{
				return 0;
			}
			// Enumerating from one position to another, 
			// creating the offset in characters numbers.
			var result = 0;
			var pointer = first;
			while (pointer != last)
			{
				// Inside a leaf the characters are counted in bulk up to the target or to the
				// leaf's end.
				if (pointer.Element.IsLeaf && pointer != pointer.Element.ContentEnd)
				{
					if (last.Element == pointer.Element)
					{
						result += last.Offset - pointer.Offset;
						pointer = last;
					}
					else
					{
						result += pointer.Element.ContentEnd.Offset - pointer.Offset;
						pointer = pointer.Element.ContentEnd;
					}
				}
				else
				{
					// Each tag step counts as one position unless the filter excludes that tag.
					if (tagFilter == null || !tagFilter(pointer.GetSymbol(LogicalDirection.Forward) as Tag))
					{
						result++;
					}
					pointer = pointer.GetPositionAtOffset(1);
				}
			}
			return result * sign;
		}

		/// <summary>
		/// Gets the count of text positions that separate the two specified pointer object positions.
		/// </summary>
		/// <param name="position">A second text pointer position.</param>
		/// <returns>The offset count of positions in arithmetical form.</returns>
		public int GetOffsetToPosition(C1TextPointer position)
		{
			return GetOffsetToPosition(position, null);
		}

		/// <summary>
		/// Enumerates positions in the specified direction, skipping the inside of surrogate pairs.
		/// </summary>
		/// <param name="dir">Logical direction.</param>
		/// <returns>An enumeration cursor for a sequential collection.</returns>
		public IEnumerable<C1TextPointer> Enumerate(LogicalDirection dir)
		{
			// Each step is one position, and the low half of a surrogate pair is never yielded, so
			// a pair is one stop.
			var offset = dir == LogicalDirection.Forward ? 1 : -1;
			var pointer = GetPositionAtOffset(offset);
			while (pointer != null)
			{
				if (pointer.Symbol is char && ((char)pointer.Symbol).IsLowSurrogate())
				{
					pointer = pointer.GetPositionAtOffset(offset);
				}
				else
				{
					yield return pointer;
					pointer = pointer.GetPositionAtOffset(offset);
				}
			}
		}

		/// <summary>
		/// Enumerates positions forward. Convenience wrapper around Enumerate(dir).
		/// </summary>
		/// <returns>An enumeration cursor for a sequential collection.</returns>
		public IEnumerable<C1TextPointer> Enumerate()
		{
			return Enumerate(LogicalDirection.Forward);
		}

		/// <summary>
		/// Gets an offset to <see cref="C1DocumentElement"/>. Returned value doesn't depend on format.
		/// </summary>
		public int TextOffset
		{
			// Tags that TextTagFilter matches are left out of the count, so formatting wrappers
			// don't change this value.
			get { return Element.Root.ContentStart.GetOffsetToPosition(this, C1TextRange.TextTagFilter); }
		}

		/// <summary>
		/// Gets whether position is on the start of the word.
		/// </summary>
		public bool IsWordStart
		{
			// Start means the content after is a word character and the content before is not.
			get { return IsWordBoundary(GetContent(LogicalDirection.Backward), GetContent(LogicalDirection.Forward)); }
		}

		/// <summary>
		/// Gets whether position is on the end of the word.
		/// </summary>
		public bool IsWordEnd
		{
			get { return IsWordBoundary(GetContent(LogicalDirection.Forward), GetContent(LogicalDirection.Backward)); }
		}

		/// <summary>
		/// Gets the character or symbol appending to the specified text position, in the specified <see cref="System.Windows.Documents.LogicalDirection"/>.
		/// </summary>
		/// <param name="direction">The <see cref="System.Windows.Documents.LogicalDirection"/> to use.</param>
		/// <returns>The character, tag or embedded element that is appending to the specified text position.</returns>
		public object GetSymbol(LogicalDirection direction)
		{
			// Backward looks at the symbol just before this position by stepping back one and
			// reading forward.
			var node = direction == LogicalDirection.Forward ? this : GetPositionAtOffset(-1);
			if (node == null)
			{
				// Stepping back from the document start returns null, so the root's start tag is
				// reported instead.
				return Element.StartTag;
			}
			if (node.Offset < node.Element.Children.Count)
			{
				return node.Element.Children[node.Offset].StartTag;
			}
			if (node == node.Element.ContentEnd)
			{
				return node.Element.EndTag;
			}
			return node.Element.GetContent(node.Offset);
		}

		/// <summary>
		/// Gets a character, tag, or embedded element that is appending to the <see cref="C1TextPointer"/> position.
		/// </summary>
		public object Symbol
		{
			get { return GetSymbol(LogicalDirection.Forward); }
		}

		/// <summary>
		/// Gets the character, tag, or embedded element that is prior to the <see cref="C1TextPointer"/> position.
		/// </summary>
		public object PreviousSymbol
		{
			get { return GetSymbol(LogicalDirection.Backward); }
		}

		/// <summary>
		/// Gets a value that determines whether to display the caret at the specified position.
		/// </summary>
		public bool IsCaretPosition
		{
			get
			{
				// Caret is allowed in an editable element whose neighbouring children are not
				// editable, at the end of a block ending in a hyperlink, or at offset 0 of a root
				// with no editable content.
				if (Editable(Element) && (
					Siblings.All(c => !Editable(c)) || // Consider hyperlinks as block-lvl
					this == Element.ContentEnd &&
					Element is C1Block && Element.Children.LastOrDefault() is C1Hyperlink) ||
					// Accept empty <body>
					Element.IsRoot && Offset == 0 && Element.EnumerateSubtree().All(c => !Editable(c)))
				{
					// don't allow the caret after a trailing line break
					if (!(this == Element.ContentEnd && object.Equals(PreviousSymbol, '\n')))
					{
						return !IsHyperlinkEnd;
					}
				}
				return false;
			}
		}

		private static bool Editable(C1TextElement e)
		{
			return e.IsEditable && e.Visibility == C1Visibility.Visible && !e.IsCollapsed;
		}

		private IEnumerable<C1TextElement> Siblings
		{
			get
			{
				// The child just before and the child just after the offset, when they exist.
				if (Offset > 0 && Element.Children.Count > 0)
				{
					yield return Element.Children[Offset - 1];
				}
				if (Offset < Element.Children.Count)
				{
					yield return Element.Children[Offset];
				}
			}
		}

		/// <summary>
		/// Gets the closest caret.
		/// </summary>
		public C1TextPointer ClosestCaret
		{
			get { return Closest(p => p.IsCaretPosition, (p1, p2) => p1.DistanceTo(p2)); }
		}

		/// <summary>
		/// Split <see cref="C1TextElement"/> at the specified <see cref="Offset"/>.
		/// </summary>
		/// <param name="splitEdges">True to split edge of the range.</param>
		/// <returns>A new <see cref="C1TextPointer"/> position.</returns>
		public C1TextPointer Split(bool splitEdges)
		{
			return Element.Split(Offset, splitEdges);
		}

		/// <summary>
		/// Split <see cref="C1TextElement"/> at the specified <see cref="Offset"/>. 
		/// </summary>
		/// <returns>A new <see cref="C1TextPointer"/> position.</returns>
		public C1TextPointer Split()
		{
			return Element.Split(Offset);
		}

		internal IEnumerable<C1TextPointer> EnumerateCarets(LogicalDirection dir)
		{
			// dist adds up the distance from the starting position to the current candidate.
			var dist = 0;
			var prev = this;
			foreach (var next in Enumerate(dir).Where(p => p.IsCaretPosition))
			{
				var d = next.DistanceTo(prev);
				// Candidates at zero distance are the same visual spot and are merged. Going
				// backward, the last position of each run is reported once the next run begins.
				if (d != 0)
				{
					if (dir == LogicalDirection.Forward)
					{
						yield return next;
					}
					else if (dist > 0) // Skip if only first position
					{
						yield return prev;
					}
				}
				dist += d;
				prev = next;
			}
			// Report the final backward run, unless it is still the start.
			if (dir == LogicalDirection.Backward && prev != this)
			{
				yield return prev;
			}
		}

		internal bool IsPreferredCaretPosition
		{
			get
			{
				var caret = Enumerate(LogicalDirection.Backward).FirstOrDefault(p => p.IsCaretPosition);
				// Preferred when there is no earlier caret or the nearest earlier one is visually
				// apart.
				return caret == null || DistanceTo(caret) > 0;
			}
		}

		private bool IsChild(C1TextPointer child, C1TextElement parent)
		{
			// Starts at the child's own element, so a pointer directly in range counts as well as
			// one nested deeper inside it.
			for (var element = child.Element; element != null; element = element.Parent)
			{
				if (element == parent)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Gets the closest position, based on the specified filter.
		/// </summary>
		/// <param name="predicate">The filter.</param>
		/// <param name="distance">The distance function.</param>
		/// <param name="range">The range.</param>
		/// <returns>A new position that calculated by filter.</returns>
		public C1TextPointer Closest(System.Func<C1TextPointer, bool> predicate, System.Func<C1TextPointer, C1TextPointer, int> distance, C1TextElement range)
		{
			if (predicate(this))
				return this;

			C1TextPointer nextPosition = null, prevPosition = null;
			var nextPointers = Enumerate(LogicalDirection.Forward).Where(predicate);
			var prevPointers = Enumerate(LogicalDirection.Backward).Where(predicate);
			if (range != null)
			{
				foreach (var p in nextPointers)
				{
					if (IsChild(p, range))
					{
						nextPosition = p;
						break;
					}
				}
				foreach (var p in prevPointers)
				{
					if (IsChild(p, range))
					{
						prevPosition = p;
						break;
					}
				}
			}
			else
			{
				nextPosition = nextPointers.FirstOrDefault();
				prevPosition = prevPointers.FirstOrDefault();
			}

			if (prevPosition != null)
			{
				// On equal distances the earlier position wins.
				if (nextPosition == null || distance(prevPosition, this) <= distance(nextPosition, this))
					return prevPosition;
			}
			return nextPosition;
		}

		/// <summary>
		/// Gets the closest position, based on the specified filter.
		/// </summary>
		/// <param name="predicate">The filter.</param>
		/// <param name="distance">The distance functor.</param>
		/// <returns>A new position that calculated by filter.</returns>
		public C1TextPointer Closest(System.Func<C1TextPointer, bool> predicate, System.Func<C1TextPointer, C1TextPointer, int> distance)
		{
			return Closest(predicate, distance, null);
		}

		internal int DistanceTo(C1TextPointer position)
		{
			// Only block tags count toward distance, so inline formatting boundaries are zero
			// width.
			return System.Math.Abs(GetOffsetToPosition(position, tag => !(tag.Element is C1Block)));
		}

		private static bool IsWordBoundary(object outside, object inside)
		{
			if (inside is char)
			{
				if (char.IsWhiteSpace((char)inside) || char.IsLetterOrDigit((char)inside) || char.IsSurrogate((char)inside))
				{
					// A boundary needs a word character inside and a non-word (or non-character)
					// symbol outside. Surrogates count as word characters.
					return (!(outside is char) || (!char.IsLetterOrDigit((char)outside) && !char.IsSurrogate((char)outside))) &&
						   (char.IsLetterOrDigit((char)inside) || char.IsSurrogate((char)inside));
				}
			}
			// Tags, embedded objects and null inside always count as a boundary.
			return true;
		}

		internal object GetContent(LogicalDirection dir)
		{
			var positions = Enumerate(dir);
			if (dir == LogicalDirection.Forward)
			{
				// Forward content includes the symbol at this position itself; Enumerate starts
				// one step further on.
				positions = new[] { this }.Concat(positions);
			}
			foreach (var position in positions)
			{
				var symbol = position.Symbol;
				var tag = symbol as Tag;
				// Inline tags are skipped; block tags stop the search and act as a separator.
				if (symbol != null && (tag == null || tag.Element is C1Block))
				{
					return symbol;
				}
			}
			return null;
		}

		internal void Update()
		{
			// Fast path: no edits since the last update.
			if (_generation.Transform == null)
			{
				return;
			}
			var uniqueId = _element.UniqueId;
			// Replay each transform in order, tracking the element by unique id because the
			// element object may be replaced.
			while (_generation.Transform != null)
			{
				_generation.Transform.Transform(ref uniqueId, ref _offset, InsertBefore);
				_generation = _generation.Transform.Next;
			}
			if (uniqueId != _element.UniqueId)
			{
				_element = _generation.Root.FindUniqueId(uniqueId);
			}
		}

		internal bool IsHyperlinkEnd
		{
			get
			{
				// Climbs out of nested inline ends; a hyperlink anywhere on that path makes this a
				// hyperlink end.
				for (var parent = this; parent == parent.Element.ContentEnd && parent.Element is C1Inline; parent = parent.GetPositionAtOffset(1))
				{
					if (parent.Element is C1Hyperlink)
						return true;
				}
				return false;
			}
		}

		internal bool IsHyperlinkStart
		{
			get
			{
				for (var parent = this; parent == parent.Element.ContentStart && parent.Element is C1Inline; parent = parent.GetPositionAtOffset(-1))
				{
					if (parent.Element is C1Hyperlink)
						return true;
				}
				return false;
			}
		}

		private C1TextElement _element;
		private int _offset;
		private TextGeneration _generation;
	}
}
