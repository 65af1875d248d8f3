using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FennoRa.Docking
{
    /// <summary>
    /// The drop targets shown while a pane is dragged: one <see cref="C1DockPickerPart"/> for each
    /// place the pane can go (a side of the target, or over it as another tab). The dock control
    /// has an outer picker for its own edges; each tab control has an inner one.
    /// </summary>
    public class C1DockPicker : Control
    {
        public C1DockPicker()
        {
            DefaultStyleKey = typeof(C1DockPicker);
        }

        /// <summary>
        /// Finds the visible part under a point (in the picker's coordinates) and marks it active;
        /// returns its drop position, or null when no part is there.
        /// </summary>
        internal DropPosition? HitTest(Point point)
        {
            DropPosition? position = null;
            foreach (C1DockPickerPart part in FindParts(this))
            {
                bool hit = position == null && part.IsVisible &&
                    part.TransformToAncestor(this).TransformBounds(new Rect(part.RenderSize)).Contains(point);
                part.IsActive = hit;
                if (hit)
                {
                    position = part.DropPosition;
                }
            }
            return position;
        }

        /// <summary>Shows the picker.</summary>
        internal void Show()
        {
            Visibility = Visibility.Visible;
        }

        /// <summary>Hides the picker and clears its active part.</summary>
        internal void Hide()
        {
            foreach (C1DockPickerPart part in FindParts(this))
            {
                part.IsActive = false;
            }
            Visibility = Visibility.Collapsed;
        }

        private static System.Collections.Generic.IEnumerable<C1DockPickerPart> FindParts(DependencyObject parent)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                var part = child as C1DockPickerPart;
                if (part != null)
                {
                    yield return part;
                }
                foreach (C1DockPickerPart inner in FindParts(child))
                {
                    yield return inner;
                }
            }
        }
    }

    /// <summary>
    /// One drop target of a <see cref="C1DockPicker"/>: where a dragged pane goes when it is
    /// dropped on this part. The part is active while the mouse is over it.
    /// </summary>
    public class C1DockPickerPart : ContentControl
    {
        public static readonly DependencyProperty DropPositionProperty = DependencyProperty.Register(
            "DropPosition", typeof(DropPosition), typeof(C1DockPickerPart), new PropertyMetadata(DropPosition.Over));

        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
            "IsActive", typeof(bool), typeof(C1DockPickerPart), new PropertyMetadata(false));

        public C1DockPickerPart()
        {
            DefaultStyleKey = typeof(C1DockPickerPart);
        }

        /// <summary>Gets or sets where a pane dropped on this part goes.</summary>
        public DropPosition DropPosition
        {
            get { return (DropPosition)GetValue(DropPositionProperty); }
            set { SetValue(DropPositionProperty, value); }
        }

        /// <summary>Gets whether the mouse is over the part during a drag.</summary>
        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            internal set { SetValue(IsActiveProperty, value); }
        }
    }
}
