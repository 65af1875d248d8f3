using System;
using System.Drawing;
using C1.Util;
using C1.Win.C1Chart;
using C1.Win.C1ChartBase;
using System.Collections.Generic;

namespace C1.Win.C1Chart
{
	/// <summary>
	/// Data are maintained as double arrays. A double is sufficient to represent every data value
	/// (x, y, y1, y2, y3) of a series. This class is maintaining the double arrays.
	/// </summary>
    internal class ChartPointData
    {
        // reference to the series
        private ChartDataSeries	m_series;

        // the arrays
        internal double[]		m_xData;
        internal double[]		m_yData;
		internal double[]		m_y1Data;
		internal double[]		m_y2Data;
		internal double[]		m_y3Data;

		// the array types
		internal Type[] m_dataTypes = {typeof(double), typeof(double), typeof(double), typeof(double), typeof(double), typeof(PointF) };

		internal enum _arrayIndexEnum : int
		{
			X = 0,
			Y = 1,
			Y1 = 2,
			Y2 = 3,
			Y3 = 4,
			PointData = 5
		};

        //--- construction
        internal ChartPointData(ChartDataSeries series)
        {
            m_series = series;
        }

		private float dtof(double d)
		{
			return C1ChartDataConverter._toFloat(d, true, false);
		}

		private double ftod(float f)
		{
			return C1ChartDataConverter._fromFloat(f, true, false);
		}

		internal double _hole {
			get {
				return m_series._parent.Hole;
			}
		}

		internal bool _isHole(double x) {
			return m_series.IsHole(x);
		}

		/// <summary>
		/// Number of y arrays a point carries: 1 by default, 2 for bubble and hi-lo, 4 for
		/// hi-lo-open-close and candle.
		/// </summary>
		internal int _seriesCount
		{
			get
			{
				int sc = 1;
				if (m_series != null && m_series._group != null)
				{
					Chart2DTypeEnum t = m_series._group.ChartType;
					switch (t)
					{
						case Chart2DTypeEnum.Bubble:
						case Chart2DTypeEnum.HiLo:
							sc = 2;
							break;
						case Chart2DTypeEnum.HiLoOpenClose:
						case Chart2DTypeEnum.Candle:
							sc = 4;
							break;
					}
				}
				return sc;
			}
		}

		// series count for the calculation of the min and max value
		internal int _seriesCountMinMax
		{
			get
			{
				int sc = _seriesCount;
				if (m_series._group.ChartType == Chart2DTypeEnum.Bubble)
				{
					sc--;
				}
				return sc;
			}
		}
			
		internal void trimArray(ref double[] x, int newLength)
		{
			if (x != null && x.Length > 0 && newLength >= 0 && newLength < x.Length)
			{
				// A shorter copy is made because arrays cannot shrink in place; the caller's
				// reference is replaced through ref. Null, empty, negative or not-shorter lengths
				// leave the array untouched.
				double[] newX = (double[]) Array.CreateInstance(typeof(double), newLength);
				for (int i = 0; i < newLength; ++i)
					newX[i] = x[i];
				x = newX;
			}
		}

