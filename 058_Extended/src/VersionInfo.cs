using System;

/// <summary>
/// Class to get information about current version of the FennoRa.Chart.Extended.dll.
/// </summary>
internal class VersionInfo
{
	/// <summary>
	/// Kept internal, so it is visible only within this assembly.
	/// </summary>
	internal const string Version = "20141.391";
}
