#region ** refs

using System;
using System.Collections.Generic;
using System.Linq;

#region ** mods


#endregion


#region ** mods

using System.Windows.Controls.Primitives;

#endregion

using FennoRa;

#region ** mods

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

#endregion

#region ** extra


#endregion

#endregion

namespace FennoRa.Legacy
{
    /// <summary>
    /// Represents a 3D-like cube.
    /// </summary>
    [TemplateVisualState(GroupName = VisualStateHelper.StateGroupCommon, Name = VisualStateHelper.StateDisabled)]
    [TemplateVisualState(GroupName = VisualStateHelper.StateGroupCommon, Name = VisualStateHelper.StateNormal)]
    [TemplateVisualState(GroupName = VisualStateHelper.StateGroupCommon, Name = VisualStateHelper.StateMouseOver)]
    [TemplatePart(Name = DragElementName, Type = typeof(FrameworkElement))]
    public class C1Cube : ItemsControl
    {
        #region ** constants
        internal const string DragElementName = "Drag";
        #endregion

        #region ** fields
        private C1CubePanel _itemsHost;
        /// <summary>
        /// Target angles {X, Y, Z} that ShowFace passes to RotateTo for each face. Y is 0 for every
        /// face, so a face is reached by turning around X (Top, Bottom) or around Z (Back, Left,
        /// Right).
        /// </summary>
        private static readonly Dictionary<CubeFace, double[]> _faceRotation = new Dictionary<CubeFace, double[]>() {
                                                                                                                 {CubeFace.Front, new double[]{0, 0, 0}},
                                                                                                                 {CubeFace.Back, new double[]{0, 0, 180}},
                                                                                                                 {CubeFace.Left, new double[]{0, 0, 270}},
                                                                                                                 {CubeFace.Right, new double[]{0, 0, 90}},
                                                                                                                 {CubeFace.Bottom, new double[]{90, 0, 0}},
                                                                                                                 {CubeFace.Top, new double[]{270, 0, 0}}
                                                                                                             };

        /// <summary>
        /// Holds the per-frame step of the most recent RotateTo call. The FaceTime callback invokes
        /// whatever this holds, so a later RotateTo redirects any running animation to its own
        /// target.
        /// </summary>
        private Action<double> OnFaceTimePropertyChanged;
        /// <summary>
        /// Private animation target. A storyboard drives "FaceTime" from 0 to 1, and each change
        /// feeds the new value into OnFaceTimePropertyChanged. The registered name must stay equal
        /// to the PropertyPath used in RotateTo.
        /// </summary>
        private static readonly DependencyProperty ChangeFaceTimeProperty = DependencyProperty.Register("FaceTime", typeof(double), typeof(C1Cube),
                                                                                                            new PropertyMetadata((d, e) => (d as C1Cube).OnFaceTimePropertyChanged((double)e.NewValue)));

        /// <summary>
        /// Maps each item to its prepared container, so ShowItem can read the container's Face.
        /// Equal items share one key, and the container prepared last wins.
        /// </summary>
        private Dictionary<object, DependencyObject> _itemElements = new Dictionary<object, DependencyObject>();
        /// <summary>
        /// The one item waiting for a container before its face can be shown. A newer ShowItem
        /// replaces it, and ShowFace clears it.
        /// </summary>
        private object _delayShowFace;
        internal bool _isLoaded;
        internal FrameworkElement _elementDrag;
        #endregion

        #region ** initializing
        private void SetCustomDefaultValues()
        {

        }
        /// <summary>
        /// Turns drags on the Drag template part into relative rotations, then sizes the part over
        /// the cube.
        /// </summary>
        private void InitializeDragPart()
        {
            var dragHelper = new C1DragHelper(
                _elementDrag,
                C1DragHelperMode.TranslateXY,
                1,
                true,
                false,
                false,
                false
               );
            // A vertical drag turns the cube around X, and a horizontal drag turns it around Z
            // with the sign flipped. Dragging never changes Y.
            dragHelper.DragDelta += (s, e) => { Rotate(e.DeltaTranslation.Y, 0, -e.DeltaTranslation.X); };
            FixDragSize();
        }
        #endregion

