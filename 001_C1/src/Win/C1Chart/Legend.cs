namespace C1.Win.C1Chart
{
	using System.Drawing;
	using System.Drawing.Drawing2D;

	/// <summary>
	/// The Legend class is used to define the legend for C1Chart.
	/// </summary>
	public class Legend
	{
		/// <summary>
		/// Gets or sets a <see cref="CompassEnum"/> that defines where the legend is positioned within the control      
		/// </summary>
		public CompassEnum Compass
		{
			// Write-only; it works together with Location and Size.
			set{}
		}

		/// <summary>
		/// Gets or sets the position of the chart legend.
		/// </summary>		
		/// <seealso cref="Compass"/>		
		/// <seealso cref="Size"/>		
		public Point Location
		{
			// Write-only. ResetLocation returns it to its flag value, which makes LocationDefault
			// apply.
			set{}
		}

		/// <summary>
		/// Gets or sets the size of the chart legend.
		/// </summary>
		/// <seealso cref="Compass"/>		
		/// <seealso cref="Location"/>		
		public Size Size
		{
			// Write-only. ResetSize returns it to its flag value, which makes SizeDefault apply.
			set{}
		}

		/// <summary>
		/// Gets or sets the location of the legend for this <see cref="C1Chart"/> if the <see cref="Location"/> property has not been set.
		/// </summary>
		public Point LocationDefault
		{
			// Used only while Location is unset, according to the summary.
			set {}
		}

		/// <summary>
		/// Gets or sets the size of the legend for this <see cref="C1Chart"/> if the <see cref="Size"/> property has not been set.
		/// </summary>
		public Size SizeDefault
		{
			// Used only while Size is unset, according to the summary.
			set {}
		}

		/// <summary>
		/// Gets or sets a <see cref="string"/> containing text that is displayed on the Legend's heading.
		/// </summary>
		public string Text
		{
			// Write-only heading text.
			set{}
		}

		/// <summary>
		/// Gets a <see cref="Style"/> object that provides access to the <see cref="Style"/>
		/// attributes for this object.
		/// </summary>
		/// <remarks>
		/// <para>Styles are not part of the GDI+ model. They are specific to <b>C1.Win.C1Chart</b>, and they provide a convenient way to group style attributes and manage them as a whole.</para>
		/// <para>Each <see cref="C1Chart"/> has several well-known styles. When you change the style attributes, the corresponding elements change appearance automatically.</para>
		/// <para>For example, to change the background color of the control,
		/// you would specify new style attributes for the default style:</para>
		/// <para>[Visual Basic]</para>
		/// <para>C1Chart1.ChartGroups.Group0.ChartArea.Style.BackColor = Color.WhiteSmoke</para>
		/// <para>Custom styles allow you to create named styles that you can 
		/// apply to multiple elements. For example, if you have many elements that 
		/// need to have background colors and font colors in red, you can create a
		/// style with red background and fore color attributes, add it to the
		/// style collection, and assign that style to the elements that need to use
		/// it.</para>
		/// </remarks>
		public Style Style
		{
			// Always null, so the Style example in the remarks would throw NullReferenceException
			// here.
			get {return null;}		
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Legend"/> is visible at runtime.
		/// </summary>
		public bool Visible
		{
			// Write-only.
			set {}
		}
				
		/// <summary>
		/// Gets or sets a <see cref="LegendOrientationEnum"/> describing the orientation of the legend.
		/// </summary>
		public LegendOrientationEnum Orientation
		{
			// Write-only.
			set
			{
			}
		}

		/// <summary>
		/// Resets the <see cref="Location"/> to its "flag value".
		/// And then resets the LocationDefault
		/// </summary>
		public void ResetLocation()
		{
		}

		/// <summary>
		/// Resets the <see cref="Size"/> to its "flag value".
		/// And then resets the SizeDefault
		/// </summary>
		public void ResetSize()
		{
		}
		
		/// <summary>
		/// Resets the <see cref="LocationDefault"/> to its "flag value".
		/// </summary>
		public void ResetLocationDefault()
		{
		}

		/// <summary>
		/// Resets the <see cref="SizeDefault"/> to its "flag value".
		/// </summary>
		public void ResetSizeDefault()
		{
		}

		/// <summary>
		/// Resets the Style to the base attributes
		/// </summary>
		public void ResetStyle()
		{
		}

		/// <summary>
		/// Creates a legend with no chart attached.
		/// </summary>
		public Legend()
		{
		}
	}
}
