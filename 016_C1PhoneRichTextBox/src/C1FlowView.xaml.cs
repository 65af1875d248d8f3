/*
 * Lays out a block's content as a list of cached lines and answers hit-testing, caret, navigation
 * and painting queries against them. Layout reuses lines that are still valid and fit, re-flows
 * the rest through FlowLine, and moves lines to the next presenter when they overflow the
 * available height. Most queries look up a line by vertical offset or by text position and then
 * hand off to the line or to a child view. The preferred and minimum widths are computed lazily
 * from the current lines and are recomputed after every Layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using C1.Phone.RichTextBox.Documents;

namespace C1.Phone.RichTextBox
{
	public class C1FlowView : C1TextElementView
	{
		/// <summary>
		/// Lines are kept in document order and are contiguous; the binary searches in Algorithms
		/// depend on that ordering.
		/// </summary>
		private List<C1Line> _lines;
		private bool _invalidWidths = true;

		public C1FlowView(C1RichTextViewManager viewManager, C1TextElement element)
			: base(viewManager, element)
		{
			_lines = new List<C1Line>();
		}

		public IEnumerable<C1Line> Lines
		{
			get { return _lines; }
		}

		private double _preferredWidth;
		internal override double PreferredWidth
		{
			get
			{
				if (_invalidWidths)
				{
					UpdateWidths();
					_invalidWidths = false;
				}
				return _preferredWidth;
			}
		}

		private double _minimumWidth;
		internal override double MinimumWidth
		{
			get
			{
				if (_invalidWidths)
				{
					UpdateWidths();
					_invalidWidths = false;
				}
				return _minimumWidth;
			}
		}

		private void UpdateWidths()
		{
			_preferredWidth = _minimumWidth = 0.0;
			double inlineWidth = 0.0, lineWidth = 0.0;
			C1LineFragment previous = null;
			foreach (var line in _lines)
			{
				foreach (var lineFragment in line.Fragments)
				{
					if (previous != null && C1Line.IsLineBreakOpportunity(previous, lineFragment))
					{
						_minimumWidth = Math.Max(_minimumWidth, inlineWidth);
						inlineWidth = 0;
					}
					if (lineFragment.Element is C1Block)
					{
						_minimumWidth = Math.Max(lineFragment.View.MinimumWidth, _minimumWidth);
						inlineWidth = 0;
					}
					else
					{
						inlineWidth += lineFragment.Width;
					}
					previous = lineFragment;
				}

				// A trailing block replaces the accumulated width, while inline line widths add up
				// until a forced break.
				if (previous.Element is C1Block)
				{
					lineWidth = previous.View.PreferredWidth;
				}
				else
				{
					lineWidth += line.TotalWidth;
				}
				if (line.ForceBreak)
				{
					_preferredWidth = Math.Max(lineWidth, _preferredWidth);
					lineWidth = 0;
				}
			}
			_preferredWidth = Math.Max(lineWidth, _preferredWidth);
			_minimumWidth = Math.Max(inlineWidth, _minimumWidth);
		}

		public IEnumerable<C1Line> GetLinesBetween(double top, double bottom)
		{
			foreach (var line in Algorithms.FindRange(_lines, i => i.Top, i => (i.Top + i.Height), top, bottom))
			{
				// Keeps zero-height lines, and lines whose bottom lies strictly below the viewport
				// top.
				if (line.Top + line.Height > top || line.Height == 0)
				{
					yield return line;
				}
			}
		}

		internal override C1TextPointer GetPositionFromPoint(Point point)
		{
			if (_lines.Count == 0)
				return Element.ContentStart;
			var index = Algorithms.FindValue(_lines, i => i.Top, i => (i.Top + i.Height), point.Y);

			// Clamping maps points above the first line or below the last line onto those lines.
			index = Math.Max(0, Math.Min(index, _lines.Count - 1));
			var line = _lines[index];
			return line.GetPositionFromPoint(point);
		}

		internal override C1TextElement GetElementFromPoint(Point point)
		{
			if (_lines.Count == 0)
				return Element;

			var index = Algorithms.FindValue(_lines, i => i.Top, i => (i.Top + i.Height), point.Y);
			// Unlike GetPositionFromPoint, no clamping is applied here: a point outside every line
			// resolves to this element itself.
			if (index < 0 || index >= _lines.Count)
				return Element;

			var line = _lines[index];
			if (line.Left > point.X || line.Left + line.FinalWidth < point.X)
				return Element;

			return line.GetElementFromPoint(point);
		}

		internal override Rect GetRectFromPosition(C1TextPointer position)
		{
			if (_lines.Count == 0)
				return new Rect(Origin, Origin);

			var index = Algorithms.FindValue(_lines, l => l.Start, l => l.End, position);
			index = Math.Max(Math.Min(index, _lines.Count - 1), 0);

			var line = _lines[index];

			// A stale line triggers a full layout and a retry, so the returned rectangle reflects
			// the current geometry.
			if (!line.ValidLayout)
			{
				ViewManager.Layout();
				return GetRectFromPosition(position);
			}
			var lineFragment = line.FindFragment(position);
			var run = lineFragment.Element as C1Run;
			if (run != null)
			{
				if (lineFragment.Element != position.Element)
					position = lineFragment.Start;

				// The caret x is the fragment's left edge plus the measured text before the
				// position. For example, with Left 10 and Width 50, a position at the fragment's
				// end gives x = 60.
				var x = lineFragment.Left;
				if (position.Offset != lineFragment.End.Offset)
				{
					x += TextHelper.Measure(run, lineFragment, lineFragment.Start.Offset, position.Offset);
				}
				else if (position > lineFragment.Start)
				{
					x += lineFragment.Width;
				}

				// Zero-width caret rectangle spanning the whole line's height.
				return new Rect(x, lineFragment.Parent.Top, 0, lineFragment.Parent.Height);
			}

			return lineFragment.View.GetRectFromPosition(position);
		}

		internal override C1TextPointer GetPositionInNextLine(System.Windows.Documents.LogicalDirection dir, C1TextPointer position, float xCoord)
		{
			if (_lines.Count == 0)
				return position;

			var index = Algorithms.FindValue(_lines, l => l.Start, l => l.End, position);
			index = Math.Max(Math.Min(index, _lines.Count - 1), 0);

			var line = _lines[index];
			var lineFragment = line.FindFragment(position);
			// A nested view may move within its own lines first; only if the position is unchanged
			// does the move go to this view's adjacent line.
			var posInLine = lineFragment.View.GetPositionInNextLine(dir, position, xCoord);

			if (position != posInLine)
				return posInLine;

			var ln = dir == System.Windows.Documents.LogicalDirection.Forward ? line.Next : line.Previous;
			if (ln != null)
			{
				// Moving forward lands on the next line's top edge, and moving backward on the
				// previous line's bottom edge.
				return ln.GetPositionFromPoint(new Point(xCoord, ln.Top + (dir == System.Windows.Documents.LogicalDirection.Forward ? 0.0 : ln.Height)));
			}

			return position;
		}

		internal override C1Line GetLine(C1TextPointer position)
		{
			if (_lines.Count == 0)
				return null;

			var index = Algorithms.FindValue(_lines, l => l.Start, l => l.End, position);
			index = Math.Max(Math.Min(index, _lines.Count - 1), 0);

			var line = _lines[index];
			var lineFragment = line.FindFragment(position);
			// Nested blocks report their own inner line; otherwise the line in this view is used.
			return lineFragment.View.GetLine(position) ?? line;
		}

		internal override void Layout(LayoutContext context)
		{
			int i = 0;
			double position = 0;
			// Offset 1 steps past this element's own start so flowing begins at its first child
			// content.
			var start = Element.ContentStart.GetPositionAtOffset(1);

			double maxWidth = 0, previousBottom = position;
			
			Size size = GetAvailableSize(position + Origin.Y);
			var justify = Element.GetValue<C1TextAlignment>(C1Block.TextAlignmentProperty) == C1TextAlignment.Justify;

			C1Line newLine;

			while (start != null && start < Element.ContentEnd)
			{
				newLine = i < _lines.Count ? _lines[i] : null;

				// A cached line is reused only if it and its successor are valid, the width and
				// start are unchanged, it does not span presenters, and it still fits in the
				// current presenter.
				if (newLine != null
					&& newLine.ValidLayout
					&& (newLine.Next == null || newLine.Next.ValidLayout)
					&& newLine.AvailableWidth == size.Width
					&& newLine.Start == start
					&& !newLine.SpansPresenters
					&& position + newLine.Height <= previousBottom + size.Height)
				{
					newLine.RelativeTop = position;
					position += newLine.Height;
					start = newLine.End;
					i++;
				}
				else
				{
					newLine = FlowLine(ref start, i, position, size.Width, justify, context);
					if (newLine.Fragments.Count() > 0)
					{
						_lines.Insert(i, newLine);
						if (i > 0)
							newLine.Previous = _lines[i - 1];
						i++;

						int j = i;
						// Drops old lines whose content is now fully covered by the newly flowed
						// line.
						while (j < _lines.Count && start >= _lines[j].End)
							j++;

						_lines.RemoveRange(i, j - i);
						if (i < _lines.Count)
							newLine.Next = _lines[i];
						position += newLine.Height;
					}
				}

				// The line overflowed the presenter, or it forces a page break in paged
				// (finite-height) layout.
				if (position > previousBottom + size.Height || (newLine.ForcePageBreak && !double.IsInfinity(size.Height)))
				{
					newLine.SpansPresenters = newLine.CanSpanPresenters;
					if (newLine.Top != ViewManager.GetPresenterTop(newLine.Top))
					{
						// A line that is not already at a presenter's top and cannot span
						// presenters is re-flowed from the next presenter's top; i-- makes the
						// next iteration replace it.
						if (!newLine.CanSpanPresenters || newLine.ForcePageBreak)
						{
							start = newLine.Start;
							i--;
							position = previousBottom + size.Height;
						}
					}
					previousBottom = position;
					size = GetAvailableSize(position + Origin.Y);
				}
				maxWidth = Math.Max(maxWidth, newLine.Width);

				if (start.Element == Element)	// We are at a text line break
					start.GetPositionAtOffset(1);
			}

			// Discards leftover lines beyond the new content.
			_lines.RemoveRange(i, _lines.Count - i);

			if (_lines.Any())
			{
				var last = _lines.Last();
				last.Next = null;
				DesiredSize = new Size(maxWidth, last.RelativeTop + last.Height);
			}
			else
			{
				DesiredSize = new Size();
			}
            _invalidWidths = true;
		}

		private C1Line FlowLine(ref C1TextPointer position, int lineIndex, double top, double availableWidth, bool justify, LayoutContext context)
		{
			// A width of at least 1 keeps flowing possible when no space is available.
			availableWidth = Math.Max(availableWidth, 1);
			var line = new C1Line(this)
			{
				RelativeTop = top,
				AvailableWidth = availableWidth,
				Start = position
			};

			if (lineIndex == 0)
				Indent(line);

			while (position != null && position < Element.ContentEnd)
			{
				if (position.Element != Element)
				{
					var elementView = FindChildView(position.Element);
					// A child view adds its fragments to the line and returns the position where
					// it stopped.
					position = elementView.LayoutInline(line, position, context);
				}
				else
					position = position.GetPositionAtOffset(1);

				if (line.Width >= availableWidth || line.ForceBreak)
				{
					if (line.ForceBreak)
						break;

					// When Break() succeeds, flowing resumes after the last kept fragment,
					// skipping over a content end so the next line does not start inside an
					// exhausted element.
					if (line.Break())
					{
						position = line.Fragments.Last().End;
						if (position == position.Element.ContentEnd)
							position = position.GetPositionAtOffset(1);
					}

					// Only lines broken for width are justified; lines ending in a forced break
					// and the final line are not.
					if (justify)
						line.Justify();

					break;
				}
			}
			// Backward direction ties the end pointer to the content before it on this line.
			line.End = new C1TextPointer(position.Element, position.Offset, System.Windows.Documents.LogicalDirection.Backward);
			return line;
		}

		internal override double InvalidateLayout(C1TextRange range)
		{
			var index = Algorithms.FindValue(_lines, l => l.Start, l => l.End, range.Start);
			// A start beyond all lines only needs the base invalidation, and the change point is
			// reported as this view's bottom.
			if (index >= _lines.Count)
			{
				base.InvalidateLayout(range);
				return Origin.Y + DesiredSize.Height;
			}
			index = Math.Max(index, 0);
			// Every line starting at or before the range end is marked invalid, so Layout re-flows
			// it. The return value is the top of the first affected line.
			for (int i = index; i < _lines.Count && _lines[i].Start <= range.End; i++)
			{
				_lines[i].ValidLayout = false;
			}
			base.InvalidateLayout(range);
			
			return _lines[index].Top;
		}

		private void Indent(C1Line line)
		{
			var indent = Element.GetValue<double>(C1Block.TextIndentProperty);
			// Only a positive indent before inline content is applied, as a fixed whitespace
			// margin fragment; NoBreakAfter prevents a break right after it.
			if (indent > 0 && Element.Children.FirstOrDefault() is C1Inline)
			{
				line.Add(new C1LineFragment(Children.First())
				{
					Width = indent,
					Whitespace = true,
					FixedWidth = true,
					IsMargin = true,
					NoBreakAfter = true
				});
			}
		}

		internal override void PaintOverride(C1PaintingContext context)
		{
			var lines = GetLinesBetween(context.Viewport.Top, context.Viewport.Bottom).ToList();
			if (lines.Count == 0) return;
			// If the visible lines are not fully laid out, a new measure is requested and painting
			// is skipped.
			if (!ViewManager.ValidLayout(lines.Last().End))
			{
				context.Presenter.InvalidateMeasure();
				return;
			}

			foreach (var line in lines)
			{
				// An existing canvas is reused unless the line spans presenters.
				line.ValidPaint = line.Canvas != null && !line.SpansPresenters;
				if (!line.ValidPaint)
					line.Canvas = new Canvas();

				var added = new Dictionary<C1TextElement, bool>(); ;

				for (int i = 0; i < line.Fragments.Count(); i++)
				{
					var lineFragment = line.Fragments.ElementAt(i);

					var stack = new Stack<C1TextElement>();

					// Collects this fragment's unpainted ancestors up to this element. Popping
					// them from the stack paints the outermost first, and `added` ensures each one
					// is painted once per line.
					for (var e = lineFragment.Element; e != Element; e = e.Parent)
					{
						if (!added.ContainsKey(e))
						{
							added[e] = true;
							stack.Push(e);
						}
					}
					while (stack.Count > 0)
						ViewManager.GetView(stack.Pop()).PaintInline(context, line, i);
				}
				line.CleanPaint();

				if (ViewManager.Painter != null)
					ViewManager.Painter.PaintInline(context, line);
				if (line.Canvas.Children.Count > 0)
				{
					var indent = Element.GetValue<double>(C1Block.TextIndentProperty);
					// A negative indent is applied only to the element's first line.
					if (line == _lines[0] && (indent < 0))
						line.NegativeIndent = indent;
					context.Presenter.Paint(line.Left, line.Top, false, line.Canvas);
				}
			}
		}
	}
}
