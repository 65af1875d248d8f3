/*
 * Lists three license states numbered 0 to 2, with Valid as zero.
 */
namespace C1.Util.Licensing
{
    internal enum LicenseStatus
    {
        Valid = 0,
        Expired = 1,
        Unlicensed = 2,
    }
}
