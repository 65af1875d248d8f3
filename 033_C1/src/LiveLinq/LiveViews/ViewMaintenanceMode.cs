/*
 * Public choice of view maintenance: default, deferred or immediate.
 */
namespace C1.LiveLinq.LiveViews
{
	public enum ViewMaintenanceMode
	{
		Default, Deferred, Immediate
	}
}
