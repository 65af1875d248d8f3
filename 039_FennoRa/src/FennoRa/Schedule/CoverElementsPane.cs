using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace FennoRa.Schedule
{
	/// <summary>
	/// The generic pane used as container for cover elements.
	/// </summary>
	[TemplatePart(Name = "PART_ElementsCanvas", Type = typeof(Canvas))]
	public class CoverElementsPane : Control, ICoverElementsPane
	{
		#region Fields

		/// <summary>
		/// Specifying the unic name of <see cref="CoverElementsPane"/>.
		/// </summary>
		public static readonly DependencyProperty PaneNameProperty = DependencyProperty.RegisterAttached("PaneName",
					typeof(string), typeof(CoverElementsPane), new PropertyMetadata(null));

		/// <summary>
		/// Specifying <see cref="CoverElementsPane"/> related element Orientation.
		/// </summary>
		public static readonly DependencyProperty OrientationProperty = DependencyProperty.RegisterAttached("Orientation",
					typeof(Orientation), typeof(CoverElementsPane), new PropertyMetadata(null));

		/// <summary>
		/// Specifying the size of elements in <see cref="CoverElementsPane"/>.
		/// </summary>
		public static readonly DependencyProperty CoverElementsSizeProperty = DependencyProperty.Register("CoverElementsSize",
					typeof(double), typeof(CoverElementsPane), new PropertyMetadata(19.0));

		/// <summary>
		/// Specifying the distance between lanes in <see cref="CoverElementsPane"/>.
		/// </summary>
		public static readonly DependencyProperty CoverElementsMarginProperty = DependencyProperty.Register("CoverElementsMargin",
					typeof(double), typeof(CoverElementsPane), new PropertyMetadata(5.0));

		/// <summary>
		/// Specifying the element in SchedulePanel to be stretched when cover elements overflow host element bounds.
		/// </summary>
		public static readonly DependencyProperty CoverElementsOverflowProperty = DependencyProperty.RegisterAttached("CoverElementsOverflow",
					typeof(bool), typeof(CoverElementsPane), new PropertyMetadata(false));

		/// <summary>
		/// Specifying whether the <see cref="CoverElementsPane"/> should provide the ability to drag 
		/// elements from this pane.
		/// </summary>
		public static readonly DependencyProperty IsDragDropDisabledProperty = DependencyProperty.Register("IsDragDropDisabled",
					typeof(bool), typeof(CoverElementsPane), new PropertyMetadata(false));

		/// <summary>
		/// Specifies the Owner associated to contained on the canvas elements.
		/// </summary>
		public static readonly DependencyProperty OwnerProperty =
			DependencyProperty.Register("Owner", typeof(object), typeof(CoverElementsPane), new PropertyMetadata(null));

		static Vector HorzVector = new Vector(1.0, 0.0);
		static Vector VertVector = new Vector(0, 1.0);
		static double VertDragLimit = 4;
		static double HorzDragLimit = 4;

		private Canvas _elementsCanvas;
		ICoverPaneHost _host;
		readonly CoverElementCollection _dataCoverElements;
		double _chunkBreakingAngle = 10.0;
		bool _extendOnOverflow;

		object _contentKind;
		SizingType _sizingType;
		readonly Dictionary<FrameworkElement, FrameworkElement> _overflowElementsCache = new Dictionary<FrameworkElement,FrameworkElement>();
		readonly CoveredElementsCollection _coveredElements = new CoveredElementsCollection();
		CoverPaneChunkActionEnum _activeCoverElementAction;
		CoverElement _coverElementInAction;
		bool _isProcessMouseMoveInAction;
		Cursor _cachedCursor;
		private static Cursor _moveCursor = Cursors.Arrow;
		private bool _isDirty = true;
		private Point _lastPoint = new Point(0.0, 0.0);
		private bool _tryStartDraging = false;
		[CLSCompliant(false)]
		protected List<FrameworkElement> _hostElementsList = new List<FrameworkElement>();

		#endregion Fields

		/// <summary>
		/// Specifying whether the <see cref="CoverElementsPane"/> is allowed ta receive the data objects.
		/// </summary>
		public bool IsDragDropDisabled
		{
			get { return (bool)GetValue(IsDragDropDisabledProperty); }
			set { SetValue(IsDragDropDisabledProperty, value); }
		}

		[DefaultValue(null)]
		public object Owner
		{
			get { return GetValue(OwnerProperty); }
			set { SetValue(OwnerProperty, value); }
		}

		#region Constructors / Init

		/// <summary>
		/// Initializes new instance of <see cref="CoverElementsPane"/>.
		/// </summary>
		public CoverElementsPane()
		{
			DefaultStyleKey = typeof(CoverElementsPane);
			_dataCoverElements = new CoverElementCollection(this);

			Loaded += (s, e) =>
			{
				AttachToHost();
			};
			Unloaded += new RoutedEventHandler(CoverElementsPane_Unloaded);
		}

		/// <summary>
		/// Gets or sets the kind of content this <see cref="CoverElementsPane"/> is representing.
		/// </summary>
		public virtual object ContentKind
		{
			get { return _contentKind; }
			set { _contentKind = value; }
		}

		/// <summary>
		/// Gets or setsthe way this <see cref="CoverElementsPane"/> is sizing its elements. 
		/// The default value is <see cref="Schedule.SizingType.Fixed"/>.
		/// </summary>
		[DefaultValue(SizingType.Fixed)]
		public SizingType SizingType
		{
			get { return _sizingType; }
			set { _sizingType = value; }
		}

		/// <summary>
		/// Gets hte collection of <see cref="CoverElement"/>. 
		/// </summary>
		public CoverElementCollection DataCoverElements
		{
			get { return _dataCoverElements; }
		}

		/// <summary>
		/// Gets or sets the angle between axis X and <see cref="CoverElementChunk"/> in which 
		/// the <see cref="CoverElementChunk"/> should change its orientation. 
		/// The default value is 10 degrees.
		/// </summary>
		[DefaultValue(10.0)]
		public double ChunkBreakingAngle
		{
			get { return _chunkBreakingAngle; }
			set
			{
				// The angle is stored as an absolute value because it is compared with Math.Abs of
				// AngleBetween.
				_chunkBreakingAngle = Math.Abs(value);
			}
		}

		/// <summary>
		/// Gets or sets value that represents whether 
		/// the <see cref="CoverElementsPane"/> host element should be stretched to accommodate 
		/// contained <see cref="CoverElementChunk"/> when they overflow host element bounds. 
		/// The default value is False.
		/// </summary>
		[DefaultValue(false)]
		public bool ExtendOnOverflow
		{
			get { return _extendOnOverflow; }
			set { _extendOnOverflow = value; }
		}

		/// <summary>
		/// Gets or sets value that represents the distance between lanes.
		/// </summary>
		public double CoverElementsMargin
		{
			get { return (double)GetValue(CoverElementsMarginProperty); }
			set { SetValue(CoverElementsMarginProperty, value); }
		}

		/// <summary>
		/// Gets or sets the size of elements in the lane.
		/// </summary>
		public double CoverElementsSize
		{
			get { return (double)GetValue(CoverElementsSizeProperty); }
			set { SetValue(CoverElementsSizeProperty, value); }
		}

		public static string GetPaneName(FrameworkElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			return (string)element.GetValue(PaneNameProperty);
		}
		public static void SetPaneName(FrameworkElement element, string value)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			element.SetValue(PaneNameProperty, value);
		}

		public static Orientation? GetOrientation(FrameworkElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			// ReadLocalValue is used, so only a locally set Orientation counts. A style or default
			// value yields null.
			object value = element.ReadLocalValue(OrientationProperty);
			return value as Orientation?;
		}

		public static void SetOrientation(FrameworkElement element, Orientation? value)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			element.SetValue(OrientationProperty, value);
		}

		public static bool GetCoverElementsOverflow(FrameworkElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			return (bool)element.GetValue(CoverElementsOverflowProperty);
		}

		public static void SetCoverElementsOverflow(FrameworkElement element, bool value)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			element.SetValue(CoverElementsOverflowProperty, value);
		}

		#endregion Constructors / Init

		#region Overrides

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			AttachToHost();
		}

		#endregion Overrides

		#region ICoverElementsPane Members
		#region Properties

		#region General properties

		CoveredElementsCollection ICoverElementsPane.CoveredElements { get { return _coveredElements; } }

		string ICoverElementsPane.PaneName { get { return Name; } }

		object ICoverElementsPane.ContentKind { get { return ContentKind; } }

		object ICoverElementsPane.Owner
		{
			get
			{
				return Owner;
			}
			set
			{
				Owner = value;
			}
		}

		UIElement ICoverElementsPane.CoordinatesRoot
		{
			get { return this; }
		}

		#endregion General properties

		bool ICoverElementsPane.IsDirty
		{
			get { return _isDirty; }
			set { _isDirty = value; }
		}

		#endregion Properties

		#region Methods

		void ICoverElementsPane.SetData(IList<KeyValuePair<object, IList<FrameworkElement>>> data)
		{
			// If the template, the parent or the host is missing, or the canvas and host share no
			// visual ancestor, nothing is laid out. The pane stays dirty so a later refresh
			// rebuilds it.
			if (ElementsCanvas == null || Parent == null || Host == null ||
				_elementsCanvas.FindCommonVisualAncestor((FrameworkElement)_host) == null)
			{
				_isDirty = true;
				return;
			}
			ClearOverflowElementsCache();
			// old covers are no longer needed
			ClearCoveredElementsCache();
			_dataCoverElements.Clear();

			int dataCount;
			if (data != null)
			{
				dataCount = data.Count;
				KeyValuePair<object, IList<FrameworkElement>> kvp;
				for (int i = 0; i < dataCount; i++)
				{
					kvp = data[i];
					if (kvp.Key == null || kvp.Value == null || kvp.Value.Count == 0)
					{
						continue;
					}
					CoverElement ce = new CoverElement(kvp.Key);
					ce.AddCoveredElements(this, kvp.Value);
					// An entry whose elements all fail to attach is skipped; later entries are
					// still added.
					if (ce.CoveredElements.Count == 0)
					{
						continue;
					}
					_dataCoverElements.Add(ce);
				}
			}
			// lanes are assigned in this method
			RebuildUI();

			// each not null element was added to _coveredElements
			// we need to know it's size changes so that cover element were redrawn in apropriate place
			dataCount = _coveredElements.Count;
			for (int i = 0; i < dataCount; i++)
			{
				// These handlers are removed in ClearCoveredElementsCache, which must run before
				// the collection is refilled or handlers would pile up.
				_coveredElements[i].Owner.SizeChanged += new SizeChangedEventHandler(el_SizeChanged);
			}
		}

		void ICoverElementsPane.UpdateObjectUI(object dataObject, IList<FrameworkElement> coveredElements)
		{
			if (dataObject == null)
			{
				return;
			}

			// avoid multiple BuildChunks in RebuildUI()
			_coveredElements.ClearLanes();

			CoverElement ce = null;
			if (_dataCoverElements.Contains(dataObject))
			{
				// chunks were built to _elementsCanvas.Children
				ce = _dataCoverElements[dataObject];

				// If the covered set is unchanged, no rebuild is needed.
				if (ce.CoveredElements.IsEqualCollection(coveredElements))
				{
					return;
				}

				ce.CoveredElements.Clear();

				ce.AddCoveredElements(this, coveredElements);

				if (ce.CoveredElements.Count == 0)
				{
					// An object whose elements no longer fall in this pane is dropped and the
					// pane is rebuilt without it.
					_dataCoverElements.Remove(dataObject);

					RebuildUI();
					return;
				}
			}
			else
			{
				ce = new CoverElement(dataObject);
				ce.AddCoveredElements(this, coveredElements);

				if (ce.CoveredElements.Count == 0)
				{
					return;
				}

				_dataCoverElements.Add(ce);
			}

			RebuildUI();
		}

		IList ICoverElementsPane.GetChunksDataContexts()
		{
			List<object> result = new List<object>();

			int dataCount = _dataCoverElements.Count;
			for (int i = 0; i < dataCount; i++)
			{
				CoverElementChunkCollection chunks = _dataCoverElements[i].Chunks;
				int chunkCount = chunks.Count;
				for (int j = 0; j < chunkCount; j++)
				{
					object dc = chunks[j].DataContext;
					if (dc != null)
					{
						result.Add(dc);
					}
				}
			}

			return result;
		}

		void ICoverElementsPane.FinishDataObjectAction()
		{
			ReleaseMouseCapture();
			_leftButtonDown = false;

			_cachedCursor = null;
			Cursor = null;
			_coverElementInAction = null;
			_activeCoverElementAction = CoverPaneChunkActionEnum.None;
			_tryStartDraging = false;
			_isDirty = true;
		}

		void ICoverElementsPane.ContinueDataObjectAction(object dataObject,
			ICoverElementsPane oldPane, ICoverElementsPane newPane)
		{
			// new pane must continue dataObject action
			CoverElementsPane pane = (CoverElementsPane)oldPane;
			CoverElementsPane newPane2 = (CoverElementsPane)newPane;
			// "prepare" new pane to dragDrop
			newPane2.Cursor = pane.Cursor;
			newPane2._coverElementInAction = pane._coverElementInAction;
			newPane2._tryStartDraging = false;
			newPane2._activeCoverElementAction = pane._activeCoverElementAction;

			// current pane must clean all things up
			oldPane.FinishDataObjectAction();
			if (pane.DataCoverElements.Contains(dataObject))
			{
				CoverElement ce = pane.DataCoverElements[dataObject];
				pane.DataCoverElements.Remove(dataObject);

				oldPane.CoveredElements.ClearLanes();
				ce.CoveredElements.Clear();

				pane.RebuildUI();
			}

			// The new pane captures the mouse so that later moves and the button release reach it.
			newPane2.CaptureMouse();
		}

		void ICoverElementsPane.CancelDataObjectAction()
		{
			if (InCoverElementAction)
			{
				_host.CancelDataObjectAction(_coverElementInAction.DataObject);
				((ICoverElementsPane)this).FinishDataObjectAction();
			}
			_tryStartDraging = false;
			_isDirty = true;
		}

		bool ICoverElementsPane.IsPaneElement(FrameworkElement element)
		{
			Orientation? elementOrientation = GetOrientation(element);
			if (!elementOrientation.HasValue)
			{
				return false;
			}

			return IsPaneElementInternal(element);
		}

		void ICoverElementsPane.UpdateHostElements()
		{
			_hostElementsList.Clear();
			_lastStart = DateTime.MinValue;
			_needSort = false;
		}
		[CLSCompliant(false)]
		protected bool _needSort = false;
		List<FrameworkElement> ICoverElementsPane.HostElementsList
		{
			get
			{
				// The host element list is built lazily and for all registered panes in one walk
				// of the visual tree. It is emptied again by UpdateHostElements.
				if (_hostElementsList.Count == 0 && Host != null)
				{
					FrameworkElement root = (FrameworkElement)Host;
					List<CoverElementsPane> ps = new List<CoverElementsPane>();
					foreach (ICoverElementsPane pane in _host.GetRegisteredPanes())
					{
						ps.Add((CoverElementsPane)pane);
					}

					CollectHostElementsForPanes(root, ps);
					// Each pane on the SchedulePanel except for the last one 
					// receives elements with unsorted datetime intervals.
					// We need to sort them to displaying in the correct order.
					foreach (CoverElementsPane pane in ps)
					{
						if (pane._needSort)
						{
							pane._hostElementsList.Sort(ElementWithIntervalComparer.Default);
						}
					}
				}
				return _hostElementsList;
			}
		}

		private static void CollectHostElementsForPanes(FrameworkElement element, List<CoverElementsPane> panes)
		{
			// Hidden or non-hit-testable subtrees contribute no host elements.
			if (element == null || !element.IsHitTestVisible || element.Visibility != Visibility.Visible)
			{
				return;
			}

			if (GetOrientation(element).HasValue)
			{
				for (int i = 0; i < panes.Count; i++)
				{
					CoverElementsPane p = panes[i];
					if (p.IsPaneElementInternal(element))
					{
						p._hostElementsList.Add(element);
						// Optimise the work of this method in the scenario with many registered panes:
						// During its work the supposable target pane was moved to the start of collection,
						// so that it helps to improve working for contentControls (which has out-of-range values)
						// that stay to the right and under the border of SchedulePanel.
						if (i > 0)
						{
							// A matched pane is moved to the front so that the next elements,
							// which often belong to the same pane, match on the first try.
							panes.RemoveAt(i);
							panes.Insert(0, p);
						}
						// An element carrying Orientation is a leaf: its children are not
						// searched.
						return;
					}
					//Check something strange process: 
					//the CoverElementsPane created by the CloneTemplate method, but never unloaded.
					//This element returns unexpected result in IsPaneElementInternal method 
					//with System.Windows.RonedEventHandle at the _ElementsCanvas or its VisualChildren.
					else if (p._isAboutToUnload)
					{
						// A pane that threw during the probe is dropped from this walk; i-- keeps
						// the next pane from being skipped.
						panes.RemoveAt(i);
						i--;
					}
				}
			}
			else
			{
				// Only elements without a local Orientation value are descended into.
				int childrenCount = VisualTreeHelper.GetChildrenCount(element);
				for (int i = 0; i < childrenCount; i++)
				{
					CollectHostElementsForPanes(VisualTreeHelper.GetChild(element, i) as FrameworkElement, panes);
				}
			}
		}

		#endregion Methods

		#endregion ICoverElementsPane Members

		#region methods

		#region "Applied Template" methods

		internal Canvas ElementsCanvas
		{
			get { return _elementsCanvas ?? (_elementsCanvas = GetTemplateChild("PART_ElementsCanvas") as Canvas); }
		}

		#endregion "Applied Template" methods

		#region Host related

		internal ICoverPaneHost Host
		{
			get
			{
				ValidateHost();
				return _host;
			}
		}

		private void ValidateHost()
		{
			ICoverPaneHost currentHost = (ICoverPaneHost)VTreeHelper.GetParentOfType(this, typeof(ICoverPaneHost));
			// Losing the host ancestor runs the same cleanup as Unloaded.
			if (_host != null && currentHost == null)
			{
				CoverElementsPane_Unloaded(null, null);
			}
		}

		private void AttachToHost()
		{
			ICoverPaneHost oldHost = _host;
			_host = (ICoverPaneHost)VTreeHelper.GetParentOfType(this, typeof(ICoverPaneHost));

			// Re-attaching to the same host does nothing, so Loaded and OnApplyTemplate can both
			// call this without registering twice.
			if (_host == oldHost)
			{
				return;
			}
			if (oldHost != null)
			{
				oldHost.Unregister(this);
			}

			if (_host != null)
			{
				_host.Register(this);
				C1Scheduler scheduler = _host as C1Scheduler;
				_isDirty = true;
				_host.RequestRefresh(this);
				if(scheduler != null)
				{
					// These subscriptions are removed only in CoverElementsPane_Unloaded, while
					// _host is still set.
					scheduler.VisibleGroupItems.CollectionChanged += VisibleGroupItems_CollectionChanged;
					scheduler.TemplateChanged += scheduler_TemplateChanged;
				}
			}
		}

		private void VisibleGroupItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)		
		{
			ValidateHost();
		}

		/// <summary>
		/// Cleans up the <see cref="CoverElementsPane"/>.
		/// </summary>
		void CoverElementsPane_Unloaded(object sender, RoutedEventArgs e)
		{
			if (_host != null)
			{
				_host.Unregister(this);
				_hostElementsList.Clear();
				_overflowElementsCache.Clear();
				ClearCoveredElementsCache();
				_dataCoverElements.Clear();
				if (_elementsCanvas != null)
				{
					_elementsCanvas.Children.Clear();
				}
				C1Scheduler scheduler = _host as C1Scheduler;
				if (scheduler != null)
				{
					scheduler.VisibleGroupItems.CollectionChanged -= VisibleGroupItems_CollectionChanged;
					scheduler.TemplateChanged -= scheduler_TemplateChanged;
				}
				// _host is cleared last, because the cleanup above still needs it.
				_host = null;
			}
		}

		private void ClearCoveredElementsCache()
		{
			int count = _coveredElements.Count;
			for (int i = 0; i < count; i++)
			{
				_coveredElements[i].Owner.SizeChanged -= el_SizeChanged;
			}
			_coveredElements.Clear();
		}

		#endregion Host related

		#region Mouse Input methods

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			if (IsDragDropDisabled || Host == null)
			{
				return;
			}

			Point ptCurrent = e.GetPosition(this);

			// possibly the drag & drop of CoverElement is in progress
			if (InCoverElementAction)
			{
				//Do not process small movement for smooth behavior: 
				//dragged element will jump when Mouse is near the right boudary of pane.
				//TFS #67764
				if (Math.Abs(ptCurrent.X - _lastPoint.X) <= HorzDragLimit
					&& Math.Abs(ptCurrent.Y - _lastPoint.Y) <= VertDragLimit)
				{
					return;
				}
				_lastPoint = ptCurrent;
				_tryStartDraging = false;

				// case when dragging over not a CoverElementPane
				if (!Host.IsValidDragPoint(e.GetPosition((UIElement)Host), this, _activeCoverElementAction))
				{
					// Moving outside every pane may hand the object to an external drag; the
					// in-pane action is then cancelled.
					if (_activeCoverElementAction == CoverPaneChunkActionEnum.Move &&
						Host.CheckForExternalDragging(e, _coverElementInAction.DataObject))
					{
						((ICoverElementsPane)this).CancelDataObjectAction();
						return;
					}
					// The cursor is saved only once, so repeated invalid moves do not overwrite it
					// with the wait cursor.
					if (_cachedCursor == null)
					{
						_cachedCursor = Cursor;
						Cursor = Cursors.Wait;
					}
				}
				// it's ok to be here
				else if (_cachedCursor == null)
				{
					// restore cursor
					if (_activeCoverElementAction == CoverPaneChunkActionEnum.Move)
					{
						Cursor = _moveCursor;
					}
				}
				else
				{
					Cursor = _cachedCursor;
					_cachedCursor = null;
				}

				ProcessMouseMoveInAction(e, false);
			}
			// no active drag & drop action detected
			else
			{
				object operand = e.OriginalSource;
				// Moves that start over a TextBox are ignored so editing inside a chunk is not
				// taken for dragging.
				if (operand == null || operand.GetType().IsAssignableFrom(typeof(TextBox)))
				{
					return;
				}

				CoverElementChunk chunk = VTreeHelper.GetParentOfType(operand as DependencyObject, typeof(CoverElementChunk), this) as CoverElementChunk;
				if (chunk != null)
				{
					Cursor newCursor = null;
					CoverPaneChunkActionEnum actionOnContainer = chunk.GetMouseAction(e.GetPosition(chunk), out newCursor);

					if (actionOnContainer != CoverPaneChunkActionEnum.None)
					{
						// set cursor
						Cursor = newCursor;

						// it can be dragging operation
						if (!_leftButtonDown)
						{
							return;
						}

						//Do not process small movement for smooth behavior: 
						//dragged element will jump when Mouse is near the right boudary of pane.
						//TFS #67764
						if (Math.Abs(ptCurrent.X - _lastPoint.X) <= HorzDragLimit
							&& Math.Abs(ptCurrent.Y - _lastPoint.Y) <= VertDragLimit)
						{
							_coverElementInAction = chunk.Owner;
							_activeCoverElementAction = actionOnContainer;
							_tryStartDraging = true;
							return;
						}
						
						_lastPoint = ptCurrent;
						_coverElementInAction = chunk.Owner;
						_activeCoverElementAction = actionOnContainer;
						ProcessMouseMoveInAction(e, false);
						return;
					}
				}
			}
			Cursor = null;
		}

		DateTime _lastTime = DateTime.MinValue;
		bool _leftButtonDown = false;
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			DateTime now = DateTime.Now;
			System.Windows.Point p = e.GetPosition(this);

			// make sure it isn't just a series of clicks
			_leftButtonDown = false;
			double dx = _lastPoint.X - p.X;
			double dy = _lastPoint.Y - p.Y;
			double moveSquared = (dx * dx) + (dy * dy);
			double clickInterval = now.Subtract(_lastTime).TotalMilliseconds;
			// A second press within 400 ms and within 2 units of the last one, measured as squared
			// distance 4, is passed on unhandled, so double-clicks reach the base control without
			// starting a drag.
			if (clickInterval <= 400 && moveSquared <= 4)
			{
				base.OnMouseLeftButtonDown(e);
			}
			else
			{
				// handle event now, so that derived controls don't handle it
				e.Handled = true;

				// pass to base class so events are raised, etc
				base.OnMouseLeftButtonDown(e);

				// set focus if not there yet
				if (Host != null && !((FrameworkElement)Host).HasFocus() && Host is System.Windows.Controls.Control)
				{
					((System.Windows.Controls.Control)Host).Focus();
				}

				_leftButtonDown = true;
				CaptureMouse();
			}

			// save to detect clicks and double-clicks
			_lastTime = now;
			_lastPoint = p;
		}
		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			ReleaseMouseCapture();
			_leftButtonDown = false;
			base.OnMouseLeftButtonUp(e);
			if (!InCoverElementAction || IsDragDropDisabled)
			{
				return;
			}
			try
			{
				Point ptCurrent = e.GetPosition(this);
				// A release still within the 4-unit limit of a pending drag counts as a click and
				// cancels the action instead of committing it.
				if (_tryStartDraging &&
					Math.Abs(ptCurrent.X - _lastPoint.X) <= HorzDragLimit && Math.Abs(ptCurrent.Y - _lastPoint.Y) <= VertDragLimit)
				{
					((ICoverElementsPane)this).CancelDataObjectAction();
				}
				else
				{
					ProcessMouseMoveInAction(e, true);
				}
			}
			finally
			{
				// The action is cleared even if processing throws.
				_coverElementInAction = null;
				_activeCoverElementAction = CoverPaneChunkActionEnum.None;
			}
		}

		private void ProcessMouseMoveInAction(MouseEventArgs e, bool finish)
		{
			// This guard stops the call from re-entering if the host's processing raises another
			// mouse move.
			if (_isProcessMouseMoveInAction || IsDragDropDisabled)
			{
				return;
			}

			// handle event across different panes with another IsDragDropDisabled setting.
			if (_coverElementInAction == null)
			{
				ReleaseMouseCapture();
				return;
			}

			_isProcessMouseMoveInAction = true;

			try
			{
				_host.ProcessDataObjectAction(this, _coverElementInAction.DataObject, 
					_activeCoverElementAction, e.GetPosition((UIElement)_host), finish);
			}
			finally
			{
				_isProcessMouseMoveInAction = false;
			}
		}
		
		#endregion Mouse Input methods

		#region Layouting methods

		private bool InCoverElementAction { get { return _coverElementInAction != null; } }
		private void ClearOverflowElementsCache()
		{
			// The overflow flag is reset on every cached element before the cache is emptied, so
			// stale marks do not survive a rebuild.
			foreach (FrameworkElement el in _overflowElementsCache.Keys)
			{
				SetCoverElementsOverflow(el, false);
			}
			_overflowElementsCache.Clear();
		}

		/// <summary>
		/// The main method for layouting pane and its elements.
		/// </summary>
		private void RebuildUI()
		{
			// These passes must run in order. All chunks are built before any lanes are adjusted,
			// and lanes are assigned before the reverse adjust pass and the rect calculation.
			int totalLanesCount = _dataCoverElements.Count;
			try
			{
				for (int i = 0; i < totalLanesCount; i++)
				{
					_dataCoverElements[i].BuildChunks(this);
				}

				for (int i = 0; i < totalLanesCount; i++)
				{
					_dataCoverElements[i].AdjustLanes();
				}

				for (int i = 0; i < totalLanesCount; i++)
				{
					_dataCoverElements[i].AssignLanes();
				}

				// TFS #66085 Refer to Scheduler, sync scroll the 3 pieces and 
				// then drag the start time, it was very slowly.
				// We need to reverse AdjustLanes method - just opposite direction
				for (int i = totalLanesCount - 1; i >= 0; i--)
				{
					_dataCoverElements[i].AdjustLanes();
				}

				CalculateDrawRects();
				DrawElements();
				_isDirty = false;
			}
			catch (ArgumentException) 
			{ }
		}

		/// <summary>
		/// Calculates draw rectangle for each <see cref="CoverElementChunk"/> in each 
		/// <see cref="CoverElement"/>. Takes into account <see cref="CoverElementsMargin"/> 
		/// and lane size, which can be defined by <see cref="CoverElementsSize"/> or can be 
		/// calculated from available space with regard to <see cref="CoverElementsMargin"/>.
		/// The latest behavior is defined by GetLaneSize call.
		/// </summary>
		private void CalculateDrawRects()
		{
			double coverElementsMargin = CoverElementsMargin;

			int dataCount = _dataCoverElements.Count;
			int locDataCount = dataCount;
			for (int i = 0; i < locDataCount; i++)
			{
				CoverElementChunkCollection chunks = _dataCoverElements[i].Chunks;
				int chunksCount = chunks.Count;
				for (int j = 0; j < chunksCount; j++)
				{
					CoverElementChunk chunk = chunks[j];

					// The available space is the tunnel extent across the chunk's direction, minus
					// one margin.
					double laneSize = GetLaneSize(_sizingType, chunk.DataContext,
						((chunk.Orientation.Value != Orientation.Vertical) ? chunk.TunnelBoundRect.Height : chunk.TunnelBoundRect.Width) - coverElementsMargin,
						chunk.CoveredElements.TotalLanes);

					// The offset is taken from the raw laneSize, but the width or height is
					// clamped at zero so a negative available space never yields a negative Rect
					// size.
					double laneSizeSafe = Math.Max(laneSize, 0.0);
					// The lane index times the lane size gives the offset across the tunnel. For
					// example, lane 2 with a size of 19 starts 38 units in.
					double chunkTop = laneSize * ((double)chunk.Lane);
					Rect drawRect = chunk.TunnelBoundRect;
					if (chunk.Orientation == Orientation.Vertical)
					{
						drawRect.X += chunkTop;
						drawRect.Width = laneSizeSafe;
					}
					else
					{
						drawRect.Y += chunkTop;
						drawRect.Height = laneSizeSafe;
					}
					chunk.DrawRect = drawRect;
				}
			}

			// now we've assigned lanes and drawRects to each chunk; so refine them:
			// 1) check the size of each host element that contains cover pane elements and
			// if some elements extend chunk's draw rect, split this chunk onto smaller chunks
			// with empty gaps

			// maximum extended overflow among all chunks
			double extenedOverflowHeight = 0.0;
			double extenedOverflowWidth = 0.0;

			for (int i = 0; i < locDataCount; i++)
			{
				CoverElement ce = _dataCoverElements[i];

				CoverElementChunkCollection chunks = ce.Chunks;
				// Chunks are walked backwards because a split removes chunk j and inserts its
				// pieces at j, which must not shift chunks still to be visited.
				for (int j = chunks.Count - 1; j >= 0; j--)
				{
					CoverElementChunk chunk = chunks[j];
					List<KeyValuePair<int, int>> splitIndeces = new List<KeyValuePair<int, int>>();
					bool split = false;
					int indexStart = -1;

					CoveredElementsCollection cEls = chunk.CoveredElements;
					int coveredCount = cEls.Count;
					int locCoveredCount = coveredCount;
					for (int k = 0; k < locCoveredCount; k++)
					{
						FrameworkElement el = cEls[k].Owner;
						Rect elementRect = new Rect(GetStartRefPoint(el), GetEndRefPoint(el));

						// Horizontal chunks overflow when their bottom passes the element bottom
						// minus CoverElementsMargin; vertical chunks overflow when their right
						// edge passes the element right, with no margin subtracted.
						bool overflowed = (chunk.Orientation.Value != Orientation.Horizontal) ? 
							(chunk.DrawRect.Right > elementRect.Right) : 
							(chunk.DrawRect.Bottom > elementRect.Bottom - coverElementsMargin);

						if (overflowed)
						{
							// With ExtendOnOverflow the chunk is kept whole and the needed extent
							// is recorded; the host elements are enlarged after all chunks have
							// been checked.
							if (_extendOnOverflow)
							{
								// We should never stretch the chunk which can be pushed below on the SchedulePanel or
								// to the right of SchedulePanel
								if (indexStart < 0)
								{
									indexStart = k;
								}
								if (chunk.Orientation.Value == Orientation.Horizontal)
								{
									double chunkBottom = chunk.DrawRect.Bottom;
									// The extent runs from the element's top to the chunk's bottom
									// plus the margin. For example, top 100, chunk bottom 150 and
									// margin 5 give a MinHeight of 55.
									extenedOverflowHeight = Math.Max(chunkBottom - elementRect.Top + coverElementsMargin, extenedOverflowHeight);
								}
								else
								{
									double chunkRight = chunk.DrawRect.Right;
									extenedOverflowWidth = Math.Max(chunkRight - elementRect.Left + coverElementsMargin, extenedOverflowWidth);
								}
							}
							else
							{
								split = true;
								if (indexStart >= 0)
								{
									// A run of fitting elements ends just before the overflowed
									// one, so the range is [indexStart, k - 1]. For example, if
									// elements 0..2 fit and 3 overflows, the range is (0, 2).
									splitIndeces.Add(new KeyValuePair<int, int>(indexStart, k - 1));
									indexStart = -1;
								}
								// Split-off elements are marked with the CoverElementsOverflow
								// attached property at the end of this method, and that mark is
								// cleared on the next SetData.
								_overflowElementsCache[el] = el;
							}
						}
						else
						{
							if (indexStart < 0)
							{
								indexStart = k;
							}
						}
					}

					// split drag source chunk (if needed)
					if (split)
					{
						// here indexStart indicates last chunk and has correct value;
						if (indexStart >= 0)
						{
							// The closing range uses coveredCount as its end index; the clamp
							// below cuts it back to the last covered element.
							splitIndeces.Add(new KeyValuePair<int, int>(indexStart, coveredCount));
						}

						List<CoverElementChunk> newChunks = new List<CoverElementChunk>(splitIndeces.Count);
						foreach (KeyValuePair<int, int> indeces in splitIndeces)
						{
							int indexFirst = indeces.Key;
							if (indexFirst >= cEls.Count)
							{
								indexFirst = cEls.Count - 1;
							}
							int indexLast = indeces.Value;
							if (indexLast >= cEls.Count)
							{
								indexLast = cEls.Count - 1;
							}

							CoverElementChunk cec = new CoverElementChunk();
							cec.Orientation = chunk.Orientation;
							cec.Lane = chunk.Lane;
							Rect brRect = new Rect(GetStartRefPoint(cEls[indexFirst].Owner), GetEndRefPoint(cEls[indexLast].Owner));

							if (chunk.Orientation.Value == Orientation.Horizontal)
							{
								brRect = new Rect(new Point(brRect.X, chunk.DrawRect.Y), new Point(brRect.Right, chunk.DrawRect.Bottom));
							}
							else
							{
								brRect = new Rect(new Point(chunk.DrawRect.X, brRect.Y), new Point(chunk.DrawRect.Right, brRect.Bottom));
							}

							cec.DrawRect = brRect;

							// Each new piece adds a lane to the covered elements it spans, so
							// TotalLanes grows for those elements.
							for (int ii = indexFirst; ii <= indexLast; ii++)
							{
								cec.CoveredElements.Add(cEls[ii]);
								cEls[ii].AddLane();
							}
							newChunks.Add(cec);
						} // foreach (KeyValuePair<int, int> indeces in splitIndeces)

						int index = j;
						chunks.RemoveAt(index);

						foreach (CoverElementChunk cec in newChunks)
						{
							chunks.Insert(index, cec);
							// InitUIandData runs only after the piece is in the chunk collection.
							cec.InitUIandData(ce.DataObject, this);
							index++;
						}
					} // if (split)
				} // foreach (CoverElementChunk chunk in ce.Chunks)
			} // foreach (CoverElement ce in _dataCoverElements)

			// Resize overflowed chunks that can move below (or to the right) of SchedulePanel 
			// and resize the host element of SchedulePanel
			if (extenedOverflowHeight > 0.0)
			{
				// Every covered element of every cover element gets the same minimum extent, so
				// host cells grow evenly, not just the one that overflowed.
				for (int i = 0; i < dataCount; i++)
				{
					CoveredElementsCollection cEls = _dataCoverElements[i].CoveredElements;
					for (int j = cEls.Count - 1; j >= 0; j--)
					{
						FrameworkElement fe = cEls[j].Owner;
						if (fe.ActualHeight < extenedOverflowHeight)
						{
							fe.MinHeight = extenedOverflowHeight;
						}
					}
				}
			}
			if (extenedOverflowWidth > 0.0)
			{
				for (int i = 0; i < dataCount; i++)
				{
					CoveredElementsCollection cEls = _dataCoverElements[i].CoveredElements;
					for (int j = cEls.Count - 1; j >= 0; j--)
					{
						FrameworkElement fe = cEls[j].Owner;
						if (fe.ActualWidth < extenedOverflowWidth)
						{
							fe.MinWidth = extenedOverflowWidth;
						}
					}
				}
			} // if (extenedOverflowWith > 0.0)
			foreach (FrameworkElement fe in _overflowElementsCache.Keys)
			{
				SetCoverElementsOverflow(fe, true);
			}
		}

		/// <summary>
		/// Return size of one lane. The calculation is performed with regard to 
		/// selected <see cref="SizingType"/>, or can be customized on a per data object 
		/// basis by overriding this method.
		/// </summary>
		/// <returns>The size of lane.</returns>
		protected virtual double GetLaneSize(SizingType sizingType, object dataContext, double availableSpace, int totalLanes)
		{
			double result = double.NaN;

			if (sizingType == SizingType.Proportional) // All sizes are equal. 
			{
				// Proportional splits the space evenly. For example, 60 across 3 lanes gives 20
				// each. Zero lanes give an infinite or NaN size.
				result = availableSpace / totalLanes;
			}
			else // Fixed and ExtendedSingle
			{
				// ExtendedSingle. The only one lane in chunk. Fill all available space.
				if (sizingType == SizingType.ExtendedSingle && totalLanes <= 1)
				{
					// ExtendedSingle fills the space only when there is at most one lane; with
					// more lanes it falls through to the fixed size.
					result = availableSpace;
				}
				// Fixed: The size should the same for all lanes. 
				// At the moment lane size is calculated as value of CoverElementsSize dependency property.
				if (Double.IsNaN(result))
				{
					// A NaN CoverElementsSize falls back to 19, the property's default value.
					result = (Double.IsNaN(CoverElementsSize)) ? 19 : CoverElementsSize;
				}
			}
			return result;
		}

		/// <summary>
		/// Update visual representation of <see cref="CoverElementChunk"/> in 
		/// <see cref="ElementsCanvas"/>.
		/// </summary>
		private void DrawElements()
		{
			UIElementCollection chunks = ElementsCanvas.Children;
			lock (chunks)
			{
				try
				{
					// A NullReferenceException from Clear aborts the draw and leaves the canvas as
					// it was.
					chunks.Clear();
				}
				catch (NullReferenceException)
				{
					return;
				}

				int dataCount = _dataCoverElements.Count;
				for (int i = 0; i < dataCount; i++)
				{
					CoverElementChunkCollection ce_chunks = _dataCoverElements[i].Chunks;
					int chunksCount = ce_chunks.Count;
					for (int j = 0; j < chunksCount; j++)
					{
						CoverElementChunk ce_chunk = ce_chunks[j];
						Rect drawRect = ce_chunk.DrawRect;
						// Each chunk is sized and placed from its DrawRect in canvas coordinates,
						// the same space GetStartRefPoint maps into.
						ce_chunk.Width = drawRect.Width;
						ce_chunk.Height = drawRect.Height;
						Canvas.SetTop(ce_chunk, drawRect.Top);
						Canvas.SetLeft(ce_chunk, drawRect.Left);
						chunks.Add(ce_chunk);
					}
				}
			}
		}

		/// <summary>
		/// Returns the minimum point for Rect, describing <see cref="FrameworkElement"/>.
		/// </summary>
		/// <param name="element"></param>
		/// <returns></returns>
		internal Point GetStartRefPoint(FrameworkElement element)
		{
			GeneralTransform gt = element.TransformToVisual(ElementsCanvas);
			double dx = 0;
			double dy = 0;

			// For a Border the inner edge is used, so chunks sit inside the border thickness.
			Border border = element as Border;
			if (border != null)
			{
				dx += border.BorderThickness.Left;
				dy += border.BorderThickness.Top;
			}

			return gt.Transform(new Point(dx, dy));
		}

		/// <summary>
		/// Returns the maximum point for Rect, describing <see cref="FrameworkElement"/>.
		/// </summary>
		/// <param name="element"></param>
		/// <returns></returns>
		internal Point GetEndRefPoint(FrameworkElement element)
		{
			GeneralTransform gt = element.TransformToVisual(ElementsCanvas);
			double dx = element.ActualWidth;
			double dy = element.ActualHeight;

			Border border = element as Border;
			if (border != null)
			{
				dx -= border.BorderThickness.Right;
				dy -= border.BorderThickness.Bottom;
			}

			return gt.Transform(new Point(dx, dy));
		}
		#endregion Layouting methods

		/// <summary>
		/// Determines the orientation of vector with an accuracy of <see cref="ChunkBreakingAngle"/>.
		/// </summary>
		/// <param name="vect">Vector to be checked.</param>
		/// <returns>Orientation or null if angle is ambiguos.</returns>
		internal Orientation? GetVectorOrientation(Vector vect)
		{
			// Vertical is checked first, so a vector within the angle of both axes counts as
			// vertical. When neither axis matches, the result is null.
			if (Math.Abs(Vector.AngleBetween(vect, VertVector)) <= ChunkBreakingAngle)
			{
				return Orientation.Vertical;
			}
			else
			{
				if (Math.Abs(Vector.AngleBetween(vect, HorzVector)) <= ChunkBreakingAngle)
				{
					return Orientation.Horizontal;
				}
				else
				{
					return null;
				}
			}
		}
		#endregion methods
		protected virtual bool IsPaneElementInternal(FrameworkElement element)
		{
			string name = GetPaneName(element);
			// An element with no pane name matches every pane; a named element matches only the
			// pane with that Name.
			if (!(string.IsNullOrEmpty(name) || name.Equals(Name)))
			{
				return false;
			}

			// check if the point located inside of pane area
			Canvas elementsCanvas = ElementsCanvas;
			try
			{
				GeneralTransform gt = element.TransformToVisual(elementsCanvas);
				// The probe point (2,2) inside the element must map within the canvas bounds for
				// the element to belong to this pane.
				Point p = gt.Transform(probePoint);
				if ((p.X < 0 || p.X > elementsCanvas.ActualWidth) ||
					(p.Y < 0 || p.Y > elementsCanvas.ActualHeight))
				{
					return false;
				}
			}
			catch
			{
				// A failed transform marks this pane as about to unload, and
				// CollectHostElementsForPanes then skips it.
				_isAboutToUnload = true;
				return false;
			}
			return true;
		}
		[CLSCompliant(false)]
		protected bool _isAboutToUnload = false;
		[CLSCompliant(false)]
		protected DateTime _lastStart = DateTime.MinValue;
		internal static Point probePoint = new Point(2, 2);

		private void scheduler_TemplateChanged(object sender, EventArgs e)
		{
			ValidateHost();
		}

		void el_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (Host != null)
			{
				_isDirty = true;
				_host.RequestRefresh(this);
			}
		}
		
		class ElementChunks
		{
			readonly FrameworkElement _element;
			readonly Collection<CoverElementChunk> _chunks = new Collection<CoverElementChunk>();
			public ElementChunks(FrameworkElement element)
			{
				if (element == null)
				{
					throw new ArgumentNullException("element");
				}
				this._element = element;
			}
			public FrameworkElement Element
			{
				get { return _element; }
			}
			public Collection<CoverElementChunk> Chunks
			{
				get { return _chunks; }
			}
		}
		class ElementChunksCollection :KeyedCollection<FrameworkElement, ElementChunks>
		{
			protected override FrameworkElement GetKeyForItem(ElementChunks item)
			{
				return item.Element;
			}
			public bool TryGetValue(FrameworkElement key, out ElementChunks value)
			{
				if (this.Dictionary != null)
				{
					return this.Dictionary.TryGetValue(key, out value);
				}
				value = null;
				return false;
			}
		}
	}
}
