using System;

/// <summary>
/// Describes version information for the current release.
/// </summary>
internal class VersionInfo
{
	/// <summary>
	/// Version string of the current release.
	/// </summary>
	internal const string Version = "20132.353";
}
