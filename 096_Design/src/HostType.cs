/// <summary>
/// Enumerates two host kinds, Expression and VisualStudio, with fixed values 0 and 1.
/// </summary>
internal enum HostType
{
  Expression = 0,
  VisualStudio = 1,
}
