/// <summary>
/// Provides the assembly version.
/// </summary>
internal class VersionInfo
{
    /// <summary>
    /// Gets the assembly version string.
    /// </summary>
    internal const string Version = "20132.353";
}
