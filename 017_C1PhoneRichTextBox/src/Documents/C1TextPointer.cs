using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Documents;

namespace C1.Phone.RichTextBox.Documents {
    /// <summary>
    /// Specifies a position inside a document.
    /// </summary>
    [DebuggerDisplay("{_element}, {_offset}")]
    public class C1TextPointer : System.IComparable<C1TextPointer> {
        /// <summary>
        /// The element and offset are as of _generation; always read them through Element and
        /// Offset, which replay later edits first, except inside Update and when moving a freshly
        /// made local pointer.
        /// </summary>
        private C1TextElement _element;
        private int _offset;
        /// <summary>
        /// Marks which document state _element and _offset belong to; Update walks its Transform
        /// chain forward to the latest state.
        /// </summary>
        private TextGeneration _generation;
        /// <summary>
        /// Gets the position's parent element.
        /// </summary>
        public C1TextElement Element {
            get {
                this.Update();
                return _element;
            }
        }
        /// <summary>
        /// Gets the position's character offset.
        /// </summary>
        public int Offset {
            get {
                this.Update();
                return _offset;
            }
        }
        /// <summary>
        /// Gets the position's logical direction.
        /// </summary>
        public LogicalDirection LogicalDirection { get; internal set; }
        /// <summary>
        /// Passed to each transform in Update, so it decides which side of an insertion exactly at
        /// this offset the pointer ends up on.
        /// </summary>
        internal bool InsertBefore { get; set; }
        internal bool IsHyperlinkPosition { get; set; }

        /// <summary>
        /// Creates new text pointer.
        /// </summary>
        /// <param name="element">Element at which the new text pointer points.</param>
        /// <param name="offset">Offset within the element.</param>
        public C1TextPointer(C1TextElement element, int offset)
            : this(element, offset, System.Windows.Documents.LogicalDirection.Forward) {
        }

        /// <summary>
        /// Creates new text pointer.
        /// </summary>
        /// <param name="element">Element at which the new text pointer points.</param>
        /// <param name="offset">Offset within the element.</param>
        /// <param name="logicalDirection">The position's logical direction.</param>
        public C1TextPointer(C1TextElement element, int offset, LogicalDirection logicalDirection) {
            _element = element;
            _offset = offset;
            this.LogicalDirection = logicalDirection;
            // Captures the element's current generation, so the pointer stays valid only by being
            // updated from that point on.
            _generation = _element.LastGeneration;
        }
        /// <summary>
        /// Copies the updated element and offset of another pointer and its hyperlink flag;
        /// InsertBefore is not copied and starts false.
        /// </summary>
        public C1TextPointer(C1TextPointer position)
            : this(position.Element, position.Offset, position.LogicalDirection) {
            this.IsHyperlinkPosition = position.IsHyperlinkPosition;
        }

