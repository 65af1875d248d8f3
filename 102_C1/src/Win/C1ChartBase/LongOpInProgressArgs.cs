using System;

namespace C1.Win.C1ChartBase
{
	/// <summary>
	/// Arguments for long operation in progress support.
	/// </summary>
	public class LongOpInProgressArgs : EventArgs
	{
		/// <summary>
		/// Set by a handler to ask the running operation to stop.
		/// </summary>
		public bool CancelIfPossible = false;
	}
}
