using System;
using System.Collections;
using System.Collections.Generic;

namespace C1.Win.C1Chart
{
	/// <summary>
	/// The points of a series cut into the runs that lie between holes, so each run can be drawn
	/// as one line or area. ExcludeHoles drops the holes and keeps one run; ZeroHolesEx keeps a
	/// hole's place with a Y of zero, as stacking needs.
	/// </summary>
	internal class PointLists : IEnumerable
	{
		private double m_hole;
		private PointD[] m_points;
		private ArrayList m_lists = new ArrayList();
		private ArrayList m_holeFlags = new ArrayList();

		public bool ExcludeHoles;
		public bool ZeroHolesEx;
		public bool WithIndex = true;
		public bool FlagHoles;

		public PointLists(double hole, PointD[] points)
		{
			m_hole = hole;
			m_points = points == null ? new PointD[0] : points;
		}

		public PointLists(double hole, PointD[] points, bool excludeHoles, bool withIndex) : this(hole, points)
		{
			ExcludeHoles = excludeHoles;
			WithIndex = withIndex;
			makeLists();
		}

		private bool isHole(double d)
		{
			return double.IsNaN(d) || double.IsInfinity(d) || d == m_hole;
		}

		/// <summary>
		/// Cuts the points into runs.
		/// </summary>
		public void makeLists()
		{
			m_lists.Clear();
			m_holeFlags.Clear();
			List<PointD> run = new List<PointD>();
			List<bool> flags = new List<bool>();
			foreach (PointD p in m_points)
			{
				bool hole = isHole(p.X) || isHole(p.Y);
				if (hole && ZeroHolesEx && !isHole(p.X))
				{
					run.Add(new PointD(p.X, 0));
					flags.Add(true);
				}
				else if (hole)
				{
					if (!ExcludeHoles)
						close(run, flags);
				}
				else
				{
					run.Add(p);
					flags.Add(false);
				}
			}
			close(run, flags);
		}

		private void close(List<PointD> run, List<bool> flags)
		{
			if (run.Count > 0)
			{
				m_lists.Add(run.ToArray());
				m_holeFlags.Add(flags.ToArray());
			}
			run.Clear();
			flags.Clear();
		}

		public int Count
		{
			get { return m_lists.Count; }
		}

		public PointD[] this[int index]
		{
			get { return (PointD[])m_lists[index]; }
		}

		/// <summary>
		/// For each point of a run, whether it stands in for a hole.
		/// </summary>
		public bool[] getHoleFlags(int index)
		{
			return (bool[])m_holeFlags[index];
		}

		/// <summary>
		/// Turns the order of the runs and of the points in each run around.
		/// </summary>
		public void Reverse()
		{
			m_lists.Reverse();
			m_holeFlags.Reverse();
			foreach (PointD[] run in m_lists)
				Array.Reverse(run);
			foreach (bool[] f in m_holeFlags)
				Array.Reverse(f);
		}

		public IEnumerator GetEnumerator()
		{
			return m_lists.GetEnumerator();
		}
	}

	/// <summary>
	/// Piles the series of a stacked chart on each other: each point's Y is added to the sum of
	/// the series below at the same X.
	/// </summary>
	internal class DataStacker
	{
		private Dictionary<double, double> m_sums = new Dictionary<double, double>();
		private PointD[] m_points;
		private PointD[] m_previous;
		private bool[] m_newPnt;
		private bool m_discontinuous;

		/// <summary>
		/// Stacks one series' points; hole flags mark points that only keep a hole's place.
		/// </summary>
		public void StacksPoints(PointD[] pts, bool spline)
		{
			StacksPoints(pts, spline, null);
		}

		public void StacksPoints(PointD[] pts, bool spline, bool[] holeFlags)
		{
			m_points = new PointD[pts.Length];
			m_newPnt = new bool[pts.Length];
			m_discontinuous = false;
			for (int i = 0; i < pts.Length; i++)
			{
				double below;
				if (!m_sums.TryGetValue(pts[i].X, out below))
				{
					below = 0;
					// a point with no point below it where other series stand leaves a gap
					if (m_previous != null)
						m_discontinuous = true;
				}
				double sum = below + pts[i].Y;
				m_sums[pts[i].X] = sum;
				m_points[i] = new PointD(pts[i].X, sum);
				m_newPnt[i] = holeFlags == null || !holeFlags[i];
			}
		}

		/// <summary>
		/// The stacked points of the series just stacked.
		/// </summary>
		public PointD[] PointDs
		{
			get { return m_points; }
		}

		/// <summary>
		/// The stacked points of the series before, saved in reverse order, or null for the first.
		/// </summary>
		public PointD[] PreviousPointDs
		{
			get { return m_previous; }
		}

		public bool Discontinuous
		{
			get { return m_discontinuous; }
		}

		public bool[] getNewPntFlags()
		{
			return m_newPnt;
		}

		public void ReversePointOrder()
		{
			if (m_points != null)
				Array.Reverse(m_points);
		}

		public void SavePoints()
		{
			m_previous = m_points;
		}
	}
}
