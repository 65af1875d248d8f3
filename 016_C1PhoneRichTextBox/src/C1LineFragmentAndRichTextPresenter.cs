using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Globalization;
using System.Linq;
using System.Windows.Media.Animation;
using C1.Phone.RichTextBox.Documents;

namespace C1.Phone.RichTextBox
{
	#region C1FlowFragment
	/// <summary>
	/// Defines a part of a flow element on a given line.
	/// </summary>
	public class C1LineFragment
	{
		const int whitespaceMask = 1 << 0;
		const int tabMask = 1 << 1;
		const int fixedWidthMask = 1 << 2;
		const int noBreakBeforeMask = 1 << 3;
		const int noBreakAfterMask = 1 << 4;
		const int borderMask = 1 << 5;
		const int marginMask = 1 << 6;
		byte _flags;

		internal C1LineFragment(C1TextElementView view)
		{
			View = view;
		}

		/// <summary>
		/// The display.
		/// </summary>
		public C1TextElementView View { get; private set; }

		/// <summary>
		/// The text element.
		/// (A Run, which represents a flow element containing text, or an Inline subclass, which represents layout.)
		/// </summary>
		public C1TextElement Element { get { if (Parent != null) Parent.UpdateFragments(); return View.Element; } }

		/// <summary>
		/// The text inside the new line.
		/// </summary>
		internal string Text
		{
			get
			{
				var run = Element as C1Run;

				// Only runs hold text. Other elements give an empty string.
				if (run != null)
					return run.Text.Substring(StartOffset, Length);
				return "";
			}
		}

		/// <summary>
		/// An optional style to use for this fragment.
		/// This is used for hidden fragments.
		/// </summary>
		internal C1TextElementStyle StyleOverride { get; set; }

		/// <summary>
		/// The actual value of a property.
		/// It is provided by <see cref="StyleOverride"/> if it exists, or <see cref="Element"/> otherwise.
		/// </summary>
		internal T GetValue<T>(StyleProperty prop)
		{
			object val;
			// A value in the override style wins. When there is no override, or it lacks the
			// property, the value comes from the element.
			if (StyleOverride == null || !StyleOverride.TryGetValue(prop, out val))
				val = Element.GetValue<T>(prop);
			return (T)val;
		}

		/// <summary>
		/// The coded value of a property.
		/// It is provided by <see cref="StyleOverride"/> if it exists, or <see cref="Element"/> otherwise.
		/// </summary>
		internal T GetCodedValue<T>(StyleProperty prop)
		{
			object val;
			if (StyleOverride == null || !StyleOverride.CodedDictionary.TryGetValue(prop, out val))
				val = Element.GetCodedValue<T>(prop);
			return (T)val;
		}

		/// <summary>
		/// The current FontFamily.
		/// </summary>
		internal FontFamily FontFamily { get { return GetValue<FontFamily>(C1TextElement.FontFamilyProperty); } }

		/// <summary>
		/// The current FontSize.
		/// </summary>
		internal double FontSize { get { return GetValue<double>(C1TextElement.FontSizeProperty); } }

		/// <summary>
		/// The current FontStyle.
		/// </summary>
		internal FontStyle FontStyle { get { return GetValue<FontStyle>(C1TextElement.FontStyleProperty); } }

		/// <summary>
		/// The current FontWeight.
		/// </summary>
		internal FontWeight FontWeight { get { return GetValue<FontWeight>(C1TextElement.FontWeightProperty); } }

		/// <summary>
		/// The current FontFamily, coded.
		/// </summary>
		internal uint FontFamilyCode { get { return GetCodedValue<uint>(C1TextElement.FontFamilyProperty); } }

		/// <summary>
		/// The current FontStyle, coded.
		/// </summary>
		internal uint FontStyleCode { get { return GetCodedValue<uint>(C1TextElement.FontStyleProperty); } }

		/// <summary>
		/// The current FontWeight, coded.
		/// </summary>
		internal uint FontWeightCode { get { return GetCodedValue<uint>(C1TextElement.FontWeightProperty); } }

		/// <summary>
		/// The current Foreground.
		/// </summary>
		internal Brush Foreground { get { return GetValue<Brush>(C1TextElement.ForegroundProperty); } }

