using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Media3D;

namespace FennoRa.Chart3D
{
	/// <summary>
	/// Represents a 3D chart control.
	/// </summary>
	[ContentProperty("Children")]
	public class C1Chart3D : Control
	{
		// references to template parts.
		private View3D _view3D;
		private Chart3DView _view;
		private ContentControl legendContainer;

		private ObservableCollection<GridDataSeries> _children;
		private ActionType azimuthAction;
		private ModifierKeys azimuthModifiers;
		private ActionType elevKey;
		private ModifierKeys elevModifiers;
		private bool rotating;
		private bool mouseHandlersAttached;
		private Point last = new Point(double.NaN, double.NaN);		

		/// <summary>
		/// Initializes a new instance of the <see cref="C1Chart3D"/> 
		/// </summary>
		public C1Chart3D()
		{
			DefaultStyleKey = typeof(C1Chart3D);

			// create 3D transformer
			_view3D = new View3D();
			// The dependency-property defaults are copied here because OnRotationChanged runs only
			// on a change, not for the initial values.
			_view3D.Elevation = Elevation;
			_view3D.Azimuth = Azimuth;
			_view3D.Render += (s, e) =>
			{
				Render();
			};

			// create collection of child items
			this._children = new ObservableCollection<GridDataSeries>();
			this._children.CollectionChanged += _children_CollectionChanged;

			// create axes
			this.AxisX = new Axis3D();
			this.AxisY = new Axis3D();
			this.AxisZ = new Axis3D();

			// create default palette
			ColorPalette = new Color[] { Colors.Blue, Colors.Red };
		}



		/// <summary>
		/// Called only from the AzimuthAction and ElevationAction setters. Changing only the
		/// modifiers never needs to reattach handlers, since IsValid reads them on each event.
		/// </summary>
		private void UpdateMouseHandlers()
		{
			// Handlers are attached only while at least one drag action is set. The flag keeps
			// them from being attached twice or removed when never attached.
			if (AzimuthAction != ActionType.None || ElevationAction != ActionType.None)
			{
				if (!mouseHandlersAttached)
				{
					MouseLeftButtonDown += new MouseButtonEventHandler(C1Chart3D_MouseLeftButtonDown);
					MouseRightButtonDown += new MouseButtonEventHandler(C1Chart3D_MouseRightButtonDown);
					MouseMove += new MouseEventHandler(C1Chart3D_MouseMove);
					MouseLeftButtonUp += new MouseButtonEventHandler(C1Chart3D_MouseUp);
					MouseRightButtonUp += new MouseButtonEventHandler(C1Chart3D_MouseUp);
					mouseHandlersAttached = true;
				}
			}
			else
			{
				// Silverlight 3 throws InvalidOperationException if event handler wasn't attached
				if (mouseHandlersAttached)
				{
					// Removing a new delegate works because delegates that wrap the same method on
					// the same target compare equal.
					MouseLeftButtonDown -= new MouseButtonEventHandler(C1Chart3D_MouseLeftButtonDown);
					MouseRightButtonDown -= new MouseButtonEventHandler(C1Chart3D_MouseRightButtonDown);
					MouseMove -= new MouseEventHandler(C1Chart3D_MouseMove);
					MouseLeftButtonUp -= new MouseButtonEventHandler(C1Chart3D_MouseUp);
					MouseRightButtonUp -= new MouseButtonEventHandler(C1Chart3D_MouseUp);
					mouseHandlersAttached = false;
				}
			}
		}

		void C1Chart3D_MouseUp(object sender, MouseButtonEventArgs e)
		{
			if (this.rotating)
			{
				this.rotating = false;
				// Resetting to NaN makes the next drag's first move event count as a start point,
				// not a jump from the old position.
				last = new Point(double.NaN, double.NaN);
				this.ReleaseMouseCapture();
				// Renders once more with rotating cleared, so RenderElements gets true after a
				// drag has ended.
				this.Render();
			}
		}

