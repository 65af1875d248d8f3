using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Documents;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using FennoRa.RichTextBox.Documents;

namespace FennoRa.RichTextBox
{
	/// <summary>
	/// A class which manages all display logic of a rich text document.
	/// Contains ... _viewTypes
	/// Creates and manages ... _views
	/// Creates and manages ... _presenters
	/// Layouts and ... InvalidateLayout()
	/// Contains ... _document
	/// Contains ... _painter
	/// Contains ... _styleOverride
	/// </summary>
	public sealed class C1RichTextViewManager : IDisposable
	{
		#region fields

		private Dictionary<C1TextElement, C1TextElementView> _views = new Dictionary<C1TextElement, C1TextElementView>();
		private Dictionary<Type, Func<C1TextElement, C1TextElementView>> _viewTypes;
		private ObservableCollection<C1RichTextPresenterSource> _presenters = new ObservableCollection<C1RichTextPresenterSource>();
		private C1Document _document;

		private C1TextPointer _maxValidPosition = null;
		private double _maxValidHeight = double.PositiveInfinity;
		private RangeList<C1TextRange, C1TextPointer> _deferredInvalidateLayout = new RangeList<C1TextRange, C1TextPointer>((s, e) => new C1TextRange(s, e), r => r.Start, r => r.End);

		private IStyleOverride _styleOverride;
		private IRichTextPainter _painter;

		internal bool InLayout = false;
		internal uint LayoutGeneration = 1;

		#endregion

		#region constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="FennoRa.RichTextBox.C1RichTextViewManager"/> class.
		/// </summary>
		public C1RichTextViewManager()
		{
			InitializeViewTypes();
			// There is always at least one presenter, which starts at index 0.
			_presenters.Add(new C1RichTextPresenterSource(this, 0));
			TabSize = 4;
		}

		/// <summary>
		/// At the moment when <see cref="M:Dispose"/> is called
		/// the Garbage Collector should not call <see cref="M:Finalize"/>
		/// </summary>
		public void Dispose()
		{
			GC.SuppressFinalize(this);

			if (_document != null)
			{
				_document.TextChanging -= DocumentTextChanging;
				_document.PreviewTextChanged -= DocumentTextChanged;
			}
			foreach (var presenter in _presenters)
			{
				presenter.Dispose();
			}
			_views.Clear();

			StyleOverride = null;
			Painter = null;
		}
		#endregion

		#region public

		/// <summary>
		/// Gets/Sets the C1Document
		/// </summary>
		public C1Document Document
		{
			get
			{
				return _document;
			}
			set
			{
				if (_document != null)
				{
					//stop listening for changes in old _document
					_document.TextChanging -= DocumentTextChanging;
					_document.PreviewTextChanged -= DocumentTextChanged;
				}
			 // Setting null throws below, because the new document is dereferenced
			 // unconditionally.
			 _document = value;
				_maxValidPosition = null;
				_deferredInvalidateLayout.Clear();
				_views.Clear();
				// The root view must exist before syncing, because the sync looks up the parent
				// view of each position.
				CreateView(_document);
				SynchronizeViewTree(_document.ContentRange, Enumerable.Empty<C1TextElement>());
				_document.TextChanging += DocumentTextChanging;
				_document.PreviewTextChanged+= DocumentTextChanged;
			}
		}

		/// <summary>
		/// Gets/Sets the Tab size
		/// </summary>
		public int TabSize { get; set; }

		/// <summary>
		/// Gets the collection of presenters
		/// and provides methods to manage this collection
		/// </summary>
		public ReadOnlyObservableCollection<C1RichTextPresenterSource> Presenters
		{
			get
			{
				return new ReadOnlyObservableCollection<C1RichTextPresenterSource>(_presenters);
			}
		}

		/// <summary>
		/// Gets/Sets the C1RichTextPresenterInfo instance
		/// </summary>
		public object PresenterInfo { get; set;}

		internal bool SinglePresenter
		{
			get
			{
				return _presenters.Count == 1;
			}
		}