		/// <summary>
		/// The longest of the arrays in use decides the count; y1 to y3 only count when the chart
		/// type uses them. For a candle chart with x length 5 and y3 length 8 this gives 8.
		/// </summary>
		internal int Count
		{
			get {
				int maxcount = 0;
				int xcount = 0;
				if (m_xData != null) xcount = m_xData.Length;
				maxcount = xcount;
				int ycount = 0;
				if (m_yData != null) ycount = m_yData.Length;
				if (ycount > maxcount) maxcount = ycount;
				int sc = _seriesCount;
				if (sc > 1)
				{
					int y1count = 0;
					if (m_y1Data != null) y1count = m_y1Data.Length;
					if (y1count > maxcount) maxcount = y1count;
					if (sc > 2)
					{
						int y2count = 0;
						if (m_y2Data != null) y2count = m_y2Data.Length;
						if (y2count > maxcount) maxcount = y2count;
						if (sc > 3)
						{
							int y3count = 0;
							if (m_y3Data != null) y3count = m_y3Data.Length;
							if (y3count > maxcount) maxcount = y3count;
						}
					}
				}
				return maxcount;
			}
			// Growing extends only the x array, padded with holes, so Count rises through x alone;
			// shrinking trims every array. A null x array throws here.
			set {
				if (value < 0) value = 0;
				double[] newX = null;
				if (value > m_xData.Length)
				{
					newX = extendArrayLength(m_xData, value, _hole);
					m_xData = newX;
				}
				else
				{
					trimArray(ref m_xData, value);
					trimArray(ref m_yData, value);
					trimArray(ref m_y1Data, value);
					trimArray(ref m_y2Data, value);
					trimArray(ref m_y3Data, value);
				}
			}
		}

		/// <summary>
		/// extend an array
		/// </summary>
		/// <param name="array"></param>
		/// <param name="newLength"></param>
		/// <param name="hole"></param>
		/// <returns></returns>
		internal static double[] createExtendedArray(double[] array,int newLength,double hole)
		{ // this array always has the new length
			// Never shrinks: a newLength below the current length is raised to it, so the result
			// is at least as long as the input. A null array gives a fresh array of holes.
			if (array != null && array.Length > newLength)
				newLength = array.Length;
			double[] newArray = (double[]) Array.CreateInstance(typeof(double), newLength);
			int datalen = 0;
			if (array != null)
			{
				datalen = array.Length;
				array.CopyTo(newArray, 0);
			}
			for (int i = datalen; i < newLength; i++)
			{
				newArray[i] = hole;
			}
			return newArray;
		}
		
		/// <summary>
		/// change the length of the array
		/// </summary>
		/// <param name="array"></param>
		/// <param name="newLength"></param>
		/// <param name="hole"></param>
		/// <returns></returns>
		internal static double[] extendArrayLength(double[] array,int newLength,double hole)
		{
			// Unlike createExtendedArray, a null input stays null, so arrays that were never set
			// are not created by growing.
			if (array == null)
				return null;
			return createExtendedArray(array,newLength,hole);
		}
		#region Get or Set
		/// <summary>
		/// get a data point (in the sense of the chart data point)
		/// </summary>
		/// <param name="index">the data point index</param>
		/// <returns>PointD</returns>
		public PointD getPoint(int index)
		{ // get a PointD
            int npts = Count;
			if (index < 0 || index >= npts) throw new ArgumentOutOfRangeException();
			double x;
			if (index < m_xData.Length)
				x = m_xData[index]; 
			else
				x = _hole;
			double y;
			if (m_yData != null && index < m_yData.Length)
				y = m_yData[index];
			else
				y = _hole;
			return new PointD(x, y);
		}

		/// <summary>
		/// set a data point
		/// </summary>
		/// <param name="pnt">the PointD</param>
		/// <param name="index">the datat point index</param>
		public void setPoint(PointD pnt,int index)
		{ // set a PointD
			int npts = Count;
			if (index < 0 || index >= npts) throw new ArgumentOutOfRangeException();
			double hole = _hole;
			// An index beyond the stored array is within Count because another array is longer;
			// the array is grown only when the value is not a hole. A hole past the end is not
			// written, as it reads back as a hole.
			if (index >= m_xData.Length && !m_series.IsHole(pnt.X) )
				m_xData = extendArrayLength(m_xData, npts, hole);
			if (index < m_xData.Length)
				m_xData[index] = pnt.X;
			if (index >= m_yData.Length && !m_series.IsHole(pnt.Y) )
				m_yData = extendArrayLength(m_yData, npts, hole);
			if (index < m_yData.Length)
				m_yData[index] = pnt.Y;
		}

