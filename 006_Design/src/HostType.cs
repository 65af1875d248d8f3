/// <summary>
/// Distinguishes two design hosts: Expression has value 0 and VisualStudio has value 1.
/// </summary>
internal enum HostType
{
  Expression = 0,
  VisualStudio = 1,
}
