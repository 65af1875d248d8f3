/*
 * Builds and drives a sticky-note style popup for one PDF text annotation: a bordered panel with
 * author, date and editable contents, joined by a line to the annotation's anchor point on the
 * page. The constructor builds the panel inside its own vertically flipped canvas on the page
 * element, then hooks a tap on the mark element to toggle the panel and a drag on the panel to
 * move it. CreateStickyNode can also make a separate node draggable, which moves the anchor point.
 * Each of these paths ends in UpdateConnectLine, which reads the shared anchor point and the
 * panel's canvas position. The panel is placed only on its first show, stacked below the previous
 * annotation's panel.
 */
namespace FennoRa.PdfViewer
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System.Windows.Input;
    using System.Collections.Generic;
    using System.Windows.Browser;
    using System.Linq;

    internal class TextAnnotation
    {
        Point _startPoint;
        // 记录移动的坐标
        Point _movePoint;

        TextBlock _txtAuthor;
        TextBlock _txtDate;
        Border _rootBorder;
        TextBox _textContent;
        Canvas rootCanvas;
        Line _connectLine;
        Point _anchorPoint;
        Button _closeButton;
        /// <summary>
        /// Host page; it must be assigned before CreateAnnotationPanel, which adds the canvas to
        /// its children.
        /// </summary>
        PdfPageElement pageElement;
        /// <summary>
        /// Optional draggable node; the drag code treats it as a Canvas whose first child marks the
        /// anchor.
        /// </summary>
        FrameworkElement StickyNode { get; set; }
        /// <summary>
        /// Pointer offset inside StickyNode when a drag starts, so the node keeps its grab point
        /// instead of jumping to the cursor.
        /// </summary>
        Point _stickyNodePoint;
        /// <summary>
        /// Set after the first SwitchAnnotationPanel call, so later shows keep wherever the user
        /// dragged the panel.
        /// </summary>
        bool _isInitShowLocation;
        /// <summary>
        /// True once a sticky-node drag has moved; while it is set, tapHelper_Tapped ignores taps.
        /// </summary>
        bool _isDraging;

        internal FrameworkElement MarkElement { get; private set; }
        /// <summary>
        /// Raw annotation dictionary; it also serves as the key for finding this annotation's order
        /// on the page in GetInitialY.
        /// </summary>
        internal Dictionary<string, object> Annotation { get; private set; }

        // 获取Annotations的大致位置和大小
        public Rect CurrentArea
        {
            get
            {
                // Uses the fixed Width and Height (150 each) rather than the rendered size, so the
                // value is valid even while the panel is collapsed.
                return new Rect(
                    Canvas.GetLeft(_rootBorder),
                    Canvas.GetTop(_rootBorder),
                    _rootBorder.Width, _rootBorder.Height);
            }
        }

        /// <summary>
        /// The drag handlers are attached only when canDrag is true; otherwise the node is just
        /// remembered.
        /// </summary>
        public void CreateStickyNode(FrameworkElement element, bool canDrag)
        {
            StickyNode = element;
            if (canDrag)
            {
                C1DragHelper drag = new C1DragHelper(element, C1DragHelperMode.TranslateXY, 10, true, false, false, false);
                drag.DragStarting += new EventHandler<C1DragStartingEventArgs>(stickNodeDraging);
                drag.DragDelta += new EventHandler<C1DragDeltaEventArgs>(stickNodeDragDelta);
                drag.DragCompleted += new EventHandler<C1DragCompletedEventArgs>(drag_DragCompleted);
            }
        }

        void drag_DragCompleted(object sender, C1DragCompletedEventArgs e)
        {
            _isDraging = false;
            SwitchLine(false);
        }

        /// <summary>
        /// Moves the node to pointer minus grab offset. It then reads the new position of the
        /// node's first child in page coordinates as the anchor and redraws the line. It needs the
        /// node's parent to be a Canvas and the node to be a Canvas with at least one child.
        /// </summary>
        void stickNodeDragDelta(object sender, C1DragDeltaEventArgs e)
        {
            var container = StickyNode.Parent as Canvas;
            var point = e.GetPosition(container);
            // Example: a grab offset of (5,5) and a pointer at (100,80) in the container give the
            // node a left of 95 and a top of 75.
            Point correctedPoint = new Point(point.X - _stickyNodePoint.X, point.Y - _stickyNodePoint.Y);
            Canvas.SetLeft(StickyNode, correctedPoint.X);
            Canvas.SetTop(StickyNode, correctedPoint.Y);
            _anchorPoint = (StickyNode as Canvas).Children[0].TransformToVisual(pageElement).Transform(new Point());
            SwitchLine(true);
            this.UpdateConnectLine();
            _isDraging = true;
        }

        void stickNodeDraging(object sender, C1DragStartingEventArgs e)
        {
            _stickyNodePoint = e.GetPosition(StickyNode);
        }
        /// <summary>
        /// The order matters: CreateAnnotationPanel creates _connectLine and _rootBorder, which are
        /// hooked below, and the text fields are filled last by SetAnnotationInfo.
        /// </summary>
        public TextAnnotation(FrameworkElement markElement, Dictionary<string, object> annotation, Point anchorPoint, PdfPageElement pdfPageElement)
        {
            pageElement = pdfPageElement;
            _anchorPoint = anchorPoint;

            CreateAnnotationPanel();

            Annotation = annotation;
            MarkElement = markElement;
            // Recalculates the line on every layout pass of the line, so it follows page moves or
            // zooms without explicit calls.
            this._connectLine.LayoutUpdated += new EventHandler(_connectLine_LayoutUpdated);

            C1TapHelper _tapHelper = new C1TapHelper(MarkElement, false);
            _tapHelper.Tapped += new EventHandler<C1TappedEventArgs>(tapHelper_Tapped);

            // 绑定到_rootBorder的原因是，可以保证当在_rootborder点击mouss后不会触发_tapHelper
            C1DragHelper _dragHelper = new C1DragHelper(_rootBorder, C1DragHelperMode.TranslateXY, 1, true, false, false, false);
            _dragHelper.DragStarting += new EventHandler<C1DragStartingEventArgs>(dragHelper_DragStarting);
            _dragHelper.DragDelta += new EventHandler<C1DragDeltaEventArgs>(dragHelper_DragDelta);

            // Only the keys present in the dictionary are copied; absent keys leave the text
            // blocks empty.
            SetAnnotationInfo(annotation);
        }

        /// <summary>
        /// Toggles panel and line together, based on whether the panel is visible now.
        /// </summary>
        void tapHelper_Tapped(object sender, C1TappedEventArgs e)
        {
            if (_isDraging)
                return;

            var p = e.GetPosition(MarkElement);

            bool isAlreadyShown = _rootBorder.Visibility == Visibility.Visible;

            SwitchAnnotationPanel(!isAlreadyShown);
            SwitchLine(!isAlreadyShown);
        }

        void _connectLine_LayoutUpdated(object sender, EventArgs e)
        {
            this.UpdateConnectLine();
        }

        /// <summary>
        /// Keeps the panel under the pointer at the offset captured in dragHelper_DragStarting, in
        /// rootCanvas coordinates, and redraws the line to the panel's new corner.
        /// </summary>
        void dragHelper_DragDelta(object sender, C1DragDeltaEventArgs e)
        {
            var point = e.GetPosition(rootCanvas);
            Canvas.SetLeft(_rootBorder, point.X - _movePoint.X);
            Canvas.SetTop(_rootBorder, point.Y - _movePoint.Y);
            this.UpdateConnectLine();
        }

        void dragHelper_DragStarting(object sender, C1DragStartingEventArgs e)
        {
            _movePoint = e.GetPosition(_rootBorder);
        }

        /// <summary>
        /// Builds a 150 by 150 panel on a four-row grid. Rows 0 to 2 size to content and hold the
        /// author with the close button, the date, and a thin rule. Row 3 takes the rest and holds
        /// a scrolling, wrapping TextBox for the contents.
        /// </summary>
        private void CreateAnnotationPanel()
        {
            rootCanvas = new Canvas();
            _rootBorder = new Border();
            _rootBorder.MouseEnter += new MouseEventHandler(_rootBorder_MouseEnter);
            _rootBorder.MouseLeave += new MouseEventHandler(_rootBorder_MouseLeave);
            Grid grid = new Grid();
            _rootBorder.Child = grid;

            _rootBorder.BorderBrush = new SolidColorBrush(Colors.Black);
            _rootBorder.BorderThickness = new Thickness(1);
            _rootBorder.Height = 150;
            _rootBorder.Width = 150;

            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            // The semi-transparent alpha of 175 is the resting value; the mouse handlers switch it
            // between 175 and 255.
            grid.Background = new SolidColorBrush(Color.FromArgb(175, 255, 255, 230));

            _txtAuthor = new TextBlock { Margin = new Thickness(10, 2, 0, 2) };
            Grid.SetRow(_txtAuthor, 0);
            grid.Children.Add(_txtAuthor);

            _txtDate = new TextBlock { Margin = new Thickness(10, 2, 0, 4) };
            Grid.SetRow(_txtDate, 1);

            // The close button sits at the top right of row 0, over the author row; clicking it
            // hides both panel and line.
            var _close = _closeButton = new Button() { Width = 12, Height = 12, VerticalAlignment = VerticalAlignment.Top, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 2, 5, 2) };
            _close.Template = CreateCloseButtonTemplate();
            var rect = new Rectangle() { Height = 2, Width = 8, Fill = new SolidColorBrush(Color.FromArgb(255, 130, 130, 87)), RadiusX = 1, RadiusY = 1 };
            _close.Click += new RoutedEventHandler((s, e) => HideAnnotationPanel());
            _close.Content = rect;

            grid.Children.Add(_close);
            Grid.SetRow(_close, 0);

            var bottomStraightLine = new Rectangle();
            bottomStraightLine.Height = 0.5;
            bottomStraightLine.Fill = bottomStraightLine.Stroke = new SolidColorBrush(Colors.Black);
            bottomStraightLine.HorizontalAlignment = HorizontalAlignment.Stretch;
            bottomStraightLine.VerticalAlignment = VerticalAlignment.Top;
            bottomStraightLine.Margin = new Thickness(10, 0, 10, 0);
            grid.Children.Add(bottomStraightLine);
            Grid.SetRow(bottomStraightLine, 2);


            ScrollViewer sv = new ScrollViewer { Margin = new Thickness(4, 12, 4, 12) };
            _textContent = new TextBox { TextWrapping = TextWrapping.Wrap };
            sv.VerticalAlignment = _textContent.VerticalAlignment = VerticalAlignment.Stretch;
            sv.HorizontalAlignment = _textContent.HorizontalAlignment = HorizontalAlignment.Stretch;
            sv.Content = _textContent;

            grid.Children.Add(sv);
            Grid.SetRow(sv, 3);

            // The date block is added after the other children, so it is drawn above them in the
            // grid.
            grid.Children.Add(_txtDate);

            _connectLine = new Line { Stroke = new SolidColorBrush(Colors.Black), StrokeThickness = 1 };

            // The line is added before the border, so the border covers the line's end at its
            // corner.
            rootCanvas.Children.Add(_connectLine);
            rootCanvas.Children.Add(_rootBorder);

            pageElement.Children.Add(rootCanvas);
            // The panel starts collapsed; the Loaded handler below shows it once it is in the
            // visual tree.
            _rootBorder.Visibility = Visibility.Collapsed;

            //需要转置这个元素，因为PdfView会把所有的元素高度取负数，同时这个元素层叠在PdfPageElement之上，不会收到影响
            Matrix matrix = new Matrix(1, 0, 0, -1, 0, 0);
            rootCanvas.RenderTransform = new MatrixTransform { Matrix = matrix };
            // The canvas is raised above other page children, and the panel above the line.
            Canvas.SetZIndex(rootCanvas, 1);
            Canvas.SetZIndex(_rootBorder, 5);
            // The first show happens on Loaded, so the initial placement in SwitchAnnotationPanel
            // can transform coordinates and look up the sibling panels.
            _rootBorder.Loaded += (s, e) => SwitchAnnotationPanel(true);

        }

        /// <summary>
        /// Changes only the alpha of the grid's existing brush in place and keeps its RGB values.
        /// </summary>
        void SetGridBackground(byte alpha)
        {
            var grid = _rootBorder.Child as Grid;
            var brush = grid.Background as SolidColorBrush;
            var color = brush.Color;
            brush.Color = Color.FromArgb(alpha, color.R, color.G, color.B);
        }

        /// <summary>
        /// While the pointer is over the panel it becomes opaque and its connecting line is shown.
        /// </summary>
        void _rootBorder_MouseEnter(object sender, MouseEventArgs e)
        {
            this.SetGridBackground(255);
            this.SwitchLine(true);
        }

        void _rootBorder_MouseLeave(object sender, MouseEventArgs e)
        {
            this.SetGridBackground(175);
            this.SwitchLine(false);
        }

        /// <summary>
        /// Parses an inline XAML template for the small close button, with states for mouse over,
        /// pressed, disabled and focused.
        /// </summary>
        private ControlTemplate CreateCloseButtonTemplate()
        {
            string xaml =
            @"
			<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' TargetType='Button'>
						<Grid>
							<VisualStateManager.VisualStateGroups>
								<VisualStateGroup x:Name='CommonStates'>
									<VisualState x:Name='Normal'/>
									<VisualState x:Name='MouseOver'>
										<Storyboard>
											<ObjectAnimationUsingKeyFrames BeginTime='00:00:00' Duration='00:00:00.0010000' Storyboard.TargetName='MouseOverElement' Storyboard.TargetProperty='(UIElement.Visibility)'>
												<DiscreteObjectKeyFrame KeyTime='00:00:00'>
													<DiscreteObjectKeyFrame.Value>
														<Visibility>Visible</Visibility>
													</DiscreteObjectKeyFrame.Value>
												</DiscreteObjectKeyFrame>
											</ObjectAnimationUsingKeyFrames>
											<ColorAnimationUsingKeyFrames BeginTime='00:00:00' Duration='00:00:00.0010000' Storyboard.TargetName='Background' Storyboard.TargetProperty='(Border.Background).(SolidColorBrush.Color)'>
												<EasingColorKeyFrame KeyTime='00:00:00' Value='#FFFEFE80'/>
											</ColorAnimationUsingKeyFrames>
										</Storyboard>
										
									</VisualState>
									<VisualState x:Name='Pressed'>
										<Storyboard>
											<ObjectAnimationUsingKeyFrames BeginTime='00:00:00' Duration='00:00:00.0010000' Storyboard.TargetName='MouseOverElement' Storyboard.TargetProperty='(UIElement.Visibility)'>
												<DiscreteObjectKeyFrame KeyTime='00:00:00'>
													<DiscreteObjectKeyFrame.Value>
														<Visibility>Visible</Visibility>
													</DiscreteObjectKeyFrame.Value>
												</DiscreteObjectKeyFrame>
											</ObjectAnimationUsingKeyFrames>
										</Storyboard>
										
									</VisualState>
									<VisualState x:Name='Disabled'>
										<Storyboard>
											<DoubleAnimationUsingKeyFrames Storyboard.TargetName='DisabledVisualElement' Storyboard.TargetProperty='Opacity'>
												<SplineDoubleKeyFrame KeyTime='0' Value='.55'/>
											</DoubleAnimationUsingKeyFrames>
										</Storyboard>
									</VisualState>
								</VisualStateGroup>
								<VisualStateGroup x:Name='FocusStates'>
									<VisualState x:Name='Focused'>
										<Storyboard>
											<DoubleAnimationUsingKeyFrames Storyboard.TargetName='FocusVisualElement' Storyboard.TargetProperty='Opacity'>
												<SplineDoubleKeyFrame KeyTime='0' Value='1'/>
											</DoubleAnimationUsingKeyFrames>
										</Storyboard>
									</VisualState>
									<VisualState x:Name='Unfocused'/>
								</VisualStateGroup>
							</VisualStateManager.VisualStateGroups>
							<Border x:Name='Background' BorderThickness='1' BorderBrush='#FFB3B383' CornerRadius='1' Background='#FFEAEAC9'/>
							<Border x:Name='MouseOverElement' BorderThickness='1' BorderBrush='#FFFEFE80' CornerRadius='2' Margin='-1' Visibility='Collapsed'/>
							<ContentPresenter x:Name='contentPresenter' HorizontalAlignment='{TemplateBinding HorizontalContentAlignment}' VerticalAlignment='{TemplateBinding VerticalContentAlignment}' Content='{TemplateBinding Content}' ContentTemplate='{TemplateBinding ContentTemplate}'/>
							<Rectangle x:Name='DisabledVisualElement' Fill='#FFFFFFFF' RadiusX='3' RadiusY='3' IsHitTestVisible='false' Opacity='0'/>
							<Rectangle x:Name='FocusVisualElement' Stroke='#FF6DBDD1' StrokeThickness='1' RadiusX='2' RadiusY='2' Margin='1' IsHitTestVisible='false' Opacity='0'/>
						</Grid>
					</ControlTemplate>";

            return PlatformIndependent.C1LoadXaml<ControlTemplate>(xaml);
        }

        /// <summary>
        /// Reads /T as author, /Contents as body and /CreationDate as date, decoding each stored
        /// value through PdfEncoding.
        /// </summary>
        internal void SetAnnotationInfo(Dictionary<string, object> annot)
        {
            object temp = null;
            if (annot.TryGetValue("/T", out temp))
            {
                _txtAuthor.Text = PdfEncoding.GetString(temp as byte[]);
            }

            if (annot.TryGetValue("/Contents", out temp))
            {
                _textContent.Text = PdfEncoding.GetString(temp as byte[]);
            }

            if (annot.TryGetValue("/CreationDate", out temp))
            {
                _txtDate.Text = CreateDateString(PdfEncoding.GetString(temp as byte[]));
            }
        }

        /// <summary>
        /// Drops a leading "D:" and then slices fixed positions, so it expects at least 14
        /// characters after that prefix. Example: "D:12345678901234" becomes "1234/56/78/
        /// 90:12:34"; any characters after the first 14 are ignored.
        /// </summary>
        string CreateDateString(string str)
        {
            string newDateString = "";
            if (str.StartsWith("D:"))
                str = str.Remove(0, 2);
            newDateString = str.Substring(0, 4) + "/";
            newDateString += str.Substring(4, 2) + "/";
            newDateString += str.Substring(6, 2) + "/ ";
            newDateString += str.Substring(8, 2) + ":";
            newDateString += str.Substring(10, 2) + ":";
            newDateString += str.Substring(12, 2);
            return newDateString;
        }

        /// <summary>
        /// On the first call it places the panel, hides the line and sets _isInitShowLocation;
        /// every call then sets visibility and redraws the line.
        /// </summary>
        internal void SwitchAnnotationPanel(bool isShow)
        {
            if (!_isInitShowLocation)
            {
                // 获取页面与annot对应的坐标
                Point temp = pageElement.TransformToVisual(rootCanvas).Transform(_anchorPoint);
                // Aligns the panel's right edge with the page rectangle's right edge; for example,
                // a page width of 612 gives a left of 462.
                double xPoint = pageElement._page.PageRectangle.Width - this._rootBorder.Width;
                Canvas.SetLeft(this._rootBorder, xPoint);

                // 如果不是第一个注解，那么需要把y轴的顶点放在上一个注解的下面，保证规则是从上到下
                var initialY = GetInitialY();
                // NaN marks the first annotation, whose panel is placed level with its anchor.
                // Otherwise it goes 10 below the previous panel, so a previous panel at top 100
                // with height 150 puts this one at 260.
                if (double.IsNaN(initialY))
                    Canvas.SetTop(_rootBorder, temp.Y);
                else
                    Canvas.SetTop(_rootBorder, initialY + 10);

                this.SwitchLine(false);
                _isInitShowLocation = true;
            }
            Visibility visibility = isShow == true ? Visibility.Visible : Visibility.Collapsed;
            _rootBorder.Visibility = visibility;
            this.UpdateConnectLine();
        }

        /// <summary>
        /// Finds this annotation's position among the page dictionary's keys and returns the bottom
        /// edge (Y plus height) of the panel stored under the key before it.
        /// </summary>
        double GetInitialY()
        {
            // 不是第一个注解
            var keys = pageElement._pageAnnotationDictionary.Keys.ToList();
            if (keys.IndexOf(Annotation) == 0)
            {
                return double.NaN;
            }
            else
            {
                // 获取index-1对应的注解注释的高度
                var list = pageElement._pageAnnotationDictionary.Keys.ToList();
                int index = list.IndexOf(Annotation);
                --index;
                Rect annoRect = pageElement._pageAnnotationDictionary[list[index]].CurrentArea;
                return annoRect.Y + annoRect.Height;
            }
        }

        /// <summary>
        /// Changes only the line; the panel's visibility is left alone.
        /// </summary>
        internal void SwitchLine(bool isShow)
        {
            Visibility visibility = isShow == true ? Visibility.Visible : Visibility.Collapsed;
            this._connectLine.Visibility = visibility;
        }

        /// <summary>
        /// Unlike SwitchAnnotationPanel(false), this also hides the line and skips the first-show
        /// placement.
        /// </summary>
        internal void HideAnnotationPanel()
        {
            _rootBorder.Visibility = Visibility.Collapsed;
            _connectLine.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Draws the line from the anchor, mapped from page to rootCanvas coordinates, to the
        /// panel's top-left corner. It returns early when the canvas is not in the visual tree,
        /// when the page has zero size, or when the panel is hidden.
        /// </summary>
        internal void UpdateConnectLine()
        {
            // 纠正1：如果没有添加在可视树中，直接返回
            if (!PlatformIndependent.IsInVisualTree(rootCanvas))
                return;

            // 两种情况更新连线
            // 1.已显示，并且高宽大于0，以避免不必要的渲染
            // 2.未被显示，直接return
            if (pageElement.ActualHeight > 0 && pageElement.ActualWidth > 0
                && _rootBorder.Visibility == Visibility.Visible)
            {
                // 更新_connectLine的长度和位置
                Point point = pageElement.TransformToVisual(rootCanvas).Transform(_anchorPoint);
                _connectLine.X1 = point.X;
                _connectLine.Y1 = point.Y;
                // The end point is the panel's canvas Left and Top, so the line meets its top-left
                // corner.
                _connectLine.X2 = Canvas.GetLeft(_rootBorder);
                _connectLine.Y2 = Canvas.GetTop(_rootBorder);
            }
        }
    }
}
