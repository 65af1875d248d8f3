/*
 * A row property's ordinal, read-only state, item and updater properties, update mode, and
 * cloning.
 */
namespace C1.LiveLinq.LiveViews
{
	internal interface IViewRowProperty
	{
		int Ordinal
		{ get; set; }

		PropertyDescriptor ItemProperty
		{ get; }

		bool IsReadOnly
		{ get; }

		UpdaterProperty UpdaterProperty
		{ get; }

		bool ImmediateUpdate
		{ get; set; }

		IViewRowProperty Clone(bool readOnly);
	}
}
