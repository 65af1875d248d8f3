using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace FennoRa.Docking
{
    /// <summary>
    /// A drag of a pane (a dock tab control, or one tab of it) inside its dock control. Once the
    /// mouse has moved past the drag distance the outer picker shows at the edges of the dock
    /// control and the inner picker over the pane under the mouse; the active picker part and its
    /// preview follow the mouse. On release the pane docks where the active part says (a side of
    /// the dock control, a side of the target pane, or over it as more tabs), or floats where it
    /// was dropped when no part is under the mouse. A tab dragged out of a pane with other tabs
    /// moves in a new pane of its own.
    /// </summary>
    public class DockDragDropData
    {
        private C1DockControl _dockControl;
        private Point _start;
        private bool _dragging;
        private bool _outer;

        /// <summary>Gets or sets the pane being dragged (the pane of <see cref="SourceTabItem"/>).</summary>
        public C1DockTabControl SourceTabControl { get; set; }

        /// <summary>Gets or sets the tab being dragged; null when the whole pane is dragged.</summary>
        public C1DockTabItem SourceTabItem { get; set; }

        /// <summary>Gets the pane under the mouse whose inner picker shows; null when there is none.</summary>
        public C1DockTabControl TargetTabControl { get; private set; }

        /// <summary>Gets the position of the picker part under the mouse; null when no part is there.</summary>
        public DropPosition? Position { get; private set; }

        /// <summary>
        /// Starts following the mouse from the press given: the dock control captures the mouse
        /// until the button is released.
        /// </summary>
        internal void DoDragDrop(MouseButtonEventArgs e)
        {
            if (SourceTabControl == null || (!SourceTabControl.CanUserDock && !SourceTabControl.CanUserFloat))
            {
                return;
            }
            _dockControl = C1DockControl.GetRoot(SourceTabControl);
            if (_dockControl == null || !_dockControl._isLoaded)
            {
                return;
            }
            _start = e.GetPosition(_dockControl);
            _dockControl.MouseMove += OnMouseMove;
            _dockControl.MouseLeftButtonUp += OnMouseLeftButtonUp;
            _dockControl.LostMouseCapture += OnLostMouseCapture;
            _dockControl.CaptureMouse();
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            Point point = e.GetPosition(_dockControl);
            if (!_dragging)
            {
                if (Math.Abs(point.X - _start.X) < SystemParameters.MinimumHorizontalDragDistance &&
                    Math.Abs(point.Y - _start.Y) < SystemParameters.MinimumVerticalDragDistance)
                {
                    return;
                }
                _dragging = true;
                _dockControl._isDragOut = true;
                if (SourceTabControl.CanUserDock)
                {
                    ShowPicker(_dockControl._elementPicker, _dockControl._elementPreview, null);
                }
            }
            C1DockTabControl target = SourceTabControl.CanUserDock ? FindTarget(point) : null;
            if (target != TargetTabControl)
            {
                if (TargetTabControl != null)
                {
                    HidePicker(TargetTabControl.Picker, TargetTabControl.Preview);
                }
                TargetTabControl = target;
                if (target != null)
                {
                    ShowPicker(target.Picker, target.Preview, target);
                }
            }
            // the outer picker (the edges of the dock control) comes first
            _outer = true;
            Position = HitTest(_dockControl._elementPicker, _dockControl._elementPreview, point, null);
            DropPosition? inner = HitTest(target != null ? target.Picker : null, target != null ? target.Preview : null, point, Position);
            if (Position == null)
            {
                _outer = false;
                Position = inner;
            }
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            bool dragged = _dragging;
            C1DockTabControl target = TargetTabControl;
            DropPosition? position = Position;
            bool outer = _outer;
            Point point = e.GetPosition(_dockControl);
            C1DockControl dockControl = _dockControl;
            EndDrag();
            if (dragged)
            {
                Drop(dockControl, target, position, outer, point);
            }
        }

        private void OnLostMouseCapture(object sender, MouseEventArgs e)
        {
            EndDrag();
        }

        // the pane under a point of the dock control (one of its own), not the dragged pane itself
        // unless a tab leaves it
        private C1DockTabControl FindTarget(Point point)
        {
            HitTestResult hit = VisualTreeHelper.HitTest(_dockControl, point);
            for (DependencyObject d = hit != null ? hit.VisualHit : null; d != null; d = VisualTreeHelper.GetParent(d))
            {
                var tabControl = d as C1DockTabControl;
                if (tabControl != null)
                {
                    bool splits = SourceTabItem != null && SourceTabControl.Items.Count > 1;
                    return (tabControl != SourceTabControl || splits) && C1DockControl.GetRoot(tabControl) == _dockControl ? tabControl : null;
                }
            }
            return null;
        }

        private void ShowPicker(C1DockPicker picker, C1DockPreview preview, C1DockTabControl target)
        {
            if (picker == null)
            {
                return;
            }
            Style style = target == null ? _dockControl.OuterPickerStyle : _dockControl.InnerPickerStyle;
            if (style != null)
            {
                picker.Style = style;
            }
            if (preview != null && _dockControl.PreviewStyle != null)
            {
                preview.Style = _dockControl.PreviewStyle;
            }
            _dockControl.OnPickerLoading(new PickerLoadingEventArgs(picker, SourceTabControl, target));
            picker.Show();
        }

        private static void HidePicker(C1DockPicker picker, C1DockPreview preview)
        {
            if (picker != null)
            {
                picker.Hide();
            }
            if (preview != null)
            {
                preview.PreviewDropPosition = null;
            }
        }

        // the part of a picker under the point, shown in its preview; none when another picker has one
        private DropPosition? HitTest(C1DockPicker picker, C1DockPreview preview, Point point, DropPosition? taken)
        {
            DropPosition? position = null;
            if (picker != null && picker.IsVisible)
            {
                position = picker.HitTest(taken == null ? _dockControl.TranslatePoint(point, picker) : new Point(double.NaN, double.NaN));
            }
            if (preview != null)
            {
                preview.PreviewDropPosition = position;
            }
            return position;
        }

        private void EndDrag()
        {
            if (_dockControl == null)
            {
                return;
            }
            C1DockControl dockControl = _dockControl;
            _dockControl = null;
            dockControl.MouseMove -= OnMouseMove;
            dockControl.MouseLeftButtonUp -= OnMouseLeftButtonUp;
            dockControl.LostMouseCapture -= OnLostMouseCapture;
            dockControl._isDragOut = false;
            HidePicker(dockControl._elementPicker, dockControl._elementPreview);
            if (TargetTabControl != null)
            {
                HidePicker(TargetTabControl.Picker, TargetTabControl.Preview);
            }
            if (dockControl.IsMouseCaptured)
            {
                dockControl.ReleaseMouseCapture();
            }
        }

        private void Drop(C1DockControl dockControl, C1DockTabControl target, DropPosition? position, bool outer, Point point)
        {
            if (position == null && !SourceTabControl.CanUserFloat)
            {
                return;
            }
            C1DockTabControl moving = SourceTabControl;
            if (SourceTabItem != null && SourceTabControl.Items.Count > 1)
            {
                // the tab leaves in a pane of its own, like its old one
                moving = dockControl.CreateDockTabControlOverride();
                moving.Clone(SourceTabControl);
                SourceTabControl.Items.Remove(SourceTabItem);
                moving.Items.Add(SourceTabItem);
            }
            if (position == null)
            {
                if (moving.Parent == null)
                {
                    dockControl.Items.Add(moving);
                }
                moving.FloatingWindowLocation = point;
                moving.DockMode = DockMode.Floating;
                if (moving.Adapter.Window != null)
                {
                    moving.Adapter.Window.Left = point.X;
                    moving.Adapter.Window.Top = point.Y;
                }
            }
            else if (outer)
            {
                dockControl.Anchor(moving, (Dock)position.Value);
            }
            else if (position.Value == DropPosition.Over)
            {
                target.DropTabControl(moving);
            }
            else
            {
                target.Anchor(moving, (Dock)position.Value);
            }
        }
    }
}
