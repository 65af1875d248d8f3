using Microsoft.Windows.Design.PropertyEditing;


namespace FennoRa.Design.Common
{
	/// <summary>
	/// Implements a factory to create a new instance of the <see cref="System.DateTime" /> type.
	/// </summary>
	public class DateTimeFactory : NewItemFactory
	{
		/// <summary>
		/// Create a new instance of the <see cref="System.DateTime" /> type.
		/// </summary>
		/// <param name="type">The type to instantiate.</param>
		/// <returns>The current date.</returns>
		public override object CreateInstance(System.Type type)
		{
			// Gives the current date with the time at midnight, so new values never carry the time
			// of creation.
			return System.DateTime.Today;
		}
	}
}
