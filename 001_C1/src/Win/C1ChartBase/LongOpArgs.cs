namespace C1.Win.C1ChartBase
{
	/// <summary>
	/// Represents a method that will handle the events triggered during a long operation. 
	/// </summary>
	public delegate void LongOpInProgressHandler(object sender, LongOpInProgressArgs e);
}