        /// <summary>
        /// Compares the position to another one.
        /// </summary>
        /// <param name="other">The text pointer to compare the position to.</param>
        /// <returns>A negative value if the position is in the document right before
        /// <paramref name="other"/>, zero if the two are equal, or a positive value if
        /// the position is right after <paramref name="other"/>.</returns>
        public int CompareTo(C1TextPointer other) {
            if (this.Element == other.Element)
                return this.Offset.CompareTo(other.Offset);

            // Build the trail from the element to the root.
            List<C1TextElement> element1 = new List<C1TextElement>();
            List<C1TextElement> element2 = new List<C1TextElement>();
            element1.Add(this.Element);
            element2.Add(other.Element);
            this.Element.AddParents(element1);
            other.Element.AddParents(element2);

            // Both trails end at their root; different roots mean the pointers are in different
            // documents and cannot be ordered.
            if (element1[element1.Count - 1] != element2[element2.Count - 1])
                throw new System.ArgumentException("Argument not in the same document.", "other");

            // Find the highest parent in common.
            int level = 0;
            // Walks down from the shared root while both trails still agree one level lower; level
            // ends at the depth of the deepest common ancestor.
            while (level + 1 < element1.Count && level + 1 < element2.Count && element1[element1.Count - level - 2] == element2[element2.Count - level - 2])
                level++;

            // Calculate the wanted values.
            int value1 = (level + 1 < element1.Count ? element1[element1.Count - level - 2].Index << 1 | 1 : this.Offset << 1);
            int value2 = (level + 1 < element2.Count ? element2[element2.Count - level - 2].Index << 1 | 1 : other.Offset << 1);
            return value1.CompareTo(value2);
        }
        /// <summary>
        /// Returns whether this instance is equal to another object.
        /// </summary>
        /// <param name="obj">The other object to test equality with.</param>
        /// <returns>True if the other object is equal; false otherwise.</returns>
        public override bool Equals(object obj) {
            var other = obj as C1TextPointer;
            // Delegates to operator ==, which compares element and offset only, not
            // LogicalDirection or the hyperlink flags.
            return other != null && other == this;
        }
        /// <summary>
        /// Calculates the hash value of this instance.
        /// </summary>
        /// <returns>A hash code for the instance.</returns>
        public override int GetHashCode() {
            // Uses the same element and offset as equality, so equal pointers hash alike.
            return Element.GetHashCode() + Offset.GetHashCode();
        }
        /// <summary>
        /// Tests two text pointers for equality.
        /// </summary>
        /// <param name="pointer1">The first text pointer to test.</param>
        /// <param name="pointer2">The second text pointer to test.</param>
        /// <returns>True if the text pointers are equal; false otherwise.</returns>
        public static bool operator ==(C1TextPointer pointer1, C1TextPointer pointer2) {
            // Two nulls are equal, one null is unequal; Element and Offset are read only after
            // both are known to be non-null.
            return (object.ReferenceEquals(pointer1, null) && object.ReferenceEquals(pointer2, null)) ||
                (!object.ReferenceEquals(pointer1, null) && !object.ReferenceEquals(pointer2, null) &&
                 pointer1.Element == pointer2.Element && pointer1.Offset == pointer2.Offset);
        }
        /// <summary>
        /// Tests two text pointers for inequality.
        /// </summary>
        /// <param name="pointer1">The first text pointer to test.</param>
        /// <param name="pointer2">The second text pointer to test.</param>
        /// <returns>True if the text pointers are unequal; false otherwise.</returns>
        public static bool operator !=(C1TextPointer pointer1, C1TextPointer pointer2) {
            return !(pointer1 == pointer2);
        }
        /// <summary>
        /// Tests whether one text pointer points before another.
        /// </summary>
        /// <param name="pointer1">The first text pointer to test.</param>
        /// <param name="pointer2">The second text pointer to test.</param>
        /// <returns>True if the first text pointer points before the second one;
        /// false otherwise.</returns>
        public static bool operator <(C1TextPointer pointer1, C1TextPointer pointer2) {
            return pointer1.CompareTo(pointer2) < 0;
        }
        /// <summary>
        /// Tests whether one text pointer points after another.
        /// </summary>
        /// <param name="pointer1">The first text pointer to test.</param>
        /// <param name="pointer2">The second text pointer to test.</param>
        /// <returns>True if the first text pointer points after the second one;
        /// false otherwise.</returns>
        public static bool operator >(C1TextPointer pointer1, C1TextPointer pointer2) {
            return pointer1.CompareTo(pointer2) > 0;
        }
        /// <summary>
        /// Tests whether one text pointer does not point after another.
        /// </summary>
        /// <param name="pointer1">The first text pointer to test.</param>
        /// <param name="pointer2">The second text pointer to test.</param>
        /// <returns>True if the first text pointer does not point after the second one;
        /// false otherwise.</returns>
        public static bool operator <=(C1TextPointer pointer1, C1TextPointer pointer2) {
            return pointer1.CompareTo(pointer2) <= 0;
        }
        /// <summary>
        /// Tests whether one text pointer does not point before another.
        /// </summary>
        /// <param name="pointer1">The first text pointer to test.</param>
        /// <param name="pointer2">The second text pointer to test.</param>
        /// <returns>True if the first text pointer does not point before the second one;
        /// false otherwise.</returns>
        public static bool operator >=(C1TextPointer pointer1, C1TextPointer pointer2) {
            return pointer1.CompareTo(pointer2) >= 0;
        }