        #region ** methods
        /// <summary>
        /// Rotates the cube relative to the current rotation.
        /// </summary>
        /// <param name="rotationX">Angle amount to rotate around X axis.</param>
        /// <param name="rotationY">Angle amount to rotate around Y axis.</param>
        /// <param name="rotationZ">Angle amount to rotate around Z axis.</param>
        public void Rotate(double rotationX, double rotationY, double rotationZ)
        {
            // Before the items host is found, relative rotation does nothing and the angles stay
            // as they are.
            if (_itemsHost != null)
            {
                _itemsHost.Rotate(rotationX, rotationY, rotationZ);
                // The panel applies the relative turn. Its resulting absolute angles are copied
                // back so the dependency properties, their events and the drag overlay follow it.
                RotationX = _itemsHost.RotationX;
                RotationY = _itemsHost.RotationY;
                RotationZ = _itemsHost.RotationZ;
            }
        }
        /// <summary>
        /// Rotates the cube so that the specified <see cref="CubeFace"/> is shown.
        /// </summary>
        /// <param name="face">The face to show.</param>
        public void ShowFace(CubeFace face)
        {
            // An explicit face request cancels any ShowItem still waiting for its container.
            _delayShowFace = null;
            RotateTo(_faceRotation[face][0], _faceRotation[face][1], _faceRotation[face][2], ShowFaceDelay);
        }
        /// <summary>
        /// Rotates the cube to the specified angles.
        /// </summary>
        /// <param name="rotationX">Target angle around X axis.</param>
        /// <param name="rotationY">Target angle around Y axis.</param>
        /// <param name="rotationZ">Target angle around Z axis.</param>
        /// <param name="delay">The rotation process time, in seconds</param>
        public void RotateTo(double rotationX, double rotationY, double rotationZ, double delay)
        {
            // C# % keeps the sign, so -90 % 360 is -90 and 370 % 360 is 10. Both current and
            // target angles end up in (-360, 360).
            var currentRotationX = RotationX % 360;
            var currentRotationY = RotationY % 360;
            var currentRotationZ = RotationZ % 360;
            rotationX = rotationX % 360;
            rotationY = rotationY % 360;
            rotationZ = rotationZ % 360;
            // Angles equal after the modulo count as the same, so 360 and 0 start no animation.
            if (currentRotationX == rotationX && currentRotationY == rotationY && currentRotationZ == rotationZ)
                return;
            // Picks the shorter path by moving the start down one turn when that is closer. For
            // example, current 350 and target 10 give 340 against 20, so the start becomes -10 and
            // the cube turns 20 degrees, not 340.
            if (Math.Abs(rotationX - currentRotationX) > Math.Abs(rotationX - (currentRotationX - 360)))
                currentRotationX -= 360;
            if (Math.Abs(rotationY - currentRotationY) > Math.Abs(rotationY - (currentRotationY - 360)))
                currentRotationY -= 360;
            if (Math.Abs(rotationZ - currentRotationZ) > Math.Abs(rotationZ - (currentRotationZ - 360)))
                currentRotationZ -= 360;
            // Linear blend: t = 0 gives the start and t = 1 gives the target. With a start of -10
            // and a target of 10, t = 0.5 sets the angle to 0.
            OnFaceTimePropertyChanged = (t) =>
            {
                RotationX = rotationX * t + currentRotationX * (1 - t);
                RotationY = rotationY * t + currentRotationY * (1 - t);
                RotationZ = rotationZ * t + currentRotationZ * (1 - t);
            };
            // When ShowFaceDelay is zero, the final angles are applied at once with no storyboard.
            if (ShowFaceDelay == 0)
                OnFaceTimePropertyChanged(1);
            else
            {
                // Each call builds a new storyboard over FaceTime. The lambda stored above decides
                // which angles the frames produce.
                var showFaceAnimation = new Storyboard()
                {
                    Children = 
                    {
                        new DoubleAnimation()
                        {
                            From = 0,
                            To = 1,
                            Duration = new Duration(TimeSpan.FromSeconds(delay))
                        }
                    }
                };
                Storyboard.SetTarget(showFaceAnimation, this);
                Storyboard.SetTargetProperty(showFaceAnimation, new PropertyPath("FaceTime"));
                showFaceAnimation.Begin();
            }
        }
        /// <summary>
        /// Shows the specified item.
        /// </summary>
        /// <param name="item">The item to be shown.</param>
        /// <exception cref="System.InvalidOperationException">Thrown when the <paramref name="item"/> doesn't exist in <see cref="ItemsControl.Items"/> collection.</exception>
        public void ShowItem(object item)
        {
            // Only items already in Items can be shown. Anything else throws.
            if (!Items.Contains(item))
                throw new InvalidOperationException("The item parameter must be in the Items collection");
            DependencyObject element;
            // Without a container yet, the request is kept and carried out in
            // PrepareContainerForItemOverride.
            if (_itemElements.TryGetValue(item, out element))
                ShowFace(GetFace(element));
            else
                _delayShowFace = item;
        }
        #endregion

