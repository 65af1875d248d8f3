using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;

#if FENNORA
namespace FennoRa.Gauge
#else
namespace C1.Phone.Gauge
#endif
{
	/// <summary>
	/// Describes an object that visually represents a range of values in the
	/// gauge by drawing a band.
	/// </summary>
	[System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Always)]
	public abstract class C1GaugeDecorator : DependencyObject
	{
		/// <summary>
		/// Identifies the From dependency property.
		/// </summary>
		public static readonly DependencyProperty FromProperty = DependencyProperty.Register("From", typeof(double), typeof(C1GaugeDecorator), new PropertyMetadata( double.NaN, OnFromPropertyChanged));

		/// <summary>
		/// Identifies the To dependency property.
		/// </summary>
		public static readonly DependencyProperty ToProperty = DependencyProperty.Register("To", typeof(double), typeof(C1GaugeDecorator), new PropertyMetadata(double.NaN, OnToPropertyChanged));

		/// <summary>
		/// Identifies the Opacity dependency property.
		/// </summary>
		public static readonly DependencyProperty OpacityProperty = DependencyProperty.Register("Opacity", typeof(double), typeof(C1GaugeDecorator), new PropertyMetadata(1.0, OnOpacityPropertyChanged));

		/// <summary>
		/// Identifies the OpacityMask dependency property.
		/// </summary>
		public static readonly DependencyProperty OpacityMaskProperty = DependencyProperty.Register("OpacityMask", typeof(Brush), typeof(C1GaugeDecorator), new PropertyMetadata(OnOpacityMaskPropertyChanged));

		/// <summary>
		/// Identifies the Visibility dependency property.
		/// </summary>
		public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register("Visibility", typeof(Visibility), typeof(C1GaugeDecorator), new PropertyMetadata(Visibility.Visible, OnVisibilityPropertyChanged));

		/// <summary>
		/// Identifies the Location dependency property.
		/// </summary>
		public static readonly DependencyProperty LocationProperty = DependencyProperty.Register("Location", typeof(double), typeof(C1GaugeDecorator), new PropertyMetadata(double.NaN, OnLocationPropertyChanged));

		/// <summary>
		/// This maps each shown value to its presenter, so repeated values reuse one visual. The
		/// keys are exact doubles, so near-equal values make separate entries.
		/// </summary>
		private Dictionary<double, ContentPresenter> _cache = new Dictionary<double, ContentPresenter>();
		
		private GaugeDrawingContext _context;
		private Canvas _canvas;

		/// <summary>
		///     ToProperty Property changed handler. 
		/// </summary>
		/// <param name="oldValue">Old Value.</param>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1801")]
		private void OnToChanged(double oldValue)
		{
			UpdateLayout(UpdateLayoutReason.DefinitionChanged);
		}

		/// <summary>
		///     FromProperty Property changed handler.
		/// </summary>
		/// <param name="oldValue">Old Value.</param>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1801")]
		private void OnFromChanged(double oldValue)
		{
			UpdateLayout(UpdateLayoutReason.DefinitionChanged);
		}

		/// <summary>
		///     VisibilityProperty Property changed handler.
		/// </summary>
		/// <param name="oldValue">Old Value.</param>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1801")]
		private void OnVisibilityChanged(Visibility oldValue)
		{
			UpdateLayout(UpdateLayoutReason.DefinitionChanged);
		}

		/// <summary>
		///     OpacityMaskProperty Property changed handler.
		/// </summary>
		/// <param name="oldValue">Old Value.</param>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1801")]
		private void OnOpacityMaskChanged(Brush oldValue)
		{
			UpdateLayout(UpdateLayoutReason.AppearanceChanged);
		}

		/// <summary>
		///     OpacityProperty Property changed handler.
		/// </summary>
		/// <param name="oldValue">Old Value.</param>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1801")]
		private void OnOpacityChanged(double oldValue)
		{
			UpdateLayout(UpdateLayoutReason.AppearanceChanged);
		}

		/// <summary>
		///		LocationProperty Property changed handler. 
		/// </summary>
		/// <param name="oldValue">Old Value.</param>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1801")]
		private void OnLocationChanged(double oldValue)
		{
			UpdateLayout(UpdateLayoutReason.DefinitionChanged);
		}

		/// <summary>
		/// Gets a value indicating the From value of the decorator normalized (reset <see cref="double.NaN"/> value
		/// is changed to minimum of the gauge).
		/// </summary>
		/// <value>The From value of the decorator.</value>
		protected double CalculatedFrom { get; set; }

		/// <summary>
		/// Gets a value indicating the To value of the decorator normalized (reset <see cref="double.NaN"/> value
		/// is changed to maximium of the gauge).
		/// </summary>
		/// <value>The To value of the decorator.</value>
		protected double CalculatedTo { get; set; }

		/// <summary>
		/// Gets a value indicating the Location value of the decorator normalized (reset <see cref="double.NaN"/> value
		/// is changed to <see cref="Location"/> value).
		/// </summary>
		/// <value>The location value of the decorator.</value>
		protected double CalculatedLocation { get; set; }

		/// <summary>
		/// Gets a value indicating if the decorator is currently (re)setting the context.
		/// </summary>
		/// <value><c>true</c> if the decorator is currently (re)setting the context; otherwise, <c>false</c>.</value>
		internal bool IsResetting { get; set; }

		/// <summary>
		/// Gets a value indicating if the decorator is currently updating itself internally.
		/// </summary>
		/// <value><c>true</c> if the decorator is currently updating itself internally; otherwise, <c>false</c>.</value>
		internal bool IsInternalSetting { get; set; }

		/// <summary>
		/// Gets or sets a value indicating if the decorator is a repeater.
		/// </summary>
		/// <value><c>true</c> if the decorator is a repeater; otherwise, <c>false</c>.</value>
		protected bool IsRepeater { get; set; }

		/// <summary>
		/// Gets or sets the drawing context the decorator belongs to.
		/// </summary>
		internal GaugeDrawingContext Context
		{
			get { return _context; }
			set
			{
				// OnContextChanged runs before the cached presenters are taken off the old
				// context. Subclasses therefore see the old context with their visuals still in
				// it.
				var oldValue = _context;
				var oldPresenters = new List<ContentPresenter>(_cache.Values);
				_cache.Clear();
				_context = value;
				OnContextChanged(oldValue);
				if (oldValue != null)
				{
					// The cache is cleared before the change, so the new context gets fresh
					// presenters while the old ones are removed from the old context.
					foreach (var pres in oldPresenters)
					{
						oldValue.RemoveElement(pres);
					}
				}
			}
		}

		/// <summary>
		/// Gets a canvas instance that will be used as the container to reuse Canvas instances.
		/// </summary>
		internal Canvas Canvas
		{
			get
			{
				// The canvas is created lazily on first use and then kept for the decorator's
				// lifetime.
				if (_canvas == null)
				{
					_canvas = new Canvas();
				}
				return _canvas;
			}
		}

		/// <summary>
		/// Called after the Context property changes.
		/// </summary>
		/// <param name="oldValue">The old value of the Context property.</param>
		protected virtual void OnContextChanged(GaugeDrawingContext oldValue)
		{
			if (oldValue != null)
			{
				// The handler is detached from the old context, so a decorator moved between
				// gauges reacts only to the current one.
				oldValue.LayoutChanged -= gauge_LayoutChanged;
				if (IsRepeater)
				{
					// The repeater manager is looked up in the old context because each context
					// keeps its own manager per decorator type.
					GetRepeaterManager(oldValue).RemoveDecorator(oldValue, this);
				}
			}
			if (Context != null)
			{
				// The layout is brought up to date before subscribing, so the first LayoutChanged
				// finds the calculated values already set.
				UpdateLayout(UpdateLayoutReason.DefinitionChanged);
				Context.LayoutChanged += gauge_LayoutChanged;
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="double"/> value indicating the starting
		/// value of the decorator.
		/// </summary>
		/// <value>The starting value of the decorator in the range from minimum
		/// to maximum <see cref="C1Gauge"/> values.</value>
		public double From
		{
			get { return (double)GetValue(FromProperty); }
			set { SetValue(FromProperty, value); }
		}

		/// <summary>
		///     FromProperty property changed handler.
		/// </summary>
		/// <param name="d">C1GaugeDecorator that changed its From.</param>
		/// <param name="e">Event arguments.</param>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "newValue")]
		private static void OnFromPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1GaugeDecorator source = d as C1GaugeDecorator;
			double newValue = (double)e.NewValue;
			double oldValue = (double)e.OldValue;
			// The cast is not checked, so d is assumed to be a C1GaugeDecorator.
			source.OnFromChanged(oldValue);
		}

		/// <summary>
		/// Gets or sets the <see cref="double"/> value indicating the ending
		/// value of the decorator.
		/// </summary>
		/// <value>The ending value of the decorator in the range from minimum
		/// to maximum <see cref="C1Gauge"/> values.</value>
		public double To
		{
			get { return (double)GetValue(ToProperty); }
			set { SetValue(ToProperty, value); }
		}

		/// <summary>
		///     ToProperty property changed handler.
		/// </summary>
		/// <param name="d">C1GaugeDecorator that changed its To.</param>
		/// <param name="e">Event arguments.</param>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "newValue")]
		private static void OnToPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1GaugeDecorator source = d as C1GaugeDecorator;
			double newValue = (double)e.NewValue;
			double oldValue = (double)e.OldValue;
			source.OnToChanged(oldValue);
		}

		/// <summary>
		///     Gets or sets the transparency of the decorator.
		/// </summary>
		/// <value>The transparency of the decorator.</value>
		public double Opacity
		{
			get { return (double)GetValue(OpacityProperty); }
			set { SetValue(OpacityProperty, value); }
		}

		/// <summary>
		///     OpacityProperty property changed handler.
		/// </summary>
		/// <param name="d">C1GaugeDecorator that changed its Opacity.</param>
		/// <param name="e">Event arguments.</param>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "newValue")]
		private static void OnOpacityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1GaugeDecorator source = d as C1GaugeDecorator;
			double newValue = (double)e.NewValue;
			double oldValue = (double)e.OldValue;
			source.OnOpacityChanged(oldValue);
		}

		/// <summary>
		///     Gets or sets an opacity mask, as a <see cref="Brush"/> implementation, for this decorator.
		/// </summary>
		/// <value>The Opacity mask for the decorator.</value>
		public Brush OpacityMask
		{
			get { return (Brush)GetValue(OpacityMaskProperty); }
			set { SetValue(OpacityMaskProperty, value); }
		}

		/// <summary>
		///     OpacityMaskProperty property changed handler.
		/// </summary>
		/// <param name="d">C1GaugeDecorator that changed its OpacityMask.</param>
		/// <param name="e">Event arguments.</param>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "newValue")]
		private static void OnOpacityMaskPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1GaugeDecorator source = d as C1GaugeDecorator;
			Brush newValue = (Brush)e.NewValue;
			Brush oldValue = (Brush)e.OldValue;
			source.OnOpacityMaskChanged(oldValue);
		}

		/// <summary>
		///     Gets or sets the visibility of the decorator.
		/// </summary>
		/// <value>The visibility of the decorator.</value>
		public Visibility Visibility
		{
			get { return (Visibility)GetValue(VisibilityProperty); }
			set { SetValue(VisibilityProperty, value); }
		}

		/// <summary>
		///     VisibilityProperty property changed handler.
		/// </summary>
		/// <param name="d">C1GaugeDecorator that changed its Visibility.</param>
		/// <param name="e">Event arguments.</param>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "newValue")]
		private static void OnVisibilityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1GaugeDecorator source = d as C1GaugeDecorator;
			Visibility newValue = (Visibility)e.NewValue;
			Visibility oldValue = (Visibility)e.OldValue;
			source.OnVisibilityChanged(oldValue);
		}

		/// <summary>
		///     Gets or sets the location of the decorator.
		/// </summary>
		/// <value>The Location of the decorator.</value>
		public double Location
		{
			get { return (double)GetValue(LocationProperty); }
			set { SetValue(LocationProperty, value); }
		}

		/// <summary>
		///     LocationProperty property changed handler.
		/// </summary>
		/// <param name="d">C1GaugeDecorator that changed its Location.</param>
		/// <param name="e">Event arguments.</param>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "newValue")]
		private static void OnLocationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1GaugeDecorator source = d as C1GaugeDecorator;
			double newValue = (double)e.NewValue;
			double oldValue = (double)e.OldValue;
			source.OnLocationChanged(oldValue);
		}

		void gauge_LayoutChanged(object sender, GaugeLayoutChangedEventArgs e)
		{
			// IsResetting marks that this update came from the gauge's layout change rather than
			// from a property change.
			IsResetting = true;
			UpdateLayout(UpdateLayoutReason.DefinitionChanged);
			IsResetting = false;
		}

		/// <summary>
		/// Updates the layout of the decorator.
		/// </summary>
		/// <param name="reason">The <see cref="UpdateLayoutReason"/> indicating the type of update.</param>
		protected internal virtual void UpdateLayout(UpdateLayoutReason reason)
		{
			// This skips re-entrant updates caused while GetPresenter adds an element to the
			// context.
			if (IsInternalSetting) return;

			// A decorator outside a gauge has no bounds to resolve against, so nothing is
			// computed.
			if (Context == null)
			{
				return;
			}

			// The calculated values must be current before the repeater manager reads them.
			UpdateCalculatedValues();

			if (IsRepeater)
			{
				GetRepeaterManager(Context).OnDecoratorChanged(Context, this, reason);
			}
		}

		/// <summary>
		/// Updates calculated values (logical position normalized) of the decorator.
		/// </summary>
		protected virtual void UpdateCalculatedValues()
		{
			CalculatedFrom = From;
			// A NaN From means the decorator starts at the gauge minimum.
			if (Double.IsNaN(CalculatedFrom))
			{
				CalculatedFrom = Context.Gauge.Minimum;
			}
			CalculatedTo = To;
			// A NaN To means the decorator ends at the gauge maximum.
			if (Double.IsNaN(CalculatedTo))
			{
				CalculatedTo = Context.Gauge.Maximum;
			}
			CalculatedLocation = Location;
			// A NaN or out-of-bounds Location falls back to the gauge default instead of being
			// clamped.
			if (!IsSafeLocation(CalculatedLocation))
			{
				CalculatedLocation = Context.Gauge.DefaultDecoratorLocation;
			}
		}

		/// <summary>
		/// Determines whether the specified location is "physical", i.e. is not <see cref="Double.NaN"/>,
		/// and is in the range of [<see cref="C1GaugeDimension.MinLocation"/> ,
		/// <see cref="C1GaugeDimension.MaxLocation"/>].
		/// </summary>
		/// <returns>
		/// <c>true</c> if the specified location is safe; otherwise, <c>false</c>.
		/// </returns>
		/// <param name="location">The location to verify.</param>
		protected bool IsSafeLocation(double location)
		{
			if (!Double.IsNaN(location))
			{
				// This tests CalculatedLocation rather than the argument, so the method is only
				// correct while the two hold the same value, as in UpdateCalculatedValues.
				if (CalculatedLocation >= Context.Gauge.LogicalBounds.MinLocation
					&& CalculatedLocation <= Context.Gauge.LogicalBounds.MaxLocation)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Casts the specified location value to a "physical" value from range of
		/// [<see cref="C1GaugeDimension.MinLocation"/> , <see cref="C1GaugeDimension.MaxLocation"/>].
		/// </summary>
		/// <returns>
		/// A "physical" value.
		/// </returns>
		/// <param name="location">The location to cast.</param>
		protected double ToSafeLocation(double location)
		{
			var bounds = Context.Gauge.LogicalBounds;
			// This clamps into the bounds. For example, with bounds [0, 1], 1.3 gives 1 and -0.2
			// gives 0.
			return Math.Max(bounds.MinLocation, Math.Min(location, Context.Gauge.LogicalBounds.MaxLocation));
		}

		/// <summary>
		/// Gets a <see cref="T:DecoratorRepeaterManager"/> instance associated with the specified <see cref="GaugeDrawingContext"/>.
		/// </summary>
		/// <returns>A <see cref="T:DecoratorRepeaterManager"/> instance.</returns>
		/// <param name="context">A <see cref="GaugeDrawingContext"/> instance.</param>
		private DecoratorRepeaterManager GetRepeaterManager(GaugeDrawingContext context)
		{
			// The key is the concrete type's full name, so all decorators of one type in a context
			// share one manager, and different types get separate ones.
			var key = this.GetType().FullName;
			DecoratorRepeaterManager result;
			if (!context.ContainsCustomData(key))
			{
				result = new DecoratorRepeaterManager();
				context.AddCustomData(key, result);
			}
			else
			{
				result = context.GetCustomData<DecoratorRepeaterManager>(key);
			}
			return result;
		}

		/// <summary>
		/// Gets the list of values in the full range of Minimum to Maximum values of the <see cref="C1Gauge"/>
		/// for which the <see cref="C1GaugeDecorator"/> should be shown.
		/// </summary>
		/// <value>The list of values for which the decorator should be shown.</value>
		protected internal virtual IList<double> RepeaterValues
		{
			// A new, empty list is returned each time, so a decorator that does not override this
			// shows no repeated values.
			get { return new List<double>(); }
		}

		/// <summary>
		/// Determines whether the decorator associated with the specified value is visible and can
		/// be shown.
		/// </summary>
		/// <returns>
		///   <c>true</c> if the decorator associated with the specified value is visible and can
		///   be shown; otherwise, <c>false</c>.
		/// </returns>
		/// <param name="value">The value to check.</param>
		protected internal virtual bool IsVisible(double value)
		{
			// This depends only on Visibility, and value is ignored at this level.
			return Visibility.ToBool();
		}

		/// <summary>
		/// Shows the visual associated with the specified value.
		/// </summary>
		/// <param name="context">The <see cref="GaugeDrawingContext"/> instance for which the decorator should show its visual.</param>
		/// <param name="value">The value to show.</param>
		protected internal virtual void ShowVisual(GaugeDrawingContext context, double value)
		{
		}

		protected internal virtual void HideVisual(GaugeDrawingContext context, double value)
		{
			// Values that were never shown are ignored, so hiding twice does nothing.
			if (_cache.ContainsKey(value))
			{
				context.RemoveElement(_cache[value]);
				_cache.Remove(value);
			}
		}

		/// <summary>
		/// This returns one presenter per value, creating it and adding it to the context only on
		/// first request.
		/// </summary>
		protected ContentPresenter GetPresenter(GaugeDrawingContext context, double value)
		{
			ContentPresenter result;
			if (!_cache.ContainsKey(value))
			{
				result = new ContentPresenter();
				// An empty TransformGroup is set so that callers can append transforms to it.
				result.RenderTransform = new TransformGroup();
				// Adding to the context may raise layout events that reach UpdateLayout. The flag
				// makes those calls return at once. If AddElement throws, the flag stays set.
				this.IsInternalSetting = true;
				// The Tag links the visual back to its owning decorator.
				result.Tag = this;
				context.AddElement(result);
				this.IsInternalSetting = false;
				_cache.Add(value, result);
			}
			else
			{
				result = _cache[value];
			}
			return result;
		}
	}
}
