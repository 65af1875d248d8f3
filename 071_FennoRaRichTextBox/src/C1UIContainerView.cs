/*
 * Hosts an element's UI content inside the rich text view by wrapping it in a private
 * ContentPresenter. Layout and PaintOverride each call UpdateContent to copy the element's
 * template and content into the presenter. Layout then measures it, and that measured size drives
 * the reported widths, hit testing and caret rectangles. If the content later changes size on its
 * own, the constructor's handler re-measures, invalidates the element's range and, for a
 * BitmapImage, records the new size on it.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;

using FennoRa.RichTextBox.Documents;

namespace FennoRa.RichTextBox
{
	//----------------------------------------------------------------------
    // <summary>
    // A C1 UI container view.
    // </summary>
    //----------------------------------------------------------------------
	public class C1UIContainerView : C1TextElementView
	{
		/// <summary>
		/// One presenter per view, reused across every layout and paint pass.
		/// </summary>
		private ContentPresenter _content = new ContentPresenter();
		//----------------------------------------------------------------------
        // <summary>
        // Constructor for UI container view.
        // </summary>
        // <param name="viewManager"> viewManager.</param>
        // <param name="element"> element.</param>
        //----------------------------------------------------------------------
		public C1UIContainerView(C1RichTextViewManager viewManager, FennoRa.RichTextBox.Documents.C1TextElement element) : base(viewManager, element) 
		{
			// Content such as a loading image can resize after layout has run. This handler
			// compares a fresh measurement with the last DesiredSize.
			this._content.LayoutUpdated += new EventHandler((s, e) =>
			{
				Size oldDesiredSize = this.DesiredSize;
				Size newDesiredSize = this.CalculateDesiredSize();
				// Acts only while the element belongs to the view manager's current document and
				// that document has a view, so detached elements request no relayout.
				if (newDesiredSize != oldDesiredSize && this.Element.Root == this.ViewManager.Document.Root && 
					this.ViewManager.GetView(this.ViewManager.Document) != null)
				{
					viewManager.InvalidateLayout(this.Element.ContentRange);
					BitmapImage bitmapImage = _content.Content as BitmapImage;
					if (bitmapImage != null)
					{
						// Stores the measured size on the image through the ImageAttach attached
						// properties.
						bitmapImage.SetValue(ImageAttach.HeightProperty,newDesiredSize.Height);
						bitmapImage.SetValue(ImageAttach.WidthProperty,newDesiredSize.Width);
					}
				}

			});
		}
		/// <summary>
		/// Both widths equal the measured width, so the content offers no narrower fallback for
		/// line breaking.
		/// </summary>
		internal override double MinimumWidth
		{
			get
			{
				return this.DesiredSize.Width;
			}
		}
		internal override double PreferredWidth
		{
			get
			{
				return this.DesiredSize.Width;
			}
		}

		internal override FennoRa.RichTextBox.Documents.C1TextPointer GetPositionFromPoint(Point point)
		{
			// Points left of the horizontal midpoint map to the start. For example, with origin X
			// 10 and width 40, X 29 gives ContentStart and X 30 gives the end.
			if (point.X < this.Origin.X + this.DesiredSize.Width / 2)
				return this.Element.ContentStart;

			return new FennoRa.RichTextBox.Documents.C1TextPointer(this.Element, this.Element.ContentEnd.Offset, System.Windows.Documents.LogicalDirection.Backward);
		}

		internal override Rect GetRectFromPosition(FennoRa.RichTextBox.Documents.C1TextPointer position)
		{
			// A position past the start puts a zero-width caret rectangle of full height at the
			// right edge.
			if (position > this.Element.ContentStart)
				return new Rect(new Point(this.Origin.X + this.DesiredSize.Width, this.Origin.Y), new Size(0, this.DesiredSize.Height));

			return new Rect(this.Origin, new Size(0, this.DesiredSize.Height));
		}

		internal override void Layout(LayoutContext context)
		{
			if (this.Element.IsCollapsed)
			{
				// A collapsed element takes zero size, and its content is neither updated nor
				// measured.
				this.DesiredSize = new System.Windows.Size();
			}
			else
			{
				this.UpdateContent();
				this.DesiredSize = this.CalculateDesiredSize();
			}
		}

		internal override void PaintOverride(C1PaintingContext context)
		{
			this.UpdateContent();
			Point origin = this.Origin;

			// Content whose top lies above the presenter's Top is skipped entirely, not clipped.
			if(origin.Y < context.Presenter.Top)
				return;
			
			context.Presenter.Paint(origin.X, origin.Y, false,this._content);
		}

		private void UpdateContent()
		{
			if (this._content.ContentTemplate != this.ContentTemplate)
			{
				this._content.ContentTemplate = this.ContentTemplate;
			}

			object newContent = this.UIContent;
			FrameworkElement feContent = newContent as FrameworkElement;
			// In WPF a FrameworkElement can have only one visual parent. Content still hosted by
			// another ContentPresenter is released from it first.
			if (feContent != null && this._content.Content != newContent)
			{
				ContentPresenter presenter = VisualTreeHelper.GetParent(feContent) as ContentPresenter;
				if (presenter != null)
					presenter.Content = null;
			}

			if (newContent != this._content.Content)
			{
				this._content.Content = newContent;
			}
		}

		private Size CalculateDesiredSize()
		{
			// An absolute element width or height limits the measure. Otherwise infinity lets the
			// content take its natural size.
			this._content.Measure(new Size(this.Element.Width.IsAbsolute ? this.Element.Width.Value : double.PositiveInfinity, this.Element.Height.IsAbsolute ? this.Element.Height.Value : double.PositiveInfinity));

			// Rounds up to whole units, so 20.3 by 15.0 becomes 21 by 15.
			return new Size(Math.Ceiling(this._content.DesiredSize.Width), Math.Ceiling(this._content.DesiredSize.Height));
		}

		private object UIContent
		{
			get
			{
				// Only inline and block UI containers supply content. Any other element yields
				// null, as it does for ContentTemplate.
				if (this.Element is FennoRa.RichTextBox.Documents.C1InlineUIContainer)
					return (this.Element as FennoRa.RichTextBox.Documents.C1InlineUIContainer).Content;
				else if (this.Element is FennoRa.RichTextBox.Documents.C1BlockUIContainer)
					return (this.Element as FennoRa.RichTextBox.Documents.C1BlockUIContainer).Content;
				return null;
			}
		}

		private DataTemplate ContentTemplate
		{
			get
			{
				if (this.Element is FennoRa.RichTextBox.Documents.C1InlineUIContainer)
					return (this.Element as FennoRa.RichTextBox.Documents.C1InlineUIContainer).ContentTemplate;
				else if (this.Element is FennoRa.RichTextBox.Documents.C1BlockUIContainer)
					return (this.Element as FennoRa.RichTextBox.Documents.C1BlockUIContainer).ContentTemplate;
				return null;
			}
		}
	}
}
