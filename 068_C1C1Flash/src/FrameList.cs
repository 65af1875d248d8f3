using System;
using System.Collections;

namespace C1.C1Flash
{
	/// <summary>
	/// A strong-typed collection of FFrame objects.
	/// </summary>
	internal class FrameList : CollectionBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FrameList"/> class.
		/// </summary>
		public FrameList()
		{
		}

		/// <summary>
		/// Adds an object to the end of the collection.
		/// </summary>
		/// <param name="frame">The FFrame object to be added to the end of the collection. The value can be a null reference (Nothing in Visual Basic)</param>
		public void Add(FFrame frame)
		{
			// CollectionBase accepts null, so a null frame can be stored and read back.
			List.Add(frame);
		}

		/// <summary>
		/// Removes the first occurrence of a specific object from the collection.
		/// </summary>
		/// <param name="frame">The FFrame object to remove from the collection.</param>
		public void Remove(FFrame frame)
		{
			// Removes the first match only; a frame not in the list is ignored.
			List.Remove(frame);
		}

		/// <summary>
		/// Gets or sets the element at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the element to get or set.</param>
		/// <value>
		/// The element at the specified index.
		/// </value>
		public FFrame this[int index]
		{
			get
			{
				return (FFrame)List[index];
			}
			set
			{
				// No type check on set beyond the FFrame parameter; null is allowed.
				List[index] = value;
			}
		}

		/// <summary>
		/// Searches for the specified object and returns the zero-based index of the first occurrence
		/// within the entire collection.
		/// </summary>
		/// <param name="frame">The object to locate in the collection. The value can be a null reference (Nothing in Visual Basic).</param>
		/// <returns>
		/// The zero-based index of the first occurrence of value within the entire collection, if found; otherwise, -1.
		/// </returns>
		public int IndexOf(FFrame frame)
		{
			// Returns -1 when the frame is absent.
			return List.IndexOf(frame);
		}
	}
}
