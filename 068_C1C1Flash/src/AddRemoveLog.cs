/*
 * Pairs a place tag with a remove tag and an original depth, and orders such records by ascending
 * original depth; comparing with any object that is not an AddRemoveLog throws.
 */
using System;
using C1.C1Flash.Base;

namespace C1.C1Flash
{
	internal class AddRemoveLog : IComparable
	{
		internal CTPlaceObject2 place;
		internal CTRemoveObject remove;
		internal int originalDepth;

		/// <summary>
		/// Negative when this record's depth is lower, zero when equal, positive when higher.
		/// </summary>
		public int CompareTo(object obj)
		{
			AddRemoveLog other = obj as AddRemoveLog;
			if (other == null)
			{
				throw new Exception(C1.Util.Localization.C1Localizer.GetString("Comparation on AddRemoveLog failed"));
			}
			return originalDepth - other.originalDepth;
		}
	}
}
