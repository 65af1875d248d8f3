/// <summary>
/// Holds the assembly's version string as an internal constant for reference.
/// </summary>
internal class VersionInfo
{
    internal const string Version = "20141.391";
}
