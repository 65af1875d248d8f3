using System;
using System.Windows;
using System.Windows.Controls;

#if FENNORA
namespace FennoRa.Gauge
#else
namespace C1.Phone.Gauge
#endif
{
	/// <summary>
	/// Represents the incremental line associated with a radial gauge.
	/// </summary>
	public class C1RadialGaugePointer : C1GaugePointer
	{
		/// <summary>
		/// Identifies the Location dependency property.
		/// </summary>
		public static readonly DependencyProperty LocationProperty = DependencyProperty.Register("Location", typeof(Point), typeof(C1RadialGaugePointer), new PropertyMetadata(new Point(), OnLocationPropertyChanged));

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
			UIElement content = this.MyContent;

			if (content != null)
			{
				// PointerWidth and PointerLength are fractions of the available size, and
				// negatives clamp to zero. For example, 200x200 available with width 0.05 and
				// length 0.4 gives 10x80.
				Size itemSize = new Size(availableSize.Width * Math.Max(0, PointerWidth), availableSize.Height * Math.Max(0, PointerLength));
				content.Measure( itemSize );
				// The desired size comes from the content alone, so the pointer asks for no more
				// room than its template root needs.
				return content.DesiredSize;
			}

			// With no template content, the pointer takes no space.
			return new Size();
		}
		/// <summary>
		///		LocationProperty Property changed handler. 
		/// </summary>
		/// <param name="oldValue">Old Value.</param>
		private void OnLocationChanged(Point oldValue)
		{
			// Location feeds only ArrangeOverride, but invalidating measure also queues a new
			// arrange.
			this.InvalidateMeasure();
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "newValue")]
		private static void OnLocationPropertyChanged(DependencyObject d,	DependencyPropertyChangedEventArgs e)
		{
			C1RadialGaugePointer source = d as C1RadialGaugePointer;
			Point newValue = (Point)e.NewValue;
			Point oldValue = (Point)e.OldValue;
			// The cast is not checked, so this handler assumes the property is registered only on
			// C1RadialGaugePointer and subclasses.
			source.OnLocationChanged(oldValue);
		}

		/// <summary>
		/// When overridden in a derived class, positions child elements and
		/// determines a size for a <see cref="T:System.Windows.FrameworkElement"/>
		/// derived class. 
		/// </summary>
		/// <param name="finalSize">The final area within the parent that
		/// this object should use to arrange itself and its children.</param>
		/// <returns>
		/// The actual size that is used after the element is arranged in
		/// layout.
		/// </returns>
		protected override Size ArrangeOverride(Size finalSize)
		{
			// An infinite final size cannot be scaled by relative fractions, so nothing is
			// arranged and a zero size is returned.
			if (double.IsPositiveInfinity(finalSize.Width)
				|| double.IsPositiveInfinity(finalSize.Height))
			{
				return new Size();
			}

			UIElement content = this.MyContent;

			if (content != null)
			{			
				// The same fractions as in MeasureOverride are used, so the arranged size matches
				// the measured size for the same input.
				Size itemSize = new Size(finalSize.Width * Math.Max(0, PointerWidth), finalSize.Height * Math.Max(0, PointerLength));
				
				// The pointer is centred horizontally on Location.X. Its top sits PointerLength
				// plus Offset above Location.Y, all as fractions of the height. For example, a
				// height of 200, Location.Y 0.5, length 0.4 and Offset 0 gives a top of
				// 200*(0.5-0.4-0) = 20, so the bottom ends at 100.
				Point arrangePosition = new Point (
						finalSize.Width * Location.X - itemSize.Width/2, 
						finalSize.Height * (Location.Y - PointerLength - Offset));

				Rect arrangeRect = new Rect( arrangePosition, itemSize );
				content.Arrange( arrangeRect );
			}

			// The full final size is claimed even when the content is smaller.
			return finalSize;
		}

		/// <summary>
		/// Gets or sets the relative location of the pointer.
		/// </summary>
		/// <value>The relative location of the pointer.</value>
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

		/// <summary>
		/// Default Constructor
		/// </summary>
		public C1RadialGaugePointer()
		{
			// This lookup key picks the default template for this type; subclasses replace it with
			// their own.
			this.DefaultStyleKey = typeof(C1RadialGaugePointer);
		}
	}
}
