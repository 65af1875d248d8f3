/// <summary>
/// Exposes a single internal constant holding a version string.
/// </summary>
class VersionInfo
{
  internal const string Version = "20141.391";
}
