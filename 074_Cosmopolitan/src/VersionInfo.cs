/// <summary>
/// Holds one version string as an internal constant, visible only within this assembly.
/// </summary>
internal class VersionInfo
{
    internal const string Version = "20141.391";
}