        /// <summary>
        /// Gets a new text pointer incremented by a certain amount of characters.
        /// </summary>
        /// <param name="offset">The offset in symbols to move. Positive moves into
        /// the future, negative moves into the past.</param>
        /// <param name="tagFilter">A predicate returning true for tags. This parameter
        /// is only used if non-null.</param>
        /// <returns>A new text pointer that is moved as indicated from this position.</returns>
        public C1TextPointer GetPositionAtOffset(int offset, System.Predicate<Tag> tagFilter) {
            // Starts a fresh pointer so moving it never changes this one; LogicalDirection and
            // flags are not carried over.
            var position = new C1TextPointer(this.Element, this.Offset);

            // Move right if needed.
            while (offset > 0) {
                // Are we at the end of the element?
                if (position == position.Element.ContentEnd) {
                    // We should get out of the element if we can.
                    if (position.Element.Parent != null) {
                        // Leaving an element steps over its end tag; the step costs one unit only
                        // if the filter does not mark that tag as skipped, yet the move happens
                        // either way.
                        if (tagFilter == null || !tagFilter(position.Element.EndTag))
                            offset--;
                        // Lands in the parent just after this element, at its index plus one.
                        position = new C1TextPointer(position.Element.Parent, position.Element.Index + 1);
                    }
                    else
                        return null;
                }
                else if (position.Element.Children.Count > position.Offset) {
                    // There's a child coming.
                    position = position.Element.Children[position.Offset].ContentStart;
                    if (tagFilter == null || !tagFilter(position.Element.StartTag))
                        offset--;
                }
                else {
                    // We can move inside the element.
                    int move = System.Math.Min(position.Element.ContentEnd.Offset - position.Offset, offset);
                    position._offset += move;
                    offset -= move;
                }
            }

            // Move left if needed.
            while (offset < 0) {
                // Are we at the start of the element?
                if (position == position.Element.ContentStart) {
                    // We should get out of the element if we can.
                    if (position.Element.Parent != null) {
                        if (tagFilter == null || !tagFilter(position.Element.StartTag))
                            offset++;
                        // Leaving backward lands in the parent just before this element, at its
                        // own index.
                        position = new C1TextPointer(position.Element.Parent, position.Element.Index);
                    }
                    else
                        return null;
                }
                else if (position.Element.Children.Count > position.Offset - 1) {
                    // There's a child coming.
                    position = position.Element.Children[position.Offset - 1].ContentEnd;
                    if (tagFilter == null || !tagFilter(position.Element.EndTag))
                        offset++;
                }
                else {
                    // We can move inside the element.
                    int move = System.Math.Min(position.Offset - position.Element.ContentStart.Offset, -offset);
                    position._offset -= move;
                    offset += move;
                }
            }

            // Returns null instead whenever the move would pass the start or end of the root.
            return position;
        }
        /// <summary>
        /// Gets a new text pointer incremented by a certain amount of characters.
        /// </summary>
        /// <param name="offset">The offset in symbols to move. Positive moves into
        /// the future, negative moves into the past.</param>
        /// <returns>A new text pointer that is moved as indicated from this position.</returns>
        public C1TextPointer GetPositionAtOffset(int offset) {
            return this.GetPositionAtOffset(offset, null);
        }
        /// <summary>
        /// Gets the char offset between two text pointers.
        /// </summary>
        /// <param name="position">The second position to calculate the offset to.</param>
        /// <param name="tagFilter">A predicate returning true for tags. This parameter
        /// is only used if non-null.</param>
        /// <returns>A positive offset if <paramref name="position"/> is in the future,
        /// 0 if <paramref name="position"/> is equal, or a negative offset if
        /// <paramref name="position"/> is in the past.</returns>
        public int GetOffsetToPosition(C1TextPointer position, System.Predicate<Tag> tagFilter) {
            // Always counts forward from the earlier pointer and flips the sign at the end, so one
            // loop serves both directions.
            int cmp = this.CompareTo(position);
            C1TextPointer start, end;
            int mul = 1;
            if (cmp < 0) {
                start = this;
                end = position;
            }
            else if (cmp > 0) {
                start = position;
                end = this;
                mul = -1;
            }
            else
                return 0;

            int offset = 0;
            C1TextPointer current = start;

            while (current != end) {
                // Take care of leaf elements.
                if (current.Element.IsLeaf && current != current.Element.ContentEnd) {
                    if (end.Element == current.Element) {
                        offset += end.Offset - current.Offset;
                        current = end;
                    }
                    else {
                        offset += current.Element.ContentEnd.Offset - current.Offset;
                        current = current.Element.ContentEnd;
                    }
                }
                else {
                    // Any other step counts one unit unless the filter marks the symbol as a
                    // skipped tag; the cast assumes the symbol here is a Tag.
                    if (tagFilter == null || !tagFilter((Tag)current.GetSymbol(System.Windows.Documents.LogicalDirection.Forward)))
                        offset++;
                    current = current.GetPositionAtOffset(1);
                }
            }

            // For example, 5 symbols from a later pointer back to an earlier one give -5.
            return offset * mul;
        }
        /// <summary>
        /// Gets the char offset between two text pointers.
        /// </summary>
        /// <param name="position">The second position to calculate the offset to.</param>
        /// <returns>A positive offset if <paramref name="position"/> is in the future,
        /// 0 if <paramref name="position"/> is equal, or a negative offset if
        /// <paramref name="position"/> is in the past.</returns>
        public int GetOffsetToPosition(C1TextPointer position) {
            return this.GetOffsetToPosition(position, null);
        }
        /// <summary>
        /// Enumerates all positions beginning at this position in
        /// the requested direction.
        /// </summary>
        /// <param name="dir">The logical direction to enumerate into.</param>
        /// <returns>An enumeration of all neighboring positions in the
        /// requested direction.</returns>
        public System.Collections.Generic.IEnumerable<C1TextPointer> Enumerate(System.Windows.Documents.LogicalDirection dir) {
            var current = this;
            // The starting position itself is not yielded; enumeration ends when a step returns
            // null at the document edge.
            int step = dir == LogicalDirection.Forward ? 1 : -1;
            var position = current.GetPositionAtOffset(step);

            while (position != null) {
                yield return position;
                position = position.GetPositionAtOffset(step);
            }
        }
        /// <summary>
        /// Enumerates all positions beginning at this position to the
        /// forward direction.
        /// </summary>
        public System.Collections.Generic.IEnumerable<C1TextPointer> Enumerate() {
            return this.Enumerate(System.Windows.Documents.LogicalDirection.Forward);
        }

