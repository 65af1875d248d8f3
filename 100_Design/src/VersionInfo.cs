/// <summary>
/// Holds a version string as a constant for internal code.
/// </summary>
internal static class VersionInfo
{
	internal const string Version = "20141.263";
}