		/// <summary>
		/// get the data type of an indexed data array
		/// </summary>
		/// <param name="arrayIndex">index</param>
		/// <returns>the Type</returns>
		internal Type _getIndexedDataType(_arrayIndexEnum arrayIndex)
		{
			return m_dataTypes[(int)arrayIndex];
		}

		/// <summary>
		/// set the data type of an array
		/// </summary>
		/// <param name="arrayIndex">array index</param>
		/// <param name="t">Type</param>
		internal void _setIndexedDataType(_arrayIndexEnum arrayIndex,Type t)
		{
			ChartDataArray cda = null;
			switch (arrayIndex)
			{
				case _arrayIndexEnum.X:
					cda = m_series.m_cdaX;
					break;
				case _arrayIndexEnum.Y:
					cda = m_series.m_cdaY;
					break;
				case _arrayIndexEnum.Y1:
					cda = m_series.m_cdaY1;
					break;
				case _arrayIndexEnum.Y2:
					cda = m_series.m_cdaY2;
					break;
				case _arrayIndexEnum.Y3:
					cda = m_series.m_cdaY3;
					break;
			}
			// The hole is read before and after the type change because its double form may differ
			// per type; stored values equal to the old hole are rewritten so they still count as
			// holes.
			C1ChartDataConverter hc0 = new C1ChartDataConverter(cda.Hole);
			double hold0 = hc0.DoubleVal;
			m_dataTypes[(int)arrayIndex] = t;
			C1ChartDataConverter hc1 = new C1ChartDataConverter(cda.Hole);
			double hold1 = hc1.DoubleVal;
			if (hold0 != hold1)
			{ // correction of the hole value must come below
				double[] ar = _getIndexedArray(arrayIndex);
				if (ar != null)
					for (int i = 0; i < ar.Length; i++)
					{
						if (ar[i] == hold0)
							ar[i] = hold1;
					}
			}
		}

		/// <summary>
		/// get a data array
		/// </summary>
		/// <param name="arrayIndex">array index</param>
		/// <returns>the double array containing the data</returns>
		internal double[] _getIndexedArray(_arrayIndexEnum arrayIndex)
		{
			double[] ar = null;
			switch (arrayIndex)
			{
				case _arrayIndexEnum.X:
					ar = m_xData;
					break;
				case _arrayIndexEnum.Y:
					ar = m_yData;
					break;
				case _arrayIndexEnum.Y1:
					ar = m_y1Data;
					break;
				case _arrayIndexEnum.Y2:
					ar = m_y2Data;
					break;
				case _arrayIndexEnum.Y3:
					ar = m_y3Data;
					break;
			}
		    return ar;
		}

		/// <summary>
		/// set an indexed data array
		/// </summary>
		/// <param name="arrayIndex"></param>
		/// <param name="ar"></param>
		internal void _setIndexedArray(_arrayIndexEnum arrayIndex, double[] ar)
		{//new with 2.0
			switch (arrayIndex)
			{
				case _arrayIndexEnum.X:
					m_xData = ar;
					break;
				case _arrayIndexEnum.Y:
					m_yData = ar;
					break;
				case _arrayIndexEnum.Y1:
					m_y1Data = ar;
					break;
				case _arrayIndexEnum.Y2:
					m_y2Data = ar;
					break;
				case _arrayIndexEnum.Y3:
					m_y3Data = ar;
					break;
			}
		}

		/// <summary>
		/// get the length of the indexed array
		/// </summary>
		/// <param name="arrayIndex"></param>
		/// <returns></returns>
		internal int _getIndexedArrayLength(_arrayIndexEnum arrayIndex)
		{//new with 2.0
			double[] data = _getIndexedArray(arrayIndex);
			if (data == null) 
				return 0;
			return data.Length;
		}

