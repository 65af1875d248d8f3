namespace C1.Win.C1ChartBase
{
	using System.Drawing;
	using System.Drawing.Printing;
	using C1.Win.C1Chart;

	/// <summary>
	/// The baseChartAnnotation class is an internal class used as a base class for both the ChartAnnotation
	/// and ChartRadial Annotation classes.  It handles, the shared logic and all property
	/// bag access.  The two derived classes then wrap makeing specific modifications to some
	/// of the properties as needed.
	/// </summary>
	public class baseChartAnnotation
	{
		/// <summary>
		/// Base for both annotation kinds; the derived classes wrap these properties.
		/// </summary>
		public baseChartAnnotation()
		{
		}
		
		/// <summary>
		/// Sets or gets the angle to draw the annotation text in degrees.
		/// </summary>
		public int AnnotationRotation
		{
			// Write-only rotation in degrees.
			set{}
		}

		/// <summary>
		/// Virtual so that derived annotations can change how the format is applied.
		/// </summary>
		public virtual AnnotationFormatEnum AnnoFormat
		{
			set{}
		}
		/// <summary>
		/// Virtual and write-only.
		/// </summary>
		public virtual string AnnoFormatString
		{
			set{}
		}

		/// <summary>
		/// Sets and gets the legacy placement enum value
		/// </summary>
		public virtual string DefaultAnnoFormatString
		{
			// Write-only. The summary speaks of a placement enum, but the type is a string.
			set {}
		}

		#region Used internally for layout and drawing
		///<summary>This value is initialized only during render, as the last
		/// step in the layout process, after all translations are completed</summary>
		public struct baseAnnoTextRectData
		{
			/// <summary>
			/// The arguments are not stored, and a struct constructor can't be overridden.
			/// </summary>
			public baseAnnoTextRectData(bool valid, PointF ptData, RectangleF rectClient)
			{
			}

			/// <summary>
			/// Free resournces used, must be called before setting Position interface to null.
			/// </summary>
			public void Dispose()
			{
			}
		};
		#endregion
	}
}