		/// <summary>
		/// The current Background.
		/// </summary>
		internal Brush Background { get { return GetValue<Brush>(C1TextElement.BackgroundProperty); } }

		/// <summary>
		/// The current BorderBrush.
		/// </summary>
		internal Brush BorderBrush { get { return GetValue<Brush>(C1TextElement.BorderBrushProperty); } }

		/// <summary>
		/// The current BorderThickness.
		/// </summary>
		internal Thickness BorderThickness { get { return GetValue<Thickness>(C1TextElement.BorderThicknessProperty); } }

		/// <summary>
		/// The current CornerRadius.
		/// </summary>
		internal CornerRadius CornerRadius { get { return GetValue<CornerRadius>(C1TextElement.CornerRadiusProperty); } }

		/// <summary>
		/// The current Padding.
		/// </summary>
		internal Thickness Padding { get { return GetValue<Thickness>(C1TextElement.PaddingProperty); } }

		/// <summary>
		/// The current TextDecorations.
		/// </summary>
		internal C1TextDecorationCollection TextDecorations { get { return GetValue<C1TextDecorationCollection>(C1TextElement.TextDecorationsProperty); } }

		/// <summary>
		/// The current VerticalAlignment.
		/// </summary>
		internal C1VerticalAlignment VerticalAlignment { get { return GetValue<C1VerticalAlignment>(C1TextElement.VerticalAlignmentProperty); } }

		/// <summary>
		/// The parent line.
		/// </summary>
		internal C1Line Parent { get; set; }

		/// <summary>
		/// The width, in pixels.
		/// </summary>
		public double Width { get; internal set; }

		/// <summary>
		/// In a line that expands, each fragment reports the line's final width instead of its own
		/// width.
		/// </summary>
		internal double FinalWidth { get { return Parent.Expands ? Parent.FinalWidth : Width; } }

		/// <summary>
		/// The height, in pixels.
		/// </summary>
		public double Height { get { return View.LineFragmentHeight; } }

		/// <summary>
		/// Whether it is a whitespace fragment.
		/// </summary>
		internal bool Whitespace { get { return GetFlag(whitespaceMask); } set { SetFlag(whitespaceMask, value); } }

		/// <summary>
		/// Whether it is a tabulation fragment.
		/// </summary>
		internal bool Tab { get { return GetFlag(tabMask); } set { SetFlag(tabMask, value); } }

		/// <summary>
		/// Whether it is a fixed-width fragment.
		/// </summary>
		internal bool FixedWidth { get { return GetFlag(fixedWidthMask); } set { SetFlag(fixedWidthMask, value); } }

		/// <summary>
		/// Whether it is a non-breaking fragment before.
		/// </summary>
		internal bool NoBreakBefore { get { return GetFlag(noBreakBeforeMask); } set { SetFlag(noBreakBeforeMask, value); } }

		/// <summary>
		/// Whether it is a non-breaking fragment after.
		/// </summary>
		internal bool NoBreakAfter { get { return GetFlag(noBreakAfterMask); } set { SetFlag(noBreakAfterMask, value); } }

		/// <summary>
		/// Whether it is a border fragment.
		/// </summary>
		internal bool IsBorder { get { return GetFlag(borderMask); } set { SetFlag(borderMask, value); } }

		/// <summary>
		/// Whether it is a margin fragment.
		/// It should not be drawn.
		/// </summary>
		internal bool IsMargin { get { return GetFlag(marginMask); } set { SetFlag(marginMask, value); } }

		bool GetFlag(int mask) { return (_flags & mask) != 0; }
		/// <summary>
		/// The flags are packed into one byte, so at most 8 masks fit. The seven defined here use
		/// bits 0 to 6.
		/// </summary>
		void SetFlag(int mask, bool value) { _flags = (byte)(value ? (_flags | mask) : (_flags & ~mask)); }

		/// <summary>
		/// The coordinates of the left side of the fragment.
		/// </summary>
		public double Left { get { return Parent.Left + RelativeLeft; } }

		/// <summary>
		/// The distance between the left side of the line and that of the fragment.
		/// </summary>
		internal double RelativeLeft
		{
			get
			{
				// Sums the widths of the fragments that come before this one in the parent line,
				// so the cost grows with the fragment's position in the line. If this fragment is
				// not in Parent.Fragments, the sum covers every fragment in the line.
				return Parent.Fragments.TakeWhile(f => f != this).Sum(f => f.Width);
			}
		}

