/// <summary>
/// Names two host kinds, Expression and VisualStudio, stored as ints 0 and 1.
/// </summary>
internal enum HostType : int
{
    Expression = 0,
    VisualStudio = 1,
}
