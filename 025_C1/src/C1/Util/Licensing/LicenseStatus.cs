/*
 * Lists the three states the internal licensing code can report.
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
