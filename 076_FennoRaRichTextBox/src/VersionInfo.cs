/// <summary>
/// Holds the assembly's build version string as an internal constant.
/// </summary>
internal class VersionInfo
{
	internal const string Version = "20141.391";

	public VersionInfo()
	{
	}
}
