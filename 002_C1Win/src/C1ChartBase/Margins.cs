/*
 * Holds four integer edge offsets, with a copy method and a test for all edges being zero.
 */
namespace C1.Win.C1ChartBase
{
	internal class Margins
	{
		public Margins(){}
		/// <summary>
		/// The argument order is left, right, top, bottom, which differs from the order the fields
		/// are declared in.
		/// </summary>
		public Margins(int l, int r, int t, int b)
		{ m_left = l; m_right = r; m_top = t; m_bottom = b; }

		private int m_bottom;
		public int Bottom
		{
			get { return m_bottom; }
			set { m_bottom = value; }
		}

		private int m_top;
		public int Top
		{
			get { return m_top; }
			set { m_top = value; }
		}

		private int m_left;
		public int Left
		{
			get { return m_left; }
			set { m_left = value; }
		}

		private int m_right;
		public int Right
		{
			get { return m_right; }
			set { m_right = value; }
		}

		/// <summary>
		/// Returns a new, independent Margins typed as object, so callers must cast it.
		/// </summary>
		public object Clone()
		{
			return new Margins(m_left, m_right, m_top, m_bottom);
		}

		public bool IsEmpty
		{
			get
			{
				return m_bottom == 0 && m_top == 0 && m_left == 0 && m_right == 0;
			}
		}
	}
}
