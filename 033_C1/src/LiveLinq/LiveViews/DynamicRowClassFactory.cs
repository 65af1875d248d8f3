/*
 * Delegate that builds a DynamicRowClass for a given item Type.
 */
using System;

namespace C1.LiveLinq.LiveViews
{
	internal delegate DynamicRowClass DynamicRowClassFactory(Type itemType);
}
