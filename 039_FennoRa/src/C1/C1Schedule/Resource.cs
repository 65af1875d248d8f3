using System;

namespace C1.C1Schedule
{
	/// <summary>
	/// Represents a resource an appointment uses (a room, a device, ...).
	/// </summary>
	public class Resource : BaseObject
	{
		/// <summary>
		/// Creates a resource with the specified integer key.
		/// </summary>
		public Resource(int key) : this()
		{
			this.SetIndex(key);
		}

		/// <summary>
		/// Creates a resource with the specified identifier.
		/// </summary>
		public Resource(Guid key) : this()
		{
			this.SetId(key);
		}

		/// <summary>
		/// Creates an empty resource.
		/// </summary>
		public Resource()
		{
		}

		/// <summary>
		/// Creates a resource with the specified text.
		/// </summary>
		public Resource(string text) : base(text)
		{
		}
	}

	/// <summary>
	/// The resources of a schedule.
	/// </summary>
	public class ResourceCollection : BaseCollection<Resource>
	{
		/// <summary>
		/// Creates an empty collection.
		/// </summary>
		public ResourceCollection() : this(null)
		{
		}

		internal ResourceCollection(object owner) : base(owner)
		{
		}
	}

	/// <summary>
	/// A list of references to <see cref="Resource"/> objects of a <see cref="ResourceCollection"/>.
	/// </summary>
	public class ResourceList : BaseList<Resource>
	{
		internal ResourceList(ResourceCollection owner) : base(owner)
		{
		}

		internal ResourceList(ResourceList list) : base(list)
		{
		}
	}
}
