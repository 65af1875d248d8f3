/*
 * Produces an item, returned as object, when Create is called.
 */
namespace C1.LiveLinq
{
	internal interface IItemFactory
	{
		object Create();
	}
}
