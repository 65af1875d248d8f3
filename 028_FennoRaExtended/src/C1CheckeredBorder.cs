/*
 * Draws a checkerboard of alternating brushes inside a templated Canvas part, clipped to a rounded
 * rectangle. OnApplyTemplate fetches the Canvas and subscribes to its SizeChanged, so the clip and
 * squares are first built when the part gets a size. Later changes to either brush or to
 * SquareWidth rebuild the squares through UpdateSquares. UpdateSquares does nothing while the part
 * is missing, and it discards and recreates every Rectangle on each call.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Linq;
using System.Windows.Shapes;

namespace FennoRa.Extended
{
    /// <summary>
    /// Represents a control that displays a checkered background behind a specified Content.
    /// </summary>
    [TemplatePart(Name = BackgroundElementName, Type = typeof(Canvas))]
    public class C1CheckeredBorder : Control
    {
        #region fields
        /// <summary>
        /// Name the control template must give its Canvas; it matches the TemplatePart attribute on
        /// the class.
        /// </summary>
        internal const string BackgroundElementName = "Background";
        /// <summary>
        /// Null until a template supplying the part is applied; UpdateSquares checks it before
        /// drawing.
        /// </summary>
        internal Canvas _elementBackground;
        #endregion

        #region constructors
        /// <summary>
        /// Initializes new instance of <see cref="C1CheckeredBorder"/>.
        /// </summary>
        public C1CheckeredBorder()
        {
            // Makes the control look up its default style by its own type rather than by Control.
            this.DefaultStyleKey = typeof(C1CheckeredBorder);
        }
        #endregion


        #region public

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            string errors = string.Empty;
            base.OnApplyTemplate();
            // Missing required parts are collected into errors, not thrown at once, so the part can
            // still be null here and is checked before use.
            _elementBackground = this.GetTemplateChild<Canvas>(BackgroundElementName, true, ref errors);

            if (_elementBackground != null)
            {
                // Subscribes the resize handler once per template application; the squares are not
                // drawn here but on the Canvas's first SizeChanged.
                InitializeBackgroundPart();
            }


            // Non-empty errors mean a required part is missing; outside design mode this throws
            // and the template is rejected, while with no template at all the method returns
            // quietly.
            if (!string.IsNullOrEmpty(errors))
            {
                if (this.Template == null)
                    return;
                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(
                        string.Format(CultureInfo.InvariantCulture,
                                      "Template cannot be applied to C1CheckeredBorder.\n" +
                        "Details: {0}", new object[] { errors }));
                }
            }
            else
            {
                // Runs only when no part was missing.
                this.OnAfterApplyTemplate();
            }
        }

        #endregion

        #region private
        /// <summary>
        /// Looks the part up by name, records a message in errors if it is required and absent or
        /// of the wrong type, and returns it cast with as, so a mismatch gives null rather than an
        /// exception.
        /// </summary>
        private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
        {
            var dependencyObject = this.GetTemplateChild(childName);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName,
                                                    dependencyObject, required, ref errors);
            return dependencyObject as T;
        }
        /// <summary>
        /// Reads a value from the Resources dictionary of root instead of the template tree; the
        /// checks and the null-on-mismatch behaviour match the part lookup above.
        /// </summary>
        private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required,
                                             ref string errors) where T : class
        {
            var obj = root.Resources[resourceName];
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, obj, required,
                                                    ref errors);
            return obj as T;
        }

        /// <summary>
        /// Storyboard shorthand for the generic resource lookup.
        /// </summary>
        private static Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required,
                                             ref string errors)
        {
            return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
        }


        private void OnAfterApplyTemplate()
        {
        }
        private void InitializeBackgroundPart()
        {
            // The anonymous handler cannot be detached, so each call adds another subscription to
            // this Canvas.
            this._elementBackground.SizeChanged += delegate(object s, SizeChangedEventArgs e)
            {
                // The clip covers the whole canvas at its new size; corner rounding takes the X
                // radius from CornerRadius.TopLeft and the Y radius from CornerRadius.TopRight, so
                // the four corners share one shape.
                _elementBackground.Clip = new RectangleGeometry()
                {
                    Rect = new Rect(0, 0, _elementBackground.ActualWidth, _elementBackground.ActualHeight),
                    RadiusX = CornerRadius.TopLeft,
                    RadiusY = CornerRadius.TopRight
                };
                // Redraws because the number of rows and columns depends on the canvas size.
                UpdateSquares();
            };            
        }
        #endregion

        /// <summary>
        /// Default is an opaque light grey; a change triggers a redraw and then the
        /// SquareBrushChanged event.
        /// </summary>
        public static readonly DependencyProperty SquareBrushProperty =
            DependencyProperty.Register(
                "SquareBrush",
                typeof(Brush),
                typeof(C1CheckeredBorder),
                new PropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 215, 215, 215)), OnSquareBrushPropertyChanged));

        /// <summary>
        /// Gets or sets brush used to paint "dark" squares.
        /// </summary>
        public Brush SquareBrush
        {
            get { return (Brush)GetValue(SquareBrushProperty); }
            set { SetValue(SquareBrushProperty, value); }
        }

        private void OnSquareBrushChanged(Brush oldValue)
        {
            UpdateSquares();
        }


        public event EventHandler<PropertyChangedEventArgs<Brush>> SquareBrushChanged;

        /// <summary>
        /// The event is raised only while this flag is true.
        /// </summary>
        private bool _throwSquareBrushChanged = true;

        private static void OnSquareBrushPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1CheckeredBorder owner = d as C1CheckeredBorder;
            Brush oldValue = (Brush)e.OldValue;
            // Redraws before subscribers are told, so handlers already see the new squares.
            owner.OnSquareBrushChanged(oldValue);
            if ((owner.SquareBrushChanged != null) && owner._throwSquareBrushChanged)
                owner.SquareBrushChanged(owner, new PropertyChangedEventArgs<Brush>(){OldValue=(Brush)e.OldValue, NewValue=(Brush)e.NewValue});

        }


        /// <summary>
        /// Default is white; it fills squares whose column plus row is odd.
        /// </summary>
        public static readonly DependencyProperty AlternatingSquareBrushProperty =
            DependencyProperty.Register(
                "AlternatingSquareBrush",
                typeof(Brush),
                typeof(C1CheckeredBorder),
                new PropertyMetadata(new SolidColorBrush(Colors.White), OnAlternatingSquareBrushPropertyChanged));

        /// <summary>
        /// Gets or sets brush used to paint "bright" squares.
        /// </summary>
        public Brush AlternatingSquareBrush
        {
            get { return (Brush)GetValue(AlternatingSquareBrushProperty); }
            set { SetValue(AlternatingSquareBrushProperty, value); }
        }

        private void OnAlternatingSquareBrushChanged(Brush oldValue)
        {
            UpdateSquares();
        }


        public event EventHandler<PropertyChangedEventArgs<Brush>> AlternatingSquareBrushChanged;

        /// <summary>
        /// The event is raised only while this flag is true.
        /// </summary>
        private bool _throwAlternatingSquareBrushChanged = true;

        private static void OnAlternatingSquareBrushPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1CheckeredBorder owner = d as C1CheckeredBorder;
            Brush oldValue = (Brush)e.OldValue;
            owner.OnAlternatingSquareBrushChanged(oldValue);
            if ((owner.AlternatingSquareBrushChanged != null) && owner._throwAlternatingSquareBrushChanged)
                owner.AlternatingSquareBrushChanged(owner, new PropertyChangedEventArgs<Brush>() { OldValue = (Brush)e.OldValue, NewValue = (Brush)e.NewValue });

        }

        /// <summary>
        /// Default is 4 device-independent units; values of zero or below are reverted in
        /// OnSquareWidthChanged.
        /// </summary>
        public static readonly DependencyProperty SquareWidthProperty =
            DependencyProperty.Register(
                "SquareWidth",
                typeof(double),
                typeof(C1CheckeredBorder),
                new PropertyMetadata((double)4, OnSquareWidthPropertyChanged));

        /// <summary>
        /// Gets or sets width of checkered square.
        /// </summary>
        public double SquareWidth
        {
            get { return (double)GetValue(SquareWidthProperty); }
            set { SetValue(SquareWidthProperty, value); }
        }

        private void OnSquareWidthChanged(double oldValue)
        {
            // Guards UpdateSquares from dividing by zero or a negative width; NaN also fails this
            // test and is reverted.
            if (this.SquareWidth > 0)
            {

                UpdateSquares();
            }
            else
            {
                // Writing the old value back fires the property callback again, which redraws and
                // raises SquareWidthChanged for the restore. The outer callback then also raises
                // the event for the rejected value, so subscribers see both.
                SquareWidth = oldValue;
            }
            
        }

        public event EventHandler<PropertyChangedEventArgs<double>> SquareWidthChanged;
        private bool _throwSquareWidthChanged = true;
        private static void OnSquareWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1CheckeredBorder owner = d as C1CheckeredBorder;
            double oldValue = (double)e.OldValue;
            owner.OnSquareWidthChanged(oldValue);
            if ((owner.SquareWidthChanged != null) && owner._throwSquareWidthChanged)
                owner.SquareWidthChanged(owner, new PropertyChangedEventArgs<double>() { OldValue = (double)e.OldValue, NewValue = (double)e.NewValue });

        }

        /// <summary>
        /// No metadata, so the default is an all-zero CornerRadius and a change does not refresh
        /// the clip until the next SizeChanged.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register(
                "CornerRadius",
                typeof(CornerRadius),
                typeof(C1CheckeredBorder),
                null);

        /// <summary>
        /// Gets or sets C1CheckeredBorder corner radius.
        /// </summary>
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        private void UpdateSquares()
        {
            // Before a template supplies the Canvas, brush and width changes do nothing.
            if (_elementBackground != null)
            {
                _elementBackground.Children.Clear();

                // Comparing the int counter with a fractional quotient rounds the column count up,
                // so a partial column is drawn. For width 10 and SquareWidth 4, 10/4 = 2.5, and
                // columns 0, 1 and 2 are made.
                for (int x = 0; x < _elementBackground.ActualWidth / SquareWidth; x++)
                {
                    for (int y = 0; y < _elementBackground.ActualHeight / SquareWidth; y++)
                    {
                        Rectangle rectangle = new Rectangle();

                        // Cells where column plus row is even get SquareBrush. Cell (0,0) is dark,
                        // (1,0) and (0,1) are bright, and (1,1) is dark again.
                        rectangle.Fill = ((x + y) % 2 == 0) ? SquareBrush : AlternatingSquareBrush;

                        // The last column is trimmed to fit. In the width 10 example, column 2
                        // starts at 8 and gets min(4, 10 - 8) = 2; Math.Max keeps the width from
                        // going negative.
                        rectangle.Width = Math.Max(0, Math.Min(SquareWidth, _elementBackground.ActualWidth - x * SquareWidth));

                        rectangle.Height = Math.Max(0, Math.Min(SquareWidth, _elementBackground.ActualHeight - y * SquareWidth));

                        // Each square is placed absolutely by its index times SquareWidth, which
                        // is why the part must be a Canvas.
                        Canvas.SetLeft(rectangle, x * SquareWidth);
                        Canvas.SetTop(rectangle, y * SquareWidth);

                        _elementBackground.Children.Add(rectangle);
                    }
                }
            }
        }
    }
}