		/// <summary>
		/// set the length of an indexed array
		/// </summary>
		/// <param name="arrayIndex"></param>
		/// <param name="newLength"></param>
		internal void _setIndexedArrayLength(_arrayIndexEnum arrayIndex,int newLength)
		{
			double[] ar = null;
			// Zero or negative lengths fall through with a null array, so the array is cleared
			// instead of being emptied.
			if (newLength > 0)
			{
				ar = _getIndexedArray(arrayIndex);
				if (ar == null)
					ar = createExtendedArray(ar,newLength,_hole);
				else if (ar.Length < newLength)
					ar = extendArrayLength(ar,newLength,_hole);
				else if (ar != null && ar.Length > newLength)
					trimArray(ref ar,newLength);
				else
					return;
			}
			_setIndexedArray(arrayIndex,ar);
		}

		/// <summary>
		/// get the array value of an element in the specified array
		/// </summary>
		/// <param name="arrayIndex">the array index</param>
		/// <param name="elementIndex">the element index</param>
		/// <param name="value">the value</param>
		/// <returns>bool  false means the index was out of range</returns>
		public bool getArrayElementValue(_arrayIndexEnum arrayIndex, int elementIndex, ref double value)
		{//new with 2.0
			double[] ar = _getIndexedArray(arrayIndex);
			// An index may be valid against Count even when this array is shorter; missing
			// elements then read as the hole.
			if (elementIndex >= 0 && (elementIndex < Count || elementIndex < ar.Length))
			{
				value = _getElement(ar, elementIndex, _hole);
				return true;
			}
			return false;
		}

		/// <summary>
		/// set an array element value
		/// </summary>
		/// <param name="arrayIndex">array index</param>
		/// <param name="elementIndex">element index</param>
		/// <param name="value">the value</param>
		/// <returns></returns>
		public bool setArrayElementValue(_arrayIndexEnum arrayIndex, int elementIndex, double value)
		{//new with 2.0
			double[] ar = _getIndexedArray(arrayIndex);
			double[] orig = ar;
			if (elementIndex >= 0 && (elementIndex < Count || elementIndex < ar.Length))
			{
				// A write past the end of a shorter array grows it to just index + 1, padded with
				// holes, and stores the new array back.
				if (ar == null || elementIndex >= ar.Length)
					ar = createExtendedArray(ar,elementIndex + 1,_hole);
				ar[elementIndex] = value;
				if (ar !=  orig) 
					_setIndexedArray(arrayIndex,ar);
				return true;
			}
			return false;
		}

		/// <summary>
		/// utility function
		/// </summary>
		/// <param name="fa"></param>
		/// <param name="index"></param>
		/// <param name="hole"></param>
		/// <returns></returns>
		internal static double _getElement(double[] fa,int index,double hole)
		{//new with 2.0
			if (fa != null && index < fa.Length)
				hole = fa[index];
			return hole;
		}

		/// <summary>
		/// Values equal to the per-array hole are replaced by the chart hole, so both kinds of gap
		/// come out the same.
		/// </summary>
		internal static double _getElement(double[] fa,int index,double hole,double realhole)
		{//new with 2.0
			if (fa != null && index < fa.Length && fa[index] != realhole)
				hole =  fa[index];
			return hole;
		}

