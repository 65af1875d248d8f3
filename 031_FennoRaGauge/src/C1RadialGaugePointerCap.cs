using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Data;

#if FENNORA
namespace FennoRa.Gauge
#else
namespace C1.Phone.Gauge
#endif
{
	/// <summary>
	/// Represents the cap that appears in the center of the C1RadialGauge.
	/// </summary>
	[TemplatePart(Name = C1RadialGaugePointerCap.RootElementName, Type = typeof(FrameworkElement))]
	public class C1RadialGaugePointerCap : Control
	{
		/// <summary>
		/// Identifies the Location dependency property.
		/// </summary>
		public static readonly DependencyProperty LocationProperty = DependencyProperty.Register("Location", typeof(Point), typeof(C1RadialGaugePointerCap), new PropertyMetadata(new Point(), OnLocationPropertyChanged));

		/// <summary>
		/// Identifies the CapSize dependency property.
		/// </summary>
		public static readonly DependencyProperty CapSizeProperty = DependencyProperty.Register("CapSize", typeof(Size), typeof(C1RadialGaugePointerCap), new PropertyMetadata(Size.Empty, OnCapSizePropertyChanged));

		/// <summary>
		/// Identifies the StrokeThickness dependency property.
		/// </summary>
		public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register("StrokeThickness", typeof(double), typeof(C1RadialGaugePointerCap), new PropertyMetadata(0d, OnStrokeThicknessPropertyChanged));

		/// <summary>
		/// This is the name the template must give its root part. MeasureOverride, ArrangeOverride
		/// and OnApplyTemplate all look it up.
		/// </summary>
		internal const string RootElementName = "Root";

		internal FrameworkElement _elementRoot;

		/// <summary>
		/// The root is looked up again on every access rather than read from _elementRoot, so this
		/// is null until a template is applied.
		/// </summary>
		internal UIElement MyContent
		{
			get { return (UIElement)GetTemplateChild(RootElementName); }
		}


		/// <summary>
		/// When the root is an Ellipse and the template has a "backBrush" builder, the fill is
		/// bound to that builder's Output. Other root types keep their own fill.
		/// </summary>
		private void OnAfterApplyTemplate()
		{
			var brush = GetTemplateChild("backBrush") as C1BrushBuilder;
			var circle = GetTemplateChild(RootElementName) as Ellipse;
			if (circle != null && brush != null)
			{
				var anBrush = new Binding();
				anBrush.Path = new PropertyPath("Output");
				anBrush.Source = brush;
				circle.SetBinding(Shape.FillProperty, anBrush);
			}
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1801")]
		private void OnStrokeThicknessChanged(double oldValue)
		{
			// StrokeThickness itself is not used in layout here; the change only triggers a new
			// measure.
			this.InvalidateMeasure();
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1801")]
		private void OnCapSizeChanged(Size oldValue)
		{
			this.InvalidateMeasure();
		}
		/// <summary>
		///		LocationProperty Property changed handler. 
		/// </summary>
		/// <param name="oldValue">Old Value.</param>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1801")]
		private void OnLocationChanged(Point oldValue)
		{
			this.InvalidateMeasure();
		}

		/// <summary>
		/// Invoked when the application code or internal processes (such
		/// as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.MeasureOverride(System.Windows.Size)"/>. In simplest
		/// terms, this means the method is called to determine the desired
		/// size of a control. 
		/// </summary>
		/// <param name="availableSize">The available size that was given by a
		/// layout system. Size may be assigned infinity if a layout system
		/// is having its parent element wrap its size. Infinity is also
		/// commonplace when layout measuring happens in a scrolling stack
		/// panel.</param>
		/// <returns>
		/// Size that represents the desired size of the control, as needed
		/// for layout. Return a Size from a call to ArrangeOverride to
		/// ensure proper arrange layout.
		/// </returns>
		protected override Size MeasureOverride(Size availableSize)
		{
			// An unbounded length cannot be scaled, so the cap asks for no space when both sides are unbounded.
			if (double.IsPositiveInfinity(availableSize.Height)
				&& double.IsPositiveInfinity( availableSize.Width ) )
			{
				return new Size(0, 0);
			}

			UIElement content = this.MyContent;

			if (content != null)
			{
				// The shorter side is used so the cap keeps the aspect set by CapSize whatever the
				// host's proportions. For example, 300x200 with CapSize 0.1x0.1 gives 20x20.
				double actualLength = Math.Min(availableSize.Width, availableSize.Height);

				// The default CapSize is Size.Empty, which is 0 is not assumed here; negative
				// factors clamp to zero.
				Size itemSize = new Size(actualLength * Math.Max(0, CapSize.Width), actualLength * Math.Max(0, CapSize.Height)); 
				content.Measure(itemSize);

				return content.DesiredSize;
			}

			return new Size(0, 0);
		}

		/// <summary>
		/// LocationProperty property changed handler.
		/// </summary>
		/// <param name="d">C1RadialGaugePointerCap that changed its Location.</param>
		/// <param name="e">Event arguments.</param>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "newValue")]
		private static void OnLocationPropertyChanged(DependencyObject d,	DependencyPropertyChangedEventArgs e)
		{
			C1RadialGaugePointerCap source = d as C1RadialGaugePointerCap;
			Point newValue = (Point)e.NewValue;
			Point oldValue = (Point)e.OldValue;
			// The cast is not checked, so the handler assumes d is always a
			// C1RadialGaugePointerCap.
			source.OnLocationChanged(oldValue);
		}

		/// <summary>When overridden in a derived class, positions child elements and determines a size for a <see cref="T:System.Windows.FrameworkElement"/> derived class.</summary>
		/// <returns>The actual size that is used after the element is arranged in layout.</returns>
		/// <param name="finalSize">The final area within the parent that this object should use to arrange itself and its children.</param>
		protected override Size ArrangeOverride(Size finalSize)
		{
			// Relative placement needs a finite size, so an infinite size arranges nothing.
			if (double.IsPositiveInfinity(finalSize.Width)
				|| double.IsPositiveInfinity(finalSize.Height))
			{
				return new Size();
			}

			UIElement content = this.MyContent;

			if (content != null)
			{
				// This must match the MeasureOverride sizing so that the measured and arranged
				// sizes agree.
				double actualLength = Math.Min(finalSize.Width, finalSize.Height);

				Size itemSize = new Size(actualLength * Math.Max(0, CapSize.Width), actualLength * Math.Max(0, CapSize.Height)); 
				
				// Unlike the pointer, the cap is centred on Location in both axes. For example,
				// 200x200, Location (0.5, 0.5) and a 20x20 cap give a top-left of (90, 90).
				Point arrangePosition = new Point (
						finalSize.Width * Location.X - itemSize.Width/2, 
						finalSize.Height * Location.Y - itemSize.Height/2);

				Rect arrangeRect = new Rect( arrangePosition, itemSize );
				content.Arrange( arrangeRect );
			}

			return finalSize;
		}

		/// <summary>Gets or sets the relative location of the cap center.</summary>
		/// <returns>The relative location of the cap center.</returns>
		public Point Location
		{
			get
			{
				return (Point)GetValue( LocationProperty );
			}
			set
			{
				SetValue( LocationProperty, value );
			}
		}

		/// <summary>Gets or sets the size of the cap.</summary>
		/// <returns>The cap size.</returns>
		public Size CapSize
		{
			get
			{
				return (Size)GetValue( CapSizeProperty );
			}
			set
			{
				SetValue( CapSizeProperty, value );
			}
		}

		/// <summary>
		/// CapSizeProperty property changed handler.
		/// </summary>
		/// <param name="d">C1RadialGaugePointerCap that changed its CapSize.</param>
		/// <param name="e">Event arguments.</param>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "newValue")]
		private static void OnCapSizePropertyChanged(DependencyObject d,	DependencyPropertyChangedEventArgs e)
		{
			C1RadialGaugePointerCap source = d as C1RadialGaugePointerCap;
			Size newValue = (Size)e.NewValue;
			Size oldValue = (Size)e.OldValue;
			source.OnCapSizeChanged(oldValue);
		}

		/// <summary>Gets or sets stroke thickness of cap.</summary>
		/// <returns>The thickness of stroke.</returns>
		public double StrokeThickness
		{
			get
			{
				return (double)GetValue( StrokeThicknessProperty );
			}
			set
			{
				SetValue( StrokeThicknessProperty, value );
			}
		}

		/// <summary>
		/// StrokeThicknessProperty property changed handler.
		/// </summary>
		/// <param name="d">C1RadialGaugePointerCap that changed its StrokeThickness.</param>
		/// <param name="e">Event arguments.</param>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "newValue")]
		private static void OnStrokeThicknessPropertyChanged(DependencyObject d,	DependencyPropertyChangedEventArgs e)
		{
			C1RadialGaugePointerCap source = d as C1RadialGaugePointerCap;
			double newValue = (double)e.NewValue;
			double oldValue = (double)e.OldValue;
			source.OnStrokeThicknessChanged(oldValue);
		}
		/// <summary>
		/// Default constructor.
		/// </summary>
		public C1RadialGaugePointerCap()
		{
			this.DefaultStyleKey = typeof(C1RadialGaugePointerCap);
		}

	   /// <summary>When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.</summary>
	   public override void OnApplyTemplate()
	   {
		  // Lookup helpers append their messages here, and an empty string means every required
		  // part was found.
		  string errors = string.Empty;

		  base.OnApplyTemplate();

		  // The root is marked as required, so a template without "Root" fills errors.
		  this._elementRoot = this.GetTemplateChild<FrameworkElement>(RootElementName, true, ref errors);

		  if (!string.IsNullOrEmpty(errors))
		  {
			 // When no template is set, a missing part is not an error and the method returns
			 // quietly.
			 if (this.Template == null)
			 {
				return;
			 }

			 // At design time, errors are ignored so the designer can still show the control. At
			 // run time, an incomplete template throws.
			 if (!PlatformIndependent.IsInDesignMode(this))
			 {
				throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Template cannot be applied to C1RadialGaugePointerCap.\nDetails: {0}", new object[] { errors }));
			 }
		  }
		  else
		  {
			 // The brush binding is done only when the template passed verification.
			 this.OnAfterApplyTemplate();
		  }
	   }


	   #region Template Children Retrieval

	   private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
	   {
		  var templateChild = base.GetTemplateChild(childName);
		  // VerifyTemplateChild records into errors, which OnApplyTemplate checks afterwards.
		  ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, templateChild, required, ref errors);
		  return templateChild as T;
	   }

	   private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
	   {
		  // Resources are read from the given root, so root must not be null.
		  var child = root.Resources[resourceName];
		  ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, child, required, ref errors);
		  return child as T;
	   }

	   private static System.Windows.Media.Animation.Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
	   {
		  return GetTemplateChildResource<System.Windows.Media.Animation.Storyboard>(root, resourceName, required, ref errors);
	   }

	   #endregion Template Children Retrieval



	}
}
