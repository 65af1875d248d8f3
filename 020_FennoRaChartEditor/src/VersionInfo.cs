/// <summary>
/// Holds a version string as an internal constant for the assembly.
/// </summary>
internal class VersionInfo {
internal const string Version = "20141.391";
public VersionInfo() { }
}
