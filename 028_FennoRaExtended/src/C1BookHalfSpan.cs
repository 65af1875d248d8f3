/*
 * Presents content at twice its own size along one axis, so each span shows only part of content
 * laid out for the doubled area. The Dock value chooses that axis and the edge the span aligns to.
 * Measure and arrange both double the size only on the non-stretched axis.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace FennoRa.Extended
{
    /// <summary>
    /// Used by Book view to implement divide-layout.
    /// </summary>
    public class C1BookHalfSpan : ContentPresenter
    {
		/// <summary>
		/// Unset, this is Dock.Left, the enum's zero value.
		/// </summary>
		private Dock _dock;

		/// <summary>
		/// Gets or sets which part we're acting. Default is left.
		/// </summary>
		public Dock Dock
		{
			get
			{
				return _dock;
			}
			set
			{
				_dock = value;
				// Applies the new alignment at once, so setting Dock changes layout without
				// waiting for a pass.
				UpdateAlignment();
			}
		}

        /// <summary>
        /// Creates an instance.
        /// </summary>
        public C1BookHalfSpan()
        {
            UpdateAlignment();
        }

        private void UpdateAlignment()
        {
			switch( this.Dock )
			{
				case Dock.Left:
					this.HorizontalAlignment = HorizontalAlignment.Left;
					this.VerticalAlignment = VerticalAlignment.Stretch;
					break;
				case Dock.Top:
					this.HorizontalAlignment = HorizontalAlignment.Stretch;
					this.VerticalAlignment = VerticalAlignment.Top;
					break;
				case Dock.Right:
					this.HorizontalAlignment = HorizontalAlignment.Right;
					this.VerticalAlignment = VerticalAlignment.Stretch;
					break;
				case Dock.Bottom:
					this.HorizontalAlignment = HorizontalAlignment.Stretch;
					this.VerticalAlignment = VerticalAlignment.Bottom;
					break;
			}
        }

        /// <summary>
        /// Doubles only the axis that isn't stretched: Dock.Left with 200x300 gives 400x300, and
        /// Dock.Top gives 200x600.
        /// </summary>
        private Size Double(Size s)
        {
			if( this.HorizontalAlignment != HorizontalAlignment.Stretch )
				s.Width += s.Width;
			if( this.VerticalAlignment != VerticalAlignment.Stretch )
				s.Height += s.Height;
			return s;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // Re-applied on every pass, so the alignment always follows Dock.
            UpdateAlignment();
            Size measure = base.MeasureOverride(Double(availableSize));
            // Reports the given size rather than the doubled content size, so the span keeps its
            // slot; on an infinite axis it falls back to what the content measured.
            return new Size(
                double.IsPositiveInfinity(availableSize.Width) ? measure.Width : availableSize.Width,
                double.IsPositiveInfinity(availableSize.Height) ? measure.Height : availableSize.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            UpdateAlignment();
            return base.ArrangeOverride(Double(finalSize));
        }
    }
}
