/*
 * Delegate that returns a PropertyDescriptorCollection on demand, with no arguments.
 */
namespace C1.LiveLinq.Metadata
{
	internal delegate PropertyDescriptorCollection CustomPropertyCollectionSource();
}
