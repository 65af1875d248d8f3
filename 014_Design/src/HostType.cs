/// <summary>
/// Identifies the design host, Expression or Visual Studio, by an integer value.
/// </summary>
internal enum HostType : int
{
    Expression = 0,
    VisualStudio = 1,
}
