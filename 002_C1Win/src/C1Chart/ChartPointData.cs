/*
 * Stores the numeric columns of one chart data series, an X array plus up to four Y arrays, and
 * returns them as points, per-index rows, whole columns or X-sorted tables. The group's chart type
 * sets how many Y columns count (_seriesCount). Count is the length of the longest counted array,
 * so the arrays may differ in length, and a read past the end of a shorter array returns the
 * parent's hole value. Writers grow a short array on demand and fill the gap with that hole.
 * Several readers also swap each column's own hole value, taken from the series' data arrays
 * through C1ChartDataConverter, for the parent hole.
 */
using System;

namespace C1.Win.C1Chart
{
    [System.ComponentModel.TypeConverter(typeof(C1.Win.C1ChartBase.c1ChartToStringTypeConverter))]
	internal class ChartPointData
	{
		/// <summary>
		/// Owning series, which supplies hole checks, the group's chart type and the per-column
		/// data arrays (m_cdaX to m_cdaY3). Only _seriesCount checks it for null; every other
		/// member dereferences it directly.
		/// </summary>
		ChartDataSeries m_series;
		/// <summary>
		/// Each column may be null, and the columns may have different lengths; Count and the
		/// readers bridge the gaps with the hole value.
		/// </summary>
		internal double[] m_xData;
		internal double[] m_yData;
		internal double[] m_y1Data;
		internal double[] m_y2Data;
		internal double[] m_y3Data;
		/// <summary>
		/// One entry per _arrayIndexEnum value, in the order X, Y, Y1, Y2, Y3, PointData, indexed
		/// by casting the enum to int. Only the PointData entry starts as PointF.
		/// </summary>
		internal Type[] m_dataTypes = new Type[] {typeof(double), typeof(double), typeof(double), typeof(double), typeof(double), typeof(System.Drawing.PointF)};

		internal ChartPointData(ChartDataSeries series)
		{
			this.m_series = series;
		}

		/// <summary>
		/// Narrows a double to float through the data converter; getPointFData uses it for both
		/// coordinates and for the hole.
		/// </summary>
		private float dtof(double d) 
		{
			return C1ChartDataConverter._toFloat(d, true, false);
		}

		private double ftod(float f) 
		{
			return C1ChartDataConverter._fromFloat(f, true, false);
		}
		
		/// <summary>
		/// The parent's hole value, written into every position a column lacks and returned for
		/// every read past an array's end.
		/// </summary>
		internal double _hole
		{
			get
			{
				return m_series._parent.Hole;
			}
		}

		internal bool _isHole(double x)
		{
			return m_series.IsHole(x);
		}

		/// <summary>
		/// The number of Y columns in use: 1 by default, 2 for HiLo and Bubble, and 4 for
		/// HiLoOpenClose and Candle (Y, Y1, Y2, Y3). It stays 1 when the series or its group is
		/// null.
		/// </summary>
		internal int _seriesCount
		{
			get
			{
				int ret = 1;
				if (m_series != null && m_series._group != null)
				{
					switch (m_series._group.ChartType)
					{
						case Chart2DTypeEnum.HiLo:
						case Chart2DTypeEnum.Bubble: ret = 2; break;
						case Chart2DTypeEnum.HiLoOpenClose:
						case Chart2DTypeEnum.Candle: ret = 4; break;
					}
				}
				return ret;
			}
		}

		/// <summary>
		/// Same as _seriesCount, but Bubble drops its last Y column and gives 1. Unlike
		/// _seriesCount, this reads m_series._group without a null check.
		/// </summary>
		internal int _seriesCountMinMax 
		{
			get
			{
				int cnt = this._seriesCount;
				if (m_series._group.ChartType == Chart2DTypeEnum.Bubble)
				{
					--cnt;
				}
				return cnt;
			}
		}