        #region ** property RotationX
        /// <summary>
        /// Gets or sets the X angle of rotation.
        /// </summary>
        public double RotationX
        {
            get { return (double)GetValue(RotationXProperty); }
            set { SetValue(RotationXProperty, value); }
        }

        /// <summary>
        /// Identifies the RotationX dependency property.
        /// </summary>
        public static readonly DependencyProperty RotationXProperty = DependencyProperty.Register(
            "RotationX", typeof(double), typeof(C1Cube),
            new PropertyMetadata((d, e) =>
                                     {
                                         var c = d as C1Cube;
                                         var oldValue = (double)e.OldValue;
                                         c.OnRotationXChanged(oldValue);
                                         // Raised after the panel and drag overlay are updated,
                                         // and only while the matching _throw flag is set.
                                         if ((c.RotationXChanged != null) && c._throwRotationXChanged) c.RotationXChanged(c, new PropertyChangedEventArgs<double> { OldValue = (double)e.OldValue, NewValue = (double)e.NewValue });
                                     }
            )
        );

        /// <summary>
        /// Occurs when RotationX property value changed.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<double>> RotationXChanged;

        /// <summary>
        /// Gates RotationXChanged. It starts true, so the event is raised by default.
        /// </summary>
        bool _throwRotationXChanged = true;

        private void OnRotationXChanged(double oldValue)
        {
            // Keeps the panel's angle equal to the property, whether the value came from code, a
            // binding or an animation.
            if (_itemsHost != null)
                _itemsHost.RotationX = RotationX;
            // Rotation changes the panel's projected bounds, so the drag overlay is refitted.
            FixDragSize();
        }
        #endregion

        #region ** property RotationY
        /// <summary>
        /// Gets or sets the Y angle of rotation.
        /// </summary>
        public double RotationY
        {
            get { return (double)GetValue(RotationYProperty); }
            set { SetValue(RotationYProperty, value); }
        }

        /// <summary>
        /// Identifies the RotationY dependency property.
        /// </summary>
        public static readonly DependencyProperty RotationYProperty = DependencyProperty.Register(
            "RotationY", typeof(double), typeof(C1Cube),
            new PropertyMetadata((d, e) =>
                                     {
                                         var c = d as C1Cube;
                                         var oldValue = (double)e.OldValue;
                                         c.OnRotationYChanged(oldValue);
                                         if ((c.RotationYChanged != null) && c._throwRotationYChanged) c.RotationYChanged(c, new PropertyChangedEventArgs<double> { OldValue = (double)e.OldValue, NewValue = (double)e.NewValue });
                                     }
            )
        );

        /// <summary>
        /// Occurs when RotationY property value changed.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<double>> RotationYChanged;

        bool _throwRotationYChanged = true;

        private void OnRotationYChanged(double oldValue)
        {
            // Same rule as RotationX: push the angle to the panel, then refit the drag overlay.
            if (_itemsHost != null)
                _itemsHost.RotationY = RotationY;
            FixDragSize();
        }
        #endregion

        #region ** property RotationZ
        /// <summary>
        /// Gets or sets the Z angle of rotation.
        /// </summary>
        public double RotationZ
        {
            get { return (double)GetValue(RotationZProperty); }
            set { SetValue(RotationZProperty, value); }
        }

