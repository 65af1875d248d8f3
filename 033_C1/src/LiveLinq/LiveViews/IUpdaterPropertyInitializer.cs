/*
 * Receives an array of UpdaterProperty values to initialize its implementer.
 */
namespace C1.LiveLinq.LiveViews
{
	internal interface IUpdaterPropertyInitializer
	{
		void Init(UpdaterProperty[] properties);
	}
}
