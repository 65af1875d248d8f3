/// <summary>
/// Distinguishes two design host kinds: Expression and Visual Studio.
/// </summary>
internal enum HostType
{
    Expression,
    VisualStudio,
}
