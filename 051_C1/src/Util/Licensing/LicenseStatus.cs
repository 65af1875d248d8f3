/*
 * Lists license states; Valid is member zero and the default value.
 */
namespace C1.Util.Licensing
{
	internal enum LicenseStatus
	{
		Valid,
		Expired,
		Unlicensed
	}
}
