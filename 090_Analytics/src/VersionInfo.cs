/// <summary>
/// Holds the build version as a compile-time constant string.
/// </summary>
internal class VersionInfo
{
    internal const string Version = "20141.391";
}
