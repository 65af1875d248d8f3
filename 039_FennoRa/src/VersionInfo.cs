/// <summary>
/// Holds the program's version string as an internal constant.
/// </summary>
internal class VersionInfo
{
    /// <summary>
    /// Being const, this value is fixed into each use at compile time.
    /// </summary>
    internal const string Version = "20141.391";
}
