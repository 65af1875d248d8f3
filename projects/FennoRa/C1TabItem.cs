using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace FennoRa
{
    /// <summary>
    /// A tab of a <see cref="C1TabControl"/>.
    /// </summary>
    [TemplatePart(Name = CloseButtonElementName, Type = typeof(ButtonBase))]
    public class C1TabItem : TabItem
    {
        internal const string CloseButtonElementName = "CloseButton";

        public static readonly DependencyProperty MouseOverBrushProperty = DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(C1TabItem), new PropertyMetadata(null));
        public static readonly DependencyProperty PressedBrushProperty = DependencyProperty.Register("PressedBrush", typeof(Brush), typeof(C1TabItem), new PropertyMetadata(null));
        public static readonly DependencyProperty CanUserCloseProperty = DependencyProperty.Register("CanUserClose", typeof(bool), typeof(C1TabItem), new PropertyMetadata(true, (s, e) => ((C1TabItem)s).UpdateVisualState()));
        public static readonly DependencyProperty IsSelectableProperty = DependencyProperty.Register("IsSelectable", typeof(bool), typeof(C1TabItem), new PropertyMetadata(true, (s, e) => ((C1TabItem)s).CoerceValue(IsSelectedProperty)));

        static C1TabItem()
        {
            // a tab that cannot be selected stays unselected
            IsSelectedProperty.OverrideMetadata(typeof(C1TabItem), new FrameworkPropertyMetadata(false, null, (d, value) => (bool)value && !((C1TabItem)d).IsSelectable ? false : value));
        }

        private ButtonBase _elementCloseButton;

        public C1TabItem()
        {
            DefaultStyleKey = typeof(C1TabItem);
            var drag = new C1DragHelper(this, C1DragHelperMode.TranslateXY, 4, false, true);
            drag.DragDelta += OnDragDelta;
        }

        /// <summary>
        /// Gets or sets the brush of the tab under the mouse.
        /// </summary>
        public Brush MouseOverBrush
        {
            get { return (Brush)GetValue(MouseOverBrushProperty); }
            set { SetValue(MouseOverBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the brush of the tab while it is pressed.
        /// </summary>
        public Brush PressedBrush
        {
            get { return (Brush)GetValue(PressedBrushProperty); }
            set { SetValue(PressedBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the user can close the tab (its close button shows).
        /// </summary>
        public bool CanUserClose
        {
            get { return (bool)GetValue(CanUserCloseProperty); }
            set { SetValue(CanUserCloseProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the tab can be selected.
        /// </summary>
        public bool IsSelectable
        {
            get { return (bool)GetValue(IsSelectableProperty); }
            set { SetValue(IsSelectableProperty, value); }
        }

        /// <summary>
        /// Gets the tab control that holds the tab.
        /// </summary>
        public C1TabControl TabControl
        {
            get { return ItemsControl.ItemsControlFromItemContainer(this) as C1TabControl; }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _elementCloseButton = GetTemplateChild(CloseButtonElementName) as ButtonBase;
            if (_elementCloseButton != null)
            {
                _elementCloseButton.Click += (s, e) =>
                {
                    var tabControl = TabControl;
                    if (tabControl != null)
                    {
                        tabControl.OnTabItemClosing(tabControl.IndexFromTabItem(this));
                    }
                };
            }
            UpdateVisualState();
        }

        protected override void OnHeaderTemplateChanged(DataTemplate oldHeaderTemplate, DataTemplate newHeaderTemplate)
        {
            base.OnHeaderTemplateChanged(oldHeaderTemplate, newHeaderTemplate);
            OnHeaderTemplatePropertyChanged();
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            var tabControl = TabControl;
            if (IsSelected && tabControl != null)
            {
                tabControl.UpdateSelectedContent();
            }
        }

        protected override void OnSelected(RoutedEventArgs e)
        {
            base.OnSelected(e);
            UpdateVisualState();
        }

        protected override void OnUnselected(RoutedEventArgs e)
        {
            base.OnUnselected(e);
            UpdateVisualState();
        }

        /// <summary>
        /// Called when the template of the header changes.
        /// </summary>
        internal virtual void OnHeaderTemplatePropertyChanged()
        {
        }

        /// <summary>
        /// Goes to the visual state of the selection and shows the close button when the tab
        /// control closes each tab on its own.
        /// </summary>
        internal virtual void UpdateVisualState()
        {
            VisualStateHelper.GoToState(this, IsSelected ? "Selected" : "Unselected", true);
            if (_elementCloseButton != null)
            {
                var tabControl = TabControl;
                _elementCloseButton.Visibility = tabControl != null && tabControl.TabItemClose == C1TabItemCloseOptions.InEachTab && CanUserClose
                    ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        // reorders the tabs: the dragged tab takes the place of the tab under the pointer
        private void OnDragDelta(object sender, C1DragDeltaEventArgs e)
        {
            var tabControl = TabControl;
            if (tabControl == null || !tabControl.CanUserReorder)
            {
                return;
            }
            int from = tabControl.IndexFromTabItem(this);
            for (int i = 0; i < tabControl.Items.Count; i++)
            {
                var other = tabControl.ItemContainerGenerator.ContainerFromIndex(i) as FrameworkElement;
                if (other != null && other != this)
                {
                    var position = e.GetPosition(other);
                    if (position.X >= 0 && position.Y >= 0 && position.X < other.ActualWidth && position.Y < other.ActualHeight)
                    {
                        tabControl.MoveItem(from, i);
                        tabControl.Dispatcher.BeginInvoke(new Action(() => Focus()));
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The panel of the tab strip: it lines the tabs up along the side of the tab control, lets
    /// neighbouring tabs overlap and draws the one that the overlap direction puts on top last.
    /// </summary>
    public class C1TabPanel : Panel
    {
        private C1TabControl Owner
        {
            get { return ItemsControl.GetItemsOwner(this) as C1TabControl ?? TemplatedParent as C1TabControl; }
        }

        private bool IsVertical
        {
            get
            {
                var owner = Owner;
                return owner != null && (owner.ActualTabStripPlacement == Dock.Left || owner.ActualTabStripPlacement == Dock.Right);
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            double overlap = Owner != null ? Owner.TabStripOverlap : 0;
            bool vertical = IsVertical;
            double length = 0, thickness = 0;
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                length += (vertical ? child.DesiredSize.Height : child.DesiredSize.Width) - overlap;
                thickness = Math.Max(thickness, vertical ? child.DesiredSize.Width : child.DesiredSize.Height);
            }
            length = Math.Max(0, length + (InternalChildren.Count > 0 ? overlap : 0));
            return vertical ? new Size(thickness, length) : new Size(length, thickness);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var owner = Owner;
            double overlap = owner != null ? owner.TabStripOverlap : 0;
            var direction = owner != null ? owner.TabStripOverlapDirection : C1TabStripOverlapDirection.Right;
            bool vertical = IsVertical;
            int selected = -1;
            for (int i = 0; i < InternalChildren.Count; i++)
            {
                var tab = InternalChildren[i] as TabItem;
                if (tab != null && tab.IsSelected)
                {
                    selected = i;
                }
            }
            double offset = 0;
            for (int i = 0; i < InternalChildren.Count; i++)
            {
                var child = InternalChildren[i];
                var size = child.DesiredSize;
                child.Arrange(vertical ? new Rect(0, offset, finalSize.Width, size.Height) : new Rect(offset, 0, size.Width, finalSize.Height));
                offset += (vertical ? size.Height : size.Width) - overlap;
                SetZIndex(child, GetOverlapZIndex(direction, i, InternalChildren.Count, selected));
            }
            return finalSize;
        }

        /// <summary>
        /// The drawing order of a tab: a greater index is drawn on top.
        /// </summary>
        internal static int GetOverlapZIndex(C1TabStripOverlapDirection direction, int index, int count, int selected)
        {
            switch (direction)
            {
                case C1TabStripOverlapDirection.Left:
                    return count - index;
                case C1TabStripOverlapDirection.RightLeftFromSelected:
                    return index == selected ? count : count - Math.Abs(index - selected);
                default:
                    return index;
            }
        }
    }

    /// <summary>
    /// The border of a tab: it rounds the corners on the outer side of the tab when the tab
    /// control asks for rounded tabs.
    /// </summary>
    public class C1TabItemBorder : Border
    {
        public static readonly DependencyProperty TabItemShapeProperty = DependencyProperty.Register("TabItemShape", typeof(C1TabItemShape), typeof(C1TabItemBorder), new PropertyMetadata(C1TabItemShape.Rectangle, OnShapeChanged));
        public static readonly DependencyProperty TabStripPlacementProperty = DependencyProperty.Register("TabStripPlacement", typeof(Dock), typeof(C1TabItemBorder), new PropertyMetadata(Dock.Top, OnShapeChanged));

        public C1TabItemShape TabItemShape
        {
            get { return (C1TabItemShape)GetValue(TabItemShapeProperty); }
            set { SetValue(TabItemShapeProperty, value); }
        }

        public Dock TabStripPlacement
        {
            get { return (Dock)GetValue(TabStripPlacementProperty); }
            set { SetValue(TabStripPlacementProperty, value); }
        }

        private static void OnShapeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var border = (C1TabItemBorder)d;
            double r = border.TabItemShape == C1TabItemShape.Rounded ? 4 : 0;
            switch (border.TabStripPlacement)
            {
                case Dock.Bottom:
                    border.CornerRadius = new CornerRadius(0, 0, r, r);
                    break;
                case Dock.Left:
                    border.CornerRadius = new CornerRadius(r, 0, 0, r);
                    break;
                case Dock.Right:
                    border.CornerRadius = new CornerRadius(0, r, r, 0);
                    break;
                default:
                    border.CornerRadius = new CornerRadius(r, r, 0, 0);
                    break;
            }
        }
    }

    /// <summary>
    /// Presents the header of a tab, turned so that it reads along a tab strip on the left or
    /// the right of the tab control.
    /// </summary>
    public class C1TabItemPresenter : ContentPresenter
    {
        public static readonly DependencyProperty TabStripPlacementProperty = DependencyProperty.Register("TabStripPlacement", typeof(Dock), typeof(C1TabItemPresenter), new PropertyMetadata(Dock.Top, (d, e) =>
        {
            var placement = (Dock)e.NewValue;
            ((C1TabItemPresenter)d).LayoutTransform = placement == Dock.Left ? new RotateTransform(-90) : placement == Dock.Right ? new RotateTransform(90) : Transform.Identity;
        }));

        public Dock TabStripPlacement
        {
            get { return (Dock)GetValue(TabStripPlacementProperty); }
            set { SetValue(TabStripPlacementProperty, value); }
        }
    }
}
