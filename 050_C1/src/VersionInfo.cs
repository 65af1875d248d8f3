/// <summary>
/// Holds the version string as a compile-time constant for internal use.
/// </summary>
internal class VersionInfo {
#pragma warning disable CS0414
    internal const string Version = "20132.353";
#pragma warning restore CS0414
}