        /// <summary>
        /// Gets the text offset to another position. Ignores all
        /// non-block tags and non-visible symbols.
        /// </summary>
        public int TextOffset {
            // Counts from the document start with the text filter, so inline tags add nothing to
            // the count.
            get { return this.Element.Root.ContentStart.GetOffsetToPosition(this, C1TextRange.TextTagFilter); }
        }
        /// <summary>
        /// Gets whether this position represents a quasi word start position.
        /// </summary>
        public bool IsWordStart {
            get {
                // A word start has no letter or digit before it and a letter or digit after it;
                // block tags count as content here, inline tags do not.
                return IsWordBoundary(
                    this.GetContent(System.Windows.Documents.LogicalDirection.Backward),
                    this.GetContent(System.Windows.Documents.LogicalDirection.Forward));
            }
        }
        /// <summary>
        /// Gets whether this position represents a quasi word end position.
        /// </summary>
        public bool IsWordEnd {
            get {
                return IsWordBoundary(
                    this.GetContent(System.Windows.Documents.LogicalDirection.Forward),
                    this.GetContent(System.Windows.Documents.LogicalDirection.Backward));
            }
        }

        /// <summary>
        /// Gets the symbol after (forward) or before (backward) the position.
        /// </summary>
        /// <param name="direction">The logical direction to look in.</param>
        /// <returns>The symbol in the specified position.</returns>
        public object GetSymbol(System.Windows.Documents.LogicalDirection direction) {
            // Looking backward means reading forward from one step back; at the document start
            // there is no such step and the element's start tag is returned.
            var position = direction == LogicalDirection.Forward ? this : GetPositionAtOffset(-1);
            if (position == null)
                return this.Element.StartTag;
            // An offset below the child count means a child starts here, so the symbol is its
            // start tag.
            if (position.Offset < position.Element.Children.Count)
                return position.Element.Children[position.Offset].StartTag;
            if (position == position.Element.ContentEnd)
                return position.Element.EndTag;
            return position.Element.GetContent(position.Offset);
        }
        /// <summary>
        /// Gets the symbol after the position.
        /// </summary>
        public object Symbol { get { return GetSymbol(System.Windows.Documents.LogicalDirection.Forward); } }
        /// <summary>
        /// Gets the symbol before the position.
        /// </summary>
        public object PreviousSymbol { get { return GetSymbol(System.Windows.Documents.LogicalDirection.Backward); } }

