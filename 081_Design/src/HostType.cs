/// <summary>
/// Distinguishes two hosts, Expression and VisualStudio, by explicit values 0 and 1.
/// </summary>
internal enum HostType
{
    Expression = 0,
    VisualStudio = 1,
}
