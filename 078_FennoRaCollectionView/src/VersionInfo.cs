/// <summary>
/// Holds a single internal constant giving the version as a string.
/// </summary>
internal class VersionInfo
{
    internal const string Version = "20141.391";

}
