/// <summary>
/// Holds a version string as an internal compile-time constant.
/// </summary>
internal class VersionInfo
{
	internal const string Version = "20141.391";
}