        /// <summary>
        /// Identifies the RotationZ dependency property.
        /// </summary>
        public static readonly DependencyProperty RotationZProperty = DependencyProperty.Register(
            "RotationZ", typeof(double), typeof(C1Cube),
            new PropertyMetadata((d, e) =>
                                     {
                                         var c = d as C1Cube;
                                         var oldValue = (double)e.OldValue;
                                         c.OnRotationZChanged(oldValue);
                                         if ((c.RotationZChanged != null) && c._throwRotationZChanged) c.RotationZChanged(c, new PropertyChangedEventArgs<double> { OldValue = (double)e.OldValue, NewValue = (double)e.NewValue });
                                     }
            )
        );

        /// <summary>
        /// Occurs when RotationZ property value changed.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<double>> RotationZChanged;

        bool _throwRotationZChanged = true;

        private void OnRotationZChanged(double oldValue)
        {
            // Same rule as RotationX: push the angle to the panel, then refit the drag overlay.
            if (_itemsHost != null)
                _itemsHost.RotationZ = RotationZ;
            FixDragSize();
        }
        #endregion

        #region ** property ShowFaceDelay
        /// <summary>
        /// Gets or sets the time to completely rotate the cube to specified side, in seconds
        /// </summary>
        public double ShowFaceDelay
        {
            // Defaults to 0.5 seconds. Zero makes face changes immediate.
            get { return (double)GetValue(ShowFaceDelayProperty); }
            set { SetValue(ShowFaceDelayProperty, value); }
        }

        /// <summary>
        /// Identifies the ShowFaceDelay dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowFaceDelayProperty =
            DependencyProperty.Register(
                "ShowFaceDelay", typeof(double), typeof(C1Cube),
                new PropertyMetadata(0.5)
            );
        #endregion

        #region ** property IsDraggable
        /// <summary>
        /// Gets or sets a value that indicates whether the cube is draggable
        /// </summary>
        public bool IsDraggable
        {
            get { return (bool)GetValue(IsDraggableProperty); }
            set { SetValue(IsDraggableProperty, value); }
        }

        /// <summary>
        /// Identifies the IsDraggable dependency property.
        /// </summary>
        public static readonly DependencyProperty IsDraggableProperty =
            DependencyProperty.Register(
                "IsDraggable", typeof(bool), typeof(C1Cube),
                null
            );
        #endregion

        #region ** property IsMouseOver
        /// <summary>
        /// Gets a value indicating whether the mouse pointer is over the control.
        /// </summary>
        public bool IsMouseOver
        {
            get { return (bool)GetValue(IsMouseOverProperty); }
            // Set only by this control, from mouse enter and leave and when the control is
            // disabled.
            internal set { SetValue(IsMouseOverProperty, value); }
        }

        /// <summary>
        /// Identifies the IsMouseOver dependency property.
        /// </summary>
        public static readonly DependencyProperty IsMouseOverProperty =
            DependencyProperty.Register(
                "IsMouseOver", typeof(bool), typeof(C1Cube),
                new PropertyMetadata((d, e) =>
                                         {
                                             var c = d as C1Cube;
                                             if ((c.IsMouseOverChanged != null) && c._throwIsMouseOverChanged) c.IsMouseOverChanged(c, new PropertyChangedEventArgs<bool> { OldValue = (bool)e.OldValue, NewValue = (bool)e.NewValue });
                                             // The event is raised before the visual state
                                             // changes.
                                             c.ChangeVisualStateCommon(true);
                                         }
                )
            );

        /// <summary>
        /// Occurs when IsMouseOver property value changed.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged;
        bool _throwIsMouseOverChanged = true;
        #endregion

        #region ** property ForceMouseOver
        /// <summary>
        /// Keeps the MouseOver visual state even when the pointer is not over the control.
        /// </summary>
        internal bool ForceMouseOver
        {
            get { return (bool)GetValue(ForceMouseOverProperty); }
            set { SetValue(ForceMouseOverProperty, value); }
        }

