/*
 * Adds per-item start and stop listening; being contravariant, a base-type listener serves derived
 * items.
 */
using SmartAssembly.Attributes;

namespace C1.LiveLinq.Listeners
{
    [DoNotObfuscateType]
	internal interface IListener<in T> : IListener
	{
		void StartListening(T item);

		void StopListening(T item);
	}
}
