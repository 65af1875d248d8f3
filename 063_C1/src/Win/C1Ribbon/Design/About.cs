using C1.Util.Licensing;

namespace C1.Win.C1Ribbon.Design
{
	/// <summary>
	/// The "About" smart-tag action of the ribbon and status-bar designers.
	/// </summary>
	internal static class About
	{
		/// <summary>
		/// Shows the product's about box with its version and design-time licence state.
		/// </summary>
		internal static void ShowAboutForm(object component)
		{
			ProviderInfo.ShowAboutBox(component);
		}
	}
}
