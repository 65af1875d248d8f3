/// <summary>
/// Holds one internal constant version string, visible only within its assembly.
/// </summary>
internal class VersionInfo
{
    internal const string Version = "20141.391";
}
