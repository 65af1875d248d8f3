/*
 * Converts a GraphicsPath into a DefineShape3 tag whose coordinates are pixel values multiplied by
 * 20 (twips). AddToObjectList walks the path points and their type bytes, and groups consecutive
 * points into runs of straight lines or Bezier curves. It hands each run to AddShapeRecords, which
 * converts the run to twips and emits a style-change record followed by edge records. Subpaths
 * that are closed, or that belong to a filled shape, get a straight edge back to their start
 * point. The definition is written once per movie, and a placement is added unless the shape is
 * embedded.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using C1.C1Flash.Base;

namespace C1.C1Flash
{
	/// <summary>
	/// Created from an instance of <see cref="GraphicsPath"/>.
	/// </summary>
	public class FPath : FShape
	{
		private GraphicsPath _path;
		/// <summary>
		/// Set after the first run is emitted; only that run carries the fill styles, and later
		/// runs use fill styles 0 and 0 with just the line style.
		/// </summary>
		private bool _styleFilled;
	
		/// <summary>
		/// Initializes a new instance of <see cref="FPath"/> class with specified <see cref="GraphicsPath"/>.
		/// </summary>
		/// <param name="path">The <see cref="GraphicsPath"/> object.</param>
		public FPath(GraphicsPath path) : base(0, 0, 0, 0)
		{
			// A null path throws; the bounds below are derived from the path.
			if (path == null) throw new ArgumentNullException();

			_path = path;

			// calculate bounds from path
			Rectangle pathRect = Rectangle.Ceiling(path.GetBounds());
            // Rectangle.Ceiling rounds the float bounds up; for example, a left edge of 3 pixels
            // becomes 60 twips.
            _bounds = new FRect(pathRect.Left * 20, pathRect.Top * 20,
                pathRect.Right * 20, pathRect.Bottom * 20);
		}

		/// <summary>
		/// Gets the <see cref="GraphicsPath"/> object.
		/// </summary>
		public GraphicsPath Path
		{
			get { return _path; }
		}
		/// <summary>
		/// Consumes the list: the points are copied and the list is cleared, so the caller must
		/// seed it again for the next run.
		/// </summary>
		private void AddShapeRecords(DTDefineShape3 shapeTag, ArrayList list, bool curve)
		{
			Point[] ptArray = new Point[list.Count];

			// change to twips.
			for (int i = 0; i < list.Count; i++)
			{
				PointF pt = (PointF)list[i];
				// The cast to int truncates toward zero after scaling by 20.
				ptArray[i] = new Point((int)(pt.X * 20), (int)(pt.Y * 20));
			}
			list.Clear();

			if (curve)
			{
				// The converted array is read below as a start point followed by control/anchor
				// pairs, so the loop needs an odd length.
				ptArray = FBeziers.GetQuadraticPoints(ptArray);
			}
			else
			{
				// A straight run needs a start point and at least one end point.
				if (ptArray.Length < 2)
				{
					throw new ArgumentException(C1.Util.Localization.C1Localizer.GetString("Invalid number of Points"));
				}
			}
			if (!_styleFilled)
			{
				shapeTag.Shapes.AddShapeRec(new ShapeRecChange(
					false,
					true,
					true,
					false,
					true,
					ptArray[0].X,
					ptArray[0].Y,
                    _fillStyleID0, _fillStyleID1, _lineStyleID,
                    null, null));
				_styleFilled = true;
			}
			else 
			{
                shapeTag.Shapes.AddShapeRec(new ShapeRecChange(
                    false,
                    true,
                    false,
                    false,
                    true,
                    ptArray[0].X,
                    ptArray[0].Y,
                    0, 0, _lineStyleID,
                    null, null));
			}
			if (curve)
			{
				Point last = ptArray[0];
				// Each curved edge stores the delta from the previous anchor to the control point,
				// then from the control point to the new anchor; for example, last (0,0), control
				// (20,40) and anchor (60,40) give (20,40,40,0).
				for (int i = 1; i < ptArray.Length; i += 2)
				{
					int deltaX, deltaY, ax, ay;
					deltaX = ptArray[i].X - last.X;
					deltaY = ptArray[i].Y - last.Y;
					ax = ptArray[i + 1].X - ptArray[i].X;
					ay = ptArray[i + 1].Y - ptArray[i].Y;
					// A zero-length curve is skipped, and last is left where it was.
					if (deltaX == 0 && deltaY == 0 && ax == 0 && ay == 0) continue;
					shapeTag.Shapes.AddShapeRec(new ShapeRecEdgeCurved(deltaX, deltaY, ax, ay));
					last = ptArray[i + 1];
				}
			}
			else
			{
				for (int i = 1; i < ptArray.Length; i++)
				{
					int dx = ptArray[i].X - ptArray[i - 1].X;
					int dy = ptArray[i].Y - ptArray[i - 1].Y;
					if (dx == 0 && dy == 0) continue;
					shapeTag.Shapes.AddShapeRec(new ShapeRecEdgeStraight(dx, dy));
				}
			}
		}
		internal override void AddToObjectList(ObjList objList, C1FlashMovie movie)
		{
			if (!IsDefineWritten(movie))
			{
				DTDefineShape3 shapeTag = new DTDefineShape3(_bounds);
				this.SetID(shapeTag.ID);

				// set path fill rule then determine shape head flags.
				_fillMode = _path.FillMode;
				this.FillShapeHeader(objList, shapeTag);

				ArrayList list = new ArrayList(); // to store all potential points.
				bool prevLastPointQCurve = false;
				bool subPathStarted = false;
				int count = _path.PointCount;
				PointF[] pathPoints = _path.PathPoints;
				byte[] pathTypes = _path.PathTypes;
				PointF startPoint = Point.Empty;
				PointF prevSectionEndPoint = Point.Empty;
				for (int i = 0; i < count; i++)
				{
					byte type = pathTypes[i];
					// A Start point begins a new subpath: the pending list is discarded and
					// reseeded with this point.
					if (type == (byte)PathPointType.Start)
					{
						// start point.
						startPoint = pathPoints[i];
						list.Clear();
						list.Add(startPoint);
						subPathStarted = false;
						continue;
					}
					// Bit 2 is set for Bezier points (type 3) and clear for Line points (type 1).
					bool lastPointQCurve = (type & 2) != 0;
					bool thisLastPoint = (i == (count - 1));
					bool closed = (type & (byte)PathPointType.CloseSubpath) != 0;
					// The run is flushed when the segment kind changes partway through a subpath,
					// not only when the subpath ends.
					bool lastPointIsDifferent = subPathStarted && (lastPointQCurve != prevLastPointQCurve);
					if (closed || thisLastPoint || lastPointIsDifferent)
					{
						// process list & close subpath & sub path end.
						PointF lastPoint = (PointF)list[list.Count - 1];
						if (closed || thisLastPoint)
						{
							prevSectionEndPoint = pathPoints[i];
							// the last point is curve / line coin with list's last point.
							if (!lastPointIsDifferent)
							{
								// The final point joins the current run only when it is of the
								// same kind; otherwise it is emitted as its own run below.
								list.Add(prevSectionEndPoint); 
							}
						}
						if (prevLastPointQCurve)
						{
							// for shapes's strict demand.
							for (int n = (list.Count - 1) % 3; n != 0 && n < 3; n++)
								list.Add(new PointF(lastPoint.X, lastPoint.Y)); // anchor
						}

						AddShapeRecords(shapeTag, list, prevLastPointQCurve);
						if (!closed && !thisLastPoint)
						{
							// The next run starts at the point where the flushed run ended, so the
							// edges stay connected.
							list.Add(lastPoint);
						}
						else
						{
							if (closed || thisLastPoint)
							{
								if (lastPointIsDifferent)
								{
									// The final point is of the other kind, so it forms a
									// one-segment run that starts at lastPoint.
									list.Add(lastPoint);
									list.Add(prevSectionEndPoint);
									AddShapeRecords(shapeTag, list, lastPointQCurve);
								}
							}
							// (close subpath)
							if (!startPoint.Equals(prevSectionEndPoint))
							{
								// An open subpath is still closed when the shape has a fill, so
								// the filled area has a boundary.
								if (closed || _fillType != FFillType.NO_FILL)
								{
									// Scaled to twips here because this edge bypasses
									// AddShapeRecords.
									int dx = (int)((startPoint.X - prevSectionEndPoint.X) * 20);
									int dy = (int)((startPoint.Y - prevSectionEndPoint.Y) * 20);
									if (dx != 0 || dy != 0)
									{
										shapeTag.Shapes.AddShapeRec(new ShapeRecEdgeStraight(dx, dy));
									}
								}
							}
						}
					}
					// The current point is queued for the next run or segment.
					list.Add(pathPoints[i]);
					if (!subPathStarted)
					{
						subPathStarted = true;
					}
					prevLastPointQCurve = lastPointQCurve;
				}
				// The end record finishes the shape records before the tag joins the object list.
				shapeTag.Shapes.AddShapeRec(new ShapeRecEnd());
				objList.Add(shapeTag);
				_defineWritten = true;
			}
			if (!_embedded)
			{
				AddPlaceObject2(objList, movie);
			}
		}
	}
}
