/*
 * Base listener contract whose only member clears the listener.
 */
using SmartAssembly.Attributes;

namespace C1.LiveLinq.Listeners
{
	[DoNotObfuscateType]
	internal interface IListener
	{
		void Clear();
	}
}
