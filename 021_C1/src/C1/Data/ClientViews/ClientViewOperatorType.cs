namespace C1.Data.ClientViews
{
	/// <summary>
	/// The kind of operation performed by a client view operator.
	/// </summary>
	internal enum ClientViewOperatorType
	{
		/// <summary>
		/// Values are explicit; code may depend on the numbers.
		/// </summary>
		BaseData = 0,
		Filter = 1,
		Predicate = 2,
		Include = 3,
		Paging = 4,
		ProgressiveLoading = 5
	}
}