		/// <summary>
		/// Gets/Sets the <see cref="IRichTextPainter"/> object
		/// </summary>
		public IRichTextPainter Painter
		{
			get
			{
				return _painter;
			}
			set
			{
				if(_painter != null)
				{
					_painter.PainterChanged -= PainterChanged;
				}
				_painter = value;
				if(_painter != null)
				{
					_painter.PainterChanged += PainterChanged;
				}
			}
		}

		private void PainterChanged(object sender, RichTextPainterChangeEventArgs e)
		{
			InvalidateLayout(e.Range);
		}
		
		/// <summary>
		/// Gets/Sets the <see cref="IStyleOverride"/> object
		/// </summary>
		public IStyleOverride StyleOverride
		{
			get
			{
				return _styleOverride;
			}
			set
			{
				if(_styleOverride != null)
				{
					_styleOverride.StylesChanged -= StyleOverrideChanged;
				}
				_styleOverride = value;
				if(_styleOverride != null)
				{
					_styleOverride.StylesChanged += StyleOverrideChanged;
				}
			}
		}

		private void StyleOverrideChanged(object sender, StyleOverrideChangeEventArgs e)
		{
			InvalidateLayout(e.Range);
		}

		/// <summary>
		/// Gets the views of the document's elements
		/// </summary>
		internal Dictionary<C1TextElement, C1TextElementView> Views
		{
			get
			{
				return _views;
			}
		}

		#region (public) GetPositionFromPoint(System.Windows.Point)

		/// <summary>
		/// Returns a new <see cref="C1TextPointer"/> object
		/// which is located from the given <see cref="Point"/>'s coordinates
		/// </summary>
		public C1TextPointer GetPositionFromPoint(Point point)
		{
			AssertLayout(point.Y);
			return GetView(_document).GetPositionFromPoint(point);
		}

		#endregion

		#region (public) GetElementFromPoint(System.Windows.Point)

		/// <summary>
		/// Returns the C1TextElement from the given <see cref="Point"/>
		/// </summary>
		public C1TextElement GetElementFromPoint(Point point)
		{
			AssertLayout(point.Y);
			return GetView(_document).GetElementFromPoint(point);
		}

		#endregion

		#region (public) GetRectFromPosition(C1TextPointer)

		/// <summary>
		/// Provides the <see cref="Rect"/> with the passed <see cref="C1TextPointer"/>'s coordinates
		/// </summary>
		public Rect GetRectFromPosition(C1TextPointer position)
		{
			// A collapsed element has no rectangle of its own. The loop steps to the position just
			// before it and repeats while the enclosing element is also collapsed, stopping at the
			// root.
			while (position.Element.IsCollapsed && !position.Element.IsRoot)
			{
				position = position.Element.ContentStart.GetPositionAtOffset(-1);
			}

			AssertLayout(position);
			return GetView(_document).GetRectFromPosition(position);
		}

		#endregion

		#region (public) GetLine(C1TextPointer)

		/// <summary>
		/// Gets the line of text from the given <see cref="C1TextPointer"/>
		/// </summary>
		public C1Line GetLine(C1TextPointer position)
		{
			AssertLayout(position);
			return GetView(Document).GetLine(position);
		}

		#endregion

		#region (internal) GetPositionInNextLine(LogicalDirection, C1TextPointer, float)

		/// <summary>
		/// Gets the next position in next line of text
		/// </summary>
		internal C1TextPointer GetPositionInNextLine(LogicalDirection dir, C1TextPointer position, float xCoord)
		{
			Rect rect = GetRectFromPosition(position);
			// Lays out far enough to cover the line below the caret, so the next-line lookup sees
			// laid-out content.
			AssertLayout(rect.Bottom + rect.Height);
			return GetView(Document).GetPositionInNextLine(dir, position, xCoord);
		}

		#endregion

		#region GetRelativePointFromPoint(UIElement, Point)

