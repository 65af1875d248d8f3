/// <summary>
/// Holds a build identifier string as a compile-time constant, visible only within this assembly.
/// </summary>
class VersionInfo
{
	internal const string Version = "20141.391";
}
