/// <summary>
/// Separates the two design hosts: Expression and Visual Studio.
/// </summary>
internal enum HostType
{
    Expression = 0,
    VisualStudio = 1,
}
