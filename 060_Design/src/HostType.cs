/// <summary>
/// Tells the two design hosts apart, Expression and Visual Studio.
/// </summary>
internal enum HostType
{
    Expression = 0,
    VisualStudio = 1,
}