		/// <summary>
		/// The baseline offset, in pixels.
		/// </summary>
		public double Baseline
		{
			get
			{
				// Only text runs use the font's baseline ratio. Any other element sits on its
				// bottom edge, so its baseline equals its height.
				if (Element is C1Run)
					return Height * TextHelper.GetFontFamilyInfo(FontFamilyCode).Baseline;
				else
					return Height;
			}
		}

		/// <summary>
		/// The x-height, in pixels.
		/// </summary>
		public double XHeight
		{
			get
			{
				return FontSize * TextHelper.GetFontFamilyInfo(FontFamilyCode).XHeight;
			}
		}

		/// <summary>
		/// The distance between the top of the line and the top of the fragment, in pixels.
		/// </summary>
		public double RelativeTop { get { return (Element is C1Inline) ? AlignTop(Parent, VerticalAlignment, Baseline, Height) : 0; } }

		/// <summary>
		/// The coordinates of the top of the fragment.
		/// </summary>
		public double Top { get { return Parent.Top + RelativeTop; } }

		internal int StartOffset;
		internal int Length;

		/// <summary>
		/// The start position.
		/// </summary>
		public C1TextPointer Start { get { if (Parent != null) Parent.UpdateFragments(); return new C1TextPointer(Element, StartOffset); } }

		/// <summary>
		/// The end position.
		/// </summary>
		public C1TextPointer End { get { if (Parent != null) Parent.UpdateFragments(); return new C1TextPointer(Element, StartOffset + Length); } }

		internal void UpdatePosition(TextGeneration generation)
		{
			int uniqueId = View.Element.UniqueId;
			// Replays every transform recorded since this fragment's generation. Each step can
			// move the offset and can change which element it belongs to.
			while (generation.Transform != null)
			{
				generation.Transform.Transform(ref uniqueId, ref StartOffset, false);
				generation = generation.Transform.Next;
			}
			// When the transforms move the position into another element, the view is swapped for
			// that element's view so that View and StartOffset stay consistent.
			if (uniqueId != View.Element.UniqueId)
			{
				View = View.ViewManager.GetView(View.ViewManager.Document.FindUniqueId(uniqueId));
			}
		}

		/// <summary>
		/// Measures the width of the fragment.
		/// </summary>
		/// <param name="start">The position where to start measuring.</param>
		/// <param name="end">The position where to stop measuring.</param>
		/// <returns>The fragment's width, in pixels.</returns>
		public double Measure(int start, int end)
		{
			var run = Element as C1Run;

			if (run != null)
			{
				// A request for the full span returns the cached Width without measuring again.
				// Any other range is measured from the run's text.
				if (start == Start.Offset && end == End.Offset)
					return Width;
				else
					return TextHelper.Measure(run, this, start, end);
			}
			else
			{
				// A non-text element has no partial width: any range that is not empty counts as
				// the whole element, and an empty or reversed range counts as zero.
				if (end <= start)
					return 0;
				else
					return Width;
			}
		}

		internal void Remove(int start)
		{
			var run = Element as C1Run;

			// Subtracts the width of the removed tail before cutting Length, because the
			// measurement uses End, which depends on the old Length.
			if (run != null)
				Width -= TextHelper.Measure(run, this, start, End.Offset);
			// Truncates the fragment so it ends at start. The value of start is expected to lie
			// between StartOffset and the old end.
			Length = start - StartOffset;
		}

		internal static double AlignTop(C1Line line, C1VerticalAlignment alignment, double baseline, double height)
		{
			switch (alignment)
			{
				// For Baseline, the fragment's baseline is lined up with the line's baseline.
				case C1VerticalAlignment.Baseline: return line.Baseline - baseline;
				case C1VerticalAlignment.Bottom: return line.Height - height;
				case C1VerticalAlignment.Top: return 0;
				// For Middle, the fragment is centred on half the line's x-height above the
				// baseline.
				case C1VerticalAlignment.Middle: return line.Baseline - line.XHeight / 2 - height / 2;
				// For Sub, the result equals line.Baseline - baseline + (height - baseline), which
				// shifts the fragment down by its descent below the baseline.
				case C1VerticalAlignment.Sub: return line.Baseline + height - 2 * baseline;
				// For Super, the fragment is raised by one line x-height above baseline alignment.
				case C1VerticalAlignment.Super: return line.Baseline - baseline - line.XHeight;
				default: return 0;
			}
		}
	}
	#endregion