		/// <summary>
		/// Shortens x only when newLength lies in [0, x.Length), keeping its first newLength
		/// elements. A null array or a larger or equal length leaves x unchanged. Example: length 5
		/// with newLength 3 keeps x[0], x[1] and x[2].
		/// </summary>
		internal void trimArray(ref double[] x, int newLength) 
		{
			if (x != null && x.Length > 0 && newLength >= 0 && newLength < x.Length) {
				double[] newx = (double[])Array.CreateInstance(typeof(double), newLength);
				for (int i=0; i<newLength; ++i) {
					newx[i] = x[i];
				}
				x = newx;
			}
		}


		/// <summary>
		/// Returns the longest length among X, Y and the Y1 to Y3 columns that _seriesCount
		/// includes, with a null array counting as 0. Example: Bubble with X of 4, Y of 5 and Y1 of
		/// 6 gives 6, and Y2 and Y3 are ignored.
		/// </summary>
		internal int Count
		{
			get
			{
				int cnt = 0;
				int cnt1 = 0;
				if (this.m_xData != null) {
					cnt = this.m_xData.Length;
				}

				if (m_yData != null)
					cnt1 = this.m_yData.Length;

				if (cnt1 > cnt) {
					cnt = cnt1;
				}

				int numSeries;
				numSeries = this._seriesCount;
			{
							if (numSeries > 1) 
				{
				cnt1 = 0;
				if (this.m_y1Data != null) {
					cnt1 = this.m_y1Data.Length;
				}

				if (cnt1 > cnt) {
					cnt = cnt1;
				}

				if (numSeries > 2) 
				{
					cnt1 = 0;
					if (this.m_y2Data != null) {
						cnt1 = this.m_y2Data.Length;
					}

					if (cnt1 > cnt) {
						cnt = cnt1;
					}

					if (numSeries > 3) 
					{
						cnt1 = 0;
						if (this.m_y3Data != null) {
							cnt1 = this.m_y3Data.Length;
						}

						if (cnt1 > cnt) {
							cnt = cnt1;
						}
					}
				}
			}
			}
				return cnt;
			}
			set
			{
				// Negative counts become 0. Growing extends only X and fills the tail with the
				// hole. Shrinking trims all five arrays, and an equal count leaves them as they
				// are. This setter reads m_xData.Length, so it expects X to be non-null.
				if (value < 0) value = 0;

				double[] newX = null;
				if (value > this.m_xData.Length) {
					newX = extendArrayLength(this.m_xData, value, this._hole);
					m_xData = newX;
				}

				else
				{
					trimArray(ref this.m_xData, value);
					trimArray(ref this.m_yData, value);
					trimArray(ref this.m_y1Data, value);
					trimArray(ref this.m_y2Data, value);
					trimArray(ref this.m_y3Data, value);
				}
			}
		}

		/// <summary>
		/// Allocates a new array of max(newLength, array.Length), copies the old elements and fills
		/// the tail with hole, so it never shrinks. A null input gives an array made only of holes.
		/// Example: [1, 2] with newLength 4 gives [1, 2, hole, hole].
		/// </summary>
		internal static double[] createExtendedArray(double[] array, int newLength, double hole) {
			if (array != null && array.Length > newLength) {
				newLength = array.Length;
			}

			double[] newarray = (double[])Array.CreateInstance(typeof(double), newLength);
			int oldLength = 0;
			if (array != null) {
				oldLength = array.Length;
				array.CopyTo(newarray, 0);
			}

			for (int i=oldLength; i<newLength; ++i) {
				newarray[i] = hole;
			}

			return newarray;
		}

		/// <summary>
		/// Same as createExtendedArray, except that a null array stays null; callers that must
		/// allocate call createExtendedArray instead.
		/// </summary>
		internal static double[] extendArrayLength(double[] array, int newLength, double hole) {
			if (array == null) {
				return null;
			}
			return createExtendedArray(array, newLength, hole);
		}

		/// <summary>
		/// The bounds check uses Count, not the arrays' own lengths, so the index may lie past the
		/// end of X or Y; the missing coordinate comes back as the parent hole. Stored values are
		/// returned raw, with no per-column hole translation.
		/// </summary>
		public PointD getPoint(int index)
		{
			int cnt = this.Count;
			if (index < 0 || index >= cnt)
				throw new ArgumentOutOfRangeException();

			double hole = this._hole;

			double x;
			if (index < this.m_xData.Length)
				x = m_xData[index];
			else
				x = hole;

			double y;
			if (this.m_yData != null && index < this.m_yData.Length)
				y = m_yData[index];
			else
				y = hole;

			return new PointD(x, y);
		}