		/// <summary>
		/// get an indexed chart data point
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public double[] this[int index]
		{//new with 2.0
			get {
				int npts = Count;
				if (index < 0 || index >= npts) throw new ArgumentOutOfRangeException();
                int sc = _seriesCount;
				// delivers an array of x1 then the y values
				double hole = _hole;
				// Layout is x first, then y, y1, y2, y3 as far as the chart type uses them; a
				// bubble gives 3 elements.
				double[] da = (double[]) Array.CreateInstance(typeof(double), sc+1);
				C1ChartDataConverter hc0 = new C1ChartDataConverter(m_series.m_cdaX.Hole );
				da[0] = _getElement(m_xData, index, hole, hc0.DoubleVal );
				C1ChartDataConverter hc1 = new C1ChartDataConverter(m_series.m_cdaY.Hole );
				da[1] = _getElement(m_yData, index, hole, hc1.DoubleVal );
				if (sc > 1) 
				{
					C1ChartDataConverter hc2 = new C1ChartDataConverter(m_series.m_cdaY1.Hole );
					da[2] = _getElement(m_y1Data, index, hole, hc2.DoubleVal );
				    if (sc > 2)
                    {
						C1ChartDataConverter hc3 = new C1ChartDataConverter(m_series.m_cdaY2.Hole );
						da[3] = _getElement(m_y2Data, index, hole, hc3.DoubleVal );
                        if (sc > 3)
                        {
							C1ChartDataConverter hc4 = new C1ChartDataConverter(m_series.m_cdaY3.Hole );
							da[4] = _getElement(m_y3Data, index, hole, hc4.DoubleVal );
						}
					}
				}
				return da;
			}
			set {
				int newLength = Count;
				if (index < 0 || index >= newLength) throw new ArgumentOutOfRangeException();
				int sc = _seriesCount;
				// A shorter value array limits how many y arrays are written, so a 2-element array
				// sets only x and y.
				if (sc > value.Length-1) sc = value.Length-1;
				double hole = _hole;
				if (index >= m_xData.Length && !m_series.IsHole(value[0]) )
					m_xData = extendArrayLength(m_xData, newLength, hole);
				if (index < m_xData.Length)
					m_xData[index] = value[0];
				if (index >= m_yData.Length && !m_series.IsHole(value[1]) )
					m_yData = extendArrayLength(m_yData, newLength, hole);
				if (index < m_yData.Length)
					m_yData[index] = value[1];
				if (sc > 1) 
				{
				    if (index >= m_y1Data.Length && !m_series.IsHole(value[2]) )
					    m_y1Data = extendArrayLength(m_y1Data, newLength, hole);
				    if (index < m_y1Data.Length)
					    m_y1Data[index] = value[2];
				    if (sc > 2)
				    {
						if (index >= m_y2Data.Length && !m_series.IsHole(value[3]) )
							m_y2Data = extendArrayLength(m_y2Data, newLength, hole);
						if (index < m_y2Data.Length)
							m_y2Data[index] = value[3];
						if (sc > 3)
						{
							if (index >= m_y3Data.Length && !m_series.IsHole(value[4]) )
								m_y3Data = extendArrayLength(m_y3Data, newLength, hole);
							if (index < m_y3Data.Length)
								m_y3Data[index] = value[4];
						}
				    }
				}
			}
		}

		/// <summary>
		/// set point data - add coordinates
		/// </summary>
		/// <param name="pdata"></param>
		public void setPointDData(PointD[] pdata)
		{
			// convert from an array of PointD
			if (pdata == null)
			{
				m_xData = null;
				m_yData = null;
			}
			else
			{
				int length = pdata.Length;
				double[] dataX = (double[]) Array.CreateInstance(typeof(double),length);
				double[] dataY = (double[]) Array.CreateInstance(typeof(double),length);
				for (int i = 0; i < length; i++)
				{
					dataX[i] = pdata[i].X;
					dataY[i] = pdata[i].Y;
				}
				m_xData = dataX;
				m_yData = dataY;
			}
		}

		/// <summary>
		/// set point data - add coordinates
		/// </summary>
		/// <param name="pdata"></param>
		public void setPointFData(PointF[] pdata)
		{
			if (pdata == null)
			{
				m_xData = null;
				m_yData = null;
			}
			else
			{
				int length = pdata.Length;
				double[] dataX = (double[]) Array.CreateInstance(typeof(double),length);
				double[] dataY = (double[]) Array.CreateInstance(typeof(double),length);
				for (int i = 0; i < length; i++)
				{
					dataX[i] = pdata[i].X;
					dataY[i] = pdata[i].Y;
				}
				m_xData = dataX;
				m_yData = dataY;
			}
		}

