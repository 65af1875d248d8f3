/*
 * Lays out and paints one text run of a rich text line. Layout goes from LayoutInline to FitText,
 * which cuts the run's text into line fragments and returns the pointer where the next line
 * resumes. Fragments end at a whitespace change, a newline, a tab, a style-override boundary, or
 * once they overflow the remaining width. PaintInlineOverride groups fragments with equal
 * formatting into the line's DeferredText, which PaintDefferedText flushes into a single TextBlock
 * and then clears. Aggregate builds each group's string and DrawTextDecorations draws decoration
 * lines as Line shapes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FennoRa.RichTextBox.Documents;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace FennoRa.RichTextBox
{
  public class C1RunView : C1SpanView
  {
    private static readonly FontFamily whitespaceFont = new FontFamily("Arial");
    private static readonly uint whitespaceFontPack = TextHelper.PackFont(TextHelper.EncodeFamily(whitespaceFont), TextHelper.EncodeWeight(FontWeights.Normal), TextHelper.EncodeStyle(FontStyles.Normal));
    /// <summary>
    /// Arial font size per unit of space width. A fixed-width fragment of width W is painted as one
    /// space at size W * whitespaceRatio; e.g. if a space measured 2.5 at size 10, the ratio is 4
    /// and a 20-wide tab becomes a size-80 space.
    /// </summary>
    private static readonly double whitespaceRatio = 10 / TextHelper.Measure(' ', '\0', '\0', whitespaceFontPack, 10);

    public C1RunView(C1RichTextViewManager viewManager, C1TextElement element)
      : base(viewManager, element)
    {
    }

    /// <summary>
    /// Returns where layout should continue. A position outside this run yields ContentEnd. A
    /// collapsed or fully consumed run yields one offset past ContentEnd, so the caller moves
    /// beyond the run.
    /// </summary>
    internal override C1TextPointer LayoutInline(C1Line line, C1TextPointer position, LayoutContext context)
    {
      C1Run run = position.Element as C1Run;
      if (run != Element)
        return Element.ContentEnd;
      base.LayoutInline(line, position, context);

      if (Element.IsCollapsed)
        return Element.ContentEnd.GetPositionAtOffset(1);
      position = FitText(line, run, position.Offset, context);
      base.LayoutInline(line, position, context);
      if (position == Element.ContentEnd)
        return Element.ContentEnd.GetPositionAtOffset(1);
      return position;
    }

    /// <summary>
    /// Adds fragments while the line has room, or the previous fragment forbids a break after it,
    /// and no newline has forced a break. Each pass builds one fragment from offset up to the next
    /// override boundary or the run end.
    /// </summary>
    private C1TextPointer FitText(C1Line line, C1Run run, int offset, LayoutContext context)
    {
      uint fontPack = TextHelper.PackFont(run.FontFamilyCode, run.FontWeightCode, run.FontStyleCode);
      double fontSize = run.FontSize;
      double spaceWidth = TextHelper.Measure(' ', '\0', '\0', fontPack, fontSize);

      C1TextElementStyle previousStyleOverride = null;
      C1LineFragment lastFragment = line.Fragments.LastOrDefault();
      // Only the first pass can be forced by NoBreakAfter; the flag is reset inside the loop.
      bool noBreakAfter = lastFragment != null && lastFragment.NoBreakAfter;
      while ((line.Width < line.AvailableWidth || noBreakAfter) && !line.ForceBreak)
      {
        noBreakAfter = false;
        C1TextPointer nextStyleOverridePosition;
        C1TextElementStyle currentStyleOverride;
        // Yields the override active at offset and the pointer where the next one begins.
        context.NextStyleOverride(new C1TextPointer(run, offset), out nextStyleOverridePosition, out currentStyleOverride);
        double availableWidth = line.AvailableWidth - line.TotalWidth;

        // An offset at or past the text end counts as whitespace, giving an empty trailing
        // fragment.
        var fragment = new C1LineFragment(this)
        {
          StartOffset = offset,
          Whitespace = offset >= run.Text.Length || Char.IsWhiteSpace(run.Text[offset]),
          StyleOverride = currentStyleOverride
        };

        // Font metrics are re-derived from the fragment only when the override differs from the
        // previous pass.
        if (currentStyleOverride != previousStyleOverride)
        {
          previousStyleOverride = currentStyleOverride;
          fontPack = TextHelper.PackFont(fragment.FontFamilyCode, fragment.FontWeightCode, fragment.FontStyleCode);
          fontSize = fragment.FontSize;
          spaceWidth = TextHelper.Measure(' ', '\0', '\0', fontPack, fontSize);
        }

        // The next override boundary limits the fragment only when it lies in this run.
        int end = (nextStyleOverridePosition.Element == run) ? nextStyleOverridePosition.Offset : run.Text.Length;

        for (; offset < end; offset++)
        {
          char ch = run.Text[offset];
          // A newline must start its own fragment. It takes one space width and sets ForceBreak,
          // which ends the outer loop.
          if (ch == '\n')
          {
            if (offset != fragment.StartOffset)
              break;
            offset++;
            fragment.Width += spaceWidth;
            line.ForceBreak = true;
            fragment.Whitespace = fragment.FixedWidth = true;
            break;
          }
          else if (ch == '\t')
          {
            if (offset != fragment.StartOffset)
              break;
            // Width up to the next tab stop. With spaceWidth 4 and TabSize 4, tabWidth is 16. At
            // TotalWidth 20 the remainder is 4, so the width is 12, reaching 32. At 27 the
            // remainder is -5 (≤ -3.6), so the width is 5. At 30 the remainder is -2, so the width
            // is 18, skipping the stop at 32 that lies within 0.9 space.
            double tabWidth = spaceWidth * ViewManager.TabSize;
            double w = line.TotalWidth;
            double v = Math.IEEERemainder(w, tabWidth);
            if (v > -spaceWidth * 0.9)
              fragment.Width = tabWidth - v;
            else
              fragment.Width = -v;
            fragment.Tab = true;
            fragment.Whitespace = true;
            fragment.FixedWidth = true;
            offset++;
            break;
          }
          // Whitespace and non-whitespace characters never share a fragment.
          if (Char.IsWhiteSpace(ch) != fragment.Whitespace)
            break;
          // After a high surrogate is measured, the loop lands on its low surrogate. Consuming it
          // and ending the fragment keeps the pair together.
          if (ch.IsLowSurrogate())
          {
            offset++;
            break;
          }
          else if (ch.IsHighSurrogate())
          {
            // The running width is passed in, and the result replaces it rather than being added.
            fragment.Width = TextHelper.Measure(run.Text, fontPack, fontSize, offset, fragment.Width);
          }
          else
          {
            // Neighbouring characters are passed for measurement, with '\0' at the run's edges.
            fragment.Width += TextHelper.Measure(ch, offset - 1 >= 0 ? run.Text[offset - 1] : '\0', offset + 1 < run.Text.Length ? run.Text[offset + 1] : '\0', fontPack, fontSize);
          }

          // The overflowing character, and the low half of a surrogate pair, stay in this
          // fragment, so every pass consumes at least one character.
          if (fragment.Width > availableWidth)
          {
            offset++;
            if (ch.IsHighSurrogate() && offset < run.Text.Length)
              offset++;
            break;
          }
        }
        line.Add(fragment);
        fragment.Length = offset - fragment.StartOffset;

        if (offset >= run.Text.Length)
          break;
      }
      return new C1TextPointer(run, offset);
    }

    /// <summary>
    /// Skipped when the line is painted and its layout needs no refresh. Starting at start, each
    /// fragment of this run joins the last deferred group or begins a new one.
    /// </summary>
    internal override void PaintInlineOverride(C1PaintingContext context, C1Line line, int start)
    {
      if (line.ValidPaint && !line.NeedsRefreshLayout)
        return;

      base.PaintInlineOverride(context, line, start);

      int i = start;
      for (; i < line.Fragments.Count(); i++)
      {
        var lineRun = line.Fragments.ElementAt(i);
        // Non-empty whitespace fragments are marked fixed-width so they are painted as one sized
        // space.
        if (lineRun.Text.Length > 0 && lineRun.Whitespace)
        {
          lineRun.FixedWidth = true;
        }
        C1Run run = lineRun.Element as C1Run;
        // Stops at the first fragment that belongs to another element.
        if (run != Element)
          break;
        var lastBlock = line.DeferredText.LastOrDefault();
        C1LineFragment lastRun = lastBlock != null ? lastBlock.Last() : null;
        // Fragments share a pending batch only with vertical alignment 0 and the same effect. They
        // join the same group only if font size, weight, family, style and foreground all match
        // and neither is fixed-width.
        if (lastRun != null && lastRun.VerticalAlignment == 0 && lineRun.VerticalAlignment == 0 &&
          lastRun.TextEffect == lineRun.TextEffect)
        {
          if (lastRun.FontSize == lineRun.FontSize
            && lastRun.FontWeightCode == lineRun.FontWeightCode && lastRun.FontFamilyCode == lineRun.FontFamilyCode && lastRun.FontStyleCode == lineRun.FontStyleCode
            && lastRun.Foreground == lineRun.Foreground && !lastRun.FixedWidth && !lineRun.FixedWidth)
            lastBlock.Add(lineRun);
          else
            line.DeferredText.Add(new List<C1LineFragment>() { lineRun });
        }
        else
        {
          PaintDefferedText(context, line);
          line.DeferredText.Add(new List<C1LineFragment>() { lineRun });
        }
      }

      // On a layout refresh with existing canvas children, only decorations are redrawn: old Line
      // shapes are removed and redrawn from DeferredText.
      if (line.NeedsRefreshLayout && line.Canvas.Children.Count > 0)
      {
        var existingLines = line.Canvas.Children.OfType<Line>().ToList();
        foreach (var existingLine in existingLines)
        {
          line.Canvas.Children.Remove(existingLine);
        }
        foreach (var lineFragments in line.DeferredText)
        {
          foreach (var run in Algorithms.GroupSequences(lineFragments,(c1,c2) => c1.TextDecorations == c2.TextDecorations).ToList())
          {
            DrawTextDecorations(context, line, run);
          }
        }
      }
      else if (i >= line.Fragments.Count() || !(line.Fragments.ElementAt(i).Element is C1Run))
        PaintDefferedText(context, line);
    }

    /// <summary>
    /// Renders every deferred group into one TextBlock. The first fragment supplies its line
    /// height, effect and position.
    /// </summary>
    private static void PaintDefferedText(C1PaintingContext context, C1Line line)
    {
      if (line.DeferredText.Count == 0)
        return;

      var firstFragment = line.DeferredText.First().First();
      TextBlock block = new TextBlock();
      block = TextHelper.CreateTextBlock(null, new FontFamily(""), FontWeights.Normal, FontStyles.Normal, null, LineStackingStrategy.BlockLineHeight, Math.Floor(firstFragment.Height));
      block.Effect = firstFragment.TextEffect;
      foreach (var fragments in line.DeferredText)
      {
        var firstRun = fragments.First();
        // Normal groups become text runs. Fixed-width groups with positive width become a single
        // Arial space scaled by whitespaceRatio to fill that width.
        if (!firstRun.FixedWidth)
        {
          block.Inlines.Add(new System.Windows.Documents.Run()
          {
            FontSize = firstRun.FontSize,
            FontWeight = firstRun.FontWeight,
            FontFamily = firstRun.FontFamily,
            FontStyle = firstRun.FontStyle,
            Foreground = firstRun.Foreground,
            Text = Aggregate(fragments)
          });
        }
        else if (firstRun.Width > 0)
        {
          block.Inlines.Add(new System.Windows.Documents.Run()
          {
            FontFamily = whitespaceFont,
            FontWeight = FontWeights.Normal,
            FontStyle = FontStyles.Italic,
            FontSize = firstRun.Width * whitespaceRatio,
            Text = " "
          });
        }
        // One decoration line is drawn per consecutive subsequence with the same TextDecorations.
        foreach (var run in Algorithms.GroupSequences(fragments, (c1, c2) => c1.TextDecorations == c2.TextDecorations).ToList())
        {
          DrawTextDecorations(context, line, run);
        }
      }
      block.Width = block.ActualWidth;
      context.PaintInline(line, firstFragment.RelativeLeft, firstFragment.RelativeTop, C1PaintLayer.Text, block);
      line.DeferredText.Clear();
    }

    /// <summary>
    /// Arabic characters are converted using their neighbours. At fragment edges, the symbols
    /// before Start and at End are used.
    /// </summary>
    private static string Aggregate(IEnumerable<C1LineFragment> fragments)
    {
      StringBuilder sb = new StringBuilder();
      foreach (var fragment in fragments)
      {
        string text = fragment.Text;
        for (int i = 0; i < text.Length; i++)
        {
          char ch = text[i];
          bool arabic = TextHelper.IsArabicCharacter(ch);
          if (arabic)
          {
            char prev = '\0';
            char next = '\0';
            if (i - 1 >= 0)
            {
              prev = text[i - 1];
            }
            else if (fragment.Start.PreviousSymbol is char)
            {
              prev = (char)fragment.Start.PreviousSymbol;
            }
            if (i + 1 < text.Length)
            {
              next = text[i + 1];
            }
            else if (fragment.End.Symbol is char)
            {
              next = (char)fragment.End.Symbol;
            }
            ch = TextHelper.ConvertArabicCharacter(ch, prev, next);
          }
          // A high surrogate is copied together with its low half.
          if (ch.IsHighSurrogate())
          {
            sb.Append(text, i, 2);
            i++;
          }
          else
          {
            sb.Append(ch);
          }
          // A zero-width space follows every character except spaces and Arabic ones; for a pair,
          // it follows both halves.
          if (ch != ' ' && !arabic)
            sb.Append('\u200B');
        }
      }
      return sb.ToString();
    }

    /// <summary>
    /// Draws one horizontal Line per decoration, spanning the summed width of the fragments.
    /// Position and size come from the first fragment.
    /// </summary>
    private static void DrawTextDecorations(C1PaintingContext context, C1Line line, IEnumerable<C1LineFragment> fragmentRun)
    {
      var fragment = fragmentRun.First();
      var textDecorations = fragment.TextDecorations;
      if (textDecorations == null)
        return;
      double left = fragment.RelativeLeft;
      double width = fragmentRun.Aggregate(0.0, (acc, f) => acc + f.Width);
      double toDescentRatio = 0.15;

      // Font units scale by font size and Line units by parent height; any other unit is taken as
      // is.
      Func<double, C1TextDecorationUnit, double> calcLength = (length, unit) => 
        {
          switch (unit)
          {
            case C1TextDecorationUnit.Font: return length * fragment.FontSize;
            case C1TextDecorationUnit.Line: return length * fragment.Parent.Height;
          }
          return length; 
        };
        
      foreach (var textDecoration in textDecorations)
      {
        double top = 0;
        switch (textDecoration.Location)
        {
          case C1TextDecorationLocation.Line:
            top = 0;
            break;
          case C1TextDecorationLocation.Baseline:
            top = fragment.RelativeTop + fragment.Baseline;
            break;
          case C1TextDecorationLocation.OverLine:
            top = fragment.RelativeTop;
            break;
          case C1TextDecorationLocation.Strikethrough:
            top = fragment.RelativeTop + fragment.Baseline - fragment.XHeight / 2;
            break;
          case C1TextDecorationLocation.Underline:
            // The underline sits 0.15 font size below the baseline, e.g. 3 units at size 20.
            top = fragment.RelativeTop + fragment.Baseline + fragment.FontSize * toDescentRatio;
            break;
        }
        top += calcLength(textDecoration.LocationOffset, textDecoration.LocationOffsetUnit);
        // Snaps to a half-pixel, e.g. 10.3 becomes 10.5.
        top = Math.Round(top - .5) + .5;
        var line1 = new Line()
        {
          Stroke = fragment.Foreground,
          StrokeThickness = Math.Ceiling(calcLength(textDecoration.Thickness, textDecoration.ThicknessUnit)),
          X1 = line.IsRTL ? (line.TotalWidth - left - line.PunctuationWidth) : left,
          X2 = line.IsRTL ? (line.TotalWidth - left - line.PunctuationWidth - width) : (left + width),
          Y1 = top,
          Y2 = top
        };
        if (textDecoration.Style != null)
        {
          line1.ApplyStyle(textDecoration.Style);
        }
        context.PaintInline(line, 0, 0, C1PaintLayer.Text, line1);
      }
    }
  }
}
