using System;
using System.Drawing;
using System.Text;
using C1.Util;
using C1.Util.Localization;
using C1.Win.C1Chart;
using C1.Win.C1ChartBase;

namespace C1.Win.C1Chart
{
    /// <summary>
    /// An unified way to address the column data: an indexed representation of the chart point data.
    /// Also of use are the direct way to task the data methods of the 
	/// ChartDataSeries, and the access to the X, Y, Y1, Y2 and Y3 fields.
    /// </summary>
	public class ChartDataArray
    {
        #region  Constructors
        internal ChartDataArray()
        {
            m_parent = null;
        }

		internal ChartDataArray(ChartDataSeries parent, ChartPointData._arrayIndexEnum arrayIndex)
		{
			m_parent = parent;
			m_arrayIndex = arrayIndex;
			// Point data is always PointF, so its type counts as explicit and is never taken from
			// assigned values.
			if (_isPointData)
				m_explicitDataType = true;
		}
			
		#endregion
        //--- fields --------------------------------------------------------------

		internal ChartDataSeries 		m_parent;

		internal bool					m_explicitDataType;

		internal ChartPointData._arrayIndexEnum	m_arrayIndex = ChartPointData._arrayIndexEnum.X;
		
		private float dtof(double d)
		{
			return C1ChartDataConverter._toFloat(d,true,false);
		}

		private double ftod(float f)
		{
			return C1ChartDataConverter._fromFloat(f,true,false);
		}

		private string _captionString()
		{
			return m_arrayIndex.ToString() + " data elements";
		}

		// quick check for the PointData
		private bool _isPointData
		{
			get {
				return m_arrayIndex == ChartPointData._arrayIndexEnum.PointData;
			}
		}
			
		/// <summary>
		/// data type access
		/// </summary>
		private Type _type
		{
			get {
				return m_parent.m_cpdata._getIndexedDataType(m_arrayIndex);
			}
			set {
				m_parent.m_cpdata._setIndexedDataType(m_arrayIndex,value);
			}
		}

		#region Accessing Properties
		/// <summary>
		/// The data type of the element return by this instance
		/// </summary>
		public Type DataType
		{
			get {
				if (_isPointData)
					return typeof(PointF);
				object o = _type;
				return (Type) o;
			}
			set {
				if (!_isPointData)
				{
					_type = value;
					m_explicitDataType = true;
				}
			}
		}

		/// <summary>
		/// length of the array (actually of all data elements - however, the x-array length)
		/// </summary>
		public int Length
		{
			get {
				// Point data spans x and y, so its length is the longer of the two and setting it
				// resizes both.
				if (_isPointData)
					return Math.Max(
						m_parent.m_cpdata._getIndexedArrayLength(ChartPointData._arrayIndexEnum.X),
						m_parent.m_cpdata._getIndexedArrayLength(ChartPointData._arrayIndexEnum.Y));
				return m_parent.m_cpdata._getIndexedArrayLength(m_arrayIndex);
			}
			set {
				if (_isPointData)
				{
					m_parent.m_cpdata._setIndexedArrayLength(ChartPointData._arrayIndexEnum.X,value);
					m_parent.m_cpdata._setIndexedArrayLength(ChartPointData._arrayIndexEnum.Y,value);
				}
				else
					m_parent.m_cpdata._setIndexedArrayLength(m_arrayIndex,value);
				m_parent.NotifyChanges();
			}
		}

		/// <summary>
		/// the data chart hole
		/// </summary>
		public object Hole
		{ // the hole for the data array
			get {
				// Without a chart, float.MaxValue serves as the hole. Point data returns it as
				// float; other types get it converted to the array's data type.
				double hole = float.MaxValue;
				if (m_parent._parent != null)
				{
					hole = m_parent._parent.Hole;
				}
				if (_isPointData)
					return dtof(hole);
				// common way
				if (_type.Equals(typeof(double)))
					return hole;
				C1ChartDataConverter hc = new C1ChartDataConverter(hole);
				return hc.toObject(_type);
			}
		}

		/// <summary>
		/// checks for the hole objects.
		/// </summary>
		/// <param name="value">value of any type to check for the hole</param>
		/// <returns>true if the incoming value is considered as hole</returns>
		public bool IsHole(object value)
		{ // handle the only date specific hole
			C1ChartDataConverter hc = new C1ChartDataConverter(value);
			double dd = float.MaxValue;
			C1ChartDataConverter hc2;
			if (m_parent._parent != null)
			{
				dd = m_parent._parent.Hole;
				hc2 = new C1ChartDataConverter(Hole);
			}
			else
				hc2 = new C1ChartDataConverter(dd);
			// most common way, fail safe
			object hco = hc2.toObject(value.GetType());
			// Dates are compared by their OLE automation value, not with Equals.
			if (hco is DateTime && value is DateTime)
			{
				return CFDateTime.ToOADate((DateTime) hco) == CFDateTime.ToOADate((DateTime) value);
			}
			else if (hco.Equals(value))
				return true;
			// other cases
			return m_parent.IsHole(hc.DoubleVal);
		}
		#endregion

		#region Methods
		/// <summary>
		/// Get an element and deliver it as double
		/// </summary>
		/// <param name="index">element index</param>
		/// <returns>double value of the element</returns>
		internal double GetElementAsDouble(int index) 
		{
			// The bound uses the series length and allows index equal to it; past the array end
			// the hole is returned.
			if (index < 0 || index > m_parent.Length)
				throw new ArgumentOutOfRangeException();
			if (_isPointData)
				throw new ArgumentException(C1Localizer.GetString("Point data does not return double"));
            double result = 0d;
			m_parent.m_cpdata.getArrayElementValue(m_arrayIndex, index, ref result);
			return result;
		}
		
