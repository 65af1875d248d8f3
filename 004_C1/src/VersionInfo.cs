/// <summary>
/// Assembly version information
/// </summary>
internal class VersionInfo
{
    /// <summary>
    /// As a const, this value is copied into referencing assemblies at compile time.
    /// </summary>
    internal const string Version = "20132.353";
}