		/// <summary>
		/// An array is grown to Count only when the value to store past its end is not a hole. A
		/// hole written past the end is dropped, since reading there already yields the hole.
		/// </summary>
		public void setPoint(PointD pnt, int index)
		{
			int cnt = this.Count;
			if (index < 0 || index >= cnt)
				throw new ArgumentOutOfRangeException();

			double hole = this._hole;

			if (index >= this.m_xData.Length && !this.m_series.IsHole(pnt.X))
					m_xData = extendArrayLength(m_xData, cnt, hole);

			if (index < this.m_xData.Length)
				this.m_xData[index] = pnt.X;

			if (index >= this.m_yData.Length && !this.m_series.IsHole(pnt.Y))
					m_yData = extendArrayLength(m_yData, cnt, hole);

			if (index < this.m_yData.Length)
				this.m_yData[index] = pnt.Y;
		}

		/// <summary>
		/// Positions in m_dataTypes. PointData has no backing array, so _getIndexedArray returns
		/// null for it.
		/// </summary>
		internal enum _arrayIndexEnum 
		{
			X = 0,
			Y,
			Y1,
			Y2,
			Y3,
			PointData
		}

		internal Type _getIndexedDataType(_arrayIndexEnum arrayIndex) 
		{
			return m_dataTypes[(int)arrayIndex];
		}
        /// <summary>
        /// A column's hole value is read through the converter before and after its data type
        /// changes. If the two doubles differ, every stored element equal to the old hole is
        /// rewritten to the new one. The old hole must be read before m_dataTypes is assigned.
        /// </summary>
        internal void _setIndexedDataType(_arrayIndexEnum arrayIndex, Type t)
		{
			ChartDataArray cda = null;
			if (arrayIndex==ChartPointData._arrayIndexEnum.X) cda = m_series.m_cdaX;
			else if (arrayIndex==ChartPointData._arrayIndexEnum.Y) cda = m_series.m_cdaY;
            else if (arrayIndex==ChartPointData._arrayIndexEnum.Y1) cda = m_series.m_cdaY1;
            else if (arrayIndex==ChartPointData._arrayIndexEnum.Y2) cda = m_series.m_cdaY2;
            else if (arrayIndex==ChartPointData._arrayIndexEnum.Y3) cda = m_series.m_cdaY3;
            C1ChartDataConverter conv0 = new C1ChartDataConverter(cda.Hole);
            double oldhole = conv0.DoubleVal;
            m_dataTypes[(int)arrayIndex] = t;
            C1ChartDataConverter conv1 = new C1ChartDataConverter(cda.Hole);
            double hole = conv1.DoubleVal;
            if (oldhole!=hole) 
			{
				double[] array = this._getIndexedArray(arrayIndex);
				if (array!=null) 
				{
					for (int i=0; i<array.Length; ++i) 
					{
						if (array[i]==oldhole) 
						{
							array[i] = hole;
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the stored array itself, so writes through the result change the series.
		/// </summary>
		internal double[] _getIndexedArray(_arrayIndexEnum arrayIndex) 
		{
			double[] ret = null;
			switch (arrayIndex)
			{
				case _arrayIndexEnum.X : ret = m_xData; break;
				case _arrayIndexEnum.Y : ret = m_yData; break;
				case _arrayIndexEnum.Y1 : ret = m_y1Data; break;
				case _arrayIndexEnum.Y2 : ret = m_y2Data; break;
				case _arrayIndexEnum.Y3 : ret = m_y3Data; break;
			}
			return ret;
		}

		internal void _setIndexedArray(_arrayIndexEnum arrayIndex, double[] ar) 
		{
			switch (arrayIndex)
			{
				case _arrayIndexEnum.X : m_xData = ar; break;
				case _arrayIndexEnum.Y : m_yData = ar; break;
				case _arrayIndexEnum.Y1 : m_y1Data = ar; break;
				case _arrayIndexEnum.Y2 : m_y2Data = ar; break;
				case _arrayIndexEnum.Y3 : m_y3Data = ar; break;
			}
		}

		internal int _getIndexedArrayLength(_arrayIndexEnum arrayIndex) 
		{
			double[] d = _getIndexedArray(arrayIndex);
			if (d == null)
				return 0;
			return d.Length;
		}

		/// <summary>
		/// A length of 0 or less sets the column to null. A null column is created full of holes, a
		/// shorter one is extended, a longer one is trimmed, and an equal length returns without
		/// storing anything.
		/// </summary>
		internal void _setIndexedArrayLength(_arrayIndexEnum arrayIndex, int newLength)
		{
			double[] array = null;
			if (newLength>0) 
			{
				array = this._getIndexedArray(arrayIndex);
				if (array==null)
				{
					array = createExtendedArray(array, newLength, this._hole);
				}
				else if (array.Length<newLength)
				{
					array = extendArrayLength(array, newLength, this._hole);
				}
				else if (array!=null && array.Length>newLength) 
				{ 
					trimArray(ref array, newLength); 
				}
				else return;
			}
			this._setIndexedArray(arrayIndex, array);
		}

		/// <summary>
		/// An index is accepted when it is below Count or below the column's own length. Positions
		/// past the array's end read as the hole. On false, value keeps what the caller passed in.
		/// </summary>
		public  bool getArrayElementValue(_arrayIndexEnum arrayIndex, int elementIndex, ref double value)
		{
			double[] array = this._getIndexedArray(arrayIndex);
			if (elementIndex>=0 && (elementIndex<this.Count || elementIndex<array.Length)) 
			{
				value = _getElement(array, elementIndex, this._hole);
				return true;
			}
			return false;
		}
        
		/// <summary>
		/// Uses the same bounds test as getArrayElementValue. An index past the array's end builds
		/// a new array of index + 1 filled with holes and stores it back. Example: length 2, Count
		/// 5 and index 3 give [a, b, hole, value].
		/// </summary>
		public bool setArrayElementValue(_arrayIndexEnum arrayIndex, int elementIndex, double value)
		{
			double[] array = this._getIndexedArray(arrayIndex);
			double[] oldArray = array;
			if (elementIndex>=0 && (elementIndex<this.Count || elementIndex<array.Length))  
			{
				double hole = this._hole;
				if (elementIndex>=array.Length) 
				{
					array = createExtendedArray(array, elementIndex + 1, hole);
				}
				array[elementIndex] = value;
				if (array!=oldArray) 
				{
					this._setIndexedArray(arrayIndex, array);
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns fa[index] when it exists, otherwise the fallback hole; a null array always gives
		/// the fallback.
		/// </summary>
		internal static double _getElement(double[] fa, int index, double hole) 
		{
			if (fa != null && index < fa.Length) {
				hole = fa[index];
			}
			return hole;
		}

		/// <summary>
		/// Like the three-argument overload, but an element equal to realhole (the column's own
		/// hole) also comes back as hole.
		/// </summary>
		internal static double _getElement(double[] fa, int index, double hole, double realhole) 
		{
			if (fa != null && index < fa.Length && fa[index] != realhole) {
				hole = fa[index];
			}

			return hole;
		}

		public double[] this[int index]
		{
			// Builds a row of _seriesCount + 1 values, [X, Y, Y1, ...], converting each column's
			// own hole value to the parent hole.
			get
			{
				int cnt = this.Count;
				if (index < 0 || index >= cnt)
					throw new ArgumentOutOfRangeException();

				int numSeries = this._seriesCount;
				
				double hole = this._hole;

				double[] ret = (double[])Array.CreateInstance(typeof(double), numSeries+1);
				double[] t_xData = this.m_xData;
				double[] t_yData = this.m_yData;

                C1ChartDataConverter conv0 = new C1ChartDataConverter(this.m_series.m_cdaX.Hole);
				ret[0] = _getElement(t_xData, index, hole, conv0.DoubleVal);

				C1ChartDataConverter conv1 = new C1ChartDataConverter(this.m_series.m_cdaY.Hole);
				ret[1] = _getElement(t_yData, index, hole, conv1.DoubleVal);

				if (numSeries>1) 
				{
					double[] t_y1Data = this.m_y1Data;
                    C1ChartDataConverter conv = new C1ChartDataConverter(this.m_series.m_cdaY1.Hole);
					ret[2] = _getElement(t_y1Data, index, hole, conv.DoubleVal);
					if (numSeries>2) 
					{
						double[] t_y2Data = this.m_y2Data;
                        C1ChartDataConverter conv2 = new C1ChartDataConverter(this.m_series.m_cdaY2.Hole);
                        ret[3] = _getElement(t_y2Data, index, hole, conv2.DoubleVal);
						if (numSeries>3) 
						{
							double[] t_y3Data = this.m_y3Data;
                            C1ChartDataConverter conv3 = new C1ChartDataConverter(this.m_series.m_cdaY3.Hole);
							ret[4] = _getElement(t_y3Data, index, hole, conv3.DoubleVal);
						}
					}
				}

				return ret;
			}
			set
			{
				// Uses at most value.Length - 1 Y columns. Example: Candle (4 columns) with a
				// 3-element row writes only X, Y and Y1. value[0] and value[1] are always read.
				int cnt = this.Count;
				if (index < 0 || index >= cnt)
					throw new ArgumentOutOfRangeException();
                int numSeries = this._seriesCount;
                if (numSeries > value.Length - 1) numSeries = value.Length - 1;
				double hole = this._hole;

				if (index >= this.m_xData.Length && !this.m_series.IsHole(value[0]))
						m_xData = extendArrayLength(m_xData, cnt, hole);

				this.m_xData[index] = value[0];

				if (index >= this.m_yData.Length && !this.m_series.IsHole(value[1]))
						m_yData = extendArrayLength(m_yData, cnt, hole);

				this.m_yData[index] = value[1];

				if (numSeries>1) 
				{
					if (index >= this.m_y1Data.Length && !this.m_series.IsHole(value[2]))
							m_y1Data = extendArrayLength(m_y1Data, cnt, hole);

					this.m_y1Data[index] = value[2];

					if (numSeries>2) 
					{
						if (index >= this.m_y2Data.Length && !this.m_series.IsHole(value[3]))
								m_y2Data = extendArrayLength(m_y2Data, cnt, hole);
				
						this.m_y2Data[index] = value[3];

						if (numSeries>3) 
						{
							if (index >= this.m_y3Data.Length && !this.m_series.IsHole(value[4]))
								m_y3Data = extendArrayLength(m_y3Data, cnt, hole);
				
							this.m_y3Data[index] = value[4];
						}
					}
				}
			}
		}

		/// <summary>
		/// Replaces X and Y with new arrays of the same length as pdata and leaves Y1 to Y3
		/// untouched; null clears both X and Y.
		/// </summary>
		public void setPointDData(PointD[] pdata)
		{
			if (pdata == null) {
				m_xData = null;
				m_yData = null;
			} else {
				int no = pdata.Length;
				double[] xdata = (double[])Array.CreateInstance(typeof(double), no);
				double[] ydata = (double[])Array.CreateInstance(typeof(double), no);
				for (int i=0; i<no; ++i) {
					xdata[i] = pdata[i].X;
					ydata[i] = pdata[i].Y;
				}
				m_xData = xdata;
				m_yData = ydata;
			}
		}

		/// <summary>
		/// Same as setPointDData, except each float is widened to double directly, without the data
		/// converter.
		/// </summary>
		public void setPointFData(System.Drawing.PointF[] pdata)
		{
			if (pdata == null) {
				m_xData = null;
				m_yData = null;
			} else {
				int no = pdata.Length;
				double[] xdata = (double[])Array.CreateInstance(typeof(double), no);
				double[] ydata = (double[])Array.CreateInstance(typeof(double), no);
				for (int i=0; i<no; ++i) {
					xdata[i] = pdata[i].X;
					ydata[i] = pdata[i].Y;
				}
				m_xData = xdata;
				m_yData = ydata;
			}
		}

		/// <summary>
		/// Returns Count points. A coordinate past its array's end, or equal to its column's own
		/// hole value, becomes the parent hole.
		/// </summary>
		public PointD[] getPointDData() 
		{
            C1ChartDataConverter conv0 = new C1ChartDataConverter(this.m_series.m_cdaX.Hole);
            double cdahx = conv0.DoubleVal;

            C1ChartDataConverter conv1 = new C1ChartDataConverter(this.m_series.m_cdaY.Hole);
            double cdahy = conv1.DoubleVal;

			int cnt = this.Count;
			double hole = this._hole;
			double[] xa = this.m_xData;
			double[] ya = this.m_yData;

			int n_xa = 0;
			int n_ya = 0;

			if (xa != null)
				n_xa = xa.Length;

			if (ya != null)
				n_ya = ya.Length;

			PointD[] pda = (PointD[])Array.CreateInstance(typeof(PointD), cnt);

			for (int i=0; i<cnt; ++i) 
			{
				if (i<n_xa && xa[i] != cdahx)
					pda[i].X = xa[i];
				else
					pda[i].X = hole;

				if (i<n_ya && ya[i] != cdahy)
					pda[i].Y = ya[i];
				else
					pda[i].Y = hole;
			}

			return pda;
		}

		/// <summary>
		/// Rewrites the given array in place, swapping each column's hole value for the parent
		/// hole, and returns the same instance; null passes through.
		/// </summary>
		public PointD[] getPointDData(PointD[] ps)
		{
			if (ps != null) 
			{
                C1ChartDataConverter conv0 = new C1ChartDataConverter(this.m_series.m_cdaX.Hole);
                double cdahx = conv0.DoubleVal;

                C1ChartDataConverter conv1 = new C1ChartDataConverter(this.m_series.m_cdaY.Hole);
                double cdahy = conv1.DoubleVal;

				int cnt = ps.Length;
				double hole = this._hole;

				for (int i=0; i<cnt; ++i) 
				{
					if (ps[i].X == cdahx) ps[i].X = hole;
					if (ps[i].Y == cdahy) ps[i].Y = hole;
				}
			}
			return ps;
		}

		/// <summary>
		/// Converts with dtof and pads the missing positions with the converted parent hole; unlike
		/// getPointDData, it does not translate column holes.
		/// </summary>
		public System.Drawing.PointF[] getPointFData() 
		{
			int cnt = this.Count;
			float hole = dtof(this._hole);
			double[] xa = this.m_xData;
			double[] ya = this.m_yData;

			int n_xa = 0;
			int n_ya = 0;

			if (xa != null)
				n_xa = xa.Length;

			if (ya != null)
				n_ya = ya.Length;

			System.Drawing.PointF[] pda = (System.Drawing.PointF[])Array.CreateInstance(typeof(System.Drawing.PointF), cnt);

			for (int i=0; i<cnt; ++i) 
			{
				if (i<n_xa)
					pda[i].X = dtof(xa[i]);
				else
					pda[i].X = hole;

				if (i<n_ya)
					pda[i].Y = dtof(ya[i]);
				else
					pda[i].Y = hole;
			}

			return pda;
		}

		/// <summary>
		/// Returns a [_seriesCount + 1, Count] matrix with X in row 0, Y in row 1 and Y1 to Y3
		/// below. Missing positions are the hole, and stored values are copied raw.
		/// </summary>
		public double[,] getDoubleData() 
		{
			int cnt = this.Count;
			double hole = this._hole;
			int numSeries = this._seriesCount;

			double[,] ret = (double[,])Array.CreateInstance(typeof(double), numSeries+1, cnt);

			double[] t_xData = this.m_xData;
			double[] t_yData = this.m_yData;
			double[] t_y1Data = this.m_y1Data;
			double[] t_y2Data = this.m_y2Data;
			double[] t_y3Data = this.m_y3Data;

			for (int i=0; i<cnt; ++i) 
			{
				ret[0, i] = _getElement(t_xData, i, hole);
				ret[1, i] = _getElement(t_yData, i, hole);
				if (numSeries>1) 
				{
					ret[2, i] = _getElement(t_y1Data, i, hole);
					if (numSeries>2) 
					{
						ret[3, i] = _getElement(t_y2Data, i, hole);
						if (numSeries>3) 
						{
							ret[4, i] = _getElement(t_y3Data, i, hole);
						}
					}
				}
			}

			return ret;
		}


		/// <summary>
		/// Pairs an original index with its value. CompareTo orders by value and breaks ties by
		/// index, so equal values keep their original order even though Array.Sort does not
		/// preserve it.
		/// </summary>
		class linkedData : System.IComparable 
		{
			private int i;
			private double x;
			private linkedData(int i, double x) { this.i=i; this.x=x; }
			public int CompareTo(object obj) 
			{
				linkedData ld = (linkedData)obj;
				double r = this.x - ld.x;
				int c;
				if (r == 0.0) 
				{
					if (this.i < ld.i)
						c = -1;
					else 
						if (this.i > ld.i)
							c = 1;
						else
							c = 0;
				}
				else
					if (r < 0.0)
						c = -1;
					else
						c = 1;

				return c;	
			}

			private static void Sort(linkedData[] ld) 
			{
				if (ld != null) 
				{
					Array.Sort(ld);
				}
			}

			/// <summary>
			/// Returns the permutation that sorts fa: link[k] is the original index of the k-th
			/// smallest value. Example: [3, 1, 2] gives [1, 2, 0], and [5, 5] gives [0, 1].
			/// </summary>
			internal static int[] getSortedLinks(double[] fa) 
			{
				if (fa == null) {
					return null;
				}

				int count = fa.Length;
				int i = 0;

				linkedData[] ld = (linkedData[])Array.CreateInstance(typeof(linkedData), count);

				for(i=0; i<count; ++i) 
				{
					ld[i] = new linkedData(i, fa[i]);
				}

				Sort(ld);

				int[] link = (int[])Array.CreateInstance(typeof(int), count);

				for(i=0; i<count; ++i) 
				{
					link[i] = ld[i].i;
				}

				return link;
			}
		}

		/// <summary>
		/// The row count comes from X's length rather than Count, and the result is null when X is
		/// empty. Each row is read through the indexer, so the column holes are already translated
		/// to the parent hole.
		/// </summary>
		internal double[,] getXSortedData() 
		{
			int cnt = m_xData.Length;
			double[,] ret = null;

			if (cnt>0) 
			{
				int[] links = linkedData.getSortedLinks(m_xData);
				int numSeries = this._seriesCount;

				ret = (double[,])Array.CreateInstance(typeof(double), numSeries+1, cnt);

				for (int i=0; i<cnt; ++i) 
				{
					double[] da = this[links[i]];

					ret[0,i] = da[0];
					ret[1,i] = da[1];
					if (numSeries>1) 
					{
						ret[2,i] = da[2];
						if (numSeries>2) 
						{
							ret[3,i] = da[3];
							if (numSeries>3) 
							{
								ret[4,i] = da[4];
							}
						}
					}
				}
			}

			return ret;
		}

		/// <summary>
		/// Returns null when X is null or empty. getPoint returns raw values, so each column's own
		/// hole is replaced with the parent hole afterwards.
		/// </summary>
		internal PointD[] getXSortedPoints()
		{
            C1ChartDataConverter conv0 = new C1ChartDataConverter(this.m_series.m_cdaX.Hole);
            double cdahx = conv0.DoubleVal;

            C1ChartDataConverter conv1 = new C1ChartDataConverter(this.m_series.m_cdaY.Hole);
            double cdahy = conv1.DoubleVal;

			PointD[] pda = null;
			int cnt = 0;

			if (this.m_xData != null)
				cnt = this.m_xData.Length;

			if (cnt>0) 
			{
				int[] links = linkedData.getSortedLinks(m_xData);
				int i = 0;

				pda = (PointD[])Array.CreateInstance(typeof(PointD), cnt);

				for (i=0; i<cnt; ++i) 
				{
					pda[i] = this.getPoint(links[i]);
					if(pda[i].X == cdahx)
						pda[i].X = this._hole;
					if(pda[i].Y == cdahy)
						pda[i].Y = this._hole;
				}
			}
	
			return pda;
		}

		/// <summary>
		/// Skips elements equal to the converted holeobj and elements the series treats as holes.
		/// min starts at NaN and takes the next accepted element while _isHole reports it as a
		/// hole. A null or empty array, or one with only holes, returns NaN.
		/// </summary>
		internal double _minVal(double[] xa, object holeobj)
		{
            C1ChartDataConverter conv = new C1ChartDataConverter(holeobj);
            double hole = conv.DoubleVal;
			double min = double.NaN;
			if ( xa != null) 
			{
				int n = xa.Length;
				if (n>0) 
				{
					for (int i=0; i<n; ++i) 
					{
						double d = xa[i];
						if (d!=hole && !this._isHole(d)) 
						{
							if (this._isHole(min))
								min = d;
							else if (d<min) 
								min = d;
						}
					}
				}
			}
			return min;
		}

		/// <summary>
		/// Mirrors _minVal and keeps the largest accepted element instead of the smallest.
		/// </summary>
		internal double _maxVal(double[] xa, object holeobj)
		{
            C1ChartDataConverter conv = new C1ChartDataConverter(holeobj);
            double hole = conv.DoubleVal;
			double max = double.NaN;
			if ( xa != null) 
			{
				int n = xa.Length;
				if (n>0) 
				{
					for (int i=0; i<n; ++i) 
					{
						double d = xa[i];
						if (d!=hole && !this._isHole(d)) 
						{
							if (this._isHole(max))
								max = d;
							else if (d>max) 
								max = d;
						}
					}
				}
			}
			return max;
		}

		/// <summary>
		/// The getter always returns a new copy padded with holes up to Count, so callers see a
		/// full-length column and cannot change the stored one. The setter stores a clone of the
		/// array it is given.
		/// </summary>
		public double[] X
		{
			get
			{
				if (m_xData == null) {
					return null;
				}
				return extendArrayLength(this.m_xData, this.Count, this._hole);
			}
			set
			{
				if (value == null) {
					this.m_xData = null;
				}
				else {
					this.m_xData = (double[])value.Clone();
				}
			}
		}
		/// <summary>
		/// Follows the same copy-in and copy-out rules as X.
		/// </summary>
		public double[] Y
		{
			set
			{
				if (value == null) {
					this.m_yData = null;
				}
				else {
					this.m_yData = (double[])value.Clone();
				}
			}
			get
			{
				if (m_yData == null) {
					return null;
				}
				return extendArrayLength(this.m_yData, this.Count, this._hole);
			}
		}
		/// <summary>
		/// Follows the same copy-in and copy-out rules as X, for the Y1 column.
		/// </summary>
		public double[] Y1
		{
			set
			{
				if (value == null) {
					this.m_y1Data = null;
				}
				else {
					this.m_y1Data = (double[])value.Clone();
				}
			}
			get
			{
				if (m_y1Data == null) {
					return null;
				}
				return extendArrayLength(this.m_y1Data, this.Count, this._hole);
			}
		}
		public double[] Y2
		{
			set
			{
				if (value == null) {
					this.m_y2Data = null;
				}
				else {
					this.m_y2Data = (double[])value.Clone();
				}
			}
			get
			{
				if (m_y2Data == null) {
					return null;
				}
				return extendArrayLength(this.m_y2Data, this.Count, this._hole);
			}
		}
		public double[] Y3
		{
			set
			{
				if (value == null) {
					this.m_y3Data = null;
				}
				else {
					this.m_y3Data = (double[])value.Clone();
				}
			}
			get
			{
				if (m_y3Data == null) {
					return null;
				}

				return extendArrayLength(this.m_y3Data, this.Count, this._hole);
			}
		}
    }
}
