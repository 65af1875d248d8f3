using System.Collections.ObjectModel;
using System.Linq;

namespace FennoRa.Data.RiaServices
{
	/// <summary>
	/// Represents collection of <see cref="RiaViewSource"/> objects.
	/// </summary>
	public class RiaViewSourceCollection : ObservableCollection<RiaViewSource>
	{
		/// <summary>
		/// Gets the element with the specified name.
		/// </summary>
		/// <value>
		/// The element with the specified name.
		/// </value>
		public RiaViewSource this[string name]
		{
			get
			{
				// The first match wins, and the comparison ignores case in the invariant culture;
				// null means no view source has that name.
				return this.FirstOrDefault(x => string.Compare(x.Name, name, System.StringComparison.InvariantCultureIgnoreCase) == 0);
			}
		}
	}
}
