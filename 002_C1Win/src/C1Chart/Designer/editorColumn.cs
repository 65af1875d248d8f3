/*
 * Holds one editable column for the data dialog: its title, element type, data array, hole value,
 * and two callbacks supplied by the caller. One callback tests for holes and the other converts
 * values, so the dialog can check and convert cells without knowing chart types. One constructor
 * derives the element type from a given array. The other takes a type and starts with an empty
 * array.
 */
using System;

namespace C1.Win.C1Chart.Designer
{
	public class editorColumn
	{
		public delegate object Converter(object o, Type type);
		public delegate bool holeChecker(object o);

		private object m_dataArray;
		private object m_hole;
		private Type m_type;
		private holeChecker m_isHole;
		private Converter m_converter;
		private string m_title = "";

		public editorColumn(string title, object dataArray, object hole, holeChecker isHole, Converter cnv)
		{
			m_title = title;
			m_dataArray = dataArray;
			// The element type comes from the runtime array type; for example float[] gives float.
			m_type = m_dataArray.GetType();
			if (m_type.IsArray)
			{
				m_type = m_type.GetElementType();
			}
			else
			{
				throw(new Exception("DataEditor:  dataArray is not an array"));
			}
			m_isHole = isHole;
			m_hole = hole;
			m_converter = cnv;
		}
		public editorColumn(string title, Type type, object hole, holeChecker isHole, Converter cnv)
		{
			m_title = title;
			m_type = type;
			// An array type is accepted too; for example typeof(float[]) becomes float.
			if (m_type.IsArray)
			{
				m_type = m_type.GetElementType();
			}
			m_dataArray = Array.CreateInstance(m_type, 0);
			m_isHole = isHole;
			m_hole = hole;
			m_converter = cnv;
		}

		internal string Title
		{
			get { return m_title; }
		}
		internal Type DataType
		{
			get { return m_type; }
		}
		internal object Hole
		{
			get { return m_hole; }
			set { m_hole = value; }
		}
		internal bool IsHole(object value)
		{
			return m_isHole(value);
		}
		/// <summary>
		/// The setter does not check that the new array matches DataType.
		/// </summary>
		public Array DataArray
		{
			get { return (Array)m_dataArray; }
			set { m_dataArray = value; }
		}
		internal object Convert(object o, Type type)
		{
			return m_converter(o, type);
		}
	}
}
