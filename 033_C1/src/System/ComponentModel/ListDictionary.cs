/*
 * Declares ListDictionary as a plain Dictionary with object keys and values.
 */
using System.Collections.Generic;

namespace System.ComponentModel
{
	class ListDictionary : Dictionary<object, object>
	{
		public ListDictionary()
		{
		}
	}
}
