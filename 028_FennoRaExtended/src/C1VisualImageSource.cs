using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

#if PHONE
namespace C1.Phone.Extended
#else
namespace FennoRa.Extended
#endif
{
	/// <summary>
	/// Represents an image source that is backed by a live visual tree.
	/// </summary>
	public class C1VisualImageSource : FrameworkElement
	{
		/// <summary>
		/// Identifies the <see cref="Element"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ElementProperty =
			DependencyProperty.Register("Element", typeof(FrameworkElement), typeof(C1VisualImageSource),
				new PropertyMetadata((d, e) => {
					var source = d as C1VisualImageSource;
					FrameworkElement oldValue = (FrameworkElement)e.OldValue;
					source.OnElementChanged(oldValue); 
				}));

		/// <summary>
		/// Identifies the <see cref="AutoUpdate"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty AutoUpdateProperty =
			DependencyProperty.Register("AutoUpdate", typeof(bool), typeof(C1VisualImageSource), 
				new PropertyMetadata(true, (d, e) => {
					var source = d as C1VisualImageSource;
					bool oldValue = (bool)e.OldValue;
						source.OnAutoUpdateChanged(oldValue);
				}));

		/// <summary>
		/// Provides a method to transform an element into a bitmap.
		/// </summary>
		public static readonly DependencyProperty SourceProperty =
			DependencyProperty.RegisterAttached("Source", typeof(C1VisualImageSource), typeof(C1VisualImageSource),
				new PropertyMetadata((d, e) => OnSourceChanged(d, (C1VisualImageSource)e.OldValue)));

		private bool _dirty = true;
		private ImageBrush _target;

		/// <summary>
		/// Updates the contents of the image.
		/// </summary>
		public void Update()
		{
			_dirty = true;
			this.OnRendering(null, null);
		}

		private static void OnSourceChanged(DependencyObject sender, C1VisualImageSource oldValue)
		{
			// The previous source stops rendering and drops its brush so it no longer writes into
			// this brush.
			if (oldValue != null)
			{
				oldValue.StopRendering();
				oldValue._target = null;
			}

			var brush = sender as ImageBrush;
			if (brush == null)
			{
				// The attached property only supports ImageBrush, because the rendered bitmap is
				// written to its ImageSource.
				throw new ArgumentException("C1VisualImageSource.Source attached property should only be set in an ImageBrush");
			}

			var newValue = brush.GetValue(C1VisualImageSource.SourceProperty) as C1VisualImageSource;
			if (newValue != null)
			{
				newValue._target = brush;
				newValue.StartRendering();
			}
		}

		private void OnElementChanged(FrameworkElement old)
		{
			if (old != null)
				old.LayoutUpdated -= this.ElementLayoutUpdated;
			if (this.Element != null)
				this.Element.LayoutUpdated += this.ElementLayoutUpdated;
		}

		private void OnAutoUpdateChanged(bool old)
		{
			if (this.AutoUpdate)
			{
				StartRendering();
				Update();
			}
			else
			{
				StopRendering();
			}
		}

		private void ElementLayoutUpdated(object sender, EventArgs e)
		{
			// Layout changes only mark the image stale; it is re-rendered on the next frame and
			// only while AutoUpdate is on.
			this._dirty = this.AutoUpdate;
		}

		private void StartRendering()
		{
			// Unsubscribing first keeps a repeated StartRendering from attaching the handler
			// twice.
			CompositionTarget.Rendering -= this.OnRendering;
			CompositionTarget.Rendering += this.OnRendering;
		}

		private void StopRendering()
		{
			CompositionTarget.Rendering -= this.OnRendering;
		}

		private void OnRendering(object sender, EventArgs args)
		{
			if (this._dirty && this._target != null && this.Element != null)
			{
				try
				{
					// The local Projection value is read before rendering and written back
					// afterwards, rebinding when it was a binding, so the element keeps its
					// projection and any live binding.
					var projection = this.Element.ReadLocalValue(ProjectionExtensions.ProjectionProperty);
					var bitmap = new WriteableBitmap(Math.Max(1, (int)Element.ActualWidth), Math.Max(1, (int)Element.ActualHeight), 96, 96, PixelFormats.Pbgra32, null);
					bitmap.Render(Element, null);
					bitmap.Invalidate();
					this._target.ImageSource = bitmap;
					var projectionBinding = projection as BindingExpression;
					if (projectionBinding != null)
					{
						this.Element.SetBinding(ProjectionExtensions.ProjectionProperty, projectionBinding.ParentBinding);
					}
					else
					{
						this.Element.SetValue(ProjectionExtensions.ProjectionProperty, projection);
					}
					this._dirty = false;
				}
				// the element is about to uninitialized, do not need to update
				catch (ArgumentException) { }
			}
		}

		#region DependencyProperty implementation

		/// <summary>
		/// Gets or sets the element that will be rendered in the source image.
		/// </summary>
		public FrameworkElement Element
		{
			get { return (FrameworkElement)GetValue(ElementProperty); }
			set { SetValue(ElementProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the image is automatically updated.
		/// </summary>
		/// <remarks>
		/// This is accomplished by subscribing to CompositionTarget.Rendering.
		/// </remarks>
		public bool AutoUpdate
		{
			get { return (bool)GetValue(AutoUpdateProperty); }
			set { SetValue(AutoUpdateProperty, value); }
		}

		/// <summary>
		/// Retrieves the value of the <see cref="Source"/> attached property
		/// from a given <see cref="DependencyObject"/>.
		/// </summary>
		/// <param name="element">
		/// The object to get the property value from.
		/// </param>
		/// <returns>
		/// The <see cref="Source"/> property value for the object.
		/// </returns>
		public static C1VisualImageSource GetSource(DependencyObject element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			return (C1VisualImageSource)element.GetValue(SourceProperty);
		}

		/// <summary>
		/// Sets the value of the <see cref="Source"/> attached property to a given object.
		/// </summary>
		/// <param name="element">
		/// The object to set the property value on.
		/// </param>
		/// <param name="value">
		/// The property value to set.
		/// </param>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Parameter should be verified please see TFS 164242")]
		public static void SetSource(DependencyObject element, C1VisualImageSource value)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			element.SetValue(SourceProperty, value);
		}

		#endregion
	}
}
