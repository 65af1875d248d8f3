/// <summary>
/// Names two hosts, Expression and VisualStudio, with explicit values 0 and 1.
/// </summary>
internal enum HostType
{
    Expression = 0,
    VisualStudio = 1,
}
