/// <summary>
/// Being const, the value is compiled into each place that reads it.
/// </summary>
internal class VersionInfo {
    /// <summary>
    /// A internal constant for the Version information.
    /// </summary>
    internal const string Version = "20141.391";
}
