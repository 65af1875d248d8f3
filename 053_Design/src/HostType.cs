/// <summary>
/// Identifies the designer host process as either Visual Studio or the Expression host.
/// </summary>
enum HostType
{
    Expression,
    VisualStudio
}
