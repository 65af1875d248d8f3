using System.Collections.ObjectModel;

namespace FennoRa.Schedule
{
	/// <summary>
	/// Encapsulates a collection of <see cref="VisualIntervalGroupDescription" /> objects that are used in the <see cref="C1Scheduler.VisualIntervalGroupDescriptions" /> property.
	/// </summary>
	public class IntervalGroupDescriptionCollection : ObservableCollection<VisualIntervalGroupDescription>
	{
		/// <summary>
		/// Initializes a new instance of the IntervalGroupDescriptionCollection class.
		/// </summary>
		public IntervalGroupDescriptionCollection()
			: base()
		{
		}
	}//IntervalGroupDescriptionCollection
}