		/// <summary>
		/// Provides the <see cref="Point"/> with the passed <see cref="UIElement"/>'s coordinates
		/// </summary>
		public Point GetRelativePointFromPoint(UIElement root, Point point)
		{
			AssertLayout(point.Y);

			var index = 0;
			// Walks down the chain of presenters, subtracting each one's floored height, so that
			// the point becomes relative to the presenter it falls in. The last presenter takes
			// any remaining overflow. For example, with heights 500 and 500, Y = 730 becomes Y =
			// 230 in presenter 1.
			while (index < _presenters.Count - 1 && point.Y >= Math.Floor(_presenters[index].AvailableSize.Height))
			{
				point.Y -= Math.Floor(_presenters[index].AvailableSize.Height);
				index++;
			}
			// If the presenter's visual is not connected to root, the transform can throw. In that
			// case the point is returned unchanged, adjusted only for the presenter offset.
			try
			{
				if (index < _presenters.Count)
					return ((UIElement)_presenters[index].Instance).TransformToVisual(root).Transform(point);
			}
			catch (Exception)
			{
			}
			return point;
		}

		#endregion

		#region GetPointFromMouseEvent(UIElement, MouseEventArgs)

		public Point GetPointFromMouseEvent(UIElement root, MouseEventArgs mouseEvent)
		{
			return GetPoint(root, el =>
			                      	{
			                      		try
			                      		{
			                      			return mouseEvent.GetPosition(el);
			                      		}
			                            catch (ArgumentException)
			                            {
			                            }
			                            return new Point(double.PositiveInfinity, double.PositiveInfinity);
			                      	});
		}

		#endregion

		#region GetPointFromRelativePoint(UIElement, Point)

		public Point GetPointFromRelativePoint(UIElement root, Point point)
		{
			return GetPoint(root, el =>
			                      	{
			                      		if (root == el)
			                      			return point;
			                      		try
			                      		{
			                      			return root.TransformToVisual(el).Transform(point);
			                      		}
			                            catch (ArgumentException)
			                            {
			                            }
			                      		return new Point(double.PositiveInfinity, double.PositiveInfinity);
			                      	});
		}

		#endregion

		#region (private) GetPoint(UIElement, Func<UIElement, Point>)

		private Point GetPoint(UIElement root, Func<UIElement, Point> pointRelativeTo)
		{
			// Hit-tests from the topmost parent and then climbs the visual tree to the nearest
			// presenter. This way a hit on any child of a presenter still resolves to that
			// presenter.
			var element = root.HitTestProjectionWorkaround(pointRelativeTo(root.GetTopMostParent())).FirstOrDefault() as FrameworkElement;
			while (element != null && !(element is C1RichTextPresenter))
				element = VisualTreeHelper.GetParent(element) as FrameworkElement;

			C1RichTextPresenter presenter = element as C1RichTextPresenter;
			// If the point hits no presenter, it picks the presenter whose bounds are nearest.
			// Distance is summed per axis and is zero inside the bounds. For example, a point at X
			// = -10, Y = 20 against a 100x50 presenter gives 10 + 0 = 10.
			if (presenter == null)
			{
				Double minOffset = Double.PositiveInfinity;
				Func<Double, Double, Double> distance = (value, length) => value < 0 ? -value : Math.Max(value - length, 0);
				foreach (var presenterSource in _presenters)
				{
					if (presenterSource.Instance != null)
					{
						Point p = pointRelativeTo(presenterSource.Instance);
						var offset = distance(p.X, presenterSource.Instance.ActualWidth) +
												distance(p.Y, presenterSource.Instance.ActualHeight);
						if (offset < minOffset)
						{
							minOffset = offset;
							presenter = presenterSource.Instance;
						}
					}
				}
			}

			if (presenter != null)
			{
				Point p = pointRelativeTo(presenter);
				// Adds the presenter's Top so that the result lies in whole-document coordinates
				// rather than presenter-local ones.
				p.Y += presenter.Source.Top;
				return p;
			}
			// When there is no presenter instance at all, this falls back to the origin.
			return new Point();
		}

