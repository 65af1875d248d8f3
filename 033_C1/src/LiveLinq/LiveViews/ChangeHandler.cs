/*
 * Callback that receives a sender and change data of a generic type.
 */
namespace C1.LiveLinq.LiveViews
{
	internal delegate void ChangeHandler<TEventData>(object sender, TEventData change);
}
