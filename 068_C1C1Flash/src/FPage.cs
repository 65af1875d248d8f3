namespace C1.C1Flash
{
    using C1.C1Flash.Base;
    using C1.Util.Localization;
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.IO;

    /// <summary>
    /// A child object of <see cref="C1FlashMovie"/>.
    /// </summary>
    [ToolboxItem(false)]
    public class FPage : Component
    {
        internal int _index; //index in owner movie
        internal C1FlashMovie _movie;
        internal MetafileCallback _customCallback;
        private static Bitmap _bmp = new Bitmap(1, 1);
        private static string _breakChars = " -\t\n\r";
        internal ushort _depth;
        internal C1FlashSlide _owner;

        internal FPage()
        {
        }

        internal FPage(C1FlashMovie movie, int index)
        {
            // A negative index fails with ArgumentNullException, the same exception as a null
            // movie.
            if (movie == null || index < 0)
                throw new ArgumentNullException();
            _movie = movie;
            _index = index;
        }

        internal void AddStop()
        {
            FFrame frame = _movie.Frames(_index);
            FActionStop stop = new FActionStop();
            frame.AddAction(stop);
        }

        internal void AddButton(FButton button)
        {
            FFrame frame = _movie.Frames(_index);
            frame.AddObject(button);
            FActionStop stop = new FActionStop();
            frame.AddAction(stop);
        }

        internal void RemoveButton(FButton button)
        {
            FFrame frame = _movie.Frames(_index);
            frame.RemoveObject(button);
        }

        internal void AddObject(FObject obj)
        {
            FFrame frame = _movie.Frames(_index);
            frame.AddObject(obj);
        }

        internal void RemoveObject(FObject obj)
        {
            FFrame frame = _movie.Frames(_index);
            frame.RemoveObject(obj);
        }

        internal void ClearAll()
        {
            if (_movie == null)
                throw new ArgumentNullException();

            FFrame frame = _movie.Frames(_index);
            ArrayList removeObjs = new ArrayList();
            // The values are copied before removal, so the display list is not changed while it is
            // being enumerated.
            foreach (FObject obj in _movie._displayList.Values)
                removeObjs.Add(obj);
            foreach (FObject obj in removeObjs)
                if (obj.Depth < 65435)
                {
                    frame.RemoveObject(obj);
                    _movie._displayList.Remove(obj.ID);
                }
        }

        /// <summary>
        /// Gets the width of the page in logical pixel unit.
        /// </summary>
        [
        DefaultValue(550)
        ]
        [C1Category("Size")]
        [C1Description("Gets the width of the page in logical pixel unit.")]
        public int Width
        {
            get
            {
                if( _owner != null)
                {
                    return _owner.Width;
                }
                // The movie size is stored in twips, and dividing by 20 gives pixels. A page that
                // belongs to a slide reports the slide's size instead.
                return _movie.Width/20;
            }
        }

        /// <summary>
        /// Gets the height of the page in logical pixel unit.
        /// </summary>
        [
        DefaultValue(400)
        ]
        [C1Category("Size")]
        [C1Description("Gets the height of the page in logical pixel unit.")]
        public int Height
        {
            get
            {
                if (_owner != null)
                {
                    return _owner.Height;
                }
                return _movie.Height/20;
            }
        }

        /// <summary>
        /// Gets or sets the world transformation for this page.
        /// </summary>
        [
        Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        [C1Description("Gets or sets the world transformation for this page.")]
        public Matrix Transform
        {
            get
            {
                // Movie matrices store scale and rotate/skew terms as 16.16 fixed point, so 65536
                // stands for 1.0. Translation is stored in twips. For example, a _scaleX of 98304
                // reads back as 1.5.
                FMatrix matrix = _movie[_index].Transform;
                if (matrix.IsIdentity)
                    return new Matrix();
                else
                    return new Matrix(
                        matrix._scaleX / 65536f,
                        matrix._rotateSkew0 / 65536f,
                        matrix._rotateSkew1 / 65536f,
                        matrix._scaleY / 65536f,
                        matrix._translateX / 20f,
                        matrix._translateY / 20f);
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException();
                Matrix matrix = value;
                if (matrix.IsIdentity)
                    _movie[_index].Transform = new FMatrix();
                else
                    _movie[_index].Transform = new FMatrix(
                        (int)(matrix.Elements[0] * 65536f),
                        (int)(matrix.Elements[3] * 65536f),
                        (int)(matrix.Elements[1] * 65536f),
                        (int)(matrix.Elements[2] * 65536f),
                        (int)(matrix.Elements[4] * 20f),
                        (int)(matrix.Elements[5] * 20f));
            }
        }

        private ushort GetDepth()
        {
            // Each drawn object gets the next depth, so later calls draw on top. The counter is a
            // ushort and wraps to 0 after 65535.
            return ++_depth;
        }

        /// <summary>
        /// One pixel is 20 twips. The float overloads truncate toward zero, so 1.49 px becomes 29
        /// twips.
        /// </summary>
        internal static int PixelToTwips(int pos)
        {
            return pos * 20;
        }

        internal static int PixelToTwips(float pos)
        {
            return (int)(pos * 20f);
        }

        internal static Point PixelToTwips(Point point)
        {
            return new Point(
                point.X * 20,
                point.Y * 20);
        }

        internal static Point PixelToTwips(PointF point)
        {
            return new Point(
                (int)(point.X * 20f),
                (int)(point.Y * 20f));
        }

        internal static Point[] PixelToTwips(Point[] points)
        {
            Point[] twipsPoints = new Point[points.Length];
            for (int i = 0; i < points.Length; ++i)
                twipsPoints[i] = PixelToTwips(points[i]);
            return twipsPoints;
        }

        internal static Point[] PixelToTwips(PointF[] points)
        {
            Point[] twipsPoints = new Point[points.Length];
            for (int i = 0; i < points.Length; ++i)
                twipsPoints[i] = PixelToTwips(points[i]);
            return twipsPoints;
        }

        internal static Size PixelToTwips(SizeF size)
        {
            Size twipsSize = new Size(
                (int)(size.Width * 20f),
                (int)(size.Height * 20f));
            return twipsSize;
        }

        internal static Size PixelToTwips(Size size)
        {
            Size twipsSize = new Size(
                size.Width * 20,
                size.Height * 20);
            return twipsSize;
        }

        internal static Rectangle PixelToTwips(RectangleF rectangle)
        {
            return new Rectangle(
                (int)(rectangle.Left * 20f),
                (int)(rectangle.Top * 20f),
                (int)(rectangle.Width * 20f),
                (int)(rectangle.Height * 20f));
        }

        internal static Rectangle PixelToTwips(Rectangle rectangle)
        {
            return new Rectangle(
                rectangle.Left * 20,
                rectangle.Top * 20,
                rectangle.Width * 20,
                rectangle.Height * 20);
        }

        internal static Rectangle[] PixelToTwips(Rectangle[] rectangles)
        {
            Rectangle[] twipsRects = new Rectangle[rectangles.Length];
            for (int i = 0; i < rectangles.Length; ++i)
                twipsRects[i] = PixelToTwips(rectangles[i]);
            return twipsRects;
        }

        internal void DrawShape(Pen pen, FShape shape)
        {
            // A null pen, a fully transparent pen colour or a zero-width pen draws nothing. In
            // that case no depth is used and nothing is added to the frame.
            if (pen == null ||
                pen.Color.Equals(Color.Transparent) ||
                pen.Width == 0)
                return;
            shape.LineWidth = PixelToTwips(pen.Width);
            PenType type = pen.PenType;
            // Only solid pens set the line colour. Other pen types keep whatever colour the shape
            // already has.
            switch (type)
            {
                case PenType.SolidColor:
                    shape.LineColor = pen.Color;
                    break;
                default:
                    break;
            }

            // The fill is cleared so an outline never also draws a fill.
            shape.ClearFilling();
            shape.Depth = GetDepth();

            _movie.Frames(_index).AddObject(shape);
        }

        /// <summary>
        /// Draws a line connecting the two
        /// points specified by coordinate pairs.
        /// </summary>
        [C1Description("Draws a line connecting the two points specified by coordinate pairs.")]
        public void DrawLine(Pen pen, Point point1, Point point2)
        {
            DrawLine(pen, (PointF)point1, (PointF)point2);
        }

        /// <summary>
        /// Draws a line connecting the two
        /// points specified by coordinate pairs.
        /// </summary>
        [C1Description("Draws a line connecting the two points specified by coordinate pairs.")]
        public void DrawLine(Pen pen, PointF point1, PointF point2)
        {
            FLine line = new FLine(
                (int)(point1.X * 20f),
                (int)(point1.Y * 20f),
                (int)(point2.X * 20f),
                (int)(point2.Y * 20f));
            DrawShape(pen, line);
        }

        /// <summary>
        /// Draws a line connecting the two
        /// points specified by coordinate pairs.
        /// </summary>
        [C1Description("Draws a line connecting the two points specified by coordinate pairs.")]
        public void DrawLine(Pen pen, int x1, int y1, int x2, int y2)
        {
            DrawLine(pen, new Point(x1, y1), new Point(x2, y2));
        }

        /// <summary>
        /// Draws a line connecting the two
        /// points specified by coordinate pairs.
        /// </summary>
        [C1Description("Draws a line connecting the two points specified by coordinate pairs.")]
        public void DrawLine(Pen pen, float x1, float y1, float x2, float y2)
        {
            DrawLine(pen, new PointF(x1, y1), new PointF(x2, y2));
        }

        /// <summary>
        /// Draws a series of line segments that connect an array of 
        /// Point structures.
        /// </summary>
        [C1Description("Draws a series of line segments that connect an array of Point structures.")]
        public void DrawLines(Pen pen, Point[] points)
        {
            Point[] twipsPoints = PixelToTwips(points);
            FPolygon polygon = new FPolygon(twipsPoints, false);
            DrawShape(pen, polygon);
        }

        /// <summary>
        /// Draws a series of line segments that connect an array of 
        /// PointF structures.
        /// </summary>
        [C1Description("Draws a series of line segments that connect an array of PointF structures.")]
        public void DrawLines(Pen pen, PointF[] points)
        {
            Point[] twipsPoints = PixelToTwips(points);
            FPolygon polygon = new FPolygon(twipsPoints, false);
            DrawShape(pen, polygon);
        }

        /// <summary>
        /// Draws a polygon defined by an array of Point structures.
        /// </summary>
        [C1Description("Draws a polygon defined by an array of Point structures.")]
        public void DrawPolygon(Pen pen, Point[] points)
        {
            Point[] twipsPoints = PixelToTwips(points);
            FPolygon polygon = new FPolygon(twipsPoints, true);
            DrawShape(pen, polygon);
        }

        /// <summary>
        /// Draws a polygon defined by an array of PointF structures.
        /// </summary>
        [C1Description("Draws a polygon defined by an array of PointF structures.")]
        public void DrawPolygon(Pen pen, PointF[] points)
        {
            Point[] twipsPoints = PixelToTwips(points);
            FPolygon polygon = new FPolygon(twipsPoints, true);
            DrawShape(pen, polygon);
        }

        /// <summary>
        /// Draws a rectangle specified by a Rectangle structure.
        /// </summary>
        [C1Description("Draws a rectangle specified by a Rectangle structure.")]
        public void DrawRectangle(Pen pen, Rectangle rect)
        {
            DrawRectangle(pen, (RectangleF)rect);
        }

        /// <summary>
        /// Draws a rectangle specified by a RectangleF structure.
        /// </summary>
        [C1Description("Draws a rectangle specified by a RectangleF structure.")]
        public void DrawRectangle(Pen pen, RectangleF rect)
        {
            // Rectangles with zero or negative size are skipped when outlined. FillRectangle has
            // no such check.
            if (rect.Width <= 0 || rect.Height <= 0) return;
            Rectangle twipsRect = PixelToTwips(rect);
            FRectangle rectangle = new FRectangle(twipsRect);
            DrawShape(pen, rectangle);
        }

        /// <summary>
        /// Draws a rectangle specified by a coordinate pair, 
        /// a width, and a height.
        /// </summary>
        [C1Description("Draws a rectangle specified by a coordinate pair, a width, and a height.")]
        public void DrawRectangle(Pen pen, int x, int y, int width, int height)
        {
            Rectangle rect = new Rectangle(x, y, width, height);
            DrawRectangle(pen, rect);
        }

        /// <summary>
        /// Draws a rectangle specified by a coordinate pair, 
        /// a width, and a height.
        /// </summary>
        [C1Description("Draws a rectangle specified by a coordinate pair, a width, and a height.")]
        public void DrawRectangle(Pen pen, float x, float y, float width, float height)
        {
            RectangleF rect = new RectangleF(x, y, width, height);
            DrawRectangle(pen, rect);
        }

        /// <summary>
        /// Draws a round corner rectangle specified by a Rectangle structure.
        /// </summary>
        [C1Description("Draws a round corner rectangle specified by a Rectangle structure.")]
        public void DrawRectangle(Pen pen, Rectangle rect, Size corner)
        {
            DrawRectangle(pen, (RectangleF)rect, (SizeF)corner);
        }

        /// <summary>
        /// Draws a round corner rectangle specified by a RectangleF structure.
        /// </summary>
        [C1Description("Draws a round corner rectangle specified by a RectangleF structure.")]
        public void DrawRectangle(Pen pen, RectangleF rect, SizeF corner)
        {

            if (rect.Width <= 0 || rect.Height <= 0) return;
            Rectangle twipsRect = PixelToTwips(rect);
            Size twipsCorner = PixelToTwips(corner);
            FRectangle rectangle = new FRectangle(twipsRect, twipsCorner);
            DrawShape(pen, rectangle);
        }

        /// <summary>
        /// Draws a series of rectangles specified by Rectangle structures.
        /// </summary>
        [C1Description("Draws a series of rectangles specified by Rectangle structures.")]
        public void DrawRectangles(Pen pen, Rectangle[] rects)
        {
            foreach (Rectangle rect in rects)
                DrawRectangle(pen, rect);
        }

        /// <summary>
        /// Draws a series of rectangles specified by RectangleF structures.
        /// </summary>
        [C1Description("Draws a series of rectangles specified by RectangleF structures.")]
        public void DrawRectangles(Pen pen, RectangleF[] rects)
        {
            foreach (RectangleF rect in rects)
                DrawRectangle(pen, rect);
        }

        /// <summary>
        /// Draws an ellipse specified by a bounding Rectangle structure.
        /// </summary>
        [C1Description("Draws an ellipse specified by a bounding Rectangle structure.")]
        public void DrawEllipse(Pen pen, Rectangle rectangle)
        {
            DrawEllipse(pen, (RectangleF)rectangle);
        }

        /// <summary>
        /// Draws an ellipse specified by a bounding RectangleF structure.
        /// </summary>
        [C1Description("Draws an ellipse specified by a bounding RectangleF structure.")]
        public void DrawEllipse(Pen pen, RectangleF rectangle)
        {
            Rectangle twipsRect = PixelToTwips(rectangle);
            FOval oval = new FOval(twipsRect);
            DrawShape(pen, oval);
        }

        /// <summary>
        /// Draws an ellipse defined by a bounding rectangle specified by a pair of 
        /// coordinates, a height, and a width.
        /// </summary>
        [C1Description("Draws an ellipse defined by a bounding rectangle specified by a pair of coordinates, a height, and a width.")]
        public void DrawEllipse(Pen pen, int x, int y, int width, int height)
        {
            Rectangle rect = new Rectangle(x, y, width, height);
            DrawEllipse(pen, rect);
        }

        /// <summary>
        /// Draws an ellipse defined by a bounding rectangle specified by a pair of 
        /// coordinates, a height, and a width.
        /// </summary>
        [C1Description("Draws an ellipse defined by a bounding rectangle specified by a pair of coordinates, a height, and a width.")]
        public void DrawEllipse(Pen pen, float x, float y, float width, float height)
        {
            RectangleF rect = new RectangleF(x, y, width, height);
            DrawEllipse(pen, rect);
        }

        /// <summary>
        /// Draws an arc representing a portion of an ellipse 
        /// specified by a Rectangle structure.
        /// </summary>
        [C1Description("Draws an arc representing a portion of an ellipse specified by a Rectangle structure.")]
        public void DrawArc(Pen pen, Rectangle rect, float startAngle, float sweepAngle)
        {
            DrawArc(pen, (RectangleF)rect, startAngle, sweepAngle);
        }

        /// <summary>
        /// Draws an arc representing a portion of an ellipse 
        /// specified by a RectangleF structure.
        /// </summary>
        [C1Description("Draws an arc representing a portion of an ellipse specified by a RectangleF structure.")]
        public void DrawArc(Pen pen, RectangleF rect, float startAngle, float sweepAngle)
        {
            Rectangle twipsRect = PixelToTwips(rect);
            FArc arc = new FArc(twipsRect, startAngle, sweepAngle);
            DrawShape(pen, arc);
        }

        /// <summary>
        /// Draws an arc representing a portion of an ellipse 
        /// specified by a pair of coordinates, a width, and a height.
        /// </summary>
        [C1Description("Draws an arc representing a portion of an ellipse specified by a pair of coordinates, a width, and a height.")]
        public void DrawArc(Pen pen, int x, int y, int width, int height, int startAngle, int sweepAngle)
        {
            Rectangle rect = new Rectangle(x, y, width, height);
            DrawArc(pen, rect, (float)startAngle, (float)sweepAngle);
        }

        /// <summary>
        /// Draws an arc representing a portion of an ellipse 
        /// specified by a pair of coordinates, a width, and a height.
        /// </summary>
        [C1Description("Draws an arc representing a portion of an ellipse specified by a pair of coordinates, a width, and a height.")]
        public void DrawArc(Pen pen, float x, float y, float width, float height, float startAngle, float sweepAngle)
        {
            RectangleF rect = new RectangleF(x, y, width, height);
            DrawArc(pen, rect, startAngle, sweepAngle);
        }

        /// <summary>
        /// Draws a pie shape defined by an ellipse specified by a Rectangle 
        /// structure and two radial lines.
        /// </summary>
        [C1Description("Draws a pie shape defined by an ellipse specified by a Rectangle structure and two radial lines.")]
        public void DrawPie(Pen pen, Rectangle rect, float startAngle, float sweepAngle)
        {
            DrawPie(pen, (RectangleF)rect, startAngle, sweepAngle);
        }

        /// <summary>
        /// Draws a pie shape defined by an ellipse specified by a RectangleF 
        /// structure and two radial lines.
        /// </summary>
        [C1Description("Draws a pie shape defined by an ellipse specified by a RectangleF structure and two radial lines.")]
        public void DrawPie(Pen pen, RectangleF rect, float startAngle, float sweepAngle)
        {
            Rectangle twipsRect = PixelToTwips(rect);
            // The two flags pick the closing style. (true, false) closes the arc through the
            // centre as a pie, and (false, true) closes it with a straight chord.
            FArc arc = new FArc(
                twipsRect, startAngle, sweepAngle, true, false);
            DrawShape(pen, arc);
        }

        /// <summary>
        /// Draws a pie shape defined by an ellipse specified by a 
        /// coordinate pair, a width, and a height and two radial lines.
        /// </summary>
        [C1Description("Draws a pie shape defined by an ellipse specified by a coordinate pair, a width, and a height and two radial lines.")]
        public void DrawPie(Pen pen, int x, int y, int width, int height, int startAngle, int sweepAngle)
        {
            Rectangle rect = new Rectangle(x, y, width, height);
            DrawPie(pen, rect, (float)startAngle, (float)sweepAngle);
        }

        /// <summary>
        /// Draws a pie shape defined by an ellipse specified by a 
        /// coordinate pair, a width, and a height and two radial lines.
        /// </summary>
        [C1Description("Draws a pie shape defined by an ellipse specified by a coordinate pair, a width, and a height and two radial lines.")]
        public void DrawPie(Pen pen, float x, float y, float width, float height, float startAngle, float sweepAngle)
        {
            RectangleF rect = new RectangleF(x, y, width, height);
            DrawPie(pen, rect, startAngle, sweepAngle);
        }

        /// <summary>
        /// Draws a chord shape defined by an ellipse specified by a Rectangle 
        /// structure and two radial lines.
        /// </summary>
        [C1Description("Draws a chord shape defined by an ellipse specified by a Rectangle structure and two radial lines.")]
        public void DrawChord(Pen pen, Rectangle rect, float startAngle, float sweepAngle)
        {
            DrawChord(pen, (RectangleF)rect, startAngle, sweepAngle);
        }

        /// <summary>
        /// Draws a chord shape defined by an ellipse specified by a RectangleF 
        /// structure and two radial lines.
        /// </summary>
        [C1Description("Draws a chord shape defined by an ellipse specified by a RectangleF structure and two radial lines.")]
        public void DrawChord(Pen pen, RectangleF rect, float startAngle, float sweepAngle)
        {
            Rectangle twipsRect = PixelToTwips(rect);
            FArc arc = new FArc(
                twipsRect, startAngle, sweepAngle, false, true);
            DrawShape(pen, arc);
        }

        /// <summary>
        /// Draws a chord shape defined by an ellipse specified by a 
        /// coordinate pair, a width, and a height and two radial lines.
        /// </summary>
        [C1Description("Draws a chord shape defined by an ellipse specified by a coordinate pair, a width, and a height and two radial lines.")]
        public void DrawChord(Pen pen, int x, int y, int width, int height, int startAngle, int sweepAngle)
        {
            Rectangle rect = new Rectangle(x, y, width, height);
            DrawChord(pen, rect, (float)startAngle, (float)sweepAngle);
        }

        /// <summary>
        /// Draws a chord shape defined by an ellipse specified by a 
        /// coordinate pair, a width, and a height and two radial lines.
        /// </summary>
        [C1Description("Draws a chord shape defined by an ellipse specified by a coordinate pair, a width, and a height and two radial lines.")]
        public void DrawChord(Pen pen, float x, float y, float width, float height, float startAngle, float sweepAngle)
        {
            RectangleF rect = new RectangleF(x, y, width, height);
            DrawChord(pen, rect, startAngle, sweepAngle);
        }

        /// <summary>
        /// Draws a Bézier spline defined by four Point structures.
        /// </summary>
        [C1Description("Draws a Bézier spline defined by four Point structures.")]
        public void DrawBezier(Pen pen, Point pt0, Point pt1, Point pt2,
            Point pt3)
        {
            Point[] points = new Point[4];
            points[0] = pt0;
            points[1] = pt1;
            points[2] = pt2;
            points[3] = pt3;
            DrawBeziers(pen, points);
        }

        /// <summary>
        /// Draws a Bézier spline defined by four PointF structures.
        /// </summary>
        [C1Description("Draws a Bézier spline defined by four PointF structures.")]
        public void DrawBezier(Pen pen, PointF pt0, PointF pt1, PointF pt2, PointF pt3)
        {
            PointF[] points = new PointF[4];
            points[0] = pt0;
            points[1] = pt1;
            points[2] = pt2;
            points[3] = pt3;
            DrawBeziers(pen, points);
        }

        /// <summary>
        /// Draws a Bézier spline defined by four ordered pairs of coordinates that 
        /// represent points.
        /// </summary>
        [C1Description("Draws a Bézier spline defined by four ordered pairs of coordinates that represent points.")]
        public void DrawBezier(Pen pen, float x1, float y1, float x2, float y2,
            float x3, float y3, float x4, float y4)
        {
            PointF[] points = new PointF[4];
            points[0] = new PointF(x1, y1);
            points[1] = new PointF(x2, y2);
            points[2] = new PointF(x3, y3);
            points[3] = new PointF(x4, y4);
            DrawBeziers(pen, points);
        }

        private void InternalDrawBeziers(Pen pen, Point[] points)
        {
            // Convert cubic points to quadratic  
            Point[] pts = FBeziers.GetQuadraticPoints(points);
            FBeziers beziers = new FBeziers(pts);
            DrawShape(pen, beziers);
        }

        /// <summary>
        /// Draws a series of Bézier splines from an array of Point structures.
        /// </summary>
        [C1Description("Draws a series of Bézier splines from an array of Point structures.")]
        public void DrawBeziers(Pen pen, Point[] points)
        {
            Point[] twipsPoints = PixelToTwips(points);
            InternalDrawBeziers(pen, twipsPoints);
        }

        /// <summary>
        /// Draws a series of Bézier splines from an array of PointF structures.
        /// </summary>
        [C1Description("Draws a series of Bézier splines from an array of PointF structures.")]
        public void DrawBeziers(Pen pen, PointF[] points)
        {
            Point[] twipsPoints = PixelToTwips(points);

            InternalDrawBeziers(pen, twipsPoints);
        }

        /// <summary>
        /// Draws a GraphicsPath object.
        /// </summary>
        [C1Description("Draws a GraphicsPath object.")]
        public void DrawPath(Pen pen, GraphicsPath path)
        {
            if (path == null)
                return;

            FPath flashPath = new FPath(path);
            DrawShape(pen, flashPath);
        }

        internal void FillShape(Brush brush, FShape shape)
        {
            if (brush == null) return;
            // A line width of 0 makes the fill draw with no outline.
            shape.LineWidth = 0;
            Type type = brush.GetType();
            // Brushes are matched by exact type, so subclasses match no branch. An unmatched brush
            // still adds the shape, with no fill set.
            if (type == typeof(SolidBrush))
            {
                SolidBrush solidBrush = (SolidBrush)brush;
                // A transparent solid brush returns before a depth is used, so nothing is added.
                if (solidBrush.Color.Equals(Color.Transparent))
                    return;
                shape.FillSolidColor(solidBrush.Color);
            }
            else if (type == typeof(TextureBrush))
            {
                TextureBrush textureBrush = (TextureBrush)brush;
                Image image = textureBrush.Image;
                if (image != null)
                {
                    // Only WrapMode.Tile switches to tiling. Every other wrap mode uses the
                    // default image fill type.
                    if (textureBrush.WrapMode == WrapMode.Tile)
                        shape.ImageFillType = FImageFillType.Tile;
                    shape.FillImage(image);
                }
            }
            else if (type == typeof(LinearGradientBrush))
            {
                LinearGradientBrush gradientBrush =
                    (LinearGradientBrush)brush;
                // Gradients are scaled to the shape for all shapes except ellipses.
                bool scale = !(shape is FOval);
                // A brush with no multi-colour blend can throw when InterpolationColors is read.
                // The catch falls back to the two-colour gradient.
                try
                {
                    if (gradientBrush.InterpolationColors != null)
                        shape.FillGradientColor(
                            gradientBrush.InterpolationColors, scale);
                    else
                        shape.FillGradientColor(
                            gradientBrush.LinearColors[0],
                            gradientBrush.LinearColors[1], scale);
                }
                catch (Exception)
                {
                    shape.FillGradientColor(gradientBrush.LinearColors[0], gradientBrush.LinearColors[1],
                        scale);
                }
            }
            shape.Depth = GetDepth();

            _movie.Frames(_index).AddObject(shape);
        }

        /// <summary>
        /// Fills the interior of a rectangle specified 
        /// by a Rectangle structure.
        /// </summary>
        [C1Description("Fills the interior of a rectangle specified by a Rectangle structure.")]
        public void FillRectangle(Brush brush, Rectangle rectangle)
        {
            FillRectangle(brush, (RectangleF)rectangle);
        }

        /// <summary>
        /// Fills the interior of a rectangle specified 
        /// by a RectangleF structure.
        /// </summary>
        [C1Description("Fills the interior of a rectangle specified by a RectangleF structure.")]
        public void FillRectangle(Brush brush, RectangleF rectangle)
        {
            Rectangle twipsRect = PixelToTwips(rectangle);
            FRectangle rect = new FRectangle(twipsRect);
            FillShape(brush, rect);
        }

        /// <summary>
        /// Fills the interior of a rectangle specified by a pair of coordinates,
        /// a width, and a height.
        /// </summary>
        [C1Description("Fills the interior of a rectangle specified by a pair of coordinates, a width, and a height.")]
        public void FillRectangle(Brush brush, int x, int y, int width, int height)
        {
            Rectangle rect = new Rectangle(x, y, width, height);
            FillRectangle(brush, rect);
        }

        /// <summary>
        /// Fills the interior of a rectangle specified by a RectangleF structure.
        /// </summary>
        [C1Description("Fills the interior of a rectangle specified by a RectangleF structure.")]
        public void FillRectangle(Brush brush, float x, float y, float width, float height)
        {
            RectangleF rect = new RectangleF(x, y, width, height);
            FillRectangle(brush, rect);
        }

        /// <summary>
        /// Fills a round corner rectangle specified by a Rectangle structure.
        /// </summary>
        [C1Description("Fills a round corner rectangle specified by a Rectangle structure.")]
        public void FillRectangle(Brush brush, Rectangle rect, Size corner)
        {
            FillRectangle(brush, (RectangleF)rect, (SizeF)corner);
        }

        /// <summary>
        /// Fills a round corner rectangle specified by a RectangleF structure.
        /// </summary>
        [C1Description("Fills a round corner rectangle specified by a RectangleF structure.")]
        public void FillRectangle(Brush brush, RectangleF rect, SizeF corner)
        {
            Rectangle twipsRect = PixelToTwips(rect);
            Size twipsCorner = PixelToTwips(corner);
            FRectangle rectangle = new FRectangle(twipsRect, twipsCorner);
            FillShape(brush, rectangle);
        }

        /// <summary>
        /// Fills a series of rectangles specified by Rectangle structures.
        /// </summary>
        [C1Description("Fills a series of rectangles specified by Rectangle structures.")]
        public void FillRectangles(Brush brush, Rectangle[] rects)
        {
            foreach (Rectangle rect in rects)
                FillRectangle(brush, rect);
        }

        /// <summary>
        /// Fills a series of rectangles specified by RectangleF structures.
        /// </summary>
        [C1Description("Fills a series of rectangles specified by RectangleF structures.")]
        public void FillRectangles(Brush brush, RectangleF[] rects)
        {
            foreach (RectangleF rect in rects)
                FillRectangle(brush, rect);
        }

        /// <summary>
        /// Fills the interior of an ellipse defined by a bounding rectangle 
        /// specified by a Rectangle structure.
        /// </summary>
        [C1Description("Fills the interior of an ellipse defined by a bounding rectangle specified by a Rectangle structure.")]
        public void FillEllipse(Brush brush, Rectangle rectangle)
        {
            FillEllipse(brush, (RectangleF)rectangle);
        }

        /// <summary>
        /// Fills the interior of an ellipse defined by a bounding rectangle 
        /// specified by a RectangleF structure.
        /// </summary>
        [C1Description("Fills the interior of an ellipse defined by a bounding rectangle specified by a RectangleF structure.")]
        public void FillEllipse(Brush brush, RectangleF rectangle)
        {
            Rectangle twipsRect = PixelToTwips(rectangle);
            FOval oval = new FOval(twipsRect);
            FillShape(brush, oval);
        }

        /// <summary>
        /// Fills the interior of an ellipse defined by 
        /// a bounding rectangle specified by a pair of 
        /// coordinates, a height, and a width.
        /// </summary>
        [C1Description("Fills the interior of an ellipse defined by a bounding rectangle specified by a pair of coordinates, a width, and a height.")]
        public void FillEllipse(Brush brush, int x, int y, int width, int height)
        {
            Rectangle rect = new Rectangle(x, y, width, height);
            FillEllipse(brush, rect);
        }

        /// <summary>
        /// Fills the interior of an ellipse defined by a bounding rectangle 
        /// specified by a pair of coordinates, a height, and a width.
        /// </summary>
        [C1Description("Fills the interior of an ellipse defined by a bounding rectangle specified by a pair of coordinates, a width, and a height.")]
        public void FillEllipse(Brush brush, float x, float y, float width, float height)
        {
            RectangleF rect = new RectangleF(x, y, width, height);
            FillEllipse(brush, rect);
        }

        /// <summary>
        /// Fills the interior of a polygon defined by an array of points specified by 
        /// Point structures.
        /// </summary>
        [C1Description("Fills the interior of a polygon defined by an array of points specified by Point structures.")]
        public void FillPolygon(Brush brush, Point[] points)
        {
            Point[] twipsPoints = PixelToTwips(points);
            FPolygon polygon = new FPolygon(twipsPoints, true);
            FillShape(brush, polygon);
        }

        /// <summary>
        /// Fills the interior of a polygon defined by an array of points specified by 
        /// PointF structures.
        /// </summary>
        [C1Description("Fills the interior of a polygon defined by an array of points specified by PointF structures.")]
        public void FillPolygon(Brush brush, PointF[] points)
        {
            Point[] twipsPoints = PixelToTwips(points);
            FPolygon polygon = new FPolygon(twipsPoints, true);
            FillShape(brush, polygon);
        }

        /// <summary>
        /// Fills the interior of a pie section defined by an ellipse specified by a 
        /// Rectangle structure and two radial lines.
        /// </summary>
        [C1Description("Fills the interior of a pie section defined by an ellipse specified by a Rectangle structure and two radial lines.")]
        public void FillPie(Brush brush, Rectangle rectangle, float startAngle,
            float sweepAngle)
        {
            FillPie(brush, (RectangleF)rectangle, startAngle, sweepAngle);
        }

        /// <summary>
        /// Fills the interior of a pie section defined by an ellipse specified by a 
        /// RectangleF structure and two radial lines.
        /// </summary>
        [C1Description("Fills the interior of a pie section defined by an ellipse specified by a RectangleF structure and two radial lines.")]
        public void FillPie(Brush brush, RectangleF rectangle, float startAngle,
            float sweepAngle)
        {
            Rectangle twipsRect = PixelToTwips(rectangle);
            FArc pie = new FArc(
                twipsRect, startAngle, sweepAngle, true, false);
            FillShape(brush, pie);
        }

        /// <summary>
        /// Fills the interior of a pie section defined by an ellipse specified by a 
        /// pair of coordinates, a width, and a height and two radial lines.
        /// </summary>
        [C1Description("Fills the interior of a pie section defined by an ellipse specified by a pair of coordinates, a width, and a height and two radial lines.")]
        public void FillPie(Brush brush, int x, int y, int width, int height, int startAngle, int sweepAngle)
        {
            Rectangle rect = new Rectangle(x, y, width, height);
            FillPie(brush, rect, (float)startAngle, (float)sweepAngle);
        }

        /// <summary>
        /// Fills the interior of a pie section defined by an ellipse specified by a 
        /// pair of coordinates, a width, and a height and two radial lines.
        /// </summary>
        [C1Description("Fills the interior of a pie section defined by an ellipse specified by a pair of coordinates, a width, and a height and two radial lines.")]
        public void FillPie(Brush brush, float x, float y, float width, float height, float startAngle, float sweepAngle)
        {
            RectangleF rect = new RectangleF(x, y, width, height);
            FillPie(brush, rect, startAngle, sweepAngle);
        }

        /// <summary>
        /// Fills the interior of a chord defined by an ellipse specified by a Rectangle 
        /// structure.
        /// </summary>
        [C1Description("Fills the interior of a chord defined by an ellipse specified by a Rectangle structure.")]
        public void FillChord(Brush brush, Rectangle rectangle, float startAngle,
            float sweepAngle)
        {
            FillChord(brush, (RectangleF)rectangle, startAngle, sweepAngle);
        }

        /// <summary>
        /// Fills the interior of a chord defined by an ellipse specified by a RectangleF 
        /// structure.
        /// </summary>
        [C1Description("Fills the interior of a chord defined by an ellipse specified by a RectangleF structure.")]
        public void FillChord(Brush brush, RectangleF rectangle, float startAngle,
            float sweepAngle)
        {
            Rectangle twipsRect = PixelToTwips(rectangle);
            FArc chord = new FArc(
                twipsRect, startAngle, sweepAngle, false, true);
            FillShape(brush, chord);
        }

        /// <summary>
        /// Fills the interior of a chord section defined by an ellipse specified by a 
        /// pair of coordinates, a width, and a height and two radial angle.
        /// </summary>
        [C1Description("Fills the interior of a chord section defined by an ellipse specified by a pair of coordinates, a width, and a height and two radial angle.")]
        public void FillChord(Brush brush, int x, int y, int width, int height,
            int startAngle, int sweepAngle)
        {
            Rectangle rect = new Rectangle(x, y, width, height);
            FillChord(brush, rect, (float)startAngle, (float)sweepAngle);
        }

        /// <summary>
        /// Fills the interior of a chord section defined by an ellipse specified by a 
        /// pair of coordinates, a width, and a height and two radial angle.
        /// </summary>
        [C1Description("Fills the interior of a chord section defined by an ellipse specified by a pair of coordinates, a width, and a height and two radial angle.")]
        public void FillChord(Brush brush, float x, float y, float width,
            float height, float startAngle, float sweepAngle)
        {
            RectangleF rect = new RectangleF(x, y, width, height);
            FillChord(brush, rect, startAngle, sweepAngle);
        }

        /// <summary>
        /// Fills the interior of a GraphicsPath object.
        /// </summary>
        [C1Description("Fills the interior of a GraphicsPath object.")]
        public void FillPath(Brush brush, GraphicsPath path)
        {
            if (path == null)
                return;

            FPath flashPath = new FPath(path);
            FillShape(brush, flashPath);
        }

        /// <summary>
        /// Draws the specified Image object at the specified 
        /// location and with the original size.
        /// </summary>
        [C1Description("Draws the specified Image object at the specified location and with the original size.")]
        public void DrawImage(Image image, Point point)
        {
            DrawImage(image, (PointF)point);
        }

        /// <summary>
        /// Draws the specified Image object at the specified 
        /// location and with the original size.
        /// </summary>
        [C1Description("Draws the specified Image object at the specified location and with the original size.")]
        public void DrawImage(Image image, PointF point)
        {
            // image is dereferenced for its size, so a null image throws here.
            RectangleF rect = new RectangleF(point.X, point.Y,
                image.Width, image.Height);
            DrawImage(image, rect);
        }

        /// <summary>
        /// Draws the specified Image object at the specified 
        /// location and with the specified size.
        /// </summary>
        [C1Description("Draws the specified Image object at the specified location and with the specified size.")]
        public void DrawImage(Image image, Rectangle rect)
        {
            DrawImage(image, (RectangleF)rect);
        }

        /// <summary>
        /// Draws the specified Image object at the specified 
        /// location and with the specified size.
        /// </summary>
        [C1Description("Draws the specified Image object at the specified location and with the specified size.")]
        public void DrawImage(Image image, RectangleF rect)
        {
            // Images with zero size are skipped. Negative sizes still go ahead.
            if (rect.Width == 0 || rect.Height == 0)
                return;
            // draw metafile as vectors
            Metafile meta = image as Metafile;
            if (meta != null)
            {
                DrawMetafile(meta, rect);
                return;
            }
            Rectangle twipsRect = PixelToTwips(rect);
            FImage fimage = new FImage(twipsRect, image);
            fimage.Depth = GetDepth();

            _movie.Frames(_index).AddObject(fimage);
        }

        internal void DrawImage(FImageDIB dib, RectangleF rect)
        {
            if (rect.Width == 0 || rect.Height == 0 || !dib.IsValid)
                return;
            Rectangle twipsRect = PixelToTwips(rect);
            byte[] dibHead = null;
            byte[] data = null;
            dib.GetImageData(ref dibHead, ref data);
            FImage fimage = null;
            if (dib.IsJPEG)
            {
                fimage = new FImage(twipsRect, dib.Size.Width, dib.Size.Height, data);
            }
            else
            {
                // Non-JPEG data is always embedded as 32-bit pixel data with no DIB header, so the
                // header returned by GetImageData is discarded.
                BMPFormat format = BMPFormat.bmp32Bit;
                dibHead = null;
                fimage = new FImage(twipsRect, format, dib.Size.Width, dib.Size.Height, false, data, dibHead);
            }
            fimage.Depth = GetDepth();
            _movie.Frames(_index).AddObject(fimage);
        }

        internal void DrawMetafile(Metafile meta, RectangleF rect)
        {
            FMetafile metafile = new FMetafile(this);
            metafile.Render(meta, false, rect);
        }

        /// <summary>
        /// Draws the image represented by the specified Icon object 
        /// within the area specified by a Rectangle structure.
        /// </summary>
        [C1Description("Draws the image represented by the specified Icon object within the area specified by a Rectangle structure.")]
        public void DrawIcon(Icon icon, Rectangle targetRect)
        {
            Bitmap bmp = icon.ToBitmap();
            DrawImage(bmp, targetRect);
        }

        /// <summary>
        /// Draws the image represented by the specified Icon object 
        /// at the specified coordinates.
        /// </summary>
        [C1Description("Draws the image represented by the specified Icon object at the specified coordinates.")]
        public void DrawIcon(Icon icon, int x, int y)
        {
            Bitmap bmp = icon.ToBitmap();
            DrawImage(bmp, new Point(x, y));
        }

        /// <summary>
        /// This builds a read-only, non-selectable text field in twips from GDI+ text settings. The
        /// first branch checks format for null, but the later vertical alignment code dereferences
        /// it without a check.
        /// </summary>
        internal static FEditText CreateFEditText(string s, Font font, Brush brush, RectangleF layoutRectangle, bool autoSize, StringFormat format)
        {
            bool wordWrap = true;
            FAlignment align = FAlignment.Left;

            if (format != null)
            {
                if ((format.FormatFlags & StringFormatFlags.NoWrap) != 0)
                    wordWrap = false;
                switch (format.Alignment)
                {
                    case StringAlignment.Near:
                        align = FAlignment.Left;
                        break;
                    case StringAlignment.Center:
                        align = FAlignment.Center;
                        break;
                    case StringAlignment.Far:
                        align = FAlignment.Right;
                        break;
                }
            }
            // A zero-width layout rectangle cannot wrap, so text from the point-based overloads is
            // always laid out on one line.
            if (layoutRectangle.Width == 0)
                wordWrap = false;

            Rectangle twipsRect = PixelToTwips(layoutRectangle);
            // font.Height is in pixels, and one pixel is 20 twips.
            int lineHeight = font.Height * 20;
            if (wordWrap)
            {
                SizeF size = MeasureString(s, font, layoutRectangle.Width, format);
                int height = (int)(size.Height * 20f);
                // format is dereferenced here without a null check. Wrapping is only turned off
                // earlier when format is non-null or the width is zero, so this branch requires a
                // non-null format.
                if (format.LineAlignment == StringAlignment.Center)
                {
                    // For vertical centering, half the difference between the measured and layout
                    // heights is applied. Taller text grows the rectangle on both sides; shorter
                    // text shifts it down by half the spare space.
                    int y = (height - twipsRect.Height) / 2;
                    if (y > 0)
                        twipsRect.Inflate(0, y);
                    else
                        twipsRect.Offset(0, -y);
                }
                if (format.LineAlignment == StringAlignment.Far)
                {
                    // Bottom alignment moves the rectangle down by the spare height. If the text
                    // is taller than the box, this moves it up instead.
                    twipsRect.Offset(0, twipsRect.Height - height);
                }
                if (autoSize)
                    twipsRect.Width = (int)(size.Width * 20f);
            }
            else
            {
                // An empty layout rectangle, as the point-based DrawString overloads pass, is
                // sized to the measured unwrapped text.
                if (layoutRectangle.Width <= 0 || layoutRectangle.Height <= 0)
                {
                    SizeF size = MeasureString(s, font);
                    twipsRect.Size = PixelToTwips(size);
                }
                if (format.LineAlignment == StringAlignment.Center)
                {
                    // y is negative only when the box is taller than one line. Inflate then
                    // shrinks the box by 2|y| in total, bringing it down to the height of one
                    // line.
                    int y = (lineHeight - twipsRect.Height) / 2;
                    if (y < 0)
                        twipsRect.Inflate(0, y);
                }
                if (format.LineAlignment == StringAlignment.Far)
                {
                    // For bottom alignment without wrapping, the top is placed one line height
                    // above the original bottom, keeping the same height.
                    twipsRect = new Rectangle(twipsRect.Left,
                        twipsRect.Bottom - lineHeight,
                        twipsRect.Width, twipsRect.Height);
                }
                if (font.Italic)
                {
                    autoSize = false;
                }

            }
            // Italic or small (under 6 point) text is nudged 30 twips right and 20 twips down.
            // This is 1.5 px and 1 px.
            if (font.Italic || font.Size < 6)
                twipsRect.Offset(30, 20);

            // The box is raised by a tenth of a line and grown by the same amount, so its bottom
            // edge stays put. For example, lineHeight 300 twips moves it up 30 and adds 30.
            int offset = (int)(lineHeight * 0.1);
            twipsRect.Offset(0, -offset);
            twipsRect.Height += offset;

            FEditText edittext = new FEditText(
                twipsRect, s,
                font.Name, font.Italic, font.Bold);
            edittext.ReadOnly = true;
            edittext.NoSelect = true;
            // The text height is set to 80% of the font's line height in twips. For example, a 15
            // px font gives 300 twips and a height of 240.
            edittext.Height = (int)(lineHeight * 0.8);
            edittext.AutoSize = autoSize;
            edittext.Align = align;

            edittext.WordWrap = wordWrap;
            // Only a SolidBrush sets the text colour. Other brush types leave the FEditText
            // default.
            Type type = brush.GetType();
            if (type == typeof(SolidBrush))
            {
                SolidBrush solidBrush = (SolidBrush)brush;
                edittext.ForeColor = solidBrush.Color;
            }
            return edittext;
        }

        private void DrawString(string s, Font font, Brush brush,
            RectangleF layoutRectangle, bool autoSize, StringFormat format)
        {
            // With a non-identity page transform, the text is converted to glyph outlines and
            // filled. Text fields are not passed through the transform, so outlines are used so
            // the text follows it.
            if (!this.Transform.IsIdentity)
            {
                GraphicsPath path1 = new GraphicsPath();
                // font.Height is in pixels and is passed as the em size. The path coordinates are
                // then filled through the twip conversion like any other path.
                path1.AddString(s, font.FontFamily, (int)font.Style, font.Height, layoutRectangle, format);
                FillPath(brush, path1);
                return;
            }
            FEditText edittext = CreateFEditText(s, font, brush,
                layoutRectangle, autoSize, format ?? StringFormat.GenericDefault);
            edittext.Depth = GetDepth();

            _movie.Frames(_index).AddObject(edittext);
        }

        /// <summary>
        /// Draws the specified text string at the specified 
        /// location with the specified Brush and Font objects.
        /// </summary>
        [C1Description("Draws the specified text string at the specified location with the specified Brush and Font objects.")]
        public void DrawString(string s, Font font, Brush brush, Point point)
        {
            DrawString(s, font, brush, (PointF)point);
        }

        /// <summary>
        /// Draws the specified text string at the specified 
        /// location with the specified Brush and Font objects.
        /// </summary>
        [C1Description("Draws the specified text string at the specified location with the specified Brush and Font objects.")]
        public void DrawString(string s, Font font, Brush brush, PointF point)
        {
            RectangleF rect = new RectangleF(point, Size.Empty);
            DrawString(s, font, brush, rect, true, StringFormat.GenericDefault);
        }

        /// <summary>
        /// Draws the specified text string in the specified 
        /// rectangle with the specified Brush and Font objects.
        /// </summary>
        [C1Description("Draws the specified text string in the specified rectangle with the specified Brush and Font objects.")]
        public void DrawString(string s, Font font, Brush brush, Rectangle layoutRectangle)
        {
            DrawString(s, font, brush, (RectangleF)layoutRectangle);
        }

        /// <summary>
        /// Draws the specified text string in the specified 
        /// rectangle with the specified Brush and Font objects.
        /// </summary>
        [C1Description("Draws the specified text string in the specified rectangle with the specified Brush and Font objects.")]
        public void DrawString(string s, Font font, Brush brush, RectangleF layoutRectangle)
        {
            DrawString(s, font, brush, layoutRectangle, false, StringFormat.GenericDefault);
        }

        /// <summary>
        /// Draws the specified text string at the specified location 
        /// with the specified Brush and Font objects using the formatting 
        /// attributes of the specified StringFormat object.
        /// </summary>
        [C1Description("Draws the specified text string at the specified location with the specified Brush and Font objects using the formatting attributes of the specified StringFormat object.")]
        public void DrawString(string s, Font font, Brush brush, Point point,
            StringFormat format)
        {
            DrawString(s, font, brush, (PointF)point, format);
        }

        /// <summary>
        /// Draws the specified text string at the specified location 
        /// with the specified Brush and Font objects using the formatting 
        /// attributes of the specified StringFormat object.
        /// </summary>
        [C1Description("Draws the specified text string at the specified location with the specified Brush and Font objects using the formatting attributes of the specified StringFormat object.")]
        public void DrawString(string s, Font font, Brush brush, PointF point,
            StringFormat format)
        {
            RectangleF rect = new RectangleF(point, Size.Empty);
            DrawString(s, font, brush, rect, true, format);
        }

        /// <summary>
        /// Draws the specified text string in the specified rectangle 
        /// with the specified Brush and Font objects using the formatting 
        /// attributes of the specified StringFormat object.
        /// </summary>
        [C1Description("Draws the specified text string in the specified rectangle with the specified Brush and Font objects using the formatting attributes of the specified StringFormat object.")]
        public void DrawString(string s, Font font, Brush brush,
            Rectangle layoutRectangle, StringFormat format)
        {
            DrawString(s, font, brush, (RectangleF)layoutRectangle, format);
        }

        /// <summary>
        /// Draws the specified text string in the specified rectangle 
        /// with the specified Brush and Font objects using the formatting 
        /// attributes of the specified StringFormat object.
        /// </summary>
        [C1Description("Draws the specified text string in the specified rectangle with the specified Brush and Font objects using the formatting attributes of the specified StringFormat object.")]
        public void DrawString(string s, Font font, Brush brush,
            RectangleF layoutRectangle, StringFormat format)
        {
            DrawString(s, font, brush, layoutRectangle, false, format);
        }

        /// <summary>
        /// Draws the specified text string at the specified location 
        /// with the specified Brush and Font objects.
        /// </summary>
        [C1Description("Draws the specified text string at the specified location with the specified Brush and Font objects.")]
        public void DrawString(string s, Font font, Brush brush, float x, float y)
        {
            DrawString(s, font, brush, new PointF(x, y));
        }

        /// <summary>
        /// Draws the specified text string at the specified location 
        /// with the specified Brush and Font objects using the formatting 
        /// attributes of the specified StringFormat object.
        /// </summary>
        [C1Description("Draws the specified text string at the specified location with the specified Brush and Font objects using the formatting attributes of the specified StringFormat object.")]
        public void DrawString(string s, Font font, Brush brush, float x, float y,
            StringFormat format)
        {
            DrawString(s, font, brush, new PointF(x, y), format);
        }

        /// <summary>
        /// Draws Html string.
        /// </summary>
        [C1Description("Draws Html string.")]
        public void DrawStringHtml(string s, Font font, Brush brush,
            RectangleF layoutRectangle)
        {
            Rectangle twipsRect = PixelToTwips(layoutRectangle);
            // Html text gets 60% of the font's line height in twips, compared with 80% for plain
            // text.
            int lineHeight = (int)(font.Height * 20 * 0.6);
            FEditText edittext = new FEditText(
                twipsRect, s,
                font.Name, font.Italic, font.Bold);
            edittext.ReadOnly = true;
            edittext.NoSelect = true;
            edittext.Height = lineHeight;
            edittext.AutoSize = false;
            edittext.MultiLine = true;
            edittext.Html = true;
            Type type = brush.GetType();
            if (type == typeof(SolidBrush))
            {
                SolidBrush solidBrush = (SolidBrush)brush;
                edittext.ForeColor = solidBrush.Color;
            }
            edittext.Depth = GetDepth();

            _movie.Frames(_index).AddObject(edittext);
        }

        /// <summary>
        /// Measures the specified string when drawn with the specified Font object 
        /// and formatted with the specified StringFormat object.
        /// </summary>
        [C1Description("Measures the specified string when drawn with the specified Font object  and formatted with the specified StringFormat object.")]
        public static SizeF MeasureString(string text, Font font, float width, StringFormat sf)
        {
            // A zero or negative width means "no wrapping". The whole string is then measured as
            // one block by MeasureText.
            if (width <= 0)
                return MeasureText(text, font);
            float lineHeight = GetLineSpacing(font);
            // The height is effectively unbounded, so only the width limits line breaking.
            RectangleF rect = new RectangleF(0, 0, width, int.MaxValue);
            Point[] lines = BreakLines(text, font, rect, sf);
            float lineWidth = 0;
            foreach (Point p in lines)
            {
                string line = text.Substring(p.X, p.Y);
                SizeF size = MeasureText(line, font);
                if (size.Width >= lineWidth)
                    lineWidth = size.Width;
            }
            // The height is the line count plus half a line, times the font's line spacing. For
            // example, 3 lines at 12.5 px spacing give 3.5 × 12.5 = 43.75 px.
            float height = (lines.Length + 0.5f) * lineHeight;
            return new SizeF(lineWidth, height);
        }

        /// <summary>
        /// Measures the specified string when drawn with the specified Font object.
        /// </summary>
        [C1Description("Measures the specified string when drawn with the specified Font object.")]
        public static SizeF MeasureString(string text, Font font, float width)
        {
            return MeasureString(text, font, width, StringFormat.GenericDefault);
        }

        /// <summary>
        /// Measures the specified string when drawn with the specified Font object.
        /// </summary>
        [C1Description("Measures the specified string when drawn with the specified Font object.")]
        public static SizeF MeasureString(string text, Font font)
        {
            return MeasureString(text, font, -1f, StringFormat.GenericDefault);
        }

        protected static SizeF MeasureText(string text, Font font)
        {
            SizeF size = SizeF.Empty;
            if (font != null)
            {
                // Measurement uses a shared static 1×1 bitmap, so no screen device context is
                // needed. Concurrent calls share this one bitmap.
                using (Graphics graphics = Graphics.FromImage(_bmp))
                {
                    // Each tab is measured as four spaces.
                    text = text.Replace("\t", "    ");
                    graphics.PageUnit = GraphicsUnit.Display;
                    size = graphics.MeasureString(text, font);
                }
            }
            // The measured height is always scaled by 1.25, even when font is null and the size
            // stays empty. For example, a 20 px measured height becomes 25 px.
            size.Height *= 1.25f;

            return size;
        }

        private static float GetLineSpacing(Font font)
        {
            FontFamily family = font.FontFamily;
            int lineSpacing = family.GetLineSpacing(font.Style);
            int emHeight = family.GetEmHeight(font.Style);
            // The result is in the font's own size unit: the family's line spacing scaled by
            // font.Size over the em height. For example, size 10, line spacing 2355 and em height
            // 2048 give about 11.5.
            return (font.Size * lineSpacing / emHeight);
        }

        /// <summary>
        /// Break the text into lines
        /// </summary>
        private static Point[] BreakLines(string text, Font font, RectangleF rc,
            StringFormat sf)
        {
            ArrayList lines = new ArrayList();
            int broken = -1;
            int lineStart = 0;
            int length = text.Length;
            bool breakLine = false;
            // Wrapping is on unless the format sets NoWrap. A null StringFormat throws here, so
            // callers always pass one; the public overloads supply StringFormat.GenericDefault.
            bool wordWrap = (sf.FormatFlags & StringFormatFlags.NoWrap) == 0;
            for (int i = 0; i < length; ++i)
            {
                char ch = text[i];
                if (wordWrap)
                {
                    // Each character re-measures the whole prefix of the current line, so the cost
                    // grows with the square of the line length. A line breaks as soon as the
                    // prefix including this character is wider than rc.Width.
                    string prefix = text.Substring(lineStart, i - lineStart + 1);
                    SizeF size = MeasureText(prefix, font);
                    breakLine = size.Width > rc.Width;
                }
                // The last break character seen while the line still fits becomes the split point.
                // Once the line has overflowed, later break characters are not recorded, so the
                // split stays before the overflow.
                if (!breakLine && _breakChars.IndexOf(ch) >= 0)
                    broken = i;

                // A hard line break ends the current line. If the line had already overflowed and
                // a break point exists, the part up to the break point is emitted first as its own
                // line.
                if (ch == '\r' || ch == '\n')
                {
                    if (breakLine && broken > -1)
                    {
                        lines.Add(new Point(lineStart, broken - lineStart + 1));
                        lineStart = broken + 1;
                    }
                    // The emitted length stops before the newline character, so the newline itself
                    // is never part of a line's text.
                    lines.Add(new Point(lineStart, i - lineStart));
                    // A "\r\n" pair counts as one break. The extra increment skips the '\n' so it
                    // does not produce an empty line.
                    if (ch == '\r' && i + 1 < length && text[i + 1] == '\n')
                        ++i;
                    lineStart = i + 1;
                    breakLine = false;
                    broken = -1;
                }
                else if (breakLine)
                {
                    // With no break character on the line, the split falls at the character that
                    // overflowed, and that character ends the line. For example, "abcdef" that
                    // overflows at 'e' gives "abcde".
                    if (broken < 0)
                        broken = i;
                    lines.Add(new Point(lineStart, broken - lineStart + 1));
                    lineStart = broken + 1;
                    // Setting i to lineStart means the loop's ++i starts at lineStart + 1. The
                    // character at lineStart is never tested for overflow or recorded as a break
                    // point.
                    i = lineStart;
                    breakLine = false;
                    broken = -1;
                }
            }
            // The tail after the last emitted line is measured once more. If it overflows, it is
            // split at the last recorded break point before being added.
            if (lineStart < length)
            {
                if (wordWrap && !breakLine)
                {
                    string prefix = text.Substring(lineStart, length - lineStart);
                    SizeF size = MeasureText(prefix, font);
                    breakLine = size.Width > rc.Width;
                }
                if (breakLine && broken > -1)
                {
                    lines.Add(new Point(lineStart, broken - lineStart + 1));
                    lineStart = broken + 1;
                }
                lines.Add(new Point(lineStart, length - lineStart));
            }
            // Each Point holds a (start, length) pair into text, not a coordinate. X is the start
            // index and Y is the character count, which is how MeasureString uses it with
            // Substring.
            return (Point[])lines.ToArray(typeof(Point));
        }

        /// <summary>
        /// Multiplies the world transformation of this page object and specified 
        /// the Matrix object.
        /// </summary>
        [C1Description("Multiplies the world transformation of this page object and specified the Matrix object.")]
        public void MultiplyTransform(Matrix matrix)
        {
            Matrix temp = this.Transform;
            temp.Multiply(matrix);
            Transform = temp;
        }

        /// <summary>
        /// Multiplies the world transformation of this page object and specified 
        /// the Matrix object in the specified order.
        /// </summary>
        [C1Description("Multiplies the world transformation of this page object and specified the Matrix object in the specified order.")]
        public void MultiplyTransform(Matrix matrix, MatrixOrder order)
        {
            Matrix temp = this.Transform;
            temp.Multiply(matrix, order);
            Transform = temp;
        }

        /// <summary>
        /// Resets the world transformation matrix of this page object 
        /// to the identity matrix.
        /// </summary>
        [C1Description("Resets the world transformation matrix of this page object to the identity matrix.")]
        public void ResetTransform()
        {
            Transform = new Matrix();
        }

        /// <summary>
        /// Applies the specified rotation to the transformation matrix 
        /// of this page object.
        /// </summary>
        [C1Description("Applies the specified rotation to the transformation matrix of this page object.")]
        public void RotateTransform(float angle)
        {
            Matrix temp = this.Transform;
            temp.Rotate(angle);
            Transform = temp;
        }

        /// <summary>
        /// Applies the specified rotation to the transformation matrix 
        /// of this page object in the specified order.
        /// </summary>
        [C1Description("Applies the specified rotation to the transformation matrix of this page object in the specified order.")]
        public void RotateTransform(float angle, MatrixOrder order)
        {
            Matrix temp = this.Transform;
            temp.Rotate(angle, order);
            Transform = temp;
        }

        /// <summary>
        /// Applies the specified scaling operation to the 
        /// transformation matrix of this page object by prepending it 
        /// to the object's transformation matrix.
        /// </summary>
        [C1Description("Applies the specified scaling operation to the transformation matrix of this page object by prepending it to the object's transformation matrix.")]
        public void ScaleTransform(float sx, float sy)
        {
            Matrix temp = this.Transform;
            temp.Scale(sx, sy);
            Transform = temp;
        }

        /// <summary>
        /// Applies the specified scaling operation to the 
        /// transformation matrix of this page object in the specified order.
        /// </summary>
        [C1Description("Applies the specified scaling operation to the transformation matrix of this page object in the specified order.")]
        public void ScaleTransform(float sx, float sy, MatrixOrder order)
        {
            Matrix temp = this.Transform;
            temp.Scale(sx, sy, order);
            Transform = temp;
        }

        /// <summary>
        /// Prepends the specified translation to the transformation 
        /// matrix of this page object.
        /// </summary>
        [C1Description("Prepends the specified translation to the transformation matrix of this page object.")]
        public void TranslateTransform(float dx, float dy)
        {
            Matrix temp = this.Transform;
            temp.Translate(dx, dy);
            Transform = temp;
        }

        /// <summary>
        /// Applies the specified translation to the transformation matrix 
        /// of this page object in the specified order.
        /// </summary>
        [C1Description("Applies the specified translation to the transformation matrix of this page object in the specified order.")]
        public void TranslateTransform(float dx, float dy, MatrixOrder order)
        {
            Matrix temp = this.Transform;
            temp.Translate(dx, dy, order);
            Transform = temp;
        }

		public ushort PlaySound(string fileName)
		{
			// A missing file returns 0 and adds nothing. 0 is therefore not a sound ID a caller
			// can pass to StopSound.
			if (!File.Exists(fileName))
				return 0;

			FileStream stream = File.OpenRead(fileName);
			DTDefineSound sound = new DTDefineSoundWAV(
				stream, SDNCompLevel.Comp5);
			// The stream is closed right after the sound object is built, so the constructor must
			// read all the data it needs.
			stream.Close();
			FSoundInfo soundInfo = new FSoundInfo(
				FSoundInfo.SyncType.SyncNoMultiple, false, false, false, false,
				0u, 0u, 0, 0, null);

			// make stream sound header
			DTSoundStreamHead streamHead = new DTSoundStreamHead(
				(byte)sound.Format, sound.SoundType, (ushort)sound.SampleCount);

			// add to object list
			ObjList objList = _movie.Frames(_index).GetObjList();
			// The order matters: the stream header, then the sound definition, then the start tag.
			// The start tag refers to the sound by its ID, so the definition must come before it.
			objList.Add(streamHead);
			objList.Add(sound);

			// make CTStartSound control tag
			CTStartSound startSound = new CTStartSound(sound.ID, soundInfo);
			objList.Add(startSound);

			return sound.ID;
		}

		public void StopSound(ushort soundID)
		{
			// SyncStop stops the sound with this ID. Nothing checks that the ID was ever started.
			FSoundInfo soundInfo = new FSoundInfo(
				FSoundInfo.SyncType.SyncStop, false, false, false, false,
				0u, 0u, 0, 0, null);

			// add to object list
			ObjList objList = _movie.Frames(_index).GetObjList();

			// make CTStartSound control tag
			CTStartSound startSound = new CTStartSound(soundID, soundInfo);
			objList.Add(startSound);
		}
	}
}
