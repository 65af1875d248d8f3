/*
 * Supplies a PropertyPath from its implementer through GetPath.
 */
namespace C1.LiveLinq
{
	internal interface IPropertyPathProvider
	{
		PropertyPath GetPath();
	}
}