        internal static readonly DependencyProperty ForceMouseOverProperty =
            DependencyProperty.Register(
                "ForceMouseOver", typeof(bool), typeof(C1Cube),
                new PropertyMetadata((d, e) =>
                                         {
                                             var c = d as C1Cube;
                                             c.ChangeVisualStateCommon(true);
                                         })
            );
        #endregion

        #region ** property Face
        /// <summary>
        /// Gets a value that indicates the <see cref="CubeFace"/> of the specified element.
        /// </summary>
        /// <param name="element">The element from which to read the property value.</param>
        /// <returns>Value of the property</returns>
        /// <exception cref="System.ArgumentNullException">Thrown when <paramref name="element"/> is null.</exception>
        public static CubeFace GetFace(DependencyObject element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            return (CubeFace)element.GetValue(FaceProperty);
        }
        /// <summary>
        /// Sets a value that indicates the <see cref="CubeFace"/> of the specified element.
        /// </summary>
        /// <param name="element">The element to which to write the property value.</param>
        /// <param name="value">New value of the property.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when <paramref name="element"/> is null.</exception>
        public static void SetFace(DependencyObject element, CubeFace value)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            element.SetValue(FaceProperty, value);
        }

        /// <summary>
        /// Identifies the Face dependency property.
        /// </summary>
        public static readonly DependencyProperty FaceProperty =
            DependencyProperty.RegisterAttached(
                "Face", typeof(CubeFace), typeof(C1Cube),
                new PropertyMetadata((d, e) =>
                                         {
                                         })
            );
        #endregion

        #region ** event handles

        void C1Control_MouseLeave(object sender, MouseEventArgs e)
        {
            // Only a real mouse changes hover state. Other pointer types leave IsMouseOver as it
            // is.
            if (C1InputEventArgs.GetPointerType(e) == C1PointerDeviceType.Mouse)
                IsMouseOver = false;
        }

        void C1Control_MouseEnter(object sender, MouseEventArgs e)
        {
            if (C1InputEventArgs.GetPointerType(e) == C1PointerDeviceType.Mouse)
                IsMouseOver = true;
        }

        #endregion

        #region ** ctor
        /// <summary>
        /// Initializes a new instance of the C1Cube class.
        /// </summary>
        public C1Cube()
        {
            DefaultStyleKey = typeof(C1Cube);

            // The first state is applied without transitions, so the control does not animate into
            // its initial look.
            Loaded += (s, e) => { ChangeVisualStateCommon(false); };

            IsEnabledChanged += (s, a) =>
            {
                // A disabled control cannot stay hovered. This is cleared before the state is
                // recomputed.
                if (!IsEnabled)
                    IsMouseOver = false;
                ChangeVisualStateCommon(true);
            };

            MouseEnter += C1Control_MouseEnter;
            MouseLeave += C1Control_MouseLeave;
            SetCustomDefaultValues();
        }
        #endregion

