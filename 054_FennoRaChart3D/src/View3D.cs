/*
 * Keeps a list of 3D chart elements and a WPF Canvas, and builds the matrices that carry data
 * coordinates into a [-1,1] cube. The matrices then apply the X/Y stretch and the
 * elevation/azimuth rotation, project orthographically and fit the result centred in the canvas.
 * RenderElements recomputes those matrices, lets each element turn itself into projections, sorts
 * them and adds their UI elements to the canvas. The matrix calculation ends by finding the
 * nearest and farthest cube corners by projected depth. The axis, plane and far-index getters read
 * that state, so they reflect the last render, and PointToData reverses the mapping by hit-testing
 * series triangles.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace FennoRa.Chart3D
{
    internal class View3D : IView3D
    {
        /// <summary>
        /// The dictionary exposed through RenderOptions; elements reach it through the IView3D
        /// passed to their Render.
        /// </summary>
        private Dictionary<String, object> _renderOptions = new Dictionary<string, object>();
        /// <summary>
        /// Live list returned by Elements; callers add to it directly, and RenderElements asks them
        /// to render in list order before sorting.
        /// </summary>
        private List<IElement3D> _elements = new List<IElement3D>();
        /// <summary>
        /// Cleared on every RenderElements call; after a full render it holds every projection
        /// produced by every element.
        /// </summary>
        private List<Element3DProjection> _projections = new List<Element3DProjection>();
        private Canvas _canvas;
        /// <summary>
        /// Written only by CalculateMatrix: _matrix maps data to canvas pixels, _matrix0 maps data
        /// to the rotated cube without projection, _matrix1 maps cube coordinates to canvas pixels,
        /// and _matrixx is a variant built at the end of that method.
        /// </summary>
        private Matrix3D _matrix, _matrix0, _matrix1, _matrixx;
        /// <summary>
        /// Backing delegate for the Render event; null while no handler is attached.
        /// </summary>
        private EventHandler _render = null;
        /// <summary>
        /// The four edges of the normalized cube parallel to X, each as start and end corner;
        /// ylines and zlines do the same for Y and Z. Exactly one edge of each direction passes
        /// through any given corner, which the axis-placement methods rely on.
        /// </summary>
        private Point3D[][] xlines = new Point3D[][] {
            new Point3D[] { new Point3D(-1,-1,-1), new Point3D( 1,-1,-1) },
            new Point3D[] { new Point3D(-1,-1, 1), new Point3D( 1,-1, 1) },
            new Point3D[] { new Point3D(-1, 1,-1), new Point3D( 1, 1,-1) },
            new Point3D[] { new Point3D(-1, 1, 1), new Point3D( 1, 1, 1) }
        };

        private Point3D[][] ylines = new Point3D[][] {
            new Point3D[] { new Point3D(-1,-1,-1), new Point3D(-1, 1,-1) },
            new Point3D[] { new Point3D(-1,-1, 1), new Point3D(-1, 1, 1) },
            new Point3D[] { new Point3D( 1,-1,-1), new Point3D( 1, 1,-1) },
            new Point3D[] { new Point3D( 1,-1, 1), new Point3D( 1, 1, 1) }
        };

        private Point3D[][] zlines = new Point3D[][] {
            new Point3D[] { new Point3D(-1,-1,-1), new Point3D(-1,-1, 1) },
            new Point3D[] { new Point3D(-1, 1,-1), new Point3D(-1, 1, 1) },
            new Point3D[] { new Point3D( 1,-1,-1), new Point3D( 1,-1, 1) },
            new Point3D[] { new Point3D( 1, 1,-1), new Point3D( 1, 1, 1) }
        };

        /// <summary>
        /// The six cube faces, two per orientation, each with its four corners in order around the
        /// face; GetFarPlanes writes projected corners back into these shared objects.
        /// </summary>
        private Plane[] planes = new Plane[] {
            new Plane(PlaneType.XY, new Point3D[] { 
                new Point3D(-1,-1,-1),
                new Point3D( 1,-1,-1), 
                new Point3D( 1, 1,-1), 
                new Point3D(-1, 1,-1) 
            }),
            new Plane(PlaneType.XY, new Point3D[] { 
                new Point3D(-1,-1, 1), 
                new Point3D( 1,-1, 1), 
                new Point3D( 1, 1, 1), 
                new Point3D(-1, 1, 1)
            }),
            new Plane(PlaneType.YZ, new Point3D[] { 
                new Point3D(-1,-1,-1), 
                new Point3D(-1, 1,-1), 
                new Point3D(-1, 1, 1), 
                new Point3D(-1,-1, 1) 
            }),
            new Plane(PlaneType.YZ, new Point3D[] { 
                new Point3D( 1,-1,-1), 
                new Point3D( 1, 1,-1), 
                new Point3D( 1, 1, 1), 
                new Point3D( 1,-1, 1) 
            }),
            new Plane(PlaneType.XZ, new Point3D[] { 
                new Point3D(-1,-1,-1), 
                new Point3D( 1,-1,-1), 
                new Point3D( 1,-1, 1), 
                new Point3D(-1,-1, 1) 
            }),
            new Plane(PlaneType.XZ, new Point3D[] { 
                new Point3D(-1, 1,-1), 
                new Point3D( 1, 1,-1), 
                new Point3D( 1, 1, 1), 
                new Point3D(-1, 1, 1) 
            })       
        }; 

        /// <summary>
        /// Corners indexed so that bit 2 is x, bit 1 is y and bit 0 is z (0 for -1, 1 for +1); e.g.
        /// index 5 is (1,-1,1). The farIndex2 switch in FindNearFar depends on this order.
        /// </summary>
        private Point3D[] vertices = new Point3D[] 
        { 
            new Point3D(-1,-1,-1), 
            new Point3D(-1,-1, 1), 
            new Point3D(-1, 1,-1), 
            new Point3D(-1, 1, 1), 
            new Point3D( 1,-1,-1), 
            new Point3D( 1,-1, 1), 
            new Point3D( 1, 1,-1), 
            new Point3D( 1, 1, 1)
        };

        /// <summary>
        /// Corner indices set by FindNearFar; they stay 0 until CalculateMatrix first runs.
        /// </summary>
        private int nearIndex=0, farIndex=0, farIndex2 = 0;

        /// <summary>
        /// Defaults give a data range of 0 to 1 on every axis and equal X and Y stretch; AxisMargin
        /// stays 0.
        /// </summary>
        public View3D()
        {
            this.Min = new Point4D(0, 0, 0, 0);
            this.Max = new Point4D(1, 1, 1, 1);
            this.XScale = 1;
            this.YScale = 1;
        }

        #region IView3D implementation

        public List<IElement3D> Elements 
        { 
            get 
            { 
                return this._elements; 
            } 
        }

        public IDictionary<String, object> RenderOptions
        {
            get
            {
                return this._renderOptions;
            }
        }

        public Canvas Canvas
        {
            get
            {
                return this._canvas; 
            }
            // Assigning a different canvas raises Render at once, and each non-null canvas
            // assigned gets a SizeChanged handler that raises Render again on every resize.
            // Assigning the same canvas does nothing.
            set
            {
                if (this._canvas != value)
                {
                    this._canvas = value;
                    this.OnRender();
                    if (this._canvas != null)
                        this._canvas.SizeChanged += (s, e) => { this.OnRender(); };
                }
            }
        }

        /// <summary>
        /// Elevation and Azimuth are passed through MathUtils.ToRadians before use in the rotation
        /// matrices.
        /// </summary>
        public double Elevation
        {
            get;
            set;
        }

        public double Azimuth
        {
            get;
            set;
        }

        public Matrix3D Matrix
        {
            get { return this._matrix; }
            private set { this._matrix = value; }
        }

        public Matrix3D Matrix0
        {
            get { return this._matrix0; }
            private set { this._matrix0 = value; }
        }

        public Matrix3D Matrix1
        {
            get { return this._matrix1; }
            private set { this._matrix1 = value; }
        }

        public Matrix3D MatrixX
        {
            get { return this._matrixx; }
            private set { this._matrixx = value; }
        }

        /// <summary>
        /// Data bounds; CalculateMatrix reads only their X, Y and Z components to normalize each
        /// axis.
        /// </summary>
        public Point4D Min
        {
            get;
            set;
        }

        public Point4D Max
        {
            get;
            set;
        }
        /// <summary>
        /// Relative stretch of X and Y; CalculateMatrix divides X, Y and Z by the larger of the
        /// two.
        /// </summary>
        public double XScale
        {
            get;
            set;
        }
        public double YScale
        {
            get;
            set;
        }
        /// <summary>
        /// Pixel gap kept on each side of the fitted cube; dropped on a dimension where twice the
        /// value reaches the canvas size.
        /// </summary>
        public double AxisMargin
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// Adds and removes handlers without a lock: each attempt builds the combined delegate from
        /// the value last read and retries if another thread replaced _render before the
        /// CompareExchange.
        /// </summary>
        public event EventHandler Render
        {
            add
            {
                EventHandler previous;
                EventHandler current = this._render;
                do
                {
                    previous = current;
                    EventHandler updated = (EventHandler)Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this._render, updated, previous);
                }
                while (current != previous);
            }
            remove
            {
                EventHandler previous;
                EventHandler current = this._render;
                do
                {
                    previous = current;
                    EventHandler updated = (EventHandler)Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this._render, updated, previous);
                }
                while (current != previous);
            }
        }

        /// <summary>
        /// A fixed eye vector handed to elements; View3D's own matrices do not use it.
        /// </summary>
        public Vector3D Eye
        {
            get { return new Vector3D(0, 0, 5); }
        }

        /// <summary>
        /// Corner with the largest projected Z after the last CalculateMatrix; FarIndex2 is its
        /// neighbour along X or Y with the larger Z.
        /// </summary>
        public int FarIndex
        {
            get { return this.farIndex; }
        }

        public int FarIndex2
        {
            get { return this.farIndex2; }
        }

        /// <summary>
        /// Cleared at the end of a full RenderElements; this class never sets it to true.
        /// </summary>
        public bool Dirty { get; set; }

        /// <summary>
        /// Only raises Render with this view as sender; it neither recalculates matrices nor draws.
        /// </summary>
        public void OnRender()
        {
            if (this._render != null)
                this._render(this, EventArgs.Empty);
        }

        /// <summary>
        /// Rebuilds the canvas content. With full false it still updates the matrices and near/far
        /// corners but leaves the canvas empty and Dirty unchanged; with no canvas or a zero size
        /// nothing at all changes.
        /// </summary>
        public void RenderElements(bool full = true)
        {
            // reset canvas
            if (this._canvas == null || this._canvas.ActualWidth == 0 || this._canvas.ActualHeight == 0)
                return;

            // Matrices must be current before elements render, since elements read Matrix and the
            // far indices through IView3D.
            this.CalculateMatrix();
            this._canvas.Children.Clear();

            // render elements & performing projection
            int numi = this._elements.Count;
            this._projections.Clear();
            if (!full)
                return;
            for (int i = 0; i < numi; i++)
            {
                // An element may return null to contribute nothing.
                IList<Element3DProjection> projections = _elements[i].Render(this);
                if (projections != null)
                    foreach (Element3DProjection p in projections)
                        this._projections.Add(p);
            }

            // sort depending on z-depth
            if (_projections.Count > 0)
                _projections.Sort();

            // create ui elements
            numi = _projections.Count;
            // Children are added in the order set by Element3DProjection's comparison; with equal
            // Canvas ZIndex, WPF draws later children on top, so this order decides overlap.
            for (int i = 0; i < numi; i++)
            {
                this._canvas.Children.Add(_projections[i].RenderElement());
            }
            Dirty = false;
        }

        /// <summary>
        /// Builds every matrix from Min, Max, XScale, YScale, Elevation, Azimuth, AxisMargin and
        /// the canvas size, so it needs a non-null canvas; RenderElements also ensures its size is
        /// non-zero before calling.
        /// </summary>
        private void CalculateMatrix()
        {
            // 1. normalize data [min; max] into [-1; +1]
            Matrix3D nm = CreateNormalizationMatrix(this.Min.X, this.Min.Y, this.Min.Z, this.Max.X, this.Max.Y, this.Max.Z);

            // 2. calcualte scale matrix
            double scale = Math.Max(XScale, YScale);
            // Keeps a zero or negative stretch from dividing by zero or mirroring the axes.
            if (scale <= 0) scale = 1;
            // Example: XScale 2 and YScale 1 give scale 2, so x keeps full size while y and z
            // shrink to half.
            Matrix3D sm = Matrix3DHelper.CreateScale(XScale / scale, YScale / scale, 1 / scale);

            // 3. apply elevation and azimuth
            Matrix3D rm = Matrix3DHelper.CreateElevationAzimuth(MathUtils.ToRadians(Elevation), MathUtils.ToRadians(Azimuth));

            // 4. normalize scaled and rotated data [-1; +1] into [-1; +1]
            Matrix3D nm2 = sm * rm;

            // Matrix0 contains all except orthographic projection
            this.Matrix0 = nm * nm2;

            // 5. translate orthographic projection matrix, just to gain the matrix fits the bounds of the chart

            this.Matrix1 = nm2 * Matrix3DHelper.CreateOrthographic(2.0, 2.0, -1, +1);

            // calculate bounds, scale it to fit start window
            // 6. fit data into start window
            // first we transform all 3d vertices with the current matrix and get the screen coordinates.
            // the min and max x-values and y-values are the boundaries of the rendered 3d
            double minX = 0, maxX = 0, minY = 0, maxY = 0;

            // Matrix1 here still starts from cube coordinates and lacks the fit scale and the
            // centring, so projecting the cube corners yields the raw screen extents.
            for (int i = 0; i < 8; i++)
            {
                Point3D point = Matrix3DHelper.Transform(this.Matrix1, vertices[i]);
                if (i == 0)
                {
                    maxX = minX = point.X;
                    maxY = minY = point.Y;
                }
                else
                {
                    // else-if suffices: a value above the current maximum cannot also be below the
                    // minimum.
                    if (point.X > maxX)
                        maxX = point.X;
                    else if (point.X < minX)
                        minX = point.X;

                    if (point.Y > maxY)
                        maxY = point.Y;
                    else if (point.Y < minY)
                        minY = point.Y;
                }

            }

            // determine width of the 3d (X, Y) and start window width/height
            double renderWidth = maxX - minX;
            double renderHeight = maxY - minY;

            double margin1 = 2 * this.AxisMargin;
            double margin2 = 2 * this.AxisMargin;

            double windowWidth = _canvas.ActualWidth;
            double windowHeight = _canvas.ActualHeight;

            // A margin that would use up the whole window is dropped, so the available size stays
            // positive.
            if (margin1 >= windowWidth) margin1 = 0;
            if (margin2 >= windowHeight) margin2 = 0;

            // once we know renderwidth and windowwidth we can calculate what to multiply the matrix with to receive
            // a complete transformation into the 2d screen
            double factorX = (windowWidth - margin1) / renderWidth;
            double factorY = (windowHeight - margin2) / renderHeight;

            // The smaller factor serves both axes so the cube keeps its aspect ratio. Example: a
            // 400x300 canvas, AxisMargin 20 and extents 2 by 1.5 give 360/2 = 180 and 260/1.5 ≈
            // 173.3, so 173.3 is used.
            double factor = factorX <= factorY ? factorX : factorY;

            // Z is left unscaled, so projected depth stays in the units FindNearFar compares.
            this.Matrix1 = this.Matrix1 * Matrix3DHelper.CreateScale(factor, factor, 1);

            // 7. translate m1 into the drawing area
            this.Matrix1 = this.Matrix1 * Matrix3DHelper.CreateTranslation(windowWidth * 0.5, windowHeight * 0.5, 0);

            // 8. calculate the update matrix used to translate y-coordinates
            MatrixX = nm * Matrix3DHelper.CreateScale(XScale / scale, -YScale / scale, -1 / scale) *
                Matrix3DHelper.CreateElevationAzimuth(MathUtils.ToRadians(Elevation), -MathUtils.ToRadians(Azimuth)) *
                Matrix3DHelper.CreateScale(2.0 * factor / windowWidth, 2.0 * factor / windowHeight, 1);

            // Data space to canvas pixels: normalization followed by the fitted cube-to-canvas
            // matrix; DataToPoint and PointToData use it.
            this.Matrix = nm * this.Matrix1;

            // Must run after the final Matrix1, because corner depths and the axis and plane
            // getters depend on it.
            FindNearFar();
        }

        // gets a normalization matrix
        private Matrix3D CreateNormalizationMatrix(double xmin, double ymin, double zmin, double xmax, double ymax, double zmax)
        {
            // Translate by the minimum, scale the span to 2, then shift by -1. Example: Min.X 0
            // and Max.X 10 give scale 0.2, so 0 maps to -1, 5 to 0 and 10 to 1. Equal Min and Max
            // on an axis give an infinite scale.
            Matrix3D matrix_normalize = Matrix3DHelper.CreateTranslation(-xmin, -ymin, -zmin);
            matrix_normalize = matrix_normalize * Matrix3DHelper.CreateScale(2.0 / (xmax - xmin), 2.0 / (ymax - ymin), 2.0 / (zmax - zmin));
            matrix_normalize = matrix_normalize * Matrix3DHelper.CreateTranslation(-1, -1, -1);
            return matrix_normalize;
        }

        /// <summary>
        /// Returns the projected edge of this direction that passes through the nearest corner,
        /// with the projected cube centre as Center.
        /// </summary>
        private AxisPlace CreateAxisPlaceFar(Point3D[][] lines)
        {
            Point3D p0 = new Point3D();
            Point3D p1 = new Point3D();

            // select defined point from axis at origin for projection
            Point3D orig = Matrix3DHelper.Transform(this.Matrix1, new Point3D(0, 0, 0));

            // find merged axis
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    // Exact Point3D equality works because both arrays use the same literal ±1
                    // coordinates.
                    if (lines[i][j] == vertices[nearIndex])
                    {
                        p0 = lines[i][0];
                        p1 = lines[i][1];

                        p0 = Matrix3DHelper.Transform(this.Matrix1, p0);
                        p1 = Matrix3DHelper.Transform(this.Matrix1, p1);

                        return new AxisPlace { Point1 = new System.Windows.Point(p0.X, p0.Y), Point2 = new System.Windows.Point(p1.X, p1.Y), Center = new System.Windows.Point(orig.X, orig.Y) };
                    }
                }
            }

            // Reached only if no edge contains the nearest corner, which the shared ±1 coordinates
            // of vertices and lines rule out.
            return new AxisPlace();
        }

        /// <summary>
        /// Returns the projected edges of one direction touching neither the nearest nor the
        /// farthest corner: two, or three when both corners lie on the same edge.
        /// </summary>
        private AxisPlace[] CreateAxisPlace(Point3D[][] lines)
        {
            Point3D p0 = new Point3D();
            Point3D p1 = new Point3D();

            // select defined point from axis at origin for projection
            Point3D orig = Matrix3DHelper.Transform(this.Matrix1, new Point3D(0,0,0));

            List<AxisPlace> axis = new List<AxisPlace>();

            // determine the far axis points
            for (int i = 0; i < 4; i++)
            {
                bool find = true;
                for (int j = 0; j < 2; j++)
                {
                    if (lines[i][j] == vertices[nearIndex] || lines[i][j] == vertices[farIndex])
                        find = false;
                }
                if (find)
                {
                    p0 = lines[i][0];
                    p1 = lines[i][1];

                    p0 = Matrix3DHelper.Transform(this.Matrix1, p0);
                    p1 = Matrix3DHelper.Transform(this.Matrix1, p1);

                    axis.Add(new AxisPlace() { Point1 = new System.Windows.Point(p0.X, p0.Y), Point2 = new System.Windows.Point(p1.X, p1.Y), Center = new System.Windows.Point(orig.X, orig.Y) });
                }
            }

            return axis.ToArray();
        }

        /// <summary>
        /// Returns the three faces containing the nearest corner, one per orientation, after
        /// storing their projected corners in Points2D. The Plane objects are shared, so each call
        /// overwrites the earlier 2D points.
        /// </summary>
        internal Plane[] GetFarPlanes()
        {
            List<Plane> faces = new List<Plane>();

            // get appropriate planes projected to 2d screen planes
            foreach (Plane plane in this.planes)
            {
                for (int i = 0; i < 4; i++)
                {
                    if (plane.Points[i] == vertices[nearIndex])
                    {
                        System.Windows.Point[] p2 = new System.Windows.Point[4];
                        for (int j = 0; j < 4; j++)
                        {
                            Point3D p3 = Matrix3DHelper.Transform(this.Matrix1, plane.Points[j]);
                            p2[j] = new System.Windows.Point(p3.X, p3.Y);
                        }
                        plane.Points2D = p2;
                        faces.Add(plane);
                    }
                }
            }
            return faces.ToArray();
        }

        /// <summary>
        /// These three getters differ only in the edge set passed and reflect the last
        /// CalculateMatrix.
        /// </summary>
        internal AxisPlace[] GetAxisXPlace()
        {
            return CreateAxisPlace(this.xlines);
        }

        internal AxisPlace[] GetAxisYPlace()
        {
            return CreateAxisPlace(this.ylines);

        }

        internal AxisPlace[] GetAxisZPlace()
        {
            return CreateAxisPlace(this.zlines);
        }

        // create axis located at far plane
        internal AxisPlace GetAxisXPlaceFar()
        {
            Point3D near = this.vertices[this.nearIndex];
            // near2X is the other end of the X edge through the nearest corner; near2Y and near2Z
            // step from it across Y and Z. Example: nearest corner (-1,-1,-1) gives near2X
            // (1,-1,-1), near2Y (1,1,-1), near2Z (1,-1,1).
            Point3D near2X = new Point3D(-near.X, near.Y, near.Z);
            Point3D near2Y = new Point3D(-near.X, -near.Y, near.Z);
            Point3D near2Z = new Point3D(-near.X, near.Y, -near.Z);

            near2X = Matrix3DHelper.Transform(this.Matrix1, near2X);
            near2Y = Matrix3DHelper.Transform(this.Matrix1, near2Y);
            near2Z = Matrix3DHelper.Transform(this.Matrix1, near2Z);

            // offset is vector between offset and center, will add later to start and end

            AxisPlace axis = CreateAxisPlaceFar(xlines);
            // Offset1 is the screen vector of a full Y edge and Offset2 of a full Z edge, both
            // starting at near2X.
            axis.Offset1 = new System.Windows.Point(near2Y.X - near2X.X, near2Y.Y - near2X.Y);
            axis.Offset2 = new System.Windows.Point(near2Z.X - near2X.X, near2Z.Y - near2X.Y);

            return axis;
        }

        // create axis located at far plane
        internal AxisPlace GetAxisYPlaceFar()
        {
            Point3D near = this.vertices[this.nearIndex];
            // Same scheme for the Y edge: near2X is its other end, near2Y steps from there across
            // X and near2Z across Z.
            Point3D near2X = new Point3D(near.X, -near.Y, near.Z);
            Point3D near2Y = new Point3D(-near.X, -near.Y, near.Z);
            Point3D near2Z = new Point3D(near.X, -near.Y, -near.Z);

            near2X = Matrix3DHelper.Transform(this.Matrix1, near2X);
            near2Y = Matrix3DHelper.Transform(this.Matrix1, near2Y);
            near2Z = Matrix3DHelper.Transform(this.Matrix1, near2Z);

            // offset is vector between offset and center, will add later to start and end

            AxisPlace axis = CreateAxisPlaceFar(ylines);
            // So Offset1 runs along X and Offset2 along Z in screen space.
            axis.Offset1 = new System.Windows.Point(near2Y.X - near2X.X, near2Y.Y - near2X.Y);
            axis.Offset2 = new System.Windows.Point(near2Z.X - near2X.X, near2Z.Y - near2X.Y);

            return axis;
        }

        // create axis located at far plane
        internal AxisPlace GetAxisZPlaceFar()
        {
            Point3D near = this.vertices[this.nearIndex];
            // For the Z edge near2X flips z; near2Y also flips x and near2Z also flips y.
            Point3D near2X = new Point3D(near.X, near.Y, -near.Z);
            Point3D near2Y = new Point3D(-near.X, near.Y, -near.Z);
            Point3D near2Z = new Point3D(near.X, -near.Y, -near.Z);

            near2X = Matrix3DHelper.Transform(this.Matrix1, near2X);
            near2Y = Matrix3DHelper.Transform(this.Matrix1, near2Y);
            near2Z = Matrix3DHelper.Transform(this.Matrix1, near2Z);

            // offset is vector between offset and center, will add later to start and end

            AxisPlace axis = CreateAxisPlaceFar(zlines);
            // So Offset1 runs along X and Offset2 along Y in screen space.
            axis.Offset1 = new System.Windows.Point(near2Y.X - near2X.X, near2Y.Y - near2X.Y);
            axis.Offset2 = new System.Windows.Point(near2Z.X - near2X.X, near2Z.Y - near2X.Y);

            return axis;
        }

        /// <summary>
        /// Projects the eight corners with the fitted Matrix1, recording the smallest projected Z
        /// as nearIndex and the largest as farIndex; strict comparisons keep the lower index on
        /// ties.
        /// </summary>
        private void FindNearFar()
        {
            int count = 8;
            Point3D[] points = new Point3D[count];
            double minZ = 0, maxZ = 0;
            for (int i = 0; i < count; i++)
            {
                points[i] = Matrix3DHelper.Transform(this.Matrix1, this.vertices[i]);
 
                if (i == 0)
                {
                    this.nearIndex = 0;
                    this.farIndex = 0;
                    minZ = maxZ = points[i].Z;
                }
                else
                {
                    if (points[i].Z < minZ)
                    {
                        minZ = points[i].Z;
                        this.nearIndex = i;
                    }
                    if (points[i].Z > maxZ)
                    {
                        maxZ = points[i].Z;
                        this.farIndex = i;
                    }
                }
            }
            // determine the deepset planar line
            switch (farIndex)
            {
                // farIndex2 is whichever of the far corner's two neighbours along X or Y (same z,
                // one index bit flipped) has the larger Z; e.g. far corner 0 compares corners 2
                // and 4. On a tie the second candidate wins.
                case 0:
                    this.farIndex2 = points[2].Z > points[4].Z ? 2 : 4;
                    break;
                case 1:
                    this.farIndex2 = points[3].Z > points[5].Z ? 3 : 5;
                    break;
                case 2:
                    this.farIndex2 = points[0].Z > points[6].Z ? 0 : 6;
                    break;
                case 3:
                    this.farIndex2 = points[1].Z > points[7].Z ? 1 : 7;
                    break;
                case 4:
                    this.farIndex2 = points[0].Z > points[6].Z ? 0 : 6;
                    break;
                case 5:
                    this.farIndex2 = points[1].Z > points[7].Z ? 1 : 7;
                    break;
                case 6:
                    this.farIndex2 = points[2].Z > points[4].Z ? 2 : 4;
                    break;
                case 7:
                    this.farIndex2 = points[3].Z > points[5].Z ? 3 : 5;
                    break;
            }
        }

        #region calculate data to point and vice versa

        /// <summary>
        /// Maps a data point to canvas coordinates with Matrix; any exception from the transform
        /// yields null.
        /// </summary>
        internal System.Windows.Point? DataToPoint(Point3D dataPoint)
        {
            try
            {
                Point3D screenPoint = Matrix3DHelper.Transform(this.Matrix, dataPoint);
                return new System.Windows.Point(screenPoint.X, screenPoint.Y);
            }
            catch (Exception)
            { }
            return null;
        }

        /// <summary>
        /// Hit-tests the screen point against every Triangle3D of every GridDataSeries and returns
        /// the data point under it, or null when no triangle is hit.
        /// </summary>
        internal Point3D? PointToData(System.Windows.Point screenPoint)
        {
            if (this._elements != null)
            {
                Point3D? point = null;
                double z = double.NaN;
                GridDataSeries gd;
                Triangle3D x;
                for (int k = 0, numk = this._elements.Count; k < numk; k++)
                {
                    if (this._elements[k] is GridDataSeries)
                    {
                        gd = (GridDataSeries)this._elements[k];
                        List<IElement3D> seriesElements = gd.GetElement3DList();
                        if (seriesElements != null)
                        {
                            for (int i = 0, numi = seriesElements.Count; i < numi; i++)
                            {
                                x = seriesElements[i] as Triangle3D;
                                if (x != null)
                                {
                                    // Corners are projected with the same Matrix used for drawing,
                                    // so the test runs in canvas pixels and ignores depth.
                                    Point3D s = Matrix3DHelper.Transform(this.Matrix, x.Point1);
                                    Point3D t = Matrix3DHelper.Transform(this.Matrix, x.Point2);
                                    Point3D v = Matrix3DHelper.Transform(this.Matrix, x.Point3);
                                    System.Windows.Point p = screenPoint;

                                    // Barycentric weights of p in the screen triangle s, t, v.
                                    // Example: s (0,0), t (10,0), v (0,10), p (2,3) give
                                    // denominator 100, b0 0.5, b1 0.2, b2 0.3. A triangle of zero
                                    // screen area gives infinite or NaN weights, which never pass
                                    // the test below.
                                    double b0 = ((t.Y - v.Y) * (p.X - v.X) + (v.X - t.X) * (p.Y - v.Y)) / ((t.Y - v.Y) * (s.X - v.X) + (v.X - t.X) * (s.Y - v.Y));
                                    double b1 = ((v.Y - s.Y) * (p.X - v.X) + (s.X - v.X) * (p.Y - v.Y)) / ((t.Y - v.Y) * (s.X - v.X) + (v.X - t.X) * (s.Y - v.Y));
                                    double b2 = 1 - b0 - b1;

                                    // Zero weights count, so points on an edge or corner are hits.
                                    if (b0 >= 0 && b1 >= 0 && b2 >= 0)
                                    {
                                        // The first hit is always kept; later hits replace it only
                                        // with a larger ZIndex.
                                        if (!point.HasValue || x.ZIndex > z)
                                        {
                                            // The same weights interpolate the triangle's
                                            // data-space corners, giving x, y and z in data units.
                                            point = new Point3D(b0 * x.Point1.X + b1 * x.Point2.X + b2 * x.Point3.X, b0 * x.Point1.Y + b1 * x.Point2.Y + b2 * x.Point3.Y, b0 * x.Point1.Z + b1 * x.Point2.Z + b2 * x.Point3.Z);
                                            z = x.ZIndex;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (point.HasValue)
                    return point.Value;
            }
            return null;
        }

        #endregion
    }
}
