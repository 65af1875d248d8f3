/// <summary>
/// Holds a fixed version string as an internal constant.
/// </summary>
internal class VersionInfo {
    // Fields
    internal const string Version = "20141.391";
}
