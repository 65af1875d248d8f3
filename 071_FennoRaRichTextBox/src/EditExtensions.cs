#if FENNORA
using FennoRa.RichTextBox.Documents;
#else
using C1.Phone.RichTextBox.Documents;
#endif
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

#if FENNORA
namespace FennoRa.RichTextBox
#else
namespace C1.Phone.RichTextBox
#endif
{
    /// <summary>
    /// Extension members that implement high-level editing operations on text tree content. 
    /// </summary>
    public static class EditExtensions
    {
        /// <summary>
        /// Delete all contents in the range, with the given selection state.
        /// </summary>
        /// <param name="range">Text range</param>
        /// <param name="hasSelection">Whether range is current selected or not.
        /// <para>
        /// If it's selected, the whole text (including formatting) will be deleted.</para>
        /// <para>
        /// If not, after deleted text, deleted part will use right text's style.</para>
        /// </param>
        /// <param name="needDeleteTable">When it's true, if range contains whole table, the table will be deleted.
        /// Otherwise, only all cells inside will be removed</param>
        /// <returns>Position in the text</returns>
        public static C1TextPointer Delete(this C1TextRange range, bool hasSelection = true, bool needDeleteTable = false)
        {
            if (range == null)
            {
                throw new ArgumentNullException("range");
            }

            C1TableCell startCell, endCell;
            var table = FindTable(range, out startCell, out endCell);
            // Whole-table deletion needs a table with at least one row group, one row and one
            // cell, so th[0, 0] below has something to return.
            if (needDeleteTable && table != null && table.Children.Count > 0 && table.Children[0].Children.Count > 0 && table.Children[0].Children[0].Children.Count > 0)
            {
                // only range contains whole table, delete the table.
                if ((range.Contains(table.ContentStart) && range.Contains(table.ContentEnd)) ||
                    (range.Start == startCell.ContentStart.ClosestCaret && range.End == endCell.ContentEnd.ClosestCaret))
                {
                    // The table counts as wholly selected only when the range starts in its first
                    // grid cell and ends in its last, and these are two different cells; a range
                    // inside a single cell falls through to ordinary deletion.
                    var th = new C1TableHelper(table);
                    var sCell = th[0, 0];
                    var eCell = th[th.RowCount - 1, th.ColumnCount - 1];
                    if (sCell == startCell && eCell == endCell && startCell != endCell)
                    {
                        DeleteTable(range);
                        return range.Start;
                    }
                }
            }

            //special case of backspace combining table cells
            if (startCell != null && startCell != endCell)
            {
                // When a backspace or delete spans two cells and covers only tags, nothing is
                // removed, so two cells are never joined by deleting the boundary between them.
                if (range.Symbols.All(s => s is Tag))
                {
                    return range.Start;
                }
            }

            // EditRanges may split the range into several pieces. If it does, each piece is
            // deleted on its own and the first non-null pointer is returned.
            List<C1TextRange> rangeList = range.EditRanges.ToList();

            // EditRanges, and not single range that called it, created a collection
            // with the proper business objects to process.
            if (rangeList.First() != range)
            {
                C1TextPointer pointer = null;
                foreach (C1TextRange rng in rangeList)
                {
                    // The recursive call uses the default arguments, so each piece is deleted as a
                    // selection and never as a whole table.
                    C1TextPointer retPointer = Delete(rng);
                    pointer = pointer ?? retPointer;
                }
                return pointer;
            }

            //special case of selection all table contents
            if (table != null && startCell != null && endCell != null && startCell != endCell)
            {
                C1TextPointer deletePointer = null;

                // Only the content inside each cell from startCell to endCell is cleared, so the
                // table structure stays in place. The walk follows NextSibling, so it stays within
                // the row of startCell; if endCell is in another row it runs to the end of that
                // row.
                for (var cell = startCell; cell != null && cell != endCell.NextSibling; cell = cell.NextSibling as C1TableCell)
                {
                    // hasSelection is false here, so each emptied cell takes the style of the text
                    // to its right and not the deleted formatting.
                    var result = DeleteAll(new C1TextRange(cell.ContentStart.ClosestCaret, cell.ContentEnd.ClosestCaret), false);
                    deletePointer = deletePointer ?? result;
                }

                return deletePointer;
            }

            if (!hasSelection)
            {
                return DeleteAll(range);
            }

            return DeleteAll(range, hasSelection);
        }

        /// <summary>
        /// Whether element has C1ListItem as parent
        /// </summary>
        /// <param name="element">element to be checked</param>
        /// <returns></returns>
        private static bool HasC1ListItemParent(C1TextElement element)
        {
            // Walks the whole ancestor chain, so a paragraph nested at any depth inside a list
            // item counts.
            List<C1TextElement> parents = element.GetParents();
            foreach (C1TextElement parent in parents)
            {
                if (parent is C1ListItem)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Get the Hyperlink by the dir
        /// </summary>
        /// <param name="pointer">The specified pointer</param>
        /// <param name="dir">The pointer direction</param>
        /// <returns></returns>
        private static C1TextElement GetHyperlink(C1TextPointer pointer, LogicalDirection dir)
        {
            // Looks for a hyperlink boundary tag at the same text distance as pointer, first
            // scanning backward and then forward. For Forward it accepts a start tag, for Backward
            // an end tag. If neither is found, it falls back to the nearest hyperlink ancestor, or
            // null.
            var element = pointer.Element;
            if (element is C1Hyperlink)
            {
                return element;
            }

            var point = pointer;
            // DistanceTo counts text distance only, so the loop crosses tags that sit at the same
            // caret spot and stops at the first real character.
            while (point != null && point.DistanceTo(pointer) == 0)
            {
                if (point.Element is C1Hyperlink)
                {
                    if ((dir == LogicalDirection.Forward && (point.Symbol is StartTag)) ||
                        (dir == LogicalDirection.Backward && (point.Symbol is EndTag)))
                    {

                        return point.Element;
                    }
                }
                point = point.GetPositionAtOffset(-1);
            }

            point = pointer;
            while (point != null && point.DistanceTo(pointer) == 0)
            {
                if (point.Element is C1Hyperlink)
                {
                    if ((dir == LogicalDirection.Forward && (point.Symbol is StartTag)) ||
                        (dir == LogicalDirection.Backward && (point.Symbol is EndTag)))
                    {

                        return point.Element;
                    }
                }
                point = point.GetPositionAtOffset(1);
            }

            return element.GetParents().Where(p => p is C1Hyperlink).FirstOrDefault();
        }

        /// <summary>
        /// Removes everything from range.Start through range.End, then joins the blocks that were
        /// split, makes sure a caret run exists, restores the formatting of the first deleted
        /// character, and keeps a caret inside a hyperlink when the whole range lay inside one
        /// link.
        /// </summary>
        private static C1TextPointer DeleteAll(C1TextRange range, bool hasSelection = false)
        {
            var root = range.Start.Element.Root;

            C1TextPointer start = range.Start;
            // Skips the opening tags of inline elements so that the captured style belongs to the
            // first character of real content and not to an outer span.
            while (start.Symbol is Tag && (start.Symbol as Tag).Element is C1Inline && start < range.End)
            {
                start = start.GetPositionAtOffset(1);
            }

            // Style and parent span are taken before anything is removed, because both elements
            // may be gone once the loop has run.
            var style = new C1TextElementStyle(start.ClosestCaret.Element.Style);
            var span = start.ClosestCaret.Element.Parent as C1Span;

            //get hyperlink if the start and end are in a same hyperlink
            bool isInAHyperlink = false;
            C1TextElement linkStart = null, linkEnd = null;
            if (hasSelection)
            {
                var startPointer = range.Start;
                var endPointer = range.End;
                // Pointers are put in document order so that Forward and Backward look at the
                // correct ends of the selection.
                if (startPointer > endPointer)
                {
                    startPointer = range.End;
                    endPointer = range.Start;
                }
                linkStart = GetHyperlink(startPointer, LogicalDirection.Forward);
                linkEnd = GetHyperlink(endPointer, LogicalDirection.Backward);
                // Only a selection that starts and ends inside the same hyperlink keeps a caret in
                // a link afterwards.
                if (linkStart != null && linkStart == linkEnd)
                {
                    isInAHyperlink = true;
                }
            }

            // Each pass either removes a whole element and continues at the slot it left behind,
            // or trims content and then moves forward by one. The pointer stays valid because it
            // is rebuilt from the parent and index, or moved by offset.
            C1TextPointer current = range.Start;
            while (current != null && current <= range.End)
            {
                var element = current.Element;
                var hasC1ParentList = HasC1ListItemParent(element);

                // if is in the start of element, check whether we should delete whole element
                if (current == current.Element.ContentStart)
                {
                    // Inside a list, an element is removed whole only at a tag. This keeps the
                    // list item from vanishing when deletion only touches its text.
                    if ((hasC1ParentList && current.Symbol is Tag) || !hasC1ParentList)
                    {
                        // and start of range is higher than start of C1TextElement or C1TextElement is C1Inline
                        if (range.End >= element.ContentEnd && !element.IsRoot
                            && !(element is C1TableCell))
                        {
                            //Do not delete child element if its patent is C1TableCell
                            if (FindParent(current, el => el is C1TableCell) == null)
                            {
                                // A block is removed whole only when the range also began before
                                // it. Otherwise its leading content is trimmed so the first block
                                // survives for the join further down. Inline elements are always
                                // removed whole.
                                if (range.Start < element.ContentStart || element is C1Inline)
                                {
                                    if (element.Parent.IsEditable)
                                    {
                                        // The pointer is taken as the parent and index before
                                        // Remove, because the element's own positions stop being
                                        // valid once it is detached.
                                        current = new C1TextPointer(element.Parent, element.Index);
                                        element.Remove();

                                        continue;
                                    }
                                }
                            }
                        }
                    }
                }

                // Read-only elements are stepped over and never changed.
                if (!element.IsEditable)
                {
                    current = current.GetPositionAtOffset(1);
                    continue;
                }

                // if we're in last element, all content in it should be deleted.
                if (range.End.Element == element)
                {
                    // The range ends inside this element, so removing up to range.End.Offset
                    // finishes the job.
                    element.Remove(current.Offset, range.End.Offset - current.Offset);
                    break;
                }

                // The range goes past this element, so everything from current to its end is
                // cleared.
                if (element.ContentEnd <= range.End)
                {
                    element.Remove(current.Offset, element.ContentEnd.Offset - current.Offset);
                    current = current.GetPositionAtOffset(1);
                    continue;
                }

                // The range ends inside a descendant. Climb to the child of this element that
                // holds range.End and remove only the siblings before it; that child is dealt with
                // on a later pass.
                var end = range.End.Element;
                while (end.Parent != element)
                {
                    end = end.Parent;
                }

                element.Remove(current.Offset, end.Index - current.Offset);
                current = current.GetPositionAtOffset(1);
            }

            // Lists are joined first. If that fails, other blocks are joined, but never table
            // cells, so that two cells are not merged.
            if (!Join(range.Start, range.End, el => el is C1ListItem))
            {
                Join(range.Start, range.End, el => (el is C1Block) && !(el is C1TableCell));
                var start_p = FindParent(range.Start, el => el is C1ListItem);
                var end_p = FindParent(range.End, el => el is C1ListItem);
                // When a deletion starts outside a list and ends inside one, the list item that
                // remains becomes ordinary paragraphs, so the text after the start does not end up
                // as a list item.
                if (start_p == null && end_p != null)
                {
                    UndoList(range);
                }
            }

            // If everything was deleted, the caret may land straight in the document. A paragraph
            // is added because runs can only live in blocks.
            var pos = range.Start.ClosestCaret;
            //For empty doc
            if (pos.Element is C1Document)
            {
                var p = new C1Paragraph();
                pos.Element.Children.Insert(pos.Offset, p);
                pos = p.ContentStart;
            }

            // Inserting an empty string leaves the caret in a run, creating one when needed.
            pos = InsertText(pos, "").Start;

            // restore format state on caret position.
            var styleChanged = style != pos.Element.Style;
            // True when the span that held the first character is now detached and empty, so the
            // new caret run needs to go back inside an equal span. Hyperlinks are left out and are
            // dealt with below.
            var isNewSpanGroup = span != null && span.Parent == null && span.Children.Count == 0 && !(span is C1Hyperlink);
            if (styleChanged || isNewSpanGroup)
            {
                if (!pos.Element.ContentRange.IsEmpty)
                {
                    // If the caret run already holds text, a single empty run is split off at the
                    // caret, so the restored style and grouping affect only new typing.
                    pos = pos == pos.Element.ContentStart ? pos.Split(true).GetPositionAtOffset(-1) : pos.Split().GetPositionAtOffset(-1).Split(true).GetPositionAtOffset(1);
                }
                if (styleChanged)
                {
                    foreach (var pair in style)
                    {
                        pos.Element.SetValue(pair.Key, pair.Value);
                    }
                }
                if (isNewSpanGroup)
                {
                    pos.Element.Parent.Group(span, pos.Element.Index, 1);
                }
            }

            // Past this point the selection lay inside a single hyperlink.
            if (!isInAHyperlink)
            {
                return pos;
            }

            //process the Hyperlink if it is not removed
            if (linkStart != null && linkStart.Parent != null)
            {
                // The link still exists. If the caret fell just outside it, the caret is moved
                // onto the link's first or last run so that typing goes into the link.
                if (pos < linkStart.ContentStart)
                {
                    var firstRun = linkStart.ContentStart.Enumerate(LogicalDirection.Forward).Select(p => p.Element).OfType<C1Run>().FirstOrDefault();
                    pos = firstRun.ContentStart;
                }
                if (pos > linkEnd.ContentEnd)
                {
                    var lastRun = linkEnd.ContentEnd.Enumerate(LogicalDirection.Backward).Select(p => p.Element).OfType<C1Run>().FirstOrDefault();
                    pos = lastRun.ContentEnd;
                }
            }
            else
            {
                // The deletion took the link out of the tree. It is inserted again at the caret
                // holding one empty run, so the next text typed still belongs to the link.
                linkStart.Children.Clear();
                var run = new C1Run();
                linkStart.Children.Add(run);
                pos.InsertInline(linkStart as C1Hyperlink);
                pos = run.ContentStart;
            }
            // Marks the caret so that InsertText places text inside the hyperlink instead of
            // beside it.
            pos.IsHyperlinkPosition = true;
            return pos;
        }

        /// <summary>
        /// Inserts a hard ('new paragraph') break at the specified position.
        /// </summary>
        /// <param name="position">Where to insert</param>
        /// <returns>new position, the caret position of the next text.</returns>
        /// <remarks>
        /// This method won't modify current range.
        /// </remarks>
        public static C1TextPointer InsertHardLineBreak(this C1TextPointer position)
        {
            // Works on a copy with InsertBefore set. The pointer the caller passed in is left
            // unchanged, and the returned copy ends up after the break.
            position = new C1TextPointer(position) { InsertBefore = true };
            // Check to see if the pointer is in list item or table cell.
            // if so, we can't have a block element immediately after or before
            var parent = position.Element;
            // Climbs up to the nearest list item or table element. A list item makes a new list
            // item, and a table element stops Insert from splitting the table.
            while (parent != null && !(parent is C1ListItem) && !(IsTableElement(parent)))
            {
                parent = parent.Parent;
            }

            var li = parent as C1ListItem;
            if (li != null)
            {
                // Enter in an empty list item ends the list at that point, the usual editor
                // behaviour, and does not add one more empty item.
                if (li.HasContent)
                {
                    var newLi = Insert<C1ListItem, C1ListItem>(position);
                    // A list item split at its very end has no content, so it gets an empty
                    // paragraph and run to hold the caret.
                    if (newLi.IsLeaf)
                    {
                        newLi.Children.Add(new C1Paragraph() { new C1Run() });
                    }
                }
                else
                {
                    li.ContentRange.UndoList();
                }
            }
            else
            {
                // Splits the enclosing block. When there is none, as directly inside a cell, the
                // trailing inlines are grouped into a new paragraph.
                var block = Insert<C1Block, C1Paragraph>(position);
                if (block.IsLeaf)
                {
                    block.Children.Add(new C1Run());
                }
            }

            return position; 
        }

        /// <summary>
        /// Inserts a soft ('line break') break at the specified position.
        /// </summary>
        /// <param name="position">Where to insert</param>
        /// <returns>new position, the caret position of the next text.</returns>
        /// <remarks>
        /// This method won't modify current range.
        /// </remarks>
        public static C1TextPointer InsertSoftLineBreak(this C1TextPointer position)
        {
            if (position == null)
            {
                throw new ArgumentNullException("position");
            }

            var result = position;
            // GetParents is used with LastOrDefault, which gives the block nearest to the caret,
            // assuming the list runs from root to leaf the way FindTable relies on it.
            var block = position.Element.GetParents().LastOrDefault(e => e is C1Block || e is C1Document);
            // At the very end of a block, a newline alone would leave an extra blank line, so the
            // element is split first and the new position is placed in the part after the split.
            if (block != null && block.ContentEnd.DistanceTo(result) == 0)
            {
                // We are at the end of a block, break the block into to so that we don't get spurious blank line
                var blockLoc = result.Element.Split(result.Offset, true);
                var cell = blockLoc.Element.Children[blockLoc.Offset];
                result = cell.ContentStart;
                var rng = new C1TextRange(position, position);
                // The return value is not used; result already points into the part after the
                // split.
                ReplaceText(rng, "\n");
            }
            else
            {
                result = ReplaceText(new C1TextRange(position, position), "\n").End;
            }
            return result;
        }


        /// <summary>
        /// Replace all characters within a range with the <paramref name="text"/> specified.
        /// The new text will have the same formatting as that of the first character of the range.
        /// </summary>
        /// <param name="range">Text range</param>
        /// <param name="text">Text to replace with</param>
        /// <param name="styledRun">Style for the text. If it's null, text will use existing one</param>
        /// <returns>The new text range</returns>
        [Obsolete("Use the overload without the styledRun parameter")]
        public static C1TextRange ReplaceText(C1TextRange range, string text, C1Run styledRun)
        {
            return ReplaceText(range, text);
        }

        /// <summary>
        /// Replace all characters within a range with the <paramref name="text"/> specified.
        /// The new text will have the same formatting as that of the first character of the range.
        /// </summary>
        /// <param name="range">Text range</param>
        /// <param name="text">Text to replace with</param>
        /// <returns>The new text range</returns>
        public static C1TextRange ReplaceText(this C1TextRange range, string text)
        {
            if (range == null)
            {
                throw new ArgumentNullException("range");
            }

            // The range is deleted as a selection first, so the inserted text picks up formatting
            // from where the deletion leaves the caret.
            if (!range.IsContentEmpty)
            {
                range = new C1TextRange(range.Delete(true));
            }

            return InsertText(range.Start, text);
        }

        /// <summary>
        /// Inserts an inline object at the specified position.
        /// </summary>
        /// <param name="position">Where to insert</param>
        /// <param name="inline">Inline object to insert</param>
        /// <returns>Position of the object</returns>
        public static C1TextPointer InsertInline(this C1TextPointer position, C1Inline inline)
        {
            if (position == null)
            {
                throw new ArgumentNullException("position");
            }

            // Moves to the nearest position in an element with no children, which is a run or an
            // empty container, so the object goes into the inline flow and not between blocks.
            position = position.Closest(p => p.Element.Children.Count == 0, (p1, p2) => p1.DistanceTo(p2));
            if (position.Element is C1Inline && !position.Element.IsRoot)
            {
                // Splits the enclosing inline, so the object becomes its sibling and not a child
                // of a run. The root is never split.
                position = position.Element.Split(position.Offset);
            }
            position.Element.Children.Insert(position.Offset, inline);
            if (inline is C1InlineUIContainer)
            {
                // A UI container needs a run right after it so the caret has a place to stand. One
                // is added only when there is not one already.
                var next = position.Element.Children[position.Offset].NextSibling;
                if (!(next is C1Run))
                {
                    position.Element.Children.Insert(position.Offset + 1, new C1Run());
                }
            }
            return position;
        }

        /// <summary>
        /// Make the text range into hyperlink.
        /// </summary>
        /// <param name="range">Text range</param>
        /// <param name="uri">Hyperlink URI</param>
        /// <param name="targetName">Name of link target (to show in new window/frame)</param>
        /// <remarks>
        /// Make the hyperlink will modify current range.
        /// </remarks>
        public static void MakeHyperlink(this C1TextRange range, Uri uri, string targetName = null)
        {
            if (range == null)
            {
                throw new ArgumentNullException("range");
            }

            // Old links are removed and runs are trimmed to the range first. Otherwise the new
            // link could nest in an old one or take in text beyond the selection.
            range.RemoveHyperlinks();
            range.TrimRuns();

            // Leaves that share a parent are wrapped together, one hyperlink per parent. This
            // assumes the leaves of each group are contiguous, because Group takes the whole index
            // span from first to last.
            foreach (var g in range.Elements.Where(el => el.IsLeaf && el is C1Inline).GroupBy(el => el.Parent))
            {
                var hyper = new C1Hyperlink
                {
                    NavigateUri = uri,
                    Foreground = new SolidColorBrush(Colors.Blue),
                    TextDecorations = C1TextDecorations.Underline,
                    TargetName = targetName
                };
                var first = g.First();
                first.Parent.Group(hyper, first.Index, g.Last().Index - first.Index + 1);
                foreach (var run in g.OfType<C1Run>())
                {
                    var decorations = run.TextDecorations ?? new C1TextDecorationCollection();
                    var decoration = C1TextDecorations.Underline[0];
                    if (!decorations.Contains(decoration))
                    {
                        decorations.Add(decoration);
                    }

                    // Setting the property to null and then to the collection makes the dependency
                    // property notice the change even when the same collection instance is
                    // assigned again.
                    run.TextDecorations = null; //to refresh DP in C1Run
                    run.TextDecorations = decorations;
                }
            }
        }

        /// <summary>
        /// Remove hyperlink from the given text range.
        /// </summary>
        /// <param name="range">Text range</param>
        /// <remarks>
        /// This method will modify current range.
        /// </remarks>
        public static void RemoveHyperlinks(this C1TextRange range)
        {
            if (range == null)
            {
                throw new ArgumentNullException("range");
            }

            var links = new List<C1TextElement>();
            foreach (var hlo in range.Elements)
            {
                // Finds the hyperlink at or above each element. Comparing only with the last link
                // found skips repeats that come next to each other as the range is walked.
                var link = hlo.GetParents().Concat(new[] { hlo }).FirstOrDefault(p => p is C1Hyperlink);
                if (link != null && link != links.LastOrDefault())
                {
                    links.Add(link);

                    foreach (var run in link.Children.OfType<C1Run>())
                    {
                        var decorations = new C1TextDecorationCollection();
                        // Only the underline added by the link is dropped. Other decorations stay,
                        // and duplicates are removed.
                        foreach (var decoration in (run.TextDecorations ?? new C1TextDecorationCollection()).Except(C1TextDecorations.Underline))
                        {
                            if (!decorations.Contains(decoration))
                            {
                                decorations.Add(decoration);
                            }
                        }

                        if (decorations.Count == 0)
                        {
                            run.TextDecorations = null;
                        }
                        else
                        {
                            run.TextDecorations = null; //to refresh DP in C1Run
                            run.TextDecorations = decorations;
                        }
                    }
                }
            }

            if (links.Count > 0)
            {
                // Ungrouping waits until the loop is done, so the tree is not changed while
                // range.Elements is being enumerated.
                links.ForEach(h => h.UnGroup());
            }
        }

        /// <summary>
        /// Insert text to the position
        /// </summary>
        /// <param name="position">Where to insert</param>
        /// <param name="text">Text string to be inserted</param>
        /// <returns>new range, containing inserted text</returns>
        /// <remarks>
        /// This method won't modify current range.
        /// </remarks>
        public static C1TextRange InsertText(C1TextPointer position, string text)
        {
            if (position == null)
            {
                throw new ArgumentNullException("position");
            }

            // A hyperlink caret is kept as it is, because ClosestCaret could move it outside the
            // link.
            if (!position.IsHyperlinkPosition)
            {
                position = new C1TextPointer(position.ClosestCaret);
            }
            
            // Line endings are normalised so that "\r\n" and "\n" give the same text. The returned
            // pointer is based on text.Length after this change.
            text = TextHelper.NormalizeNewlines(text);
            var run = position.Element as C1Run;
            //if current run is a Hyperlink child run, 
            //insert a new run besides Hyperlink
            var isHyperlinkChildRun = position.IsHyperlinkPosition == false && run != null && position == run.ContentStart
                && run.GetParents().Where(p => p is C1Hyperlink).Count() > 0;

            if (run == null || isHyperlinkChildRun)
            {               
                var first = position.Enumerate(LogicalDirection.Backward).Select(p => p.Element).OfType<C1Run>().FirstOrDefault();
                // Where possible the text is added to the end of the run just before the caret, so
                // it keeps that run's formatting.
                if (first != null && position.DistanceTo(first.ContentEnd) == 0 && first.ContentEnd.IsCaretPosition)
                {
                    position = first.ContentEnd;
                    run = first;
                }
                else if (isHyperlinkChildRun)
                {
                    var hyperParent = run.GetParents().Where(p => p is C1Hyperlink).FirstOrDefault();
                    run = new C1Run();
                    // The new run goes into the link's parent at the link's own offset, so it
                    // comes just before the link.
                    hyperParent.Parent.Children.Insert(hyperParent.Index, run);
                    position = run.ContentStart;
                }
                else
                {
                    // Containers that cannot hold a run are split upward until one can. The loop
                    // stops at a cell, a list item or the root, because splitting those would
                    // break table or list structure.
                    while (!position.Element.IsValidChild(typeof(C1Run)) && !(position.Element is C1TableCell) && !(position.Element.IsRoot) && !(position.Element is C1ListItem))
                    {
                        position = position.Element.Split(position.Offset);
                    }

                    // A cell cannot hold runs directly, so a paragraph is created for the new run.
                    if (position.Element is C1TableCell)
                    {
                        var p = new C1Paragraph();
                        position.Element.Children.Insert(position.Offset, p);
                        position = p.ContentStart;
                    }

                    //if position is on run end, new run's style will as same as the original run if need
                    run = (first != null && first.Parent == position.Element) ? first.ShallowClone() as C1Run : new C1Run();
                    position.Element.Children.Insert(position.Offset, run);
                    position = run.ContentStart;
                }
            }

            run.Insert(position.Offset, text);

            var newPosition = position.GetPositionAtOffset(text.Length);
            if (position.IsHyperlinkPosition)
            {
                position.IsHyperlinkPosition = false;
                newPosition.IsHyperlinkPosition = true;
            }
            // The returned range is collapsed to the end of the inserted text.
            return new C1TextRange(newPosition);
        }

        /// <summary>
        /// Undo the effect of a list; convert list items to paragraphs.
        /// </summary>
        /// <param name="range">Range to be worked on</param>
        /// <remarks>
        /// This method will modify current range.
        /// </remarks>
        public static void UndoList(this C1TextRange range)
        {
            if (range == null)
            {
                throw new ArgumentNullException("range");
            }

            // UndoList(range, list) is called for each list reported by range.Lists.
            foreach (var list in range.Lists)
            {
                UndoList(range, list);
            }
        }

        /// <summary>
        /// Undo the effect of a list; convert list items to paragraphs.
        /// </summary>
        /// <param name="range">Range to be worked on</param>
        /// <param name="list">List</param>
        private static void UndoList(C1TextRange range, C1List list)
        {
            if (list == null)
            {
                return;
            }

            // Copy the collection, because it will be changed in the loop below
            List<C1TextElement> selectedListItems = list.Children.Where(el => el.ContentRange.Intersects(range)).ToList();
            foreach (var li in selectedListItems)
            {
                // Splits the list at the item and again one item later, so the item sits alone in
                // a list of its own. Ungrouping that list then leaves the item in the list's
                // parent. Items in the same list that fall outside the range keep their list.
                li.Parent.Split(li.Index);
                li.Parent.Split(1);
                li.Parent.UnGroup();
                if (li is C1ListItem)
                {
                    var listItem = (C1ListItem)li;
                    // An item's alignment that differs from Left is pushed down to its blocks, so
                    // it is not lost when the item is ungrouped.
                    if (listItem.TextAlignment != C1TextAlignment.Left)
                    {
                        var oldTextAlign = listItem.TextAlignment;
                        var setPropsList = li.Children.OfType<C1Block>().ToList();
                        setPropsList.ForEach(p => p.TextAlignment = oldTextAlign);
                    }
                    // Inlines at the start or end of an item are wrapped in paragraphs before the
                    // item is ungrouped, so no bare inlines end up at block level.
                    var count1 = li.Children.TakeWhile(el => el is C1Inline).Count();
                    li.Group(new C1Paragraph(), 0, count1);
                    var count2 = li.Children.Reverse().TakeWhile(el => el is C1Inline).Count();
                    li.Group(new C1Paragraph(), li.Children.Count - count2, count2);
                    li.UnGroup();
                }
            }
        }

        /// <summary>
        /// Make a list out of paragraphs/headers, or create sub-list within existing list.
        /// </summary>
        /// <param name="range">C1TextRange.</param>
        /// <param name="style">Style for list marker.</param>
        /// <returns>Newly created list.</returns>
        /// <remarks>
        /// This method doesn't modify current range.
        /// </remarks>
        public static C1List MakeList(this C1TextRange range, TextMarkerStyle style)
        {
            if (range == null)
            {
                throw new ArgumentNullException("range");
            }

            // Lists already in the range are removed first, so one MakeList call never nests a
            // list in a list.
            UndoList(range); // remove embedded lists first

            C1List list = null;
            var blocks = range.Blocks.ToList();
            // Blocks are grouped into runs of non-table blocks that sit next to each other. Each
            // table element forms its own group and is handled on its own.
            var selectedBlockGroup = Algorithms.GroupSequences(blocks, (b, b2) => !IsTableElement(b) && !IsTableElement(b2));
            foreach (var selectedBlocks in selectedBlockGroup)
            {
                var firstBlock = selectedBlocks.First();
                //if block is in table cells, range for make list operation will be refined.
                if (IsTableElement(firstBlock))
                {
                    // Inline content directly in a cell is wrapped in a paragraph first, so that
                    // the recursive call below finds a block to turn into a list item.
                    if (!(firstBlock.Children.FirstOrDefault() is C1Block))
                    {
                        firstBlock.Group(new C1Paragraph(), 0, firstBlock.Children.TakeWhile(e => !(e is C1Block)).Count());
                    }
                    var caretStart = firstBlock.ContentStart.Closest(p => p.IsCaretPosition, (p1, p2) => p1.DistanceTo(p2), firstBlock);
                    var caretEnd = firstBlock.ContentEnd.Closest(p => p.IsCaretPosition, (p1, p2) => p1.DistanceTo(p2), firstBlock);
                    // The cell's caret range is clamped to the selection, so only the selected
                    // part of the cell becomes a list.
                    if (caretStart < range.Start)
                    {
                        caretStart = range.Start;
                    }
                    if (caretEnd > range.End)
                    {
                        caretEnd = range.End;
                    }
                    // The recursive call returns the list it creates, but this method still
                    // returns the last list made outside a table, or null if there was none.
                    MakeList(new C1TextRange(caretStart, caretEnd), style);
                    continue;
                }

                var startIndex = firstBlock.Index;
                // Assumes the blocks of a group are siblings with no gaps, because the group is
                // built from the index of the first block to the index of the last.
                var count = selectedBlocks.Last().Index - firstBlock.Index + 1;
                list = new C1List() { MarkerStyle = style };
                firstBlock.Parent.Group(list, startIndex, count);
                foreach (var block in selectedBlocks)
                {
                    var li = new C1ListItem();
                    var first = block as C1TextElement;
                    // Font settings come from the deepest first descendant, which is the first
                    // run, so the marker matches the first character of the item.
                    while (first.Children.Any())
                    {
                        first = first.Children.First();
                    }
                    li.FontSize = first.FontSize;
                    li.LineHeight = first.LineHeight;
                    li.FontWeight = first.FontWeight;
                    li.FontFamily = first.FontFamily;
                    li.FontStyle = first.FontStyle;

                    // Alignment moves from the block to the list item, so the marker lines up with
                    // the text. Set directly on the block, it is reset to Left. Found only in the
                    // style, it is removed from the style.
                    C1TextAlignment alignment = C1TextAlignment.Left;
                    if (block.TextAlignment != C1TextAlignment.Left)
                    {
                        alignment = block.TextAlignment;
                        block.TextAlignment = C1TextAlignment.Left;
                    }
                    else if (block.Style.ContainsKey(C1Block.TextAlignmentProperty) && (C1TextAlignment)block.Style[C1Block.TextAlignmentProperty] != C1TextAlignment.Left)
                    {
                        alignment = (C1TextAlignment)block.Style[C1Block.TextAlignmentProperty];
                    }
                    if (alignment != C1TextAlignment.Left)
                    {
                        li.TextAlignment = alignment;
                        if (block.Style.ContainsKey(C1Block.TextAlignmentProperty))
                        {
                            block.Style.Remove(C1Block.TextAlignmentProperty);
                        }
                    }
                    block.Parent.Group(li, block.Index, 1);
                }
            }

            return list;
        }

        /// <summary>
        /// Make a list out of paragraphs/headers, or create sub-list within existing list, using Disc marker.
        /// </summary>
        public static C1List MakeList(this C1TextRange range)
        {
            return range.MakeList(TextMarkerStyle.Disc);
        }

        /// <summary>
        /// Lays out again the lists in the given range, so their markers follow a change of their
        /// items' style (marker size and width come from the items).
        /// </summary>
        public static void RefreshList(this C1TextRange range)
        {
            var document = range.Start.Element.Root as C1Document;
            if (document == null || document.RichTextBox == null)
                return;
            var viewManager = document.RichTextBox.ViewManager;
            foreach (var list in range.Lists.ToList())
                viewManager.InvalidateLayout(new C1TextRange(list.ContentStart, list.ContentEnd));
            viewManager.InvalidatePaint();
        }

        /// <summary>
        /// Remove all break characters in the given range.
        /// </summary>
        /// <param name="range"></param>
        internal static void RemoveBreaks(this C1TextRange range)
        {
            // A copy is enumerated, because ungrouping blocks changes range.Elements.
            foreach (var element in range.Elements.ToList())
            {
                var run = element as C1Run;
                if (run != null)
                {
                    // Strips newline characters from a run's text, which removes soft breaks.
                    run.Text = new string(run.Text.ToCharArray().Where(c => c != '\n').ToArray());
                }
                else if (element is C1Block)
                {
                    element.UnGroup();
                }
            }
        }

        /// <summary>
        /// Splits the text tree at the position until an element of type <typeparamref name="T"/> can be inserted,
        /// and returns the new element.
        /// </summary>
        /// <typeparam name="T">Type of element to split.</typeparam>
        /// <typeparam name="FallbackT">Type of element created when no element of type <typeparamref name="T"/> can be split.</typeparam>
        /// <param name="position">Where to insert</param>
        /// <returns>The new element.</returns>
        private static T Insert<T, FallbackT>(C1TextPointer position)
            where T : C1TextElement
            where FallbackT : T, new()
        {
            // The tree is split upward until the position lies in an element of type T, or until
            // the root is reached.
            while (!(position.Element is T) && !position.Element.IsRoot)
            {
                position = position.Element.Split(position.Offset, true);
            }

            T result;
            // Table elements are never split. A table there falls through to the fallback branch,
            // which wraps the inline elements that follow in a new element.
            if (position.Element is T && !IsTableElement(position.Element))
            {
                // After the split, the element at the position's offset is the second half, which
                // is the new element.
                position = position.Element.Split(position.Offset, true);
                result = position.Element.Children[position.Offset] as T;
            }
            else
            {
                var count = 0;
                // Counts the run of inline elements that directly follow the position. A count of
                // 0 gives an empty fallback element.
                while (position.Offset + count < position.Element.Children.Count && position.Element.Children[position.Offset + count] is C1Inline)
                {
                    count++;
                }
                result = new FallbackT();
                position.Element.Group(result, position.Offset, count);
            }

            return result;
        }

        /// <summary>
        /// Whether the element is a table, row group, row or cell.
        /// </summary>
        /// <param name="el">Element to be checked.</param>
        /// <returns>True if the element is part of a table structure.</returns>
        private static bool IsTableElement(C1TextElement el)
        {
            return el is C1Table || el is C1TableRowGroup || el is C1TableRow || el is C1TableCell;
        }

        /// <summary>
        /// Joins the matching parents of two positions when they are adjacent siblings of the same type.
        /// </summary>
        /// <param name="pos1">First position.</param>
        /// <param name="pos2">Second position.</param>
        /// <param name="pred">Condition the parents must meet.</param>
        /// <returns>True if the elements were joined.</returns>
        private static bool Join(C1TextPointer pos1, C1TextPointer pos2, Predicate<C1TextElement> pred)
        {
            var first = FindParent(pos1, pred);
            var second = FindParent(pos2, pred);
            // Joins only adjacent siblings of the same type. Two paragraphs with something between
            // them, or a paragraph next to a list, are never merged.
            if (first != null && second != null && first.NextSibling == second && first.GetType() == second.GetType())
            {
                first.JoinSibling();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Finds the closest element, starting at the position's element, that meets the condition.
        /// </summary>
        /// <param name="position">Position to start from.</param>
        /// <param name="pred">Condition to meet.</param>
        /// <returns>The element found, or null.</returns>
        private static C1TextElement FindParent(C1TextPointer position, Predicate<C1TextElement> pred)
        {
            var element = position.Element;
            while (element != null && !pred(element))
            {
                element = element.Parent;
            }

            return element;
        }

        #region Conversion between table, selected text and insert position

        /// <summary>
        /// Inserts a table element in the specified C1TextPosition to the given size and with initial values.
        /// </summary>
        /// <param name="pos">C1TextPoint indicating where to insert.</param>
        /// <param name="rows">Number of rows.</param>
        /// <param name="columns">Number of columns.</param>
        /// <returns>Created C1Table.</returns>
        public static C1Table InsertTable(this C1TextPointer pos, int rows, int columns)
        {
            // The table fills the full width. Each column gets floor(100 / columns) percent: 3
            // columns are 33% each, so 99% in total. columns must be above zero, or the division
            // gives infinity.
            var table = new C1Table
            {
                BorderCollapse = true,
                Width = new C1Length(100, C1LengthUnitType.Percent),
            };
            var columnWidth = new C1Length(Math.Floor(100.0 / columns), C1LengthUnitType.Percent);
            for (var i = 0; i < columns; i++)
            {
                table.Columns.Add(new C1TableColumn { Width = columnWidth });
            }

            var rg = new C1TableRowGroup();
            for (var irow = 0; irow < rows; irow++)
            {
                var row = new C1TableRow();
                // The row group is added only when a first row exists, so rows = 0 gives a table
                // with columns but no children.
                if (irow == 0)
                {
                    table.Children.Add(rg);
                }
                rg.Children.Add(row);
                for (var icol = 0; icol < columns; icol++)
                {
                    row.Children.Add(new C1TableCell
                    {
                        BorderBrush = new SolidColorBrush(Colors.Black),
                        BorderThickness = new Thickness(1),
                        Padding = new Thickness(7, 0, 7, 0),
                        Children = { DefaultCellContent }
                    });
                }
            }

            // Splits upward until the container accepts a table. When the caret sits in a
            // paragraph, that paragraph is split at the caret.
            while (!pos.Element.IsValidChild(typeof(C1Table)) && !(pos.Element.IsRoot))
            {
                pos = pos.Split(true);
            }
            pos.Element.Children.Insert(pos.Offset, table);

            return table;
        }

        /// <summary>
        /// A fresh paragraph with one empty run is made on every read, so that no two cells share
        /// an element instance.
        /// </summary>
        private static C1TextElement DefaultCellContent
        {
            get
            {
                return new C1Paragraph { Children = { new C1Run() } };
            }
        }

        /// <summary>
        /// Converts text of the given range to a C1Table object.
        /// </summary>
        /// <param name="range">Range to be converted.</param>
        /// <returns>Created C1Table.</returns>        
        public static C1Table ConvertTextToTable(this C1TextRange range)
        {
            // Ideographic spaces count as ordinary spaces, so they can act as the fallback
            // delimiter.
            var text = range.Text.Replace('\u3000', ' ');
            if (text.Length == 0)
            {
                return null;
            }

            // Blank lines are dropped, so they never give empty rows.
            string[] rows = text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            if (rows.Length == 0)
            {
                return null;
            }

            // Tab is chosen over comma. A delimiter whose count is the same on every line, taken
            // from the first line, wins. Next comes any tab or comma in the first line. The
            // fallback is a space.
            char delimiter = ' ';
            int tabCount = rows[0].ToCharArray().Count(ch => ch == '\t');
            int commaCount = rows[0].ToCharArray().Count(ch => ch == ',');
            if (tabCount > 0 && rows.All(r => r.ToCharArray().Count(ch => ch == '\t') == tabCount))
            {
                delimiter = '\t';
            }
            else if (commaCount > 0 && rows.All(r => r.ToCharArray().Count(ch => ch == ',') == commaCount))
            {
                delimiter = ',';
            }
            else if (tabCount > 0)
            {
                delimiter = '\t';
            }
            else if (commaCount > 0)
            {
                delimiter = ',';
            }

            Dictionary<int, List<C1TextElement>> cells = new Dictionary<int, List<C1TextElement>>();
            Dictionary<int, int> rowColumnCounts = new Dictionary<int, int>();
            int c = 0, iRow = 0, iColumn = 0, maxColumnCount = 0;

            // The run is split at the start of the range so the content to convert begins on an
            // element boundary.
            if (range.Start.Offset > 0)
            {
                range.Start.Split();
            }

            // A 1x1 table is put in front of the content as a marker. Scanning starts just after
            // its end, and the final table is placed in relation to it before the marker is
            // removed.
            var newTable = range.Start.InsertTable(1, 1);
            // The run is split at the end of the range so the scan stops at an element boundary.
            range.End.Split();
            bool isNewline = false; /* whether new row began */

            var caretPosition = newTable.ContentEnd.GetPositionAtOffset(1);
            while (caretPosition < range.End)
            {
                var run = caretPosition.Element as C1Run;
                if (run != null && caretPosition != caretPosition.Element.ContentEnd)
                {
                    if (run.GetParents().Where(p => p is C1Hyperlink).Count() == 0)
                    {
                        if (run.Text.Length == 0)
                        {
                            caretPosition = run.ContentEnd;
                            continue;
                        }
                        // Works on a copy of the run's text. Splitting the run below changes
                        // run.Text.
                        var src = run.Text.Substring(0, run.Text.Length);
                        // The search starts one character back, or two for runs that are not the
                        // last, so a delimiter at the very end does not cause a split that leaves
                        // an empty cell.
                        var index = src.Length - (run == range.End.Element || src.Length < 2 ? 1 : 2);
                        bool isElementSplitted = false;
                        // Splits the run at every delimiter, scanning right to left so earlier
                        // indexes stay valid. Index 0 is not split here, so the loop ends with
                        // index 0 when the text starts with a delimiter and -1 otherwise.
                        while ((index = src.LastIndexOf(delimiter, index)) > 0)
                        {
                            run.Split(index);
                            isElementSplitted = true;
                            index--;
                        }
                        // For the very first cell, a leading delimiter is split off so the first
                        // cell does not begin with it.
                        if (c == 0 && index == 0 && src.Length > 1)
                        {
                            run.Split(index + 1);
                        }

                        // After a split the same position is scanned again. The pieces are
                        // classified one at a time, each having no delimiter except at its ends.
                        if (isElementSplitted)
                            continue;

                        run.Text = run.Text.Trim(delimiter);

                        // A piece starts a new cell when it began with a delimiter, comes after a
                        // line or cell break, or is the first piece of all. Pieces that are empty
                        // after trimming are dropped.
                        if (index == 0 || (index == -1 && isNewline != false || c == 0))
                        {
                            if (run.Text != "")
                            {
                                cells.Add(c++, new List<C1TextElement> { run });
                                iColumn++;
                            }

                        }
                        else if (index == -1)
                        {
                            // Otherwise the piece belongs to the cell before it, for example the
                            // rest of a run that formatting had split.
                            cells[c - 1].Add(run);
                        }

                        // A piece that ends with a delimiter means the next piece starts a new
                        // cell.
                        isNewline = src.EndsWith(delimiter.ToString());
                        caretPosition = run.ContentEnd;
                        continue;
                    }

                }

                var symbol = caretPosition.GetSymbol(LogicalDirection.Forward);

                if (symbol is Tag)
                {
                    // A structural tag, meaning any tag that does not pass TextTagFilter, ends the
                    // current row. Its column count is stored and the widest row sets the table
                    // width.
                    if (!C1TextRange.TextTagFilter((Tag)symbol))
                    {
                        rowColumnCounts.Add(iRow++, iColumn);
                        maxColumnCount = Math.Max(maxColumnCount, iColumn);
                        iColumn = 0;
                        isNewline = true;
                    }
                }
                else
                {
                    var element = caretPosition.Element;
                    var hyperlink = element.GetParents().Where(x => x is C1Hyperlink).FirstOrDefault();
                    if (hyperlink != null)
                    {
                        // A non-text inline inside a link is taken as the whole hyperlink, and the
                        // scan jumps to its end so the link is not split up.
                        element = hyperlink;
                        caretPosition = element.ContentEnd;
                    }
                    if (isNewline || c == 0)
                    {
                        cells.Add(c++, new List<C1TextElement> { element });
                        iColumn++;
                        isNewline = false;
                    }
                    else
                    {
                        cells[c - 1].Add(element);
                    }
                }

                caretPosition = caretPosition.GetPositionAtOffset(1);
            }

            // The last row has no closing tag inside the range, so it is recorded here.
            rowColumnCounts.Add(iRow++, iColumn);
            maxColumnCount = Math.Max(maxColumnCount, iColumn);
            c = 0;

            // The target position sits next to the marker table's neighbour, so removing the
            // marker afterwards does not disturb it.
            var pos = newTable.Parent.ContentEnd;
            if (newTable.PreviousSibling != null)
            {
                pos = newTable.PreviousSibling.ContentEnd;
            }
            else if (newTable.NextSibling != null)
            {
                pos = newTable.NextSibling.ContentEnd;
            }
            //insert a new table for selected text as whole item.
            var table = pos.InsertTable(iRow, maxColumnCount);

            //remove original table
            newTable.Remove();

            //insert contents of original table to the new table
            var rowGroup = table.Children[0];
            // Cells are filled in order. Row i takes the next rowColumnCounts[i] collected cells
            // and leaves its remaining columns empty.
            for (var i = 0; i < iRow; i++)
            {
                var row = rowGroup.Children[i];
                for (var j = 0; j < rowColumnCounts[i]; j++)
                {
                    // The placeholder run is replaced by the collected elements, which are moved
                    // from the old place in the document to this paragraph.
                    var cell = row.Children[j].EnumerateSubtree().OfType<C1Run>().FirstOrDefault(); // clear cell content
                    if (cell != null)
                    {
                        var p = cell.Parent;
                        cell.Remove();
                        foreach (var te in cells[c])
                        {
                            if (te != null)
                            {
                                te.Remove();
                            }

                            p.Children.Add(te);
                        }
                    }

                    c++;
                }
            }

            return table;
        }

        #endregion

        #region Table row/column Operation

        /// <summary>
        /// Determines whether table columns or rows can be added or deleted.
        /// </summary>
        /// <param name="range">Range to be used.</param>
        /// <returns>True if table operations are allowed on range.</returns>
        public static bool CanInsertColumnsOrRows(this C1TextRange range)
        {
            C1TableCell startCell, endCell;
            FindTable(range, out startCell, out endCell);
            if (startCell == null || endCell == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Inserts columns on the right of table cells in range.
        /// </summary>
        /// <param name="range">Range to be used.</param>
        /// <returns>List of inserted C1TableColumn objects.</returns>
        public static IList<C1TableColumn> InsertColumnsRight(this C1TextRange range)
        {
            List<C1TableColumn> columns = new List<C1TableColumn>();

            int r1, c1, r2, c2;
            var helper = range.GetCellSpan(out r1, out c1, out r2, out c2);
            // Adds one column per grid cell in the first selected row, stepping by ColumnSpan, so
            // a merged cell counts once. Every insert happens at c2, so the new columns all sit to
            // the right of the selection.
            for (var c = c1; c < c2; )
            {
                var cell = helper[r1, c];

                var column = InsertColumn(helper, c2);
                if (column != null)
                {
                    columns.Add(column);
                }

                c += cell.ColumnSpan;
            }
            return columns;
        }

        /// <summary>
        /// Inserts columns on the left of table cells in range.
        /// </summary>
        /// <param name="range">Range to be used.</param>
        /// <returns>List of inserted C1TableColumn objects.</returns>
        public static IList<C1TableColumn> InsertColumnsLeft(this C1TextRange range)
        {
            List<C1TableColumn> columns = new List<C1TableColumn>();

            int r1, c1, r2, c2;
            var cellGrid = range.GetCellSpan(out r1, out c1, out r2, out c2);
            // Same as InsertColumnsRight, but every insert happens at c1, so the new columns sit
            // to the left of the selection.
            for (var c = c1; c < c2; )
            {
                var cell = cellGrid[r1, c];

                var column = InsertColumn(cellGrid, c1);
                if (column != null)
                {
                    columns.Add(column);
                }

                c += cell.ColumnSpan;
            }
            return columns;
        }

        /// <summary>
        /// Inserts rows above table cells in range.
        /// </summary>
        /// <param name="range">Range to be used.</param>
        /// <returns>List of inserted C1TableRow objects.</returns>
        public static IList<C1TableRow> InsertRowsAbove(this C1TextRange range)
        {
            List<C1TableRow> rows = new List<C1TableRow>();

            int r1, c1, r2, c2;
            var cellGrid = range.GetCellSpan(out r1, out c1, out r2, out c2);
            // Adds one row per row band, where the step is the largest RowSpan starting in that
            // row. Every row is inserted at r1, so all of them sit above the selection.
            for (var r = r1; r < r2; )
            {
                var rowSpans = 1;
                // cellGrid is read by grid index, so a merged cell that starts higher up but
                // covers row r also counts here.
                for (var c = 0; c < cellGrid.ColumnCount; c++)
                {
                    var cell = cellGrid[r, c];
                    if (cell != null)
                        rowSpans = Math.Max(rowSpans, cell.RowSpan);
                }

                var row = InsertRow(cellGrid, r1);
                if (row != null)
                {
                    rows.Add(row);
                }

                r += rowSpans;
            }
            return rows;
        }

        /// <summary>
        /// Inserts rows below table cells in range.
        /// </summary>
        /// <param name="range">Range to be used.</param>
        /// <returns>List of inserted C1TableRow objects.</returns>
        public static IList<C1TableRow> InsertRowsBelow(this C1TextRange range)
        {
            List<C1TableRow> rows = new List<C1TableRow>();

            int r1, c1, r2, c2;
            var cellGrid = range.GetCellSpan(out r1, out c1, out r2, out c2);
            for (var r = r1; r < r2; )
            {
                int rowSpans = 1;
                for (var c = 0; c < cellGrid.ColumnCount; c++)
                {
                    var cell = cellGrid[r, c];
                    if (cell != null)
                        rowSpans = Math.Max(rowSpans, cell.RowSpan);
                }

                // When the last selected cell spans several rows, the insert point is moved back
                // by RowSpan - 1. For example r2 = 5 with a RowSpan of 3 gives 3. The row at that
                // index must not be empty.
                var lastCell = cellGrid[r2 - 1, c1];
                if (lastCell.RowSpan > 1)
                {
                    const int i_Row = 0;
                    int nCtrRow = r2 - (lastCell.RowSpan - 1);
                    int nLen = cellGrid.Table.RowGroups[i_Row].Rows[nCtrRow].Children.Count;

                    if (nLen > 0)
                        r2 = nCtrRow;
                }

                var row = InsertRow(cellGrid, r2);
                if (row != null)
                {
                    rows.Add(row);
                }
                r += rowSpans;
            }
            return rows;
        }

        /// <summary>
        /// Inserts a column in a C1TextElement table.
        /// </summary>
        /// <param name="cellGrid">Table's cell grid from C1TableHelper.</param>
        /// <param name="col">Column index.</param>
        /// <returns>The inserted column.</returns>
        internal static C1TableColumn InsertColumn(C1TableHelper cellGrid, int col)
        {
            C1TableColumn result = null;

            // The new column copies the width of the column now at col. When appending at the end,
            // it copies the width of the last column. For col 0 on a table with no columns,
            // nothing is added and the result is null.
            if (cellGrid.Table.Columns.Count > col)
            {
                result = new C1TableColumn() { Width = cellGrid.Table.Columns[col].Width };
                cellGrid.Table.Columns.Insert(col, result);
            }
            if (cellGrid.Table.Columns.Count == col && col > 0)
            {
                result = new C1TableColumn() { Width = cellGrid.Table.Columns[col - 1].Width };
                cellGrid.Table.Columns.Insert(col, result);
            }

            double? w = 0;
            foreach (var colLocal in cellGrid.Table.Columns)
            {
                if (colLocal.Width.IsPercent)
                {
                    w += colLocal.Width.Value;
                }
            }

            // When percentage widths go past 100, all of them are scaled down in proportion. For
            // example 4 columns of 33% give 132, and each becomes 25%.
            if (w > 100)
            {
                foreach (var colLocal in cellGrid.Table.Columns)
                {
                    if (colLocal.Width.IsPercent)
                    {
                        colLocal.Width = new C1Length(colLocal.Width.Value / (w ?? 100) * 100, C1LengthUnitType.Percent);
                    }
                }
            }

            // Goes through the grid row by row at the boundary between col - 1 and col.
            // Out-of-range indexes such as -1 read as null, a rule the span checks depend on.
            for (var iRow = 0; iRow < cellGrid.RowCount; iRow++)
            {
                var c1 = cellGrid[iRow, col - 1];
                var c2 = cellGrid[iRow, col];

                var rows = 1;

                // Counts the rows below that share the same pair of cells, so one new cell with
                // RowSpan = rows covers the whole band.
                while (iRow + rows < cellGrid.RowCount &&
                    cellGrid[iRow + rows, col] == c2 &&
                    cellGrid[iRow + rows, col - 1] == c1)
                {
                    rows++;
                }

                // Acts only at the top of a band, so each band gets one cell or one span increase.
                if (c2 != cellGrid[iRow - 1, col] || c1 != cellGrid[iRow - 1, col - 1])
                {
                    // A cell spanning the boundary is widened and no new cell is added.
                    if (c1 != null && c2 == c1)
                    {
                        c1.ColumnSpan++;
                    }
                    else if (c2 != null || c1 != null)
                    {
                        // Chooses which neighbour to copy style from and where to insert. If the
                        // left cell continues from the row above, so it belongs to an earlier row
                        // element, the new cell goes in front of the right cell's slot in this
                        // row.
                        var cell = (c1 == cellGrid[iRow - 1, col - 1]) ? c2 ?? c1 : c1 ?? c2;
                        var newCell = CreateCell(cell, rows, 1);
                        cell.Parent.Children.Insert((cell == c2) ? c2.Index : c1.Index + 1, newCell);
                    }

                }
            }

            return result;
        }

        /// <summary>
        /// Inserts a row in a C1TextElement table.
        /// </summary>
        /// <param name="cellGrid">Table's cell grid from C1TableHelper.</param>
        /// <param name="row">Row index.</param>
        /// <returns>The inserted row.</returns>
        internal static C1TableRow InsertRow(C1TableHelper cellGrid, int row)
        {
            // Loose cells are wrapped in rows first, so that GetRows and the grid agree on how
            // many rows there are.
            NormalizeTable(cellGrid.Table);

            if (cellGrid.Table.RowGroups[0].Rows.Count > row)
            {
                var r = cellGrid.Table.RowGroups[0].Rows[row];
            }

            var result = new C1TableRow();
            var rows = GetRows(cellGrid.Table).GetEnumerator();
            // Moves the enumerator to the row at index row, adding empty rows to the first group
            // when the table has fewer than that.
            for (var i = 0; i < row; i++)
            {
                if (!rows.MoveNext())
                {
                    cellGrid.Table.Children[0].Children.Add(new C1TableRow());
                }
            }

            if (rows.MoveNext())
            {
                rows.Current.Parent.Children.Insert(rows.Current.Index, result);
            }
            else
            {
                cellGrid.Table.Children[0].Children.Add(result);
            }

            for (var c = 0; c < cellGrid.ColumnCount; c++)
            {
                // Compares the cell above the new row with the cell below it in each column. Grid
                // indexes outside the table read as null.
                var c1 = cellGrid[row - 1, c];
                var c2 = cellGrid[row, c];
                int i;
                // Counts how many columns the same cell above, or the same cell below, covers, so
                // one new cell can span them all.
                for (i = 1; c + i < cellGrid.ColumnCount &&
                            ((c2 != null && cellGrid[row, c + i] != null && cellGrid[row, c + i] == c2) ||
                            (c1 != null && cellGrid[row - 1, c + i] != null && cellGrid[row - 1, c + i] == c1)); i++)
                {
                }

                if (c2 != cellGrid[row, c - 1] || c1 != cellGrid[row - 1, c - 1])
                {
                    // A cell that crosses the insertion line gets a larger RowSpan, so the new row
                    // needs no cell for those columns.
                    if (c1 != null && c2 == c1)
                    {
                        c1.RowSpan++;
                    }
                    else if (c1 != null || c2 != null)
                    {
                        var cell = (c2 == cellGrid[row, c - 1]) ? c1 ?? c2 : c2 ?? c1;
                        result.Children.Add(CreateCell(cell, 1, i));
                        // Skips the columns the new cell covers.
                        c += i - 1;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Determines whether table cells in range can be deleted.
        /// </summary>
        /// <param name="range">Range to be used.</param>
        /// <returns>True if cells can be deleted from the range.</returns>
        public static bool CanDeleteCells(this C1TextRange range)
        {
            C1TableCell startCell, endCell;
            return FindTable(range, out startCell, out endCell) != null;
        }

        /// <summary>
        /// Deletes the cells in the given range.
        /// </summary>
        /// <param name="range">Range to be used.</param>
        public static void DeleteCells(this C1TextRange range)
        {
            int r1, c1, r2, c2;
            var helper = range.GetCellSpan(out r1, out c1, out r2, out c2);
            if (helper == null)
            {
                return;
            }

            for (int r = r1; r < r2; r++)
            {
                for (int c = c1; c < c2; c++)
                {
                    var cell = helper[r, c];
                    if (cell == null || cell.Parent == null)
                        continue;

                    // A row with a single cell cannot lose that cell, so the whole row is removed.
                    if (cell.Parent.Children.Count == 1)
                        cell.ContentRange.DeleteRows();
                    else
                        cell.Remove();
                }
            }
        }

        /// <summary>
        /// Deletes the rows in the given range.
        /// </summary>
        /// <param name="range">Range to be used.</param>
        public static void DeleteRows(this C1TextRange range)
        {
            int r1, c1, r2, c2;
            var helper = range.GetCellSpan(out r1, out c1, out r2, out c2);
            if (helper == null)
            {
                return;
            }
            
            // Removing rows from a table with only one row leaves nothing, so the table is
            // removed.
            if (helper.RowCount == 1)
            {
                range.DeleteTable();
                return;
            }

            NormalizeTable(helper.Table);

            var rows = GetRows(helper.Table).ToList();
            // Each anchor cell is visited once, at its top-left grid position. Repeats from the
            // row above or the column to the left are skipped.
            for (int r = 0; r < helper.RowCount; r++)
            {
                for (int c = 0; c < helper.ColumnCount; c++)
                {
                    var cell = helper[r, c];
                    if (cell == null || cell == helper[r - 1, c] || cell == helper[r, c - 1])
                        continue;

                    // Handles a cell whose row span overlaps the rows being deleted [r1, r2).
                    if (r < r2 && r1 < r + cell.RowSpan)
                    {
                        // A cell that starts inside the deleted rows and reaches below them is
                        // moved to the first row kept after them, at the matching place in that
                        // row, so it outlives its old row.
                        if (r >= r1 && r + cell.RowSpan > r2 && r2 < rows.Count)
                        {
                            var newRow = rows[r2];
                            var index = GetRowIndex(helper, newRow, r2, c);

                            cell.Remove();
                            newRow.Children.Insert(index, cell);
                        }

                        // RowSpan shrinks by the number of deleted rows it covered. For example, a
                        // cell at r = 1 with RowSpan 4 and deleted rows [2, 4) drops to 2.
                        cell.RowSpan -= Math.Min(r2, r + cell.RowSpan) - Math.Max(r, r1);
                    }
                }
            }

            // Rows come from the list taken before any changes, so removing them does not shift
            // the indexes still to come.
            for (int r = r1; r < r2 && r < rows.Count; r++)
            {
                rows[r].Remove();
            }
        }

        /// <summary>
        /// Deletes the columns in the given range.
        /// </summary>
        /// <param name="range">Range to be used.</param>
        public static void DeleteColumns(this C1TextRange range)
        {
            int r1, c1, r2, c2;
            var helper = range.GetCellSpan(out r1, out c1, out r2, out c2);
            if (helper == null)
            {
                return;
            }
            
            // Removing columns from a table with only one column leaves nothing, so the table is
            // removed.
            if (helper.ColumnCount == 1)
            {
                range.DeleteTable();
                return;
            }
            NormalizeTable(helper.Table);

            for (int r = 0; r < helper.RowCount; r++)
            {
                for (int c = 0; c < helper.ColumnCount; c++)
                {
                    var cell = helper[r, c];
                    if (cell == null || cell == helper[r - 1, c] || cell == helper[r, c - 1])
                        continue;
                    // Cells that lie completely inside [c1, c2) are removed. Cells that only
                    // overlap lose the number of covered columns from their ColumnSpan.
                    // C1TableColumn entries are left in place.
                    if (c >= c1 && c + cell.ColumnSpan <= c2)
                    {
                        
                        cell.Remove();
                    }
                    else if (c < c2 && c1 < c + cell.ColumnSpan)
                    {
                        cell.ColumnSpan -= Math.Min(c2, c + cell.ColumnSpan) - Math.Max(c, c1);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the table in the given range.
        /// </summary>
        /// <param name="range">Range to be used.</param>
        public static void DeleteTable(this C1TextRange range)
        {
            C1TableCell startCell, endCell;
            var table = range.FindTable(out startCell, out endCell);
            if (table != null)
            {
                var tableRange = table.ContentRange;
                // The range is widened by one position on each side so that the table's own tags
                // are deleted and not just its cells.
                tableRange = new C1TextRange(tableRange.Start.GetPositionAtOffset(-1) ?? tableRange.Start, tableRange.End.GetPositionAtOffset(1) ?? tableRange.End);
                tableRange.Delete(true);

            }
        }

        #region Selection range in Table

        /// <summary>
        /// Moves both ends inward to the nearest caret positions, so the selection starts and ends
        /// where a caret can go.
        /// </summary>
        private static C1TextRange GetInsideCarets(C1TextRange range)
        {
            var ss = range.Start.IsCaretPosition ? range.Start : range.Start.Enumerate(LogicalDirection.Forward).First(p => p.IsCaretPosition);
            var se = range.End.IsCaretPosition ? range.End : range.End.Enumerate(LogicalDirection.Backward).First(p => p.IsCaretPosition);
            return new C1TextRange(ss, se);
        }

        /// <summary>
        /// Gets the range that can be used to select the C1TableCell under the specified range.
        /// </summary>
        /// <param name="range">Original range</param>
        /// <returns>Range including the table cell</returns>
        public static C1TextRange CellRange(this C1TextRange range)
        {
            C1TableCell startCell, endCell;
            var table = FindTable(range, out startCell, out endCell);
            if (table != null && startCell == endCell)
            {
                return GetInsideCarets(startCell.ContentRange);
            }

            return range;
        }

        /// <summary>
        /// Gets the range that can be used to select the C1TableColumn under the specified range.
        /// </summary>
        /// <param name="range">Original range</param>
        /// <returns>Range including the table column</returns>
        public static C1TextRange ColumnRange(this C1TextRange range)
        {
            int r1, c1, r2, c2;
            var helper = range.GetCellSpan(out r1, out c1, out r2, out c2);
            if (helper != null && helper.RowCount > 0)
            {
                C1TableCell startCell = null, endCell = null;
                // Takes the topmost cell in the first selected column, up to and including r1, so
                // the selection runs from the top of the column.
                for (int r = 0; r <= r1; r++)
                {
                    startCell = helper[r, c1];
                    if (startCell != null)
                        break;
                }

                // Takes the lowest cell in the last selected column. The scan stops at r1.
                for (int r = helper.RowCount - 1; r >= r1; r--)
                {
                    endCell = helper[r, c2 - 1];
                    if (endCell != null)
                        break;
                }

                if (startCell != null && endCell != null)
                {
                    range = GetInsideCarets(new C1TextRange(startCell.ContentStart, endCell.ContentEnd));
                    range.SelectedColumnStartIndex = c1;
                    range.SelectedColumnEndIndex = c2;
                    return range;
                }
            }
            return range;
        }

        /// <summary>
        /// Gets the range that can be used to select the C1TableRow under the specified range.
        /// </summary>
        /// <param name="range">Original range</param>
        /// <returns>Range including the table row</returns>
        public static C1TextRange RowRange(this C1TextRange range)
        {
            int r1, c1, r2, c2;
            var helper = range.GetCellSpan(out r1, out c1, out r2, out c2);
            if (helper != null && helper.RowCount > 0)
            {
                var startCell = helper[r1, 0];

                var endCell = helper[r2 - 1, helper.ColumnCount - 1];

                // If the grid's last column is empty in the last selected row, the end cell is
                // taken by that row's child count instead.
                if (endCell == null && startCell != null)
                {
                    endCell = helper[r2 - 1, startCell.Parent.Children.Count - 1];
                }

                if (startCell != null && endCell != null)
                {
                    range = GetInsideCarets(new C1TextRange(startCell.ContentStart, endCell.ContentEnd));
                    range.IsRowsSelected = true;
                    return range;
                }
            }
            return range;
        }

        /// <summary>
        /// Gets the range that can be used to select the C1TableElement under the specified range.
        /// </summary>
        /// <param name="range">Original range</param>
        /// <returns>Range including the table</returns>
        public static C1TextRange TableRange(this C1TextRange range)
        {
            int r1, c1, r2, c2;
            var helper = range.GetCellSpan(out r1, out c1, out r2, out c2);
            if (helper != null && helper.RowCount > 0)
            {
                var startCell = helper[0, 0];

                C1TableCell endCell = null;
                // Rows with fewer cells leave the right end of the grid null, so the scan moves
                // left from the right edge until it finds a cell.
                for (int c = helper.ColumnCount - 1; c >= 0; c--)
                {
                    endCell = helper[helper.RowCount - 1, c];
                    if (endCell != null)
                        break;
                }

                if (startCell != null && endCell != null)
                {
                    range = new C1TextRange(startCell.ContentStart, endCell.ContentEnd);
                    range.IsTableSelected = true;
                    return range;
                }
            }
            return range;
        }

        #endregion

        #region Merge and unmerge table cells

        /// <summary>
        /// Determines whether a given range can be merged into a single C1TableCell.
        /// </summary>
        /// <param name="range">Range to be used.</param>
        /// <returns>True if the cells can be merged.</returns>
        public static bool CanMergeCells(this C1TextRange range)
        {
            int r1, c1, r2, c2;
            var helper = range.GetCellSpan(out r1, out c1, out r2, out c2);

            // A merge needs at least two columns or two rows, and the first and last selected
            // cells must be different cells.
            if (helper == null || (c2 - c1 < 2 && r2 - r1 < 2) || helper[r1, c1] == helper[r2 - 1, c2 - 1])
            {
                return false;
            }

            for (int r = r1; r < r2; r++)
            {
                for (int c = c1; c < c2; c++)
                {
                    var cell = helper[r, c];
                    var topCell = helper[r - 1, c];
                    var leftCell = helper[r, c - 1];
                    // Fails when a merged cell crosses the selection edge. That happens when it
                    // continues from above the first row or left of the first column, or reaches
                    // past r2 or c2, since the result would no longer be a rectangle.
                    if (cell != null)
                        if ((r == r1 && cell == topCell) ||
                            (c == c1 && cell == leftCell) ||
                            (cell != topCell && r + cell.RowSpan > r2) ||
                            (cell != leftCell && c + cell.ColumnSpan > c2))
                            return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Merges the cells in the given range.
        /// </summary>
        /// <param name="range">Range to be used.</param>
        /// <returns>Resulting C1TableCell.</returns>
        public static C1TableCell MergeCells(this C1TextRange range)
        {
            int r1, c1, r2, c2;
            var helper = range.GetCellSpan(out r1, out c1, out r2, out c2);

            if (helper == null || (c2 - c1 < 2 && r2 - r1 < 2))
            {
                return null;
            }

            // NormalizeTable makes sure every cell sits in a row before any cells are moved.
            NormalizeTable(helper.Table);

            // The top-left cell of the selection takes over the whole block. The other cells are
            // detached and their content is added to its end.
            var cell = helper[r1, c1];
            cell.RowSpan = r2 - r1;
            cell.ColumnSpan = c2 - c1;

            double right = cell.BorderThickness.Right, bottom = cell.BorderThickness.Bottom;
            for (int r = r1; r < r2; r++)
            {
                for (int c = c1; c < c2; c++)
                {
                    var removedCell = helper[r, c];
                    if (removedCell == cell)
                        continue;
                    // A cell that spans several grid slots shows up more than once in the loop. A
                    // null Parent means it was already removed.
                    var par = removedCell.Parent;
                    if (par != null)
                    {
                        // The merged cell keeps the right border of the top-right cell and the
                        // bottom border of the bottom-left cell, so its outer edge looks the same
                        // as the block of cells it replaced.
                        if (r == r1 && c == c2 - 1)
                        {
                            right = removedCell.BorderThickness.Right;
                        }
                        if (r == r2 - 1 && c == c1)
                        {
                            bottom = removedCell.BorderThickness.Bottom;
                        }
                        //moving contents
                        removedCell.Remove();
                        // Cells holding only one empty child add nothing, so the merged cell does
                        // not fill up with blank paragraphs.
                        if (removedCell.Children.Count > 1 || (removedCell.Children.Count == 1 && !removedCell.Children.First().ContentRange.IsContentEmpty))
                        {
                            foreach (var child in removedCell.Children)
                            {
                                // Clones are added because the originals still belong to the
                                // detached cell.
                                cell.Children.Add(child.Clone());
                            }
                        }
                    }
                }
            }

            var t = cell.BorderThickness;
            t.Bottom = bottom;
            t.Right = right;
            cell.BorderThickness = t;
            return cell;
        }

        /// <summary>
        /// Determines whether a cell can be unmerged.
        /// </summary>
        /// <param name="range">Range to be used.</param>
        /// <returns>True if the cell can be unmerged.</returns>
        public static bool CanUnmergeCell(this C1TextRange range)
        {
            C1TableCell startCell, endCell;
            FindTable(range, out startCell, out endCell);
            return (startCell != null && startCell == endCell
                && (startCell.RowSpan > 1 || startCell.ColumnSpan > 1));
        }

        /// <summary>
        /// Unmerges the cell(s) in the given range.
        /// </summary>
        /// <param name="range">Range to be used.</param>
        public static void UnmergeCell(this C1TextRange range)
        {
            C1TableCell startCell, endCell;
            var table = range.FindTable(out startCell, out endCell);
            if (startCell == null || startCell != endCell || (startCell.RowSpan == 1 && startCell.ColumnSpan == 1))
                return;
            NormalizeTable(table);

            // The helper is built with collapseBorders set to false. Only the layout of cells in
            // the grid is needed.
            var cellGrid = new C1TableHelper(table, false);

            int r = 0, c = 0;
            for (int i = 0; i < cellGrid.RowCount; i++)
            {
                for (int j = 0; j < cellGrid.ColumnCount; j++)
                {
                    if (cellGrid[i, j] == startCell)
                    {
                        r = i;
                        c = j;
                        // Setting both indexes past their bounds leaves both loops at the first
                        // match.
                        i = cellGrid.RowCount;
                        j = cellGrid.ColumnCount;
                    }
                }
            }

            // Fills the merged cell's first row with ColumnSpan - 1 new cells placed right after
            // it.
            for (int i = 1; i < startCell.ColumnSpan; i++)
            {
                startCell.Parent.Children.Insert(startCell.Index + 1, CreateCell(startCell, 1, 1));
            }

            var rows = GetRows(table).GetEnumerator();
            for (int i = 0; i < r + 1; i++)
            {
                rows.MoveNext();
            }

            // For each row the cell used to cover, it inserts ColumnSpan new cells at the position
            // that matches its column. Rows that are missing are added to the first row group.
            for (int i = r + 1; i < r + startCell.RowSpan; i++)
            {
                C1TableRow row;
                if (rows.MoveNext())
                {
                    row = rows.Current;
                }
                else
                {
                    row = new C1TableRow();
                    table.Children[0].Children.Add(row);
                }

                var index = GetRowIndex(cellGrid, row, i, c);
                for (int j = 0; j < startCell.ColumnSpan; j++)
                {
                    // Inserting again and again at the same index is fine, because every new cell
                    // is a blank copy.
                    row.Children.Insert(index, CreateCell(startCell, 1, 1));
                }
            }
            startCell.ColumnSpan = 1;
            startCell.RowSpan = 1;
        }

        /// <summary>
        /// Gets row index for cell. Used by unmerge operation.
        /// </summary>
        /// <param name="cellGrid">Cell grid for table.</param>
        /// <param name="tableRow">C1TableRow.</param>
        /// <param name="row">Row index.</param>
        /// <param name="col">Column index.</param>
        /// <returns></returns>
        private static int GetRowIndex(C1TableHelper cellGrid, C1TableRow tableRow, int row, int col)
        {
            // Returns the index in tableRow just after the last cell of that row that lies left of
            // col in the grid. Cells that belong to other row elements, such as spans from above,
            // are ignored. The result is 0 when there are none.
            var index = 0;
            for (var c = 0; c < col; c++)
            {
                var cell = cellGrid[row, c];
                if (cell != null && cell.Parent == tableRow && cell != cellGrid[row, c - 1])
                {
                    index = cell.Index + 1;
                }
            }
            return index;
        }

        #endregion

        #region Normalization

        /// <summary>
        /// Enumerates the table's rows.
        /// </summary>
        /// <param name="table">Table being enumerated.</param>
        /// <returns>Enumerator for table's C1TableRow objects.</returns>
        private static IEnumerable<C1TableRow> GetRows(C1Table table)
        {
            // Walks the table's direct children and the contents of its row groups, returning each
            // row once. Anything else is skipped.
            var pos = table.ContentStart;
            while (pos != table.ContentEnd)
            {
                if (pos.Offset >= pos.Element.Children.Count)
                {
                    pos = pos.GetPositionAtOffset(1);
                    continue;
                }

                var el = pos.Element.Children[pos.Offset];
                var row = el as C1TableRow;
                if (row != null)
                {
                    yield return row;
                    pos = row.ContentEnd.GetPositionAtOffset(1);
                }
                else if (el is C1TableRowGroup && el.Parent == table)
                {
                    pos = el.ContentStart;
                }
                else
                {
                    pos = new C1TextPointer(pos.Element, pos.Offset + 1);
                }
            }
        }

        /// <summary>
        /// Normalize a table by group children contents as table cell, or adjusting table as cell position.
        /// </summary>
        /// <param name="table">Table to be normalized.</param>
        internal static void NormalizeTable(C1Table table)
        {
            // Cells sitting directly in the table or a row group with no row around them are
            // wrapped in a new row, one row per group of adjacent cells.
            C1TextPointer pos = table.ContentStart;
            while (pos != table.ContentEnd)
            {
                if (pos.Offset >= pos.Element.Children.Count)
                {
                    pos = pos.GetPositionAtOffset(1);
                    continue;
                }

                var el = pos.Element.Children[pos.Offset];
                if (el is C1TableCell)
                {
                    var c = 1;
                    var ce = el;
                    while (ce.NextSibling is C1TableCell)
                    {
                        c++;
                        ce = ce.NextSibling;
                    }

                    var row = new C1TableRow();
                    el.Parent.Group(row, el.Index, c);
                    pos = row.ContentEnd.GetPositionAtOffset(1);
                }
                else if (el is C1TableRowGroup && el.Parent == table)
                {
                    pos = el.ContentStart;
                }
                else
                {
                    pos = new C1TextPointer(pos.Element, pos.Offset + 1);
                }
            }
        }

        #endregion

        /// <summary>
        /// Calculates table and cell indices for given range.
        /// </summary>
        /// <param name="range">Range to be checked.</param>
        /// <param name="startRow">Index of starting row.</param>
        /// <param name="startCol">Index of starting column.</param>
        /// <param name="endRow">Index of ending row.</param>
        /// <param name="endCol">Index of ending column.</param>
        /// <returns>C1TableHelper object.</returns>
        internal static C1TableHelper GetCellSpan(this C1TextRange range, out int startRow, out int startCol, out int endRow, out int endCol)
        {
            return GetCellSpan(range, out startRow, out startCol, out endRow, out endCol, false);
        }

        /// <summary>
        /// Calculates table and cell indices for given range.
        /// </summary>
        /// <param name="range">Range to be checked.</param>
        /// <param name="startRow">Index of starting row.</param>
        /// <param name="startCol">Index of starting column.</param>
        /// <param name="endRow">Index of ending row.</param>
        /// <param name="endCol">Index of ending column.</param>
        /// <param name="collapseBorders">Whether helper collapses cell borders.</param>
        /// <returns>C1TableHelper object.</returns>
        internal static C1TableHelper GetCellSpan(this C1TextRange range, out int startRow, out int startCol, out int endRow, out int endCol, bool collapseBorders)
        {
            C1TableCell startCell, endCell;
            var table = FindTable(range, out startCell, out endCell);
            if (table == null || startCell == null || endCell == null)
            {
                startRow = startCol = endRow = endCol = 0;
                return null;
            }

            var cellGrid = new C1TableHelper(table, collapseBorders);
            // The bounds start as min = int.MaxValue and max = 0. They are then made to cover both
            // end cells together with their spans, so end indexes are exclusive.
            startRow = int.MaxValue;
            startCol = int.MaxValue;
            endRow = 0;
            endCol = 0;

            for (int r = 0; r < cellGrid.RowCount; r++)
            {
                for (int c = 0; c < cellGrid.ColumnCount; c++)
                {
                    var cell = cellGrid[r, c];
                    if (cell == startCell || cell == endCell)
                    {
                        // Only the top-left slot of a spanning cell is used, so RowSpan and
                        // ColumnSpan are added to its real start.
                        if (cell != cellGrid[r - 1, c] && cell != cellGrid[r, c - 1])
                        {
                            startRow = Math.Min(startRow, r);
                            startCol = Math.Min(startCol, c);
                            endRow = Math.Max(endRow, r + cell.RowSpan);
                            endCol = Math.Max(endCol, c + cell.ColumnSpan);
                        }
                    }
                }
            }
            return cellGrid;
        }

        /// <summary>
        /// Finds the table the specified range, as well as the
        /// start and end cells.
        /// </summary>
        /// <param name="range">Range to use.</param>
        /// <param name="startCell">
        /// First cell of the table found in range, or null if the range
        /// is not in a table.
        /// </param>
        /// <param name="endCell">
        /// Last cell of the table found in range, or null if the range
        /// is not in a table.
        /// </param>
        /// <returns>Table object if this range is partially or entirely in a table, 
        /// or null if range is not in a table.</returns>
        internal static C1Table FindTable(this C1TextRange range, out C1TableCell startCell, out C1TableCell endCell)
        {
            // Builds the ancestor chains from the root down, with each element itself at the end.
            // Assumes GetParents lists the root first, since the chains are compared by index.
            var startParents = range.Start.Element.GetParents();
            startParents.Add(range.Start.Element);
            var endParents = range.End.Element.GetParents();
            endParents.Add(range.End.Element);

            C1Table table = null;
            // The deepest table both ends have in common wins, so a range inside a table nested in
            // a cell refers to the inner table.
            for (int i = 0; i < startParents.Count && i < endParents.Count; i++)
            {
                if (startParents[i] != endParents[i])
                    break;
                table = startParents[i] as C1Table ?? table;
            }
            startCell = endCell = null;
            if (table != null)
            {
                // Each cell is the nearest cell below the common table in that chain. A cell of a
                // table nested deeper is never picked.
                startCell = startParents.SkipWhile(e => e != table).OfType<C1TableCell>().FirstOrDefault();
                endCell = endParents.SkipWhile(e => e != table).OfType<C1TableCell>().FirstOrDefault();
            }

            return table;
        }

        /// <summary>
        /// Creates a new C1TableCell with content.
        /// </summary>
        /// <param name="reference">Reference cell for styles.</param>
        /// <param name="rowSpan">RowSpan value to be assigned.</param>
        /// <param name="colSpan">ColumnSpan value to be assigned.</param>
        /// <returns>Created C1TableCell with content.</returns>
        private static C1TableCell CreateCell(C1TableCell reference, int rowSpan, int colSpan)
        {
            // CreateNewElement makes a cell of the same type as the reference, and the style is
            // copied so the new cell gets the same borders and padding.
            C1TableCell result = (C1TableCell)reference.CreateNewElement();
            result.Style = new C1TextElementStyle(reference.Style);
            result.Children.Add(DefaultCellContent);
            result.RowSpan = rowSpan;
            result.ColumnSpan = colSpan;
            return result;
        }

        /// <summary>
        /// Gets the flags representing visible borders of a range of table cells.
        /// </summary>
        /// <param name="range">Range to be checked.</param>
        /// <returns>C1BorderFlags representing visible borders for the given range.</returns>
        public static C1BorderFlags GetVisibleBorders(this C1TextRange range)
        {
            var result = C1BorderFlags.All;
            int r1, c1, r2, c2;
            // The bounds include r2 and c2 here. Grid lines are read at both outer edges.
            var helper = range.GetCellSpan(out r1, out c1, out r2, out c2, true);
            if (helper != null)
            {
                for (int r = r1; r <= r2; r++)
                {
                    for (int c = c1; c <= c2; c++)
                    {
                        if (r < r2)
                        {
                            // The line between column c - 1 and column c in row r. A line at c1 is
                            // the left edge, at c2 the right edge, anything between is an inner
                            // vertical line.
                            var cell = helper.GetBorder(r, c - 1, r, c);
                            if (!cell.IsVisible())
                            {
                                if (c == c1)
                                {
                                    result &= ~C1BorderFlags.Left;
                                }
                                else if (c == c2)
                                {
                                    result &= ~C1BorderFlags.Right;
                                }
                                else
                                {
                                    result &= ~C1BorderFlags.Vertical;
                                }
                            }
                        }
                        if (c < c2)
                        {
                            // The line between row r - 1 and row r in column c. A line at r1 is
                            // the top edge, at r2 the bottom edge, anything between is an inner
                            // horizontal line.
                            var cell = helper.GetBorder(r - 1, c, r, c);
                            if (!cell.IsVisible())
                            {
                                if (r == r1)
                                {
                                    result &= ~C1BorderFlags.Top;
                                }
                                else if (r == r2)
                                {
                                    result &= ~C1BorderFlags.Bottom;
                                }
                                else
                                {
                                    result &= ~C1BorderFlags.Horizontal;
                                }
                            }
                        }
                    }
                }
            }
            else  // check table cell borders
            {
                // Outside a table, a border flag stays only when every block in the range shows
                // that border. Inner horizontal lines are judged from each block's bottom border.
                C1Block lastRange = null;
                foreach (var r in range.Blocks)
                {
                    var isVisible = r.BorderBrush.IsVisible();
                    if (lastRange == null)
                    {
                        if (r.BorderThickness.Top == 0d || !isVisible)
                        {
                            result &= ~C1BorderFlags.Top;
                        }
                    }
                    else
                    {
                        if (lastRange.BorderThickness.Bottom == 0d || !lastRange.BorderBrush.IsVisible())
                        {
                            result &= ~C1BorderFlags.Horizontal;
                        }
                    }
                    if (r.BorderThickness.Left == 0d || !isVisible)
                    {
                        result &= ~C1BorderFlags.Left;
                    }
                    if (r.BorderThickness.Right == 0d || !isVisible)
                    {
                        result &= ~C1BorderFlags.Right;
                    }
                    lastRange = r;
                }

                if (lastRange != null)
                {
                    if (lastRange.BorderThickness.Bottom == 0d || !lastRange.BorderBrush.IsVisible())
                    {
                        result &= ~C1BorderFlags.Bottom;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Applies the specified border style on the given range.
        /// </summary>
        /// <param name="range">Range to be applied.</param>
        /// <param name="flags">C1BorderFlags representing the desired values for borders.</param>
        /// <param name="brush">Border brush.</param>
        /// <param name="thickness">Border thickness.</param>
        public static void SetBorders(this C1TextRange range, C1BorderFlags flags, Brush brush, double thickness)
        {
            int r1, c1, r2, c2;
            var helper = range.GetCellSpan(out r1, out c1, out r2, out c2, true);

            if (helper != null)
            {
                var isCollapse = helper.Table.BorderCollapse;

                // Visits one cell beyond the selection on each side, so that with collapsed
                // borders the neighbour's facing border can be set to zero and not drawn twice.
                for (int r = r1 - 1; r <= r2; r++)
                {
                    for (int c = c1 - 1; c <= c2; c++)
                    {
                        var cell = helper[r, c];
                        if (cell == null)
                            continue;

                        //set vertical border
                        if (r >= r1 && r < r2)
                        {
                            if ((flags & C1BorderFlags.Left) != 0)
                            {
                                if (c == c1)
                                {
                                    cell.BorderBrush = brush;
                                    var t = cell.BorderThickness;
                                    t.Left = thickness;
                                    cell.BorderThickness = t;
                                }
                                if (isCollapse && c == c1 - 1)
                                {
                                    var t = cell.BorderThickness;
                                    t.Right = 0f;
                                    cell.BorderThickness = t;
                                }
                            }
                            if ((flags & C1BorderFlags.Right) != 0)
                            {
                                if (c == c2 - 1)
                                {
                                    cell.BorderBrush = brush;
                                    var t = cell.BorderThickness;
                                    t.Right = thickness;
                                    cell.BorderThickness = t;
                                }
                                if (isCollapse && c == c2)
                                {
                                    var t = cell.BorderThickness;
                                    t.Left = 0d;
                                    cell.BorderThickness = t;
                                }
                            }
                            if ((flags & C1BorderFlags.Vertical) != 0)
                            {
                                // Inner vertical lines are set from both sides, as the left border
                                // of cells after the first column and the right border of cells
                                // before the last.
                                if (c > c1 && c < c2)
                                {
                                    cell.BorderBrush = brush;
                                    var t = cell.BorderThickness;
                                    t.Left = thickness;
                                    cell.BorderThickness = t;
                                }
                                if (c >= c1 && c < c2 - 1)
                                {
                                    cell.BorderBrush = brush;
                                    var t = cell.BorderThickness;
                                    t.Right = thickness;
                                    cell.BorderThickness = t;
                                }
                            }
                        }

                        //set horizontal borders
                        if (c >= c1 && c < c2)
                        {
                            if ((flags & C1BorderFlags.Top) != 0)
                            {
                                if (r == r1)
                                {
                                    cell.BorderBrush = brush;
                                    var t = cell.BorderThickness;
                                    t.Top = thickness;
                                    cell.BorderThickness = t;
                                }
                                if (isCollapse && r == r1 - 1)
                                {
                                    var t = cell.BorderThickness;
                                    t.Bottom = 0d;
                                    cell.BorderThickness = t;
                                }
                            }
                            if ((flags & C1BorderFlags.Bottom) != 0)
                            {
                                if (r == r2 - 1)
                                {
                                    cell.BorderBrush = brush;
                                    var t = cell.BorderThickness;
                                    t.Bottom = thickness;
                                    cell.BorderThickness = t;
                                }
                                if (isCollapse && r == r2)
                                {
                                    var t = cell.BorderThickness;
                                    t.Top = 0d;
                                    cell.BorderThickness = t;
                                }
                            }
                            if ((flags & C1BorderFlags.Horizontal) != 0)
                            {
                                // Inner horizontal lines are set from both sides, as the top
                                // border of rows after the first and the bottom border of rows
                                // before the last.
                                if (r > r1 && r < r2)
                                {
                                    cell.BorderBrush = brush;
                                    var t = cell.BorderThickness;
                                    t.Top = thickness;
                                    cell.BorderThickness = t;
                                }
                                if (r >= r1 && r < r2 - 1)
                                {
                                    cell.BorderBrush = brush;
                                    var t = cell.BorderThickness;
                                    t.Bottom = thickness;
                                    cell.BorderThickness = t;
                                }
                            }
                        }
                    }
                }

                return;
            }

            // fall back case no table

            C1Block last = null;
            foreach (var r in range.Blocks)
            {
                r.BorderBrush.IsVisible();
                if (last == null)
                {
                    if ((flags & C1BorderFlags.Top) != 0)
                    {
                        r.BorderBrush = brush;
                        var t = r.BorderThickness;
                        t.Top = thickness;
                        r.BorderThickness = t;
                    }
                }
                else
                {
                    // Between paragraphs the line is drawn once, as the bottom border of the upper
                    // block. The lower block's top border is set to zero.
                    if ((flags & C1BorderFlags.Horizontal) != 0)
                    {
                        r.BorderBrush = brush;
                        var t = r.BorderThickness;
                        t.Top = 0d;
                        r.BorderThickness = t;

                        last.BorderBrush = brush;
                        t = last.BorderThickness;
                        t.Bottom = thickness;
                        last.BorderThickness = t;
                    }
                    // The upper block's bottom margin moves into its padding, so the border is
                    // drawn right against the next block and leaves no gap.
                    if (last.Margin.Bottom > 0) // merge padding values
                    {
                        var m = last.Margin;
                        var p = last.Padding;
                        p.Bottom += m.Bottom;
                        m.Bottom = 0d;
                        last.Margin = m;
                        last.Padding = p;
                    }
                }
                if ((flags & C1BorderFlags.Left) != 0)
                {
                    r.BorderBrush = brush;
                    var t = r.BorderThickness;
                    t.Left = thickness;
                    r.BorderThickness = t;
                }
                if ((flags & C1BorderFlags.Right) != 0)
                {
                    r.BorderBrush = brush;
                    var t = r.BorderThickness;
                    t.Right = thickness;
                    r.BorderThickness = t;
                }
                last = r;
            }

            if (last != null && (flags & C1BorderFlags.Bottom) != 0)
            {
                last.BorderBrush = brush;
                var t = last.BorderThickness;
                t.Bottom = thickness;
                last.BorderThickness = t;
            }
        }

        #endregion
    }
}