		/// <summary>
		/// indexer
		/// </summary>
		public object this[int index]
		{ // make the indexer work for all data types ...
			get {
				if (index < 0 || index > m_parent.Length)
					throw new ArgumentOutOfRangeException();
				if (_isPointData)
				{ // the nease case - return the PointF structure
					ChartPointData cpd = m_parent.m_cpdata;
					return cpd.getPoint(index).ToPointF();
				}
				// for all other types:
				// this is a pure double array delivered ..
				double d = 0d;
				m_parent.m_cpdata.getArrayElementValue(m_arrayIndex, index, ref d);
				// convert this to the type
				C1ChartDataConverter hc = new C1ChartDataConverter(d);
				return hc.toObject(_type);
			}
			set {
				if (index < 0 || index > m_parent.Length)
					throw new ArgumentOutOfRangeException();
				// disallow attempts to set an array
				if (value is Array)
					throw new ArgumentException(C1Localizer.GetString("Array types are not valid in this case"));
				if (_isPointData)
				{
					if (!(value is PointF))
						throw new ArgumentException(C1Localizer.GetString("PointF required"));
					// only POINTS
					PointD pd = new PointD((PointF) value);
					m_parent.m_cpdata.setPoint(pd,index);
				}
				else 
				{ 
					C1ChartDataConverter hc = new C1ChartDataConverter(0d);
					hc.fromObject(value);
					double d = hc.DoubleVal;
					// Until a type is set explicitly, each assigned value decides the array's data
					// type.
					if (!m_explicitDataType) 
						_type = value.GetType();
					m_parent.m_cpdata.setArrayElementValue(m_arrayIndex,index, d);
				}
				m_parent.NotifyChanges();
			}
		}

		/// <summary>
		/// put data as double in the data array
		/// </summary>
		/// <param name="o"></param>
		/// <returns></returns>
		public bool CopyDataIn(object o)
		{ 
			// Null is accepted and clears the data; any other non-array throws.
			if (!(o is System.Array) && o != null) 
				throw new ArgumentException(C1Localizer.GetString("An array is required"));
			if (_isPointData)
			{
				PointF[] pdata = null; 
				if (o != null)
				{ // must be a PointF array now
					if (!(o is PointF[])) 
						throw new ArgumentException(C1Localizer.GetString("PointF array required"));
					pdata = (PointF[]) o;
				}
				m_parent.m_cpdata.setPointFData(pdata);
			}
			else if (o != null)
			{
				C1ChartDataConverter hc = new C1ChartDataConverter(o);
				m_parent.m_cpdata._setIndexedArray(m_arrayIndex, hc.DoubleValArray);
				// Without an explicit type, the element type of the incoming array becomes the
				// data type.
				if (!m_explicitDataType) 
					this._type = o.GetType().GetElementType();
			}
			else
			{
				m_parent.m_cpdata._setIndexedArray(m_arrayIndex,null);
			}
			m_parent.NotifyChanges();
			return true;
		}

		/// <summary>
		/// deliver the data, the type defined within the array 
		/// </summary>
		/// <returns></returns>
		public object CopyDataOut()
		{
			if (_isPointData)
			{
				return m_parent.m_cpdata.getPointFData();
			}
			double[] ar = m_parent.m_cpdata._getIndexedArray(m_arrayIndex);
			object ret = null;
			if (ar != null)
			{
				C1ChartDataConverter hc = new C1ChartDataConverter(ar);
				ret = hc.toObject(_type);
			}
			return ret;
		}

		/// <summary>
		/// destill a certain type of array out of a double array
		/// </summary>
		/// <param name="t"></param>
		/// <returns></returns>
		public object CopyDataOut(Type t)
		{
			if (_isPointData)
			{
				if (!t.Equals(typeof(PointF)) && !t.Equals(typeof(PointF[])))
					throw new ArgumentException(C1Localizer.GetString("PointF or PointF array type required"));
				return m_parent.m_cpdata.getPointFData();
			}
			// the common way ...
			double[] ar = m_parent.m_cpdata._getIndexedArray(m_arrayIndex);
			object ret = null;
			if (ar != null)
			{
				C1ChartDataConverter hc = new C1ChartDataConverter(ar);
				ret = hc.toObject(t);
			}
			return ret;
		}

		/// <summary>
		/// copy in PointD's, independent of the type ...
		/// </summary>
		/// <param name="pd"></param>
		/// <returns></returns>
		internal bool CopyDataInPD(PointD[] pd)
		{ 
			m_parent.m_cpdata.setPointDData(pd);
			return true;
		}

		/// <summary>
		/// get the PointD data
		/// </summary>
		/// <returns></returns>
		internal PointD[] CopyDataOutPD()
		{
			return m_parent.m_cpdata.getPointDData();
		}

		/// <summary>
		/// get the PointD data independent from the type
		/// </summary>
		/// <returns></returns>
		internal PointD[] CopyDataOutPDXSorted()
		{
			// Sorted points have their per-array holes replaced twice; the second pass changes
			// nothing more, since both holes are already the chart hole.
			return m_parent.m_cpdata.getPointDData(m_parent.m_cpdata.getXSortedPoints());
		}
			
		/// <summary>
		/// string representation
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			string s = DataType.ToString();
			int i = s.LastIndexOf('.');
			if (i >= 0)
				s = s.Substring(i + 1);
			return "Length=" + Length.ToString() + ";Type=" + s;
		}

		#endregion
    }
}
