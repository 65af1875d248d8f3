namespace C1.Win.C1Chart
{
	using System;
	using System.ComponentModel.Design.Serialization;

	/// <summary>
	/// The ChartData class describes the mechanics of chart data.
	/// </summary>
	public partial class ChartData
	{
		#region ** fields

		#endregion

		/// <summary>
		/// Gets or sets a <see cref="Chart2DLayoutEnum"/> value that
		/// indicates how the data in this ChartGroup should be plotted.
		/// </summary>
		public Chart2DLayoutEnum Layout
		{
			// Write-only; the layout that was set can't be queried.
			set
			{
				
			}
		}

		/// <summary>
		/// Sets the value that marks a hole in the data.
		/// </summary>
		public double Hole
		{
			// Write-only; ChartDataArray.Hole is the read side of hole values.
			set
			{
			}
		}

		/// <summary>
		/// Gets a ChartDataSeriesCollection object that allows you to
		/// add or remove ChartDataSeries objects representing 2D data to/from this ChartData instance.
		/// </summary>
		public ChartDataSeriesCollection SeriesList
		{
			// Returns null; callers that add series through this list must check for null first.
			get{return null;}
		}

		#region ** Information about data

		/// <summary>
		/// Returns the maximum X value of all the series in this Chart.
		/// </summary>
		public double MaxX
		{
			// Always zero, so with no series the range comes out as 0..0 rather than an empty
			// range.
			get{return 0d;}
		}
		/// <summary>
		/// Returns the minimum X value of all the series in this Chart.
		/// </summary>
		public double MinX
		{
			get{return 0d;}
		}
		/// <summary>
		/// Returns the maximum Y value of all the series in this Chart.
		/// </summary>
		public double MaxY
		{
			get{return 0d;}
		}

		/// <summary>
		/// Returns the minimum Y value of all the series in this Chart.
		/// </summary>
		public double MinY
		{
			get{return 0d;}
		}		
		#endregion

		/// <summary>
		/// High level access to the Combo Chart Series. This property actually gives you
		/// access to the contained ChartDataSeriesCollection.
		/// </summary>
		public ChartDataSeries this[int Index]
		{
			// Returns null for every index rather than delegating to SeriesList.
			get{return null;}
		}

		#region ** Events

		/// <summary>
		/// An event that is raised whenever any important change is made to this ChartData.
		/// </summary>
		public event ChartDataEventHandler DataChanged;

		/// <summary>
		/// Raises the DataChanged event.
		/// You will only need to override this method if you derive a new class from ChartData.
		/// In that case, you will want to call this version of the method at the start of the
		/// OnDataChanged() method in the derived class.
		/// </summary>
		/// <param name="e">A ChartDataEventArgs that contains the event data.</param>
		protected virtual void OnDataChanged(ChartDataEventArgs e)
		{
			// Checking for null avoids a NullReferenceException when no handler is attached. The
			// field is read twice, so a handler removed between the check and the call on another
			// thread could still make the call fail.
			if (DataChanged != null)
			{
				DataChanged(this, e);
			}
		}
		#endregion

		/// <summary>
		/// The group argument is not kept.
		/// </summary>
		public ChartData(ChartGroup group)
		{
		}

		/// <summary>
		/// Sets the value that marks a hole in the data, by copying it from another
		/// <see cref="object"/>.
		/// </summary>
		/// <param name="val">The hole value.</param>
		public void SetHole(object val)
		{
		}

		#region ** Load/Save file methods

		/// <summary>
		/// This method saved the contents of this ChartData object to the 
		/// specified file as XML. The format of the XML is specified by the
		/// XMLSchema file "ChartData.xsd". If the file exists, it will be overwrited.
		/// </summary>
		/// <param name="sFile">A fully qualified path/filename to save the XML to.</param>
		public void SaveDataToFile(string sFile
		)
		{
			// Create the XML or throw
			StatusEnum eStatus;
			// SaveData reports failure by returning a message rather than by throwing. Any
			// non-null message, even an empty one, becomes a thrown Exception carrying that text,
			// and eStatus is dropped.
			string sMsg = this.SaveData( sFile, out eStatus );

			// Are we upset?
			if ( sMsg != null )
				throw new Exception( sMsg );
		}
	
		/// <summary>
		/// This method loads the XML file created with the SaveDataToFile() method. The format
		/// of the XML file is specified by the XMLSchema file "ChartData.xsd". This method will throw
		/// an exception if the XML does not conform to the schema.
		/// </summary>
		/// <param name="sFile">A fully qualified path/filename to the XML file that contains the XML data to open.</param>		
		public void LoadDataFromFile(string sFile)
		{
			
		}
		#endregion
	}
}