		void C1Chart3D_MouseMove(object sender, MouseEventArgs e)
		{
			if (rotating)
			{
				Point pt = e.GetPosition(this);
				// After a button down, last holds the press position. The NaN check skips any move
				// event that arrives while last is still unset after a release.
				if (!double.IsNaN(last.X) && !double.IsNaN(last.Y))
				{
					double dx = pt.X - last.X;
					double dy = pt.Y - last.Y;
				
					// The C# remainder keeps the sign of the dividend, so -30 % 360 is -30; the
					// next step lifts it into the 0..360 range.
					double elev = this.Elevation % 360;
					if (elev < 0)
						elev += 360;
					// When the elevation, normalized into 0..360, lies outside 90..270, the
					// horizontal drag is negated so the azimuth keeps following the pointer. For
					// example, an elevation of -30 becomes 330 and flips the sign, while 150 does
					// not.
					if (!(elev >= 90 && elev <= 270))
						dx = -dx;
					
					// Each axis is checked on its own, so one drag can change both angles, or only
					// the one whose modifiers match the keys now held.
					if (dx != 0 && IsValid(AzimuthAction, AzimuthActionModifiers))
						Azimuth += dx;

					// Dragging down raises the y coordinate, so dy is negated; moving the pointer
					// up raises the elevation.
					if (dy != 0 && IsValid(ElevationAction, ElevationActionModifiers))
						Elevation += -dy;
				}

				// The delta is measured between successive move events, not from the press point,
				// so each event applies only the movement since the previous one.
				last = pt;
			}
		}

		private bool IsValid(ActionType key, ModifierKeys mods)
		{
			// Modifiers must match exactly: with Ctrl required, Ctrl+Shift fails, and with None
			// required, any held key fails.
			if (Keyboard.Modifiers != mods || key == ActionType.None)
				return false;
			return true;
		}

		void C1Chart3D_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Rotation starts only if a drag action bound to this button has its modifiers held
			// right now. After that, each move re-checks the modifiers per axis.
			if ((IsValid(AzimuthAction, AzimuthActionModifiers) && AzimuthAction == ActionType.LeftMouseDrag)
				|| (IsValid(ElevationAction, ElevationActionModifiers) && ElevationAction == ActionType.LeftMouseDrag))
			{
				rotating = true;
				// Capture keeps move and up events arriving when the pointer leaves the control
				// during a drag.
				this.CaptureMouse();
				last = e.GetPosition(this);
			}
		}