		#endregion

		#region (internal) GetPresenterAtHeight(double)

		/// <summary>
		/// Gets the Presenter from the given height in absolute value
		/// </summary>
		internal C1RichTextPresenterSource GetPresenterAtHeight(double height)
		{
			// Heights past the last presenter map to the last one.
			return _presenters.FirstOrDefault(p => height < p.Top + p.AvailableSize.Height) ??
						 _presenters.Last();
		}

		#endregion

		#region (internal) MostVisiblePresenterIndex

		/// <summary>
		/// Gets the most visible C1RichTextPresenter from the manager
		/// </summary>
		internal int MostVisiblePresenterIndex
		{
			get
			{
				// Returns -1 when no presenter has a positive clip area.
				double maxClip = 0;
				int ans = -1;
				for (int i = 0; i < _presenters.Count; i++)
				{
					var p = _presenters[i].Instance;
					if (p != null)
					{
						var clipRect = p.Clip;
						var clip = clipRect.Width * p.Clip.Height;
						if (clip > maxClip)
						{
							maxClip = clip;
							ans = i;
						}
					}
				}
				return ans;
			}
		}

		#endregion

		#endregion

		#region event handlers

		private void DocumentTextChanging(object sender, C1TextChangedEventArgs e)
		{
			// Runs before the edit is applied, while the old range still maps to existing views.
			// The height from which layout is stale is recorded, then pending style or painter
			// invalidations are flushed against the same view tree.
			InvalidateUpToHeight(GetView(Document).InvalidateLayout(e.Range));
			ApplyDeferredInvalidateLayout();
		}

		private void DocumentTextChanged(object sender, C1TextChangedEventArgs e)
		{
			// Runs after the edit. Views are created, moved or dropped to match the new element
			// tree first, then layout is marked stale from the edit start, and finally repaint is
			// scheduled.
			SynchronizeViewTree(e.Range, e.OldElements);
			InvalidateUpToPosition(e.Range.Start);
			InvalidatePresenters();
		}

		#endregion

		#region	layout

		private void AssertLayout(C1TextPointer position)
		{
			// Deferred ranges are flushed only on the position path. The height overload checks
			// _maxValidHeight without flushing them.
			ApplyDeferredInvalidateLayout();
			if (!ValidLayout(position))
			{
				Layout();
			}
		}

		private void AssertLayout(double y)
		{
			if (!ValidLayout(y))
			{
				Layout();
			}
		}

		#region InvalidateLayout

		internal void InvalidateLayout(C1TextRange range)
		{
			InvalidateUpToPosition(range.Start);
			// Only the position bound is lowered now. The range is queued so that the view-level
			// invalidation runs later in one batch, merged by RangeList.
			_deferredInvalidateLayout.Add(range);
			InvalidatePresenters();
		}

		private void ApplyDeferredInvalidateLayout()
		{
			foreach (var range in _deferredInvalidateLayout)
			{
				InvalidateUpToHeight(GetView(Document).InvalidateLayout(range));
			}
			_deferredInvalidateLayout.Clear();
		}
		#endregion

		#region ValidateLayout

		internal void ValidateLayout(C1TextPointer position, double height)
		{
			// Layout validity grows monotonically here. Invalidation shrinks it only through
			// InvalidateUpToPosition and InvalidateUpToHeight.
			_maxValidHeight = Math.Max(_maxValidHeight, height);
			if (_maxValidPosition == null || position > _maxValidPosition)
				_maxValidPosition = position;
		}
		#endregion

		#region Invalidate Up to Position/Height

		private void InvalidateUpToPosition(C1TextPointer position)
		{
			// A change at the very start invalidates everything. Null means that no position is
			// valid.
			if (position == Document.ContentStart)
				_maxValidPosition = null;
			else if (_maxValidPosition != null && position < _maxValidPosition)
				_maxValidPosition = position;
		}

		private void InvalidateUpToHeight(double height)
		{
			_maxValidHeight = Math.Min(height, _maxValidHeight);
		}
		#endregion

