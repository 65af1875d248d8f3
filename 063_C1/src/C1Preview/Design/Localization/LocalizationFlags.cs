using System;
using System.Runtime.CompilerServices;

namespace C1.C1Preview.Design.Localization
{
	/// <summary>
	/// Bit flags, so an entry may carry Primary and Changed together (value 3); None is zero and
	/// means neither.
	/// </summary>
	[Flags]
internal enum LocalizationFlags
	{
		None = 0,
		Primary = 1,
		Changed = 2
	}
}
