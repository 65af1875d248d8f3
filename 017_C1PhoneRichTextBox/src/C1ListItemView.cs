/*
 * Draws a marker (a template element, image or text bullet) to the left of a list item's first
 * line while painting. PaintOverride rebuilds the marker only when the view manager's layout
 * generation changes, numbering the item from the list's start index plus the list items before
 * it. It then gets an element and a vertical offset from CreateBullet. On each paint the marker is
 * wrapped in a PinPoint panel, whose measure pass places the marker so its bottom-right corner
 * lands on the stored point. IntToRoman and IntToLatin format the ordered marker styles.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using C1.Phone.RichTextBox.Documents;

namespace C1.Phone.RichTextBox
{
	/// <summary>
	/// Provides content for <see cref="C1ListItem"/> objects.
	/// </summary>
	public class C1ListItemView : C1FlowView
	{
		/// <summary>
		/// Layout generation for which _marker and _markerPosition were last computed; a mismatch
		/// triggers a rebuild.
		/// </summary>
		private uint _markerGeneration;
		private FrameworkElement _marker;
		private Point _markerPosition;
		private DataTemplate _markerTemplate;
		/// <summary>
		/// Element loaded from _markerTemplate, reused as long as the item's template is the same
		/// instance.
		/// </summary>
		private FrameworkElement _loadedMarkerTemplate;

		private static Dictionary<int, string> elementalRomanNums = new Dictionary<int, string>()
		{
			{1000, "M"},
			{900, "CM"},
			{500, "D"},
			{400, "CD"},
			{100, "C"},
			{90, "XC"},
			{50, "L"},
			{40, "XL"},
			{10, "X"},
			{9, "IX"},
			{5, "V"},
			{4, "IV"},
			{1, "I"}
		};

		/// <summary>
		/// Keys in descending order for the greedy Roman conversion; being a LINQ query, it is
		/// re-evaluated each time it is enumerated.
		/// </summary>
		private static IEnumerable<int> sortedElementalRomanNums = elementalRomanNums.Keys.OrderBy(i => i).Reverse();

		/// <summary>
		/// Initializes a new instance of the <see cref="C1ListItemView"/> class.
		/// </summary>
		/// <param name="viewManager">The associated <see cref="C1RichTextViewManager"/> object.</param>
		/// <param name="element">The <see cref="C1ListItem"/> associated with this view.</param>
		public C1ListItemView(C1RichTextViewManager viewManager, C1TextElement element)
			: base(viewManager, element)
		{
		}

		internal override void PaintOverride(C1PaintingContext context)
		{
			base.PaintOverride(context);

			C1ListItem listItem = Element as C1ListItem;
			if (listItem == null || Element.Parent == null)
				return;

			C1Line line = ViewManager.GetView(listItem).GetLine(listItem.ContentStart.ClosestCaret);
			if (_markerGeneration != ViewManager.LayoutGeneration)
			{
				_markerGeneration = ViewManager.LayoutGeneration;

				// Calculate index of list item
				_marker = null;
				int start = Element.Parent.GetValue<int>(C1List.StartIndexProperty);
				// Counts only list-item siblings before this one, e.g. start 1 with two earlier
				// list items gives 3.
				int index = start + Element.Parent.Children.Take(listItem.Index).Count(el => el is C1ListItem);

				// Create bullet
				double offset;
				FrameworkElement marker = CreateBullet(listItem, index, out offset);
				if (marker != null && line != null)
				{
					// The baseline plus offset is the point the marker's bottom edge is pinned to,
					// so a text marker's baseline lines up with the line's.
					_markerPosition = new Point(line.Left, line.Top + line.Baseline + offset);
					_marker = marker;
				}
			}

			// Paint bullet onto line
			if (_marker != null && line.Top >= context.Presenter.Top)
			{
				if (line.Top < context.Presenter.Top + context.Presenter.AvailableSize.Height)
				{
					// The same marker element is reused across paints and can have only one
					// parent, so it is detached from the previous PinPoint first.
					Panel panel = _marker.Parent as Panel;
					if (panel != null)
						panel.Children.Remove(_marker);
					PinPoint pinpoint = new PinPoint
					{
						Position = new Point(_markerPosition.X, _markerPosition.Y - context.Presenter.Top)
					};
					pinpoint.Children.Add(_marker);
					context.Presenter.Paint(_markerPosition.X, _markerPosition.Y, false, pinpoint);
				}
			}
		}

		internal FrameworkElement CreateBullet(C1ListItem listItem, int index, out double offset)
		{
			offset = 0;
			DataTemplate markerTemplate = listItem.GetValue<DataTemplate>(C1List.MarkerTemplateProperty);
			if (markerTemplate != null)
			{
				FrameworkElement marker;
				// The same template instance reuses the loaded element; a different one loads
				// fresh content and replaces the cache.
				if (markerTemplate == _markerTemplate)
				{
					marker = _loadedMarkerTemplate;
					Panel parent = marker.Parent as Panel;
					if (parent != null)
						parent.Children.Remove(marker);
				}
				else
				{
					_loadedMarkerTemplate = marker = (FrameworkElement)markerTemplate.LoadContent();
					_markerTemplate = markerTemplate;
				}
				marker.DataContext = new C1ListMarkerTemplateContext(index, listItem);

				TextBlock textBlock = marker as TextBlock;
				if (textBlock != null)
					offset = CalcOffset(textBlock);
				return marker;
			}
			else
			{
				BitmapSource image = listItem.GetValue<BitmapSource>(C1List.MarkerImageProperty);
				if (image != null)
				{
					// The right margin of 8 separates the image from the item's text.
					Image markerImage = new Image { Source = image, Margin = new Thickness(0, 0, 8, 0) };
					markerImage.ImageFailed += (s, e) =>
					{
						// ignore
					};
					return markerImage;
				}
				else
				{
					string text = null;
					// Styles without a case leave text null, so no marker is returned.
					TextMarkerStyle style = listItem.GetValue<TextMarkerStyle>(C1List.MarkerStyleProperty);
					switch (style)
					{
						case TextMarkerStyle.Box:
							text = "■ ";
							break;
						case TextMarkerStyle.Square:
							text = "□ ";
							break;
						case TextMarkerStyle.Disc:
							text = "• ";
							break;
						case TextMarkerStyle.Circle:
							text = "◦ ";
							break;
						case TextMarkerStyle.Decimal:
							text = index + ". ";
							break;
						case TextMarkerStyle.UpperLatin:
							text = IntToLatin(index) + ". ";
							break;
						case TextMarkerStyle.LowerLatin:
							text = IntToLatin(index).ToLower(CultureInfo.InvariantCulture) + ". ";
							break;
						case TextMarkerStyle.UpperRoman:
							text = IntToRoman(index) + ". ";
							break;
						case TextMarkerStyle.LowerRoman:
							text = IntToRoman(index).ToLower(CultureInfo.InvariantCulture) + ". ";
							break;
					}
					if (text != null)
					{
						TextBlock textBlock = TextHelper.CreateTextBlock(text, listItem.FontFamily,
							listItem.FontWeight, listItem.FontStyle,
							listItem.FontSize, LineStackingStrategy.BlockLineHeight, listItem.FontSize);
						textBlock.VerticalAlignment = VerticalAlignment.Bottom;
						textBlock.Foreground = listItem.Foreground;

						offset = CalcOffset(textBlock);
						return textBlock;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the part of the text block's height below the font baseline; with baseline 0.8
		/// and height 20 that is 4.
		/// </summary>
		private static double CalcOffset(TextBlock textBlock)
		{
			double baseline = TextHelper.GetFontFamilyInfo(TextHelper.EncodeFamily(textBlock.FontFamily)).Baseline;
			textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
			double height = textBlock.DesiredSize.Height;
			return (1 - baseline) * height;
		}

		internal static string IntToRoman(int i)
		{
			string output = "";
			// Values from 4000 up wrap around, so 4001 gives "I"; zero or negative input returns
			// an empty string.
			i = i % 4000; //Place a 'hard stop" at the largest number
			while (i > 0)
			{
				// Greedy choice of the largest symbol that fits: 1994 gives M, CM, XC, IV, so
				// "MCMXCIV".
				int largest = sortedElementalRomanNums.First(e => e <= i);
				output += elementalRomanNums[largest];
				i -= largest;
			}
			return output;
		}

		internal static string IntToLatin(int i)
		{
			// Maps 1 to "A" and 26 to "Z", and wraps so 27 is "A" again.
			return ((char)('A' + (i - 1) % 26)).ToString();
		}

		/// <summary>
		/// Panel that sets its Canvas.Left and Canvas.Top so that its bottom-right corner sits at
		/// Position.
		/// </summary>
		private class PinPoint : Panel
		{
			internal Point Position;

			protected override Size MeasureOverride(Size availableSize)
			{
				Size size = new Size();
				foreach (UIElement child in Children)
				{
					child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
					// The size taken is the last child's; PaintOverride adds only one child.
					size = child.DesiredSize;
				}
				Canvas.SetLeft(this, Position.X - size.Width);
				Canvas.SetTop(this, Position.Y - size.Height);

				return size;
			}

			protected override Size ArrangeOverride(Size finalSize)
			{
				foreach (UIElement child in Children)
					child.Arrange(new Rect(new Point(), child.DesiredSize));

				return finalSize;
			}
		}
	}
}
