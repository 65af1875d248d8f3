/// <summary>
/// Distinguishes the two designer hosts, using explicit integer values.
/// </summary>
internal enum HostType : int
{
	Expression = 0,
	VisualStudio = 1,
}
