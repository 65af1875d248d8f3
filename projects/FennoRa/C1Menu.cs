using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace FennoRa
{
    /// <summary>
    /// A menu bar of <see cref="C1MenuItem"/>s.
    /// </summary>
    public class C1Menu : Menu
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new C1MenuItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is MenuItem || item is C1Separator;
        }
    }

    /// <summary>
    /// An item of a menu; <see cref="Click"/> reports the item as its source.
    /// </summary>
    public class C1MenuItem : MenuItem
    {
        /// <summary>
        /// Occurs when the item is clicked.
        /// </summary>
        public new event EventHandler<SourcedEventArgs> Click;

        protected override void OnClick()
        {
            base.OnClick();
            if (Click != null)
            {
                Click(this, new SourcedEventArgs { Source = this });
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new C1MenuItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is MenuItem || item is C1Separator;
        }
    }

    /// <summary>
    /// A line between the items of a menu: horizontal in a drop-down, vertical in a menu bar,
    /// where the template is <see cref="FirstLevelTemplate"/> when one is set.
    /// </summary>
    public class C1Separator : Control
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(C1Separator), new PropertyMetadata(Orientation.Horizontal));
        public static readonly DependencyProperty FirstLevelTemplateProperty = DependencyProperty.Register("FirstLevelTemplate", typeof(ControlTemplate), typeof(C1Separator), new PropertyMetadata(null));

        public C1Separator()
        {
            DefaultStyleKey = typeof(C1Separator);
            Focusable = false;
            Loaded += (s, e) =>
            {
                if (ItemsControl.ItemsControlFromItemContainer(this) is Menu)
                {
                    Orientation = Orientation.Vertical;
                    if (FirstLevelTemplate != null)
                    {
                        Template = FirstLevelTemplate;
                    }
                }
            };
        }

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// Gets or sets the template of the separator in a menu bar.
        /// </summary>
        public ControlTemplate FirstLevelTemplate
        {
            get { return (ControlTemplate)GetValue(FirstLevelTemplateProperty); }
            set { SetValue(FirstLevelTemplateProperty, value); }
        }
    }

    /// <summary>
    /// A menu that shows at a point: next to an element, or in the coordinates of the root
    /// visual when no element is given.
    /// </summary>
    public class C1ContextMenu : ContextMenu
    {
        public static readonly DependencyProperty DetectBoundariesProperty = DependencyProperty.Register("DetectBoundaries", typeof(bool), typeof(C1ContextMenu), new PropertyMetadata(true));

        private bool _hiding;

        public C1ContextMenu()
        {
            base.Opened += (s, e) =>
            {
                if (Opened != null)
                {
                    Opened(this, EventArgs.Empty);
                }
            };
            base.Closed += (s, e) =>
            {
                if (!_hiding && AutoClosed != null)
                {
                    AutoClosed(this, EventArgs.Empty);
                }
                _hiding = false;
                if (Closed != null)
                {
                    Closed(this, EventArgs.Empty);
                }
            };
        }

        /// <summary>
        /// Occurs when the menu opens.
        /// </summary>
        public new event EventHandler Opened;

        /// <summary>
        /// Occurs when the menu closes.
        /// </summary>
        public new event EventHandler Closed;

        /// <summary>
        /// Occurs when the menu closes by itself (an item was clicked or the user clicked
        /// elsewhere), not through <see cref="Hide"/>.
        /// </summary>
        public event EventHandler<EventArgs> AutoClosed;

        /// <summary>
        /// Gets or sets whether the menu moves to stay within the root visual.
        /// </summary>
        public bool DetectBoundaries
        {
            get { return (bool)GetValue(DetectBoundariesProperty); }
            set { SetValue(DetectBoundariesProperty, value); }
        }

        /// <summary>
        /// Shows the menu at a point relative to an element (to the root visual when null).
        /// </summary>
        public void Show(UIElement element, Point position)
        {
            var target = element ?? PlatformIndependent.C1GetRootVisual(element);
            PlacementTarget = target;
            Placement = PlacementMode.Relative;
            HorizontalOffset = position.X;
            VerticalOffset = position.Y;
            IsOpen = true;
            if (DetectBoundaries)
            {
                Dispatcher.BeginInvoke(new Action(() => KeepInside(target)), System.Windows.Threading.DispatcherPriority.Loaded);
            }
        }

        /// <summary>
        /// Closes the menu.
        /// </summary>
        public void Hide()
        {
            if (IsOpen)
            {
                _hiding = true;
                IsOpen = false;
            }
        }

        // moves the menu back inside the root visual when it passes its right or bottom edge
        private void KeepInside(UIElement target)
        {
            var root = PlatformIndependent.C1GetRootVisual(target);
            if (root == null || target == null || !IsOpen)
            {
                return;
            }
            var origin = target.C1TransformToVisual(root).Transform(new Point(HorizontalOffset, VerticalOffset));
            double dx = Math.Max(0, origin.X + ActualWidth - root.ActualWidth);
            double dy = Math.Max(0, origin.Y + ActualHeight - root.ActualHeight);
            HorizontalOffset -= Math.Min(dx, origin.X);
            VerticalOffset -= Math.Min(dy, origin.Y);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new C1MenuItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is MenuItem || item is C1Separator;
        }
    }

    /// <summary>
    /// Attaches a <see cref="C1ContextMenu"/> to an element: a right click on the element shows
    /// the menu where the mouse is.
    /// </summary>
    public static class C1ContextMenuService
    {
        public static readonly DependencyProperty ContextMenuProperty = DependencyProperty.RegisterAttached("ContextMenu", typeof(C1ContextMenu), typeof(C1ContextMenuService), new PropertyMetadata(null, OnContextMenuChanged));

        public static C1ContextMenu GetContextMenu(DependencyObject element)
        {
            return (C1ContextMenu)element.GetValue(ContextMenuProperty);
        }

        public static void SetContextMenu(DependencyObject element, C1ContextMenu value)
        {
            element.SetValue(ContextMenuProperty, value);
        }

        private static void OnContextMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as UIElement;
            if (element == null)
            {
                return;
            }
            element.MouseRightButtonUp -= OnMouseRightButtonUp;
            if (e.NewValue != null)
            {
                element.MouseRightButtonUp += OnMouseRightButtonUp;
            }
        }

        private static void OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            var element = (UIElement)sender;
            var menu = GetContextMenu(element);
            if (menu != null)
            {
                e.Handled = true;
                menu.Show(element, e.GetPosition(element));
            }
        }
    }
}
