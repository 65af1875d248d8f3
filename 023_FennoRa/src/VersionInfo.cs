/// <summary>
/// Exposes one compile-time version string constant to code within the assembly.
/// </summary>
internal class VersionInfo
{
	internal const string Version = "20141.391";
}
