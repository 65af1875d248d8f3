namespace C1.C1Schedule
{
	/// <summary>
	/// Represents a list of contacts.
	/// </summary>
	public class ContactList : BaseList<Contact>
	{
		#region ctors
		internal ContactList(ContactCollection owner)
			: base(owner)
		{
		}
		internal ContactList(ContactList list)
			: base(list)
		{
		}
		#endregion

		#region object model
		/// <summary>
		/// Gets the ContactCollection that owns the list.
		/// </summary>
		internal new ContactCollection Owner
		{
			get
			{
				// Casting through object narrows the base owner; an owner of any other type throws
				// InvalidCastException.
				return (ContactCollection)(object)base.Owner;
			}
		}
		#endregion
	}
}
