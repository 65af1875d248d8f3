/// <summary>
/// Holds the suite version as a compile-time constant string; the parameterless constructor does
/// nothing.
/// </summary>
internal class VersionInfo
{
    /// <summary>
    /// Gets the version of this control suite.
    /// </summary>
    internal const string Version = "20141.391";

    /// <summary>
    /// Initializes a new instance of the VersionInfo class.
    /// </summary>
	public VersionInfo() 
	{
	}
}
