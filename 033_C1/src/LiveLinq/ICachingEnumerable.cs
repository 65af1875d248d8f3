/*
 * Extends ICollection with a call that invalidates the implementer's cache.
 */
using System.Collections;
using System.Collections.Generic;

namespace C1.LiveLinq
{
	internal interface ICachingEnumerable<T> : ICollection<T>, IEnumerable<T>, IEnumerable
	{
		void InvalidateCache();
	}
}
