using System;
using System.Collections;
using System.Drawing;
using C1.C1Flash.Base;

namespace C1.C1Flash
{
	/// <summary>
	/// Represents a polygon.
	/// </summary>
	public class FPolygon : FShape
	{
		/// <summary>
		/// A straight entry uses X and Y as the delta; a curve entry uses the control and anchor
		/// deltas. Entry 0 holds the absolute origin.
		/// </summary>
		private struct PointData
		{
			public bool straight;
			public int X;
			public int Y;
			public int anchorDx;
			public int anchorDy;
			public int controlDx;
			public int controlDy;
		}
		private PointData[] _pointArray = new PointData[1]; // always there is the origin point.
		private bool _autoClose = true;

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="FPolygon"/> class.
		/// </summary>
		/// <param name="originX">The X coordinate of origin point.</param>
		/// <param name="originY">The Y coordinate of origin point.</param>
		public FPolygon(int originX, int originY) : base(0, 0, 0, 0) // bounds are no used.
		{
			_pointArray[0].X = originX;
			_pointArray[0].Y = originY;
			CalculateAndSetBounds();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FPolygon"/> class.
		/// </summary>
		/// <param name="point">The origin point.</param>
		public FPolygon(Point point) : this(point.X, point.Y)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FPolygon"/> class.
		/// </summary>
		/// <param name="originX">The X coordinate of origin point.</param>
		/// <param name="originY">The Y coordinate of origin point.</param>
		/// <param name="autoClose">Whether to close the polygon.</param>
		public FPolygon(int originX, int originY, bool autoClose)
			: this(originX, originY)
		{
			_autoClose = autoClose;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FPolygon"/> class.
		/// </summary>
		/// <param name="point">The origin point.</param>
		/// <param name="autoClose">Whether to close the polygon.</param>
		public FPolygon(Point point, bool autoClose) : this(point.X, point.Y, autoClose)
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="FPolygon"/> class.
		/// </summary>
		/// <param name="points">The array of the points that are to be connected from begining to end with straight lines.</param>
		/// <param name="autoClose">Whether to close the polygon.</param>
		public FPolygon(Point[] points, bool autoClose) : base(0, 0, 0, 0) // bounds are no used.
		{
			// remove adjacent and exactly equal points.
			ArrayList list = new ArrayList();
			for (int i = 0; i < points.Length; i++)
			{
				if (i == 0)
				{
					list.Add(points[i]);
				}
				else if (!points[i].Equals(points[i - 1]))
				{
					list.Add(points[i]);
				}
			}

			// With fewer than two distinct points the polygon keeps only a zero origin and
			// AddToObjectList writes nothing.
			if (list.Count < 2) return;
			if (points.Length != list.Count)
			{
				points = new Point[list.Count];
				for (int i = 0; i < list.Count; i++)
				{
					points[i] = (Point)list[i];
				}
			}

			_autoClose = autoClose;

			_pointArray[0].X = points[0].X;
			_pointArray[0].Y = points[0].Y;
			ExtendData(points.Length);
			for (int i = 1; i < points.Length; i++)
			{
				// fill delta x & delta y.
				_pointArray[i].straight = true;
				// After the origin every entry stores the delta from the previous point, not an
				// absolute position.
				_pointArray[i].X = points[i].X - points[i - 1].X;
				_pointArray[i].Y = points[i].Y - points[i - 1].Y;
			}
			CalculateAndSetBounds();
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="FPolygon"/> class.
		/// </summary>
		/// <param name="points">The array of the points that are to be connected from begining to end with straight lines.</param>
		public FPolygon(Point[] points) : this(points, true)
		{
		}
		#endregion Constructors

		/// <summary>
		/// Grows the array to the given length, keeping existing entries; new entries start zeroed
		/// and straight is false.
		/// </summary>
		private void ExtendData(int length)
		{
			PointData[] vir = new PointData[length];
			_pointArray.CopyTo(vir, 0);
			_pointArray = vir;
		}
		/// <summary>
		/// Adds a straight line.
		/// </summary>
		/// <param name="dx">The delta X between the anchor point and the previous point.</param>
		/// <param name="dy">The delta Y between the anchor point and the previous point.</param>
		public void AddStraightLine(int dx, int dy)
		{
			// A zero-length segment adds nothing and is ignored.
			if (dx == 0 && dy == 0) return;
			ExtendData(_pointArray.Length + 1);
			int index = _pointArray.Length - 1;
			_pointArray[index].straight = true;
			_pointArray[index].X = dx;
			_pointArray[index].Y = dy;
			CalculateAndSetBounds();
		}

		/// <summary>
		/// Adds a bezier curve.
		/// </summary>
		/// <param name="controlDX">The delta X between the control point and the anchor point.</param>
		/// <param name="controlDY">The delta y between the control point and the anchor point.</param>
		/// <param name="anchorDX">The delta X between the anchor point and the previous point.</param>
		/// <param name="anchorDY">The delta Y between the anchor point and the previous point.</param>
		public void AddCurvedLine(int controlDX, int controlDY, int anchorDX, int anchorDY)
		{
			if (controlDX == 0 && controlDY == 0 && anchorDX == 0 && anchorDY == 0) return;
			ExtendData(_pointArray.Length + 1);
			int index = _pointArray.Length - 1;
			_pointArray[index].straight = false;
			_pointArray[index].controlDx = controlDX;
			_pointArray[index].controlDy = controlDY;
			_pointArray[index].anchorDx = anchorDX;
			_pointArray[index].anchorDy = anchorDY;
			CalculateAndSetBounds();
		}

		/// <summary>
		/// Builds a bare shape with fill style 1 and no line, using the stored points as given and
		/// without auto closing.
		/// </summary>
		internal Base.Shape CreateShape()
		{
			C1.C1Flash.Base.Shape shape = new C1.C1Flash.Base.Shape();

			shape.AddShapeRec(new ShapeRecChange(
				false,
				false,
				true,
				false,
				true,
				_pointArray[0].X,
				_pointArray[0].Y,
				1, // fillstyle0
				0, // fillstyle1
				0, // linestyle
				null,
				null));

			for (int i = 1; i < _pointArray.Length; i++)
			{
				if (_pointArray[i].straight)
				{
					shape.AddShapeRec(new ShapeRecEdgeStraight(_pointArray[i].X, _pointArray[i].Y));
				}
				else
				{
					shape.AddShapeRec(new ShapeRecEdgeCurved(
						_pointArray[i].controlDx, _pointArray[i].controlDy,
						_pointArray[i].anchorDx, _pointArray[i].anchorDy));
				}
			}
			shape.AddShapeRec(new ShapeRecEnd());

			return shape;
		}

		internal override void AddToObjectList(ObjList objList, C1FlashMovie movie)
		{
			// Only the origin is present, so there is nothing to draw.
			if (_pointArray.Length <= 1) return;

			if (!IsDefineWritten(movie))
			{
				DTDefineShape3 shapeTag = new DTDefineShape3(_bounds);
				this.SetID(shapeTag.ID);

				// determine shape head flags.
				this.FillShapeHeader(objList, shapeTag);

				Point pathStartPt = new Point(_pointArray[0].X, _pointArray[0].Y);
				Point pathEndPt = pathStartPt;
				int deltaX, deltaY, controlDx, controlDy, anchorDx, anchorDy;

				// calculate the end point.
				for (int i = 1; i < _pointArray.Length; i++)
				{
					if (_pointArray[i].straight)
					{
						deltaX = _pointArray[i].X;
						deltaY = _pointArray[i].Y;
						if (deltaX != 0 || deltaY != 0)
						{
							pathEndPt.X += deltaX;
							pathEndPt.Y += deltaY;
						}
					}
					else
					{
						controlDx = _pointArray[i].controlDx;
						controlDy = _pointArray[i].controlDy;
						anchorDx = _pointArray[i].anchorDx;
						anchorDy = _pointArray[i].anchorDy;
						if (!(controlDx == 0 && controlDy == 0 && anchorDx == 0 && anchorDy == 0))
						{
							pathEndPt.X += controlDx; pathEndPt.Y += controlDy;
							pathEndPt.X += anchorDx; pathEndPt.Y += anchorDy;
						}
					}
				}
				bool closed = false;
				// If the deltas return to the origin the polygon is already closed and may be
				// filled without an extra edge.
				if (pathStartPt == pathEndPt)
				{
					closed = true;
				}
				// start position.
				if (closed || _autoClose)
				{
					// Fill style 0 is only selected when the outline will be closed; an open
					// polygon starts with no fill.
					shapeTag.Shapes.AddShapeRec(new ShapeRecChange(
						false,
						true,
						true,
						false,
						true,
						_pointArray[0].X,
						_pointArray[0].Y,
						_fillStyleID0, 0, _lineStyleID,
						null, null));
				}
				else
				{
					shapeTag.Shapes.AddShapeRec(new ShapeRecChange(
						false,
						true,
						true,
						false,
						true,
						_pointArray[0].X,
						_pointArray[0].Y,
						0, 0, _lineStyleID,
						null, null));
				}

				// add records.
				for (int i = 1; i < _pointArray.Length; i++)
				{
					if (_pointArray[i].straight)
					{
						deltaX = _pointArray[i].X;
						deltaY = _pointArray[i].Y;
						if (deltaX != 0 || deltaY != 0)
						{
							shapeTag.Shapes.AddShapeRec(new ShapeRecEdgeStraight(deltaX, deltaY));
						}
					}
					else
					{
						controlDx = _pointArray[i].controlDx;
						controlDy = _pointArray[i].controlDy;
						anchorDx = _pointArray[i].anchorDx;
						anchorDy = _pointArray[i].anchorDy;
						if (!(controlDx == 0 && controlDy == 0 && anchorDx == 0 && anchorDy == 0))
						{
							shapeTag.Shapes.AddShapeRec(new ShapeRecEdgeCurved(controlDx, controlDy, anchorDx, anchorDy));
						}
					}
				}

				if (!closed && _autoClose)
				{
					// Closing edge from the computed end point back to the origin.
					int dx = pathStartPt.X - pathEndPt.X;
					int dy = pathStartPt.Y - pathEndPt.Y;
					if (dx != 0 || dy != 0)
					{
						shapeTag.Shapes.AddShapeRec(new ShapeRecEdgeStraight(dx, dy));
					}
					closed = true;
				}
				// An open polygon cannot be filled, so the fill is cleared after the records are
				// written.
				if (!closed)
				{
					ClearFilling();
				}

				// end record.
				shapeTag.Shapes.AddShapeRec(new ShapeRecEnd());
				objList.Add(shapeTag);
				_defineWritten = true;
			}
			if (!_embedded)
			{
				AddPlaceObject2(objList, movie);
			}
		}
		/// <summary>
		/// Bounds cover every vertex and curve end point; curve control points are not included, so
		/// a curve bulging past its ends can exceed them.
		/// </summary>
		private void CalculateAndSetBounds()
		{
			int left, top, right, bottom;
			left = right = _pointArray[0].X;
			top = bottom = _pointArray[0].Y;
			int tmpLeft = _pointArray[0].X;
			int tmpTop = _pointArray[0].Y;
			for (int i = 1; i < _pointArray.Length; i++)
			{
				if (_pointArray[i].straight)
				{
					tmpLeft += _pointArray[i].X;
					tmpTop += _pointArray[i].Y;
				}
				else
				{
					tmpLeft += _pointArray[i].anchorDx;
					tmpTop += _pointArray[i].anchorDy;
					tmpLeft += _pointArray[i].controlDx;
					tmpTop += _pointArray[i].controlDy;
				}
				left = Math.Min(left, tmpLeft);
				right = Math.Max(right, tmpLeft);
				top = Math.Min(top, tmpTop);
				bottom = Math.Max(bottom, tmpTop);
			}
			_bounds = new FRect(left, top, right, bottom);
		}
	}
}
