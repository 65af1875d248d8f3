using System;

namespace SmartAssembly.Attributes
{
	/// <summary>
	/// The obfuscator's marker for the design-time pickers (SmartAssembly.Attributes keeps its named markers
	/// internal, so each assembly carries its own copy); it has no behaviour of its own.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	internal sealed class g : Attribute
	{
	}
}