		#region IsLayoutValid
		internal bool ValidLayout(C1TextPointer position)
		{
			// A null _maxValidPosition means that no position has valid layout yet.
			return _maxValidPosition != null && position <= _maxValidPosition;
		}
		private bool ValidLayout(double height)
		{
			return height <= _maxValidHeight;
		}


		#endregion


		private void InvalidatePresenters()
		{
			foreach (var p in _presenters)
				p.SchedulePaint();
			// Only the first presenter is asked to remeasure, because it triggers Layout for the
			// whole document.
			_presenters.First().InvalidateMeasure();
		}

		/// <summary>
		/// Returns the space left at a document height inside the presenter that contains it. A
		/// presenter with zero size reuses the previous presenter's size, or yields an unbounded
		/// height when none exists yet. For example, with heights 500 and 500 and height 730, the
		/// result is (width, 270).
		/// </summary>
		internal Size GetAvailableSize(double height)
		{
			Size s = new Size();
			foreach (var p in _presenters)
			{
				Size action = p.AvailableSize;
				action = new Size(Math.Floor(action.Width), Math.Floor(action.Height));
				if (action.Width == 0 || action.Height == 0)
				{
					if (s.Width == 0 || s.Height == 0)
						return new Size(0, double.PositiveInfinity);
					p.AvailableSize = action;
					action = s;
				}
				s = action;
				if (height < action.Height)
					return new Size(action.Width, action.Height - height);
				height -= action.Height;
			}
			// Past the last presenter, the pages are extended virtually, each one as large as the
			// last. For example, with only 500 and height 1200, this gives 200 after the loop,
			// stepping to -300, so 300 remains.
			while (height >= 0)
			{
				height -= s.Height;
			}
			return new Size(s.Width, -height);
		}

		/// <summary>
		/// This is the counterpart of GetAvailableSize. It returns the document height at which the
		/// presenter that contains the given height starts, using the same zero-size and overflow
		/// rules.
		/// </summary>
		internal double GetPresenterTop(double height)
		{
			double top = 0;
			Size lastPresenterSize = new Size();
			foreach (var currentPresenter in _presenters)
			{
				Size currentPresenterSize = currentPresenter.AvailableSize;
				currentPresenterSize = new Size(Math.Floor(currentPresenterSize.Width), Math.Floor(currentPresenterSize.Height));
				if (currentPresenterSize.Width == 0 || currentPresenterSize.Height == 0)
				{
					if (lastPresenterSize.Width == 0 || lastPresenterSize.Height == 0)
						return top;
					currentPresenterSize = lastPresenterSize;
				}
				lastPresenterSize = currentPresenterSize;
				if (height < currentPresenterSize.Height)
					return top;
				height -= currentPresenterSize.Height;
				top += currentPresenterSize.Height;
			}
			while (height >= 0)
			{
				height -= lastPresenterSize.Height;
				top += lastPresenterSize.Height;
			}
			// The loop overshoots by one page, so that page is subtracted back.
			return top - lastPresenterSize.Height;
		}

		internal Size PresenterMeasure(C1RichTextPresenterSource presenter, bool needsLayout)
		{
			if (needsLayout)
			{
				Layout();
			}
			Size availableSize = presenter.AvailableSize;
			Size desiredSize = GetView(Document).DesiredSize;
			return
				new Size(
					availableSize.Width < double.PositiveInfinity ? Math.Max(desiredSize.Width, Math.Floor(availableSize.Width)) : desiredSize.Width,
					availableSize.Height < double.PositiveInfinity ? Math.Floor(availableSize.Height) : desiredSize.Height);
		}

		internal void Layout()
		{
			// InLayout brackets the whole pass. LayoutGeneration is bumped only after it
			// completes, so views can tell stale cached results from fresh ones.
			InLayout = true;
			ApplyDeferredInvalidateLayout();
			GetView(Document).Layout(new LayoutContext(this));
			// After a full layout, everything up to the content end is valid at any height.
			ValidateLayout(Document.ContentEnd, double.PositiveInfinity);

			foreach (var p in _presenters)
				p.NeedsLayout = false;
			InLayout = false;
			LayoutGeneration++;
		}

