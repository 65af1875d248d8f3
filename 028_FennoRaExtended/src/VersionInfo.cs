using System;

/// <summary>
/// Indicates the version of the C1 controls.
/// </summary>
internal class VersionInfo
{
	/// <summary>
	/// Being a const, this value is compiled into every place that uses it, so those places must be
	/// rebuilt to pick up a change.
	/// </summary>
	internal const string Version = "20141.391";
}
