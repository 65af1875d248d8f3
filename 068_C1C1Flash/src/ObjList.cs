/*
 * Typed list of FObj items tied to the FFrame that owns it; add, remove and indexing all go
 * through CollectionBase's inner list.
 */
using System.Collections;
using C1.C1Flash.Base;

namespace C1.C1Flash
{
	internal class ObjList : CollectionBase
	{
		internal FFrame _owner;

		public ObjList(FFrame owner)
		{
			_owner = owner;
		}
		public void Add(FObj obj)
		{
			List.Add(obj);
		}

		public void Remove(FObj obj)
		{
			List.Remove(obj);
		}

		public FObj this[int index]
		{
			get
			{
				// Casts on read, so an item that is not an FObj, placed through the base list,
				// would throw here.
				return (FObj)List[index];
			}
			set
			{
				List[index] = value;
			}
		}
	}
}
