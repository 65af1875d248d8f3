/*
 * Kinds of node change: add, name, value, remove and reset.
 */
namespace C1.LiveLinq.LiveViews.Xml
{
	internal enum NodeChangeType
	{
		Add,
		Name,
		Value,
		Remove,
		Reset
	}
}