		/// <summary>
		/// Adds presenters, each as large as the last one, until the document's desired height is
		/// covered. Presenters past the needed count are then disposed. At least one presenter is
		/// always kept.
		/// </summary>
		internal void PresenterLayoutUpdated()
		{
			Size pSize = _presenters.Last().AvailableSize;
			// A zero-height last presenter would make the add loop never terminate.
			if (pSize.Height == 0)
				return;
			var desiredSize = GetView(Document).DesiredSize;
			double height = desiredSize.Height;
			int pIdx = 0;
			for (; height > 0; pIdx++)
			{
				if (pIdx >= _presenters.Count)
				{
					_presenters.Add(new C1RichTextPresenterSource(this, _presenters.Count) { AvailableSize = pSize });
				}
				height -= Math.Floor(_presenters[pIdx].AvailableSize.Height);
			}
			
			while (pIdx < _presenters.Count && _presenters.Count > 1)
			{
				_presenters[_presenters.Count - 1].Dispose();
				_presenters.RemoveAt(_presenters.Count - 1);
			}
		}

		internal void Paint(C1RichTextPresenterSource presenter, Rect viewport)
		{
			// Recomputes every presenter's Top before painting, so that the viewport can be
			// shifted into document coordinates.
			double top = 0;
			foreach (var p in _presenters)
			{
				p.Top = top;
				top += p.AvailableSize.Height;
			}
			// Clips the viewport to the part of this presenter below viewport.Y.
			viewport.Height = Math.Min(viewport.Height, presenter.AvailableSize.Height - viewport.Y);
			viewport.Y += presenter.Top;
			var context = new C1PaintingContext(presenter, viewport);
			GetView(Document).Paint(context);
			if (this.Painter != null)
			{
				this.Painter.Paint(context);
			}
		}

		#endregion

		/// <summary>
		/// This function is not really meant to be used in end-user code
		/// </summary>
		public void InvalidatePaint()
		{
			foreach (var presenter in _presenters)
				presenter.SchedulePaint();
		}

		#region offline invalidatepaint
		/// <summary>
		/// This is lazy, because each canvas is produced only as the sequence is enumerated.
		/// </summary>
		public IEnumerable<UIElement> OfflinePaint(Size presenterSize)
		{
			for (int i = 0; i < this.Presenters.Count; i++)
			{
				var presenter = this.Presenters[i];
				var canvas = new Canvas();
				presenter.InvalidateMeasure();
				// Measures and paints repeatedly until the presenter reports its layout is
				// settled.
				while (presenter.NeedsLayout)
				{
					presenter.Measure(presenterSize);
					presenter.Paint(new Rect(new Point(), new Size(double.PositiveInfinity, double.PositiveInfinity)), canvas);
				}
				presenter.LayoutUpdated();
				yield return canvas;
			}
		} 
		#endregion

		#region Views Helpers
		#region GetView
		/// <summary>
		/// Get the <see cref="C1TextElementView"/> which is corresponding to the passed <see cref="C1TextElement"/>
		/// </summary>
		public C1TextElementView GetView(C1TextElement element)
		{
			C1TextElementView view;
			_views.TryGetValue(element, out view);
			return view;
		}
		#endregion

