/*
 * Lays out and paints the text of one run. LayoutInline calls FitText, which cuts the run's text
 * into line fragments. It splits at whitespace changes, style-override boundaries, newlines and
 * tabs, and stops when the line is full or broken; the returned pointer tells the caller where the
 * next line resumes. Painting gathers consecutive fragments of matching font and color into the
 * line's DeferredText, which PaintDefferedText turns into one TextBlock plus decoration lines
 * before clearing it. The deferred batch lives on the line, so it can span several run views and
 * is flushed only when the line ends or a non-run fragment follows.
 */
using C1.Phone.RichTextBox.Documents;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace C1.Phone.RichTextBox {

	public class C1RunView : C1SpanView {
		static readonly FontFamily whitespaceFont = new FontFamily("Arial");
		static readonly uint whitespaceFontPack = TextHelper.PackFont(TextHelper.EncodeFamily(whitespaceFont), TextHelper.EncodeWeight(FontWeights.Normal), TextHelper.EncodeStyle(FontStyles.Normal));
		/// <summary>
		/// Font size per unit of width for an Arial space: 10 divided by the width of a space at
		/// size 10. If that space measures 2.5, the ratio is 4, so a gap 12 wide is drawn as a
		/// space at size 48.
		/// </summary>
		static readonly double whitespaceRatio = 10 / TextHelper.Measure(' ', '\0', '\0', whitespaceFontPack, 10);

		public C1RunView(C1RichTextViewManager viewManager, C1TextElement element)
			: base(viewManager, element) {
		}

		/// <summary>
		/// Returns where layout continues: ContentEnd when the pointer lies in another element, one
		/// past ContentEnd when the run is collapsed or fully placed, and otherwise the first
		/// character that did not fit. Base layout runs once with the starting position and again
		/// with the position FitText reached.
		/// </summary>
		internal override C1TextPointer LayoutInline(C1Line line, C1TextPointer position, LayoutContext context) {
			var run = position.Element as C1Run;
			if ((object)run != Element) {
				return Element.ContentEnd;
			}
			base.LayoutInline(line, position, context);

			if (Element.IsCollapsed) {
				return Element.ContentEnd.GetPositionAtOffset(1);
			}

			position = FitText(line, run, position.Offset, context);

			base.LayoutInline(line, position, context);

			if (position == Element.ContentEnd) {
				return Element.ContentEnd.GetPositionAtOffset(1);
			} else {
				return position;
			}
		}

		/// <summary>
		/// Appends fragments to the line from offset and returns the pointer after the last
		/// character placed. If the line's last fragment is marked NoBreakAfter, one more pass runs
		/// even on a full line.
		/// </summary>
		private C1TextPointer FitText(C1Line line, C1Run run, int offset, LayoutContext context) {
			var pack = TextHelper.PackFont(run.FontFamilyCode, run.FontWeightCode, run.FontStyleCode);
			var fontSize = run.FontSize;
			var spaceWidth = TextHelper.Measure(' ', '\0', '\0', pack, fontSize);

			C1TextElementStyle currentStyle = null;
			var lastRange = line.Fragments.LastOrDefault();
			var lastLookAhead = lastRange != null && lastRange.NoBreakAfter;

			while ((line.Width < line.AvailableWidth || lastLookAhead) && !line.ForceBreak) {
				lastLookAhead = false;
				C1TextPointer end;
				C1TextElementStyle style;
				// The override lookup yields the style in force at offset and where it ends. A
				// fragment never crosses that end, so each fragment has a single style.
				context.NextStyleOverride(new C1TextPointer(run, offset), out end, out style);
				var availableWidth = line.AvailableWidth - line.TotalWidth;
				var fragment = new C1LineFragment(this) { StartOffset = offset, Whitespace = offset >= run.Text.Length || char.IsWhiteSpace(run.Text[offset]), StyleOverride = style };
				// Font metrics are measured again only when the style override changes, because
				// the fragment resolves its font through StyleOverride.
				if(style != currentStyle) {
					currentStyle = style;
					pack = TextHelper.PackFont(fragment.FontFamilyCode, fragment.FontWeightCode, fragment.FontStyleCode);
					fontSize = fragment.FontSize;
					spaceWidth = TextHelper.Measure(' ', '\0', '\0', pack, fontSize);
				}

				var runEnd = (end.Element == run ? end.Offset : run.Text.Length);

				for (; offset < runEnd; offset++) {
					var c = run.Text[offset];
					// A newline always gets a fragment of its own. If text comes before it, the
					// current fragment ends there; otherwise the newline is consumed, counted as
					// one space wide, and forces a line break.
					if (c == '\n') {
						if (offset != fragment.StartOffset) {
							break;
						}
						offset++;
						fragment.Width += spaceWidth;
						line.ForceBreak = true;
						fragment.Whitespace = fragment.FixedWidth = true;
						break;
					}
					if (c == '\t') {
						if (offset != fragment.StartOffset) {
							break;
						}
						// A tab advances to the next multiple of TabSize spaces, measured from the
						// line's total width, and IEEERemainder returns a value between minus and
						// plus half a stop. With stops of 16 and a space of 4: total 20 gives rest
						// 4 and width 12, ending at 32. Total 26 gives rest -6 and width 6, also
						// ending at 32. Total 30 gives rest -2, which is within 0.9 of a space of
						// the stop, so width 18 skips on to 48.
						var width = spaceWidth * ViewManager.TabSize;
						var total = line.TotalWidth;
						var rest = Math.IEEERemainder(total, width);
						if (rest > -spaceWidth * 0.9) {
							fragment.Width = width - rest;
						} else {
							fragment.Width = -rest;
						}
						fragment.Tab = true;
						fragment.Whitespace = true;
						fragment.FixedWidth = true;
						offset++;
						break;
					}
					// Whitespace and non-whitespace characters are never mixed within one
					// fragment.
					if (char.IsWhiteSpace(c) != fragment.Whitespace) {
						break;
					}
					// Each character is measured together with its neighbours in the run text,
					// using NUL past either end.
					fragment.Width += TextHelper.Measure(c, offset - 1 >= 0 ? run.Text[offset - 1] : '\0', offset + 1 < run.Text.Length ? run.Text[offset + 1] : '\0', pack, fontSize);
					// The overflowing character stays in this fragment, since offset moves past it
					// before the break.
					if(fragment.Width > availableWidth) {
						offset++;
						break;
					}
				}

				// Length is set from offset after the fragment is added. An empty run still adds
				// one zero-length whitespace fragment, and the end-of-text test then stops the
				// loop.
				line.Add(fragment);
				fragment.Length = offset - fragment.StartOffset;

				if (offset >= run.Text.Length) {
					break;
				}
			}
			return new C1TextPointer(run, offset);
		}

		/// <summary>
		/// Does nothing while the line's paint is still valid. Otherwise it walks this run's
		/// fragments from start and batches them into DeferredText. Top-aligned neighbours with
		/// equal font size, weight, family, style and foreground, neither of them fixed width, join
		/// the last list. Other top-aligned fragments open a new list in the same batch, and any
		/// fragment not top-aligned first flushes the batch.
		/// </summary>
		internal override void PaintInlineOverride(C1PaintingContext context, C1Line line, int start) {
			if (line.ValidPaint)
				return;
			base.PaintInlineOverride(context, line, start);
			int i = start;
			for (; i < line.Fragments.Count(); i++) {
				var fragment = line.Fragments.ElementAt(i);
				// Whitespace fragments with text become fixed width, so they are painted as one
				// sized space and never merge with their neighbours.
				if (fragment.Text.Length > 0 && fragment.Whitespace) {
					fragment.FixedWidth = true;
				}
				var run = fragment.Element as C1Run;
				if (run != Element) {
					break;
				}
				var lastRun = line.DeferredText.LastOrDefault();
				var lastFragment = lastRun != null ? lastRun.Last() : null;
				if (lastFragment != null && lastFragment.VerticalAlignment == C1VerticalAlignment.Top && fragment.VerticalAlignment == C1VerticalAlignment.Top) {
					if (lastFragment.FontSize == fragment.FontSize && lastFragment.FontWeightCode == fragment.FontWeightCode && lastFragment.FontFamilyCode == fragment.FontFamilyCode && lastFragment.FontStyleCode == fragment.FontStyleCode && lastFragment.Foreground == fragment.Foreground && !lastFragment.FixedWidth && !fragment.FixedWidth) {
						lastRun.Add(fragment);
					} else {
						line.DeferredText.Add(new List<C1LineFragment> { fragment });
					}
				} else {
					PaintDefferedText(context, line);
					line.DeferredText.Add(new List<C1LineFragment> { fragment });
				}
			}

			// The batch is flushed when the line has no more fragments or the next one is not a
			// run; when the next one is a run, that run's view continues the same batch.
			if (i >= line.Fragments.Count() || !(line.Fragments.ElementAt(i).Element is C1Run)) {
				PaintDefferedText(context, line);
			}
		}

		/// <summary>
		/// Builds one TextBlock for the whole batch, with block line height equal to the first
		/// fragment's height rounded down, and paints it at that fragment's position. A normal list
		/// becomes a Run with the shared font and joined text. A fixed-width list of positive width
		/// becomes one Arial space scaled by whitespaceRatio to that width, and a zero-width one
		/// adds nothing. Decorations are drawn for each stretch of fragments whose TextDecorations
		/// compare equal.
		/// </summary>
		private static void PaintDefferedText(C1PaintingContext context, C1Line line) {
			if (line.DeferredText.Count == 0) {
				return;
			}
			var firstFragment = line.DeferredText.First().First();
			var container = new TextBlock();

			container = TextHelper.CreateTextBlock(null, new FontFamily(""), FontWeights.Normal, FontStyles.Normal, null, LineStackingStrategy.BlockLineHeight, Math.Floor(firstFragment.Height));
			foreach (var fragmentRun in line.DeferredText) {
				var firstFragmentRun = fragmentRun.First();

				if (!firstFragmentRun.FixedWidth) {
					var cfg = new System.Windows.Documents.Run {
						FontSize = firstFragmentRun.FontSize,
						FontWeight = firstFragmentRun.FontWeight,
						FontFamily = firstFragmentRun.FontFamily,
						FontStyle = firstFragmentRun.FontStyle,
						Foreground = firstFragmentRun.Foreground,
						Text = Aggregate(fragmentRun)
					};
					container.Inlines.Add(cfg);
				} else if (firstFragmentRun.Width > 0) {
					var nbsp = new System.Windows.Documents.Run {
						FontFamily = whitespaceFont,
						FontWeight = FontWeights.Normal,
						FontStyle = FontStyles.Italic,
						FontSize = firstFragmentRun.Width * whitespaceRatio,
						Text = " "
					};
					container.Inlines.Add(nbsp);
				}
				foreach (var range in Algorithms.GroupSequences(fragmentRun, (c1, c2) => { return c1.TextDecorations == c2.TextDecorations; }).ToList()) {
					DrawTextDecorations(context, line, range);
				}
			}
			context.PaintInline(line, firstFragment.RelativeLeft, firstFragment.RelativeTop, C1PaintLayer.Text, container);
			line.DeferredText.Clear();
		}

		static string Aggregate(IEnumerable<C1LineFragment> fragments) {
			var result = new StringBuilder();
			foreach (var fragment in fragments) {
				var text = fragment.Text;
				result.Append(text);
			}
			return result.ToString();
		}

		/// <summary>
		/// Draws each decoration of the first fragment as a horizontal line from its left edge
		/// across the summed widths of all the fragments. Offsets and thicknesses in Font units are
		/// multiplied by the font size, in Line units by the parent line's height, and otherwise
		/// used as given.
		/// </summary>
		static void DrawTextDecorations(C1PaintingContext context, C1Line line, IEnumerable<C1LineFragment> fragmentRun) {
			var fragment = fragmentRun.First();
			var decorations = fragment.TextDecorations;
			if (decorations == null) {
				return;
			}

			double x = fragment.RelativeLeft;
			double length = fragmentRun.Aggregate(0.0, (acc, f) => { return acc + f.Width; });

			const double subscriptRatio = 0.15;

			Func<double, C1TextDecorationUnit, double> convertThickness = (amount, unit) => {
				switch (unit) {
					case C1TextDecorationUnit.Font: return amount * fragment.FontSize;
					case C1TextDecorationUnit.Line: return amount * fragment.Parent.Height;
					default: return amount;
				}
			};

			foreach (var decoration in decorations) {
				var y = 0.0;
				switch (decoration.Location) {
					case C1TextDecorationLocation.Line:
						y = 0;
						break;
					case C1TextDecorationLocation.Baseline:
						y = fragment.RelativeTop + fragment.Baseline;
						break;
					case C1TextDecorationLocation.OverLine:
						y = fragment.RelativeTop;
						break;
					case C1TextDecorationLocation.Strikethrough:
						y = fragment.RelativeTop + fragment.Baseline - fragment.XHeight / 2;
						break;
					case C1TextDecorationLocation.Underline:
						// An underline sits 0.15 of the font size below the baseline.
						y = fragment.RelativeTop + fragment.Baseline + fragment.FontSize * subscriptRatio;
						break;
				}
				y += convertThickness(decoration.LocationOffset, decoration.LocationOffsetUnit);

				// Snaps y to a half pixel, so a one-pixel stroke fills a single pixel row: 10.3
				// becomes Round(9.8) + 0.5 = 10.5.
				y = Math.Round(y - 0.5) + 0.5;

				// Thickness is rounded up to a whole number.
				var decorationLine = new Line {
					Stroke = fragment.Foreground,
					StrokeThickness = Math.Ceiling(convertThickness(decoration.Thickness, decoration.ThicknessUnit)),
					X1 = x,
					X2 = x + length,
					Y1 = y,
					Y2 = y
				};

				if (decoration.Style != null)
					decorationLine.ApplyStyle(decoration.Style);
				// The coordinates are already relative to the line, so no further offset is
				// passed.
				context.PaintInline(line, 0, 0, C1PaintLayer.Text, decorationLine);
			}
		}
	}
}
