using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

#if FENNORA
namespace FennoRa.RichTextBox.Documents
#else
namespace C1.Phone.RichTextBox.Documents
#endif
{
    /// <summary>
    ///     Represents a part of a <see cref="C1Document"/>.
    /// </summary>
    public class C1TextRange
    {
        /// <summary>
        ///     Represents a <see cref="C1InlineUIContainer"/> in text.
        /// </summary>
        public const char ObjectReplacementCharacter = '￼';

        /// <summary>
        ///     Creates a new <see cref="C1TextRange"/> from given start and end <see cref="C1TextPointer"/> instances.
        /// </summary>
        /// <param name="start">Start of the range.</param>
        /// <param name="end">End of the range.</param>
        public C1TextRange(C1TextPointer start, C1TextPointer end)
        {
            if (start == null)
                throw new ArgumentNullException("start");
            if (end == null)
                throw new ArgumentNullException("end");

            this.Start = start;
            this.End = end;
        }

        /// <summary>
        ///     A copy constructor, creates a new text range with the same start and end of another line. 
        /// </summary>
        /// <param name="range">A range object to copy from.</param>
        public C1TextRange(C1TextRange range)
        {
            this.Start = range.Start;
            this.End = range.End;
        }

        /// <summary>
        ///     Creates a new empty <see cref="C1TextRange"/>. 
        /// </summary>
        /// <param name="pos">The empty range position.</param>
        public C1TextRange(C1TextPointer pos)
        {
            this.Start = pos;
            this.End = pos;
        }

        /// <summary>
        /// Creates a new <see cref="C1TextRange"/> covering a part of the content of an element.
        /// </summary>
        /// <param name="element">A parent element to get range boundaries from.</param>
        /// <param name="start">Start position of the range.</param>
        /// <param name="length">A length of the range.</param>
        public C1TextRange(C1TextElement element, int start, int length)
        {
            if (start < 0)
                throw new ArgumentException("start must be >= 0", "start");
            if (length < 0)
                throw new ArgumentException("length must be >= 0", "length");

            // Offsets past the content end fall back to the document's ContentEnd instead of
            // failing.
            this.Start = element.ContentStart.GetPositionAtOffset(start, TextTagFilter) ?? element.Root.ContentEnd;
            this.End = this.Start.GetPositionAtOffset(length, TextTagFilter) ?? element.Root.ContentEnd;
        }

        /// <summary>
        ///     Desired <see cref="C1TextRange"/> start position.
        /// </summary>
        public C1TextPointer Start
        {
            get;
            private set; 
        }

        /// <summary>
        ///     Desired <see cref="C1TextRange"/> end position.
        /// </summary>
        public C1TextPointer End
        {
            get;
            private set;            
        }

        /// <summary>
        ///     Represents if <see cref="Start"/> and <see cref="End"/> points are equal.
        /// </summary>
        public bool IsEmpty
        {
            get { return Start == End; }
        }

        internal bool IsContentEmpty
        {
            // True when the range holds only inline tags and no text or blocks, which is why Runs
            // falls back to the run at Start for such a range.
            get { return this.Symbols.All(s => s is Tag && (s as Tag).Element is C1Inline); }
        }

        /// <summary>
        ///     Checks wether this range intersects with specified range.
        /// </summary>
        /// <param name="range">Range to check against.</param>
        public bool Intersects(C1TextRange range)
        {
            return Start <= range.End && End >= range.Start;
        }

        /// <summary>
        /// Checks wether the boundaries of a given text pointer are inside this range.
        /// </summary>
        /// <param name="position">Position to check against.</param>
        internal bool Contains(C1TextPointer position)
        {
            // A boundary position counts as inside only when its logical direction points into the
            // range, so a pointer at End must face Backward and a pointer at Start must face
            // Forward.
            return (position < this.End || position == this.End && position.LogicalDirection == LogicalDirection.Backward)
                && (position > this.Start || position == this.Start && position.LogicalDirection == LogicalDirection.Forward);
        }

        public C1TextRange Intersection(C1TextRange range)
        {
            return new C1TextRange(Start < range.Start ? range.Start : Start, End > range.End ? range.End : End);
        }

        internal IEnumerable<C1TextRange> GetEditRanges()
        {
            int firstRowIndex, firstColumnIndex, lastRowIndex, lastColumnIndex;
            C1TableHelper cellSpan = EditExtensions.GetCellSpan(this,
                                                                out firstRowIndex,
                                                                out firstColumnIndex,
                                                                out lastRowIndex,
                                                                out lastColumnIndex);
            // a quick check, if the text is not inside a table, a single text range is returned;
            // if there's only one cell, a single range will be returned as well
            if (cellSpan == null || lastRowIndex - firstRowIndex < 2 && lastColumnIndex - firstColumnIndex < 2 || cellSpan[firstRowIndex, firstColumnIndex] == cellSpan[lastRowIndex - 1, lastColumnIndex - 1])
            {
                yield return this;
                yield break;
            }

            if (this.IsTableSelected)
            {
                // if the whole table is selected, return a range for each cell
                foreach (var row in this.Table.Children[0].Children)
                {
                    foreach (var cell in row.Children)
                    {
                        if (cell.ContentStart != null && cell.ContentEnd != null)
                            yield return new C1TextRange(cell.ContentStart, cell.ContentEnd);
                    }
                }
                yield break;
            }

            for (int i = firstRowIndex; i < lastRowIndex; i++)
            {
                C1TextPointer start = null;
                C1TextPointer end = null;

                // When an explicit column selection is set, one range is produced per cell in
                // those columns for every row; SelectedColumnEndIndex is read without a check, so
                // it is expected to have a value whenever the start index does.
                if (this.SelectedColumnStartIndex.HasValue)
                    for (int j = this.SelectedColumnStartIndex.Value; j < this.SelectedColumnEndIndex.Value; j++)
                    {
                        C1TableCell cell = cellSpan[i, j];
                        if (cell == null)
                            continue;

                        start = cell.ContentStart;
                        end = cell.ContentEnd;

                        if (start != null && end != null)
                            yield return new C1TextRange(start, end);
                    }
                else if (this.IsRowsSelected)
                {
                    // Row indexes come from the cell span and may fall outside the first row
                    // group, so they are bounds-checked before indexing.
                    if (i < 0 || i >= this.Table.Children[0].Children.Count)
                        continue;
                    foreach (var cell in this.Table.Children[0].Children[i].Children)
                    {
                        if (cell.ContentStart != null && cell.ContentEnd != null)
                            yield return new C1TextRange(cell.ContentStart, cell.ContentEnd);
                    }
                }
                else
                {
                    for (int j = firstColumnIndex; j < lastColumnIndex; j++)
                    {
                        C1TableCell c = cellSpan[i, j];
                        // A cell equal to the one in the row above is a vertically merged cell
                        // that was already covered, so it is skipped to avoid a duplicate range.
                        if (c == null || i > firstRowIndex && c == cellSpan[i - 1, j])
                            continue;
                        // Only the first cell in the row sets start, and each later cell moves
                        // end, so a row yields one range from its first to its last cell.
                        start = start ?? c.ContentStart;
                        end = c.ContentEnd;
                    }

                    if (start != null && end != null)
                        yield return new C1TextRange(start, end);
                }
            }
        }

        public IEnumerable<C1TextRange> EditRanges
        {
            get { return this.GetEditRanges(); }
        }

        /// <summary>
        ///     A set of all <see cref="C1Run"/> that take place withing this range.
        /// </summary>
        public IEnumerable<C1Run> Runs
        {
            get 
            { 
                if (this.IsContentEmpty && this.Start.Element is C1Run)
                    return Enumerable.Repeat((C1Run)this.Start.Element, 1);
                return from e in Elements where e is C1Run select (C1Run)e; 
            }
        }

        /// <summary>
        ///     Gets the list of a <see cref="C1TextElement"/> objects are already in range.
        /// </summary>
        public IEnumerable<C1TextElement> Elements
        {
            get
            {
                var elements = new[] { Start.Element }
                    .Concat(Start.Element.Enumerate(LogicalDirection.Forward))
                    .TakeWhile(el => el.ContentStart < End);
                return from el in elements where el.ContentEnd > Start select el;
            }
        }

        /// <summary>
        ///     Returns a collection of all elements in this <see cref="C1TextRange"/>.
        /// </summary>
        public IEnumerable<C1TextElement> ContainedElements
        {
            get
            {
                var elements = new[] { Start.Element }
                    .Concat(Start.Element.Enumerate(LogicalDirection.Forward))
                    .TakeWhile(el => el.ContentStart < End);
                return from el in elements where el.ContentStart > Start && el.ContentEnd < End select el;
            }
        }

        /// <summary>
        /// Gets a collection of all <see cref="C1Block"/> elements in this <see cref="C1TextRange"/>.
        /// </summary>
        public IEnumerable<C1Block> Blocks
        {
            get { return GetSiblingsOfType<C1Block>(); }
        }

        /// <summary>
        /// Gets a collection of all <see cref="C1TableCell"/> elements in this <see cref="C1TextRange"/>.
        /// </summary>
        public IEnumerable<C1TableCell> Cells
        {
            get { return GetSiblingsOfType<C1TableCell>(); }
        }

        private IEnumerable<T> GetSiblingsOfType<T>()
        {
            var startParents = Start.Element.GetParents();
            startParents.Add(Start.Element);
            var endParents = End.Element.GetParents();
            endParents.Add(End.Element);

            int deepestParentIndex = -1;
            // The two parent chains are compared level by level; the deepest level where an
            // element of type T sits on either side and both sides share a parent decides which
            // siblings are returned.
            for (int i = 0; i < startParents.Count && i < endParents.Count; i++)
            {
                if (!(startParents[i] is T || endParents[i] is T))
                    continue;

                if (startParents[i].Parent == endParents[i].Parent)
                    deepestParentIndex = i;
            }

            // Level 0 is the root, so a match there or no match at all gives an empty result.
            if (deepestParentIndex <= 0)
                return new T[0];

            var startItem = startParents[deepestParentIndex];
            var endItem = endParents[deepestParentIndex];

            // Siblings are taken inclusively from the start item to the end item, so a range
            // inside one block returns just that block.
            return startItem.Parent.Children.Skip(startItem.Index).Take(endItem.Index - startItem.Index + 1).OfType<T>();
        }

        public C1List List
        {
            get
            {
                // The common list is the innermost C1List that is an ancestor of both ends; null
                // when the ends are in different lists or in none.
                return Start.Element.GetParents().Where(p => p is C1List).Intersect(End.Element.GetParents()
                    .Where(p => p is C1List)).LastOrDefault() as C1List;
            }
        }

        public IEnumerable<C1List> Lists
        {
            get
            {
                // The innermost list that contains Start comes first, because Elements would miss
                // a list that starts before the range.
                C1List list = Start.Element.GetParents().OfType<C1List>().LastOrDefault();
                if (list != null)
                    yield return list;

                foreach (C1List l in this.Elements.OfType<C1List>())
                {
                    yield return l;
                }
            }
        }

        //these 4 properties are needed for implementing the table selection in the current text range

        public bool IsTableSelected
        {
            get;
            set;
        }

        public bool IsRowsSelected
        {
            get;
            set;
        }

        public int? SelectedColumnStartIndex
        {
            get;
            set;
        }

        public int? SelectedColumnEndIndex
        {
            get;
            set;
        }

        /// <summary>
        ///     Splits the <see cref="C1Run"/> elements at the beginning and end of the text range,
        ///     so that the range contains only whole runs.
        /// </summary>
        public void TrimRuns()
        {
            // Work on copies so that Start and End keep pointing at the original positions while
            // runs are split; the copies are updated after each split and only then replace Start
            // and End.
            var start = new C1TextPointer(Start);
            var end = new C1TextPointer(End);
            // InsertBefore is set to true before splitting the start run so that the pointers
            // update to the side of the split that belongs to the range.
            start.InsertBefore = true;
            end.InsertBefore = true;
            if (Start.Element is C1Run && Start != Start.Element.ContentStart )
                Start.Split(true);

            start.Update();
            end.Update();

            // InsertBefore is switched to false for the end split, so the end pointer stays before
            // the new split point rather than following the moved text.
            start.InsertBefore = false;
            end.InsertBefore = false;
            if (end.Element is C1Run && end != end.Element.ContentEnd)
                end.Split(true);

            start.Update();
            end.Update();

            // The caller's original InsertBefore settings are restored, so TrimRuns changes only
            // where the pointers sit, not how they behave later.
            start.InsertBefore = Start.InsertBefore;
            end.InsertBefore = End.InsertBefore;

            Start = start;
            End = end;
        }

        /// <summary>
        /// Returns true if <see cref="Tag"/> object should be considered as a 
        /// text representing an object. Used for passing to
        /// <see cref="C1TextPointer.GetPositionAtOffset(int, Predicate{Tag})"/>
        /// method calls, for example.
        /// </summary>
        /// <param name="tag">A FlowDocument tag to check.</param>
        public static bool TextTagFilter(Tag tag)
        {
            var element =tag.Element;
            // A block end tag counts as text (a line break) except for the root and for the last
            // top-level block, so a trailing paragraph does not add a final newline.
            return !(tag is EndTag) || !(element is C1Block) || (element.IsRoot ||
                (element.Parent.IsRoot && element == element.Parent.Children.Last()));
        }

        private string GetOLMarker(C1Run run)
        {
            List<C1TextElement> elements = run.GetParents();
            var lists = from e in elements where e is C1List select e;
            if (elements.Where(e => e is C1List).Count() > 0 && elements.OfType<C1ListItem>().Any())
            {
                // The outermost C1List among the parents decides the marker style, while the
                // innermost C1ListItem decides the number.
                var list = (C1List)lists.ToList()[0];
                // List item indexes are zero-based, so the marker number adds one; for example the
                // third item (Index 2) becomes "3.\t" for Decimal.
                var index = elements.OfType<C1ListItem>().Last().Index + 1;
                switch (list.MarkerStyle)
                {
                    case TextMarkerStyle.Decimal:
                        return index + ".\t";
                    case TextMarkerStyle.UpperLatin:
                        return C1ListItemView.IntToLatin(index) + ".\t";
                    case TextMarkerStyle.LowerLatin:
                        return C1ListItemView.IntToLatin(index).ToLower(System.Globalization.CultureInfo.InvariantCulture) + ".\t";
                    case TextMarkerStyle.UpperRoman:
                        return C1ListItemView.IntToRoman(index) + ".\t";
                    case TextMarkerStyle.LowerRoman:
                        return C1ListItemView.IntToRoman(index).ToLower(System.Globalization.CultureInfo.InvariantCulture) + ".\t";
                    case TextMarkerStyle.Box:
                        return '■' + "\t";
                    case TextMarkerStyle.Square:
                        return '□' + "\t";
                    case TextMarkerStyle.Disc:
                        return '•' + "\t";
                    case TextMarkerStyle.Circle:
                        return '◦' + "\t";
                }
            }
            return string.Empty;
        }

        internal string GetText(bool includeListMarker)
        {
            var text = new StringBuilder();
            if (includeListMarker && this.Symbols.Count() > 0)
            {
                List<object> symbols = this.Symbols.ToList();
                if (symbols[0] is string)
                {
                    string s = (string)symbols[0];
                    // The first run tag in the symbols is looked for; a marker is added only when
                    // the range starts inside a run whose whole text equals the leading string,
                    // meaning the range starts at the beginning of that list item's run.
                    var symbolObject = Symbols.FirstOrDefault(e => e is Tag && ((Tag)e).Element is C1Run);
                    if (symbolObject != null)
                    {
                        var run = (symbolObject as Tag).Element as C1Run;
                        if (((Tag)symbolObject) is EndTag && run != null && run.Text.Equals(s))
                        {
                            string marker = GetOLMarker(run);
                            if (!marker.Equals(string.Empty))
                                text.Append(marker);
                        }
                    }                    
                }
            }
            foreach (var symbol in Symbols)
            {
                if (symbol is string)
                {
                    text.Append((string)symbol);
                    continue;
                }

                if (symbol is Tag)
                {
                    // Every run start tag inside the range gets its list marker, so each list item
                    // copied as text starts with its marker.
                    if (includeListMarker && symbol is StartTag && ((Tag)symbol).Element is C1Run)
                    {
                        string marker = GetOLMarker((symbol as Tag).Element as C1Run);
                        if (!marker.Equals(string.Empty))
                            text.Append(marker);
                    }
                    // Tags that do not count as text become a newline; all non-string, non-tag
                    // symbols become ObjectReplacementCharacter.
                    if (!TextTagFilter((Tag)symbol))
                        text.Append('\n');
                    continue;
                }

                text.Append(ObjectReplacementCharacter);
            }

            return text.ToString();
        }

        /// <summary>
        /// Gets or sets a plain-text content of the text range.
        /// </summary>
        public string Text
        {
            get { return GetText(false); }
            set
            {
                var range = this.ReplaceText(value);
                Start = range.Start;
                End = range.End;
            }
        }

        public string Html
        {
            get
            { 
                var converter = new HtmlFilter();
                return converter.ConvertFromDocument(Fragment, HtmlEncoding.StyleSheet);
            }
            set
            {
                var converter = new HtmlFilter();
                Fragment = converter.ConvertToDocument(value);
            }
        }


        public C1Document GetFragment(bool copyContentCellOnly)
        {
            var ranges = EditRanges.ToList();

            // The fragment is built by cloning the parent chain of the first edit range's start,
            // so the copied content keeps the paragraph, list and table structure around it.
            var sourceParents = ranges[0].Start.Element.GetParents();
            int index = -1;
            bool hasList = false;
            C1Paragraph parentParagraph = null;
            if (copyContentCellOnly)
            {
                var targetParents = ranges[0].End.Element.GetParents();
                // Find the deepest table cell shared by both ends of the first range; when only
                // cell content is copied, the levels between the document and that cell are
                // dropped.
                for (int j = 0, c = Math.Min(sourceParents.Count, targetParents.Count); j < c; j++)
                {
                    if (sourceParents[j] != targetParents[j])
                        break;
                    if (sourceParents[j] is C1TableCell)
                        index = j;
                }

                for (int i = sourceParents.Count - 1; i > index; i--)
                {
                    if (sourceParents[i] is C1List)
                        hasList = true;
                    // The paragraph of a list item is dropped when a list is present, so copied
                    // list content is not wrapped in an extra paragraph.
                    if (sourceParents[i] is C1Paragraph && sourceParents[i].Parent is C1ListItem)
                        parentParagraph = (C1Paragraph)sourceParents[i];
                }

                if (index != -1)
                    sourceParents.RemoveRange(1, index);
                if(hasList && parentParagraph != null)
                    sourceParents.Remove(parentParagraph);
            }
            sourceParents.Add(ranges[0].Start.Element);

            // The first parent is expected to be the document; any other root means the range is
            // not inside a document.
            var outputDocument = sourceParents.First().ShallowClone().ContentStart;

            if (!(outputDocument.Element is C1Document))
                throw new InvalidOperationException("Range ends are not in a document");

            foreach (C1TextElement child in sourceParents.Skip(1))
            {
                outputDocument.Element.Children.Add(child.ShallowClone());
                outputDocument = outputDocument.Element.Children.First().ContentStart;
            }


            C1TextPointer startPos = outputDocument;
            {
                C1TextPointer sourceStart = null;
                foreach (var range in ranges)
                {
                    if (sourceStart != null)
                    {
                        List<C1TextElement> startElements = range.Start.Element.GetParents();
                        List<C1TextElement> endElements = sourceStart.Element.GetParents();
                        if (copyContentCellOnly && index != -1)
                        {
                          startElements.RemoveRange(1, index);
                          endElements.RemoveRange(1, index);
                        }
                        startElements.Add(range.Start.Element);
                        endElements.Add(sourceStart.Element);

                        // OK, we must simultaneously scan both ranges and see where they diverge

                        // the first element is always a document, so we skip it
                        outputDocument = outputDocument.Element.Root.ContentEnd;
                        // Depth starts at 1 because index 0 is always the document; while both
                        // chains agree, the output pointer steps back into the shared element so
                        // the next range continues inside it.
                        int depth = 1;
                        for (;
                            depth < startElements.Count && depth < endElements.Count &&
                            startElements[depth] == endElements[depth];
                            depth++)
                        {
                            // if this range continues the previous one,
                            // just step back into the elements both ranges share
                            outputDocument = outputDocument.GetPositionAtOffset(-1);
                        }

                        // and now create any missing element (or not, if the range is continued)
                        for (; depth < startElements.Count; depth++)
                        {
                            outputDocument.Element.Children.Add(startElements[depth].ShallowClone());
                            outputDocument = outputDocument.Element.Children.Last().ContentStart;
                        }
                    }


                    sourceStart = range.Start;

                    // copy selected content
                    while (sourceStart < range.End)
                    {
                        // what is at the current position?
                        var tag = sourceStart.Symbol as Tag;
                        if (tag != null)
                        {
                            // With a list present, paragraphs directly inside list items are not
                            // copied, matching their removal from the cloned parent chain.
                            if (!hasList || !(tag.Element is C1Paragraph) || !(tag.Element.Parent is C1ListItem))
                            {
                                if (tag is StartTag)
                                {
                                    // if it is a tag, copy the element
                                    outputDocument.Element.Children.Add(tag.Element.ShallowClone());
                                }
                                // and step to the next one
                                outputDocument = outputDocument.GetPositionAtOffset(+1);
                            }
                            sourceStart = sourceStart.GetPositionAtOffset(+1);
                        }
                        else
                        {
                            // otherwise copy the text
                            int start = range.Start.Element == sourceStart.Element
                                                ? range.Start.Offset
                                                : 0;
                            int end = range.End.Element == sourceStart.Element
                                          ? range.End.Offset
                                          : sourceStart.Element.ContentEnd.Offset;
                            outputDocument.Element
                                .SetContent(outputDocument.Offset,
                                sourceStart.Element.GetContent(start, end - start));
                            sourceStart = sourceStart.Element.ContentEnd;
                            outputDocument = outputDocument.Element.ContentEnd;
                        }
                    }
                }

                var document = outputDocument.Element.Root as C1Document;
                // The fragment range marks only the copied content, without the enclosing cloned
                // containers; the Fragment setter prefers it over ContentRange.
                document.FragmentRange = new C1TextRange(startPos, outputDocument);
                return document;
            }
        }

        public C1Document Fragment
        {
            get { return GetFragment(false); }
            set
            {
                // The selection is deleted first, and insertion starts at the position the
                // deletion leaves.
                C1TextPointer cur = EditExtensions.Delete(this, true, false);
                var toinsert = value.FragmentRange ?? value.ContentRange;
                C1TextPointer insert = toinsert.Start;
                Start = cur;

                while (insert != null && insert < toinsert.End)
                {
                    var tag = insert.Symbol as Tag;
                    // At a table's row group start tag, the previous symbol (the table's own tag)
                    // is used instead, so the whole table is inserted as one element.
                    if (tag != null && tag.Element is C1TableRowGroup && insert.Element is C1Table)
                        tag = insert.PreviousSymbol as Tag;
                    if (tag != null)
                    {
                        if (tag is StartTag)
                        {
                            // A start tag inserts the element with its content as a single clone,
                            // then skips to its end.
                            cur = InsertElement(cur, tag.Element);
                            insert = tag.Element.ContentEnd;
                        }
                        else
                        {
                            // An end tag splits the current element, so the following content
                            // starts in a new sibling, as in a paragraph break; the root is never
                            // split.
                            if(!cur.Element.IsRoot)
                                cur = cur.Split();
                        }
                    }
                    else
                    {
                        cur = InsertElement(cur, insert.Element);
                        insert = insert.Element.ContentEnd;
                    }
                    insert = insert.GetPositionAtOffset(1);
                }

                End = cur;
            }
        }

        static C1TextPointer InsertElement(C1TextPointer insertPos, C1TextElement element)
        {
            // The target is split upward until it can hold the element type, or until the root is
            // reached.
            while (!insertPos.Element.IsRoot && !insertPos.Element.IsValidChild(element.GetType()))
                insertPos = insertPos.Split();
            var toinsert = element.Clone();
            // The computed style is stored as the clone's own style, so the inserted element looks
            // the same even outside its old parents.
            toinsert.Style = element.ComputedStyle;
            insertPos.Element.Children.Insert(insertPos.Offset, toinsert);
            insertPos = new C1TextPointer(insertPos.Element, insertPos.Offset + 1);
            return insertPos;
        }

        internal IEnumerable<object> Symbols
        {
            get
            {
                var start = Start;
                while (start < End)
                {
                    var run = start.Element as C1Run;
                    if (run != null && start != run.ContentEnd)
                    {
                        // Only the runs holding Start or End are cut at those offsets; runs in
                        // between are returned whole as one string.
                        int from = Start.Element == run ? Start.Offset : 0;
                        int to = End.Element == run ? End.Offset : run.Text.Length;
                        yield return run.Text.Substring(from, to - from);
                        start = run.ContentEnd;
                    }
                    else
                    {
                        yield return start.GetSymbol(LogicalDirection.Forward);
                        start = start.GetPositionAtOffset(1);
                    }
                }
            }
        }

        public FontWeight? FontWeight
        {
            get { return GetRunsValue(r => r.FontWeight); }
            set { SetRunsValue(C1TextElement.FontWeightProperty, value); }
        }

        public FontStyle? FontStyle
        {
            get { return GetRunsValue(r => r.FontStyle); }
            set { SetRunsValue(C1TextElement.FontStyleProperty, value); }
        }

        public C1TextDecorationCollection TextDecorations
        {
            get { return GetRunsNullableValue(r => r.TextDecorations); }
            set { SetRunsValue(C1TextElement.TextDecorationsProperty, value); }
        }

        public C1TextAlignment? TextAlignment
        {
            get { return GetBlocksValue(r => r.TextAlignment); }
            set { SetBlocksValue(C1Block.TextAlignmentProperty, value); }
        }

        public C1VerticalAlignment? VerticalAlignment
        {
            // Vertical alignment as a cell property applies to the selected table cells;
            // InlineAlignment uses the same style property on runs.
            get { return (C1VerticalAlignment?) GetNullableValue<object>(el => el.VerticalAlignment, Cells.Cast<C1TextElement>()); }
            set { if (value != null) ApplyStyle(C1TextElement.VerticalAlignmentProperty,value.Value, Cells); }
        }

        public C1VerticalAlignment? InlineAlignment
        {
            get { return GetRunsValue(r => r.VerticalAlignment); }
            set { SetRunsValue(C1TextElement.VerticalAlignmentProperty, value); }
        }

        public FontFamily FontFamily
        {
            get { return GetRunsNullableValue(r => r.FontFamily); }
            set { SetRunsValue(C1TextElement.FontFamilyProperty, value); }
        }

        public double? FontSize
        {
            get { return GetRunsValue(r => r.FontSize); }
            set { SetRunsValue(C1TextElement.FontSizeProperty, value); }
        }

        public Brush InlineBackground
        {
            get { return GetRunsNullableValue(r => r.Background); }
            set { SetRunsValue(C1TextElement.BackgroundProperty, value); }
        }

        public Brush BlockBackground
        {
            get { return GetBlocksNullableValue(r => r.Background); }
            set { SetBlocksValue(C1TextElement.BackgroundProperty, value); }
        }

        public Brush BorderBrush
        {
            get { return GetBlocksNullableValue(r => r.BorderBrush); }
            set { SetBlocksValue(C1TextElement.BorderBrushProperty, value); }
        }

        public Brush Foreground
        {
            get { return GetRunsNullableValue(r => r.Foreground); }
            set { SetRunsValue(C1TextElement.ForegroundProperty, value); }
        }

        public Thickness Margin
        {
            get { return GetThickness(b => b.Margin); }
            set { SetThickness(C1TextElement.MarginProperty, value); }
        }

        public Thickness Padding
        {
            get { return GetThickness(b => b.Padding); }
            set { SetThickness(C1TextElement.PaddingProperty, value); }
        }

        public Thickness BorderThickness
        {
            get { return GetThickness(b => b.BorderThickness); }
            set { SetThickness(C1TextElement.BorderThicknessProperty, value); }
        }

        public C1Length? TableColumnWidth
        {
            get
            {
                int firstRowIndex, firstColumnIndex, lastRowIndex, lastColumnIndex;

                var cellSpan = EditExtensions.GetCellSpan(this,
                    out firstRowIndex, out firstColumnIndex, out lastRowIndex, out lastColumnIndex);
                if (cellSpan == null)
                    return null;

                // Columns beyond those declared have Auto width.
                if (firstColumnIndex >= cellSpan.Table.Columns.Count)
                    return C1Length.Auto;

                var length = cellSpan.Table.Columns[firstColumnIndex].Width;

                // Any selected column whose width differs from the first makes the result null,
                // meaning mixed widths.
                for (int i = firstColumnIndex + 1; i < lastColumnIndex; i++)
                {
                    var columnLength = i < cellSpan.Table.Columns.Count ? cellSpan.Table.Columns[i].Width : C1Length.Auto;
                    if (length != columnLength)
                        return null;
                }

                return length;
            }
            set
            {
                if (value == null)
                    return;

                int firstRowIndex, firstColumnIndex, lastRowIndex, lastColumnIndex;

                var cellSpan = EditExtensions.GetCellSpan(this,
                    out firstRowIndex, out firstColumnIndex, out lastRowIndex, out lastColumnIndex);
                if (cellSpan == null)
                    return;

                // Explicit cell widths and heights are cleared over all rows in the selected
                // columns, so the new column width is not overridden per cell.
                for (int i = 0; i < cellSpan.RowCount; i++)
                {
                    for (int j = firstColumnIndex; j < lastColumnIndex; j++)
                    {
                        var cell = cellSpan[i, j];
                        if (cell == null) 
                            continue;
                        cell.ClearValue(C1TextElement.WidthProperty);
                        cell.ClearValue(C1TextElement.HeightProperty);
                    }
                }

                var length = value.Value;
                for (int i = firstColumnIndex; i < lastColumnIndex; i++)
                {
                    // Missing column definitions are added up to the target index; each column is
                    // replaced rather than changed, keeping only its background.
                    while (i >= cellSpan.Table.Columns.Count)
                        cellSpan.Table.Columns.Add(new C1TableColumn());
                    cellSpan.Table.Columns[i] = new C1TableColumn { Width = length, Background = cellSpan.Table.Columns[i].Background };
                }
            }
        }

        public C1Length? TableRowHeight
        {
            get
            {
                int firstRowIndex, firstColumnIndex, lastRowIndex, lastColumnIndex;

                var cellSpan = EditExtensions.GetCellSpan(this,
                    out firstRowIndex, out firstColumnIndex, out lastRowIndex, out lastColumnIndex);
                if (cellSpan == null)
                    return null;

                C1Length? rowHeight = null;
                for (int i = firstRowIndex; i < lastRowIndex; i++)
                {
                    for (int j = 0; j < cellSpan.ColumnCount; j++)
                    {
                        var cell = cellSpan[i, j];
                        if (cell == null)
                            continue;

                        // Null means the selected rows do not share one height; a selection with
                        // no cells also returns null.
                        if (rowHeight != null && rowHeight.Value != cell.Height)
                            return null;

                        rowHeight = cell.Height;
                    }
                }
                return rowHeight;
            }
            set
            {
                if (value == null)
                    return;

                int firstRowIndex, firstColumnIndex, lastRowIndex, lastColumnIndex;

                var cellSpan = EditExtensions.GetCellSpan(this,
                    out firstRowIndex, out firstColumnIndex, out lastRowIndex, out lastColumnIndex);
                if (cellSpan == null)
                    return;

                var length = value.Value;
                for (int i = firstRowIndex; i < lastRowIndex; i++)
                {
                    for (int j = 0; j < cellSpan.ColumnCount; j++)
                    {
                        var cell = cellSpan[i, j];
                        if (cell == null)
                            continue;

                        cell.Height = length;
                    }
                }

            }
        }

        public C1Table Table
        {
            get
            {
                C1TableCell start, end;
                return EditExtensions.FindTable(this, out start, out end);
            }
        }

        public IEnumerable<C1Table> Tables
        {
            get
            {
                C1Table table = Start.Element.GetParents().OfType<C1Table>().LastOrDefault();
                if (table != null)
                    yield return table;

                foreach (C1Table t in this.Elements.OfType<C1Table>())
                {
                    yield return t;
                }
            }
        }

        public void ToLowercase()
        {
            TextTransform((p, c) => Char.ToLower(c, System.Globalization.CultureInfo.CurrentCulture));
        }

        public void ToUppercase()
        {
            TextTransform((p, c) => Char.ToUpper(c, System.Globalization.CultureInfo.CurrentCulture));
        }

        public void ToggleCase()
        {
            TextTransform((p, c) => Char.IsUpper(c) ? Char.ToLower(c, System.Globalization.CultureInfo.CurrentCulture) : Char.ToUpper(c, System.Globalization.CultureInfo.CurrentCulture));
        }

        public void CapitalizeWords()
        {
            TextTransform((p, c) => p.IsWordStart ? Char.ToUpper(c, System.Globalization.CultureInfo.CurrentCulture) : Char.ToLower(c, System.Globalization.CultureInfo.CurrentCulture));
        }

        internal int Distance
        {
            get { return End.DistanceTo(Start); }
        }

        public override bool Equals(object obj)
        {
            var range = obj as C1TextRange;
            // Equality means the same start and end pointers, decided by the == operator.
            return range != null && range==this;
        }

        public static bool operator ==(C1TextRange range1, C1TextRange range2)
        {
            return (object) range1 == (object) range2 ||
                   ((object) range1 != null && (object) range2 != null && range1.Start == range2.Start && range1.End == range2.End);
        }

        public static bool operator !=(C1TextRange range1, C1TextRange range2)
        {
            return !(range1 == range2);
        }

        public override int GetHashCode()
        {
            // Consistent with equality, the hash combines the hashes of the start and end
            // pointers.
            return Start.GetHashCode() ^ End.GetHashCode();
        }

        static T GetNullableValue<T>(Func<C1TextElement, T> getValue, IEnumerable<C1TextElement> elements) where T : class
        {
            IEnumerator<C1TextElement> enumerator = elements.GetEnumerator();
            if (!enumerator.MoveNext())
                return null;
            // Values are compared with Equals; the first value differing from the first element's
            // value makes the result null.
            var commonValue = getValue(enumerator.Current);
            while (enumerator.MoveNext())
            {
                if (!Equals(getValue(enumerator.Current), commonValue))
                    return null;
            }
            return commonValue;
        }

        internal T GetRunsNullableValue<T>(Func<C1TextElement, T> getValue) where T : class
        {
            return GetNullableValue(getValue, Runs.Cast<C1TextElement>());
        }

        T? GetRunsValue<T>(Func<C1TextElement, T> getValue) where T : struct
        {
            // Struct values are boxed to reuse the class-only comparison, then unboxed to a
            // nullable where null means mixed or empty.
            return (T?) GetRunsNullableValue<object>(el => getValue(el));
        }

        IEnumerable<T> GetElements<T>() where T : C1TextElement
        {
            return Elements.SelectMany(el => GetElementsImpl<T>(el));
        }

        internal void SetRunsValue<T>(StyleProperty property, T value)
        {
            // Runs are split at the range edges first, so the style is applied only to the
            // selected text.
            TrimRuns();
            ApplyStyle(property, value, Runs);
            // List items fully in the range get the same run style so their markers match the
            // text.
            ApplyStyle(property, value, GetElements<C1ListItem>());
            IEnumerable<C1List> list = GetElements<C1List>();
            foreach (C1List l in list)
            {
                l.ResetMargin();
                if (l.Children.Count() > 0)
                {
                    var li = l.Children[0] as C1ListItem;
                    var c1liv = new C1ListItemView(null, li);
                    double c = 0;
                    // The first item's bullet is built to measure it, and the list's left margin
                    // grows to at least the bullet's width so a larger marker still fits.
                    var ele = c1liv.CreateBullet(li, 99, out c);
                    double pad = l.Margin.Left;
                    pad = Math.Max(pad, ele.ActualWidth);
                    l.SetValue(C1TextElement.MarginProperty, new Thickness(pad, l.Margin.Top, l.Margin.Right, l.Margin.Bottom));
                }
            }
        }

        void SetRunsValue<T>(StyleProperty property, T? value) where T : struct
        {
            if (value != null)
                SetRunsValue(property, value.Value);
        }

        T GetBlocksNullableValue<T>(Func<C1Block, T> getValue) where T : class
        {
            return GetNullableValue(el => getValue(el as C1Block), Blocks.Cast<C1TextElement>());
        }

        T? GetBlocksValue<T>(Func<C1Block, T> getValue) where T : struct
        {
            return (T?) GetBlocksNullableValue<object>(el => getValue(el));
        }

        void SetBlocksValue<T>(StyleProperty property, T value)
        {
            ApplyStyle(property, value, Blocks);
        }

        void SetBlocksValue<T>(StyleProperty property, T? value) where T : struct
        {
            if (value == null)
                return;
            SetBlocksValue(property, value.Value);
        }

        static void ApplyStyle<E, T>(StyleProperty property, T value, IEnumerable<E> elements) where E : C1TextElement
        {
            foreach (var element in elements)
            {
                object val;

                // Clearing the local value only when the parent already yields the requested value
                // lets an inherited property fall back to the parent instead of storing a
                // redundant copy; otherwise the value is set only when the effective value
                // differs.
                if (element.Style.TryGetValue(property, out val) && !Equals(val, value) && property.Inherited && element.Parent != null && Equals(element.Parent.GetValue<T>(property), value))
                    element.ClearValue(property);
                else if (!Equals(element.GetValue<T>(property), value))
                    element.SetValue(property, value);
            }
        }

        void TextTransform(Func<C1TextPointer, char, char> transform)
        {
            foreach (C1Run run in Runs)
            {
                // Each run is clipped to the range, so the first and last runs are transformed
                // only over the part inside Start..End.
                C1TextPointer start = run.ContentStart < Start ? Start : run.ContentStart, end = run.ContentEnd > End ? End : run.ContentEnd;
                var sb = new StringBuilder();
                for (C1TextPointer p = start; p < end; p = p.GetPositionAtOffset(1))
                {
                    sb.Append(transform(p, run.Text[p.Offset]));
                }
                // The text is removed and reinserted in one span per run, so the run keeps its
                // formatting while its characters change; the length is unchanged because each
                // character maps to exactly one character.
                run.Remove(start.Offset, end.Offset - start.Offset);
                run.Insert(start.Offset, sb.ToString());
            }
        }

        private Thickness GetThickness(Func<C1Block, Thickness> getValue)
        {
            var firstBlock = Blocks.FirstOrDefault();
            // An empty range yields a zero Thickness.
            var thickness = firstBlock != null ? getValue(firstBlock) : default(Thickness);

            foreach (var block in Blocks)
            {
                var blockSize = getValue(block);
                // Each side that differs among the blocks becomes NaN, meaning mixed; SetThickness
                // in turn leaves NaN sides unchanged.
                if (blockSize.Left != thickness.Left)
                    thickness.Left = Double.NaN;
                if (blockSize.Right != thickness.Right)
                    thickness.Right = Double.NaN;
                if (blockSize.Top != thickness.Top)
                    thickness.Top = Double.NaN;
                if (blockSize.Bottom != thickness.Bottom)
                    thickness.Bottom = Double.NaN;
            }

            return thickness;
        }

        void SetThickness(StyleProperty property, Thickness value)
        {
            foreach (var block in Blocks)
            {
                var current = block.GetValue<Thickness>(property);
                if (!Double.IsNaN(value.Left))
                    current.Left = value.Left;
                if (!Double.IsNaN(value.Right))
                    current.Right = value.Right;
                if (!Double.IsNaN(value.Top))
                    current.Top = value.Top;
                if (!Double.IsNaN(value.Bottom))
                    current.Bottom = value.Bottom;

                if (current != block.GetValue<Thickness>(property))
                    block.SetValue(property, current);
            }
        }

        IEnumerable<T> GetElementsImpl<T>(C1TextElement el) where T : C1TextElement
        {
            var parents = el.GetParents();
            parents.Add(el);
            List<T> elements = new List<T>();
            foreach (C1TextElement pp in parents)
                if (pp is T)
                    if ((pp.ContentStart >= Start
                    || pp.ContentStart.GetOffsetToPosition(Start, tag => true) == 0)
                    && (pp.ContentEnd <= End || pp.ContentEnd.GetOffsetToPosition(End, tag => true) == 0))
                        elements.Add(pp as T);
            return elements;
        }
    }
}
