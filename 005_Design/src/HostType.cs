/// <summary>
/// Types of environment
/// </summary>
internal enum HostType
{
	/// <summary>
	/// SketchFlow
	/// </summary>
	Expression,
	/// <summary>
	/// Visual Studio
	/// </summary>
	VisualStudio
}
