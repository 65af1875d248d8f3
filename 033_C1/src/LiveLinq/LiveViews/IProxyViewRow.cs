/*
 * Row standing in for another, exposing the real ViewRow behind it.
 */
namespace C1.LiveLinq.LiveViews
{
	internal interface IProxyViewRow
	{
		ViewRow Real
		{ get; }
	}
}
