/*
 * Pool item that reports whether it is free and raises an event when that changes.
 */
namespace C1.LiveLinq.Threading
{
	internal interface IPoolItem
	{
		event System.EventHandler IsFreeChanged;

		bool IsFree
		{ get; }
	}
}
