/*
 * A tree node that pairs a RiaEntityProperty with child nodes keyed by property, so nested
 * property paths form a tree.
 */
using System.Collections.Generic;

namespace FennoRa.Data.RiaServices
{
	class IncludedProperty
	{
		public readonly RiaEntityProperty ClientProperty;
		public readonly Dictionary<RiaEntityProperty, IncludedProperty> Children;
		public IncludedProperty(RiaEntityProperty property)
		{
			ClientProperty = property;
			Children = new Dictionary<RiaEntityProperty, IncludedProperty>();
		}
	}
}