        /// <summary>
        /// Gets a value indicating whether this position is allowed
        /// to contain a caret.
        /// </summary>
        public bool IsCaretPosition {
            get {
                // A caret fits in a visible editable element when no neighbouring child is
                // editable, at the end of a block whose last child is a hyperlink, or at offset 0
                // of a root with nothing editable in it.
                if (Editable(Element) &&
                    (Siblings.All(c => !Editable(c)) ||
                    this == Element.ContentEnd && Element is C1Block &&
                    Element.Children.LastOrDefault() is C1Hyperlink) ||
                    Element.IsRoot && Offset == 0 && Element.EnumerateSubtree().All(c => !Editable(c)))
                    return !(this == Element.ContentEnd && object.Equals(PreviousSymbol, '\n')) && !IsHyperlinkEnd;
                return false;
            }
        }
        private static bool Editable(C1TextElement e) {
            return e.IsEditable && e.Visibility == C1Visibility.Visible && !e.IsCollapsed;
        }
        /// <summary>
        /// Enumerates all elements that are one level down from this position.
        /// </summary>
        private IEnumerable<C1TextElement> Siblings {
            get {
                // Yields the child just before and the child just after the offset, so at most two
                // elements.
                if (Offset > 0 && Element.Children.Count > 0) {
                    yield return Element.Children[Offset - 1];
                }
                if (Offset < Element.Children.Count) {
                    yield return Element.Children[Offset];
                }
            }
        }
        internal bool IsHyperlinkEnd {
            get {
                var position = this;
                // Climbs out through closing inline ends; true if a hyperlink closes at this spot
                // before a non-inline element or a non-end position is reached.
                while (position == position.Element.ContentEnd && position.Element is C1Inline) {
                    if (position.Element is C1Hyperlink)
                        return true;
                    position = position.GetPositionAtOffset(1);
                }
                return false;
            }
        }
        internal bool IsHyperlinkStart {
            get {
                var position = this;
                // Mirror of IsHyperlinkEnd, climbing backward through opening inline starts.
                while (position == position.Element.ContentStart && position.Element is C1Inline) {
                    if (position.Element is C1Hyperlink)
                        return true;
                    position = position.GetPositionAtOffset(-1);
                }
                return false;
            }
        }

        /// <summary>
        /// Gets the closest caret position, possibly the current one.
        /// </summary>
        public C1TextPointer ClosestCaret {
            get {
                // Distance counts only block tags and characters, so positions split only by
                // inline tags are at distance 0.
                return Closest(p => p.IsCaretPosition, (p1, p2) => p1.DistanceTo(p2));
            }
        }
        /// <summary>
        /// Performs an element split at this position.
        /// </summary>
        /// <param name="splitEdges">True if the edges should be split, false if not.</param>
        /// <returns>The position after the split.</returns>
        public C1TextPointer Split(bool splitEdges) {
            return Element.Split(Offset, splitEdges);
        }
        /// <summary>
        /// Performs an element split with the edges split.
        /// </summary>
        /// <returns>The position after the split.</returns>
        public C1TextPointer Split() {
            return Element.Split(Offset);
        }

        internal IEnumerable<C1TextPointer> EnumerateCarets(LogicalDirection dir) {
            // Total distance walked so far; backward, a caret is yielded only once the walk has
            // moved away from the start.
            int distance = 0;
            C1TextPointer previous = this;
            foreach (C1TextPointer current in Enumerate(dir).Where(p => p.IsCaretPosition)) {
                int delta = current.DistanceTo(previous);

                // Carets at distance 0 from the previous one are the same visual spot, so only one
                // per spot is yielded: the first going forward, the last of each group going
                // backward.
                if (delta != 0) {
                    if (dir == LogicalDirection.Forward) {
                        yield return current;
                    }
                    else if (distance > 0) {
                        yield return previous;
                    }
                }
                distance += delta;
                previous = current;
            }

            // Going backward, the last group's last caret has no later caret to trigger its yield,
            // so it is yielded here.
            if (dir == LogicalDirection.Backward && previous != this)
                yield return previous;
        }