		/// <summary>
		/// get point data
		/// </summary>
		/// <returns></returns>
		public PointD[] getPointDData()
		{
			C1ChartDataConverter hc0 = new C1ChartDataConverter(m_series.m_cdaX.Hole );
			double xhole = hc0.DoubleVal;
			C1ChartDataConverter hc1 = new C1ChartDataConverter(m_series.m_cdaY.Hole );
			double yhole = hc1.DoubleVal;
			// deliver an array of PointD including an array check
			 int npts = Count;
			double hole = _hole;
			double[] xData = m_xData;
			double[] yData = m_yData;
			int xCount = 0;
			int yCount = 0;
			if (xData != null) xCount = xData.Length;
			if (yData != null) yCount = yData.Length;
			PointD[] pdata = (PointD[]) Array.CreateInstance(typeof(PointD),npts);
			for (int i = 0; i < npts; i++)
			{
			    // Positions beyond either array, or holding that array's own hole, come out as the
			    // chart hole.
			    if (i < xCount  && xData[i] != xhole) 
                    pdata[i].X = xData[i];
                else 
                    pdata[i].X = hole;
			    if (i < yCount && yData[i] != yhole) 
                    pdata[i].Y = yData[i];
                else 
                    pdata[i].Y = hole;
			}
			return pdata;
		}

		/// <summary>
		/// get point data
		/// </summary>
		/// <returns></returns>
		public PointD[] getPointDData(PointD[] ps)
		{
			if (ps != null)
			{
				C1ChartDataConverter hc0 = new C1ChartDataConverter(m_series.m_cdaX.Hole );
				double xhole = hc0.DoubleVal;
				C1ChartDataConverter hc1 = new C1ChartDataConverter(m_series.m_cdaY.Hole );
				double yhole = hc1.DoubleVal;
				// deliver an array of PointD including an array check
				int npts = ps.Length;
				double hole = _hole;
				// check for need of replacement
				for (int i = 0; i < npts; i++)
				{
					// The array is changed in place and returned, not copied.
					if (ps[i].X == xhole ) 
						ps[i].X = hole;
					if (ps[i].Y == yhole) 
						ps[i].Y = hole;
				}
			}
			return ps;
		}

		/// <summary>
		/// get point data as PointF
		/// </summary>
		/// <returns></returns>
		public PointF[] getPointFData()
		{
			// get the count 
			int npts = Count;
			// get the hole as float
			float hole = dtof(_hole);
			double[] xData = m_xData;
			double[] yData = m_yData;
			int xCount = 0;
			int yCount = 0;
			if (xData != null) xCount = xData.Length;
			if (yData != null) yCount = yData.Length;
			// create the data output
			PointF[] pdata = (PointF[]) Array.CreateInstance(typeof(PointF),npts);
			for (int i = 0; i < npts; i++)
			{
				// Unlike getPointDData, per-array holes are not replaced here; only missing
				// positions get the chart hole.
				if (i < xCount ) 
                    pdata[i].X = dtof(xData[i]);
                else 
                    pdata[i].X = hole;
				if (i < yCount) 
                    pdata[i].Y = dtof(yData[i]);
                else 
                    pdata[i].Y = hole;
			}
			return pdata;
		}

		/// <summary>
		/// Get the data as data array in the sense y=f(x1,y1,...). An array of type double
		/// </summary>
		/// <returns></returns>
		public double[,] getDoubleData()
		{
			 int npts = Count;
			double hole = _hole;
            int sc = _seriesCount;
			// 1-n iteration array
			double[,] data = (double[,]) Array.CreateInstance(typeof(double),sc+1,npts);
			double[] xData = m_xData;
			double[] yData = m_yData;
			double[] y1Data = m_y1Data;
			double[] y2Data = m_y2Data;
			double[] y3Data = m_y3Data;
			for (int i = 0; i < npts; i++)
			{
				data[0,i] = _getElement(xData, i, hole);
				data[1,i] = _getElement(yData, i, hole);
                if (sc > 1) 
                {
				    data[2,i] = _getElement(y1Data, i, hole);
                    if (sc > 2)
                    {
				        data[3,i] = _getElement(y2Data, i, hole);
                        if (sc > 3)
                        {
				            data[4,i] = _getElement(y3Data, i, hole);
                        }
                    }
				}
			}
			return data;
		}