		#region InitializeViewTypes
		/// <summary>
		/// Initialize types of text view
		/// </summary>
		private void InitializeViewTypes()
		{
			_viewTypes = new Dictionary<Type, Func<C1TextElement, C1TextElementView>>
				  {
							 { typeof(C1Document), el => new C1BoxView(new C1FlowView(this, el)) },
					 { typeof(C1Paragraph), el => new C1BoxView(new C1FlowView(this, el)) },
					 { typeof(C1Run), el => new C1RunView(this, el) },
					 { typeof(C1Span), el => new C1SpanView(this, el) },
					 { typeof(C1InlineUIContainer), el => new C1BoxView(new C1UIContainerView(this, el)){Expand = false} },
					 { typeof(C1BlockUIContainer), el => new C1BoxView(new C1UIContainerView(this, el)) },
					 { typeof(C1ListItem), el => new C1BoxView(new C1ListItemView(this, el)) },
					 { typeof(C1Table), el => new C1BoxView(new C1TableView(this, el)){Expand = false, TableBorder = true} },
					 { typeof(C1TableRow), el => new C1TableRowView(this, el) },
					 { typeof(C1TableRowGroup), el=> new C1TableRowView(this,el)},
							 { typeof(C1TableCell), el => new C1TableCellView(this, el) },
							 { typeof(C1Block), el => new C1BoxView(new C1FlowView(this, el)) },
				  };
		}
		#endregion

		#region SynchronizeViewTree
		/// <summary>
		/// Walks the element tree from the range start, creating missing views, reparenting moved
		/// ones and removing stale children by index. The walk goes past range.End until a view
		/// already matches its element in place. Views of removed elements are then dropped from
		/// the map.
		/// </summary>
		private void SynchronizeViewTree(C1TextRange range, IEnumerable<C1TextElement> oldElements)
		{
			C1TextPointer position = range.Start;
			bool exactMatch;
			do
			{
				exactMatch = false;
				C1TextElementView parentView = GetView(position.Element);
				if (position.Offset < position.Element.Children.Count)
				{
					C1TextElement element = position.Element.Children[position.Offset];
					C1TextElementView view = GetView(element);
					if (view == null)
					{
						view = CreateView(element);
						// A new view is inserted at the same index as its element, which keeps the
						// child order of views aligned with the child order of elements.
						parentView.Content.InsertChild(position.Offset, view);
						position = position.GetPositionAtOffset(1);
					}
					else if (view.Parent != parentView.Content)
					{
						if (view.Parent != null)
							view.Parent.RemoveChild(view);
						parentView.Content.InsertChild(position.Offset, view);
						position = new C1TextPointer(position.Element, position.Offset + 1);
					}
					else if (position.Offset < parentView.Content.Children.Count())
					{
						if (parentView.Content.Children.ElementAt(position.Offset).Element == element)
						{
							position = position.GetPositionAtOffset(1);
							exactMatch = true;
						}
						else
							parentView.Content.RemoveChildAt(position.Offset);
					}
					else
						position = position.GetPositionAtOffset(1);
				}
				else
				{
					if (position.Offset < parentView.Content.Children.Count())
						parentView.Content.RemoveChildAt(position.Offset);
					else
						position = position.Element.ContentEnd.GetPositionAtOffset(1);
				}
			}
			while (position != null && (position <= range.End || !exactMatch));
			foreach (C1TextElement element in oldElements)
			{
				_views.Remove(element);
			}
		}

		/// <summary>
		/// Corresponding to the C1TextElement, creates a view
		/// </summary>
		///<exception cref="ArgumentException">Thrown when no view type is registered for the element's type
		///or any of its base types.</exception> 
		private C1TextElementView CreateView(C1TextElement element)
		{
			//walk up the type hierarchy to determine which type we should try to create view for
			for (Type type = element.GetType(); type != null; type = type.BaseType)
			{
				//get the type of view that is associated with the element
				Func<C1TextElement, C1TextElementView> create = null;
				_viewTypes.TryGetValue(type, out create);
				//now if we found the type, create the view
				if (create != null)
				{
					var view = create(element);
					// Replaces any earlier view for the same element.
					_views[element] = view;
					return view;
				}
			}
			throw new ArgumentException("Unknown view for element type: " + element.GetType());
		}
		#endregion
		#endregion
	}		
	
	/// <summary>
	/// Specifies which layers of the background will have borders painted.
	/// </summary>
	[Flags]
	public enum C1BorderFlags
	{
		/// <summary>
		/// No borders are painted.
		/// </summary>
		None = 0x0,
		
