using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
	/// <summary>
	/// Arranges child elements around the edges of the panel.
	/// </summary>
	public class C1DockPanel : Panel
	{
		/// <summary>
		///  Identifies the LastChildFill dependency property.
		/// This property indicates  whether the last child element within a DockPanel stretches to fill the remaining available space.
		/// </summary>
		public static readonly DependencyProperty LastChildFillProperty = DependencyProperty.Register(
			"LastChildFill",
			typeof(bool),
			typeof(C1DockPanel),
			new PropertyMetadata(true, OnLastChildFillPropertyChanged));

		/// <summary>
		/// Gets or sets a value that indicates whether the last child element within a C1DockPanel stretches to fill the remaining available space.
		/// </summary>
		public bool LastChildFill
		{
			get { return (bool)GetValue(LastChildFillProperty); }
			set { SetValue(LastChildFillProperty, value); }
		}

		private static void OnLastChildFillPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// The property is registered on C1DockPanel, so d is always a panel here.
			C1DockPanel panel = d as C1DockPanel;
			bool oldValue = (bool)e.OldValue;
			bool newValue = (bool)e.NewValue;

			if (newValue != oldValue)
			{
				panel.InvalidateMeasure();
			}
		}

		/// <summary>
		/// Identifies the Dock attached property.
		///  This property sets the edge to which to dock the children element.
		/// </summary>
		public static readonly DependencyProperty DockProperty =
			DependencyProperty.RegisterAttached(
				"Dock",
				typeof(Dock),
				typeof(C1DockPanel), new PropertyMetadata(OnDockPropertyChanged));

		/// <summary>
		/// Gets the edge of the panel to which the child element is attached.
		/// Attached property
		/// </summary>
		/// <param name="element">The element to which the property has been attached. </param>
		/// <returns>A Dock that represents the edge of the panel to which the child element is attached.</returns>
		public static Dock GetDock(DependencyObject element)
		{
			if (element == null)
			{
				throw new System.ArgumentNullException("element");
			}
			return (Dock)element.GetValue(DockProperty);
		}

		/// <summary>
		/// The Dock attached property allows you to set a value to indicate the edge of the panel to which the child element should be positioned.
		/// </summary>
		/// <param name="element">The element whose Dock need to set.</param>
		/// <param name="value">One of the Dock values.</param>
		public static void SetDock(DependencyObject element, Dock value)
		{
			if (element == null)
			{
				throw new System.ArgumentNullException("element");
			}
			element.SetValue(DockProperty, value);
		}

		private static void OnDockPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			FrameworkElement fe = d as FrameworkElement;
			if (fe != null)
			{
				// Only a child currently inside a C1DockPanel triggers a new layout; a detached
				// element is laid out when it is added.
				C1DockPanel panel = VisualTreeHelper.GetParent(fe) as C1DockPanel;

				if (panel != null)
				{
					object oldValue = e.OldValue;
					object newValue = e.NewValue;
					if (!Equals(oldValue, newValue))
					{
						panel.InvalidateMeasure();
					}
				}
			}
		}

		/// <summary>
		/// Initializes a new instance of the C1DockPanel class.
		/// </summary>
		public C1DockPanel()
		{
			SetCustomDefaultValues();
		}

		private void SetCustomDefaultValues()
		{
		}

		/// <summary>
		/// Inside this class, calls with a UIElement bind to this overload rather than the public
		/// one. A null stored value falls back to Left.
		/// </summary>
		private Dock GetDock(UIElement element)
		{
			object oValue = element.GetValue(DockProperty);
			if (oValue == null)
				return Dock.Left;

			return (Dock)oValue;
		}

		/// <summary>
		/// Measures the child elements of a C1DockPanel in anticipation of arranging them during the ArrangeOverride pass.
		/// </summary>
		/// <param name="availableSize">The available size that this element can give to child elements.</param>
		/// <returns>The size that the C1DockPanel determines it needs during layout, based on its calculations of the dimensions of child elements.</returns>
		protected override Size MeasureOverride(Size availableSize)
		{
			double maxWidth = 0;
			double maxUsedHeight = 0;
			double nextX = 0;
			double nextY = 0;

			for (int i = 0; i < Children.Count; i++)
			{
				UIElement child = Children[i];
				if (child == null)
					continue;

				// Each child is measured against the space left after earlier children; Left and
				// Right use up width, Top and Bottom use up height.
				Size childSize = new Size(System.Math.Max(0, availableSize.Width - nextX), System.Math.Max(0, availableSize.Height - nextY));
				child.Measure(childSize);

				Size childDesiredSize = child.DesiredSize;
				// Example: available 300x200, a Left child wanting 50x100, then a Top child
				// wanting 200x40 (measured in 250x200). Result: width max(250, 50) = 250, height
				// max(100, 40) = 100.
				switch (GetDock(child))
				{
					case Dock.Left:
					case Dock.Right:
						maxUsedHeight = System.Math.Max(maxUsedHeight, nextY + childDesiredSize.Height);
						nextX += childDesiredSize.Width;
						continue;
					case Dock.Top:
					case Dock.Bottom:
						maxWidth = System.Math.Max(maxWidth, nextX + childDesiredSize.Width);
						nextY += childDesiredSize.Height;
						continue;
				}
			}

			maxWidth = System.Math.Max(maxWidth, nextX);
			maxUsedHeight = System.Math.Max(maxUsedHeight, nextY);

			return new Size(maxWidth, maxUsedHeight);
		}

		/// <summary>
		/// Positions and sizes all child elements of a C1DockPanel.
		/// </summary>
		/// <param name="finalSize">The final size used to arrange child elements.</param>
		/// <returns>The size available to child elements.</returns>
		[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "double", Justification = "Actual Type")]
		protected override Size ArrangeOverride(Size finalSize)
		{
			int totalCount = Children.Count;
			// Children at index fillCount or later get the whole remaining slot; with
			// LastChildFill only the last child does.
			int fillCount = totalCount - (LastChildFill ? 1 : 0);
			double nextX = 0;
			double nextY = 0;
			double xWidth = 0;
			double xHeight = 0;

			for (int i = 0; i < totalCount; i++)
			{
				UIElement child = Children[i];
				if (child == null)
					continue;

				Size childDesiredSized = child.DesiredSize;
				// The slot is built from the offsets before this child updates them, so a Left or
				// Top child sits at the old nextX or nextY.
				Rect layoutSlot = new Rect(nextX, nextY, System.Math.Max(0, finalSize.Width - (nextX + xWidth)), System.Math.Max(0, finalSize.Height - (nextY + xHeight)));

				if (i < fillCount)
				{
					switch (GetDock(child))
					{
						case Dock.Left:
							nextX += childDesiredSized.Width;
							layoutSlot.Width = childDesiredSized.Width;
							break;

						// xWidth and xHeight count space taken from the right and bottom edges.
						// Example: width 300, a Left child of 50 and a Right child of 40 give the
						// Right slot X = 260, and a filling last child X = 50, width 300 - (50 +
						// 40) = 210.
						case Dock.Right:
							xWidth += childDesiredSized.Width;
							layoutSlot.X = System.Math.Max(0, finalSize.Width - xWidth);
							layoutSlot.Width = childDesiredSized.Width;
							break;

						case Dock.Top:
							nextY += childDesiredSized.Height;
							layoutSlot.Height = childDesiredSized.Height;
							break;

						case Dock.Bottom:
							xHeight += childDesiredSized.Height;
							layoutSlot.Y = System.Math.Max(0, finalSize.Height - xHeight);
							layoutSlot.Height = childDesiredSized.Height;
							break;
					}
				}

				child.Arrange(layoutSlot);
			}
			// The panel always claims the full final size, whatever its children use.
			return finalSize;
		}
	}
}
