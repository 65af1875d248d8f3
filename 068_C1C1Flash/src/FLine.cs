using System.Drawing;
using C1.C1Flash.Base;

namespace C1.C1Flash
{
	/// <summary>
	/// Draws a line.
	/// </summary>
	/// <example>
	/// <para>The following example demonstrates how to create the <see cref="FLine"/> object:</para>
	/// <para>Visual Basic</para>
	/// <code lang="VB"> Dim line1 As New C1.C1Flash.FLine(movie.Width * 1 \ 4, movie.Height * 2 \ 3, movie.Width * 3 \ 4, movie.Height * 2 \ 3)</code>
	/// <para>C#</para>
	/// <code lang="C#"> FLine line1 = new C1.C1Flash.FLine(movie.Width * 1 / 4, movie.Height * 2 / 3, movie.Width * 3 / 4, movie.Height * 2 / 3);</code>
	/// </example>
	public class FLine : FShape
	{
		private Point _pt1;
		private Point _pt2;

		/// <summary>
		/// Initializes a new instance of the <see cref="FLine"/> class.
		/// </summary>
		/// <param name="x1">The X coordinate of the start point.</param>
		/// <param name="y1">The Y coordinate of the start point.</param>
		/// <param name="x2">The X coordinate of the end point.</param>
		/// <param name="y2">The Y coordinate of the end point.</param>
		public FLine(int x1, int y1, int x2, int y2) : base(x1, y1, x2, y2)
		{
			_pt1 = new Point(x1, y1);
			_pt2 = new Point(x2, y2);
			ClearFilling(); // no closed area.
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FLine"/> class.
		/// </summary>
		/// <param name="pt1">The start point.</param>
		/// <param name="pt2">The end point.</param>
		public FLine(Point pt1, Point pt2) : this(pt1.X, pt1.Y, pt2.X, pt2.Y)
		{
		}
		internal override void AddToObjectList(ObjList objList, C1FlashMovie movie)
		{
			if (!IsDefineWritten(movie))
			{
				// The definition is written once per movie; later calls only place another
				// instance of the same shape ID.
				DTDefineShape3 shapeTag = new DTDefineShape3(_bounds);
				this.SetID(shapeTag.ID);
				FillShapeHeader(objList, shapeTag);

				ShapeRec[] shapes = new ShapeRec[3];
				// Moves the pen to the start point and selects the styles set by FillShapeHeader;
				// a line has no fill, so the fill IDs are whatever ClearFilling left.
				shapes[0] = new ShapeRecChange(
					false,
					true,
					false,
					false,
					true,
					_pt1.X,
					_pt1.Y,
					_fillStyleID0,
					_fillStyleID1,
					_lineStyleID,
					null,
					null);
				// Straight edges are relative, so the record holds the delta to the end point, not
				// the end point itself.
				shapes[1] = new ShapeRecEdgeStraight(_pt2.X - _pt1.X, _pt2.Y - _pt1.Y);
				shapes[2] = new ShapeRecEnd();
				for (int i = 0; i < 3; i++)
				{
					shapeTag.Shapes.AddShapeRec(shapes[i]);
				}
				objList.Add(shapeTag);
				_defineWritten = true;
			}
			// An embedded shape is placed by its container, so it gets no PlaceObject2 of its own.
			if (!_embedded)
			{
				AddPlaceObject2(objList, movie);
			}
		}
	}
}