	/// <summary>
	/// Represents the rich text display block.
	/// </summary>
	[TemplatePart(Name=ContentElementName, Type=typeof(Canvas))]
	public class C1RichTextPresenter : Control
	{
		#region Members
		// Template Parts
		internal const string ContentElementName = "Content";
		#endregion

		#region Init

		private void SetCustomDefaultValues()
		{
			IsTabStop = false;
			this.LayoutUpdated += new EventHandler(OnLayoutUpdated);
		}
		#endregion

		internal Rect Clip { get { return _clip; } }
		Rect _clip;

		void OnSourceChanged(C1RichTextPresenterSource old)
		{
			if (old != null && old.Instance == this)
				old.Instance = null;
			// Links the new source back to this presenter before a new measure is requested.
			if (Source != null)
				Source.Instance = this;
			InvalidateMeasure();
		}

		protected override Size MeasureOverride(Size availableSize)
		{
			if (Source != null)
			{
				// With infinite width, wrapped text has nothing to wrap against. If an enclosing
				// ScrollPresenter wraps, its available width is used as the limit instead.
				if (availableSize.Width == Double.PositiveInfinity)
				{
					var sp = this.GetAllParents().OfType<ScrollPresenter>().FirstOrDefault();
					if (sp != null && sp.TextWrapping == TextWrapping.Wrap)
						availableSize.Width = sp.AvailableWidth;
				}

				return Source.Measure(availableSize);
			}
			return base.MeasureOverride(availableSize);
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			if (Source != null && _elementContent != null)
			{
				// Outside the visual tree the accumulated clip cannot be computed, so an unbounded
				// rectangle makes the source paint the whole document.
				var clip = IsInVisualTree() ? _clip : new Rect(0, 0, Double.PositiveInfinity, Double.PositiveInfinity);
				Source.Paint(clip, _elementContent);
			}
			return base.ArrangeOverride(finalSize);
		}

		private void OnLayoutUpdated(object sender, EventArgs args)
		{
			if (Source != null)
			{
				if (IsInVisualTree())
				{
					var clip = GetAccumulatedClip(this);

					C1RichTextBox scroll = null;
					// Each link in the chain to the RichTextBox can be null, so the viewport
					// widening is skipped unless the whole chain is present.
					if (Source.ViewManager != null && Source.ViewManager.Document != null && Source.ViewManager.Document.RichTextBox != null)
						scroll = Source.ViewManager.Document.RichTextBox;
					if (scroll != null)
					{
						// Widens the visible area so it always covers the scroll viewport. Content
						// that is scrolled into view is then painted, even when the layout clip is
						// smaller.
						clip = new Rect(
							Math.Min(clip.X, scroll.HorizontalOffset),
							Math.Min(clip.Y, scroll.VerticalOffset),
							Math.Max(clip.Width, scroll.ViewportWidth),
							Math.Max(clip.Height, scroll.ViewportHeight));
					}

					// Repaints only when the visible area has really changed. LayoutUpdated fires
					// often, and a repaint on every call would redraw the canvas each time.
					if (clip != _clip)
					{
						_clip = clip;
						Source.SchedulePaint();
					}
				}
					
				// Forwarded on every layout pass, even when the presenter is outside the visual
				// tree.
				Source.LayoutUpdated();
			}
		}

		private bool IsInVisualTree()
		{
			var last = this.GetAllParents().LastOrDefault();
			// Treats the presenter as shown when its topmost ancestor is the root visual, or when
			// that ancestor sits in a Popup that is open.
			return
				last == PlatformIndependent.C1GetRootVisual(this)
				|| last != null && last.Parent is Popup && ((Popup)last.Parent).IsOpen;
		}

