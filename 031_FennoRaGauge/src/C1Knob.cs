using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Input;

namespace FennoRa.Gauge
{
    /// <summary>
    /// A radial gauge whose value the user sets with the mouse: a click puts the value at the
    /// clicked angle, a drag turns it, as <see cref="InteractionMode"/> allows.
    /// </summary>
    public class C1Knob : C1RadialGauge
    {
        public static readonly DependencyProperty InteractionModeProperty = DependencyProperty.Register("InteractionMode", typeof(KnobInteractionMode), typeof(C1Knob), new PropertyMetadata(KnobInteractionMode.ClickOrDrag));
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(C1Knob), new PropertyMetadata(false));

        public C1Knob()
        {
            DefaultStyleKey = typeof(C1Knob);
        }

#if FENNORA
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return AutomationPeerFactory.CreateAutomationPeer(this, typeof(C1Knob)) ?? base.OnCreateAutomationPeer();
        }
#endif

        /// <summary>Gets or sets how the mouse sets the value.</summary>
        public KnobInteractionMode InteractionMode
        {
            get { return (KnobInteractionMode)GetValue(InteractionModeProperty); }
            set { SetValue(InteractionModeProperty, value); }
        }

        /// <summary>Gets or sets whether the user cannot change the value.</summary>
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (IsReadOnly || OffMode || _elementDecoratorsLayer == null)
            {
                return;
            }
            if (InteractionMode != KnobInteractionMode.Drag)
            {
                SetValueAt(e.GetPosition(_elementDecoratorsLayer));
            }
            if (InteractionMode != KnobInteractionMode.Click)
            {
                CaptureMouse();
            }
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (IsMouseCaptured && _elementDecoratorsLayer != null)
            {
                SetValueAt(e.GetPosition(_elementDecoratorsLayer));
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();
            }
        }

        // the value at the angle of a point around the origin; past either end of the sweep the
        // nearer end
        private void SetValueAt(Point point)
        {
            double dx = point.X - Context.ActualSize.Width * PointerOrigin.X;
            double dy = point.Y - Context.ActualSize.Height * PointerOrigin.Y;
            if ((dx == 0 && dy == 0) || SweepAngle == 0)
            {
                return;
            }
            double angle = Math.Atan2(dx, -dy) * 180 / Math.PI;
            double sweep = Math.Abs(SweepAngle);
            double delta = ((angle - StartAngle) * Math.Sign(SweepAngle) % 360 + 360) % 360;
            if (delta > sweep)
            {
                delta = delta - sweep < 360 - delta ? sweep : 0;
            }
            Value = Minimum + (Maximum - Minimum) * delta / sweep;
        }
    }
}
