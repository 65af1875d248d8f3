/*
 * Supplies an ItemFactory for the type given as the generic argument.
 */
using SmartAssembly.Attributes;

namespace C1.LiveLinq
{
	[DoNotObfuscateType, DoNotPruneType]
	internal interface IItemFactoryProvider
	{
		ItemFactory<T> Provide<T>();
	}
}
