/*
 * Copies the Axis references of an axes collection into its own list, in enumeration order, and
 * reads them back by integer index.
 */
using System.Collections;

namespace C1.Win.C1Chart
{
	internal class AxesCollectionForSerialization : CollectionBase
	{
        public AxesCollectionForSerialization()
        {
        }

		public AxesCollectionForSerialization(AxesCollection axes)
		{
			foreach (Axis c in axes)
			{
				this.InnerList.Add(c);
			}
		}

		public Axis this[int index]	
		{
			get
			{
				return (Axis)(InnerList[index]);
			}
		}
	}
}
