/// <summary>
/// Names two host kinds as plain enum values: Expression is 0 and VisualStudio is 1.
/// </summary>
enum HostType
{
	Expression,
	VisualStudio
}