		/// <summary>
		/// The left border will be painted.
		/// </summary>
		Left = 0x1,
		
		/// <summary>
		/// The top border will be painted.
		/// </summary>
		Top = 0x2,
		
		/// <summary>
		/// The bottom border will be painted.
		/// </summary>
		Bottom = 0x4,
		
		/// <summary>
		/// The right border will be painted.
		/// </summary>
		Right = 0x8,
		
		/// <summary>
		/// The horizontal-facing borders (top, bottom) in the	background will be painted.
		/// </summary>
		Horizontal = 0x10,
		
		/// <summary>
		/// The vertical-facing borders (left, right) in the background will be painted.
		/// </summary>
		Vertical = 0x20,
		
		/// <summary>
		/// The outer layer of borders are painted.
		/// </summary>
		Outside = 0xF,
		
		/// <summary>
		/// The inside border for each background layer will be painted.
		/// </summary>
		Inside = 0x30,
		
		/// <summary>
		/// All borders for each layer are painted.
		/// </summary>
		All = 0x3F,
	}

	/// <summary>
	/// Specifies the layer in which painting takes place.
	/// </summary>
	public enum C1PaintLayer : int
	{
		/// <summary>
		/// This layer is printed below the background.
		/// </summary>
		BelowBackground,

		/// <summary>
		/// This layer is printed in the background.
		/// </summary>
		Background,

		/// <summary>
		/// This layer is printed above the background.
		/// </summary>
		AboveBackground,

		/// <summary>
		/// This layer is printed below the text.
		/// </summary>
		BelowText,

		/// <summary>
		/// This layer is the printed text itself.
		/// </summary>
		Text,

		/// <summary>
		/// This layer is printed above the text.
		/// </summary>
		AboveText
	}

	public enum ClipboardMode : int
	{
		PlainText,
		RichText,
	}
	
	public interface IRichTextPainter
	{
		void Paint(C1PaintingContext context);

		void PaintInline(C1PaintingContext context, C1Line line);

		event EventHandler<RichTextPainterChangeEventArgs> PainterChanged;
	}

	public interface IStyleOverride
	{
		/// <seealso cref="C1RangeStyle"/>
		IEnumerable<C1RangeStyle> GetStyles(C1TextRange range);
		event EventHandler<StyleOverrideChangeEventArgs> StylesChanged;
	}
	
	/// <summary>
	/// Specifies the Navigation Behavior when pressing the Tab key inside a <see cref="T:FennoRa.RichTextBox.C1RichTextBox"/><br/>
	/// <list type="Bullet">
	/// <item>
	/// <term>
	/// Never</term>
	/// <description>
	/// Pressing the Tab key will never affect navigation. Instead, the tab character is entered.</description>
	/// </item>
	/// <item>
	/// <term>
	/// Always</term>
	/// <description>
	/// Pressing the Tab key will always shift focus to the next control.</description>
	/// </item>
	/// <item>
	/// <term>
	/// OnControlKey</term>
	/// <description>
	/// Hold the Control key while pressing Tab to shift focus.Press Tab without
	/// the Control key will enter the tab character into the document.</description>
	/// </item>
	/// </list>
	/// </summary>
	public enum NavigationMode : int
	{
		Never,
		Always,
		OnControlKey
	}

	public enum ReturnMode : int
	{
		Default,
		HardLineBreak,
		SoftLineBreak
	}
	
	public enum TextChangedAction : int
	{
		Add,
		Insert = Add,
		Remove,
		Replace,
		StyleChange,
		Reset
	}

	/// <summary>
	/// Represents options for a <see cref="C1RichTextBox">C1RichTextBox's</see> text
	/// view.
	/// </summary>
	public enum TextViewMode : int
	{
		/// <summary>
		/// Text is displayed with minimal font mapping.
		/// </summary>
		Draft, 
		Normal = Draft,
		
		/// <summary>
		/// Text is displayed in print mode, making use of full font
		/// mapping technology.
		/// </summary>
		Print
	}
}