        #region ** part getters
        /// <summary>
        /// Called when the template's tree has been generated.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">
        /// When a template cannot be applied to a specific class or 
        /// when a supposedly required part is missing and
        /// the current environment is not identified as design-time.
        /// </exception>
        public override void OnApplyTemplate()
        {
            string errors = string.Empty;
            base.OnApplyTemplate();
            // Set before the parts are read and reset below if any part check reports an error.
            _isLoaded = true;
            // Drag is optional. Without it, the cube still rotates from code but not by dragging.
            _elementDrag = GetTemplateChild<FrameworkElement>(DragElementName, false, ref errors);

            if (_elementDrag != null)
                InitializeDragPart();
            if (!string.IsNullOrEmpty(errors))
            {
                _isLoaded = false;
                // Errors throw only when a template is set and the control is not in the designer.
                // Otherwise the control stays unloaded and without a visual state.
                if (Template != null && !PlatformIndependent.IsInDesignMode(this))
                    throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Template cannot be applied to C1Cube.\nDetails: {0}", errors));
            }
            else
                ChangeVisualStateCommon(false);
        }
        private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
        {
            // Returns null when the part is absent or of another type. VerifyTemplateChild gets
            // the expected type and the required flag and reports into errors.
            var child = GetTemplateChild(childName);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName,
                child, required, ref errors);
            return child as T;
        }
        private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
        {
            var resource = root.Resources[resourceName];
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, resource, required, ref errors);
            return resource as T;
        }
        private static Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
        {
            return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
        }
        #endregion

        #region ** ItemsControl overrides
        /// <summary>
        /// Prepares the specified element to display the specified item.
        /// </summary>
        /// <param name="element">The container element.</param>
        /// <param name="item">The item.</param>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            FrameworkElement fe;

            base.PrepareContainerForItemOverride(element, item);
            // Recorded before the pending check, so ShowItem can find this container from now on.
            _itemElements[item] = element;
            // Compared with == on object, that is by reference, against the item waiting in
            // ShowItem.
            if (_delayShowFace == item)
                ShowFace(GetFace(element));
            // The panel is looked up only until it is found. Later containers skip this.
            if (_itemsHost != null) return;
            fe = element as FrameworkElement;
            if (fe != null)
            {
                // The first container whose visual parent is a C1CubePanel supplies the host. If
                // the parent is something else, the lookup is retried on the next container.
                _itemsHost = VisualTreeHelper.GetParent(fe) as C1CubePanel;
                if (_itemsHost != null)
                {
                    // Angles set before the host existed are applied to it now.
                    _itemsHost.RotationX = RotationX;
                    _itemsHost.RotationY = RotationY;
                    _itemsHost.RotationZ = RotationZ;
                    FixDragSize();
                    // Subscribed once, because this branch runs only on the call that first finds
                    // the host.
                    _itemsHost.SizeChanged += (s, e) => FixDragSize();
                }
            }
        }

        /// <summary>
        /// Undoes the effects of the PrepareContainerForItemOverride method.
        /// </summary>
        /// <param name="element">The container element.</param>
        /// <param name="item">The item.</param>
        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);
            // After removal, ShowItem for this item waits again for a new container.
            _itemElements.Remove(item);
        }
        #endregion

        /// <summary>
        /// Stretches the Drag element over the panel's bounds and moves it to the panel's position,
        /// so the drag area covers the cube at its current rotation. It does nothing until both the
        /// panel and the part exist.
        /// </summary>
        private void FixDragSize()
        {
            if (_itemsHost == null || _elementDrag == null)
                return;
            var bounds = _itemsHost.GetBounds();
            var now = DateTime.Now;
            // The bounds' top-left corner is converted into this control's coordinates, since the
            // drag element is positioned relative to the control.
            var itemsHostPoint = _itemsHost.C1TransformToVisual(this).Transform(new Point(bounds.X, bounds.Y));
            // Scale comes before translate, so the offset is not scaled. The element's size
            // becomes the bounds' size, and its top-left corner lands at the converted point.
            _elementDrag.RenderTransform = new TransformGroup()
            {
                Children =
                        {
                            new ScaleTransform()
                            {
                                ScaleX = bounds.Width / _elementDrag.ActualWidth,
                                ScaleY = bounds.Height / _elementDrag.ActualHeight,
                            },
                            new TranslateTransform()
                            {
                                X = itemsHostPoint.X, Y = itemsHostPoint.Y
                            }
                        }
            };
        }
        /// <summary>
        /// Modify the current visual state of the <see cref="C1Cube">control</see>.
        /// </summary>
        /// <param name="useTransitions">
        /// True to use transitions when updating the visual state; otherwise, false.
        /// </param>
        protected void ChangeVisualStateCommon(bool useTransitions)
        {
            // States are applied in order and the last one wins. Disabled applies when not
            // enabled. When enabled, MouseOver is set and then replaced by Normal unless the
            // control is hovered or ForceMouseOver is set.
            if (!IsEnabled)
            {
                VisualStateHelper.GoToState(this, VisualStateHelper.StateDisabled, useTransitions);
            }

            if (IsEnabled)
                VisualStateHelper.GoToState(this, VisualStateHelper.StateMouseOver, useTransitions);

            if (IsEnabled && !IsMouseOver && !ForceMouseOver)
                VisualStateHelper.GoToState(this, VisualStateHelper.StateNormal, useTransitions);
        }
    }
}