		void C1Chart3D_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			if ((IsValid(AzimuthAction, AzimuthActionModifiers) && AzimuthAction == ActionType.RightMouseDrag)
				|| (IsValid(ElevationAction, ElevationActionModifiers) && ElevationAction == ActionType.RightMouseDrag))
			{
				rotating = true;
				this.CaptureMouse();
				last = e.GetPosition(this);
			}
		}

		/// <summary>
		/// Rebuilds the GridDataSeries part of Elements from Children after any change, including
		/// Reset. Elements that are not series are kept, and a series only gets a chart link while
		/// it sits in Children.
		/// </summary>
		void _children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// remove series from list
			List<IElement3D> remove = new List<IElement3D>();
			foreach (var el in Elements)
			{
				if (el is GridDataSeries)
				{
					if (!Children.Contains((GridDataSeries)el))
					{
						((GridDataSeries)el)._chart = null;
						remove.Add(el);
					}
				}
			}
			foreach (var el in remove)
				Elements.Remove(el);

			foreach (GridDataSeries ds in Children)
			{
				ds._chart = this;
				// The Contains check keeps a series from being added twice when the collection
				// changes repeatedly.
				if (!Elements.Contains(ds))
					Elements.Add(ds);
			}

			// re-render
			Render();

			// update legend
			if (Legend != null)
				Legend.InvalidateMeasure();
		}

		/// <summary>
		/// Invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			this._view = GetTemplateChild("view") as Chart3DView;
			// restart rendering after resize started
			if (this._view != null)
				this._view.CanvasChanged += (s, e) =>
					{
						// Rendering needs a canvas, and Render returns early while it is null.
						// Each new canvas from the view is therefore passed to _view3D, which
						// raises the Render event that redraws.
						this._view3D.Canvas = this._view.Canvas;
					};

			// locate legend container
			this.legendContainer = GetTemplateChild("legendContainer") as ContentControl;
			if (this.legendContainer != null)
				UpdateLegendPosition();
		}

		/// <summary>
		/// Column 1 and row 1 are the plot cell, so the legend goes in the neighboring column or
		/// row. A position of None empties the container but leaves its grid cell as it was.
		/// </summary>
		internal void UpdateLegendPosition()
		{
			if (Legend != null && this.legendContainer != null)
			{
				switch (Legend.Position)
				{
					case LegendPosition.Left:
						Grid.SetColumn(legendContainer, 0);
						Grid.SetRow(legendContainer, 1);
						legendContainer.Content = Legend;
						break;
					case LegendPosition.Right:
						Grid.SetColumn(legendContainer, 2);
						Grid.SetRow(legendContainer, 1);
						legendContainer.Content = Legend;
						break;
					case LegendPosition.Top:
						Grid.SetColumn(legendContainer, 1);
						Grid.SetRow(legendContainer, 0);
						legendContainer.Content = Legend;
						break;
					case LegendPosition.Bottom:
						Grid.SetColumn(legendContainer, 1);
						Grid.SetRow(legendContainer, 2);
						legendContainer.Content = Legend;
						break;
					case LegendPosition.None:
						legendContainer.Content = null;
						break;
				}
			}
		}

		/// <summary>
		/// Gets the <see cref="Chart3DView"/> which is used to preview chart on usercontrol
		/// </summary>
		internal Chart3DView View
		{
			get { return _view; }
		}

		/// <summary>
		/// Gets a <see cref="View3D"/> instance that contains chart rendering options
		/// </summary>
		internal View3D View3D
		{
			get { return _view3D; }
		}

		/// <summary>
		/// Gets or sets the elevation angle point of view.
		/// </summary>
		public double Elevation
		{
			get { return (double)this.GetValue(ElevationProperty); }
			set { this.SetValue(ElevationProperty, value); }
		}

		/// <summary>
		/// Gets or sets the azimuth angle point of view
		/// </summary>
		public double Azimuth
		{
			get { return (double)this.GetValue(AzimuthProperty); }
			set { this.SetValue(AzimuthProperty, value); }
		}

		/// <summary>
		/// Shared by Elevation, Azimuth, XScale and YScale. All four values are copied on every
		/// change, so _view3D never keeps a stale one.
		/// </summary>
		static void OnRotationChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			C1Chart3D view = obj as C1Chart3D;
			view._view3D.Elevation = view.Elevation;
			view._view3D.Azimuth = view.Azimuth;
			view._view3D.XScale = view.XScale;
			view._view3D.YScale = view.YScale;
			view.Render();
		}

		/// <summary>
		/// Gets or sets the <see cref="Axis3D"/> that represents the X axis.
		/// </summary>
		public Axis3D AxisX
		{
			get { return (Axis3D)GetValue(AxisXProperty); }
			set { SetValue(AxisXProperty, value); }
		}

		/// <summary>
		/// The Changed handler is moved from the old axis to the new one, so replacing an axis
		/// stops the old one from triggering renders. The View link is likewise cleared on the old
		/// axis.
		/// </summary>
		static void OnAxisXChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			C1Chart3D chart3D = (C1Chart3D)obj;
			Axis3D ax = args.OldValue as Axis3D;
			if (ax != null)
			{
				ax.Changed -= chart3D.ax_Changed;
				ax.View = null;
			}

			ax = args.NewValue as Axis3D;
			if (ax != null)
			{
				ax.Changed += chart3D.ax_Changed;
				ax.View = chart3D._view3D;
				ax.AxisType = AxisType.X;
			}

			chart3D.Render();
		}

		void ax_Changed(object sender, EventArgs e)
		{
		  Render();
		}

	  /// <summary>
		/// Gets or sets the <see cref="Axis3D"/> that represents the Y axis.
		/// </summary>
		public Axis3D AxisY
		{
			get { return (Axis3D)GetValue(AxisYProperty); }
			set { SetValue(AxisYProperty, value); }
		}

		static void OnAxisYChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			C1Chart3D chart3D = (C1Chart3D)obj;
			Axis3D ax = args.OldValue as Axis3D;
			if (ax != null)
			{
				ax.Changed -= chart3D.ax_Changed;
				ax.View = null;
			}

			ax = args.NewValue as Axis3D;
			if (ax != null)
			{
				ax.Changed += chart3D.ax_Changed;
				ax.View = chart3D._view3D;
				ax.AxisType = AxisType.Y;
			}
			chart3D.Render();
		}

		/// <summary>
		/// Gets or sets the <see cref="Axis3D"/> that represents Z axis.
		/// </summary>
		public Axis3D AxisZ
		{
			get { return (Axis3D)GetValue(AxisZProperty); }
			set { SetValue(AxisZProperty, value); }
		}

		static void OnAxisZChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			C1Chart3D chart3D = (C1Chart3D)obj;
			Axis3D ax = args.OldValue as Axis3D;
			if (ax != null)
			{
				ax.Changed -= chart3D.ax_Changed;
				ax.View = null;
			}

			ax = args.NewValue as Axis3D;
			if (ax != null)
			{
				ax.Changed += chart3D.ax_Changed;
				ax.View = chart3D._view3D;
				ax.AxisType = AxisType.Z;
			}
			chart3D.Render();
		}

		/// <summary>
		/// Gets or sets a collection of color values used to fill elements.
		/// </summary>
		public IList<Color> ColorPalette
		{
			get { return (IList<Color>)GetValue(ColorPaletteProperty); }
			set { SetValue(ColorPaletteProperty, value); }
		}

		/// <summary>
		/// Gets or sets the type of 3D graph.
		/// </summary>
		/// <remarks>
		/// Possible values are:
		/// Surface, Wireframe, Contour, SurfaceWithContour, WiraframeWithContour
		/// </remarks>
		public Chart3DType ChartType
		{
			get { return (Chart3DType)GetValue(ChartTypeProperty); }
			set { SetValue(ChartTypeProperty, value); }
		}

		/// <summary>
		/// Also serves ColorPalette, SurfaceMeshAppearance, PlotFill and the plane appearances. It
		/// marks the view dirty before rendering.
		/// </summary>
		static void OnChartTypeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			C1Chart3D chart3D = obj as C1Chart3D;
			chart3D._view3D.Dirty = true;
			chart3D.Render();
		}

		/// <summary>
		/// Gets or sets how surface divides on X and Y levels display
		/// </summary>
		/// <remarks>
		/// Possible values are:
		/// None, Surface, XY, X, Y
		/// </remarks>
		public SurfaceMeshAppearance SurfaceMeshAppearance
		{
			get { return (SurfaceMeshAppearance)GetValue(SurfaceMeshAppearanceProperty); }
			set { SetValue(SurfaceMeshAppearanceProperty, value); }
		}

		/// <summary>
		/// The total number of contour levels that is used in the contour graph rendering
		/// </summary>
		public int ContourLevelsCount
		{
			get { return (int)GetValue(ContourLevelsCountProperty); }
			set { SetValue(ContourLevelsCountProperty, value); }
		}

		static void OnContourLevelsCountChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			C1Chart3D chart3D = obj as C1Chart3D;
			chart3D.Render();
		}

		/// <summary>
		/// Gets or sets the scale for the X axis.
		/// </summary>
		/// <remarks>
		/// If this property is set to 0.5 the drawing is scaled by 50%.
		/// </remarks>
		public double XScale
		{
			get { return (double)GetValue(XScaleProperty); }
			set { SetValue(XScaleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the scale for the Y axis.
		/// </summary>
		/// <remarks>
		/// If this property is set to 0.5 the drawing is scaled by 50%.
		/// </remarks>
		public double YScale
		{
			get { return (double)GetValue(YScaleProperty); }
			set { SetValue(YScaleProperty, value); }
		}

		/// <summary>
		/// Gets or sets an object of <see cref="C1Chart3DLegend"/> that represents the legend.
		/// </summary>
		/// <remarks>
		/// The list of all legend service entries are combined from all available <see cref="GridDataSeries"/> values.
		/// The colors used by each legend entry is customized by <see cref="ColorPalette"/> property.
		/// </remarks>
		public C1Chart3DLegend Legend
		{
			get { return (C1Chart3DLegend)GetValue(LegendProperty); }
			set { SetValue(LegendProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value that indicates the brush used to fill the background of the plot area. 
		/// If set to Null then background is filled with control's background.
		/// </summary>
		/// <remarks>Default is null.</remarks>
		public Brush PlotFill
		{
			get { return (Brush)this.GetValue(PlotFillProperty); }
			set { this.SetValue(PlotFillProperty, value); }
		}

		/// <summary>
		/// The legend container is updated here only for the new legend. Its grid placement is set
		/// only by UpdateLegendPosition.
		/// </summary>
		static void OnLegendChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			C1Chart3D chart = (C1Chart3D)obj;
			C1Chart3DLegend old = args.OldValue as C1Chart3DLegend;
			if (old != null)
			{
				old.Chart = null;
				if (chart.legendContainer != null)
					chart.legendContainer.Content = null;
			}
			old = args.NewValue as C1Chart3DLegend;
			if (old != null)
			{
				old.Chart = chart;
				if (chart.legendContainer != null)
					chart.legendContainer.Content = old;
			}
		}

		/// <summary>
		/// Determines which ceiling to show.
		/// May be: 'none', 'positionAtMin', 'positionAtMax', 'positionAtZeroLine'.
		/// </summary>
		public PlaneAppearance CeilAppearance
		{
			get { return (PlaneAppearance)GetValue(CeilAppearanceProperty); }
			set { SetValue(CeilAppearanceProperty, value); }
		}

		/// <summary>
		/// Determines which floor to show.
		/// May be: 'none', 'positionAtMin', 'positionAtMax', 'positionAtZeroLine'.
		/// </summary>
		public PlaneAppearance FloorAppearance
		{
			get { return (PlaneAppearance)GetValue(FloorAppearanceProperty); }
			set { SetValue(FloorAppearanceProperty, value); }
		}

		/// <summary>
		/// Gets or sets the mouse drag action used to change <see cref="Azimuth"/> property value (rotate Azimuth axis).
		/// </summary>
		public ActionType AzimuthAction
		{
			get { return azimuthAction; }
			set
			{
				if (this.azimuthAction != value)
				{
					this.azimuthAction = value;
					this.UpdateMouseHandlers();
				}
			}
		}

		/// <summary>
		/// Gets or sets the keyboard modifie flags that must be pressed in addition to Important mouse action
		/// </summary>
		public System.Windows.Input.ModifierKeys AzimuthActionModifiers
		{
			get { return azimuthModifiers; }
			set 
			{ 
				if (this.azimuthModifiers != value)
				{
					this.azimuthModifiers = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the mouse drag action used to change <see cref="Elevation"/> property value (rotate Elevation axis).
		/// </summary>
		public ActionType ElevationAction
		{
			get { return elevKey; }
			set
			{
				if (this.elevKey != value)
				{
					this.elevKey = value;
					this.UpdateMouseHandlers();
				}
			}
		}

		/// <summary>
		/// Gets or sets the keyboard modifie flags that must be pressed in addition to Important mouse action
		/// </summary>
		public System.Windows.Input.ModifierKeys ElevationActionModifiers
		{
			get { return elevModifiers; }
			set
			{
				if (this.elevModifiers != value)
				{
					this.elevModifiers = value;
				}
			}
		}

		/// <summary>
		/// Gets a collection of series used to visualize the chart.
		/// </summary>
		public ObservableCollection<GridDataSeries> Children
		{
			get { return this._children; }
		}

		/// <summary>
		/// Draw order matters: elements first, then far axis grids, floor and ceiling, plot fill
		/// inserted at the back, then axis labels last so they sit on top.
		/// </summary>
		internal void Render()
		{
			if (this._view3D.Canvas == null)
				return;

			// Running minimum and maximum of X, Y, Z and C over all series; the first series seeds
			// them. With no series both stay at default values, and the zero-space step below then
			// widens each range by one.
			Point4D dataMin = new Point4D();
			Point4D dataMax = new Point4D();
			// calculate data limits
			for (int i = 0; i < this.Children.Count; i++)
			{
				GridDataSeries ds = this.Children[i];
				if (i == 0)
				{
					dataMin = ds.DataMin;
					dataMax = ds.DataMax;
				}
				else
				{
					if (dataMin.X > ds.DataMin.X)
						dataMin.X = ds.DataMin.X;
					if (dataMin.Y > ds.DataMin.Y)
						dataMin.Y = ds.DataMin.Y;
					if (dataMin.Z > ds.DataMin.Z)
						dataMin.Z = ds.DataMin.Z;
					if (dataMin.C > ds.DataMin.C)
						dataMin.C = ds.DataMin.C;
					if (dataMax.X < ds.DataMax.X)
						dataMax.X = ds.DataMax.X;
					if (dataMax.Y < ds.DataMax.Y)
						dataMax.Y = ds.DataMax.Y;
					if (dataMax.Z < ds.DataMax.Z)
						dataMax.Z = ds.DataMax.Z;
					if (dataMax.C < ds.DataMax.C)
						dataMax.C = ds.DataMax.C;
				}
			}

			// Explicit Z axis limits override the data range; NaN means that limit comes from the
			// data.
			if (AxisZ != null)
			{
				if(!double.IsNaN(AxisZ.Min))
					dataMin.Z = AxisZ.Min;
				if(!double.IsNaN(AxisZ.Max))
					dataMax.Z = AxisZ.Max;
			}

			// prevent zero space
			if (dataMin.X == dataMax.X) dataMax.X += 1;
			if (dataMin.Y == dataMax.Y) dataMax.Y += 1;
			if (dataMin.Z == dataMax.Z) dataMax.Z += 1;
			if (dataMin.C == dataMax.C) dataMax.C += 1;

			// prepare view3d settings
			this._view3D.Min = dataMin;
			this._view3D.Max = dataMax;
			this._view3D.RenderOptions["ColorValues"] = GetColorValues(dataMin.C, dataMax.C);
			this._view3D.RenderOptions["ChartType"] = this.ChartType;
			this._view3D.RenderOptions["ContourLevels"] = GetContourLevels(dataMin.C, dataMax.C);
			this._view3D.RenderOptions["SurfaceMeshAppearance"] = this.SurfaceMeshAppearance;
			this._view3D.RenderOptions["FloorAppearance"] = this.FloorAppearance;
			this._view3D.RenderOptions["CeilAppearance"] = this.CeilAppearance;
			this._view3D.AxisMargin = GetAxisMargin();
			// While a drag is in progress this passes false; the final render on mouse up passes
			// true.
			this._view3D.RenderElements(!rotating);

			// render axes grids/lines
			if (AxisX != null)
				AxisX.Render(this, _view3D.GetAxisXPlaceFar(), this._view3D.Canvas.Children, false);
			if (AxisY != null)
				AxisY.Render(this, _view3D.GetAxisYPlaceFar(), this._view3D.Canvas.Children, false);
			if (AxisZ != null)
				AxisZ.Render(this, _view3D.GetAxisZPlaceFar(), this._view3D.Canvas.Children, false);

			// in Silverlight floor and ceils must be added prior to axis labels as there's no direct Z distance
			if (FloorAppearance != PlaneAppearance.None)
				foreach (GridDataSeries ds in Children)
					ds.RenderFloor(this._view3D, this._view3D.Canvas.Children, this.FloorAppearance);
			if (CeilAppearance != PlaneAppearance.None)
				foreach (GridDataSeries ds in Children)
					ds.RenderCeil(this._view3D, this._view3D.Canvas.Children, this.CeilAppearance);

			// render here to show axis lines has no visible thickness
			RenderFarPlanes();

			// render axes labels
			AxisPlace[] places;
			if (AxisX != null)
			{
				places = this._view3D.GetAxisXPlace();
				foreach (AxisPlace place in places)
					AxisX.Render(this, place, this._view3D.Canvas.Children, true);
			}
			if (AxisY != null)
			{
				places = this._view3D.GetAxisYPlace();
				foreach (AxisPlace place in places)
					AxisY.Render(this, place, this._view3D.Canvas.Children, true);
			}
			if (AxisZ != null)
			{
				places = this._view3D.GetAxisZPlace();
				foreach (AxisPlace place in places)
					AxisZ.Render(this, place, this._view3D.Canvas.Children, true);
			}

			// update legend
			if (Legend != null)
				Legend.InvalidateMeasure();
		}

		private void RenderFarPlanes()
		{
			var planes = this._view3D.GetFarPlanes();
			if (PlotFill != null)
			{
				// draw plot area
				foreach (Plane pl in planes)
				{
					Polygon pg = new Polygon() { Fill = PlotFill };
					foreach(Point pt in pl.Points2D)
						pg.Points.Add(pt);
					// Inserting at index 0 puts the fill behind everything already rendered,
					// whatever the order of the planes.
					this._view3D.Canvas.Children.Insert(0, pg);
				}
			}
		}

		internal List<IElement3D> Elements
		{
			get { return _view3D.Elements; }
		}

		/// <summary>
		/// First spreads the palette evenly over zmin..zmax, then samples that scale at each
		/// contour level. The result has one color per level. For example, 3 colors over 0..10 sit
		/// at 0, 5 and 10.
		/// </summary>
		internal ColorValues GetColorValues(double zmin, double zmax)
		{
			int cnt = this.ColorPalette != null ? this.ColorPalette.Count : 0;
			ColorValues cs = new ColorValues();

			// add range colors
			if (cnt > 1)
			{
				double step = (zmax - zmin) / (cnt - 1);
				for (int i = 0; i < cnt; i++)
					cs.Add(new ColorValue() { Color = this.ColorPalette[i], Value = zmin + i * step });
			}
			else if (cnt == 1)
			{
				cs.Add(new ColorValue() { Color = this.ColorPalette[0], Value = zmin });
				cs.Add(new ColorValue() { Color = this.ColorPalette[0], Value = zmax });
			}
			else
			{
				cs.Add(new ColorValue() { Color = Colors.Transparent, Value = zmin });
				cs.Add(new ColorValue() { Color = Colors.Transparent, Value = zmax });
			}

			// restore default colors in contours
			double[] vls = GetContourLevels(zmin, zmax);
			ColorValues cls = new ColorValues();
			foreach (double vl0 in vls)
			{
				double vl = vl0;
				cls.Add(new ColorValue() { Color = cs.ValueToColor(vl), Value = vl });
			}

			return cls;
		}

		/// <summary>
		/// The count is clamped to at least 2, so both ends are always included. The last level is
		/// set to exactly zmax to avoid rounding drift. For example, 5 levels over 0..8 give 0, 2,
		/// 4, 6, 8.
		/// </summary>
		private double[] GetContourLevels(double zmin, double zmax)
		{
			// prepare contour levels
			int cnt = ContourLevelsCount;
			if (cnt < 2)
				cnt = 2;
			double[] vls = new double[cnt];
			double step = (zmax - zmin) / (cnt - 1);
			for (int i = 0; i < cnt - 1; i++)
				vls[i] = zmin + i * step;
			vls[cnt - 1] = zmax;

			return vls;
		}

		/// <summary>
		/// Gets a left or bottom margin of control before actual drawing.
		/// </summary>
		/// <remarks>
		/// Example: When X axis labels is shown below drawing, the actual drawing
		/// elements include axis line left and bottom. Therefore you can make control's drawing
		/// fit surface tighter by if axis' margin equals to width and height of X axis labels.
		/// This includes text, tickmarks and axis label itself.
		/// </remarks>
		private double GetAxisMargin()
		{
			// Uses the largest of the three axis sizes as a single margin, skipping null axes.
			double axisMargin = 0;
			foreach (Axis3D ax in new Axis3D[] { AxisX, AxisY, AxisZ })
				if (ax != null)
					axisMargin = Math.Max(axisMargin, ax.GetSize());
			return axisMargin;
		}

		/// <summary>
		/// Converts a point in 3-dimensional coordinate space to control's coordinated screen position.
		/// </summary>
		/// <param name="dataPoint">Point in 3-dimensional coordinate space</param>
		/// <returns>Returns point on control surface. If the input coordinates are invalid resulting point is null.</returns>
		public Point? DataToPoint(Point3D dataPoint)
		{
			// This returns null when the projection gives no point; only then is no transform
			// applied.
			Point? pt = this.View3D.DataToPoint(dataPoint);
			if (pt != null)
				return this.View3D.Canvas.TransformToVisual(this).Transform(pt.Value);
			return null;
		}

		/// <summary>
		/// Converts a point on screen to 3-dimentional coordinates.
		/// </summary>
		/// <param name="screenPoint">Coordinates of point on control</param>
		/// <returns>Point in 3-dimensional space</returns>
		public Point3D? PointToData(Point screenPoint)
		{
			// The point is mapped into canvas coordinates first, because View3D works in canvas
			// space.
			Point pt = TransformToVisual(this.View3D.Canvas).Transform(screenPoint);

			// rotate to 3d coordinates
			Point3D? dataPt = this.View3D.PointToData(pt);

			// return new point as Point4D may have extra properties such as color etc.
			if (dataPt != null)
			{
				Point3D p = dataPt.Value;
				// Builds a fresh Point3D so callers get only X, Y and Z.
				return new Point3D(p.X, p.Y, p.Z);
			}

			return null;
		}

		/// <summary>
		/// Identifies the <see cref="Elevation"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ElevationProperty =
			DependencyProperty.Register("Elevation", typeof(double), typeof(C1Chart3D),
				new PropertyMetadata(150.0, new PropertyChangedCallback(OnRotationChanged)));

		/// <summary>
		/// Identifies the <see cref="Azimuth"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty AzimuthProperty =
			DependencyProperty.Register("Azimuth", typeof(double), typeof(C1Chart3D),
				new PropertyMetadata(30.0, new PropertyChangedCallback(OnRotationChanged)));

		/// <summary>
		/// Identifies the <see cref="AxisX"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty AxisXProperty =
			DependencyProperty.Register("AxisX", typeof(Axis3D), typeof(C1Chart3D),
				new PropertyMetadata(new PropertyChangedCallback(OnAxisXChanged)));

		/// <summary>
		/// Identifies the <see cref="AxisY"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty AxisYProperty =
			DependencyProperty.Register("AxisY", typeof(Axis3D), typeof(C1Chart3D),
				new PropertyMetadata(new PropertyChangedCallback(OnAxisYChanged)));

		/// <summary>
		/// Identifies the <see cref="AxisZ"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty AxisZProperty =
			DependencyProperty.Register("AxisZ", typeof(Axis3D), typeof(C1Chart3D),
				new PropertyMetadata(new PropertyChangedCallback(OnAxisZChanged)));

		/// <summary>
		/// Identifies the <see cref="ColorPalette"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ColorPaletteProperty =
			DependencyProperty.Register("ColorPalette", typeof(IList<Color>), typeof(C1Chart3D),
				new PropertyMetadata(null, new PropertyChangedCallback(OnChartTypeChanged)));

		/// <summary>
		/// Identifies the <see cref="ChartType"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ChartTypeProperty =
			DependencyProperty.Register("ChartType", typeof(Chart3DType), typeof(C1Chart3D),
				new PropertyMetadata(Chart3DType.Surface, new PropertyChangedCallback(OnChartTypeChanged)));

		/// <summary>
		/// Identifies the <see cref="SurfaceMeshAppearance"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty SurfaceMeshAppearanceProperty =
			DependencyProperty.Register("SurfaceMeshAppearance", typeof(SurfaceMeshAppearance), typeof(C1Chart3D),
				new PropertyMetadata(FennoRa.Chart3D.SurfaceMeshAppearance.XY, new PropertyChangedCallback(OnChartTypeChanged)));

		/// <summary>
		/// Identifies the <see cref="ContourLevelsCount"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ContourLevelsCountProperty =
			DependencyProperty.Register("ContourLevelsCount", typeof(int), typeof(C1Chart3D),
				new PropertyMetadata(10, new PropertyChangedCallback(OnContourLevelsCountChanged)));

		/// <summary>
		/// Identifies the <see cref="XScale"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty XScaleProperty =
			DependencyProperty.Register("XScale", typeof(double), typeof(C1Chart3D),
				new PropertyMetadata(1.0, new PropertyChangedCallback(OnRotationChanged)));

		/// <summary>
		/// Identifies the <see cref="YScale"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty YScaleProperty =
			DependencyProperty.Register("YScale", typeof(double), typeof(C1Chart3D),
				new PropertyMetadata(1.0, new PropertyChangedCallback(OnRotationChanged)));

		/// <summary>
		/// Identifies the <see cref="Legend"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty LegendProperty =
			DependencyProperty.Register("Legend", typeof(C1Chart3DLegend), typeof(C1Chart3D),
				new PropertyMetadata(null, new PropertyChangedCallback(OnLegendChanged)));

		/// <summary>
		/// Identifies the <see cref="PlotFill"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty PlotFillProperty =
			DependencyProperty.Register("PlotFill", typeof(Brush), typeof(C1Chart3D),
				new PropertyMetadata(null, new PropertyChangedCallback(OnChartTypeChanged)));

		/// <summary>
		/// Identifies the <see cref="CeilAppearance"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty CeilAppearanceProperty =
			DependencyProperty.Register("CeilAppearance", typeof(PlaneAppearance), typeof(C1Chart3D),
				new PropertyMetadata(PlaneAppearance.None, new PropertyChangedCallback(OnChartTypeChanged)));

		/// <summary>
		/// Identifies the <see cref="FloorAppearance"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty FloorAppearanceProperty =
			DependencyProperty.Register("FloorAppearance", typeof(PlaneAppearance), typeof(C1Chart3D),
				new PropertyMetadata(PlaneAppearance.None, new PropertyChangedCallback(OnChartTypeChanged)));
	}
}