		// group the sortable data
		private class linkedData : IComparable
		{
			private int i; // element's index in the source array
			private double x; // element
			private linkedData(int i, double x)
			{
				this.i = i;
				this.x = x;
			}
			
			/// <summary>
			/// Ties on x fall back to the original index, so equal x values keep their input order
			/// even though Array.Sort is not stable.
			/// </summary>
			public int CompareTo(object obj)
			{
				linkedData that = (linkedData)obj;
				double d = x - that.x;
				int ret;
				if (d == 0)
				{
                    if (i < that.i)
						ret = -1;
					else if (i > that.i)
						ret = 1;
					else	// same object
						ret = 0;
				}
				else if (d < 0)
					ret = -1;
				else
					ret = 1;

				return ret;
			}

			private static void Sort(linkedData[] ld)
			{
				if (ld == null)
					return;
				Array.Sort(ld);
			}

			/// <summary>
			/// Returns source indices in ascending x order; for x = {3, 1, 2} the result is {1, 2,
			/// 0}.
			/// </summary>
			internal static int[] getSortedLinks(double[] fa)
			{
			    if (fa == null) 
                    return null;
			    int alen = fa.Length;
			    int i = 0;
			    // get the array of links
			    linkedData[] ld = (linkedData[]) Array.CreateInstance(typeof(linkedData),alen);
			    for (i = 0; i < alen; i++)
				    ld[i] = new linkedData(i, fa[i]);
                Sort(ld);
			    int[] ret = (int[]) Array.CreateInstance(typeof(int),alen);
			    for (i = 0; i < alen; i++)
			    {
				    ret[i] = ld[i].i;
			    }
			    return ret;
            }
		}

		/// <summary>
		/// Get the data in the form of a double array for points sorted by their x-values. Of course this is an alternative to the above made
		/// getPointData() and getDoubleData()
		/// </summary>
		/// <returns></returns>
        internal double[,] getXSortedData()
        {
            double[,] pdata = null;
            // Only the x array length is used, so points beyond it are not included; a null x
            // array throws here.
            int npts = m_xData.Length;
            if (npts > 0)
			{
				int[] links = linkedData.getSortedLinks(m_xData);
                int sc = _seriesCount;
				// copy
				pdata = (double[,]) Array.CreateInstance(typeof(double),sc+1,npts);
				for (int i = 0; i < npts; i++)
				{
					double[] da = this[links[i]];
					pdata[0, i] = da[0];
					pdata[1, i] = da[1];
					if (sc > 1) 
					{
						pdata[2, i] = da[2];
						if (sc > 2)
						{
							pdata[3, i] = da[3];
							if (sc > 3)
							{
								pdata[4, i] = da[4];
							}
						}			
					}
				}
			}
			return pdata;
		}

		/// <summary>
		/// Get the data in the form of a PointD arrays for points sorted by their x-values. This is an alternative to the above made
		/// getPointDData() 
		/// </summary>
		/// <returns></returns>
		internal PointD[] getXSortedPoints()
		{
			C1ChartDataConverter hc0 = new C1ChartDataConverter(m_series.m_cdaX.Hole );
			double xhole = hc0.DoubleVal;
			C1ChartDataConverter hc1 = new C1ChartDataConverter(m_series.m_cdaY.Hole );
			double yhole = hc1.DoubleVal;
			PointD[] aps = null;
			int npts = 0;
			// The point count is the x array length, not Count, so longer y data is not returned.
			if (m_xData != null) npts = m_xData.Length;
			if (npts > 0)
			{
				int[] links = linkedData.getSortedLinks(m_xData);
				// copy
				aps = (PointD[]) Array.CreateInstance(typeof(PointD),npts);
				for (int i = 0; i < npts; i++)
				{
					aps[i] = this.getPoint(links[i]);
					// replace holes
					if (aps[i].X == xhole) 
						aps[i].X = _hole;
					if (aps[i].Y == yhole) 
						aps[i].Y = _hole;
				}
			}
			return aps;
		}
		#endregion

