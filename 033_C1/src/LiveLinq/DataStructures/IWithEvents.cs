/*
 * Exposes a settable default for whether an implementer raises its events.
 */
namespace C1.LiveLinq.DataStructures
{
	internal interface IWithEvents
	{
		bool DefaultRaiseEvents
		{ get; set; }
	}
}
