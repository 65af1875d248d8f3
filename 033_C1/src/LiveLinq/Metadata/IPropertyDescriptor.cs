/*
 * Property descriptor extension: whether it is public, plus listener creation.
 */
using C1.LiveLinq.Listeners;

namespace C1.LiveLinq.Metadata
{
	internal interface IPropertyDescriptor
	{
		bool IsPublic
		{ get; }

		PropertyChangeListener<object> CreateListener();
	}
}
