/*
 * Copies an AxesCollection's axes into a separate list, in the same order, and allows read access
 * by index.
 */
namespace C1.Win.C1Chart
{
	using System.Collections;

	internal class AxesCollectionForSerialization: CollectionBase
	{
		public AxesCollectionForSerialization () 
		{
		}
		public AxesCollectionForSerialization (AxesCollection axes)
		{
			foreach (Axis axis in axes)
				InnerList.Add (axis);
		}

		public Axis this [int index] 
		{
			get 
			{
				return (Axis) InnerList [index];
			}
		}
	}
}
