/*
 * Exposes the element Type that its implementer reports.
 */
using System;

namespace C1.LiveLinq.Metadata
{
	internal interface IElementTypeProvider
	{
		Type ElementType
		{ get; }
	}
}
