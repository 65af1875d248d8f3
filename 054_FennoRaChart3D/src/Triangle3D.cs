/*
 * Turns one triangle of a gridded data series into depth-tagged 2D drawing pieces for a WPF chart.
 * Render projects the three vertices through the view matrix, picks front or back brushes from the
 * facing, and hands off to RenderSimple for plain and zone surfaces or to RenderComplex for the
 * contour types. RenderComplex walks the series' contour levels in order, cuts the triangle at
 * each level through AddLevelLine, and keeps the previous level's cut so AddLevelPolygon can fill
 * the band between consecutive cuts. Every piece carries a depth just above ZIndex, with small
 * offsets fixing the order of fill, mesh and contour lines within one triangle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows;
using System.Windows.Media.Media3D;

namespace FennoRa.Chart3D
{
  internal class Triangle3D : IElement3D
  {
    /// <summary>
    /// Vertices in data space; besides X, Y and Z each carries a _c value that RenderComplex and
    /// AddLevelLine compare against the contour levels.
    /// </summary>
    public Point4D Point1 { get; set; }
    public Point4D Point2 { get; set; }
    public Point4D Point3 { get; set; }

    /// <summary>
    /// The plain brushes are used when the projected normal is within 90 degrees of view.Eye, the
    /// Back ones otherwise.
    /// </summary>
    public Brush Fill { get; set; }
    public Brush BackFill { get; set; }
    public Brush Stroke { get; set; }
    public Brush BackStroke { get; set; }

    /// <summary>
    /// Base depth for every piece this triangle emits; offsets up to +0.0101 are added, so with
    /// ZIndex 5 the pieces span 5.0001 to 5.0101, and triangles closer than that in ZIndex
    /// interleave their pieces.
    /// </summary>
    public double ZIndex { get; set; }
    /// <summary>
    /// NaN, the constructor default, means use the vertices' own Z; any other value flattens the
    /// triangle and its contour crossings onto that plane.
    /// </summary>
    public double ZPlane { get; set; }
    /// <summary>
    /// One value turned into a colour by the series converter to paint the whole triangle in
    /// SurfaceZone mode.
    /// </summary>
    internal double ZCommon { get; set; }

    /// <summary>
    /// Must be set before rendering: chart type, contour levels, converter and mesh mode are all
    /// read from it.
    /// </summary>
    internal GridDataSeries DataSeries { get; set; }

    public Triangle3D()
    {
        ZPlane = double.NaN;
    }

    private Point3D GetMin(Point3D pt1, Point3D pt2, Point3D pt3)
    {
        Point3D result = new Point3D();
        //handle violation for gauraud shading for simillar z values
        if (Point1.Z == Point2.Z)
        {
            pt1 = pt2 = new Point3D(0.5d * (pt1.X + pt2.X), 0.5d * (pt1.Y + pt2.Y), 0d);
        }
        if (Point2.Z == Point3.Z)
        {
            pt3 = pt2 = new Point3D(0.5d * (pt2.X + pt3.X), 0.5d * (pt2.Y + pt3.Y), 0d);
        }
        if (Point1.Z == Point3.Z)
        {
            pt3 = pt1 = new Point3D(0.5d * (pt1.X + pt3.X), 0.5d * (pt1.Y + pt3.Y), 0d);
        }
        if (Point1.Z <= Point2.Z && Point1.Z <= Point3.Z)
        {
            result = new Point3D(pt1.X, pt1.Y, Point1.Z);
        }
        else if (Point2.Z <= Point1.Z && Point2.Z <= Point3.Z)
        {
            result = new Point3D(pt2.X, pt2.Y, Point2.Z);
        }
        else if (Point3.Z <= Point1.Z && Point3.Z <= Point2.Z)
        {
            result = new Point3D(pt3.X, pt3.Y, Point3.Z);
        }

        return result;
    }

    private Point3D GetMax(Point3D pt1, Point3D pt2, Point3D pt3)
    {
        Point3D result = new Point3D();
        //handle violation for gauraud shading for simillar z values
        if (Point1.Z == Point2.Z)
        {
            pt1 = pt2 = new Point3D(0.5d * (pt1.X + pt2.X), 0.5d * (pt1.Y + pt2.Y), 0d);
        }
        if (Point2.Z == Point3.Z)
        {
            pt3 = pt2 = new Point3D(0.5d * (pt2.X + pt3.X), 0.5d * (pt2.Y + pt3.Y), 0d);
        }
        if (Point1.Z == Point3.Z)
        {
            pt3 = pt1 = new Point3D(0.5d * (pt1.X + pt3.X), 0.5d * (pt1.Y + pt3.Y), 0d);
        }
        if (Point1.Z >= Point2.Z && Point1.Z >= Point3.Z)
        {
            result = new Point3D(pt1.X, pt1.Y, Point1.Z);
        }
        else if (Point2.Z >= Point1.Z && Point2.Z >= Point3.Z)
        {
            result = new Point3D(pt2.X, pt2.Y, Point2.Z);
        }
        else if (Point3.Z >= Point1.Z && Point3.Z >= Point2.Z)
        {
            result = new Point3D(pt3.X, pt3.Y, Point3.Z);
        }

        return result;
    }

    /// <summary>
    /// Emits the unstroked fill path at ZIndex, then the closing edge and the mesh edges at ZIndex
    /// + 0.0001, so after an ascending sort on Z the lines follow the fill they border.
    /// </summary>
    private IList<Element3DProjection> RenderSimple(Point3D pt1, Point3D pt2, Point3D pt3, PathGeometry data, Brush stroke, Brush fill, Chart3DType ct)
    {
        List<Element3DProjection> elements = new List<Element3DProjection>();
        double zindex = ZIndex;
        double zorder = zindex + 0.0001;

        if (ct == Chart3DType.SurfaceZone)
        {
            var vtb = DataSeries._valueConverter;
            if (vtb != null)
            {
                // In zone mode the triangle takes one converter colour for ZCommon instead of the
                // facing brush; without a converter the facing brush stays.
                fill = vtb.ValueToBrush(ZCommon);
            }
        }
        // Stroke is null here; the open figure leaves edge 3–1 out of any stroke, and the next
        // line draws it in the fill brush so it matches the surface rather than the mesh stroke.
        elements.Add(new PathProjection(data, null, fill, zindex));
        elements.Add(new LineProjection(pt3.X, pt3.Y, pt1.X, pt1.Y, zorder, fill));
        AddMesh(elements, pt1, pt2, pt3, stroke, fill, zorder);

        return elements;
    }

    /// <summary>
    /// Depth offsets from ZIndex give, in ascending order: band polygons at +0.0001, the base path
    /// at +0.0011, mesh lines at +0.0021 and contour lines at +0.0101. Each slot of lines2DArray
    /// holds the cut made by one level, or null when that level did not cross the triangle or its
    /// projection failed.
    /// </summary>
    private IList<Element3DProjection> RenderComplex(Point3D pt1, Point3D pt2, Point3D pt3, PathGeometry data, Brush stroke, Brush fill, Matrix3D mat, Chart3DType ct)
    {
        double[] dataContourLevels = DataSeries._contourLevels;
        IValueToBrush valuetobrush = DataSeries._valueConverter;
        List<Element3DProjection> elements = new List<Element3DProjection>();
        double zindex = ZIndex;
        double zorder = zindex + 0.0001;

        AddMesh(elements, pt1, pt2, pt3, stroke, fill, zorder + 0.002);

        // SurfaceWireframeContour shows mesh and contour lines only, without the base path.
        if (ct != Chart3DType.SurfaceWireframeContour)
        {
            elements.Add(new PathProjection(data, stroke, fill, zorder + 0.001));
        }
        // Contour values of vertices 1, 2 and 3, compared against every level below.
        double m = this.Point1._c;
        double M = this.Point2._c;
        double o = this.Point3._c;
        int levelCount = dataContourLevels.Length;
        List<Line2D>[] lines2DArray = new List<Line2D>[levelCount];
        for (int j = 0; j < levelCount; j++)
        {
            double value = dataContourLevels[j];
            // Levels below all three vertex values can neither cut nor fill this triangle, so they
            // are skipped and leave a null slot. Example: m=5, M=8, o=12: level 3 is skipped,
            // level 6 is handled.
            if (((value >= m) || (value >= M)) || (value >= o))
            {
                Brush currentStroke = null;
                if (valuetobrush != null)
                {
                    // fill becomes the band colour for this level and replaces the facing brush
                    // for this and later levels; the level line takes the colour of the exact
                    // value.
                    fill = valuetobrush.ValueToBrushStep(value + double.Epsilon);
                    currentStroke = valuetobrush.ValueToBrush(value);
                }
                // In the filled contour types, a triangle whose three values all lie between the
                // previous and the current level sits wholly in one band and is filled whole, with
                // its closing edge. Example: levels 10 and 20 with values 12, 15, 18.
                if (((j > 0) && (ct != Chart3DType.SurfaceWireframeContour))
                    && (ct != Chart3DType.SurfaceContour))
                {
                    double prevValue = dataContourLevels[j - 1];
                    if ((((value >= m) && (value >= M)) && (value >= o)) && ((prevValue <= m) && (prevValue <= M)) && (prevValue <= o))
                    {
                        elements.Add(new PolygonProjection(new PointCollection { 
                    new Point(pt1.X, pt1.Y), 
                    new Point(pt2.X, pt2.Y), 
                    new Point(pt3.X, pt3.Y), 
                    new Point(pt1.X, pt1.Y) 
                 }, null, fill, zorder));
                        elements.Add(new LineProjection(pt3.X, pt3.Y, pt1.X, pt1.Y, zorder, fill));
                    }
                }
                // The six branches find the single vertex alone on its side of the level; odd IDs
                // mark a lone vertex at or below it, even IDs one at or above it, and on ties the
                // first matching branch wins. AddLevelLine gets that vertex first, so the cut runs
                // across its two edges.
                List<Point> items = new List<Point>();
                //this is lower edge of the triangle
                if (value >= m && value <= M && value <= o)
                {
                    // ID 1: vertex 1 at or below the level, vertices 2 and 3 at or above. Example:
                    // m=5, M=8, o=12 at level 6 cut edges 1–2 and 1–3.
                    lines2DArray[j] = AddLevelLine(elements, mat, currentStroke, ((Point4D)Point1), ((Point4D)Point2), ((Point4D)Point3), value, zorder, 1);
                    if (j > 0)
                    {
                        // When the previous level left no cut, the part below this level is filled
                        // from the cut's endpoints plus the vertices below it, here vertex 1
                        // alone; the first level never gets this fill.
                        if (lines2DArray[j - 1] == null && lines2DArray[j] != null)
                        {
                            foreach (Line2D l in lines2DArray[j])
                            {
                                items.Add(l.Point1);
                                items.Add(l.Point2);
                            }
                            items.Add(pt1.To2D());
                            AddLevelPolygon(ct, elements, fill, zorder, items.ToArray());
                        }
                    }
                }
                //this is upper edge
                else if (value <= m && value >= M && value >= o)
                {
                    // ID 2: vertex 1 alone at or above, so vertices 2 and 3 complete the region
                    // below the cut.
                    lines2DArray[j] = AddLevelLine(elements, mat, currentStroke, ((Point4D)Point1), ((Point4D)Point2), ((Point4D)Point3), value, zorder, 2);

                    if (j > 0)
                    {
                        if (lines2DArray[j - 1] == null && lines2DArray[j] != null)
                        {
                            foreach (Line2D l in lines2DArray[j])
                            {
                                items.Add(l.Point1);
                                items.Add(l.Point2);
                            }
                            items.Add(pt2.To2D());
                            items.Add(pt3.To2D());
                            AddLevelPolygon(ct, elements, fill, zorder, items.ToArray());
                        }
                    }
                }

                else if (value >= M && value <= m && value <= o)
                {
                    // ID 3: vertex 2 alone at or below; only vertex 2 joins the lower region.
                    lines2DArray[j] = AddLevelLine(elements, mat, currentStroke, ((Point4D)Point2), ((Point4D)Point1), ((Point4D)Point3), value, zorder, 3);
                    if (j > 0)
                    {
                        if (lines2DArray[j - 1] == null && lines2DArray[j] != null)
                        {
                            foreach (Line2D l in lines2DArray[j])
                            {
                                items.Add(l.Point1);
                                items.Add(l.Point2);
                            }
                            items.Add(pt2.To2D());
                            AddLevelPolygon(ct, elements, fill, zorder, items.ToArray());
                        }
                    }
                }

                else if (value <= M && value >= m && value >= o)
                {
                    // ID 4: vertex 2 alone at or above; vertices 1 and 3 lie below the cut.
                    lines2DArray[j] = AddLevelLine(elements, mat, currentStroke, ((Point4D)Point2), ((Point4D)Point1), ((Point4D)Point3), value, zorder, 4);
                    if (j > 0)
                    {
                        if (lines2DArray[j - 1] == null && lines2DArray[j] != null)
                        {
                            foreach (Line2D l in lines2DArray[j])
                            {
                                items.Add(l.Point1);
                                items.Add(l.Point2);
                            }
                            items.Add(pt1.To2D());
                            items.Add(pt3.To2D());
                            AddLevelPolygon(ct, elements, fill, zorder, items.ToArray());
                        }
                    }
                }

                else if (value >= o && value <= m && value <= M)
                {
                    // ID 5: vertex 3 alone at or below.
                    lines2DArray[j] = AddLevelLine(elements, mat, currentStroke, ((Point4D)Point3), ((Point4D)Point1), ((Point4D)Point2), value, zorder, 5);
                    if (j > 0)
                    {
                        if (lines2DArray[j - 1] == null && lines2DArray[j] != null)
                        {
                            foreach (Line2D l in lines2DArray[j])
                            {
                                items.Add(l.Point1);
                                items.Add(l.Point2);
                            }
                            items.Add(pt3.To2D());
                            AddLevelPolygon(ct, elements, fill, zorder, items.ToArray());
                        }
                    }
                }

                else if (value <= o && value >= m && value >= M)
                {
                    // ID 6: vertex 3 alone at or above; vertices 1 and 2 lie below.
                    lines2DArray[j] = AddLevelLine(elements, mat, currentStroke, ((Point4D)Point3), ((Point4D)Point1), ((Point4D)Point2), value, zorder, 6);
                    if (j > 0)
                    {
                        if (lines2DArray[j - 1] == null && lines2DArray[j] != null)
                        {
                            foreach (Line2D l in lines2DArray[j])
                            {
                                items.Add(l.Point1);
                                items.Add(l.Point2);
                            }
                            items.Add(pt1.To2D());
                            items.Add(pt2.To2D());
                            AddLevelPolygon(ct, elements, fill, zorder, items.ToArray());
                        }
                    }
                }

                if (j > 0)
                {
                    // With cuts at both this and the previous level, the band between them is
                    // built from the four endpoints. When the two cuts use different edge pairs
                    // one vertex lies between the levels and is added: a current ID 2 over a
                    // previous ID 3 leaves vertex 3 above the lower cut and below the upper one.
                    if (lines2DArray[j] != null && lines2DArray[j - 1] != null)
                    {
                        items.Clear();
                        foreach (Line2D l in lines2DArray[j - 1])
                        {
                            items.Add(l.Point1);
                            items.Add(l.Point2);
                        }
                        foreach (Line2D l in lines2DArray[j])
                        {
                            items.Add(l.Point1);
                            items.Add(l.Point2);
                        }
                        //lines3 also join lines1 and lines2 but do not meet the criteria in above if blocks.
                        if (lines2DArray[j][0].ID == 2 && lines2DArray[j - 1][0].ID == 3)
                        {
                            items.Add(pt3.To2D());
                            AddLevelPolygon(ct, elements, fill, zorder, items.ToArray());
                        }
                        else if (lines2DArray[j][0].ID == 2 && lines2DArray[j - 1][0].ID == 5)
                        {
                            items.Add(pt2.To2D());
                            AddLevelPolygon(ct, elements, fill, zorder, items.ToArray());
                        }
                        else if (lines2DArray[j][0].ID == 4 && lines2DArray[j - 1][0].ID == 1)
                        {
                            items.Add(pt3.To2D());
                            AddLevelPolygon(ct, elements, fill, zorder, items.ToArray());
                        }
                        else if (lines2DArray[j][0].ID == 4 && lines2DArray[j - 1][0].ID == 5)
                        {
                            items.Add(pt1.To2D());
                            AddLevelPolygon(ct, elements, fill, zorder, items.ToArray());
                        }
                        else if (lines2DArray[j][0].ID == 6 && lines2DArray[j - 1][0].ID == 1)
                        {
                            items.Add(pt2.To2D());
                            AddLevelPolygon(ct, elements, fill, zorder, items.ToArray());
                        }
                        else if (lines2DArray[j][0].ID == 6 && lines2DArray[j - 1][0].ID == 3)
                        {
                            items.Add(pt1.To2D());
                            AddLevelPolygon(ct, elements, fill, zorder, items.ToArray());
                        }
                        else
                        {
                            // For the remaining pairings the four endpoints alone make the
                            // polygon; for example previous ID 1 and current ID 2 both cut edges
                            // 1–2 and 1–3.
                            AddLevelPolygon(ct, elements, fill, zorder, items.ToArray());
                        }
                    }

                    //this is to handle the "triangle" polygon formed in cases such as,
                    //eg:value= 21.8t1.Point1.Y=69.094257590240921,t1.Point2.Y=69.0 and these points are adjacent level values.
                    if (lines2DArray[j] == null && lines2DArray[j - 1] != null)
                    {
                        // This level lies above the whole triangle while the previous one cut it,
                        // so the part above the previous cut gets this level's colour, built from
                        // that cut's endpoints plus the vertices on its upper side, chosen by its
                        // ID.
                        items.Clear();
                        foreach (Line2D l in lines2DArray[j - 1])
                        {
                            items.Add(l.Point1);
                            items.Add(l.Point2);
                        }
                        switch (lines2DArray[j - 1][0].ID)
                        {
                            case 1: //"zone1"
                                        // ID 1 left vertex 1 below, so vertices 2 and 3 complete
                                        // the upper region.
                                        items.Add(pt2.To2D());
                        items.Add(pt3.To2D());
                        break;
                    case 2:  //"zone2"
                        items.Add(pt1.To2D());
                        break;
                    case 3: //"zone3"
                        items.Add(pt1.To2D());
                        items.Add(pt3.To2D());
                        break;
                    case 4: //"zone4"
                        items.Add(pt2.To2D());
                        break;
                    case 5: //"zone5"
                        items.Add(pt1.To2D());
                        items.Add(pt2.To2D());
                        break;
                    case 6: //"zone6"
                        items.Add(pt3.To2D());
                        break;
                    default:
                        continue;
                }
                AddLevelPolygon(ct, elements, fill, zorder, items.ToArray());
            }
        }
            }
        }
return elements;
    }

#region IElement3D Members

/// <summary>
/// Renders with the series' own chart type; the internal overload lets a caller choose another
/// type.
/// </summary>
public virtual IList<Element3DProjection> Render(IView3D view)
    {
        return Render(view, DataSeries._charttype);
    }
    internal IList<Element3DProjection> Render(IView3D view, Chart3DType ct)
    {
        Point3D t1;
        Point3D t2;
        Point3D t3;

        // With no ZPlane the vertices project at their own heights; otherwise each is rebuilt at
        // height ZPlane, keeping its X and Y, before projection.
        if (double.IsNaN(ZPlane))
        {
            t1 = Matrix3DHelper.Transform(((Matrix3D)view.Matrix), Point1);
            t2 = Matrix3DHelper.Transform(((Matrix3D)view.Matrix), Point2);
            t3 = Matrix3DHelper.Transform(((Matrix3D)view.Matrix), Point3);
        }
        else
        {
            double zv = ZPlane;
            t1 = Matrix3DHelper.Transform(((Matrix3D)view.Matrix), new Point4D(Point1.X, Point1.Y, zv, 0d));
            t2 = Matrix3DHelper.Transform(((Matrix3D)view.Matrix), new Point4D(Point2.X, Point2.Y, zv, 0d));
            t3 = Matrix3DHelper.Transform(((Matrix3D)view.Matrix), new Point4D(Point3.X, Point3.Y, zv, 0d));
        }

        double[] dataContourLevels = DataSeries._contourLevels;
       

        PathFigure pf = new PathFigure();
        // The figure stays open, so stroking covers only edges 1–2 and 2–3 while filling still
        // covers the whole triangle; edge 3–1 is drawn separately by the render paths.
        pf.IsClosed = false;       
        pf.IsFilled = true;
        pf.StartPoint = new Point(t1.X, t1.Y);
        pf.Segments.Add(new LineSegment() { Point = new Point(t2.X, t2.Y) });
        pf.Segments.Add(new LineSegment() { Point = new Point(t3.X, t3.Y) });

        Vector3D p1 = new Vector3D(t1.X, t1.Y, t1.Z);
        Vector3D p2 = new Vector3D(t2.X, t2.Y, t2.Z);
        Vector3D p3 = new Vector3D(t3.X, t3.Y, t3.Z);

        // Normal of the triangle after projection; its angle to view.Eye, 0 to 180 degrees,
        // decides facing: above 90 the back brushes are used, and reversing the vertex order flips
        // which brushes show.
        Vector3D normal = Vector3D.CrossProduct(p2 - p1, p3 - p1);
        double Front = Math.Abs(Vector3D.AngleBetween(view.Eye, normal));

        PathGeometry data = new PathGeometry() { Figures = new PathFigureCollection() { pf } };
        Brush fill = Front > 90 ? BackFill : Fill;
        Brush stroke = Front > 90 ? BackStroke : Stroke;

        // These three types need no contour work; every other chart type goes through
        // RenderComplex, which also needs the view matrix to project level crossings.
        if ((ct == Chart3DType.Surface) || (ct == Chart3DType.SurfaceWireframe) || ct == Chart3DType.SurfaceZone)
        {
            return RenderSimple(t1, t2, t3, data, stroke, fill, ct);
        }
        else
        {
            return RenderComplex(t1, t2, t3, data, stroke, fill, view.Matrix, ct);
        }
    }
    #endregion

    #region Private helper methods
    /// <summary>
    /// Adds lines for edges 1–2 and 2–3 only, all at depth z, by the series mesh mode. XY strokes
    /// both; X strokes an edge whose data endpoints share Y, Y one whose data endpoints share X,
    /// and draws the other edge in the fill brush; when both tests hold, four lines result. Any
    /// other mode draws both edges in the fill brush.
    /// </summary>
    private void AddMesh(List<Element3DProjection> list, Point3D pt1, Point3D pt2, Point3D pt3, Brush stroke, Brush fill, double z)
    {
        var mesh = this.DataSeries._mesh;

        if (mesh == SurfaceMeshAppearance.XY)
        {
            list.Add(new LineProjection(pt1.X, pt1.Y, pt2.X, pt2.Y, z, stroke));
            list.Add(new LineProjection(pt2.X, pt2.Y, pt3.X, pt3.Y, z, stroke));
        }
        else if (mesh == SurfaceMeshAppearance.X)
        {
            if (Point1.Y == Point2.Y)
            {
                list.Add(new LineProjection(pt1.X, pt1.Y, pt2.X, pt2.Y, z, stroke));
                list.Add(new LineProjection(pt2.X, pt2.Y, pt3.X, pt3.Y, z, fill));
            }
            if (Point2.Y == Point3.Y)
            {
                list.Add(new LineProjection(pt2.X, pt2.Y, pt3.X, pt3.Y, z, stroke));
                list.Add(new LineProjection(pt1.X, pt1.Y, pt2.X, pt2.Y, z, fill));
            }
        }
        else if (mesh == SurfaceMeshAppearance.Y)
        {
            if (Point1.X == Point2.X)
            {
                list.Add(new LineProjection(pt1.X, pt1.Y, pt2.X, pt2.Y, z, stroke));
                list.Add(new LineProjection(pt2.X, pt2.Y, pt3.X, pt3.Y, z, fill));
            }
            if (Point2.X == Point3.X)
            {
                list.Add(new LineProjection(pt2.X, pt2.Y, pt3.X, pt3.Y, z, stroke));
                list.Add(new LineProjection(pt1.X, pt1.Y, pt2.X, pt2.Y, z, fill));
            }
        }
        else
        {
            //default myst add to make surface curvature visible.
            list.Add(new LineProjection(pt1.X, pt1.Y, pt2.X, pt2.Y, z, fill));
            list.Add(new LineProjection(pt2.X, pt2.Y, pt3.X, pt3.Y, z, fill));
        }
    }

    /// <summary>
    /// Returns the point on line p1–p2 whose Z equals z, interpolating X and Y linearly. t is 0 at
    /// p1 and 1 at p2; for p1.Z = 0, p2.Z = 4 and z = 1, t = 0.25. Equal heights give a zero
    /// denominator, which AddLevelLine replaces with a fixed endpoint.
    /// </summary>
    private Point3D Intersect(Point4D p1, Point4D p2, double z)
    {
        double t = (p1.Z - z) / (p1.Z - p2.Z);
        return new Point3D(p1.X + t * (p2.X - p1.X), p1.Y + t * (p2.Y - p1.Y), z);
    }


    /// <summary>
    /// Finds where the contour value equals z on edges pt1–pt2 and pt1–pt3, so pt1 must be the
    /// vertex alone on its side of the level. The level is mapped linearly to a height along each
    /// edge, then Intersect places the point: _c 10 and 20 with heights 0 and 4 at level 15 give
    /// height 2, the edge midpoint.
    /// </summary>
    private List<Line2D> AddLevelLine(List<Element3DProjection> list, Matrix3D m, Brush stroke, Point4D pt1, Point4D pt2, Point4D pt3, double z, double zorder,int id)
    {
        // get intersection lines.
        List<Line2D> straightLines = new List<Line2D>();

        Point3D il11 = Intersect(pt1, pt2, (pt1._z + (z - pt1._c) / (pt2._c - pt1._c) * (pt2._z - pt1._z)));
        // On a flat edge the height cannot locate the crossing, so the far vertex pt2 is used
        // instead.
        if (pt1._z == pt2._z)
        {
            il11 = new Point3D(pt2._x, pt2._y, pt2.Z);
        }

        Point3D il12 = Intersect(pt1, pt3, (pt1._z + (z - pt1._c) / (pt3._c - pt1._c) * (pt3._z - pt1._z)));
        if (pt1._z == pt3._z)
        {
            il12 = new Point3D(pt3._x, pt3._y, pt3.Z);
        }

        //decide on plane analysis
        if (!double.IsNaN(ZPlane))
        {
            // With a fixed plane both crossings are flattened onto it, matching how Render
            // projects the vertices.
            il11.Z = il12.Z = ZPlane;
        }

        //transform
        il11 = Matrix3DHelper.Transform(m, il11);
        il12 = Matrix3DHelper.Transform(m, il12);

        //valiadte
        if (il11.IsNaN() || il12.IsNaN())
            return null;

        // Reached only when both projected crossings are valid; a NaN coordinate in either returns
        // null with no line added, and RenderComplex then treats the level as uncrossed.
        list.Add(new LineProjection(il11.X, il11.Y, il12.X, il12.Y, zorder + 0.01, stroke));
        // The ID records which vertex was alone and on which side, so RenderComplex can pick the
        // vertices that complete band polygons.
        straightLines.Add(new Line2D() { Point1=il11.To2D(), Point2=il12.To2D(), ID=id });

        return straightLines;
    }

    /// <summary>
    /// Fills one contour band with the level colour as both stroke and fill at depth zorder;
    /// contour-only chart types get lines but no fills. The points arrive unordered, and since a
    /// triangle cut by straight lines leaves a convex piece, the convex hull recovers its outline
    /// order.
    /// </summary>
    private void AddLevelPolygon(Chart3DType ct, List<Element3DProjection> list, Brush fill, double zorder, params Point[] pts)
    {
        if (ct == Chart3DType.SurfaceContour || ct == Chart3DType.SurfaceWireframeContour)
        {
            return;
        }

        // FindHull drops only consecutive duplicate points and returns three or fewer points
        // unchanged.
        List<Point> convHull = GrahamConvexHull.FindHull(pts);
        PointCollection pc = new PointCollection();
        double cx = 0;
        double cy = 0;
        foreach (Point pt in convHull)
        {
            cx += pt.X;
            cy += pt.Y;
            pc.Add(pt);
        }
        cx /= convHull.Count;
        cy /= convHull.Count;
        list.Add(new PolygonProjection(pc, fill, fill, zorder));
    }

    #endregion
}
}