		private static Rect GetAccumulatedClip(FrameworkElement element)
		{
			var accumClip = new Rect(0, 0,
				PlatformIndependent.C1GetRootVisual(element).ActualWidth,
				PlatformIndependent.C1GetRootVisual(element).ActualHeight);

			Action<Rect> intersect = clip =>
			{
				var right = Math.Min(accumClip.Right, clip.Right);
				var bottom = Math.Min(accumClip.Bottom, clip.Bottom);
				accumClip.X = Math.Max(accumClip.X, clip.X);
				accumClip.Y = Math.Max(accumClip.Y, clip.Y);
				accumClip.Width = Math.Max(right - accumClip.X, 0);
				accumClip.Height = Math.Max(bottom - accumClip.Y, 0);
			};

			FrameworkElement last = null;
			// Walks from the outermost ancestor down to the element itself. Before each element's
			// own clips are intersected, the running rectangle is moved into that element's
			// coordinates, so every clip is compared in the same space.
			foreach (var e in element.GetAllParents().Reverse().Concat(new[] { element }))
			{
				if (last != null)
					accumClip = last.TransformToVisual(e).TransformBounds(accumClip);

				if (e.Clip != null && e.Clip.Bounds.Height > 0 && e.Clip.Bounds.Width > 0)
					intersect(e.Clip.Bounds);

				var layoutClip = LayoutInformation.GetLayoutClip(e);
				if (layoutClip != null)
					intersect(layoutClip.Bounds);

				last = e;
			}

			// Clamps the accumulated clip to this element's own bounds, giving X and Y in [0,
			// ActualWidth] and [0, ActualHeight] and a width and height of zero or more. For
			// example, with ActualWidth 400, X -50 and Width 300, the result has X 0 and width
			// 250.
			return new Rect(
				Math.Max(0, Math.Min(element.ActualWidth, accumClip.X)),
				Math.Max(0, Math.Min(element.ActualHeight, accumClip.Y)),
				Math.Max(0, Math.Min(element.ActualWidth, accumClip.Width + accumClip.X)) - Math.Max(0, Math.Min(element.ActualWidth, accumClip.X)),
				Math.Max(0, Math.Min(element.ActualHeight, accumClip.Height + accumClip.Y)) - Math.Max(0, Math.Min(element.ActualHeight, accumClip.Y)));
		}

		#region Properties
		/// <summary>
		/// Identifies the <see cref="Source"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty SourceProperty =
			DependencyProperty.Register("Source", typeof(C1RichTextPresenterSource), typeof(C1RichTextPresenter),
				new PropertyMetadata(new PropertyChangedCallback(OnSourcePropertyChanged)));

		/// <summary>
		/// The source of the presentation.
		/// </summary>
		public C1RichTextPresenterSource Source
		{
			get { return (C1RichTextPresenterSource)GetValue(SourceProperty); }
			set { SetValue(SourceProperty, value); }
		}

		private static void OnSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var owner = d as C1RichTextPresenter;
			var oldSource = (C1RichTextPresenterSource)e.OldValue;
			owner.OnSourceChanged(oldSource);
		}
		#endregion

		public C1RichTextPresenter()
			: base()
		{
			DefaultStyleKey = typeof(C1RichTextPresenter);
			SetCustomDefaultValues();
		}

		#region Template Parts

		internal bool _isLoaded;
		internal Canvas _elementContent;

		/// <summary>
		/// Builds the visual tree from the template and looks up the content canvas.
		/// </summary>
		public override void OnApplyTemplate()
		{
			string errors = string.Empty;

			base.OnApplyTemplate();
			_isLoaded = true;

			_elementContent = GetTemplateChild<Canvas>(ContentElementName, true, ref errors);

			if (!string.IsNullOrEmpty(errors))
			{
				// A template that is missing required parts leaves the control unloaded. This
				// throws at run time but not in design mode, and a null template returns quietly.
				_isLoaded = false;

				if (Template == null)
					return;

				if (!PlatformIndependent.IsInDesignMode(this))
					throw new System.InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1RichTextPresenter.\nDetails: {0}", errors));
			}
		}

		private T GetTemplateChild<T>(string childName, bool required, ref string errors)
			where T : class
		{
			DependencyObject child = GetTemplateChild(childName);
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, child, required, ref errors);

			return child as T;
		}

		private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors)
			   where T : class
		{
			var result = root.Resources[resourceName];
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, result, required, ref errors);
			return result as T;
		}

		private static Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
		{
			return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
		}
		#endregion
	}
}