        /// <summary>
        /// Returns whether this position is a preferred position
        /// for the caret.
        /// </summary>
        internal bool IsPreferredCaretPosition {
            get {
                C1TextPointer other = Enumerate(LogicalDirection.Backward)
                    .FirstOrDefault(p => p.IsCaretPosition);
                // True when no caret lies before this one or the nearest earlier caret is at a
                // different visual spot.
                return other == null || DistanceTo(other) > 0;
            }
        }

        /// <summary>
        /// The pointer's own element counts as well as its ancestors, so a pointer directly in the
        /// range element is a child.
        /// </summary>
        private bool IsChild(C1TextPointer child, C1TextElement parent) {
            for (C1TextElement e = child.Element; e != null; e = e.Parent) {
                if (e == parent)
                    return true;
            }

            return false;
        }

        public C1TextPointer Closest(System.Func<C1TextPointer, bool> predicate, System.Func<C1TextPointer, C1TextPointer, int> distance, C1TextElement range) {
            // The current position wins at distance zero without searching.
            if (predicate(this))
                return this;

            C1TextPointer after = null, before = null;

            IEnumerable<C1TextPointer> descendants = Enumerate(LogicalDirection.Forward).Where(predicate);
            IEnumerable<C1TextPointer> ascendants = Enumerate(LogicalDirection.Backward).Where(predicate);

            // With a range, candidates outside that element are skipped, and each search runs on
            // to the document edge if none is found.
            if (range != null) {
                foreach (var descendant in descendants) {
                    if (IsChild(descendant, range)) {
                        after = descendant;
                        break;
                    }
                }

                foreach (var ascendant in ascendants) {
                    if (IsChild(ascendant, range)) {
                        before = ascendant;
                        break;
                    }
                }
            }
            else {
                after = descendants.FirstOrDefault();
                before = ascendants.FirstOrDefault();
            }

            // A tie goes to the earlier position.
            if (before != null)
                if (after == null || distance(before, this) <= distance(after, this))
                    return before;

            return after;
        }

        public C1TextPointer Closest(System.Func<C1TextPointer, bool> predicate, System.Func<C1TextPointer, C1TextPointer, int> distance) {
            return Closest(predicate, distance, null);
        }
        internal int DistanceTo(C1TextPointer position) {
            // Only inline tags are filtered out, so block boundaries and characters count toward
            // the distance.
            return System.Math.Abs(GetOffsetToPosition(position, tag => !(tag.Element is C1Block)));
        }
        internal object GetContent(System.Windows.Documents.LogicalDirection dir) {
            IEnumerable<C1TextPointer> enumeration = Enumerate(dir);
            if (dir == System.Windows.Documents.LogicalDirection.Forward) {
                // Forward looks start at this position's own symbol; backward looks begin one step
                // back through Enumerate.
                enumeration = new[] { this }.Concat(enumeration);
            }
            foreach (C1TextPointer position in enumeration) {
                object content = position.Symbol;
                Tag tag = content as Tag;
                // Skips inline tags and returns the first character, leaf content or block tag;
                // null only when the document edge is reached first.
                if (content != null && (tag == null || tag.Element is C1Block)) {
                    return content;
                }
            }
            return null;
        }

        internal void Update() {
            // A generation with no transform is current, so there is nothing to replay.
            if (_generation.Transform == null)
                return;

            int id = _element.UniqueId;

            // Each transform maps the element id and offset across one edit, in order, until the
            // newest generation.
            while (_generation.Transform != null) {
                _generation.Transform.Transform(ref id, ref _offset, InsertBefore);
                _generation = _generation.Transform.Next;
            }

            // The element is looked up by id in the newest root only when a transform moved the
            // pointer to another element.
            if (id != _element.UniqueId)
                _element = _generation.Root.FindUniqueId(id);
        }

        private static bool IsWordBoundary(object outside, object inside) {
            if (inside is char) {
                var c = (char)inside;
                // Whitespace and letters or digits get the letter test; any other inside symbol,
                // such as punctuation, a tag or null, always counts as a boundary.
                if (char.IsWhiteSpace(c) || char.IsLetterOrDigit(c)) {
                    return !(outside is char && char.IsLetterOrDigit((char)outside)) &&
                        char.IsLetterOrDigit((char)inside);
                }
            }
            return true;
        }
    }
}
