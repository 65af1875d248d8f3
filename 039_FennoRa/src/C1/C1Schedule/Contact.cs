using System;

namespace C1.C1Schedule
{
	/// <summary>
	/// Use the <see cref="Contact"/> class to represent a logical group (or group) for appointments.
	/// </summary>
	public class Contact : BaseObject
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Contact"/> for with a numeric key.
		/// </summary>
		/// <param name="key">An <see cref="Int32"/> value to initialize the <see cref="BaseObject.Key"/> property.</param>
		public Contact(int key) : this()
		{
			// The int key becomes the object's index.
			this.SetIndex(key);
		}

		/// <summary>
		/// Initializes a new instance of a <see cref="Contact"/> class for with a unique key.
		/// </summary>
		/// <param name="key">A <see cref="Guid"/> value to initialize the <see cref="BaseObject.Key"/> property.</param>
		public Contact(Guid key) : this()
		{
			// The Guid key becomes the object's Id.
			this.SetId(key);
		}
		/// <summary>
		/// Initializes an instance of a <see cref="Contact"/> class.
		/// </summary>
		public Contact()
		{
		}
	}

	/// <summary>
	/// Represents a collection of <see cref="Contact"/> objects.
	/// </summary>
	public class ContactCollection : BaseCollection<Contact>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ContactCollection"/> class.
		/// </summary>
		public ContactCollection() : this(null)
		{
		}
		/// <summary>
		/// Unlike CategoryCollection, this passes the owner on to the base class and loads no
		/// default items, so a new collection is empty.
		/// </summary>
		internal ContactCollection(object owner) : base(owner)
		{
		}
	}
}
