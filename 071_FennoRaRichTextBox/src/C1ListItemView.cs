/*
 * Extends flow layout to draw a list marker beside the first line of a list item. The marker is
 * rebuilt once per layout generation. Its number comes from the list's StartIndex plus the count
 * of list items before this one, and it is built from a marker template, an image or a text marker
 * style. It is anchored at the first line's left edge at baseline height, adjusted by a font-based
 * offset. On each paint it is wrapped in a PinPoint panel, which places the marker's bottom-right
 * corner on that anchor, but only when the line lies within the current presenter.
 */
using FennoRa.RichTextBox.Documents;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace FennoRa.RichTextBox
{
    /// <summary>
    /// Represents a visual representation of <see cref="C1ListItem"/> class.
    /// </summary>
    public class C1ListItemView : C1FlowView
    {
        /// <summary>
        /// Compared with ViewManager.LayoutGeneration so the marker and its position are recomputed
        /// only after a new layout.
        /// </summary>
        private uint _markerGeneration;
        private FrameworkElement _marker;
        private Point _markerPosition;

        private DataTemplate _markerTemplate;
        private FrameworkElement _loadedMarkerTemplate;

        /// <summary>
        /// Includes the subtractive pairs so that greedy conversion produces forms such as IV and
        /// CM.
        /// </summary>
        private static Dictionary<int, string> elementalRomanNums = new Dictionary<int, string>() {
            { 1000, "M" },
            { 900, "CM" },
            { 500, "D" },
            { 400, "CD" },
            { 100, "C" },
            { 90, "XC" },
            { 50, "L" },
            { 40, "XL" },
            { 10, "X" },
            { 9, "IX" },
            { 5, "V" },
            { 4, "IV" },
            { 1, "I" }
        };
        /// <summary>
        /// Largest value first, as required by the greedy search in IntToRoman.
        /// </summary>
        private static IEnumerable<int> sortedElementalRomanNums = elementalRomanNums.Keys.OrderBy(i => i).Reverse();

        /// <summary>
        /// Creates a visual representation of the C1ListItem class.
        /// </summary>
        /// <param name="viewManager">The ViewManager class that manages this View.</param>
        /// <param name="element">C1ListItem that will be rendered by this View.</param>
        public C1ListItemView(C1RichTextViewManager viewManager, C1TextElement element)
            : base(viewManager, element)
        {
        }

        internal override void PaintOverride(C1PaintingContext context)
        {
            base.PaintOverride(context);

            C1ListItem item = this.Element as C1ListItem;
            if (item == null || this.Element.Parent == null)
            {
                return;
            }

            // The marker is anchored to the line holding the item's first caret position.
            C1Line block = ViewManager.GetView(item).GetLine(item.ContentStart.ClosestCaret);

            if (this._markerGeneration != ViewManager.LayoutGeneration)
            {
                this._markerGeneration = ViewManager.LayoutGeneration;
                this._marker = null;

                int startIndex = this.Element.Parent.GetValue<int>(C1List.StartIndexProperty);
                // Counts only list items among the siblings before this item. For example, with
                // StartIndex 1 and three earlier list items, the marker number is 4.
                int listItemIndex = startIndex +
                    this.Element.Parent.Children.Take(item.Index).Count(el => el is C1ListItem);

                double offset;
                FrameworkElement bullet = CreateBullet(item, listItemIndex, out offset);

                if (bullet != null && block != null)
                {
                    this._markerPosition = new Point(block.Left, block.Top + block.Baseline + offset);
                    this._marker = bullet;
                }
            }

            // The marker is drawn only when the anchor line starts inside this presenter's
            // vertical range, so it appears once across pages.
            if (this._marker != null && block.Top >= context.Presenter.Top)
            {
                if (block.Top < context.Presenter.Top + context.Presenter.AvailableSize.Height)
                {
                    // The marker may still belong to a panel from an earlier paint, and an element
                    // can have only one visual parent, so it is detached first.
                    Panel parent = this._marker.Parent as Panel;
                    if (parent != null)
                    {
                        parent.Children.Remove(this._marker);
                    }

                    // The anchor is stored relative to the presenter's top, while Paint receives
                    // the absolute position.
                    PinPoint pinPoint = new PinPoint()
                    {
                        Position = new Point(
                            this._markerPosition.X, 
                            this._markerPosition.Y - context.Presenter.Top)
                    };
                    pinPoint.Children.Add(this._marker);
                    context.Presenter.Paint(this._markerPosition.X, this._markerPosition.Y, false, pinPoint);
                }
            }
        }

        /// <summary>
        /// Precedence is marker template, then marker image, then text marker style; any other
        /// style yields null. offset is a vertical adjustment computed only for text bullets.
        /// </summary>
        internal FrameworkElement CreateBullet(C1ListItem listItem, int index, out double offset)
        {
            offset = 0;
            // no performance gain on reusing created bullets for non-templated bullets
            // as previously created bullet's parent is not cleared so it is not added to the visual tree twice, causing exception
            DataTemplate markerTemplate = listItem.GetValue<DataTemplate>(C1List.MarkerTemplateProperty);
            if (markerTemplate != null)
            {
                FrameworkElement bullet;
                // The same template reuses its loaded content, detached from its old parent, and
                // only its DataContext is refreshed.
                if (markerTemplate == this._markerTemplate)
                {
                    bullet = this._loadedMarkerTemplate;
                    Panel parent = bullet.Parent as Panel;
                    if (parent != null)
                    {
                        parent.Children.Remove(bullet);
                    }
                }
                else
                {
                    this._loadedMarkerTemplate = bullet = (FrameworkElement)markerTemplate.LoadContent();
                    this._markerTemplate = markerTemplate;
                }

                // Gives template bindings the marker number and the list item.
                bullet.DataContext = new C1ListMarkerTemplateContext(index, listItem);

                TextBlock textBlock = bullet as TextBlock;
                if (textBlock != null)
                {
                    offset = CalcOffset(textBlock);
                }

                return bullet;
            }

            BitmapSource image = listItem.GetValue<BitmapSource>(C1List.MarkerImageProperty);
            if (image != null)
            {
                Image imageElement = new Image
                {
                    Source = image,
                    Margin = new Thickness(0, 0, 8, 0)
                };
                imageElement.ImageFailed += (s, e) => { };
                return imageElement;
            }

            // Every text marker ends in a space, which separates it from the item text.
            string markerString = null;
            switch (listItem.GetValue<TextMarkerStyle>(C1List.MarkerStyleProperty))
            {
                case TextMarkerStyle.Box:
                    markerString = "\u25A0 ";
                    break;
                case TextMarkerStyle.Square:
                    markerString = "\u25A1 ";
                    break;
                case TextMarkerStyle.Disc:
                    markerString = "\u2022 ";
                    break;
                case TextMarkerStyle.Circle:
                    markerString = "\u25E6 ";
                    break;
                case TextMarkerStyle.Decimal:
                    // For example, index 4 gives "4. ".
                    markerString = index + ". ";
                    break;
                case TextMarkerStyle.UpperLatin:
                    markerString = IntToLatin(index) + ". ";
                    break;
                case TextMarkerStyle.LowerLatin:
                    markerString = IntToLatin(index).ToLower(System.Globalization.CultureInfo.InvariantCulture) + ". ";
                    break;
                case TextMarkerStyle.UpperRoman:
                    markerString = IntToRoman(index) + ". ";
                    break;
                case TextMarkerStyle.LowerRoman:
                    markerString = IntToRoman(index).ToLower(System.Globalization.CultureInfo.InvariantCulture) + ". ";
                    break;
            }

            if (markerString != null)
            {
                var bullet = TextHelper.CreateTextBlock(markerString, 
                    listItem.FontFamily, listItem.FontWeight, listItem.FontStyle, 
                    listItem.FontSize, LineStackingStrategy.BlockLineHeight, listItem.FontSize);
                bullet.VerticalAlignment = VerticalAlignment.Bottom;
                bullet.Foreground = listItem.Foreground;
                
                offset = CalcOffset(bullet);

                return bullet;
            }

            return null;
        }

        /// <summary>
        /// Returns (1 - Baseline) times the rendered height. For example, a baseline of 0.8 and a
        /// height of 20 give 4.
        /// </summary>
        private static double CalcOffset(TextBlock textBlock)
        {
            var font = TextHelper.GetFontFamilyInfo(TextHelper.EncodeFamily(textBlock.FontFamily));

            double baseLinePos = font.Baseline;
            double lineHeight = textBlock.ActualHeight;

            double offset = (1 - baseLinePos) * lineHeight;
            return offset;
        }

        /// <summary>
        /// Reduces the number modulo 4000, then greedily appends the largest value not above the
        /// remainder. For example, 1994 builds M, CM, XC, IV into MCMXCIV. Zero, negative numbers
        /// and multiples of 4000 give an empty string.
        /// </summary>
        internal static string IntToRoman(int i)
        {
            string RomanNumber = "";
            i = i % 4000;
            while (i > 0)
            {
                int n = sortedElementalRomanNums.First(e => e <= i);
                RomanNumber += elementalRomanNums[n];
                i -= n;
            }
            return RomanNumber;
        }

        internal static string IntToLatin(int i)
        {
            // Maps 1 to A and 26 to Z, then wraps, so 27 gives A again.
            return ((char)((int)'A' + ((i - 1) % 26))).ToString();
        }

        /// <summary>
        /// Sizes itself to its child and sets its own Canvas position so the child's bottom-right
        /// corner sits on Position.
        /// </summary>
        private class PinPoint : Panel
        {
            internal Point Position;

            protected override Size MeasureOverride(Size availableSize)
            {
                Size childSize = new Size();
                foreach (UIElement child in this.Children)
                {
                    // Measured with unbounded space so the marker takes its natural size; if there
                    // are several children, the last one's size is used.
                    child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    childSize = child.DesiredSize;
                }

                // For example, Position (50, 100) and a 20×16 marker place the panel at left 30,
                // top 84.
                Canvas.SetLeft(this, this.Position.X - childSize.Width);
                Canvas.SetTop(this, this.Position.Y - childSize.Height);

                return childSize;
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                foreach (UIElement child in this.Children)
                {
                    child.Arrange(new Rect(new Point(), child.DesiredSize));
                }

                return finalSize;
            }
        }
    }
}
