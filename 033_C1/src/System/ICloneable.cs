/*
 * Clone contract returning a copy as an untyped object.
 */
using SmartAssembly.Attributes;

namespace System
{
    [DoNotObfuscateType, DoNotPruneType]
	internal interface ICloneable
	{
		object Clone();
	}
}
