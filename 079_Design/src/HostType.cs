/// <summary>
/// Enumerates two host kinds, Expression as 0 and VisualStudio as 1.
/// </summary>
internal enum HostType
{
    Expression,
    VisualStudio
}