		#region Minimum- Maximumevaluation
		// minimum value of a vector, all holes are eliminated
		internal double _minVal(double[] xa,object holeobj)
		{
			C1ChartDataConverter hc = new C1ChartDataConverter(holeobj);
			double hole = hc.DoubleVal;
			// NaN marks that nothing was found yet, and is returned when every value is a hole or
			// the array is empty or null.
			double ret = double.NaN;
			if (xa != null)
			{
				int l = xa.Length;
				if (l > 0)
				{
					for (int i = 0; i < l; i++)
					{
					    double d = xa[i];
					    if (!_isHole(d) && hole != d)
					    {
						    if (_isHole(ret))
							    ret = d;
						    else if (d < ret)
							    ret = d;
					    }
					}
				}
			}
			return ret;
		}

		// maximum value of a vector, all holes are eliminated
		internal double _maxVal(double[] xa,object holeobj)
		{
			C1ChartDataConverter hc = new C1ChartDataConverter(holeobj);
			double hole = hc.DoubleVal;
			double ret = double.NaN;
			if (xa != null)
			{
				int l = xa.Length;
				if (l > 0)
				{
					for (int i = 0; i < l; i++)
					{
						if (!_isHole(xa[i]) && hole != xa[i])
						{
							if (_isHole(ret))
								ret = xa[i];
							else if (xa[i] > ret)
								ret = xa[i];
						}
					}
				}
			}
			return ret;
		}
		#endregion

		#region Properties
			
		/// <summary>
		/// X
		/// </summary>
		public double[] X
		{
			// Getters return a copy padded with holes up to Count, so callers see equal lengths;
			// setters store a clone, so later changes to the caller's array do not show.
			get { 
				if (m_xData == null) return null; 
				return extendArrayLength(m_xData, Count, _hole);
			}
			set {
				if (value == null) {
					m_xData = null;
				}
				else {
					m_xData = (double[]) value.Clone();
				}
			}
		}
		/// <summary>
		/// Y
		/// </summary>
		public double[] Y
		{
			get { 
				if (m_yData == null) return null; 
				return extendArrayLength(m_yData, Count, _hole);
			}
			set {
				if (value == null) {
					m_yData = null;
				}
				else {
					m_yData = (double[]) value.Clone();
				}
			}
		}

		/// <summary>
		/// [Re-]sets the y1 data.
		/// </summary>
		public double[] Y1
		{
			get { 
				if (m_y1Data == null) return null; 
				return extendArrayLength(m_y1Data, Count, _hole);
			}
			set {
				if (value == null) {
					m_y1Data = null;
				}
				else {
					m_y1Data = (double[]) value.Clone();
				}
			}
		}

		/// <summary>
		/// [Re-]sets the y2 data.
		/// </summary>
		public double[] Y2
		{
			get { 
				if (m_y2Data == null) return null; 
				return extendArrayLength(m_y2Data, Count, _hole);
			}
			set {
				if (value == null) {
					m_y2Data = null;
				}
				else {
					m_y2Data = (double[]) value.Clone();
				}
			}
		}

		/// <summary>
		/// [Re-]sets the y3 data.
		/// </summary>
		public double[] Y3
		{
			get { 
				if (m_y3Data == null) return null; 
				return extendArrayLength(m_y3Data, Count, _hole);
			}
			set {
				if (value == null) {
					m_y3Data = null;
				}
				else {
					m_y3Data = (double[]) value.Clone();
				}
			}
		}
		#endregion
    }
}
