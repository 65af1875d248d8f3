namespace C1.Win.C1Chart
{
	using System;
	using System.ComponentModel.Design.Serialization;

	/// <summary>
	/// The ChartDataArray class contains specific data arrays to be charted.
	/// </summary>
	public class ChartDataArray
	{

		/// <summary>
		/// Per the Length remarks, this has to be set before Length.
		/// </summary>
		public Type DataType
		{
			set
			{
			}

		}
		
		/// <summary>
		/// Gets or sets the number of items in the data array
		/// </summary>
		/// <remarks>
		/// In order to use this, you must have first set the DataType
		/// </remarks>
		public int Length
		{
			// The remarks require DataType to be set first; setting Length before it breaks that
			// order.
			set{}
			
		}

		/// <summary>
		/// Gets the hole-value. This value is excluded from calculations.
		/// </summary>
		public object Hole { 
			// Always null, so a comparison against Hole never matches a real numeric value.
			get {return null;} 
		}

		/// <summary>
		/// Gets or sets the object at the specified index
		/// </summary>
		public object this[int Index]
		{
			// Set-only indexer; the stored value can't be read back through it.
			set{}

		}

		/// <summary>
		/// Parameterless so that the array can be created before its DataType is known.
		/// </summary>
		public ChartDataArray()
		{
		}
	}
}
