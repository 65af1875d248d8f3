using System.Collections.ObjectModel;

namespace FennoRa.Schedule
{
	/// <summary>
	/// Encapsulates a collection of <see cref="GroupStyle" />  objects that are used in the <see cref="C1Scheduler.VisualIntervalGroupStyles" /> property.
	/// </summary>
	public class IntervalGroupStyleCollection : ObservableCollection<GroupStyle>
	{
		/// <summary>
		/// Initializes a new instance of the IntervalGroupStyleCollection class.
		/// </summary>
		public IntervalGroupStyleCollection()
			: base()
		{
		}
	}//IntervalGroupStyleCollection
}
