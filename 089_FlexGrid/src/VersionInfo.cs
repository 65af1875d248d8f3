/// <summary>
/// Holds a version string as a constant visible only inside this assembly.
/// </summary>
internal class VersionInfo
{
    internal const string Version = "20141.391";
}
